/*
 * Shared base for the absolute-value operations. `RemoveAbs` replaces bars whose content is a
 * single term, for which `hasVariableNoConst` is false, with that term's unsigned magnitude
 * prefixed by "+".
 */
using Solver.Core;
using Solver.Input;

namespace Solver.AbsoluteValue
{
    internal abstract class AbsOperBase
    {
        public StepHolder RemoveAbs(CompoundPolyStr insideAbs, string beforeabs, string afterabs)
        {
            var stepHolder = new StepHolder();

            if (!insideAbs.hasVariableNoConst && (insideAbs.numberOfTerms == 1))
            {
                var exprStr = new ExprStr(insideAbs.getExpr(0).str);
                stepHolder.startPoly = beforeabs;
                stepHolder.endPoly = afterabs;

                var absValue = "+" + exprStr.absNoSign();
                var explanation = "The absolute value of #" + exprStr.str + "# is #" + absValue + "#, so the absolute value symbols can be removed.";
                // The result is left bare only when nothing but an optional "+" precedes it and
                // nothing follows. Otherwise it is parenthesised, so "2|-3|" is shown as "2(+3)"
                // via `startPoly` and `endPoly`.
                if ((beforeabs == "" || beforeabs == "+") && (afterabs == ""))
                {
                    stepHolder.add(absValue, explanation);
                }
                else
                {
                    stepHolder.add("(" + absValue + ")", explanation);
                }
            }
            return stepHolder;
        }
    }
}
