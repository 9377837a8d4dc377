/*
 * Pairs an equation with an interval and checks them. The one-string constructor splits the input
 * with EquationSystemStr and sorts each piece into Equation or Interval; the two-string
 * constructor parses each part directly. IsValidInterval compares the decimal values of the
 * bounds, and IsValidPoint solves for y and checks a point against it.
 */
#region

using Solver.Core;
using Solver.Functions;
using Solver.Functions.FunctionAndEquation;
using Solver.General;
using Solver.Input;
using Solver.Points;

#endregion

namespace Solver.Equations
{
    internal class EquationIntervalStr
    {
        internal EquationStr Equation;
        internal IntervalStr Interval;

        internal EquationIntervalStr()
        {
        }

        /// <summary>
        /// Pieces are handled in order, so a later interval or inequality replaces an earlier
        /// Interval. A piece with "=" and no "&lt;" or "&gt;" becomes the Equation. An inequality
        /// is turned into interval notation through SolutionSet. Pieces matching no branch are
        /// ignored.
        /// </summary>
        internal EquationIntervalStr(string prob)
        {
            foreach (var eq in new EquationSystemStr(prob).getAllEq())
            {
                if (eq.IsInterval)
                {
                    Interval = new IntervalStr(eq.str);
                }
                else if (eq.str.Contains("=") && !eq.str.Contains(">") && !eq.str.Contains("<"))
                {
                    Equation = new EquationStr(eq.str);
                }
                else if (eq.IsInequality)
                {
                    Interval = new IntervalStr(new SolutionSet(eq.str).GetIntervalNotation());
                }
            }
        }

        internal EquationIntervalStr(string eq, string intv)
        {
            Equation = new EquationStr(eq);
            Interval = new IntervalStr(intv);
        }

        public bool IsValidInterval()
        {
            return IsValidInterval(Interval.str);
        }

        public bool IsValidInterval(string interval)
        {
            // This overwrites the Interval field with the parsed argument.
            Interval = new IntervalStr(interval);
            var leftValue = new ExprStr(Interval.leftBound).toDecimal();
            var rightValue = new ExprStr(Interval.rightBound).toDecimal();
            // The check is strict, so equal bounds such as [2,2] give false.
            return rightValue > leftValue;
        }

        public bool IsValidPoint()
        {
            return IsValidPoint(Equation.str, Interval.str);
        }

        public bool IsValidPoint(string eq, string point)
        {
            var pUser = new PointStr(point);
            var pointX = pUser.X.toDecimal();
            var pointY = pUser.Y.toDecimal();
            var pInfo = new ProblemInfo();
            // If solving produces no steps, the original equation is used. For instance, if the
            // result is y=-2x+5 and the point is (1,3), then f(1)=-2x+5 is evaluated to 3 and
            // compared with 3.
            var last = new EquationOper(eq, pInfo, "y").Solve().lastOrOriginal(eq);
            var solvedY =
                new ExprStr(new FunctionAndEquationOper("f(" + pointX + ")=" + new EquationStr(last).RightSide.str, pInfo)
                                .Evaluate().last).
                    toDecimal();
            return Numeric.Equals(pointY, solvedY);
        }
    }
}
