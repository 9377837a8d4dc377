using System;
using System.Linq;
using System.Collections.Generic;
using Ocr.RegEx;

namespace Ocr.Graph
{

	public class Node
	{
		private static readonly RegularExpression Re = new RegularExpression("{" +
			"\"startExpression\"" +
			"}{{digit digit? digit? [)\\.\"centerDot\":;]?}" +
			"|{alpha [)\\.\"centerDot\":;]?}" +
			"|{digit digit? \\. )}" +
			"|{alpha \\. )}" +
			"|{(digit digit?)}" +
			"|{(alpha)}" +
			"|{[)\\.\"centerDot\":;]}}", true);

		public bool ViterbiVisited;
		public bool IsViterbiHead;
		public const int MaxViterbiIterations = 10;

		public HashSet<Edge> OutEdges = new HashSet<Edge>();
		public HashSet<Edge> InEdges = new HashSet<Edge>();

		Dictionary<IMachineState, ViterbiTrellis> _viterbiTrellisesByState = new Dictionary<IMachineState, ViterbiTrellis>();

		public void AddOutEdge(Edge edge)
		{
			OutEdges.Add(edge);
			edge.DstNode.InEdges.Add(edge);
		}

		public void RemoveOutEdge(Edge edge)
		{
			OutEdges.Remove(edge);
			edge.DstNode.InEdges.Remove(edge);
		}

		internal void PruneProbabilityDictionaries(double minProb)
		{
			var visitedNodes = new HashSet<Node>();
			var queue = new Queue<Node>();
			visitedNodes.Add(this);
			queue.Enqueue(this);
			// BFS because we have the minimum probability as our stopping condition
			while (queue.Any())
			{
				var node = queue.Dequeue();
				foreach (var edge in node.OutEdges)
				{
					edge.PruneProbabilityDictionary(minProb);
					if (visitedNodes.Add(edge.DstNode))
						queue.Enqueue(edge.DstNode);
				}
			}
		}

		// Trim edges away if they don't have a dstNode that can reach the tail.
		// (Prunes away incomplete expressions like "frac", "2x+", "answer +=")
		internal bool CleanSubgraph(Node tail)
		{
			// A node counts as reaching itself, so nothing is pruned.
			if (this == tail) return true; // shortcut
			if (!CanReach(tail)) return false;

			// Detach head from dead edges
			var visitedNodes = new HashSet<Node>();
			var queue = new Queue<Node>();
			visitedNodes.Add(this);
			queue.Enqueue(this);
			while (queue.Any())
			{
				var node = queue.Dequeue();
				if (node == tail) continue;
				foreach (var edge in node.OutEdges.ToList())
				{
					// Edges are copied with ToList so they can be removed while the loop runs.
					if (edge.DstNode.CanReach(tail))
					{
						if (visitedNodes.Add(edge.DstNode))
							queue.Enqueue(edge.DstNode);
					}
					else
						node.RemoveOutEdge(edge);
				}
			}

			// Detach tail from dead edges
			visitedNodes = new HashSet<Node>();
			queue = new Queue<Node>();
			visitedNodes.Add(tail);
			queue.Enqueue(tail);
			while (queue.Any())
			{
				var node = queue.Dequeue();
				if (node == this) continue;
				foreach (var edge in node.InEdges.ToList())
				{
					// The backward pass removes in-edges whose source this node cannot reach, so
					// afterwards every edge lies on some path from this node to the tail.
					if (CanReach(edge.SrcNode))
					{
						if (visitedNodes.Add(edge.SrcNode))
							queue.Enqueue(edge.SrcNode);
					}
					else
						edge.SrcNode.RemoveOutEdge(edge);
				}
			}
			return true;
		}

		internal bool CanReach(Node tail)
		{
			return CanReach(tail, new HashSet<Node>());
		}

		/// <summary>
		/// This is a depth-first search with a shared visited set, so each node is expanded at most
		/// once per query.
		/// </summary>
		bool CanReach(Node tail, HashSet<Node> visited)
		{
			visited.Add(this);
			if (this == tail) return true;
			foreach (var outEdge in OutEdges)
			{
				var dst = outEdge.DstNode;
				if (!visited.Contains(dst) && dst.CanReach(tail, visited)) return true;
			}
			return false;
		}

