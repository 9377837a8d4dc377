using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using WordLiteral = Solver.Solver2.LiteralNodes.WordLiteral;
using Node = Solver2.Node;
using Variable = Solver2.Factors.Variable;
using FunctionLiteral = Solver.Solver2.LiteralNodes.FunctionLiteral;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;
using Addition = Solver2.Operators.BinaryOperators.Addition;
using Fraction = Solver2.Operators.BinaryOperators.Fraction;
using Multiplication = Solver2.Operators.BinaryOperators.Multiplication;
using Integration = Solver2._0.Operators.UnaryOperators.Integration;
using System.Text.RegularExpressions;
using System.Linq;
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Functions;
using Solver.Input;
using Solver.Lists;
using Solver.Points;
using Solver2.Parser;


namespace Solver
{
    class FunctionOper
    {
        private FunctionStr cFuncTxt;

        private readonly ProblemInfo probInfo;
        private readonly ArrayList horizAsymp = new ArrayList();


        public FunctionOper(string inTxt, ProblemInfo pInfo)
        {
            cFuncTxt = new FunctionStr(inTxt);
            probInfo = pInfo;
        }

        public StepHolder CheckConsistentVariable()
        {
            var retStr = new StepHolder();
            // When the declaration says x but the body uses a single other variable, the
            // declaration is rewritten to that variable. f(x)=t^2 is shown as f(t)=t^2.
            if (cFuncTxt.Var == "x" && cFuncTxt.RightSide.variableNoConstantsCount == 1 && cFuncTxt.RightSide.getVarNoConstants(0) != "x")
            {
                var var = cFuncTxt.RightSide.getVarNoConstants(0);
                var funcName = cFuncTxt.LeftSide.str.Replace("x", var);
                retStr.add(funcName + cFuncTxt.Equal + cFuncTxt.RightSide.str, "The function declaration #" + cFuncTxt.LeftSide.str + "# varies according to #x#, but the input function #" + cFuncTxt.RightSide.str + "# only contains the variable #" + var + "#. Assume #" + funcName + cFuncTxt.Equal + cFuncTxt.RightSide.str + "#." , "");
            }
            return retStr;
        }

        private bool _noReorder;
        public StepHolder Solve(bool noReorder)
        {
            var retStr = new StepHolder();
            _noReorder = noReorder;
            retStr.merge(Simplify());

            if (retStr.noSolution == false && retStr.alwaysTrue == false)
            {
                // Only functions of x or θ are graphed; other variables turn the graph off
                // explicitly.
                if (cFuncTxt.Var == "x" | cFuncTxt.Var == "θ")
                {
                    if (retStr.last != "")
                    {
                        retStr.graphInput = retStr.getGraphInput("");
                    }
                    else
                    {
                        retStr.graphInput = retStr.getGraphInput(cFuncTxt.str);
                    }
                }
                else
                {
                    retStr.graphInput = "";
                    retStr.noGraphOverride = true;
                }
            }

            return retStr;
        }

        public StepHolder Solve()
        {
            return Solve(false);
        }

        public StepHolder Slope()
        {
            var retStr = new StepHolder();
            var linEq = "y=" + cFuncTxt.RightSide.str;
            retStr.merge(new LinearEquationOper(linEq, probInfo, "y").FindSlopeYIntercept(""));
            return retStr;
        }

        public StepHolder DifferenceQuotient(bool noSimplify, string p1, string p2, bool limitDef)
        {
            var answer = new StepHolder();
            string inputStr = null;
            string functionEval2 = null;
            string functionEval1 = null;
            // Radicals in a denominator are simplified first so the evaluated components are in
            // simplified form.
            if (cFuncTxt.RightSide.hasRadicalInDenom())
            {
                answer.merge(Simplify());
            }
            string function = cFuncTxt.FuncName;
            string variable = cFuncTxt.Var;
            string variable2 = null;
            string difference = "";
            // The increment is named h unless the function's own variable is h, in which case y is
            // used so the two do not collide.
            if (variable != "h")
            {
                variable2 = variable + "+h";
                difference = "h";
            }
            else
            {
                variable2 = variable + "+y";
                difference = "y";
            }
            string functionEvalString = "";
            if (p1 != "" && p2 != "")
            {
                // With two given points the difference is p2 - p1 simplified, and the quotient is
                // (f(p2) - f(p1)) / (p2 - p1).
                difference = "(" + new PolyOper(p2 + "-(" + p1 + ")", probInfo).simplify(false).last + ")";
                functionEvalString = "(" + function + "(" + p2 + ")-" + function + "(" + p1 + "))/" + difference;
                variable = p1;
                variable2 = p2;
            }
            else
            {
                functionEvalString = "(" + function + "(" + variable2 + ")-" + function + "(" + variable + "))/" + difference;
            }
            // Term order is kept fixed while the components are evaluated so the plugged-in
            // quotient matches the formula's layout.
            _noReorder = true;
            if (!limitDef)
            {
                string txt;
                txt = "m「sec」=" + functionEvalString;
                answer.add(txt, "Consider the difference quotient formula. Use this formula to solve for the slope of the secant line #m「sec」#.", "");
            }
            StepHolder fcnEval = new StepHolder();
            fcnEval.merge(Evaluate(variable2, false), "Evaluate the function at #x=" + variable2 + "#.");
            functionEval2 = new FunctionStr(fcnEval.last).RightSide.str;
            inputStr = function + "(" + variable2 + ")="+ functionEval2;


            StepHolder fcnEvalOrigVar = new StepHolder();
            fcnEvalOrigVar.merge(Evaluate(variable, false), "Evaluate the function at #x=" + variable + "#.");
            functionEval1 = new FunctionStr(fcnEvalOrigVar.last).RightSide.str;

            var site = function + "(" + variable + ")=" + functionEval1;
            var newProbStep = new ProbStep();
            newProbStep.Add(new Explanation("Find the components of the definition."));
            newProbStep.Add(new Explanation("{0}", inputStr));
            newProbStep.Add(new Explanation("{0}", site));
            fcnEval.Add(newProbStep);

            answer.merge(fcnEval, "Find the components of the definition.");
            string difQuotient = null;
            difQuotient = "(" + functionEval2 + "-(" + functionEval1 + "))/" + difference;
            if (limitDef)
            {
                // In the limit form the whole quotient is wrapped as a limit as the increment (h,
                // or y when the variable is h) tends to 0.
                answer.startPoly = function + "'(" + variable + ")=+LIMIT" + difference + ":0,";
                answer.endPoly = "ENDLIMIT";
                answer.add(difQuotient, "Plug in the components.", "");
            }
            else
            {
                answer.startPoly = functionEvalString + "=";
                answer.add(difQuotient, "Plug in the components.", "");
            }
            StepHolder simpDiffQuot = new StepHolder();
            if (!noSimplify)
            {
                if (cFuncTxt.RightSide.hasTrig)
                {
                    simpDiffQuot.merge(new TrigPolyOper(difQuotient, probInfo, false, true, false, false, false).sumDiff());
                    simpDiffQuot.merge(new PolyOper(answer.last, probInfo).simplify(false));
                }
                else
                {
                    // the h was changed to z to use variable arranging. Otherwise the h could be used as a constant.
                    // Used a replace to resolve this issue.
                    if (!difQuotient.Contains("z"))
                    {
                        difQuotient = difQuotient.Replace("h", "z");
                    }
                    simpDiffQuot.merge(new PolyOper(difQuotient, probInfo) { ForceArrange = true }.simplify(false));
                    simpDiffQuot.replaceVarWithValue("z", "h");
                }
            }
            if (!limitDef)
            {
                answer.startPoly = "";
                answer.endPoly = "";
            }
            answer.merge(simpDiffQuot, "Simplify.");
            return answer;
        }

        public StepHolder DifferenceQuotient()
        {
            return DifferenceQuotient(false, "", "", false);
        }

        /// <summary>
        /// The which argument is not used; this always returns the first derivative through
        /// PolyOper.
        /// </summary>
        public StepHolder Derivative(string var, int which)
        {
            var retStr = new StepHolder();
            var lst = new ArrayList();
            var implct = new ImplicitInfo();
            implct.IsImplicitProb = false;
            string answer = null;
            answer = cFuncTxt.FuncName + "'(" + cFuncTxt.Var + ")=";
            // The derivative is explicit, not implicit, and the answer line is built from the
            // derivative steps.
            retStr.merge(new PolyOper(cFuncTxt.RightSide.str, probInfo).derivative(cFuncTxt.Var, implct, lst));
            retStr.startPoly = "";
            return retStr;
        }

       

        public StepHolder NthDerivative(int n)
        {
            var retStr = new StepHolder();
            string var = cFuncTxt.Var;
            retStr.merge(new PolyOper(cFuncTxt.RightSide.str, probInfo).nthDerivative(n, var, new ArrayList(), new ImplicitInfo(), false));

            // Only the text after the last "=" is kept (up to two "=" signs), so "f''(x)=..."
            // yields just the expression.
            string[] splB = retStr.last.Split("=".ToCharArray());
            string la = null;
            string number = "";
            if (splB.Length == 3)
            {
                la = splB[2];
            }
            else if (splB.Length == 2)
            {
                la = splB[1];
            }
            else
            {
                la = splB[0];
            }

            if (n == 1)
            {
                number = "1st";
            }
            else if (n == 2)
            {
                number = "2nd";
            }
            else if (n == 3)
            {
                number = "3rd";
            }
            else
            {
                number = n + "th";
            }

            var newProbStep = new ProbStep();
            newProbStep.Add(new Explanation("The {0} derivative of {1} with respect to {2} is {3}.", new WordLiteral(number), SolverParser.MakeNode(cFuncTxt.LeftSide.str), SolverParser.MakeNode(var), SolverParser.MakeNode(la)));
            newProbStep.Add(new Explanation("{0}", SolverParser.MakeNode(la))); 

            retStr.Add(newProbStep );
            return retStr;
        }

