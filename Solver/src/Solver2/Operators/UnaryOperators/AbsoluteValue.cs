/*
 * Represents the absolute value of one argument as the Function "abs". SimplifyStep wraps
 * SimplifyStepInternal with a per-instance set of option sets that already failed. A repeat
 * attempt with equal options returns an error at once instead of retrying. SimplifyStepInternal
 * first tries the base Function simplification. It then strips the bars from a rational argument,
 * and otherwise uses the sign of a numeric approximation to drop the bars or negate the argument.
 * If none of these applies, the node is returned unchanged.
 */
using System;
using System.Collections.Generic;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    class AbsoluteValue : Function
    {
        public override String ToString()
        {
            return "{|" + Arg + "|}";
        }

        internal override String ToMathML(int depth = 0, Node changed = null)
        {
            return "<mrow><mo>|</mo>" + Arg.ToMathML(0) + "<mo>|</mo></mrow>";
        }

        public override string ToSolverFormat()
        {
            return GetSolverFormatPrefix() + "+|" + Arg.ToSolverFormat() + "|" + GetSolverFormatSuffix();
        }

        public override string ToLatex()
        {
            return @"\left|" + Arg.ToLatex() + @"\right|";
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            // Lookup uses SimplifyOptions equality, so only an equal option set is refused.
            if (failedSimplifyAttempts.Contains(so))
            {
                return MakeError("Not attempting simplification because it failed previously.");
            }
            Node ret = SimplifyStepInternal(so);
            // Both an error and an unchanged result are recorded as failures for these options.
            if (ret.Error || ret == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return ret;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            var ret = base.SimplifyStep(so);
            if (ret != this)
            {
                return ret;
            }

            var rn = Arg as RationalNumber;
            if (rn != null)
            {
                // For -3/4 the value is negated to 3/4. The explanation shows rn.Negate() of that,
                // which is the original -3/4.
                if (rn.IsNonNegative())
                {
                    rn.Explanation = new Explanation("Remove absolute value from positive number {0}.", rn);
                }
                else
                {
                    rn = (RationalNumber)rn.Negate();
                    rn.Explanation = new Explanation("Make {0} positive and remove absolute value.", rn.Negate());
                }
                return rn.SkipIntermediateSteps(this, null, null);
            }

            var approx = Arg.MakeDoubleApproximation();
            // A NaN approximation leaves the node unchanged.
            if (!Double.IsNaN(approx))
            {
                // An approximation of exactly zero takes the positive branch, which keeps a clone
                // of the argument.
                if (approx < 0)
                {
                    var newArg = Arg.Negate();
                    return newArg.SkipIntermediateSteps(this,
                        new Explanation("{0} is aproximitly {1} which is negative so negate {0} and remove the absolute value", Arg, approx), null);
                }
                else
                {
                    var newArg = Arg.Clone();
                    return newArg.SkipIntermediateSteps(this, new Explanation("{0} is aproximitly {1} which is positive so remove the absolute value", Arg, approx), null);
                }
            }
            return this;
        }

        internal override bool IsDifferentiable(Variable withRespectTo)
        {
            // Reported differentiable only when no node inside the argument equals the variable.
            return !Arg.Any(x => x.Equals(withRespectTo));
        }

        internal AbsoluteValue(Node inner, Node stepParent = null, Explanation explanation = null)
            : base("abs", inner, stepParent, explanation)
        {
        }

        internal override Node Clone()
        {
            var ret = new AbsoluteValue(Arg.Clone(), this, Explanation);
            // The clone gets its own copy of the failure set, so later failures on either node do
            // not affect the other.
            ret.failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts);
            return ret;
        }

        internal override Function CopyAndReplaceArg(Node newArg)
        {
            // Unlike Clone, this gives the new node no step parent and no explanation, and an
            // empty failure set.
            return new AbsoluteValue(newArg);
        }
    }
}
