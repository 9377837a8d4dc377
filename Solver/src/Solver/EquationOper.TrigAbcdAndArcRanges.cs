/*
 * Builds step-by-step solutions for trigonometric equations: vertical asymptotes of secant and
 * cosecant graphs, zeros, an inverse's solved form, the a, b, c, d coefficients of a·trig(bx+c)+d,
 * and the ranges of the arc functions. These methods share the instance state CEqTxt and Var with
 * the rest of the partial class. Zeros sets Var, and InverseRange also replaces CEqTxt, so calls
 * made after them see the changed values. FindTrigABCD returns a dictionary that the ArcSinRange
 * to ArcSecRange methods read by the keys a, b, c and d. In every expression string the backtick
 * stands for π, as the replacement with 3.1415926535 in AsymSecCsc shows.
 */
using System;
using System.Collections.Generic;
using Solver.Equations;

namespace Solver
{
    partial class EquationOper : Equations.EquationOperCore
    {
        /// <summary>
        /// Finds the vertical asymptotes of y=a·sec(bx+c)+d or y=a·csc(bx+c)+d. It sets the inside
        /// of the function equal to each end of the basic period and solves both equations. It then
        /// shows the period 2π/|b|. Finally it builds one general asymptote equation and 41 numeric
        /// asymptote lines for the graph.
        /// </summary>
        private StepHolder AsymSecCsc(Equations.ConicStr cc)
        {
            StepHolder sh = new StepHolder();
            // The choice between secant and cosecant decides every endpoint in this method: (-π/2,
            // 3π/2) for secant, (0, 2π) for cosecant. It also decides the graph offset of half a
            // period.
            bool isSecant = cc.hasSec;
            // The steps from Solve are merged first, so they come before the asymptote steps in
            // the holder.
            sh.merge(Solve());
            TrigTermStr ttCSN = new TrigTermStr(CEqTxt.RightSide.str);
            string insideVar = "";
            foreach (CompoundExprStr cf in ttCSN.inside.getExprAll())
            {
                if (cf.hasVariable()) { insideVar = cf.frontExpr.coefficient; } //This is b as in bx+c - We need to find b before destroying the expression.
            }
            // cscVar is the first variable on the right side. It is the variable each inside
            // equation is solved for.
            string cscVar = CEqTxt.RightSide.getVarNoConstants(0);
            string CSNeqn = "";
            string CSNASEqns = "";
            if (isSecant)
            {
                sh.add(ttCSN.inside + "=-`/2", "For any #y=sec(" + cscVar + ")#, vertical asymptotes occur at # x=`/2+n` #, where #n# is an integer. Use the basic period for #y=sec(" + cscVar + ")#, #(-`/2,3`/2)#, to find the vertical asymptotes for #" + CEqTxt.str + "#. Set the inside of the secant function, bx+c, for #y=asec(bx+c)+d# equal to #-`/2# to find where the vertical asymptote occurs for #" + CEqTxt.str + "#.");
            }
            else
            {
                sh.add(ttCSN.inside + "=0", "For any #y=csc(" + cscVar + ")#, vertical asymptotes occur at # x=n` #, where #n# is an integer. Use the basic period for #y=csc(" + cscVar + ")#, #(0,2`)#, to find the vertical asymptotes for #" + CEqTxt.str + "#. Set the inside of the cosecant function, bx+c, for #y=acsc(bx+c)+d# equal to #0# to find where the vertical asymptote occurs for #" + CEqTxt.str + "#.");
            }
            StepHolder tempSolve1 = new StepHolder();
            // The inside is solved for the period's start on a separate holder so the sub-steps
            // can be grouped under one "Solve for" step. The holder's last step then gives the
            // first endpoint.
            tempSolve1.merge(new EquationOperCore(ttCSN.inside.str + (isSecant ? "=-`/2" : "=0"), ProbInfo, cscVar).Solve());
            tempSolve1.CreateMoreSteps("Solve for #" + cscVar + "#.");
            sh.merge(tempSolve1);
            // iE1 and iE2 are the last solved steps, such as "x=-`/4". Only the text after '=' is
            // used as the endpoint value.
            string iE1 = sh.last;
            if (isSecant)
            {
                sh.add(ttCSN.inside.str + "=3`/2", "Set the inside of the secant function #" + ttCSN.inside.str + "# equal to #3`/2#.");
            }
            else
            {
                sh.add(ttCSN.inside.str + "=2`", "Set the inside of the cosecant function #" + ttCSN.inside.str + "# equal to #2`#.");
            }
            StepHolder tempSolve2 = new StepHolder();
            tempSolve2.merge(new EquationOperCore(ttCSN.inside.str + (isSecant ? "=3`/2" : "=2`"), ProbInfo, cscVar).Solve());
            tempSolve2.CreateMoreSteps("Solve for #" + cscVar + "#.");
            sh.merge(tempSolve2);
            string iE2 = sh.last;
            sh.add("(" + iE1.Split('=')[1] + "," + iE2.Split('=')[1] + ")", "The basic period for #" + CEqTxt.str + "# will occur at #(" + iE1.Split('=')[1] + "," + iE2.Split('=')[1] + ")#, where #" + iE1.Split('=')[1] + "# and #" + iE2.Split('=')[1] + "# are vertical asymptotes.");
            StepHolder tempPolyAS = new StepHolder();
            string DiffPeriod = "";
            // When the inside has several terms, b is read again from the term that holds the
            // variable. This replaces any value picked up by the earlier scan.
            if (ttCSN.inside.numberOfTerms > 1)
            {
                PolyStr psdp = new PolyStr(ttCSN.inside.str);
                foreach (ExprStr es in psdp.getExprAll())
                {
                    if (es.hasVariableNoConst)
                    {
                        insideVar = es.coefficient;
                    }
                }
            }
            // For b=2 this is 2`/|2|, which PolyOper simplifies for the period step.
            DiffPeriod = "2`/|" + insideVar + "|";
            tempPolyAS.merge(new Core.PolyOper(DiffPeriod, ProbInfo).simplify(false));
            tempPolyAS.CreateMoreSteps("Find the period #2`/|b|# to find where the vertical asymptotes exist. Vertical asymptotes occur every half period.");
            sh.merge(tempPolyAS);
            // Asymptote lines are built only when exactly one variable appears inside. In any
            // other case CSNASEqns stays empty.
            if (ttCSN.inside.variableNoConstantsCount == 1)
            {
                // Secant asymptotes sit at (0.5+n)π and cosecant asymptotes at nπ. The offset is
                // that fraction of π.
                string xOffSet = isSecant ? ".5" : "0";
                // This branch handles a single-term inside whose coefficient is not ±1, as in
                // sec(2x).
                if (cscVar != "" && insideVar.TrimStart('+').TrimStart('-') != "1" && ttCSN.inside.numberOfTerms == 1)
                {
                    ExprStr efv = new ExprStr(insideVar);
                    string finFraction = "";
                    // The spacing is 1/b. A fractional b is flipped rather than divided, so b=2/3
                    // gives (3/2) and b=4 gives (1/4).
                    if (efv.IsFraction)
                    {
                        finFraction = "(" + efv.denominator.str + "/" + efv.numerator.str + ")";
                    }
                    else
                    {
                        finFraction = "(1/" + insideVar + ")";
                    }
                    finFraction = "(" + new Core.PolyOper(finFraction, ProbInfo).simplify(false).lastOrOriginal(finFraction) + ")";
                    // Every minus sign is removed so the spacing is positive: b=-2 gives (1/2),
                    // the same as b=2.
                    finFraction = finFraction.Replace("-", "");
                    // The general form is x=(1/b)·πn after simplifying. For b=2 that reads as x
                    // equal to half of πn.
                    CSNeqn = "x=" + new Core.PolyOper(finFraction + "`n", ProbInfo).simplify(false).lastOrOriginal(finFraction + "`n");
                    // Simplifying can leave two signs next to each other. Collapsing them turns
                    // "+-" into "-" and "--" into "+".
                    CSNeqn = CSNeqn.Replace("++", "+").Replace("+-", "-").Replace("-+", "-").Replace("--", "+");
                    sh.add(" " + CSNeqn, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + iE1.Split('=')[1] + "#, #" + iE2.Split('=')[1] + "# , and every #" + CSNeqn + "#, where #n# is an integer. This is half of the period.");
                    sh.hasVerticalAsymptote = true;
                    ProbStep exAsymptotes = new ProbStep();
                    exAsymptotes.Add(new Solver2.Explanations.Explanation((isSecant ? "Secant" : "Cosecant") + " only has vertical asymptotes."));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("No Horizontal Asymptotes"));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("No Oblique Asymptotes"));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("Vertical Asymptotes: {0} where {1} is an integer", CSNeqn, "n"));
                    sh.Add(exAsymptotes);
                    //Now create the extra graph asymptotes
                    for (int i = -20; i < 21; i++)
                    {
                        // Each of the 41 lines, for i from -20 to 20, is x=(1/b)·((offset+i)·π)
                        // with π written as a decimal. For sec(2x) and i=0 that gives
                        // (1/2)(0.5·3.1415926535), about 0.785. The lines are joined with '_'.
                        CSNASEqns = CSNASEqns + "Asymptote:x=" + new Core.PolyOper(finFraction + "((" + xOffSet + "+" + i + ")*3.1415926535)", ProbInfo).simplify(false).lastOrOriginal(finFraction + "((" + xOffSet + "+" + i + ")*3.1415926535)") + "_";
                    }
                    // Removes the '_' left after the last asymptote line.
                    CSNASEqns = CSNASEqns.TrimEnd('_');
                }
                else if (cscVar != "" && insideVar.TrimStart('+').TrimStart('-') == "1" && ttCSN.inside.numberOfTerms == 1)
                {
                    //y=sec(x) and y=csc(x)
                    for (int i = -20; i < 21; i++)
                    {
                        // With b=±1 the spacing factor is dropped, so the lines are
                        // x=(offset+i)·π. For secant and i=1 that is 1.5·π.
                        CSNASEqns = CSNASEqns + "Asymptote:x=" + new Core.PolyOper("(" + xOffSet + "+" + i + ")*3.1415926535", ProbInfo).simplify(false).lastOrOriginal("(" + xOffSet + "+" + i + ")*3.1415926535") + "_";
                    }
                    CSNASEqns = CSNASEqns.TrimEnd('_');
                    sh.hasVerticalAsymptote = true;
                }
                else if (cscVar != "" && ttCSN.inside.numberOfTerms > 1)
                {
                    // For an inside such as 2x+1, the start equation is solved again so its right
                    // side, tempNeed, gives the shift of the first asymptote.
                    StepHolder tempSolveRelation = new StepHolder();
                    tempSolveRelation.merge(new EquationOperCore(ttCSN.inside.str + (isSecant ? "=-`/2" : "=0"), ProbInfo, cscVar).Solve());
                    string tempNeed = tempSolveRelation.rightSide();
                    ExprStr efv = new ExprStr(insideVar);
                    string finFraction = "";
                    if (efv.IsFraction)
                    {
                        finFraction = "(" + efv.denominator.str + "/" + efv.numerator.str + ")";
                    }
                    else
                    {
                        finFraction = "(1/" + insideVar + ")";
                    }
                    finFraction = "(" + new Core.PolyOper(finFraction, ProbInfo).simplify(false).lastOrOriginal(finFraction) + ")";
                    finFraction = finFraction.Replace("-", "");

                    // When the spacing reduces to 1, the step is written as plain "+`n". Otherwise
                    // the simplified (1/b)`n is joined on with the fraction's operator sign.
                    if (new ExprStr(finFraction.Replace("(", "").Replace(")", "")).isOne())
                    {
                        CSNeqn = "x=" + tempNeed + "+`n";
                    }
                    else
                    {
                        CSNeqn = "x=" + tempNeed + new ExprStr(finFraction).oper + new Core.PolyOper(finFraction + "`n", ProbInfo).simplify(false).lastOrOriginal(finFraction + "`n");
                        CSNeqn = CSNeqn.Replace("++", "+").Replace("+-", "-").Replace("-+", "-").Replace("--", "+");
                    }

                    //Now create the extra graph asymptotes
                    for (int i = -20; i < 21; i++)
                    {
                        // Here the shift already holds the offset from the solved start equation,
                        // so the offset is not used. Each line is (1/b)(i·π) plus the shift, with
                        // its backtick swapped for the decimal π.
                        CSNASEqns = CSNASEqns + "Asymptote:x=" + new Core.PolyOper(finFraction + "((" + i + ")*3.1415926535)" + tempNeed.Replace("`", "(3.1415926535)"), ProbInfo).simplify(false).lastOrOriginal(finFraction + "((" + i + ")*3.1415926535)" + tempNeed) + "_";
                    }
                    sh.add(" " + CSNeqn, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + iE1.Split('=')[1] + "#, #" + iE2.Split('=')[1] + "# , and every #" + CSNeqn + "#, where #n# is an integer. This is half of the period.");
                    sh.hasVerticalAsymptote = true;
                    ProbStep exAsymptotes = new ProbStep();
                    exAsymptotes.Add(new Solver2.Explanations.Explanation((isSecant ? "Secant" : "Cosecant") + " only has vertical asymptotes."));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("No Horizontal Asymptotes"));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("No Oblique Asymptotes"));
                    exAsymptotes.Add(new Solver2.Explanations.Explanation("Vertical Asymptotes: {0} where {1} is an integer", CSNeqn, "n"));
                    sh.Add(exAsymptotes);
                    CSNASEqns = CSNASEqns.TrimEnd('_');
                }
            }
            // The graph input is the equation's own graph input, then '_', then the asymptote
            // lines.
            sh.graphInput = sh.getGraphInput(CEqTxt.str) + "_" + CSNASEqns;
            // When b is exactly 1 (or "+1") and the inside is a single term, a separate step
            // states the asymptotes as every πn. The text here names both secant and cosecant.
            if (insideVar.TrimStart('+') == "1" && ttCSN.inside.numberOfTerms == 1)
            {
                CSNeqn = "`n";
                sh.add(" " + CSNeqn, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + iE1.Split('=')[1] + "#, #" + iE2.Split('=')[1] + "# , and every #" + CSNeqn + "#, where #n# is an integer. This is half of the period.");
                sh.hasVerticalAsymptote = true;
                ProbStep exAsymptotes = new ProbStep();
                exAsymptotes.Add(new Solver2.Explanations.Explanation("There are only vertical asymptotes for secant and cosecant functions."));
                exAsymptotes.Add(new Solver2.Explanations.Explanation("Vertical Asymptotes: {0} where {1} is an integer", cscVar + "=" + CSNeqn, "n"));
                exAsymptotes.Add(new Solver2.Explanations.Explanation("No Horizontal Asymptotes"));
                exAsymptotes.Add(new Solver2.Explanations.Explanation("No Oblique Asymptotes"));
                sh.Add(exAsymptotes);
            }
            return sh;
        }
        /// <summary>
        /// Finds the zeros of the right side as a function f(x). It adds each root to the graph
        /// input as an x-intercept point (root,0).
        /// </summary>
        public StepHolder Zeros()
        {
            StepHolder holdHolder = new StepHolder();
            string funcInput = null;
            string SubInX = CEqTxt.str;
            Var = "y";
            // Multiplication signs are removed before counting terms. Only a right side with more
            // than one term is solved first.
            if (new PolyStr(CEqTxt.RightSide.str.Replace("*", "")).numberOfTerms > 1)
            {
                holdHolder.merge(Solve());
            }
            // When the holder's last step is empty, the original right side is used as the
            // function.
            if (holdHolder.last != "")
            {
                funcInput = "f(x)=" + new EquationStr(holdHolder.last).RightSide.str;
            }
            else
            {
                funcInput = "f(x)=" + CEqTxt.RightSide.str;
            }

            FunctionOper FO = new FunctionOper(funcInput, ProbInfo);
            // FunctionOper produces the root-finding steps. Renaming "f(x)" back to "y" keeps the
            // steps in the equation's own variable.
            holdHolder.merge(FO.FindRoots());
            holdHolder.replaceVarWithValue("f(x)", "y");
            // The markers are stripped and "<N" becomes a comma, so the last step splits into one
            // entry per root.
            string OutPut = holdHolder.last.Replace("<n>", "").Replace("<N", ",");
            string inPutGraph = "";
            foreach (string s in OutPut.Split(','))
            {
                // A trailing "(Multiplicity …)" note, with one or two leading spaces, is cut at a
                // '?' placeholder. Only the right side of what is left is kept, so "x=3
                // (Multiplicity 2)" gives 3.
                string rightS = new EquationStr(s.Replace("  (Multiplicity", "?").Replace(" (Multiplicity", "?").Split('?')[0]).RightSide.str;
                inPutGraph = inPutGraph + "_(" + rightS + ",0)";
            }
            // The graph input is the original equation's graph input followed by "_(root,0)" for
            // each root.
            holdHolder.graphInput = holdHolder.getGraphInput(SubInX) + inPutGraph;
            return holdHolder;
        }
        /// <summary>
        /// Solves the current equation for x. When a last step exists, it replaces CEqTxt with that
        /// solved form, so later calls on this instance work on the solved equation.
        /// </summary>
        public StepHolder InverseRange()
        {
            StepHolder holdHolder = new StepHolder();
            Var = "x";
            holdHolder.merge(Solve());
            if (holdHolder.last != "")
            {
                CEqTxt = new EquationStr(holdHolder.last);
            }
            return holdHolder;
        }
        /// <summary>
        /// Returns the first variable found inside a trig term that has exactly one variable. It
        /// looks on the right side when that side has trig, or else on the left side when that side
        /// has an arc function. It returns "" when neither side matches.
        /// </summary>
        public string GetVarInsideTrig(EquationStr eq)
        {
            string returnValue = "";
            if (eq.RightSide.hasTrig == true)
            {
                foreach (CompoundExprStr ce in eq.RightSide.getExprAll())
                {
                    if (ce.hasTrig == true && ce.variableNoConstantsCount == 1)
                    {
                        returnValue = new TrigTermStr(ce.str).inside.getVarNoConstants(0);
                        break;
                    }
                }
            }
            else if (eq.LeftSide.hasArc == true)
            {
                foreach (CompoundExprStr ce in eq.LeftSide.getExprAll())
                {
                    if (ce.hasTrig == true && ce.variableNoConstantsCount == 1)
                    {
                        returnValue = new TrigTermStr(ce.str).inside.getVarNoConstants(0);
                        break;
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Splits a trig equation into the strings a, b, c and d of y=a·trig(bx+c)+d. It returns a
        /// dictionary that always holds all four keys. A value can stay "" when the inside has more
        /// than one variable.
        /// </summary>
        public Dictionary<string, string> FindTrigABCD(EquationStr eqTrig)
        {
            string a = "";
            string b = "";
            string c = "";
            string d = "";
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            string varInTrig = GetVarInsideTrig(eqTrig);
            string varAfter = "";
            // The equation is solved for the variable that is not inside the trig term. Any inside
            // variable other than "x", including an empty one, makes the target x.
            if (varInTrig == "x")
            {
                varAfter = "y";
            }
            else
            {
                varAfter = "x";
            }
            // If the solve gives no last step, the original equation string is kept.
            EquationStr eTemp = new EquationStr(new EquationOper(eqTrig.str, ProbInfo, varAfter).Solve().lastOrOriginal(eqTrig.str));
            // The solve writes a moved constant first, as in y=1+2arcsin(x); it is put after the
            // trig term so the form reads as a·trig(bx+c)+d.
            if (eTemp.RightSide.numberOfTerms == 2 && !eTemp.RightSide.getExpr(0).hasTrig)
            {
                eTemp = new EquationStr(eTemp.LeftSide.str + "=" + eTemp.RightSide.getExpr(1).str + eTemp.RightSide.getExpr(0).str);
            }


            // The first term is taken as the trig term. This is replaced when a and the trig term
            // come back as separate factors.
            TrigTermStr trigTerm = new TrigTermStr(eTemp.RightSide.getExpr(0).str);
            // When the second term is joined by '*', the first term is the factor a and the second
            // term is the trig term.
            if (eTemp.RightSide.numberOfTerms >= 2 && eTemp.RightSide.getExpr(1).oper == "*")
            {
                a = eTemp.RightSide.getExpr(0).str;
                trigTerm = new TrigTermStr(eTemp.RightSide.getExpr(1).str);
            }
            else
            {
                // Otherwise a is the leading value of the trig term's numerator.
                a = eTemp.RightSide.getExpr(0).numerator.frontTerm.valu.str;
                // A trig term over a number, as in y=arcsin(x)/2, has a over that number.
                if (eTemp.RightSide.getExpr(0).IsFraction)
                {
                    a += "/(" + eTemp.RightSide.getExpr(0).denominator.str + ")";
                }
            }
            // b and c are read from the inside of the trig term in the same way a and d are read
            // from the right side.
            int count = trigTerm.inside.numberOfTerms;
            if (trigTerm.inside.variableNoConstantsCount == 1)
            {
                // When b is a separate factor joined by '*', the inside terms are b, the variable
                // term and c. So c is the third term, or 0 when there are only two.
                if (count >= 2 && trigTerm.inside.getExpr(1).oper == "*")
                {
                    b = trigTerm.inside.getExpr(0).str;
                    if (count == 2)
                    {
                        c = "0";
                    }
                    else
                    {
                        c = trigTerm.inside.getExpr(2).str;
                    }
                }
                else if (count == 2)
                {
                    // With two terms and no '*', the first term carries b as its leading value and
                    // the second term is c.
                    b = trigTerm.inside.getExpr(0).numerator.frontTerm.valu.str;
                    c = trigTerm.inside.getExpr(1).str;
                }
                else if (count == 1)
                {
                    b = trigTerm.inside.getExpr(0).numerator.frontTerm.valu.str;
                    c = "0";
                }
            }
            else if (trigTerm.inside.variableNoConstantsCount == 0)
            {
                // An inside with no variable has b of 0 and the whole inside as c.
                b = "0";
                c = trigTerm.inside.str;
            }

            // d follows the same layout as a. In the factored layout d is the third term, or 0
            // when there are only two terms.
            if (eTemp.RightSide.numberOfTerms >= 2 && eTemp.RightSide.getExpr(1).oper == "*")
            {
                if (eTemp.RightSide.numberOfTerms == 2)
                {
                    d = "0";
                }
                else
                {
                    d = eTemp.RightSide.getExpr(2).str;
                }

            }
            else if(eTemp.RightSide.numberOfTerms==2)
            {
                // In the unfactored layout a second term is d. A single term gives d of 0.
                d = eTemp.RightSide.getExpr(1).str;
            }
            else
            {
                d = "0";
            }

            returnValue.Add("a", a);
            returnValue.Add("b", b);
            returnValue.Add("c", c);
            returnValue.Add("d", d);
            return returnValue;
        }
        /// <summary>
        /// States the range of an arcsin equation in the forms the flags select. Each form is built
        /// as a string and added to one step.
        /// </summary>
        public StepHolder ArcSinRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            StepHolder returnValue = new StepHolder();
            string interval, inequality, setBuilder;
            // With var "x" the range starts as [-π/2, π/2]. It is rebuilt only when a is not 1 or
            // d is not 0, as compared by General.Numeric.Equals.
            if (var == "x")
            {
                interval = "[-`/2,+`/2]";
                inequality = "-`/2<=y<=`/2";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";
                double AMult = new ExprStr(abcdTrig["a"]).toDecimal();
                double DAdd = new ExprStr(abcdTrig["d"]).toDecimal();
               

                if (!General.Numeric.Equals(AMult, 1) || !General.Numeric.Equals(DAdd, 0))
                {
                    // The sign of a is dropped, so the bounds are -|a|π/2+d and |a|π/2+d. For a=2
                    // and d=1 they simplify from -(2π)/2+1 and (2π)/2+1.
                    string minY = new Core.PolyOper("(-((" + abcdTrig["a"].TrimStart('-') + ")`)/2)+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("(((" + abcdTrig["a"].TrimStart('-') + ")`)/2)+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    interval = "[" + minY + "," + maxY + "]";
                    inequality = minY + "<=y<=" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }
            else
            {
                // For any other var, the bounds start at [-1, 1]. They are rebuilt as (-1-c)/b and
                // (1-c)/b unless |b| is 1 and c is 0.
                double BMult = Math.Abs(new ExprStr(abcdTrig["b"]).toDecimal());
                double CAdd = new ExprStr(abcdTrig["c"]).toDecimal();
                interval = "[-1,+1]";
                inequality = "-1<=y<=+1";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";

                if (!General.Numeric.Equals(BMult, 1) || !General.Numeric.Equals(CAdd, 0))
                {
                    string minY = new Core.PolyOper("(-1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("(+1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    minY = new Core.PolyOper("(" + minY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    maxY = new Core.PolyOper("(" + maxY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    // A negative b makes the first bound the larger one, so the bounds are
                    // swapped. For b=-2 and c=0, (-1)/(-2)=1/2 and 1/(-2)=-1/2 become [-1/2, 1/2].
                    if (new ExprStr(abcdTrig["b"]).toDecimal() < 0) { string swapY = minY; minY = maxY; maxY = swapY; }
                    interval = "[" + minY + "," + maxY + "]";
                    inequality = minY + "<=y<=" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }

            // The flags only choose which of the interval, inequality and set-builder lines follow
            // the lead sentence. With all three false, only the sentence is added.
            ProbStep exSinAcosAtan = new ProbStep();
            exSinAcosAtan.Add(new Solver2.Explanations.Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
            if (showInterval)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", interval));
            }
            if (showInequality)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", inequality));
            }
            if (showSetNotation)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", setBuilder));
            }
            returnValue.Add(exSinAcosAtan);
            return returnValue;
        }
        /// <summary>
        /// States the range of an arccos equation. y=a·arccos(..)+d spans [d, |a|`+d], or
        /// [d-|a|`, d] when a is negative; for a=2 and
        /// d=1 that gives [1,2`+1].
        /// </summary>
        public StepHolder ArcCosRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            StepHolder returnValue = new StepHolder();
            string interval, inequality, setBuilder;
            if (var == "x")
            {
                interval = "[+0,+`]";
                inequality = "+0<=y<=+`";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";
                double AMult = new ExprStr(abcdTrig["a"]).toDecimal();
                double DAdd = new ExprStr(abcdTrig["d"]).toDecimal();


                if (!General.Numeric.Equals(AMult, 1) || !General.Numeric.Equals(DAdd, 0))
                {
                    // d alone is the lower bound. If simplifying gives no last step, d's own text
                    // is used.
                    string minY = new Core.PolyOper(abcdTrig["d"], ProbInfo).simplify(false).lastOrOriginal(abcdTrig["d"]);
                    string maxY = new Core.PolyOper("((" + abcdTrig["a"].TrimStart('-') + ")*(`))+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    // For a negative a, the top bound becomes d and the bottom becomes aπ+d. For
                    // a=-2 and d=1 that is [-2π+1, 1].
                    if (AMult < 0) { maxY = minY; minY = new Core.PolyOper("((" + abcdTrig["a"] + ")*(`))+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified(); }
                    interval = "[" + minY + "," + maxY + "]";
                    inequality = minY + "<=y<=" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }
            else
            {
                // The other-variable case uses the same (-1-c)/b and (1-c)/b bounds, with a swap
                // for negative b, as ArcSinRange.
                double BMult = Math.Abs(new ExprStr(abcdTrig["b"]).toDecimal());
                double CAdd = new ExprStr(abcdTrig["c"]).toDecimal();
                interval = "[-1,+1]";
                inequality = "-1<=y<=+1";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";

                if (!General.Numeric.Equals(BMult, 1) || !General.Numeric.Equals(CAdd, 0))
                {
                    string minY = new Core.PolyOper("(-1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("(+1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    minY = new Core.PolyOper("(" + minY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    maxY = new Core.PolyOper("(" + maxY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    if (new ExprStr(abcdTrig["b"]).toDecimal() < 0) { string swapY = minY; minY = maxY; maxY = swapY; }
                    interval = "[" + minY + "," + maxY + "]";
                    inequality = minY + "<=y<=" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }

            ProbStep exSinAcosAtan = new ProbStep();
            exSinAcosAtan.Add(new Solver2.Explanations.Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
            if (showInterval)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", interval));
            }
            if (showInequality)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", inequality));
            }
            if (showSetNotation)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", setBuilder));
            }
            returnValue.Add(exSinAcosAtan);
            return returnValue;
        }
        /// <summary>
        /// States the range of an arctan equation. With var "y" it is all reals; otherwise it is
        /// the open interval around d that is |a|π/2 wide on each side.
        /// </summary>
        public StepHolder ArcTanRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            StepHolder returnValue = new StepHolder();
            string interval, inequality, setBuilder;
            if (var == "y")
            {
                interval = "(-INFINITY,+INFINITY)";
                inequality = "-INFINITY<y<+INFINITY";
                setBuilder = "<Z>SET,y|y<Z>E<z><Z>R<z><z>";
            }
            else
            {
                interval = "(-`/2,+`/2)";
                inequality = "-`/2<y<+`/2";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";
                double AMult = new ExprStr(abcdTrig["a"]).toDecimal();
                double DAdd = new ExprStr(abcdTrig["d"]).toDecimal();


                if (!General.Numeric.Equals(AMult, 1) || !General.Numeric.Equals(DAdd, 0))
                {
                    // The bounds use the numeric value of d rather than its string. For a=2 and
                    // d=1 they simplify from -(2π)/2+1 and (2π)/2+1, giving the open interval
                    // (-π+1, π+1).
                    string minY = new Core.PolyOper("-((" + abcdTrig["a"].TrimStart('-') + ")`)/2+(" + DAdd + ")", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("((" + abcdTrig["a"].TrimStart('-') + ")`)/2+(" + DAdd + ")", ProbInfo).getSimplified();
                    interval = "(" + minY + "," + maxY + ")";
                    inequality = minY + "<y<" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }

            ProbStep exSinAcosAtan = new ProbStep();
            exSinAcosAtan.Add(new Solver2.Explanations.Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
            if (showInterval)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", interval));
            }
            if (showInequality)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", inequality));
            }
            if (showSetNotation)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", setBuilder));
            }
            returnValue.Add(exSinAcosAtan);
            return returnValue;
        }
        /// <summary>
        /// States the range of an arccot equation. With var "y" it is all reals; otherwise the
        /// interval opens at d.
        /// </summary>
        public StepHolder ArcCotRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            StepHolder returnValue = new StepHolder();
            string interval, inequality, setBuilder;
            if (var == "y")
            {
                interval = "(-INFINITY,+INFINITY)";
                inequality = "-INFINITY<y<+INFINITY";
                setBuilder = "<Z>SET,y|y<Z>E<z><Z>R<z><z>";
            }
            else
            {
                interval = "(+0,+`)";
                inequality = "+0<y<+`";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";
                double AMult = new ExprStr(abcdTrig["a"]).toDecimal();
                double DAdd = new ExprStr(abcdTrig["d"]).toDecimal();


                if (!General.Numeric.Equals(AMult, 1) || !General.Numeric.Equals(DAdd, 0))
                {
                    // The open bounds are d and |a|π+d, taken from the numeric d. For a=2 and d=1
                    // that is (1, 2π+1).
                    string minY = new Core.PolyOper("(0)+(" + DAdd + ")", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("((" + abcdTrig["a"].TrimStart('-') + ")*`)+(" + DAdd + ")", ProbInfo).getSimplified();
                    interval = "(" + minY + "," + maxY + ")";
                    inequality = minY + "<y<" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }

            ProbStep exSinAcosAtan = new ProbStep();
            exSinAcosAtan.Add(new Solver2.Explanations.Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
            if (showInterval)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", interval));
            }
            if (showInequality)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", inequality));
            }
            if (showSetNotation)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", setBuilder));
            }
            returnValue.Add(exSinAcosAtan);
            return returnValue;
        }
        /// <summary>
        /// States the range of an arcsec equation. The interval leaves out the value at half of the
        /// span.
        /// </summary>
        public StepHolder ArcSecRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            StepHolder returnValue = new StepHolder();

            string interval, inequality, setBuilder;
            if (var == "x")
            {
                // The default range is [0, π] without π/2, written as two half-open pieces that
                // meet at π/2.
                interval = "[+0,+`/2)<Z>U<z>(+`/2,+`]";
                inequality = "+0<=y<=`,y$+`/2";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";
                // a is compared by its absolute value, so a=-1 with d=0 keeps the default.
                double AMult = Math.Abs(new ExprStr(abcdTrig["a"]).toDecimal());
                double DAdd = new ExprStr(abcdTrig["d"]).toDecimal();


                if (!General.Numeric.Equals(AMult, 1) || !General.Numeric.Equals(DAdd, 0))
                {
                    string minY = new Core.PolyOper("(0*(" + abcdTrig["a"].TrimStart('-') + "))+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("((" + abcdTrig["a"].TrimStart('-') + ")*`)+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    // tempExtra is the excluded value |a|π/2+d. For a=2 and d=1 the pieces are [1,
                    // π+1) and (π+1, 2π+1].
                    string tempExtra = new Core.PolyOper(abcdTrig["a"].TrimStart('-') + "*(`/2)+(" + abcdTrig["d"] + ")", ProbInfo).getSimplified();
                    interval = "[" + minY + "," + tempExtra + ")<Z>U<z>(" + tempExtra + "," + maxY + "]";
                    inequality = minY + "<=y<=" + maxY + ",y$" + tempExtra;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }
            else
            {
                // For any other var the two outer rays are y<=-1 and y>=1. They are moved to
                // (-1-c)/b and (1-c)/b, with a swap for negative b, unless |b| is 1 and c is 0.
                double BMult = Math.Abs(new ExprStr(abcdTrig["b"]).toDecimal());
                double CAdd = new ExprStr(abcdTrig["c"]).toDecimal();
                interval = "(-INFINITY,-1]<Z>U<z>[+1,+INFINITY)";
                inequality = "y<=-1<Z>U<z>y>=+1";
                setBuilder = "<Z>SET,y|" + inequality + "<z>";

                if (!General.Numeric.Equals(BMult, 1) || !General.Numeric.Equals(CAdd, 0))
                {
                    string minY = new Core.PolyOper("(-1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    string maxY = new Core.PolyOper("(+1)+(-(" + abcdTrig["c"] + "))", ProbInfo).getSimplified();
                    minY = new Core.PolyOper("(" + minY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    maxY = new Core.PolyOper("(" + maxY + ")/(" + abcdTrig["b"] + ")", ProbInfo).getSimplified();
                    if (new ExprStr(abcdTrig["b"]).toDecimal() < 0) { string swapY = minY; minY = maxY; maxY = swapY; }
                    // The smaller bound closes the left ray and the larger bound opens the right
                    // ray. For b=2 and c=1 the bounds are -1 and 0, giving (-∞, -1] and [0, ∞).
                    interval = "(-INFINITY," + minY + "]<Z>U<z>[" + maxY + ",+INFINITY)";
                    inequality = "y<=" + minY + "<Z>U<z>y>=" + maxY;
                    setBuilder = "<Z>SET,y|" + inequality + "<z>";
                }
            }

            ProbStep exSinAcosAtan = new ProbStep();
            exSinAcosAtan.Add(new Solver2.Explanations.Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
            if (showInterval)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", interval));
            }
            if (showInequality)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", inequality));
            }
            if (showSetNotation)
            {
                exSinAcosAtan.Add(new Solver2.Explanations.Explanation("{0}", setBuilder));
            }
            returnValue.Add(exSinAcosAtan);
            return returnValue;
        }
    }
}
