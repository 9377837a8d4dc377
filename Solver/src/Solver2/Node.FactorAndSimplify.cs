/*
 * Factoring, expansion and simplification routines shared by every Node in the expression tree.
 * Simplify is the main entry point. It first returns early when a trig, fraction or exponentiation
 * is undefined, then picks a mixed-number, trig or general path, each of which repeats
 * SimplifyStep until nothing changes, and finally tidies fractions, products and complex sums
 * before CheckMissingStep verifies the step chain. SimplifyStep remembers option sets that failed
 * in failedSimplifyAttempts so they are not retried. FactorOrExpand tries FindFactoredForm first
 * and otherwise expands products and factors again, recursing into each Multiplication of the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2._0.Operators.UnaryOperators;

namespace Solver2
{
    //This is an abstract class representing a node of a binary tree, which represents combinations of operators on other operators
    //This class is inherited by all operator classes
    public abstract partial class Node : ILatexable, IMathMLable, ISeoable, ISolverable
    {
        #region Make And To

        //for the purpose of the finding the root to a polynomial, for example, any node must be able to make itself an object where addition or multiplication is possible
        internal virtual IEnumerable<Addition> MakeAddition()
        {
            yield return InsertAdditionLeftIdentity();
            yield return InsertAdditionRightIdentity();
        }
        internal virtual IEnumerable<Fraction> MakeFraction()
        {
            yield return InsertFractionRightIdentity();
        } 

        internal virtual IEnumerable<Radical> MakeRadical()
        {
            // A plain node has no radical form, so callers iterating this get an empty sequence
            // unless a subclass overrides it.
            yield break;
        }

        internal Exponentiation ToExponentiation()
        {
            // An existing Exponentiation is returned as the same instance; any other node is
            // wrapped instead.
            return this as Exponentiation ?? InsertExponentiationRightIdentity();
        }

        internal virtual IEnumerable<Exponentiation> MakeExponentiation()   //x^2 can be factored over y^2
        {
            yield return InsertExponentiationRightIdentity();
        }
        public virtual Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            // Returning this instance means "no factored form"; FactorOrExpand detects that with
            // Equals and falls back to expanding.
            return this;
        }
        internal virtual Node FactorOrExpand(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            if (so == null) so = new SimplifyOptions();

            Node prevNode = this; //keep track of nodes for the possiblity of missing steps

            var newSO = so.Clone();
            // Combining unlike terms is switched off whenever any Trig appears anywhere in the
            // tree. newSO drives the inner steps, while the caller's so is still passed to
            // FindFactoredForm.
            newSO.CombineUnlikeTerms = !Any<Node>(x => x is Trig);

            if (prevNode is Multiplication)
            {
                prevNode = prevNode.ApplyRepeatedly<Multiplication>(x => x.RemoveExtraParentheses());
                prevNode = prevNode.ApplyRepeatedly<Multiplication>(x => x.SetImpliedOperator());
                // The move-and-combine pass runs after parentheses are removed and implied
                // operators are set. If it yields a different instance, that result is returned at
                // once and factoring is not attempted.
                var nextNode = prevNode.ApplyRepeatedly<Multiplication>(x => x.MoveAndCombineStep(newSO));
                if (prevNode != nextNode)
                {
                    return nextNode;
                }
            }

            //See if it can be factored
            var factoredNode = prevNode.FindFactoredForm(so, trySlowMethods);

            // Factoring succeeded. Each Multiplication in the factored result is then factored or
            // expanded recursively with the trig-aware options.
            if (!Equals(factoredNode))
            {
                foreach (var multiply in factoredNode.EnumerateOver<Multiplication>())
                {
                    //If the factored node can be factored into multiple parts which are not like terms,
                    //recursively try to find a factored form of each child
                    factoredNode = factoredNode.Apply(multiply, x => x.FactorOrExpand(newSO, trySlowMethods));
                }
                return factoredNode;
            }

            //it can't be factored, so expand it as much as possible
            foreach (var mult in factoredNode.EnumerateOver<Multiplication>())
            {
                //for every multiplication within the node,
                if (mult is Exponentiation exp && exp.Base is Addition)
                {
                    // Exponentiation nodes appear in this enumeration. When the base is a sum, as
                    // in (x+1)^2, only the base is simplified repeatedly and the power itself is
                    // left in place.
                    factoredNode = factoredNode.Apply(exp.Base, x => x.ApplyRepeatedly<Node>(y => y.SimplifyStep(newSO)));
                }
                else
                {
                    factoredNode = factoredNode.Apply(mult, x => x.ApplyRepeatedly<Node>(y => y.SimplifyStep(newSO)));
                }
            }

            // After expansion the result is tried for a factored form once more.
            factoredNode = factoredNode.FindFactoredForm(so, trySlowMethods);

            // If expansion and refactoring produced nothing new, the original instance is returned
            // so callers can see that nothing changed.
            if (Equals(factoredNode)) return this;

            foreach (var multiply in factoredNode.EnumerateOver<Multiplication>())
            {
                factoredNode =factoredNode.Apply(multiply, x => x.FactorOrExpand(so, trySlowMethods));
            }

            return factoredNode;
        }

        internal virtual Multiplication FactorOut(Node factor)
        {
            // Checks run in order, so a factor equal in value to this node takes the first branch
            // even when it is also one or negative one.
            if (ValueEquals(factor))
            {
                return InsertMultiplicationRightIdentity();
            }
            if ( factor.Equals(RationalNumber.One))
            {
                return InsertMultiplicationLeftIdentity();
            }
            if (factor.Equals(RationalNumber.NegativeOne))
            {
                // For -1, this node is wrapped as -1 times itself with an inverse inserted on the
                // right. The left child is then cast to Exponentiation and its rationals
                // evaluated, and the intermediate steps collapse into one explained step.
                var multiplication = (Multiplication)InsertBinOpAndInverseRight(new Multiplication(factor, this));
                return (Multiplication)((Multiplication)multiplication
                    .Apply((Exponentiation)multiplication.LeftChild, x => x.EvaluateRationals()))
                    .SetImpliedNegativeOne(false)
                    .SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
            }
            // Any other factor yields an error node rather than an exception, so callers must
            // check Error.
            return Multiplication.MakeError(new Explanation("Can not factor {0} out of {1}", factor, this));
        }

        internal Node FactorManyOut(Node factor, params Node[] fromNodes)
        {
            // FactorOut is applied to each listed node in order, each time on the tree produced by
            // the previous Apply. An empty list returns this unchanged.
            var curNode = this;
            foreach (var n in fromNodes)
            {
                curNode = curNode.Apply(n, x => x.FactorOut(factor));
            }
            return curNode;
        }

        internal Node FactorManyOut(Node factor, IEnumerable<Node> fromNodes)
        {
            // The enumerable is materialized once and delegated to the array overload.
            return FactorManyOut(factor, fromNodes.ToArray());
        }


        internal Node FactorRationalRoot()
        {
            // A failed indeterminate lookup ends the search with an error node before any
            // coefficient is read.
            var indeterminate = GetPolynomialIndeterminate();
            if (indeterminate.Error) return MakeError(new Explanation("Could not get indeterminate."));
            var degree = GetPolynomialDegree(indeterminate);
            // Degrees 1, 0 and -1 are rejected, so linear and constant inputs never reach the
            // candidate loops.
            if (degree.Equals(RationalNumber.One) || degree.Equals(RationalNumber.Zero) ||
                degree.Equals(RationalNumber.NegativeOne)) return MakeError(new Explanation("Rational roots test is only applied to polynomials of degree 2 or greater."));
            // Candidates pair an integer factor of the constant coefficient with a positive
            // integer factor of the leading coefficient. For 2x^2+3x+1 with the pair 1 and 1, the
            // value tested is -1, giving 2-3+1=0, so the binomial x+1 is built.
            foreach (var numRoot in GetPolynomialCoefficient(indeterminate, (RationalNumber) 0).IntegerFactors())
            foreach (var denomRoot in GetPolynomialCoefficient(indeterminate, degree).PositiveIntegerFactors())
            {
                // The negated ratio is the value of x at which the binomial denomRoot·x + numRoot
                // equals zero, which is why it is the value tested.
                if(QuickIsFactorCheck(this, indeterminate, new RationalNumber(numRoot.Value / denomRoot.Value).Negate()))
                {
                    //make the binomial
                    Node varTerm;
                    if(!denomRoot.Equals(RationalNumber.One))
                    {
                        varTerm = new Multiplication(denomRoot, indeterminate);
                    }
                    else
                    {
                        varTerm = indeterminate;
                    }
                    Addition binomial = new Addition(varTerm, numRoot);
                    //divide this by the known linear root
                    Addition newPolyDivision = new Fraction(this, binomial).PolynomialDivision(indeterminate);
                    // The division result carries the quotient in its left child and the remainder
                    // in its right child. A nonzero remainder sends the search on to the next
                    // candidate pair.
                    if (newPolyDivision.RightChild.Equals(RationalNumber.Zero))
                    { //if remainder is zero
                        // In the 2x^2+3x+1 example, dividing by x+1 leaves quotient 2x+1 and
                        // remainder 0, so the product (x+1)(2x+1) is returned as a single step.
                        return new Multiplication(binomial, newPolyDivision.LeftChild).SkipIntermediateSteps(this, new Explanation("Factor a rational root."));
                    }
                }
            }
            return MakeError(new Explanation("Could not factor a rational root."));
        }


        internal bool QuickIsFactorCheck(Node poly, Variable indeterminate, Node root)
        {
            // The root is substituted and the result simplified. Only an exact rational zero
            // counts, so any result that is not a RationalNumber, such as an error, gives false.
            var fastCheck = poly.Substitute(indeterminate, root).Simplify(null, 0);
            if (!(fastCheck is RationalNumber)) return false;
            return ((RationalNumber) fastCheck).ValueEquals(RationalNumber.Zero);
        } 


        internal RationalNumber GetPolynomialCoefficient(Variable indeterminate, RationalNumber index)
        {
            // Coefficient rules: a missing term gives 0, a bare number is itself, a bare variable
            // or power gives 1, and a product is assumed to hold its rational coefficient in the
            // left child, otherwise the cast throws.
            var term = GetPolynomialTerm(indeterminate, index);
            if (term == null) return (RationalNumber) 0;
            if (term is RationalNumber number) return number;
            if (term is Variable || term is Exponentiation) return (RationalNumber) 1;
            if (term is Multiplication multiply) return (RationalNumber) multiply.LeftChild;
            return RationalNumber.MakeError(new Explanation("Poly_GetCoefficient should not get to this point."));
        }
        internal Node GetPolynomialTerm(Variable indeterminate, RationalNumber index)
        {
            // Returns the first term of the sum whose degree equals index, or null when none
            // matches, which GetPolynomialCoefficient reads as 0.
            return EnumerateOver<Addition>().FirstOrDefault(x => x.GetPolynomialDegree(indeterminate).Equals(index));
        }
        internal bool IsInBaseRing()
        {
            // Only integer-valued rational numbers qualify; every other node type gives false.
            return this is RationalNumber rn && rn.IsInteger();
        }
        internal virtual bool IsInFieldOfFractions()   //integers with division provide a field of fractions - quotient and polynomials are
        {
            // Non-fractions give false; a Fraction is answered by its own IsInFieldOfFractions.
            return this is Fraction div && div.IsInFieldOfFractions();
        }
        #endregion

        #region Simplify Functions
        public Node SimplifyChildren(SimplifyOptions so = null, int maxLoopCount = 0)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var newNode = this;
            // Each child is fully simplified independently. A result that is the same instance or
            // an error leaves that child untouched, and Apply is run on the tree built so far.
            foreach (var child in Children())
            {
                var cNewNode = child.Simplify(so);
                if (cNewNode != child && !cNewNode.Error)
                {
                    newNode = newNode.Apply(child, x => cNewNode);
                }
            }
            return newNode;
        }

        public Node Clean(SimplifyOptions simplifyOptions)
        {
            // Simplifies variable-free products, fractions and divisions first, then removes extra
            // parentheses in sums. Sums are combined except where a side holds both a fraction and
            // a variable, then products are combined, and then sums once more so newly merged
            // products can combine.
            return
                ApplyCompletelyWhen<Multiplication>(x => x.Simplify(simplifyOptions), x => !x.LeftChild.Any<Node>(y => y is Variable) && !x.RightChild.Any<Node>(y => y is Variable))
               .ApplyCompletelyWhen<Fraction>(x => x.Simplify(simplifyOptions), x => !x.LeftChild.Any<Node>(y => y is Variable) && !x.RightChild.Any<Node>(y => y is Variable))
               .ApplyCompletelyWhen<Division>(x => x.Simplify(simplifyOptions), x => !x.LeftChild.Any<Node>(y => y is Variable) && !x.RightChild.Any<Node>(y => y is Variable))
               .ApplyCompletely<Addition>(x => x.RemoveExtraParentheses())
               .ApplyCompletelyWhen<Addition>(x => x.MoveAndCombineStep(simplifyOptions), x => (!x.LeftChild.Any<Node>(y => y is Fraction) || !x.LeftChild.Any<Node>(y => y is Variable)) && (!x.RightChild.Any<Node>(y => y is Fraction) || !x.RightChild.Any<Node>(y => y is Variable)))
               .ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep(simplifyOptions))
               .ApplyCompletelyWhen<Addition>(x => x.MoveAndCombineStep(simplifyOptions), x => (!x.LeftChild.Any<Node>(y => y is Fraction) || !x.LeftChild.Any<Node>(y => y is Variable)) && (!x.RightChild.Any<Node>(y => y is Fraction) || !x.RightChild.Any<Node>(y => y is Variable)));
        }

        public Node Simplify(SimplifyOptions so = null, int maxLoopCount = 0)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // Undefined checks run in the order trig, fraction, exponentiation. The first one that
            // changes the tree returns a clone that carries its undefined explanation, and no
            // simplification follows.
            var newNode = ApplyRecursively<Trig>(x => x.CheckIfUndefined()); 
            if (newNode != this)
            {
                newNode = newNode.Clone();
                newNode.Explanation = newNode.UndefinedExplanation;
                return newNode;
            }
            newNode = ApplyRecursively<Fraction>(x => x.CheckIfUndefined());
            if (newNode != this)
            {
                newNode = newNode.Clone();
                newNode.Explanation = newNode.UndefinedExplanation;
                return newNode;
            }
            newNode = ApplyRecursively<Exponentiation>(x => x.CheckIfUndefined());
            if (newNode != this)
            {
                newNode = newNode.Clone();
                newNode.Explanation = newNode.UndefinedExplanation;
                return newNode;
            }

            // Mixed numbers take precedence, so a tree holding both mixed numbers and trig goes
            // down the mixed-number path.
            if (newNode.Any<MixedNumber>())
            {
                newNode = SimplifyMixedNumbers(so);
            }
            else if (newNode.Any<Trig>())
            {
                newNode = SimplifyTrig(so);
            }
            else
            {
                newNode = newNode.SimplifyRepeatedly(so);
            }

            // Post-processing runs unless NoCheckMultiplyOut is set, and DontFactor forces it
            // regardless. It applies only when the result is a fraction, ignoring a leading
            // negation.
            if (!so.NoCheckMultiplyOut || so.DontFactor)
            {
                if (newNode.AsTypeIgnoreNegative<Fraction>() is Fraction f)
                {
                    newNode = newNode.Apply(f, x => x.SortAndEliminateNegatives(so));
                    newNode = newNode.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep(so));
                    newNode = newNode.ApplyCompletely<Multiplication>(x => x.SetImpliedOperator());
                }
            }
            newNode = newNode.SortMultiplications();
            newNode = newNode.SortComplexNumbers();
            // Throws if the step chain of the final result does not lead back to this node.
            CheckMissingStep(newNode);
            return newNode;
        }

        internal Node SortMultiplications()
        {
            //finds every term in the node that should be sorted
            //sorts those terms
            var newNode = this;
            var oldExp = Explanation;
            foreach (var mult in Enumerate<Multiplication>())
            {
                var newMult = mult.SortBy<Multiplication>(ComparerRationalConstantsVariablesFunctionsAdditions.Comparer());

                newMult = (Multiplication) newMult.ApplyCompletely<Multiplication>(x => x.SetImpliedNegativeOne());

                // The Log test looks at the whole tree being rebuilt, not just this product, and
                // picks the power-rule wording for it.
                if (newNode.AsTypeIgnoreNegative<Log>() != null)
                {
                    newMult.Explanation = new Explanation("Rewrite {0} as {1} using the power rule for logarithms.", _stepParent, mult);
                }
                else
                {
                    newMult.Explanation = new Explanation("Rewrite {0} as {1}.", _stepParent, mult);
                }
                // A product is replaced only when sorting changed it, so unchanged products keep
                // their place.
                if (!mult.Equals(newMult)) newNode = newNode.Apply(mult, x => newMult);
            }

            // When nothing was reordered, this node's explanation is restored to its value on
            // entry and this instance is returned.
            if (Equals(newNode))
            {
                Explanation = oldExp;
                return this;
            }
            // All reorderings collapse into one "Reorder factors" step.
            newNode = newNode.SkipIntermediateSteps(this, new Explanation("Reorder factors in {0}.", this));

            return newNode;
        }

        internal Node SortComplexNumbers()
        {
            var newNode = this;
            foreach (var oldadd in newNode.Enumerate<Addition>())
            {
                var adn = oldadd;
                // A variable-free sum with the imaginary part on the left only is commuted, so 2i
                // + 3 becomes 3 + 2i. Other sums are applied back unchanged.
                if (adn.LeftChild.Any<Imaginary>() && !adn.RightChild.Any<Imaginary>() && !adn.Any<Variable>()) adn = adn.CommuteAddition();
                newNode = newNode.Apply(oldadd, x => adn);
            }
            return newNode;
        }

        private Node SimplifyTrig(SimplifyOptions so)
        {
            var newNode = this;
            if (so.ForceRadians)
            {
                // The flag is set directly on each enumerated Trig node; no new tree is built for
                // this.
                foreach (var t in newNode.Enumerate<Trig>()) t.UseRadians = true;
            }
            if (newNode.Any<Trig>(x => x is Sin || x is Cos))
            {
                // Only when sin or cos is mixed with other trig functions does a first pass run
                // that prefers sin and cos. The normal pass always follows it.
                if (!All<Trig>(x => x is Sin || x is Cos))
                {
                    var newSo = so.Clone();
                    newSo.PreferSinAndCos = true;
                    newNode = newNode.SimplifyRepeatedly(newSo);
                }
            }

            newNode = newNode.SimplifyRepeatedly(so);
            return newNode;
        }

        private Node SimplifyMixedNumbers(SimplifyOptions so)
        {
            return
                ApplyCompletely<MixedNumber>(x => x.ConvertToImproperFraction())
                    .SimplifyRepeatedly(so);
        }

        internal Node SimplifyRepeatedly(SimplifyOptions so)
        {
            if (Explanation == null)
            {
                // The begin marker is set only when no explanation exists yet, so an existing
                // explanation is kept.
                Explanation = new Explanation("-----Begin simplification-----");
            }
            return ApplyRepeatedly<Node>(x => x.SimplifyStep(so));
        }
        internal void CheckMissingStep(Node lastStep)
        {
            var steps = lastStep.Steps().ToList();
            // Passes when this node is found among the recorded steps by reference. Otherwise it
            // throws with the first step; an empty step list makes First throw instead.
            if (steps.Any(x => x == this)) return;
            throw new MissingStepsException(this, steps.First(), lastStep);
        }

        internal Node CheckForUndefinedThenBasicSimplifyStep()
        {
            // Unlike Simplify, trig is not checked here, and a changed tree is returned without
            // cloning or resetting its explanation.
            var newNode = ApplyRecursively<Fraction>(x => x.CheckIfUndefined());
            if (newNode != this)
            {
                return newNode;
            }
            newNode = ApplyRecursively<Exponentiation>(x => x.CheckIfUndefined());
            if (newNode != this)
            {
                return newNode;
            }
            return BasicSimplifyStep();
        }

        internal virtual Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();

            // An option set that already failed on this node returns an error immediately, with no
            // retry.
            if (failedSimplifyAttempts.Contains(so))
            {
                return MakeError("Not attempting simplification because it failed previously.");
            }

            var result = SimplifyStepInternal(so);

            // A result that is an error or this same instance counts as a failure and is
            // remembered for these options.
            if (result.Error || result == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return result;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();

            // Only the first child that changes is rewritten, so each call makes one step and
            // repeated calls walk the children in order.
            foreach (var child in Children())
            {
                var newNode = child.SimplifyStep(so);
                if (newNode != child && !newNode.Error)
                {
                    return Apply(child, x => newNode);
                }
            }
            return this;
        }
        //on the lowest level, all nodes have the ability to simplify one of their children if possible

        internal virtual Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            // The base node has no basic rewrite and returns itself, which callers treat as "no
            // change".
            return this;
        }

        internal Node DifferentiateWithSimplificationStep()
        {
            // Basic simplification runs to completion before each Differentiation takes one step.
            return
                ApplyCompletely<Node>(x => x.BasicSimplifyStep())
                    .ApplyRecursively<Differentiation>(x => x.DifferentiationStep());
        }
        internal Node DifferentiateTermAndSimplify()
        {
            // Simplification runs before and after differentiation so both the operand and the
            // derivative are tidy, and the result is grouped under one "Evaluate" step.
            return
                ApplyCompletely<Node>(x => x.BasicSimplifyStep())
                    .ApplyCompletely<Differentiation>(x => x.DifferentiationStep())
                    .ApplyCompletely<Node>(x => x.BasicSimplifyStep())
                    .MakeMoreDetail(this, new Explanation("Evaluate {0}.", this));
        }
        internal Node IntegrateWithSimplificationStep(bool definite = false)
        {
            // Unlike terms and logs are kept apart during integration. The definite path skips
            // basic simplification, so these options are not used there.
            var so = new SimplifyOptions {CombineUnlikeTerms = false};
            so.DontCombineLog = true;
            if (!definite)
            {
                return
                    ApplyCompletely<Node>(x => x.BasicSimplifyStep(so))
                        .ApplyRecursively<Integration>(x => x.IntegrationStep());

            }
            return
                ApplyRecursively<Integration>(x => x.IntegrationStep());
        }

        internal virtual Node SimplifyPreorderStep()
        {
            return this;
        }
        #endregion

        #region Node Comparisons

        //Node1.IsParentOf(Node2) if and only if Node1's left child == Node2 or Node1's right child == Node2
        internal bool IsParentOf(Node n)
        {
            // Uses reference equality and checks direct children only.
            return Children().Any(x => x == n);
        }
        internal Node GetParentOf(Node n)
        {
            // Returns the first node in this tree that has n as a direct child, or null when none
            // does.
            return Enumerate<Node>(false, false).FirstOrDefault(x => x.IsParentOf(n));
        }
        internal bool CanSumWith(Node n)
        {
            // The additive identity on either side always sums; otherwise the two nodes must be
            // like terms.
            return Equals(Addition.LeftIdentity) || n.Equals(Addition.LeftIdentity) || IsLikeTermTo(n);
        }


        internal virtual Node GetSortedForm(bool descend = true, bool recurse = true) { return this; } //for polynomial and multi-variable
        internal bool IsAscending()
        {
            // Compares against the non-recursive ascending form, so only the top-level order is
            // checked.
            return Equals(GetSortedForm(false, false));
        }
        internal bool IsDescending()
        {
            return Equals(GetSortedForm(true, false));
        }
        internal bool IsPolyFactor()
        {
            return this is RationalNumber || this is Variable;
        }
        #endregion
        internal Node IsolateCoefficients()
        {
            // Fractions are turned into coefficients, and the result is shown as a single "Reorder
            // terms" step.
            var result =
                ApplyCompletely<Fraction>(x => x.MakeIntoCoefficient())
                .SkipIntermediateSteps(this, new Explanation("Reorder terms."));
            // Because && binds tighter than ||, parentheses are removed when the left child is -1
            // and the right is parenthesized, or whenever the left child is parenthesized.
            result = result.ApplyCompletelyWhen<Multiplication>(
                x => x.RemoveExtraParentheses(), 
                mult => mult.LeftChild.Equals(RationalNumber.NegativeOne) &&
                        mult.RightChildParen ||
                        mult.LeftChildParen);
            // An error result is discarded and this node is returned unchanged.
            if (!result.Error)
            {
                return result;
            }
            return this;
        }
    }
}
