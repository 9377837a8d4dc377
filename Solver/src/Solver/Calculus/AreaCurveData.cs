/*
 * Plain field bag holding two numeric ends, upper and lower curve strings in two formats each, and
 * a direction string.
 */
namespace Solver.Calculus
{
    public class AreaCurveData
    {
        public double LowEnd;
        public double HighEnd;
        public string UpperCurve;
        public string LowerCurve;
        public string LowerMyFormat;
        public string UpperMyFormat;
        public string Direction;
    }
}
