/*
 * Models the cotangent node of the expression tree. It holds a table of exact values for standard
 * angles, start/goal pattern pairs for the double-angle, triple-angle, sum and difference
 * identities, and a floating-point evaluator. Each identity method hands one pattern pair to the
 * inherited Transform; the sum and difference methods do so only when the argument is an Addition
 * and otherwise return the node unchanged. The degree-or-radian mode in UseRadians is passed into
 * every Cot, Sin and Cos built here, and it decides how MakeDoubleApproximation reads the
 * argument.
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
    internal class Cot : Trig
    {
        // Map of common used degrees/radians to exact values, which all values drive from.
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>
        {
            {RationalNumber.Zero, RationalNumber.MakeError(new Explanation("Exact value is undefined."))},
            {Node.Make("{pi}/{6}"), Node.Make("√{3}")},
            {Node.Make("{pi}/{4}"), RationalNumber.One},
            {Node.Make("{pi}/{3}"), Node.Make("{1}/{√{3}}")},
            {Node.Make("{pi}/{2}"), RationalNumber.Zero},
            {Node.Make("30"), Node.Make("{√{3}}")},
            {Node.Make("45"), RationalNumber.One},
            {Node.Make("60"), Node.Make("{1}/{√{3}}")},
            {Node.Make("90"), RationalNumber.Zero}
        };

        //double angle identity
        private static readonly Node CotDoubleAnlgeGoal = Node.Make("{cot(x)-tan(x)}/{2}");
        /// <summary>
        /// Each Start pattern pairs with the Goal declared just above it, and the Expand or Apply
        /// method below passes that pair to Transform.
        /// </summary>
        private static readonly Node CotDoubleAnlgeStart = Node.Make("cot(2x)");

        //Tripple Angle
        private static readonly Node CotTripleAnlgeGoal = Node.Make("{(2cos(2x)-1)cot(x)}/{2cos(2x)+1}");
        private static readonly Node CotTripleAnlgeStart = Node.Make("cot(3x)");

        //Sum of angles
        private static readonly Node CotOfSumGoal = Node.Make("{cot(x)cot(y)-1}/{cot(y)+cot(x)}");
        private static readonly Node CotOfSumStart = Node.Make("cot(x+y)");


        //Difference of angles
        private static readonly Node CotOfDifferenceGoal = Node.Make("{cot(x)cot(y)+1}/{cot(y)-cot(x)}");
        private static readonly Node CotOfDifferenceStart = Node.Make("cot(x-y)");


        /// <summary>
        /// Marks cotangent as odd, cot(−x) = −cot(x), and records Arccot as its inverse type.
        /// </summary>
        internal Cot(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null) : base("cot", arg, useRadians, stepParent, explanation)
        {
            Inverse = typeof(Arccot);
            IsOdd = true;
        }

        /// <summary>
        /// The copy keeps the angle mode but gets no step parent or explanation, unlike Clone.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Cot(newArg, UseRadians);
        }

        internal override Node Clone()
        {
            return new Cot(Arg.Clone(), UseRadians, stepParent: this, explanation: Explanation);
        }

        /// <summary>
        /// For cot of an inverse-trig angle, the value is the triangle's adjacent side over its
        /// opposite side; this override and GetDenominator each supply one half.
        /// </summary>
        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetAdjacent();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetOpposite();
        }

        internal override Node AsSinAndCos()
        {
            // cot(θ) = cos(θ)/sin(θ), and the fraction is recorded as a single step from this
            // node.
            Fraction f = new Fraction(new Cos(Arg, UseRadians), new Sin(Arg, UseRadians));
            return f.SkipIntermediateSteps(this, new Explanation("Rewrite {0} in terms of sines and cosines.", this));
        }

        internal Node TransformCotDoubleToCotMinusTanOverTwo()
        {
            return Transform(CotDoubleAnlgeStart, CotDoubleAnlgeGoal, new Explanation("Expand cot(2x)."));
        }

        internal Node TransfromCotTripleToTwoCosDoubleMinusOneTimeCotOverTwoCosDoublePlusOne()
        {
            return Transform(CotTripleAnlgeStart, CotTripleAnlgeGoal, new Explanation("Expand cot(3x)."));
        }

        internal Node TransformCotOfSum()
        {
            if (Arg is Addition)
            {
                return Transform(CotOfSumStart, CotOfSumGoal,
                    new Explanation("Apply the sum of angles identity."), dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal Node TransformCotOfDifference()
        {
            // The guard is the same Addition test as in the sum case; whether the cot(x-y) pattern
            // actually fits is left to Transform.
            if (Arg is Addition)
            {
                return Transform(CotOfDifferenceStart, CotOfDifferenceGoal,
                    new Explanation("Apply the difference of angles identity."),
                    dm: DifficultyMap.Trig);
            }
            return this;
        }

        internal override Node SumDifferenceStep()
        {
            Node retVal;
            // The difference identity is offered before the sum identity; if the result is still
            // this node, the node itself is returned.
            retVal = this.TryFunctions<Cot>(c => c.TransformCotOfDifference(), c => c.TransformCotOfSum());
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
                // A mode of false means degrees: 45 becomes 45·π/180 ≈ 0.7854. A null mode is read
                // as radians.
                angle = angle * Math.PI / 180;
            }
            // At an angle of 0, Math.Tan gives 0 and the division gives positive infinity rather
            // than an error node.
            return 1 / Math.Tan(angle);

        }

    }
}