		internal bool HasCycle()
		{
			return HasCycle(new HashSet<Node>(), new HashSet<Node>());
		}

		bool HasCycle(HashSet<Node> exploring, HashSet<Node> explored)
		{
			// Recursively check whether there is a cycle starting from node "node" 
			// and going from it's source node to it's destination nodes
			exploring.Add(this);
			foreach (var outEdge in this.OutEdges)
			{
				var dst = outEdge.DstNode;
				// A node still on the recursion stack that is reached again closes a cycle.
				// Finished nodes are skipped.
				if (exploring.Contains(dst)) return true;
				if (!explored.Contains(dst) && dst.HasCycle(exploring, explored)) return true;
			}
			exploring.Remove(this);
			explored.Add(this);
			return false;
		}

		internal IEnumerable<Node> GetTerminalNodes()
		{
			return GetTerminalNodes(new HashSet<Node>());
		}

		IEnumerable<Node> GetTerminalNodes(HashSet<Node> visited)
		{
			visited.Add(this);
			// Nodes reached earlier through another branch are not yielded twice.
			if (OutEdges.Any())
				foreach (var outEdge in OutEdges)
				{
					var dst = outEdge.DstNode;
					if (!visited.Contains(dst))
						foreach (var child in dst.GetTerminalNodes(visited))
							yield return child;
				}
			else
				yield return this;
		}

		internal IEnumerable<Node> GetAllNodes()
		{
			return GetAllNodes(new HashSet<Node>());
		}

		IEnumerable<Node> GetAllNodes(HashSet<Node> visited)
		{
			visited.Add(this);
			yield return this;

			foreach (var outEdge in OutEdges)
			{
				var dst = outEdge.DstNode;
				if (!visited.Contains(dst))
					foreach (var child in dst.GetAllNodes(visited))
						yield return child;
			}
		}

		internal IEnumerable<Edge> GetAllEdges()
		{
			return GetAllEdges(new HashSet<Edge>());
		}

		IEnumerable<Edge> GetAllEdges(HashSet<Edge> visited)
		{
			foreach (var edge in OutEdges)
			{
				if (visited.Add(edge))
				{
					yield return edge;
					foreach (var child in edge.DstNode.GetAllEdges(visited))
						yield return child;
				}
			}
		}

