/*
 * Contract for writing an object back as text in the solver's own format.
 */
namespace Solver.Solver2
{
    internal interface ISolverable
    {
        string ToSolverFormat();
    }
}
