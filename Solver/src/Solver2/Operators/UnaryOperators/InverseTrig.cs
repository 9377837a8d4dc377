using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    abstract partial class InverseTrig : Function
    {
    }
}
