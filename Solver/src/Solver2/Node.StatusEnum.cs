/*
 * Declares Node's internal status codes.
 */
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2._0.Operators.UnaryOperators;
using Solver.Solver2;
using Solver.Solver2.Operators.UnaryOperators;

namespace Solver2
{
    public abstract partial class Node : ILatexable, IMathMLable, ISeoable, ISolverable
    {
        internal enum StatusEnum
        {
            Undefined = 1,
            CanBeMadeUndefined = 2,
            DoesNotExist = 3,
            Error = -1,
            /// <summary>
            /// Being 0, Defined is the default value of an unset StatusEnum field.
            /// </summary>
            Defined = 0
        }
    }
}
