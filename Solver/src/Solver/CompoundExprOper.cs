/*
 * Rewrites one algebraic term, held as a numerator and a denominator of factors, and records each
 * rewrite with a reason in a StepHolder so the result reads as worked steps. The current
 * expression lives in cExprTxt. Most methods read it, merge substeps, then re-parse cExprTxt from
 * the last step, so later calls see earlier rewrites and the call order inside simplify and factor
 * matters. Before merging the steps for one part, methods set startPoly and endPoly to the
 * surrounding text so those steps are shown inside the whole expression. simplify is the main
 * driver and repeatedly stops once the expression has become a sum of more than one term.
 */
using System;
using System.Linq;
using Solver.Core;
using Solver.General;
using static Solver.General.Completed;
using Solver.Input;

namespace Solver
{
    partial class CompoundExprOper : CompoundRadicalPolyOper, IOperations
    {
        /// <summary>
        /// The expression being worked on and the state shared by every method. It is replaced by a
        /// fresh parse whenever a rewrite changes it, so a method that runs later sees the
        /// rewritten form rather than the constructor input.
        /// </summary>
        CompoundExprStr cExprTxt;
        /// <summary>
        /// When true, checkMultiplyOut does nothing and returns an empty step list.
        /// </summary>
        private bool _noMultiply;
        /// <summary>
        /// When true, factor skips the final factorNumDen pass over the numerator and denominator.
        /// </summary>
        private bool _divideIt;
        private readonly bool _noReduce;
        private bool _forceToSingle;
        /// <summary>
        /// When true, factor returns an empty step list for any expression that is not a compound
        /// fraction, before any rewrite is tried.
        /// </summary>
        private readonly bool _dontFactor;
        private readonly bool _noExpand;
        private readonly bool _noDoubleTriple;
        private readonly bool _noMinimize;
        private readonly bool _multiplyIt;
        private readonly string _nextOper;

        /// <summary>
        /// Parses the input once and stores the problem context and the option flags that the
        /// operations read; the multiplyOut argument is kept as _multiplyIt.
        /// </summary>
        public CompoundExprOper(string inStr, ProblemInfo pInfo, bool noMultiply = false, bool divideIt = false, bool forceToSingle = false, bool noReduce = false, bool dontFactor = false, bool noReorder = false, bool noExpand = false, bool noDoubleTriple = false, bool noMinimize = false, bool noCheckMultiplyOut = false, bool multiplyOut = false, string nextOper = "")
        {
            cExprTxt = new CompoundExprStr(inStr);
            _noMultiply = noMultiply;
            _divideIt = divideIt;
            _forceToSingle = forceToSingle;
            _noReduce = noReduce;
            _dontFactor = dontFactor;
            _noExpand = noExpand;
            _noDoubleTriple = noDoubleTriple;
            probInfo = pInfo;
            _noMinimize = noMinimize;
            _multiplyIt = multiplyOut;
            _nextOper = nextOper;
        }

        /// <summary>
        /// Leaves every boolean option at its default of false, so no step is suppressed by a flag.
        /// </summary>
        public CompoundExprOper(string inStr, ProblemInfo pInfo)
        {
            cExprTxt = new CompoundExprStr(inStr);
            probInfo = pInfo;
        }

        #region IOperations Members
        public StepHolder factor()
        {
            StepHolder stepList = new StepHolder();
            // Captured before any rewrite, so the steps handed to GCompleted at the end are
            // recorded against the expression as it was on entry.
            string origStr = cExprTxt.str;
            // A compound fraction is returned with no steps; only the other shapes are factored
            // here.
            if (!cExprTxt.isCompoundFraction)
            {
                if (_dontFactor)
                    return stepList;

                // Runs first so a negative divisor is already grouped in parentheses before the
                // later passes read cExprTxt; the call updates cExprTxt itself.
                stepList.merge(addParenToNegDenom());
                // A non-fraction first has its negative exponents removed and is then factored as
                // a whole by CompoundFactorOper; a fraction goes through simplifyExpr instead.
                if (cExprTxt.IsFraction == false)
                {

                    stepList.merge(removeNegativeExponent());
                    stepList.merge(new CompoundFactorOper(cExprTxt.str, probInfo, cExprTxt.IsFraction, false).factor());
                    // An empty last means no step was produced, so cExprTxt is re-parsed only when
                    // factoring actually changed the string.
                    if (stepList.last != "")
                        cExprTxt = new CompoundExprStr(stepList.last);
                }
                else
                    stepList.merge(simplifyExpr());

                // A step marked as finishing the problem ends factoring, so no further rewrites
                // are added after it.
                if (stepList.problemComplete)
                    return stepList;

                // Inner simplification and dividing out a common expression are tried only for
                // expressions without an imaginary part.
                if (cExprTxt.hasImag() == false)
                {
                    stepList.merge(simplifyInside());
                    // Held apart and merged only if it produced a step; in that case factoring
                    // stops there and neither factorNumDen nor the GCompleted record runs.
                    StepHolder tempStepHolder = divideOutExpr();
                    if (tempStepHolder.last != "")
                    {
                        stepList.merge(tempStepHolder);
                        return stepList;
                    }
                }
                if (_divideIt == false)
                    stepList.merge(factorNumDen(true));
                GCompleted.addFactorSteps(origStr, stepList);
            }
            return stepList;
        }

        /// <summary>
        /// Interface entry point that forwards to factor.
        /// </summary>
        StepHolder IOperations.Factor()
        {
            return factor();
        }

