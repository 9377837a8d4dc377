/*
 * Carries one coordinate pair as doubles, which are stored in public fields and also exposed
 * through get-only properties.
 */
using System;

namespace Solver
{
    //Class used to return the specific coordinate point
    public class GraphPoint
    {
        public Double _x;
        public Double x
        {
            get { return _x; }
        }
        public Double _y;
        public Double y
        {
            get { return _y; }
        }

        public GraphPoint(){}

        public GraphPoint(Double x, Double y) 
        {
            _x = x;
            _y = y;
        }
    }
}
