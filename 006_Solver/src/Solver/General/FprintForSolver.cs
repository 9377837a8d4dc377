namespace Solver.General
{
    internal class FprintForSolver
    {
        public FprintForSolver() { }
    }
}
