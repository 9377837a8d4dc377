/*
 * Declares an empty subclass of EquationOperShortcuts that adds no members of its own.
 */
using Solver.Core;
using Solver.Input;

namespace Solver.Equations
{
    internal class LogEquationShortcuts : EquationOperShortcuts
    {
    }
}