		internal void AddProblemLabelEdge(PageImage pi)
		{
			foreach (var path in Viterbi(pi, Re, false, false))
			{
				// Try to find "(expr)" pattern in the online PLG
				Node newProblemStartNode = null;
				bool seenOpenGroup = false;
				bool isExpressionGroup = false;
				for (int i = 0; i < path.Item2.Count; i++)
				{
					var nfi = path.Item2[i].NeighborFormatItem;
					// First() throws if the edge's destination has no out-edges, so the path must
					// not end at a node without out-edges.
					var nextEdge = path.Item2[i].DstNode.OutEdges.First();
					var nextNfi = nextEdge.NeighborFormatItem;
					var cc = nfi is Box ? nfi as Box : (nfi is Marker && (nfi as Marker).Box != null ? (nfi as Marker).Box : null);
					var nextCc = nextNfi is Box ? nextNfi as Box : (nextNfi is Marker && (nextNfi as Marker).Box != null ? (nextNfi as Marker).Box : null);

					// A box followed by a "startSystem" marker starts a new problem
					if (cc != null && nextNfi is Marker && (nextNfi as Marker).GetLabel() == "startSystem")
					{
						newProblemStartNode = path.Item2[i].DstNode;
						break;
					}


					// Continue on if box and next is box (naive version of "(" and ")" check below)
					if (cc != null && nextCc != null)
					{
						//correct for dots close to the bottom
						if (nextCc.IsCenterDot() && Math.Abs(cc.Bottom - nextCc.Bottom) < pi.CharScale / 8)
							nextCc.ProbabilityDictionary = new Dictionary<string, double>() { { ".", 1.0 } };

						// Starting from a dot (as in the dot in "3."), start a new problem
						if (cc.IsDot() || cc.OrderByDescending(x => x.Area()).First().IsDot())
						{
							// For inferred line heights, the line gets abosrbed into the FracBox, which is undesirable in this case
							// The problem is that the dot might be the numerator or denominator of a fraction

							if (nextCc is FractionBox || nextCc is RadicalBox || nextCc.IsHorizontalLine() || nextCc.Left - cc.Right > pi.CharScale/4)
							{
								newProblemStartNode = path.Item2[i].DstNode;
								break;
							}
						}

						if (!(cc is ConnectedComponentBox || cc is CharacterBox) || cc.ProbabilityDictionary == null)
							break;
						double parenBeginProb;
						if (!seenOpenGroup && cc.ProbabilityDictionary.TryGetValue("(", out parenBeginProb) && parenBeginProb > .75)
						{
							seenOpenGroup = true;
							// A "(" at index 1 marks a group that opens the label, as in "(4)",
							// and only then is the closing paren checked closely.
							isExpressionGroup = i == 1;
						}
						else
						{
							double parenEndProb;
							if (cc.ProbabilityDictionary.TryGetValue(")", out parenEndProb) && parenEndProb > .75)
							{
								// A ")" with no "(" before it, followed by a gap wider than
								// CharScale/4, ends a label such as "4)".
								if (!seenOpenGroup && nextCc.Left - cc.Right > pi.CharScale / 4)
								{
									newProblemStartNode = path.Item2[i].DstNode;
									break;
								}
								else if (isExpressionGroup)
								{
									newProblemStartNode = EvaluateExpressionClosely(pi, cc, nextCc, path.Item2, i);
									if (newProblemStartNode != null)
										break;
								}
							}
							else if (!seenOpenGroup && i == path.Item2.Count - 1) // last parse node without ".", and we've made it this far, this must be a problem
							{
								newProblemStartNode = EvaluateExpressionClosely(pi, cc, nextCc, path.Item2, i);
								if (newProblemStartNode != null)
									break;
							}
						}
					}
				}

				if (newProblemStartNode != null)
				{
					var parent = this;
					var child = newProblemStartNode;
					// A startExpression marker edge links this node straight to the found problem
					// start, skipping the label boxes.
					var newEdge = new Edge(new Marker("", null, null) { ProbabilityDictionary = new Dictionary<string, double>() { { "startExpression", 0.136 } } }, parent, child, 1);
					parent.AddOutEdge(newEdge);


					// Add classifications to the log
					var log = pi.Log;
					if (log != null)
					{
						var addNewEdgeAction = log.Log("Problem Label Graph");
						foreach (var e in path.Item2)
						{
							var b = e.NeighborFormatItem as Box;
							var m = e.NeighborFormatItem as Marker;
							if (b != null || (m != null && m.Box != null))
							{
								addNewEdgeAction.Drawables.Add(new BoxDrawable(b ?? m.Box, LineDrawable.ColorType.Green));
							}
						}
					}
				}
			}
		}

		Node EvaluateExpressionClosely(PageImage pi, Box boxBefore, Box boxAfter, List<Edge> pathEdges, int i)
		{

			Node newFirstNode = null;
			var neighborTable = pi.GetNeighborTable();

			if (neighborTable != null)
			{
				string label1 = boxBefore.BestString;
				string label2 = boxAfter.BestString;
				if (boxAfter.IsHorizontalLine())
				{
					if (i + 2 < pathEdges.Count)
					{
						var xDist = boxAfter.Left - boxBefore.Right;
						var xNextDist = (pathEdges[i + 2].NeighborFormatItem as Box)?.Left - boxAfter.Right;
						// distance betwen (expression) is bigger than distance between (expression) and next
						if (xNextDist != null)
						{
							// A horizontal line after the label starts a new problem only if the
							// gap before it is more than twice the gap after it. For example, gaps
							// of 30 and 10 qualify and 30 and 15 do not.
							if (xDist > 2*xNextDist.Value)
							{
								newFirstNode = pathEdges[i].DstNode;
							}
						}
					}
				}
				else if (boxAfter is FractionBox || boxAfter is RadicalBox)
				{
					if (boxAfter.Left - boxBefore.Right > pi.CharScale/2)
					{
						newFirstNode = pathEdges[i].DstNode;
					}
				}
				else if (label2 != "" && boxAfter.Left - boxBefore.Right > pi.CharScale)
				{
					var emissionDist = neighborTable.GetProbFor(label1, NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, label2);
					// The score is the higher of a direct transition between the two labels and a
					// transition through startExp; below 0.01 neither reading fits one expression,
					// so a new problem starts.
					var problemStartscore = Math.Max(neighborTable.GetProbFor(label1, NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, "startExp")*
												neighborTable.GetProbFor("startExp", NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, label2), emissionDist);
					if (problemStartscore <0.01)
					{
						newFirstNode = pathEdges[i].DstNode;
					}

					// "Plain Rule" The big space is too big for us to believe it is an equation within a problem
					// so we correctly to be the start of a new problem
					if (label2 == "(" || label2 == "[")
					{
						if (boxAfter.Left - boxBefore.Right > pi.CharScale )
						{
							newFirstNode = pathEdges[i].DstNode;
						}
					}
				}
			}
			return newFirstNode;
		}

