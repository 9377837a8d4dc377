/*
 * Ranks kinds of solving steps in a fixed hierarchy, where each level lists the easier levels it
 * covers, and uses that order to regroup a solution's steps. The static constructor builds every
 * level from the easiest up, so each constructor can copy its children's already complete
 * descendant sets and register itself on each of them. Field names are attached by reflection once
 * all levels exist. Comparisons read these precomputed sets, SmallestGreaterThan finds the least
 * common upper level, and MakeMoreDetail walks a step chain top-down and then bottom-up, folding
 * runs of easier steps under that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using System.IO;
using System.Reflection;

namespace Solver2._0
{
	public class DifficultyMap
	{
		public static DifficultyMap Unknown;
		public static DifficultyMap Move;
		public static DifficultyMap AddZeros;
		public static DifficultyMap AddRationals;
		public static DifficultyMap SubtractRationals;
		public static DifficultyMap AddAndSubtractRationals;
		public static DifficultyMap RaiseToZero;
		public static DifficultyMap RaiseToOne;
		public static DifficultyMap RaiseRationals;
		public static DifficultyMap WriteAsFractionOverOne;
		public static DifficultyMap SplitRationalSum;
		public static DifficultyMap Commute;
		public static DifficultyMap RemoveParentheses;
		public static DifficultyMap InsertParentheses;
		public static DifficultyMap MultiplyByOnes;
		public static DifficultyMap MultiplyByZero;
		public static DifficultyMap MultiplyRationals;
		public static DifficultyMap DivideRationals;
        public static DifficultyMap GroupFractionsWithRationals;
        public static DifficultyMap WriteRationalAsExponet;
        public static DifficultyMap RemoveMultiplicationSign;
        public static DifficultyMap AddMultiplicationSign;
        public static DifficultyMap NegativeOneToNegative;
        public static DifficultyMap SepreateNegation;
        public static DifficultyMap ExponentiationAxiom;
        public static DifficultyMap MoveNegativeInFrontOfFraction;
		public static DifficultyMap SimplifyBasic;

		public static DifficultyMap MultiplyThrough;
        public static DifficultyMap GroupFractions;
        public static DifficultyMap CombineFractions;
        public static DifficultyMap FactorOut;
        public static DifficultyMap CancelExpoentWtihRadicals;
        public static DifficultyMap CombineRadicals;
        public static DifficultyMap MultiplyTerms;
        public static DifficultyMap AddTerms;
		public static DifficultyMap CancelFractions;
		public static DifficultyMap SimplifyTerms;

        public static DifficultyMap Foil;
		public static DifficultyMap MultiplyComplexFractionByLCD;
        public static DifficultyMap MultinomialTheorem;
        public static DifficultyMap Factor;
        public static DifficultyMap Trig;

		public static DifficultyMap DifferentiationConstantRule;
		public static DifficultyMap DifferentiationPowerRule;
		public static DifficultyMap DifferentiationConstantMultipleRule;
		public static DifficultyMap DifferentiationSumRule;
		public static DifficultyMap Differentiation;

		public static DifficultyMap IntegrationCleanup;
		public static DifficultyMap Integration;

		public static DifficultyMap SimpleLimit;
		public static DifficultyMap MediumLimit;

		/// <summary>
		/// Orders maps by construction id; the sorted sets use it for equality too, so two maps
		/// with the same id count as one member.
		/// </summary>
		class MapComaparer : IComparer<DifficultyMap>
		{
			public int Compare(DifficultyMap a, DifficultyMap b)
			{
				return a._nodeId.CompareTo(b._nodeId);
			}
		}

		/// <summary>
		/// Next id to hand out; incremented by each constructor call.
		/// </summary>
		static uint _nodeCount;

        /// <summary>
        /// Children are always built before their parent, so every map has a higher id than all of
        /// its descendants.
        /// </summary>
        readonly uint _nodeId;

		/// <summary>
		/// Transitive closure of the children, excluding this map itself.
		/// </summary>
		SortedSet<DifficultyMap> _lesserSet = new SortedSet<DifficultyMap>(new MapComaparer());
		/// <summary>
		/// This map plus every map whose lesser set contains it, filled in as the more difficult
		/// maps are constructed.
		/// </summary>
		SortedSet<DifficultyMap> _greaterOrSameSet = new SortedSet<DifficultyMap>(new MapComaparer());

		/// <summary>
		/// Direct children only; ExportToCSV reads these as edges.
		/// </summary>
		Array _children;

		readonly Explanation _explanation;

		string _niceName = "";

		static DifficultyMap()
		{
			// Construction order matters: a map's children must already exist and be complete,
			// because the constructor copies their lesser sets once and never revisits them.
			Unknown = new DifficultyMap(new Explanation("Unknown."));
			Move = new DifficultyMap(new Explanation("Reorder."));
			AddZeros = new DifficultyMap(new Explanation("Simplify by adding zeros."));
			AddRationals = new DifficultyMap(new Explanation("Simplify by adding numbers."), AddZeros);
			SubtractRationals = new DifficultyMap(new Explanation("Simplify by subtracting numbers."), AddZeros);
			AddAndSubtractRationals = new DifficultyMap(new Explanation("Simplify by adding and subtracting."), AddRationals, SubtractRationals);
			RaiseToZero = new DifficultyMap(new Explanation("Raise to zero."));
			RaiseToOne = new DifficultyMap(new Explanation("Raise to one."));
			RaiseRationals = new DifficultyMap(new Explanation("Raise rationals."));
			WriteAsFractionOverOne = new DifficultyMap(new Explanation("Write as a fraction with denominator one."));
			SplitRationalSum = new DifficultyMap(new Explanation("Split sums."), AddAndSubtractRationals);
			Commute = new DifficultyMap(new Explanation("Simplify with commuting."));
			RemoveParentheses = new DifficultyMap(new Explanation("Remove parentheses."));
			InsertParentheses = new DifficultyMap(new Explanation("Insert parentheses."));
			MultiplyByOnes = new DifficultyMap(new Explanation("Simplify."));
			MultiplyByZero = new DifficultyMap(new Explanation("Multiply by zero."));
			MultiplyRationals = new DifficultyMap(new Explanation("Simplify by multiplying numbers."), MultiplyByOnes, MultiplyByZero);
			DivideRationals = new DifficultyMap(new Explanation("Simplify by dividing numbers."));
            GroupFractionsWithRationals = new DifficultyMap(new Explanation("Combine fractions."));
            WriteRationalAsExponet = new DifficultyMap(new Explanation("Simply by writing number as exponent."), MultiplyRationals);
            RemoveMultiplicationSign = new DifficultyMap(new Explanation("Remove multiplication sign."));
            AddMultiplicationSign = new DifficultyMap(new Explanation("Add multiplication sign."));
            NegativeOneToNegative = new DifficultyMap(new Explanation("Rewrite negatives."));
            SepreateNegation = new DifficultyMap(new Explanation("Sepreate negation."), MultiplyRationals);
            ExponentiationAxiom = new DifficultyMap(new Explanation("Apply basic rules of exponents."));
            MoveNegativeInFrontOfFraction = new DifficultyMap(new Explanation("Move the negative in front of fractions."));
            SimplifyBasic = new DifficultyMap(new Explanation("Simplify the expression."), AddAndSubtractRationals, InsertParentheses,
											  RemoveParentheses, Move, WriteRationalAsExponet, GroupFractionsWithRationals,
			                                  Commute, RemoveMultiplicationSign, AddMultiplicationSign, NegativeOneToNegative,
			                                  SplitRationalSum, SepreateNegation, ExponentiationAxiom, DivideRationals,
			                                  MoveNegativeInFrontOfFraction, RaiseToZero, RaiseToOne, RaiseRationals,
			                                  WriteAsFractionOverOne);

			MultiplyThrough = new DifficultyMap(new Explanation("Simplify by multiplying through."), SimplifyBasic);
            GroupFractions = new DifficultyMap(new Explanation("Combine into one fraction."), SimplifyBasic);
            CombineFractions = new DifficultyMap(new Explanation("Combine fractions."), SimplifyBasic);
            FactorOut = new DifficultyMap(new Explanation("Simplify with factoring out."), SimplifyBasic);
            CancelExpoentWtihRadicals = new DifficultyMap(new Explanation("Simplify by cancelling exponent with radical."), SimplifyBasic);
            CombineRadicals = new DifficultyMap(new Explanation("Combine radicals."), SimplifyBasic);
            MultiplyTerms = new DifficultyMap(new Explanation("Simplify by multiplying terms."), SimplifyBasic);
            AddTerms = new DifficultyMap(new Explanation("Simplify by adding terms."), SimplifyBasic);
			CancelFractions = new DifficultyMap(new Explanation("Reduce the expression by cancelling the common factors."), SimplifyBasic);
			SimplifyTerms = new DifficultyMap(new Explanation("Simplify terms."), AddTerms, MultiplyTerms, MultiplyThrough, GroupFractions, CombineFractions, FactorOut, CancelExpoentWtihRadicals, CancelFractions);

            Foil = new DifficultyMap(new Explanation("Simplify with FOIL."), SimplifyTerms);
			MultiplyComplexFractionByLCD = new DifficultyMap(new Explanation("Simplify the complex fraction."), Foil);
            MultinomialTheorem = new DifficultyMap(new Explanation("Apply the multinomial theorem."), SimplifyTerms);
            Factor = new DifficultyMap(new Explanation("Simplify with factoring."), SimplifyTerms);
            Trig = new DifficultyMap(new Explanation("Simplify with trig."), SimplifyTerms);

			DifferentiationConstantRule = new DifficultyMap(new Explanation("Differentiate using the Constant Rule."), SimplifyTerms);
			DifferentiationPowerRule = new DifficultyMap(new Explanation("Differentiate using the Power Rule."), SimplifyTerms);
			DifferentiationConstantMultipleRule = new DifficultyMap(new Explanation("Differentiate using the Constant Multiple Rule."), SimplifyTerms);
			DifferentiationSumRule = new DifficultyMap(new Explanation("Differentiate using the Sum Rule."), SimplifyTerms);
			Differentiation = new DifficultyMap(new Explanation("Differentiate."), DifferentiationConstantRule, DifferentiationPowerRule, DifferentiationConstantMultipleRule, DifferentiationSumRule);

			IntegrationCleanup = new DifficultyMap(new Explanation("Clean up after integration."), SimplifyTerms, Foil);
			Integration = new DifficultyMap(new Explanation("Integrate."), SimplifyTerms, Foil, IntegrationCleanup);

			SimpleLimit = new DifficultyMap(new Explanation("Evaluate the Limit."), SimplifyTerms);
			MediumLimit = new DifficultyMap(new Explanation("Evaluate the Limit."), SimpleLimit);

			// Resets the id counter after all predefined levels have been created.
			_nodeCount = 0;

			// Names each predefined map after the public static field that holds it, e.g.
			// AddRationals gets "AddRationals"; maps not stored in such a field keep the empty
			// name.
			foreach (FieldInfo field in typeof(DifficultyMap).GetFields())
			{
				DifficultyMap map = field.GetValue(null) as DifficultyMap;
				if (map != null)
				{
					map._niceName = field.Name;
				}
			}
		}

        /// <summary>
        /// Each child's lesser set is complete at this point, so unioning them gives this map's
        /// full set of descendants in one pass.
        /// </summary>
        public DifficultyMap(Explanation explanation, params DifficultyMap[] children)
		{
			_children = children;

			_nodeId = _nodeCount;
			_nodeCount++;

			_explanation = explanation;

			// A map counts as greater-or-same than itself, which lets SmallestGreaterThan return
			// one of its own inputs.
			_greaterOrSameSet.Add(this);

			foreach (DifficultyMap child in children)
			{
				_lesserSet.Add(child);
				_lesserSet.UnionWith(child._lesserSet);
			}

			// Registers this map as an upper level of each descendant; a map constructed later
			// never appears here.
			foreach (DifficultyMap lesserNode in _lesserSet)
			{
				lesserNode._greaterOrSameSet.Add(this);
			}
		}

		/// <summary>
		/// Writes an adjacency matrix of every map reachable from this one through lesser and
		/// greater links to DifficultyMap.csv on the desktop: one row per map, its name, then a 1
		/// for each map that is a direct child and a 0 otherwise, with columns in the same order as
		/// rows and no header.
		/// </summary>
		public void ExportToCSV()
		{
			List<DifficultyMap> nodeList = new List<DifficultyMap>();
			nodeList.Add(this);

			//add all connected nodes
			bool changed = true;
			// Repeats until a full pass adds nothing; reassigning nodeList inside the foreach is
			// allowed because the loop keeps enumerating the list it started with.
			while (changed)
			{
				changed = false;

				foreach (DifficultyMap node in nodeList)
				{
					if (node._lesserSet.ToList().Except(nodeList).Any())
					{
						nodeList = nodeList.Union(node._lesserSet).ToList();
						changed = true;
					}

					if (node._greaterOrSameSet.ToList().Except(nodeList).Any())
					{
						nodeList = nodeList.Union(node._greaterOrSameSet).ToList();
						changed = true;
					}
				}
			}

			List<string> lines = new List<string>();

			foreach (DifficultyMap node in nodeList)
			{
				string line = node._niceName;

				foreach (DifficultyMap otherNode in nodeList)
				{
					line += ",";
					if (Array.IndexOf(node._children, otherNode) > -1)
					{
						line += "1";
					}
					else
					{
						line += "0";
					}
				}

				lines.Add(line);
			}

			string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			string name = "DifficultyMap.csv";

			File.WriteAllLines(Path.Combine(path, name), lines);
		}

		public override string ToString()
		{
		    return _niceName;
		}

		/// <summary>
		/// Strict: true only when this map is a descendant of other, so a map is never less than
		/// itself and unrelated maps compare false both ways.
		/// </summary>
		public bool IsLessThan(DifficultyMap other)
		{
			return other._lesserSet.Contains(this);
		}

		public bool IsLessThanOrSame(DifficultyMap other)
		{
			return this == other || other._lesserSet.Contains(this);
		}

		/// <summary>
		/// Example: for AddRationals and SubtractRationals the common upper levels are
		/// AddAndSubtractRationals, SplitRationalSum, SimplifyBasic and above, and
		/// AddAndSubtractRationals is returned.
		/// </summary>
		public static DifficultyMap SmallestGreaterThan(params DifficultyMap[] nodes)
		{
			return SmallestGreaterThan(nodes.ToList());
		}

		//null if none
		public static DifficultyMap SmallestGreaterThan(IEnumerable<DifficultyMap> nodes)
		{
			// Intersects the greater-or-same sets of all inputs, leaving every level at or above
			// each of them; empty input leaves set null and yields null.
			SortedSet<DifficultyMap> set = null;

			bool first = true;
			foreach (DifficultyMap node in nodes)
			{
				if (first)
				{
					set = new SortedSet<DifficultyMap>(node._greaterOrSameSet, new MapComaparer());
					first = false;
				}
				else
				{
					set.IntersectWith(node._greaterOrSameSet);
				}

				// Stops early once no common upper level remains.
				if (!set.Any())
				{
					return null;
				}
			}

			if (set == null || !set.Any())
			{
				return null;
			}

			// Keeps the first map in id order and swaps only for one strictly below it, so among
			// unrelated candidates the lowest id wins.
			DifficultyMap smallest = null;
			first = true;
			foreach (DifficultyMap node in set)
			{
				if (first)
				{
					smallest = node;
					first = false;
				}
				//node is less than the smallest so far
				else if (node.IsLessThan(smallest))
				{
					smallest = node;
				}
			}

			return smallest;
		}

		//the idea here is to add in extra steps that skip from steps of hard difficulty to steps of less hard difficulty.
		public static Node MakeMoreDetail(Node lastStep)
		{
			// Steps() is read as an ordered list; each Difficulty is compared with its neighbours
			// to find runs of easier steps.
			List<Node> steps = lastStep.Steps().ToList();

			//top down
			int last = 0;
			int first = 0;
			// Top-down pass: each run starts at a harder step and takes in the following steps
			// that are strictly easier than it.
			while (last < steps.Count - 2)
			{
				first = last;
				// Example: difficulties SimplifyTerms, AddRationals, SubtractRationals, Move all
				// fall below SimplifyTerms, so first stops at 3.
				while (first + 1 < steps.Count && steps[first + 1].Difficulty.IsLessThan(steps[last].Difficulty))
				{
					first++;
				}

				// Only runs of at least two easier steps are grouped.
				if (first - last > 1)
				{
					// For the example run AddRationals, SubtractRationals, Move the smallest
					// common upper level is SimplifyBasic, since AddAndSubtractRationals does not
					// cover Move.
					DifficultyMap map = SmallestGreaterThan(steps.GetRange(last + 1, first - last).Select(x => x.Difficulty));

					if (map != null)
					{
						// Asks the run's final step for a node that groups the steps after
						// steps[last] under the chosen explanation; the result is compared by
						// reference with steps[first] to tell whether a grouping was made.
						Node node = steps[first].MakeMoreDetail(steps[last], map._explanation, null, true);
						node.Difficulty = map;

						//if changes were made
						if (node != steps[first])
						{
							// Applies the same regrouping recursively inside the grouped detail.
							node.MoreDetail = MakeMoreDetail(node.MoreDetail);

							// When the run reached the end of the chain, the grouping node becomes
							// the returned last step.
							if (first + 1 == steps.Count)
							{
								lastStep = node;
							}
							else
							{
								// Otherwise the following step is replaced by
								// SkipIntermediateSteps on the new node, so the chain continues
								// from the grouping.
								steps[first + 1] = steps[first + 1].SkipIntermediateSteps(node, null, null);
							}
						}
					}
				}

				// The next run starts just after this one.
				last = first + 1;
			}

			//bottom up
			steps = lastStep.Steps().ToList();
			// Bottom-up pass over the possibly rebuilt chain: each run ends at a harder step and
			// takes in the strictly easier steps right before it.
			first = steps.Count - 1;
			while (first > 1)
			{
				last = first;
				// The bound last > 1 keeps steps[0] out of any run, since steps[last - 1] serves
				// as the run's starting point.
				while (last > 1 && steps[last - 1].Difficulty.IsLessThan(steps[first].Difficulty))
				{
					last--;
				}

				if (first - last > 1)
				{
					// The run is steps last through first - 1, excluding the harder step at first.
					DifficultyMap map = SmallestGreaterThan(steps.GetRange(last, first - last).Select(x => x.Difficulty));

					if (map != null)
					{
						// Groups the steps after steps[last - 1] up to the one just before the
						// harder step.
						Node node = steps[first - 1].MakeMoreDetail(steps[last - 1], map._explanation, null, true);
						node.Difficulty = map;

						//if changes were made
						if (node != steps[first - 1])
						{
							node.MoreDetail = MakeMoreDetail(node.MoreDetail);
							// The harder step is replaced by SkipIntermediateSteps on the
							// grouping, so it follows the group instead of the individual steps.
							steps[first] = steps[first].SkipIntermediateSteps(node, null, null);
						}
					}
				}

				// Continues with the step before this run.
				first = last - 1;
			}
			return lastStep;
		}
	}
}
