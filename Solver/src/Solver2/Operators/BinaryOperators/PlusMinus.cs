/*
 * Represents a ± b as a binary operation node, or the unary form ±b when the left child is a zero
 * rational and impliedZero is set. The constructor settles the parenthesis flags and the
 * implied-zero flag once, and every text renderer reads them to decide what to wrap and whether to
 * print the left side at all. Operations that need one value, such as rational evaluation,
 * expansion, distribution and the retraction fixes, return error nodes instead. Callers split the
 * node into its two branches through changePlusMinusAddition and changePlusMinusSubtraction.
 */
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.BinaryOperators
{
    internal class PlusMinus : BinaryOperation
    {
        /// <summary>
        /// Both flags are kept as passed in, except that FixSyntax may force RightSideParen on, and
        /// both take part in equality and hashing.
        /// </summary>
        internal readonly bool LeftSideParen;
        internal readonly bool RightSideParen;
        /// <summary>
        /// True only when the left child is a zero RationalNumber and the caller asked for it; the
        /// left side is then left out of every rendering, so 0 ± 3 prints as ±3.
        /// </summary>
        internal readonly bool ImpliedZero;

        public PlusMinus(Node leftChild, Node rightChild, bool impliedZero = true, bool leftChildParen = false, bool rightChildParen = false, Node stepParent = null, Explanation explanation = null) : base(leftChild, rightChild, stepParent, explanation)
        {
            // Runs after the base constructor has stored the children, so it changes only the flag
            // saved below.
            FixSyntax(rightChild, ref rightChildParen);
            // A nonzero or non-rational left child discards the impliedZero argument, so a ± b is
            // never printed without its left side.
            if (leftChild is RationalNumber && ((leftChild as RationalNumber).IsZero()))
                ImpliedZero = impliedZero;
            else
                ImpliedZero = false;
            LeftSideParen = leftChildParen;
            RightSideParen = rightChildParen;
        }

        /// <summary>
        /// Forces parentheses around a right side that is itself a sum or a ±, giving a ± (b + c)
        /// rather than text that reads as (a ± b) + c.
        /// </summary>
        private static void FixSyntax(Node rightSide, ref bool rightChildParen)
        {
            if (rightSide is Addition || rightSide is PlusMinus)
                rightChildParen = true;
        }

        public override int GetHashCode()
        {
            // The flags are hashed so that nodes differing only in parentheses or implied zero
            // hash apart, consistent with Equals.
            return MakeHash(typeof(PlusMinus), base.GetHashCode(), LeftSideParen, RightSideParen, ImpliedZero);
        }

        /// <summary>
        /// Equal only when the base comparison passes and all three flags agree, so ±3 and 0 ± 3
        /// are distinct nodes.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherAddition = obj as PlusMinus;
            if ((otherAddition != null) && base.Equals(obj))
                return LeftSideParen.Equals(otherAddition.LeftSideParen) && RightSideParen.Equals(otherAddition.RightSideParen) && ImpliedZero.Equals(otherAddition.ImpliedZero);
            else
                return false;
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // Returns an empty sequence, so pattern matching never yields a match on this node.
            return new List<MatchObject>();
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            // A ± expression stands for two values, so it cannot collapse to one rational and an
            // error rational is returned.
            return RationalNumber.MakeError(new Explanation("Cannot make a PlusMinus into a single RationalNumber."));
        }

        internal override Node Clone()
        {
            return new PlusMinus(LeftChild, RightChild, ImpliedZero, LeftChildParen, RightChildParen, StepParent, Explanation);
        }

        internal override Node Expand()
        {
            return Node.MakeError(new Explanation("Cannot expand a PlusMinus."));
        }

        internal override RationalNumber EvaluateRationals()
        {
            return RationalNumber.MakeError(new Explanation("Cannot Evaluate Rationals in PlusMinus."));
        }

        internal override bool GetLeftChildParen()
        {
            return LeftSideParen;
        }

        internal override bool GetRightChildParen()
        {
            return RightSideParen;
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            return MakeError(new Explanation("RetractionFixLeft not applicable to PlusMinus."));
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            return MakeError(new Explanation("RetractionFixRight not applicable to PlusMinus."));
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            return new PlusMinus(lhn, rhn, ImpliedZero, LeftChildParen, RightSideParen, StepParent, Explanation);
        }

        internal override Node ApplyLeftOrRightIdentity()
        {
            // Only the right side is checked; a zero left child is not treated as an identity
            // here.
            return ApplyRightIdentity();
        }

        internal Node ApplyRightIdentity()
        {
            var rightRationalNumber = RightChild as RationalNumber;
            // For example, 5 ± 0 becomes 5 with an explanation step, while any other right child
            // gives an error node.
            if (rightRationalNumber != null && rightRationalNumber.Equals(RationalNumber.Zero))
            {
                Explanation exp = new Explanation("{0} plus or minus 0 is {0}.", LeftChild);
                return LeftChild.SkipIntermediateSteps(this, exp);
            }
            return MakeError(new Explanation("This PlusMinus has no identity."));
        }

        internal override Node DistributeLeftOrRight()
        {
            return Node.MakeError(new Explanation("Cannot distribute on a PlusMinus... for now."));
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            // In implied-zero form only the operator and the right side are emitted; &#x00B1; is
            // the ± character.
            return "<mrow>" + (ImpliedZero ? "" : LeftChild.ToMathML(ci, 0)) + "<mo>&#x00B1;</mo>" + RightChild.ToMathML(ci, 0) + "</mrow>";
        }

        public override string ToString()
        {
            var leftStr = LeftChild.ToString();
            if (LeftSideParen)
                leftStr = "(" + leftStr + ")";
            var rightStr = RightChild.ToString();
            // The right side is wrapped if flagged, or if it starts with a negative, is a sum or
            // is another ±, so a leading minus never directly follows the operator.
            if (RightSideParen || RightNeedParens())
                rightStr = "(" + rightStr + ")";
            return (ImpliedZero ? "" : leftStr) + "±" + rightStr;
        }

        public override string ToAsciiMath()
        {
            var leftStr = LeftChild.ToAsciiMath();
            if (LeftSideParen)
                leftStr = "(" + leftStr + ")";
            var rightStr = RightChild.ToAsciiMath();
            if (RightSideParen || RightNeedParens())
                rightStr = "(" + rightStr + ")";
            return (ImpliedZero ? "" : leftStr) + "±" + rightStr;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var leftStr = LeftChild.ToSeoText(options);
            if (LeftSideParen)
                leftStr = "(" + leftStr + ")";
            var rightStr = RightChild.ToSeoText(options);
            if (RightSideParen || RightNeedParens())
                rightStr = "(" + rightStr + ")";
            // Unlike the other renderers, this one puts a space between the left side and the
            // spoken operator.
            return (ImpliedZero ? "" : leftStr + " ") + "plus or minus " + rightStr;
        }

        public override string ToLatex()
        {
            var leftStr = LeftChild.ToLatex();
            if (LeftSideParen)
                leftStr = "(" + leftStr + ")";
            var rightStr = RightChild.ToLatex();
            if (RightSideParen || RightNeedParens())
                rightStr = "(" + rightStr + ")";
            return (ImpliedZero ? "" : leftStr) + "\\pm" + rightStr;
        }

        public override string ToSolverFormatUndecorated()
        {
            var leftStr = LeftChild.ToSolverFormat();
            if (LeftSideParen)
                leftStr = "(" + leftStr + ")";
            var rightStr = RightChild.ToSolverFormat();
            if (RightSideParen || RightNeedParens())
                rightStr = "(" + rightStr + ")";
            else
                rightStr = RemoveLeadingPlus(rightStr);
            // The solver format writes the ± operator as a backslash.
            return (ImpliedZero ? "" : leftStr) + @"\" + rightStr;
        }

        private bool RightNeedParens()
        {
            return RightChild.HasLeadingNegative() || RightChild is Addition || RightChild is PlusMinus;
        }

        internal Node changePlusMinusAddition()
        {
            // The implied-zero form gives just the right side, so ±3 yields the + branch 3 rather
            // than 0 + 3.
            if(ImpliedZero)
            {
                return RightChild;
            }
            return new Addition(LeftChild, RightChild);
        }

        internal Node changePlusMinusSubtraction()
        {
            if(ImpliedZero)
            {
                // For example, ±3 yields -3; otherwise a ± b yields a + (-b), built as an Addition
                // with a negated right child.
                return RightChild.Negate();
            }
            return new Addition(LeftChild, RightChild.Negate());
        }
    }
}