		public bool HasPath(PageImage pi, Machine machine)
		{
			return Viterbi(pi, machine, false, true).Any();
		}

		class ViterbiTrellis
		{
			public IEnumerable<TrellisEntry> GetTrellisEntries()
			{
				foreach (var teList in Trellis.Values)
					foreach (var te in teList)
						yield return te;
			}

			public readonly Dictionary<string, List<TrellisEntry>> Trellis = new Dictionary<string, List<TrellisEntry>>();
		}

		abstract class TrellisEntry
		{
			public string Label;
			public double Score;
			public Edge Edge;
			public TrellisEntry PrevTrellisEntry;
			public abstract void AppendExponentMarker(List<INeighborFormatItem> nfiList);

			public List<string> StringList = new List<string>();

			public void AppendStrings(List<string> stringList)
			{
				// Each entry's strings are reversed here because the whole list is reversed again
				// once the path has been walked, which restores the order they were emitted in.
				var reversedStringList = StringList.ToList();
				reversedStringList.Reverse();
				stringList.AddRange(reversedStringList);
			}

			public double debugPrevScore;
			public double debugTransitionProbLog;
			public double debugEmissionProbLog;
			public double debugExponentProbLog;
		}

		class StartExpTrellisEntry : TrellisEntry
		{
			public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
			{
				nfiList.Add(new Marker("startExp", null, null));
			}
		}

		class EndExpTrellisEntry : TrellisEntry
		{
			public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
			{
				nfiList.Add(new Marker("endExp", null, null));
			}
		}

		class NoExpTrellisEntry : TrellisEntry
		{
			public override void AppendExponentMarker(List<INeighborFormatItem> nfiList)
			{
			}
		}

