/*
 * Represents arccot of an argument node. It evaluates exactly for seven standard cotangent values
 * from radian or degree tables. The argument is modelled as a right triangle with adjacent side x
 * and opposite side 1, and the hypotenuse is derived. Cos reads adjacent over hypotenuse, so
 * cos(arccot(x)) becomes x over the computed hypotenuse.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // acot(x) = cot^-1(x)
    internal class Arccot : InverseTrig
    {
        internal Arccot(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arccot", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        internal override Node ExactValue(SimplifyOptions so = null)
        {
            Node exactValue;
            // ForceDegrees selects the degree table alone; a miss there returns an error without
            // falling back to radians. For example, Arg √3 gives {pi}/{6} (30 in degrees), and -1
            // gives {3pi}/{4} (135).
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
            return Node.MakeError("Cannot find exact value.");
        }

        /// <summary>
        /// Unlike Clone, the copy gets default display flag, step parent and explanation.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Arccot(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { Node.Make("-{√3}/{3}"), Node.Make("{2pi}/{3}") },
            { RationalNumber.NegativeOne, Node.Make("{3pi}/{4}") },
            { Node.Make("-√3"), Node.Make("{5pi}/{6}") },
            { RationalNumber.Zero, Node.Make("{pi}/{2}") },
            { Node.Make("√3"), Node.Make("{pi}/{6}") },
            { RationalNumber.One, Node.Make("{pi}/{4}") },
            { Node.Make("{√3}/{3}"), Node.Make("{pi}/{3}") }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { Node.Make("-{√3}/{3}"), Node.Make("120") },
            { RationalNumber.NegativeOne, Node.Make("135") },
            { Node.Make("-√3"), Node.Make("150") },
            { RationalNumber.Zero, Node.Make("90") },
            { Node.Make("√3"), Node.Make("30") },
            { RationalNumber.One, Node.Make("45") },
            { Node.Make("{√3}/{3}"), Node.Make("60") }
        };

        internal override Node Clone()
        {
            // Keeps the display flag and explanation and records this node as step parent.
            return new Arccot(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            return Arg;
        }

        internal override Node GetOpposite()
        {
            return RationalNumber.One;
        }

        /// <summary>
        /// The hypotenuse is not stored; CalcHypotenuse derives it.
        /// </summary>
        internal override Node GetHypotenuse()
        {
            return CalcHypotenuse();
        }
    }
}
