/*
 * Represents an absolute-value function node in an expression tree. It prints the node with bars
 * in several output formats and rewrites it into a bar-free value during step-by-step
 * simplification. SimplifyStep wraps SimplifyStepInternal with a per-node set of SimplifyOptions
 * that already produced an error or no change, so the same attempt is not repeated.
 * SimplifyStepInternal first lets the base function simplify; only if that changes nothing does it
 * try, in order: rationals, -1 times a variable, a+bi sums, pure imaginaries, and finally a
 * numeric approximation of the sign. Each rewrite carries an Explanation tied to the earlier node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.Operators.UnaryOperators
{
    internal class AbsoluteValue : Function
    {
        #region toString

        public override string ToString()
        {
            return "{|" + Arg + "|}";
        }

        public override string ToAsciiMath()
        {
            return "|" + Arg.ToAsciiMath() + "|";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "|" + Arg.ToSeoText(options) + "|";
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            return "<mrow><mo>|</mo>" + Arg.ToMathML(ci, 0) + "<mo>|</mo></mrow>";
        }

        public override string ToSolverFormatUndecorated()
        {
            return "+|" + Arg.ToSolverFormat() + "|";
        }

        public override string ToLatex()
        {
            return @"\left|" + Arg.ToLatex() + @"\right|";
        }

        #endregion

        #region Simplify

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            // A null options object is replaced with a default instance so that it can serve as a
            // key in the failure set.
            if (so == null)
                so = new SimplifyOptions();
            // A repeated attempt with equal options returns an error node, not this node, so
            // callers see it as a failure.
            if (failedSimplifyAttempts.Contains(so))
                return MakeError("Not attempting simplification because it failed previously.");
            var result = SimplifyStepInternal(so);
            // Both error results and unchanged results (reference-equal to this) are recorded, so
            // either kind of outcome blocks a retry with the same options.
            if (result.Error || result == this)
                failedSimplifyAttempts.Add(so);
            return result;

        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            Node simplified = base.SimplifyStep(so);
            //Until we can know with certainty whether our input is positive or negative, wait until all other simplification is done to make changes.
            if (simplified != this)
                return simplified;
            RationalNumber child = Arg as RationalNumber;
            if (child != null)
            {
                // For a non-negative rational, the argument object itself is returned; setting its
                // Explanation changes the argument's own field.
                if (child.IsNonNegative())
                    child.Explanation = new Explanation("The absolute value is the distance between a number and zero. The distance between {0} and {1} is {2}.", 0, child, child);
                else
                {
                    // A negative rational is flipped: for |-3/4|, child becomes 3/4. Calling
                    // child.Negate() again rebuilds -3/4 for the wording "distance between -3/4
                    // and 0 is 3/4".
                    child = child.Negate() as RationalNumber;
                    child.Explanation = new Explanation("The absolute value is the distance between a number and zero.  The distance between {0} and {1} is {2}.", child.Negate(), 0, child);
                }
                return child.SkipIntermediateSteps(this);
            }
            Multiplication mult = Arg as Multiplication;
            // This matches only a literal -1 times a Variable, so |-1·x| becomes |x|; the bars
            // stay because the sign of x is unknown.
            if (mult != null && mult.LeftChild.Equals(RationalNumber.NegativeOne) && mult.RightChild is Variable)
            {
                var newNode = new AbsoluteValue(mult.Negate());
                newNode.Explanation = new Explanation("Make {0} positive.", mult);
                return newNode.SkipIntermediateSteps(this);
            }
            Addition add = Arg as Addition;
            if (add != null)
            {
                Node preSimplified = this;
                // When an imaginary part sits on the left, the sum is commuted so that later
                // checks find the real part on the left, e.g. 2i+3 becomes 3+2i. The addition is
                // then read again from the rewritten tree.
                if (add.LeftChild.Any(x => x is Imaginary))
                {
                    preSimplified = preSimplified.Apply(add, x => x.Commute());
                    add = (preSimplified as AbsoluteValue).Arg as Addition;
                }
                var multRight = add.RightChild as Multiplication;
                var fracRight = add.RightChild as Fraction;
                // The left side must be a rational number or the negation of one, so that it can
                // act as the real part a.
                if (add.LeftChild is RationalNumber || add.LeftChild.Negate() is RationalNumber)
                {
                    // A bare ±i has coefficient ±1; because MagnitudeImaginary squares it, the
                    // sign does not matter: |3-i| gives √(3²+1²).
                    if (add.RightChild is Imaginary || add.RightChild.Negate() is Imaginary)
                        return MagnitudeImaginary(add.LeftChild, add.RightChild.GetCoefficient(), preSimplified);
                    else if (multRight != null)
                    {
                        // This covers b·i with a rational b, e.g. |3+4i| becomes √(3²+4²), which
                        // simplifies to 5.
                        if (multRight.LeftChild is RationalNumber && multRight.RightChild is Imaginary)
                        {
                            preSimplified = new Radical(2, new Addition(new Exponentiation(add.LeftChild, 2), new Exponentiation(multRight.LeftChild, 2), true), null, preSimplified);
                            preSimplified.Explanation = new Explanation("Use the formula {0} to find the magnitude.", new Equality(Make("|a+bi|"), Make("√{a^2+b^2}")));
                            var simplified2 = preSimplified.Simplify(null);
                            return simplified2.MakeMoreDetail(preSimplified, new Explanation("Simplify."));
                        }
                        else if (multRight.LeftChild.Equals(RationalNumber.NegativeOne) && multRight.RightChild is Fraction)
                        {
                            // This covers -1·((b·i)/d): the coefficient b/d is negated before
                            // squaring, so the magnitude is the same as for +b/d.
                            var multF = (multRight.RightChild as Fraction).Numerator as Multiplication;
                            if (multF != null && multF.LeftChild is RationalNumber && multF.RightChild is Imaginary)
                            {
                                preSimplified = new Radical(2, new Addition(new Exponentiation(add.LeftChild, 2), new Exponentiation((new Fraction(multF.GetCoefficient(), (multRight.RightChild as Fraction).Denominator)).Negate(), 2), true), null, preSimplified);
                                preSimplified.Explanation = new Explanation("Use the formula {0} to find the magnitude.", new Equality(Make("|a+bi|"), Make("√{a^2+b^2}")));
                                var simplified2 = preSimplified.Simplify(null);
                                return simplified2.MakeMoreDetail(preSimplified, new Explanation("Simplify."));
                            }
                        }
                    }
                    // This check is also reached when the product branches above did not match.
                    // For (b·i)/d, e.g. 1+(2i)/3, the result is √(1²+(2/3)²).
                    if (fracRight != null)
                    {
                        var fracN = (fracRight.Numerator as Multiplication);
                        if (fracN != null && fracN.LeftChild is RationalNumber && fracN.RightChild is Imaginary)
                        {
                            preSimplified = new Radical(2, new Addition(new Exponentiation(add.LeftChild, 2), new Exponentiation((new Fraction(fracN.GetCoefficient(), fracRight.Denominator)), 2), true), null, preSimplified);
                            preSimplified.Explanation = new Explanation("Use the formula {0} to find the magnitude.", new Equality(Make("|a+bi|"), Make("√{a^2+b^2}")));
                            var simplified2 = preSimplified.Simplify(null);
                            return simplified2.MakeMoreDetail(preSimplified, new Explanation("Simplify."));
                        }
                    }
                }
            }
            if (Arg is Imaginary || Arg.Negate() is Imaginary)
            {
                // For a pure imaginary with no real part, |5i| becomes √(5²), which simplifies to
                // 5.
                Node radical = new Radical(2, new Exponentiation(Arg.GetCoefficient(), 2), null, this);
                radical.Explanation = new Explanation("Use the formula {0} to find the magnitude.", new Equality(Make("|a+bi|"), Make("√{a^2+b^2}")));
                simplified = radical.Simplify(null);
                return simplified.MakeMoreDetail(radical, new Explanation("Simplify."));
            }
            // This is the fallback for anything else: the sign is read from a double
            // approximation. A NaN returns this node unchanged, which SimplifyStep then records as
            // a failed attempt.
            var dbl = Arg.MakeDoubleApproximation();
            if (!(double.IsNaN(dbl)))
            {
                // Zero takes the non-negative branch and is returned as a clone.
                if (dbl < 0)
                    return Arg.Negate().SkipIntermediateSteps(this, new Explanation("{0} is approximately {1} which is negative so negate {0} and remove the absolute value", Arg, dbl));
                else
                    return Arg.Clone().SkipIntermediateSteps(this, new Explanation("{0} is approximately {1} which is positive so remove the absolute value", Arg, dbl));
            }
            return this;
        }

        /// <summary>
        /// Builds √(left²+right²) with this node as the step parent, then simplifies it fully. The
        /// radical step is kept as the more detailed explanation behind the simplified result.
        /// </summary>
        private Node MagnitudeImaginary(Node left, Node right, Node parent)
        {
            var newNode = new Radical(2, new Addition(new Exponentiation(left, 2), new Exponentiation(right, 2), true), null, parent);
            newNode.Explanation = new Explanation("Use the formula {0} to find the magnitude.", new Equality(Make("|a+bi|"), Make("√{a^2+b^2}")));
            var simplified2 = newNode.Simplify(null);
            return simplified2.MakeMoreDetail(newNode, new Explanation("Simplify."));
        }

        internal override bool IsDifferentiable(Variable withRespectTo)
        {
            // The result depends on whether the argument contains some node not equal to
            // withRespectTo.
            return Arg.Any(x => !x.Equals(withRespectTo));
        }

        internal Fraction SplitAbsoluteFraction()
        {
            var frac = Arg as Fraction;
            // A non-fraction argument yields an error Fraction rather than null, so callers must
            // check the result for an error.
            if (frac == null)
                return Fraction.MakeError("The absolute value is not a fraction.");
            // Rewrites |a/b| as |a|/|b|, keeping this node's step parent.
            return new Fraction(new AbsoluteValue(frac.Numerator), new AbsoluteValue(frac.Denominator), false, false, StepParent, new Explanation("Split the absolute value."));
        }

        internal AbsoluteValue(Node inner, Node stepParent = null, Explanation explanation = null)
            : base("abs", inner, stepParent, explanation)
        { }

        internal override Node Clone()
        {
            // The failure set is copied into a new HashSet, so attempts that later fail on the
            // clone do not mark the original; the clone's step parent is this node.
            return new AbsoluteValue(Arg.Clone(), this, Explanation) { failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts) };
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The new node has no step parent, no explanation and an empty failure set, unlike a
            // node made by Clone.
            return new AbsoluteValue(newArg);
        }
        #endregion
    }
}
