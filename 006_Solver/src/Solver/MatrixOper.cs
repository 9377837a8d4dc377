namespace Solver
{
    internal class MatrixOper
    {
        public MatrixOper(string ins, Solver.Input.ProblemInfo p) { }
    }
}
