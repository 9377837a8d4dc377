/*
 * Represents arccsc of an argument node. It evaluates exactly for eight standard cosecant values,
 * all of magnitude at least 1, from radian or degree tables. The argument is modelled as a right
 * triangle with hypotenuse x and opposite side 1, and the adjacent side is derived. Cos therefore
 * reads cos(arccsc(x)) as the computed adjacent side over x.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // acsc(x) = csc^-1(x)
    internal class Arccsc : InverseTrig
    {

        internal Arccsc(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arccsc", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        internal override Node ExactValue(SimplifyOptions so = null)
        {
            Node exactValue;
            // ForceDegrees selects the degree table alone, with no radian fallback. Any argument
            // missing from the chosen table, 0 included, yields an error node. For example, Arg 2
            // gives {pi}/{6} (30), and -2 gives -{pi}/{6} (-30).
            if (so != null && so.ForceDegrees)
            {
                if (ExactValuesDegrees.TryGetValue(Arg, out exactValue) && !exactValue.Error)
                {
                    // Cloned so the returned node is independent of the shared static entry.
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
            return new Arccsc(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("-{pi}/{2}") },
            { Node.Make("-{2√{3}}/{3}"), Node.Make("-{pi}/{3}") },
            { Node.Make("-√{2}"), Node.Make("-{pi}/{4}") },
            { Node.Make("-2"), Node.Make("-{pi}/{6}") },
            { Node.Make("2"), Node.Make("{pi}/{6}") },
            { Node.Make("√{2}"), Node.Make("{pi}/{4}") },
            { Node.Make("{2√{3}}/{3}"), Node.Make("{pi}/{3}") },
            { RationalNumber.One, Node.Make("{pi}/{2}") }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("-90") },
            { Node.Make("-{2√{3}}/{3}"), Node.Make("-60") },
            { Node.Make("-√{2}"), Node.Make("-45") },
            { Node.Make("-2"), Node.Make("-30") },
            { Node.Make("2"), Node.Make("30") },
            { Node.Make("√{2}"), Node.Make("45") },
            { Node.Make("{2√{3}}/{3}"), Node.Make("60") },
            { RationalNumber.One, Node.Make("90") }
        };

        internal override Node Clone()
        {
            // Keeps the display flag and explanation and records this node as step parent.
            return new Arccsc(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            // The adjacent side is not stored; CalcAdjacent derives it.
            return CalcAdjacent();
        }

        internal override Node GetOpposite()
        {
            return RationalNumber.One;
        }

        internal override Node GetHypotenuse()
        {
            return Arg;
        }
    }
}
