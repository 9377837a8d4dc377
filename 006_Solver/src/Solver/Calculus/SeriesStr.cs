namespace Solver.Calculus
{
    internal class SeriesStr
    {
        public SeriesStr(string ins) { }
    }
}
