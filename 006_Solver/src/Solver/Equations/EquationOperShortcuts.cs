namespace Solver.Equations
{
    internal abstract class EquationOperShortcuts : EquationOperBase
    {
    }
}