        public StepHolder OddEvenNeither()
        {
            string x = cFuncTxt.Var;
            StepHolder retStr = new StepHolder();
            retStr.merge(Simplify());
            // Single-term trig functions use known parity: sin, tan, cot and csc are odd; cos and
            // sec are even.
            if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasSin)
            {
                retStr.add("The function is odd", "#" + cFuncTxt.FuncName + "(-" + x + ")=sin(-" + x + ")=-" + cFuncTxt.RightSide.replaceFrontPlus() + "=-" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an odd function because #" + cFuncTxt.FuncName + "(-" + x + ")=-" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasCos)
            {
                retStr.add("The function is even", "#" + cFuncTxt.FuncName + "(-" + x + ")=cos(-" + x + ")=" + cFuncTxt.RightSide.replaceFrontPlus() + "=" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an even function because #" + cFuncTxt.FuncName + "(-" + x + ")=" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasTan)
            {
                retStr.add("The function is odd", "#" + cFuncTxt.FuncName + "(-" + x + ")=tan(-" + x + ")=-" + cFuncTxt.RightSide.replaceFrontPlus() + "=-" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an odd function because #" + cFuncTxt.FuncName + "(-" + x + ")=-" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasCot)
            {
                retStr.add("The function is odd", "#" + cFuncTxt.FuncName + "(-" + x + ")=cot(-" + x + ")=-" + cFuncTxt.RightSide.replaceFrontPlus() + "=-" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an odd function because #" + cFuncTxt.FuncName + "(-" + x + ")=-" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasSec)
            {
                retStr.add("The function is even", "#" + cFuncTxt.FuncName + "(-" + x + ")=sec(-" + x + ")=" + cFuncTxt.RightSide.replaceFrontPlus() + "=" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an even function because #" + cFuncTxt.FuncName + "(-" + x + ")=" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasCsc)
            {
                retStr.add("The function is odd", "#" + cFuncTxt.FuncName + "(-" + x + ")=csc(-" + x + ")=-" + cFuncTxt.RightSide.replaceFrontPlus() + "=-" + cFuncTxt.FuncName + "(" + x + ")#,  which means that #" + cFuncTxt.FuncName + "# is an odd function because #" + cFuncTxt.FuncName + "(-" + x + ")=-" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else if (cFuncTxt.RightSide.numberOfTerms == 1 && cFuncTxt.RightSide.hasVariableNoConst == false)
            {
                retStr.add("The function is even", "#" + cFuncTxt.FuncName + "(" + x + ")=" + cFuncTxt.RightSide.str + "=" + cFuncTxt.FuncName + "(-" + x + ")#, which means that #" + cFuncTxt.FuncName + "# is even because #" + cFuncTxt.FuncName + "(-" + x + ")=" + cFuncTxt.FuncName + "(" + x + ")#.", "");
            }
            else
            {
                // IsEven runs first; IsOdd runs only when evenness was not established, and
                // "neither" only when both fail.
                retStr.merge(IsEven(), "Determine if the function is even.");
                if (retStr.problemComplete == false)
                {
                    retStr.merge(IsOdd(), "Determine if the function is odd.");
                    if (retStr.problemComplete == false)
                    {
                        retStr.add("The function is neither even nor odd", "Since #" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")$-" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")# and #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")$-" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#, the function is not even and not odd.", "");
                    }
                }
            }
            retStr.graphInput = cFuncTxt.str;
            return retStr;
        }

        public StepHolder PercentageRateOfChange(string valu)
        {
            var retStr = new StepHolder();
            string answer = null;
            string comment = null;
            // The percentage rate of change is f'(a)/f(a). For x^2 at 2 this is 4/4 = 1, which is
            // shown as 100%.
            answer = "f'(" + valu + ")/f(" + valu + ")";
            comment = "The percentage rate of change for the function is the value of the derivative (rate of change) at #" + valu + "# over the value of the function at #" + valu + "#.";
            retStr.add(answer, comment);

            StepHolder funcStr = new FunctionOper(cFuncTxt.str, probInfo).Derivative(cFuncTxt.Var, 1);
            retStr.startPoly = "f'(" + cFuncTxt.Var + ")/f(" + cFuncTxt.Var + ")=";
            answer = "(" + new FunctionStr(funcStr.last).RightSide.str + ")/(" + cFuncTxt.RightSide.str + ")";
            retStr.add(answer, "Substitute the functions into the formula to find the function for the percentage rate of change.");

            StepHolder simple1 = new PolyOper(answer, probInfo).simplify(false);
            retStr.merge(simple1);
            retStr.startPoly = "f'(" + valu + ")/f(" + valu + ")=";
            answer = new PolyOper(simple1.lastOrOriginal(answer), probInfo).evaluate(simple1.lastOrOriginal(answer), cFuncTxt.Var, valu).last;
            retStr.add(answer, "Evaluate the formula at #" + cFuncTxt.Var + "=" + valu + "#.");

            retStr.startPoly = "";
            StepHolder simp = new PolyOper(answer, probInfo).simplify(false);
            retStr.merge(simp, "Simplify #" + answer + "#.");
            string lastOut = new PolyStr(simp.last).toDecimalStr();
            retStr.add(lastOut, "Convert #" + simp.last + "# to a decimal.");
            // An undefined quotient is passed through without the *100 step.
            if (retStr.undefined == false)
            {
                StepHolder answ = new PolyOper(lastOut + "*100", probInfo).simplify(false);
                retStr.add(answ.last + "%", "Convert #" + lastOut + "# to a percentage.");
            }
            else
            {
                retStr.add(lastOut, "Convert #" + lastOut + "# to a percentage.");
            }
            return retStr;
        }

        private StepHolder IsOdd()
        {
            var retStr = new StepHolder();
            string answer = null;
            string cFuncTxtStr = null;
            string funcTxt2Replaced = null;
            StepHolder simpE = null;
            string site;
            site = cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")=-" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")";
            cFuncTxtStr = cFuncTxt.Var;
            funcTxt2Replaced = cFuncTxt.RightSide.str;
            retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
            answer = "To check if the function is odd, substitute in #-" + cFuncTxt.Var + "# for #" + cFuncTxt.Var + "# and check if the resulting function is the opposite of original function.  In other words, determine if #" + site + "#.";
            // Var is swapped to its negated form while the substituted step is built, and restored
            // before the comparison.
            cFuncTxt.Var = "-" + cFuncTxt.Var;
            retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
            string lastOut = new PolyOper("", probInfo).evaluate(cFuncTxt.RightSide.str, cFuncTxtStr, cFuncTxt.Var).last;
            retStr.add(lastOut, answer);
            simpE = new PolyOper(lastOut, probInfo).simplify(false);
            cFuncTxt.Var = cFuncTxtStr;
            if (simpE.last != "")
            {
                retStr.merge(simpE);
                // f(-x) is negated and compared with f(x); equivalence means f(-x) = -f(x).
                StepHolder simN = new PolyOper("-(" + simpE.last + ")", probInfo).simplify(false);

                retStr.startPoly = "";
                cFuncTxt.Var = cFuncTxtStr;
                var cTest = new CompoundPolyStr(simN.last);
                if (cTest.get_isEquivalentToNew(new CompoundPolyStr(funcTxt2Replaced), cFuncTxtStr))
                {
                    retStr.add("The function is odd", "The function is odd because #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")# is the opposite of #" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.  In other words, #" + site + "#.");
                    retStr.problemComplete = true;
                }
                else if (cTest.numberOfTerms == 1 & cTest.hasFraction)
                {
                    var expr = new CompoundExprStr(lastOut);
                    var ts = "(" + new PolyOper(expr.numerator.str, probInfo) { ForceToSingle = true }.simplify(false).last + ")/(" + new PolyOper("-(" + expr.denominator.str + ")", probInfo) { ForceToSingle = true }.simplify(false).last + ")";
                    if (new CompoundPolyStr(ts).get_isEquivalentToNew(new CompoundPolyStr(funcTxt2Replaced), "x"))
                    {

                        retStr.add("The function is odd", "The function is odd because #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")# is the opposite of #" +
                            cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.  In other words, #" + site + "#.");
                        retStr.problemComplete = true;
                    }
                }
                else
                {
                    retStr.add(cFuncTxt.LeftSide.str + cFuncTxt.Equal + funcTxt2Replaced + " is not odd", "The function is not odd because #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")# does not product the opposite function of #" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.  In other words, #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")$-" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.");
                }
            }
            return retStr;
        }

        private StepHolder IsEven()
        {
            var retStr = new StepHolder();
            string answer = null;
            string cFuncTxtStr = null;
            string funcTxt2Replaced = null;
            StepHolder simpE = null;
            cFuncTxtStr = cFuncTxt.Var;
            funcTxt2Replaced = cFuncTxt.RightSide.str;
            retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
            answer = "To check if a function is even, substitute in #-" + cFuncTxt.Var + "# for #" + cFuncTxt.Var + "# and see if the resulting function is the same as the original.  In other words, #" + cFuncTxt.FuncName + "(-" + cFuncTxt.Var + ")=" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.";
            cFuncTxt.Var = "-" + cFuncTxt.Var;
            retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
            string lastOut = new PolyOper("", probInfo).evaluate(cFuncTxt.RightSide.str, cFuncTxtStr, cFuncTxt.Var).last;
            retStr.add(lastOut, answer);

            simpE = new PolyOper(lastOut, probInfo).simplify(false);
            string polyStrToTestWith = simpE.last;
            // An empty simplification means f(-x) was already simplest, so the substituted function
            // is used for the test.
            if (simpE.last == "")
            {
                polyStrToTestWith = lastOut;
            }
            if (polyStrToTestWith != "")
            {
                retStr.merge(simpE);
                retStr.startPoly = "";
                cFuncTxt.Var = cFuncTxtStr;
                if (new CompoundPolyStr(polyStrToTestWith).get_isEquivalentToNew(new CompoundPolyStr(funcTxt2Replaced), cFuncTxtStr))
                {
                    retStr.add("The function is even", "The function is even because the resulting function (after substituting in #-" + cFuncTxt.Var + "#) is equivalent to the original.");
                    retStr.problemComplete = true;
                }
                else
                {
                    retStr.add(cFuncTxt.LeftSide.str + cFuncTxt.Equal + funcTxt2Replaced + " is not even", "The function is not even because the resulting function (after substituting in #-" + cFuncTxt.Var + "#) is not the same as the original.");
                }
            }
            return retStr;
        }

        public StepHolder Simplify()
        {
            var retStr = new StepHolder();
            retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
            bool _noExpand = false;
            if (cFuncTxt.hasVariable() == false)
            {
                _noExpand = true;
            }
            // Constant functions are not expanded, and term reordering is suppressed while
            // noReorder is set.
            StepHolder holdR = new PolyOper(cFuncTxt.RightSide.str, probInfo) { NoArrange = _noReorder, NoExpand = _noExpand}.simplify(false);
            retStr.merge(holdR);
            if (retStr.last != "")
            {
                // Later operations on this instance see the simplified function.
                cFuncTxt = new FunctionStr(retStr.last);
            }
            return retStr;
        }

        public StepHolder Evaluate(string valu, bool PT)
        {
            var retStr = new StepHolder();
            // An empty value returns an empty holder, so callers must check for that before
            // reading the result.
            if (valu == "")
            {
                return retStr;
            }
            
            var evalPoly = new PolyOper(cFuncTxt.RightSide.str, probInfo);
            if (cFuncTxt.LeftSide.hasParen)
            {
                retStr.startPoly = cFuncTxt.LeftSide.str.Replace(cFuncTxt.Var, valu) + cFuncTxt.Equal;
            }
            else
            {
                retStr.startPoly = cFuncTxt.FuncName + "(" + valu + ")" + cFuncTxt.Equal;
            }
            StepHolder tempHolder = evalPoly.evaluate(cFuncTxt.RightSide.str, cFuncTxt.Var, valu);
            retStr.merge(tempHolder);
            retStr.startPoly = "";
            StepHolder newRetStr = new StepHolder();
            newRetStr.merge(new FunctionOper(retStr.last, probInfo).Solve(_noReorder));
            // An undefined result is returned immediately with its steps, without the final-answer
            // step.
            if (newRetStr.undefined)
            {
                retStr.merge(newRetStr);
                return retStr;
            }
            if (newRetStr.last != "")
            {
                FunctionStr newRetStrSide = new FunctionStr(newRetStr.last);
                newRetStr.startPoly = newRetStrSide.LeftSide.str + newRetStrSide.Equal;
                StepHolder holderr = new StepHolder();
                holderr.merge(new PolyOper(newRetStrSide.RightSide.str, probInfo).simplify(false));
                // Results whose text contains "Division by 0" are merged without a final answer or
                // graph point.
                if (newRetStrSide.RightSide.str.Contains("Division by 0") == false)
                {
                    newRetStr.merge(holderr, "Simplify the equation.");
                    string lastPoly = holderr.lastOrOriginal(newRetStrSide.RightSide.str);
                    newRetStr.startPoly = "";
                    newRetStr.add(lastPoly, "The final answer is #" + lastPoly + "#.");
                    // The graph marks the evaluated point (value, result) on the curve.
                    retStr.graphInput = retStr.getGraphInput(cFuncTxt.str + "_(" + valu + "," + lastPoly + ")");
                    retStr.noGraphOverride = false;
                }
                retStr.merge(newRetStr, "Simplify the result.");
            }
            else
            {
                retStr.add(retStr.rightSide(), "The final answer is #" + retStr.rightSide() + "#.");
            }
            return retStr;
        }
        public StepHolder Evaluate(string valu)
        {
            return Evaluate(valu, false);
        }

        public StepHolder FindRoots()
        {
            var retStr = new StepHolder();
            string graphInput_y = null;
            if (retStr.last != "")
            {
                graphInput_y = retStr.getGraphInput("");
            }
            else
            {
                graphInput_y = cFuncTxt.str.Replace("<O>x<o>", "f(x)");
            }

            // Writing "+0=" turns f(x)=0 into an equation the solver can take.
            string funcEq = "+0" + cFuncTxt.Equal + cFuncTxt.RightSide.str;
            retStr.add(funcEq, "To find the roots/zeros of the function, set the function equal to #0# and solve.");
            EquationOperCore solveEq = new EquationOperCore(funcEq, probInfo, cFuncTxt.Var, false, false, true, false, false, false);
            retStr.merge(solveEq.Solve(false, false, false, true, false, false));
            retStr.graphInput = graphInput_y;
            EquationStr eqTest = new EquationStr(retStr.last);
            if (retStr.problemComplete == false)
            {
                if (eqTest.get_equationComplete(cFuncTxt.Var) == true)
                {
                    // Each root is plotted as an x-intercept (root, 0) when the solver finished
                    // for the variable.
                    string[] answerS = eqTest.RightSide.str.Split(',');
                    foreach (string y in answerS)
                    {
                        retStr.graphInput = retStr.graphInput + "_(" + y + ",0)";
                    }
                }
                // Graphs are only kept for functions of x.
                if (cFuncTxt.Var != "x")
                {
                    retStr.graphInput = "";
                }
            }
            return retStr;
        }

        public StepHolder MinMaxOfQuadratic()
        {
            var retStr = new StepHolder();
            PolyStr quadStr = null;
            string answer = null;
            string str = cFuncTxt.str;
            string var = cFuncTxt.Var;
            retStr.merge(Simplify());
            // Only second-order functions get a vertex; everything else reports that it is not
            // quadratic.
            if (cFuncTxt.order == 2)
            {
                quadStr = new PolyStr(cFuncTxt.RightSide.str);
                string bestMoa = "";
                // The sign of a decides the label: a < 0 opens downward, so the vertex is a
                // maximum.
                if (Convert.ToDouble(new CompoundExprStr(quadStr.get_a(var)).toDecimalStr()) < 0)
                {
                    bestMoa = "max";
                }
                else
                {
                    bestMoa = "min";
                }
                var newProbStep = new ProbStep();
                newProbStep.Add(new Explanation("The maximum or minimum of a quadratic function occurs at {0}.  If {1} is negative, the maximum value of the function is {2}.  If {1} is positive, the minimum value of the function is {2}." , "x=-b/2a" , "a" , "f(-b/2a)"));
                newProbStep.Add(new Explanation("{0}{1} occurs at {2}", new Variable("f", new WordLiteral(bestMoa), null, null), "(" + var + ")=a" + var + "^2^+b" + var + "+c", var + "=-b/2a"));

                retStr.Add(newProbStep);

                retStr.add(var + "=-b/2a", "Find the value of #" + var + "# equal to #-b/2a#.");
                // Vertex x = -b / (2a). For x^2 - 4x + 3 this gives -(-4) / (2(1)) = 2, and f(2) =
                // -1 is the minimum.
                answer = var + "=-(" + quadStr.get_b(var) + ")/(2(" + quadStr.get_a(var) + "))";
                retStr.add(answer, "Substitute in the values of #a# and #b#.");
                retStr.merge(new EquationOperCore(answer, probInfo, var).Solve());
                var eqIn = new EquationStr(retStr.last);

                string eqIn1 = eqIn.RightSide.str;
                retStr.merge(Evaluate(eqIn.RightSide.str, false));
                string simE = retStr.last;
                retStr.merge(new PolyOper(simE, probInfo).simplify(false));
                string comment = null;
                string loc = "";
                if (Convert.ToDouble(new CompoundExprStr(quadStr.get_a(var)).toDecimalStr()) < 0)
                {
                    comment = "The maximum value of the function is at #" + var + "=-b/2a#.  This is a maximum value because #a# is less than #0#.";
                    loc = "maximum";
                }
                else
                {
                    comment = "The minimum value of the function is at #" + var + "=-b/2a#.  This is a minimum value because #a# is greater than #0#.";
                    loc = "minimum";
                }
                cFuncTxt = new FunctionStr(retStr.last);
                retStr.CreateMoreSteps(comment);
                retStr.startPoly = "";
                retStr.add("x=" + eqIn1, "The local " + loc + " is located at #x=" + eqIn1 + "#.");
                retStr.graphInput = "f(x)=" + quadStr.str +
                      "_(" + eqIn.RightSide.str + "," + cFuncTxt.RightSide.str + ")";
            }
            else
            {
                retStr.add("Not a Quadratic Function", "The minimum and maximum cannot be determined because this is not a quadratic function.");
            }
            retStr.noGraphOverride = false;
            // The graph input is rebuilt from the original text, replacing the vertex-point input
            // set just above.
            retStr.graphInput = retStr.getGraphInput(str);
            return retStr;
        }

        public StepHolder Inverse()
        {
            return Inverse(false, false);
        }

        public StepHolder Inverse(bool inverseFunction, bool isEquation)
        {
            StepHolder retStr = new StepHolder();
            if (inverseFunction)
            {
                var oneToOne = new StepHolder();
                oneToOne.merge(new EquationOper("y=" + cFuncTxt.RightSide.str, probInfo, "").injective_oneToOne(), 
                    new Explanation("Only injective (one-to-one) functions have inverse functions. Determine if {0} is injective (one-to-one) to find its inverse function.", cFuncTxt.str));
                retStr.merge(oneToOne);
            }

            // Any "not" in the one-to-one result skips the inverse. When that check is off, the
            // previous step text is empty and the inverse is always attempted.
            if (retStr.last.ToLower().Contains("not")==false)
            {
                string solvStr = null;
                if (isEquation == false)
                {
                    ProbStep step = new ProbStep();
                    step.Add(Explanation.MakeWordExplanation("Replace {0} with {1}." , cFuncTxt.LeftSide.str , "y"));
                    step.Add(new Explanation("{0}", cFuncTxt.RightSide.str));
                    retStr.Add(step);
                }

                // Variables are interchanged by writing "x =" and renaming x to y on the right
                // side. f(x) = 2x + 1 becomes x = 2y + 1, which is then solved for y.
                solvStr = cFuncTxt.Var + "=" + cFuncTxt.RightSide.str.Replace(cFuncTxt.Var, "y");

                var eqSt = new EquationStr(solvStr);
                StepHolder saveEq = new StepHolder();
                // A right side with several comma-separated expressions is solved once per
                // expression, each for y.
                if (eqSt.RightSide.str.Contains(","))
                {
                    string soln = "";
                    foreach (var es in eqSt.RightSide.getExprAll())
                    {
                        soln = eqSt.LeftSide.str + eqSt.Equal + es.str.TrimEnd(',');
                        saveEq.merge(new EquationOperCore(soln, probInfo, "y").Solve(), "Solve for #y#.");
                    }
                    retStr.add(soln, "Interchange the variables. Because there are multiple expressions, create an equation for each expression.");

                    retStr.merge(saveEq, "Solve each equation for #y#.");
                }
                else
                {
                    retStr.add(solvStr, "Interchange the variables.");
                    saveEq.merge(new EquationOperCore(solvStr, probInfo, "y").Solve(), "Solve for #y#.");
                    // An empty solve means y could not be isolated, so no inverse is reported.
                    if (saveEq.Count == 0)
                    {
                        retStr.Add(new ProbStep { new Explanation("Since {0} cannot be isolated, an inverse cannot be found." , "y"), new Explanation("Inverse cannot be found") });
                        return retStr;
                    }

                    retStr.merge(saveEq);

                }
                var final = new StepHolder();
                final.add(cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + retStr.rightSide(), 
                    "Replace the #y# with #" + cFuncTxt.FuncName + "^-1^(" + cFuncTxt.Var + ")# to show the final answer.");

                string inverseFunc = final.rightSide();
                string orig = cFuncTxt.Var;
                // The inverse is named g, or h if the function is already g, so the composition
                // f(g(x)) never reuses the original name.
                string newFunction = "g";
                if (cFuncTxt.FuncName == "g")
                {
                    newFunction = "h";
                }
                string inverseEq = cFuncTxt.FuncName + "(" + newFunction + "(" + orig + "))";
                string inverseEqStr = newFunction + "(" + orig + ")=" + final.rightSide();
                var funcHolder = new MultipleFunctionOper(cFuncTxt.str + "," + inverseEqStr + "," + inverseEq, probInfo);
                string comment = "Find the composition of #" + cFuncTxt.str + "# and its inverse #" + inverseEqStr +
                                 "# to verify it is the inverse of #" + cFuncTxt.str + "#. If #" + inverseEq + "=" + cFuncTxt.Var
                                 + "#, then #" + inverseEqStr + "# is the inverse of #" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.";

                final.merge(funcHolder.Composite());
                final.add(final.last, comment);

                // A composition that simplifies to exactly the variable confirms the inverse.
                // Otherwise each branch is checked numerically.
                if (final.rightSide().TrimStart('+')== cFuncTxt.Var)
                {

                    final.add(cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc, "Since #" + inverseEq + "=" + cFuncTxt.Var + "#, #"
                            + cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc + "# is the inverse of #" + cFuncTxt.str + "#.");
                }
                else
                {
                    foreach (var s in inverseEqStr.Split('=')[1].Split(','))
                    {
                        if (checkInverseNumerically(cFuncTxt, new FunctionStr(s)))
                        {
                            final.add(cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc, "Since #" + inverseEq + "=" + cFuncTxt.Var + "#, #"
                                                                                                          + cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc + "# is the inverse of #" + cFuncTxt.str + "#.");
                        }
                        else
                        {
                            final.add(cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc + " is not a correct inverse", "#" + inverseEq + "# is not equal to #" + cFuncTxt.Var + "#. In this case, #"
                                                                                                          + cFuncTxt.FuncName + "" + "^-1^(" + cFuncTxt.Var + ")=" + inverseFunc + "# is not the correct inverse.");
                        }
                    }
                }

                final.CreateMoreSteps("Solve for #y# and replace with #" + cFuncTxt.FuncName + "^-1^(" + cFuncTxt.Var + ")#.");
                retStr.merge(final);
            }
            else
            {
                retStr.add("No inverse function", "The function #" + cFuncTxt.str + "# is not injective (one-to-one), so there is no inverse function that can be found.");
            }
            return retStr;
        }
        private bool checkInverseNumerically(FunctionStr orig, FunctionStr inverse)
        {
            var result = true;
            // A fresh Random each call means the sample points differ between runs, so the same
            // input can in principle be checked at different points each time.
            Random random = new Random();

            for (int i = 0; i < 5; i++)
            {
                // Sample points lie in [0.2125, 1.2025]: Next(0,100) gives 0..99, and dividing by
                // 100 and adding 0.2124521 shifts that to 0.2124521..1.2024521 before rounding to
                // four places. Keeping the points away from zero avoids the most common points
                // where the inverse is undefined.
                var x = Math.Round((random.Next(0, 100) / 100d + (0.2124521)), 4);
                if (orig.RightSide.str.Contains(","))
                {
                    foreach (var a in orig.RightSide.str.Split(','))
                    {
                        // The inverse is accepted only if f(g(x)) rounds back to x at four
                        // decimals for all five samples. With several comma-separated branches of
                        // f, every branch must pass.
                        if (Math.Round(new PolyStr(a).evaluate(new PolyStr(inverse.RightSide.str).evaluate(x)), 4) != x)
                        {
                            result = false;
                        }
                    }
                }
                else if (Math.Round(new PolyStr(orig.RightSide.str).evaluate(new PolyStr(inverse.RightSide.str).evaluate(x)), 4) != x)
                {
                    result = false;
                }
            }
            return result;
        }

        public StepHolder undefined(bool whereDenomIsZeroOnly = false)
        {
            return new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo).findUndefined(whereDenomIsZeroOnly);
        }

        public StepHolder valsWhereDenominatorIsZero()
        {
            return new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo).findUndefined(false);
        }

        public StepHolder domain()
        {
            return new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo).findDomain(false , true , false );
        }

        public StepHolder range()
        {
            var retStr = new StepHolder();
            var evOut = new EquationOper("y=" + cFuncTxt.RightSide.str, probInfo, cFuncTxt.Var).Range();
            retStr.merge(evOut );
            return retStr;
        }

        public StepHolder funcPrime()
        {
            var retStr = new StepHolder();
            string answer = null;
            var intS = new IntegralStr();
            intS.Var = cFuncTxt.Var;


            string ret = null;
            if (cFuncTxt.FuncName.IndexOf("'") < 0)
            {
                // The antiderivative name is the function letter shifted to upper case by
                // character offset, so "f" becomes "F". Convert.ToChar throws unless the name is
                // exactly one character.
                ret = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar(cFuncTxt.FuncName)) - Convert.ToInt32(Convert.ToChar("a")) + Convert.ToInt32(Convert.ToChar("A"))));
            }
            else
            {
                // A primed name loses one prime per level: "f''" becomes "f'", and the recursion
                // at the end integrates again until no prime remains.
                ret = cFuncTxt.FuncName.Substring(0, cFuncTxt.FuncName.Length - 1);
            }

            answer = ret + "(" + intS.Var + ")=" + intS.get_integralSymbol(cFuncTxt.FuncName + "(" + intS.Var + ")", false);

            string site = "The function #" + ret + "(" + intS.Var + ")# can be found by evaluating the indefinite integral of the derivative #" + cFuncTxt.FuncName + "(" + intS.Var + ")#.";
            retStr.add(answer, site);
            var retOut = Node.SolverIntegrate("+<A>+integral," + cFuncTxt.RightSide.str + "," + cFuncTxt.Var + "<a>");
            retStr.merge(retOut);
            retStr.add(ret + "(" + cFuncTxt.Var + ")=" + retOut.last, "The function #" + ret + "# if derived from the integral of the derivative of the function.  This is valid by the fundamental theorem of calculus.");
            if (ret.IndexOf("'") > 0)
            {
                // The constant marker is removed before recursing, so the next integration starts
                // from the bare result.
                cFuncTxt = new FunctionStr(retStr.last.Replace("PLUSC", ""));
                retStr.merge(funcPrime());
            }
            return retStr;
        }

        public StepHolder antiDerivative()
        {
            var retStr = new StepHolder();
            string answer = null;
            var intS = new IntegralStr();
            intS.Var = cFuncTxt.Var;
            // Same letter shift as in funcPrime; the name must be a single lowercase character for
            // the result to be a letter.
            string ret = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + Convert.ToInt32(Convert.ToChar(cFuncTxt.FuncName)) - Convert.ToInt32(Convert.ToChar("a"))));
            answer = ret + "(" + cFuncTxt.Var + ")=" + intS.get_integralSymbol(cFuncTxt.FuncName + "(" + cFuncTxt.Var+")" , false);

            string site = "The function #" + ret + "(" + cFuncTxt.Var + ")# can be found by finding the indefinite integral of the derivative #" + cFuncTxt.FuncName + "(" + cFuncTxt.Var + ")#.";
            retStr.add(answer, site);
            answer = ret  + "(" + cFuncTxt.Var + ")=" + intS.get_integralSymbol(cFuncTxt.RightSide.str, false);
            retStr.add(answer, "Setup the integral to solve.");
            var retOut = Node.SolverIntegrate("+<A>+integral," + cFuncTxt.RightSide.str + "," + cFuncTxt.Var + "<a>");
            retStr.merge(retOut);
            var ex = new Explanation("{0}{1}", ret + "(" + cFuncTxt.Var + ")=" , retStr.Last().Last());
            var newProbStep = new ProbStep();
            newProbStep.Add(Explanation.MakeWordExplanation("The answer is the anti-derivative of the function {0}." , cFuncTxt.str));
            newProbStep.Add(ex);
            retStr.Add(newProbStep );
            return retStr;
        }

        public StepHolder findIntercepts()
        {
            var retStr = new StepHolder();

            // Intercepts are handled only for at most one non-constant variable.
            if (cFuncTxt.RightSide.VarListNoConstantsA().Count <= 1)
            {
                if (cFuncTxt.RightSide.VarListNoConstantsA().Count < 1)
                {
                    // The constant 0 lies on the x-axis, so every x is an intercept; any other
                    // constant has none.
                    if (cFuncTxt.RightSide.replaceFrontPlus() == "0")
                    {
                    var pro = new ProbStep();
                    pro.Add(new Explanation("{0} is a line on top of the x-axis, which means that the y-intercept is {1} and the x-intercept is every point on the x-axis.", cFuncTxt.str, "(0,0)"));
                    pro.Add(new Explanation("y-intercept: {0}" , "(0,0)"));
                    pro.Add(new Explanation("x-intercept is every point on the x-axis"));
                    retStr.Add(pro);
                    }
                    else
                    {
                        var pro = new ProbStep();
                    pro.Add(new Explanation("{0} is a horizontal line to the x-axis, which means that the y-intercept is {1} and there is no x-intercept.", cFuncTxt.str, "(0," + cFuncTxt.RightSide.replaceFrontPlus() + ")"));
                        pro.Add(new Explanation("y-intercept is {0}", "(0," + cFuncTxt.RightSide.replaceFrontPlus() + ")"));
                        pro.Add(new Explanation("No x-intercept"));
                        retStr.Add(pro);
                    }
                }
                if (cFuncTxt.RightSide.variableNoConstantsCount == 1)
                {
                    string intStr = "y=" + cFuncTxt.RightSide.str;
                    intStr = new EquationOper(intStr, probInfo, "y").ConvertEqToXYEq(intStr);
                    retStr.merge(new EquationOper(intStr, probInfo, "x").FindIntercept());
                }
            }
            return retStr;
        }

        public StepHolder rationalRoots(ArrayList roots)
        {
            var retStr = new StepHolder();
            string answer1 = "";
            string divisor = "";
            string undivided = null;
            string evalEquals = null;
            string comment1 = null;
            undivided = cFuncTxt.RightSide.str;
            foreach (string root in roots)
            {
                comment1 = "Divide the polynomial function by the known root #" + root + "#.  Using the factor theorem the root will divide evenly into the polynomial with no remainder.  After the division, the resulting polynomial function's order is reduced by #1#, making it easier to factor.";
                if (new PolyStr(root).numberOfTerms > 1 && root.Contains("=")==false)
                {
                    retStr.merge(new PolyOper(root, probInfo).simplify(false));
                    evalEquals = retStr.last;
                    if (evalEquals == "")
                    {
                        // A multi-term root is rewritten as x - (value). It uses the second
                        // expression of the simplified text, or of the raw root when
                        // simplification gave nothing.
                        divisor = "(" + cFuncTxt.RightSide.getVar(0) + "-(" + new PolyStr(root).getExpr(1).removeFrontOper() + "))";
                    }
                    else
                    {
                        divisor = "(" + cFuncTxt.RightSide.getVar(0) + "-(" + new PolyStr(evalEquals).getExpr(1).removeFrontOper() + "))";
                    }
                }
                else
                {
                    // A single-term root is subtracted from the variable, so a root text such as
                    // "-3" gives the divisor (x-(-3)).
                    divisor = "(" + cFuncTxt.RightSide.getVar(0) + "-(" + root + "))";
                }
                if (divisor.Contains("("))
                {
                    retStr.merge(new PolyOper(divisor, probInfo).simplify(false));
                    divisor = retStr.last;
                }

                evalEquals = "(" + undivided + ")/(" + divisor + ")";
                retStr.add(evalEquals, comment1);

                StepHolder quoteF = new CompoundExprOper(evalEquals, probInfo).synDiv();
                quoteF.CreateMoreSteps("Divide the function by the known root to find the other factor.");
                retStr.merge(quoteF);

                evalEquals = cFuncTxt.LeftSide.str + "=(" + quoteF.last + ")" + divisor;

                retStr.add(evalEquals, "Rewrite the function in factored form using the factor theorem.");

                answer1 = answer1 + divisor;
                // Each quotient becomes the dividend for the next root, lowering the degree by one
                // each time; answer1 collects the divisors as factors.
                undivided = quoteF.last;
            }
            var facOut = new PolyOper(undivided, probInfo).factor(false);
            if (facOut.last != "")
            {
                retStr.startPoly = cFuncTxt.LeftSide.str + "=";
                retStr.endPoly = answer1;
                retStr.merge(facOut);
            }
            // Roots of the fully factored function are found last, so the divided-out roots and
            // the remaining factors are listed together.
            StepHolder faco = new FunctionOper(retStr.last, probInfo).FindRoots();
            retStr.startPoly = "";
            retStr.endPoly = "";
            retStr.merge(faco);
            return retStr;
        }

  
    public StepHolder minMaxFunc()
    {
        var retStr = new StepHolder();
        var stepHeath1 = new Explanation("");
        var stepHeath2 = new Explanation("");
        string prefixStr = "";
        string cleanS = "";
        var wholeStr = new ProbStep();
        wholeStr.Add(new Explanation("These are the local extrema for {0}.", cFuncTxt.str));
        StepHolder holdD = Derivative(cFuncTxt.Var, 1);
        holdD.CreateMoreSteps("Find the first derivative of the function.");
        retStr.merge(holdD);
        prefixStr = retStr.last;
        retStr.startPoly = cFuncTxt.FuncName + "''(" + cFuncTxt.Var + ")=";
        StepHolder simpl = new PolyOper(new EquationStr(prefixStr).RightSide.str, probInfo).derivative(cFuncTxt.Var, new ImplicitInfo(), new ArrayList());
        simpl.CreateMoreSteps("Find the second derivative of the function.");
        retStr.merge(simpl);
        FunctionStr derD = new FunctionStr(retStr.last);
        // When the derivative line has no usable right side, the text is rebuilt from the
        // equation's left side.
        if (derD.RightSideOrMultiRight.str != "")
        {
            cleanS = derD.RightSideOrMultiRight.str;
        }
        else
        {
            EquationStr derDE = new EquationStr(retStr.last);
            cleanS = derDE.LeftSide.str + "=" + derD.RightSideOrMultiRight.str;
        }
        stepHeath1 = new Explanation("{0}", (new EquationStr(prefixStr)).RightSide.str + "=+0");
        stepHeath2 = new Explanation("To find the local maximum and minimum values of the function, set the derivative equal to {0} and solve." , 0);
        retStr.startPoly = "";
        retStr.Add(new ProbStep { stepHeath2, stepHeath1 });
        var eq1 = new EquationOperCore(retStr.last, probInfo, cFuncTxt.Var, false, true);
        retStr.merge(eq1.Solve());
        if (retStr.noSolution)
        {
            retStr.add("No Local Extrema", "Since there is no value of #x# that makes the first derivative equal to #0#, there are no local extrema.");
        }
        else
        {
            foreach (string xVaE in new EquationStr(retStr.last).RightSide.str.Split(','))
            {
                string xVal = xVaE;
                if (new ExprStr(xVal).hasImag() == false)
                {
                    // A backslash marks a periodic solution; only its base value is tested.
                    if (xVal.IndexOf("\\") >= 0)
                    {
                        xVal = xVal.Split("\\".ToCharArray())[0];
                    }

                    retStr.startPoly = "";

                    // Every occurrence of the variable is replaced by the value in parentheses,
                    // after the f''(x) label is renamed so that label is not rewritten as well.
                    stepHeath1 = new Explanation("{0}", cleanS.Replace(cFuncTxt.FuncName + "''(" + cFuncTxt.Var + ")", cFuncTxt.FuncName + "''(" + xVal + ")").Replace(cFuncTxt.Var, "(" + xVal + ")"));
                    stepHeath2 = new Explanation("Evaluate the second derivative at {0}. If the second derivative is positive, then this is a local minimum. If it is negative, then this is a local maximum.", cFuncTxt.Var + "=" + xVal);
                    retStr.Add(new ProbStep { stepHeath2, stepHeath1 });
                    var eqIn = new EquationStr(cleanS.Replace(cFuncTxt.FuncName + "''(" + cFuncTxt.Var + ")", cFuncTxt.FuncName + "''(" + xVal + ")").Replace(cFuncTxt.Var, "(" + xVal + ")"));
                    StepHolder simE = new PolyOper(eqIn.RightSide.str, probInfo).simplify(false);
                    retStr.merge(simE, "Evaluate the second derivative.");
                    var test = new PolyStr(retStr.last);
                    // The second derivative test: zero or imaginary is inconclusive, a nonnegative
                    // value is a minimum, and a negative value is a maximum.
                    if (test.getExpr(0).isZero())
                    {
                        stepHeath1 = new Explanation("{0} is neither a local maximum nor local minimum", cFuncTxt.Var + "=" + xVal);
                        stepHeath2 = new Explanation("{0} is neither because the value of the second derivative is zero. This is referred to as the second derivative test.", cFuncTxt.Var + "=" + xVal);
                    }
                    else if (test.hasImag())
                    {
                        stepHeath1 = new Explanation("{0} is neither a local maximum nor local minimum", cFuncTxt.Var + "=" + xVal);
                        stepHeath2 = new Explanation("{0} is neither because the value of the second derivative is imaginary.", cFuncTxt.Var + "=" + xVal);
                    }
                    else if (test.getExpr(0).isNegative == false)
                    {
                        stepHeath1 = new Explanation("{0} is a local minimum", cFuncTxt.Var + "=" + xVal);
                        stepHeath2 = new Explanation("{0} is a local minimum because the value of the second derivative is positive. This is referred to as the second derivative test.", cFuncTxt.Var + "=" + xVal);
                    }
                    else
                    {
                        stepHeath1 = new Explanation("{0} is a local maximum", cFuncTxt.Var + "=" + xVal);
                        stepHeath2 = new Explanation("{0} is a local maximum because the value of the second derivative is negative. This is referred to as the second derivative test.", cFuncTxt.Var + "=" + xVal);
                    }
                    retStr.startPoly = "";
                    retStr.Add(new ProbStep { stepHeath2, stepHeath1 });
                    wholeStr.Add(stepHeath1);
                }
            }
            retStr.Add(wholeStr);
        }
        if (cFuncTxt.Var == "x")
        {
            retStr.graphInput = "f(x)=" + cFuncTxt.RightSide.str.Replace("@", "");
        }
        return retStr;
    }

    public StepHolder average(ExprStr low, ExprStr high)
    {
        var retStr = new StepHolder();
        var funcEq = new EquationStr(cFuncTxt.str);
        string funcName = funcEq.LeftSide.str;
        string interval = "[" + low + "," + high + "]";
        StepHolder domainHolder = new FunctionOper(cFuncTxt.str, probInfo).domain();
        string domainStr = domainHolder.last;
        if (domainStr.Contains("All real numbers"))
        {
            domainStr = "All real numbers";
        }
        // The average value requires continuity on the closed interval, which is checked through
        // the domain.
        domainHolder.CreateMoreSteps("To find the average value of a function, the function should be continuous on the closed interval [a,b]. To find whether #" + funcName + "# is continuous on #" + interval + "# or not, find the domain of #" + cFuncTxt.str + "#.");
        retStr.merge(domainHolder);
        string[] domainParts = domainStr.Replace("<N>", "?").Split('?');
        // The domain text is split at "<N>"; its first part is read as "x=a,b,..." after "$" (not
        // equal) is turned into "=".
        domainParts[0] = domainParts[0].Replace("$", "=");
        double lowValue = Convert.ToDouble(new CompoundExprStr(low.str).toDecimalStr());
        double highValue = Convert.ToDouble(new CompoundExprStr(high.str).toDecimalStr());
        string[] excludedValues = new EquationStr(domainParts[0]).RightSide.str.Split(',');
        bool notContinuous = false;
        string badValue = "";
        double value = 0;
        foreach (string excluded in excludedValues)
        {
            if (!excluded.Contains("All real numbers"))
            {
                value = Convert.ToDouble(new CompoundExprStr(excluded).toDecimalStr());
            }
            else
            {
                // The all-real-numbers entry maps to a large sentinel that lies outside any
                // ordinary interval, so it never marks the function discontinuous.
                value = 999999999;
            }
            // The interval is closed: an excluded value equal to either endpoint also breaks
            // continuity.
            if (value > lowValue && value < highValue || (value == lowValue || value == highValue))
            {
                notContinuous = true;
                badValue = excluded;
            }
        }
        if (!notContinuous)
        {
            retStr.add(funcName + " is continuous", "#" + funcName + "# is continuous on #" + interval + "#.");
        }
        else
        {
            retStr.add(funcName + " is not continuous", "#" + funcName + "# is not continuous on #" + interval + "# because #" + badValue + "# is not in the domain of #" + funcName + "#. The function should be continuous to find the average value");
            retStr.noGraphOverride = false;
            retStr.graphInput = cFuncTxt.str;
            return retStr;
        }
        var integral = new IntegralStr();
        integral.RangeHigh = high;
        integral.RangeLow = low;
        integral.Var = cFuncTxt.Var;
        var varA = new Variable("a", null, null, null);
        var varB = new Variable("b", null, null, null);
        var varX = new Variable("x", null, null, null);
        Node formula = new Equality(
            new FunctionLiteral(new Variable("A", null, null, null), SolverParser.MakeNode(cFuncTxt.Var), 0, null, null),
            new Multiplication(
                new Fraction((Node)1, new Addition(varB, varA.Negate(), true, false, false, null, null), false, false, null, null),
                new Integration(new FunctionLiteral(new Variable("f", null, null, null), varX, 0, null, null), varX, true, varA, varB, null, null),
                true, true, false, false, (Node)null, (Explanation)null),
            null, null);
        var newProbStep = new ProbStep();
        newProbStep.Add(new Explanation("The average value of function {0} over the interval {1} is defined as {2}.", cFuncTxt.FuncName, "[a,b]", formula));
        newProbStep.Add(new Explanation("{0}", formula));
        retStr.Add(newProbStep);
        // A negative lower bound produces "--", which is turned into "+". For [-2,3] the prefix
        // reads 1/(3+2).
        retStr.startPoly = ("A(" + cFuncTxt.Var + ")=1/(" + high.str + "-" + low.replaceFrontPlus() + ") [").Replace("--", "+");
        string integralStr = integral.get_integralSymbol(cFuncTxt.RightSide.str, false);
        retStr.endPoly = "]";
        retStr.add(integralStr, "Substitute the actual values into the formula for the average value of a function.");
        // The definite integral is evaluated, then the 1/(b - a) factor is applied when
        // simplifying.
        retStr.merge(new IntegralOper(integralStr, probInfo, false).Evaluate());
        if (retStr.last != "")
        {
            retStr.startPoly = "A(" + cFuncTxt.Var + ")=";
            retStr.endPoly = "";
            // Spaces in the integral result are treated as multiplication before simplifying.
            retStr.merge(new PolyOper(new EquationStr(retStr.last.Replace(" ", "*")).RightSide.str, probInfo).simplify(false));
        }
        retStr.noGraphOverride = false;
        retStr.graphInput = cFuncTxt.str;
        return retStr;
    }

    public StepHolder absoluteExtremaOnInterval(ExprStr low, ExprStr high)
    {
        var retStr = new StepHolder();
        var funcEq = new EquationStr(cFuncTxt.str);
        var interval = new IntervalStr("[" + low + "," + high + "]");
        string testValues = "";
        StepHolder derivHolder = Derivative(cFuncTxt.Var, 1);
        retStr.startPoly = "f'(" + funcEq.RightSide.getVar(0) + ")=";
        retStr.merge(derivHolder, "Find the first derivative.");
        retStr.startPoly = "";
        retStr.add(new EquationStr(retStr.last).RightSide.str + "=+0", "Set the first derivative equal to zero.");
        var solveHolder = new StepHolder();
        solveHolder.merge(new EquationOperCore(retStr.last, probInfo, cFuncTxt.Var, false, true).Solve());
        solveHolder.CreateMoreSteps("Solve to find the critical points.");
        retStr.merge(solveHolder);
        if (retStr.noSolution)
        {
            retStr.add("No Local Extrema", "Since there is no value of #x# that makes the first derivative equal to #0#, there are no local extrema.");
        }
        else
        {
            foreach (string solution in new EquationStr(retStr.last).RightSide.str.Split(','))
            {
                string xVal = solution;
                if (!new ExprStr(xVal).hasImag())
                {
                    if (xVal.IndexOf("\\") >= 0)
                    {
                        xVal = xVal.Split("\\".ToCharArray())[0];
                    }
                    // Critical points outside the closed interval are dropped; the two endpoints
                    // are always tested.
                    if (interval.valInsideSet(xVal))
                    {
                        testValues = testValues + xVal + ",";
                    }
                }
            }
        }
        testValues = testValues + low + "," + high;
        retStr.add("x=" + testValues, "Use the endpoints and all critical points on the interval to test for any absolute extrema over the given interval.");
        var maxPoints = new Collection<PointStr>();
        var minPoints = new Collection<PointStr>();
        string yValue = "";
        string maxValue = "";
        string minValue = "";
        var usedValues = new Collection<string>();
        foreach (string xVal in testValues.Split(','))
        {
            // Endpoints that are also critical points are evaluated once.
            if (!usedValues.Contains(xVal))
            {
                usedValues.Add(xVal);
                // Each test x is substituted in parentheses, so negatives keep their sign inside
                // powers.
                var evalEq = new EquationStr(cFuncTxt.FuncName + "(" + xVal + ")=" + cFuncTxt.RightSide.str.Replace(cFuncTxt.Var, "(" + xVal + ")"));
                retStr.startPoly = evalEq.LeftSide.str + "=";
                yValue = new PolyOper(evalEq.RightSide.str, probInfo).simplify(false).last;
                var point = new PointStr("(" + xVal + "," + yValue + ")");
                yValue = new PolyStr(yValue).toDecimalStr();
                // The previous extremes are read as decimals before this point is compared. Once
                // both lists are nonempty they always hold at least one entry.
                if (maxPoints.Count > 0 && minPoints.Count > 0)
                {
                    maxValue = new PolyStr(maxPoints[maxPoints.Count - 1].Y.str).toDecimalStr();
                    minValue = new PolyStr(minPoints[minPoints.Count - 1].Y.str).toDecimalStr();
                }
                retStr.merge(new PolyOper(evalEq.RightSide.str, probInfo).simplify(false), "Evaluate the function at #x=" + xVal + "#.");
                retStr.startPoly = "";
                if (maxPoints.Count == 0 && minPoints.Count == 0)
                {
                    maxPoints.Add(new PointStr(point.Str));
                    minPoints.Add(new PointStr(point.Str));
                }
                else if (Convert.ToDouble(yValue) > Convert.ToDouble(maxValue))
                {
                    maxPoints.Clear();
                    maxPoints.Add(new PointStr(point.Str));
                }
                else if (Solver.General.Numeric.Equals(Convert.ToDouble(yValue), Convert.ToDouble(maxValue)))
                {
                    maxPoints.Add(new PointStr(point.Str));
                }
                else if (Convert.ToDouble(yValue) < Convert.ToDouble(minValue))
                {
                    minPoints.Clear();
                    minPoints.Add(new PointStr(point.Str));
                }
                else if (Solver.General.Numeric.Equals(Convert.ToDouble(yValue), Convert.ToDouble(minValue)))
                {
                    minPoints.Add(new PointStr(point.Str));
                }
            }
        }
        string maxXValues = "";
        string graphPoints = "";
        foreach (PointStr maxPoint in maxPoints)
        {
            maxXValues = maxXValues + maxPoint.X.str + ",";
            graphPoints = graphPoints + maxPoint.Str + "_";
        }
        string minXValues = "";
        foreach (PointStr minPoint in minPoints)
        {
            minXValues = minXValues + minPoint.X.str + ",";
            graphPoints = graphPoints + minPoint.Str + "_";
        }
        string variable = cFuncTxt.RightSide.getVar(0);
        maxXValues = maxXValues.TrimEnd(',');
        minXValues = minXValues.TrimEnd(',');
        var newProbStep = new ProbStep();
        newProbStep.Add(new Explanation("Compare the {0} values found for each value of {1} in order to determine the absolute maximum and minimum over the given interval. The maximum will occur at the highest {0} value and the minimum will occur at the lowest {0} value.", "f(" + variable + ")", variable));
        newProbStep.Add(new Explanation("Absolute Maximum: {0}", variable + "=" + maxXValues));
        newProbStep.Add(new Explanation("Absolute Minimum: {0}", variable + "=" + minXValues));
        retStr.Add(newProbStep);
        if (cFuncTxt.Var == "x")
        {
            // The list of extreme points is appended twice to the graph input.
            retStr.graphInput = "f(x)=" + cFuncTxt.RightSide.str.Replace("@", "") + "_" + graphPoints.TrimEnd('_') + "_" + graphPoints.TrimEnd('_');
        }
        return retStr;
    }

    internal double evaluateFast(double x)
    {
        // Thirty-two fixed decimals keep string formatting from ever switching to exponent
        // notation, which the expression parser would read as a variable "E".
        string format = "{0:0.00000000000000000000000000000000}";
        string expression = "";
        if (cFuncTxt.hasABS)
        {
            int barCount = 0;
            string input = cFuncTxt.RightSide.changeToInputFormat();
            foreach (char ch in input)
            {
                if (ch == '|')
                {
                    // Bars are paired by position: even-numbered bars open "abs(" and odd-numbered
                    // ones close it, so "|x-1|+2" becomes "abs(x-1)+2". Nested absolute values
                    // written as bar pairs cannot be told apart this way.
                    if (barCount % 2 == 0)
                    {
                        expression += "abs(";
                    }
                    else
                    {
                        expression += ")";
                    }
                    barCount++;
                }
                else
                {
                    expression += ch.ToString();
                }
            }
        }
        else if (cFuncTxt.hasRadical)
        {
            // "~;2;(" ... ")~" is the square-root form. It is rewritten to the evaluator's sqr(
            // call.
            expression = cFuncTxt.RightSide.str.Replace("~;2;(", "sqr(").Replace(")~", ")");
        }
        else
        {
            expression = cFuncTxt.RightSide.changeToInputFormat();
        }
        // The variable is wrapped in parentheses before the number is substituted. This keeps
        // negatives grouped: with x = -2, "x^2" becomes "((-2.000...))^2" rather than "-2^2".
        return ExprEval.EvaluateExpression(ExprEval.CleanExpression(expression.Replace(cFuncTxt.Var, "(" + cFuncTxt.Var + ")")).Replace(cFuncTxt.Var, "(" + string.Format(format, x) + ")"));
    }

    private double evaluateDerivativeFast(double x)
    {
        // Forward difference with h = 0.0001. For x^2 at x = 1 it gives (1.00020001 - 1) / 0.0001
        // = 2.0001, so results carry an error of about h times half the second derivative.
        double step = 0.0001;
        return (evaluateFast(x + step) - evaluateFast(x)) / step;
    }

    private double evaluateSecondDerivativeFast(double x)
    {
        // The step is a float literal widened to double, so it is not exactly 0.0001. The estimate
        // is a forward difference of forward differences, which samples x, x + step and x +
        // 2*step.
        double step = 0.0001f;
        double derivative = evaluateDerivativeFast(x);
        return (evaluateDerivativeFast(x + step) - derivative) / step;
    }

    internal StepHolder findHorizontalTanLine()
    {
        var retStr = new StepHolder();
        var polyOper = new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo);
        retStr.merge(polyOper.findHorizontalTanLine());
        return retStr;
    }

    internal StepHolder FindCriticalPoints(bool solveDerivative, bool graphOnly)
    {
        var retStr = new StepHolder();
        var zeroHolder = new StepHolder();
        string zeroEvalStr = "";
        var zeroStep = new ProbStep();
        zeroStep.Add(new Explanation("Substitute the values of {0} which cause the derivative to be {1} into the original function.", "x", 0));
        string undefinedEvalStr = "";
        var undefinedStep = new ProbStep();
        undefinedStep.Add(new Explanation("Substitute the values of {0} which cause the derivative to be undefined into the original equation.", cFuncTxt.Var));
        var derivDomain = new StepHolder();
        var domainHolder = new StepHolder();
        string zeroList = "";
        string points = "";
        string period = "";
        var pointList = new Collection<string>();
        domainHolder.merge(new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo).findDomain());
        // When the domain comes as a "<N>"-delimited set, the second part is kept for the "not in
        // the domain" messages.
        string domainText = domainHolder.last.Contains("<N>") ? domainHolder.last.Replace("<n>", "").Replace("<N>", "?").Split('?')[1] : domainHolder.last;
        var funcOper = new FunctionOper(cFuncTxt.str, probInfo);
        if (cFuncTxt.RightSide.hasVariable(cFuncTxt.Var))
        {
            retStr.merge(funcOper.Derivative(cFuncTxt.Var, 1));
            retStr.CreateMoreSteps("Find the derivative.");
            string derivEq = new FunctionStr(retStr.last).RightSide + "=0";
            var solver = new EquationOperCore(derivEq, probInfo, cFuncTxt.Var, "");
            zeroHolder.merge(solver.Solve());
            zeroHolder.CreateMoreSteps("Set the derivative equal to #0# then solve for #" + cFuncTxt.Var + "#.");
            retStr.merge(zeroHolder);
            var solvedEq = new EquationStr(retStr.last);
            // A solution counts only when the solved side is just the variable, with or without a
            // leading plus.
            bool isSolved = solvedEq.LeftSide.str.Equals(cFuncTxt.Var) || solvedEq.LeftSide.str.Equals("+" + cFuncTxt.Var);
            bool allImaginary = true;
            bool hasUndefinedPoints;
            foreach (string solution in new FunctionStr(zeroHolder.last).RightSide.str.Split(','))
            {
                if (!solution.Contains("i"))
                {
                    allImaginary = false;
                }
            }
            if (zeroHolder.noSolution || !isSolved)
            {
                // No solution, or a result not solved for the variable, means no zero-derivative
                // points.
                retStr.add("No points found", "There are no solution found by setting the derivative equal to #0#, #" + derivEq + "# so there are no critical points.");
            }
            else if (allImaginary)
            {
                retStr.add("No points found", "Every value of #" + cFuncTxt.Var + "# that makes the derivative equal to #0# is imaginary. Critical points cannot be imaginary, so there are no points.");
            }
            else
            {
                string solutions = new FunctionStr(zeroHolder.last).RightSide.str;
                var usedValues = new Collection<double>();
                if (solutions.Contains(","))
                {
                    string value = "";
                    foreach (string solution in solutions.Split(','))
                    {
                        if (!solution.Contains("i"))
                        {
                            if (solution.Contains("n"))
                            {
                                // Periodic solutions arrive as "base\period"; an empty base means
                                // 0. The period text contains n.
                                string[] parts = solution.Split('\\');
                                value = parts[0];
                                if (string.IsNullOrEmpty(value))
                                {
                                    value = "0";
                                }
                                period = parts[1];
                            }
                            else
                            {
                                value = solution;
                                period = "";
                            }
                            if (solveDerivative)
                            {
                                zeroList = zeroList + value + ",";
                            }
                            else
                            {
                                var evalOper = new FunctionOper(cFuncTxt.str, probInfo);
                                var compound = new CompoundExprStr(value);
                                if (compound.IsCompound)
                                {
                                    value = Convert.ToString(compound.toDecimalStr());
                                }
                                StepHolder evalHolder = evalOper.Evaluate(value);
                                // Points are skipped when the function is undefined there or when
                                // the same decimal x was already used, so equivalent exact forms
                                // are not listed twice.
                                if (!evalHolder.undefined && !evalHolder.divideByZero && !usedValues.Contains(new ValueStr(value).toDecimal()))
                                {
                                    zeroEvalStr += cFuncTxt.SetVarAsValue(value);
                                    zeroStep.Add(new Explanation("{0}", cFuncTxt.SetVarAsValue(value)));
                                    usedValues.Add(new ValueStr(value).toDecimal());
                                    string yValue = new EquationStr(evalHolder.last).RightSide.str;
                                    double yDecimal = new ValueStr(yValue).toDecimal();
                                    if (!string.IsNullOrEmpty(period))
                                    {
                                        period = period.TrimStart('+');
                                        int count = 1;
                                        bool keepGoing = true;
                                        string periodicPoints = "";
                                        do
                                        {
                                            // The base is shifted by the period with n = 1, 2, ...
                                            // while the y value differs from the base y, for at
                                            // most five shifts. This collects the distinct points
                                            // in one cycle.
                                            string shifted = new PolyOper(value + "+(" + period.Replace("n", "(" + count + ")") + ")", probInfo) { ForceToSingle = true }.simplify(false).last;
                                            evalHolder = evalOper.Evaluate(shifted);
                                            if (!evalHolder.undefined && !evalHolder.divideByZero)
                                            {
                                                string shiftedY = new EquationStr(evalHolder.last).RightSide.str;
                                                // The loop stops at the first shift that repeats the
                                                // base y or passes count 5. The shift that repeats y
                                                // marks one full cycle.
                                                if (new ValueStr(shiftedY).toDecimal() != yDecimal && count <= 5)
                                                {
                                                    if (!usedValues.Contains(new ValueStr(shifted).toDecimal()))
                                                    {
                                                        // "<N>" and "<n>" wrap each extra equation so
                                                        // EquationSystemOper sees separate evaluations. The
                                                        // first one is added bare.
                                                        zeroEvalStr += zeroEvalStr == "" ? cFuncTxt.SetVarAsValue(shifted) : "<N>" + cFuncTxt.SetVarAsValue(shifted) + "<n>";
                                                        zeroStep.Add(cFuncTxt.SetVarAsValue(shifted), true);
                                                        periodicPoints += periodicPoints == "" ? "(" + shifted + "+?," + shiftedY + ")" : "!(" + shifted + "+?," + shiftedY + ")";
                                                        usedValues.Add(new ValueStr(shifted).toDecimal());
                                                    }
                                                    count++;
                                                }
                                                else
                                                {
                                                    keepGoing = false;
                                                }
                                            }
                                        } while (keepGoing);
                                        // The period is rescaled by the number of steps taken. The
                                        // base point and each listed point then repeat with that
                                        // combined period.
                                        period = new PolyOper(period + "*" + count, probInfo) { ForceToSingle = true }.simplify(false).last.TrimStart('+');
                                        periodicPoints = periodicPoints.Replace("?", period);
                                        string basePoint = "(" + value + "+" + period + "," + yValue + ")";
                                        if (!pointList.Contains(basePoint))
                                        {
                                            points += points == "" ? basePoint : "," + basePoint;
                                            pointList.Add(basePoint);
                                        }
                                        if (!string.IsNullOrEmpty(periodicPoints))
                                        {
                                            foreach (string periodicPoint in periodicPoints.Split('!'))
                                            {
                                                if (!pointList.Contains(periodicPoint))
                                                {
                                                    points += points == "" ? periodicPoint : "," + periodicPoint;
                                                    pointList.Add(periodicPoint);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string point = "(" + value + "," + yValue + ")";
                                        if (!pointList.Contains(point))
                                        {
                                            points += points == "" ? point : "," + point;
                                            pointList.Add(point);
                                        }
                                    }
                                }
                                else
                                {
                                    retStr.add(value + " is not in " + domainText + ".", "#" + value + "# is not in the domain of #" + cFuncTxt.str + "#.");
                                }
                            }
                        }
                    }
                    // With solveDerivative set, the method returns the raw zero list and skips
                    // both the evaluation and the undefined-derivative search.
                    if (solveDerivative && !graphOnly)
                    {
                        zeroList = zeroList.TrimEnd(',');
                        retStr.add(zeroList, "The values, which make the derivative equal to #0# are #" + zeroList + "#.");
                        return retStr;
                    }
                }
                else
                {
                    string value = solutions;
                    if (value.Contains("n"))
                    {
                        string[] parts = value.Split('\\');
                        value = parts[0];
                        if (string.IsNullOrEmpty(value))
                        {
                            value = "0";
                        }
                        period = parts[1];
                    }
                    if (solveDerivative)
                    {
                        zeroList = zeroList + value + ",";
                    }
                    else
                    {
                        var evalOper = new FunctionOper(cFuncTxt.str, probInfo);
                        var compound = new CompoundExprStr(value);
                        if (compound.IsCompound)
                        {
                            value = Convert.ToString(compound.toDecimalStr());
                        }
                        StepHolder evalHolder = evalOper.Evaluate(value);
                        if (!evalHolder.undefined && !evalHolder.divideByZero && !usedValues.Contains(new ValueStr(value).toDecimal()))
                        {
                            zeroEvalStr += cFuncTxt.SetVarAsValue(value);
                            zeroStep.Add(new Explanation("{0}", cFuncTxt.SetVarAsValue(value)));
                            usedValues.Add(new ValueStr(value).toDecimal());
                            string yValue = new EquationStr(evalHolder.last).RightSide.str;
                            double yDecimal = new ValueStr(yValue).toDecimal();
                            if (!string.IsNullOrEmpty(period))
                            {
                                period = period.TrimStart('+');
                                int count = 1;
                                bool keepGoing = true;
                                string periodicPoints = "";
                                do
                                {
                                    string shifted = new PolyOper(value + "+(" + period.Replace("n", "(" + count + ")") + ")", probInfo) { ForceToSingle = true }.simplify(false).last;
                                    evalHolder = evalOper.Evaluate(shifted);
                                    if (!evalHolder.undefined && !evalHolder.divideByZero)
                                    {
                                        string shiftedY = new EquationStr(evalHolder.last).RightSide.str;
                                        if (new ValueStr(shiftedY).toDecimal() != yDecimal && count <= 5)
                                        {
                                            if (!usedValues.Contains(new ValueStr(shifted).toDecimal()))
                                            {
                                                zeroEvalStr += zeroEvalStr == "" ? cFuncTxt.SetVarAsValue(shifted) : "<N>" + cFuncTxt.SetVarAsValue(shifted) + "<n>";
                                                zeroStep.Add(new Explanation("{0}", cFuncTxt.SetVarAsValue(shifted)));
                                                periodicPoints += periodicPoints == "" ? "(" + shifted + "+?," + shiftedY + ")" : "!(" + shifted + "+?," + shiftedY + ")";
                                                usedValues.Add(new ValueStr(shifted).toDecimal());
                                            }
                                            count++;
                                        }
                                        else
                                        {
                                            keepGoing = false;
                                        }
                                    }
                                } while (keepGoing);
                                period = new PolyOper(period + "*" + count, probInfo) { ForceToSingle = true }.simplify(false).last.TrimStart('+');
                                periodicPoints = periodicPoints.Replace("?", period);
                                string basePoint = "(" + value + "+" + period + "," + yValue + ")";
                                if (!pointList.Contains(basePoint))
                                {
                                    points += points == "" ? basePoint : "," + basePoint;
                                    pointList.Add(basePoint);
                                }
                                foreach (string periodicPoint in periodicPoints.Split('!'))
                                {
                                    if (!pointList.Contains(periodicPoint))
                                    {
                                        points += points == "" ? periodicPoint : "," + periodicPoint;
                                        pointList.Add(periodicPoint);
                                    }
                                }
                            }
                            else
                            {
                                string point = "(" + value + "," + yValue + ")";
                                if (!pointList.Contains(point))
                                {
                                    points += points == "" ? point : "," + point;
                                    pointList.Add(point);
                                }
                            }
                        }
                        else
                        {
                            retStr.add(value + " is not in " + domainText + ".", "#" + value + "# is not in the domain of #" + cFuncTxt.str + "#.");
                        }
                    }
                    if (solveDerivative)
                    {
                        zeroList = zeroList.TrimEnd(',');
                        return retStr;
                    }
                }
                if (zeroStep.Count > 1)
                {
                    retStr.Add(zeroStep);
                }
                retStr.merge(new EquationSystemOper(zeroEvalStr, probInfo).EvaluateFuncs(), "Evaluate.");
            }
            derivDomain.merge(new CompoundPolyOper(new EquationStr(derivEq).LeftSide.str, probInfo).findDomain());
            derivDomain.CreateMoreSteps("Find the domain of the derivative.");
            hasUndefinedPoints = false;
            // A derivative defined everywhere adds no undefined-type critical points.
            if (derivDomain.allRealNumbers)
            {
                if (points != "")
                {
                    derivDomain.add(points.TrimEnd(','), "Since there are no values of #" + cFuncTxt.Var + "# where the derivative is undefined, there are no additional critical points.");
                    retStr.merge(derivDomain);
                }
                else
                {
                    retStr.merge(derivDomain);
                    retStr.add("No critical points found", "Since there are no values of #" + cFuncTxt.Var + "# where the derivative of the function is #0# or undefined, there are no critical points.");
                }
            }
            else if (!derivDomain.domainIsPeriodic)
            {
                retStr.merge(derivDomain);
                string excludedValues = retStr.setValues();
                if (excludedValues.Contains(","))
                {
                    foreach (string excluded in excludedValues.Split(','))
                    {
                        // Periodic exclusions ("is of the form") are skipped. Only finite excluded
                        // values are tested as undefined-derivative critical points.
                        if (!excluded.Contains("is of the form"))
                        {
                            var evalOper = new FunctionOper(cFuncTxt.str, probInfo);
                            string xValue;
                            var compound = new CompoundExprStr(excluded);
                            if (compound.IsCompound)
                            {
                                xValue = Convert.ToString(compound.toDecimalStr());
                            }
                            else
                            {
                                xValue = excluded;
                            }
                            StepHolder evalHolder = evalOper.Evaluate(xValue);
                            if (compound.hasVariable("i"))
                            {
                                retStr.add(compound + " is imaginary and not a critical point.", "Critical points cannot be imaginary. #" + compound + "# cannot be a critical point.");
                            }
                            else if (!evalHolder.undefined && !evalHolder.divideByZero)
                            {
                                undefinedEvalStr += undefinedEvalStr == "" ? cFuncTxt.SetVarAsValue(xValue) : "<N>" + cFuncTxt.SetVarAsValue(xValue) + "<n>";
                                undefinedStep.Add(new Explanation("{0}", cFuncTxt.SetVarAsValue(xValue)));
                                string yValue = new EquationStr(evalHolder.last).RightSide.str;
                                string point = "(" + xValue + "," + yValue + ")";
                                if (!pointList.Contains(point))
                                {
                                    points += points == "" ? point : "," + point;
                                    pointList.Add(point);
                                    hasUndefinedPoints = true;
                                }
                            }
                            else
                            {
                                retStr.add(xValue + " is not in " + domainText + ".", "#" + xValue + "# is not in the domain of #" + cFuncTxt.str + "#.");
                            }
                        }
                    }
                }
                else
                {
                    string xValue = excludedValues;
                    if (!xValue.Contains("is of the form"))
                    {
                        var evalOper = new FunctionOper(cFuncTxt.str, probInfo);
                        var compound = new CompoundExprStr(xValue);
                        if (compound.IsCompound)
                        {
                            xValue = Convert.ToString(compound.toDecimalStr());
                        }
                        StepHolder evalHolder = evalOper.Evaluate(xValue);
                        if (!evalHolder.undefined && !evalHolder.divideByZero)
                        {
                            undefinedEvalStr += undefinedEvalStr == "" ? cFuncTxt.SetVarAsValue(xValue) : "<N>" + cFuncTxt.SetVarAsValue(xValue) + "<n>";
                            undefinedStep.Add(new Explanation("{0}", cFuncTxt.SetVarAsValue(xValue)));
                            string yValue = new EquationStr(evalHolder.last).RightSide.str;
                            string point = "(" + xValue + "," + yValue + ")";
                            if (!pointList.Contains(point))
                            {
                                points += points == "" ? point : "," + point;
                                pointList.Add(point);
                                hasUndefinedPoints = true;
                            }
                        }
                        else
                        {
                            retStr.add(xValue + " is not in " + domainText + ".", "#" + xValue + "# is not in the domain of #" + cFuncTxt.str + "#.");
                        }
                    }
                }
                if (undefinedStep.Count > 1)
                {
                    retStr.Add(undefinedStep);
                }
                retStr.merge(new EquationSystemOper(undefinedEvalStr, probInfo).EvaluateFuncs(), "Solve.");
            }
            if (points == "")
            {
                retStr.add("No critical points found", "Since there are no values of #" + cFuncTxt.Var + "# where the derivative of the function is #0# or undefined, there are no critical points.");
            }
            else
            {
                retStr.add(points.TrimEnd(','), "The critical points of a function are where the value of #" + cFuncTxt.Var + "# makes the derivative #0#" + (hasUndefinedPoints ? " or undefined." : "."));
            }
        }
        else
        {
            // A function without the variable has a zero derivative and no critical points.
            retStr.add("Can't find critical points.", "The derivative of #" + cFuncTxt.str + "# is 0, so there are no critical points.");
            retStr.graphInput = cFuncTxt.str;
            if (!graphOnly)
            {
                return retStr;
            }
        }
        if (period != "")
        {
            retStr.add(points, "The critical points are where #n# is an integer number.");
        }
        var graphHolder = new StepHolder();
        string graphPoints = "";
        string periodicGraph = "";
        if (points.Contains("n"))
        {
            // For graphing, "`" is replaced by a decimal value of pi and n by 0, so only the n = 0
            // instance of each periodic point is plotted.
            periodicGraph = points.Replace("`", "(3.14159265359)").Replace("n", "(0)").Replace("),(", ")_(");
            periodicGraph = periodicGraph.TrimEnd('_');
            graphHolder.graphInput = retStr.getGraphInput(cFuncTxt.str + "_" + periodicGraph);
            retStr.merge(graphHolder);
        }
        else if (points != "")
        {
            if (points.Contains("),("))
            {
                points = points.Replace("),(", ")?(").TrimEnd(',');
                foreach (string point in points.Split('?'))
                {
                    graphPoints = graphPoints + point + "_";
                }
                graphHolder.graphInput = retStr.getGraphInput(cFuncTxt.str + "_" + graphPoints.TrimEnd('_'));
                retStr.merge(graphHolder);
            }
            else
            {
                graphHolder.graphInput = retStr.getGraphInput(cFuncTxt.str + "_" + points);
                retStr.merge(graphHolder);
            }
        }
        else
        {
            graphHolder.graphInput = retStr.getGraphInput(cFuncTxt.str);
            retStr.merge(graphHolder);
        }
        retStr.noGraphOverride = false;
        if (graphOnly)
        {
            // graphOnly returns just the graph holder and drops the worked steps.
            return graphHolder;
        }
        return retStr;
    }

    internal StepHolder increasingDecreasingFuncs(bool returnSince = true)
    {
        var retStr = new StepHolder();
        if (new FunctionStr(cFuncTxt.str).GraphableFunction)
        {
            var derivHolder = new StepHolder();
            var firstHolder = new StepHolder();
            var lastHolder = new StepHolder();
            var middleHolder = new StepHolder();
            var funcOper = new FunctionOper(cFuncTxt.str, probInfo);
            var sortedValues = new SortedList<float, ExprStr>();
            string derivative = "";
            retStr.merge(funcOper.FindCriticalPoints(true, false));
            var criticalFunc = new FunctionStr(retStr.last);
            string criticalValues = "";
            if (criticalFunc.isEquation)
            {
                criticalValues = criticalFunc.RightSide.str;
            }
            else
            {
                foreach (EquationStr eq in new EquationSystemStr(criticalFunc.RightSide.str).getAllEq())
                {
                    // Only points with integer coordinates match this pattern and contribute just
                    // their x. Anything else appends the whole right side.
                    var pointRegex = new Regex("^\\+*\\(([-+]*[0-9]+\\,[-+]*[0-9]+)\\)");
                    if (pointRegex.IsMatch(eq.str))
                    {
                        criticalValues = criticalValues + new PointStr(eq.str).X.str + ",";
                    }
                    else
                    {
                        criticalValues = criticalValues + criticalFunc.RightSide.str + ",";
                    }
                }
            }
            criticalValues = criticalValues.TrimEnd(',');
            var derivOper = new FunctionOper(cFuncTxt.str, probInfo);
            derivHolder.merge(derivOper.Derivative(cFuncTxt.Var, 1));
            derivative = derivHolder.last;
            // Vertical asymptotes of the derivative are added as split points, since the sign can
            // change where the derivative is undefined without it being zero.
            StepHolder asymptotes = new EquationOper("y=" + derivative, probInfo, "y").verticalAsymptote();
            if (asymptotes.last != "No Vertical Asymptotes")
            {
                retStr.merge(asymptotes, "Find where the derivative is undefined by finding its vertical asymptotes.");
                if (asymptotes.last.Contains(","))
                {
                    foreach (string asymptote in asymptotes.last.Split(','))
                    {
                        criticalValues += criticalValues == "" ? new EquationStr(asymptote).RightSide.str : "," + new EquationStr(asymptote).RightSide.str;
                    }
                }
                else
                {
                    criticalValues += criticalValues == "" ? asymptotes.rightSide() : "," + asymptotes.rightSide();
                }
            }
            derivative = cFuncTxt.FuncName + "'(" + cFuncTxt.Var + ")=" + derivative;
            var derivFunc = new FunctionOper(derivative, probInfo);
            var derivEq = new EquationStr(derivative);
            string intervals = "";
            string increasing = "";
            string decreasing = "";
            // A single point of the form "(x,y)" is reduced to its x value so it can split the
            // intervals.
            if (criticalValues.StartsWith("(") && criticalValues.EndsWith(")") && criticalValues.Split(',').Length == 2)
            {
                criticalValues = new PointStr(criticalValues).X.str;
            }
            // "No ..." from the critical-point search means the whole real line is one interval,
            // tested with a single sample at 1, or at 2 if 1 divides by zero.
            if (criticalValues.Contains("No"))
            {
                retStr.add("#(-INFINITY,+INFINITY)#", "No points make the derivative #" + derivative + "# equal to #0# or undefined, the interval to check if #" + cFuncTxt + "# is increasing or decreasing is #(-INFINITY,+INFINITY)#.");
                StepHolder testHolder = derivFunc.Evaluate("1");
                string testValue = "";
                if (testHolder.divideByZero)
                {
                    testValue = "2";
                    retStr.merge(derivFunc.Evaluate("2"), "Substitute any number, such as #2#, from the interval #(-INFINITY,+INFINITY)# in the derivative #" + derivative + "# to check if the result is negative or positive. If the result is negative, the graph is decreasing on the interval #(-INFINITY,+INFINITY)#. If the result is positive, the graph is increasing on the interval #(-INFINITY,+INFINITY)#.");
                }
                else
                {
                    testValue = "1";
                    retStr.merge(derivFunc.Evaluate("1"), "Substitute any number, such as #1#, from the interval #(-INFINITY,+INFINITY)# in the derivative #" + derivative + "# to check if the result is negative or positive. If the result is negative, the graph is decreasing on the interval #(-INFINITY,+INFINITY)#. If the result is positive, the graph is increasing on the interval #(-INFINITY,+INFINITY)#.");
                }
                var resultFunc = new FunctionStr(retStr.last);
                if (!resultFunc.RightSide.str.Contains("-"))
                {
                    retStr.add("Increasing on (-INFINITY,+INFINITY)" + (returnSince ? " since " + derivEq.RightSide.str + " > 0" : ""), "The result of substituting #" + testValue + "# into #" + derivative + "# is #" + retStr.last + "#, which is positive, so the graph is increasing on the interval #(-INFINITY,+INFINITY)#.");
                    var alwaysStep = new ProbStep();
                    alwaysStep.Add(new Explanation("Increasing over the interval {0} means that the function is always increasing.", "(-INFINITY,+INFINITY)"));
                    alwaysStep.Add(new Explanation("Always Increasing"));
                    retStr.Add(alwaysStep);
                }
                else
                {
                    retStr.add("Decreasing on (-INFINITY,+INFINITY)", "The result of substituting #" + testValue + "# into #" + derivative + "# is #" + retStr.last + "#, which is negative, so the graph is decreasing on the interval #(-INFINITY,+INFINITY)#.");
                    var alwaysStep = new ProbStep();
                    alwaysStep.Add(new Explanation("Decreasing over the interval {0} means that the function is always decreasing.", "(-INFINITY,+INFINITY)"));
                    alwaysStep.Add(new Explanation("Always Decreasing"));
                    retStr.Add(alwaysStep);
                }
                retStr.noGraphOverride = false;
                retStr.graphInput = retStr.getGraphInput(cFuncTxt.str);
                return retStr;
            }
            if (criticalValues.Contains(","))
            {
                foreach (string criticalValue in criticalValues.Split(','))
                {
                    var expr = new ExprStr(criticalValue);
                    float key = Convert.ToSingle(expr.toDecimalStr());
                    if (!sortedValues.ContainsKey(key))
                    {
                        sortedValues.Add(key, expr);
                    }
                }
                string middleIntervals = "";
                var orderedValues = new Collection<string>();
                foreach (float key in sortedValues.Keys)
                {
                    orderedValues.Add(sortedValues[key].str);
                }
                for (int index = 0; index < orderedValues.Count - 1; index++)
                {
                    middleIntervals = middleIntervals + "(" + orderedValues[index] + ", " + orderedValues[index + 1] + ")<Z>U<z> ";
                }
                intervals = "(-INFINITY," + orderedValues[0] + ")<Z>U<z>" + middleIntervals + "(" + orderedValues[orderedValues.Count - 1] + ",+INFINITY)";
                retStr.add(intervals, "Split #(-INFINITY,INFINITY)# into separate intervals around the #" + cFuncTxt.Var + "# values that make the derivative #0# or undefined.");
                int position = 0;
                string previousKey = "";
                string previousValue = "";
                foreach (float key in sortedValues.Keys)
                {
                    string current = sortedValues[key].str;
                    if (position == 0)
                    {
                        // The leftmost interval is tested at one less than the first critical
                        // value. If the derivative is undefined there, it steps one further left.
                        string testValue = new PolyOper(key + "-1", probInfo).simplify(false).lastOrOriginal(key.ToString());
                        var compound = new CompoundExprStr(testValue);
                        if (compound.IsCompound)
                        {
                            testValue = Convert.ToString(compound.toDecimalStr());
                        }
                        firstHolder = derivFunc.Evaluate(testValue);
                        if (firstHolder.undefined)
                        {
                            testValue = new PolyOper(testValue + "-1", probInfo).simplify(false).lastOrOriginal(key.ToString());
                            compound = new CompoundExprStr(testValue);
                            if (compound.IsCompound)
                            {
                                testValue = Convert.ToString(compound.toDecimalStr());
                            }
                            firstHolder = derivFunc.Evaluate(testValue);
                        }
                        var resultFunc = new FunctionStr(firstHolder.last);
                        string result = resultFunc.RightSide.str;
                        // Sign is read from the text of the result: any "-" means negative. An
                        // imaginary result is reported separately before that test.
                        if (resultFunc.RightSide.hasImag())
                        {
                            firstHolder.add("Function is not real on (-INFINITY," + current + ") since " + derivEq.LeftSide.str + " is imaginary", "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + firstHolder.last + "#. Since this contains an imaginary number, the function does not exist on #(-INFINITY, " + current + ")#.");
                        }
                        else if (!result.Contains("-"))
                        {
                            firstHolder.add("Increasing on (-INFINITY," + current + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " > 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + firstHolder.last + "#. Since this is positive, the function is increasing on #(-INFINITY," + current + ")#.");
                            increasing = increasing + "(-INFINITY," + current + ")";
                        }
                        else
                        {
                            firstHolder.add("Decreasing on (-INFINITY," + current + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " < 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + firstHolder.last + "#. Since this is negative, the function is decreasing on #(-INFINITY," + current + ")#.");
                            decreasing = decreasing + "(-INFINITY," + current + ")";
                        }
                        firstHolder.CreateMoreSteps("Substitute a value from the interval #(-INFINITY," + current + ")# into the derivative to determine if the function is increasing or decreasing.");
                        retStr.merge(firstHolder);
                    }
                    else
                    {
                        // Interior intervals are tested at the midpoint of neighbouring keys. If
                        // that is undefined, it falls back to (key + previous) / 3, which lies in
                        // the interval only for some positive keys.
                        string testValue = new PolyOper("(" + key + "+" + previousKey + ")/2", probInfo).simplify(false).lastOrOriginal(key.ToString());
                        var compound = new CompoundExprStr(testValue);
                        if (compound.IsCompound)
                        {
                            testValue = Convert.ToString(compound.toDecimalStr());
                        }
                        middleHolder = derivFunc.Evaluate(testValue);
                        if (middleHolder.undefined)
                        {
                            testValue = new PolyOper("(" + key + "+" + previousKey + ")/3", probInfo).simplify(false).lastOrOriginal(key.ToString());
                            compound = new CompoundExprStr(testValue);
                            if (compound.IsCompound)
                            {
                                testValue = Convert.ToString(compound.toDecimalStr());
                            }
                            middleHolder = derivFunc.Evaluate(testValue);
                        }
                        var resultFunc = new FunctionStr(middleHolder.last);
                        string result = resultFunc.RightSide.str;
                        if (resultFunc.RightSide.hasImag())
                        {
                            middleHolder.add("Function is not real on (" + previousValue + "," + current + ") since " + derivEq.LeftSide.str + " is imaginary", "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + middleHolder.last + "#. Since this contains an imaginary number, the function does not exist on #(" + previousKey + "," + current + ")#.");
                        }
                        else if (!result.Contains("-"))
                        {
                            middleHolder.add("Increasing on (" + previousValue + "," + current + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " > 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + middleHolder.last + "#. Since this is positive, the function is increasing on #(" + previousKey + "," + current + ")#.");
                            increasing += increasing == "" ? "(" + previousValue + "," + current + ")" : ",(" + previousValue + "," + current + ")";
                        }
                        else
                        {
                            middleHolder.add("Decreasing on (" + previousValue + "," + current + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " < 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + middleHolder.last + "#. Since this is negative, the function is decreasing on #(" + previousKey + "," + current + ")#.");
                            decreasing += decreasing == "" ? "(" + previousValue + "," + current + ")" : ",(" + previousValue + "," + current + ")";
                        }
                        middleHolder.CreateMoreSteps("Substitute a value from the interval #(" + previousKey + "," + current + ")# into the derivative to determine if the function is increasing or decreasing.");
                        retStr.merge(middleHolder);
                    }
                    if (sortedValues.Count - 1 == position)
                    {
                        // The rightmost interval is tested at one more than the last critical
                        // value, then one further right if undefined.
                        string testValue = new PolyOper(key + "+1", probInfo).simplify(false).lastOrOriginal(key.ToString());
                        var compound = new CompoundExprStr(testValue);
                        if (compound.IsCompound)
                        {
                            testValue = Convert.ToString(compound.toDecimalStr());
                        }
                        lastHolder = derivFunc.Evaluate(testValue);
                        if (lastHolder.undefined)
                        {
                            testValue = new PolyOper(testValue + "+1", probInfo).simplify(false).lastOrOriginal(key.ToString());
                            compound = new CompoundExprStr(testValue);
                            if (compound.IsCompound)
                            {
                                testValue = Convert.ToString(compound.toDecimalStr());
                            }
                            lastHolder = derivFunc.Evaluate(testValue);
                        }
                        var resultFunc = new FunctionStr(lastHolder.last);
                        string result = resultFunc.RightSide.str;
                        if (resultFunc.RightSide.hasImag())
                        {
                            lastHolder.add("Function is not real on (" + current + ",INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " is imaginary" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + lastHolder.last + "#. Since this contains an imaginary number, the function does not exist on #(" + current + ",INFINITY)#.");
                        }
                        else if (!result.Contains("-"))
                        {
                            lastHolder.add("Increasing on (" + current + ",INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " > 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + lastHolder.last + "#. Since this is positive, the function is increasing on #(" + current + ",INFINITY)#.");
                            increasing += increasing == "" ? "(" + current + ",INFINITY)" : ",(" + current + ",INFINITY)";
                        }
                        else
                        {
                            lastHolder.add("Decreasing on (" + current + ",INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " < 0" : ""), "At #" + cFuncTxt.Var + "=" + testValue + "# the derivative is #" + lastHolder.last + "#. Since this is negative, the function is decreasing on #(" + current + ",INFINITY)#.");
                            decreasing += decreasing == "" ? "(" + current + ",INFINITY)" : ",(" + current + ",INFINITY)";
                        }
                        lastHolder.CreateMoreSteps("Substitute a value from the interval #(" + current + ", INFINITY)# into the derivative to determine if the function is increasing or decreasing.");
                        retStr.merge(lastHolder);
                    }
                    position++;
                    previousKey = key.ToString();
                    previousValue = current;
                }
            }
            else
            {
                string value = criticalValues;
                intervals = "(-INFINITY," + value + ") <Z>U<z> (" + value + ",+INFINITY)";
                retStr.add(intervals, "After finding the point that makes the derivative #" + derivative + "# equal to #0# or undefined, the interval to check where #" + cFuncTxt + "# is increasing and where it is decreasing is #" + intervals + "#.");
                string leftTest = new PolyOper(value + "-1", probInfo).simplify(false).lastOrOriginal(value + "-1");
                var leftCompound = new CompoundExprStr(leftTest);
                if (leftCompound.IsCompound)
                {
                    leftTest = Convert.ToString(leftCompound.toDecimalStr());
                }
                middleHolder = derivFunc.Evaluate(leftTest);
                if (middleHolder.undefined)
                {
                    leftTest = new PolyOper(leftTest + "-1", probInfo).simplify(false).lastOrOriginal(value);
                    leftCompound = new CompoundExprStr(leftTest);
                    if (leftCompound.IsCompound)
                    {
                        leftTest = Convert.ToString(leftCompound.toDecimalStr());
                    }
                    middleHolder = derivFunc.Evaluate(leftTest);
                }
                var leftResult = new FunctionStr(middleHolder.last);
                string leftValue = leftResult.RightSide.str;
                if (leftResult.RightSide.hasImag())
                {
                    middleHolder.add("Function is not real on (-INFINITY," + value + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " is imaginary" : ""), "At #" + cFuncTxt.Var + "=" + leftTest + "# the derivative is #" + middleHolder.last + "#. Since this contains an imaginary number, the function does not exist on #(-INFINITY," + value + ")#.");
                }
                else if (!leftValue.Contains("-"))
                {
                    middleHolder.add("Increasing on (-INFINITY," + value + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " > 0" : ""), "At #" + cFuncTxt.Var + "=" + leftTest + "# the derivative is #" + middleHolder.last + "#. Since this is positive, the function is increasing on #(-INFINITY," + value + ")#.");
                    increasing = "(-INFINITY," + value + ")";
                }
                else
                {
                    middleHolder.add("Decreasing on (-INFINITY," + value + ")" + (returnSince ? " since " + derivEq.LeftSide.str + " < 0" : ""), "At #" + cFuncTxt.Var + "=" + leftTest + "# the derivative is #" + middleHolder.last + "#. Since this is negative, the function is decreasing on #(-INFINITY," + value + ")#.");
                    decreasing = "(-INFINITY," + value + ")";
                }
                middleHolder.CreateMoreSteps("Substitute a value from the interval #(-INFINITY," + value + ")# into the derivative to determine if the function is increasing or decreasing.");
                retStr.merge(middleHolder);
                string rightTest = new PolyOper(value + "+1", probInfo).simplify(false).lastOrOriginal(value + "+1");
                var rightCompound = new CompoundExprStr(rightTest);
                if (rightCompound.IsCompound)
                {
                    rightTest = Convert.ToString(rightCompound.toDecimalStr());
                }
                lastHolder = derivFunc.Evaluate(rightTest);
                if (lastHolder.undefined)
                {
                    rightTest = new PolyOper(rightTest + "+1", probInfo).simplify(false).lastOrOriginal(value);
                    rightCompound = new CompoundExprStr(rightTest);
                    if (rightCompound.IsCompound)
                    {
                        rightTest = Convert.ToString(rightCompound.toDecimalStr());
                    }
                    lastHolder = derivFunc.Evaluate(rightTest);
                }
                var rightResult = new FunctionStr(lastHolder.last);
                string rightValue = rightResult.RightSide.str;
                if (rightResult.RightSide.hasImag())
                {
                    lastHolder.add("Function is not real on (" + value + ",INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " is imaginary" : ""), "At #" + cFuncTxt.Var + "=" + rightTest + "# the derivative is #" + lastHolder.last + "#. Since this contains an imaginary number, the function does not exist on #(" + value + ",INFINITY)#.");
                }
                else if (!rightValue.Contains("-"))
                {
                    lastHolder.add("Increasing on (" + value + ",INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " > 0" : ""), "At #" + cFuncTxt.Var + "=" + rightTest + "# the derivative is #" + lastHolder.last + "#. Since this is positive, the function is increasing on #(" + value + ",INFINITY)#.");
                    increasing = increasing + (increasing == "" ? "" : ", ") + "(" + value + ",INFINITY)";
                }
                else
                {
                    lastHolder.add("Decreasing on (" + value + ", INFINITY)" + (returnSince ? " since " + derivEq.LeftSide.str + " < 0" : ""), "At #" + cFuncTxt.Var + "=" + rightTest + "# the derivative is #" + lastHolder.last + "#. Since this is negative, the function is decreasing on #(" + value + ",INFINITY)#.");
                    decreasing = decreasing + (decreasing == "" ? "" : ", ") + "(" + value + ",INFINITY)";
                }
                lastHolder.CreateMoreSteps("Substitute a value from the interval #(" + value + ",INFINITY)# into the derivative to determine if the function is increasing or decreasing.");
                retStr.merge(lastHolder);
            }
            var listStep = new ProbStep();
            listStep.Add("List the intervals on which the function is increasing and decreasing.", true);
            decreasing = decreasing.Trim(',');
            increasing = increasing.Trim(',');
            if (increasing != "" && decreasing == "")
            {
                listStep.Add(new Explanation("Increasing on: {0}", increasing));
            }
            else if (increasing == "" && decreasing != "")
            {
                listStep.Add(new Explanation("Decreasing on: {0}", decreasing));
            }
            else if (increasing != "" && decreasing != "")
            {
                listStep.Add(new Explanation("Increasing on: {0}", increasing));
                listStep.Add(new Explanation("Decreasing on: {0}", decreasing));
            }
            retStr.Add(listStep);
            retStr.graphInput = retStr.getGraphInput(cFuncTxt.str);
            return retStr;
        }
        retStr.add("Ungraphable function", "Function #" + cFuncTxt.str + "# can't be graphed.");
        return retStr;
    }

    internal StepHolder findInflectionPoints()
    {
        var retStr = new StepHolder();
        string rightSide = cFuncTxt.RightSide.str;
        string candidates = "";
        string xValue = "";
        string intervals = "";
        var secondDerivHolder = new StepHolder();
        var midpointHolder = new StepHolder();
        var evalHolder = new StepHolder();
        var sortedValues = new SortedList<float, ExprStr>();
        var funcOper = new FunctionOper(cFuncTxt.str, probInfo);
        string domainText = funcOper.domain().last;
        secondDerivHolder.merge(funcOper.NthDerivative(2), "Find the second derivative.");
        string secondDeriv = secondDerivHolder.last;
        string secondDerivName = cFuncTxt.FuncName + "''(" + cFuncTxt.Var + ")=";
        var secondDerivOper = new FunctionOper(secondDerivName + secondDeriv, probInfo);
        retStr.merge(secondDerivHolder);
        // The second derivative is set to zero to find inflection candidates.
        string zeroEq = new FunctionStr(retStr.last).RightSide + "=0";
        var solver = new EquationOperCore(zeroEq, probInfo, cFuncTxt.Var, "");
        var solveHolder = new StepHolder();
        solveHolder.merge(solver.Solve(), "Set the second derivative equal to #0# then solve the equation #" + zeroEq + "#.");
        retStr.merge(solveHolder);
        var candidatePoints = new Collection<PointStr>();
        var pointEval = new StepHolder();
        var evalOper = new FunctionOper(cFuncTxt.str, probInfo);
        string solutions = new FunctionStr(solveHolder.last).RightSide.str;
        // Output in which every solution contains "i" is taken as no real solution.
        if (solveHolder.noSolution || (solveHolder.last.Contains("i") && solutions.Split(',').All(s => s.Contains("i"))))
        {
            retStr.add("No Inflection Points", "No values found that can make the second derivative equal to #0#, #" + zeroEq + "# so we have no inflection points in this case.");
            retStr.graphInput = retStr.getGraphInput(cFuncTxt.RightSide.str);
            return retStr;
        }
        // "Always True" means the second derivative is identically zero, such as for a straight
        // line.
        if (solveHolder.last.Contains("Always True"))
        {
            retStr.add("No Inflection Points", "There are no inflection points in a straight line, #" + cFuncTxt.str + "#.");
            retStr.graphInput = retStr.getGraphInput(cFuncTxt.RightSide.str);
            return retStr;
        }
        var candidateHolder = new StepHolder();
        foreach (string solution in solutions.Split(','))
        {
            if (!solution.Contains("i"))
            {
                if (solution.Contains("n"))
                {
                    xValue = solution.Split('\\')[0];
                }
                else
                {
                    xValue = solution;
                }
                var compound = new CompoundExprStr(xValue);
                // Only when the leading factor of the numerator or denominator holds a multi-term
                // group is x converted to a decimal, so simple fractions keep their exact form.
                if (compound.numerator.FactorCount >= 1 || compound.denominator.FactorCount >= 1)
                {
                    if (compound.numerator.getFactor(0).insideParen.numberOfTerms > 1 || compound.denominator.getFactor(0).insideParen.numberOfTerms > 1)
                    {
                        xValue = Convert.ToString(compound.toDecimalStr());
                    }
                }
                pointEval = evalOper.Evaluate(xValue);
                // Candidates where the original function is undefined are reported as outside the
                // domain.
                if (!pointEval.undefined && !pointEval.divideByZero)
                {
                    pointEval.CreateMoreSteps("Substitute #" + xValue + "# in #" + cFuncTxt.str + "# to find the value of #y#.");
                    string yValue = new EquationStr(pointEval.last).RightSide.str;
                    candidates = candidates + "(" + xValue + "," + yValue + "),";
                    string point = "(" + xValue + "," + yValue + ")";
                    candidatePoints.Add(new PointStr(point));
                    candidateHolder.merge(pointEval);
                    candidateHolder.add(point, "The point found by substituting #" + xValue + "# in #" + cFuncTxt.str + "# is #" + point + "#. This point can be an inflection point.");
                    var xExpr = new ExprStr(xValue);
                    float key = Convert.ToSingle(xExpr.toDecimalStr());
                    // Candidates are keyed by their single-precision decimal value. Two exact
                    // values that round to the same float count as one.
                    if (!sortedValues.ContainsKey(key))
                    {
                        sortedValues.Add(key, xExpr);
                    }
                }
                else
                {
                    candidateHolder.add(xValue + " is not in " + domainText + ".", "#" + xValue + "# is not in the domain of #" + cFuncTxt.str + "#. There is no inflection point at #" + xValue + "#.");
                }
            }
        }
        if (candidates == "")
        {
            retStr.merge(candidateHolder, "Find the points where the second derivative is #0#.");
            retStr.add("No Inflection Points", "No values found that can make the second derivative equal to #0#, #" + zeroEq + "# so we have no inflection points in this case.");
            retStr.graphInput = retStr.getGraphInput(cFuncTxt.RightSide.str);
            return retStr;
        }
        candidateHolder.add(candidates.TrimEnd(','), "Determine the points that could be inflection points.");
        retStr.merge(candidateHolder, "Find the points where the second derivative is #0#.");
        string middleIntervals = "";
        var orderedValues = new Collection<string>();
        foreach (float key in sortedValues.Keys)
        {
            orderedValues.Add(sortedValues[key].str);
        }
        for (int index = 0; index < orderedValues.Count - 1; index++)
        {
            middleIntervals = middleIntervals + "(" + orderedValues[index] + ", " + orderedValues[index + 1] + ")<Z>U<z>";
        }
        intervals = "(-INFINITY," + orderedValues[0] + ")<Z>U<z>" + middleIntervals + "(" + orderedValues[orderedValues.Count - 1] + ", +INFINITY)";
        retStr.add(intervals, "Split #(-INFINITY,INFINITY)# into intervals around the points that could potentially be inflection points.");
        string previousKey = "";
        string previousValue = "";
        PolyOper testOper;
        string interval;
        var keys = new Collection<float>();
        foreach (float key in sortedValues.Keys)
        {
            keys.Add(key);
        }
        var signs = new Collection<string>();
        // The loop runs keys.Count + 1 times, once per interval. The extra pass uses key = 0 as a
        // placeholder and builds the interval to the right of the last key from previousKey.
        for (int index = 0; index <= keys.Count; index++)
        {
            float key = 0;
            if (index < keys.Count)
            {
                key = keys[index];
            }
            if (index == 0)
            {
                // The test points are 0.1 outside each end. For candidates at 0 and 1, the
                // intervals are tested at -0.1, 0.5 and 1.1.
                testOper = new PolyOper(key + "-.1", probInfo);
                interval = "(-INFINITY," + sortedValues[key].str + ")";
            }
            else if (sortedValues.Count == index)
            {
                testOper = new PolyOper(previousKey + "+.1", probInfo);
                interval = "(" + previousValue + ",+INFINITY)";
            }
            else
            {
                testOper = new PolyOper("(" + key + "+" + previousKey + ")/2", probInfo);
                interval = "(" + previousValue + "," + sortedValues[key].str + ")";
            }
            midpointHolder.merge(testOper.simplify(false));
            string testValue;
            if (midpointHolder.last == "")
            {
                testValue = key.ToString();
            }
            else
            {
                testValue = midpointHolder.last;
            }
            var compound = new CompoundExprStr(testValue);
            if (compound.IsCompound)
            {
                testValue = Convert.ToString(compound.toDecimalStr());
            }
            evalHolder = new StepHolder();
            evalHolder.merge(secondDerivOper.Evaluate(testValue));
            var result = new FunctionStr(evalHolder.last);
            if (!result.RightSide.isNegative)
            {
                evalHolder.add("Increasing on " + interval + " since " + secondDerivName + ">0", "At #" + testValue + "#, the second derivative is #" + result.RightSide.str + "#. Since this is positive, the second derivative is increasing on the interval #" + interval + "#.");
                signs.Add("Increasing");
            }
            else
            {
                evalHolder.add("Decreasing on " + interval + " since " + secondDerivName + "<0", "At #" + testValue + "#, the second derivative is #" + evalHolder.last + "#. Since this is negative, the second derivative is decreasing on the interval #" + interval + "# ");
                signs.Add("Decreasing");
            }
            evalHolder.CreateMoreSteps("Substitute a value from the interval #" + interval + "# into the second derivative to determine if it is increasing or decreasing.");
            retStr.merge(evalHolder);
            previousKey = key.ToString();
            if (index < sortedValues.Count)
            {
                previousValue = sortedValues[key].str;
                // signs alternates sign, value, sign, value, ... For keys k1 and k2 it reads [s0,
                // k1, s1, k2, s2], which lets the next loop compare the signs on both sides of
                // each value by stepping 2.
                signs.Add(sortedValues[key].str);
            }
        }
        retStr.graphInput = retStr.getGraphInput(rightSide);
        var inflectionHolder = new StepHolder();
        string inflectionPoints = "";
        for (int index = 0; index < signs.Count; index += 2)
        {
            // An inflection point is reported only where the sign before a value (index) differs
            // from the sign after it (index + 2). For ["Increasing", "0", "Decreasing"], x = 0
            // qualifies.
            if (index + 2 < signs.Count && signs[index] != signs[index + 2])
            {
                inflectionHolder.add("Inflection point at x=" + signs[index + 1] + ".", "From #x<" + signs[index + 1] + "# to #x>" + signs[index + 1] + "#, the second derivative changes from " + signs[index].ToLower() + " to " + signs[index + 2].ToLower() + ". There is a valid inflection point at #x=" + signs[index + 1] + "#.");
                for (int pointIndex = 0; pointIndex < candidatePoints.Count; pointIndex++)
                {
                    // Candidate points are matched to the value by decimal comparison, because the
                    // x text in signs may be formatted differently from the stored point.
                    if (new CompoundExprStr(signs[index + 1]).toDecimal() == candidatePoints[pointIndex].X.toDecimal())
                    {
                        inflectionPoints = inflectionPoints + candidatePoints[pointIndex].Str + ",";
                        retStr.graphInput = retStr.graphInput + "_" + retStr.getGraphInput(candidatePoints[pointIndex].Str);
                    }
                }
            }
        }
        retStr.merge(inflectionHolder);
        string comment = "An inflection point is a point on a curve at which the concavity changes sign from plus to minus or from minus to plus.";
        if (inflectionPoints == "")
        {
            comment += "  There are no points on the graph that satisfy these requirements.";
        }
        else if (inflectionPoints.Contains("),("))
        {
            comment = comment + "  The inflection points in this case are #" + inflectionPoints.TrimEnd(',') + "#.";
        }
        else
        {
            comment = comment + "  The inflection point in this case is #" + inflectionPoints.TrimEnd(',') + "#.";
        }
        retStr.add(inflectionPoints == "" ? "No Inflection Points" : inflectionPoints.TrimEnd(','), comment);
        retStr.noGraphOverride = false;
        return retStr;
    }

    internal StepHolder concavityTest()
    {
        const string concavityIntro = "The second derivative measures how the rate of change of a quantity is itself changing. In this case, it is the rate of change of the slope of every tangent line on every point on a specific interval. It makes sense that if the second derivative is greater than zero, the slope rate is increasing and the graph is concave up on that interval. If the second derivative is less than zero, the slope rate is decreasing and the graph is concave down on that interval.";
        var retStr = new StepHolder();
        var secondDerivHolder = new StepHolder();
        var inflectionOper = new FunctionOper(cFuncTxt.str, probInfo);
        retStr.merge(inflectionOper.findInflectionPoints());
        var derivOper = new FunctionOper(cFuncTxt.str, probInfo);
        secondDerivHolder.merge(derivOper.NthDerivative(2));
        secondDerivHolder.CreateMoreSteps("Find the second derivative of #" + cFuncTxt + "#.");
        string secondDeriv = secondDerivHolder.last;
        string secondDerivName = cFuncTxt.FuncName + "''(" + cFuncTxt.Var + ")";
        var secondDerivEq = new EquationStr(secondDerivName + "=" + secondDeriv);
        string secondDerivValue = secondDerivEq.RightSide.replaceFrontPlus();
        var secondDerivOper = new FunctionOper(secondDerivEq.str, probInfo);
        // With no inflection points, concavity is decided once from the second derivative's text:
        // zero is inconclusive and a leading minus means concave down.
        if (retStr.last.Contains("No Inflection Points"))
        {
            string interval = "(-INFINITY, +INFINITY)";
            retStr.add(interval, "There are no inflection points and the interval to test the concavity on is #" + interval + "#.");
            if (secondDerivValue == "0")
            {
                retStr.add("The concavity test failed", concavityIntro + " In this case the second derivative #" + secondDerivName + "# is zero and the second derivative says nothing about the point x, but that x is possibly an inflection point.");
            }
            else if (secondDerivValue.Contains("-"))
            {
                retStr.add("The graph is concave down", concavityIntro + " In this case the second derivative #" + secondDerivName + "# is negative and the graph is concave down.");
            }
            else
            {
                retStr.add("The graph is concave up", concavityIntro + " In this case the second derivative #" + secondDerivName + "# is positive and the graph is concave up.");
            }
        }
        else
        {
            var points = new Collection<PointStr>();
            // The inflection points are split at "),(" into separate points.
            foreach (string point in retStr.last.Replace("),(", ")?(").Split('?'))
            {
                points.Add(new PointStr(point));
            }
            var sortedValues = new SortedList<float, ExprStr>();
            foreach (PointStr point in points)
            {
                var xExpr = new ExprStr(point.X.str);
                float key = Convert.ToSingle(xExpr.toDecimalStr());
                // SortedList.Add throws on a duplicate key, so two inflection points with the same
                // float x would fail here.
                sortedValues.Add(key, xExpr);
            }
            string previousKey = "";
            string previousValue = "";
            string interval = "";
            var summary = new ProbStep();
            summary.Add(new Explanation(concavityIntro + " If the second derivative is zero, the second derivative says nothing about the point x, but that x is possibly an inflection point."));
            var evalHolder = new StepHolder();
            var midpointHolder = new StepHolder();
            PolyOper testOper;
            var keys = new Collection<float>();
            foreach (float key in sortedValues.Keys)
            {
                keys.Add(key);
            }
            for (int index = 0; index <= keys.Count; index++)
            {
                float key = 0;
                if (index < keys.Count)
                {
                    key = keys[index];
                }
                if (index == 0)
                {
                    // Intervals are tested one unit outside each end and at midpoints between
                    // neighbouring points.
                    testOper = new PolyOper(key + "-1", probInfo);
                    interval = "(-INFINITY," + sortedValues[key].str + ")";
                }
                else if (sortedValues.Count == index)
                {
                    testOper = new PolyOper(previousKey + "+1", probInfo);
                    interval = "(" + previousValue + ",+INFINITY)";
                }
                else
                {
                    testOper = new PolyOper("(" + key + "+" + previousKey + ")/2", probInfo);
                    interval = "(" + previousValue + "," + sortedValues[key].str + ")";
                }
                midpointHolder.merge(testOper.simplify(false));
                string testValue = "";
                if (midpointHolder.last == "")
                {
                    testValue = key.ToString();
                }
                else
                {
                    testValue = midpointHolder.last;
                }
                var compound = new CompoundExprStr(testValue);
                if (compound.IsCompound)
                {
                    testValue = Convert.ToString(compound.toDecimalStr());
                }
                evalHolder = new StepHolder();
                evalHolder.merge(secondDerivOper.Evaluate(testValue));
                evalHolder.CreateMoreSteps("Substitute any number such as, #" + testValue + "# from the interval #" + interval + "# in the second derivative #" + secondDeriv + "# to check if the result is negative or positive. If the result is negative, the second derivative (the rate of change of the slope) is decreasing, which means that the graph is concave down on the interval #" + interval + "#. If the result is positive, the second derivative (the rate of the slope) is increasing, which means that the graph is concave up on the interval #" + interval + "#.");
                retStr.merge(evalHolder);
                var result = new FunctionStr(evalHolder.last);
                if (!result.RightSide.str.Contains("-"))
                {
                    retStr.add("Concave up on " + interval + " since " + secondDerivName + ">0", "The result of substituting #" + testValue + "# in #" + secondDeriv + "# is #" + evalHolder.last + "#, which is positive, so the graph is concave up on the interval #" + interval + "#.");
                    summary.Add(new Explanation("Concave up on {0} since {1}", interval, secondDerivName + ">0"));
                }
                else
                {
                    retStr.add("Concave down on " + interval + " since " + secondDerivName + "<0", "The result of substituting #" + testValue + "# in #" + secondDeriv + "# is #" + evalHolder.last + "#, which is negative, so the graph is concave down on the interval #" + interval + "#.");
                    summary.Add(new Explanation("Concave down on {0} since {1}", interval, secondDerivName + "<0"));
                }
                previousKey = key.ToString();
                if (index < sortedValues.Count)
                {
                    previousValue = sortedValues[key].str;
                }
            }
            string middleIntervals = "";
            var orderedValues = new Collection<string>();
            foreach (float key in sortedValues.Keys)
            {
                orderedValues.Add(sortedValues[key].str);
            }
            for (int index = 0; index < orderedValues.Count - 1; index++)
            {
                middleIntervals = middleIntervals + "(" + orderedValues[index] + ", " + orderedValues[index + 1] + ")<Z>U<z>";
            }
            string allIntervals = "(-INFINITY," + orderedValues[0] + ")<Z>U<z>" + middleIntervals + "(" + orderedValues[orderedValues.Count - 1] + ", +INFINITY)";
            retStr.add(allIntervals, "The intervals next to the inflection points are #" + allIntervals + "#.");
            retStr.Add(summary);
        }
        retStr.noGraphOverride = false;
        return retStr;
    }

    internal StepHolder meanValueTheorem(ExprStr low, ExprStr high)
    {
        var retStr = new StepHolder();
        var theorem = new ProbStep();
        theorem.Add(new Explanation("If {0} is continuous on the interval {1} and differentiable on {2}, then at least one real number {3} exists in the interval {4} such that {5}. The mean value theorem expresses the relationship between the slope of the tangent to the curve at {6} and the slope of the line through the points {7} and {8}.", "f", "[a,b]", "(a,b)", "c", "(a,b)", "f'(c)=(f(b)-f(a))/(b-a)", "x=c", "(a,f(a))", "(b,f(b))"));
        theorem.Add(new Explanation("If {0} continuous on {1}", "f(x)", "[a,b]"));
        theorem.Add(new Explanation("and if {0} differentiable on {1}", "f(x)", "(a,b)"));
        theorem.Add(new Explanation("then there exists at least one point, {0} in {1}: {2}", "c", "[a,b]", "f'(c)=(f(b)-f(a))/(b-a)"));
        retStr.Add(theorem);
        string funcStr = cFuncTxt.str;
        string lowStr = low.str;
        string highStr = high.str;
        string variable = "x";
        string closedInterval = "[" + lowStr + "," + highStr + "]";
        string openInterval = "(" + lowStr + ", " + highStr + ")";
        string funcName = new EquationStr(funcStr).LeftSide.str;
        StepHolder continuous = CheckContinuousOverAnInterval(closedInterval, lowStr, highStr);
        continuous.CreateMoreSteps("Check if #" + cFuncTxt.str + "# is continuous.");
        StepHolder differentiable = checkDifferentiableOverAnInterval(openInterval, lowStr, highStr);
        retStr.merge(continuous);
        // Each hypothesis check short-circuits: a failed continuity or differentiability check
        // returns before any solving.
        if (continuous.last.Contains("not"))
        {
            return retStr;
        }
        retStr.merge(differentiable);
        if (differentiable.last.Contains("not"))
        {
            return retStr;
        }
        var derivHolder = new StepHolder();
        // A leading-plus form "+f(+x)" is normalised so the derivative step sees a plain f(x).
        var derivOper = new FunctionOper(funcStr.Replace("+f(+x)", "f(x)"), probInfo);
        derivHolder.merge(derivOper.Derivative(variable, 1));
        string derivative = new EquationStr(derivHolder.last).RightSide.str;
        retStr.add(funcName + " is continuous on " + closedInterval + " and differentiable on " + openInterval + ".", "#" + funcName + "# satisfies the two conditions for the mean value theorem. It is continuous on #" + closedInterval + "# and differentiable on #" + openInterval + "#.");
        var funcOper = new FunctionOper(funcStr, probInfo);
        var lowHolder = new StepHolder();
        lowHolder.merge(funcOper.Evaluate(lowStr));
        lowHolder.CreateMoreSteps("Evaluate #f(a)# from the interval #" + closedInterval + "#.");
        retStr.merge(lowHolder);
        string lowValue = new EquationStr(lowHolder.last).RightSide.replaceFrontPlus();
        var highHolder = new StepHolder();
        highHolder.merge(funcOper.Evaluate(highStr));
        highHolder.CreateMoreSteps("Evaluate #f(b)# from the interval #" + closedInterval + "#.");
        retStr.merge(highHolder);
        string highValue = new EquationStr(highHolder.last).RightSide.replaceFrontPlus();
        // The mean value theorem condition is f'(x) = (f(b) - f(a)) / (b - a). For x^2 on [0,2]:
        // (4 - 0) / 2 = 2, so 2x = 2 and x = 1.
        var solver = new EquationOperCore(derivative + "=((" + highValue + ")-(" + lowValue + "))/((" + highStr + ")-(" + lowStr + "))", probInfo, variable, "");
        var solveHolder = new StepHolder();
        solveHolder.merge(solver.Solve());
        var explanation = new Explanation("Solve {0} for {1}. {2}.",
            new Equality(SolverParser.MakeNode(derivative),
                new Fraction(
                    new Addition(new FunctionLiteral(new Variable("f", null, null, null), new Variable("b", null, null, null), 0, null, null), new FunctionLiteral(new Variable("f", null, null, null), new Variable("a", null, null, null), 0, null, null).Negate(), true, false, false, null, null),
                    new Addition(new Variable("b", null, null, null), new Variable("a", null, null, null).Negate(), true, false, false, null, null),
                    false, false, null, null),
                null, null),
            new Variable(variable, null, null, null),
            new Equality(SolverParser.MakeNode(derivative),
                new Fraction(
                    new Addition(new FunctionLiteral(new Variable("f", null, null, null), SolverParser.MakeNode(highStr), 0, null, null), new FunctionLiteral(new Variable("f", null, null, null), SolverParser.MakeNode(lowStr), 0, null, null).Negate(), true, false, false, null, null),
                    new Addition(SolverParser.MakeNode(highStr), SolverParser.MakeNode(lowStr).Negate(), true, false, false, null, null),
                    false, false, null, null),
                null, null));
        solveHolder.CreateMoreSteps(explanation);
        retStr.merge(solveHolder);
        if (solveHolder.noSolution || solveHolder.last.Contains("i"))
        {
            retStr.add("No " + variable + " value found where the tangent line at " + variable + " is parallel to the line that passes through the end points a=" + lowStr + "# and b=" + highStr + "#", "There are no solution, so there is no #x# value where the tangent line is parallel to the line that passes through the end points #a=" + lowStr + "# and #b=" + highStr + "#.");
        }
        else if (solveHolder.last == "Always True")
        {
            retStr.add("There is a tangent line at every x on the curve, which is parallel to the line that passes through the end points a=" + lowStr + "# and b=" + highStr + "#", "The graph is a straight line. There is a tangent line at every #x# on the curve, which is parallel to the line that passes through the end points #a=" + lowStr + "# and #b=" + highStr + "#.");
        }
        else
        {
            string[] solutions = new EquationStr(retStr.last).RightSide.str.Split(',');
            string tangentLines = "";
            string secantLine = "(" + lowStr + "," + lowValue + ")-(" + highStr + "," + highValue + ")";
            foreach (string solution in solutions)
            {
                retStr.add("There is a tangent line at x=" + solution + " parallel to the line that passes through the end points a=" + lowStr + "# and b=" + highStr + "#", "There is a tangent line found at #x=" + solution + "# parallel to the line that passes through the end points #a=" + lowStr + "# and #b=" + highStr + "#.");
                var slopeHolder = new StepHolder();
                slopeHolder.merge(new PolyOper("((" + highValue + ")-(" + lowValue + "))/((" + highStr + ")-(" + lowStr + "))", probInfo).simplify(false));
                string slope = slopeHolder.last;
                var evalOper = new FunctionOper(funcStr, probInfo);
                var pointHolder = new StepHolder();
                pointHolder.merge(evalOper.Evaluate(solution));
                string yDecimal = new ExprStr(new EquationStr(pointHolder.last).RightSide.replaceFrontPlus()).toDecimalStr();
                string xDecimal = new ExprStr(solution).toDecimalStr();
                // Each tangent line is written in point-slope form through the decimal point. Its
                // slope equals the secant slope, which is why it is drawn alongside the secant.
                tangentLines += "(y-(" + yDecimal + "))=" + slope + "(x-(" + xDecimal + "))" + "_";
            }
            tangentLines = tangentLines.TrimEnd('_');
            retStr.graphInput = retStr.getGraphInput(funcStr.Replace("+f(+x)", "f(x)") + "_" + secantLine + "_" + tangentLines);
        }
        return retStr;
    }

    public StepHolder derivativeAverageValue(ExprStr low, ExprStr high)
    {
        var retStr = new StepHolder();
        StepHolder derivHolder = new FunctionOper(cFuncTxt.str, probInfo).NthDerivative(1);
        derivHolder.CreateMoreSteps("Finding the derivative of #" + cFuncTxt.str + "#.");
        retStr.merge(derivHolder);
        retStr.merge(new FunctionOper(cFuncTxt.FuncName + "'(" + cFuncTxt.Var + ")=" + derivHolder.last, probInfo).average(low, high));
        retStr.noGraphOverride = false;
        // The derivative's label is renamed f(x) so the grapher plots the derivative itself.
        retStr.graphInput = derivHolder.last.Replace("f'(x)", "f(x)");
        return retStr;
    }

    public StepHolder CheckContinuousOverAnInterval(string interval, string lowBoundary, string hiBoundary)
    {
        var retStr = new StepHolder();
        string funcName = new EquationStr(cFuncTxt.str).LeftSide.str;
        StepHolder domainHolder = new FunctionOper(cFuncTxt.str, probInfo).domain();
        domainHolder.CreateMoreSteps("To find whether the function is continuous on #" + interval + "# or not, find the domain of #" + cFuncTxt.str + "#.");
        retStr.merge(domainHolder);
        var domainEq = new EquationStr(domainHolder.GetDomainFromSet());
        string[] excludedValues = domainEq.RightSide.str.Split(',');
        double lowValue = Convert.ToDouble(new CompoundExprStr(lowBoundary).toDecimalStr());
        double highValue = Convert.ToDouble(new CompoundExprStr(hiBoundary).toDecimalStr());
        bool notContinuous = false;
        string badValue = "";
        double value;
        foreach (string excluded in excludedValues)
        {
            // Entries with a letter followed by "ER" are all-real-numbers markers, not numbers.
            // They map to a sentinel outside any ordinary interval.
            if (!Regex.IsMatch(excluded, "[a-zA-Z]ER"))
            {
                value = Convert.ToDouble(new CompoundExprStr(excluded).toDecimalStr());
            }
            else
            {
                value = 999999999;
            }
            // The bracket style decides which endpoints count: both for [a,b], none for (a,b),
            // only b for (a,b], only a for [a,b). Tests for containing "[" and "]" run first.
            if (interval.Contains("[") && interval.Contains("]"))
            {
                // Endpoint equality uses Numeric.Equals so decimal forms such as 0.3333 and 1/3
                // are compared with tolerance rather than exactly.
                if (value > lowValue && value < highValue || (Solver.General.Numeric.Equals(value, lowValue) || Solver.General.Numeric.Equals(value, highValue)))
                {
                    notContinuous = true;
                    badValue = excluded;
                }
            }
            else if (interval.Contains("(") && interval.Contains(")"))
            {
                if (value > lowValue && value < highValue)
                {
                    notContinuous = true;
                    badValue = excluded;
                }
            }
            else if (interval.Contains("(") && interval.Contains("]"))
            {
                if (value > lowValue && value < highValue || Solver.General.Numeric.Equals(value, highValue))
                {
                    notContinuous = true;
                    badValue = excluded;
                }
            }
            else if (interval.Contains("[") && interval.Contains(")"))
            {
                if (value > lowValue && value < highValue || Solver.General.Numeric.Equals(value, lowValue))
                {
                    notContinuous = true;
                    badValue = excluded;
                }
            }
        }
        if (!notContinuous)
        {
            retStr.add("The function is continuous.", "#" + funcName + "# is continuous on #" + interval + "#.");
        }
        else
        {
            retStr.add("The function is not continuous.", "#" + funcName + "# is not continuous on #" + interval + "# because #" + badValue + "# is not in the domain of #" + cFuncTxt.str + "#.");
        }
        retStr.noGraphOverride = false;
        retStr.graphInput = cFuncTxt.str;
        return retStr;
    }

    public StepHolder checkDifferentiableOverAnInterval(string interval, string lowBoundary, string hiBoundary)
    {
        return checkDifferentiableOverAnInterval(interval, lowBoundary, hiBoundary, "");
    }

    public StepHolder checkDifferentiableOverAnInterval(string interval, string lowBoundary, string hiBoundary, string derivative)
    {
        var retStr = new StepHolder();
        string derivativeStr = "";
        if (derivative == "")
        {
            StepHolder derivHolder = new FunctionOper(cFuncTxt.str, probInfo).NthDerivative(1);
            retStr.merge(derivHolder, "Find the derivative.");
            derivativeStr = derivHolder.last;
        }
        else
        {
            derivativeStr = derivative;
        }
        StepHolder continuous = new FunctionOper(cFuncTxt.FuncName + "'(" + cFuncTxt.Var + ")=" + derivativeStr, probInfo).CheckContinuousOverAnInterval(interval, lowBoundary, hiBoundary);
        retStr.merge(continuous, "Find if the derivative is continuous on #" + interval + "#.");
        // Differentiability is judged only by continuity of the derivative on the interval; any
        // result text containing "not" counts as a failure.
        if (!continuous.last.Contains("not"))
        {
            retStr.add("The function is differentiable.", "The function is differentiable on #" + interval + "# because the derivative is continuous on #" + interval + "#.");
        }
        else
        {
            retStr.add("The function is not differentiable.", "The function is not differentiable on #" + interval + "# because the derivative #" + derivativeStr + "# is not continuous on #" + interval + "#.");
        }
        retStr.noGraphOverride = false;
        retStr.graphInput = cFuncTxt.str;
        return retStr;
    }

    public StepHolder arcLength(string interval, string lowBoundary, string hiBoundary)
    {
        var retStr = new StepHolder();
        interval = "[" + lowBoundary + "," + hiBoundary + "]";
        StepHolder continuous = CheckContinuousOverAnInterval(interval, lowBoundary, hiBoundary);
        continuous.CreateMoreSteps("Check if #" + cFuncTxt.str + "# is continuous.");
        // Differentiability is checked on the closed interval here, unlike the open interval used
        // by the mean value theorem.
        StepHolder differentiable = checkDifferentiableOverAnInterval(interval, lowBoundary, hiBoundary);
        differentiable.CreateMoreSteps("Check if #" + cFuncTxt.str + "# is differentiable.");
        retStr.merge(continuous);
        if (continuous.last.Contains("not"))
        {
            return retStr;
        }
        retStr.merge(differentiable);
        if (differentiable.last.Contains("not"))
        {
            return retStr;
        }
        retStr.add("The function and its derivative are continuous on the closed interval " + interval + ".", "For arc length to be guaranteed, the function and its derivative must both be continuous on the closed interval #" + interval + "#.");
        StepHolder derivHolder = Derivative("x", 1);
        derivHolder.CreateMoreSteps("find the derivative of #" + cFuncTxt.str + "#.");
        retStr.merge(derivHolder);
        // Arc length is the integral of sqrt(1 + f'(x)^2) over [a,b]. The "~;2;...~" text is the
        // square-root form.
        string arcIntegral = "<A>integral," + lowBoundary + "," + hiBoundary + ",~;2;1+(" + derivHolder.last.Replace("f'(x)=", "") + ")^2^~,x<a>";
        var newProbStep = new ProbStep();
        newProbStep.Add(new Explanation("To find the arc length of a function, use the formula {0}.", "L=<A>integral,a,b,~;2;1+[f'(x)]^2^~,x<a>"));
        newProbStep.Add(new Explanation("{0}", arcIntegral));
        retStr.Add(newProbStep);
        string integrand = new PolyOper("~;2;(1+(" + derivHolder.last.Replace("f'(x)=", "") + ")^+2^)~", probInfo).simplify(false).last;
        var integralOper = new IntegralOper("<A>+integral," + lowBoundary + "," + hiBoundary + "," + integrand + ",x<a>", probInfo, false);
        StepHolder integralHolder = integralOper.Evaluate();
        integralHolder.CreateMoreSteps("Evaluate the integral.");
        retStr.merge(integralHolder);
        return retStr;
    }

    public StepHolder findDerivativeUsingLimitDefinition()
    {
        var retStr = new StepHolder();
        string v = cFuncTxt.Var;
        retStr.merge(new PolyOper(cFuncTxt.RightSide.str, probInfo).FindDerivativeUsingLimitDefinition(v));
        return retStr;
    }

    public StepHolder findTanUsingLimitDef()
    {   
        var retStr = new StepHolder();
        var vpi = new StepHolder();
        vpi.merge(isPointOnTheGraph());
        vpi.CreateMoreSteps("Checking if the given point on the graph of the given function.");
        retStr.merge(vpi);
        if (retStr.last.Contains("not") == false)
        {
            var evq = new EquationOper(cFuncTxt.str, probInfo, "", cFuncTxt.str);
            var pro = evq.FindTanUsingLimitDef();
            retStr.merge(pro);
        }
        return retStr;
    }

   

    public StepHolder evalFuncGivingFuncEvalAndSlope()
    {
        var retList = new StepHolder();
        var expl = new EquationSystemStr(cFuncTxt.str);
        string funcStr = "", mStr = "", ptStr = "";
        foreach (var eq in expl.getAllEq())
        {
            // Plus signs are stripped so f(2)=5, m=3 and f(4) are recognised by shape.
            var splEq = new EquationStr(eq.str.Replace("+", ""));
            if (splEq.isFuncEval)
            {
                funcStr = splEq.str;
            }
            else if (splEq.LeftSide.replaceFrontPlus() == "m" && splEq.RightSide.variableCount == 0)
            {
                mStr = splEq.str;
            }
            else if (new EquationStr( splEq.str+"=1").isFuncEval)
            {
                ptStr = splEq.str ;
            }

        }

        var f = new FunctionStr(funcStr);
        string funcName = f.FuncName;
        string newXVal = f.RightSide.replaceFrontPlus();
        // The x value is the argument inside the function call on the left. From f(2)=5 the point
        // is (2,5).
        string preValueX = Convert.ToString(f.LeftSide.replaceFrontPlus().Replace(funcName + "(", "").Replace(")", ""));
        string eqPtNew = "(" + preValueX + "," + newXVal + ")";
        retList.add(eqPtNew, "Using #" + funcStr + "#, #y=" + newXVal + "# when #x=" + preValueX + "#, which means that #" + eqPtNew + "# is a point on the graph of #" + funcName + "#.");
        string fullStr = eqPtNew + "_" + mStr;
        StepHolder plus = new StepHolder();
        plus.merge(new EquationPointOper(fullStr, probInfo).SlopeInterceptFormUsing_OneEq_OnePoint());
        plus.CreateMoreSteps("The function #" + funcName + "# is the linear equation given by the point #" + eqPtNew + "# and slope #" + mStr + "#. In this case the graph equation is #" + plus.last + "#.");
        retList.startPoly = funcName + "(x)=";
        retList.merge(plus);

        string graphInput0 = plus.last.Replace("y=", funcName + "(x)=");
        StepHolder funcEvalResult = new StepHolder();
        var funcEvalStr = graphInput0;
        var funcToEval = new FunctionOper(funcEvalStr, probInfo);
        var valueToBeEvaluated = ptStr.Replace(funcName + "(", "").Replace(")", "");
        funcEvalResult.merge(funcToEval.Evaluate(valueToBeEvaluated));
        funcEvalResult.CreateMoreSteps("Use #" + graphInput0 + "# to evaluate #" + ptStr + "#. In this case #" + funcEvalResult.last + "#.");

        retList.startPoly = "";
        retList.merge(funcEvalResult);
        retList.noGraphOverride = false;
        return retList;
    }

    public StepHolder absoluteValueToPieceWise()
    {
        var retStr = new StepHolder();
        var toCovert = new Solver.AbsoluteValue.AbsSimplePolyOper(cFuncTxt.RightSide.replaceFrontPlus(), probInfo);
        retStr.startPoly = cFuncTxt.LeftSide.str + "=";
        retStr.merge(toCovert.AbsoluteValueToPieceWise());
        return retStr;
    }

    public StepHolder findDomainAndRange()
    {
        var retStr = new StepHolder();
        retStr.merge(domain());
        // Set delimiters are flattened into comma lists for display.
        string firstAnswer = retStr.last.Replace("<N>", ", ").Replace("<n>", "");
        retStr.merge(range());
        string secondAnswer = retStr.last.Replace("Range", "").Replace("<N>", ", ").Replace("<n>", "").Replace(":", "").Replace("  ", " ");
        var newProbStep = new ProbStep();
        newProbStep.Add(new Explanation("Determine the domain and range."));
        newProbStep.Add(new Explanation("Domain: {0}", firstAnswer));
        newProbStep.Add(new Explanation("Range: {0}", secondAnswer));
        retStr.Add(newProbStep);
        return retStr;
    }

    public StepHolder findSymmetry()
    {
        var retStr = new StepHolder();
        var holdIsOdd = new StepHolder();
        var holdIsEven = new StepHolder();
        string isItOdd = "";
        string isItEven = "";
        var newProbStep = new ProbStep();
        newProbStep.Add(new Explanation("Determine if the function is odd, even, or neither in order to find the symmetry."));
        newProbStep.Add(new Explanation("1. If odd, the function is symmetric about the origin."));
        newProbStep.Add(new Explanation("2. If even, the function is symmetric about the y-axis."));
        retStr.Add(newProbStep);

        holdIsOdd.merge(IsOdd());
        holdIsOdd.CreateMoreSteps("Check if the function is odd. In other words, f(-x)=-f(x).");
        retStr.merge(holdIsOdd);
        // Symmetry is decided from the result text: "is odd" means origin symmetry and "is even"
        // means y-axis symmetry.
        if (holdIsOdd.last.Contains("is odd"))
        {
            retStr.add("Origin Symmetry", "Since the function is odd, it is symmetric about the origin.");
            isItOdd = "yes";
        }
        else
        {
            retStr.add("No origin symmetry", "Since the function is not odd, it is not symmetric about the origin.");
            isItOdd = "no";
        }

        holdIsEven.merge(IsEven());
        holdIsEven.CreateMoreSteps("Check if the function is even. In other words, f(-x)=f(x).");
        retStr.merge(holdIsEven);

        if (holdIsEven.last.Contains("is even"))
        {
            var newProbStep2 = new ProbStep();
            newProbStep2.Add(new Explanation("Since the function is even, it is symmetric about the y-axis."));
            newProbStep2.Add(new Explanation("Y-axis symmetry"));
            retStr.Add(newProbStep2);
            isItEven = "yes";
        }
        else
        {
            var newProbStep2 = new ProbStep();
            newProbStep2.Add(new Explanation("Since the function is not even, it is not symmetric about the y-axis."));
            newProbStep2.Add(new Explanation("No y-axis symmetry"));
            retStr.Add(newProbStep2);
            isItEven = "no";
        }

        if (isItEven == "yes" && isItOdd == "no")
        {
            var newProbStep2 = new ProbStep();
            newProbStep2.Add(new Explanation("Determine the symmetry of the function."));
            newProbStep2.Add(new Explanation("Y-axis symmetry"));
            retStr.Add(newProbStep2);
        }
        else if (isItOdd == "yes" && isItEven == "no")
        {
            retStr.add("Origin symmetry", "Determine the symmetry of the function.");
        }
        else if (isItEven == "no" && isItOdd == "no")
        {
            var newProbStep2 = new ProbStep();
            newProbStep2.Add(new Explanation("Since the function is neither odd nor even, there is no origin / y-axis symmetry."));
            newProbStep2.Add(new Explanation("Function is not symmetric"));
            retStr.Add(newProbStep2);
        }
        retStr.graphInput = cFuncTxt.str;
        return retStr;
    }

    public StepHolder isPointOnTheGraph()
    {
        var retStr = new StepHolder();
        var expl = new EquationSystemStr(cFuncTxt.str);
        string xStr = "";
        string yStr = "";
        FunctionStr funcMaybe = new FunctionStr("");
        string pt = "";
        foreach (var str1 in expl.getAllEq())
        {
            if (str1.isFunction())
            {
                funcMaybe = new FunctionStr(str1.str);
            }
            else
            {
                pt = str1.str;
            }
            // Separate "x=" and "y=" equations form the point when no point literal was given.
            if (str1.str.StartsWith("x="))
            {
                xStr = str1.RightSide.str;
            }
            else if (str1.str.StartsWith("y="))
            {
                yStr = str1.RightSide.str;
            }
        }
        var pStr = new PointStr("");
        if (new EquationStr(pt).isEquation == false)
        {
            pStr = new PointStr(pt);
        }
        else
        {
            pStr = new PointStr("(" + xStr + "," + yStr + ")");
        }
        retStr.merge(new FunctionOper(funcMaybe.str, probInfo).Evaluate(pStr.X.str));
        retStr.CreateMoreSteps("Evaluate the function #" + funcMaybe.str + "# when #x=" + pStr.X.str +
                               "#. If the value for #" + pStr.X.str + "# comes up to #" + pStr.Y.str + "# then the point #" + pStr.Str + "# is on the graph. Otherwise the point is not on the graph.");
        string minLeet = retStr.last;
        string evalEquals = new EquationStr(retStr.last).RightSide.replaceFrontPlus();
        string evalPoint = pStr.Y.replaceFrontPlus();

        // The point is on the graph when the evaluated text equals the y text after leading plus
        // signs are removed. The comparison is on text, not numeric value.
        if (evalEquals == evalPoint)
        {
            retStr.add(pStr.Str + " is on the graph of " + funcMaybe.FuncName, "The point #" + pStr.Str + "# is on the graph because #" + minLeet +
                                                                               "#, which is the #y# value of the given point #" + pStr.Str + "#.");
        }
        else
        {
            retStr.add(pStr.Str + " is not on the graph of " + funcMaybe.FuncName, "The point #" + pStr.Str + "# is not on the graph because #" + minLeet +
                                                                                   "#, which is not the #y# value of the given point #" + pStr.Str + "#.");
        }
        return retStr;
    }

    public StepHolder LinearizationAtATangentLineAndNormalLine(bool normalLine, bool linearization, string initialStr)
    {
        var retStr = new StepHolder();
        StepHolder holdEval = new StepHolder();
        FunctionStr funcMaybe = new FunctionStr("");
        string evalEquals = "";
        string xVal = "";
        int num = 0;
        string deri = "";
        string perpSlope;
        string pointCheck = "";
        string evalCheck = "";
        string derVal = "";
        bool isSlopeUndefined = false;
        var expl = new EquationSystemStr(cFuncTxt.str);
        foreach (var strP in expl.getAllEq())
        {
            if (strP.isEquation || strP.isFunction())
            {
                num++;
            }

            // An equation "v=" on the variable gives the x value, "y=" gives the y value, and a
            // point literal gives both.
            if (strP.str.Contains(strP.getVarNoConstants(0) + "=") && !strP.str.StartsWith("y="))
            {
                xVal = strP.RightSide.str;
            }
            else if (strP.str.StartsWith("y="))
            {
                evalEquals = strP.RightSide.str;
            }
            else if (strP.isEquation == false)
            {
                if (new PointStr(strP.str).Point != "")
                {
                    xVal = new PointStr(strP.str).X.str;
                    evalEquals = new PointStr(strP.str).Y.str;
                }
            }
            else if (strP.isFunction())
            {
                funcMaybe = new FunctionStr(strP.str);
            }
        }
        if (evalEquals != "")
        {
            pointCheck = isPointOnTheGraph().last;
        }
        else
        {
            evalCheck = new PolyOper(funcMaybe.RightSide.str.Replace(funcMaybe.RightSide.getVar(0), "(" + xVal + ")"), probInfo).simplify(false).last;
        }
        // A point off the graph, or an x where the function is undefined, stops before any line is
        // built.
        if (pointCheck.Contains("not") || evalCheck.Contains("Undefined"))
        {
            retStr.add("Invalid Point", "The point provided is not on the graph.");
            return retStr;
        }

        if (linearization)
        {
            retStr.add("L(x)=f(a)+f'(a)(x-a)", "Consider the function used to find the linearization at #a#.");
            retStr.add("L(x)=f(" + xVal + ")+f'(" + xVal + ")(x-" + xVal + ")", "Substitute the value of #a=" + xVal + "# into the linearization function.");
        }
        if (evalEquals == "")
        {
            var polyo1 = new PolyOper(funcMaybe.RightSide.str.Replace(funcMaybe.RightSide.getVar(0), "(" + xVal + ")"), probInfo);
            holdEval = polyo1.simplify(false);
            if (holdEval.Count == 0)
            {
                holdEval.Add(new ProbStep{ new Explanation("Evaluate at {0}.", funcMaybe.RightSide.getVar(0) + "=" + xVal) ,
                    new Explanation("{0}", polyo1.getSimplified())});

            }
            retStr.merge(holdEval, "Evaluate at #" + funcMaybe.RightSide.getVar(0) + "=" + xVal + "#.");
            evalEquals = retStr.last;
        }
        StepHolder ecrt = new FunctionOper(funcMaybe.str, probInfo).Derivative("x", 1);
        retStr.merge(ecrt, "Find the derivative.");

        if (new PolyStr( ecrt.last).hasVariableNoConst)
        {
            var polyo2 = new PolyOper(ecrt.last.Replace(new PolyStr(ecrt.last).getVar(0), "(" + xVal + ")"), probInfo);
            StepHolder derivEval = polyo2.simplify(false);
            if (derivEval.Count ==0)
            {
                derivEval.Add(new ProbStep{new Explanation("Evaluate the derivative at {0}.", 
                    funcMaybe.RightSide.getVar(0) + "=" + xVal),
                new Explanation("{0}", polyo2.getSimplified())});
            }
            retStr.merge(derivEval, "Evaluate the derivative at #" + funcMaybe.RightSide.getVar(0) + "=" + xVal + "# , which is the slope of the tangent line at #" + funcMaybe.RightSide.getVar(0) + "=" + xVal + "#.");
            derVal = retStr.last;
        }
        else
        {
            derVal = ecrt.last;
        }
        if (new ExprStr(derVal).isUndefined() && normalLine == false && linearization == false)
        {
            isSlopeUndefined = true;
        }
        if (normalLine)
        {
            // A vertical tangent has an undefined slope, so the normal line is horizontal with
            // slope 0.
            if (new ExprStr(derVal).isUndefined())
            {
                perpSlope = "0";
            }
            else
            {
                // The normal slope is the negative reciprocal. A tangent slope of 2 gives -1/2,
                // and a zero denominator in the reciprocal means the normal line is vertical.
                perpSlope = new SimpleExprOper(derVal, probInfo).reciprocal().last;
                if (new ExprStr(perpSlope).denominator.isZero)
                {
                    isSlopeUndefined = true;
                }
                else
                {
                    perpSlope = new ExprOper("-(" + perpSlope + ")" , probInfo).simplify().last; 
                }
            }
            retStr.add("m「perp」=" + perpSlope, "The normal line at #" + funcMaybe.RightSide.getVar(0) + "=" + xVal + "# is perpendicular to the tangent line at #" + funcMaybe.RightSide.getVar(0) + "=" + xVal + "#.  Take the negative reciprocal of the slope of the tangent line to find the slope of the normal line.");
            derVal = perpSlope;
        }
        if (linearization)
        {
            retStr.startPoly = "L(x)=";
            // Linearization is L(x) = f(a) + f'(a)(x - a), built from the evaluated value and the
            // slope.
            string cha = "(" + holdEval.rightSide() + ")+(" + derVal + ")(x-" + xVal + ")";
            retStr.add(cha, "Substitute the components into the linearization function in order to find the linearization at #a#.");
            retStr.merge(new PolyOper(cha, probInfo).simplify(false), "Simplify.");
        }
        else if (isSlopeUndefined)
        {
            retStr.add("x=" + xVal, "Since the slope of the " + (normalLine ? "normal" : "tangent") + " line is undefined, the " + (normalLine ? "normal" : "tangent") + " line is a vertical line.");
            deri = retStr.last;
        }
        else
        {
            var xEx = new ExprStr(xVal);
            var yEx = new ExprStr(evalEquals);
            var derEx = new ExprStr(derVal);

            // Radicals and logs are converted to decimals so the point-slope form can be reduced
            // to slope-intercept form.
            if (xEx.hasRadical || xEx.hasLogOrLn)
            {
                xVal = xEx.toDecimalStr();
            }
            if (yEx.hasRadical || yEx.hasLogOrLn)
            {
                evalEquals = yEx.toDecimalStr();
            }
            if (derEx.hasRadical || derEx.hasLogOrLn)
            {
                derVal = derEx.toDecimalStr();
            }
            retStr.add("+y-" + evalEquals + "=" + derVal + "*(+x-" + xVal + ")", 
                "Use the point-slope formula #y-y「1」=m(x-x「1」)# , where #x「1」# and #y「1」# are the values of the point and #m# is the slope of the " + (normalLine ? "normal" : "tangent") + " line.");
            StepHolder stepHolder1 = new StepHolder();
            stepHolder1.merge(new LinearEquationOper(retStr.last, probInfo, "y").FindSlopeYIntercept("" , false , true , true, ""), new Explanation("Simplify."));
            retStr.merge(stepHolder1);
            deri = retStr.last;
        }
        string coordinates = "(" + xVal + "," + evalEquals + ")";
        if (normalLine)
        {
            // For a normal line, the tangent line is computed again through a recursive call so
            // both lines can be graphed together.
            deri = LinearizationAtATangentLineAndNormalLine(false, false, initialStr).last;
            if (new EquationStr(initialStr).isFunction())
            {
                retStr.graphInput = "TangentNormalEq:" + initialStr + "_Tangent:" + deri.Replace(" ", "*") +
                                    "_Normal:" + retStr.last.Replace(" ", "*") + "_" + coordinates;
            }
            else
            {
                retStr.graphInput = "TangentNormalEq:" + initialStr + "_Tangent:" + deri.Replace(" ", "*") + "_Normal:" +
                                    retStr.last.Replace(" ", "*") + "_" + coordinates;
            }
        }
        else
        {
            if (new EquationStr(initialStr).isFunction())
            {
                retStr.graphInput = "TangentNormalEq:" + initialStr + "_" + deri.Replace(" ", "*") + "_" + coordinates;
            }
            else
            {
                retStr.graphInput = "TangentNormalEq:" + initialStr + "_" + deri.Replace(" ", "*") + "_" + coordinates;
            }
        }
        return retStr;
    }

    public StepHolder findParallelTanLine()
    {
        var retStr = new StepHolder();
        string funcTxt = "";
        string eqTxt = "";

        EquationSystemStr j = new EquationSystemStr(cFuncTxt.str);
        foreach (Solver.Equations.EquationStr eq in j.getAllEq())
        {
            if (eq.isEquation && eq.IsLinear && !eq.isFunction()) { eqTxt = eq.str; }
            else if (eq.isFunction()) { funcTxt = eq.str; }
        }

        // determine highest degree in the function
        ExprStr funcDeg = new ExprStr(new PolyOper(new FunctionStr(funcTxt).RightSide.str, probInfo).findDegree(new FunctionStr(funcTxt).Var).last);
        // A degree that still contains a variable, as in a non-polynomial, is treated as 2, so
        // such functions go through the derivative branch.
        double funcDegValue = funcDeg.hasVariable() == true ? 2 : funcDeg.toDecimal();

        ExprStr eqDeg = new ExprStr(new PolyOper(new EquationStr(eqTxt).RightSide.str, probInfo).findDegree(new EquationStr(eqTxt).getVarNoConstants(0)).last);
        double eqDegValue = eqDeg.toDecimal();

        // A curve of degree above 1 against a line is solved by setting f'(x) equal to the line's
        // slope.
        if (funcDegValue > 1 && eqDegValue <= 1)
        {
            StepHolder newOut1 = new StepHolder();
            newOut1.merge(new EquationOperCore(eqTxt, probInfo, "y", eqTxt).Solve());
            string newEq1Out = newOut1.lastOrOriginal(eqTxt);
            newOut1.CreateMoreSteps("Solve #" + eqTxt + "# to get #" + newEq1Out + "#.");
            retStr.merge(newOut1);

            StepHolder newOut2 = new StepHolder();
            newOut2.merge(new LinearEquationOper(newEq1Out, probInfo, "y", newEq1Out).FindSlopeYIntercept("" , true , true , false, ""));
            newOut2.CreateMoreSteps("The slope for #" + newEq1Out +"# is #" + newOut2.last + "#.");
            string holdSlope = newOut2.last;
            retStr.merge(newOut2);
            // An undefined (vertical) line slope cannot match any derivative value.
            if (new EquationStr(holdSlope).RightSide.replaceFrontPlus() != "Undefined")
            {
                StepHolder newOut3 = new StepHolder();
                var funcD = new FunctionOper(funcTxt, probInfo);
                var funcV = new FunctionStr(funcTxt).Var;
                var funcDnV = funcD.Derivative(funcV, 1).lastOrOriginal(funcTxt);
                newOut3.merge(funcD.Derivative(funcV, 1), "Find the derivative.");
                retStr.merge(newOut3);
                var eqComb = new EquationStr(holdSlope).RightSide.replaceFrontPlus() + "=" + new EquationStr(funcDnV).RightSide.replaceFrontPlus();
                retStr.add(eqComb, "The first derivative of a function represents the slope at every point of that function. " +
                    "In this case, the derivative of #" + funcTxt + "# is #" + funcDnV + "# and the slope of the given line #" + newEq1Out + "# is #" + holdSlope + "#." +
                    " To find the point on #" + funcTxt + "# where the slope of the tangent line is the same as the slope of the given line #" + newEq1Out + "#,"
                    + " substitute the value of the slope of the given line #" + new EquationStr(holdSlope).RightSide.replaceFrontPlus() + "# for the value of #" + funcDnV + "#" +
                    " to get #" + eqComb + "#.");
                StepHolder newOut4 = new StepHolder();
                var eqCoreProb = new EquationOperCore(eqComb, probInfo, funcV, eqComb);
                newOut4.merge(eqCoreProb.Solve());
                newOut4.CreateMoreSteps("Solve #" + eqComb + "# for #" + funcV + "# to find the x-coordinate of the point where the tangent line is parallel to the given line #" + newEq1Out +
                    "#. In this case, the x-coordinate is #" + newOut4.lastOrOriginal(eqComb) + "#.");
                retStr.merge(newOut4);
                var myo = new EquationStr(newOut4.lastOrOriginal(eqComb)).RightSide.replaceFrontPlus();
                var ecS = myo.Split(',');
                StepHolder newOut5 = new StepHolder();
                StepHolder newOut6 = new StepHolder();
                var funO = new FunctionOper(funcTxt, probInfo);
                // Each x where the slopes match gives its own point and tangent line. The graph
                // input keeps only the last one.
                if (ecS.Length > 1)
                {
                    foreach (var ecTx in ecS)
                    {
                        newOut5 = new StepHolder();
                        newOut6 = new StepHolder();
                        newOut5.merge(funO.Evaluate(ecTx));
                        newOut5.CreateMoreSteps("Substitute #" + ecTx + "# in #" + funcTxt + "# to get the y-coordinate of a point where the tangent line is parallel to the given line #" + newEq1Out + "#. In this case, the y-coordinate is #" + newOut5.last + "#.");
                        retStr.merge(newOut5);
                        var ut1 = new EquationStr(newOut5.last).RightSide.replaceFrontPlus();
                        var ut2 = "(" + ecTx + "," + ut1 + ")";
                        retStr.add(ut2 + "," + holdSlope, "A point on #" + funcTxt + "# where the slope of the tangent line is the same as the slope of the given line #" + newEq1Out + "# has x-coordinate of #" + ecTx + "# and y-coordinate of #" + ut1 + "#." +
                            " The slope of the tangent line is the same as the slope of #" + newEq1Out + "#, which is #" + holdSlope + "#.");

                        var ew = new EquationPointOper(ut2 + "_" + holdSlope, probInfo);
                        newOut6.merge(ew.SlopeInterceptFormUsing_OneEq_OnePoint());
                        newOut6.CreateMoreSteps("A tangent line on #" + ut2 + "# where the slope is #" + holdSlope + "#.");
                        retStr.merge(newOut6);
                        retStr.noGraphOverride = false;
                        retStr.graphInput = funcTxt + "_" + newEq1Out + "_" + newOut6.last + "_" + ut2;
                    }
                }
                else
                {
                    newOut5.merge(funO.Evaluate(myo));
                    newOut5.CreateMoreSteps("Substitute #" + myo + "# in #" + funcTxt + "# to get the y-coordinate of the point where the tangent line is parallel to the given line #" + newEq1Out + "#. In this case, the y-coordinate is #" + newOut5.last + "#.");
                    retStr.merge(newOut5);
                    var ut1 = new EquationStr(newOut5.last).RightSide.replaceFrontPlus();
                    var ut2 = "(" + myo + "," + ut1 + ")";
                    retStr.add(ut2 + "," + holdSlope, "The point on #" + funcTxt + "# where the slope of the tangent line is the same as the slope of the given line #" + newEq1Out + "# has x-coordinate of #" + myo + "# and y-coordinate of #" + ut1 + "#." +
                        " The slope of the tangent line is the same as the slope of #" + newEq1Out + "#, which is #" + holdSlope + "#.");
                    var ew = new EquationPointOper(ut2 + "_" + holdSlope, probInfo);
                    newOut6.merge(ew.SlopeInterceptFormUsing_OneEq_OnePoint());
                    newOut6.CreateMoreSteps("The tangent line on #" + ut2 + "# where the slope is #" + holdSlope + "#.");
                    retStr.merge(newOut6);
                    retStr.noGraphOverride = false;
                    retStr.graphInput = funcTxt + "_" + newEq1Out + "_" + newOut6.last + "_" + ut2;
                }
            }
            else
            {
                retStr.add("No tangent line can be found", "Since the slope of the equation #"+ newEq1Out+"# is undefined, there is no tangent line for #"+
                    funcTxt+"# which is parallel to #"+newEq1Out+"#.");
            }
        }
        else if(funcDegValue == 1 && eqDegValue <= 1)
        {
            string slopeA = new EquationStr(new LinearEquationOper("y=" + new EquationStr(funcTxt).RightSide.str, probInfo, "y", funcTxt).
                FindSlopeYIntercept("",true,true,false,"").last).RightSide.replaceFrontPlus();
            string slopeB = new EquationStr(new LinearEquationOper(eqTxt, probInfo, "y", eqTxt).FindSlopeYIntercept("" , true , true, false, "").last).RightSide.replaceFrontPlus();

            // Two lines are parallel only when their slope texts match exactly.
            if(slopeA == slopeB)
            {
                retStr.add(funcTxt,"Since both #" + funcTxt + "# and #" + eqTxt + "# are straight lines with the same slope #" + slopeA + "#, both lines are parallel to each other" +
                    " and there is only one tangent line parallel to #" + eqTxt + "# which is #" + funcTxt + "#.");
                retStr.graphInput = funcTxt + "_" + eqTxt;
            }
            else
            {
                retStr.add("No tangent line can be found", "Since both #" + funcTxt + "# and #" + eqTxt + "# are straight lines and the slope of #"+funcTxt+"# is #"+slopeA+"#"
                    + " when the slope of #"+eqTxt+"# is #"+ slopeB+ "#, there is no tangent line for #"+funcTxt+"# which is parallel to #"+eqTxt+"#.");
            }
        }
        else if(eqDegValue != 1 && eqDegValue != 0)
        {
            retStr.add("No tangent line can be found", "It is not possible to find a tangent line for #" + funcTxt + "#" + 
                " that is parallel to #" + eqTxt + "# because #" + eqTxt + "# is not a straight line.");
        }
        return retStr;
    }

    public System.Collections.ObjectModel.Collection<PointStr> findCriticalPointsGraphically(double leftBound, double rightBound)
    {
        var retList = new System.Collections.ObjectModel.Collection<Solver.Points.PointStr>();
        // Scan step for the sampling pass. With 0.5021 the samples rarely land exactly on round
        // values such as integers, where the derivative could be exactly zero and hide a sign
        // change. Two roots closer together than one step can be missed.
        double incr = 0.5021;
        double holdLastDeri = 0;
        double holdLastSecondDeri = 0;
        bool first = false;
        int something = 4;
        for (double iter = leftBound; iter <= rightBound; iter += incr)
        {
            double answ = System.Math.Round(evaluateDerivativeFast(iter), 5);
            double secAnsw = (answ - holdLastDeri) / incr;
            // A root of the derivative is detected when the sign flips between two scan samples
            // (the XOR of the two "< 0" tests). The previous value must be nonzero so the zero
            // seeded before the first sample does not count as a flip. After the first
            // second-derivative hit sets first, this branch never runs again.
            if ((answ < 0 ^ holdLastDeri < 0) && holdLastDeri != 0 && first == false)
            {
                double holdZero = 0;
                double lowBound = iter - incr;
                double highBound = iter;
                // Bisection on the derivative: it stops once both bounds agree to four decimals,
                // so the point is found to about 0.0001 before being rounded to three places for
                // output.
                while (System.Math.Round(lowBound, something) != System.Math.Round(highBound, something))
                {
                    holdZero = (lowBound + highBound) / 2;
                    double newAnsw1 = evaluateDerivativeFast(holdZero);
                    double newAnsw2 = evaluateDerivativeFast(lowBound);
                    if ((newAnsw1 < 0 && newAnsw2 < 0) || (newAnsw1 > 0 && newAnsw2 > 0))
                    {
                        lowBound = holdZero;
                    }
                    else
                    {
                        highBound = holdZero;
                    }
                }
                double holdEvalY = evaluateFast(holdZero);
                var PointOut = new PointStr("(" + Convert.ToString(System.Math.Round(holdZero, something - 1)) + "," + Convert.ToString(System.Math.Round(holdEvalY, something - 1)) + ")");
                retList.Add(PointOut);
            }
            else if ((secAnsw < 0 ^ holdLastSecondDeri < 0) && holdLastSecondDeri != 0)
            {
                double holdZero = 0;
                double lowBound = iter - 2 * incr;
                double highBound = iter;
                while (System.Math.Round(lowBound , something) != System.Math.Round(highBound , something))
                {
                    holdZero = 
                        (lowBound + highBound) / 2;
                    double newAnsw1 = evaluateSecondDerivativeFast(holdZero);
                    double newAnsw2 = evaluateSecondDerivativeFast(lowBound);
                    if ((newAnsw1 < 0 && newAnsw2 < 0) || (newAnsw1 > 0 && newAnsw2 > 0))
                    {
                        lowBound = holdZero;
                    }
                    else
                    {
                        highBound = holdZero;
                    }
                }
                double holdEvalY = evaluateFast(holdZero);
                
                // The first second-derivative hit throws away every derivative root found so far
                // and keeps only this point. From then on, first blocks both branches from adding
                // more points.
                if (first == false)
                {
                    retList = new Collection<PointStr>();
                    var PointOut = new PointStr("(" + System.Convert.ToString(System.Math.Round(holdZero, something-1)) + "," + System.Convert.ToString(System.Math.Round(holdEvalY, something - 1)) + ")");
                    retList.Add(PointOut);
                    first = true;
                }
            }
            // holdLastSecondDeri is only updated once a real previous derivative exists. Otherwise
            // the first difference, taken against the seeded zero, would be treated as a
            // second-derivative sample.
            if (holdLastDeri != 0)
            {
                holdLastSecondDeri = secAnsw;
            }
            holdLastDeri = answ;
        }
        return retList;
    }

    public StepHolder isFuncRational()
    {
        var retStr = new StepHolder();
        const string comm = "A rational function is any function which can be written as the ratio of two polynomial functions.";

        // Rational means a single fraction whose numerator and denominator are both polynomials.
        if (cFuncTxt.RightSide.isFraction() && cFuncTxt.RightSide.getExpr(0).numerator.isPolynomial && cFuncTxt.RightSide.getExpr(0).denominator.isPolynomial)
        {
            retStr.add(cFuncTxt.str + " is a rational function", comm);
        }
        else
        {
            retStr.add(cFuncTxt.str + " is not a rational function", comm);
        }
        return retStr;
    }

    public StepHolder determineIfProperOrImproperFunc()
    {
        var retStr = new StepHolder();
        var deg1 = new StepHolder();
        var deg2 = new StepHolder();

        retStr.merge(isFuncRational());
        if (retStr.last.Contains("is not a rational")==false)
        {
            var var = cFuncTxt.Var;
            const string comm = "A rational function is proper when the degree of the numerator is less than the degree of the denominator, otherwise it is improper.";
            var input = cFuncTxt.RightSide.getExpr(0);

            var inputStr = input.numerator.str;
            var inputOpt = input.denominator.str;

            var polyStr = new PolyOper(inputStr, probInfo);
            var polyDen = new PolyOper(inputOpt, probInfo);

            deg1.merge(polyStr.findDegree(var));
            deg1.CreateMoreSteps("Find the degree of the numerator #" + inputStr + "#. In this case, the degree of the numerator is #" + deg1.last+"#.");
            deg2.merge(polyDen.findDegree(var));
            deg2.CreateMoreSteps("Find the degree of the denominator #"+inputOpt + "#. In this case, the degree of the denominator is #" + deg2.last +"#.");
            retStr.Add(new ProbStep
            { 
                new Explanation(comm),
                new Explanation("Degree of numerator is less than the degree of denominator implies a proper function"),
                new Explanation("Degree of numerator is greater than the degree of denominator implies an improper function"),
                new Explanation("Degree of numerator is equal to the degree of denominator implies an improper function")
            });
            
            retStr.merge(deg1, "Find the degree of the numerator.");
            retStr.merge(deg2, "Find the degree of the denominator.");

            double d1 = Convert.ToDouble(new EquationStr(deg1.last).RightSide.toDecimal());
            double d2 = Convert.ToDouble(new EquationStr(deg2.last).RightSide.toDecimal());

            // Degree of numerator below degree of denominator means proper; equal or greater means
            // improper.
            if (d1 < d2)
            {
                retStr.add(Convert.ToString(d1) + " < " + Convert.ToString(d2),
                    "The degree of the numerator #" + deg1.last + "# is less than the degree of the denominator #" + deg2.last + "#.");
                retStr.add("Proper", "The degree of the numerator is less than the degree of the denominator, which means that #" + cFuncTxt.FuncName +"(" + var + ")# is proper function.");
            }
            else if (d1 > d2)
            {
                retStr.add(Convert.ToString(d1) +" > "+ Convert.ToString(d2),
                    "The degree of the numerator #" + deg1.last + "# is greater than the degree of the denominator #" + deg2.last + "#.");
                retStr.add("Improper", "The degree of the numerator is greater than the degree of the denominator, which means that #" + cFuncTxt.FuncName +"(" + var + ")# is improper function.");
            }
            else
            {
                retStr.add(Convert.ToString(d1) +" = "+ Convert.ToString(d2),
                    "The degree of the numerator #" + deg1.last + "# is equal to the degree of the denominator #" + deg2.last + "#.");
                retStr.add("Improper", "The degree of the numerator is equal to the degree of the denominator, which means that #" + cFuncTxt.FuncName +"(" + var + ")# is improper function.");
            }
        }
        else
        {
            retStr.add("It is impossible to determine whether an irrational function is proper or improper",
                "A function must be rational to determine whether it is proper or improper. In this case, the function is irrational and it is impossible to " +
                "determine whether it is proper or improper.");
        }
        return retStr; 
    }
    public StepHolder findABSVertex()
    {
        var retStr = new StepHolder();
        var abV = new Solver.AbsoluteValue.AbsSimplePolyOper(cFuncTxt.RightSide.str, probInfo);
        retStr.merge(abV.FindAbsVertex());
        return retStr;
    }

    public StepHolder findZerosBounds()
    {
        var retStr = new StepHolder();
        string smallStr = null;
        string mediumStr = null;

        var actualString = cFuncTxt.str;
        int holderAbs = cFuncTxt.RightSide.FindDegreeLagrange("x", 10);
        foreach (CompoundExprStr x in cFuncTxt.RightSide.getExprAll())
        {
            if (Convert.ToInt32(new PolyStr(x.str).FindDegreeLagrange("x", 10)) == holderAbs)
            {
                var leadingStep = new ProbStep();
                leadingStep.Add(new Explanation("Check the leading coefficient of the function. This number is the coefficient of the expression with the largest degree."));
                leadingStep.Add(new Explanation("Largest Degree: {0}", holderAbs));
                leadingStep.Add(new Explanation("Leading Coefficient: {0}", Node.Make(x.frontExpr.coefficientExprStr.replaceFrontPlus())));
                retStr.Add(leadingStep);
                // The bounds assume a monic polynomial, so every term is first divided by a
                // leading coefficient other than 1.
                if (x.frontExpr.coefficient != "+1")
                {
                    retStr.startPoly = cFuncTxt.LeftSide.str + cFuncTxt.Equal;
                    retStr.merge(new PolyOper(cFuncTxt.RightSide.divideEachTerm(new CompoundExprStr(x.frontExpr.coefficient)), probInfo).simplify(false), "The leading coefficient needs to be #1#. If it is not, divide the expression by it to make it #1#.");
                    retStr.startPoly = "";
                    cFuncTxt = new FunctionStr(retStr.last);
                }
            }
        }
        foreach (CompoundExprStr x in cFuncTxt.RightSide.getExprAll())
        {
            if (Convert.ToInt32(new PolyStr(x.str).FindDegreeLagrange("x", 10)) != holderAbs)
            {
                smallStr = smallStr + "|" + x.frontExpr.coefficient + "|,";
                mediumStr = mediumStr + "|" + x.frontExpr.coefficient + "|+";
            }
        }
        // With no non-leading terms, both lists become "0", so b1 = 1 and b2 = 1.
        if (smallStr == null)
        {
            smallStr = "0";
            mediumStr = "0";
        }
        smallStr = smallStr.TrimEnd(',');
        mediumStr = mediumStr.TrimEnd('+');
        string bigBound = "";
        StepHolder strTestBound = new StepHolder();
        strTestBound.merge(new Solver.Lists.DataListOper(smallStr, probInfo).Maximum(true));
        // Bound b1 is the largest absolute non-leading coefficient plus one. For x^3 - 2x + 5 the
        // list is 2, 5, giving b1 = 6.
        strTestBound.merge(new PolyOper("(" + strTestBound.last + ")+1", probInfo).simplify(false));
        retStr.add(smallStr.Replace("|", ""), "Create a list of the coefficients of the function except the leading coefficient of #1#.");
        retStr.startPoly = "b「1」=";
        retStr.merge(strTestBound,
            "There will be two bound options, #b「1」# and #b「2」#, the smaller of which is the answer. To calculate the first bound option, find the absolute value of the largest coefficient from the list of coefficients. Then add #1#.");
        retStr.startPoly = "";
        smallStr = strTestBound.last;
        StepHolder listTest = new StepHolder();
        listTest.merge(new PolyOper(mediumStr, probInfo).simplify(false));
        // Bound b2 is the sum of those absolute values, but at least 1. For x^3 - 2x + 5 that is
        // max(7, 1) = 7, so the final bound is min(6, 7) = 6.
        listTest.merge(new DataListOper(listTest.lastOrOriginal("0") + ",1", probInfo).Maximum(true));
        retStr.startPoly = "b「2」=";
        retStr.merge(listTest,
            "To calculate the second bound option, sum the absolute values of the coefficients from the list of coefficients. If the sum is greater than #1#, use that number. If not, use #1#.");
        retStr.startPoly = "";
        mediumStr = listTest.last;
        bigBound = new DataListOper(smallStr + "," + mediumStr, probInfo).Minimum(true).last;
        if (smallStr.Replace("+", "") != mediumStr.Replace("+", ""))
        {
                retStr.add("Smaller Bound: " + bigBound, "Take the smaller bound option between #b「1」=" + smallStr + "# and #b「2」=" + mediumStr + "#.");
        }
        else
        {
                retStr.add("Bound: " + bigBound, "The bound options are the same.");
        }
        // Signs are stripped so the bound is printed as a symmetric pair -B and B.
        bigBound = bigBound.Replace("+", "").Replace("-", "");
        retStr.add("-" + bigBound + " and " + bigBound, 
            "Every real root on #" + actualString + "# lies between #-" + bigBound + "# and #" + bigBound + "#.");
        return retStr;
    }

    public StepHolder rewriteAsYEqual()
    {
        var res = new StepHolder();
        var str = "y=" + cFuncTxt.RightSide.str;
        res.add(str, "Rewrite the function as an equation.");
        res.merge(new EquationOperCore(str, probInfo, "y", str).Solve());
        return res;
    }

    public StepHolder findParrallelSlope()
    {
        var seek = new StepHolder();
        seek.merge(rewriteAsYEqual());
        string finds = seek.last;
        seek.merge(new Solver.Equations.LinearEquationOper(finds, probInfo, finds).ParaSlope());
        return seek;
    }

    public StepHolder findPrependicularSlope()
    {
        
        var seek = new StepHolder();
        seek.merge(rewriteAsYEqual());
        string finds = seek.last;
        seek.merge(new Solver.Equations.LinearEquationOper(finds, probInfo, finds).PerpSlope());
        return seek;
    }

    public StepHolder listSolutionsLinear()
    {
        var b = new StepHolder();
        string solnS = "";
        if (new Solver.Core.PolyFunctionEquationOper(cFuncTxt.str, probInfo).isFunction)
        {
            b.merge(rewriteAsYEqual());
        }
        if (b.last != "")
        {
            solnS = b.last;
        }
        else
        {
            solnS = cFuncTxt.str;
        }
        b.merge(new EquationOper(solnS, probInfo, solnS).ListSolutions());
        return b;
    }

    public StepHolder DescribeTransformation()
    {
        var retStr = new StepHolder();
        retStr.merge(new Solver.Core.PolyFunctionEquationOper(cFuncTxt.str, probInfo).ParentFunction());
        string funcStrs = retStr.last + "," + cFuncTxt.str;
        var txt = new Solver.Functions.MultipleFunctionOper(funcStrs, probInfo);
        retStr.merge(txt.DescribeTransformation());
        return retStr;
    }

    public bool HasPiecewiseFunction()
    {
        return cFuncTxt.str.Contains("<W>");
    }

    public StepHolder GraphPiecewiseFunction()
    {
        var retStr = new StepHolder();
        // Piece markers are replaced by "?" so the text splits into pieces. With one piece, its
        // text is graphed directly.
        var piecewiseGraphStr = cFuncTxt.str.Replace("<w><N>", "<w>?").Replace("<w>,", "<w>?").Replace("<w><n>", "<w>?").Replace("<n><N>", ",").Replace("<N>", ",").Split('?');
        if(piecewiseGraphStr.Length>1)
        {
            StepHolder b = new Solver.Functions.MultipleFunctionOper(cFuncTxt.str, probInfo).Solve(false);
            // An invalid or undefined piecewise result falls back to graphing the first piece.
            if (b.last != "Invalid Piecewise Definition" && b.undefined == false)
            {
                retStr.merge(b);
            }
            else
            {
                retStr.graphInput = piecewiseGraphStr[0];
            }
        }
        else
        {
            retStr.graphInput = piecewiseGraphStr[0];
        }
        return retStr;
    }
    public StepHolder graph(Solver.Points.PointStr tanPoint = null)
    {
        var retStr = new StepHolder();
        if (HasPiecewiseFunction())
        {
            retStr.merge(GraphPiecewiseFunction());
            retStr.graphMethod = "piecewise";
        }
        else
        {
            retStr.merge(new EquationOper("y=" + cFuncTxt.RightSide.str, probInfo, "y").Graph(true, true, tanPoint));
        }
        return retStr;
    }

    public StepHolder IncreasingDecreasing()
    {
        var retStr = new StepHolder();
        var inPut1 = increasingDecreasingFuncs(false);
        ProbStep wholeStr;
        wholeStr = new ProbStep();
        wholeStr.Add(new Explanation("Graph the polynomial in order to determine the intervals over which it is increasing or decreasing."));

        // The first explanation of the final step is skipped; the rest is copied into the summary.
        foreach (var vbStNA1 in inPut1.Last().GetRange(1, inPut1.Last().Count-1))
        {
            wholeStr.Add((vbStNA1 as Explanation));
        }
        retStr.Add(wholeStr);
        retStr.graphInput = retStr.getGraphInput(cFuncTxt.str);
        return retStr;
    }

    public StepHolder findSqrtEndPoint()
    {
        var retStr = new StepHolder();
        retStr.merge(new CompoundPolyOper(cFuncTxt.RightSide.str, probInfo).findSqrtEndPoint());
        return retStr;
    }

    public StepHolder CheckContinuity()
    {
        var retStr = new StepHolder();
        retStr.merge(domain());
        // Continuity is taken from the domain: all real numbers means continuous everywhere.
        if (retStr.last.Contains("All real numbers"))
        {
            retStr.add(cFuncTxt.str + " is continuous over all real numbers", "The domain for #" + cFuncTxt.str + "# is all real numbers, which means that #"
                + cFuncTxt.str + "# is continuous over all the real numbers.");
        }
        else
        {
            retStr.add(cFuncTxt.str + " is continuous over #" + retStr.last + "#", "The domain for #" + cFuncTxt.str + "# is #" + retStr.last
                + "#, which means that #" + cFuncTxt.str + "# is continuous over the domain only and not over all the real numbers.");
        }
        retStr.graphInput = cFuncTxt.str;
        return retStr;
    }

    public StepHolder CheckLinear()
    {
        var retStr = new StepHolder();
        var b = Simplify();
        retStr.merge(b, "Simplify #"+cFuncTxt.LeftSide.str+"#.");
        var comm = "The word linear is used for a straight line. A linear function is a function of a straight line, which means that the degree of a linear function must be #0# or #1#.";
        if (cFuncTxt.RightSide.IsLinear)
        {
            if (cFuncTxt.RightSide.hasVariableNoConst)
            {
                retStr.add(cFuncTxt.str + " is a linear function", comm + " In this case, The degree of #" + cFuncTxt.str + "# is #1#, which makes the function a linear function.");
            }
            else
            {
                retStr.add(cFuncTxt.str + " is a linear function", comm + " In this case, The degree of #" + cFuncTxt.str + "# is #0#, which makes the function a linear function.");
            }
        }
        else
        {
            var DegOut = new PolyStr(cFuncTxt.RightSide.str).FindDegreeLagrange(cFuncTxt.Var, 10);
            retStr.add(cFuncTxt.str + " is not a linear function", comm + " In this case, The degree of #" + cFuncTxt.str + "# is #"+DegOut.ToString()+"#, which makes the function a nonlinear function.");
        }
        return retStr;
    }

    internal StepHolder funcBehavior()
    {
        var retStr = new StepHolder();
        if (cFuncTxt.RightSide.isPolynomial)
        {
            if (cFuncTxt.Var != "x")
            {
                retStr.add("Unknown variables", "The function must be in terms of #x# for the leading coefficient test.");
                return retStr;
            }

            // The leading coefficient test needs exactly one variable, which must be x.
            if (cFuncTxt.RightSide.variableNoConstantsCount <= 1)
            {
                int degree;
                // Parenthesised forms are simplified first so the degree and leading term are read
                // from the expanded polynomial.
                if (cFuncTxt.hasParen)
                {
                    StepHolder simpLong = new StepHolder();
                    simpLong.merge(Simplify());
                    if (simpLong.last != "")
                    {
                        cFuncTxt.str = simpLong.last;
                    }
                    simpLong.CreateMoreSteps("Simplify the function and reorder it left to right, starting with the highest degree term.");
                    retStr.merge(simpLong);
                    simpLong.merge(new SimplePolyOper(cFuncTxt.RightSide.str, probInfo).identifyDegree());
                    simpLong.CreateMoreSteps("Identify the degree of the function.");
                    retStr.merge(simpLong);
                }
                else
                {
                    retStr.merge(new SimplePolyOper(cFuncTxt.RightSide.str, probInfo).identifyDegree());
                    retStr.CreateMoreSteps("Determine the degree of the function.");
                }
               
                
                // The degree arrives as the last step's text; Convert.ToInt16 throws unless it is
                // an integer.
                degree = Convert.ToInt16(retStr.last);
                if (degree != 0)
                {
                    if (cFuncTxt.hasVariable(cFuncTxt.Var))
                    {
                        double highest_poly_degree = 0;
                        foreach (var polystr in cFuncTxt.RightSide.getExprAll())
                        {
                            var poly = new SimplePolyOper(polystr.str, probInfo);
                            var the_degree = Convert.ToDouble(poly.identifyDegree().last);
                            if (the_degree > highest_poly_degree)
                            {
                                highest_poly_degree = the_degree;
                            }
                        }
                        // Even degree means both ends point the same way, and the leading
                        // coefficient's sign decides up or down.
                        if (degree % 2 == 0)
                        {
                            retStr.add("Even", "Since the degree is even, the ends of the function will point in the same direction.");
                            var simp = new StepHolder();
                            simp.merge(new SimplePolyOper(cFuncTxt.RightSide.str , probInfo).leadingCoefficient());
                            simp.CreateMoreSteps("Identify the leading coefficient.");
                            retStr.merge(simp);
                            if (retStr.last.StartsWith("+"))
                            {
                                retStr.add("Positive", "Since the leading coefficient is positive, the graph rises to the right.");
                            }
                            else if (retStr.last.StartsWith("-"))
                            {
                                retStr.add("Negative", "Since the leading coefficient is negative, the graph falls to the right.");
                            }
                            
                            string decided = retStr.last;
                            var newProbStep = new ProbStep();
                            newProbStep.Add(new Explanation("Use the degree of the function, as well as the sign of the leading coefficient to determine the behavior."));
                            newProbStep.Add(new Explanation("1. Even and Positive: Rises to the left and rises to the right."));
                            newProbStep.Add(new Explanation("2. Even and Negative: Falls to the left and falls to the right."));
                            newProbStep.Add(new Explanation("3. Odd and Positive: Falls to the left and rises to the right."));
                            newProbStep.Add(new Explanation("4. Odd and Negative: Rises to the left and falls to the right"));
                            retStr.Add(newProbStep);
                            
                            if (decided.Contains("Negative"))
                            {
                                var newProbStep2 = new ProbStep();
                                newProbStep2.Add(new Explanation("Determine the behavior."));
                                newProbStep2.Add(new Explanation("Falls to the left and falls to the right"));
                                retStr.Add(newProbStep2);
                            }
                            else if (decided.Contains("Positive"))
                            {
                                var newProbStep2 = new ProbStep();
                                newProbStep2.Add(new Explanation("Determine the behavior."));
                                newProbStep2.Add(new Explanation("Rises to the left and rises to the right"));
                                retStr.Add(newProbStep2);
                            }
                        }
                        else
                        {
                            string decided = "";
                            if (retStr.last + "/2" != "0")
                            {
                                retStr.add("Odd", "Since the degree is odd, the ends of the function will point in the opposite directions.");
                                var simp = new StepHolder();
                                simp.merge(new SimplePolyOper(cFuncTxt.RightSide.str, probInfo).leadingCoefficient());
                                simp.CreateMoreSteps("Identify the leading coefficient.");
                                retStr.merge(simp);
                                if (retStr.last.StartsWith("+"))
                                {
                                    retStr.add("Positive", "Since the leading coefficient is positive, the graph rises to the right.");
                                }
                                else if (retStr.last.StartsWith("-"))
                                {
                                    retStr.add("Negative", "Since the leading coefficient is negative, the graph falls to the right.");
                                }
                                decided = retStr.last;
                                var newProbStep = new ProbStep();
                                newProbStep.Add(new Explanation("Use the degree of the function, as well as the sign of the leading coefficient to determine the behavior."));
                                newProbStep.Add(new Explanation("1. Even and Positive: Rises to the left and rises to the right."));
                                newProbStep.Add(new Explanation("2. Even and Negative: Falls to the left and falls to the right."));
                                newProbStep.Add(new Explanation("3. Odd and Positive: Falls to the left and rises to the right."));
                                newProbStep.Add(new Explanation("4. Odd and Negative: Rises to the left and falls to the right"));
                                retStr.Add(newProbStep);
                                
                                if (decided.Contains("Positive"))
                                {
                                    retStr.add("Falls to the left and rises to the right", "Determine the behavior.");
                                }
                                else if (decided.Contains("Negative"))
                                {
                                    retStr.add("Rises to the left and falls to the right", "Determine the behavior.");
                                }
                            }
                            else
                            {
                                retStr.add("Even", "Since the degree is even, the ends of the function will point in the same direction.");
                                var simp = new StepHolder();
                                simp.merge(new SimplePolyOper(cFuncTxt.RightSide.str, probInfo).leadingCoefficient());
                                simp.CreateMoreSteps("Identify the leading coefficient.");
                                retStr.merge(simp);
                                if (retStr.last.StartsWith("+"))
                                {
                                    retStr.add("Positive", "Since the leading coefficient is positive, the graph falls to the right.");
                                }
                                else if (retStr.last.StartsWith("-"))
                                {
                                    retStr.add("Negative", "Since the leading coefficient is negative, the graph rises to the right.");
                                }
                                decided = retStr.last;
                                
                                ProbStep newProbStep = new ProbStep();
                                newProbStep.Add(new Explanation("Use the degree of the function, as well as the sign of the leading coefficient to determine the behavior."));
                                newProbStep.Add(new Explanation("1. Even and Positive: Rises to the left and rises to the right."));
                                newProbStep.Add(new Explanation("2. Even and Negative:  Falls to the left and falls to the right."));
                                newProbStep.Add(new Explanation("3. Odd and Positive: Falls to the left and rises to the right."));
                                newProbStep.Add(new Explanation("4. Odd and Negative: Rises to the left and falls to the right"));
                                retStr.Add(newProbStep);
                                
                                if (decided.Contains("Positive"))
                                {
                                    retStr.add("Rises to the left and rises to the right", "Determine the behavior.");
                                }
                                else if (decided.Contains("Negative"))
                                {
                                    retStr.add("Falls to the left and falls to the right", "Determine the behavior.");
                                }
                            }
                        }
                        retStr.graphInput = "y=" + cFuncTxt.RightSide.str;
                    }
                    else
                    {
                        retStr.add("Can't complete leading coefficient test", "The variable from the left side doesn't match the variable from the right side.");
                    }
                }
                else
                {
                    retStr.add("Straight line parallel to x axis", "A horizontal line does not rise or fall.");
                    retStr.graphInput = "y=" + cFuncTxt.RightSide.str;
                }
            }
            else
            {
                retStr.add("The leading coefficient test requires one variable only", "The function has more than one variable.");
            }
        }
        else
        {
            retStr.add("Not a polynomial", "The leading coefficient test requires a polynomial.");
        }
        return retStr;
    }        

    public string ConvertFuncTo_F_Of_XFunc(string initialStr)
    {
        // The function is rewritten as y = ..., converted to an x/y equation, and relabelled f(x).
        var funcStr1 = "y=" + new FunctionStr(initialStr).RightSide.str;
        var ss7 = new EquationOper(funcStr1, probInfo,"").ConvertEqToXYEq(funcStr1);
        funcStr1 = "f(x)=" + new EquationStr(ss7).RightSide.str;
        return funcStr1;
    }

}
}
