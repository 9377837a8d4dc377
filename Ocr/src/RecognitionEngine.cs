/*
 * Turns a graph of candidate symbol boxes into context-aware character choices, and splits or
 * merges boxes using the neural network's per-box label probabilities.
 * FindBestCharsConsideringContext is the main path. It prunes the graph's probability
 * dictionaries, adds marker edges for problem-label starts and, when asked, for math words,
 * starting words and inner words, and then hands the graph to the neighbor table's
 * ApplyContextInfo. Each marker pass runs Viterbi over the graph with one of the static regular
 * expressions, scores the matched path from its boxes' probabilities, and adds an Edge that skips
 * over the matched items. MakeProbabilityDictionary fills a box's labels once, and Ocr,
 * SplitCompletely and both TryMerge overloads use it. FindSplitSeams walks background paths
 * through a box and thins overlapping ones with CompareSeams and ScoreSeam.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Ocr.Graph;
using Ocr.RegEx;

namespace Ocr
{
	public class RecognitionEngine {
		/// <summary>
		/// Primary network that MakeProbabilityDictionary uses to produce label probabilities; it
		/// is constructed with true and loaded from the weights file name or buffer.
		/// </summary>
		public NeuralNetwork.Network Net;
		/// <summary>
		/// Context table consulted at the end of FindBestCharsConsideringContext; the string and
		/// byte[] constructors create a fresh one, and GetNeighborTable exposes it.
		/// </summary>
		private readonly NeighborTable _neighborTable;

		/// <summary>
		/// Pattern used by AddProblemLabelEdge: after a startExpression item it accepts a short
		/// digit or alpha label with optional closing punctuation or a center dot, or a
		/// parenthesized label, and then requires a \S item followed by two boxes.
		/// </summary>
		private static readonly RegularExpression Re2 = new RegularExpression("{\"startExpression\"}{{digit digit? digit? {[).:;] | \"centerDot\"}?}|{alpha {[).:;] | \"centerDot\"}?}|{digit digit? \\. )}|{alpha \\. )}|{( digit digit? )}|{( alpha )}|{[).:;] | \"centerDot\"}}{\\S box box}", true);
		
		/// <summary>
		/// Matched by AddStartWordEdges: a startExpression item, at least three alpha items, an
		/// optional period or comma, a \S item and one more item of any kind.
		/// </summary>
		private static readonly RegularExpression StartWordReg = new RegularExpression("\"startExpression\" alpha alpha alpha alpha* [.,]? \\S .", true);
		/// <summary>
		/// Matches any path that ends in one of the listed math words spelled letter by letter;
		/// AddMathWordEdges then checks which key of SavedMathWords the trailing boxes spell.
		/// </summary>
		private static readonly RegularExpression MathWordReg = new RegularExpression(".*{{l o g}|{l n}|{l i m}|{s i n}|{c o s}|{t a n}|{s e c}|{c s c}|{c o t}|{a r c s i n}|{a r c c o s}|{a r c t a n}}", true);

		/// <summary>
		/// Each key maps to the label of the Marker created for it; keys are spelled back from the
		/// end of a matched path, so a key's length sets how many trailing edges are inspected.
		/// </summary>
		private static readonly Dictionary<string, string> SavedMathWords = new Dictionary<string, string> {
									{"log", "log"},
									{"ln", "ln"},
									{"lim", "lim"},
									{"sin", "sin"},
									{"cos", "cos"},
									{"tan", "tan"},
									{"sec", "sec"},
									{"csc", "csc"},
		                            {"cot", "cot"},
									{"arcsin", "arcsin"},
									{"arccos", "arccos"},
									{"arctan", "arctan"}
								};

		/// <summary>
		/// Matches a path ending in \S, one of the listed words spelled letter by letter, \S and
		/// one more item; AddInnerWordEdges therefore reads the word from the edges just before the
		/// final one.
		/// </summary>
		private static readonly RegularExpression WordReg = new RegularExpression("{.* \\S}{{f i n d}|{w h e n}|{a n d}|{f o r}|{i s}|{i f}|{o f}|{o r}|{t o}}{\\S .}", true);
		/// <summary>
		/// Tried in order against every WordReg match; a word of length n is compared with the n
		/// edges that precede the last edge.
		/// </summary>
		private static readonly List<string> SavedWords = new List<string>() {
									"find",
									"when",
									"and",
									"for",
									"is",
									"if",
									"of",
									"or",
									"to"
								};


		/// <summary>
		/// Delegates with a new NeighborTable; a null file name is passed to LoadWeights unchanged.
		/// </summary>
		public RecognitionEngine(string weightsFileName = null)
			: this(new NeighborTable(), weightsFileName)
		{
		}

		public RecognitionEngine(byte[] buffer)
			: this(new NeighborTable(), buffer)
		{
		}

		public RecognitionEngine(NeighborTable nt)
			: this(nt, (string)null)
		{
		}

		/// <summary>
		/// Secondary network constructed with false; both two-argument constructors load it with a
		/// null weights file name.
		/// </summary>
		public NeuralNetwork.Network ExpoNet = new NeuralNetwork.Network(false);

		/// <summary>
		/// ExpoNet's field initializer runs before this body, so ExpoNet already exists when
		/// LoadWeights is called on it.
		/// </summary>
		public RecognitionEngine(NeighborTable nt, string weightsFileName)
		{
			Net = new NeuralNetwork.Network(true);

			Net.LoadWeights(weightsFileName);
			ExpoNet.LoadWeights((string)null);
			_neighborTable = nt;
		}

		/// <summary>
		/// Same as the file-name constructor, except that Net's weights come from an in-memory
		/// buffer.
		/// </summary>
		public RecognitionEngine(NeighborTable nt, byte[] buffer)
		{
			Net = new NeuralNetwork.Network(true);
			
			Net.LoadWeights(buffer);
			ExpoNet.LoadWeights((string)null);
			_neighborTable = nt;
		}

		/// <summary>
		/// Marker edges must be in the graph before ApplyContextInfo runs, so that the table can
		/// score paths that use them. hadProblemLabel comes from the first returned item's
		/// startExpression probability: TryGetValue leaves pval at 0 when the key is absent, which
		/// gives true, and a value of exactly 1 gives false.
		/// </summary>
		public List<INeighborFormatItem> FindBestCharsConsideringContext(Node fullGraph, PageImage pi, bool prune, bool findWords, out bool hadProblemLabel)
		{
			if(_neighborTable != null)
			{
				// Passes .001 as the pruning threshold for the graph's dictionaries.
				fullGraph.PruneProbabilityDictionaries(.001);
			}

			// Runs on every call, while the three word passes depend on findWords.
			AddProblemLabelEdge(pi, fullGraph);
				
			if(findWords)
			{
				AddMathWordEdges(pi, fullGraph);
				AddStartWordEdges(pi, fullGraph);
				AddInnerWordEdges(pi, fullGraph);
			}

			var ret = _neighborTable.ApplyContextInfo(fullGraph, pi, null);
			double pval;
			// ApplyContextInfo must return at least one item, because First throws on an empty
			// list.
			ret.First().GetProbabilityDictionary().TryGetValue("startExpression", out pval);
			hadProblemLabel = pval < 1;
			return ret;
		}

		/// <summary>
		/// Runs the network only when the box has no dictionary or an empty one, so existing scores
		/// are kept and repeat calls cost nothing. The split label is removed before BestString is
		/// chosen, so BestString is the highest of the remaining labels; because OrderByDescending
		/// is stable, ties go to the first label in enumeration order.
		/// </summary>
		public void MakeProbabilityDictionary(Box box, PageImage pi)
		{
			if (box.ProbabilityDictionary == null || !box.ProbabilityDictionary.Any())
			{
				box.ProbabilityDictionary = Net.OutputDictionary(pi, box, 0);
				box.ProbabilityDictionary.Remove("split");
				box.BestString = box.ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
			}
		}

		/// <summary>
		/// For each Re2 match path from the start node, asks EvaluateExpressionClosely where the
		/// label ends and how wide the following gap is. It then adds a startExpression marker edge
		/// from startStartNode to that node, unless one already exists. The probability starts at
		/// 0.136 and multiplies in each path item's probability for its own label, each transition
		/// between consecutive edges with ExponentType.None, and the gap value. For example, with
		/// four edges whose label probabilities are all 0.9, transitions of 0.5 and a gap value of
		/// 0.8, it gives 0.136 × 0.9^4 × 0.5^3 × 0.8 ≈ 0.0089.
		/// </summary>
		internal void AddProblemLabelEdge(PageImage pi, Node startStartNode)
		{
			//find all begining of problem pathways from node
			var sez = startStartNode.Viterbi(pi, Re2, true, false);
			foreach (var s in sez)
			{
				Node endingNode;
				var startNode = startStartNode;
				var e = EvaluateExpressionClosely(pi, s.Item2);//This is a hack so the problemLabel is based off of the actual beginning of a problem
				// A null tuple, returned for paths under four edges, or a null node means no start
				// point was found, so the path adds nothing.
				if (e != null && e.Item1 != null)
				{
					endingNode = e.Item1;
					//if outedge going to new node does not already have startExpression
					if (!startNode.OutEdges.Any(outEdge => (outEdge.DstNode == endingNode) && (outEdge.NeighborFormatItem.GetLabel() == "startExpression")))
					{
						// Base factor for the edge probability before the path terms are
						// multiplied in.
						double prob = 0.136;

						for (int i = 0; i < s.Item2.Count - 1; i++)
						{
							var currEdge = s.Item2[i];
							var nextEdge = s.Item2[i + 1];

							prob *= currEdge.NeighborFormatItem.GetProbabilityDictionary()[currEdge.NeighborFormatItem.GetLabel()];
							prob *= nextEdge.GetExponentTransitionProbability(currEdge, currEdge.NeighborFormatItem.GetLabel(), nextEdge.NeighborFormatItem.GetLabel(), pi, Edge.ExponentType.None);
						}
						prob *= s.Item2.Last().NeighborFormatItem.GetProbabilityDictionary()[s.Item2.Last().NeighborFormatItem.GetLabel()];
						prob *= e.Item2;

						var edge = new Edge(new Marker("startExpression") { ProbabilityDictionary = new Dictionary<string, double> { { "startExpression", prob } } }, startNode, endingNode, 1);
						startNode.AddOutEdge(edge);
						
						// Logging only: the path's boxes are drawn, the last two in green and the
						// rest in red, and the symbol sequence is replayed through Re2 to record
						// whether it ends in a final state.
						OcrDebugLog log = pi.Log;
						if (log != null)
						{
							var action = log.Log("Problem Label Graph");
							action.Info.Add("Prob:\t\t" + prob);
							action.Info.Add("Space Prob:\t" + e.Item2);
							for (int i = 0; i < s.Item2.Count; i++)
							{
								Edge pathEdge = s.Item2[i];
								var box = pathEdge.NeighborFormatItem as Box;
								var marker = pathEdge.NeighborFormatItem as Marker;
								if(box != null || (marker != null && marker.Box != null))
									action.Drawables.Add(new BoxDrawable(box ?? marker.Box, i > s.Item2.Count - 3 ? LineDrawable.ColorType.Green : LineDrawable.ColorType.Red));
							}
							var formatState = Re2.GetStartState();
							// Symbols that begin with a backslash are indented in the log output.
							action.Info.AddRange(s.Item3.Select(x => x.StartsWith("\\") ? "  " + x : x));
							formatState = s.Item3.Aggregate(formatState, (curr, str) => Re2.Transition(curr, str));
							action.Info.Add("\nMatches Regex:\t" + (Re2.InFinal(formatState) ? "True" : "False"));
						}
					}
				}
			}
		}

		//Returns node of where start expression should be and space value
		private Tuple<Node, double> EvaluateExpressionClosely(PageImage pi, List<Edge> edges)
		{
			// Stays null unless a branch below picks the destination of the third-from-last edge,
			// so the tuple can carry a gap value without a start node.
			Node startNode = null;
			// Remains 1 when no gap can be measured, so it leaves the caller's probability
			// unchanged.
			double spaceVal = 1;
			// Without a neighbor table the method returns (null, 1), which the caller treats as no
			// match.
			if (pi.GetNeighborTable() != null)
			{
				// Four edges are the minimum, because the fallback branch below reads edges[Count
				// - 4].
				if(edges.Count < 4)
				{
					return null;
				}
				else
				{
					// The gap is measured between the items on the third-from-last and
					// second-to-last edges; the last edge holds the item that follows them.
					var prevPrevEdge = edges[edges.Count - 3];
					var prevEdge = edges[edges.Count - 2];
					var prevFormatItem = prevPrevEdge.NeighborFormatItem;
					var formatItem = prevEdge.NeighborFormatItem;

					var prevBox = prevFormatItem as Box;
					var prevMarker = prevFormatItem as Marker;
					var currBox = formatItem as Box;
					var currMarker = formatItem as Marker;
					// When one side is a Marker that carries a Box, that box stands in so a
					// geometric gap can still be measured. When both sides are markers, both must
					// carry boxes, or neither is replaced.
					if (prevBox != null && currMarker != null)
					{
						if (currMarker.Box != null)
						{
							currBox = currMarker.Box;
						}
					}
					else if (currBox != null && prevMarker != null)
					{
						if (prevMarker.Box != null)
						{
							prevBox = prevMarker.Box;
						}
					}
					else if (prevMarker != null && currMarker != null)
					{
						if (prevMarker.Box != null && currMarker.Box != null)
						{
							prevBox = prevMarker.Box;
							currBox = currMarker.Box;
						}
					}

					// A box followed by a boxless marker leaves no measurable gap: a start marker
					// alone fixes the start node, and spaceVal stays 1.
					if (prevBox != null && currBox == null)
					{
						if(currMarker != null)
						{
							if(Marker.StartMarkers.Contains(currMarker.GetLabel()))
							{
								startNode = prevPrevEdge.DstNode;
							}
						}
					}
					else if (prevBox != null)
					{
						// diff is the pixel gap from the left box's right edge to the right box's
						// left edge; currBox is non-null here because the previous branch handled
						// the null case.
						var diff = currBox.Left - prevBox.Right;
						// Gap, in character units, at which the sigmoid below gives 0.5; branches
						// raise it to .5 or 1 when the layout points to a start.
						double onThreshold = .25;

						// For a horizontal line, the gap is compared with the distance from the
						// line's right edge to the box on the last edge.
						if (currBox.IsHorizontalLine())
						{
							Box boxBeforePrev = edges[edges.Count - 1].NeighborFormatItem as Box;
							Marker markerBeforePrev = edges[edges.Count - 1].NeighborFormatItem as Marker;
							if (markerBeforePrev != null)
							{
								if (Marker.StartMarkers.Contains(markerBeforePrev.GetLabel()))
								{
									boxBeforePrev = markerBeforePrev.Box;
									if (boxBeforePrev == null)
									{
											onThreshold = .5;
											startNode = prevPrevEdge.DstNode;
									}
								}
							}

							if(boxBeforePrev != null)
							{
								// A punctuation label on prevBox picks the start node outright;
								// otherwise a gap more than twice w does, with threshold 1 (for
								// example, diff 30 against w 12).
								var w = boxBeforePrev.Left - currBox.Right;
								if (prevBox.GetLabel() == "." || prevBox.GetLabel() == "," || prevBox.GetLabel() == ";" || prevBox.GetLabel() == ":" || prevBox.GetLabel() == "centerDot")
								{
									startNode = prevPrevEdge.DstNode;
								}
								else if (diff > 2 * w)
								{
									onThreshold = 1;
									startNode = prevPrevEdge.DstNode;
								}
							}
						}
						else if (currBox is FractionBox || currBox is RadicalBox || (currMarker != null && Marker.MathWordMarkers.Contains(currMarker.GetLabel()) && currBox is ExpressionBox))
						{
							// Fractions, radicals and math-word expression boxes start a problem,
							// with threshold 1.
							onThreshold = 1;
							startNode = prevPrevEdge.DstNode;
						}
						else if(edges.Count == 4 && edges[1].NeighborFormatItem.GetLabel().Length == 1 && Char.IsLetterOrDigit(edges[1].NeighborFormatItem.GetLabel()[0]))
						{
							// Reached only when there are exactly four edges and the second item
							// is a single letter or digit.
							onThreshold = 1;
							startNode = prevPrevEdge.DstNode;
						}
						else if(currBox.GetLabel() == "(" || currBox.GetLabel() == "[")
						{
							// An opening parenthesis or bracket also marks the start, with
							// threshold 1.
							onThreshold =1;
							startNode = prevPrevEdge.DstNode;
						}
						else
						{
							// Fallback: the spacing before prevBox is taken from the
							// fourth-from-last edge; if that item is not a box, the start node is
							// chosen without changing the threshold.
							Box prevPrevBox = edges[edges.Count - 4].NeighborFormatItem as Box;
							if(prevPrevBox == null)
							{
								startNode = prevPrevEdge.DstNode;
							}
							else
							{
								// Same rule as in the horizontal-line case, but w is the gap
								// between prevBox and the box before it.
								var w = prevBox.Left - prevPrevBox.Right;
								if (prevBox.GetLabel() == "." || prevBox.GetLabel() == "," || prevBox.GetLabel() == ";" || prevBox.GetLabel() == ":" || prevBox.GetLabel() == "centerDot")
								{
									startNode = prevPrevEdge.DstNode;
								}
								else if (diff > 2 * w)
								{
									onThreshold = 1;
									startNode = prevPrevEdge.DstNode;
								}
							}
						}

						// Converts the pixel gap to character units: a 20-pixel gap with CharScale
						// 40 gives 0.5, and with onThreshold 1 the sigmoid then yields 1 / (1 +
						// e^(13.8135 × 0.5)) ≈ 0.001, while a gap of exactly one character yields
						// 0.5.
						var charDiff = diff / (double)pi.CharScale;

						//Sigmoid function between 0 and 1
						spaceVal = 1 / (1 + Math.Pow(Math.E, -13.8135 * (charDiff - onThreshold)));
					}
				}
			}
			// The gap value is returned even when startNode is null; the caller then ignores it.
			return Tuple.Create(startNode, spaceVal);
		}

		/// <summary>
		/// For each StartWordReg match, adds a startExpression marker edge from the path's first
		/// source node to the destination of its second-to-last edge. Paths are skipped when the
		/// item on edge 1 or on the second-to-last edge is a Box whose BestString is x or y. The
		/// probability is the product, over boxes on every edge but the last, of label probability
		/// × 1/26; for example, three boxes at 0.9 give (0.9/26)^3 ≈ 4.1e-5.
		/// </summary>
		private void AddStartWordEdges(PageImage pi, Node startStartNode)
		{
			// Each accepted path records its length minus one, and a path is skipped when its own
			// length is already recorded.
			var added = new HashSet<int>();
			var viterbiResults = startStartNode.Viterbi(pi, StartWordReg, true, false);
			foreach (var s in viterbiResults)
			{
				var first = s.Item2[1].NeighborFormatItem as Box;
				if(first == null || (first.BestString != "x" && first.BestString != "y"))
				{
					var second = s.Item2[s.Item2.Count - 2].NeighborFormatItem as Box;
					if(second == null || (second.BestString != "x" && second.BestString != "y"))
					{
						if(!added.Contains(s.Item2.Count))
						{
							double prob = 1;
							bool hadToSmallX = false;
							Edge linkToNext;
							Node nextTarget = null;
							for (int i = 0; i < s.Item2.Count - 1; i++)
							{
								var edge = s.Item2[i];
								var box = edge.NeighborFormatItem as Box;
								if(box != null)
								{
									// A box under .2 on the character scale rejects the whole
									// path.
									if (!edge.Equals(s.Item2.Last()) && box.GetCharScaleValue(pi.CharScale) < .2)
									{
										hadToSmallX = true;
										break;
									}
									else
									{
										var charProb = box.ProbabilityDictionary[box.GetLabel()];
										prob *= charProb * (1 / (double)26);
									}
								}
							}
							if(!hadToSmallX)
							{
								added.Add(s.Item2.Count - 1);
								var mark = new Marker("startExpression");
								mark.ProbabilityDictionary["startExpression"] = prob;
								// The marker spans from the path's first source node to the
								// destination of the second-to-last edge, which leaves the final
								// matched item outside it.
								var prevNode = s.Item2.First().SrcNode;
								nextTarget = s.Item2[1].SrcNode;
								var target = s.Item2[s.Item2.Count - 2].DstNode;
								// If a math-word marker edge already covers the span after the
								// first edge, the word is left to that marker and the path is
								// skipped.
								linkToNext = nextTarget.OutEdges.FirstOrDefault(x => x.DstNode.Equals(target));
								if(linkToNext != null)
								{
									var marker = linkToNext.NeighborFormatItem as Marker;
									if(marker != null && Marker.MathWordMarkers.Contains(marker.GetLabel()))
									{
										continue;
									}
								}
								// An existing startExpression edge over the same span with an
								// equal or higher probability blocks the new one, so a new edge is
								// added only when it beats every existing edge there.
								bool alreadyHasBetterScore = false;
								foreach(var edge in prevNode.OutEdges)
								{
									double compValue;
									if(edge.DstNode == target && edge.NeighborFormatItem.GetLabel() == "startExpression" &&
										edge.NeighborFormatItem.GetProbabilityDictionary().TryGetValue("startExpression", out compValue) &&
										compValue >= prob)
									{
										alreadyHasBetterScore = true;
										break;
									}
								}
								if(!alreadyHasBetterScore)
								{
									prevNode.AddOutEdge(new Edge(mark, prevNode, target, 1));

									if(pi.Log != null)
									{
										var action = pi.Log.Log("Word start");
										action.Info.Add("Prob:" + prob);
										// The log lists Item1, the matched format items, rather
										// than the edges.
										for(int i = 0; i < s.Item1.Count - 1; i++)
										{
											var formatItem = s.Item1[i];
											var formatBox = formatItem as Box;
											if(formatBox != null)
											{
												action.Drawables.Add(new BoxDrawable(formatBox, LineDrawable.ColorType.Green));
												action.Info.Add(formatItem.GetLabel());
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		//Used to find math words like log, ln, lim, sin, cos, etc.
		private void AddMathWordEdges(PageImage pi, Node startStartNode)
		{
			// Every key in SavedMathWords is tried against each match. The key is spelled
			// backwards against the trailing edges, and each of those edges must hold a Box of at
			// least .2 character scale with a probability for that letter. The marker edge spans
			// exactly those key.Length edges and carries the product of their letter
			// probabilities; for "sin" at 0.9, 0.8 and 0.95 that is 0.684.
			var viterbiResults = startStartNode.Viterbi(pi, MathWordReg, true, false);
			foreach (var s in viterbiResults)
			{
				if(s != null)
				{
					foreach(string key in SavedMathWords.Keys)
					{
						double prob = 1;

						// The path must be longer than the key, so at least one item comes before
						// the word.
						if(s.Item2.Count > key.Length)
						{
							var expBox = new ExpressionBox();
							bool isMathWord = true;
							for(int i = 1; i <= key.Length; i++)
							{
								var box = s.Item2[s.Item2.Count - i].NeighborFormatItem as Box;
								if(box != null)
								{
									// i counts from the end, so for "ln", i = 1 checks 'n' on the
									// last edge and i = 2 checks 'l' on the edge before it.
									string j = key[key.Length - i].ToString(CultureInfo.InvariantCulture);
									double charProb;
									if(box.ProbabilityDictionary.TryGetValue(j, out charProb) && box.GetCharScaleValue(pi.CharScale) > .2)
									{
										prob *= charProb;
										expBox.AddBox(box);
									}
									else
									{
										isMathWord = false;
										break;
									}
								}
								else
								{
									isMathWord = false;
									break;
								}
							}
							if(isMathWord)
							{
								// The marker runs from the source of the word's first edge to the
								// destination of the last edge.
								var prevNode = s.Item2[s.Item2.Count - key.Length].SrcNode;
								var target = s.Item2[s.Item2.Count - 1].DstNode;

								// The Marker receives the ExpressionBox built above, which lets
								// EvaluateExpressionClosely treat a math word as an ExpressionBox.
								var mark = new Marker(SavedMathWords[key], null, expBox);
								mark.ProbabilityDictionary[SavedMathWords[key]] = prob;

								prevNode.AddOutEdge(new Edge(mark, prevNode, target, 1));
								if(pi.Log != null)
								{
									var action = pi.Log.Log("Math Word");
									for(int i = 1; i <= key.Length; i++)
									{
										var box = s.Item2[s.Item2.Count - i].NeighborFormatItem as Box;
										if(box != null)
										{
											action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
										}
									}
									action.Info.Add(key);
									action.Info.Add("Prob:" + prob);
								}
							}
						}
					}
				}
			}
		}

		//Used to find words like find, when, and other words that don't immediately follow the math start expression
		private void AddInnerWordEdges(PageImage pi, Node startStartNode)
		{
			// Works like AddMathWordEdges, but the word is read from the edges before the final
			// one, the marker uses the generic label word, and a best-score check against existing
			// word edges over the same span decides whether to add it.
			var viterbiResults = startStartNode.Viterbi(pi, WordReg, true, false);
			foreach (var s in viterbiResults)
			{
				if(s != null)
				{
					foreach(string key in SavedWords)
					{
						double prob = 1;
						// The word needs at least one more edge than its length, because the final
						// edge is excluded from the spelling.
						bool isWord = key.Length < s.Item2.Count;
						for(int i = 1; isWord && i <= key.Length; i++)
						{
							// When the key does not fit in the path before the trailing item, the
							// word is rejected.
							if(i <= s.Item2.Count)
							{
								// Offset by one from the end: for "is" on a six-edge path, i = 1
								// reads edge 4 for 's' and i = 2 reads edge 3 for 'i'.
								var box = s.Item2[s.Item2.Count - i - 1].NeighborFormatItem as Box;
								var marker = s.Item2[s.Item2.Count - i - 1].NeighborFormatItem as Marker;
								if(box != null)
								{
									string j = key[key.Length - i].ToString(CultureInfo.InvariantCulture);
									double charProb;
									if(box.ProbabilityDictionary.TryGetValue(j, out charProb) && box.GetCharScaleValue(pi.CharScale) > .2)
									{
										prob *= charProb;
									}
									else
									{
										isWord = false;
										break;
									}
								}
								else if (marker != null)
								{
									// A marker inside the word rejects it; an item that is neither
									// a Box nor a Marker is skipped without changing the
									// probability.
									isWord = false;
									break;
								}
							}
						}
						if(isWord)
						{
							// The span runs from the source of the word's first edge to the
							// destination of the second-to-last edge.
							var prevNode = s.Item2[s.Item2.Count - key.Length - 1].SrcNode;
							var target = s.Item2[s.Item2.Count - 2].DstNode;
							bool alreadyHasBetterScore = false;
							foreach(var edge in prevNode.OutEdges)
							{
								double compValue;
								if(edge.DstNode == target && edge.NeighborFormatItem.GetLabel() == "word" &&
									edge.NeighborFormatItem.GetProbabilityDictionary().TryGetValue("word", out compValue) &&
									compValue >= prob)
								{
									alreadyHasBetterScore = true;
									break;
								}
							}
							if(!alreadyHasBetterScore)
							{
								var mark = new Marker("word");
								mark.ProbabilityDictionary["word"] = prob;

								prevNode.AddOutEdge(new Edge(mark, prevNode, target, 1));
								if(pi.Log != null)
								{
									var action = pi.Log.Log("Word");
									for(int i = 1; i <= key.Length; i++)
									{
										var box = s.Item2[s.Item2.Count - i - 1].NeighborFormatItem as Box;
										if(box != null)
										{
											action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
										}
									}
									action.Info.Add(key);
									action.Info.Add("Prob:" + prob);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects vertical background paths that divide the box, for SplitOnSeams. From each
		/// background pixel on the top row, a walk goes down (dir 1) and then up (dir -1). It
		/// prefers a straight move, then diagonal right, then diagonal left, then sideways steps,
		/// and crosses foreground only when blocked. A seam is kept only if neither walk leaves
		/// through the box's left or right side; overlapping seams are then thinned so that no two
		/// share a column on any row.
		/// </summary>
		public IEnumerable<int[]> FindSplitSeams(Box box, PageImage pi)
		{
			// Boxes narrower than two thirds of the character scale are not split; with CharScale
			// 30, for example, a box under 20 pixels wide returns no seams.
			if (3 * box.Width() < 2 * pi.CharScale)
			{
				//Too small to split
				return new List<int[]>();
			}
			
			int x;
			int y;
			// Foreground pixels of all the box's components, so each membership test is a hash
			// lookup.
			var fg = new HashSet<PageImage.Point>(box.SelectMany(cc => cc.Points));
			var retVal = new List<int[]>();

			// With step 1, step / 2 is 0 and every column from Left to Right is tried.
			int step = 1;
			for (int seamLeft = box.Left + step / 2; seamLeft <= box.Right; seamLeft += step)
			{
				var start = new PageImage.Point(seamLeft, box.Top);
				if (!fg.Contains(start))
				{
					// Holds one x per row, indexed by y - Top. The upward pass starts back on the
					// top row, so it can only rewrite that row before stepping out above the box,
					// but it can still reject the seam by leaving sideways.
					var seam = new int[box.Height()];
					bool isOrthogonalSeam = true;

					for (int dir = 1; dir >= -1 && isOrthogonalSeam; dir -= 2)
					{
						x = start.X;
						y = start.Y;
						bool triedRight = false;
						bool goingRight = false;
						bool triedLeft = false;
						bool goingLeft = false;

						// The walk ends when it steps outside the box in any direction; leaving
						// through the top or bottom is the expected exit.
						while (box.Left <= x && x <= box.Right && box.Top <= y && y <= box.Bottom)
						{
							seam[y - box.Top] = x;
							if (!fg.Contains(new PageImage.Point(x, y + dir)))
							{
								y += dir;
								triedRight = goingRight = triedLeft = goingLeft = false;
							}
							else if (!fg.Contains(new PageImage.Point(x + 1, y + dir)))
							{
								x++;
								y += dir;
								triedRight = goingRight = triedLeft = goingLeft = false;
							}
							else if (!fg.Contains(new PageImage.Point(x - 1, y + dir)))
							{
								x--;
								y += dir;
								triedRight = goingRight = triedLeft = goingLeft = false;
							}
							else if (!fg.Contains(new PageImage.Point(x + 1, y)))
							{
								// A sideways step repeats while it keeps going the same way. Once
								// the walk has turned back after trying this side, it falls
								// through and moves vertically across foreground, which stops it
								// from swinging back and forth.
								if (!triedRight || goingRight)
								{
									x++;
									triedRight = goingRight = true;
									goingLeft = false;
								}
								else
								{
									y += dir;
									triedRight = goingRight = triedLeft = goingLeft = false;
								}
							}
							else if (!fg.Contains(new PageImage.Point(x - 1, y)))
							{
								if (!triedLeft || goingLeft)
								{
									x--;
									triedLeft = goingLeft = true;
									goingRight = false;
								}
								else
								{
									y += dir;
									triedRight = goingRight = triedLeft = goingLeft = false;
								}
							}
							else
							{
								// Every neighbour is foreground, so the seam cuts straight
								// through.
								y += dir;
								triedRight = goingRight = triedLeft = goingLeft = false;
							}
						}

						// Leaving through a side means the path did not cross the box from top to
						// bottom, so this start column is dropped.
						if (x < box.Left)
						{
							isOrthogonalSeam = false;
						}
						else if(x > box.Right)
						{
							isOrthogonalSeam = false;
						}
					}

					if (isOrthogonalSeam)
					{
						if (pi.Log != null)
						{
							var action = pi.Log.Log("FindSplitSeams");
							action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
							for (int m = 0; m < seam.Count(); m++)
							{
								action.Drawables.Add(new PointDrawable(seam[m], m + box.Top, LineDrawable.ColorType.Red));
							}
							action.Drawables.Add(new PointDrawable(start, LineDrawable.ColorType.Blue));
						}

						retVal.Add(seam);
					}
				}
			}

			// Row by row, seams that land on the same column are compared, and the worse one is
			// removed and logged.
			int height = box.Height();
			int width = box.Width();
			for (int i = 0; i < height; i++)
			{
				// One slot per column offset from Left, holding the first seam seen at that column
				// on this row.
				var idx = new int[width + 1][];
				for (int j = 0; j < retVal.Count; j++)
				{
					int[] val = retVal[j];
					int s = val[i] - box.Left;
					if (idx[s] == null)
					{
						idx[s] = val;
					}
					else
					{
						//there are multiple parallel seams on top of each other. remove the ugly ones.
						if (CompareSeams(val, idx[s], box, fg) > 0)
						{
							LogSeamCollide(pi, box, idx[s], val);

							retVal.Remove(idx[s]);
							idx[s] = val;
						}
						else
						{
							LogSeamCollide(pi, box, val, idx[s]);

							retVal.RemoveAt(j);
						}

						// Both removals drop one element at or before j, so stepping j back keeps
						// the next unvisited seam from being skipped.
						j--;
					}
				}
			}
			//These are the parallel seams after trimming ugly
			if (pi.Log != null)
			{
				var action = pi.Log.Log("Collide seams");
				foreach (int[] seam in retVal)
				{
					for (int m = 0; m < seam.Length; m++)
					{
						action.Drawables.Add(new PointDrawable(seam[m], m + box.Top, LineDrawable.ColorType.Red));
					}
				}
				action.Info.Add("Resulting seam count: " + retVal.Count());
			}
			return retVal;
		}

		/// <summary>
		/// Returns a positive value when aSeam should replace bSeam. Fewer foreground crossings win
		/// first, so crossings of 2 for a and 3 for b return 1; after that, the straighter seam by
		/// ScoreSeam wins. A tie on both returns 0, which keeps the seam already in the bucket.
		/// </summary>
		private int CompareSeams(int[] aSeam, int[] bSeam, Box box, HashSet<PageImage.Point> foreground)
		{
			int aCross = aSeam.Where((x, index) => foreground.Contains(new PageImage.Point(x, index + box.Top))).Count(); //number of foreground pixels touched by the seam 
			int bCross = bSeam.Where((x, index) => foreground.Contains(new PageImage.Point(x, index + box.Top))).Count();

			if (aCross > bCross)
				return -1;
			if (bCross > aCross)
				return 1;

			double aScore = ScoreSeam(aSeam); //smoothness of the seam
			double bScore = ScoreSeam(bSeam);
			if (aScore > bScore)
				return 1;
			if (bScore > aScore)
				return -1;

			return 0; //which one doesn't really matter
		}

		/// <summary>
		/// Measures how far the seam strays from the straight line joining its first and last x;
		/// the negated sum of squares means higher is straighter. For example, seam {0, 2, 2} has
		/// slope 1 and expects x = 1 at index 1, so its error is 1 and its score is -1.
		/// </summary>
		private double ScoreSeam(int[] seam)
		{
			//Try to score each seam by how "linear" they are.

			if (seam == null || seam.Length < 2)
				return double.NegativeInfinity;

			double dxdy = ((double)(seam[seam.Length - 1] - seam[0])) / (seam.Length - 1); // (change in x / change in y)
			double errSum = 0;
			for (int i = 1; i < seam.Length - 1; i++) //Encourage it to go straight, but don't judge the first or last pixel
			{
				errSum += Math.Pow(seam[i] - (seam[0] + i * dxdy), 2);
			}
			return -errSum;
		}

		/// <summary>
		/// When logging is on, draws the losing seam in red and the winning seam in blue.
		/// </summary>
		private void LogSeamCollide(PageImage pi, Box box, int[] losingSeam, int[] winningSeam)
		{
			if (pi.Log != null)
			{
				var action = pi.Log.Log("Seam battle");
				for (int m = 0; m < losingSeam.Length; m++)
					action.Drawables.Add(new PointDrawable(losingSeam[m], m + box.Top, LineDrawable.ColorType.Red));
				for (int m = 0; m < winningSeam.Length; m++)
					action.Drawables.Add(new PointDrawable(winningSeam[m], m + box.Top, LineDrawable.ColorType.Blue));
			}
		}

		/// <summary>
		/// Division boxes, horizontal-line components and boxes with any label above .99 are
		/// returned unchanged as a one-element list. Otherwise the box is cut along the seams from
		/// FindSplitSeams, and each piece gets its own probabilities.
		/// </summary>
		public List<Box> SplitCompletely(Box box, PageImage pi)
		{
			if (box is DivisionBox || (box is ConnectedComponentBox && ((ConnectedComponentBox)box).Type == ConnectedComponentBox.CcType.HorizontalLine))
				return new List<Box> { box };
			if (box.ProbabilityDictionary != null && box.ProbabilityDictionary.Any() && box.ProbabilityDictionary.Values.Max() > .99)
				return new List<Box> { box };

			var seams = FindSplitSeams(box, pi);
			List<Box> splitBoxes = box.SplitOnSeams(seams);
			foreach (var b in splitBoxes)
			{
				MakeProbabilityDictionary(b, pi);
			}
			if (pi.Log != null && splitBoxes.Any())
			{
				var action = pi.Log.Log("Split");
				action.Drawables.AddRange(splitBoxes.Select(b => new BoxDrawable(b, LineDrawable.ColorType.Red)));
				// Logs each piece's top label with its probability.
				action.Info.AddRange(splitBoxes.Select(b => b.ProbabilityDictionary.OrderByDescending(kvp => kvp.Value).First()).Select(kvp => kvp.Key + ":" + kvp.Value));
				action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
			}
			return splitBoxes;
		}

		/// <summary>
		/// Returns a merged CharacterBox only if some components of the two boxes lie within a
		/// quarter of the character scale of each other, and the merged box's best probability
		/// beats both inputs' best. Dots count as 0; two dots never merge, and two inputs that are
		/// both above .95 stay apart. For example, bests of 0.6 and 0.7 merging to 0.8 return the
		/// merge, while merging to 0.65 returns null.
		/// </summary>
		public Box TryMerge(Box a, Box b, PageImage pi)
		{
			if (a.IsDot() && b.IsDot())
				return null;
			double aMaxProb = a.IsDot() ? 0 : a.ProbabilityDictionary.Values.Max();
			double bMaxProb = b.IsDot() ? 0 : b.ProbabilityDictionary.Values.Max();
			if (aMaxProb > .95 && bMaxProb > .95)
				return null;
			//Based on character proximity should we merge?
			bool merge = false;
			foreach (var ac in a)
			{
				foreach (var bc in b)
				{
					// Once any pair is close, || skips the remaining distance checks, though the
					// loops still run to the end.
					merge = merge || ac.IsWithinDistanceOf(bc, pi.CharScale / 4, pi);
				}
			}
			if (merge)
			{
				var ab = new CharacterBox();
				foreach (var ac in a)
				{
					ab.Add(ac);
				}
				foreach (var bc in b)
				{
					ab.Add(bc);
				}

				MakeProbabilityDictionary(ab, pi);

				if (ab.ProbabilityDictionary.Values.Max() > Math.Max(aMaxProb, bMaxProb))
				{
					//Merged character had better probability than the others
					return ab;
				}
			}
			return null;
		}

		/// <summary>
		/// Three-box version: at least two of the three pairs must be within a quarter of the
		/// character scale, which keeps the group connected, and the merged best must beat every
		/// input's best, with dots counting as 0. Three dots return null; unlike the two-box
		/// overload, there is no .95 early exit.
		/// </summary>
		public Box TryMerge(Box a, Box b, Box c, PageImage pi)
		{
			if (a.IsDot() && b.IsDot() && c.IsDot())
				return null;
			var dist = pi.CharScale / 4;
			bool abClose = false;
			foreach (var ac in a)
			{
				foreach (var bc in b)
				{
					abClose = abClose || ac.IsWithinDistanceOf(bc, dist, pi);
				}
			}
			bool bcClose = false;
			foreach (var bc in b)
			{
				foreach (var cc in c)
				{
					bcClose = bcClose || bc.IsWithinDistanceOf(cc, dist, pi);
				}
			}
			bool acClose = false;
			foreach (var ac in a)
			{
				foreach (var cc in c)
				{
					acClose = acClose || ac.IsWithinDistanceOf(cc, dist, pi);
				}
			}
			if ((abClose && bcClose) || (abClose && acClose) || (bcClose && acClose))
			{
				var abc = new CharacterBox();
				foreach (var ac in a)
				{
					abc.Add(ac);
				}
				foreach (var bc in b)
				{
					abc.Add(bc);
				}
				foreach (var cc in c)
				{
					abc.Add(cc);
				}

				MakeProbabilityDictionary(abc, pi);

				// The input maxima are read after the proximity test, so every non-dot input must
				// already have a dictionary.
				var aMaxProb = a.IsDot() ? 0 : a.ProbabilityDictionary.Values.Max();
				var bMaxProb = b.IsDot() ? 0 : b.ProbabilityDictionary.Values.Max();
				var cMaxProb = c.IsDot() ? 0 : c.ProbabilityDictionary.Values.Max();

				if (abc.ProbabilityDictionary.Values.Max() > Math.Max(aMaxProb, Math.Max(bMaxProb, cMaxProb)))
				{
					return abc;
				}
			}
			return null;
		}

		/// <summary>
		/// Fills the dictionary only when it is missing and returns the box alone, giving callers
		/// the same list shape as SplitCompletely.
		/// </summary>
		public List<Box> Ocr(Box box, PageImage pi)
		{
			if (box.ProbabilityDictionary == null || !box.ProbabilityDictionary.Any())
			{
				MakeProbabilityDictionary(box, pi);
			}
			return new List<Box> { box };
		}

		/// <summary>
		/// Returns the table given to or created by the constructor; it is null if the
		/// NeighborTable constructor received null.
		/// </summary>
		public NeighborTable GetNeighborTable()
		{
			return _neighborTable;
		}
	}
}