		public IEnumerable<Tuple<List<INeighborFormatItem>, List<Edge>, List<string>>> Viterbi(PageImage pi, Machine machine, bool setLabels, bool onlyFullPath)
		{
			if (pi.Log != null)
			{
				var viterbiAction = pi.Log.Log("Viterbi");
				var allNodes = GetAllNodes();
				var allEdges = GetAllEdges().ToList();
				viterbiAction.Info.Add(allNodes.Count() + " nodes");
				viterbiAction.Info.Add(allEdges.Count() + " edges");
				var allLabels = 0;
				foreach (var edge in allEdges)
				{
					var labels = edge.NeighborFormatItem.GetProbabilityDictionary();
					if (labels != null)
						allLabels += labels.Count;
				}
				viterbiAction.Info.Add(allLabels + " edge labels");
			}
			#region init viterbi data structures
			// Clear the viterbi fields
			{
				var queue = new Queue<Node>();
				var visitedNodes = new HashSet<Node>();
				queue.Enqueue(this);
				while (queue.Any())
				{
					var node = queue.Dequeue();
					node._viterbiTrellisesByState = new Dictionary<IMachineState, ViterbiTrellis>();
					node.ViterbiVisited = false;
					node.IsViterbiHead = false;

					foreach (var edge in node.OutEdges)
					{
						edge.ViterbiVisited = false;
						if (visitedNodes.Add(edge.DstNode))
							queue.Enqueue(edge.DstNode);
					}
				}
			}
			#endregion

			var terminalNodes = new List<Node>();
			var viterbiVisitedNodes = new List<Node>();
			{
				var queue = new List<Node>() { this };
				IsViterbiHead = true;
				while (queue.Any())
				{
					// A node is taken only when it is the head or every in-edge has been processed
					// by its source, so all predecessors' trellises are complete before
					// CalcViterbi reads them. If no queued node qualifies, the walk stops and
					// nothing is yielded.
					var node = queue.FirstOrDefault(x => x.IsViterbiHead || x.InEdges.All(inEdge => inEdge.ViterbiVisited));
					if (node == null)
						yield break;

					queue.Remove(node);

					node.CalcViterbi(pi, machine);
					viterbiVisitedNodes.Add(node);
					if (!node.OutEdges.Any())
						terminalNodes.Add(node);
					foreach (var dst in node.OutEdges.Select(edge => edge.DstNode))
					{
						if (!dst.ViterbiVisited)
						{
							dst.ViterbiVisited = true;
							queue.Add(dst);
						}
					}
				}
			}
			// Paths are only read back when the walk ends in exactly one node without out-edges;
			// zero or several terminal nodes yield nothing.
			if (terminalNodes.Count != 1)
				yield break;

			var finalTrellisEntries = new List<TrellisEntry>();
			// With onlyFullPath, only complete paths to the terminal node count; otherwise any
			// prefix ending in a final machine state is a candidate, which is how partial matches
			// such as a problem label at the start of a line are found.
			foreach (var node in onlyFullPath ? terminalNodes : viterbiVisitedNodes)
			{
				foreach (var kvp in node._viterbiTrellisesByState)
				{
					var state = kvp.Key;
					var viterbiTrellis = kvp.Value;
					if (machine.InFinal(state))
						finalTrellisEntries.AddRange(viterbiTrellis.GetTrellisEntries());
				}
			}

			// Candidates are yielded best score first, one per iteration, so callers can stop
			// early; HasPath only needs the first.
			for (int i = 0; i < int.MaxValue; i++)
			{
				if (!finalTrellisEntries.Any())
					yield break;

				var trellisEntry = finalTrellisEntries.OrderByDescending(te => te.Score).First();
				finalTrellisEntries.Remove(trellisEntry);

				var nfList = new List<INeighborFormatItem>();
				var nodeList = new List<Edge>();
				var stringList = new List<string>();
				// The chain is followed from the last edge back to the head, so every list is
				// built backwards and reversed below. The exponent marker is added after its item
				// here so that, once reversed, it sits before that item.
				while (trellisEntry != null)
				{
					var nfi = trellisEntry.Edge.NeighborFormatItem;
					if (setLabels)
						nfi.SetLabel(trellisEntry.Label);
					nfList.Add(nfi);
					trellisEntry.AppendExponentMarker(nfList);
					trellisEntry.AppendStrings(stringList);
					nodeList.Add(trellisEntry.Edge);
					trellisEntry = trellisEntry.PrevTrellisEntry;
				}

				nfList.Reverse();
				nodeList.Reverse();
				stringList.Reverse();

				yield return Tuple.Create(nfList, nodeList, stringList);
			}
		}

		public IMachineState TransitionSpace(IMachineState state, NeighborTable.Context.Spacing space, Machine m, List<string> stringList)
		{
			switch (space)
			{
				case NeighborTable.Context.Spacing.Big:
					stringList.Add(@"\S");
					return m.Transition(state, @"\S");
				case NeighborTable.Context.Spacing.Small:
					stringList.Add(@"\s");
					return m.Transition(state, @"\s");
				default:
					return state;
			}
		}

