/*
 * Turns an equation paired with an interval into a StepHolder of explained solution steps, for
 * several interval tasks: solving within the interval, average rate of change, an Intermediate
 * Value Theorem root check, root mean square and area under the curve. The constructor parses the
 * problem text once into `_cEqIntTxt`, and every public method reads and rewrites that shared
 * object. Several methods replace `_cEqIntTxt.Equation` with the solved form, and EquationInterval
 * can swap the interval bounds in place. A second call on the same instance therefore starts from
 * the state the first call left behind. Each method either returns early with a "No Solution" step
 * or builds its answer as text and simplifies it through `Core.PolyOper`.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using System;
using System.Collections.Generic;
using System.Linq;

using Solver2.Parser;

namespace Solver.Equations.Other
{
    class EquationIntervalOper
    {
        /// <summary>
        /// Holds the parsed equation and interval for all methods. Its Equation field is reassigned
        /// as methods solve, and its bounds may be swapped, so it is mutable state shared across
        /// calls.
        /// </summary>
        private readonly EquationIntervalStr _cEqIntTxt;
        private readonly Input.ProblemInfo _probInfo;        
        
        public EquationIntervalOper(string prob, Input.ProblemInfo problemInfo)
        {
            // The problem string is parsed only here, so every method works on the same parsed
            // equation and interval.
            _cEqIntTxt = new EquationIntervalStr(prob);
            _probInfo = problemInfo;
        }

        /// <summary>
        /// Solves the equation for its first variable, then picks the solutions that fall in the
        /// interval. Trig general solutions with a parameter n are expanded into concrete values.
        /// Other equations have each solution tested against the interval one by one.
        /// </summary>
        public StepHolder EquationInterval()
        {
            StepHolder final = new StepHolder();
            // `cEquation` keeps the equation as it was before solving. The field is replaced by a
            // new EquationStr below, but the later hasTrig checks still read this original.
            EquationStr cEquation = _cEqIntTxt.Equation;
            ExprStr rightVarExpr = new ExprStr(_cEqIntTxt.Equation.str);
            string mainVar = rightVarExpr.getVar(0);//only check the first variable as the parameter
            // Only a trig equation whose interval has no PI needs an explicit angle mode. It is
            // radians if either bound is judged to be in radians, and degrees otherwise. All other
            // cases solve with the default mode.
            if(_cEqIntTxt.Equation.hasTrig && !(new PolyStr(_cEqIntTxt.Interval.str).hasPI))
            {
                bool isRad = global::Solver2.Node.DetermineIfInRadians(SolverParser.MakeNode(_cEqIntTxt.Interval.leftBound)) || global::Solver2.Node.DetermineIfInRadians(SolverParser.MakeNode(_cEqIntTxt.Interval.rightBound));
                final.merge(new EquationOperCore(_cEqIntTxt.Equation.str, _probInfo, mainVar, ""){isRadians = isRad, isDegrees = !isRad}.Solve());                
            }
            else
            {
                final.merge(new EquationOperCore(_cEqIntTxt.Equation.str, _probInfo, mainVar, "").Solve());                
            }
            // From here on, `_cEqIntTxt.Equation` is the solved form, falling back to the original
            // text when solving yields nothing.
            _cEqIntTxt.Equation = new EquationStr(final.lastOrOriginal(_cEqIntTxt.Equation.str));
            List<string> listValues = new List<string>();
            List<string> listNvalues = new List<string>();

            // Compares the bounds as decimals and swaps them so the left one is the smaller. For
            // example, bounds 5 and 1 become 1 and 5. This changes the shared interval, so later
            // methods also see it.
            if (new ExprStr(_cEqIntTxt.Interval.leftBound).toDecimal() > new ExprStr(_cEqIntTxt.Interval.rightBound).toDecimal())
            {
                string temp = _cEqIntTxt.Interval.rightBound;
                _cEqIntTxt.Interval.rightBound = _cEqIntTxt.Interval.leftBound;
                _cEqIntTxt.Interval.leftBound = temp;
            }
            // If the equation is not solved for mainVar, both lists stay empty and the answer
            // becomes just "mainVar=".
            if (_cEqIntTxt.Equation.get_equationComplete(mainVar))
            {
                // Trig solutions containing n are treated as families: each comma-separated piece
                // is split at a backslash into a base value and a period. For example, a piece
                // "B\Pn" gives base B and period P, since every "n" is removed from the second
                // part.
                if(cEquation.hasTrig && _cEqIntTxt.Equation.RightSide.hasVariable("n"))
                {
                    foreach(string sol in _cEqIntTxt.Equation.RightSide.str.Split(Convert.ToChar(",")))
                    {
                        string period = sol.Split(Convert.ToChar("\\"))[1].Replace("n", "");
                        string periodDecimal = new ExprStr(period).toDecimalStr();
                        string baseSol = sol.Split(Convert.ToChar("\\"))[0];
                        string baseDecimal = new ExprStr(baseSol).toDecimalStr();
                        // The base value (the k=0 member) is kept only if its decimal lies in the
                        // interval. It is simplified first and skipped if it, or its form without
                        // a leading '+', is already listed.
                        if (_cEqIntTxt.Interval.valInsideSet(baseDecimal))
                        {
                            string baseValue = baseSol;
                            StepHolder baseSimplified = new Core.PolyOper(baseValue, _probInfo).simplify(false);
                            if (baseSimplified.last != "")
                            {
                                baseValue = baseSimplified.last;
                            }
                            if (!listValues.Contains(baseValue) && !listValues.Contains(baseValue.TrimStart('+')))
                            {
                                listValues.Add(baseValue);
                            }
                        }
                        // Walks k = -1, -2, … down to -25 and stops at the first k whose decimal
                        // value base + k·period leaves the interval. For example, base 0.5, period
                        // 6.28 and interval [-7,7] give k=-1 → -5.78 (kept), then k=-2 → -12.06,
                        // which ends the loop.
                        for (int k = -1; k >= -25; k--)
                        {
                            if (!_cEqIntTxt.Interval.valInsideSet(Convert.ToString(double.Parse(baseDecimal) + k * double.Parse(periodDecimal))))
                            {
                                break;
                            }
                            // The kept value is built symbolically from the base, k and the period
                            // text, not from the decimal, so the answer stays exact after
                            // simplification.
                            string negValue = baseSol + new ExprStr(Convert.ToString(k)).addplus() + "(" + period + ")";
                            StepHolder negSimplified = new Core.PolyOper(negValue, _probInfo).simplify(false);
                            if (negSimplified.last != "")
                            {
                                negValue = negSimplified.last;
                            }
                            if (!listValues.Contains(negValue) && !listValues.Contains(negValue.TrimStart('+')))
                            {
                                listValues.Add(negValue);
                                // An n label is recorded only when a new value is added. Base
                                // values get no label, so listNvalues can be shorter than
                                // listValues.
                                listNvalues.Add("#" + Convert.ToString(k) + "#");
                            }
                        }
                        // Mirrors the negative walk for k = 1 to 25. It stops at the first value
                        // outside the interval, so at most 25 shifted values are taken per
                        // direction.
                        for (int k = 1; k <= 25; k++)
                        {
                            if (!_cEqIntTxt.Interval.valInsideSet(Convert.ToString(double.Parse(baseDecimal) + k * double.Parse(periodDecimal))))
                            {
                                break;
                            }
                            string posValue = new ExprStr(baseSol).addplus() + new ExprStr(Convert.ToString(k)).addplus() + "(" + new ExprStr(period).addplus() + ")";
                            StepHolder posSimplified = new Core.PolyOper(posValue, _probInfo).simplify(false);
                            if (posSimplified.last != "")
                            {
                                posValue = posSimplified.last;
                            }
                            if (!listValues.Contains(posValue) && !listValues.Contains(posValue.TrimStart('+')))
                            {
                                listValues.Add(posValue);
                                // Positive labels also name the solution family they came from,
                                // unlike the negative labels.
                                listNvalues.Add("#" + k + "# for #" + sol + "#");
                            }
                        }
                    }
                }
                else if(_cEqIntTxt.Equation.variableNoConstantsCount == 1)
                {
                    listValues.Add(_cEqIntTxt.Equation.RightSide.str);
                }
                else
                {
                    // More than one variable means the interval cannot pin down a solution, so the
                    // method stops here with a No Solution step.
                    final.add("No Solution", "The equation can not be solved. The given interval accounts for only one variable, but #" + _cEqIntTxt.Equation.variableCount + "# are present in the equation #" + _cEqIntTxt.Equation.str + "#.");
                    return final;
                }
            }
            string ans = mainVar + "=";
            // Joins the values after "mainVar=", e.g. ["1","3"] → "x=1,3,", and the next line
            // trims the trailing comma.
            ans = listValues.Aggregate(ans, (current, a) => current + (a + ","));
            ans = ans.TrimEnd(Convert.ToChar(","));            
            string ansN = listNvalues.Aggregate("", (current, n) => current + (n + ","));
            string explain;
            // Chooses the explanation. If any n labels were produced, they are listed. A non-trig
            // equation just says it was solved. A trig equation with no shifted values says only
            // the base solutions fit.
            if (ansN != "")
            {
                ansN = ansN.TrimEnd(Convert.ToChar(","));
                explain = "Find the values of n that produce a value within the interval #" + _cEqIntTxt.Interval.GetIntervalNotation() + "#.  In this case, #n=#" + ansN + " all produce solutions within the defined interval.";
            }
            else if (!_cEqIntTxt.Equation.hasTrig)
            {
                explain = "Solve the equation for #" + mainVar + "#.";
            }
            else
            {
                explain = "Find the values of n that produce a value within the interval #" + _cEqIntTxt.Interval.GetIntervalNotation() + "#.  In this case, the base solutions are the only solutions within the defined interval.";
            }
            final.add(ans, explain);
            // Only non-trig equations (judged on the pre-solve equation) have each solution
            // checked against the interval here. Trig values were already filtered while
            // expanding.
            if(!cEquation.hasTrig)
            {
                string tempAns = mainVar + "=";
                bool ai = true;
                StepHolder tfs = new StepHolder();
                foreach (string sol in ans.Replace(mainVar + "=", "").Split(Convert.ToChar(",")))
                {
                    // `ai` starts true and is cleared by any solution whose text has no "i". It
                    // stays true only if every solution contains an "i".
                    if (!sol.Contains("i"))
                    {
                        ai = false; //not all imaginary
                    }
                    // A rejected value gets a step. The running answer is shown as a third
                    // explanation only once at least one value has been accepted, since before
                    // that it would read just "x=".
                    if(!_cEqIntTxt.Interval.valInsideSet(sol))
                    {
                        if (tempAns != mainVar + "=")
                        {
                            tfs.Add(new ProbStep
                            {
                                new Explanation("The interval {0} does not contain {1}. It is not part of the final solution.", _cEqIntTxt.Interval.GetIntervalNotation(), sol),
                                new Explanation("{0} is not on the interval", sol),
                                new Explanation("{0}", tempAns)
                            });
                        }
                        else
                        {
                            tfs.Add(new ProbStep
                            {
                                new Explanation("The interval {0} does not contain {1}. It is not part of the final solution.", _cEqIntTxt.Interval.GetIntervalNotation(), sol),
                                new Explanation("{0} is not on the interval", sol),
                            });
                        }
                    }
                    else
                    {
                        // Accepted values are appended to the running answer with commas, and each
                        // acceptance step shows the answer so far.
                        if(tempAns == mainVar + "=")
                        {
                            tempAns += sol;
                        }
                        else
                        {
                            tempAns = tempAns + "," + sol;
                        }
                        tfs.Add(new ProbStep
                        {
                            new Explanation("The interval {0} contains {1}. Add it to the final solution.", _cEqIntTxt.Interval.GetIntervalNotation(), sol),
                            new Explanation("{0} is on the interval", sol),
                            new Explanation("{0}", tempAns)
                        });
                    }
                }
                // The final wording is plural when the accepted answer contains a comma, and
                // singular otherwise.
                if (tempAns != mainVar + "=")
                {
                    string temp = "";
                    if (tempAns.Contains(","))
                    {
                        temp = "The final solutions for #" + mainVar + "# within the given interval are #" + tempAns + "#.";
                    }
                    else
                    {
                        temp = "The final solution for #" + mainVar + "# within the interval is #" + tempAns + "#.";                        
                    }
                    tfs.add(tempAns, temp);
                }
                // If nothing was accepted, the per-solution steps end with a No Solution step.
                if (tempAns == mainVar + "=")
                {
                    tfs.add("No Solution", "No values of #" + mainVar + "# fall on the interval #" + _cEqIntTxt.Interval.str + "#. The equation has no solution over the interval.");
                }
                // When every candidate contains "i", the per-solution steps in `tfs` are dropped
                // and a single imaginary-only No Solution step is added instead. Otherwise all of
                // `tfs` is appended.
                if (ai)
                {
                    final.add("No Solution", "All of the potential values for #" + mainVar + "# contain an imaginary component and, as such, do not fall on the interval #" + _cEqIntTxt.Interval.str + "#. The equation has no solution over the interval.");
                }
                else
                {
                    final.merge(tfs);
                }
            }
            
            return final;
        }        
        /// <summary>
        /// Computes (f(b) − f(a)) / (b − a) by substituting the interval bounds into the equation
        /// solved for y. It needs y plus exactly one other non-constant variable, which is the
        /// input variable.
        /// </summary>
        public StepHolder AlgebraicAvgRateOfChange()
        {
            StepHolder final = new StepHolder();
            // Builds a separate EquationStr from the text, so the completeness check below uses a
            // fresh parse rather than the shared object.
            EquationStr cEquation = new EquationStr(_cEqIntTxt.Equation.str);
            EquationOperCore EquationMY = new EquationOperCore(cEquation.str, _probInfo, "y");
            string second_Var = "x";
            if (_cEqIntTxt.Equation.hasVariable("y") && _cEqIntTxt.Equation.variableNoConstantsCount == 2)
            {
                // The input variable is whichever of the first two listed variables is not y.
                second_Var = _cEqIntTxt.Equation.varList(1) == "y" ? _cEqIntTxt.Equation.varList(0) : _cEqIntTxt.Equation.varList(1);
                if (!cEquation.EquationComplete)
                {
                    final.merge(EquationMY.Solve(), "Solve the equation for #y# in terms of #" + second_Var + "#.");
                    // The shared equation is replaced by the last solve step, so RightSide below
                    // is the expression in the input variable.
                    _cEqIntTxt.Equation = new EquationStr(final.last);
                }
                
            }
            else
            {
                final.add("No solution", "#" + _cEqIntTxt.Equation.str + "# is not a function #y# in terms of one variable.");
                return final;
            }
            // An invalid interval shows up as getInequality returning the text "No Solution", and
            // the method stops without computing a rate.
            if(_cEqIntTxt.Interval.getInequality == "No Solution")
            {
                final.add("No Solution", "The rate of change can't be calculated because the input interval is invalid.");
                return final;
            }
            StepHolder formulaStep = new StepHolder();
            formulaStep.add("#(f(" + _cEqIntTxt.Interval.rightBound + ")-f(" + _cEqIntTxt.Interval.leftBound + "))/((" + _cEqIntTxt.Interval.rightBound + ")-(" + _cEqIntTxt.Interval.leftBound + "))#", "The Average Rate of Change of a function can be found by calculating the change in #y# values of the two points divided by the change in #" + second_Var + "# values of the two points.");
            // Substitution is a plain text Replace, so every occurrence of the variable's text is
            // replaced. For example, right side "x^2" with bounds 1 and 3 gives "((3)^2)" and
            // "((1)^2)". The denominator built next is "((3)-(1))".
            EquationStr rightBoundPlugin = new EquationStr("(" + _cEqIntTxt.Equation.RightSide.str.Replace(second_Var, "(" + _cEqIntTxt.Interval.rightBound + ")") + ")");
            EquationStr leftBoundPlugin = new EquationStr("(" + _cEqIntTxt.Equation.RightSide.str.Replace(second_Var, "(" + _cEqIntTxt.Interval.leftBound + ")") + ")");
            EquationStr itemDiff = new EquationStr("((" + _cEqIntTxt.Interval.rightBound + ")-(" + _cEqIntTxt.Interval.leftBound + "))");
            string fxString = "(" + rightBoundPlugin + "-" + leftBoundPlugin.removeFrontOper() + ")/" + itemDiff;
            formulaStep.add(fxString, "Substitute the equation #" + _cEqIntTxt.Equation.str + "# for #f(" + _cEqIntTxt.Interval.rightBound + ")# and #f(" + _cEqIntTxt.Interval.leftBound + ")#, replacing #" + second_Var + "# in the function with the corresponding #" + second_Var + "# value.");
            final.merge(formulaStep, "Substitute using the average rate of change formula.");

            StepHolder simplifyStep = new StepHolder();
            // The whole quotient is simplified in one pass, and its last result is reported as the
            // rate.
            simplifyStep.merge(new Core.PolyOper(fxString, _probInfo).simplify(false));
            final.merge(simplifyStep, "Simplify the expression.");
            
            final.startPoly = "";
            final.add(simplifyStep.last, "The average rate of change is #" + simplifyStep.last + "#.");
            return final;
        }
        
        /// <summary>
        /// Applies the Intermediate Value Theorem. It rewrites the equation as y = f(x) or as zero
        /// on one side, checks that f has no domain break in [a,b], and evaluates f(a) and f(b). If
        /// 0 lies between those values, it solves f(x)=0 and keeps the roots inside the interval.
        /// </summary>
        public StepHolder ProveRootOnInterval()
        {
            StepHolder final = new StepHolder();
            EquationOperCore EquationMY = new EquationOperCore(_cEqIntTxt.Equation.str, _probInfo, "y");
            if (_cEqIntTxt.Equation.hasVariable("y"))
            {
                final.merge(EquationMY.Solve(), "Solve the equation for #y# in terms of #x#.");
                _cEqIntTxt.Equation = new EquationStr(final.lastOrOriginal(_cEqIntTxt.Equation.str));
            }
            else
            {
                // Without y, the terms are moved so one side is zero, unless the left side already
                // is zero.
                if (!_cEqIntTxt.Equation.LeftSide.isZero())
                {
                    final.merge(EquationMY.MoveSides(), "Simplify the equation.");
                    _cEqIntTxt.Equation = new EquationStr(final.lastOrOriginal(_cEqIntTxt.Equation.str));
                }
            }
            if (_cEqIntTxt.Interval.getInequality == "No Solution")
            {
                final.add("No Solution", "The input interval is invalid and can't be used to prove there is a root on it.");
                return final;
            }
            string Interval1 = "[" + _cEqIntTxt.Interval.leftBound + "," + _cEqIntTxt.Interval.rightBound + "]";
            final.add("u=f(c)=0", "The Intermediate Value Theorem states that, if #f# is a real-valued continuous function on the interval #[a,b]#, and #u# is a number between #f(a)# and #f(b)#, then there is a #c# contained in the interval #[a,b]# such that #f(c)=u#.");
            CompoundPolyOper fPOper = new CompoundPolyOper(_cEqIntTxt.Equation.str, _probInfo);
            final.merge(fPOper.findDomain(), "Find the domain of the function #" + _cEqIntTxt.Equation.str + "# to determine if #f# is continuous.");
            // Reads the excluded points from the domain step's text: everything before the first
            // "<", split on commas. This is used only when the domain is not all real numbers.
            string[] domainArray = final.last.Split(Convert.ToChar("<"))[0].Split(Convert.ToChar(","));
            bool functionContinuous = true;
            if (!final.allRealNumbers) //if domain is continuous then no discontinuities exist as checked below.
            {
                foreach (string discString in domainArray)
                {
                    string discString_trimmed = discString.TrimStart(Convert.ToChar("(")).TrimEnd(Convert.ToChar(")"));
                    // A break makes f discontinuous if it lies in the interval or equals a bound
                    // textually once "x$" and "+" are stripped. The equality tests catch a point
                    // written exactly like a bound.
                    if (_cEqIntTxt.Interval.valInsideSet(discString_trimmed.Replace("x$", "")) || discString_trimmed.Replace("x$", "").Replace("+","") == _cEqIntTxt.Interval.leftBound || discString_trimmed.Replace("x$", "").Replace("+", "") == _cEqIntTxt.Interval.rightBound) //is inside set
                    {
                        functionContinuous = false; //is discontinuous
                    }
                }
            }
            if (functionContinuous)
            {
                //do f(a)                
                final.startPoly = "#f(" + _cEqIntTxt.Interval.leftBound + ")=#";
                // f(a) is found by replacing every "x" in the right side with the parenthesised
                // left bound and simplifying. startPoly labels these steps as f(a)=…, and f(b)
                // below works the same way.
                StepHolder fPOper_a = new StepHolder();
                fPOper_a.merge(new Core.PolyOper(_cEqIntTxt.Equation.RightSide.str.Replace("x", "(" + _cEqIntTxt.Interval.leftBound + ")"), _probInfo).simplify(false));
                final.merge(fPOper_a, "Calculate #f(a)=f(" + _cEqIntTxt.Interval.leftBound + ")=" + _cEqIntTxt.Equation.RightSide.str.Replace("x", "(" + _cEqIntTxt.Interval.leftBound + ")") + "#.");
                //do f(b)
                final.startPoly = "#f(" + _cEqIntTxt.Interval.rightBound + ")=#";
                StepHolder fPOper_b = new StepHolder();
                fPOper_b.merge(new Core.PolyOper(_cEqIntTxt.Equation.RightSide.str.Replace("x", "(" + _cEqIntTxt.Interval.rightBound + ")"), _probInfo).simplify(false));
                final.merge(fPOper_b, "Calculate #f(b)=f(" + _cEqIntTxt.Interval.rightBound + ")=" + _cEqIntTxt.Equation.RightSide.str.Replace("x", "(" + _cEqIntTxt.Interval.rightBound + ")") + "#.");
                final.startPoly = "";
                string minMax;                
                // Orders the two values so minMax reads [smaller, larger]. For example, f(a)=3 and
                // f(b)=-2 give "[-2,3]".
                if (new ExprStr(fPOper_a.last).toDecimal() > new ExprStr(fPOper_b.last).toDecimal())
                {
                    minMax = "[" + fPOper_b.last + "," + fPOper_a.last + "]";
                }
                else
                {
                    minMax = "[" + fPOper_a.last + "," + fPOper_b.last + "]";
                }
                
                // If 0 is outside [min(f(a),f(b)), max], the theorem gives no root, and the method
                // says so without solving.
                if (!(new IntervalStr(minMax).valInsideSet("0")))
                {
                    final.add("There is no root on the interval.", "#0# is not on the interval #" + minMax + "#.");
                }
                else
                {
                    // When the left side holds a variable such as y, the method solves "0=" right
                    // side. Otherwise the equation is already in zero form and is solved as it
                    // stands.
                    if (_cEqIntTxt.Equation.LeftSide.hasVariable())
                    {
                        EquationOperCore EquationMY2 = new EquationOperCore("0=" + _cEqIntTxt.Equation.RightSide.str, _probInfo, "x");
                        final.merge(EquationMY2.Solve(), "Since #0# is on the interval #" + minMax + "#, solve the equation for #x# at the root by setting #" + _cEqIntTxt.Equation.LeftSide.str +"# to #0# in #" + _cEqIntTxt.Equation + "#.");                        
                    }
                    else
                    {
                        EquationOperCore EquationMY2 = new EquationOperCore(_cEqIntTxt.Equation.str, _probInfo, "x");
                        final.merge(EquationMY2.Solve(), "Since #0# is on the interval #" + minMax + "#, solve the equation for #x# at the root.");
                    }
                    string intersections = "";                    
                    
                    // Parses the solve result by stripping a leading "+" and "x=", then splitting
                    // on commas. Only roots whose decimal value lies in the interval are kept. For
                    // example, "x=-1,2" on [0,3] keeps "x=2".
                    foreach(string solution in final.last.TrimStart(Convert.ToChar("+")).Replace("x=","").Split(Convert.ToChar(",")))
                    {
                        if (_cEqIntTxt.Interval.valInsideSet(new ExprStr(solution).toDecimalStr()))
                        {
                            intersections = intersections + ",x=" + solution;
                        }
                    }
                    intersections = intersections.TrimStart(Convert.ToChar(","));
                    final.add(new ProbStep {
                        Explanation.MakeWordExplanation("The Intermediate Value Theorem states that there is a root {0} on the interval {1} because {2} is a continuous function on {3}.","f(c)=0",minMax,"f",Interval1),
                        new Explanation("The roots on the interval {0} are located at {1}.", Interval1, intersections)
                    });
                }
            }
            else
            {
                // A discontinuity in [a,b] means the theorem does not apply, so no values are
                // computed.
                final.add(new ProbStep {
                    Explanation.MakeWordExplanation("The Intermediate Value Theorem cannot be used to find a root on the interval {0}.", Interval1),
                    new Explanation("{0} is not a continuous function on the interval {1}.",  _cEqIntTxt.Equation.str, Interval1),
                });
            }
            return final;
        }        

        /// <summary>
        /// Builds the root mean square √(1/(b−a)·∫ₐᵇ f²) as text. It shows the general and
        /// substituted formulas, evaluates the integral of the squared right side, then simplifies
        /// the whole expression.
        /// </summary>
        public StepHolder RootMeanSquare()
        {
            StepHolder final = new StepHolder();
            ExprStr cLeftExpr = new ExprStr(_cEqIntTxt.Equation.LeftSide.str);
            // If the left side's coefficient is not "+1" or it has an exponent, the sides are
            // swapped so the function being squared ends up on the right.
            if (cLeftExpr.coefficient != "+1" || cLeftExpr.hasExp)
            {
                _cEqIntTxt.Equation = new EquationStr(_cEqIntTxt.Equation.RightSide.str + "=" + _cEqIntTxt.Equation.LeftSide.str);
            }   
            string b = _cEqIntTxt.Interval.rightBound;
            string a = _cEqIntTxt.Interval.leftBound;
            // The integration variable is the second listed variable, so the equation is expected
            // to name two variables, such as y and the input.
            string variable = _cEqIntTxt.Equation.varList(1);
            Calculus.IntegralStr cCalcSt = new Calculus.IntegralStr() {RangeHigh = new ExprStr(b), RangeLow = new ExprStr(a), Var = variable};
            string function = cCalcSt.get_integralSymbol("[f(" + variable + ")]^2^",false);
            string functionPostSub = "f「rms」=~;2;(1/(b-a)*<A>integral,a,b,(f(" + variable + ")^2^)," + variable + "<a>)~";
            final.add(new ProbStep { new Explanation("The Root Mean Square (RMS) of a function {0} over a specified interval {1} is the square root of the arithmetic mean (average) of the squares of the original values.", "f", "[a,b]"), new Explanation("{0}", functionPostSub) } );
            function = cCalcSt.get_integralSymbol("(" + _cEqIntTxt.Equation.RightSide.str + ")^2^",false);
            // Replacing "--" with "+" tidies b − a for a negative lower bound, e.g. "3--2" becomes
            // "3+2".
            final.add(new ProbStep { new Explanation("Substitute the actual values into the formula for the root mean square of a function.", new string[0]), new Explanation("{0}", (("f「rms」=~;2;(+1/(" + b + "-" + a + ")*[").Replace("--", "+") + function + "])~")) } );
            final.merge(new Calculus.IntegralOper(function, _probInfo, false).Evaluate(), "Evaluate the integral.");
            // The final simplification runs only if integration produced a result. Spaces in that
            // result are replaced with "*" before it is inserted into the formula.
            if (final.last != "")
            {
                final.startPoly = "f「rms」=";
                final.merge(new Core.PolyOper(new EquationStr((("f「rms」=~;2;(+1/(" + b + "-" + a + ")*[").Replace("--", "+") + final.last.Replace(" ", "*")).ToString()).RightSide.str + "])~", _probInfo).simplify(false), "Simplify the root mean square formula.");
                final.startPoly = "";
            }
            return final;
        }

        /// <summary>
        /// Solves the equation for y, then passes "f(x)=" with the solved right side plus the
        /// interval text to FunctionIntervalOper. Its area steps are appended after the solve
        /// steps.
        /// </summary>
        public StepHolder AreaUnderTheCurve()
        {
            StepHolder final = new StepHolder();
            EquationOper equation = new EquationOper(_cEqIntTxt.Equation.str, _probInfo, "y");
            final.merge(equation.Solve());
            Functions.Others.FunctionIntervalOper fIntOper = new Functions.Others.FunctionIntervalOper("f(x)=" + new EquationStr(final.lastOrOriginal(_cEqIntTxt.Equation.str)).RightSide.str + "," + _cEqIntTxt.Interval.str, _probInfo);            
            StepHolder steps = fIntOper.AreaUnderTheCurve();
            final.merge(steps);
            return final;
        }
    }
}
