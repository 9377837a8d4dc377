/*
 * Represents csch of an argument node. Type name csch is passed to HyperbolicTrig, which handles
 * every rendering format for it.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    // csch(x) = 1/(sinh(x))
    // csch(x) = 1/((e^x - e^-x)/2)
    // csch(x) = 2/(e^x - e^-x)
    class Csch : HyperbolicTrig
    {
        internal Csch(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("csch", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Only the argument is carried over; Clone also records this node as step parent and
            // keeps the explanation.
            return new Csch(newArg);
        }

        internal override Node Clone()
        {
            return new Csch(Arg.Clone(), this, Explanation);
        }
    }
}
