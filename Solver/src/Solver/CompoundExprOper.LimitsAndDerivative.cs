/*
 * Evaluates limits and derivatives of compound rational expressions held in the shared cExprTxt
 * field, and returns each result as a StepHolder of explained steps. evaluateLimit first has
 * evaluateExprLimit take the limits of the numerator and the denominator separately. When
 * checkIndeterminate flags the outcome, it restores the starting text and tries, in turn,
 * simplifying, rationalizing a radical numerator, polynomial long division or dividing by the
 * highest power of the variable. derivative reduces the expression to a plain polynomial where it
 * can, and otherwise chooses the chain, quotient or product rule. Most helpers read and overwrite
 * cExprTxt, so callers save the starting text before a branch and rebuild cExprTxt from it
 * afterwards.
 */
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Trigonometry;
using System;
using System.Collections.ObjectModel;
namespace Solver
{
    #region CompoundExprOper
    partial class CompoundExprOper : CompoundRadicalPolyOper, IOperations
    {		
        #region Private Functions

        /// <summary>
        /// Function used to evaluate the limit of a compound expression based on the lim and var being evaluated. This
        /// is one of the main functions which gets evaluated. This function will check both sides of the fraction to
        /// determine the type, and make sure that the denominator is not raised to some fractional power, which would
        /// threaten the domain of the expression defined.
        /// </summary>
        /// <param name="lim">Value we are approaching in the limit.</param>
        /// <param name="var">Variable we are approaching in the limit.</param>
        /// <returns></returns>
        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder sol = new StepHolder();
            CompoundExprStr origExpr = null;
            // The starting expression is kept so that the indeterminate branch can rebuild
            // cExprTxt from origExpr.str after evaluateExprLimit has replaced it with evaluated
            // values.
            origExpr = cExprTxt;
            // Only fractions go through the indeterminate-form handling below. Any other
            // expression is passed straight to evaluateExprLimit in the final else.
            if (cExprTxt.IsFraction)
            {
                sol.merge(evaluateExprLimit(lim, var));
                // evaluateExprLimit may already have flagged the form through its own recheck.
                // checkIndeterminate runs again only when it did not, so its steps are not added
                // twice.
                if (!sol.indeterminateForm)
                {
                    sol.merge(checkIndeterminate());
                }
                if (sol.indeterminateForm)
                {
                    // The substituted values are discarded. Simplification has to work on the
                    // variable form, so cExprTxt is rebuilt from the original text.
                    cExprTxt = new CompoundExprStr(origExpr.str);
                    sol.merge(simplifyForLimit(var));
                    // More than one term after simplifyForLimit means the fraction broke into a
                    // sum. The limit is then taken term by term by PolyOper and the result is
                    // checked again.
                    if (cExprTxt.numberOfTerms > 1)
                    {
                        sol.merge(new PolyOper(cExprTxt.str, probInfo).evaluateLimit(lim, var));
                        // checkIndeterminate only ever sets indeterminateForm to true. The flag is
                        // cleared first so that the recheck reflects the new result alone.
                        sol.indeterminateForm = false;
                        sol.merge(checkIndeterminate());
                    }

                    else if (cExprTxt.numerator.hasRadicalFactor())
                    {
                        // Conjugate rationalization needs a two-term base. Only a first numerator
                        // factor whose parenthesized part has exactly two terms is handed on;
                        // other radical numerators keep the steps gathered so far.
                        if (cExprTxt.numerator.getFactor(0).insideParen.numberOfTerms == 2)
                        {
                            sol.merge(rationalizeNumerator(lim, var, false));
                        }
                    }
                    else if (!cExprTxt.hasSpecial)
                    {
                        // Long division is tried when the numerator's order in var exceeds the
                        // denominator's; for example, (x^3+1)/(x+1) gives 3 > 1. Expressions with
                        // var in an exponent are excluded. double.Parse throws if get_order
                        // returns text that is not a number.
                        if (double.Parse(cExprTxt.numerator.get_order(var)) > double.Parse(cExprTxt.denominator.get_order(var))
                            && !cExprTxt.hasVarInExp(var))
                        {
                            //long polynomial division...
                            sol.merge(polyDiv());
                            // An empty last step means polyDiv produced nothing. The fallback then
                            // multiplies the expression out and divides each term by the highest
                            // power of var.
                            if (sol.last != "")
                            {
                                // The quotient from the division becomes the working expression,
                                // and its limit is taken directly as a polynomial expression.
                                cExprTxt = new CompoundExprStr(sol.last);
                                sol.merge(new PolyOper(cExprTxt.str, probInfo).evaluateLimit(lim, var));
                                sol.indeterminateForm = false;
                                sol.merge(checkIndeterminate());
                            }
                            else
                            {
                                sol.merge(MultiplyOutExpr(false));
                                sol.merge(divideByHighestOrder(lim, var));
                                cExprTxt = new CompoundExprStr(sol.last);
                                sol.indeterminateForm = false;
                                sol.merge(checkIndeterminate());
                            }
                        }
                    }

                }
                else
                {
                    // A divide-by-zero outcome from evaluateExprLimit is returned as it is, with
                    // no further steps.
                    if (sol.divideByZero)
                    {
                        return sol;
                    }
                    // With no var left, the substituted limit is a constant expression. It is
                    // simplified and, unless it is indeterminate, is either reported as INFINITY
                    // or simplified as a polynomial.
                    if (!cExprTxt.hasVariable(var))
                    {
                        sol.merge(simplifyExpr());
                        sol.merge(checkIndeterminate());
                        if (!sol.indeterminateForm)
                        {
                            // A non-compound result whose denominator is zero, for example 5/0,
                            // gets a step made of the expression's operator followed by INFINITY.
                            // That step then becomes cExprTxt.
                            if ((!cExprTxt.IsCompound) && new ExprStr(cExprTxt.str).denominator.isZero)
                            {
                                sol.add(cExprTxt.oper + "INFINITY", "As the denominator approaches #0#, the expression approaches #INFINITY#.");
                                cExprTxt = new CompoundExprStr(sol.last);
                            }
                            else
                            {
                                sol.merge(new PolyOper(cExprTxt.str, probInfo).simplify());
                            }
                        }
                    }
                    else if (origExpr.hasTrig)
                    {                        
                        // Trig limits that still contain var are handed to TrigExprOper with the
                        // original, unsubstituted text rather than the partly evaluated one.
                        sol.merge(new TrigExprOper(origExpr.str, probInfo).evaluateLimit(lim, var));
                    }
                }
            }
            else
            {
                // Non-fractions skip the indeterminate checks entirely.
                sol.merge(evaluateExprLimit(lim, var));
            }
            return sol;
        }
        /// <summary>
        /// Explicit IOperations implementation that forwards to the public lower-case method.
        /// </summary>
        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }

        /// <summary>
        /// Calls the function that evaluates the limit of a compound expression. Make sure there is not an alternating sum issue,
        /// then split the fraction between two compound factor opers, and evaluate the limit of both.
        /// </summary>
        /// <param name="lim">Value we are approaching in the limit.</param>
        /// <param name="var">Variable we are approaching in the limit.</param>
        /// <returns></returns>
        private StepHolder evaluateExprLimit(string lim, string var)
        {            
            StepHolder sol = new StepHolder();
            CompoundExprStr origExpr = null;
            // Alternating-series factors such as (-1)^n^ are handled first. A non-empty last step
            // means that path produced the answer, and the split below is skipped.
            sol.merge(checkForAlternatingSeries(lim, var));
            if (sol.last == "")
            {
                //split and evaluate.
                origExpr = new CompoundExprStr(cExprTxt.str);
                if (cExprTxt.IsFraction)
                {
                    // While the numerator's limit is evaluated, the prefix and suffix carry the
                    // rest of the fraction: "+(" and ")/" followed by the untouched denominator.
                    sol.startPoly = "+(";
                    sol.endPoly = ")/" + cExprTxt.denominator.str;
                    // Each side is evaluated by its own CompoundFactorOper, and the IsFraction
                    // flag is passed along.
                    sol.merge(new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction).evaluateLimit(lim, var));
                    if (sol.last != "")
                    {
                        cExprTxt = new CompoundExprStr(sol.last);
                    }
                    // A division by zero in the numerator step is reported as indeterminate, and
                    // cExprTxt is restored. evaluateLimit then retries from the original
                    // expression in its indeterminate branch.
                    if (sol.divideByZero)
                    {
                        sol.indeterminateForm = true;
                        cExprTxt = new CompoundExprStr(origExpr.str);
                        return sol;
                    }
                    // The numerator is now the evaluated result. It becomes the prefix, followed
                    // by "/", while the denominator's limit is taken.
                    sol.startPoly = cExprTxt.numerator.str + "/";
                    sol.endPoly = "";
                    sol.merge(new CompoundFactorOper(cExprTxt.denominator.str, probInfo, cExprTxt.IsFraction).evaluateLimit(lim, var));
                    cExprTxt = new CompoundExprStr(sol.last);
                    //end of split and evaluate.
                    sol.indeterminateForm = false;
                    // The flag is cleared so that only this recheck of the evaluated fraction sets
                    // it. For example, (x^2-1)/(x-1) at x=1 evaluates to 0 over 0 and is flagged.
                    sol.merge(checkIndeterminate());
                    if (sol.indeterminateForm)
                    {
                        // The split steps are kept in old. Outside pre-calculus problems the
                        // search below starts from an empty holder. For pre-calculus, sol and old
                        // are the same object, so new steps are appended after the split steps.
                        StepHolder old = sol;
                        if (!probInfo.pName.isPreCalculus)
                        {
                            sol = new StepHolder();
                        }
                        cExprTxt = new CompoundExprStr(origExpr.str);
                        //first check for a square root
                        if (cExprTxt.numerator.hasRadical)
                        {
                            sol.merge(rationalizeNumerator(lim, var, false));
                        }
                        else
                        {                            
                            bool _div = false;
                            // The shared _divideIt setting is forced true only for the duration of
                            // divideOutExpr and is then restored, so other methods see the value
                            // they set.
                            _div = _divideIt;
                            _divideIt = true;
                            StepHolder div = divideOutExpr();
                            sol.merge(div);
                            _divideIt = _div;
                            // The limit of the divided form is taken only when divideOutExpr
                            // returned a different expression, compared with leading plus signs
                            // normalized. The "^+^" and "^-^" markers are stripped from lim before
                            // PolyOper sees it.
                            if (div.last != "" && (origExpr.replaceFrontPlus() != new CompoundExprStr(div.last).replaceFrontPlus()))
                            {
                                sol.merge(new PolyOper(sol.last, probInfo).evaluateLimit(lim.Replace("^+^", "").Replace("^-^", ""), var));
                                sol.indeterminateForm = false;
                                sol.merge(checkIndeterminate());
                            }
                            // The order comparison is attempted only for expressions with no trig
                            // and no radical part.
                            if ((!cExprTxt.hasTrig) && (!cExprTxt.hasRadical))
                            {
                                //lastly we check for a difference in order between the numerator and denominator.
                                if ((double.Parse(cExprTxt.numerator.get_order(var))
                                    > double.Parse(cExprTxt.denominator.get_order(var)))
                                    && !cExprTxt.hasVarInExp(var))
                                {                                    
                                    //long polynomial division...
                                    sol.startPoly = "";
                                    sol.endPoly = "";
                                    polyDiv();
                                    sol.merge(polyDiv());
                                    // A non-empty quotient that differs from the current text
                                    // replaces cExprTxt, and its limit is taken directly.
                                    if (sol.last != "" && cExprTxt.str != sol.last)
                                    {
                                        cExprTxt = new CompoundExprStr(sol.last);
                                        sol.merge(new PolyOper(cExprTxt.str, probInfo).evaluateLimit(lim, var));                                        
                                    }
                                    else
                                    {
                                        // When division yields nothing new, the expression is
                                        // multiplied out and every term is divided by the highest
                                        // power of var.
                                        sol.merge(MultiplyOutExpr(false));
                                        sol.merge(divideByHighestOrder(lim, var));
                                        cExprTxt = new CompoundExprStr(sol.last);
                                        sol.indeterminateForm = false;
                                        sol.merge(checkIndeterminate());
                                    }
                                }
                                // A result that is still indeterminate or empty falls back to
                                // dividing by the highest power. startPoly is cleared first so
                                // that no earlier prefix frames these steps.
                                if (sol.indeterminateForm || sol.last == "")
                                {
                                    sol.indeterminateForm = false;
                                    sol.startPoly = "";
                                    sol.merge(MultiplyOutExpr(false));
                                    sol.merge(divideByHighestOrder(lim, var));
                                    cExprTxt = new CompoundExprStr(sol.last);
                                    sol.indeterminateForm = false;
                                    sol.merge(checkIndeterminate());
                                }
                            }
                        }
                        // No alternative method produced a result, so the original split steps are
                        // returned instead of an empty holder.
                        if (sol.last == "")
                        {
                            sol = old;
                        }
                    }
                }
                else
                {
                    // A non-fraction is evaluated as its numerator alone.
                    sol.merge(new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction).evaluateLimit(lim, var));
                }
            }
            // cExprTxt is left holding the latest result, so the caller's checkIndeterminate
            // inspects the evaluated expression.
            if (sol.last != "")
            {
                cExprTxt = new CompoundExprStr(sol.last);
            }
            return sol;
        }

        /// <summary>
        /// Check to see if we are working with an alternating series, in order to apply the appropriate rule.
        /// </summary>
        /// <param name="lim">Value we are approaching in the limit.</param>
        /// <param name="var">Variable we are approaching in the limit.</param>
        /// <returns></returns>
        private StepHolder checkForAlternatingSeries(string lim, string var)
        {
            StepHolder sol = new StepHolder();
            string remNum = "";
            string result = "";
            string resultE = "";
            // Splits the numerator factors into two groups. The first group is constant negative
            // bases raised to a power containing the variable, for example (-1)^n^. The second,
            // remNum, holds the remaining factors, each appended in turn.
            if (cExprTxt.numerator.FactorCount >= 1)
            {
                foreach (FactorStr curF in cExprTxt.numerator.getFactors())
                {
                    if (curF.power.hasVariable(var))
                    {
                        PolyStr curP = curF.insideParen;
                        // A factor qualifies when its base is a single negative constant term.
                        // When several factors qualify, their text is concatenated into resultE,
                        // while result keeps the message built for the last one.
                        if (curP.numberOfTerms == 1 && !curP.hasVariable() && curP.getExpr(0).isNegative)
                        {
                            // The message states the test's condition as a LIMIT expression of
                            // b「n」 as var approaches lim, equal to 0.
                            string curLim = "LIMIT" + var + ":" + lim + ",|b「n」|ENDLIMIT=0";
                            result = "Use the alternating series test to test for convergence.  The test states that " +
                                "the series is convergent if #" + curLim + "#";
                            resultE += curF.str;
                        }
                        else
                        {
                            remNum += curF.str;
                        }
                    }
                    else
                    {
                        remNum += curF.str;
                    }
                }
                if (cExprTxt.IsFraction)
                {
                    // If every numerator factor was alternating, remNum is empty and becomes "+1".
                    // For example, (-1)^n^/n leaves "+1/n" as the remaining part b「n」.
                    if (remNum == "")
                    {
                        remNum = "+1";
                    }
                    remNum = remNum + "/" + cExprTxt.denominator.str;
                }
                // Steps are added only when an alternating factor was found and a remaining part
                // exists. Otherwise sol stays empty, and evaluateExprLimit carries on with its own
                // split.
                if (resultE != "" && remNum != "")
                {
                    sol.add("<A>sum,n=1,I," + resultE + " b「n」<a>", result);
                    // The convergence condition evaluates the limit of the remaining part, not of
                    // the whole expression.
                    sol.merge(new PolyOper(remNum, probInfo).evaluateLimit(lim, var));
                }
            }
            return sol;
        }

        /// <summary>
        /// The function calls derivative, which evaluates the derivative of the expression.  This is the public function that 
        /// is called when editing a function, and is rarely called from other functions.
        /// </summary>
        /// <param name="var">The variable that is to be derived by.</param>
        /// <param name="implicitIdent">The variable and value for substitution of implicit derivative rules.</param>
        /// <param name="usedName">List of variables used in the function, for the chain rule substitution.</param>
        /// <returns></returns>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, System.Collections.ArrayList usedName)
        {
            StepHolder sol = new StepHolder();
            bool _noMult = false;
            // _noMultiply is held true only while the expression is preprocessed below. The saved
            // value is restored before the rule selection.
            _noMult = _noMultiply;
            _noMultiply = true;
            // An expression with no fraction bar has its parentheses removed and its exponents
            // expanded first, which can turn it into a plain sum.
            if (!cExprTxt.IsFraction && cExprTxt.charCount("/") == 0)
            {
                sol.merge(new CompoundPolyOper(cExprTxt.str, probInfo).removeParen());
                if (sol.last != "")
                {
                    sol.merge(new CompoundExprOper(sol.last, probInfo).expandExp());
                }
            }
            else
            {
                StepReplacer stepRp = new StepReplacer();
                string replExpr = null;
                // A fraction is rewritten with sub-expressions replaced by names. It is simplified
                // as a polynomial, and each name is swapped back into every step through
                // replaceVarWithValue.
                replExpr = stepRp.replaceOutExpr(cExprTxt);
                // Expressions with fractional exponents skip this simplification and keep their
                // original form.
                if (!cExprTxt.hasFracExp())
                {
                    sol.merge(new PolyOper(replExpr, probInfo, false, false, false, false, false, false, true, true, true).simplify());
                    foreach (string repVar in stepRp.used)
                    {
                        sol.replaceVarWithValue(repVar, stepRp.get_val(repVar));
                    }
                }
            }
            if (sol.last != "")
            {
                // If preprocessing gave more than one term, the sum is differentiated term by term
                // by PolyOper and returned immediately.
                if (sol.toPolyStr().numberOfTerms > 1)
                {
                    sol.merge(new PolyOper(sol.last, probInfo).derivative(var, implicitIdent, usedName));
                    return sol;
                }
                else
                {
                    // A single-term result replaces cExprTxt and goes on into the rule selection.
                    cExprTxt = new CompoundExprStr(sol.last);
                }
            }
            _noMultiply = _noMult;
            // A non-compound expression is a plain polynomial, which PolyOper differentiates
            // directly.
            if (!cExprTxt.IsCompound)
            {
                sol.merge(new PolyOper(cExprTxt.str, probInfo).derivative(var, implicitIdent, usedName));
            }
            else if (cExprTxt.IsFraction)
            {
                StepHolder chain = new StepHolder();
                // found records whether a chain-rule case applied. Any fraction left unmatched is
                // differentiated with the quotient rule.
                bool found = false;
                if (cExprTxt.denominator.hasVariable(var) && !cExprTxt.numerator.hasVariable(var))
                {
                    // A constant-only numerator over a single variable factor, such as
                    // 3/(x^2+1)^2^, is differentiated with chainRule using that factor's base and
                    // power instead of the quotient rule.
                    if (cExprTxt.numerator.FactorCount == 0 && cExprTxt.denominator.FactorCount == 1)
                    {
                        FactorStr curFact = cExprTxt.denominator.getFactor(0);
                        // A plain factor passes its parenthesized base to chainRule. A trig factor
                        // is parsed as TrigTermStr so that its type, argument and power go to
                        // chainRule. Other special or radical factors fall through to the quotient
                        // rule.
                        if (!curFact.isSpecialFactor() && !curFact.isRadicalFactor())
                        {
                            sol.merge(chainRule(cExprTxt, "", var, implicitIdent, new CompoundPolyStr(curFact.insideParen.str), curFact.power, new System.Collections.ArrayList()));
                            found = true;
                        }
                        else if (curFact.isTrigFactor())
                        {
                            TrigTermStr curTrigExpr = new TrigTermStr(curFact.str);
                            sol.merge(chainRule(cExprTxt, curTrigExpr.type, var, implicitIdent, curTrigExpr.inside, curTrigExpr.power, new System.Collections.ArrayList()));
                            found = true;
                        }
                    }
                }
                else if (!cExprTxt.denominator.hasVariable(var) && cExprTxt.numerator.hasVariable(var))
                {
                    // This is the mirror case: a single variable factor in the numerator, with a
                    // denominator that has no factors.
                    if (cExprTxt.numerator.FactorCount == 1 && cExprTxt.denominator.FactorCount == 0)
                    {
                        FactorStr curFact = cExprTxt.numerator.getFactor(0);
                        if (!curFact.isSpecialFactor() && !curFact.isRadicalFactor())
                        {
                            sol.merge(chainRule(cExprTxt, "", var, implicitIdent, new CompoundPolyStr(curFact.insideParen.str), curFact.power, new System.Collections.ArrayList()));
                            found = true;
                        }
                        else if (curFact.isTrigFactor())
                        {
                            TrigTermStr curTrigExpr = new TrigTermStr(curFact.str);
                            sol.merge(chainRule(cExprTxt, curTrigExpr.type, var, implicitIdent, curTrigExpr.inside, curTrigExpr.power, new System.Collections.ArrayList()));
                            found = true;
                        }
                    }
                }
                else if (cExprTxt.denominator.hasVariable(var) && cExprTxt.numerator.hasVariable(var))
                {
                    // With var on both sides, the quotient rule applies directly.
                    sol.merge(quotientRule(cExprTxt, var, implicitIdent, usedName));
                    found = true;
                }
                if (!found)
                {
                    sol.merge(quotientRule(cExprTxt, var, implicitIdent, usedName));
                }
            }
            else if (cExprTxt.numerator.singleFactorOnly() && !cExprTxt.numerator.hasTrigFactor() && !cExprTxt.numerator.hasLogFactor())
            {
                // A lone numerator factor whose base is exactly var, for example (x)^3^, is
                // rewritten as x^3^ and differentiated by the power rule. Any other base goes
                // through chainRule.
                if (cExprTxt.numerator.getFactor(0).insideParen.get_isEquivalentTo(new PolyStr(var)))
                {
                    sol.merge(new PolyOper(var + "^" + cExprTxt.numerator.getFactor(0).power.str + "^", probInfo).derivative(var, implicitIdent, usedName));
                }
                else
                {
                    sol.merge(chainRule(cExprTxt, "", var, implicitIdent,
                        new CompoundPolyStr(cExprTxt.numerator.getFactor(0).insideParen.str),
                        cExprTxt.numerator.getFactor(0).power, new System.Collections.ArrayList()));
                }
            }
            else
            {
                // Otherwise the expression is multiplied out. A non-empty result is differentiated
                // as a polynomial.
                sol.merge(MultiplyOutExpr(false));

                if (sol.last != "")
                {
                    sol.merge(new PolyOper(sol.last, probInfo).derivative(var, implicitIdent, usedName));
                }
                else if (cExprTxt.IsCompound)
                {
                    // A numerator that is a single factor, or one factor with a constant front
                    // term, goes to derivativeExp. One term with several factors uses productRule,
                    // and longer sums are simplified before PolyOper differentiates them.
                    if (cExprTxt.numSingleFactOnly() | (!cExprTxt.numerator.frontTerm.hasVariable(var) && cExprTxt.numerator.FactorCount == 1))
                    {
                        sol.merge(derivativeExp(var, implicitIdent, usedName));
                    }                    
                    else if (cExprTxt.numberOfTerms == 1)
                    {
                        sol.merge(productRule(cExprTxt.numerator, var, implicitIdent, usedName));
                    }
                    else
                    {
                        sol.merge(simplify());
                        sol.merge(new PolyOper(cExprTxt.str, probInfo).derivative(var, implicitIdent, usedName));
                    }
                }
                else
                {                    
                    sol.merge(new PolyOper(cExprTxt.str, probInfo).derivative(var, implicitIdent, usedName));
                }
            }
            return sol;
        }
        /// <summary>
        /// Explicit IOperations implementation that forwards to the public lower-case method.
        /// </summary>
        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, System.Collections.ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        /// <summary>
        /// Called when a single factor derivative is discovered
        /// when evaluating the derivative.  
        /// </summary>
        /// <param name="var">Variable that is being derived by.</param>
        /// <param name="implicitIdent">The variable and value for substitution of implicit derivative rules.</param>
        /// <param name="usedName">List of variables used in the function, for the chain rule substitution.</param>
        /// <returns></returns>
        private StepHolder derivativeExp(string var, ImplicitInfo implicitIdent, System.Collections.ArrayList usedName)
        {
            StepHolder sol = new StepHolder();
            string result = "";
            string resultF = "";
            string outF = null;
            // Only the first numerator factor is examined. derivative calls this method only when
            // the numerator is a single factor or one factor with a constant front term.
            FactorStr curFact = cExprTxt.numerator.getFactor(0);
            string chainRuleRep = "";
            string msg = "";
            string innerF = null;
            PolyStr innerPart = null;
            if (curFact.insideParen.get_isEquivalentTo(new PolyStr(var)))
            {
                // A base equal to var, such as 4(x)^3^, is rebuilt as 4x^3^ by concatenating the
                // front term, var and the power. PolyOper then applies the power rule.
                result = cExprTxt.numerator.frontTerm.str + var + "^" + curFact.power.str + "^";
                sol.merge(new PolyOper(result, probInfo).derivative(var, implicitIdent, usedName));
            }
            else if (curFact.power.isNotOne)
            {                
                //since the match is not 1, the chain rule is neccessary.
                new PolyOper(curFact.power.str + "-1", probInfo).simplify();
                // For any other base whose power is not one, the outer function is written with u
                // in place of the base. For example, 2(x^2+1)^3^ gives the outer function 2u^3^
                // and the inner function x^2+1.
                resultF = cExprTxt.numerator.frontTerm.str + "u^" + curFact.power.str + "^";
                outF = curFact.insideParen.str;
                chainRuleRep = "f";
                innerF = "g";
                innerPart = curFact.insideParen;
                // The first step shows the d/du and du/dx parts. msg explains the chain rule in
                // its f o g form, with var as the variable of differentiation.
                result = "d/du " + resultF + "*du/dx " + outF;
                string exprStr = "(" + chainRuleRep + " o " + innerF + ")";
                string derivativeChainRule = "(d" + chainRuleRep + "/d" + var + " o " + innerF + ")*d" + innerF + "/d" + var;
                msg = "The chain rule states that the derivative of a composite function #" +
                    exprStr + "# is equal to #" + derivativeChainRule + "#.  To find the derivative of #" +
                    cExprTxt.str + "#, find the derivatives of each portion of the function and use the chain rule formula.";
                sol.add(result, msg);                
                // The outer function is differentiated in u and the inner one in var. The last
                // step of each is an equation whose right side holds the derivative.
                StepHolder derivOut = new PolyOper(resultF, probInfo).derivative("u", implicitIdent, usedName);
                sol.merge(derivOut);
                StepHolder derivIn = new PolyOper(outF, probInfo).derivative(var, implicitIdent, usedName);
                sol.merge(derivIn);
                // u in the right side of the outer derivative is replaced by the inner base. For
                // example, 6u^2^ takes x^2+1 in place of u.
                string subOutF = new PolyStr(new EquationStr(derivOut.last).RightSide.str).Substitute("u",outF, false);
                CompoundFactorStr oF = new CompoundFactorStr(subOutF);
                // A fractional outer derivative is multiplied by the inner derivative and
                // simplified as one product. Otherwise the substituted outer factor is shown, kept
                // aside through endPoly, and only its front term is multiplied by the inner
                // derivative.
                if (new ExprStr(derivOut.last).IsFraction)
                {
                    result = subOutF + "*" + new EquationStr(derivIn.last).RightSide.str;
                    sol.merge(new PolyOper(result, probInfo).simplify());
                }
                else
                {
                    result = oF.getFactor(0).str + "*" + new EquationStr(derivIn.last).RightSide.str;
                    sol.add(result, "Substitute the result of #g'(x)# back into the chain rule formula.");
                    sol.endPoly = oF.getFactor(0).str;
                    sol.merge(new PolyOper(oF.frontTerm.str + "*" + new EquationStr(derivIn.last).RightSide.str, probInfo).simplify());
                }
            }
            else
            {
                // When the power is one, the expression is simplified and then differentiated
                // directly as a polynomial.
                StepHolder iter = new PolyOper(cExprTxt.str, probInfo).simplify();
                sol.merge(iter);
                if (iter.last != "")
                {
                    cExprTxt = new CompoundExprStr(iter.last);
                }
                // startPoly is cleared so that no earlier prefix frames the derivative steps.
                sol.startPoly = "";
                sol.merge(new PolyOper(cExprTxt.str, probInfo).derivative(var, implicitIdent, usedName));
            }
            // cExprTxt is left at the latest result for the caller.
            if (sol.last != "")
            {
                cExprTxt = new CompoundExprStr(sol.last);
            }
            return sol;
        }        

        /// <summary>
        /// Percent check; produces no steps.
        /// </summary>
        /// <returns>An empty set of steps.</returns>
        private StepHolder checkForPercent()
        {
            return new StepHolder();
        }

        /// <summary>
        /// Inspects the numerator for a single trigonometric factor; produces no steps.
        /// </summary>
        /// <param name="lim"></param>
        /// <param name="var"></param>
        /// <returns></returns>
        private StepHolder squeezeThereom(string lim, string var)
        {
            StepHolder sol = new StepHolder();
            FactorStr numFact = null;
            if (cExprTxt.numerator.hasTrig)
            {
                if (cExprTxt.IsFraction)
                {
                    if (cExprTxt.numerator.FactorCount == 1)
                    {
                        numFact = cExprTxt.numerator.getFactor(0);
                        if (!numFact.insideParen.hasTrig)
                        {
                            if (numFact.isSpecialFactor())
                            {
                                if (numFact.hasTrig)
                                {
                                }
                            }
                        }
                    }
                }
            }
            return sol;
        }
        #endregion
        #region Public Functions        
        /// <summary>
        /// Used to rationalize the numerator when some limits cannot be evaluated.
        /// </summary>
        /// <param name="lim"></param>
        /// <param name="var"></param>
        /// <param name="forceIt"></param>
        /// <returns></returns>
        public StepHolder rationalizeNumerator(string lim, string var, bool forceIt)
        {
            StepHolder sol = new StepHolder();            
            CompoundPolyStr polyNum = null;
            CompoundExprStr curFrac = null;
            // The numerator is multiplied out on its own first. When that produces a step, the
            // result is put back over the original denominator, if there is one, to form curFrac.
            StepHolder multOut = new CompoundExprOper(cExprTxt.numerator.str, probInfo).MultiplyOutExpr(false);
            if (multOut.last != "")
            {
                curFrac = new CompoundExprStr(cExprTxt.IsFraction ? "(" + multOut.last + ")/" + cExprTxt.denominator.str : multOut.last);
            }
            else
            {
                curFrac = new CompoundExprStr(cExprTxt.str);
            }
            // The method runs only for trig, for a radical numerator, or when forceIt is set.
            // Otherwise it returns an empty holder.
            if (curFrac.hasTrig || curFrac.numerator.hasRadical || forceIt)
            {
                // The multiplier is built from the first numerator factor's parenthesized base.
                // That base must have two terms unless the factor is a radical.
                polyNum = new CompoundPolyStr(curFrac.numerator.getFactor(0).insideParen.str);
                if (polyNum.numberOfTerms == 2 || curFrac.numerator.getFactor(0).isRadicalFactor())
                {
                    string compare = "";
                    bool dThird = false;
                    if (curFrac.numerator.getFactor(0).isRadicalFactor())
                    {
                        RadicalExprStr radical = new RadicalExprStr(curFrac.numerator.getFactor(0).str);
                        if (radical.insideRadical().hasFraction)
                        {
                            // For a root of index k, the multiplier is the same root raised to
                            // k-1; for example, index 3 gives a squared root. Multiplying then
                            // yields a whole power of the radicand. With a fractional radicand,
                            // only its numerator is used and dThird is set.
                            compare = "~;" + radical.index + ";(" + radical.insideRadical().getExpr(0).numerator.str + ")~^" + (radical.index - 1) + "^";
                            dThird = true;
                        }
                        else
                        {
                            compare = compare = "~;" + radical.index + ";(" + radical.insideRadical() + ")~^" + (radical.index - 1) + "^";
                        }
                    }
                    else
                    {
                        // For a two-term base, the conjugate keeps the first term and flips the
                        // sign of the second. For example, x-3 gives x+3, and x+3 gives x-3.
                        compare += polyNum.getExpr(0).str;
                        if (polyNum.getExpr(1).isNegative)
                        {
                            compare += "+" + polyNum.getExpr(1).absNoSign();
                        }
                        else
                        {
                            compare += "-" + polyNum.getExpr(1).absNoSign();
                        }
                    }
                    if (dThird)
                    {
                        // With a fractional radicand, the root is split over the fraction and the
                        // parentheses are removed. compare is then rebuilt from the radical in the
                        // new numerator.
                        sol.merge(new RadicalExprOper(cExprTxt.str, probInfo, false, false, false).splitRootFraction());
                        sol.merge(new CompoundPolyOper(sol.lastOrOriginal(cExprTxt.str), probInfo).removeParen());
                        curFrac = new CompoundExprStr(sol.lastOrOriginal(cExprTxt.str));
                        RadicalExprStr radical = new RadicalExprStr(curFrac.numerator.str);
                        compare = "~;" + radical.index + ";(" + radical.insideRadical().getExpr(0).numerator.str + ")~^" + (radical.index - 1) + "^";
                    }
                    // The first step shows the fraction times compare over compare. The second
                    // places compare beside the numerator and denominator so that multiplying out
                    // gives, for example, x^2-9 from (x-3)(x+3).
                    string tempStr = curFrac.str + "*(" + compare + ")/(" + compare + ")";                    
                    sol.add(tempStr, "Rationalize the numerator.");
                    tempStr = curFrac.numerator.str + "(" + compare + ")/" + curFrac.denominator.str + "(" + compare + ")";
                    StepHolder multIter = new CompoundExprOper(tempStr, probInfo).MultiplyOutExpr(true);
                    sol.merge(multIter);
                    if (sol.last != "")
                    {
                        curFrac = new CompoundExprStr(sol.last);
                    }
                    if (!forceIt)
                    {
                        // Unless forced, the product is simplified and reduced, so a factor common
                        // to both sides can cancel before the limit is taken.
                        sol.merge(new CompoundExprOper(curFrac.str, probInfo, true, false, false, false, false, false, false, false, false, false).simplify());
                        if (sol.last != "")
                        {
                            curFrac = new CompoundExprStr(sol.last);
                        }
                        sol.merge(new CompoundExprOper(curFrac.str, probInfo).reduce());
                    }
                    if (sol.last != "")
                    {
                        curFrac = new CompoundExprStr(sol.last);
                    }
                    multIter = new CompoundExprOper(curFrac.str, probInfo).MultiplyOutExpr(false);
                    sol.merge(multIter);
                    if (sol.last != "")
                    {
                        curFrac = new CompoundExprStr(sol.last);
                    }
                    if (sol.last != "")
                    {
                        curFrac = new CompoundExprStr(sol.last);
                    }
                    // An empty lim or var means only the rewritten fraction is wanted, without
                    // evaluating a limit.
                    if (lim != "" && var != "")
                    {
                        sol.merge(new PolyOper(curFrac.str, probInfo).evaluateLimit(lim, var));
                    }
                }
                if (sol.hasImag)
                {
                    // If the steps contain an imaginary part, the latest expression, or the
                    // original when there is no step, is passed to divideOutExpr.
                    sol.merge(new CompoundExprOper(sol.lastOrOriginal(cExprTxt.str),probInfo,false,true,false).divideOutExpr());
                }
            }
            return sol;
        }
        /// <summary>
        /// Used to divide by the highest order when approaching infinity.
        /// </summary>
        /// <param name="lim">Value we are approaching in the limit.</param>
        /// <param name="var">Variable we are approaching in the limit.</param>
        /// <returns></returns>
        private StepHolder divideByHighestOrder(string lim, string var)
        {
            StepHolder sol = new StepHolder();
            string tempStr = null;
            CompoundPolyStr combParts = null;
            CompoundPolyStr combPartsDen = null;
            // A radical numerator is rationalized first. If the result is still indeterminate,
            // those steps are thrown away and the method returns without steps, as it does when
            // no divisor can be chosen below.
            if (cExprTxt.numerator.hasRadical)
            {
                sol.merge(rationalizeNumerator(lim, var, false));
                if (sol.indeterminateForm)
                {
                    sol = new StepHolder();
                }
            }
            else
            {
                int numOrder = 0;
                int denOrder = 0;
                CompoundExprStr curDenExpr = null;
                CompoundExprStr divideBy = null;
                // Orders come from the base of the first factor on each side. int.Parse throws on
                // text that is not an integer.
                numOrder = int.Parse(cExprTxt.numerator.getFactor(0).insideParen.get_order(var));
                denOrder = int.Parse(cExprTxt.denominator.getFactor(0).insideParen.get_order(var));
                combParts = new CompoundPolyStr(cExprTxt.numerator.getFactor(0).insideParen.str);
                combPartsDen = new CompoundPolyStr(cExprTxt.denominator.getFactor(0).insideParen.str);
                // A zero order while the front term contains var means var sits in the front term.
                // Order 1 is assumed, and that front term becomes the part whose terms are
                // divided.
                if (numOrder == 0 && cExprTxt.numerator.frontTerm.hasVariable(var))
                {
                    numOrder = 1;
                    combParts = new CompoundPolyStr(cExprTxt.numerator.frontTerm.str);
                }
                if (denOrder == 0 && cExprTxt.denominator.frontTerm.hasVariable(var))
                {
                    denOrder = 1;
                    combPartsDen = new CompoundPolyStr(cExprTxt.denominator.frontTerm.str);
                }
                // Both sides need a positive order. Otherwise no divisor is chosen and no steps
                // are returned.
                if (numOrder > 0 && denOrder > 0)
                {                    
                    //create dividing expr
                    if (numOrder > denOrder && numOrder != 1000)
                    {
                        curDenExpr = new CompoundExprStr(var + "^" + numOrder + "^");
                        tempStr = "(" + combParts.divideEachTerm(curDenExpr, false) + ")/(" + combPartsDen.divideEachTerm(curDenExpr, false) + ")";
                    }
                    else if (denOrder > numOrder && denOrder != 1000)
                    {
                        curDenExpr = new CompoundExprStr(var + "^" + denOrder + "^");
                        tempStr = "(" + combParts.divideEachTerm(curDenExpr, false) + ")/(" + combPartsDen.divideEachTerm(curDenExpr, false) + ")";
                    }
                    else if (numOrder == denOrder)
                    {
                        // With equal orders, both sides are divided by var to that shared power;
                        // for example, (2x^2+1)/(x^2-3) divides by x^2.
                        curDenExpr = new CompoundExprStr(var + "^" + denOrder + "^");
                        tempStr = "(" + combParts.divideEachTerm(curDenExpr, false) + ")/(" + combPartsDen.divideEachTerm(curDenExpr, false) + ")";
                    }
                    else
                    {
                        return sol;
                    }
                    sol.add(tempStr, "Divide each term in the expression by #" + curDenExpr.str + "#.");
                    //reduce the parts.
                    //get both combined comp factors                                        
                    divideBy = new CompoundExprStr(tempStr);
                    // While the numerator's terms are simplified, the denominator is carried as
                    // the suffix. The simplified numerator then becomes the prefix while the
                    // denominator's terms are simplified.
                    sol.startPoly = "(";
                    sol.endPoly = ")/" + divideBy.denominator.str;
                    StepHolder iter = new SimplePolyOper(divideBy.numerator.getFactor(0).insideParen.str, probInfo, false, false, true).simplifyEachTerm();
                    iter.CreateMoreSteps("Simplify each term in the numerator.");
                    sol.merge(iter);
                    if (sol.last != "")
                    {
                        divideBy = new CompoundExprStr(sol.last);
                    }
                    sol.endPoly = ")";
                    sol.startPoly = divideBy.numerator.str + "/(";
                    iter = new SimplePolyOper(divideBy.denominator.getFactor(0).insideParen.str, probInfo, false, false, true).simplifyEachTerm();
                    iter.CreateMoreSteps("Simplify each term in the denominator.");
                    sol.merge(iter);
                    sol.CreateMoreSteps("Simplify the expression.");
                    if (sol.last != "")
                    {
                        divideBy = new CompoundExprStr(sol.last);
                    }
                    sol.startPoly = "";
                    sol.endPoly = "";                   
                    // With each term divided, for example (1/x+1/x^3)/(1+1/x^2), the limit is
                    // taken as a polynomial expression.
                    sol.merge(new PolyOper(divideBy.str, probInfo).evaluateLimit(lim, var));                   
                }
            }
            return sol;
        }

        /// <summary>
        /// Checks for an indeterminate form, when infinity is the denominator, numerator, or both, as well as 
        /// if the numerator and denominator are both zero.
        /// </summary>
        /// <returns></returns>
        public StepHolder checkIndeterminate()
        {
            StepHolder sol = new StepHolder();
            // Infinity on both sides sets the flag and adds explanatory steps. Zero over zero, or
            // any text containing "Divis", sets the flag without adding a step.
            if (cExprTxt.numerator.hasInfinity && cExprTxt.denominator.hasInfinity)
            {
                sol.add(cExprTxt.str + " is an indeterminate form.", "This is an indeterminate form; infinity divided " +
                    "by infinity can approach any value and therefore cannot be defined.");
                sol.indeterminateForm = true;
                sol.add(cExprTxt.str + " is an indeterminate form.", "This is an indeterminate form; zero divided " +
                    "by zero can approach any value and therefore cannot be defined.");
            }
            else if (cExprTxt.numerator.isZero() && cExprTxt.denominator.isZero())
            {
                sol.indeterminateForm = true;
            }            
            else if(cExprTxt.str.IndexOf("Divis")>=0)
            {
                sol.indeterminateForm = true;
            }
            return sol;
        }

        /// <summary>
        /// If the numerator is zero, the entire expression is zero. This is written 
        /// as an exception because otherwise it would be divide by zero
        /// </summary>
        /// <returns></returns>
        public StepHolder checkZeroNumerator()
        {
            StepHolder sol = new StepHolder();
            string rep = null;
            if (cExprTxt.IsFraction)
            {
                // This applies only to a fraction with a zero numerator, no other terms, no trig
                // substitution variables and a nonzero denominator.
                if (cExprTxt.numerator.isZero() && cExprTxt.numberOfTerms == 0 && !cExprTxt.hasTrigSubVars()
                    && !cExprTxt.denominator.isZero())
                {
                    // The replacement keeps the operator in front: "*0" when the expression's
                    // operator is multiplication, "+0" otherwise.
                    if (cExprTxt.oper != "*")
                    {
                        rep = "+0";
                    }
                    else
                    {
                        rep = "*0";
                    }
                    sol.add(rep, "Any expression with zero in the numerator is zero.");
                    // cExprTxt becomes the zero, so later steps start from it.
                    cExprTxt = new CompoundExprStr(sol.last);
                }
            }
            return sol;
        }
        
        /// <summary>
        /// Used to retrieve the remainders if the expression is to be divided.
        /// </summary>
        /// <returns></returns>
        public StepHolder polyDivRemainder()
        {
            StepHolder sol = new StepHolder();
            // polyDiv's steps are merged under a heading message, and the last step is read as a
            // sum of terms.
            sol.merge(polyDiv(), "To calculate the remainder, first divide the polynomials.");            
            CompoundPolyStr polyLast = new CompoundPolyStr(sol.last);
            Collection<CompoundExprStr> termArr = polyLast.getExprAll();
            // Only the final term is checked. For example, x+1+3/(x-1) yields the remainder 3, and
            // a final term with no fraction gives a remainder of 0.
            if (termArr[polyLast.numberOfTerms - 1].hasFraction)
            {
                sol.add(termArr[polyLast.numberOfTerms-1].numerator.str,
                    "Since the last term in the resulting expression is a fraction, the numerator of the fraction is the remainder.");
            }
            else
            {
                sol.add("0", "Since the final term in the resulting expression is not a fraction, " +
                    "the remainder is #0#.");
            }                        
            return sol;
        }        
        #endregion
    }
    #endregion
}
