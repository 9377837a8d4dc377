/*
 * How a multiplication is written: implied by juxtaposition, with a dot, or with a cross.
 */
namespace Solver2.Operators.BinaryOperators
{
    public enum MultiplicationType
    {
        Implied,
        Dot,
        Cross
    }
}
