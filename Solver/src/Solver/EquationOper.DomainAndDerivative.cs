/*
 * Part of EquationOper that builds step-by-step answers for the domain, the derivative and
 * opposite-angle rewriting of the equation held in CEqTxt. Each method fills a new StepHolder by
 * merging steps from FunctionOper or PolyOper and returns it. Domain sets Var to "y" on every
 * call, which changes the variable Derivative later differentiates by, and RemoveOppAngle can
 * replace CEqTxt.
 */
using System;
using Solver.Core;
using Solver.Equations;
using Solver.Calculus;

namespace Solver
{
    partial class EquationOper : EquationOperCore
    {
        public StepHolder Domain(bool undefinedOnly)
        {
            StepHolder answer = new StepHolder();
            Var = "y";
            // When the equation is not complete in y and has other than one non-constant variable,
            // it is solved first, so answer.last holds a form whose right side is the function.
            if (!CEqTxt.get_equationComplete(Var) && CEqTxt.variableNoConstantsCount != 1)
                answer.merge(Solve());
            string inEq;
            // The function comes from the solved right side, else from the left side when there is
            // exactly one non-constant variable, else from the current right side.
            if (answer.last != "")
                inEq = "f(x)=" + new EquationStr(answer.last).RightSide.str;
            else if (CEqTxt.variableNoConstantsCount == 1)
                inEq = "+f(+x)=" + CEqTxt.LeftSide.str;
            else
                inEq = "+f(+x)=" + CEqTxt.RightSide.str;

            if(undefinedOnly)
                answer.merge(new FunctionOper(inEq, ProbInfo).undefined(false));
            else
                answer.merge(new FunctionOper(inEq, ProbInfo).domain());
            // FunctionOper works on f(x), so it is mapped back to y for the returned steps.
            answer.replaceVarWithValue("f(x)", "y");
            return answer;
        }

        public StepHolder NthDerivative(int n)
        {
            StepHolder allAnswer = new StepHolder();
            // The base-e marker is stripped before picking the first variable, so e is not chosen
            // as the variable to differentiate by.
            string wrt = new PolyStr(CEqTxt.RightSide.str.Replace(ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE, "")).getVar(0);
            allAnswer.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).nthDerivative(n, wrt, new System.Collections.ArrayList(), new ImplicitInfo(), false));
            return allAnswer;
        }

        public StepHolder Derivative()
        {
            StepHolder allAnswer = new StepHolder();
            string variable = Var;
            allAnswer.merge(new PolyOper(CEqTxt.RightSide.str,ProbInfo).derivative(variable, new ImplicitInfo(), new System.Collections.ArrayList()));
            // The derivative is the right side of the last merged step; it is added again as a
            // final explained step.
            string answer = new EquationStr(allAnswer.last).RightSide.str;
            allAnswer.add(answer, "The derivative of #" + CEqTxt.LeftSide.getVar(0) + "# with respect to #" + variable + "# is #" + answer + "#.");
            return allAnswer;
        }

        public StepHolder RemoveOppAngle()
        {
            StepHolder allAnswer = new StepHolder();
            if (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.RightSide.numberOfTerms == 1)
            {
                TrigTermStr uniterm = new TrigTermStr(CEqTxt.LeftSide.str);
                // A rewrite needs one term on each side, a negative first expression inside the
                // trig function and a power of one; otherwise no steps are added.
                if (uniterm.inside.getExpr(0).isNegative && uniterm.power.isOne())
                {
                    string outputStep;
                    // For sin, csc, tan and cot the minus moves outside, so the right side is
                    // negated and simplified; cos and sec just drop the sign.
                    if (uniterm.isSin() || uniterm.isCsc() || uniterm.isTan() || uniterm.isCot())
                    {
                        outputStep = "-@" + uniterm.type + "(" + new ExprStr(uniterm.inside.str).absNoSign() + ")&=" + CEqTxt.RightSide.str;
                        allAnswer.add(outputStep, "Use the opposite angle identity that states that #" + uniterm.type + "(-x)=-" + uniterm.type + "(x)#.");
                        allAnswer.startPoly = uniterm.type + "(" + new ExprStr(uniterm.inside.str).absNoSign() + ")=";
                        StepHolder adder = new PolyOper("-(" + CEqTxt.RightSide.str + ")",ProbInfo).simplify(false);
                        allAnswer.merge(adder);
                    }
                    else if (uniterm.isCos() || uniterm.isSec())
                    {
                        outputStep = "@" + uniterm.type + "(" + new ExprStr(uniterm.inside.str).absNoSign() + ")&=" + CEqTxt.RightSide.str;
                        allAnswer.add(outputStep, "Use the opposite angle identity that states that #" + uniterm.type + "(-x)=" + uniterm.type + "(x)#.");
                    }
                }
            }
            // CEqTxt is replaced only when a step was produced, so later calls work on the
            // rewritten equation.
            if (allAnswer.last != "")
                CEqTxt = new EquationStr(allAnswer.last);
            return allAnswer;
        }
    }
}
