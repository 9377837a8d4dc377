/*
 * Contract for objects that can write themselves as LaTeX text.
 */
namespace Solver.Solver2
{
    internal interface ILatexable
    {
        string ToLatex();
    }
}
