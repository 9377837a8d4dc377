/*
 * Models the secant node of the expression tree. It holds a table of exact values for standard
 * angles in radians and degrees, pattern pairs for the double-angle, triple-angle, sum and
 * difference identities, and a floating-point evaluator. Each identity method passes its start and
 * goal patterns to the inherited Transform; the sum and difference versions act only when the
 * argument is an Addition. Every Sec and Cos built here keeps this node's UseRadians mode, and
 * that mode decides whether MakeDoubleApproximation converts from degrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Operators.UnaryOperators
{
    internal class Sec : Trig
    {
        // Map of common used degrees/radians to exact values, which all values drive from.
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>
        {
            {RationalNumber.Zero, RationalNumber.One},
            {Node.Make("{pi}/{6}"), Node.Make("{2}/{√{3}}")},
            {Node.Make("{pi}/{4}"), Node.Make("{2}/{√{2}}")},
            {Node.Make("{pi}/{3}"),  Node.Make("{2}")},
            //seems like {1}/{0} is undefined, but best not to deal with infinity in the program, and the way it's being called keeps getting used a function, so it's better to keep it as a rational and return the error
            {Node.Make("{pi}/{2}"), RationalNumber.MakeError(new Explanation("Exact value is undefined."))},
            {Node.Make("30"), Node.Make("{2}/{√{3}}")},
            {Node.Make("45"), Node.Make("{2}/{√{2}}")},
            {Node.Make("60"),  Node.Make("{2}")},
            {Node.Make("90"), RationalNumber.MakeError(new Explanation("Exact value is undefined."))}
        };

        /// <summary>
        /// sec(2x) = 1/(cos²x − sin²x), the pair used by the first Expand method.
        /// </summary>
        private static readonly Node OneOverCosSquareMinueSinSquare = Node.Make("{1}/{cos(x)^2-sin(x)^2}");
        private static readonly Node SecDoubleAngle = Node.Make("sec(2x)");

        /// <summary>
        /// sec(3x) = sec(x)/(2cos(2x) − 1), the pair used by the triple-angle method.
        /// </summary>
        private static readonly Node SecOverTwoCosDoubleAngleMinusOne = Node.Make("{sec(x)}/{2cos(2x)-1}");
        private static readonly Node SecTripleAngle = Node.Make("sec(3x)");

        //Sum of angles
        // Term Rewriter can't match x^y for some reason
        private static readonly Node SecOfSumGoal = Node.Make("{sec(x)sec(y)csc(x)csc(y)}/{csc(x)csc(y)-sec(x)sec(y)}");
        private static readonly Node SecOfSumStart = Node.Make("sec(x+y)");

        //Difference of angles
        private static readonly Node SecOfDifferenceGoal = Node.Make("{sec(x)sec(y)csc(x)csc(y)}/{csc(x)csc(y)+sec(x)sec(y)}");
        private static readonly Node SecOfDifferenceStart = Node.Make("sec(x-y)");


        /// <summary>
        /// Marks secant as even, sec(−x) = sec(x), and records Arcsec as its inverse type.
        /// </summary>
        internal Sec(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null)
            : base("sec", arg, useRadians, stepParent, explanation)
        {
            Inverse = typeof(Arcsec);
            IsEven = true;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The copy keeps the angle mode but gets neither the step parent nor the explanation
            // that Clone passes on.
            return new Sec(newArg, UseRadians);
        }

        internal override Node Clone()
        {
            return new Sec((Node)Arg.Clone(), UseRadians, stepParent: this, explanation: Explanation);
        }

        /// <summary>
        /// sec of an inverse-trig angle is hypotenuse over adjacent; GetDenominator supplies the
        /// adjacent side.
        /// </summary>
        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetHypotenuse();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetAdjacent();
        }

        internal override Node AsSinAndCos()
        {
            // sec(θ) = 1/cos(θ), recorded as one step from this node.
            Fraction f = new Fraction(RationalNumber.One, new Cos(Arg, UseRadians));
            return f.SkipIntermediateSteps(this, new Explanation("Rewrite {0} in terms of sines and cosines.", this));
        }

        internal Node TransfromSecTwoToOneOverCosSquaredMinusSinSquared()
        {
            return Transform(SecDoubleAngle, OneOverCosSquareMinueSinSquare,
                new Explanation("Expand sec(2x)."));
        }

        internal Node TransfromSecOverTwoCosTwoAngleMinusOne()
        {
            return Transform(SecTripleAngle, SecOverTwoCosDoubleAngleMinusOne,
                new Explanation("Expand sec(3x)."));
        }

        internal Node TransformSecOfSum()
        {
            if (Arg is Addition)
            {
                return Transform(SecOfSumStart, SecOfSumGoal,
                    new Explanation("Apply the sum of angles identity."), dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal Node TransformSecOfDifference()
        {
            // Same Addition guard as the sum case; the sec(x-y) pattern match is settled inside
            // Transform.
            if (Arg is Addition)
            {
                return Transform(SecOfDifferenceStart, SecOfDifferenceGoal,
                    new Explanation("Apply the difference of angles identity."),
                    dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal override Node SumDifferenceStep()
        {
            Node retVal;
            // The difference identity is tried before the sum identity; if the result is this
            // node, that node is returned.
            retVal = this.TryFunctions<Sec>(c => c.TransformSecOfDifference(), c => c.TransformSecOfSum());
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
                // Converts only when UseRadians is false. For example, 60 becomes ≈ 1.0472 rad,
                // cos is 0.5, and the result is 2, which agrees with the table entry for 60.
                angle = angle * Math.PI / 180;
            }
            // At 90 degrees, Math.Cos(π/2) is a tiny nonzero double, so the result is a very large
            // finite number rather than the table's error.
            return 1 / Math.Cos(angle);

        }


    }
}
