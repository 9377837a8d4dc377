/*
 * Represents arccos of an argument node. It evaluates exactly for nine standard cosine values,
 * using lookup tables in radians or degrees. The argument is modelled as a right triangle with
 * adjacent side x and hypotenuse 1. Cos.GetNumerator and GetDenominator read those sides, so
 * cos(arccos(x)) becomes adjacent over hypotenuse, i.e. x over 1.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using System.Collections.Generic;

namespace Solver2.Operators.UnaryOperators
{
    // arccos(x) = cos^-1(x)
    internal class Arccos : InverseTrig
    {
        internal Arccos(Node arg, bool raisedToNegOne = false, Node stepParent = null, Explanation explanation = null)
            : base("arccos", arg, raisedToNegOne, stepParent, explanation)
        {
        }

        /// <summary>
        /// With ForceDegrees set, only the degree table is consulted, so a miss there returns an
        /// error without trying radians; otherwise only the radian table is used. Arg is matched by
        /// Node equality: an Arg of 1/2 gives {pi}/{3}, or 60 in degrees.
        /// </summary>
        internal override Node ExactValue(SimplifyOptions so = null)
        {
            Node exactValue;
            if(so != null && so.ForceDegrees)
            {
                if(ExactValuesDegrees.TryGetValue(Arg, out exactValue) && !exactValue.Error)
                {
                    // Cloned so the returned node never shares the static table entry that every
                    // Arccos lookup reads.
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
            return new Arccos(newArg);
        }

        private static readonly Dictionary<Node, Node> ExactValues = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("pi") },
            { Node.Make("-{√{3}}/{2}"), Node.Make("{5pi}/{6}") },
            { Node.Make("-{√{2}}/{2}"), Node.Make("{3pi}/{4}") },
            { Node.Make("-{1}/{2}"), Node.Make("{2pi}/{3}") },
            { RationalNumber.Zero, Node.Make("{pi}/{2}") },
            { Node.Make("{1}/{2}"), Node.Make("{pi}/{3}") },
            { Node.Make("{√{2}}/{2}"), Node.Make("{pi}/{4}") },
            { Node.Make("{√{3}}/{2}"), Node.Make("{pi}/{6}") },
            { RationalNumber.One, RationalNumber.Zero }
        };

        private static readonly Dictionary<Node, Node> ExactValuesDegrees = new Dictionary<Node, Node>()
        {
            { RationalNumber.NegativeOne, Node.Make("180") },
            { Node.Make("-{√{3}}/{2}"), Node.Make("150") },
            { Node.Make("-{√{2}}/{2}"), Node.Make("135") },
            { Node.Make("-{1}/{2}"), Node.Make("120") },
            { RationalNumber.Zero, Node.Make("90") },
            { Node.Make("{1}/{2}"), Node.Make("60") },
            { Node.Make("{√{2}}/{2}"), Node.Make("45") },
            { Node.Make("{√{3}}/{2}"), Node.Make("30") },
            { RationalNumber.One, RationalNumber.Zero }
        };

        internal override Node Clone()
        {
            // The copy records this node as its step parent and keeps its display flag and
            // explanation.
            return new Arccos(Arg.Clone(), DisplayRaisedToNegOne, this, Explanation);
        }

        internal override Node GetAdjacent()
        {
            return Arg;
        }

        /// <summary>
        /// The opposite side is not stored; CalcOpposite derives it from the other sides.
        /// </summary>
        internal override Node GetOpposite()
        {
            return CalcOpposite();
        }

        internal override Node GetHypotenuse()
        {
            return RationalNumber.One;
        }
    }
}
