namespace Solver
{
    internal class MatrixPolyOper
    {
        public MatrixPolyOper(string ins, Solver.Input.ProblemInfo p) { }
    }
}
