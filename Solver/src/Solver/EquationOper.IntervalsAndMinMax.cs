/*
 * Builds step-by-step answers for a few problem types, and most of the code turns a set of
 * boundary x-values into a domain written three ways: interval notation, inequalities, and
 * set-builder text. FindIntervals walks neighbouring boundary pairs and samples the expression at
 * and just left of each boundary. It uses IsValid to choose open or closed ends, then adds a ray
 * to +INFINITY after the last boundary. FuncBehavior, Stddev and MinMaxOfQuadratic solve or
 * rearrange the current equation first, then pass the result to FunctionOper or pick an answer,
 * merging every StepHolder in order. CheckForNoVarToEvaluate simplifies the variable-free side of
 * a function evaluation and replaces CEqTxt, the equation the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Solver.Core;
using Solver.Equations;
using Solver.Solver2.Explanations;

namespace Solver
{
    internal partial class EquationOper : EquationOperCore
    {
        /// <summary>
        /// Returns the domain of getY as explanation steps, with boundaries taken from xValues keys
        /// (numeric) and their display strings (values); IntervalOnly picks a single-line answer
        /// over a three-form step.
        /// </summary>
        public StepHolder FindIntervals(Dictionary <double, string> xValues, PolyStr getY, bool IntervalOnly)
        {
            // Var is written into every inequality and set piece below, so it must be settled
            // before any text is built; an empty or constant-bearing Var is replaced by getY's
            // first non-constant variable.
            if (Var == "" || (new ExprStr(Var)).hasConstant)
            {
                //variable gets overriden it seems like, need to do this first.
                Var = getY.getVarNoConstants(0);
            }

            Dictionary<double, string> XValues = new Dictionary<double, string>();
            // Copies the entries from last to first, so XValues holds the caller's order reversed;
            // all later code treats ElementAt(i - 1) as the left end and ElementAt(i) as the right
            // end of one interval.
            for (int i = xValues.Keys.Count - 1; i >= 0; i--)
            {
                XValues.Add(xValues.ElementAt(i).Key, xValues.ElementAt(i).Value);
            }

            StepHolder T_ANS = new StepHolder();

            if (XValues.Count != 0)
            {
                // Pieces are joined with the "<Z>U<z>" union marker; the set form stays wrapped as
                // "<Z>SET,Var|...<z>" and grows by reopening that wrapper.
                string vInterval = "";
                string vInequality = "";
                string vSoE = ""; // set of everything

                // Offset of the sample point to the left of each boundary, e.g. boundary 3 is
                // probed at 2.95; the sample only decides whether that boundary's segment is
                // emitted.
                double midPointDistance = .05;
                for (int i = 0; i < XValues.Keys.Count; i++)
                {
                    // With one boundary the loop runs a single pass, and all three forms come from
                    // SetIntervalForOneValueOnly.
                    if (XValues.Count == 1)
                    {
                        AllIntervalForms tempall = SetIntervalForOneValueOnly(XValues, getY, midPointDistance);
                        vInterval = tempall.Interval;
                        vInequality = tempall.Inequality;
                        vSoE = tempall.Set;
                    }
                    else
                    {
                        double midPoint = (XValues.ElementAt(i).Key) - midPointDistance;
                        double func = getY.evaluate(midPoint, getY);

                        // The first boundary has no left neighbour, so its piece comes from
                        // SetIntervalForTheFirstValue, which receives the sample taken just left
                        // of it; the NaN check below does not gate this case.
                        if (i == 0)
                        {
                            AllIntervalForms tempall = SetIntervalForTheFirstValue(func, XValues, getY);
                            vInterval = tempall.Interval;
                            vInequality = tempall.Inequality;
                            vSoE = tempall.Set;
                        }
                        else if (!func.Equals(Double.NaN))
                        {
                            // Four cases from whether f is valid at the left end (i - 1) and the
                            // right end (i): both gives [a,b], left only gives [a,b), right only
                            // gives (a,b], neither gives (a,b). For example, with boundaries -2
                            // and 3, f(-2) defined and f(3) undefined, this yields "[-2,3)" and
                            // "-2<=x<3".
                            if (IsValid(getY.evaluate(XValues.ElementAt(i - 1).Key, getY)) && IsValid(getY.evaluate(XValues.ElementAt(i).Key, getY)))
                            {
                                //this is correct for not Undefined
                                vInterval += vInterval == "" ? ("[" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + "]") : ("<Z>U<z>[" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + "]");
                                vInequality += vInequality == "" ? XValues.ElementAt(i - 1).Value + "<=" + Var + "<=" + XValues.ElementAt(i).Value : "<Z>U<z>" + XValues.ElementAt(i - 1).Value + "<=" + Var + "<=" + XValues.ElementAt(i).Value;
                                // An existing set is reopened by trimming trailing '>', 'z' and
                                // '<' in that order, which strips the closing "<z>". The new
                                // condition is then appended after " or " and the wrapper closed
                                // again.
                                vSoE = vSoE == "" ? ("<Z>SET," + Var + "|" + XValues.ElementAt(i - 1).Value + "<=" + Var + "<=" + XValues.ElementAt(i).Value + "<z>") : (vSoE.TrimEnd('>').TrimEnd('z').TrimEnd('<') + " or " + XValues.ElementAt(i - 1).Value + "<=" + Var + "<=" + XValues.ElementAt(i).Value + "<z>");
                            }
                            else if (IsValid(getY.evaluate(XValues.ElementAt(i - 1).Key, getY)) && !IsValid(getY.evaluate(XValues.ElementAt(i).Key, getY)))
                            {
                                //this is correct for Undefined
                                vInterval += vInterval == "" ? ("[" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + ")") : ("<Z>U<z>[" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + ")");
                                vInequality += vInequality == "" ? XValues.ElementAt(i - 1).Value + "<=" + Var + "<" + XValues.ElementAt(i).Value : "<Z>U<z>" + XValues.ElementAt(i - 1).Value + "<=" + Var + "<" + XValues.ElementAt(i).Value;
                                //SoE
                                if (vSoE == "")
                                {
                                    vSoE = "<Z>SET," + Var + "|" + XValues.ElementAt(i - 1).Value + "<=" + Var + "<" + XValues.ElementAt(i).Value + "<z>";
                                }
                                else
                                {
                                    vSoE = vSoE.TrimEnd('>').TrimEnd('z').TrimEnd('<') + " or " + XValues.ElementAt(i - 1).Value + "<=" + Var + "<" + XValues.ElementAt(i).Value + "<z>";
                                }
                            }
                            else if (!IsValid(getY.evaluate(XValues.ElementAt(i - 1).Key, getY)) && IsValid(getY.evaluate(XValues.ElementAt(i).Key, getY)))
                            {
                                vInterval += vInterval == "" ? ("(" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + "]") : ("<Z>U<z>(" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + "]");
                                vInequality += vInequality == "" ? XValues.ElementAt(i - 1).Value + "<" + Var + "<=" + XValues.ElementAt(i).Value : "<Z>U<z>" + XValues.ElementAt(i - 1).Value + "<" + Var + "<=" + XValues.ElementAt(i).Value;
                                //SoE
                                if (vSoE.Contains("$"))
                                {
                                    vSoE = vSoE.Replace(" and ", " or ").Replace(" or " + Var + "<" + XValues.ElementAt(i - 1).Value, "," + XValues.ElementAt(i - 1).Value + " and " + Var + "<=" + XValues.ElementAt(i).Value);
                                }
                                else if (vSoE == "" && i - 1 == 0)
                                {
                                    vSoE = "<Z>SET," + Var + "|" + XValues.ElementAt(i - 1).Value + "<" + Var + "<=" + XValues.ElementAt(i).Value + "<z>";
                                }
                                else
                                {
                                    // Here the set text is rebuilt from scratch as "Var$left and
                                    // Var<=right" instead of being appended to.
                                    vSoE = "<Z>SET," + Var + "|" + Var + "$" + XValues.ElementAt(i - 1).Value + " and " + Var + "<=" + XValues.ElementAt(i).Value + "<z>";
                                }
                            }
                            else if (!IsValid(getY.evaluate(XValues.ElementAt(i - 1).Key, getY)) && !IsValid(getY.evaluate(XValues.ElementAt(i).Key, getY)))
                            {

                                vInterval += vInterval == "" ? ("(" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + ")") : ("<Z>U<z>(" + XValues.ElementAt(i - 1).Value + "," + XValues.ElementAt(i).Value + ")");
                                vInequality += vInequality == "" ? XValues.ElementAt(i - 1).Value + "<" + Var + "<" + XValues.ElementAt(i).Value : "<Z>U<z>" + XValues.ElementAt(i - 1).Value + "<" + Var + "<" + XValues.ElementAt(i).Value;
                                // Same rewrite as the left-open case above, but the right end
                                // stays strict ("<").
                                if (vSoE.Contains("$"))
                                {
                                    vSoE = vSoE.Replace(" and ", " or ").Replace(" or " + Var + "<" + XValues.ElementAt(i - 1).Value, "," + XValues.ElementAt(i - 1).Value + " and " + Var + "<" + XValues.ElementAt(i).Value);
                                }
                                else if (vSoE == "" && i - 1 == 0)
                                {
                                    vSoE = "<Z>SET," + Var + "|" + XValues.ElementAt(i - 1).Value + "<" + Var + "<" + XValues.ElementAt(i).Value + "<z>";
                                }
                                else
                                {
                                    vSoE = "<Z>SET," + Var + "|" + Var + "$" + XValues.ElementAt(i - 1).Value + " and " + Var + "<" + XValues.ElementAt(i).Value + "<z>";
                                }
                            }
                        }

                        // After the last boundary, a ray to +INFINITY is added, sampled one step
                        // right of it; e.g. last boundary 3 is probed at 4.000345.
                        if (i == XValues.Count - 1)
                        {
                            //do infinity intervals
                            double midPointfinal = XValues.ElementAt(i).Key + 1.000345;
                            double funcfinal = getY.evaluate(midPointfinal, getY);

                            if (!funcfinal.Equals(Double.NaN))
                            {
                                // A defined value at the last boundary closes the ray
                                // ("[b,+INFINITY)", "Var>=b"); otherwise it is open.
                                if (IsValid(getY.evaluate(XValues.ElementAt(i).Key, getY)))
                                {
                                    //do this for not undefined
                                    vInterval += "<Z>U<z>" + "[" + XValues.ElementAt(i).Value + ",+INFINITY)";
                                    vInequality += "<Z>U<z>" + Var + ">=" + XValues.ElementAt(i).Value;
                                    vSoE = (vSoE == "") ? ("<Z>SET," + Var + "|" + Var + ">=" + XValues.ElementAt(i).Value + "<z>") : (vSoE.TrimEnd('>').TrimEnd('z').TrimEnd('<') + " or " + Var + ">=" + XValues.ElementAt(i).Value + "<z>");
                                }
                                else
                                {
                                    //do this for undefined
                                    vInterval += "<Z>U<z>" + "(" + XValues.ElementAt(i).Value + ",+INFINITY)";
                                    if (vSoE.Contains("$"))
                                    {
                                        vSoE = vSoE.Replace(" and ", " or ").Replace(" or " + Var + "<" + XValues.ElementAt(i).Value, "," + XValues.ElementAt(i).Value);
                                        // When the set holds "$", the inequality text is replaced
                                        // by "Var$b" rather than extended with another union
                                        // piece.
                                        vInequality = Var + "$" + XValues.ElementAt(i).Value;
                                    }
                                    else
                                    {
                                        if (vSoE == "")
                                        {
                                            vSoE = "<Z>SET," + Var + "|" + Var + ">" + XValues.ElementAt(i).Value + "<z>";
                                        }
                                        else if (vSoE.Contains("<" + XValues.ElementAt(i).Value))
                                        {
                                            //SoE
                                            string containsIneq = vSoE.Replace("<Z>SET," + Var + "|", "").TrimEnd('>').TrimEnd('z').TrimEnd('<').Replace("<" + XValues.ElementAt(i).Value, "");
                                            EquationStr containsIneqEqn = new EquationStr(containsIneq);
                                            string cS = "";
                                            // "<=" and ">=" are tested before "<" and ">" because
                                            // the single-character operators also match inside the
                                            // two-character ones.
                                            if (containsIneqEqn.str.Contains("<="))
                                            {
                                                cS = ">=";
                                            }
                                            else if (containsIneqEqn.str.Contains(">="))
                                            {
                                                cS = "<=";
                                            }
                                            else if (containsIneqEqn.str.Contains("<"))
                                            {
                                                cS = ">";
                                            }
                                            else if (containsIneqEqn.str.Contains(">"))
                                            {
                                                cS = "<";
                                            }

                                            // Swapping the sides together with the mirrored
                                            // operator keeps the same meaning but puts Var on the
                                            // left.
                                            containsIneq = containsIneqEqn.RightSide.str + cS + containsIneqEqn.LeftSide.str;
                                            vSoE = "<Z>SET," + Var + "|" + containsIneq + " and " + Var + "$" + XValues.ElementAt(i).Value + "<z>";
                                        }
                                        else if (vSoE == "")
                                        {
                                            vSoE = "<Z>SET," + Var + "|" + Var + ">" + XValues.ElementAt(i).Value + "<z>";
                                        }
                                        else
                                        {
                                            // Otherwise the open ray "Var>b" is appended to the
                                            // set as one more " or " condition.
                                            vSoE = vSoE.TrimEnd('>').TrimEnd('z').TrimEnd('<') + " or " + Var + ">" + XValues.ElementAt(i).Value + "<z>";
                                        }
                                        vInequality += "<Z>U<z>" + Var + ">" + XValues.ElementAt(i).Value;
                                    }
                                }
                            }
                        }
                    }
                }
                // Removes leading or trailing union markers, e.g. "<Z>U<z>[3,+INFINITY)" becomes
                // "[3,+INFINITY)". Each marker is swapped for '?', trimmed and restored, which
                // assumes the text has no '?' of its own.
                vInterval = vInterval.Replace("<Z>U<z>", "?").Trim('?').Replace("?", "<Z>U<z>");
                vInequality = vInequality.Replace("<Z>U<z>", "?").Trim('?').Replace("?", "<Z>U<z>");
                // The set-builder form lists its conditions comma-separated, so every " and " and
                // " or " becomes a comma and stray end commas are trimmed.
                vSoE = vSoE.Replace(" and ", ",").Replace(" or ", ",").Trim(',');
                if (IntervalOnly == true)
                {
                    // Single step: the interval text, with the domain explanation attached.
                    T_ANS.add(vInterval, "The domain is all values of #" + Var + "# that make the expression defined.");
                }
                else
                {
                    // Full answer: one ProbStep carrying the explanation, then the interval form,
                    // then the set form; the inequality form is not included.
                    ProbStep domainStep = new ProbStep();
                    domainStep.Add(new Explanation("The domain is all values of {0} that make the expression defined.", Var));
                    domainStep.Add(new Explanation("{0}", vInterval));
                    domainStep.Add(new Explanation("{0}", vSoE));
                    T_ANS.Add(domainStep);
                }

            }
            else//else for in the case of the graph is a single line with 0 intercepts
            {
                // With no boundary values, the domain is written as the set of all real numbers.
                T_ANS.add("<Z>SET," + Var + "|" + Var + "<Z>E<z><Z>R<z><z>", "The domain is all real numbers.");
            }

            return T_ANS;
        }

        /// <summary>
        /// Determine whether a given value in the interval is defined
        /// </summary>
        /// <param name="value"></param>
        /// <returns>a boolean type, true if defined, else false</returns>
        private bool IsValid(double value)
        {
            // Starts false; only the branches below can set it to true.
            bool isDefined = false;

            // A radical expression with no variable in any denominator, inside or outside the
            // radical, counts as defined whatever the value. The one exception is when
            // IsDenomEqualToRadicalContainsVariable holds.
            if (CEqTxt.isRadical && !new RadicalExprStr(CEqTxt.str).insideRadical().hasVarInDenom()
                && !CEqTxt.HasVarInDenom())
            {
                if (!CEqTxt.IsDenomEqualToRadicalContainsVariable())
                {
                    isDefined = true;
                }
            }
            else
            {
                // Otherwise the value must be a finite number within ±100000; NaN, infinity, or
                // e.g. 250000 all count as undefined.
                isDefined = !value.Equals(Double.NaN) && !Double.IsInfinity(value) &&
                    value <= 100000d && value >= -100000d;
            }

            return isDefined;
        }


        /// <summary>
        /// Solves the current equation for y, then hands the resulting function, renamed to f(x),
        /// to FunctionOper for its behaviour steps; the solving steps come first in the output.
        /// </summary>
        public new StepHolder FuncBehavior()
        {
            StepHolder funcStep = new StepHolder();
            string funcProb = CEqTxt.str;
            EquationOperCore eqnForSol = new EquationOperCore(funcProb, ProbInfo, "y", funcProb);

            funcStep.merge(eqnForSol.Solve());
            funcStep.CreateMoreSteps("Solve the equation for #y#.");
            StepHolder funcBehavior = new StepHolder();
            if (funcStep.last != "")
            {
                // If solving produced no last step, the original equation text is used unchanged.
                funcProb = funcStep.last;
            }
            // Replace swaps every "y" character in the text for "f(x)", not only the variable.
            FunctionOper FuncOper = new FunctionOper(funcProb.Replace("y", "f(x)"), ProbInfo);
            funcBehavior = FuncOper.funcBehavior();
            funcStep.merge(funcBehavior);

            return funcStep;
        }

        public StepHolder Stddev()
        {
            StepHolder sd = new StepHolder();
            // The solved right side may list several comma-separated roots; a solution like "-4,4"
            // gives the candidates -4 and 4.
            StepHolder stepSdSolve = Solve();
            string sdAns = stepSdSolve.rightSide();
            sd.merge(stepSdSolve, "The standard deviation #<Z>sigma<z># is the positive square root of the variance #<Z>sigma<z>^2^#. Assuming that #s# is the values of the square root, find #s#.");
            string finalVal = "";
            // Keeps the last candidate that ExprStr does not mark as negative. If every candidate
            // is negative, finalVal stays empty and the answer reads "sigma=".
            foreach (string sdPossAns in sdAns.Split(','))
            {
                if (!(new ExprStr(sdPossAns)).isNegative)
                {
                    finalVal = sdPossAns;
                }
            }
            sd.add("<Z>sigma<z>=" + finalVal, "The standard deviation #<Z>sigma<z># is the positive #s# value.");

            return sd;
        }

        public StepHolder CheckForNoVarToEvaluate()
        {
            StepHolder answer = new StepHolder();
            // Applies when the left side is a function evaluation with no right side and the right
            // side has no variable. The right side is simplified and shown after the prefix
            // "LeftSide=".
            if (new EquationStr(CEqTxt.LeftSide.str).IsFuncEvalNoRightSide && !CEqTxt.RightSide.hasVariableNoConst)
            {
                StepHolder rHs = (new PolyOper(CEqTxt.RightSide.str, ProbInfo)).simplify(false);
                answer.startPoly = CEqTxt.LeftSide.str + "=";
                answer.merge(rHs, "Simplify the right side.");
                // CEqTxt is replaced by the final step (or the original text), and problemComplete
                // marks the problem as finished.
                CEqTxt = new EquationStr(answer.lastOrOriginal(CEqTxt.str));
                answer.problemComplete = true;
            }
            else if (new EquationStr(CEqTxt.RightSide.str).IsFuncEvalNoRightSide && !CEqTxt.LeftSide.hasVariableNoConst)
            {

                StepHolder rHs = (new PolyOper(CEqTxt.LeftSide.str, ProbInfo)).simplify(false);
                answer.endPoly = "=" + CEqTxt.RightSide.str;
                answer.merge(rHs, "Simplify the left side.");
                CEqTxt = new EquationStr(answer.lastOrOriginal(CEqTxt.str));
                answer.problemComplete = true;
            }
            return answer;
        }

        /// <summary>
        /// Builds an f(var) definition from the current equation and returns FunctionOper's min/max
        /// steps after the steps that prepared it.
        /// </summary>
        public StepHolder MinMaxOfQuadratic()
        {
            StepHolder answer = new StepHolder();
            string funcProb = "";
            string varString = "";
            // With one non-constant variable, the equation is set equal to zero and its left side
            // becomes f(var). Otherwise it is solved first and the second non-constant variable
            // names the function of the right side. In both cases CEqTxt is read after that call.
            if (CEqTxt.variableNoConstantsCount == 1)
            {
                varString = CEqTxt.varListNoConstants(0);
                answer.merge(SetEqualToZero());
                funcProb = "f(" + varString + ")=" + CEqTxt.LeftSide.str;
            }
            else
            {
                answer.merge(Solve());
                varString = CEqTxt.varListNoConstants(1);
                funcProb = "f(" + varString + ")=" + CEqTxt.RightSide.str;
            }
            answer.merge(new FunctionOper(funcProb, ProbInfo).MinMaxOfQuadratic());
            return answer;
        }

    }
}
