/*
 * Handles ratios written as "a:b". `ToFraction` rewrites a ratio as "(a)/(b)" and simplifies it.
 * `Compare` converts both sides of an equation of ratios, then solves the resulting equation with
 * `EquationOperCore`; whether that solve reports the equation as always true decides if the ratios
 * are called equivalent.
 */
using Solver.Equations;
using Solver.Core;
using Solver.Input;

namespace Solver.BasicMath
{
    internal class RatioOper
    {
        private readonly ProblemInfo _probInfo;
        private readonly string _str = "";
        public RatioOper(string ins, ProblemInfo pInfo)
        {
            _str = ins;
            _probInfo = pInfo;
        }

        public StepHolder ToFraction()
        {
            var stepHolder = new StepHolder();
            // Every ":" is replaced, so "2:3" becomes "(2)/(3)" and "1:2:3" becomes "(1)/(2)/(3)".
            var str = "(" + _str.Replace(":", ")/(") + ")";
            stepHolder.add(str, "Convert the ratio to a fraction by making the left side of the ratio the numerator and the right side the denominator.");
            stepHolder.merge(new PolyOper(str, _probInfo).simplify(false));
            return stepHolder;
        }

        public StepHolder Compare()
        {
            var stepHolder = new StepHolder();
            var eq = new EquationStr(_str);
            // While the left side is converted, the unchanged right side is appended to each
            // displayed step. The converted left side is then kept in front while the right side
            // is converted.
            stepHolder.endPoly = "=" + eq.RightSide.str;
            var sideSteps = new RatioOper(eq.LeftSide.str, _probInfo).ToFraction();
            stepHolder.merge(sideSteps);
            stepHolder.endPoly = "";
            stepHolder.startPoly = sideSteps.last + "=";
            sideSteps = new RatioOper(eq.RightSide.str, _probInfo).ToFraction();
            stepHolder.merge(sideSteps);
            stepHolder.startPoly = "";
            stepHolder.endPoly = "";
            stepHolder.merge(new EquationOperCore(stepHolder.last, _probInfo, "x").Solve());
            // The verdict comes only from the solve's `alwaysTrue` flag. In the false case the
            // displayed statement has "=" replaced with "$".
            if (stepHolder.alwaysTrue)
                stepHolder.add(_str, "Since the fractional versions of the ratios are equal, the ratios are equivalent.");
            else
            {
                stepHolder.add(_str.Replace("=", "$"), "Since the fractional versions of the ratios are not equal, the ratios are not equivalent.");
            }
            return stepHolder;
        }
    }
}
