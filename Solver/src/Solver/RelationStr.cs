using System.Collections.ObjectModel;
using Solver.Points;

namespace Solver
{
    class RelationStr : Solver.Equations.EquationStr
    {
        readonly Collection<Solver.Points.PointStr> _points = new Collection<Points.PointStr>();
        readonly string left = "";

        /// <summary>
        /// Pulls a relation of the form q=<Z>...<z> into a RelationStr and parses it SET and takes
        /// individual points from the set.  The set is mulit-dimensional, so it uses some rather complex
        /// logic to get to the individual points.
        /// </summary>
        /// <param name="initStr"></param>
        public RelationStr(string initStr)
            : base(initStr)
        {
            //Gets the name of the relation.
            left = LeftSide.removeFrontOper();

            //Drops the first part of the is, and gets everything inside the <Z>...<z>, or for that matter, the Right Side of the equation.
            string set = RightSide.str.Replace(")(", "),(").
                                    Replace(") (", "),(").
                                    Replace("+(+(", "(").
                                    Replace("((", "(");

            //This finds the internal points and parses them to respcive <PointStr>s.
            int nested = 0;  //This helps us keep track of whether we are inside of a point.
            // Top-level commas become ';' so that commas inside a point stay in it. For example,
            // (1,2),(3,4) becomes (1,2);(3,4).
            string ret = "";
            foreach (char c in set)
            {
                // nested counts parentheses only; unbalanced input leaves it nonzero or negative,
                // and top-level commas are then kept as they are.
                if (c == '(')
                    nested++;
                else if (c == ')')
                    nested--;

                if (c == ',' & nested == 0)
                    ret = ret + ";";
                else
                    ret = ret + c;
            }
            // An empty set string still yields one PointStr built from "".
            foreach (string s in ret.Split(';'))
                _points.Add(new PointStr(s));
        }

        /// <summary>
        /// Built with an empty equation, so name is "" and only the given points are available.
        /// </summary>
        internal RelationStr(Collection<Solver.Points.PointStr> list)
            : base("")
        {
            foreach (PointStr str in list)
                _points.Add(str);
        }

        internal Collection<Solver.Points.PointStr> points
        {
            get { return _points; }
        }

        internal string name
        {
            get { return left; }
        }
    }
}
