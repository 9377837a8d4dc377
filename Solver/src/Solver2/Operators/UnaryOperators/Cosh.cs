/*
 * Represents cosh of an argument node. Type name cosh is passed to HyperbolicTrig, which renders
 * it as text, LaTeX, MathML and solver format.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    class Cosh : HyperbolicTrig
    {
        internal Cosh(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("cosh", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Only the argument is carried over; Clone also keeps the step parent and explanation.
            return new Cosh(newArg);
        }

        internal override Node Clone()
        {
            return new Cosh(Arg.Clone(), this, Explanation);
        }
    }
}
