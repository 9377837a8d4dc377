/*
 * Represents arctan of an argument node. It evaluates exactly for seven standard tangent values
 * from radian or degree tables. The argument is modelled as a right triangle with opposite side x
 * and adjacent side 1, and the hypotenuse is derived. Cos reads adjacent over hypotenuse, so
 * cos(arctan(x)) becomes 1 over the computed hypotenuse.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // arctan(x) = tan^-1(x)
    internal class Arctan : InverseTrig
    {

        internal Arctan(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arctan", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        internal override Node ExactValue(SimplifyOptions so = null)
        {
            Node exactValue;
            // ForceDegrees selects the degree table alone, and a miss returns an error with no
            // radian fallback. For example, Arg {√3}/{3} gives {pi}/{6} (30), and -1 gives
            // -{pi}/{4} (-45).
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
            return new Arctan(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { Node.Make("-√3"), Node.Make("-{pi}/{3}") },
            { RationalNumber.NegativeOne, Node.Make("-{pi}/{4}") },
            { Node.Make("-{√3}/{3}"), Node.Make("-{pi}/{6}") },
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{√3}/{3}"), Node.Make("{pi}/{6}") },
            { RationalNumber.One, Node.Make("{pi}/{4}") },
            { Node.Make("√3"), Node.Make("{pi}/{3}") }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { Node.Make("-√3"), Node.Make("-60") },
            { RationalNumber.NegativeOne, Node.Make("-45") },
            { Node.Make("-{√3}/{3}"), Node.Make("-30") },
            { RationalNumber.Zero, RationalNumber.Zero },
            { Node.Make("{√3}/{3}"), Node.Make("30") },
            { RationalNumber.One, Node.Make("45") },
            { Node.Make("√3"), Node.Make("60") }
        };

        internal override Node Clone()
        {
            // Keeps the display flag and explanation and records this node as step parent.
            return new Arctan(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            return RationalNumber.One;
        }

        internal override Node GetOpposite()
        {
            return Arg;
        }

        internal override Node GetHypotenuse()
        {
            // The hypotenuse is not stored; CalcHypotenuse derives it.
            return CalcHypotenuse();
        }
    }
}
