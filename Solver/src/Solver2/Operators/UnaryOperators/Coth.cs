using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    // coth(x) = 1/(tanh(x)) with tanh not undefined
    // coth(x) = 1/((e^x - e^-x)/(e^x + e^-x)) at all denominators (e^x + e^-x) != 0
    class Coth : HyperbolicTrig
    {
        /// <summary>
        /// Hyperbolic cotangent. Copying with a new argument drops the step parent and explanation.
        /// </summary>
        internal Coth(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("coth", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Coth(newArg);
        }

        internal override Node Clone()
        {
            return new Coth(Arg.Clone(), this, Explanation);
        }
    }
}
