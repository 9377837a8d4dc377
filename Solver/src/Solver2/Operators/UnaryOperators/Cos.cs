/*
 * Represents cosine of an argument node. It rewrites cosine through the double-angle,
 * triple-angle, sum, difference and half-angle identities, each expressed as a pattern pair handed
 * to Transform. ExpandStep and SumDifferenceStep chain those rewrites through TryFunctions. It
 * also supplies a table of exact values, a numeric approximation honouring UseRadians, and the
 * [-1,1] range. For cosine applied to an inverse trig node, it returns adjacent over hypotenuse of
 * that node's triangle.
 */
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2._0;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver2.Operators.UnaryOperators
{
    internal class Cos : Trig
    {

        internal Cos(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null)
            : base("cos", arg, useRadians, stepParent, explanation)
        {
            // Links Arccos as this function's inverse type and marks cosine as even, i.e. cos(-x)
            // equals cos(x).
            Inverse = typeof(Arccos);
            IsEven = true;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Keeps UseRadians but drops the step parent and explanation that Clone preserves.
            return new Cos(newArg, UseRadians);
        }

        internal Node TrasnfromCosTwoToCosSqrMinusSinSqr()
        {
            // Rewrites cos(2x) into cos(x)^2-sin(x)^2 and attaches an explanation that shows both
            // forms.
            return Transform(CosTwo, CosSqrMinusSinSqr, new Explanation("Use the double-angle identity to transform {0} to {1}.", CosTwo, CosSqrMinusSinSqr));
        }

        internal Node TransfromCosTripleAngle()
        {
            return Transform(CosTripleAnlgeStart, CosTripleAnlgeGoal, new Explanation("Use the triple-angle identity to transform {0} to {1}.",
                CosTripleAnlgeStart, CosTripleAnlgeGoal));
        }

        internal Node TransformCosOfSum()
        {
            // The rewrite is attempted only when the argument is an Addition; otherwise this node
            // is returned unchanged, so callers can detect "no change" by reference.
            if (Arg is Addition)
            {
                return Transform(CosOfSumStart, CosOfSumGoal, new Explanation("Apply the sum of angles identity."), null, DifficultyMap.Trig);
            }
            return this;
        }

        internal Node TransformCosOfDifference()
        {
            // Uses the same Addition guard as TransformCosOfSum; any other argument returns this
            // node unchanged.
            if (Arg is Addition)
            {
                return Transform(CosOfDifferenceStart, CosOfDifferenceGoal, new Explanation("Apply the difference of angles identity."), null, DifficultyMap.Trig);
            }
            return this;
        }

        internal Node TransformCosHalfAngle()
        {
            return Transform(CosHalfAngleStart, CosHalfAngleGoal, new Explanation("Apply the cosine half-angle identity."), null, DifficultyMap.Trig);
        }

        /// <summary>
        /// Keys mix radian angles and plain degree numbers, so {pi}/{6} and 30 both map to
        /// {√{3}}/{2}. A single table therefore serves both angle modes, but only for angles from 0
        /// to 90 degrees.
        /// </summary>
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { RationalNumber.Zero, RationalNumber.One },
            { Node.Make("{pi}/{6}"), Node.Make("{√{3}}/{2}") },
            { Node.Make("{pi}/{4}"), Node.Make("{√{2}}/{2}") },
            { Node.Make("{pi}/{3}"), Node.Make("{1}/{2}") },
            { Node.Make("{pi}/{2}"), RationalNumber.Zero },
            { Node.Make("30"), Node.Make("{√{3}}/{2}") },
            { Node.Make("45"), Node.Make("{√{2}}/{2}") },
            { Node.Make("60"), Node.Make("{1}/{2}") },
            { Node.Make("90"), RationalNumber.Zero }
        };

        internal override Node Clone()
        {
            return new Cos(Arg.Clone(), UseRadians, this, Explanation);
        }

        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            // For cos of an inverse trig node, the numerator is that node's adjacent side and the
            // denominator its hypotenuse. For example, cos(arcsec(2)) gives 1 over 2.
            return inverseTrig.GetAdjacent();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetHypotenuse();
        }

        internal static new Cos MakeError(Explanation expl)
        {
            // Hides Node.MakeError. The error node is a Cos of a variable named Error, with no
            // angle mode and Error set.
            return new Cos(new Variable("Error"), null) { Explanation = expl, Error = true };
        }

        internal override Node ExpandStep()
        {
            // Tries the double-angle, triple-angle, difference and sum rewrites in that order. A
            // result whose Error flag is set falls back to this node.
            Node ret = this.TryFunctions<Cos>(
                x => x.TrasnfromCosTwoToCosSqrMinusSinSqr(),
                x => x.TransfromCosTripleAngle(),
                x => x.TransformCosOfDifference(),
                x => x.TransformCosOfSum());

            if (!ret.Error)
                return ret;

            return this;
        }

        internal override Node SumDifferenceStep()
        {
            // Tries only the difference and sum rewrites. A result that is a different object from
            // this node is returned; otherwise this node is returned.
            Node ret = this.TryFunctions<Cos>(
                x => x.TransformCosOfDifference(),
                x => x.TransformCosOfSum());
            if (ret != this)
                return ret;
            return this;
        }

        /// <summary>
        /// Start and goal patterns are parsed once and shared by every Cos instance; each start is
        /// passed to Transform together with its goal.
        /// </summary>
        private static readonly Node CosSqrMinusSinSqr = Node.Make("cos(x)^2-sin(x)^2");
        private static readonly Node CosTwo = Node.Make("cos(2x)");
        private static readonly Node CosTripleAnlgeGoal = Node.Make("4cos(x)^3-3cos(x)");
        private static readonly Node CosTripleAnlgeStart = Node.Make("cos(3x)");
        private static readonly Node CosOfSumGoal = Node.Make("cos(x)cos(y)-sin(x)sin(y)");
        private static readonly Node CosOfSumStart = Node.Make("cos(x+y)");
        private static readonly Node CosOfDifferenceGoal = Node.Make("cos(x)cos(y)+sin(x)sin(y)");
        private static readonly Node CosOfDifferenceStart = Node.Make("cos(x-y)");
        private static readonly Node CosHalfAngleGoal = Node.Make("±{√{{1+cos(x)}/{2}}}");
        private static readonly Node CosHalfAngleStart = Node.Make("cos({x}/{2})");

        internal override double MakeDoubleApproximation()
        {
            double angle = Arg.MakeDoubleApproximation();
            // UseRadians is nullable, and only an explicit false converts from degrees; null and
            // true are treated as radians. For example, Arg 60 with false becomes 60·π/180 ≈
            // 1.0472, giving 0.5.
            if (UseRadians == false)
            {
                angle = angle * Math.PI / 180.0;
            }
            return Math.Cos(angle);
        }

        internal override Interval GetMaxRange(Variable wrt)
        {
            // Returns the closed interval [-1,1] only when the argument contains the variable wrt;
            // otherwise it returns null.
            if (Arg.Any<Variable>(x => x.Equals(wrt)))
            {
                return new Interval(-1, 1, true, true);
            }
            return null;
        }
    }
}