		// This is the "weight an edge" part of "Viterbi" except we don't have an end node yet, so we don't have the final array fully
		void CalcViterbi(PageImage pi, Machine machine)
		{
			var neighborTable = pi.GetNeighborTable();
			// The head starts from the machine's start state alone; any other node uses the states
			// its in-edges left in its trellis.
			var inStates = IsViterbiHead ? new List<IMachineState> { machine.GetStartState() } : _viterbiTrellisesByState.Keys.ToList();
			foreach (var edge in OutEdges)
			{
				edge.ViterbiVisited = true;

				// Sometimes there are multiple labels that a given edge can have, so we look at each label for each
				// edge and pick the best interpretation of the sequence of edges. At each edge, for each of these labels,
				// we try transitioning each state (a state like "start" or "in exponent" or "some valid regex state") to
				// the next state using the state that the metadata labels this node with. If the transitions are all valid,
				// we answer the questions of "how large does it make the probability of this being a correct parse?" for
				// each of those edge labels (which may include a dot, a square root, a decimal point, a charater an alpha 
				// or several other things.)
				foreach (var neighborState in inStates)
				{
					foreach (var emitLabel in edge.NeighborFormatItem.GetProbabilityDictionary().Keys)
					{
						var currEmissionEst = Math.Log(EstimateEmissionProbability(emitLabel, edge.NeighborFormatItem));

						// The head has no previous entry, so its out-edges are scored on emission
						// alone with no spacing, neighbor or exponent terms.
						if (!IsViterbiHead)
						{
							var viterbiTrellis = _viterbiTrellisesByState[neighborState];
							foreach (var neighborLabel in viterbiTrellis.Trellis.Keys)
							{
								foreach (var trellisEntry in viterbiTrellis.Trellis[neighborLabel])
								{
									var neighborScore = trellisEntry.Score;

									// Get neighbors spacing
									var spacing = NeighborTable.Context.Spacing.Unknown;
									// 0 means unknown spacing, 1 small and 2 big; see
									// GetSpacingId.
									var spacingId = GetSpacingId(trellisEntry.Edge.NeighborFormatItem, edge.NeighborFormatItem, pi.CharScale);
									if (spacingId == 1)
										spacing = NeighborTable.Context.Spacing.Small;
									if (spacingId == 2)
										spacing = NeighborTable.Context.Spacing.Big;

									// "Nearby", find probability that you stop where you are. This sounds like a bad way to do this.
									// Consider "2(5+3)", now that we've seen a closing paren, we should be extremely unlikely to put another thing here.
									// That should be accounted for because "5+3" should be good... See Note P12.3
									// Now consider "2((5+3".. one of the opening parens is mis-classifed. We want it to be overruled easy.
									var nearbyPOneMinusSum = 1.0;
									foreach (var skippableMarker in Marker.SkippableMarkers)
										nearbyPOneMinusSum -= neighborTable.GetProbFor(neighborLabel, NeighborTable.Context.Layout.Unknown, spacing, skippableMarker);
									var nearbyPOneMinusSumLog = Math.Log(nearbyPOneMinusSum);

									var newStringList = new List<string>();

									// Transition from a neighborLabel to a currLabel
									var newState = TransitionSpace(neighborState, spacing, machine, newStringList);
									newState = machine.Transition(newState, emitLabel);
									newStringList.Add(emitLabel);
									if (!machine.InFailedState(newState))
									{
										// "Nearby"
										var plo = Math.Log(neighborTable.GetProbFor(trellisEntry.Label, NeighborTable.Context.Layout.Unknown, spacing, emitLabel));
										var nearbyProbabilityLog = nearbyPOneMinusSumLog + plo;

										// Get the exponent normal transition
										var transitionProbLog = Math.Log(edge.GetExponentTransitionProbability(trellisEntry.Edge, trellisEntry.Label, emitLabel, pi, Edge.ExponentType.None));

										var newScore = neighborScore + nearbyProbabilityLog + transitionProbLog + currEmissionEst;

										edge.DstNode.UpdateTrellisEntry(newState, emitLabel, newScore, trellisEntry, "", edge, newStringList);
									}

									// Transition into an exponent
									newStringList = new List<string>();
									newState = TransitionSpace(neighborState, spacing, machine, newStringList);
									newState = machine.Transition(newState, "startExp");
									newStringList.Add("startExp");
									newState = TransitionSpace(newState, spacing, machine, newStringList);
									newState = machine.Transition(newState, emitLabel);
									newStringList.Add(emitLabel);
									if (!machine.InFailedState(newState))
									{
										// "Nearby"
										var probToMarker = neighborTable.GetProbFor(neighborLabel, NeighborTable.Context.Layout.Unknown, spacing, "startExp");
										var logProbToMarker = Math.Log(probToMarker);
										var probFromMarker = neighborTable.GetProbFor("startExp", NeighborTable.Context.Layout.Unknown, spacing, emitLabel);
										var logProbFromMarker = Math.Log(probFromMarker);
										var exponentPenalizationLog = logProbToMarker + logProbFromMarker;
										var transitionProbLog = Math.Log(edge.GetExponentTransitionProbability(trellisEntry.Edge, trellisEntry.Label, emitLabel, pi, Edge.ExponentType.Start));

										var newScore = neighborScore + exponentPenalizationLog + transitionProbLog + currEmissionEst;

										edge.DstNode.UpdateTrellisEntry(newState, emitLabel, newScore, trellisEntry, "startExp", edge, newStringList);
									}

									// Transition out of an exponent
									newStringList = new List<string>();
									newState = TransitionSpace(neighborState, spacing, machine, newStringList);
									newState = machine.Transition(newState, "endExp");
									newStringList.Add("endExp");
									newState = TransitionSpace(newState, spacing, machine, newStringList);
									newState = machine.Transition(newState, emitLabel);
									newStringList.Add(emitLabel);
									if (!machine.InFailedState(newState))
									{
										// "Nearby"
										var probToMarker = neighborTable.GetProbFor(neighborLabel, NeighborTable.Context.Layout.Unknown, spacing, "endExp");
										var logProbToMarker = Math.Log(probToMarker);
										var probFromMarker = neighborTable.GetProbFor("endExp", NeighborTable.Context.Layout.Unknown, spacing, emitLabel);
										var logProbFromMarker = Math.Log(probFromMarker);
										var exponentPenalizationLog = logProbToMarker + logProbFromMarker;
										var transitionProbLog = Math.Log(edge.GetExponentTransitionProbability(trellisEntry.Edge, trellisEntry.Label, emitLabel, pi, Edge.ExponentType.End));

										var newScore = neighborScore + exponentPenalizationLog + transitionProbLog + currEmissionEst;

										edge.DstNode.UpdateTrellisEntry(newState, emitLabel, newScore, trellisEntry, "endExp", edge, newStringList);
									}
								}
							}
						}
						else
						{
							var newStringList = new List<string>();

							// Transition from a neighborLabel to a currLabel
							var newState = machine.Transition(neighborState, emitLabel);
							newStringList.Add(emitLabel);
							if (!machine.InFailedState(newState))
							{
								var newScore = currEmissionEst;
								edge.DstNode.UpdateTrellisEntry(newState, emitLabel, newScore, null, "", edge, newStringList);
							}
						}
					}
				}
			}
		}

