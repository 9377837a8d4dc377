/*
 * Represents sech of an argument node. Type name sech is passed to HyperbolicTrig, which handles
 * every rendering format for it.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    // sech(x) = 1/(cosh(x))
    // sech(x) = 1/((e^x + e^-x)/2)
    // sech(x) = 2/(e^x + e^-x)
    class Sech : HyperbolicTrig
    {
        internal Sech(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("sech", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Only the argument is carried over; Clone also records this node as step parent and
            // keeps the explanation.
            return new Sech(newArg);
        }

        internal override Node Clone()
        {
            return new Sech(Arg.Clone(), this, Explanation);
        }
    }
}
