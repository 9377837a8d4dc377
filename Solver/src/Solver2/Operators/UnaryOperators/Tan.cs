using System;
using System.Collections.Generic;
using Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2._0;

namespace Solver2.Operators.UnaryOperators
{
    /// <summary>
    /// Tangent operator node: rewrites tan(...) with double, triple, sum, difference and half-angle
    /// identities, holds exact values and can be written as sine over cosine.
    /// </summary>
    internal class Tan : Trig
    {
        #region Constructor

        internal Tan(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null)
            : base("tan", arg, useRadians, stepParent, explanation)
        {
            Inverse = typeof(Arctan);
            // Tangent is odd, tan(-x) = -tan(x).
            IsOdd = true;
        }

        #endregion Constructor

        #region Operation required methods

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The copy starts with no step parent or explanation.
            return new Tan(newArg, this.UseRadians, null, null);
        }

        internal override Node Clone()
        {
            // A clone keeps this node as step parent and shares its explanation.
            return new Tan(Arg.Clone(), UseRadians, this, Explanation);
        }

        #endregion Operation required methods

        #region Node methods

        /// <summary>
        /// Returns the tangent of double the node within this tangent as a rational function:
        /// 2tan(x) divided by one minus the tangent squared of x, i.e. 2tan(x)/(1-tan(x)^2)
        /// </summary>
        /// <returns>2tan(x)/(1-tan(x)^2)</returns>
        internal Node TransformTanTwoToTwoTanOverOneMinusTanSqr()
        {
            return Transform(TanTwo, TwoTanOverOneMinusTanSqr, new Explanation("Apply the tangent double-angle identity."));
        }

        /// <summary>
        /// Returns the tangent of triple the node within this tangent as three tangents of this node one cubed divided by one minus three tangents of the node squared.
        /// i.e. tan(3x) → (3tan(x)-tan(x)^3)/(1-3tan(x)^2)
        /// </summary>
        /// <returns>(3tan(x)-tan(x)^3)/(1-3tan(x)^2)</returns>
        internal Node TransfromTanTripleAngle()
        {
            return Transform(TanTripleAnlgeStart, TanTripleAnlgeGoal, new Explanation("Apply the tangent triple-angle identity."));
        }

        /// <summary>
        /// Returns the tangent of this Tangent's sibling node plus the tangent of this Tangent's child node as a rational function:
        /// The tangent of this Tangents siblin node plus the tangent of this Tangent's child node, divided by one minus the product of the tangents of this Tangent's sibling and child nodes.
        /// i.e. tan(x+y) → (tan(x)+tan(y))/(1-tan(x)tan(y))
        /// </summary>
        /// <returns>(tan(x)+tan(y))/(1-tan(x)tan(y))</returns>
        internal Node TransformTanOfSum()
        {
            if (Arg is Addition)
            {
                return Transform(TanOfSumStart, TanOfSumGoal, new Explanation("Apply the sum of angles identity."), null, DifficultyMap.Trig);
            }

            return this;
        }

        /// <summary>
        /// Returns the tangent of this Tangent's sibling node minus the tangent of this Tangent's child node as a rational function:
        /// The tangent of this Tangents siblin node minus the tangent of this Tangent's child node, divided by one plus the product of the tangents of this Tangent's sibling and child nodes.
        /// i.e. tan(x-y) → (tan(x)-tan(y))/(1+tan(x)tan(y))
        /// </summary>
        /// <returns>(tan(x)-tan(y))/(1+tan(x)tan(y))</returns>
        internal Node TransformTanOfDifference()
        {
            // The argument must be an Addition, since x-y is held as a sum with a negated term.
            if (Arg is Addition)
            {
                return Transform(TanOfDifferenceStart, TanOfDifferenceGoal, new Explanation("Apply the difference of angles identity."), null, DifficultyMap.Trig);
            }

            return this;
        }

        internal Node TransformTanHalfAngle()
        {
            return Transform(TanHalfAngleStart, TanHalfAngleGoal, new Explanation("Apply the tangent half-angle identity."), null, DifficultyMap.Trig);
        }

        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetOpposite();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            // Tangent is opposite over adjacent.
            return inverseTrig.GetAdjacent();
        }

        internal override Node AsSinAndCos()
        {
            // The same Arg node is shared by the new sine and cosine, and both keep this tangent's
            // angle unit.
            Fraction frac = new Fraction(new Sin(this.Arg, this.UseRadians), new Cos(this.Arg, this.UseRadians));
            // The fraction replaces this node as a single step with one explanation, e.g. tan(x)
            // becomes sin(x)/cos(x).
            return frac.SkipIntermediateSteps(this, new Explanation("Rewrite {0} in terms of sines and cosines.", this));
        }

        internal override Node ExpandStep()
        {
            // Order: double angle, triple angle, difference, sum.
            Node result = TryFunctions<Tan>(x => x.TransformTanTwoToTwoTanOverOneMinusTanSqr(),
                                            x => x.TransfromTanTripleAngle(),
                                            x => x.TransformTanOfDifference(),
                                            x => x.TransformTanOfSum());

            // Unlike Sin, any result that is not an error is returned, even when it is this node
            // unchanged.
            if (!result.Error)
            {
                return result;
            }

            return this;
        }

        internal override Node SumDifferenceStep()
        {
            // Difference is tried before sum.
            Node result = TryFunctions<Tan>(x => x.TransformTanOfDifference(),
                                            x => x.TransformTanOfSum());

            if (result != this)
            {
                return result;
            }

            return this;
        }

        internal override double MakeDoubleApproximation()
        {
            // Math.Tan takes radians; near pi/2 the result is very large rather than undefined.
            double angle = Arg.MakeDoubleApproximation();
            if (UseRadians == false)
            {
                angle = angle * Math.PI / 180.0;
            }
            return Math.Tan(angle);
        }

        /// <summary>
        /// Angles of pi/2 and 90 map to error nodes, because tan is undefined where cos is 0.
        /// </summary>
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            // Radians
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{pi}/{6}"), Node.Make("{√{3}}/{3}") },
            { Node.Make("{pi}/{4}"), RationalNumber.One },
            { Node.Make("{pi}/{3}"), Node.Make("√{3}") },
            { Node.Make("{pi}/{2}"), RationalNumber.MakeError(new Explanation("Exact value is undefined.")) },
            // Degrees
            { Node.Make("30"), Node.Make("{√{3}}/{3}") },
            { Node.Make("45"), RationalNumber.One },
            { Node.Make("60"), Node.Make("√{3}") },
            { Node.Make("90"), RationalNumber.MakeError(new Explanation("Exact value is undefined.")) }
        };

        private static readonly Node TanHalfAngleStart = Node.Make("tan({x}/{2})"),
                            TanHalfAngleGoal = Node.Make("±{√{{1-cos(x)}/{1+cos(x)}}}"),
                            
                            TanOfDifferenceStart = Node.Make("tan(x-y)"),
                            TanOfDifferenceGoal = Node.Make("{tan(x)-tan(y)}/{1+tan(x)tan(y)}"),

                            TanOfSumStart = Node.Make("tan(x+y)"),
                            TanOfSumGoal = Node.Make("{tan(x)+tan(y)}/{1-tan(x)tan(y)}"),

                            TanTripleAnlgeStart = Node.Make("tan(3x)"),
                            TanTripleAnlgeGoal = Node.Make("{3tan(x)-tan(x)^3}/{1-3tan(x)^2}"),

                            TanTwo = Node.Make("tan(2x)"),
                            TwoTanOverOneMinusTanSqr = Node.Make("{2tan(x)}/{1-tan(x)^2}");
        #endregion Node methods
    }
}
