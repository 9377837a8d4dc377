/*
 * Factors a single-variable polynomial held in cPolyTxt and returns each method's worked steps as
 * a StepHolder. findRealRootsRRT takes the comma list of candidate roots from allZeros and tests
 * each one, first as a double and then by exact substitution. Each confirmed root is divided out
 * with synDiv, and the quotient is then factored or solved. factorGCF divides every term by a
 * common factor. The two perfect-square methods rewrite a three-term polynomial by adding and
 * subtracting a term, then factor it again. Several methods replace cPolyTxt, and findRealRootsRRT
 * restores the entry text when it fails.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Irony.Parsing;
using Solver.Solver2.Explanations;
using Solver.Equations;
using Solver.Input;

namespace Solver.Core
{
    internal partial class SimplePolyOper : IOperations
    {
        /// <summary>
        /// Returns the steps that find the polynomial's rational roots and write it as linear
        /// factors. When factorsOnly is true, it returns only a factored form, or an empty holder
        /// if one cannot be reached. In full mode it ends with a step listing the roots. If no
        /// candidate is a root, it falls back to FindRootsNumerically. On failure the holder is
        /// empty and cPolyTxt is reset to its text from entry.
        /// </summary>
        public StepHolder findRealRootsRRT(bool factorsOnly)
        {
            StepHolder retval = new StepHolder();
            string tmp = "";
            bool check = false;
            string vari = "";
            int checkCount = 0;
            // Working copy of the polynomial that is substituted into. After each division it
            // becomes the quotient, so later candidates are tested against the reduced polynomial.
            PolyStr tmpCpolytxt = new PolyStr(cPolyTxt.str);
            ArrayList roots = new ArrayList();
            int j = 0;
            string copyOriginalText = "";

            // Saved so the failure branches at the end can put cPolyTxt back after simplify and
            // ArrangePoly have run on it.
            copyOriginalText = cPolyTxt.str;
            // Polynomials of order above 10 are not tried and get an empty holder. get_order
            // returns text, so it must parse as a number.
            if ((double.Parse(cPolyTxt.get_order(cPolyTxt.getVar(0)))) > 10)
            {
                return retval;
            }
            // ForceArrange is set before simplify and ArrangePoly run, and this method does not
            // reset it.
            ForceArrange = true;
            retval.merge(this.simplify());
            retval.merge(this.ArrangePoly(true));
            retval.merge(allZeros());
            // An empty result, or one containing "Can't", means allZeros produced no candidate
            // list. Factor-only callers get an empty holder; full mode keeps the steps made so
            // far.
            if (retval.last.IndexOf("Can't") >= 0 || retval.last == "")
            {
                if (factorsOnly)
                {
                    return new StepHolder();
                }
                return retval;
            }
            vari = cPolyTxt.getVar(0);
            ArrayList zeros = new ArrayList();
            // Each comma-separated entry gives two candidates: the backslash removed, and the
            // backslash turned into a minus. So "\1/2" yields "1/2" and "-1/2". An entry with no
            // backslash is added twice, unchanged.
            foreach (string str in retval.last.Split(','))
            {
                zeros.Add(str.Replace("\\", ""));
                zeros.Add(str.Replace("\\", "-"));
            }
            bool badRoot = false;
            // In factor-only mode every candidate is first tested against the full polynomial.
            // Only if the count of zeros found equals the order is the answer written as linear
            // factors directly.
            if (factorsOnly)
            {//eliminate any roots that are irrational
                // Every occurrence of the variable's text is replaced by "x", because
                // GraphEvaluate is given "x" as its variable.
                var evaluator1 = new GraphEvaluate("y=" + cPolyTxt.str.Replace(vari, "x"), "x");
                ArrayList temproots = new ArrayList();
                foreach (string str in zeros)//check for all rooots
                {
                    // A candidate counts only if both tests pass: its double value gives 0 within
                    // Numeric's tolerance, and the exact substitution simplifies to zero.
                    if (!retval.noSolution && General.Numeric.Equals(evaluator1.evaluate(double.Parse(new ExprStr(str).toDecimalStr())), 0) && new ExprStr(new PolyOper(cPolyTxt.Substitute(vari, str, false), probInfo).simplify(false).last).isZero())
                    {
                        temproots.Add(str);
                    }
                }
                // Only when the count of confirmed roots matches the order is the answer built
                // straight away. Each root r adds a factor "(" + variable + simplified -(r) + ")",
                // and the product is returned as one step.
                if (temproots.Count == int.Parse(cPolyTxt.get_order(cPolyTxt.getVar(0))))
                {
                    string finalproblemstr = "";
                    foreach (string s in temproots)
                    {
                        finalproblemstr = finalproblemstr + "(" + vari + new PolyOper("-(" + s + ")", probInfo).simplify(false).last + ")";

                    }
                    retval.add(finalproblemstr, "The polynomial can be written as a set of linear factors.", "", "",
                        false, false, false, false, "", 1, null);
                    return retval;

                }
                // Some roots are rational but not all, so the earlier steps are dropped. badRoot
                // lets the division loop below run in factor-only mode. If no root was confirmed,
                // badRoot stays false and the method reaches the final else, which resets and
                // returns empty.
                if (temproots.Count > 0)//not all of the roots have rational values, continue to factor if possible
                {
                    retval = new StepHolder();
                    badRoot = true;
                }
            }
            ArrayList possibleRoots = new ArrayList();
            // The candidates are tested again, each as its decimal value (a simplify of a bare
            // number or fraction has no step to give it). The value is a double and is compared
            // with 0 within Numeric's tolerance, since a root such as 1/3 has no exact binary form
            // and leaves a tiny residue.
            var evaluator = new GraphEvaluate("y=" + cPolyTxt.str.Replace(cPolyTxt.getVar(0), "x"), "x");
            foreach (string str in zeros)
            {
                double val = 0;
                if (!retval.noSolution)
                {
                    val = double.Parse(new ExprStr(str).toDecimalStr());
                    if (General.Numeric.Equals(evaluator.evaluate(val), 0))
                    {
                        possibleRoots.Add(str);
                    }
                }
            }

            // In factor-only mode the loop runs only after a partial set of rational roots was
            // found above.
            if ((!factorsOnly) || (factorsOnly && badRoot))
            {
                string possibleRoot = null;
                // possibleRoots can grow inside the loop, because a root may be queued again at
                // the bottom. The loop ends when j reaches the current count.
                while (j < possibleRoots.Count)
                {
                    possibleRoot = Convert.ToString(possibleRoots[j]);
                    check = false;
                    string currentExplanation = "Substitute the possible roots one by one into the polynomial to find the actual roots.  Simplify to check if the value is #0#, which means it is a root.";
                    PolyStr tempPolyStr = new PolyStr(tmpCpolytxt.str);

                    // After substitution the expression has no variable left, so evaluator2
                    // returns the polynomial's value at the candidate whatever argument it is
                    // given.
                    tmp = tempPolyStr.Substitute(vari, possibleRoot, false);
                    StepHolder closerLook = new StepHolder();
                    string vs = cPolyTxt.getVar(0);
                    string graph = tmp;
                    if (vs != "x")
                    {
                        graph = graph.Replace(vs, "x");
                    }
                    var evaluator2 = new GraphEvaluate("y=" + tmp, "x");
                    double val = 0;
                    // A candidate containing "/" is converted through toDecimalStr. Any other
                    // candidate is parsed directly as a number.
                    if (possibleRoot.IndexOf("/") >= 0)
                    {
                        val = double.Parse(new ExprStr(possibleRoot).toDecimalStr());
                    }
                    else
                    {
                        val = float.Parse(possibleRoot);
                    }
                    if (General.Numeric.Equals(evaluator2.evaluate(Convert.ToDouble(val)), 0))
                    {
                        // If GraphEvaluate reports nothingToGraph, the candidate is rejected even
                        // when the value compared as zero.
                        if (evaluator2.nothingToGraph)
                        {
                            check = false;
                        }
                        else
                        {
                            // The value within Numeric's tolerance is only a first test: the exact
                            // fraction from simplify decides, since a non-root such as 1/10 of
                            // 10x^10-10x+1 leaves only 1/1000000000.
                            closerLook = new PolyOper(tmp, probInfo).simplify(false);
                            check = new ExprStr(closerLook.last).isZero();
                        }
                    }
                    if (check)
                    {
                        checkCount++;
                        retval.add(tmp, currentExplanation, "", "", false, false, false, false, "", 1, null);
                        currentExplanation = "Simplify the expression.  In this case, the expression is equal to #0# so #" + vari +
                                             "=" + possibleRoot + "# is a root of the polynomial.";
                        closerLook.CreateMoreSteps(currentExplanation);
                        closerLook.CreateMoreSteps(currentExplanation);
                        retval.merge(closerLook);

                        string add1 = possibleRoot;
                        // The root is stored in its addplus form. The factor lists below negate it
                        // again to build each "(+x...)" term.
                        roots.Add(new ExprStr(add1).addplus());
                        // The candidate is replaced by its simplified negation so it can be
                        // appended to the divisor. For example, root 2 gives "-2" and the divisor
                        // "(+x-2)".
                        possibleRoot = new PolyOper("-(" + possibleRoot + ")", probInfo).simplify(false).last;

                        // Builds "+(poly)/(+var-r)" for synDiv. tempPolyStr is the polynomial
                        // before this division, so the quotient drops the order by one.
                        tmp = "+(" + tempPolyStr.addplus() + ")/(+" + vari + possibleRoot + ")".Replace("x^", "x^+");
                        retval.add(tmp, "Since #" + add1 + "# is a known root, divide the polynomial by #(+" + vari + possibleRoot + ")# to find the quotient polynomial.  This polynomial can then be used to find the remaining roots."
                            , "", "", false, false, false, false, "", 1, null);
                        StepHolder retvalTmp = (new CompoundExprOper(tmp, probInfo, false, false, false, false, false,
                                                                     false, false, false, false,
                                                                     false, false, "")).synDiv();
                        retvalTmp.CreateMoreSteps(
                            "Next, find the roots of the remaining polynomial.  The order of the polynomial has been reduced by #1#.");
                        // j is advanced before any return or break below, so the lookup at
                        // possibleRoots[j - 1] further down always refers to the candidate just
                        // tried.
                        j++;
                        // An empty synDiv result skips this block. When the quotient factors, the
                        // roots found so far are placed in startPoly as linear factors ahead of
                        // it, and the method returns. A quotient factored without a leading "(" is
                        // wrapped in startPoly/endPoly parentheses.
                        if (retvalTmp.last != "")
                        {
                            retval.merge(retvalTmp);
                            StepHolder factor = (new PolyOper(retvalTmp.last, probInfo)).factor(false);
                            if (factor.last != "")
                            {
                                foreach (string root in roots)
                                {
                                    retval.startPoly = retval.startPoly + "(+" + vari + new PolyOper("-(" + root + ")", probInfo).simplify(false).last + ")";

                                }
                                if (!factor.last.StartsWith("("))
                                {
                                    retval.startPoly += "(";
                                    retval.endPoly = ")" + retval.endPoly;
                                }
                                retval.merge(factor);
                                return retval;
                            }
                        }
                        // From here on, the quotient is the polynomial that later candidates are
                        // substituted into.
                        tmpCpolytxt = new PolyStr(retvalTmp.last);
                        if (tmpCpolytxt.str != "")
                        {
                            EquationStr tmpEquation = new EquationStr("");
                            // Solves quotient = 0 to get whatever roots remain.
                            closerLook = new EquationOperCore(tmpCpolytxt.str + "=+0", probInfo, vari, "").Solve();
                            closerLook.CreateMoreSteps("Solve the equation to find any remaining roots.");
                            closerLook.CreateMoreSteps("Solve the equation to find any remaining roots.");
                            tmpEquation = new EquationStr(closerLook.last);

                            // Read as (no radical and no imaginary part) or full mode. Factor-only
                            // mode keeps the solution only when every remaining root is rational.
                            if (!tmpEquation.hasRadical && !tmpEquation.hasImag() || !factorsOnly)
                            {
                                retval.merge(closerLook);
                                if (closerLook.noSolution)
                                {
                                    break;
                                }
                                EquationStr quotientSolution = new EquationStr(closerLook.last);
                                string firstRoot = "";
                                string secondRoot = "";
                                // Three or more solutions: each one not already present is added,
                                // and the loop stops.
                                if (quotientSolution.RightSide.charCount(",") > 1)
                                {
                                    foreach (string s in quotientSolution.RightSide.str.Split(','))
                                    {
                                        if (!roots.Contains(s))
                                        {
                                            roots.Add(s);
                                        }
                                    }
                                    break;
                                }
                                // One or two solutions are taken from the right side. Every path
                                // from here ends in break, so once a quotient has been solved the
                                // loop does not test further candidates.
                                if (quotientSolution.RightSide.str.Contains(","))
                                {
                                    firstRoot = quotientSolution.RightSide.str.Split(',')[0];
                                    secondRoot = quotientSolution.RightSide.str.Split(',')[1];
                                }
                                else
                                {
                                    firstRoot = quotientSolution.RightSide.str;
                                }
                                if (!roots.Contains(firstRoot))
                                {
                                    roots.Add(firstRoot);
                                }
                                if (secondRoot != "")
                                {
                                    if (roots.Contains(secondRoot))
                                    {
                                        break;
                                    }
                                    roots.Add(secondRoot);
                                    break;
                                }
                                if (roots.Contains(firstRoot))
                                {
                                    break;
                                }
                                roots.Add(firstRoot);
                                break;

                            }
                            else
                            {
                                // Factor-only mode with a radical or imaginary solution: the
                                // rational roots are written as linear factors, followed by the
                                // unsolved quotient in parentheses. For example, roots 1 and 2
                                // with quotient x^2+1 give factors for 1 and 2, then "(x^2+1)".
                                if (factorsOnly)
                                {
                                    CompoundExprStr a = new CompoundExprStr(tmp);
                                    string foo = "";
                                    foreach (string root in roots)
                                    {
                                        foo += "(+" + vari + new PolyOper("-(" + root + ")", probInfo).simplify(false).last + ")";
                                    }
                                    foo += "(" + tmpCpolytxt.str + ")";
                                    retval.add(foo, "The polynomial can be written as a set of linear factors.",
                                        "", "", false, false, false, false, "", 1, null);
                                    return retval;
                                }
                                retval = new StepHolder();
                                return retval;

                            }
                        }
                    }
                    else
                    {
                        j++;
                    }
                    // After each pass that divided a root out, that root is re-tested on the
                    // quotient. If it still gives 0 it is queued again so a multiple root is
                    // divided out again. If j were 0 here this would index -1; the branches above
                    // always increment j first.
                    possibleRoot = Convert.ToString(possibleRoots[(j - 1)]);
                    val = double.Parse(new ExprStr(possibleRoot).toDecimalStr());
                    if (check && General.Numeric.Equals(tmpCpolytxt.evaluate(val), 0))
                    {
                        possibleRoots.Add(possibleRoot);
                    }
                }
                // With no rational root, all steps are replaced by the numeric root search on the
                // original polynomial.
                if (roots.Count == 0)
                {
                    retval = new StepHolder();
                    retval.merge(new Solver.Equations.EquationOperCore(cPolyTxt.str + "=0", probInfo, vari).FindRootsNumerically());
                    return retval;
                }
                // The result is accepted when the roots found match the order, or when any step
                // was recorded.
                if (int.Parse(cPolyTxt.get_order(cPolyTxt.getVar(0))) == roots.Count || retval.stepCount > 0)
                {
                    string newAnswer = "";
                    tmp = vari + "=";
                    foreach (string str in roots)
                    {
                        // Empty entries are skipped. The text "No integer roots." goes into the
                        // root list but gets no linear factor.
                        if (str != "")
                        {
                            tmp += str + ",";
                            if (str != "No integer roots.")
                            {
                                newAnswer += "(+" + vari + new PolyOper("-(" + str + ")", probInfo).simplify(false).last + ")";
                            }
                        }
                    }
                    tmp = tmp.TrimEnd(',');
                    retval.add(newAnswer, "The polynomial can be written as a set of linear factors.",
                        "", "", false, false, false, false, "", 1, null);
                    if (!factorsOnly)
                    {
                        string realix3 = "";
                        var taken = new Collection<string>();
                        // Repeated roots are compared after replaceFrontPlus, so entries that
                        // differ only in how their leading plus is written are listed once in the
                        // final answer.
                        foreach (string rootstr in roots)
                        {
                            var newRoot = new ExprStr(rootstr).replaceFrontPlus();
                            if (taken.Contains(newRoot)) continue;
                            taken.Add(newRoot);
                            realix3 += newRoot + ",";
                        }
                        tmp = vari + "=" + realix3.TrimEnd(',');
                        retval.problemComplete = true;
                        StepHolder stepHolder = retval;
                        {
                            var procStep = new ProbStep();
                            procStep.Add(new Explanation("These are the roots (zeros) of the polynomial {0}.",
                                                         cPolyTxt.str));
                            procStep.Add(new Explanation("{0}", tmp));
                            stepHolder.Add(procStep);
                        }
                    }
                    // A graph input is set only when the variable is literally x.
                    if (vari == "x")
                    {
                        retval.graphInput = "f(x)=" + cPolyTxt.str;
                    }
                }
                else
                {
                    // The order was not matched and no step was recorded, so the empty holder is
                    // returned and the polynomial is restored.
                    retval = new StepHolder();
                    cPolyTxt = new PolyStr(copyOriginalText);
                }
            }
            else
            {
                retval = new StepHolder();
                cPolyTxt = new PolyStr(copyOriginalText);
            }
            return retval;
        }

        /// <summary>
        /// Full mode: finds the roots and ends with a list of them, not only the factored form.
        /// </summary>
        public StepHolder findRealRootsRRT()
        {
            return this.findRealRootsRRT(false);
        }

        /// <summary>
        /// Rewrites each term containing "÷" as its sign, then its left part in parentheses, "÷",
        /// then its right part in parentheses. For example, "-6x÷2" becomes "-(6x)÷(2)". The
        /// rebuilt polynomial is then simplified. Only the text before the first "÷" and between
        /// the first and second "÷" is kept. cPolyTxt is replaced only when simplify returns a
        /// result.
        /// </summary>
        public StepHolder checkForDivisionSymbol()
        {
            StepHolder retval = new StepHolder();
            if (cPolyTxt.hasDivision())
            {
                string newStr = "";
                foreach (ExprStr str in cPolyTxt.getExprAll())
                {
                    if (str.hasDivision())
                    {
                        string[] splitted = str.str.Split("÷".ToCharArray());
                        ExprStr left = new ExprStr(splitted[0]);
                        ExprStr right = new ExprStr(splitted[1]);
                        
                        newStr += left.oper + "(" + left.removeFrontOper() + ")÷(" + right.str + ")";
                    }
                    else
                    {
                        newStr += str.str;
                    }
                }
                
                retval.merge(new PolyOper(newStr, probInfo).simplify(false));
                if (retval.last != "")
                {
                    cPolyTxt = retval.toPolyStr();
                }
            }
            return retval;
        }

        /// <summary>
        /// Factors a common factor out of every term. The factor comes from getGCF (using valOnly
        /// and varAndVal) unless factorOut supplies it. With a single term it acts only when
        /// evenOneTerm is set. A factor of -1 is used only under the rules below. Each term adds
        /// one step showing the running factored form, then a final step shows the whole product,
        /// and factorMethod is set to "gcf". An empty holder means nothing was factored.
        /// </summary>
        public StepHolder factorGCF(bool orig, bool valOnly, string factorOut, bool evenOneTerm, bool forceNegOne, string varAndVal)
        {
            StepHolder retval = new StepHolder();
            ExprStr GCF = new ExprStr();
            ExprStr invertedGCF = null;
            ArrayList newTermsAL = new ArrayList();
            string retval2 = "";
            string explanation = "";
            string newTerms = "";
            string newGCFStr = "";
            string gcfStr = "";
            if (cPolyTxt.numberOfTerms > 1 | evenOneTerm)
            {
                if (factorOut == "")
                {
                    gcfStr = getGCF(cPolyTxt, valOnly, varAndVal).last;
                    // When the leading term is negative and contains a variable, the factor taken
                    // out is negative. For -4x^2-6x with GCF 2, GCF becomes "-2". If getGCF found
                    // nothing, the factor is -1, written as a bare "-" in the result.
                    if (cPolyTxt.getExpr(0).oper == "-" && cPolyTxt.getExpr(0).hasVariable())
                    {
                        if (gcfStr != "")
                        {
                            GCF = new ExprStr("-" + new ExprStr(gcfStr).absNoSign());
                            newGCFStr = GCF.addplus();
                        }
                        else
                        {
                            GCF = new ExprStr("-1");
                            newGCFStr = "-";
                        }
                    }
                    else
                    {
                        GCF = new ExprStr(gcfStr);
                        newGCFStr = gcfStr;
                    }
                }
                else
                {
                    GCF = new ExprStr(factorOut);
                    newGCFStr = factorOut;
                }
                // A factor of -1 with more than one variable is dropped unless every term is
                // negative or forceNegOne is set.
                if (newGCFStr == "-" || newGCFStr == "-1")
                {
                    if (cPolyTxt.VarListNoConstantsA().Count > 1)
                    {
                        Boolean gcfNeeded = true;
                        foreach (ExprStr str in cPolyTxt.getExprAll())
                        {
                            gcfNeeded = gcfNeeded && str.isNegative;
                        }
                        if (gcfNeeded == false && !forceNegOne)
                        {
                            return retval;
                        }
                    }
                }
                if (GCF.str != "")
                {
                    // Any non-empty GCF except -1 is factored out. -1 itself is factored only when
                    // forceNegOne is set.
                    if (!GCF.isNegOne() || (forceNegOne && GCF.isNegOne()))
                    {
                        // Each term is multiplied by the inverse of the GCF and simplified to get
                        // the term left inside the parentheses. For GCF 2x, 6x^2 becomes 3x and 4x
                        // becomes 2. A fractional inverse is wrapped in the factor parentheses
                        // first.
                        invertedGCF = new ExprStr(GCF.Invert());
                        foreach (ExprStr str in cPolyTxt.getExprAll())
                        {
                            string gcfInv = null;
                            if (invertedGCF.IsFraction)
                            {
                                gcfInv = str.addplus() + "*" + FactorOpenParenType + invertedGCF.str + FactorCloseParenType;
                            }
                            else
                            {
                                gcfInv = str.addplus() + "*" + invertedGCF.str ?? "";
                            }
                            string term = new PolyOper(gcfInv, probInfo).simplify(false).last;
                            // When a term equals the GCF, simplify can return only its sign. That
                            // sign is turned into 1 so the term is not lost inside the
                            // parentheses.
                            if (term == "+")
                            {

                                term = "+1";
                            }
                            if (term == "-")
                            {
                                term = "-1";
                            }
                            newTermsAL.Add(term);
                            // A fractional GCF is shown as its numerator before the parentheses
                            // and "/" plus its denominator after them. Any other GCF is shown
                            // whole in front.
                            if (GCF.IsFraction)
                            {
                                retval2 = retval2 + GCF.numerator.str + FactorOpenParenType + term + FactorCloseParenType + "/" + GCF.denominator.str;
                            }
                            else
                            {
                                retval2 = retval2 + newGCFStr + FactorOpenParenType + term + FactorCloseParenType;
                            }
                            newTerms = newTerms + term;
                            // endPoly is set to what getRemainingExpr returns for this term, so
                            // the per-term step is shown with the remaining expression.
                            retval.endPoly = cPolyTxt.getRemainingExpr(str);

                            explanation = "Factor out the GCF of #" + GCF.str + "# from the expression #" + str.str + "#.";
                            // A denominator of 1 is removed from the display, so "3(x)/1" becomes
                            // "3(x)".
                            if (retval2.EndsWith("/1"))
                            {
                                retval2 = retval2.Substring(0, retval2.Length - 2);
                            }
                            retval.add(retval2, explanation, "", "", false, false, false, false, "", 1, null);
                        }
                        retval.CreateMoreSteps("Factor out the GCF of #" + GCF.str + "# from each term in the polynomial.");
                        explanation = "Since all the terms share a common factor of #" + GCF.str + "#, it can be factored out of each term.";
                        if (GCF.IsFraction)
                        {
                            retval.add(GCF.numerator.str + FactorOpenParenType + newTerms + FactorCloseParenType + "/" + GCF.denominator.str, explanation, "", "", false, false, false, false, "", 1, null);
                        }
                        else
                        {
                            // Final form is the GCF in front of all the quotient terms. For
                            // example, 6x^2+4x gives 2x(3x+2), using the factor parenthesis types.
                            retval.add(newGCFStr + FactorOpenParenType + newTerms + FactorCloseParenType, explanation, "", "", false, false, false, false, "", 1, null);
                        }
                        retval.CreateMoreSteps("Factor out the GCF of #" + GCF.str + "# from #" + cPolyTxt.str + "#.");
                        retval.factorMethod = "gcf";
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The overloads below fill in the remaining arguments in order: valOnly false, factorOut
        /// "", evenOneTerm false, forceNegOne false, varAndVal "".
        /// </summary>
        public StepHolder factorGCF(bool orig)
        {
            return this.factorGCF(orig, false);
        }

        public StepHolder factorGCF(bool orig,bool valOnly)
        {
            return this.factorGCF(orig, valOnly, "");
        }

        public StepHolder factorGCF(bool orig, bool valOnly, string factorOut)
        {
            return this.factorGCF(orig, valOnly, factorOut, false);
        }

        public StepHolder factorGCF(bool orig, bool valOnly, string factorOut, bool evenOneTerm)
        {
            return this.factorGCF(orig, valOnly, factorOut, evenOneTerm, false);
        }

        public StepHolder factorGCF(bool orig, bool valOnly, string factorOut, bool evenOneTerm, bool forceNegOne)
        {
            return this.factorGCF(orig, valOnly, factorOut, evenOneTerm, forceNegOne, "");
        }


        /// <summary>
        /// Handles three positive terms a+b+c. If the square root of b has no radical and √a·√c
        /// equals b, it adds and subtracts b, then factors twice. For x^4+x^2+1 this gives
        /// (x^4+2x^2+1)-x^2, which then factors as a difference of squares. Otherwise, when orig is
        /// set and 2·√a·√c matches b, it states the result as (√a+√c) squared. For x^2+6x+9 that is
        /// (x+3)^2.
        /// </summary>
        public StepHolder factorPerfectSquare(bool orig)
        {
            StepHolder returnVal = new StepHolder();
            string firstSqrt = null;
            string thirdSqrt = null;
            if (cPolyTxt.numberOfTerms == 3)
            {
                var tmpExAl = cPolyTxt.getExprAlla();
                if (!tmpExAl[0].isNegative && !tmpExAl[2].isNegative && !tmpExAl[1].isNegative)
                {
                    string stmp = "~;2;(" + tmpExAl[1].removeFrontOper() + ")~";
                    ExprStr tmpTerms = new ExprStr(new ExprOper(stmp, probInfo).simplify().lastOrOriginal(stmp));
                    firstSqrt = new ExprOper("~;2;(" + tmpExAl[0] + ")~", probInfo).simplify().last;
                    thirdSqrt = new ExprOper("~;2;(" + tmpExAl[2] + ")~", probInfo).simplify().last;
                    // The square root of the middle term must be free of radicals. For x^2+6x+9,
                    // √(6x) is not, so that trinomial goes to the else-if branch instead.
                    if (!tmpTerms.hasRadical && firstSqrt != "" && thirdSqrt != "")
                    {
                        // The product is compared by polynomial equivalence, not as text, so term
                        // order and formatting do not matter.
                        if (new PolyStr(new PolyOper("(" + firstSqrt + ")(" + thirdSqrt + ")", probInfo).simplify(false).last).get_isEquivalentTo(new PolyStr(tmpExAl[1].str)))
                        {
                            PolyOper newPO = new PolyOper("(" + cPolyTxt.str + "+" + tmpExAl[1].replaceFrontPlus() + ")",probInfo);
                            returnVal.add("(" + cPolyTxt.str + "+" + tmpExAl[1].replaceFrontPlus() + "-" + tmpExAl[1].replaceFrontPlus() + ")",
                                "If the square root of the first term and the square root of the third term are multiplied and result in the second term, the expression is a perfect square trinomial. To solve for this, first add and subtract the second term to the expression.",
                                "", "", false, false, false, false, "", 1, null);
                            // startPoly and endPoly frame the merged simplify and factor steps
                            // with the subtracted term. They are cleared before the last
                            // factoring.
                            returnVal.endPoly = "-" + tmpExAl[1].replaceFrontPlus() + ")";
                            returnVal.startPoly = "(";
                            returnVal.merge(newPO.simplify(false), "Group the added second term with the original expression and simplify.");
                            returnVal.merge(newPO.factor(false), "Factor this new simplified expression.");
                            returnVal.endPoly = "";
                            returnVal.startPoly = "";
                            PolyOper tmpPO1 = new PolyOper(new PolyOper(returnVal.last,probInfo).removeExtraParen().lastOrOriginal(returnVal.last),probInfo);
                            StepHolder tmpRet = new StepHolder();
                            tmpRet.merge(tmpPO1.factor(false));
                            returnVal.merge(tmpRet, "Factor the expression to get the final answer.");
                        }
                    }
                    else if (orig && thirdSqrt != "" && firstSqrt != "" &&
                             new PolyStr(new PolyOper("2*(" + firstSqrt + ")(" + thirdSqrt + ")", probInfo).simplify(false).last).removeFrontOper() == tmpExAl[1].removeFrontOper().Replace("^+", "^"))
                    {
                        PolyOper newPO = new PolyOper("(" + cPolyTxt.str + "+" + tmpExAl[1].replaceFrontPlus() + ")",probInfo);
                        returnVal.add("2*" + firstSqrt + "*" + thirdSqrt + "=" + tmpExAl[1],
                            "If the product of #2#, the square root of the first term (#" + firstSqrt +
                            "#), and the square root of the third term (#" + thirdSqrt + "#) is equal to the second term (#" + tmpExAl[1] + "#), the expression is a perfect square trinomial.",
                            "", "", false, false, false, false, "", 1, null);
                        returnVal.add("(" + firstSqrt + "+" + thirdSqrt + ")^+2^",
                            "To solve the perfect square trinomial, add the square root of the first term (#" + firstSqrt + "#) and the square root of the third term (#" + thirdSqrt + "#)," +
                            " then square the sum." , "", "", false, false, false, false, "", 1, null);
                    }
                    // factorMethod is set whenever the three terms pass the sign test, even if
                    // neither branch added a step.
                    returnVal.factorMethod = "perfectsquare";
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Handles a-b+c with a negative middle term. If √(3|b|) has no radical and √a·√c equals
        /// |b|, it adds and subtracts 3|b|, factors the grown trinomial, and finishes with
        /// factorDiffOfSquares. For x^4-3x^2+9 it adds 9x^2, giving (x^2+3)^2 - 9x^2. Otherwise,
        /// with orig set, a match of -2·√a·√c gives (√a-√c) squared, as in x^2-6x+9 = (x-3)^2.
        /// </summary>
        public StepHolder factorNegativePerfectSquare(bool orig)
        {
            StepHolder returnVal = new StepHolder();
            string firstSqrt = null;
            string thirdSqrt = null;
            if (cPolyTxt.numberOfTerms == 3)
            {
                var tmpExAl = cPolyTxt.getExprAlla();
                if (!tmpExAl[0].isNegative && !tmpExAl[2].isNegative && tmpExAl[1].isNegative)
                {
                    string stmp = "~;2;((3)*" + tmpExAl[1].removeFrontOper() + ")~";
                    PolyStr tmpTerms = new PolyStr(new PolyOper(stmp,probInfo).simplify(false).lastOrOriginal(stmp));
                    // If simplify returns nothing, the square roots fall back to the term's own
                    // text, not to an empty string. So the non-empty tests below pass for any
                    // non-empty term.
                    firstSqrt = new ExprOper("~;2;(" + tmpExAl[0].str + ")~",probInfo).simplify().lastOrOriginal(tmpExAl[0].str);
                    thirdSqrt = new ExprOper("~;2;(" + tmpExAl[2].str + ")~",probInfo).simplify().lastOrOriginal(tmpExAl[2].str);
                    if (!tmpTerms.hasRadical && firstSqrt != "" && thirdSqrt != "")
                    {
                        PolyStr tmpTerms2 = new PolyStr(new PolyOper("(" + firstSqrt + ")(" + thirdSqrt + ")",probInfo).simplify(false).last);
                        // The product of the roots is compared with the middle term both as
                        // written and with "^+" normalized to "^", after the front signs are
                        // dropped.
                        if (tmpTerms2.removeFrontOper() == tmpExAl[1].removeFrontOper() || tmpTerms2.removeFrontOper() == tmpExAl[1].removeFrontOper().Replace("^+", "^"))
                        {
                            // Computes 3 times the negative middle term. Its unsigned text, such
                            // as 9x^2 for -3x^2, is the amount added and then subtracted.
                            PolyStr tmpTerms3 = new PolyStr(new PolyOper("(3)*" + tmpExAl[1].replaceFrontPlus(),probInfo).simplify(false).last);
                            PolyOper newPO = new PolyOper(cPolyTxt.str + "+" + tmpTerms3.removeFrontOper(),probInfo);
                            returnVal.add(cPolyTxt.str + "+" + tmpTerms3.removeFrontOper() + "-" + tmpTerms3.removeFrontOper(),
                                "If the square root of the first term and the square root of the third term are multiplied and result in the second term, the expression is a perfect square trinomial. To solve, first add and subtract #3# times the second term to the expression.",
                                "", "", false, false, false, false, "", 1, null);
                            returnVal.endPoly = ")-" + tmpTerms3.removeFrontOper();
                            returnVal.startPoly = "(";
                            StepHolder retTmp = newPO.simplify(false);
                            returnVal.merge(retTmp, "Group the added second term with the original expression and simplify.");
                            retTmp = newPO.factor(false);
                            returnVal.merge(retTmp, "Factor this new simplified expression.");
                            returnVal.endPoly = "";
                            returnVal.startPoly = "";
                            // A new SimplePolyOper is built on the factored square minus the added
                            // amount so factorDiffOfSquares can split it. For example,
                            // (x^2+3)^2-9x^2.
                            SimplePolyOper tmpPO1 = new SimplePolyOper(retTmp.last + "-" + tmpTerms3.removeFrontOper(),probInfo);
                            StepHolder tmpRet = new StepHolder();
                            tmpRet.merge(tmpPO1.factorDiffOfSquares(false));
                            returnVal.merge(tmpRet, "Factor the expression to get the final answer.");
                        }
                    }
                    else if (orig && thirdSqrt != "" &&
                             new PolyStr(new PolyOper("-2*(" + firstSqrt + ")(" + thirdSqrt + ")",probInfo).simplify(false).last).removeFrontOper() ==
                             tmpExAl[1].removeFrontOper().Replace("^+", "^"))
                    {
                        PolyOper newPO = new PolyOper("(" + cPolyTxt.str + "+" + tmpExAl[1].replaceFrontPlus() + ")",probInfo);
                        returnVal.add("-2*" + firstSqrt + "*" + thirdSqrt + "=" + tmpExAl[1],
                            "If the product of #-2#, the square root of the first term (#" + firstSqrt +
                            "#), and the square root of the third term (#" + thirdSqrt + "#) is equal to the second term (#" + tmpExAl[1] + "#), the expression is a perfect square trinomial.",
                            "", "", false, false, false, false, "", 1, null);
                        returnVal.add("(" + firstSqrt + "-" + thirdSqrt + ")^+2^",
                            "To solve the perfect square trinomial, subtract the square root of the third term (#" + thirdSqrt +
                            "#) from the square root of the first term (#" + firstSqrt + "#), then square the difference.", "", "", false, false, false, false, "", 1, null);
                    }
                    // As in factorPerfectSquare, this label is set once the sign pattern matches,
                    // whether or not a branch produced steps.
                    returnVal.factorMethod = "negativeperfectsquare";
                }
            }
            return returnVal;
        }
    }
}
