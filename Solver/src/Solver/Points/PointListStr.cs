/*
 * Holds the PointStr items split out of a comma-separated string of parenthesized points.
 */
using System;

namespace Solver.Points
{
    class PointListStr
    {
        private System.Collections.ObjectModel.Collection<PointStr> pnts = new System.Collections.ObjectModel.Collection<PointStr>();

        internal PointListStr(string initStr)
        {

            // Both "),(" and "),+(" become ")?(" before splitting on '?', so "(1,2),+(3,4)" yields
            // "(1,2)" and "(3,4)".
            foreach (string temp in initStr.Replace("),(", ")?(").Replace("),+(", ")?(").Split('?'))
            {
                pnts.Add(new PointStr(temp));
            }
        }

        public System.Collections.ObjectModel.Collection<PointStr> GetAllPoints
        {
            get
            {
                return pnts;
            }
            set
            {
                pnts = value;
            }
        }

        public PointStr GetPointAt(int index)
        {
            return pnts[index];
        }
    }

}
