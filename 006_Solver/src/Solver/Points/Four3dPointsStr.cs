namespace Solver.Points
{
    internal class Four3dPointsStr
    {
        public Four3dPointsStr(string ins) { }
    }
}
