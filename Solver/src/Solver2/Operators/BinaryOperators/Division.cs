/*
 * Represents a division node in an expression tree, with the dividend as the left child and the
 * divisor as the right child. The constructor decides up front which operands need parentheses,
 * and every renderer reads those flags. Exact numeric results come from handing both children to a
 * temporary Fraction, while the symbolic rewrite turns a÷b into a multiplication by the reciprocal
 * of b. Simplification tries an exact rational quotient first, then the reciprocal rewrite, then
 * the base-class steps, and it remembers which option sets already failed so that it does not try
 * them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.Factors;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;

namespace Solver2.Operators.BinaryOperators
{
    internal class Division : BinaryOperation
    {
        /// <summary>
        /// Parenthesis flags used by every renderer. FixSyntax can only raise a caller's false to
        /// true and never clears a caller's true, so a flag passed in by a caller always survives.
        /// </summary>
        internal readonly bool DividendParen, DivisorParen;
        /// <summary>
        /// Dividend and Divisor are read-only aliases for LeftChild and RightChild, so anything
        /// that replaces a child changes them too.
        /// </summary>
        internal Node Dividend
        {
            get { return LeftChild; }
        }

        internal Node Divisor
        {
            get { return RightChild; }
        }

        internal Division(Node dividend, Node divisor, bool leftChildParen = false, bool rightChildParen = false,
                          Node stepParent = null, Explanation explanation = null)
            : base(dividend, divisor, stepParent, explanation)
        {
            FixSyntax(dividend, divisor, ref leftChildParen, ref rightChildParen);
            DividendParen = leftChildParen;
            DivisorParen = rightChildParen;
        }

        /// <summary>
        /// Forces parentheses where plain text would be read the wrong way: a sum on either side,
        /// or a divisor whose leading rational is negative. For example, a÷-2 renders as a÷(-2).
        /// </summary>
        private static void FixSyntax(Node dividend, Node divisor, ref bool leftChildParen, ref bool rightChildParen)
        {
            if (divisor is Addition)
            {
                rightChildParen = true;
            }

            if (dividend is Addition)
            {
                leftChildParen = true;
            }

            var r = divisor.GetLeadingRational();
            if (r != null && r.Value < 0)
            {
                rightChildParen = true;
            }
        }

        /// <summary>
        /// Passes this node in as the step parent and gives the clone its own copy of
        /// failedSimplifyAttempts, so the clone skips the same failed options without sharing one
        /// mutable set.
        /// </summary>
        internal override Node Clone()
        {
            return new Division(Dividend, Divisor, DividendParen, DivisorParen, this, Explanation)
            {
                failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts)
            };
        }

        /// <summary>
        /// Reduces each child to a rational in turn, dividend first, and returns the first error
        /// unchanged. Each ReplaceLeft or ReplaceRight result is kept in div, so the final
        /// evaluation sees both reduced children.
        /// </summary>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            Division div = this;
            RationalNumber rn = div.LeftChild.MakeRationalNumber(so);

            if (rn.Error)
            {
                return rn;
            }

            // Division has changed.
            div = (Division)div.ReplaceLeft(rn);

            rn = div.RightChild.MakeRationalNumber(so);

            if (rn.Error)
            {
                return rn;
            }

            div = (Division)div.ReplaceRight(rn);

            // The zero check only runs once the divisor is a rational, so a divisor such as 3−3 is
            // caught here after its reduction.
            if (rn.IsZero())
            {
                return RationalNumber.MakeError(new Explanation("Division by zero", new object[0]));
            }

            return div.EvaluateRationals();
        }

        /// <summary>
        /// A Fraction is only a temporary form here. Its result is passed back to
        /// SkipIntermediateSteps along with this division and the fraction's own explanation.
        /// </summary>
        internal override RationalNumber EvaluateRationals()
        {
            var eval = new Fraction(LeftChild, RightChild).EvaluateRationals();
            eval.SkipIntermediateSteps(this, eval.Explanation);
            return eval;
        }

        /// <summary>
        /// Used as the first simplification attempt. It returns an Error node when the fraction
        /// cannot perform a rational division.
        /// </summary>
        internal RationalNumber PerformIntegerDivision()
        {
            var eval = new Fraction(LeftChild, RightChild).PerformRationalDivision();
            eval.SkipIntermediateSteps(this, eval.Explanation);
            return eval;
        }

        internal override bool GetLeftChildParen()
        {
            return DividendParen;
        }

        internal override bool GetRightChildParen()
        {
            return DivisorParen;
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            return new Division(lhn, rhn, DividendParen, DivisorParen);
        }

        /// <summary>
        /// Picks one of three shapes for the divisor. A fraction is used as it is. If negating the
        /// divisor gives a fraction, that fraction's reciprocal is negated back, so for a÷-(2/3)
        /// the reciprocal 3/2 becomes -3/2. Any other divisor is first put into fraction form by
        /// InsertFractionRightIdentity.
        /// </summary>
        internal override Node Evaluate(SimplifyOptions so = null)
        {
            bool negative = false;
            Fraction divisorFrac;
            string targetName = "fraction";

            // Standard case Divisor is already a Fraction.
            if (Divisor is Fraction)
            {
                divisorFrac = Divisor as Fraction;
            }
            else if (Divisor.Negate() is Fraction)
            {
                divisorFrac = Divisor.Negate() as Fraction;
                negative = true;
            }
            else
            {
                targetName = "factor";
                divisorFrac = Divisor.InsertFractionRightIdentity();
            }
            Multiplication newMul = negative
                ? new Multiplication(Dividend, divisorFrac.GetReciprocal().Negate(), true, true, false, true)
                : new Multiplication(Dividend, divisorFrac.GetReciprocal(), true, true);
            // targetName only changes the wording, which is "factor" for the third case and
            // "fraction" for the first two.
            newMul.SkipIntermediateSteps(this, new Explanation("To divide by a " + targetName + ", multiply by its reciprocal.", new object[0]));
            return newMul;
        }

        internal override Node GetRightIdentity()
        {
            return RationalNumber.One;
        }

        internal override Node ApplyLeftOrRightIdentity()
        {
            // Only a divisor of 1 drops out; there is no left identity.
            return _ApplyRightIdentity();
        }

        internal override Node DistributeLeftOrRight()
        {
            // (a+b)÷c = a÷c + b÷c; a sum in the divisor does not distribute.
            if (LeftChild is Addition)
            {
                return _DistributeRight();
            }

            return MakeError(new Explanation("Division only distributes a sum in the dividend."));
        }

        /// <summary>
        /// Falls back to this node when distribution fails, so Expand never hands back an error.
        /// </summary>
        internal override Node Expand()
        {
            var ans = DistributeLeftOrRight();
            return ans.Error ? this : ans;
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            // a÷(a÷b) gives back b.
            return new Division(LeftChild, this);
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            // (a÷b)·b gives back a.
            return new Multiplication(this, RightChild);
        }

        /// <summary>
        /// Negating the dividend alone negates the whole quotient, since -(a÷b) = (-a)÷b, so the
        /// divisor is left untouched.
        /// </summary>
        internal override Node Negate()
        {
            return Apply<Node>(LeftChild, x => x.Negate());
        }

        public override string ToString()
        {
            var leftChildString = Dividend.ToString();
            var rightChildString = Divisor.ToString();

            if (DividendParen)
            {
                leftChildString = "(" + leftChildString + ")";
            }

            if (DivisorParen)
            {
                rightChildString = "(" + rightChildString + ")";
            }

            return leftChildString + "÷" + rightChildString;
        }

        public override string ToAsciiMath()
        {
            var leftChildString = Dividend.ToAsciiMath();
            var rightChildString = Divisor.ToAsciiMath();

            if (DividendParen)
            {
                leftChildString = "(" + leftChildString + ")";
            }

            if (DivisorParen)
            {
                rightChildString = "(" + rightChildString + ")";
            }

            // "-:" is the AsciiMath division symbol.
            return leftChildString + "-:" + rightChildString;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var leftChildString = Dividend.ToSeoText(options);
            var rightChildString = Divisor.ToSeoText(options);

            if (DividendParen)
            {
                leftChildString = "(" + leftChildString + ")";
            }

            if (DivisorParen)
            {
                rightChildString = "(" + rightChildString + ")";
            }

            return leftChildString + "÷" + rightChildString;
        }

        public override string ToLatex()
        {
            string leftChildString = Dividend.ToLatex();
            string rightChildString = Divisor.ToLatex();

            if (DividendParen)
            {
                leftChildString = "\\left(" + leftChildString + "\\right)";
            }

            if (DivisorParen)
            {
                rightChildString = "\\left(" + rightChildString + "\\right)";
            }

            // Wraps each operand in braces so that \div binds to the whole operand.
            return string.Format("{{{0}}}\\div{{{1}}}", leftChildString, rightChildString);
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // The depth value sets how many spaces are used for indentation. Parenthesized
            // operands are wrapped in mfenced around an mrow.
            string tabs = new string(' ', depth);
            string leftChildString = Dividend.ToMathML(ci);
            string rightChildString = Divisor.ToMathML(ci);

            if (DividendParen)
            {
                leftChildString = tabs + "<mfenced><mrow>\n" + leftChildString + tabs + "</mrow></mfenced>\n";
            }

            if (DivisorParen)
            {
                rightChildString = tabs + "<mfenced><mrow>\n" + rightChildString + tabs + "</mrow></mfenced>\n";
            }

            return tabs + "<mrow>\n" +
                        leftChildString + tabs + "<mo>÷</mo>\n" + rightChildString + tabs + "</mrow>";
        }

        public override string ToSolverFormatUndecorated()
        {
            string leftChildString = Dividend.ToSolverFormat();

            if (DividendParen)
            {
                leftChildString = "(" + leftChildString + ")";
            }

            string rightChildString = Divisor.ToSolverFormat();

            // Remove plus signs only, leaving minus signs.
            rightChildString = RemoveLeadingPlus(rightChildString);

            // A divisor is also parenthesized when it is a Fraction, even without DivisorParen, so
            // a÷(1/2) cannot be read as (a÷1)/2.
            if (Divisor.HasLeadingNegative() || DivisorParen || Divisor is Fraction)
            {
                rightChildString = "(" + rightChildString + ")";
            }

            return FixLimitParen(leftChildString + "÷" + rightChildString);
        }

        /// <summary>
        /// Yields no matches, so a pattern search never binds to a division node.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            yield break;
        }

        /// <summary>
        /// Drops a numeric or constant divisor, so x÷2 gives x. An Infinity divisor is excluded,
        /// and then the whole division is returned.
        /// </summary>
        internal override Node GetPolyWithoutCoefficient()
        {
            if (this.RightChild is RationalNumber || (this.RightChild is Constant && !(this.RightChild is Infinity)))
            {
                return this.LeftChild;
            }
            return this;
        }

        /// <summary>
        /// Failed attempts are kept per options value. If a step errors or returns this same node,
        /// that options value is recorded, and any later call with an equal value returns an error
        /// straight away without retrying. A null options argument is replaced by a fresh default
        /// first.
        /// </summary>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            if (failedSimplifyAttempts.Contains(so))
            {
                return MakeError((Explanation)"Not attempting simplification because it failed previously.");
            }

            Node result = this.SimplifyStepInternal(so);

            if (result.Error || result == this)
            {
                this.failedSimplifyAttempts.Add(so);
            }

            return result;
        }

        /// <summary>
        /// The order matters. An exact quotient is tried first so that 6÷3 becomes 2 and not
        /// 6·(1/3). The reciprocal rewrite comes next, and the base-class step comes last. The
        /// final return reports "no change" as this node, which SimplifyStep records as a failure.
        /// </summary>
        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            // Perform integer division
            Node result = this.PerformIntegerDivision();
            if (!result.Error)
            {
                return result;
            }

            result = Evaluate(so);
            if (!result.Error)
            {
                return result;
            }

            result = base.SimplifyStep(so);
            if (result != this)
            {
                return result;
            }

            return this;
        }

        /// <summary>
        /// Uses the same order as SimplifyStepInternal but ends with the base BasicSimplifyStep,
        /// and no failed attempts are recorded here.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            Node result = this.PerformIntegerDivision();
            if (!result.Error)
            {
                return result;
            }

            result = Evaluate(so);
            if (!result.Error)
            {
                return result;
            }

            return base.BasicSimplifyStep(so);
        }
    }
}
