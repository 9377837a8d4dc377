/*
 * Represents sinh of an argument node; HyperbolicTrig renders it and also uses Sinh for its error
 * placeholder.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    class Sinh : HyperbolicTrig
    {
        internal Sinh(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("sinh", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Only the argument is carried over; Clone also keeps the step parent and explanation.
            return new Sinh(newArg);
        }

        internal override Node Clone()
        {
            return new Sinh(Arg.Clone(), this, Explanation);
        }
    }
}
