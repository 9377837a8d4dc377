using System;
using System.Collections.Generic;
using Solver2.Operators;
using Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2._0;

namespace Solver2.Operators.UnaryOperators
{
    /// <summary>
    /// Sine operator node: rewrites sin(...) with double, triple, sum, difference and half-angle
    /// identities, holds exact values and gives a numeric approximation.
    /// </summary>
    internal class Sin : Trig
    {
        #region Constructor

        internal Sin(Node arg, bool? useRadians = null, Node stepParent = null, Explanation explanation = null)
            : base("sin", arg, useRadians, stepParent, explanation)
        {
            Inverse = typeof(Arcsin);
            // Marks sine as odd, sin(-x) = -sin(x), so a negated argument can be pulled out as a
            // sign.
            IsOdd = true;
        }

        #endregion Constructor

        #region Operation required methods

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The copy gets no step parent or explanation, so it starts a fresh step rather than
            // continuing this one's history.
            return new Sin(newArg, this.UseRadians, null, null);
        }

        internal override Node Clone()
        {
            // Unlike CopyAndReplaceArg, a clone keeps this node as step parent and shares its
            // explanation.
            return new Sin(Arg.Clone(), UseRadians, this, Explanation);
        }

        #endregion Operation required methods

        #region Node methods

        /// <summary>
        /// Returns the sine of double the node within this Sine as the sine of this node times the cosine of the node.
        /// E.g. sin(2x) -> 2sin(x)cos(x)
        /// </summary>
        /// <returns>2sin(x)cos(x)</returns>
        internal Node TransfromSinTwoToTwoSinCos()
        {
            return Transform(SinTwo, TwoSinCos, new Explanation("Apply the sine double-angle identity."));
        }

        /// <summary>
        /// Returns the sine of triple the node within this Sine as three sines of this node one cubed.
        /// </summary>
        /// <returns>(-4sin(x)^3+3sin(x))</returns>
        internal Node TransfromSinTripleAngle()
        {
            return Transform(SinTripleAnlgeStart, SinTripleAnlgeGoal, new Explanation("Apply the sine triple-angle identity."));
        }

        /// <summary>
        /// Returns the sine of this Sine's sibling node times the cosine of this Sine's child node plus the cosine of this Sine's sibling node times the sine of this Sine's child node.
        /// </summary>
        /// <returns>sin(x)cos(y)+cos(x)sin(y)</returns>
        internal Node TransformSinOfSum()
        {
            if (Arg is Addition)
            {
                return Transform(SinOfSumStart, SinOfSumGoal, new Explanation("Apply the sum of angles identity."), null, DifficultyMap.Trig);
            }

            return this;
        }

        /// <summary>
        /// Returns the sine of this Sine's sibling node times the cosine of this Sine's child node minus the cosine of this Sine's sibling node times the sine of this Sine's child node.
        /// </summary>
        /// <returns>sin(x)cos(y)-cos(x)sin(y)</returns>
        internal Node TransformSinOfDifference()
        {
            if (Arg is Addition)
            {
                return Transform(SinOfDifferenceStart, SinOfDifferenceGoal, new Explanation("Apply the difference of angles identity."), null, DifficultyMap.Trig);
            }

            return this;
        }

        /// <summary>
        /// Returns this Sine with its Child node halved to the square root of one minus the cosine of the node, over two.
        /// E.g. sin(x/2) → ±sqrt((1 - cos(x)) / 2)
        /// </summary>
        /// <returns>±sqrt((1 - cos(x)) / 2)</returns>
        internal Node TransformSinHalfAngle()
        {
            return Transform(SinHalfAngleStart, SinHalfAngleGoal, new Explanation("Apply the sine half-angle identity."), null, DifficultyMap.Trig);
        }

