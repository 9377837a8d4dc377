using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Solver.Points
{
    /// <summary>
    /// Three points, written like FourPointStr's: round or square brackets, with or without
    /// commas between them, such as "(0,0)(4,0),[4,3]".
    /// </summary>
    internal class ThreePointStr
    {
        public string str;
        public PointStr point1;
        public PointStr point2;
        public PointStr point3;
        public Collection<PointStr> points = new Collection<PointStr>();

        public ThreePointStr(string initStr)
        {
            str = initStr;
            string[] parts = Four3dPointsStr.SplitPoints(initStr);
            point1 = new PointStr(parts[0]);
            point2 = new PointStr(parts[1]);
            point3 = new PointStr(parts[2]);
            points.Add(point1);
            points.Add(point2);
            points.Add(point3);
        }
    }
}
