/*
 * Models the cosecant node of the expression tree. It holds a table of exact values for standard
 * angles in radians and degrees, pattern pairs for the double-angle, triple-angle, sum and
 * difference identities, and a floating-point evaluator. Each identity method hands its start and
 * goal patterns to the inherited Transform; the sum and difference methods act only when the
 * argument is an Addition. Every Csc and Sin built here keeps this node's UseRadians mode.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Operators.UnaryOperators
{
    internal class Csc : Trig
    {

        /// <summary>
        /// csc(2x) = ½·csc(x)·sec(x); this is the pair TrasnfromCscTwoToHalfCscSec applies.
        /// </summary>
        private static readonly Node HalfCscSec = Node.Make("({1}/{2})csc(x)sec(x)");
        private static readonly Node CscTwo = Node.Make("csc(2x)");

        // Map of common used degrees/radians to exact values, which all values drive from.
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>
        {
            {RationalNumber.Zero, RationalNumber.MakeError(new Explanation("Exact value is undefined."))},
            {Node.Make("{pi}/{6}"), Node.Make("{2}")},
            {Node.Make("{pi}/{4}"), Node.Make("√{2}")},
            {Node.Make("{pi}/{3}"),  Node.Make("{2}/{√{3}}")},
            {Node.Make("{pi}/{2}"), RationalNumber.One},
            {Node.Make("30"), Node.Make("{2}")},
            {Node.Make("45"), Node.Make("√{2}")},
            {Node.Make("60"), Node.Make("{2}/{√{3}}")},
            {Node.Make("90"), RationalNumber.One}
        };

        //Tripple Angle
        private static readonly Node CscTripleAnlgeGoal = Node.Make("{csc(x)}/{2cos(2x) + 1}");
        private static readonly Node CscTripleAnlgeStart = Node.Make("csc(3x)");

        //Sum of angles
        private static readonly Node CscOfSumGoal = Node.Make("{sec(x)sec(y)csc(x)csc(y)}/{sec(x)csc(y)+csc(x)sec(y)}");
        private static readonly Node CscOfSumStart = Node.Make("csc(x+y)");

        //Difference of angles
        private static readonly Node CscOfDifferenceGoal = Node.Make("{sec(x)sec(y)csc(x)csc(y)}/{sec(x)csc(y)-csc(x)sec(y)}");
        private static readonly Node CscOfDifferenceStart = Node.Make("csc(x-y)");

        /// <summary>
        /// Marks cosecant as odd, csc(−x) = −csc(x), and records Arccsc as its inverse type.
        /// </summary>
        internal Csc(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null)
            : base("csc", arg, useRadians, stepParent, explanation)
        {
            Inverse = typeof(Arccsc);
            IsOdd = true;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The copy keeps the angle mode but drops the step parent and explanation that Clone
            // passes on.
            return new Csc(newArg, UseRadians);
        }

        internal override Node Clone()
        {
            return new Csc(Arg.Clone(), UseRadians, stepParent: this, explanation: Explanation);
        }

        /// <summary>
        /// csc of an inverse-trig angle is hypotenuse over opposite; GetDenominator supplies the
        /// opposite side.
        /// </summary>
        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetHypotenuse();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetOpposite();
        }

        internal override Node AsSinAndCos()
        {
            // csc(θ) = 1/sin(θ), recorded as one step from this node.
            Fraction f = new Fraction(RationalNumber.One, new Sin(Arg, UseRadians));
            return f.SkipIntermediateSteps(this, new Explanation("Rewrite {0} in terms of sines and cosines.", this));
        }

        internal Node TrasnfromCscTwoToHalfCscSec()
        {
            return Transform(CscTwo, HalfCscSec, new Explanation("Expand csc(2x)."));
        }

        internal Node TransfromCscTripleAngleToCscOverTwoCosDoublePlusOne()
        {
            return Transform(CscTripleAnlgeStart, CscTripleAnlgeGoal, new Explanation("Expand csc(3x)."));
        }

        internal Node TransformCscOfSum()
        {
            if (Arg is Addition)
            {
                return Transform(CscOfSumStart, CscOfSumGoal,
                    new Explanation("Apply the sum of angles identity."), dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal Node TransformCscOfDifference()
        {
            // Uses the same Addition guard as the sum case; the csc(x-y) pattern match is decided
            // inside Transform.
            if (Arg is Addition)
            {
                return Transform(CscOfDifferenceStart, CscOfDifferenceGoal,
                    new Explanation("Apply the difference of angles identity."),
                    dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal override Node SumDifferenceStep()
        {
            Node retVal;
            // The difference identity is tried before the sum identity; if nothing changes, this
            // node is returned.
            retVal = this.TryFunctions<Csc>(c => c.TransformCscOfDifference(), c => c.TransformCscOfSum());
            if (retVal != this)
            {
                return retVal;
            }
            return this;
        }

        internal override double MakeDoubleApproximation()
        {
            double angle = Arg.MakeDoubleApproximation();
            if (UseRadians == false)
            {
                // Degrees are converted only when UseRadians is false. For example, 30 becomes ≈
                // 0.5236 rad, sin is 0.5, and the result is 2, which agrees with the table entry
                // for 30.
                angle = angle * Math.PI / 180;
            }
            // At an angle of 0, the division by Math.Sin(0) gives infinity, not an error node.
            return 1 / Math.Sin(angle);

        }
    }
}
