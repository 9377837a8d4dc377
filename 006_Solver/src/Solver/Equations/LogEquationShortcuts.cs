using Solver.Core;
using Solver.Input;
using Solver.Lines;
using Solver.Math2;

namespace Solver.Equations
{
    /// <summary>
    /// Adds no members, so every shortcut comes from EquationOperShortcuts.
    /// </summary>
    internal class LogEquationShortcuts : EquationOperShortcuts
    {
    }
}
