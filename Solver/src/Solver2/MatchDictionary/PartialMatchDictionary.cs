/*
 * Rewrites sums in which a trigonometric identity covers only some of the terms, not just sums
 * that match a pattern as a whole. Two static dictionaries map addition patterns to transforms; F,
 * x, P and N are pattern variables, and some transforms are wrapped in helpers that first factor
 * out a coefficient or a leading term. For a sum or product, subsets of its flattened terms are
 * tried in lexicographic order, growing by size. Each subset is matched term by term down the
 * dictionary tree, and the deepest index the matcher reached is used to skip failed prefixes.
 * ApplyAll regroups the chosen terms, finds the subtree that holds them and applies the matched
 * action there, yielding one result per match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver2.MatchDictionary
{
    public class PartialMatchDictionary : MatchDictionary
    {
        public static PartialMatchDictionary SimplifyTrigIdentAddition;
        public static PartialMatchDictionary DoulbeAngleIdentityAddition;
        /// <summary>
        /// Deepest child index that FindMatches reached for the current combination. It is reset
        /// before each combination and read after that combination's matches are fully enumerated,
        /// so one enumeration on an instance must finish before another on the same instance
        /// begins.
        /// </summary>
        private int _maxChildDepth;

        static PartialMatchDictionary()
        {
            // The two-variable rule requires N to equal P negated. So a pattern such as
            // N+Psin(x)^2 matches -3+3sin(x)^2 but not 2+3sin(x)^2.
            SimplifyTrigIdentAddition = new PartialMatchDictionary(new RuleConstantRationals(), new RuleSameVarsMatch(), new RuleVarIsType<Node>("F"), new RuleVarIsType<Node>("x"),
                                                                   new RuleVarIsType<Node, Node>("P", "N", (p, n) => p.Negate().Equals(n)));
            DoulbeAngleIdentityAddition = new PartialMatchDictionary(new RuleConstantRationals(), new RuleSameVarsMatch(), new RuleVarIsType<Node>("x"));

            // Each identity is registered in several term orders and signs because keys are
            // matched term by term. Orders that a transform can't take directly are first swapped
            // with CommuteAddition.
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("sin(x)^2+cos(x)^2"), x => x.ApplySin2PlusCos2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("cos(x)^2+sin(x)^2"), x => x.ApplySin2PlusCos2());
            // FactorOutCoffDo takes the coefficient F off the first term and runs the identity on
            // the sum that remains inside the product.
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Fsin(x)^2+Fcos(x)^2"), x => FactorOutCoffDo(x, y => y.ApplySin2PlusCos2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Fcos(x)^2+Fsin(x)^2"), x => FactorOutCoffDo(x, y => y.ApplySin2PlusCos2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("1-sin(x)^2"), x => x.ApplyOneMinusSin2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-sin(x)^2+1"), x => x.CommuteAddition().ApplyOneMinusSin2());
            // The leading term (here -1) is factored out of the whole sum, and the identity is
            // applied to the remaining sum inside the product.
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-1+sin(x)^2"), y => FactorOutLeadingTermDo(y, x => x.ApplyOneMinusSin2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("sin(x)^2-1"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.ApplyOneMinusSin2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("N+Psin(x)^2"), y => FactorOutLeadingTermDo(y, x => x.ApplyOneMinusSin2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Psin(x)^2+N"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.ApplyOneMinusSin2()));
            // The squared product is distributed first, so F can then be factored out as a leading
            // term.
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("F^2-(Fsin(x))^2"), x => DistrbAndFactorDo(x, y => y.ApplyOneMinusSin2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("1-cos(x)^2"), x => x.ApplyOneMinusCos2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-cos(x)^2+1"), x => x.CommuteAddition().ApplyOneMinusCos2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-1+cos(x)^2"), y => FactorOutLeadingTermDo(y, x => x.ApplyOneMinusCos2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("cos(x)^2-1"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.ApplyOneMinusCos2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("N+Pcos(x)^2"), y => FactorOutLeadingTermDo(y, x => x.ApplyOneMinusCos2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Pcos(x)^2+N"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.ApplyOneMinusCos2()));
          
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("1+cot(x)^2"), x => x.TransformOnePlusCot2ToCsc2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("cot(x)^2+1"), x => x.TransformOnePlusCot2ToCsc2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("F+Fcot(x)^2"), y => FactorOutLeadingTermDo(y, x => x.TransformOnePlusCot2ToCsc2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Fcot(x)^2+F"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.TransformOnePlusCot2ToCsc2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("1+tan(x)^2"), x => x.TransformTan2PlusOneToSec2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("tan(x)^2+1"), x => x.TransformTan2PlusOneToSec2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("F+Ftan(x)^2"), y => FactorOutLeadingTermDo(y, x => x.TransformTan2PlusOneToSec2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Ftan(x)^2+F"), y => FactorOutLeadingTermDo(y.CommuteAddition(), x => x.TransformTan2PlusOneToSec2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("csc(x)^2-1"), x => x.TransformCsc2MinusOneToCot2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-1+csc(x)^2"), x => x.CommuteAddition().TransformCsc2MinusOneToCot2());
            // The terms are commuted so the csc term leads, and then that term's coefficient is
            // factored out before the identity is applied.
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("1-csc(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformCsc2MinusOneToCot2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-csc(x)^2+1"), y => FactorOutCoffDo(y, x => x.TransformCsc2MinusOneToCot2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("N+Pcsc(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformCsc2MinusOneToCot2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Pcsc(x)^2+N"), y => FactorOutCoffDo(y, x => x.TransformCsc2MinusOneToCot2()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("csc(x)^2-cot(x)^2"), x => x.TransformCsc2MinusCot2ToOne());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-cot(x)^2+csc(x)^2"), x => x.CommuteAddition().TransformCsc2MinusCot2ToOne());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-csc(x)^2+cot(x)^2"), y => FactorOutCoffDo(y, x => x.TransformCsc2MinusCot2ToOne()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Ncsc(x)^2+Pcot(x)^2"), y => FactorOutCoffDo(y, x => x.TransformCsc2MinusCot2ToOne()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("cot(x)^2-csc(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformCsc2MinusCot2ToOne()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Pcot(x)^2+Ncsc(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformCsc2MinusCot2ToOne()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("sec(x)^2-tan(x)^2"), x => x.TransformSec2MinusTan2ToOne());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-tan(x)^2+sec(x)^2"), x => x.CommuteAddition().TransformSec2MinusTan2ToOne());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-sec(x)^2+tan(x)^2"), y => FactorOutCoffDo(y, x => x.TransformSec2MinusTan2ToOne()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Nsec(x)^2+Ptan(x)^2"), y => FactorOutCoffDo(y, x => x.TransformSec2MinusTan2ToOne()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("tan(x)^2-sec(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformSec2MinusTan2ToOne()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Ptan(x)^2+Nsec(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformSec2MinusTan2ToOne()));

            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("sec(x)^2-1"), x => x.TransformSec2MinusOneToTan2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("-1+sec(x)^2"), x => x.CommuteAddition().TransformSec2MinusOneToTan2());
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("Nsec(x)^2+P"), y => FactorOutCoffDo(y, x => x.TransformSec2MinusOneToTan2()));
            SimplifyTrigIdentAddition.Add<Addition>(Node.Make("P+Nsec(x)^2"), y => FactorOutCoffDo(y.CommuteAddition(), x => x.TransformSec2MinusOneToTan2()));

            // Only the cos^2 - sin^2 form is registered here, in both term orders.
            DoulbeAngleIdentityAddition.Add<Addition>(Node.Make("cos(x)^2-sin(x)^2"), x => x.ApplyCosSqrMinusSinSqr());
            DoulbeAngleIdentityAddition.Add<Addition>(Node.Make("-sin(x)^2+cos(x)^2"), x => x.CommuteAddition().ApplyCosSqrMinusSinSqr());
        }

        /// <summary>
        /// Factors the first flattened term out of the sum and applies func only to the sum left in
        /// the product's right child. It returns the factoring result unchanged when that result
        /// reports Error. It then tries SetImpliedNegativeOne; if that reports Error, the product
        /// is returned without it.
        /// </summary>
        private static Multiplication FactorOutLeadingTermDo(Addition n, Node.TypeToNode<Addition> func)
        {
            var firstChild = n.EnumerateOver<Addition>().First();
            var res = n.FactorOut(firstChild);
            if (res.Error) return res;
            var reFact = (Multiplication)((Multiplication)res).Apply((Addition)((Multiplication)res).RightChild, func);
            var reMult = reFact.SetImpliedNegativeOne(true);
            return reMult.Error ? reFact : reMult;
        }

        /// <summary>
        /// Unlike FactorOutLeadingTermDo, this factors out only the left child of the first term
        /// when that term is a product, so for 3cos(x)^2+3sin(x)^2 the 3 is factored out. A first
        /// term that is not a product is factored out whole.
        /// </summary>
        private static Multiplication FactorOutCoffDo(Addition n, Node.TypeToNode<Addition> func)
        {
            var firstChild = n.EnumerateOver<Addition>().First();
            var firstMult = firstChild as Multiplication;
            if (firstMult != null)
                firstChild = firstMult.LeftChild;
            var res = n.FactorOut(firstChild);
            if (res.Error) return res;
            return (Multiplication)((Multiplication)res).Apply((Addition)((Multiplication)res).RightChild, func);
        }

        private static Multiplication DistrbAndFactorDo(Addition n, Node.TypeToNode<Addition> func)
        {
            // The casts assume the shape of F^2-(Fsin(x))^2: the sum's right child is a product
            // whose right child is the power. Any other shape throws InvalidCastException.
            var exponentiation = ((Exponentiation)((Multiplication)n.RightChild).RightChild);
            var res = n.Apply(exponentiation, x => x.DistributeRight());
            return FactorOutLeadingTermDo((Addition)res, func);
        }

        public PartialMatchDictionary(params MatchRule[] defaultMatchRules) : base(defaultMatchRules)
        { }

        /// <summary>
        /// Enumerates dictionary matches for every ordered subset of a sum's or product's flattened
        /// terms. Each match is paired with the subset, so callers know which terms to regroup.
        /// Other nodes are matched directly, as a one-element subset.
        /// </summary>
        private IEnumerable<Tuple<List<Node>, MatchDictionaryNode, List<Node>>> GetMatchNodeReturnCombination(Node node, MatchDictionaryNode mdn = null, List<Node> nodeList = null)
        {
            if (node is Addition || node is Multiplication)
            {
                mdn = root;
                var childrenList = node.EnumerateOver<Addition>().ToList();
                var numChildren = 1;
                // Holds the ascending term indices of the current subset. Only the first
                // numChildren entries are used.
                var combination = new int[childrenList.Count];
                // Each pass handles subsets of one size. After a pass, the loop descends one step
                // along the Addition-type key and adds one term, and it stops when no such entry
                // exists or the size would exceed the term count.
                do
                {
                    //setup
                    for (var i = 0; i < numChildren; i++)
                        combination[i] = i;
                    var depth = 0;
                    bool valid;

                    //actual run
                    while (depth >= 0)//can't reach past branches
                    {
                        // FindMatches records here how far along the subset it got, which decides
                        // below which index to advance.
                        _maxChildDepth = 0;
                        foreach (var match in FindMatches(childrenList, combination, numChildren, mdn, 0))
                        {
                            var newList = new List<Node>();
                            for (var i = 0; i < numChildren; i++)
                                newList.Add(childrenList[combination[i]]);
                            yield return new Tuple<List<Node>, MatchDictionaryNode, List<Node>>(match.Item1, match.Item2, newList);
                        }
                        // If matching already failed at index d, every subset sharing indices 0..d
                        // fails too. Advancing at d skips them all.
                        depth = _maxChildDepth;
                        //branch back
                        valid = false;
                        while (depth >= 0 && !valid)
                        {
                            // An index at its ceiling leaves no room for the later ones. With 4
                            // terms and size 2, the ceiling is 2 for index 0 and 3 for index 1.
                            // Suppose (0,1) fails at index 0: index 0 is advanced, giving (1,2),
                            // so (0,2) and (0,3) are skipped. When index 0 is already at its
                            // ceiling, depth falls to -1 and the pass ends.
                            if (combination[depth] >= childrenList.Count - 1 - (numChildren - depth - 1))
                                depth--;
                            else
                            {
                                valid = true;
                                //Increment here
                                combination[depth]++;
                                // Later indices are reset to consecutive values after the advanced
                                // one, giving the smallest next subset in lexicographic order.
                                var nextNum = combination[depth] + 1;
                                for (var i = depth + 1; i < numChildren; i++)
                                {
                                    combination[i] = nextNum;
                                    nextNum++;
                                }
                            }
                        }
                    }
                } while (mdn.TryGetValue(typeof(Addition), out mdn) && ++numChildren <= childrenList.Count);
            }
            else
            {
                // The caller's dictionary node and node list are passed through unchanged. The
                // subset is just this node.
                foreach (var match in GetMatchNode(node, mdn, nodeList))
                {
                    var newList = new List<Node> { node };
                    yield return new Tuple<List<Node>, MatchDictionaryNode, List<Node>>(match.Item1, match.Item2, newList);
                }
            }
        }

        /// <summary>
        /// Matches the subset one term at a time. Each match of the term at index supplies the
        /// dictionary node at which the next term is matched. A match at the last index ends a
        /// chain.
        /// </summary>
        private IEnumerable<Tuple<List<Node>, MatchDictionaryNode>> FindMatches(List<Node> childrenList, int[] combination, int numChildren, MatchDictionaryNode mdn, int index = 0)
        {
            if (index > _maxChildDepth) _maxChildDepth = index;
            foreach (var match in GetMatchNode(childrenList[combination[index]], mdn))
                if (index + 1 >= numChildren) yield return match;
                else
                    foreach (var keyWithDepth in FindMatches(childrenList, combination, numChildren, match.Item2, index + 1))
                    {
                        // Bound nodes from earlier terms come first in the list, keeping them in
                        // subset order.
                        var newList = match.Item1.Concat(keyWithDepth.Item1).ToList();
                        yield return new Tuple<List<Node>, MatchDictionaryNode>(newList, keyWithDepth.Item2);
                    }
        }

        /// <summary>
        /// Expands each structural match into every action stored at the matched dictionary node
        /// that accepts the bound nodes and input, and carries the subset along.
        /// </summary>
        protected IEnumerable<Tuple<List<Node>, MatchAction, List<Node>>> GetAllActionsReturnCombination(Node node, Node input)
        {
            foreach (var nodeKey in GetMatchNodeReturnCombination(node))
            {
                var nodeList = nodeKey.Item1;
                var mdn = nodeKey.Item2;
                var combination = nodeKey.Item3;
                foreach (var match in mdn.GetAllActions(nodeList, input))
                    yield return new Tuple<List<Node>, MatchAction, List<Node>>(match.Item1, match.Item2, combination);
            }
        }

        /// <summary>
        /// Yields one rewritten tree per action, lazily. The original node is not replaced, so each
        /// result is built from the same starting tree.
        /// </summary>
        public override IEnumerable<Node> ApplyAll(Node node, Node input = null)
        {
            foreach (var match in GetAllActionsReturnCombination(node, input))
            {
                var nodeList = match.Item1;
                var ma = match.Item2;
                var combination = match.Item3;
                var newNode = node;
                // For a sum, the chosen terms are moved left until they are grouped. This lets a
                // single subtree contain just them.
                if (node is Addition)
                    newNode = ((Addition)node).MoveLeftUntilGrouped(combination);
                // Finds the subtree of the regrouped tree that contains the chosen terms, which is
                // the part the action rewrites.
                var startNode = newNode.FindContainingSubtree(combination.ToArray());
                yield return newNode.Apply(startNode, x => ma.Apply(x, nodeList, input));
            }
        }

        public override bool Contains(Node node, Node input = null)
        {
            // Any stops at the first action found, so later subsets are not enumerated.
            return GetAllActionsReturnCombination(node, input).Any();
        }
    }
}
