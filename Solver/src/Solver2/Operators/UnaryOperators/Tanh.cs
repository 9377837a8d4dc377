/*
 * Represents tanh of an argument node, with every rendering format supplied by HyperbolicTrig.
 */
using Solver2.Factors;
using Solver.Solver2.Explanations;
using Solver2._0;
using Solver2.Operators.BinaryOperators;


namespace Solver2.Operators.UnaryOperators
{
    internal class Tanh : HyperbolicTrig
    {
        internal Tanh(Node arg, Node stepParent = null, Explanation explanation = null)
            : base("tanh", arg, stepParent, explanation)
        {
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Only the argument is carried over; Clone also records this node as step parent and
            // keeps the explanation.
            return new Tanh(newArg);
        }

        internal override Node Clone()
        {
            return new Tanh(Arg.Clone(), this, Explanation);
        }
    }
}