		void UpdateTrellisEntry(IMachineState state, string label, double score, TrellisEntry prevTrellisEntry, string exponentLabel, Edge edge, List<string> stringList)
		{
			ViterbiTrellis viterbiTrellis;
			if (!_viterbiTrellisesByState.TryGetValue(state, out viterbiTrellis))
			{
				viterbiTrellis = new ViterbiTrellis();
				_viterbiTrellisesByState[state] = viterbiTrellis;
			}
			List<TrellisEntry> trellisEntryList;
			if (!viterbiTrellis.Trellis.TryGetValue(label, out trellisEntryList))
			{
				trellisEntryList = new List<TrellisEntry>();
				viterbiTrellis.Trellis[label] = trellisEntryList;
			}
			// Each state and label pair keeps at most MaxViterbiIterations entries sorted by
			// descending score, so a new entry is only built when the list has room or it beats
			// the current lowest.
			if (trellisEntryList.Count < MaxViterbiIterations || score > trellisEntryList.Last().Score)
			{
				TrellisEntry trellisEntry;
				switch (exponentLabel)
				{
					case "startExp":
						trellisEntry = new StartExpTrellisEntry { Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score };
						break;
					case "endExp":
						trellisEntry = new EndExpTrellisEntry { Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score };
						break;
					default:
						trellisEntry = new NoExpTrellisEntry { Edge = edge, Label = label, PrevTrellisEntry = prevTrellisEntry, Score = score };
						break;
				}
				trellisEntry.StringList = stringList;
				AddTrellisEntryToList(trellisEntry, trellisEntryList, MaxViterbiIterations);
			}
		}

