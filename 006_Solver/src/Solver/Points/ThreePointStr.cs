namespace Solver.Points
{
    internal class ThreePointStr
    {
        public ThreePointStr(string ins) { }
    }
}