        /// <summary>
        /// Sine is opposite over hypotenuse of the triangle the inverse trig function describes.
        /// </summary>
        internal override Node GetNumerator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetOpposite();
        }

        internal override Node GetDenominator(InverseTrig inverseTrig)
        {
            return inverseTrig.GetHypotenuse();
        }

        internal static Sin MakeError(Explanation expl)
        {
            // Returns a placeholder sine flagged as an error, carrying the explanation of why.
            return new Sin(new Variable("Error"), null)
            {
                Explanation = expl,
                Error = true
            };
        }

        internal override Node ExpandStep()
        {
            Node result;

            // Candidates are tried in this order: double angle, then triple angle, then
            // difference, then sum.
            result = TryFunctions<Sin>(x => x.TransfromSinTwoToTwoSinCos(),
                                       x => x.TransfromSinTripleAngle(),
                                       x => x.TransformSinOfDifference(),
                                       x => x.TransformSinOfSum());

            if (result != this)
            {
                return result;
            }

            return this;
        }

        #endregion Node methods

        #region Trig methods

        public override Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            Node result = base.FindFactoredForm(so, trySlowMethods);

            // A result from the base class is kept only when it changed something and did not
            // fail.
            if (!result.Error && result != this)
            {
                return result;
            }

            if (!so.NoDoubleTriple)
            {
                // When the options allow double and triple angle rewrites, sin(2x) may be factored
                // as 2sin(x)cos(x); on failure the node is returned unchanged.
                result = TransfromSinTwoToTwoSinCos();
                if (!result.Error)
                {
                    return result;
                }
            }

            return this;
        }

        internal override Node SumDifferenceStep()
        {
            // Difference is tried before sum; both need an Addition argument, since x-y is held as
            // a sum.
            Node result = TryFunctions<Sin>(x => x.TransformSinOfDifference(),
                                            x => x.TransformSinOfSum());

            if (result != this)
            {
                return result;
            }

            return this;
        }

        internal override double MakeDoubleApproximation()
        {
            // Math.Sin takes radians, so an argument given in degrees is converted to radians
            // first.
            double value = Arg.MakeDoubleApproximation();
            if (UseRadians == false)
            {
                value = value * Math.PI / 180.0;
            }
            return Math.Sin(value);
        }

        internal override Interval GetMaxRange(Variable wrt)
        {
            // If the argument contains the variable wrt the range is -1 to 1.
            if (Arg.Any<Variable>(x => x.Equals(wrt)))
            {
                return new Interval(-1, 1, true, true);
            }

            return null;
        }

        /// <summary>
        /// Keys are exact angles, the first five in radians and the last four in degrees; zero is
        /// shared by both, as sin 0 = 0 either way.
        /// </summary>
        internal static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            // Radians
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{pi}/{6}"), Node.Make("{1}/{2}") },
            { Node.Make("{pi}/{4}"), Node.Make("{√{2}}/{2}") },
            { Node.Make("{pi}/{3}"), Node.Make("{√{3}}/{2}") },
            { Node.Make("{pi}/{2}"), RationalNumber.One },
            // Degrees
            { Node.Make("30"), Node.Make("{1}/{2}") },
            { Node.Make("45"), Node.Make("{√{2}}/{2}") },
            { Node.Make("60"), Node.Make("{√{3}}/{2}") },
            { Node.Make("90"), RationalNumber.One }
        };

        /// <summary>
        /// Patterns for Transform: x and y match any subexpression, and each start is paired with
        /// the goal it is rewritten into.
        /// </summary>
        private static readonly Node SinHalfAngleStart = Node.Make("sin({x}/{2})"),
                            SinHalfAngleGoal = Node.Make("±{√{{1-cos(x)}/{2}}}"),

                            SinOfDifferenceStart = Node.Make("sin(x-y)"),
                            SinOfDifferenceGoal = Node.Make("sin(x)cos(y)-cos(x)sin(y)"),

                            SinOfSumStart = Node.Make("sin(x+y)"),
                            SinOfSumGoal = Node.Make("sin(x)cos(y)+cos(x)sin(y)"),

                            SinTripleAnlgeStart = Node.Make("sin(3x)"),
                            SinTripleAnlgeGoal = Node.Make("-4sin(x)^3+3sin(x)"),

                            TwoSinCos = Node.Make("2sin(x)cos(x)"),
                            SinTwo = Node.Make("sin(2x)");
        #endregion Methods
    }
}
