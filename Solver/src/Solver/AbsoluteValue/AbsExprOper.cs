/*
 * Simplifies an expression holding one absolute value. The only `IOperations` members here that do
 * work are `simplify` and `simplifyForLimit`; the rest return empty step holders. `simplify` runs
 * three stages in a fixed order. First it folds any trailing multiplier into the expression, then
 * it simplifies the polynomial between the bars, then it drops the bars when the content is a
 * single term for which `hasVariableNoConst` is false. The first two stages rebind `CAbsTxt` to
 * their last step, so each later stage reads the updated text.
 */
using System.Collections;
using Solver.Calculus;
using Solver.Core;
using Solver.Input;

namespace Solver.AbsoluteValue
{
    internal class AbsExprOper : AbsOperBase, IOperations
    {
        /// <summary>
        /// Mutable: `checkMultAfter` and `SimplifyInside` replace it with their latest result.
        /// </summary>
        public AbsExprStr CAbsTxt;
        private readonly ProblemInfo _probInfo;

        public StepHolder factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }

        public StepHolder simplify()
        {
            var stepHolder = new StepHolder();
            stepHolder.merge(checkMultAfter());
            stepHolder.merge(SimplifyInside());
            // The before, inside and after parts are read only now, after the two earlier stages
            // may have rebuilt `CAbsTxt`.
            stepHolder.merge(RemoveAbs(CAbsTxt.InsideAbs, CAbsTxt.BeforeAbs, CAbsTxt.AfterAbs));
            return stepHolder;
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        public StepHolder evaluateLimit(string lim, string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }

        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return new StepHolder();
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        public StepHolder checkMultAfter()
        {
            StepHolder stepHolder = new StepHolder();

            // Non-empty text after the closing bar is treated as a factor unless it starts with
            // "/", in which case it is left as a division. For example, the "y" in "2|x|y" is
            // multiplied in, while "/4" is kept as it is.
            if (CAbsTxt.AfterAbs != "" && !CAbsTxt.AfterAbs.StartsWith("/"))
            {
                stepHolder.add(CAbsTxt.BeforeAbs + CAbsTxt.abs() + "*" + CAbsTxt.AfterAbs, "Multiply the absolute value term by term following it.");

                var polyOper = new PolyOper(stepHolder.last, _probInfo);
                stepHolder.merge(polyOper.simplify(false));
                stepHolder.CreateMoreSteps("");
                CAbsTxt = new AbsExprStr(stepHolder.last);
            }

            return stepHolder;
        }

        public StepHolder SimplifyInside()
        {
            var stepHolder = new StepHolder();
            var str = "";

            // The inner simplification runs on the content alone. `startPoly` and `endPoly` wrap
            // each of its steps with the before text, the bars and the after text, so every step
            // shows the whole expression.
            str = CAbsTxt.BeforeAbs + "|";
            stepHolder.startPoly = str;
            stepHolder.endPoly = "|" + CAbsTxt.AfterAbs;

            var polyOper = new PolyOper(CAbsTxt.InsideAbs.str, _probInfo);
            var polyStepHolder = polyOper.simplify(false);
            stepHolder.merge(polyStepHolder);
            // `CAbsTxt` is replaced only when simplification produced a step; otherwise the
            // current text is kept.
            if (stepHolder.last != "")
                CAbsTxt = new AbsExprStr(stepHolder.last);
            return stepHolder;
        }

        public AbsExprOper(string initStr, ProblemInfo pInfo)
        {
            _probInfo = pInfo;
            CAbsTxt = new AbsExprStr(initStr)
            {
                str = initStr
            };
        }

        public StepHolder checkConvergent(string var, string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        /// <summary>
        /// The variable is not used; this is the ordinary simplification.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            var stepHolder = new StepHolder();

            stepHolder.merge(this.simplify());
            return stepHolder;
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }
    }
}
