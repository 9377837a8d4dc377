namespace Solver
{
    internal class MatrixPolyStr
    {
        public MatrixPolyStr(string ins) { }
    }
}
