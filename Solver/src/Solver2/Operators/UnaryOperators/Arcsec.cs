/*
 * Represents arcsec of an argument node. It evaluates exactly for eight standard secant values
 * from radian or degree tables. The argument is modelled as a right triangle with hypotenuse x and
 * adjacent side 1, and the opposite side is derived. Cos reads adjacent over hypotenuse, so
 * cos(arcsec(2)) becomes 1 over 2.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // asec(x) = sec^-1(x)
    internal class Arcsec : InverseTrig
    {
        

        internal Arcsec(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arcsec", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        internal override Node ExactValue(SimplifyOptions so = null)
        {

            Node exactValue;
            // ForceDegrees selects the degree table alone, and a miss returns an error without
            // trying radians. For example, Arg -2 gives {2pi}/{3} (120), and 1 gives 0 in both
            // tables. Arguments strictly between -1 and 1 have no entry.
            if (so != null && so.ForceDegrees)
            {
                if (ExactValuesDegrees.TryGetValue(Arg, out exactValue) && !exactValue.Error)
                {
                    // Cloned so the shared static table entry is never handed out directly.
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
            return new Arcsec(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("pi") },
            { Node.Make("-{2√{3}}/{3}"), Node.Make("{5pi}/{6}") },
            { Node.Make("-√{2}"), Node.Make("{3pi}/{4}") },
            { Node.Make("-2"), Node.Make("{2pi}/{3}") },
            { Node.Make("2"), Node.Make("{pi}/{3}") },
            { Node.Make("√{2}"), Node.Make("{pi}/{4}") },
            { Node.Make("{2√{3}}/{3}"), Node.Make("{pi}/{6}") },
            { RationalNumber.One, RationalNumber.Zero }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("180") },
            { Node.Make("-{2√{3}}/{3}"), Node.Make("150") },
            { Node.Make("-√{2}"), Node.Make("135") },
            { Node.Make("-2"), Node.Make("120") },
            { Node.Make("2"), Node.Make("60") },
            { Node.Make("√{2}"), Node.Make("45") },
            { Node.Make("{2√{3}}/{3}"), Node.Make("30") },
            { RationalNumber.One, RationalNumber.Zero }
        };

        internal override Node Clone()
        {
            // Keeps the display flag and explanation and records this node as step parent.
            return new Arcsec(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            return RationalNumber.One;
        }

        internal override Node GetOpposite()
        {
            // The opposite side is not stored; CalcOpposite derives it.
            return CalcOpposite();
        }

        internal override Node GetHypotenuse()
        {
            return Arg;
        }
    }
}
