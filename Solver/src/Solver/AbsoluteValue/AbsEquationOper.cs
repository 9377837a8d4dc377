/*
 * Produces the explained steps that rewrite an absolute-value equation into the form y=a|x-h|+k.
 * It solves for y, then asks `AbsSimplePolyOper` for the vertex and reads h and k from the last
 * step as a point. It takes a from the variable term inside the bars, optionally preceded by an
 * outer front factor, then substitutes and simplifies. The order matters because h and k are read
 * from `stepHolder.last` right after the vertex steps are merged, and the final step becomes the
 * graph input.
 */
using Solver.Core;
using Solver.Equations;
using Solver.Points;
using Solver.Solver2.Explanations;
using Solver.Input;

namespace Solver.AbsoluteValue
{
    internal class AbsEquationOper
    {
        /// <summary>
        /// Holds the equation as given. The vertex search, outer factor and inside-bar analysis
        /// below all use this text rather than the solved-for-y form.
        /// </summary>
        private EquationStr cEqTxt;
        private readonly ProblemInfo _probInfo;

        public AbsEquationOper(string eq, ProblemInfo pInfo)
        {
            cEqTxt = new EquationStr(eq);
            _probInfo = pInfo;
        }

        public StepHolder FindAbsStandardForm()
        {
            var stepHolder = new StepHolder();
            var insideBars = "";
            var aValue = "";
            var hValue = "";
            var kValue = "";
            var solveForYSteps = new StepHolder();
            // `EquationOper` with target variable "y" produces the isolation steps, which are
            // merged under a single heading.
            solveForYSteps.merge(new EquationOper(cEqTxt.str, _probInfo, "y").Solve(), "Solve for #y#.");
            stepHolder.merge(solveForYSteps);
            stepHolder.add("y=a|x-h|+k", "The standard form for an absolute value equation is #y=a|x-h|+k#.");
            var vertexSteps = new StepHolder();
            // After this merge the vertex point is the last step. The `PointStr` reads on the next
            // two lines depend on nothing being added in between.
            vertexSteps.merge(new AbsSimplePolyOper(cEqTxt.str, _probInfo).FindAbsVertex(), "Find the vertex of #" + cEqTxt.str + "# in order to find #h# and #k#.");
            stepHolder.merge(vertexSteps);
            hValue = new PointStr(stepHolder.last).X.str;
            kValue = new PointStr(stepHolder.last).Y.str;
            var eq = new EquationStr(cEqTxt.str);
            // Takes the front term of the right side, removes every "*", then trims trailing '+'
            // and then trailing '-'. For example, "3*" becomes "3".
            var outerFactor = new CompoundFactorStr(eq.RightSide.str).frontTerm.str.Replace("*", "").TrimEnd(new char[]
                                                                                                                    {
                                                                                                                        '+'
                                                                                                                    }).TrimEnd(new char[]
                                                                                                                                   {
                                                                                                                                       '-'
                                                                                                                                   });
            var polyStr = new PolyStr(cEqTxt.RightSide.str);
            // If several terms contain an absolute value, the last one processed supplies the
            // inside text.
            foreach (var exprStr in polyStr.getExprAll())
            {
                if (exprStr.hasABS)
                    insideBars = new AbsExprOper(exprStr.str, _probInfo).CAbsTxt.InsideAbs.str;
            }
            var insidePoly = new PolyStr(insideBars);
            // a is the coefficient of the last inside term that reports `hasVariableNoConst`. If
            // no term qualifies, a stays empty.
            foreach (var insideTerm in insidePoly.getExprAlla())
            {
                if (insideTerm.hasVariableNoConst)
                    aValue = insideTerm.coefficient;
            }
            var probStep = new ProbStep();
            probStep.Add(new Explanation("Find {0} , {1} , and {2} , where {0} is the x coefficient in {3} , {1} is the x-coordinate of the vertex, and {2} is the y-coordinate of the vertex.", "a", "h", "k", cEqTxt.str));
            probStep.Add(new Explanation("{0}", "a=" + aValue));
            probStep.Add(new Explanation("{0}", "h=" + hValue));
            probStep.Add(new Explanation("{0}", "k=" + kValue));
            stepHolder.Add(probStep);
            // The outer factor is written as an extra multiplier only when it is non-empty and not
            // one. With outer "2", a "1", h "3" and k "-4", the step is "y=(2)(1)|x-(3)|+(-4)".
            if (((outerFactor != "") && !new ExprStr(outerFactor).isOne()))
            {
                stepHolder.add("y=(" + outerFactor + ")(" + aValue + ")|x-(" + hValue + ")|+(" + kValue + ")", "Substitute the #a# , #h# , and  #k# values into the standard form equation, #y=a|x-h|+k#.");
            }
            else
            {
                stepHolder.add("y=(" + aValue + ")|x-(" + hValue + ")|+(" + kValue + ")", "Substitute the #a# , #h# , and  #k# values into the standard form equation, #y=a|x-h|+k#.");
            }
            var simplifySteps = new StepHolder();
            // Prefixing "y=" makes each simplification step of the right side display as a full
            // equation.
            stepHolder.startPoly = "y=";
            simplifySteps.merge(new PolyOper(new EquationStr(stepHolder.last).RightSide.str, _probInfo).simplify(false), "Simplify.");
            stepHolder.merge(simplifySteps);
            // The last simplified equation is what gets graphed.
            stepHolder.graphInput = stepHolder.last;
            return stepHolder;
        }
    }
}
