/*
 * Splits a text holding four points into four PointStr values, keeps the original text in Str, and
 * exposes the points one by one and as a collection in input order.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Solver.Points
{
    internal class FourPointStr
    {
        private readonly PointStr _p1;
        private readonly PointStr _p2;
        private readonly PointStr _p3;
        private readonly PointStr _p4;
        private readonly Collection<PointStr> _points = new Collection<PointStr>();

        public FourPointStr(string initStr)
        {
            Str = initStr;
            // Square brackets become parentheses and touching points get a comma between them, so
            // "[1,2](3,4)" reads like "(1,2),(3,4)".
            string str = initStr.Replace("[", "(").Replace("]", ")").Replace(")(", "),(");
            int count = 0;
            string temp = "";
            foreach (char c in str)
            {
                if (c == '(')
                {
                    count++;
                }
                else if (c == ')')
                {
                    count--;
                }
                // Only commas at nesting depth zero separate points, and commas inside a point's
                // parentheses are kept, so "(1,2),(3,4)" becomes "(1,2);(3,4)".
                if (c == ',' && count == 0)
                {
                    temp += ";";
                }
                else
                {
                    temp += c;
                }
            }
            // Splitting on ");(" (or ");+(") removes the parentheses at each cut. For example,
            // "(1,2);(3,4);(5,6);(7,8)" gives "(1,2", "3,4", "5,6", "7,8)", which the next lines
            // rewrap. Fewer than four pieces throws IndexOutOfRangeException.
            string[] ltemp = Regex.Split(temp, @"\);\+?\(");
            _p1 = new PointStr(ltemp[0] + ")");
            _p2 = new PointStr("(" + ltemp[1] + ")");
            _p3 = new PointStr("(" + ltemp[2] + ")");
            _p4 = new PointStr("(" + ltemp[3]);
            _points.Add(_p1);
            _points.Add(_p2);
            _points.Add(_p3);
            _points.Add(_p4);
        }
        public Collection<PointStr> Points
        {
            get { return _points; }
        }

        public string Str { get; private set; }

        public PointStr Point1
        {
            get { return _p1; }
        }

        public PointStr Point2
        {
            get { return _p2; }
        }

        public PointStr Point3
        {
            get { return _p3; }
        }

        public PointStr Point4
        {
            get { return _p4; }
        }
    }
}