        public StepHolder simplify()
        {
            StepHolder stepList = new StepHolder();
            var replacer = new StepReplacer();
            string result = null;
            string oldStr = "";
            bool forceReplace = false;
            // Empty parentheses or an empty string leave nothing to simplify, so an empty step
            // list is returned.
            if ((cExprTxt.str.Contains("()") || cExprTxt.str == ""))
                return stepList;
            // This class works on a single term; a sum of several terms is returned untouched. The
            // same check follows most rewrites below, because any of them can turn the term into a
            // sum.
            if (cExprTxt.numberOfTerms > 1)
                return stepList;
            // A cheap pre-filter: the zero-numerator check runs only when the character 0 appears
            // anywhere, such as in 10x; checkZeroNumerator makes the real decision.
            if (cExprTxt.str.IndexOf("0") >= 0)
                stepList.merge(checkZeroNumerator());
            if (cExprTxt.IsFraction)
                stepList.merge(addParenToNegDenom());
            if (cExprTxt.numberOfTerms > 1)
                return stepList;

            stepList.merge(checkForComplexRational());
            stepList.merge(reorderFactor());
            stepList.merge(combineMultipleSimilarRoots());
            // lastOrOriginal falls back to the current string when the three passes above produced
            // no step, so cExprTxt always matches the latest form.
            cExprTxt = new CompoundExprStr(stepList.lastOrOriginal(cExprTxt.str));
            if (cExprTxt.numberOfTerms > 1)
                return stepList;

            // Terms with a radical factor try root combining, factoring and multiplying out the
            // numerator; other terms run zero checks and simplifyExpr, with a second zero check
            // because simplifyExpr may leave a zero numerator.
            if (cExprTxt.hasRadicalFactor())
            {
                stepList.merge(checkRootCombine());
                stepList.merge(factor());
                stepList.merge(multiplyOutNumer());
                if (cExprTxt.numberOfTerms > 1)
                    return stepList;
                stepList.merge(reorderFactor());
                if (cExprTxt.numberOfTerms > 1)
                    return stepList;
                stepList.merge(combineMultipleSimilarRoots());
                if (cExprTxt.numberOfTerms > 1)
                    return stepList;
            }
            else
            {
                stepList.merge(checkZeroNumerator());
                stepList.merge(simplifyExpr());

                if (cExprTxt.numberOfTerms > 1)
                    return stepList;
                stepList.merge(checkZeroNumerator());
                stepList.merge(removeNegOneInFront());
            }
            if (stepList.problemComplete)
                return stepList;
            // Kept so cExprTxt can be reset to this form if nothing below produces a step, which
            // stops placeholder names from remaining in cExprTxt.
            oldStr = cExprTxt.str;
            // The replacer swaps subexpressions of cExprTxt for placeholder keys listed in
            // replacer.used. The steps that follow work on the shorter string, and each
            // replaceVarWithValue call puts the original values back into every recorded step.
            result = replacer.replaceOutExpr(cExprTxt);
            cExprTxt = new CompoundExprStr(result);
            // If the replaced form parses as several terms, the placeholders are restored and
            // simplification stops here.
            if (cExprTxt.numberOfTerms > 1)
            {
                foreach (string key in replacer.used)
                    stepList.replaceVarWithValue(key, replacer.get_val(key));
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);
                return stepList;
            }
            if (cExprTxt.numberOfTerms > 1)
                return stepList;
            // Once the term is no longer compound, ExprOper simplifies it and the placeholders are
            // restored before returning.
            if ((cExprTxt.IsCompound == false))
            {
                ExprOper exprSolver = new ExprOper(cExprTxt.str, probInfo);
                stepList.merge(exprSolver.simplify());
                foreach (string key in replacer.used)
                    stepList.replaceVarWithValue(key, replacer.get_val(key));
                return stepList;
            }
            if (forceReplace == false)
            {
                // Factoring is tried first for fractions and radical terms; if that leaves a sum
                // or completes the problem, the placeholders are restored and the method returns
                // before simplifyExpr.
                if (cExprTxt.IsFraction || cExprTxt.hasRadicalFactor())
                    stepList.merge(factor());

                if ((cExprTxt.numberOfTerms > 1 || stepList.problemComplete))
                {
                    foreach (string key in replacer.used)
                        stepList.replaceVarWithValue(key, replacer.get_val(key));
                    return stepList;
                }
                stepList.merge(simplifyExpr());
            }
            // Placeholders must be restored before cExprTxt is re-parsed from the last step,
            // otherwise the checks below would see placeholder names.
            foreach (string key in replacer.used)
                stepList.replaceVarWithValue(key, replacer.get_val(key));
            if (stepList.last != "")
                cExprTxt = new CompoundExprStr(stepList.last);
            // The result is parsed as a polynomial so that a sum of terms ends the method even
            // where the compound parse reports one term.
            PolyStr p = new PolyStr(cExprTxt.str);
            if (p.numberOfTerms > 1)
                return stepList;
            // Stops once a division by zero has been recorded in the steps.
            if (stepList.divideByZero)
                return stepList;
            // An imaginary part in the numerator is multiplied out so it can be simplified as one
            // expression.
            if (cExprTxt.numerator.hasImag())
            {
                stepList.merge(multiplyOutNumer());
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);
            }
            if (!(cExprTxt.IsCompound))
            {
                stepList.merge(new ExprOper(cExprTxt.str, probInfo).simplify());
            }
            // With no step at all, cExprTxt still holds the placeholder form from the replacer, so
            // it is reset to oldStr.
            if (stepList.last != "")
                cExprTxt = new CompoundExprStr(stepList.last);
            else
                cExprTxt = new CompoundExprStr(oldStr);

            if (stepList.problemComplete)
                return stepList;

            // Radical terms finish by merging similar roots and cleaning powers on roots after the
            // negative one has been pulled out.
            stepList.merge(pullOutNegOne());

