/*
 * Simplifies a polynomial held as text and records each change as an explained step in a
 * StepHolder. The working polynomial lives in cPolyTxt; most stages read it, build steps, and then
 * write the holder's latest result back, so each later stage sees the earlier stages' output.
 * simplify sets the order: division symbols, then fractions over shared denominators, then powers
 * with equal bases, then each term, then simplifyPolyOper. Most stages repeat a one-pass helper
 * until merge reports no new step. They also set startPoly and endPoly so a step on one part is
 * shown inside the whole polynomial.
 */
using Solver.Equations;
using static Solver.General.Completed;
using Solver.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solver.Core
{
    partial class SimplePolyOper : IOperations
    {
        /// <summary>
        /// Working polynomial. The stages replace it with the holder's result after they change
        /// something, so its value depends on which stages have already run.
        /// </summary>
        PolyStr cPolyTxt;
        bool noTerms;

        private readonly bool _noImag;
        private readonly bool _noReduce;
        private bool _noRational;
        private readonly bool _noExpand;
        private readonly bool _orig;
        private readonly bool _divideIt;
        internal bool ForceArrange;
        private readonly bool _dontFactor;
        private readonly bool _forceToSingle;
        private bool _inFraction;
        private bool _noArrange;
        private readonly PolyStr saveEvaluatePoly;
        private readonly bool _makeDecimal;
        private readonly bool noSimp;
        private readonly ProblemInfo probInfo;

        /// <summary>
        /// Open bracket text for factored output. An empty stored value reads back as "(", so
        /// setting it to "" restores the default.
        /// </summary>
        public string FactorOpenParenType
        {
            get
            {
                if (_factorOpenParenType == "")
                {
                    return "(";
                }
                return _factorOpenParenType;
            }
            set { _factorOpenParenType = value; }
        }
        /// <summary>
        /// Close bracket counterpart of FactorOpenParenType; an empty stored value reads back as
        /// ")".
        /// </summary>
        public string FactorCloseParenType
        {
            get
            {
                if (_factorCloseParenType == "")
                {
                    return ")";
                }
                return _factorCloseParenType;
            }
            set { _factorCloseParenType = value; }
        }
        public bool dontCancel { get; set; }
        readonly TagStr TagInsert = new TagStr();

        private string _factorOpenParenType = "";
        private string _factorCloseParenType = "";

        /// <summary>
        /// Short form that leaves every option flag at its default of false and leaves
        /// saveEvaluatePoly unset.
        /// </summary>
        public SimplePolyOper(string initStr, ProblemInfo pInfo)
        {
            cPolyTxt = new PolyStr(initStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// Full form. Each bool maps to one stored option, and forceToSingle is required. Callers
        /// in this class pass the flags by position, so their order here must not change.
        /// </summary>
        public SimplePolyOper(string initStr, ProblemInfo pInfo, bool forceToSingle, bool orig = false, bool divideIt = false,
            bool noImag = false, bool noReduce = false, bool forceArrange = false, bool dontFactor = false, bool noRational = false, bool makeDecimal = false,
            bool noSimpOnFactor = false, bool noExpand = false, bool inFraction = false)
        {
            cPolyTxt = new PolyStr(initStr);
            noTerms = false;
            _forceToSingle = forceToSingle;
            _orig = orig;
            _divideIt = divideIt;
            _noImag = noImag;
            _noRational = noRational;
            saveEvaluatePoly = new PolyStr(initStr);
            _noReduce = noReduce;
            ForceArrange = forceArrange;
            _dontFactor = dontFactor;
            _makeDecimal = makeDecimal;
            _noExpand = noExpand;
            _inFraction = inFraction;
            noSimp = noSimpOnFactor;
            probInfo = pInfo;
        }

        /// <summary>
        /// Runs the whole pipeline on cPolyTxt and returns every step taken. A polynomial of one
        /// character or less, after its leading operator is removed, gets no steps. Whenever the
        /// holder ends with a result, cPolyTxt is updated to it.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder holder = new StepHolder();
            StepReplacer rep = new StepReplacer();
            string temp = null;
            if (cPolyTxt.removeFrontOper().Length > 1)
            {
                // The ÷ pass is skipped when the polynomial has a mixed number.
                if (cPolyTxt.str.Contains("÷") && !cPolyTxt.hasMixedNumber())
                {
                    holder.merge(checkForDivisionSymbol());
                }
                // A single term only needs term-level simplification; the multi-term stages below
                // do not apply.
                if (cPolyTxt.numberOfTerms == 1)
                {
                    holder.merge(simplifyEachTerm(false));
                }
                else
                {
                    // Stops before any combining if the division pass reported an indeterminate
                    // form.
                    if (holder.indeterminateForm)
                    {
                        return holder;
                    }
                    // Mixed numbers bypass both fraction combining and equal-base merging.
                    if (!cPolyTxt.hasMixedNumber())
                    {
                        if (!_divideIt)
                        {
                            holder.merge(combineExpr());
                            // Once combining leaves a compound result, it is returned as is and
                            // not simplified further here.
                            if (cPolyTxt.IsCompound)
                            {
                                return holder;
                            }
                        }
                        holder.merge(combineEqualBases());
                    }
                    if (!noTerms)
                    {
                        holder.merge(simplifyEachTerm());
                        if (holder.problemComplete)
                        {
                            return holder;
                        }
                    }
                    // Swaps sub-expressions for placeholder variables. If that changed the text,
                    // the simpler form is simplified and each placeholder is then written back
                    // with its value in every recorded step.
                    temp = rep.replaceOutExpr(cPolyTxt);
                    if (!cPolyTxt.get_isEquivalentTo(new PolyStr(temp)))
                    {
                        cPolyTxt = new PolyStr(temp);
                        holder.merge(simplifyPolyOper(true));
                        foreach (string var in rep.used)
                        {
                            holder.replaceVarWithValue(var, rep.get_val(var));
                        }
                    }
                    else
                    {
                        // No placeholders were introduced, so the polynomial is simplified
                        // directly, passing the _noArrange setting.
                        holder.merge(simplifyPolyOper(_noArrange));
                    }
                }
            }
            if (holder.last != "")
            {
                cPolyTxt = holder.toPolyStr();
            }
            return holder;
        }

        /// <summary>
        /// Explicit IOperations entry point; it only forwards to simplify.
        /// </summary>
        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        /// <summary>
        /// Combines fractions over equal denominators, one group per pass, until a pass adds no
        /// step. It only runs when "*" does not appear past the first character, the polynomial has
        /// a fraction, and divideIt is off.
        /// </summary>
        public StepHolder combineExpr()
        {
            StepHolder holder = new StepHolder();
            int count = 0;
            if (cPolyTxt.str.IndexOf("*") <= 0)
            {
                if (cPolyTxt.hasFraction && !_divideIt)
                {
                    do
                    {
                        // After each successful pass, the next pass works on the newest result and
                        // not on the original text.
                        if (holder.stepCount != 0)
                        {
                            cPolyTxt = holder.toPolyStr();
                        }
                        ++count;
                        if (count > 10)
                        {
                            ArrayList list = null;
                            list.Add(0);
                        }
                    } while (holder.merge(combineExprOnce(cPolyTxt)));
                    // Groups all passes under one heading, but only if at least one step was made.
                    if (holder.stepCount > 0)
                    {
                        holder.CreateMoreSteps("Combine all similar expressions.");
                    }
                }
            }
            
            return holder;
        }

        /// <summary>
        /// Appends "*2" to each term for which hasVarNotInExp("x") is true and keeps the others
        /// unchanged. The joined text is then simplified with PolyOper under one heading. cPolyTxt
        /// is not changed.
        /// </summary>
        internal StepHolder testTopic()
        {
            StepHolder holder = new StepHolder();
            string temp = "";
            StepHolder sh;
            foreach (ExprStr expr in cPolyTxt.getExprAll())
            {
                if (expr.hasVarNotInExp("x"))
                {
                    temp += expr.str + "*2";
                }
                else
                {
                    temp += expr.str;
                }
            }
            sh = new PolyOper(temp, probInfo).simplify(false);
            sh.CreateMoreSteps("simplify the expression.");
            holder.merge(sh);

            return holder;
        }

        /// <summary>
        /// Repeatedly combines fraction terms that share numerator and denominator variable parts,
        /// using simpleRationalGroups. It returns an empty holder for a single term, no fraction, a
        /// variable in an exponent, or when _noRational is set.
        /// </summary>
        private StepHolder simpleRational()
        {
            StepHolder holder = new StepHolder();
            string temp = null;
            StepHolder tempHolder = new StepHolder();
            bool donext = false;
            int count = 0;
            if (cPolyTxt.numberOfTerms <= 1 || !cPolyTxt.hasFraction || cPolyTxt.hasVarInExp() || _noRational)
            {
                return holder;
            }
            do
            {
                donext = false;
                temp = "";
                if (cPolyTxt.numberOfTerms > 1)
                {
                    foreach (ExprStr expr in cPolyTxt.getExprAll())
                    {
                        // Fractions with a fractional exponent are left alone. The first group
                        // that produces a step ends the scan, so each pass combines at most one
                        // group.
                        if (expr.IsFraction && !expr.hasFracExp)
                        {
                            tempHolder = simpleRationalGroups(expr);
                            if (tempHolder.last != "")
                            {
                                holder.merge(tempHolder);
                                break;
                            }
                            temp += expr.str;
                        }
                        else
                        {
                            temp += expr.str;
                        }
                    }
                }
                // Another pass runs only if this one produced a new result. In forceToSingle mode
                // only one pass runs, because the whole polynomial was treated as one group.
                if (holder.last != "" && holder.last != cPolyTxt.str)
                {
                    donext = true;
                    cPolyTxt = holder.toPolyStr();
                }
                ++count;
                if (count > 10)
                {
                    ArrayList list = null;
                    list.Add(0);
                }
            } while (donext && !_forceToSingle);

            return holder;
        }

        /// <summary>
        /// Repeats CombineLikeTermsOnce until it adds no step or one term is left. count starts at
        /// -1, so after k successful passes it equals k. The grouping heading is therefore added
        /// only when two or more passes changed something.
        /// </summary>
        public StepHolder combineLikeTerms()
        {
            StepHolder holder = new StepHolder();
            int count = -1;
            do
            {
                if (holder.stepCount != 0)
                {
                    cPolyTxt = holder.toPolyStr();
                }
                if (cPolyTxt.numberOfTerms == 1)
                {
                    break;
                }
                ++count;
            } while (holder.merge(CombineLikeTermsOnce(cPolyTxt)));
            if (count > 1)
            {
                holder.CreateMoreSteps("Combine all similar terms in the polynomial.");
            }

            if (holder.last != "")
            {
                cPolyTxt = holder.toPolyStr();
            }
            return holder;
        }

        /// <summary>
        /// Cancels common factors only when a "*" appears past the first character and a fraction
        /// is present. Otherwise it returns null, so callers must handle a null holder.
        /// </summary>
        public StepHolder cancelTerms()
        {
            StepHolder holder = null;
            string tempPoly = cPolyTxt.str;
            if (cPolyTxt.str.IndexOf("*") > 0 && cPolyTxt.hasFraction)
            {
                holder = new StepHolder();
                do
                {
                    if (holder.stepCount != 0)
                    {
                        cPolyTxt = holder.toPolyStr();
                    }
                } while (holder.merge(cancelTermsOnce(cPolyTxt)));
                // The heading quotes the polynomial as it was before any cancelling, which is why
                // it was saved first.
                holder.CreateMoreSteps("Cancel out all the common terms in the polynomial #" + tempPoly + "#.");
            }
            return holder;
        }

        /// <summary>
        /// Multiplies product terms pass by pass. It returns null when no "*" appears past the
        /// first character. As in combineLikeTerms, count reaches the number of successful passes,
        /// so the heading is added only for two or more.
        /// </summary>
        public StepHolder multiplyTerms()
        {
            StepHolder holder = null;
            string tempPoly = cPolyTxt.str;
            int count = -1;
            if (cPolyTxt.str.IndexOf("*") > 0)
            {
                holder = new StepHolder();
                do
                {
                    if (holder.stepCount != 0)
                    {
                        cPolyTxt = holder.toPolyStr();
                    }
                    ++count;
                } while (holder.merge(multiplyTermsOnce(cPolyTxt)));
                if (count > 1)
                {
                    holder.CreateMoreSteps("Multiply all terms in the polynomial #" + tempPoly + "#.");
                }
            }
            return holder;
        }

        /// <summary>
        /// Simplifies each term of two or more characters separately with ExprOper and returns null
        /// if no term changed. The text built so far becomes startPoly and the unvisited terms
        /// become endPoly, so each term's steps are shown inside the full polynomial.
        /// </summary>
        public StepHolder simplifyEachTerm(bool noExpand)
        {
            StepHolder holder = null;
            string tempPoly = "";
            foreach (ExprStr unsinPoly in cPolyTxt.getExprAll())
            {
                if (unsinPoly.str.Length >= 2)
                {
                    bool cond;//condition
                    // && binds tighter than ||, so expansion is turned off when the caller asks,
                    // or when the numerator has a variable exponent and no logarithm.
                    cond = noExpand || (unsinPoly.numerator.valu.hasVarInExp()) && !unsinPoly.hasLogInExp();
                    StepHolder tempH = new ExprOper(unsinPoly.str, probInfo,false, false, false, _forceToSingle, _noImag,
                        _noReduce, _dontFactor, _makeDecimal, false, _noExpand | cond, false, false, false, false, "").simplify();
                    if (tempH != null && tempH.last != "")
                    {
                        if (holder == null)
                        {
                            holder = new StepHolder();
                        }
                        holder.startPoly = tempPoly;

                        // When the simplified term has no leading operator, or the term is a
                        // product, the term's own operator is put back in front of the absolute
                        // value. For "*" terms, a leading plus in the result is replaced first so
                        // the product sign is kept.
                        if (tempH.last == AlgStr.removeFrontOperStatic(tempH.last) || unsinPoly.oper == "*")
                        {
                            //if the front is not an operator, then add an operator

                            if (unsinPoly.oper == "*")
                            {
                                tempH.replaceFrontPlus();
                            }
                            string s = unsinPoly.oper;

                            tempH.removeFrontOper();

                            tempPoly = tempPoly + s + ExprBase.absNoSignStatic(tempH.last);
                            holder.startPoly += s;
                            holder.endPoly = cPolyTxt.getRemainingExpr(unsinPoly);
                        }
                        else
                        {
                            tempPoly += (tempH.last);
                            holder.endPoly = cPolyTxt.getRemainingExpr(unsinPoly);
                        }

                        holder.merge(tempH);
                        // Stops as soon as a term reports the problem complete. cPolyTxt is left
                        // as it was in that case.
                        if (tempH.problemComplete)
                        {
                            return holder;
                        }
                    }
                    else
                    {
                        // Unchanged terms are still added to the prefix, so later steps show them
                        // in place.
                        tempPoly += (unsinPoly.ToString());
                    }
                }
                else
                {
                    tempPoly += (unsinPoly.str);
                }
            }
            if (holder != null && holder.last != "")
            {
                cPolyTxt = holder.toPolyStr();
            }
            return holder;
        }

        public StepHolder simplifyEachTerm()
        {
            return simplifyEachTerm(false);
        }

        /// <summary>
        /// Reorders terms by descending degree and adds one step if the order changes. Strings
        /// already found in order are stored in GCompleted.arrangedPoly, so later calls return an
        /// empty holder at once unless one of the force options is set. A single term returns null.
        /// </summary>
        public StepHolder ArrangePoly(bool forceDo, bool forceAlpha)
        {
            string exp = "";
            string tempStr = "";
            bool needToArrange = false;
            StepHolder holder = null;

            if (GCompleted.arrangedPoly.Contains(cPolyTxt.str) && !forceDo && !forceAlpha && !ForceArrange)
            {
                return new StepHolder();
            }
            if (cPolyTxt.numberOfTerms > 1)
            {
                holder = new StepHolder();
                foreach (string s in cPolyTxt.varList())
                {
                    // Convert.ToChar on a string requires exactly one character, so each variable
                    // name here must be a single letter.
                    int i = Convert.ToInt32(Convert.ToChar(s));

                    int max = Convert.ToInt32(Convert.ToChar("Z"));
                    int min = Convert.ToInt32(Convert.ToChar("S"));

                    // A variable whose code is from 'S' to 'Z' or from 8 to 13, or any variable in
                    // an exponent, sets needToArrange. Despite the name, a true value skips the
                    // reorder below unless forceDo or ForceArrange is set.
                    if (((i <= max && i >= min) || cPolyTxt.hasVarInExp() || (i >= 8 && i <= 13)))
                    {
                        needToArrange = true;
                    }
                }
                // In calculus problems a polynomial of two or fewer terms is never reordered
                // unless forced.
                if (probInfo.pName.isCalculus)
                {
                    if (cPolyTxt.numberOfTerms <=2)
                    {
                        needToArrange = true;
                    }
                }
                if (!needToArrange || ForceArrange || forceDo)
                {
                    if (forceDo)
                    {
                        // forceDo also switches arrangePolyOnce into its forced ordering, and this
                        // setting stays on for later calls on this instance.
                        ForceArrange = true;
                    }
                    tempStr = arrangePolyOnce(cPolyTxt, forceAlpha);
                    if (tempStr != "")
                    {
                        // Compares the two forms after replaceFrontPlus, so a difference in the
                        // leading plus alone does not produce a step.
                        if (cPolyTxt.replaceFrontPlus() != new PolyStr(tempStr).replaceFrontPlus())
                        {
                            exp = "Reorder the polynomial #" + cPolyTxt.str + "# alphabetically from left to right, starting with the highest order term.";
                            holder.add(tempStr, exp, "", "", false, false, false, false, "", 1);
                            cPolyTxt = new PolyStr(tempStr);
                        }
                    }
                }
            }
            // Only polynomials found already in order by an unforced call are cached. A forced
            // call never marks a string as settled.
            if ((holder == null || holder.last == "") && !forceDo && !forceAlpha && !ForceArrange)
            {
                GCompleted.arrangedPoly.Add(cPolyTxt.str);
            }

            return holder;
        }

        public StepHolder ArrangePoly()
        {
            return ArrangePoly(false);
        }

        public StepHolder ArrangePoly(bool forceDo)
        {
            return ArrangePoly(forceDo, false);
        }

        /// <summary>
        /// For a two-term complex number written as imaginary then real, adds one step putting the
        /// real part first. Cleaning "+-" and "++" lets a negative imaginary part read as "2-3i"
        /// and not "2+-3i".
        /// </summary>
        private StepHolder ArrangeImag()
        {
            StepHolder holder = new StepHolder();
            string realFirst = "";
            string exp = "";
            if (cPolyTxt.hasImag() && cPolyTxt.numberOfTerms == 2 && cPolyTxt.getExpr(0).hasImag() && !cPolyTxt.getExpr(1).hasImag())
            {
                realFirst = cPolyTxt.getExpr(1).str + "+" + cPolyTxt.getExpr(0).str;
                realFirst = realFirst.Replace("+-", "-").Replace("++", "+");
                exp = "Arrange the expression into the #a+bi# form of a complex number.";
                holder.add(realFirst, exp, "", "", false, false, false, false, "", 1);
            }
            return holder;
        }

        /// <summary>
        /// Returns the reordered polynomial as text. Without ForceArrange, a polynomial that mixes
        /// x, y or z with a, b or c is returned unchanged. Terms are placed in buckets by their
        /// degree in the leading variable group; terms outside the buckets are then ordered by a
        /// recursive call.
        /// </summary>
        private string arrangePolyOnce(PolyStr poly, bool forceAlpha)
        {
            double poly1Power = 0;
            double topNum = 0;
            string topVar = "";
            double absHigh = 0;
            string temp = null;
            ArrayList posList = new ArrayList();
            ArrayList negList = new ArrayList();
            string tempHolder = "";
            string newPoly = "";

            if (!ForceArrange)
            {
                if ((poly.hasVariable("x") || poly.hasVariable("y") ||
                    poly.hasVariable("z")))
                {
                    if ((poly.hasVariable("a") || poly.hasVariable("b") || poly.hasVariable("c")))
                    {
                        return poly.str;
                    }
                }
            }

            string tempOper = "";

            if (poly.hasVariableNoConst && poly.numberOfTerms > 1 && !poly.hasComplexExp)
            {

                PolyStr tempPoly;

                #region find highest power
                // Each term's degree is the sum of the exponents of its non-constant variables.
                // The term with the highest degree supplies topVar, which is those variables
                // joined in order.
                foreach (ExprStr expr in poly.getExprAll())
                {
                    temp = "";
                    poly1Power = 0;
                    foreach (string s in expr.numerator.VarListNoConstantsA())
                    {
                        poly1Power += expr.numerator.getPower(Convert.ToString(Char.Parse(s))).insideParen.getExpr(0).numerator.valu.ToDouble();
                        temp += s;
                    }
                    if (poly1Power > topNum)
                    {
                        topNum = poly1Power;
                        topVar = temp;
                    }
                    else if (poly1Power == topNum)
                    {
                        // tempOper starts empty and is set only inside this branch, so ties are
                        // broken here only when forceAlpha is true. The shorter variable group
                        // wins; between single letters, the earlier character code wins.
                        if ((tempOper == "-" && expr.oper == "+") || forceAlpha)
                        {
                            if (temp.Length < topVar.Length)
                            {
                                topVar = temp;
                                tempOper = expr.oper;
                            }
                            else if (topVar.Length == 0)
                            {
                                topVar = temp;
                                tempOper = expr.oper;
                            }
                            else if (temp.Length == 1 && topVar.Length == 1 && Convert.ToInt32(Convert.ToChar(temp)) < Convert.ToInt32(Convert.ToChar(topVar)))
                            {
                                topVar = temp;
                                tempOper = expr.oper;
                            }
                        }
                    }
                    if (Math.Abs(poly1Power) > absHigh)
                    {
                        absHigh = Math.Abs(poly1Power);
                    }
                }
                // Makes one positive and one negative bucket for each whole degree from 0 to the
                // largest absolute degree plus one, so any rounded degree has a slot.
                for (int i = 0; i <= Convert.ToInt32(absHigh) + 1; i++)
                {
                    posList.Add("");
                    negList.Add("");
                }
                #endregion

                foreach (ExprStr expr in poly.getExprAll())
                {
                    poly1Power = 0;
                    // The degree is recomputed using only the letters of topVar. Convert.ToInt32
                    // on a double rounds to the nearest whole number, so a degree of 2.5 is placed
                    // in bucket 2 (to even) and 1.6 in bucket 2.
                    foreach (char s in topVar)
                    {
                        poly1Power += expr.numerator.getPower(Convert.ToString(s)).insideParen.getExpr(0).numerator.valu.ToDouble();
                    }
                    if (expr.numerator.hasVariable(topVar) && poly1Power > 0 && !expr.hasImag())
                    {
                        string s = Convert.ToString(posList[Convert.ToInt32(poly1Power)]);
                        s += expr.ToString();
                        posList[Convert.ToInt32(poly1Power)] = s;
                    }
                    else if (expr.numerator.hasVariable(topVar) && poly1Power < 0 && !expr.hasImag())
                    {
                        string s = Convert.ToString(negList[Convert.ToInt32(Math.Abs(poly1Power))]);
                        s += expr.ToString();
                        negList[Convert.ToInt32(Math.Abs(poly1Power))] = s;
                    }
                    else
                    {
                        // Terms without topVar, with a degree of zero or below that is not
                        // negative, or with an imaginary part, are collected in tempHolder to be
                        // ordered afterwards.
                        tempHolder = tempHolder + expr.addplus();
                    }
                }
                // Both branches place higher degrees first. For "3x+x^3-2" this gives x^3, then
                // 3x, then the leftover -2. The forced branch appends from the top bucket down and
                // skips bucket 0; the other prepends from bucket 0 upward.
                if (ForceArrange)
                {
                    for (int i = posList.Count - 1; i >= 1; i--)
                    {
                        newPoly = newPoly + AlgStr.addplus(Convert.ToString(posList[i]));
                    }
                }
                else
                {
                    foreach (string s in posList)
                    {
                        newPoly = AlgStr.addplus(s) + newPoly;
                    }
                }
                // Negative powers follow the positive ones, in order of increasing absolute
                // degree.
                foreach (string s in negList)
                {
                    newPoly = newPoly + AlgStr.addplus(s);
                }
                tempPoly = new PolyStr(tempHolder);
                // Leftover terms are ordered recursively only if some terms were bucketed, which
                // the term-count check confirms. This keeps the recursion from calling itself with
                // the same polynomial.
                if (tempHolder != "" && tempPoly.numberOfTerms != poly.numberOfTerms && tempPoly.numberOfTerms > 1)
                {
                    newPoly = newPoly + arrangePolyOnce(tempPoly, false);
                }
                else
                {
                    newPoly = newPoly + tempHolder;
                }
            }
            else
            {
                newPoly = poly.str;
            }
            PolyStr val = new PolyStr(newPoly);
            // Unforced, a two-term result that starts with a negative term is swapped so the
            // positive term leads.
            if (!ForceArrange && val.numberOfTerms == 2 && !val.hasImag() && val.getExpr(0).isNegative && !val.getExpr(1).isNegative)
            {
                newPoly = val.getExpr(1).str + val.getExpr(0).str;
            }
            return newPoly;
        }

        private string arrangePolyOnce(PolyStr poly)
        {
            return arrangePolyOnce(poly, false);
        }

        /// <summary>
        /// Forces alphabetical-by-degree ordering, then factors out a GCF with the options this
        /// call passes. The steps of both are merged in that order.
        /// </summary>
        public StepHolder arrangeAndFactorNegOne(bool forceAlpha)
        {
            StepHolder holder = new StepHolder();
            holder.merge(ArrangePoly(true, forceAlpha));
            holder.merge(factorGCF(false, false, "", false, true, ""));
            return holder;
        }

        /// <summary>
        /// Merges powers with equal bases one pair per pass until a pass adds nothing. It returns
        /// null when the polynomial has no "*", and throws after more than ten passes.
        /// </summary>
        public StepHolder combineEqualBases()
        {
            StepHolder holder = null;
            if (cPolyTxt.str.Contains("*"))
            {
                holder = new StepHolder();
                int i = 0;
                do
                {
                    if (holder.last != "")
                    {
                        cPolyTxt = holder.toPolyStr();
                    }
                    ++i;
                    if (i > 10)
                    {
                        throw new Exception();
                    }
                } while (holder.merge(combineEqualBasesLoop()));
            }
            return holder;
        }

        /// <summary>
        /// Walks neighbouring terms as pairs, with expr1 as the previous term and expr2 as the
        /// current one; expr1 starts as an empty term. A non-fraction product pair is merged when
        /// both numerators have variable exponents, or when either has an exponent or a fractional
        /// exponent. The first pair that produces a step ends the walk.
        /// </summary>
        public StepHolder combineEqualBasesLoop()
        {
            StepHolder holder = new StepHolder();
            ExprStr expr1 = new ExprStr("");
            string tempPoly = "";
            foreach (ExprStr expr2 in cPolyTxt.getExprAll())
            {
                if (expr2.oper == "*" && !expr2.IsFraction && !expr1.IsFraction)
                {
                    if (expr2.numerator.valu.hasVarInExp() && expr1.numerator.valu.hasVarInExp())
                    {
                        // startPoly holds every term before the pair and endPoly every term after
                        // it, so the merged pair is shown in place.
                        holder.startPoly = tempPoly;
                        holder.endPoly = cPolyTxt.getRemainingExpr(expr2);
                        holder.merge(combineEqualBasesOnce(expr1, expr2));
                        return holder;
                    }
                    if (expr2.numerator.valu.hasExp() || expr1.numerator.valu.hasExp())
                    {
                        holder.startPoly = tempPoly;
                        holder.endPoly = cPolyTxt.getRemainingExpr(expr2);
                        holder.merge(combineEqualBasesOnce(expr1, expr2));
                    }
                    else if (expr2.numerator.valu.hasFracExp || expr1.numerator.valu.hasFracExp)
                    {
                        holder.startPoly = tempPoly;
                        holder.endPoly = cPolyTxt.getRemainingExpr(expr2);
                        holder.merge(combineEqualBasesOnce(expr1, expr2));
                    }
                }
                if (holder.last != "")
                {
                    return holder;
                }
                // Adding expr1 before it is replaced keeps tempPoly equal to all terms in front of
                // the next pair.
                tempPoly = tempPoly + expr1.str;
                expr1 = new ExprStr(expr2.str);
            }
            return holder;
        }

        /// <summary>
        /// Rewrites two product terms as powers of one base and adds their exponents. findGCR works
        /// on the numeric parts and returns "base,e1,e2": the shared base, then each term's
        /// multiplier on its exponent. An empty result or "1,1,1" means no useful shared base, and
        /// the holder is returned empty.
        /// </summary>
        public StepHolder combineEqualBasesOnce(ExprStr expr1, ExprStr expr2)//(a^m)(a^n)=a^(m+n)
        {

            string baseAndExponents = "";
            string equalBasesForm = "";
            string exponentSum = "";
            string varsPart = "";
            StepHolder holder = new StepHolder();

            baseAndExponents = new EquationOperCore("", probInfo).findGCR(expr1.numerator.valu.numOnly(), expr2.numerator.valu.numOnly());
            if (baseAndExponents != "" && baseAndExponents != "1,1,1")
            {
                PowStr powOfExp1 = null;
                PowStr powOfExp2 = null;
                powOfExp1 = expr1.numerator.valu.power();
                powOfExp2 = expr2.numerator.valu.power();

                // Exponents containing logarithms are not merged.
                if (powOfExp1.hasLog || powOfExp2.hasLog)
                {
                    return holder;
                }

                string base0 = baseAndExponents.Split(',')[0];
                ExprStr expOfExp1 = new ExprStr(baseAndExponents.Split(',')[1]);
                ExprStr expOfExp2 = new ExprStr(baseAndExponents.Split(',')[2]);

                #region step1

                // A multiplier of 1 keeps the first term as written and adds its own exponent to
                // the sum, or 1 if it has none. Otherwise, with fields "2,2,3" and an exponent of
                // x, the first part becomes 2^2(x)^ followed by the variables, and the sum starts
                // with 2(x).
                if (expOfExp1.isOne())
                {
                    equalBasesForm = expr1.str;
                    if (powOfExp1.isNotOne)
                    {
                        exponentSum = exponentSum + powOfExp1.insideParen.addplus();
                    }
                    else
                    {
                        exponentSum = exponentSum + "+1";
                    }
                    varsPart = expr1.numerator.vars;
                    if (expr1.IsFraction)
                    {
                        equalBasesForm = equalBasesForm + "/" + expr1.denominator.vars;
                        varsPart = varsPart + "/" + expr1.denominator.vars;
                    }
                }
                else
                {
                    equalBasesForm = base0 + "^" + expOfExp1.str + "(" + powOfExp1.insideParen.str + ")" + "^" + expr1.numerator.vars;
                    exponentSum = expOfExp1.str + "(" + powOfExp1.insideParen.str + ")";
                    varsPart = expr1.numerator.vars;
                    if (expr1.IsFraction)
                    {
                        equalBasesForm = equalBasesForm + "/" + expr1.denominator.vars;
                        varsPart = varsPart + "/" + expr1.denominator.vars;
                    }
                }
                #endregion

                #region step2
                // Adds the second term in the same way. The base is written again before its
                // multiplier only when that term has a real exponent.
                if (expOfExp2.isOne())
                {
                    if (powOfExp2.isNotOne)
                    {
                        exponentSum = exponentSum + powOfExp2.insideParen.addplus();
                    }
                    else
                    {
                        exponentSum = exponentSum + "+1";
                    }
                    equalBasesForm = equalBasesForm + expr2.str;
                }
                else
                {
                    if (powOfExp2.isNotOne)
                    {
                        exponentSum = exponentSum + expOfExp2.addplus();
                        equalBasesForm = equalBasesForm + "*" + new ExprStr(base0).removeFrontOper() + "^" + expOfExp2.str;
                        if (powOfExp2.insideParen.str != "")
                        {
                            if (expOfExp2.str == "")
                            {
                                exponentSum = exponentSum + "+" + powOfExp2.insideParen.str;
                            }
                            else
                            {
                                exponentSum = exponentSum + "(" + powOfExp2.insideParen.str + ")";
                            }
                            equalBasesForm = equalBasesForm + "(" + powOfExp2.insideParen.str + ")" + "^";
                        }
                        else
                        {
                            equalBasesForm = equalBasesForm + "^";
                        }
                    }
                    else
                    {
                        exponentSum = exponentSum + expOfExp2.addplus();
                        equalBasesForm = equalBasesForm + base0 + "^" + expOfExp2.str + "^";
                    }
                }
                #endregion

                #region other
                // Collects the second term's variables, with "1/" in front when it has variables
                // only in the denominator, so they can be placed after the combined power.
                string str2Combined = "";
                if (expr2.numerator.vars != "")
                {
                    str2Combined = expr2.numerator.vars;
                }
                if (expr2.denominator.vars != "")
                {
                    if (str2Combined == "")
                    {
                        str2Combined = "1/" + expr2.denominator.vars;
                    }
                    else
                    {
                        str2Combined = str2Combined + "/" + expr2.denominator.vars;
                    }
                }

                // A bare "-/" or "+/" gets an explicit numerator of 1, and empty parentheses from
                // missing exponents are removed.
                equalBasesForm = equalBasesForm.Replace("-/", "-1/").Replace("+/","+1/");
                exponentSum = exponentSum.Replace("-/", "-1/").Replace("+/", "+1/");
                equalBasesForm = equalBasesForm.Replace("()", "");
                exponentSum = exponentSum.Replace("()", "");
                #endregion
                holder.add(
                   equalBasesForm,
                   "Create equivalent expressions in the equation that all have equal bases.", "", "", false,
                   false, false, false, "", 1);
                // The exponent sum and its simplification are shown inside base^( … )^ followed by
                // the variables, so each step still reads as the whole power.
                holder.startPoly = base0 + "^(";
                holder.endPoly = ")^" + varsPart + str2Combined;
                holder.add(
                    exponentSum,
                    "Combine the exponents of each term with a base of #" + base0 + "#.", "", "", false,
                    false, false, false, "", 1);
                holder.merge(new PolyOper(exponentSum, probInfo).simplify(false));
            }

            return holder;
        }

        /// <summary>
        /// Builds the group of terms whose numerator and denominator variable parts match expr1.
        /// Terms before and after expr1 (by id) become the surrounding context. With _forceToSingle
        /// the whole polynomial is the group. If combineIt agrees, the group is combined over its
        /// LCD, and that LCD comes back in saveExpl.
        /// </summary>
        private StepHolder simpleRationalGroups(ExprStr expr1)
        {
            StepHolder holder = new StepHolder();
            string sameDenomPoly = "";
            string tempPolyBefore = "";
            string tempPolyAfter = "";
            if (_forceToSingle)
            {
                sameDenomPoly = cPolyTxt.str;
            }
            else
            {
                foreach (ExprStr expr2 in cPolyTxt.getExprAll())
                {
                    // A matching term joins the group wherever it sits, so only non-matching terms
                    // are kept as context before or after.
                    if (expr1.id != expr2.id && expr1.numerator.vars == expr2.numerator.vars && expr1.denominator.vars == expr2.denominator.vars)
                    {
                        sameDenomPoly = sameDenomPoly + expr2.ToString();
                    }
                    else if (expr2.id > expr1.id)
                    {
                        tempPolyAfter = tempPolyAfter + expr2.ToString();
                    }
                    else if (expr2.id < expr1.id)
                    {
                        tempPolyBefore = tempPolyBefore + expr2.ToString();
                    }
                }
            }
            if (sameDenomPoly != "")
            {
                if (!_forceToSingle)
                {
                    sameDenomPoly = expr1.addplus() + sameDenomPoly;
                }
                holder.startPoly = tempPolyBefore;
                holder.endPoly = tempPolyAfter;
                // ÷ is replaced by / so every group member is parsed as an ordinary fraction.
                sameDenomPoly = sameDenomPoly.Replace("÷", "/");
                if (new PolyStr(sameDenomPoly).combineIt(_forceToSingle, _divideIt))
                {
                    StepHolder tempHolder = simpleRationalOnce(new PolyStr(sameDenomPoly));
                    holder.merge(tempHolder);
                    holder.CreateMoreSteps("Combine #" + sameDenomPoly + "# into a single expression by finding the least common denominator (LCD).  The LCD of #" + sameDenomPoly + "# is #" + tempHolder.saveExpl + "#.");
                }
            }

            return holder;
        }

        /// <summary>
        /// Brings each term to the LCD from getLCD. For each term it finds LCD divided by its
        /// denominator, and when that factor is not 1 it appends "*k/k". For 1/2+1/3 with LCD 6,
        /// the terms get factors 3/3 and 2/2. It then multiplies those factors out and combines the
        /// result over the shared denominator.
        /// </summary>
        public StepHolder simpleRationalOnce(PolyStr poly)
        {
            StepHolder holder = new StepHolder();
            string lcd = "";
            string scaledTerms = "";
            string lcdOverDenominator = "";
            MonomialStr lcmPart = null;
            string exp = "";
            lcd = getLCD(poly).last;

            foreach (ExprStr expr in poly.getExprAll())
            {
                lcdOverDenominator = lcd;
                if (expr.IsFraction)
                {
                    lcdOverDenominator = lcdOverDenominator + "/" + expr.denominator.str;
                    // The factor is simplified by SimpleExprOper, so a symbolic LCD over a
                    // denominator becomes a single monomial.
                    lcmPart = new MonomialStr(new SimpleExprOper("+" + lcdOverDenominator, probInfo, false, false, false, false).simplify().last);
                }
                else
                {
                    lcmPart = new MonomialStr(lcdOverDenominator);
                }
                scaledTerms = scaledTerms + expr.str;
                if (lcmPart.str != "" && !new ExprStr(lcmPart.str).isOne())
                {
                    scaledTerms = scaledTerms + "*" + lcmPart.absNoSign() + "/" + lcmPart.absNoSign();
                }
            }

            exp = "To add fractions, the denominators must be equal.  The denominators can be made equal by finding the least common denominator (LCD).  In this case, the LCD is #" + lcd + "#.  Next, multiply each fraction by a factor of #1# that will create the LCD in each of the fractions.";
            holder.add(scaledTerms, exp, "", "", false, false, false, false, "", 1);

            string donePoly = "";
            PolyStr multPoly = new PolyStr(scaledTerms);
            StepHolder tempHolder = null;
            string terms = "";
            foreach (ExprStr expr in multPoly.getExprAll())
            {
                // A "*" term is multiplied with the term held in terms just before it. The product
                // is simplified with noReduce set, which this class passes to ExprOper for each
                // term; donePoly keeps the finished part as context.
                if (expr.oper == "*")
                {
                    terms = terms + expr.str;
                    holder.startPoly = donePoly;
                    holder.endPoly = multPoly.getRemainingExpr(expr);
                    tempHolder = new SimplePolyOper(terms, probInfo, false, false, false,
                        false, true, false, false, false, false, false, false, false).simplify();
                    holder.merge(tempHolder);
                    donePoly = donePoly + tempHolder.last;
                    terms = "";
                }
                else
                {
                    // A plain term moves the previous pending term into donePoly and becomes the
                    // new pending term.
                    if (terms != "")
                    {
                        donePoly = donePoly + terms;
                    }
                    terms = expr.str;
                }
            }
            holder.CreateMoreSteps("Complete the multiplication to produce a denominator of #" + lcd + "# in each expression.");

            // The scaled terms now share one denominator, so a fresh instance with the same
            // forceToSingle setting runs combineExpr on them. Context is cleared first because the
            // whole polynomial is being rewritten.
            cPolyTxt = holder.toPolyStr();
            holder.startPoly = "";
            holder.endPoly = "";
            holder.merge(new SimplePolyOper(cPolyTxt.str, probInfo, _forceToSingle, false, false,
                false, false, false, false, false, false, false, false, false).combineExpr());

            // Passes the LCD back to simpleRationalGroups, which quotes it in its heading.
            holder.saveExpl = lcd;

            return holder;
        }

        /// <summary>
        /// Makes one combining pass. It finds the first fraction that shares a non-zero denominator
        /// string with another unused term and the same numerator variables, or any such term when
        /// _forceToSingle is set, then adds the numerators over that denominator. A zero term with
        /// other terms present is instead removed in a step of its own.
        /// </summary>
        private StepHolder combineExprOnce(PolyStr poly)
        {
            ExprStr[] ary = null;
            StepHolder holder = new StepHolder();
            string sameDenominatorTerms = "";
            String pre = "";
            String commonDenominator = "";
            String afterTerms = "";
            bool hasCombined = false;
            bool doit = false;
            string beforeTerms = "";
            // popped is indexed by term id and sized from cPolyTxt, so every id in poly must be
            // less than cPolyTxt's term count plus one.
            bool[] popped = new bool[cPolyTxt.getExprAll().Length + 1];
            ExprStr[] exprs = poly.getExprAll();
            ary = (ExprStr[])exprs.Clone();
            foreach (ExprStr expr1 in exprs)
            {
                if (expr1.IsFraction)
                {
                    hasCombined = false;
                    foreach (ExprStr expr2 in ary)
                    {
                        doit = false;
                        if (!expr1.denominator.isZero && !expr2.denominator.isZero && expr2.id != expr1.id && expr1.denominator.str == expr2.denominator.str)
                        {
                            if ((!popped[expr1.id] && !popped[expr2.id] && expr1.numerator.vars == expr2.numerator.vars) || _forceToSingle)
                            {
                                sameDenominatorTerms = expr1.str + expr2.str;
                                popped[expr1.id] = true;
                                popped[expr2.id] = true;
                                hasCombined = true;
                                commonDenominator = expr1.denominator.str;
                                foreach (ExprStr expr3 in cPolyTxt.getExprAll())
                                {
                                    if (!popped[expr3.id])
                                    {
                                        // Remaining terms join the group when they share the
                                        // denominator and either the same variable part, forced
                                        // single-expression mode, or a variable denominator; all
                                        // others go to afterTerms after the fraction. Either way every
                                        // term is popped once.
                                        if ((expr1.denominator.str == expr3.denominator.str) &&
                                            (expr1.numerator.vars == expr3.numerator.vars || _forceToSingle || expr1.denominator.hasVariable()))
                                        {
                                            sameDenominatorTerms = sameDenominatorTerms + expr3.str;
                                            popped[expr3.id] = true;
                                        }
                                        else
                                        {
                                            afterTerms = afterTerms + expr3.str;
                                            popped[expr3.id] = true;
                                        }
                                    }
                                }
                                doit = true;
                            }
                        }
                        if (doit)
                        {
                            break;
                        }
                    }
                }
                else if (expr1.isZero())
                {
                    // The step's content is the terms after the zero, and the terms before it are
                    // shown as startPoly, so only the 0 disappears.
                    if (pre != "" || cPolyTxt.getRemainingExpr(expr1) != "")
                    {
                        for (int i = 0; i <= expr1.id - 1; i++)
                        {
                            pre += cPolyTxt.getExpr(i).str;
                        }
                        holder.startPoly = pre;
                        holder.add(cPolyTxt.getRemainingExpr(expr1), "Adding #0# to an expression does not change the value of the expression.", "", "", false, false, false, false, "", 1);
                        return holder;
                    }
                }
                // Terms passed before a group is found, and fractions without a partner, go to
                // beforeTerms and are kept in front of the combined fraction.
                if (!hasCombined && !popped[expr1.id])
                {
                    beforeTerms = beforeTerms + expr1.str;
                    popped[expr1.id] = true;
                }
                // Only the first group is combined in a pass; combineExpr repeats the pass for
                // further groups.
                if (doit)
                {
                    break;
                }
            }
            if (sameDenominatorTerms != "")
            {
                string numerators = "";
                StepHolder tempHolder = new StepHolder();
                PolyStr exprCombined = new PolyStr(sameDenominatorTerms);
                // Builds the numerator sum from each term's operator and absolute numerator. For
                // 1/x+2/x+3 this gives "+1+2", shown inside "(…)/x" with "+3" after it.
                foreach (ExprStr expr in exprCombined.getExprAll())
                {
                    numerators = numerators + expr.oper + expr.numerator.absNoSign();
                }
                tempHolder = new PolyOper(numerators, probInfo).simplify(false);
                // A step is added only if PolyOper changed the numerator sum, unless
                // _forceToSingle requires one expression anyway.
                if (tempHolder.last != "" || _forceToSingle)
                {
                    string exp;
                    string endStr = "";
                    foreach (ExprStr term in cPolyTxt.getExprAll())
                    {
                        if (!popped[term.id])
                        {
                            endStr = endStr + term.str;
                        }
                    }
                    afterTerms = afterTerms + endStr;
                    holder.startPoly = pre + beforeTerms + "+(";
                    holder.endPoly = ")/" + commonDenominator + afterTerms;
                    {
                        exp = null;
                        if (cPolyTxt.hasVariable())
                        {
                            exp = "Combine the numerators of all expressions that have common denominators.";
                        }
                        else
                        {
                            exp = "Combine the numerators of all fractions that have common denominators.";
                        }
                        holder.add(numerators, exp, "", "", false, false, false, false, "", 1);
                        holder.merge(tempHolder);
                        if (tempHolder.stepCount > 1)
                        {
                            holder.CreateMoreSteps("Combine all like terms in the numerator.");//we dont want to add this if no like terms were combined
                        }
                        holder.startPoly = "";
                        holder.endPoly = "";
                        // Context is cleared and the combined result is passed to
                        // CompoundPolyOper.simplifyExpressions for any simplification still left
                        // on the whole expression.
                        holder.merge(new CompoundPolyOper(holder.last, probInfo, true, false, false, _forceToSingle, false, true, false, false, false, false, false).simplifyExpressions(true, false));
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Multiplies the first pair of neighbouring terms joined by "*": numerators together, and
        /// denominators too when either term is a fraction. It adds the steps and then copies all
        /// remaining terms through unchanged. Terms before the pair are kept in simp as context.
        /// </summary>
        public StepHolder multiplyTermsOnce(PolyStr poly)
        {
            StepHolder holder = new StepHolder();
            Collection<ExprStr> exprs = poly.getExprAlla();
            string simp = "";
            ExprStr currExpr = new ExprStr();
            bool donext = false;
            StepHolder tempHolder;
            foreach (ExprStr other in poly.getExprAll())
            {
                if (donext)
                {
                    simp = simp + other.str;
                }
                else if (other.oper == "*" && !donext)
                {
                    tempHolder = multiplySimpleTerms(currExpr.numerator, other.numerator);
                    StepHolder tempHolder2 = new StepHolder();
                    if (currExpr.IsFraction || other.IsFraction)
                    {
                        tempHolder2 = multiplySimpleTerms(currExpr.denominator, other.denominator);
                    }
                    string divideType = null;
                    // "÷" is kept when one side was written with a division symbol and the other
                    // side is not a fraction; otherwise the product uses "/".
                    if ((other.hasDivision() && !currExpr.IsFraction) || (currExpr.hasDivision() && !other.IsFraction))
                    {
                        divideType = "÷";
                    }
                    else
                    {
                        divideType = "/";
                    }

                    // A negative denominator product puts the denominator in parentheses, and
                    // ExprOper then simplifies the signed fraction as one expression.
                    if (new ExprStr(tempHolder2.last).isNegative)
                    {
                        ExprStr t = new ExprStr(tempHolder.last + divideType + tempHolder2.last);
                        string prod = AlgStr.addplus(t.numerator.str + divideType + "(" + t.denominator.str + ")");
                        holder.startPoly = simp;
                        holder.endPoly = poly.getRemainingExpr(other);
                        string exp = "Multiply #" + currExpr.str + "# by #" + other.removeMultDot().str + "# to get #" + t.str + "#.";
                        holder.add(prod, exp, "", "", false, false, false, false, "", 1);
                        holder.merge(new ExprOper(prod, probInfo).simplify());
                        holder.CreateMoreSteps(exp);
                        donext = true;
                    }
                    else if (tempHolder.last != "")
                    {
                        ExprStr newExpr = new ExprStr(tempHolder.last + divideType + tempHolder2.last);
                        newExpr.cleanFraction();
                        exprs.Remove(currExpr);
                        exprs.Remove(other);

                        tempHolder2.removeFrontOper();

                        holder.startPoly = simp;
                        holder.endPoly = null;
                        string exp = "Multiply #" + currExpr.str + "# by #" + other.removeMultDot().str + "# to get #" + newExpr.str + "#.";
                        // For a fractional product, the numerator steps are shown over the
                        // denominator and the denominator steps under the simplified numerator.
                        // The whole product is then grouped under a single heading.
                        if (newExpr.IsFraction)
                        {
                            if (other.IsFraction && currExpr.IsFraction)
                            {
                                holder.endPoly = holder.endPoly + divideType + "(" + other.denominator.str + "*" + currExpr.denominator.str + ")" + poly.getRemainingExpr(other);
                            }
                            else if (other.IsFraction)
                            {
                                holder.endPoly = holder.endPoly + divideType + other.denominator.str + poly.getRemainingExpr(other);
                            }
                            else if (currExpr.IsFraction)
                            {
                                holder.endPoly = holder.endPoly + divideType + currExpr.denominator.str + poly.getRemainingExpr(other);
                            }

                            holder.merge(tempHolder);

                            holder.startPoly = simp + newExpr.oper + newExpr.numerator.absNoSign() + divideType;
                            holder.endPoly = poly.getRemainingExpr(other);

                            holder.merge(tempHolder2);

                            holder.startPoly = simp;
                            holder.endPoly = poly.getRemainingExpr(other);
                            holder.CreateMoreSteps(exp);
                        }
                        else
                        {
                            // A product with no denominator only needs the numerator steps,
                            // grouped under the heading.
                            holder.endPoly = poly.getRemainingExpr(other);
                            tempHolder.CreateMoreSteps(exp);
                            holder.merge(tempHolder);
                        }
                        if (newExpr.IsFraction)
                        {
                            simp = simp + newExpr.oper + newExpr.absNoSign();
                        }
                        else
                        {
                            simp = simp + newExpr.oper + newExpr.absNoSign();
                        }
                        // Marks the pair as done, so every remaining term is only copied into
                        // simp.
                        donext = true;
                    }
                }
                else
                {
                    // A term that is not a product moves the previous term into simp and becomes
                    // the left operand for a "*" term that may follow.
                    exprs.Remove(currExpr);
                    simp += currExpr.str;
                    currExpr = other;
                }
            }
            donext = false;
            return holder;
        }
    }
}
