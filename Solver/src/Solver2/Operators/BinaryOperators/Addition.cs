/*
 * Represents a sum node in the expression tree: a binary node with two addends, where subtraction
 * is stored as an addend whose right child carries its own minus sign. The constructor normalises
 * the parenthesis and implied-plus flags through FixSyntax, and Equals and GetHashCode include
 * those flags, so sums written differently are different nodes. Evaluation, combining, factoring
 * and trig-identity methods each return either a new node passed through SkipIntermediateSteps
 * with this node, or an error node. Callers chain them by testing Error and reference equality
 * with the original. SimplifyStep records failed option sets on each node, while the Patterns
 * cache is static and shared by every instance and thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2._0;
using Solver2.Factors;
using Solver2.MatchDictionary;

namespace Solver2.Operators.BinaryOperators
{
    /// <summary>
    /// Provides a representation of addition. Subtraction is an addition whose right child shows a
    /// leading negative, with the plus sign implied: a-b is a+(-b).
    /// </summary>
    internal class Addition : BinaryOperation
    {
        /// <summary>
        /// The trig identity patterns, parsed on first use.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Node> Patterns = new ConcurrentDictionary<string, Node>();

        /// <summary>
        /// True when the plus sign is not written because the right child shows its own minus sign.
        /// </summary>
        internal readonly bool ImpliedOperator;

        /// <summary>
        /// Provides whether there is parenthesis on the left side of the operator.
        /// </summary>
        internal readonly bool LeftSideParen;

        /// <summary>
        /// Provides whether there is parenthesis on the right side of the operator.
        /// </summary>
        internal readonly bool RightSideParen;

        /// <summary>
        /// Initializes a new instance of the <see cref="Addition" /> class.
        /// </summary>
        /// <param name="leftChild">The left addend.</param>
        /// <param name="rightChild">The right addend.</param>
        /// <param name="impliedOperator">True to leave out the plus sign before a right side that starts with a minus.</param>
        /// <param name="leftChildParen">Determines if there is left paren.</param>
        /// <param name="rightChildParen">Determines if there is right paren.</param>
        /// <param name="stepParent">The step parent of this node.</param>
        /// <param name="explanation">An explanation for why the node was created.</param>
        internal Addition(Node leftChild, Node rightChild, bool impliedOperator = true, bool leftChildParen = false, bool rightChildParen = false, Node stepParent = null, Explanation explanation = null)
            : base(leftChild, rightChild, stepParent, explanation)
        {
            // The flags are settled here, before being stored in readonly fields. For example, new
            // Addition(x, -y) with the default impliedOperator true keeps RightSideParen false
            // and, since -y has a leading negative, keeps ImpliedOperator true, so it prints as
            // "x-y".
            FixSyntax(rightChild, ref impliedOperator, ref rightChildParen);
            ImpliedOperator = impliedOperator;
            LeftSideParen = leftChildParen;
            RightSideParen = rightChildParen;
        }

        /// <summary>
        /// Both flags are passed by ref and are only ever switched one way: parentheses on, implied
        /// plus off. A caller that passes impliedOperator false or rightChildParen true always
        /// keeps that value.
        /// </summary>
        private static void FixSyntax(Node rightChild, ref bool impliedOperator, ref bool rightChildParen)
        {
            // a+(b+c) keeps its grouping visible, as the association steps count these parentheses.
            if (rightChild is Addition)
            {
                // This overrides a caller that asked for no right parentheses, which is why
                // SetRightChildParen checks the built node and reports an error when the flag did
                // not take.
                rightChildParen = true;
            }

            // The plus sign can only be left out when the right side itself starts with a minus,
            // so a+b never prints as "ab".
            if (rightChildParen || !rightChild.HasLeadingNegative())
            {
                // Example: for a+(-b) with rightChildParen true, the plus stays printed, giving
                // "a+(-b)" rather than "a(-b)".
                impliedOperator = false;
            }
        }

        /// <summary>
        /// Zero is the identity on both sides; ApplyLeftOrRightIdentity uses these through the base
        /// helpers to drop a 0 addend.
        /// </summary>
        internal static Node LeftIdentity
        {
            get { return RationalNumber.Zero; }
        }

        internal static Node RightIdentity
        {
            get { return RationalNumber.Zero; }
        }

        internal override Node GetLeftIdentity()
        {
            return LeftIdentity;
        }

        internal override Node GetRightIdentity()
        {
            return RightIdentity;
        }

        /// <summary>
        /// Reporting true on both lets the sum's terms be regrouped and reordered, as MakeAddition
        /// does when it lists the forms a pattern may match.
        /// </summary>
        internal override bool GetIsAssociative()
        {
            return true;
        }

        internal override bool GetIsCommutative()
        {
            return true;
        }

        internal override bool GetLeftChildParen()
        {
            return LeftSideParen;
        }

        internal override bool GetRightChildParen()
        {
            return RightSideParen;
        }

        public override int GetHashCode()
        {
            // The type, the base hash and all three flags are mixed together, matching the fields
            // compared in Equals, so nodes that are Equal hash alike.
            return Node.MakeHash(typeof(Addition), base.GetHashCode(), LeftSideParen, RightSideParen, ImpliedOperator);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Addition;
            // The flags are compared on top of the base comparison, so a+b and (a)+b are not
            // Equal; code that should ignore the written form, such as the denominator checks in
            // Evaluate, uses ValueEquals instead.
            return other != null && base.Equals(obj) && LeftSideParen == other.LeftSideParen && RightSideParen == other.RightSideParen && ImpliedOperator == other.ImpliedOperator;
        }

        internal static new Addition MakeError(Explanation expl)
        {
            // The two "error" variables are only placeholders so the node is well formed; the
            // initializer sets Error and attaches the explanation that callers read.
            return new Addition(new Variable("error"), new Variable("error")) { Explanation = expl, Error = true };
        }

        internal override Node Clone()
        {
            // The clone names this node as its step parent and copies failedSimplifyAttempts into
            // a new set, so later failures recorded on the clone do not change the original's
            // record.
            return new Addition(LeftChild.Clone(), RightChild.Clone(), ImpliedOperator, LeftSideParen, RightSideParen, this, Explanation) { failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts) };
        }

        /// <summary>
        /// Only the children are passed, so the old LeftSideParen is dropped and FixSyntax
        /// recomputes the right-side flags for the new children.
        /// </summary>
        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // As in Multiplication, the parenthesis flags are recomputed for the new children.
            return new Addition(lhn, rhn);
        }

        internal override BinaryOperation Commute()
        {
            return CommuteAddition();
        }

        internal Addition CommuteAddition()
        {
            // impliedOperator true lets the new right side, which is the old left child, show its
            // own minus. For example, -a+b commuted prints as b-a.
            return new Addition(RightChild, LeftChild, true, false, false, this, new Explanation("Reorder {0} and {1}.", LeftChild, RightChild)) { Difficulty = DifficultyMap.Commute };
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            // -a + (a+b)
            return new Addition(LeftChild.Negate(), this);
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            // (a+b) + -b
            return new Addition(this, RightChild.Negate());
        }

        internal override Node DistributeLeftOrRight()
        {
            // Always an error: no distribution step exists for a sum, so callers fall through to
            // other rules.
            return Node.MakeError(new Explanation("Addition does not distribute over {0}.", this));
        }

        internal override Node Expand()
        {
            Node result = this;
            // ToList takes the product terms of the flattened sum before any change. Each Apply
            // then finds that term inside the rebuilt result and swaps in its expansion.
            foreach (var term in EnumerateOver<Addition>().OfType<Multiplication>().ToList())
            {
                result = result.Apply(term, x => x.Expand());
            }

            return result;
        }

        internal Node ApplyLeftIdentity()
        {
            return _ApplyLeftIdentity();
        }

        internal Node ApplyRightIdentity()
        {
            return _ApplyRightIdentity();
        }

        /// <summary>
        /// The left identity is tried first, then the right. When neither applies this same node is
        /// returned rather than an error, so Evaluate tests ReferenceEquals as well as Error.
        /// </summary>
        internal override Node ApplyLeftOrRightIdentity()
        {
            var ans = ApplyLeftIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            ans = ApplyRightIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            return this;
        }

        internal Addition SetLeftChildParen(bool leftChildParen)
        {
            // When the flag already has the requested value, this node is returned unchanged, so
            // no step is recorded.
            if (LeftSideParen == leftChildParen)
            {
                return this;
            }

            // The new node gets no step parent of its own; SkipIntermediateSteps then attaches
            // this node, the add or remove wording and the matching difficulty.
            var newNode = new Addition(LeftChild, RightChild, ImpliedOperator, leftChildParen, RightSideParen);
            return (Addition)newNode.SkipIntermediateSteps(this, new Explanation(leftChildParen ? "Add parentheses." : "Remove parentheses."), leftChildParen ? DifficultyMap.InsertParentheses : DifficultyMap.RemoveParentheses);
        }

        internal Addition SetRightChildParen(bool rightChildParen)
        {
            if (RightSideParen == rightChildParen)
            {
                return this;
            }

            // Passing true for impliedOperator lets FixSyntax decide afresh whether the plus can
            // be hidden once the parentheses change.
            var newNode = new Addition(LeftChild, RightChild, true, LeftSideParen, rightChildParen);
            // FixSyntax keeps the parentheses around a sum on the right, so removing them can fail.
            if (newNode.RightSideParen != rightChildParen)
            {
                // Example: on a+(b+c), asking for false still builds a node with RightSideParen
                // true, because FixSyntax forces it, so this error is returned.
                return MakeError(new Explanation("Could not set right child paren to {0} on node {1}.", rightChildParen, this));
            }

            return (Addition)newNode.SkipIntermediateSteps(this, new Explanation(rightChildParen ? "Add parentheses." : "Remove parentheses."), rightChildParen ? DifficultyMap.InsertParentheses : DifficultyMap.RemoveParentheses);
        }

        /// <summary>
        /// Removes parentheses that the associative property makes unnecessary: a+(b+c) = (a+b)+c.
        /// </summary>
        internal Addition RemoveExtraParentheses()
        {
            // Parentheses are removed in order: the left side first, then a sum on the right by
            // reassociation, then plain right parentheses. Each call removes one layer, so
            // simplification must call it repeatedly.
            if (LeftSideParen)
            {
                return SetLeftChildParen(false);
            }

            if (RightChild is Addition)
            {
                // When AssociateLeft fails on a right sum, control falls to the next check. That
                // check cannot clear the forced parentheses either, so the method ends in the
                // error below.
                var ans = AssociateLeft();
                if (!ans.Error)
                {
                    // The reassociation is reworded and re-rated as a parenthesis removal, because
                    // that is how a+(b+c) → (a+b)+c reads to the user.
                    ans.Explanation = new Explanation("Remove parentheses around {0}.", RightChild);
                    ans.Difficulty = DifficultyMap.RemoveParentheses;
                    return (Addition)ans;
                }
            }

            if (RightSideParen)
            {
                var ans = SetRightChildParen(false);
                if (!ans.Error)
                {
                    return ans;
                }
            }

            return MakeError(new Explanation("No parentheses can be removed from {0}.", this));
        }

        internal Addition AssociateFullyLeft()
        {
            // The single step is repeated by ApplyRepeatedly. When anything changed, the chain is
            // shown as one step explained as removing parentheses.
            var ans = (Addition)ApplyRepeatedly<Addition>(x => x.AssociateFullyLeftStep());
            if (!ReferenceEquals(ans, this))
            {
                ans = (Addition)ans.SkipIntermediateSteps(this, new Explanation("Remove unnecessary parentheses."));
            }

            return ans;
        }

        internal Addition AssociateFullyLeftStep()
        {
            // The first sum node found whose right child is itself a sum is reassociated in place.
            // For example, a+(b+(c+d)) changes one nesting level per call.
            var target = Enumerate<Addition>(true, true).FirstOrDefault(x => x.RightChild is Addition);
            if (target != null)
            {
                return (Addition)Apply<Addition>(target, x => x.AssociateLeft());
            }

            // Returning this, the same reference, signals that no nested right sum remains.
            return this;
        }

        /// <summary>
        /// Makes a left-nested sum from a list of terms; an empty list gives 0.
        /// </summary>
        internal static Node MakeFromList(List<Node> terms)
        {
            if (!terms.Any())
            {
                // The 0 is converted implicitly to a Node; with one term, Aggregate below returns
                // that term unchanged.
                return 0;
            }

            // Aggregate folds from the left, so [a,b,c] becomes (a+b)+c. Each Addition is built
            // through the constructor, so FixSyntax sets the flags again at every level.
            return terms.Aggregate((current, next) => new Addition(current, next));
        }

        internal static Node MakeFromTermArray(Node[] terms)
        {
            return MakeFromList(terms.ToList());
        }

        /// <summary>
        /// Moves the given terms to the front of the sum, so they form one subtree, e.g. a+b+c+d
        /// grouped on b and d gives ((b+d)+a)+c.
        /// </summary>
        internal Addition MoveLeftUntilGrouped(List<Node> group)
        {
            // The group is matched against the flattened terms with Contains, in the sum's own
            // order. If a grouped term appears twice in the sum but once in the group, the counts
            // differ and the result is an error.
            var terms = EnumerateOver<Addition>().ToList();
            var grouped = terms.Where(group.Contains).ToList();
            if (grouped.Count != group.Count)
            {
                return MakeError(new Explanation("Could not find all terms to group in {0}.", this));
            }

            // Grouped terms come first, then the rest in their old order. For a+b+c+d with group
            // [b,d], this gives [b,d,a,c], which MakeFromList builds as ((b+d)+a)+c.
            var reordered = grouped.Concat(terms.Where(x => !group.Contains(x))).ToList();
            // When the grouped terms already lead the sum, this node is returned and no move step
            // is recorded.
            if (reordered.SequenceEqual(terms))
            {
                return this;
            }

            var result = MakeFromList(reordered);
            return (Addition)result.SkipIntermediateSteps(this, new Explanation("Move terms."), DifficultyMap.Move);
        }

        internal override RationalNumber EvaluateRationals()
        {
            var left = LeftChild as RationalNumber;
            var right = RightChild as RationalNumber;
            // Only literal rational children are accepted; an unreduced child such as 1+2 must
            // first go through MakeRationalNumber.
            if (left == null)
            {
                return RationalNumber.MakeError(new Explanation("Addition of rationals cannot evaluate {0}.", LeftChild));
            }

            if (right == null)
            {
                return RationalNumber.MakeError(new Explanation("Addition of rationals cannot evaluate {0}.", RightChild));
            }

            var sum = new RationalNumber(left.Value + right.Value);
            // A negative right value is worded as subtraction, with a matching difficulty. For
            // example, 5+(-3) reads "Subtract 3 from 5 to get 2".
            var expl = right.Value < 0
                ? new Explanation("Subtract {0} from {1} to get {2}.", right.Negate(), left, sum)
                : new Explanation("Add {0} and {1} to get {2}.", left, right, sum);
            return (RationalNumber)sum.SkipIntermediateSteps(this, expl, right.Value < 0 ? DifficultyMap.SubtractRationals : DifficultyMap.AddRationals);
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            Addition current = this;
            // The left child is reduced first and swapped into the rebuilt node, then the right
            // child, so an error from the left is returned before the right is tried.
            var left = current.LeftChild.MakeRationalNumber(so);
            if (left.Error)
            {
                return left;
            }

            current = (Addition)current.ReplaceLeft(left);
            var right = current.RightChild.MakeRationalNumber(so);
            if (right.Error)
            {
                return right;
            }

            current = (Addition)current.ReplaceRight(right);
            // Both children are now rational literals, so EvaluateRationals adds them and supplies
            // the final step.
            return current.EvaluateRationals();
        }

        internal override double MakeDoubleApproximation()
        {
            // The sum is a plain double addition of both sides' approximations, with no rounding.
            return LeftChild.MakeDoubleApproximation() + RightChild.MakeDoubleApproximation();
        }

        internal override bool IsPolynomial()
        {
            return LeftChild.IsPolynomial() && RightChild.IsPolynomial();
        }

        /// <summary>
        /// Adds two terms: numbers, like terms (3x+2x = 5x, 2√3+√3 = 3√3), fractions and, when the options combine
        /// numeric logs, logs of one base.
        /// </summary>
        internal override Node Evaluate(SimplifyOptions so = null)
        {
            // A constant of integration is never merged with other terms.
            if (LeftChild.Any<Node>(x => x is SubstitutionVariable && ((SubstitutionVariable)x).Name == "C") || RightChild.Any<Node>(x => x is SubstitutionVariable && ((SubstitutionVariable)x).Name == "C"))
            {
                // The search covers each child at any depth, so 2C+3 is refused as well as C+3.
                return Node.MakeError(new Explanation("Should not combine constants of integration."));
            }

            // Evaluate tries, in order: identities, two rationals, equal denominators, a common
            // denominator, logs, then like terms. The first that succeeds is returned.
            var ans = ApplyLeftOrRightIdentity();
            if (!ReferenceEquals(ans, this) && !ans.Error)
            {
                return ans;
            }

            if (LeftChild is RationalNumber && RightChild is RationalNumber)
            {
                return EvaluateRationals();
            }

            var leftFraction = LeftChild as Fraction;
            var rightFraction = RightChild as Fraction;
            // Denominators are compared by value, not written form. For example, 1/x+2/x becomes
            // (1+2)/x, with this node as the fraction's step parent.
            if (leftFraction != null && rightFraction != null && leftFraction.Denominator.ValueEquals(rightFraction.Denominator))
            {
                var numerator = new Addition(leftFraction.Numerator, rightFraction.Numerator);
                return new Fraction(numerator, leftFraction.Denominator, false, false, this, new Explanation("Combine the numerators over the common denominator.")) { Difficulty = DifficultyMap.CombineFractions };
            }

            // Numbers and numeric fractions are added over a common denominator: 2+3/4 = (2*4+3)/4;
            // so are two rational expressions: 1/x+2/(x+1) = (1(x+1)+2x)/(x(x+1)), but not those
            // DivideIt split apart (Fraction.DistributeDenominator: (x-1)/(x+2) = x/(x+2)-1/(x+2)).
            if ((LeftChild.IsTypeIgnoreNegative<Fraction>() || RightChild.IsTypeIgnoreNegative<Fraction>()) && !LeftChild.Any<Variable>() && !RightChild.Any<Variable>()
                || (so == null || !so.DivideIt) && leftFraction != null && RightChild.AsTypeIgnoreNegative<Fraction>() is Fraction subtracted && (leftFraction.Denominator.Any<Variable>() || subtracted.Denominator.Any<Variable>()))
            {
                // CombineFractions works on every term of this flattened sum, not just the two
                // children. For 2+3/4 it gives (2·4+3)/4. On error, control continues to the log
                // and like-term checks.
                var combined = CombineFractions();
                if (!combined.Error)
                {
                    return combined;
                }
            }

            // Logs of one base are condensed when the options combine numeric logs:
            // log(a)+log(b) = log(ab), log(a)-log(b) = log(a/b).
            var leftLog = LeftChild as Log;
            // A leading negative is stripped from the right side, so log(a)-log(b) is still found.
            // Whether RightChild itself is a Log then decides product or quotient.
            var rightLog = (RightChild.HasLeadingNegative() ? RightChild.Negate() : RightChild) as Log;
            // The options must be non-null, so Evaluate(null) never condenses logs. The bases are
            // compared by value.
            if (so != null && so.CombineNumericLogs && !so.DontCombineLog && leftLog != null && rightLog != null && leftLog.Base.ValueEquals(rightLog.Base))
            {
                // Both arguments are cloned into the new product or fraction, and the result shows
                // its base only if the left log did.
                var argument = RightChild is Log ? (Node)new Multiplication(leftLog.Argument.Clone(), rightLog.Argument.Clone()) : new Fraction(leftLog.Argument.Clone(), rightLog.Argument.Clone());
                return new Log(leftLog.Base.Clone(), argument, leftLog.ShowBase).SkipIntermediateSteps(this, new Explanation("Combine {0} using the {1} rule of logarithms.", this, RightChild is Log ? "product" : "quotient"), DifficultyMap.AddTerms);
            }

            // The like-term branch runs only when a variable, the imaginary unit or a radical is
            // present; plain numbers were handled above.
            if (LeftChild.Any<Variable>() || RightChild.Any<Variable>() || Any<Constant>(x => x.Equals(Imaginary.Unit)) || Any<Radical>())
            {
                // A side that is not a product is turned into one by
                // InsertMultiplicationLeftIdentity, so both sides can be read as coefficient times
                // rest.
                var left = LeftChild as Multiplication ?? LeftChild.InsertMultiplicationLeftIdentity();
                var right = RightChild as Multiplication ?? RightChild.InsertMultiplicationLeftIdentity();
                var leftCoefficient = left.LeftChild as RationalNumber;
                var rightCoefficient = right.LeftChild as RationalNumber;
                // Only a rational left factor counts as the coefficient, and the rests must be
                // equal by value. For example, 3x+2x reads coefficients 3 and 2 over x.
                if (leftCoefficient != null && rightCoefficient != null && left.RightChild.ValueEquals(right.RightChild))
                {
                    var coefficient = new RationalNumber(leftCoefficient.Value + rightCoefficient.Value);
                    Node sum;
                    // A zero coefficient, as for 2x and -2x read as 2 and -2, gives 0. A
                    // coefficient of one gives the bare rest; any other gives coefficient·rest.
                    if (coefficient.IsZero())
                    {
                        sum = RationalNumber.Zero;
                    }
                    else if (coefficient.Equals(RationalNumber.One))
                    {
                        sum = left.RightChild.Clone();
                    }
                    else
                    {
                        sum = new Multiplication(coefficient, left.RightChild.Clone());
                    }

                    return sum.SkipIntermediateSteps(this, new Explanation("Add {0} and {1} to get {2}.", LeftChild, RightChild, sum), DifficultyMap.AddTerms);
                }
            }

            // This error is what MoveAndCombineStep relies on to skip a pair of terms that cannot
            // be added.
            return Node.MakeError(new Explanation("Addition can only evaluate like terms."));
        }

        /// <summary>
        /// Combines the first pair of terms of this sum that can be added, keeping the other terms in
        /// order; the combined term takes the place of the first of the pair.
        /// </summary>
        internal Node MoveAndCombineStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                // Default options are created so every Evaluate below receives a non-null
                // SimplifyOptions.
                so = new SimplifyOptions();
            }

            var terms = EnumerateOver<Addition>().ToList();
            // Pairs are tried in order i<j, and the first pair that Evaluate accepts wins. For
            // a+3x+b+2x, the pair (3x,2x) at indices 1 and 3 gives a+5x+b.
            for (int i = 0; i < terms.Count; i++)
            {
                for (int j = i + 1; j < terms.Count; j++)
                {
                    var ans = new Addition(terms[i], terms[j]).Evaluate(so);
                    if (ans.Error)
                    {
                        continue;
                    }

                    // The terms are copied so the list being scanned is left untouched. The later
                    // term is removed and the combined one takes the earlier position.
                    var newTerms = new List<Node>(terms);
                    newTerms.RemoveAt(j);
                    newTerms[i] = ans;
                    // The explanation from Evaluate is reused when present, so the step tells
                    // which terms were added.
                    return MakeFromList(newTerms).SkipIntermediateSteps(this, ans.Explanation ?? new Explanation("Combine like terms."), DifficultyMap.AddTerms);
                }
            }

            // The same reference signals that no pair combines, which BasicSimplifyStep checks
            // with ReferenceEquals.
            return this;
        }

        /// <summary>
        /// Combines the factors inside each term, then the like terms of the sum.
        /// </summary>
        internal Node CombineFactorsThenTerms(SimplifyOptions so = null)
        {
            // Factors inside each product are combined first, so coefficients are collapsed before
            // terms are compared as like terms; the second pass then runs on the result of the
            // first.
            Node result = ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep(so));
            result = result.ApplyCompletely<Addition>(x => x.MoveAndCombineStep(so));
            // Neither pass changed anything, so this node is returned and no step is recorded.
            if (ReferenceEquals(result, this))
            {
                return this;
            }

            return result.MakeMoreDetail(this, new Explanation("Combine like terms."), DifficultyMap.AddTerms);
        }

        /// <summary>
        /// Writes the sum as one fraction over a common denominator; a term that is not a fraction
        /// counts as itself over 1.
        /// </summary>
        internal Node CombineFractions()
        {
            var terms = EnumerateOver<Addition>().ToList();
            // A term counts as a fraction even behind a leading minus; with none, the result is an
            // error.
            if (!terms.Any(x => x.IsTypeIgnoreNegative<Fraction>()))
            {
                return Fraction.MakeError(new Explanation("There are no fractions to combine in {0}.", this));
            }

            var denominators = new List<Node>();
            // Distinct denominators are kept in order of first appearance. The common denominator
            // is their product, not a least common multiple, so 1/2+1/4 goes over 2·4.
            foreach (var term in terms.Select(x => x.AsTypeIgnoreNegative<Fraction>()).Where(x => x != null))
            {
                if (!denominators.Any(x => x.ValueEquals(term.Denominator)))
                {
                    denominators.Add(term.Denominator);
                }
            }

            var numerators = new List<Node>();
            foreach (var term in terms)
            {
                // A subtracted fraction -a/b puts -a over the common denominator.
                var fraction = term.AsTypeIgnoreNegative<Fraction>();
                // A term that is not a fraction keeps itself as numerator. A plain fraction gives
                // its numerator, and a negated fraction gives its numerator negated.
                var factors = new List<Node> { fraction == null ? term : term is Fraction ? fraction.Numerator : fraction.Numerator.Negate() };
                // Each numerator is multiplied by every denominator other than its own. For
                // 1/x+2/(x+1), this gives 1·(x+1) and 2·x over x·(x+1).
                factors.AddRange(denominators.Where(x => fraction == null || !x.ValueEquals(fraction.Denominator)).Select(x => x.Clone()));
                // A single factor is used bare, avoiding a one-factor product.
                numerators.Add(factors.Count == 1 ? factors[0] : Multiplication.MakeFromList(factors));
            }

            // The denominators are cloned into the product, so the nodes are not shared with the
            // numerators that also use them.
            var denominator = denominators.Count == 1 ? denominators[0] : Multiplication.MakeFromList(denominators.Select(x => x.Clone()).ToList());
            return new Fraction(MakeFromList(numerators), denominator, false, false, this, new Explanation("Combine the fractions over a common denominator.")) { Difficulty = DifficultyMap.CombineFractions };
        }

        /// <summary>
        /// Factors the greatest common monomial factor out of every term.
        /// </summary>
        internal Multiplication FactorTermGCD()
        {
            var gcd = Node.MonomialGCD(this);
            // A null GCD or a GCD of one means there is nothing to factor, so the result is an
            // error.
            if (gcd == null || gcd.Equals(RationalNumber.One))
            {
                return Multiplication.MakeError(new Explanation("The terms of {0} have no common factor.", this));
            }

            return FactorOut(gcd);
        }

        /// <summary>
        /// Factors a node out of every term: ab+ac = a(b+c).
        /// </summary>
        internal override Multiplication FactorOut(Node factor)
        {
            var rests = new List<Node>();
            foreach (var term in EnumerateOver<Addition>())
            {
                // Every term must factor; one failure hands the whole sum to the base FactorOut
                // instead.
                var factored = term.FactorOut(factor);
                if (factored.Error)
                {
                    return base.FactorOut(factor);
                }

                // Each factored term is expected as factor·rest, so its right child is the part
                // kept inside the parentheses.
                rests.Add(factored.RightChild);
            }

            // For ab+ac with factor a, the rests [b,c] give a·(b+c), with the factor cloned.
            var result = new Multiplication(factor.Clone(), MakeFromList(rests));
            return (Multiplication)result.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
        }

        /// <summary>
        /// Returns the sum with the sign of its right term changed, e.g. √2+1 gives √2-1; an error for a
        /// sum with no radical, which has nothing to rationalize.
        /// </summary>
        internal Addition GetRadicalConjugate()
        {
            // The check finds a radical anywhere in the sum, not in a particular term.
            if (!Any<Radical>())
            {
                return MakeError(new Explanation("{0} has no radical to rationalize.", this));
            }

            // Only the right term's sign changes, and right parentheses are reset. For √2+1, this
            // gives √2-1, with the minus shown by the implied operator.
            return new Addition(LeftChild, RightChild.Negate(), true, LeftSideParen, false, this, new Explanation("Find the conjugate of {0}.", this));
        }

        /// <summary>
        /// Drops a constant of integration C from the sum.
        /// </summary>
        internal Node RemoveConstantOfIntegration()
        {
            // Only a C that is itself a term of the flattened sum is found. When there is none,
            // this node is returned.
            var c = EnumerateOver<Addition>().FirstOrDefault(x => x is SubstitutionVariable && ((SubstitutionVariable)x).Name == "C");
            if (c == null)
            {
                return this;
            }

            return RemoveOver<Addition>(c).SkipIntermediateSteps(this, new Explanation("Remove the constant of integration."));
        }

        #region Factoring

        /// <summary>
        /// Factors out the common monomial, else tries the special forms and a rational root; each
        /// factor found is factored further. The sum itself is returned when nothing applies.
        /// </summary>
        public override Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            // A sum of numbers is evaluated, not factored: 1+1 would match a^3+b^3 again and again.
            if (!Any<Variable>())
            {
                return this;
            }

            // The methods are tried in this order, and the first that does not return an error
            // wins. Its result then has its own FindFactoredForm called, so the factors found can
            // be factored further.
            foreach (var method in new Func<Node>[] { FactorTermGCD, FactorByDifferenceOfSquares, FactorByDifferenceOfCubes, FactorBySumOfCubes, FactorByPerfectSquare, FactorRationalRoot })
            {
                var result = method();
                if (!result.Error)
                {
                    return result.FindFactoredForm(so, trySlowMethods);
                }
            }

            return this;
        }

        /// <summary>
        /// a^2-b^2 = (a+b)(a-b).
        /// </summary>
        internal Node FactorByDifferenceOfSquares()
        {
            // First tries left² minus right². For x²-9, the right child -9 is negated to 9, giving
            // a=x, b=3 and (x+3)(x-3).
            var a = Root(LeftChild, 2);
            var b = Root(RightChild.Negate(), 2);
            if (a == null || b == null)
            {
                // -b^2+a^2
                a = Root(RightChild, 2);
                b = Root(LeftChild.Negate(), 2);
            }

            if (a == null || b == null)
            {
                return Node.MakeError(new Explanation("{0} is not a difference of squares.", this));
            }

            // a and b are used in the first factor and clones in the second, so the two factors
            // share no nodes.
            var result = new Multiplication(new Addition(a, b), new Addition(a.Clone(), b.Clone().Negate()));
            return result.SkipIntermediateSteps(this, new Explanation("Factor {0} as a difference of squares.", this), DifficultyMap.Factor);
        }

        /// <summary>
        /// a^3-b^3 = (a-b)(a^2+ab+b^2).
        /// </summary>
        internal Node FactorByDifferenceOfCubes()
        {
            // For x³-8, a=x and b=2 give (x-2)(x²+x·2+2²); the second factor is built
            // unsimplified.
            var a = Root(LeftChild, 3);
            var b = Root(RightChild.Negate(), 3);
            if (a == null || b == null)
            {
                // -b^3+a^3
                a = Root(RightChild, 3);
                b = Root(LeftChild.Negate(), 3);
            }

            if (a == null || b == null)
            {
                return Node.MakeError(new Explanation("{0} is not a difference of cubes.", this));
            }

            // The three terms are cloned, so the later use of a and b in the first factor shares
            // nothing with them.
            var square = MakeFromList(new List<Node> { new Exponentiation(a.Clone(), 2), new Multiplication(a.Clone(), b.Clone()), new Exponentiation(b.Clone(), 2) });
            var result = new Multiplication(new Addition(a, b.Negate()), square);
            return result.SkipIntermediateSteps(this, new Explanation("Factor {0} as a difference of cubes.", this), DifficultyMap.Factor);
        }

        /// <summary>
        /// a^3+b^3 = (a+b)(a^2-ab+b^2).
        /// </summary>
        internal Node FactorBySumOfCubes()
        {
            var a = Root(LeftChild, 3);
            // No swapped attempt is made here; both sides are taken as positive cubes.
            var b = Root(RightChild, 3);
            if (a == null || b == null)
            {
                return Node.MakeError(new Explanation("{0} is not a sum of cubes.", this));
            }

            // The middle term is negated: x³+27 gives (x+3)(x²+-(x·3)+3²).
            var square = MakeFromList(new List<Node> { new Exponentiation(a.Clone(), 2), new Multiplication(a.Clone(), b.Clone()).Negate(), new Exponentiation(b.Clone(), 2) });
            var result = new Multiplication(new Addition(a, b), square);
            return result.SkipIntermediateSteps(this, new Explanation("Factor {0} as a sum of cubes.", this), DifficultyMap.Factor);
        }

        /// <summary>
        /// a^2+2ab+b^2 = (a+b)^2 and a^2-2ab+b^2 = (a-b)^2.
        /// </summary>
        internal Node FactorByPerfectSquare()
        {
            var terms = EnumerateOver<Addition>().ToList();
            // Exactly three flattened terms are needed. The first and last must be perfect
            // squares, and the middle must sit at index 1, so x²+9+6x does not match.
            if (terms.Count == 3)
            {
                var a = Root(terms[0], 2);
                var b = Root(terms[2], 2);
                if (a != null && b != null)
                {
                    foreach (var sign in new[] { b, b.Negate() })
                    {
                        // Both signs are tried. For x²+6x+9, a=x and b=3 build 2·(x·3), which
                        // matches 6x numerically, giving (x+3)².
                        var middle = new Multiplication(2, new Multiplication(a, sign));
                        if (NumericallyEqual(middle, terms[1]))
                        {
                            var result = new Exponentiation(new Addition(a.Clone(), sign.Clone()), 2);
                            return result.SkipIntermediateSteps(this, new Explanation("Factor {0} as a perfect square.", this), DifficultyMap.Factor);
                        }
                    }
                }
            }

            return Node.MakeError(new Explanation("{0} is not a perfect square trinomial.", this));
        }

        /// <summary>
        /// The n-th root of a term when it is plainly a power: a rational perfect power, x^k with k a
        /// multiple of n, or a product of such factors. Null otherwise.
        /// </summary>
        private static Node Root(Node term, int n)
        {
            var rational = term as RationalNumber;
            if (rational != null)
            {
                // Only positive integers are rooted; zero, negatives and non-integers give null.
                if (rational.Value <= 0 || !rational.IsInteger())
                {
                    return null;
                }

                // The root is rounded in double and checked by raising it back. For 27 with n=3
                // this gives 3; for 12 with n=2, 3² is 9, not 12, so null.
                var root = Math.Round(Math.Pow((double)rational.Value, 1.0 / n));
                return Math.Pow(root, n) == (double)rational.Value ? new RationalNumber((decimal)root) : null;
            }

            var power = term as Exponentiation;
            if (power != null)
            {
                var exponent = power.Exponent as RationalNumber;
                // The exponent must be an integer multiple of n. For example, x⁶ with n=2 gives
                // x³, and x² gives bare x.
                if (exponent == null || !exponent.IsInteger() || exponent.Value % n != 0)
                {
                    return null;
                }

                var newExponent = exponent.Value / n;
                return newExponent == 1 ? power.Base.Clone() : new Exponentiation(power.Base.Clone(), new RationalNumber(newExponent));
            }

            var product = term as Multiplication;
            if (product != null)
            {
                // Both factors of a product must have roots. For example, 4·x² with n=2 gives 2·x;
                // a bare variable has no root here.
                var left = Root(product.LeftChild, n);
                var right = Root(product.RightChild, n);
                return left == null || right == null ? null : new Multiplication(left, right);
            }

            return null;
        }

        /// <summary>
        /// Compares two expressions by their values at two sample points of their variables.
        /// </summary>
        private static bool NumericallyEqual(Node a, Node b)
        {
            // The distinct variable names of both sides are collected, so each side is evaluated
            // at the same values.
            var names = a.Enumerate<Variable>().Concat(b.Enumerate<Variable>()).Select(x => x.Name).Distinct().ToList();
            foreach (var sample in new[] { 1.37m, 2.61m })
            {
                var dict = new SortedDictionary<string, Node>();
                for (int i = 0; i < names.Count; i++)
                {
                    // The i-th name gets sample+i. For names [x,y], the first pass uses x=1.37,
                    // y=2.37 and the second x=2.61, y=3.61.
                    dict[names[i]] = new RationalNumber(sample + i);
                }

                var x = a.Substitute(dict).MakeDoubleApproximation();
                var y = b.Substitute(dict).MakeDoubleApproximation();
                // The tolerance is relative, 1e-9 times max(1,|x|). NaN on either side means not
                // equal; agreement at both sample points counts as equal.
                if (double.IsNaN(x) || double.IsNaN(y) || Math.Abs(x - y) > 1e-9 * Math.Max(1, Math.Abs(x)))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Trig identities

        private Node ApplyIdentity(string rule, string target, string explanation)
        {
            // Each pattern string is parsed once by Node.Make and cached in the shared static
            // dictionary, keyed by its text.
            var ruleNode = Patterns.GetOrAdd(rule, Node.Make);
            var targetNode = Patterns.GetOrAdd(target, Node.Make);
            // The parsed rule and target go to Transform with the trig difficulty and the given
            // explanation.
            return Transform(ruleNode, targetNode, new Explanation(explanation), null, DifficultyMap.Trig);
        }

        /// <summary>
        /// Tries every Pythagorean identity in <see cref="PartialMatchDictionary.SimplifyTrigIdentAddition"/>; error when none applies.
        /// </summary>
        internal Node ApplyPythagoreanIdentity()
        {
            // The first result from ApplyAll that is not an error is returned.
            var ans = PartialMatchDictionary.SimplifyTrigIdentAddition.ApplyAll(this).FirstOrDefault(x => !x.Error);
            return ans ?? Node.MakeError(new Explanation("No Pythagorean identity applies to {0}.", this));
        }

        internal Node ApplySin2PlusCos2()
        {
            // Each wrapper passes a rule, its replacement and the shown explanation to
            // ApplyIdentity; the rule and target strings are also the keys of the Patterns cache.
            return ApplyIdentity("sin(x)^2+cos(x)^2", "1", "Apply the Pythagorean identity sin²(x)+cos²(x)=1.");
        }

        internal Node ApplyOneMinusSin2()
        {
            return ApplyIdentity("1-sin(x)^2", "cos(x)^2", "Apply the Pythagorean identity 1-sin²(x)=cos²(x).");
        }

        internal Node ApplyOneMinusCos2()
        {
            return ApplyIdentity("1-cos(x)^2", "sin(x)^2", "Apply the Pythagorean identity 1-cos²(x)=sin²(x).");
        }

        internal Node ApplyCosSqrMinusSinSqr()
        {
            return ApplyIdentity("cos(x)^2-sin(x)^2", "cos(2x)", "Apply the double-angle identity cos²(x)-sin²(x)=cos(2x).");
        }

        internal Node TransformOnePlusCot2ToCsc2()
        {
            return ApplyIdentity("1+cot(x)^2", "csc(x)^2", "Apply the Pythagorean identity 1+cot²(x)=csc²(x).");
        }

        internal Node TransformTan2PlusOneToSec2()
        {
            return ApplyIdentity("tan(x)^2+1", "sec(x)^2", "Apply the Pythagorean identity tan²(x)+1=sec²(x).");
        }

        internal Node TransformSec2MinusOneToTan2()
        {
            return ApplyIdentity("sec(x)^2-1", "tan(x)^2", "Apply the Pythagorean identity sec²(x)-1=tan²(x).");
        }

        internal Node TransformSec2MinusTan2ToOne()
        {
            return ApplyIdentity("sec(x)^2-tan(x)^2", "1", "Apply the Pythagorean identity sec²(x)-tan²(x)=1.");
        }

        internal Node TransformCsc2MinusOneToCot2()
        {
            return ApplyIdentity("csc(x)^2-1", "cot(x)^2", "Apply the Pythagorean identity csc²(x)-1=cot²(x).");
        }

        internal Node TransformCsc2MinusCot2ToOne()
        {
            return ApplyIdentity("csc(x)^2-cot(x)^2", "1", "Apply the Pythagorean identity csc²(x)-cot²(x)=1.");
        }

        #endregion

        #region Simplify

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // An option set already recorded as failing on this node returns an error at once,
            // without trying again.
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError(new Explanation("Not attempting simplification because it failed previously."));
            }

            var ret = SimplifyStepInternal(so);
            // Returning this unchanged is recorded as a failure too, so the next call with the
            // same options gets an error instead of this.
            if (ret.Error || ReferenceEquals(ret, this))
            {
                failedSimplifyAttempts.Add(so);
            }

            return ret;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so)
        {
            // The terms are simplified first, one step at a time.
            var ans = base.SimplifyStep(so);
            if (!ans.Error && !ReferenceEquals(ans, this))
            {
                return ans;
            }

            ans = ApplyPythagoreanIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            return BasicSimplifyStep(so);
        }

        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // Parentheses are removed before like terms are combined; each branch returns as soon
            // as it changes something.
            var ans = RemoveExtraParentheses();
            if (!ans.Error && !ReferenceEquals(ans, this))
            {
                return ans;
            }

            var combined = MoveAndCombineStep(so);
            if (!combined.Error && !ReferenceEquals(combined, this))
            {
                return combined;
            }

            // When neither removing parentheses nor combining changes anything, the base class's
            // basic step is tried.
            return base.BasicSimplifyStep(so);
        }

        internal override Node GetSortedForm(bool descend = true, bool recurse = true)
        {
            // The flattened terms are taken, and each is sorted in turn when recurse is set.
            var terms = EnumerateOver<Addition>().ToArray();
            if (recurse)
            {
                terms = terms.Select(x => x.GetSortedForm(descend, true)).ToArray();
            }

            // OrderBy is stable, so terms that the comparer ranks equal keep their order. With
            // descend false, the sorted array is reversed.
            var sorted = terms.OrderBy(x => x, ComparerPolynomialFormAddition.Comparer()).ToArray();
            if (!descend)
            {
                Array.Reverse(sorted);
            }

            var result = MakeFromTermArray(sorted);
            // An unchanged order and form returns this, so no reorder step is recorded.
            if (Equals(result))
            {
                return this;
            }

            return result.SkipIntermediateSteps(this, new Explanation("Reorder terms."), DifficultyMap.Move);
        }

        #endregion

        #region Matching

        internal IEnumerable<Addition> AdditionAssociate()
        {
            BinaryOperation rightAssociate = this;
            BinaryOperation leftAssociate = this;
            // Right and left reassociation alternate, each starting from the original and
            // continuing from its own last result. Every success is yielded, and the loop ends
            // once both have returned errors.
            while (!rightAssociate.Error || !leftAssociate.Error)
            {
                if (!rightAssociate.Error)
                {
                    rightAssociate = rightAssociate.AssociateRight();
                    if (!rightAssociate.Error)
                    {
                        yield return (Addition)rightAssociate;
                    }
                }

                if (!leftAssociate.Error)
                {
                    leftAssociate = leftAssociate.AssociateLeft();
                    if (!leftAssociate.Error)
                    {
                        yield return (Addition)leftAssociate;
                    }
                }
            }
        }

        /// <summary>
        /// This sum in its orders and groupings, for matching a pattern a+b against it.
        /// </summary>
        internal override IEnumerable<Addition> MakeAddition()
        {
            // The forms yielded are: this node; its commuted form, only when the children differ;
            // associations of both; commutations of those associations; and associations of the
            // commutations. The same form may appear more than once.
            yield return this;
            var commuted = this;
            if (!LeftChild.Equals(RightChild))
            {
                commuted = CommuteAddition();
                yield return commuted;
            }

            // The associations are materialised because they are read twice: yielded here and
            // commuted below.
            var associate = AdditionAssociate().ToList();
            foreach (var assoc in associate)
            {
                yield return assoc;
            }

            foreach (var assoc in commuted.AdditionAssociate())
            {
                yield return assoc;
            }

            var associateThenCommute = associate.Select(x => x.CommuteAddition()).ToList();
            foreach (var comm in associateThenCommute)
            {
                yield return comm;
            }

            foreach (var assoc in associateThenCommute.SelectMany(x => x.AdditionAssociate()))
            {
                yield return assoc;
            }
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // A fresh MatchObject is made when none is given, otherwise a child of the given one.
            mo = mo == null ? new MatchObject() : mo.MakeChild();

            // In part-matching mode the pattern may match any child of a source that is not a sum.
            if (matchPart && !limitMatchPartDepth && !(source is Addition))
            {
                foreach (var part in source.Children())
                {
                    foreach (var subMatch in Match(part, mo, true, false))
                    {
                        // The match is copied to a local for the lambda. Steps becomes the source
                        // with this part replaced by the match's steps, so the result shows the
                        // whole expression.
                        var capturedMatch = subMatch;
                        subMatch.Steps = source.Apply(part, x => capturedMatch.Steps);
                        yield return subMatch;
                    }
                }
            }

            // An optional addend may be absent, so the other addend alone may match the source.
            if (mo.IsOptional(LeftChild))
            {
                // The right child alone is matched against the whole source under the same
                // MatchObject.
                foreach (var subMatch in RightChild.Match(source, mo))
                {
                    yield return subMatch;
                }
            }

            if (mo.IsOptional(RightChild))
            {
                foreach (var subMatch in LeftChild.Match(source, mo))
                {
                    yield return subMatch;
                }
            }

            if (!(source is Addition))
            {
                // The matching below needs a sum source; an optional or part match above may
                // already have yielded results.
                yield break;
            }

            // Each order and grouping of the source from MakeAddition is tried, so a pattern a+b
            // can match any pair of groupings.
            foreach (var target in source.MakeAddition())
            {
                if (matchPart)
                {
                    foreach (var part in target.Children())
                    {
                        foreach (var subMatch in Match(part, mo, true, limitMatchPartDepth))
                        {
                            var capturedMatch = subMatch;
                            subMatch.Steps = target.Apply(part, x => capturedMatch.Steps);
                            yield return subMatch;
                        }
                    }
                }

                // The left child is matched first and its steps are set into the target. The right
                // child is then matched under the left's bindings, and the steps are updated
                // again.
                foreach (var moLeft in LeftChild.Match(target.LeftChild, mo))
                {
                    moLeft.Steps = target.ReplaceLeft(moLeft.Steps);
                    foreach (var moRight in RightChild.Match(target.RightChild, moLeft))
                    {
                        moRight.Steps = ((BinaryOperation)moLeft.Steps).ReplaceRight(moRight.Steps);
                        // Every left and right combination is yielded, with MatchNode set to the
                        // final steps, so one source can give many matches.
                        moRight.MatchNode = moRight.Steps;
                        yield return moRight;
                    }
                }
            }
        }

        #endregion

        #region Output

        private string Wrap(string s, bool paren)
        {
            return paren ? "(" + s + ")" : s;
        }

        public override string ToString()
        {
            // With ImpliedOperator set, no "+" is written and the right child's own minus appears,
            // so x+(-y) prints as "x-y".
            return Wrap(LeftChild.ToString(), LeftSideParen) + (ImpliedOperator ? "" : "+") + Wrap(RightChild.ToString(), RightSideParen);
        }

        public override string ToAsciiMath()
        {
            return Wrap(LeftChild.ToAsciiMath(), LeftSideParen) + (ImpliedOperator ? "" : "+") + Wrap(RightChild.ToAsciiMath(), RightSideParen);
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Wrap(LeftChild.ToSeoText(options), LeftSideParen) + (ImpliedOperator ? "" : "+") + Wrap(RightChild.ToSeoText(options), RightSideParen);
        }

        public override string ToLatex()
        {
            // LaTeX uses \left( and \right) so the brackets scale with their contents.
            var left = LeftChild.ToLatex();
            if (LeftSideParen)
            {
                left = @"\left(" + left + @"\right)";
            }

            var right = RightChild.ToLatex();
            if (RightSideParen)
            {
                right = @"\left(" + right + @"\right)";
            }

            return left + (ImpliedOperator ? "" : "+") + right;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // sb holds the indentation string of depth spaces, not a StringBuilder; it prefixes
            // each tag written at this level.
            var sb = new string(' ', depth);
            var left = LeftChild.ToMathML(ci, depth + 1);
            if (LeftSideParen)
            {
                left = sb + "<mfenced><mrow>\n" + left + sb + "</mrow></mfenced>\n";
            }

            // A subtraction (the right side carries its minus) writes the minus as the operator between
            // the sides, as the editor does, so MathMLParser reads it back as a subtraction.
            bool minus = ImpliedOperator && !RightSideParen && RightChild.HasLeadingNegative();
            // When the minus is written as the operator, the right child is negated first, so
            // x+(-y) renders x, then <mo>-</mo>, then y, with no double minus.
            var right = (minus ? RightChild.Negate() : RightChild).ToMathML(ci, depth + 1);
            if (RightSideParen)
            {
                right = sb + "<mfenced><mrow>\n" + right + sb + "</mrow></mfenced>\n";
            }

            // Three cases for the operator: minus when the right side leads with a negative,
            // nothing for any other implied operator, otherwise an explicit plus.
            return sb + "<mrow>\n" + left + (minus ? sb + "<mo>-</mo>\n" : ImpliedOperator ? "" : sb + "<mo>+</mo>\n") + right + sb + "</mrow>\n";
        }

        /// <summary>
        /// In solver format every term carries its sign, and a parenthesised term is written "+(...)".
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            var left = LeftChild.ToSolverFormat();
            if (LeftSideParen)
            {
                left = "+(" + left + ")";
            }

            // ImpliedOperator is not consulted here; the sign comes from the right child's own
            // text.
            var right = RightChild.ToSolverFormat();
            if (RightSideParen)
            {
                right = "+(" + right + ")";
            }
            else if (!right.StartsWith("+") && !right.StartsWith("-"))
            {
                // A right side that does not already start with a sign gets "+": x and y give
                // "x+y", while x and -y give "x-y".
                right = "+" + right;
            }

            return Node.FixLimitParen(left + right);
        }

        #endregion
    }
}
