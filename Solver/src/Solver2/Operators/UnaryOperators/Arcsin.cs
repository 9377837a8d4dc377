/*
 * Represents arcsin of an argument node. It evaluates exactly for nine standard sine values from
 * radian or degree tables. The argument is modelled as a right triangle with opposite side x and
 * hypotenuse 1, and the adjacent side is derived. Cos reads adjacent over hypotenuse, so
 * cos(arcsin(x)) becomes the computed adjacent side over 1.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // arcsin(x) = sin^-1(x)
    internal class Arcsin : InverseTrig
    {
        internal Arcsin(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arcsin", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        internal override Node ExactValue(SimplifyOptions so = null)
        {
            Node exactValue;
            // ForceDegrees selects the degree table alone, and a miss returns an error without
            // trying radians. For example, Arg -1/2 gives -{pi}/{6} (-30 in degrees), and 0 maps
            // to 0 in both tables.
            if (so != null && so.ForceDegrees)
            {
                if (ExactValuesDegrees.TryGetValue(Arg, out exactValue) && !exactValue.Error)
                {
                    // Cloned so the caller cannot alter the shared static table entry.
                    exactValue = exactValue.Clone();
                    return exactValue.SkipIntermediateSteps(this, new Explanation("The exact value of {0} is {1}.", this, exactValue));
                }
            }
            else if (ExactValues.TryGetValue(Arg, out exactValue) && !exactValue.Error)
            {
                exactValue = exactValue.Clone();
                return exactValue.SkipIntermediateSteps(this, new Explanation("The exact value of {0} is {1}.", this, exactValue));
            }
            return Node.MakeError("Cannot find exact value");
        }

        /// <summary>
        /// Unlike Clone, the copy gets default display flag, step parent and explanation.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Arcsin(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("-{pi}/{2}") },
            { Node.Make("-{√{3}}/{2}"), Node.Make("-{pi}/{3}") },
            { Node.Make("-{√{2}}/{2}"), Node.Make("-{pi}/{4}") },
            { Node.Make("-{1}/{2}"), Node.Make("-{pi}/{6}") },
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{1}/{2}"), Node.Make("{pi}/{6}") },
            { Node.Make("{√{2}}/{2}"), Node.Make("{pi}/{4}") },
            { Node.Make("{√{3}}/{2}"), Node.Make("{pi}/{3}") },
            { RationalNumber.One, Node.Make("{pi}/{2}") }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("-90") },
            { Node.Make("-{√{3}}/{2}"), Node.Make("-60") },
            { Node.Make("-{√{2}}/{2}"), Node.Make("-45") },
            { Node.Make("-{1}/{2}"), Node.Make("-30") },
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{1}/{2}"), Node.Make("30") },
            { Node.Make("{√{2}}/{2}"), Node.Make("45") },
            { Node.Make("{√{3}}/{2}"), Node.Make("60") },
            { RationalNumber.One, Node.Make("90") }
        };

        internal override Node Clone()
        {
            // Keeps the display flag and explanation and records this node as step parent.
            return new Arcsin(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            // The adjacent side is not stored; CalcAdjacent derives it.
            return CalcAdjacent();
        }

        internal override Node GetOpposite()
        {
            return Arg;
        }

        internal override Node GetHypotenuse()
        {
            return RationalNumber.One;
        }
    }
}