            if (cExprTxt.hasRadical)
            {
                stepList.merge(combineMultipleSimilarRoots());
                stepList.merge(cleanAnyRootPowers());
            }
            return stepList;
        }
        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        /// <summary>
        /// Rewrites a fraction whose single numerator factor and single denominator factor both
        /// contain fractions inside their parentheses, for example (1/x+1)/(1/x-1), into a simple
        /// fraction by bringing every inner term over their least common denominator.
        /// </summary>
        public StepHolder checkForComplexRational()
        {
            StepHolder stepList = new StepHolder();
            int numTerms = 0;
            int numTermsWDenom = 0;
            /*A complex rational is a fraction where the numerator and denominator are fractions*/
            if (cExprTxt.numerator.FactorCount == 1 && cExprTxt.denominator.FactorCount == 1 && !cExprTxt.str.Contains("*"))
            {
                FactorStr numerFactor = cExprTxt.numerator.getFactor(0);
                FactorStr denomFactor = cExprTxt.denominator.getFactor(0);
                if (numerFactor.insideParen.hasFraction && denomFactor.insideParen.hasFraction)
                {
                    // For a simplify problem outside a log category, where neither factor has a
                    // power of 1, each side is first simplified on its own unless GCompleted
                    // reports it as already done. startPoly and endPoly keep the other side on
                    // display while each side is worked on.
                    if (probInfo.subject != null && probInfo.subject.solveMethod == "simplify" && !probInfo.subject.category.Contains("log") && (numerFactor.power.toDecimal() != 1.0 && denomFactor.power.toDecimal() != 1.0))
                    {
                        if (!GCompleted.didSimplify(numerFactor.str) || !GCompleted.didSimplify(denomFactor.str))
                        {
                            stepList.startPoly = "(";
                            stepList.endPoly = ")/" + denomFactor.str;
                            StepHolder tStepHolder = new PolyOper(numerFactor.str, probInfo).simplify(false);
                            stepList.merge(tStepHolder, "Simplify the numerator.");
                            numerFactor = new FactorStr("(" + tStepHolder.lastOrOriginal(numerFactor.str) + ")");
                            stepList.startPoly = numerFactor.str + "/(";
                            stepList.endPoly = ")";
                            tStepHolder = new PolyOper(denomFactor.str, probInfo).simplify(false);
                            stepList.merge(tStepHolder, "Simplify the denominator.");
                            denomFactor = new FactorStr("(" + tStepHolder.lastOrOriginal(denomFactor.str) + ")");
                            stepList.startPoly = "";
                            stepList.endPoly = "";
                        }
                    }
                    // With no variable and one term on each side, the denominator fraction is
                    // inverted and multiplied, so (1/2)/(3/4) is written as (1/2) times (+4/3);
                    // numerExpr parses the denominator factor's contents, and its numerator and
                    // denominator are swapped to form the reciprocal.
                    if (!cExprTxt.hasVariable() && numerFactor.insideParen.numberOfTerms == 1 && denomFactor.insideParen.numberOfTerms == 1)
                    {
                        ExprStr numerExpr = new ExprStr("+" + denomFactor.str.TrimEnd(')').TrimStart('('));
                        string newStr = "+" + numerFactor + "*(+" + numerExpr.denominator.replaceFrontPlus() + "/" + numerExpr.numerator.replaceFrontPlus() + ")";
                        stepList.add(newStr.Replace("+-", "-"), "Since there is a fraction in the denominator, take the inverse of the fraction and multiply it by the numerator. For example, #(A/B)÷(C/D)# is equivalent to #(A/B)*(D/C)#.");
                        stepList.merge(new PolyOper(newStr, probInfo).simplify(false));
                        return stepList;
                    }
                    // Collects every inner term of both sides into one sum for the LCD and counts
                    // how many terms carry a denominator. In (1/x+1)/(1/x-1) that is 2 of 4, so
                    // the rewrite goes ahead; if all terms or all but one have denominators, the
                    // method returns.
                    string temp2 = "";
                    foreach (ExprStr expr in numerFactor.insideParen.getExprAll())
                    {
                        temp2 += expr.addplus();
                        CompoundExprStr cExpr = new CompoundExprStr(expr.str);
                        if (cExpr.denominator.FactorCount >= 1)
                            numTermsWDenom++;
                        numTerms++;
                    }
                    foreach (ExprStr expr in denomFactor.insideParen.getExprAll())
                    {
                        CompoundExprStr cExpr = new CompoundExprStr(expr.str);
                        if (cExpr.denominator.FactorCount >= 1)
                            numTermsWDenom++;
                        numTerms++;
                        temp2 += expr.addplus();
                    }
                    if (numTermsWDenom >= numTerms - 1)
                        return stepList;
                    // The last step of this holder is the least common denominator of every term
                    // on both sides.
                    StepHolder lcdHolder = new CompoundPolyOper(temp2, probInfo).getLCD();
                    string combineNumerOfNumerHolder = "";
                    string numerHolder = "";
                    string combineNumerStr = "";
                    string numerStr = "";
                    // For each numerator term, lcdReplacer becomes the multiplier that brings the
                    // term up to the LCD. A term without a denominator needs the whole LCD.
                    // Otherwise its denominator divided by the LCD is simplified, and the
                    // denominator of that quotient is the missing part; for example, if (x)/x^2
                    // simplifies to 1/x, the multiplier is x.
                    foreach (ExprStr expr in numerFactor.insideParen.getExprAll())
                    {
                        CompoundExprStr cExprNumer;
                        string lcdReplacer;
                        if (expr.denominator.str == "")
                        {
                            lcdReplacer = lcdHolder.last;
                            cExprNumer = new CompoundExprStr("+1/" + lcdReplacer);
                        }
                        else
                        {
                            cExprNumer = new CompoundExprStr(new PolyOper("(" + expr.denominator.str + ")/" + lcdHolder.last, probInfo).simplify(false).lastOrOriginal(expr.addplus() + "/" + lcdHolder.last));
                            lcdReplacer = cExprNumer.denominator.str;
                        }
                        // If the quotient carries a minus sign, the multiplier is negated so the
                        // sign is not lost when the term is rebuilt.
                        if (cExprNumer.oper == "-" && lcdReplacer != "")
                            lcdReplacer = new PolyOper(@"-(" + lcdReplacer + ")", probInfo).simplify(false).last;
                        // A multiplier of several terms is parenthesized so the multiplication
                        // covers all of it.
                        if (new PolyStr(lcdReplacer).numberOfTerms > 1)
                            lcdReplacer = "(" + lcdReplacer + ")";
                        // combineNumerOfNumerHolder gathers each term times multiplier over
                        // multiplier, the display form of multiplying by 1. numerStr gathers each
                        // numerator times the multiplier, the new numerator over the LCD. An empty
                        // multiplier leaves the term as it is.
                        if (lcdReplacer != "")
                        {
                            combineNumerOfNumerHolder += expr.addplus() + "*" + lcdReplacer + "/" + lcdReplacer;
                            numerStr += expr.numerator.addplus() + "*" + lcdReplacer;
                        }
                        else
                        {
                            combineNumerOfNumerHolder += expr.addplus();
                            numerStr += expr.numerator.addplus();
                        }
                    }
                    // Repeats the same construction for the terms of the denominator factor,
                    // writing into combineNumerStr and numerHolder.
                    foreach (ExprStr expr in denomFactor.insideParen.getExprAll())
                    {
                        CompoundExprStr cExprDenom;
                        string lcdReplacer;
                        if (expr.denominator.str == "")
                        {
                            lcdReplacer = lcdHolder.last;
                            cExprDenom = new CompoundExprStr("+1/" + lcdReplacer);
                        }
                        else
                        {
                            cExprDenom = new CompoundExprStr(new PolyOper("(" + expr.denominator.str + ")/" + lcdHolder.last, probInfo).simplify(false).lastOrOriginal(expr.addplus() + "/" + lcdHolder.last));
                            lcdReplacer = cExprDenom.denominator.str;
                        }
                        if (cExprDenom.oper == "-" && lcdReplacer != "")
                            lcdReplacer = new PolyOper(@"-(" + lcdReplacer + ")", probInfo).simplify(false).last;
                        if (new PolyStr(lcdReplacer).numberOfTerms > 1)
                            lcdReplacer = "(" + lcdReplacer + ")";
                        if (lcdReplacer != "")
                        {
                            combineNumerStr += expr.addplus() + "*" + lcdReplacer + "/" + lcdReplacer;
                            numerHolder += expr.numerator.addplus() + "*" + lcdReplacer;
                        }
                        else
                        {
                            combineNumerStr += expr.addplus();
                            numerHolder += expr.numerator.addplus();
                        }

                    }
                    string newStr1 = "";
                    // Three display steps follow: multiply by 1, combine over the LCD on each
                    // side, then cancel the LCD. The front terms of the original numerator and
                    // denominator are kept in front of each side, and cExprTxt ends on the
                    // cancelled form.
                    stepList.add("(" + combineNumerOfNumerHolder + ")/(" + combineNumerStr + ")", "Multiply each term in the numerator and denominator by a factor of #1# so that each term shares the same denominator. The shared denominator will " +
                        "be the least common denominator among all terms, #" + lcdHolder.last + "#.");
                    newStr1 = "" + cExprTxt.numerator.frontTerm.str + "((" + numerStr + ")/" + lcdHolder.last + ")/(" + cExprTxt.denominator.frontTerm.str + " ((" + numerHolder + ")/" + lcdHolder.last + "))";
                    stepList.add(newStr1, "Combine the expressions in the numerator and denominator, since they now have the same denominator.");
                    newStr1 = "" + cExprTxt.numerator.frontTerm.str + "(" + numerStr + ")/(" + cExprTxt.denominator.frontTerm.str + "(" + numerHolder + "))";
                    stepList.add(newStr1, "Cancel the denominator of the numerator and the denominator of the denominator to simplify the complex fraction.");
                    cExprTxt = new CompoundExprStr(stepList.last);
                }
            }
            return stepList;
        }

        /// <summary>
        /// Builds the same rewrite twice, once in each direction. The second pass starts newNumer
        /// and newDenom afresh.
        /// </summary>
        public StepHolder toNegExp()
        {
            StepHolder stepList = new StepHolder();
            string newStr = null;
            bool changed = false;

            string newNumer = "";
            string newDenom = "";
            // First pass: a numerator factor whose power is not negative gets its exponent negated
            // and is written after the slash. For a factor holding a single fraction (a/b)^p, b
            // with exponent -p goes in front and a with exponent -p goes after the slash; a
            // numerator of 1 is dropped. A factor whose power is already negative stays in front
            // unchanged.
            foreach (FactorStr tFactor in cExprTxt.numerator.getFactors())
            {
                if (!tFactor.power.isNegative)
                {
                    if (tFactor.insideParen.numberOfTerms == 1 && tFactor.insideParen.hasFraction)
                    {
                        string partStr = tFactor.insideParen.getExpr(0).denominator.str;
                        // A part already wrapped in parentheses is not wrapped again. The trailing
                        // caret closes the exponent, as in the rest of this string format.
                        if (partStr.StartsWith("(") && partStr.EndsWith(")"))
                            newDenom += partStr + "^-" + tFactor.power.replaceFrontPlus() + "^";
                        else
                            newDenom += "(" + partStr + ")^-" + tFactor.power.replaceFrontPlus() + "^";
                        if (!tFactor.insideParen.getExpr(0).numerator.isOne)
                        {
                            partStr = tFactor.insideParen.getExpr(0).numerator.str;
                            if (partStr.StartsWith("(") && partStr.EndsWith(")"))
                                newNumer += partStr + "^-" + tFactor.power.replaceFrontPlus() + "^";
                            else
                                newNumer += "(" + partStr + ")^-" + tFactor.power.replaceFrontPlus() + "^";
                        }
                    }
                    else
                        newNumer += tFactor.factorOnly + "^-" + tFactor.power.replaceFrontPlus() + "^";

                    changed = true;
                }
                else
                    newDenom += tFactor.str;
            }
            // A step is added only when some factor had a non-negative power. The slash and the
            // original denominator are written when the input was a fraction or when something was
            // moved after the slash.
            if (changed)
            {
                newStr = newDenom;
                if (cExprTxt.IsFraction || newNumer != "")
                    newStr += "/" + cExprTxt.denominator.str + newNumer;
                stepList.add(newStr, "Convert all the positive exponents to negative exponents by flipping the sign of the exponent and moving them from the numerator to the denominator.");
            }

            // Second pass with the placements reversed: plain factors and the b parts go in front
            // with negated exponents, while a parts and factors whose power was already negative
            // go after the slash.
            changed = false;
            newNumer = "";
            newDenom = "";
            foreach (FactorStr tFactor in cExprTxt.numerator.getFactors())
            {
                if (!tFactor.power.isNegative)
                {
                    if (tFactor.insideParen.numberOfTerms == 1 && tFactor.insideParen.hasFraction)
                    {
                        string partStr = tFactor.insideParen.getExpr(0).denominator.str;
                        if (partStr.StartsWith("(") && partStr.EndsWith(")"))
                            newNumer += partStr + "^-" + tFactor.power.replaceFrontPlus() + "^";
                        else
                            newNumer += "(" + partStr + ")^-" + tFactor.power.replaceFrontPlus() + "^";
                        if (!tFactor.insideParen.getExpr(0).numerator.isOne)
                        {
                            partStr = tFactor.insideParen.getExpr(0).numerator.str;
                            if (partStr.StartsWith("(") && partStr.EndsWith(")"))
                                newDenom += partStr + "^-" + tFactor.power.replaceFrontPlus() + "^";
                            else
                                newDenom += "(" + partStr + ")^-" + tFactor.power.replaceFrontPlus() + "^";
                        }
                    }
                    else
                        newDenom += tFactor.factorOnly + "^-" + tFactor.power.replaceFrontPlus() + "^";

                    changed = true;
                }
                else
                    newNumer += tFactor.str;
            }
            if (changed)
            {
                newStr = newDenom;
                if (cExprTxt.IsFraction || newNumer != "")
                    newStr += "/" + cExprTxt.denominator.str + newNumer;
                stepList.add(newStr, "Convert all the positive exponents to negative exponents by flipping the sign of the exponent and moving them from the numerator to the denominator.");
            }
            return stepList;
        }
        /// <summary>
        /// Simplifies the term, rationalizes a radical denominator, and hands a result that has
        /// become a sum to PolyOper's limit simplification. It then splits the factors of the
        /// numerator and denominator by whether they contain var, so the factors with the variable
        /// can be simplified apart from the constants.
        /// </summary>
        public StepHolder simplifyForLimit(String var)
        {
            StepHolder stepList = new StepHolder();
            stepList.merge(simplify());
            if (cExprTxt.denominator.hasRadical)
            {
                stepList.merge(rationalize(true));
            }
            if (stepList.toPolyStr().numberOfTerms > 1)
            {
                stepList.merge(new PolyOper(stepList.last, probInfo).simplifyForLimit(var));
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);
            }

            String newNumer = "";
            String newNumerNo0 = "";
            String newDenom = "";
            String newDenomNo0 = "";
            String partNo0 = "";
            // The front term is sorted first and the factors are then appended to the same pair of
            // strings, so newNumer collects the numerator's parts that contain var and newNumerNo0
            // collects the rest.
            if (cExprTxt.numerator.frontTerm.hasVariable(var))
                newNumer = cExprTxt.numerator.frontTerm.str;
            else
                newNumerNo0 = cExprTxt.numerator.frontTerm.str;

            foreach (FactorStr factor in cExprTxt.numerator.getFactors())
            {
                if (factor.hasVariable(var))
                    newNumer += factor.str;
                else
                    newNumerNo0 += factor.str;
            }
            if (cExprTxt.IsFraction)
            {

                if (cExprTxt.denominator.frontTerm.hasVariable(var))
                    newDenom = cExprTxt.denominator.frontTerm.str;
                else
                    newDenomNo0 = cExprTxt.denominator.frontTerm.str;

                foreach (FactorStr factor in cExprTxt.denominator.getFactors())
                {
                    if (factor.hasVariable(var))
                        newDenom += factor.str;
                    else
                        newDenomNo0 += factor.str;
                }
            }

            // Builds the variable part over the variable part, then times the constant part. For
            // 3x over 2x^2 this gives x/x^2 times 3/2, and a constant side that is empty or 1 is
            // left out.
            if (newNumer != "")
            {
                partNo0 = newNumer + "/" + newDenom;
                // Removes the dangling slash left when the denominator has no factor containing
                // var.
                partNo0 = partNo0.TrimEnd("/".ToCharArray());
                if (newDenomNo0 == "" || (newDenomNo0 == "1") || (newDenomNo0 == "+1"))
                {
                    if (!(newNumerNo0 == "" || newNumerNo0 == "1" || newNumerNo0 == "+1"))
                        partNo0 += "*" + newNumerNo0;
                }
                else
                    partNo0 += "*" + newNumerNo0 + "/" + newDenomNo0;
                partNo0 = partNo0.TrimEnd("/".ToCharArray());
                partNo0 = partNo0.TrimEnd("*".ToCharArray());
                // A product that starts with a slash appears when the numerator has no constant
                // but the denominator has one, so a 1 is inserted to give, for example, *1/2.
                partNo0 = partNo0.Replace("*/", "*1/");
                partNo0 = partNo0.Replace("*+", "*");
                partNo0 = partNo0.TrimEnd("*".ToCharArray());
            }
            // Only a string that actually contains a product, meaning both a variable part and a
            // constant part, is passed to simplifyExpressionsOnce.
            if (partNo0.IndexOf("*") > 0)
                stepList.merge(new CompoundPolyOper(partNo0, probInfo).simplifyExpressionsOnce(false, false, false, ""));
            // If the steps end on the very expression held in cExprTxt, there is no net change and
            // every recorded step is discarded.
            if (stepList.last == cExprTxt.str)
                stepList = new StepHolder();
            return stepList;
        }
        StepHolder IOperations.SimplifyForLimit(String var)
        {
            return simplifyForLimit(var);
        }
        #endregion
        /// <summary>
        /// Removes redundant parentheses from the numerator while the denominator is shown after
        /// it, then from the denominator while the already rewritten numerator is shown before it.
        /// cExprTxt is re-parsed between the two passes so the second prefix uses the new
        /// numerator.
        /// </summary>
        public StepHolder removeExtraParen()
        {
            StepHolder stepList = new StepHolder();
            stepList.merge(reorderFactor());
            if (cExprTxt.IsFraction)
                stepList.endPoly = "/" + cExprTxt.denominator.str;
            stepList.merge(new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction, false).removeExtraParen());
            if (stepList.last != "")
                cExprTxt = new CompoundExprStr(stepList.last);
            if (cExprTxt.IsFraction)
            {
                stepList.startPoly = cExprTxt.numerator.str + "/";
                stepList.endPoly = "";
                stepList.merge(new CompoundFactorOper(cExprTxt.denominator.str, probInfo, true, false).removeExtraParen());
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);
            }
            return stepList;
        }

        /// <summary>
        /// Converts a factor with a fractional power into the radical notation ~;index;radicand~.
        /// For example, a with power 2/3 becomes ~;3;((a)^2^)~, the denominator of the power
        /// becoming the index. A factor whose power holds no fraction yields no step.
        /// </summary>
        public StepHolder makeRadical(FactorStr fact)
        {
            StepHolder stepList = new StepHolder();
            PowStr pStr = new FactorStr(fact.str).power;
            string newStr = "";
            if (pStr.insideParen.hasFraction)
            {
                ExprStr expr = new ExprStr(pStr.insideParen.str);
                string numer = expr.numerator.str;
                string denom = expr.denominator.str;
                string facStr = "";
                // A base already in parentheses has one layer removed so the radical does not wrap
                // it twice.
                if (new ExprStr(fact.factorOnly).hasParen)
                    facStr = new FactorStr(fact.factorOnly).insideParen.str;
                else
                    facStr = fact.factorOnly;
                newStr = "~;" + denom + ";((" + facStr + ")^" + numer + "^)~";
                stepList.add(newStr, "Use the rule to convert #" + fact.str + "# to a radical, where #a=" + facStr + "# , #x=" + numer + "# , and #n=" + denom + "#.");
            }
            return stepList;
        }

        /// <summary>
        /// A non-compound term is converted by SimpleExprOper. Otherwise the front term is
        /// converted first, and then each numerator factor has its contents converted by PolyOper
        /// and its fractional power turned into a radical by makeRadical. outerRadical accumulates
        /// the finished factors so each later factor's steps are shown after the ones already
        /// converted.
        /// </summary>
        public StepHolder convertToRadical()
        {
            StepHolder stepList = new StepHolder();
            if (!(cExprTxt.IsCompound))
                stepList.merge(new SimpleExprOper(cExprTxt.str, probInfo).convertToRadical());
            else
            {
                StepHolder tStepHolder = new SimpleExprOper(cExprTxt.numerator.frontTerm.str, probInfo).convertToRadical();
                string outerRadical = tStepHolder.lastOrOriginal(cExprTxt.numerator.frontTerm.str);
                stepList.startPoly = "";

                if (cExprTxt.IsFraction)
                    stepList.endPoly = cExprTxt.numerator.getRemainingFactors(0) + "/" + cExprTxt.denominator;
                else
                    stepList.endPoly = cExprTxt.numerator.getRemainingFactors(0);
                stepList.merge(tStepHolder);
                foreach (FactorStr fact in cExprTxt.numerator.getFactors())
                {
                    string facStr = fact.insideParen.str;
                    StepHolder tempStepHolder;

                    tempStepHolder = new PolyOper(fact.insideParen.str, probInfo).convertToRadical();
                    // A front term of 1 is not displayed in the prefix.
                    if (!new ExprStr(outerRadical).isOne())
                        stepList.startPoly = outerRadical + "(" + fact.beforeParen;
                    else
                        stepList.startPoly = "(" + fact.beforeParen;

                    if (cExprTxt.IsFraction)
                        stepList.endPoly = ")" + fact.afterParen + cExprTxt.numerator.getRemainingFactors(fact) + "/" + cExprTxt.denominator;
                    else
                        stepList.endPoly = ")" + fact.afterParen + cExprTxt.numerator.getRemainingFactors(fact);
                    stepList.merge(tempStepHolder);
                    // facStr takes the converted contents only when the conversion changed them,
                    // so makeRadical sees the rewritten base.
                    if (tempStepHolder.lastOrOriginal(fact.insideParen.str) != facStr)
                        facStr = tempStepHolder.last;
                    StepHolder tempRad = makeRadical(new FactorStr(fact.str.Replace(fact.insideParen.str, facStr)));
                    stepList.startPoly = "";
                    stepList.endPoly = "";
                    if (!new ExprStr(outerRadical).isOne())
                        stepList.startPoly = outerRadical + "(";
                    else
                        stepList.startPoly = "(";
                    if (cExprTxt.IsFraction)
                        stepList.endPoly = ")" + cExprTxt.numerator.getRemainingFactors(fact) + "/" + cExprTxt.denominator;
                    else if (cExprTxt.numerator.getRemainingFactors(fact) != "")
                        stepList.endPoly = ")" + cExprTxt.numerator.getRemainingFactors(fact);
                    else
                        stepList.endPoly = ")";
                    stepList.merge(tempRad);

                    // An empty makeRadical result means the factor had no fractional power, so
                    // only its converted or unchanged contents are appended to outerRadical in
                    // parentheses.
                    if (tempRad.last == "")
                    {
                        if (tempStepHolder.last != "")
                            outerRadical += "(" + tempStepHolder.last + ")";
                        else
                        {
                            StepHolder tStepHolder1 = new PolyOper(fact.insideParen.str, probInfo).convertToRadical();
                            stepList.merge(tStepHolder1);
                            outerRadical += "(" + tStepHolder1.lastOrOriginal(fact.insideParen.str) + ")";
                        }
                    }
                    else if (new ExprStr(outerRadical).isOne())
                        outerRadical = "(" + tempRad.last + ")";
                    else
                        outerRadical += "(" + tempRad.last + ")";
                }
                // The denominator follows the same pattern with outerRad, shown under the
                // converted numerator; a factor that makeRadical leaves unchanged has its contents
                // converted by PolyOper instead.
                if (cExprTxt.IsFraction)
                {
                    tStepHolder = new SimpleExprOper(cExprTxt.denominator.frontTerm.str, probInfo).convertToRadical();
                    string outerRad = tStepHolder.lastOrOriginal(cExprTxt.denominator.frontTerm.str);
                    stepList.startPoly = "+(" + outerRadical + ")/";
                    stepList.endPoly = "" + cExprTxt.denominator.getRemainingFactors(0) + "";
                    stepList.merge(tStepHolder);
                    foreach (FactorStr fact in cExprTxt.denominator.getFactors())
                    {
                        StepHolder tempFact = makeRadical(fact);
                        stepList.startPoly = "+(" + outerRadical + ")/" + outerRad + "(" + "";
                        stepList.endPoly = ")" + cExprTxt.denominator.getRemainingFactors(fact) + "";
                        stepList.merge(tempFact);
                        if (tempFact.lastOrOriginal(fact.str) != fact.str)
                            outerRad += "(" + tempFact.lastOrOriginal(fact.str) + ")";
                        else
                        {
                            StepHolder noChange = new PolyOper(fact.insideParen.str, probInfo).convertToRadical();
                            stepList.merge(noChange);
                            outerRad += "(" + noChange.lastOrOriginal(fact.insideParen.str) + ")";
                        }

                    }
                }
                stepList.startPoly = "";
                stepList.endPoly = "";
            }
            return stepList;
        }

        /// <summary>
        /// Applies only when the numerator and the denominator each have exactly one factor and
        /// both are radical factors. A denominator radical with a different index is skipped, and
        /// the first pair with matching indexes ends the method whether or not a step was added.
        /// </summary>
        public StepHolder checkRootCombine()
        {
            StepHolder stepList = new StepHolder();
            string noRadStr = null;
            if (cExprTxt.numerator.hasRadicalFactor() && cExprTxt.denominator.hasRadicalFactor() && cExprTxt.denominator.FactorCount == 1 && cExprTxt.numerator.FactorCount == 1)
            {
                foreach (FactorStr curNumerFactor in cExprTxt.numerator.getFactors())
                {
                    if (curNumerFactor.isRadicalFactor())
                    {
                        noRadStr = "";
                        foreach (FactorStr curDenomFactor in cExprTxt.denominator.getFactors())
                        {
                            if (curDenomFactor.isRadicalFactor())
                            {
                                RadicalExprStr numerRadical = new RadicalExprStr(curNumerFactor.str);
                                RadicalExprStr denomRadical = new RadicalExprStr(curDenomFactor.str);
                                if (numerRadical.index != denomRadical.index)
                                    continue;
                                string newStr = null;
                                stepList.startPoly = "~;" + numerRadical.index + ";(";
                                // Two radicals with the same index are written as one radical of
                                // the quotient, and identical radicands are replaced by (+1) with
                                // a cancellation reason.
                                newStr = numerRadical.insideRadicalStr + "/" + denomRadical.insideRadicalStr;
                                stepList.endPoly = ")~";
                                string reason1 = "Combine the radical expressions in the numerator and denominator into a single expression.";
                                if (numerRadical.insideRadicalStr == denomRadical.insideRadicalStr)
                                {
                                    stepList.startPoly = "";
                                    stepList.endPoly = "";
                                    newStr = "(+1)";
                                    reason1 = "Reduce the expression by removing the #" + curNumerFactor.str + "# in the numerator and denominator.";
                                }
                                StepHolder tempSH1 = new PolyOper(numerRadical.insideRadicalStr, probInfo).simplify(false);
                                StepHolder tempSH2 = new PolyOper(denomRadical.insideRadicalStr, probInfo).simplify(false);
                                string numerRadicand;
                                string denomRadicand;
                                if (tempSH1.last == "")
                                    numerRadicand = numerRadical.insideRadicalStr;
                                else
                                    numerRadicand = tempSH1.last;
                                if (tempSH2.last == "")
                                    denomRadicand = denomRadical.insideRadicalStr;
                                else
                                    denomRadicand = tempSH2.last;
                                // A numerator radicand of several terms is parenthesized so the
                                // division applies to all of it.
                                if (new PolyStr(numerRadicand).numberOfTerms > 1)
                                    numerRadicand = "(" + numerRadicand + ")";
                                StepHolder tempHolder = new PolyOper((numerRadicand + "/" + denomRadicand).Replace("/+", "/"), probInfo).simplify(false);
                                // The combined step is recorded only when the radicand quotient
                                // simplifies to a non-fraction, as 8/2 does to 4 for the square
                                // roots of 8 and 2. Front terms other than 1 are kept around the
                                // new radical, and the result is simplified again.
                                if (tempHolder.last != "" && (tempHolder.toCompoundExprStr().IsFraction == false))
                                {
                                    if (cExprTxt.numerator.frontTerm.isOne == false)
                                        stepList.startPoly = cExprTxt.numerator.frontTerm.str + stepList.startPoly;
                                    if (cExprTxt.denominator.frontTerm.isOne == false)
                                        stepList.endPoly += "/" + cExprTxt.denominator.frontTerm.str + noRadStr + cExprTxt.denominator.getRemainingFactors(curDenomFactor);
                                    stepList.add(newStr, reason1);
                                    stepList.startPoly = "";
                                    stepList.endPoly = "";
                                    stepList.merge(new PolyOper(stepList.last, probInfo).simplify(false));
                                    if (stepList.last != "")
                                        cExprTxt = new CompoundExprStr(stepList.last);
                                }
                                return stepList;
                            }
                            // Collects the denominator factors passed over before the radical one,
                            // so they stay in the suffix of the displayed step.
                            noRadStr += curDenomFactor.str;
                        }
                    }
                }
            }
            return stepList;
        }

        /// <summary>
        /// A denominator whose front term is negative is wrapped in parentheses after the division
        /// symbol, so a divisor such as -2 is shown as (-2). cExprTxt is updated to the wrapped
        /// form.
        /// </summary>
        public StepHolder addParenToNegDenom()
        {
            StepHolder stepList = new StepHolder();
            if (cExprTxt.denominator.frontTerm.isNegative)
            {
                string reason = "";
                string addParenStr;
                addParenStr = "" + cExprTxt.numerator.str + cExprTxt.divSymbol + "(" + cExprTxt.denominator.str + ")";
                reason = "Since the divisor is negative, group it with parentheses.";
                stepList.add(addParenStr, reason);
                cExprTxt = new CompoundExprStr(addParenStr);
            }
            return stepList;
        }

        /// <summary>
        /// For a negative fraction, finds the first non-radical or special factor whose contents
        /// start with a negative term and whose power is one. It multiplies that factor by -1 in
        /// place while the expression's leading minus is dropped, so -3(-x+1)/y can become
        /// 3(x-1)/y. The numerator is searched before the denominator.
        /// </summary>
        public StepHolder removeNegOneInFront()
        {
            StepHolder stepList = new StepHolder();
            string tempStr = "";
            if (cExprTxt.isNegative && cExprTxt.IsFraction)
            {
                foreach (FactorStr fact in cExprTxt.numerator.getFactors())
                {
                    if (!fact.isRadicalFactor() || fact.isSpecialFactor())
                    {
                        if (fact.insideParen.getExpr(0).isNegative && fact.power.isNotOne == false)
                        {
                            // The prefix carries the front term without its sign plus the factors
                            // already passed (tempStr), and the suffix carries the remaining
                            // factors and the denominator, so the simplified factor appears in its
                            // original position.
                            stepList.startPoly = "+" + cExprTxt.numerator.frontTerm.removeFrontOper() + tempStr + "(";
                            stepList.endPoly = ")" + cExprTxt.numerator.getRemainingFactors(fact) + "/" + cExprTxt.denominator.str;

                            stepList.merge(new PolyOper("-1(" + fact.insideParen.str + ")", probInfo).simplify(false));
                            cExprTxt = new CompoundExprStr(stepList.last);
                            return stepList;
                        }
                        else
                        {
                            tempStr += fact.str;
                        }
                    }
                    else
                    {
                        tempStr += fact.str;
                    }
                }
                // tempStr is cleared so that only denominator factors are used as the prefix
                // during the denominator search.
                tempStr = "";
                foreach (FactorStr fact in cExprTxt.denominator.getFactors())
                {
                    if (!fact.isRadicalFactor() || fact.isSpecialFactor())
                    {
                        if (fact.insideParen.getExpr(0).isNegative && fact.power.isNotOne == false)
                        {
                            stepList.startPoly = "+" + cExprTxt.numerator.removeFrontOper() + "/" + cExprTxt.denominator.frontTerm.str + tempStr + "(";
                            stepList.endPoly = ")" + cExprTxt.denominator.getRemainingFactors(fact);

                            stepList.merge(new PolyOper("-1(" + fact.insideParen.str + ")", probInfo).simplify(false));
                            cExprTxt = new CompoundExprStr(stepList.last);
                            return stepList;
                        }
                        else
                        {
                            tempStr += fact.str;
                        }
                    }
                    else
                    {
                        tempStr += fact.str;
                    }
                }
            }
            return stepList;
        }

        /// <summary>
        /// Multiplies out the numerator, shown over the denominator, and then the denominator,
        /// shown under the numerator. cExprTxt is re-parsed in between so the second pass uses the
        /// updated numerator.
        /// </summary>
        public StepHolder checkMultiplyOut()
        {
            StepHolder stepList = new StepHolder();
            if (cExprTxt.IsFraction && !_noMultiply)
            {
                stepList.startPoly = "+(";
                stepList.endPoly = ")/" + cExprTxt.denominator.str;
                stepList.merge(checkMultiplyOutOnce(cExprTxt.numerator, cExprTxt.denominator));
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);
                stepList.endPoly = ")";
                stepList.startPoly = cExprTxt.numerator.str + "/(";
                stepList.merge(checkMultiplyOutOnce(cExprTxt.denominator, cExprTxt.numerator));
                if (stepList.last != "")
                    cExprTxt = new CompoundExprStr(stepList.last);

            }
            return stepList;
        }

        /// <summary>
        /// Only a part with more than one factor is considered. It is expanded with PolyOper and
        /// then divided by the other part; the expansion is kept only when the first factor of the
        /// resulting numerator holds exactly two terms inside its parentheses.
        /// </summary>
        public StepHolder checkMultiplyOutOnce(CompoundFactorStr cfact, CompoundFactorStr otherFact)
        {
            StepHolder stepList = new StepHolder();
            if (cfact.FactorCount > 1)
            {
                StepHolder tempHolder = new PolyOper(cfact.str, probInfo).simplify(false);
                CompoundExprStr tExpr = new CompoundExprStr(new PolyOper("(" + tempHolder.last + ")/(" + otherFact.removeFrontOper() + ")", probInfo,
                                                                        false,
                                                                        false,
                                                                        false,
                                                                        false,
                                                                        false,
                                                                        false,
                                                                        true,
                                                                        false,
                                                                        true,
                                                                        false,
                                                                        false,
                                                                        false,
                                                                        false).simplify(false).last);
                int termsInNewParen = tExpr.numerator.getFactor(0).insideParen.numberOfTerms;
                if (cfact.FactorCount > 1)
                {
                    if (termsInNewParen == 2)
                        stepList.merge(tempHolder);
                }
                else if (tExpr.denominator.str != otherFact.removeFrontOper())
                    stepList.merge(tempHolder);
            }
            return stepList;
        }
    }
}
