/*
 * Splits input text into an equation and a point using EquationSystemStr. Each piece that has an
 * equals sign becomes Eq, and any other piece becomes Point; the lowercase properties return those
 * two fields.
 */
#region

using System;
using Solver.Functions;
using Solver.Points;


#endregion

namespace Solver.Equations
{
    internal class EquationPointStr
    {
        public EquationStr Eq;
        public PointStr Point;

        public EquationPointStr()
        {
        }

        public EquationPointStr(string intxt)
        {
            foreach (var eq in new EquationSystemStr(intxt).getAllEq())
            {
                if (eq.hasEqual)
                {
                    Eq = new EquationStr(eq.str);
                }
                else
                {
                    // Each "?" is replaced by a comma before the point is parsed.
                    Point = new PointStr(eq.str.Replace("?", ","));
                }
            }
            // After this, Point is never null, but Eq stays null when no piece has an equals sign.
            Point = Point ?? new PointStr("");
        }

        public PointStr point
        {
            get { return Point; }
        }

        public EquationStr equation
        {
            get { return Eq; }
        }
    }
}