		// Returns highest probability
		static double AddTrellisEntryToList(TrellisEntry te, List<TrellisEntry> teList, int maxCount)
		{
			// insert
			teList.Add(te);
			var score = te.Score;
			// One insertion-sort pass moves the new entry up past every lower score; ties stay
			// behind older entries.
			for (var i = teList.Count - 1; i > 0; i--)
			{
				var currScore = teList[i - 1].Score;
				if (score > currScore)
				{
					var tempTe = teList[i - 1];
					teList[i - 1] = teList[i];
					teList[i] = tempTe;
				}
				else
					break;
			}

			// trim
			while (teList.Count > maxCount)
				teList.RemoveAt(teList.Count - 1);

			// Negative infinity is returned until the list is full, then the lowest kept score.
			var hightScore = double.NegativeInfinity;
			if (teList.Count >= maxCount)
				hightScore = teList.Last().Score;
			return hightScore;
		}

		static double EstimateEmissionProbability(string label, INeighborFormatItem nfi)
		{
			// If we find pipe, which doesn't have the exponentSizeProb thing, use default
			if (label == "left|" || label == "right|")
				label = "|";

			if (nfi.GetProbabilityDictionary().ContainsKey(label))
				return nfi.GetProbabilityDictionary()[label];
			return 0;
		}

		public static int GetSpacingId(INeighborFormatItem prev, INeighborFormatItem curr, int charScale)
		{
			var prevBox = prev as Box;
			var prevMarker = prev as Marker;
			var currBox = curr as Box;
			var currMarker = curr as Marker;

			// Spacing is only measured when at least one side is a box and every marker has an x
			// position. Start, delimiter and end markers reset the spacing to unknown.
			if (prevBox == null && currBox == null)
				return 0; //unknown

			if ((prevMarker != null && prevMarker.XPos == null) || (currMarker != null && currMarker.XPos == null))
				return 0; //unknown

			var prevMarkerLabel = prevMarker != null ? prevMarker.Label : null;
			var currMarkerLabel = currMarker != null ? currMarker.Label : null;

			if (Marker.StartMarkers.Contains(prevMarkerLabel))
				return 0;
			if (Marker.DelimMarkers.Contains(prevMarkerLabel) || Marker.DelimMarkers.Contains(currMarkerLabel))
				return 0;
			if (Marker.EndMarkers.Contains(currMarkerLabel))
				return 0;

			var prevLabel = prevBox != null ? prevBox.GetLabel() : "";
			var currLabel = currBox != null ? currBox.GetLabel() : "";

			var currBBoxLeft = currBox != null ? currBox.Left : currMarker.XPos;
			var prevBBoxRight = prevBox != null ? prevBox.Right : prevMarker.XPos;
			var problemStartDistance = currBBoxLeft - prevBBoxRight;


			// Rule Plus compare to pi.CharScale/8 gg5-38-r1.png and bigger than gg5-35-r1
			// equal would have lessPreferred getting connectionless
			// compared to  pi.CharScale/4 ggwav-1-r3.png 
			if (problemStartDistance < charScale/4)
				return 1; // +1 means small space 
			else // +2 means big space 
				return 2;
		}

		private static void ViterbiLog(PageImage pi, Edge edge)
		{

		}

		internal Node CoalesceWith(Node other)
		{
			var newNode = new Node();

			// Edges are moved, not copied: the old nodes still hold them in their own sets, so the
			// caller must drop both old nodes. Edges between the two nodes end up as self-loops on
			// the new node.
			foreach (var inEdge in InEdges)
			{
				inEdge.DstNode = newNode;
				newNode.InEdges.Add(inEdge);
			}
			foreach (var inEdge in other.InEdges)
			{
				inEdge.DstNode = newNode;
				newNode.InEdges.Add(inEdge);
			}
			foreach (var outEdge in OutEdges)
			{
				outEdge.SrcNode = newNode;
				newNode.OutEdges.Add(outEdge);
			}
			foreach (var outEdge in other.OutEdges)
			{
				outEdge.SrcNode = newNode;
				newNode.OutEdges.Add(outEdge);
			}

			return newNode;
		}
	}
}
