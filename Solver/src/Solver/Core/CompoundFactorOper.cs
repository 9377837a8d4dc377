/*
 * Builds worked-solution steps (StepHolder sequences) for an expression made of a front term times
 * parenthesized factors, covering factoring, expanding powers, binomial expansion, cleanup and
 * limits. The expression is held in _cFactTxt, and most methods reload it from the last step text
 * after they act, so the order of calls matters: each stage in factor() reads what the stage
 * before it left behind. Work on inner polynomials, radicals and factorials is handed to PolyOper,
 * SimplePolyOper, RadicalExprOper, FactorialOper and nested CompoundFactorOper instances. Text
 * placed in startPoly and endPoly before a merge or add frames the recorded steps, so that each
 * step can show the whole expression.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using Solver.BasicMath;
using Solver.Calculus;
using Solver.Input;
using Solver.Trigonometry;

namespace Solver.Core
{
    /// <summary>
    /// The lower-case public methods do the work, and each explicit IOperations member forwards to
    /// its matching lower-case method without changing anything.
    /// </summary>
    class CompoundFactorOper : IOperations
    {
        /// <summary>
        /// This is the expression currently being worked on. Many methods replace it with a new
        /// CompoundFactorStr parsed from retStep.last, so its value depends on which methods have
        /// already run on this instance.
        /// </summary>
        private CompoundFactorStr _cFactTxt;

        /// <summary>
        /// Passed on to nested CompoundFactorOper and SimplePolyOper instances. In expandFactor it
        /// wraps expansions in parentheses and blocks the multiplying-out of multi-term bases.
        /// </summary>
        bool _inFraction;
        /// <summary>
        /// Handed to every helper operation. expandFactor also reads pName.isCalculus and
        /// subject.userScreen from it to decide how far powers get expanded.
        /// </summary>
        ProblemInfo _probInfo;
        bool _forceDiffOfSquares;


        /// <summary>
        /// Parses initStr once into _cFactTxt; all later work uses that parsed form and not the raw
        /// string.
        /// </summary>
        public CompoundFactorOper(string initStr, ProblemInfo pInfo, bool inFraction = false)
        {
            _cFactTxt = new CompoundFactorStr(initStr);
            _inFraction = inFraction;
            _probInfo = pInfo;
            _forceDiffOfSquares = false;
        }

        /// <summary>
        /// Same as the other constructor, but the caller sets the flag. The nested factoring calls
        /// in this class always pass false here.
        /// </summary>
        public CompoundFactorOper(string initStr, ProblemInfo pInfo, bool inFraction, bool forceDiffOfSquares)
        {
            _cFactTxt = new CompoundFactorStr(initStr);
            _inFraction = inFraction;
            _probInfo = pInfo;
            _forceDiffOfSquares = forceDiffOfSquares;
        }



        /// <summary>
        /// Gives the whole current text to PolyOper as one polynomial instead of working factor by
        /// factor. Unlike most methods here, it leaves _cFactTxt unchanged.
        /// </summary>
        public StepHolder simplify()
        {
            PolyOper polyHandler = new PolyOper(_cFactTxt.str, _probInfo);
            return polyHandler.simplify(false);
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }



        /// <summary>
        /// The variable is not used. The steps from simplify are copied into a new holder, so the
        /// result is the same as an ordinary simplification.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(simplify());
            return stepHolder;
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }




        /// <summary>
        /// Walks the factors from left to right. Each factor left unchanged is appended to
        /// factorCombined, and the method stops at the first factor whose inside FactorInside
        /// changes. It then rebuilds the text around that factor (the front term, the earlier
        /// factors and the later factors), records the steps and returns, so at most one factor
        /// changes per call and factor() calls it again. If the expression is not factored one
        /// level, it falls back to whole-polynomial simplification followed by factoring.
        /// </summary>
        public StepHolder FactorInner()
        {
            StepHolder retStep = new StepHolder();
            string factorCombined = "";

            // Factors the inner of a factored expression
            // For example: (x^2+1)^2*(x^2+x+1)^1 to (x+1)^2*(x^3-1)^1


            if (_cFactTxt.isFactoredOneLevel)
            {
                // The front term without a bare coefficient of one. It becomes the prefix of every
                // rebuilt expression below.
                string frontMono = _cFactTxt.FrontTermNoOneStr.str;

                // With no factors the loop never runs and an empty holder is returned.
                if (_cFactTxt.FactorCount > 0)
                {
                    foreach (FactorStr factor in _cFactTxt.getFactors())
                    {
                        // A factor whose power is itself compound is never factored inside; it is
                        // only copied into factorCombined.
                        if (!factor.power.isCompound)
                        {
                            // This frame puts all text before the factor in front of the factoring
                            // steps and all text after it behind them, so each step shows the full
                            // expression.
                            retStep.startPoly = frontMono + factorCombined;
                            // getRemainingFactors(factor) supplies the text of the factors that
                            // follow the one being worked on.
                            retStep.endPoly = _cFactTxt.getRemainingFactors(factor);
                            // A power other than one is written back after the factor in the
                            // caret-delimited form ^power^ used throughout this class.
                            if (factor.power.isNotOne)
                            {
                                retStep.endPoly += "^" + factor.power.str + "^";
                            }

                            //now do the actual factoring
                            StepHolder factorTemp = FactorInside(factor, _cFactTxt.FrontTermNoOneStr);


                            // Fixing 2^3(-(5x^2+3))^2/(x^3+2)^2 to remove extra plus sign.  Should use some type of compound oper, but that will fix a lot of stuff, so try for now.
                            if (new ExprStr(factorTemp.last).oper == "-" && retStep.startPoly == "+")
                                retStep.startPoly = factorCombined;

                            // Only a FactorInside call that recorded steps leads to rebuilding and
                            // returning. Otherwise the factor is appended unchanged and the next
                            // factor is tried.
                            if (factorTemp.stepCount > 0)
                            {
                                //special check - since we are using poly oper to factor and it gets rid of the outermost
                                //parentheses, we need to combine the steps so that we remove the outermost parentheses ourselves
                                if (retStep.startPoly == "" & retStep.endPoly == "")
                                {
                                    // Runs only when the factor stands alone with no prefix and no
                                    // suffix. The single & evaluates both comparisons, and both
                                    // must be empty.
                                    factorTemp.merge((new CompoundPolyOper(factorTemp.last, _probInfo)).removeParen());
                                }


                                // A single-term result is a product whose coefficient may need
                                // moving out in front. A multi-term result is stitched back below
                                // only when more than one step was taken.
                                if (new PolyStr(factorTemp.last).numberOfTerms == 1)
                                {
                                    // factorString rebuilds the factored term with its original
                                    // power, unless that power text is exactly "+1".
                                    string factorString = factorTemp.last;
                                    //wrap this back up in parentheses ^ degree  -- if this is a one level factor then don't
                                    if (factor.power.str != "+1")
                                        factorString = factorString + "^" + factor.power.str + "^";
                                    //create a new cfactop so we can find the front term easily
                                    CompoundExprStr cExprTxt = new CompoundExprStr(factorString);
                                    // A non-fraction whose numerator factors are all single terms
                                    // only needs a plain PolyOper simplify. Otherwise a front term
                                    // other than one, in the numerator or the denominator, is
                                    // pulled out.
                                    if (cExprTxt.IsFraction == false & cExprTxt.numerator.allSingleTermFactors)
                                    {
                                        //we can simplify a little more now
                                        factorTemp.merge(new PolyOper(factorTemp.last, _probInfo).simplify(false));
                                    }
                                    else if (!cExprTxt.numerator.frontTerm.isOne || !cExprTxt.denominator.frontTerm.isOne)
                                    {
                                        //remove the extra set of parens to get the term that's getting factored out
                                        CompoundFactorStr compoundFTxt = new CompoundFactorStr(frontMono + factorCombined);
                                        // New frame: the original front term and the earlier
                                        // factors, then an opening parenthesis. The factored
                                        // expression goes inside, and the closing parenthesis,
                                        // power and remaining factors follow.
                                        retStep.startPoly = _cFactTxt.FrontTermNoOneStr.str + factorCombined + "(";
                                        retStep.endPoly = ")";
                                        if (factor.power.isNotOne)
                                            retStep.endPoly += "^" + factor.power.str + "^";
                                        // Remaining factors are taken from two sources: from the
                                        // prefix parsed as its own compound factor, and from the
                                        // whole expression.
                                        retStep.endPoly += compoundFTxt.getRemainingFactors(factor) + _cFactTxt.getRemainingFactors(factor);
                                        //put the factor back in the term
                                        string factorOut = "";
                                        // factorOut is the coefficient that goes to the front. It
                                        // is built from the prefix's front term (left out when it
                                        // is -1) and the front expression of the factored result,
                                        // in parentheses under the power when the power is not
                                        // one. For example, a prefix front term of 3, a factored
                                        // front expression of -1 and power one give the front term
                                        // text, then "*", then "-1".
                                        if (!compoundFTxt.frontTerm.isOne)
                                        {

                                            if (!compoundFTxt.frontTerm.isNegOne)
                                                factorOut = compoundFTxt.frontTerm.addplus();

                                            //check for (-1)
                                            if (cExprTxt.frontExpr.replaceFrontPlus() != "")
                                            {
                                                // When both a front coefficient and a factored front
                                                // expression are present, they are joined with an
                                                // explicit multiplication sign.
                                                if (factorOut != "") { factorOut += "*"; }


                                                // The opening parenthesis is needed so that the
                                                // power applies to the whole pulled-out coefficient
                                                // and not only to its last part.
                                                if (factor.power.isNotOne)
                                                    factorOut += "(";

                                                // A front expression equal to -1 is written
                                                // literally as "-1"; any other front expression is
                                                // cleaned and has its leading plus removed.
                                                if (cExprTxt.frontExpr.isNegOne())
                                                    factorOut += "-1";
                                                else
                                                    factorOut += (new ExprStr(cExprTxt.frontExpr.cleanFrontExpr())).replaceFrontPlus();

                                                //extra parens will be needed; like this (-1)*ln(3)
                                                if (factor.power.isNotOne)
                                                    factorOut = factorOut + ")^" + factor.power.str + "^";
                                            }
                                        }
                                        else if (factor.power.isNotOne)
                                            factorOut = "+(" + cExprTxt.frontExpr.addplus() + ")^" + factor.power.str + "^";
                                        else
                                            factorOut = cExprTxt.frontExpr.addplus();


                                        //format the final answer naturally
                                        if (factorOut != "")
                                        {
                                            // Turns a bare sign in front of a fraction bar ("+/"
                                            // or "-/") into a unit numerator ("+1/" or "-1/"), so
                                            // the coefficient has a numerator before a division.
                                            factorOut = factorOut.Replace("+/", "+1/");
                                            factorOut = factorOut.Replace("-/", "-1/");
                                        }


                                        // The factoring steps are recorded inside the frame set
                                        // above before the coefficient is moved out.
                                        retStep.merge(factorTemp);
                                        // A coefficient that is a product or a fraction keeps the
                                        // factored part in parentheses so the multiplication can
                                        // be shown. The prefix's front term decides the opening
                                        // text: "-(" for -1, or "+(" when its operator is not "*".
                                        if (factorOut.Contains("*") || new ExprStr(factorOut).IsFraction)
                                        {
                                            // The closing text carries the earlier factors, the
                                            // other factors of the factored numerator, and the
                                            // remaining factors of the whole expression.
                                            retStep.endPoly = ")" + factorCombined + cExprTxt.numerator.getRemainingFactors(0) + _cFactTxt.getRemainingFactors(factor);
                                            if (compoundFTxt.frontTerm.isNegOne)
                                                retStep.startPoly = "-(";
                                            else if (compoundFTxt.oper != "*")
                                                retStep.startPoly = "+(";
                                        }
                                        else if (compoundFTxt.frontTerm.isNegOne)
                                        {
                                            // With a front term of -1, a negative coefficient is
                                            // shown as an explicit multiplication by -1, while a
                                            // positive one simply takes a leading minus.
                                            if ((new MonomialStr(factorOut)).isNegative == true)
                                            {
                                                retStep.startPoly = "+(-1*";
                                                retStep.endPoly = ")" + factorCombined + cExprTxt.numerator.getRemainingFactors(0) + _cFactTxt.getRemainingFactors(factor);
                                            }
                                            else
                                            {
                                                retStep.startPoly = "-(";
                                                retStep.endPoly = ")" + factorCombined + cExprTxt.numerator.getRemainingFactors(0) + _cFactTxt.getRemainingFactors(factor);
                                            }
                                        }
                                        else
                                        {
                                            // In every other case the coefficient stands alone in
                                            // front, so there is no start text and the remaining
                                            // factors follow directly.
                                            retStep.endPoly = factorCombined + cExprTxt.numerator.getRemainingFactors(0);
                                            retStep.endPoly += _cFactTxt.getRemainingFactors(factor);
                                            retStep.startPoly = "";
                                        }


                                        // The explanation is picked from the first matching case
                                        // in this order: a product, a negative coefficient without
                                        // a -1 front term, -1 times -1, a -1 front term, and
                                        // otherwise plain parenthesis removal.
                                        string explanation;

                                        if (factorOut.Contains("*"))
                                            explanation = "Multiply the factored term #" + cExprTxt.numerator.frontTerm.str + "# by #" + _cFactTxt.frontTerm.str + "#.";
                                        else if ((new MonomialStr(factorOut)).isNegative && !_cFactTxt.frontTerm.isNegOne)
                                            explanation = "Move the #-1# to the front of the fraction.";
                                        else if ((new MonomialStr(factorOut)).isNegOne && _cFactTxt.frontTerm.isNegOne)
                                            explanation = "Multiply #-1# by the #-1# in front of the expression.";
                                        else if (_cFactTxt.frontTerm.isNegOne)
                                            explanation = "Multiply #" + factorOut + "# by the #-1# in front of the expression.";
                                        else
                                            explanation = "Remove the parentheses around the #" + factorOut + "#.";

                                        // factorOut is recorded inside the current frame and then
                                        // simplified on its own by PolyOper.
                                        retStep.add(factorOut, explanation);

                                        // After an opening parenthesis a leading "*" would leave
                                        // "(*", so it is trimmed before simplification.
                                        if (retStep.startPoly.EndsWith("(") && factorOut.StartsWith("*"))
                                            factorOut = factorOut.TrimStart('*');

                                        // The coefficient is simplified as a separate polynomial,
                                        // and the resulting steps are merged inside the same
                                        // frame.
                                        StepHolder retStep2 = new PolyOper(factorOut, _probInfo).simplify(false);
                                        // Inside a frame the coefficient must not carry its own
                                        // leading plus, so that plus is removed from the
                                        // simplified steps.
                                        if (retStep.startPoly != "")
                                            retStep2.replaceFrontPlus();
                                        retStep.merge(retStep2);
                                        ExprStr tempExpr = new ExprStr(retStep2.last);
                                        // If the simplified coefficient ends up negative, its sign
                                        // moves in front of the parenthesis as one more step, and
                                        // the explanation places the -1 at the front.
                                        if (tempExpr.oper == "-")
                                        {
                                            retStep.startPoly = tempExpr.oper + "(";
                                            retStep.add(tempExpr.removeFrontOper(), "Move the #-1# to the front of the fraction.");
                                        }
                                    }
                                    else
                                    {
                                        //put parentheses around everything after original term - don't put the 1^x back in
                                        retStep.startPoly = _cFactTxt.FrontTermNoOneStr.str + factorCombined;
                                        // This branch keeps the factored result inside parentheses
                                        // after the original prefix, without adding a coefficient
                                        // step.
                                        retStep.endPoly = _cFactTxt.getRemainingFactors(factor);
                                        // When a prefix exists, the leading operator of the
                                        // factored result is removed so that the prefix alone
                                        // supplies the join.
                                        if (retStep.startPoly != "")
                                            factorTemp.removeFrontOper();
                                        retStep.merge(factorTemp);
                                    }
                                }
                                else if (factorTemp.stepCount > 1)
                                {
                                    //if we didn't get factored all the way, add the step to factorcombined

                                    //so we get ((cosx+sinx)(cosx-sinx))^2
                                    retStep.startPoly = _cFactTxt.FrontTermNoOneStr.str + factorCombined;
                                    // A multi-term result keeps the partly factored text in place
                                    // between the prefix and the remaining factors.
                                    retStep.endPoly = _cFactTxt.getRemainingFactors(factor);
                                    // As in the single-term case, a non-empty prefix means the
                                    // factored steps lose their leading operator.
                                    if (retStep.startPoly != "")
                                        factorTemp.removeFrontOper();
                                    retStep.merge(factorTemp);


                                }

                                // Returns after the first factor that changed. factor() reloads
                                // _cFactTxt and calls FactorInner again for the next factor.
                                return retStep;
                            }
                            else
                                factorCombined += factor.str;
                        }
                        else
                            factorCombined += factor.str;
                    }

                    // Reached only when no factor produced steps. The frame is cleared and
                    // _cFactTxt is refreshed only if some text was recorded.
                    if (retStep.last != "")
                    {
                        retStep.startPoly = "";
                        retStep.endPoly = "";
                        _cFactTxt = new CompoundFactorStr(retStep.last);


                    }
                }
            }
            else
            {
                //ok, something didn't match up right.  straight polynomial oper
                // EXAMPLE -2x^2+k^2)
                retStep.startPoly = factorCombined;      //add this in with the end, so when we try again we don't get something like (k^2)(k^2-2x^2)
                // Fallback for text that is not factored one level: simplify it as one polynomial,
                // and if the result is not compound, try PolyOper.factor on it.
                StepHolder tempStep = new PolyOper(_cFactTxt.str, _probInfo).simplify(false);
                retStep.merge(tempStep);
                // Factoring is tried only on a non-compound simplified result. It is kept only if
                // the text changed and at least one step was recorded; the single & evaluates both
                // tests.
                if (!new PolyStr(tempStep.last).IsCompound)
                {
                    StepHolder tempStep2 = new PolyOper(tempStep.last, _probInfo).factor(false);
                    if ((tempStep2.last != tempStep.last) & (tempStep2.stepCount > 0))
                    {
                        //an example where this is used is ln(24-2x^2-2k^2)
                        retStep.merge(tempStep2);
                        factorCombined = tempStep2.last;

                        if (retStep.last != "")
                            _cFactTxt = new CompoundFactorStr(retStep.last);


                    }
                }

            }
            return retStep;
        }

        public StepHolder checkConvergent(string var, string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        /// <summary>
        /// Throws a plain Exception once the current call stack has more than n frames. factor()
        /// calls it first, which caps the depth of the recursion between factor, FactorInside and
        /// nested CompoundFactorOper instances. StackTrace(true) also collects file and line
        /// information for each frame.
        /// </summary>
        public void checkStackTrace(int n)
        {
            if (new System.Diagnostics.StackTrace(true).FrameCount > n)
                throw new Exception();
        }


        /// <summary>
        /// Runs a fixed sequence of stages: merge single-term factors, remove extra parentheses,
        /// combine equal factors, simplify radicals, expand powers with factoring formulas, then
        /// repeat FactorInner. It returns early whenever the text parses as a fraction, or when
        /// radical simplification marks the problem complete.
        /// </summary>
        public StepHolder factor()
        {
            StepHolder retStep = new StepHolder();
            int infinite = 0;

            // Limits the depth to 100 stack frames. Nested factor() calls made from FactorInside
            // come back through here.
            checkStackTrace(100);
            // Merging single factors can turn a term into a fraction, which is why the fraction
            // test comes right after it.
            retStep.merge(combineSingleFactors());
            if (new CompoundExprStr(_cFactTxt.str).IsFraction)
                return retStep;

            //remove extraneous factors
            retStep.merge(removeExtraParenOnce(false));

            // Combines only the first pair of equivalent factors it finds; a single call never
            // combines more than one pair.
            retStep.merge(combineSimilarFactors(_cFactTxt));

            // Radical steps are kept only when they change the text. After they are merged,
            // _cFactTxt is reloaded so the later stages see the new form.
            if (_cFactTxt.hasRadical)
            {
                StepHolder radStep = (new RadicalExprOper(_cFactTxt.str, _probInfo)).simplify();
                if (radStep.last != _cFactTxt.str)
                {
                    retStep.merge(radStep);
                    if (retStep.last != "")
                        _cFactTxt = new CompoundFactorStr(retStep.last);
                    if (new CompoundExprStr(_cFactTxt.str).IsFraction || retStep.problemComplete)
                        return retStep;
                }
            }

            // isFactoring true makes expandFactor leave a multi-term power unexpanded when its
            // base contains a non-constant variable, so a form that is already factored is not
            // multiplied out again.
            retStep.merge(expandExp(true));
            if (new CompoundExprStr(_cFactTxt.str).IsFraction)
                return retStep;

            //we still need to factor inside
            //check here to prevent infinite recursion, i.e. sin^2(x)(1-cos^2(x))
            do
            {
                // The single & in the loop condition always calls FactorInner, even on the last
                // pass. The counter starts at 0 and is raised before each call, so FactorInner
                // runs at most six times: on the pass where the counter reaches 6, its steps are
                // still merged before the loop stops.
                infinite++;
                if (new CompoundExprStr(_cFactTxt.str).IsFraction)
                    return retStep;

                // The text is reloaded before each FactorInner call, because FactorInner reads
                // _cFactTxt and not the holder.
                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);

            } while (retStep.merge(FactorInner()) & !(infinite > 5));
            //factor inside returns true if we factored out a step.

            return retStep;
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }



        /// <summary>
        /// Has two paths. When lim is the exact string "INFINITY" or "-INFINITY", the limit of each
        /// part is found and the resulting infinities are combined by counting signs. For any other
        /// lim, the variable is substituted and the result simplified.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {


            /// Evaluates a limit for a compound factor
        
            StepHolder retStep = new StepHolder();
            // problem collects the text of the limits found so far: first the front term's limit,
            // then each factor's limit in parentheses.
            string problem = "";
            StepHolder tempStep = null;
            CompoundFactorStr midCFact = null;

            // Keeps the original expression so the final summary can show it after _cFactTxt has
            // been replaced.
            midCFact = _cFactTxt;

            // The bitwise | evaluates both comparisons. Only these two exact strings select the
            // infinity path.
            if (lim == "INFINITY" | lim == "-INFINITY")
            {
                //evaluate the inside of fractions first - 1/x
           
                tempStep = new SimpleExprOper(_cFactTxt.frontTerm.str, _probInfo).evaluateLimit(lim, var);
                // If the front term's limit produced text, that text starts problem and the
                // factors follow as the closing frame. Otherwise the front term is copied as it
                // is.
                if (tempStep.last != "")
                {
                    problem = tempStep.last;
                    retStep.endPoly = _cFactTxt.getRemainingFactors(0);
                }
                else
                    problem += _cFactTxt.frontTerm.str;

                // Radical factors are evaluated by RadicalExprOper. Other non-special factors
                // either have a variable exponent, which is resolved only for a constant base, or
                // have their inside evaluated by PolyOper. Special factors add nothing to problem.
                foreach (FactorStr factor in _cFactTxt.getFactors())
                {
                    if (factor.isRadicalFactor())
                    {
                        tempStep = (new RadicalExprOper(factor.str, _probInfo, false, false, false)).evaluateLimit(lim, var);
                        if (tempStep.last != "")
                        {
                            retStep.merge(tempStep);
                            problem = problem + "(" + tempStep.last + ")";
                        }
                        else
                            problem += factor.str;
                    }
                    else if (!factor.isSpecialFactor())
                    {
                        // Only a base that is a single term with no variable is resolved here. A
                        // variable exponent on any other base adds nothing to problem.
                        if (factor.power.hasVariable(var))
                        {
                            //exponents are taken care of in simplifypower
                            //but we still need to evaluate the entire fraction if it could be (1/9x)^(x) or something similar.  Assume no parenthetical fractions here.
                            if (factor.insideParen.numberOfTerms == 1 && !factor.insideParen.hasVariable())
                            {
                                // For the base 1/9 these are 1 and 9. Since 1 < 9 and the base
                                // holds a fraction, the test below is true, so at INFINITY the
                                // factor becomes (+0), while at -INFINITY it becomes (+INFINITY).
                                double numInFract = factor.insideParen.getExpr(0).numerator.valu.numOnlyDbl();
                                double denomInFract = factor.insideParen.getExpr(0).denominator.valu.numOnlyDbl();
                                string finalExprText = null;
                                // A constant base with a smaller numerator than denominator,
                                // inside a fraction, such as 1/9, tends to 0 under a growing
                                // exponent. Any other constant base is treated as growing without
                                // bound unless its numerator is negative. At -INFINITY the
                                // exponent falls, so the two swap.
                                if ((numInFract < denomInFract & factor.insideParen.hasFraction) == (lim == "INFINITY"))
                                {
                                    problem += "(+0)";  // 2 - Approaching 0 as x aproaches INFINITY (-INFINITY for a base above 1) so the expr approaches 2^(0)
                                    finalExprText = "(+0)";
                                }
                                else
                                {
                                    // A negative numerator gives no single value under the growing
                                    // exponent. The method records that the limit does not exist,
                                    // sets indeterminateForm and returns at once.
                                    if (factor.insideParen.getExpr(0).numerator.isNegative)
                                    {
                                        retStep.add("Limit does not exist.", "Since the limit of #" + factor.insideParen.getExpr(0).str + "# does not approach any number as #" + var + "# approaches #" + lim + "#, the limit does not exist.");
                                        retStep.indeterminateForm = true;
                                        return retStep;
                                    }
                                    else
                                    {
                                        problem += "(+INFINITY)";
                                        finalExprText = "(+INFINITY)";
                                    }
                                }
                                // Records the running problem with an explanation naming the value
                                // the base approaches under the exponent.
                                if (problem != "")
                                    retStep.add(problem, "As #x# approaches #" + lim + "#, #" + factor.insideParen.str + "# approaches #" + finalExprText + "#.");
                            }
                        }
                        else
                        {
                            // With no variable in the exponent, the factor's inside is evaluated
                            // with PolyOper, framed by the problem so far and the factors that
                            // follow.
                            retStep.startPoly = problem + "(";
                            retStep.endPoly = ")" + _cFactTxt.getRemainingFactors(factor);
                            // An empty result from PolyOper means no limit step was recorded, so
                            // the inside is copied unchanged into problem.
                            tempStep = new PolyOper(factor.insideParen.str, _probInfo).evaluateLimit(lim, var);
                            if (tempStep.last != "")
                            {
                                // Adds a summary step that names the factor and its limit value
                                // after the detailed steps.
                                tempStep.CreateMoreSteps("The limit of #" + factor.str + "# as #" + var + "# approaches #" + lim + "# is #" + tempStep.last + "#.");
                                retStep.merge(tempStep);
                                problem = problem + "(" + tempStep.last + ")";
                            }
                            else
                                problem = problem + "(" + factor.insideParen.str + ")";
                        }

                    }
                }

                // The frame is cleared before the pass that resolves signs.
                retStep.startPoly = "";
                retStep.endPoly = "";
                // Second pass: problem is parsed again and rebuilt from its front term. Radical
                // and special factors are not carried into the rebuilt text.
                if (!retStep.indeterminateForm)
                {
                    // Parsing problem again lets its factors be inspected one by one for negative
                    // infinite bases.
                    _cFactTxt = new CompoundFactorStr(problem);
                    problem = _cFactTxt.frontTerm.str;
                    foreach (FactorStr factor in _cFactTxt.getFactors())
                    {
                        if (!factor.isRadicalFactor() && !factor.isSpecialFactor())
                        {
                            if (factor.insideParen.hasInfinity && factor.insideParen.getExpr(0).isNegative)
                            {
                                // Even exponent with a negative infinite base loses the sign, so
                                // "(INFINITY)" is written only when the power is even. double.Parse
                                // throws on a non-numeric exponent such as one that holds a
                                // variable.
                                if (factor.insideParen.getExpr(0).isNegative && ((double.Parse(factor.power.insideParen.getExpr(0).str) % 2) == 0))
                                    problem += "(INFINITY)";
                                else
                                    problem = problem + "(" + factor.insideParen.str + ")";

                            }
                            else
                                problem = problem + "(" + factor.insideParen.str + ")";

                        }
                    }

                    // The same explanation text is attached whatever the pass above changed.
                    if (problem != "")
                    {
                        retStep.add(problem, "#-INFINITY# raised to an even power is #INFINITY#.");
                        _cFactTxt = new CompoundFactorStr(problem);
                        // inf counts parts that tend to positive infinity and neginf those that
                        // tend to negative infinity. A negative infinite base counts as negative
                        // only under an odd power; under an even power it counts as positive.
                        int inf = 0;
                        int neginf = 0;

                        // The front term is counted first, by its sign alone, since it carries no
                        // power.
                        if (_cFactTxt.frontTerm.hasInfinity)
                        {
                            if (_cFactTxt.frontTerm.isNegative)
                                neginf++;
                            else
                                inf++;
                        }

                        // The power is read with double.Parse, which throws on non-numeric text.
                        foreach (FactorStr factor2 in _cFactTxt.getFactors())
                        {
                            if (factor2.insideParen.hasInfinity)
                            {
                                if ((factor2.insideParen.getExpr(0).isNegative) && ((double.Parse(factor2.power.insideParen.getExpr(0).str) % 2) != 0))
                                    neginf++;
                                else
                                    inf++;
                            }
                        }

                        retStep.endPoly = "";
                        retStep.startPoly = "";
                        // Worked cases: two negative infinities give neginf = 2, which is even, so
                        // the result is +INFINITY. One negative and one positive give neginf = 1,
                        // so the result is -INFINITY. With no infinite part at all, no final step
                        // is added.
                        if (((neginf % 2) == 0) && (neginf > 0 || inf > 0))
                            retStep.add("+INFINITY", "The product of #" + _cFactTxt.str + "# approaches #INFINITY#.");
                        else if (neginf > 0)
                            retStep.add("-INFINITY", "The product of #" + _cFactTxt.str + "# approaches #-INFINITY#.");
                        else if (inf == 1 && neginf == 0)
                            retStep.add("+INFINITY", "Remove the parentheses.");
                        else if (neginf == 1 && inf == 0)
                            retStep.add("-INFINITY", "Remove the parentheses.");
                    }

                    // The summary shows the original expression saved in midCFact, not the
                    // rewritten one.
                    retStep.CreateMoreSteps("The limit of #" + midCFact.str + "# as #" + var + "# approaches #" + lim + "# is #" + retStep.last + "#.");
                }
            }
            else
            {
                //maybe a substituion of x=0 or some such number.
                lim = lim.Replace("^+^", "").Replace("^-^", "");
                // Substitutes lim for every occurrence of var. If the text does not change, for
                // example because var does not occur, no steps are recorded and an empty holder is
                // returned.
                problem = _cFactTxt.Substitute(var, lim);
                CompoundFactorStr cfactTemp = new CompoundFactorStr(problem);
                if (problem != _cFactTxt.str)
                {
                    retStep.add(problem, "Replace all occurrences of #" + var + "# with the value being approached.");

                    StepHolder tempStep2 = new StepHolder();

                    // The simplified result is shown in parentheses and followed by a summary
                    // step.
                    tempStep2.startPoly = "(";
                    tempStep2.endPoly = ")";
                    tempStep2.merge(new PolyOper(problem, _probInfo).simplify(false));
                    tempStep2.CreateMoreSteps("Simplify the result.");


                    retStep.merge(tempStep2);

                }
            }
            return retStep;
        }


        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }

        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return new StepHolder();
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        /// <summary>
        /// Picks a strategy by the factor's shape. Radical factors go to RadicalExprOper.simplify.
        /// Factors whose inside contains parentheses either get compound factoring or
        /// PolyOper.factor. All other non-fraction factors are factored as a radical, as a
        /// compound, or by SimplePolyOper after sub-expressions are swapped out.
        /// </summary>
        private StepHolder FactorInside(FactorStr factor, MonomialStr frontTerm)
        {
            /// Looking at a factor to determine how or if we can factor the inside
            ///  i.e.  (x^2+1)^2 should be factored
            /// or x^2+x+1 with a front term of x should factor to  x(x+1)^2
            /// or 3x^2(1-1/(9x^2))  should first multiple inside the parens to 1-1/9x^2  , then get fully factored

            StepHolder retStep = new StepHolder();


            if (factor.isRadicalFactor())
            {
                //  doing this as a PolyOper leads to some ulgy outcomes because the PolyStr doesn't catch onto all the radical stuff we need


                StepHolder tempStep = (new RadicalExprOper(factor.str, _probInfo)).simplify();
                // The single & evaluates both tests. The radical result is kept only if its text
                // differs and it recorded steps.
                if (tempStep.last != factor.str & tempStep.stepCount > 0)
                {
                    retStep.merge(tempStep);
                    factor = new FactorStr(tempStep.last);
                }

            }

            else if (factor.insideParen.parenDepth > 0)
            {

                //Lets look and see if there are two factors for a single term like (x+1)^2
                CompoundFactorStr cInsideFTxt = new CompoundFactorStr(factor.insideParen.str);
                // A single term with a variable, not a fraction, whose inside holds several
                // factors or a multi-term factor is factored recursively by a fresh
                // CompoundFactorOper, and the method returns right away.
                if (factor.insideParen.numberOfTerms == 1 & factor.insideParen.hasVariable() && !factor.insideParen.getExpr(0).IsFraction)
                {
                    if (cInsideFTxt.FactorCount > 1 || cInsideFTxt.getFactor(0).insideParen.numberOfTerms > 1)
                    {
                        StepHolder cTemp = new CompoundFactorOper(factor.insideParen.str, _probInfo, _inFraction, false).factor();
                        retStep.merge(cTemp);
                        return retStep;
                    }
                }



                // Since & binds tighter than |, this reads: more than two terms, or exactly two
                // terms where the second is not joined by "*".
                if (factor.insideParen.numberOfTerms > 2 | factor.insideParen.numberOfTerms == 2 & factor.insideParen.getExpr(1).oper != "*")
                {
                    StepHolder pTemp = new PolyOper(factor.insideParen.str, _probInfo).factor(false);
                    // An empty result means PolyOper found no factoring. The inside is simplified
                    // instead, under the factor's own parentheses and power.
                    if (pTemp.last == "")
                    {
                        //we can't factor this for some reason - maybe it's i^3 + x^3  -- put parentheses back to look at other possible factors


                        retStep.startPoly = factor.getOpenParenType();
                        retStep.endPoly = factor.getCloseParenType() + "^" + factor.power.str + "^";

                        retStep.merge(new PolyOper(factor.insideParen.str, _probInfo).simplify(false));
                    }
                    else
                    {
                        // A successful factoring is recorded inside the factor's original
                        // parenthesis type, followed by its power.
                        retStep.startPoly = factor.getOpenParenType();
                        retStep.endPoly = factor.getCloseParenType() + "^" + factor.power.str + "^";
                        retStep.merge(pTemp);
                    }
                }
            }
            else
            {

                // Reached when the factor's inside has no nested parentheses. A fraction factor
                // records no steps.
                StepHolder tStep = new StepHolder();

                CompoundExprStr midCompoundFTxt = new CompoundExprStr(factor.str);

                if (midCompoundFTxt.IsFraction == false)
                {
                    // A single radical term is factored by RadicalExprOper and kept inside the
                    // factor's own parentheses.
                    if (new FactorStr(factor.insideParen.str).isRadicalFactor() & factor.insideParen.numberOfTerms == 1)
                    {
                        //if there's a single radical factor, let's factor it, but put parens around it
                        tStep.startPoly = factor.getOpenParenType();
                        tStep.endPoly = factor.getCloseParenType();
                        tStep.merge(new RadicalExprOper(factor.insideParen.str, _probInfo, false, false ,false).factor());
                    }
                    else if (factor.insideParen.IsCompound)
                    {
                        //compound, let's go back and factor this
                        tStep.startPoly = factor.getOpenParenType();
                        tStep.endPoly = factor.getCloseParenType();
                        // A compound inside is factored recursively with this instance's
                        // _inFraction setting.
                        tStep.merge(new CompoundFactorOper(factor.insideParen.str, _probInfo, _inFraction, false).factor());
                    }
                    else
                    {

                        // replaceOutExpr swaps sub-expressions out for placeholders so that
                        // SimplePolyOper sees a plain polynomial. The loop further down puts each
                        // used placeholder back with its value.
                        StepReplacer replacer = new StepReplacer();
                        string status = replacer.replaceOutExpr(new PolyStr(factor.insideParen.str));

                        StepHolder tStep2 = new StepHolder();
                        // Factoring is tried only when the inside has no fraction. The constructor
                        // flags are positional, and only the last one is true here.
                        if (!factor.insideParen.hasFraction)
                        {

                            tStep2 = (new SimplePolyOper(status, _probInfo, false, 
                                                                false, false, false, false, false, false, false, 
                                                                false, false, false, true)
                                                            {FactorCloseParenType = factor.getCloseParenType(), FactorOpenParenType = factor.getOpenParenType() }).factor();
                        }

                        // The factoring counts only if its last text is not empty and differs from
                        // the replaced-out input.
                        if (tStep2.last != status && tStep2.last != "")
                        {


                            // A power other than one keeps both parentheses and the power. A
                            // multi-term result under power one keeps only the parentheses. A
                            // single-term result under power one gets no frame.
                            if (factor.power.isNotOne)
                            {
                                tStep.startPoly = factor.getOpenParenType();
                                tStep.endPoly = factor.getCloseParenType() + "^" + factor.power.str + "^";
                            }
                            else if (tStep2.toPolyStr().numberOfTerms > 1)
                            {
                                tStep.startPoly = factor.getOpenParenType();
                                tStep.endPoly = factor.getCloseParenType();
                            }
                            tStep.merge(tStep2);
                            // Each placeholder recorded by the replacer is swapped back into every
                            // step, so the steps show the original sub-expressions.
                            foreach (string n in replacer.used)
                                tStep.replaceVarWithValue(n, replacer.get_val(n));
                        }
                        else
                        {
                            // An inside with a fraction that could not be factored is simplified
                            // instead, inside its parentheses.
                            if (factor.insideParen.hasFraction)
                            {
                                SimplePolyOper simplePolyOper = new SimplePolyOper(status, _probInfo, _inFraction, false, false, 
                                                                                false, false, false, false, false, 
                                                                                false, false, false, false);
                                tStep.startPoly = factor.getOpenParenType();
                                tStep.endPoly = factor.getCloseParenType();
                                tStep.merge(simplePolyOper.simplify());
                            }

                        }
                    }

                    // tStep is merged only for non-fraction factors; a fraction factor leaves
                    // retStep empty.
                    retStep.merge(tStep);
                }

            }

            return retStep;
        }


        /// <summary>
        /// Runs the same loop as expandExp, but with simpleOnly true, so only single-term factors
        /// that carry an exponent get expanded.
        /// </summary>
        public StepHolder simpleExpandExp(bool isFactoring)
        {
            // The counter is raised before each call and the loop breaks when it reaches 11, so
            // expandExpOnce runs at most ten times. Each pass first reloads _cFactTxt from the
            // last step.
            StepHolder retStep = new StepHolder();
            int infinite = 0;
            do
            {
                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);

                //stop infinite loop
                infinite++;
                if (infinite > 10)
                {
                     // there are sometimes bugs where we stumble into an infinite loop but actually got a little bit done
                     // this will keep the loop from continuing, but we should do more research into fixing the bug instead of
                     // simply having this catch - hack - until then

                     // The loop ends here after ten passes, and the steps gathered so far are
                     // returned as a partial StepHolder.
                     break;
                }
            } while (retStep.merge(expandExpOnce(isFactoring, true)));
            return retStep;
        }

        /// <summary>
        /// Repeats expandExpOnce with simpleOnly false while merge returns true, up to ten calls.
        /// The text is reloaded from the last step before each call, because expandExpOnce reads
        /// _cFactTxt.
        /// </summary>
        public StepHolder expandExp(bool isFactoring)
        {
            /// Takes a term like (cosx+sinx)  and expands to cos^2x + 2sinxcosx + sin^2x

            StepHolder retStep = new StepHolder();
            // Counts the passes; the break below is reached on the pass after the tenth call.
            int infinite = 0;
            do
            {
                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);

                //stop infinite loop
                infinite++;
                if (infinite > 10)
                {
                     // there are sometimes bugs where we stumble into an infinite loop but actually got a little bit done
                     // this will keep the loop from continuing, but we should do more research into fixing the bug instead of
                     // simply having this catch - hack - until then

                     // The loop stops here once eleven passes have run without expandExpOnce
                     // reporting no change, and the steps gathered in retStep are returned.
                     break;
                }
            } while (retStep.merge(expandExpOnce(isFactoring, false)));
            return retStep;
        }

        // simpleOnly -  take out multiply out trig

        /// <summary>
        /// Takes a term like (cosx+sinx)^2  and expands to cos^2x + 2sinxcosx + sin^2x
        /// </summary>
        /// <param name="isFactoring">Determines if we should use perfect squares and other factoring formulas</param>
        /// <type name="Trig">cos^2x + 2sinxcosx + sin^2x</type>
        /// <type name="Other">x^2+4x+4</type>
        /// <returns>The expanded statement</returns>
        public StepHolder expandExpOnce(bool isFactoring, bool simpleOnly)
        { 
            // Expands factors one after another within a single pass. factorCombined grows with
            // each processed factor so that later expansions are framed by what came before.
            StepHolder retStep = new StepHolder();

            // Holds the steps from expandFactor for the factor currently being processed.
            StepHolder explantion = new StepHolder();
            string factorCombined = "";
            string factorEnd = "";
            // The prefix comes from the front term: -1 gives "-(", a front term joined by "*"
            // gives "*(", the term and "*", and any other non-one term gives "+(", the term and
            // "*". Each prefix is closed by the ")" kept in factorEnd.
            if (!_cFactTxt.frontTerm.isOne)
            {
                if (_cFactTxt.frontTerm.isNegOne)
                {
                    factorCombined = "-(";
                    factorEnd += ")";
                }
                else if (_cFactTxt.oper == "*")
                {
                    factorCombined = "*(" + _cFactTxt.frontTerm.removeFrontOper() + "*";
                    factorEnd += ")";
                }
                else
                {
                    factorCombined = "+(" + _cFactTxt.frontTerm.str + "*";
                    factorEnd += ")";
                }
            }
            else
            {
                // A front term of one adds only its non-one text, such as a sign, and needs no
                // closing parenthesis.
                factorCombined = _cFactTxt.FrontTermNoOneStr.str;
            }

            // "-*" would leave a minus with nothing to apply to, so it becomes "-1*".
            factorCombined = factorCombined.Replace("-*", "-1*");
            // Factors whose inside contains a logarithm are passed over and get no expansion step.
            foreach (FactorStr factor in _cFactTxt.getFactors())
            {
                if (!factor.insideParen.hasLog)
                {
                    retStep.startPoly = factorCombined;
                    retStep.endPoly = _cFactTxt.getRemainingFactors(factor) + factorEnd;

                    // With & binding tighter than |, this reads: (has an exponent and one inside
                    // term) or not simpleOnly. In simple mode only single-term powers expand;
                    // otherwise every factor is tried.
                    if (factor.hasExponent() & factor.insideParen.numberOfTerms == 1 | !simpleOnly)
                    {
                        explantion = expandFactor(factor, isFactoring, true);


                        //if we factored it, replace it
                        if (explantion.last != "")
                        {
                            // A multi-term expansion next to ")" or "*" before it, or "(" after
                            // it, gets its own parentheses so the product stays correct.
                            if (explantion.toPolyStr().numberOfTerms > 1 & (retStep.startPoly.EndsWith(")") | retStep.startPoly.EndsWith("*") | retStep.endPoly.StartsWith("(")))
                            {
                                retStep.endPoly = ")" + retStep.endPoly;  //when expanding a trig term with a term already there
                                retStep.startPoly += "(";                 //for example 1 + - (2cosx * (sinx+cosx)^2)
                            }
                            else if (!(retStep.startPoly == "+" & retStep.endPoly == ""))
                            {
                                // Unless the expansion is the only thing after a bare "+",
                                // parentheses are added when no parentheses appear anywhere. When
                                // parentheses exist and a prefix is present, a "*" join is used
                                // instead.
                                if (!(explantion.toPolyStr().hasParen | new PolyStr(retStep.startPoly).hasParen | new PolyStr(retStep.endPoly).hasParen))
                                {
                                    retStep.endPoly = ")" + retStep.endPoly;
                                    retStep.startPoly += "(";
                                }
                                else if (explantion.last != "" & factorCombined != "")
                                    retStep.startPoly += "*";

                            }

                            // A fraction result followed by more factors needs an explicit "*"
                            // before them.
                            if (retStep.endPoly != "" & new ExprStr(explantion.last).IsFraction)
                                retStep.endPoly = "*" + retStep.endPoly;

                            //clean up
                            retStep.startPoly = retStep.startPoly.Replace("**", "*");
                            retStep.startPoly = retStep.startPoly.Replace("+*", "+");
                            retStep.startPoly = retStep.startPoly.Replace("-*", "-");
                            retStep.startPoly = retStep.startPoly.Replace("(*", "(");
                            retStep.endPoly = retStep.endPoly.Replace("*)", ")");

                            retStep.merge(explantion);
                            // The expansion joins factorCombined in parentheses unless it already
                            // starts with one, so the next factor's frame includes it.
                            if (!explantion.last.StartsWith("("))
                                factorCombined = factorCombined + "(" + explantion.last + ")";
                            else
                                factorCombined = factorCombined + explantion.last;
                        }
                        else
                            //otherwise just add it back to where it was before
                            factorCombined += factor.str;
                    }
                    else
                    {
                        //if it's not something we want to simplify deeper, then just put it back as it was
                        factorCombined += factor.str;
                    }
                }
            }
            // If anything was recorded, the expanded text becomes the new _cFactTxt for the next
            // pass of the calling loop.
            if (retStep.last != "")
            {
                _cFactTxt = new CompoundFactorStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Shorthand that always expands every factor (simpleOnly false).
        /// </summary>
        public StepHolder expandExpOnce(bool isFactoring)
        {
            return expandExpOnce(isFactoring, false);
        }


        /// <summary>
        /// Branches on the power. A power of zero gives (+1), and a power of one records nothing.
        /// Otherwise, single-term and multi-term bases follow separate paths. Any text left in
        /// midStr is added as a final step at the end.
        /// </summary>
        public StepHolder expandFactor(FactorStr fact, bool isFactoring, bool forceIt)
        {
            /// Takes a factor and expands it to the polynomial it represents 
            ///  i.e. (x+4)^2 to x^2+4x+4   but  (1/x)^2 would just go to 1/x^2
            /// This will also take sqrt(25) or (1-sinx^2) and change them into numbers or pythag trig

            StepHolder retStep = new StepHolder();

            string midStr = "";
            string explanation = "";


            // A zero power replaces the factor with (+1) whatever the base is.
            if (fact.power.isZero)
            {
                retStep.add("(+1)", "Anything raised to the #0th# power is #1#.");
            }
            else if (fact.power.isNotOne)
            {
                PolyStr intemp = fact.insideParen;
                if (intemp.numberOfTerms == 1)
                {
                    // A non-negative single term, or any single term with a fractional power, is
                    // handed to ExprOper.expandExpToExpr, with forceIt passed through.
                    if (!intemp.getExpr(0).isNegative || fact.power.insideParen.hasFraction)
                    {
                        if (_inFraction)
                        {
                            retStep.startPoly = "(";
                            retStep.endPoly = ")";
                        }

                        //(x^2+2)^2  or (x^2+2)^x    we'll want to try to do the work here
                        StepHolder tStep = (new ExprOper(intemp.str, _probInfo)).expandExpToExpr(fact.power, forceIt);
                        if (tStep.last != "")
                        {
                            CompoundFactorStr ftemp = new CompoundFactorStr(tStep.last);
                        }

                        retStep.merge(tStep);
                    }
                    else
                    {
                        // A negative single term under a plain numeric power is written out and
                        // multiplied. For example, (-x)^3 with round parentheses becomes
                        // (-x)(-x)(-x) before PolyOper simplifies it.
                        if (!fact.power.insideParen.IsCompound & !fact.hasFracExp() && !fact.power.insideParen.hasVariable() )
                        {
                            // float.Parse throws on non-numeric text; the checks above ensure the
                            // power text is a plain number.
                            float temp = float.Parse(fact.power.insideParen.str);
                            if (_inFraction)
                            {
                                retStep.startPoly = "(";
                                retStep.endPoly = ")";
                            }
                            explanation = getExpandExpl(fact);
                            // A decimal power cannot be written out as repeated factors, so a
                            // non-numeric base keeps the decimal exponent inside the factor's
                            // parentheses.
                            if (fact.power.hasDecimal())
                            {
                                if (!fact.insideParen.isJustNumber)
                                    midStr = midStr + fact.getOpenParenType() + fact.insideParen.str + "^" + temp + "^" + fact.getCloseParenType();
                            }
                            else
                            {
                                //expand the terms inside the parens by multiplying
                                for (int i = 1; i <= System.Convert.ToInt32(temp); i++)
                                {
                                    midStr = midStr + fact.getOpenParenType() + fact.insideParen.str + fact.getCloseParenType();
                                }
                            }

                            retStep.add(midStr, explanation);

                            //simplify to make bigger sets simple
                            StepHolder tStep = new StepHolder();
                            tStep.merge((new PolyOper(midStr, _probInfo)).simplify(false));
                            tStep.CreateMoreSteps("Multiply to simplify the expression #" + midStr + "#.");

                            retStep.merge(tStep);
                            // Returns here so that the shared midStr step at the end is not added
                            // a second time.
                            return retStep;
                        }
                    }
                }
                else
                {
                    //this would be something like (x+2)^2
                    if (fact.power.insideParen.hasDecimal())
                    {
                        ///this is (x+2)^(2.24)  or (x+2)^(2/7)

                        if (intemp.hasFraction | intemp.hasVariable() | intemp.IsCompound)
                        {
                            //we don't want to change some fractions to decimals, like (5/3)^(2.3)
                            //we want to distribute the power to the right things in the fraction without expanding the fraction.
                            ExprStr expr = new ExprStr(fact.insideParen.str);
                            // The power is applied to the numerator and, when present, to the
                            // denominator separately. For example, (5/3)^(2.3) becomes
                            // (5)^power^/(3)^power^, which keeps the fraction from turning into a
                            // decimal.
                            midStr = "(" + expr.numerator.str + ")^" + fact.power.str + "^";
                            if (intemp.hasFraction)
                                midStr = midStr + "/(" + expr.denominator.str + ")^" + fact.power.str + "^";
                            if (midStr != fact.str)
                            {
                                retStep.add(midStr, "Expand the exponent to both the numerator and the denominator.");
                                retStep.merge(new PolyOper(midStr, _probInfo).simplify(false));
                            }
                            return retStep;
                        }

                        explanation = "Expand the exponent to the term inside the parentheses.";
                        // A purely numeric base is computed directly with Math.Pow, which parses
                        // both the base text and the power text.
                        midStr = Convert.ToString(Math.Pow((double.Parse(fact.insideParen.str)), (float.Parse(fact.power.str))));


                    }
                    else if (!fact.power.insideParen.IsCompound & !fact.power.insideParen.hasFraction & !fact.power.insideParen.hasVariable())
                    {
                        // For an integer-like power, the inside is first simplified under its
                        // original parentheses and power, and fact is rebuilt from that result.
                        float temp = float.Parse(fact.power.insideParen.str);
                        StepHolder tempStep = new PolyOper(fact.insideParen.str, _probInfo).simplify(false);
                        retStep.startPoly = fact.getOpenParenType();
                        retStep.endPoly = fact.getCloseParenType() + "^" + fact.power.str + "^";
                        retStep.merge(tempStep);
                        retStep.startPoly = "";
                        retStep.endPoly = "";
                        if (retStep.last != "")
                            fact = new FactorStr(retStep.last);

                        // The power is multiplied out only for a multi-term inside, outside a
                        // fraction, and, while factoring, only when the base has no non-constant
                        // variable.
                        if (fact.insideParen.numberOfTerms > 1 && !_inFraction && (!isFactoring || !fact.hasVariableNoConst))
                        {                            
                            //just add on the out of order - (cosx-sinx)^3
                            //explain it
                            explanation = getExpandExpl(fact);
                            // Worked case: (cosx-sinx)^3 on a Derivative screen in a calculus
                            // problem has temp = 3, which is at most 5, but fails the screen test,
                            // so expanded stays false. Because the problem is calculus,
                            // binomialTheorem is skipped too and the power stays unexpanded.
                            bool expanded = false;

                            if (temp <= 5.0 || (fact.insideParen.numberOfTerms > 2 && !_probInfo.pName.isCalculus))
                            {

                                // Powers up to 2 are always expanded by repeated multiplication.
                                // Powers from 3 to 5 are expanded that way only when the subject
                                // screen is a Definition screen or neither a Derivative nor an
                                // Integral screen. Higher powers of a sum of more than two terms
                                // are multiplied out outside calculus problems. Other higher
                                // powers, or the excluded screens, fall through to the binomial
                                // theorem, and only outside calculus problems.
                                if (temp <= 2.0 || temp > 5.0 || (_probInfo.subject != null && (_probInfo.subject.userScreen.Contains("Definition") || (!_probInfo.subject.userScreen.Contains("Derivative") && !_probInfo.subject.userScreen.Contains("Integral")))))
                                {
                                    //expand the terms inside the parens by multiplying
                                    for (int i = 1; i <= System.Convert.ToInt32(temp); i++)
                                    {
                                        // Repeats the factor's inside the rounded power number of
                                        // times, each copy in the factor's own parenthesis type,
                                        // for PolyOper to multiply out.
                                        midStr = midStr + fact.getOpenParenType() + fact.insideParen.str + fact.getCloseParenType();
                                    }
                                    expanded = true;
                                }
                            }
                            // binomialTheorem records its own steps, so the frame is cleared
                            // first.
                            if (!expanded && !_probInfo.pName.isCalculus)
                            {
                                retStep.startPoly = "";
                                retStep.endPoly = "";
                                retStep.merge(binomialTheorem(fact, false));
                            }
                        }

                    }
                }
            }
            // The written-out or computed form becomes the final step, with the explanation chosen
            // above.
            if (midStr != "")
                retStep.add(midStr, explanation);

            return retStep;
        }

        /// <summary>
        /// Picks an explanation by the numeric power, checking in order: 2, 3, a decimal power,
        /// zero, and otherwise a general message. For a power of 4 the general text names 4 twice.
        /// float.Parse needs numeric power text.
        /// </summary>
        public string getExpandExpl(FactorStr fact)
        {
            string retstr = null;
            float temp = float.Parse(fact.power.insideParen.str);
            if (temp == 2.0)
            {
                retstr = "Squaring an expression is the same as multiplying the expression by itself #" + temp + "# times.";
            }
            else if (temp == 3.0)
            {
                retstr = "Cubing an expression is the same as multiplying the expression by itself #" + temp + "# times.";
            }
            else if (fact.power.hasDecimal())
            {
                retstr = "Raising the expression to the #" + temp + "#th power.";
            }
            else if (fact.power.isZero)
            {
                retstr = "Any expression raised to the #0#th power is #1#.";
            }
            else
            {
                retstr = "Raising an expression to the #" + temp + "#th power is the same as multiplying the expression by itself #" + temp + "# times.";
            }
            return retstr;
        }

        /// <summary>
        /// Distributes power over the front term and every factor. The front term goes through
        /// SimpleExprOper.expandExp and each factor goes through the method that fits its kind.
        /// midStr collects the parts already expanded and serves as the prefix, so each step shows
        /// those parts, then the factor being worked on, then the rest still raised to the power.
        /// </summary>
        public StepHolder expandExpToFactor(PowStr power)
        {
            /// Used in SimpleFactOper in the case of something like (sinx(cos^3u))^2
            ///     in this case, _cFactTxt = "sinx(cos^3u)" and the power = 2
            StepHolder retStep = new StepHolder();




            StepHolder explanation = new StepHolder();
            string midStr = "";

            if (!_cFactTxt.frontTerm.isOne)
            {
                // While the front term is being expanded, all factors stay behind it as the
                // closing text.
                retStep.endPoly = _cFactTxt.getRemainingFactors(0);
                explanation = (new SimpleExprOper(_cFactTxt.frontTerm.str, _probInfo, false, false, false, false)).expandExp(power.insideParen.str);
                if (explanation.last != "")
                {
                    retStep.merge(explanation);
                    midStr = explanation.last;
                }
                else
                    midStr = _cFactTxt.frontTerm.str;
            }

            // For each factor, the factors not yet expanded sit after it and are still raised to
            // the power.
            foreach (FactorStr fact in _cFactTxt.getFactors())
            {
                retStep.startPoly = midStr;
                string remainingFacts = _cFactTxt.getRemainingFactors(fact);
                if (remainingFacts != "")
                {


                    CompoundFactorStr tempFact = new CompoundFactorStr(remainingFacts);
                    // The remaining factors need parentheses under the shared power if they
                    // contain trig, log or radical factors, more than one factor, or one factor
                    // with its own power. Otherwise "^power^" is appended directly.
                    if (tempFact.hasTrigFactor() | tempFact.hasLogFactor() | tempFact.hasRadicalFactor() | tempFact.FactorCount > 1)
                    {
                        retStep.endPoly = "(" + remainingFacts + ")^" + power.str + "^";
                    }
                    else if (tempFact.FactorCount == 1 & tempFact.getFactor(0).power.isNotOne)
                    {
                        retStep.endPoly = "(" + remainingFacts + ")^" + power.str + "^";
                    }
                    else
                    {
                        retStep.endPoly = remainingFacts + "^" + power.str + "^";
                    }
                }
                else
                {
                    retStep.endPoly = "";
                }

                // Radical factors become fractional exponents, special factors are raised through
                // placeholders, and plain factors have their exponents multiplied.
                if (fact.isRadicalFactor())
                {
                    explanation = expandToRootFactor(fact, power);
                }
                else if (fact.isSpecialFactor())
                {
                    explanation = expandToSpecialFactor(fact, power);
                }
                else
                {
                    explanation = expandExpToFactor(fact, power);
                }
                // Each newly expanded factor is placed in its own parentheses between the prefix
                // and the rest.
                retStep.startPoly += "(";
                retStep.endPoly = ")" + retStep.endPoly;
                retStep.merge(explanation);
                midStr = midStr + explanation.last;
            }
            // Adds a summary step that names the power and the expression it was spread over.
            retStep.CreateMoreSteps("Expand the exponent of #" + power.str + "# to each factor in the expression #" + _cFactTxt.str + "#."); ;


            return retStep;
        }


        /// <summary>
        /// Builds row lineNum of Pascal's triangle by calling combination for each entry and
        /// removing "+" from each value. The entries are joined with "-" as a separator, not a
        /// sign, so row 3 reads 1-3-3-1. PascalsTriangle splits the row on that character.
        /// </summary>
        public string PrintPascalLine(int lineNum)
        {
            /// Returns a line of Pascal's triangle

            string retStr = "";
            for (int i = 0; i <= lineNum; i++)
            {
                retStr = retStr + combination(lineNum, i).last.Replace("+", "") + "-";
            }
            return retStr.TrimEnd('-');
        }


        /// <summary>
        /// Expands (a+b)^n using row n of the triangle. It first removes extra parentheses and
        /// tries to factor the inside. A negative n falls back to simplify. Terms with radicals are
        /// replaced by their decimal forms before the expansion is built.
        /// </summary>
        public StepHolder PascalsTriangle(FactorStr fact)
        {
            ///  (x+1)^9   uses 9th line of pascal's triangle
            ProbStep explanation;
            StepHolder retStep = new StepHolder();
            StepHolder tempStep = new StepHolder();

            // A separate instance strips extra parentheses from the factor, so this instance's
            // _cFactTxt is not affected.
            tempStep.merge((new CompoundFactorOper(fact.str, _probInfo, false)).removeExtraParen());
            if (tempStep.last != "")
                fact = new FactorStr(tempStep.last);


            tempStep = new PolyOper(fact.insideParen.str, _probInfo).factor(false);
            if (tempStep.last != "")
            {
                retStep.startPoly = "(";
                retStep.endPoly = ")^" + fact.power.str + "^";
                retStep.merge(tempStep);
                string fCoef = new CompoundFactorStr(tempStep.last).frontTerm.str;
                fact = new FactorStr("(" + new FactorStr(tempStep.last).insideParen.str + ")^" + fact.power.str + "^");
            }

            //means not linear  , i.e. (x+1)^(-3)
            int pow = int.Parse(fact.power.insideParen.str);
            if (pow < 0)
            {
                retStep.merge(simplify());
                return retStep;
            }

            // The first two terms of the inside are taken as a and b.
            ExprStr factExpr1 = fact.insideParen.getExpr(0);
            ExprStr factExpr2 = fact.insideParen.getExpr(1);
            if (factExpr1.hasRadical)
            {
                factExpr1 = new ExprStr(factExpr1.toDecimalStr());
            }

            if (factExpr2.hasRadical)
            {
                factExpr2 = new ExprStr(factExpr2.toDecimalStr());
            }
            
            explanation = new ProbStep();
            explanation.Add(new Solver.Solver2.Explanations.Explanation("Pascal's Triangle can be displayed as such:"));
            // For n above 6, only rows 0 to 2, an ellipsis, and rows n-2 to n are shown. For n = 9
            // that is rows 0, 1, 2, then the ellipsis, then 7, 8, 9. Smaller n lists every row
            // from 0 to n.
            if (pow > 6)
            {
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(0)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(1)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(2)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", new Solver.Solver2.LiteralNodes.EllipsisLiteral(null, null)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(pow - 2)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(pow - 1)));
                explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(pow)));
            }
            else
            {
                for (int i = 0; i <= pow; i++)
                {
                    explanation.Add(new Solver.Solver2.Explanations.Explanation("{0}", PrintPascalLine(i)));
                }
            }
            // The explanation states that the coefficients correspond to line n+1, and passes pow
            // + 1 as that line number.
            explanation.Add(new Solver.Solver2.Explanations.Explanation("The triangle can be used to calculate the coefficients of the expansion of {0} by taking the exponent {1} and adding {2}. The coefficients will correspond with line {3} of the triangle. For {4}, {5} so the coefficients of the expansion will correspond with line {6}.", "(a+b)^n^", "n", 1, "n+1", fact.str, "n=" + pow, pow + 1));
            retStep.Add(explanation);


            string facti = "";
            string factib = "";

            // Term k is written as coefficient, then a^(n-k), then b^k. For n = 2 this gives
            // 1a^2^b^0^+2a^1^b^1^+1a^0^b^2^ once the trailing plus is trimmed.
            string[] coeffs = PrintPascalLine(pow).Split('-');
            int count = 0;
            foreach (string coeff in coeffs)
            {
                facti = facti + coeff + "a^" + (pow - count) + "^b^" + count + "^+";
                // The same terms with the actual a and b substituted, each in parentheses with its
                // exponent.
                factib = factib + coeff + "(" + factExpr1.str + ")^" + (pow - count) + "^(" + factExpr2.str + ")^" + count + "^+";
                count++;
            }
            factib = factib.TrimEnd('+');
            facti = facti.TrimEnd('+');

            retStep.add(facti, "The expansion follows the rule #(a+b)<E>n<e>=c「0」a^n^b^0^+c「1」a^n-1^b^1^+...+c「n-1」a^1^b^n-1^+c「n」a^0^b^n^#. The values of the coefficients, from the triangle, are #" + PrintPascalLine(pow) + "#.");

            ProbStep tempExpl = new ProbStep();
            tempExpl.Add(new Solver.Solver2.Explanations.Explanation("Substitute the actual values of {0} ({1}) and {2} ({3}) into the expression.", "a", factExpr1.replaceFrontPlus(), "b", factExpr2.replaceFrontPlus()));
            tempExpl.Add(new Solver.Solver2.Explanations.Explanation("{0}", factib));
            retStep.Add(tempExpl);


            // The substituted expansion is simplified by PolyOper, and its steps are attached
            // under one explanation.
            retStep.merge((new PolyOper(retStep.last, _probInfo)).simplify(false), "Simplify the expression.");
            return retStep;
        }



        /// <summary>
        /// Takes a factor of a polynomial and expands it to the polynomial it represents.
        /// Expands using a series of expaning, distributing and combining
        /// Assumes a few special cases binomials (ahsum-b, (a+b)^(1+j) and others
        /// i.e. (6x+y)^6 to 46656x^6+15552yx^5+2592+...+y^6
        /// </summary>
        /// <param name="fact">A polynomial factor</param>
        /// <returns>Expanded term</returns>
        public StepHolder binomialTheorem(FactorStr fact, bool original)
        {
            StepHolder retStep = new StepHolder();
            string midStr = "";
            string exploded = "";
            string calculated = "";
            string simplified = "";
            string val = "";

            StepHolder tempStep = new StepHolder();
            // A separate instance strips extra parentheses. If it changed the text, the front term
            // of the result is kept in val and placed in front of the expansion.
            tempStep.merge((new CompoundFactorOper(fact.str, _probInfo, false)).removeExtraParen());
            if (tempStep.last != "")
                fact = new FactorStr(tempStep.last);

            if (tempStep.last != "")
            {
                retStep.startPoly = "(";
                retStep.endPoly = ")^" + fact.power.str + "^";


                retStep.merge(tempStep);

                val = new CompoundFactorStr(tempStep.last).frontTerm.str;
                fact = new FactorStr("(" + new FactorStr(tempStep.last).insideParen.str + ")^" + fact.power.str + "^");
            }

            //check for a negative power - in which case we won't multiply it all out - let it go back and simplify
            int pow = int.Parse(fact.power.insideParen.str);
            //means not linear polynomial - i.e.  (x+1)^(-3)
            if (pow < 0)
            {
                retStep.merge(simplify());
                return retStep;
            }

            ExprStr factExpr1 = fact.insideParen.getExpr(0);
            ExprStr factExpr2 = fact.insideParen.getExpr(1);
            if (factExpr1.hasRadical)
            {

                factExpr1 = new ExprStr(factExpr1.toDecimalStr());
            }

            if (factExpr2.hasRadical)
            {
                factExpr2 = new ExprStr(factExpr2.toDecimalStr());
            }
            

            for (int i = 0; i <= pow; i++)
            {
                StepHolder tempStep2 = combination(pow, i);
                // The first step of combination is the factorial formula text, for example
                // 3!/(3-1)!1! when n is 3 and k is 1, while its last step is the computed value
                // that goes into midStr.
                exploded = exploded + "+" + tempStep2.get_stepTextUnformat(0) + "*";
                calculated = calculated + "+" + tempStep2.get_stepTextUnformat(0) + "*";
                midStr = midStr + "+" + tempStep2.last + "*";

                // A first term that has an exponent or is negative keeps its full text in
                // parentheses; otherwise its leading plus is dropped.
                if (factExpr1.hasExp || factExpr1.isNegative)
                {
                    exploded = exploded + "(" + factExpr1.str + ")^n-k^";
                    calculated = calculated + "(" + factExpr1.str + ")^" + pow + "-" + i + "^";
                    midStr = midStr + "(" + factExpr1.str + ")^" + Convert.ToString(pow - i) + "^";
                }
                else
                {
                    exploded = exploded + "(" + factExpr1.replaceFrontPlus() + ")^n-k^";
                    calculated = calculated + "(" + factExpr1.replaceFrontPlus() + ")^" + pow + "-" + i + "^";
                    midStr = midStr + "(" + factExpr1.replaceFrontPlus() + ")^" + Convert.ToString(pow - i) + "^";
                }

                // The second term keeps its full text if it has an exponent, is negative, or has a
                // numerator value other than one. Otherwise it is joined with an explicit "*" and
                // loses its leading plus.
                if (factExpr2.hasExp || factExpr2.isNegative || !factExpr2.numerator.valu.isOne)
                {
                    exploded = exploded + "(" + factExpr2.str + ")^k^";
                    calculated = calculated + "(" + factExpr2.str + ")^+" + i + "^";
                    midStr = midStr + "(" + factExpr2.str + ")^" + i + "^";
                }
                else
                {
                    exploded = exploded + "*(" + factExpr2.replaceFrontPlus() + ")^k^";
                    calculated = calculated + "*(" + factExpr2.replaceFrontPlus() + ")^+" + i + "^";
                    midStr = midStr + "*(" + factExpr2.replaceFrontPlus() + ")^+" + i + "^";
                }
            }


            simplified = midStr;

            if (val != "")
            {
                // The pulled-out front term, raised to the power, comes before the expansion.
                retStep.startPoly = "(" + val + ")^" + fact.power.str + "^(";
            }
            else
            {
                retStep.startPoly = "(";
            }
            retStep.endPoly = ")";


            // The three texts are recorded in order: symbolic, substituted, then exponents
            // simplified.
            retStep.add(exploded, "Use the binomial expansion theorem to find each term. The binomial theorem states #(a+b)<E>n<e>=<A>sum,k=0,n,nCk*a<E>n-k<e>b<E>k<e><a>#.");
            retStep.add(calculated, "Substitute in the actual expressions as well as #n# and #k#.");
            retStep.add(simplified, "Simplify the exponents for each term of the expansion.");
            retStep.startPoly = "";
            retStep.endPoly = "";


            StepHolder midStep = new PolyOper(retStep.last, _probInfo).simplify(false);
            // original only decides whether the final simplification gets a summary step.
            if (!original)
            {
                midStep.CreateMoreSteps("Simplify the polynomial result.");
            }

            retStep.merge(midStep);

            return retStep;
        }


        /// <summary>
        /// For a non-fraction, runs removeExtraParenOnce and then rebuilds every factor. A single
        /// trig factor under an outer power, with no power of its own, is rewritten with that power
        /// in the '@'…'&amp;' form built below. Factors with nested parentheses have their insides
        /// cleaned by CompoundPolyOper. All other factors are copied unchanged.
        /// </summary>
        public StepHolder removeExtraParen()
        {
            /// Removes unncessary parentheses as in the case of  (e^(sin(ln(x)^2))) , which could become  (e^(sin(ln(x))^2))  with the
            ///   next iteration of factorization becoming e^(sin(ln(x))^2)

            StepHolder retStep = new StepHolder();

            string fin = "";

            bool changeit = false;
            if (!new CompoundExprStr(_cFactTxt.str).IsFraction)
            {
                retStep.merge(removeExtraParenOnce());

                // The loop reads _cFactTxt after removeExtraParenOnce may have replaced it.
                foreach (FactorStr factor in _cFactTxt.getFactors())
                {
                    CompoundExprStr temp = new CompoundExprStr(factor.insideParen.getExpr(0).str);
                    //Checks to see if we can condense trig terms so we can lose parens [sec((2sinx))^2 to sec(2sinx)^2]
                    if ((factor.insideParen.numberOfTerms == 1) & temp.hasTrigFactor() && factor.power.isNotOne & !temp.IsFraction && temp.numerator.FactorCount == 1)
                    {
                        TrigTermStr tfact = new TrigTermStr(temp.str);
                        if (!(tfact.power.isNotOne))
                        {
                            fin = fin + "@" + tfact.type + "^" + factor.power.str + "^" + tfact.insideWithParen() + "&";
                            changeit = true;
                        }
                        else
                            fin += factor.str;
                    }
                    else if (factor.insideParen.parenDepth > 0)
                    {
                        //get rid of parens in the insides too
                        StepHolder midStep = (new CompoundPolyOper(factor.insideParen.str, _probInfo)).removeExtraParen();
                        // If the nested cleanup recorded nothing, the original inside is kept in
                        // the factor's own parentheses.
                        if (midStep.last != "")
                            fin = fin + factor.getOpenParenType() + midStep.last + factor.getCloseParenType();
                        else
                            fin = fin + factor.getOpenParenType() + factor.insideParen.str + factor.getCloseParenType();

                        if (factor.power.isNotOne)
                            fin = fin + "^" + factor.power.str + "^";

                        changeit = true;
                    }
                    else
                        fin += factor.str;

                     // Joining factors can produce "**", which is collapsed to a single "*".
                     fin = fin.Replace("**", "*");
                }


                // One rebuilt step is recorded only if some factor changed, with the front term as
                // prefix.
                if (changeit)
                {
                    retStep.startPoly = _cFactTxt.FrontTermNoOneStr.addplus();
                    retStep.add(fin, "Remove the extra parentheses.");
                }

                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Computes n choose k as steps: the formula text first, then the factorial values from
        /// FactorialOper, then a PolyOper simplification whose last step is the value. For n = 4
        /// and k = 2 the first step reads 4!/(4-2)!2!.
        /// </summary>
        public StepHolder combination(int n, int k)
        {
            string _combNum = null;
            StepHolder retStep = new StepHolder();


            _combNum = n + "!/(" + n + "-" + k + ")!" + k + "!";
            retStep.add(_combNum, "Test");
            // d is n - k, the argument of the second factorial in the denominator.
            int d = n - k;

            //get the results for each factorial by using our factorial oper
            string numFac = (new FactorialOper(n + "!", _probInfo)).simplify().last;
            string denFact1 = (new FactorialOper(k + "!", _probInfo)).simplify().last;
            string denFact2 = (new FactorialOper(d + "!", _probInfo)).simplify().last;

            _combNum = numFac + "/(" + denFact1 + ")(" + denFact2 + ")";
            retStep.add(_combNum, "Test");
            retStep.merge((new PolyOper(_combNum, _probInfo)).simplify(false));
            return retStep;
        }

        /// <summary>
        /// A factor with power one simply has ^power^ appended. Otherwise the two exponents are
        /// multiplied inside the frame factorOnly^…^. For example, a factor with exponent 3 under
        /// power 2 records the product text (3)(2), which PolyOper then simplifies.
        /// </summary>
        public StepHolder expandExpToFactor(FactorStr fact, PowStr power)
        {
            //when we have indiv factors that need to be expanded like (e^([cosx*sinx*ln(k)]))  where the power = 2

            //if we have (cos^2(x)-k^2(cosxsinx)^3)^5

            StepHolder retStep = new StepHolder();
            string temp = "";
            string descr = null;

            descr = "Expand the exponent of #" + power.str + "# to the inside factor #" + fact.str + "#.";


            //careful here!  We may be getting multiply out a power that actually applies to the inside of fact - but is within <E> <e> notation already brought out
            if (!fact.power.isNotOne)
            {
                retStep.add(fact.str + "^" + power.str + "^", descr);
            }
            else
            {
                retStep.startPoly = fact.factorOnly + "^";
                retStep.endPoly = "^";
                temp = "(" + fact.power.insideParen.str + ")(" + power.insideParen.str + ")";
                retStep.add(temp, descr + "  To expand the exponent, multiply the exponents together.");

                StepHolder tempStep = new PolyOper(temp, _probInfo).simplify(false);
                tempStep.CreateMoreSteps("Simplify the exponent of #" + fact.factorOnly + "#.");
                retStep.merge(tempStep);
            }




            return retStep;
        }


        /// <summary>
        /// The factor is swapped out through StepReplacer, raised to the power, and simplified in
        /// parentheses by PolyOper. Every placeholder used is then replaced with its original text
        /// in all steps.
        /// </summary>
        public StepHolder expandToSpecialFactor(FactorStr fact, PowStr power)
        {
            ///handles something like tan(arccos(x))^2  by expanding the exponent first

            StepHolder retStep = new StepHolder();
            StepHolder tempStep = null;
            string tempExprStr = null;
            StepReplacer specReplacer = new StepReplacer();

            //we have to do this instead of just replacing the exponent because it might contain factors like ln( )sinx)^n.  so we replace them as expressions
            //if we get the error 'you can't have a power on a power' then it's not being replaced properly in the step replacer

            tempExprStr = specReplacer.replaceOutFactor(new CompoundFactorStr(fact.str), false) + "^" + power.str + "^";
            tempStep = new PolyOper("(" + tempExprStr + ")", _probInfo).simplify(false);

            foreach (string s in specReplacer.used)
                tempStep.replaceVarWithValue(s, specReplacer.get_val(s));

            retStep.merge(tempStep);

            return retStep;
        }

        /// <summary>
        /// Rewrites the radical as a fractional power. For example, an index of 2 under power 3
        /// first records ((inside)^1/2^)^3^. The exponent text 1/2 times the power is then
        /// simplified inside the frame (inside)^…^, and the whole result is simplified once more.
        /// </summary>
        public StepHolder expandToRootFactor(FactorStr fact, PowStr power)
        {
            /// Handles the case of something like sqrt(k)^(x) by getting rid of the radical factor and moving it to (k)^(1/2)^(x)

            StepHolder retStep = new StepHolder();
            StepHolder tempStep = null;
            string tempExprStr = null;

            RadicalExprStr radExpr = new RadicalExprStr(fact.str);

            tempExprStr = "((" + radExpr.insideRadicalParen + ")^1/" + radExpr.index + "^)^" + power.str + "^";

            retStep.add(tempExprStr, "A radical can be rewritten as a factor with a fractional exponent.  The exponent is written as the inverse of the index of the radical, in this case #1/" + radExpr.index + "#.");

            string temp = "1/" + radExpr.index + "*" + power.str;
            retStep.startPoly = "(" + radExpr.insideRadicalParen + ")^";
            retStep.endPoly = "^";
            tempStep = new PolyOper(temp, _probInfo).simplify(false);
            retStep.merge(tempStep);

            retStep.startPoly = "";
            retStep.endPoly = "";
            //do it again to make sure we get rid of all parens - (x^2)^2^2^3^2^1
            retStep.merge(new PolyOper(retStep.last, _probInfo).simplify(false));

            return retStep;
        }

        public StepHolder checkTrigForm()
        {
            StepHolder retStep = new StepHolder();

            ExprStr realExpr = new ExprStr("");
            ExprStr imagExpr = new ExprStr("");


            if (_cFactTxt.FactorCount == 1)
            {
                //just one factor
                FactorStr fact = _cFactTxt.getFactor(0);
                if (fact.insideParen.hasTrig && fact.insideParen.hasImag() && fact.insideParen.numberOfTerms == 2)
                {
                    //check to see if it's a sin and a cos term
                    foreach (ExprStr expr in fact.insideParen.getExprAll())
                    {
                        if (expr.hasImag())
                        {
                            imagExpr = new ExprStr(expr.str);
                        }
                        else
                        {
                            realExpr = new ExprStr(expr.str);
                        }
                    }

                    TrigTermStr real = new TrigTermStr(realExpr.str);
                    TrigTermStr imag = new TrigTermStr(imagExpr.str);
                }
            }
            return retStep;
        }

        /// <summary>
        /// Repeats combineSingleTermFactors while merge returns true, reloading _cFactTxt before
        /// each pass.
        /// </summary>
        private StepHolder combineSingleFactors()
        {

            /// Combines single factors to put them back outside of the entire expression
            /// A single factor such as (x) in the expression /  (x)(x+3)(x)    would simply just be x^2(x+3)
            /// A single factor such as (1) or (-1) or (+1) does not need to have a factor created forit.  The (-1) gets killed
            /// A fraction won't be touched either.

            StepHolder retStep = new StepHolder();
            do
            {
                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);

            } while (retStep.merge(combineSingleTermFactors()));

            return retStep;
        }

        /// <summary>
        /// Acts only on the first factor that is a single, non-compound term with power one and no
        /// radical, percent or factorial, and then returns. The factors before it are collected in
        /// midStr so they stay in place.
        /// </summary>
        private StepHolder combineSingleTermFactors()
        {
            StepHolder retStep = new StepHolder();
            string midStr = "";
            StepHolder step = new StepHolder();

            foreach (FactorStr factor in _cFactTxt.getFactors())
            {
                string explanation = "";
                if (factor.insideParen.numberOfTerms == 1 & !factor.insideParen.IsCompound & !factor.power.isNotOne & !factor.isRadicalFactor() && !factor.hasPercent && !factor.hasFactorial)
                {
                    // Non-fraction case. A front term other than one is multiplied into the term;
                    // for example, a front term of 3 and the factor (x) give 3*x, which is then
                    // simplified.
                    if (!factor.insideParen.getExpr(0).IsFraction)
                    {
                        // The closing text keeps the factors before this one and the factors after
                        // it.
                        retStep.endPoly = midStr + _cFactTxt.getRemainingFactors(factor);
                        if (!_cFactTxt.frontTerm.isOne)
                        {
                            step.startPoly = "(" ;
                            step.endPoly += ")"; 
                            string mstr = null;

                            // A front term of -1 is written as an explicit "-1*" multiplication.
                            if (_cFactTxt.frontTerm.isNegOne)
                                mstr = "-1*" + factor.insideParen.str;
                            else
                                mstr = _cFactTxt.frontTerm.str + "*" + factor.insideParen.str;

                            retStep.add(mstr, "Remove the parentheses.");

                            StepHolder tStep = (new PolyOper(mstr, _probInfo)).simplify(false);
                            step.merge(tStep);

                            //let's get rid of the parentheses
                            retStep.merge(step);
                            return retStep; 
                            
                        }
                        else if (new ExprStr(factor.insideParen.str).isOne() & (_cFactTxt.FactorCount > 1 || !_cFactTxt.frontTerm.isOne)) {
                            retStep.add("", "Remove the factor of #1# from the expression.");
                        }
                        else 
                        {
                            // The explanation says the term moves to the front unless it is the
                            // only factor, or it is the first factor with a front term of one.
                            if (_cFactTxt.getRemainingFactors(factor) == "")
                                explanation = "Remove the parentheses.";
                            else if (_cFactTxt.frontTerm.isOne & factor.id == 0)           //only on the first term and it's a one, so we don't have to move it around
                                explanation = "Remove the parentheses.";
                            else
                                explanation = "Remove the parentheses and move the single term to the front of the expression.";


                            // When the expression is joined by "*", the term keeps a "*" join and
                            // loses its leading plus.
                            if (_cFactTxt.oper == "*")
                                retStep.add("*" + factor.insideParen.replaceFrontPlus(), explanation);
                            else
                                retStep.add(factor.insideParen.str, explanation);

                        }
                        return retStep;
                    }
                    else
                    {
                        // Fraction case. The fraction is multiplied into the rest: the front term,
                        // the earlier factors, the remaining factors, then "*" and the fraction
                        // without its sign. A negative fraction is written as "*-".
                        string mstr3 = "";
                        mstr3 = _cFactTxt.frontTerm.str + midStr + _cFactTxt.getRemainingFactors(factor);
                        // A rest made of a lone "+" counts as empty, so the fraction keeps its own
                        // sign text and stands alone.
                        if (mstr3 == "+")
                        {
                            mstr3 = "";
                        }
                        explanation = "Multiply the factor by the rest of the expression to remove the fraction from the denominator.  To multiply by a factor in the denominator, multiply by #1# over the factor.";
                        if ((mstr3 != "") & (mstr3 != "*"))
                        {
                            if (factor.insideParen.getExpr(0).isNegative)
                            {
                                mstr3 = mstr3 + "*-" + factor.insideParen.getExpr(0).removeFrontOper();
                            }
                            else
                            {
                                mstr3 = mstr3 + "*" + factor.insideParen.getExpr(0).removeFrontOper();
                            }
                        }
                        else if (mstr3 == "*")
                        {
                            mstr3 += factor.insideParen.getExpr(0).replaceFrontPlus();
                        }
                        else
                        {
                            mstr3 += factor.insideParen.getExpr(0).str;
                        }
                        retStep.add(mstr3, explanation);


                        // The multiplied-out text is simplified by PolyOper, and all its steps are
                        // merged.
                        StepHolder tStep2 = (new PolyOper(mstr3, _probInfo)).simplify(false);
                        retStep.merge(tStep2);

                        return retStep;
                    }
                }
                else
                {
                    midStr += factor.str;
                }
            }
            if (retStep.last != "")
                _cFactTxt = new CompoundFactorStr(retStep.last);

            return retStep;
        }

        /// <summary>
        /// When removeAroundSingleFactor is set and the expression is one single-term factor with a
        /// front term of one, the inside is returned at once without its parentheses. Otherwise, a
        /// lone factor that isSingleTermInsideToRemoveParentheses accepts loses its parentheses,
        /// and fractions are left unchanged.
        /// </summary>
        public StepHolder removeExtraParenOnce(bool removeAroundSingleFactor = false)
        {
            /// This handles something like (sin(x)^(2))
            /// This does NOT handle (sinx)+(sin(x)^(2))

            StepHolder retStep = new StepHolder();
            bool nextOne = false;
            string midStr = "";

            if ((_cFactTxt.frontTerm.isOne && _cFactTxt.FactorCount == 1) & removeAroundSingleFactor && _cFactTxt.getFactor(0).insideParen.numberOfTerms == 1)
            {
                midStr = _cFactTxt.getFactor(0).insideParen.replaceFrontPlus();
                retStep.add(midStr, "Remove the extra parentheses.");
                return retStep;
            }

            if (!new CompoundExprStr(_cFactTxt.str).IsFraction)
            {
                foreach (FactorStr factor in _cFactTxt.getFactors())
                {
                    // Because the factor count must be one, at most one factor can be unwrapped
                    // per call.
                    if (!nextOne && _cFactTxt.FactorCount == 1 && factor.isSingleTermInsideToRemoveParentheses(_cFactTxt.frontTerm))
                    {
                        midStr += factor.insideParen.replaceFrontPlus();
                        nextOne = true;
                    }
                    else
                    {
                        //otherwise just add it back to where it was before
                        midStr += factor.str;
                    }
                }

                if (nextOne)
                {
                   //instead of getting rid of the entire front term, we should just take a plus off the front
                   retStep.startPoly = _cFactTxt.FrontTermNoOneStr.str;
                   // The front term stays as the prefix, and the unwrapped inside follows it.
                   retStep.add(midStr, "Remove the extra parentheses.");
                }

                if (retStep.last != "")
                    _cFactTxt = new CompoundFactorStr(retStep.last);

            }

            return retStep;
        }

        /// <summary>
        /// Finds the first pair of factors whose insides are equivalent, adds their powers, records
        /// that one combination and returns. For example, powers 2 and 3 give a sum text that
        /// PolyOper then simplifies to 5. The cleanedOut array, with FactorCount + 2 entries, marks
        /// the ids already used.
        /// </summary>
        private StepHolder combineSimilarFactors(CompoundFactorStr factor)
        {

            //Combines similiar factors  - such as  sinx(sinx) to sin^2x

            CompoundFactorStr cFactTxt = factor;
            StepHolder retStep = new StepHolder();
            string midStr = "";
            string explanation = "";
            string oldfact1 = null;
            bool factorFound = false;
            string problem = "";
            string oldfact2 = null;
            bool[] cleanedOut = new bool[cFactTxt.FactorCount + 1 + 1];


            if (cFactTxt.FactorCount > 1)
            {
                // problem starts with the front term and picks up each factor that is kept before
                // the pair is found.
                problem = cFactTxt.FrontTermNoOneStr.str;
                foreach (FactorStr factor1 in cFactTxt.getFactors())
                {
                    factorFound = false;
                    foreach (FactorStr factor2 in cFactTxt.getFactors())
                    {
                        // checks for the factor we're trying to combine with all the other factors for a perfect match
                        if (factor1.insideParen.get_isEquivalentTo(factor2.insideParen)
                             & (factor1.id != factor2.id) & (!cleanedOut[factor1.id] & !cleanedOut[factor2.id]))
                        {
                            cleanedOut[factor1.id] = true;
                            cleanedOut[factor2.id] = true;
                            midStr = factor1.power.addplus() + factor2.power.addplus();
                            explanation = "Combine the two common factors of #" + factor1.str + "# by adding the exponents.";

                            string startParen = factor1.getOpenParenType();
                            oldfact2 = factor1.getCloseParenType();

                            oldfact1 = startParen + factor1.insideParen.str + oldfact2 + "^";

                            // Frame: the kept factors, the shared base and "^" in front, and "^"
                            // followed by every unused factor behind, so only the exponent sum
                            // changes.
                            retStep.startPoly = problem + oldfact1;
                            retStep.endPoly = "^";
                            StepHolder tStep = new StepHolder();

                            foreach (FactorStr otherFactor in cFactTxt.getFactors())
                            {
                                if (!cleanedOut[otherFactor.id])
                                {
                                    retStep.endPoly += otherFactor.str;
                                }
                            }

                                retStep.add(midStr, explanation);
                                tStep = new StepHolder();
                                tStep = (new PolyOper(midStr, _probInfo)).simplify(false);

                                retStep.merge(tStep);
                                retStep.CreateMoreSteps(explanation);
                                factorFound = true;
                                problem += retStep.last;
                                return retStep;

                        }
                    }    // for each factor2

                    // A factor without a partner is kept as it is, and is marked so it is not
                    // matched later.
                    if (!factorFound & !cleanedOut[factor1.id])
                    {
                        //Keep this factor
                        problem += factor1.str;
                        cleanedOut[factor1.id] = true;
                    }
                } //for each factor1


            }

            return retStep;
        }

        /// <summary>
        /// Opening text for Clean's frame. The first factor gets "+(" or "-(" by its leading sign
        /// when the front term is one, or the front term and "(" otherwise. Later factors get the
        /// text built so far and "(".
        /// </summary>
        private string SetStartPoly(FactorStr fact, string startPoly, string startStr)
        {

            if (startPoly == "")
            {
                if (_cFactTxt.frontTerm.isOne)
                {
                    string tempStr1 = "+";
                    if (fact.str.StartsWith("-"))
                        tempStr1 = "-";

                    startPoly = startStr + tempStr1 + "(";
                }
                else
                {
                    startPoly = startStr + _cFactTxt.frontTerm.str + "(";
                }
            }
            else
                startPoly = startStr + "(";

            return startPoly;
        }

        /// <summary>
        /// Closing text for Clean's frame. A degree above 1 gives ")^degree^" without the remaining
        /// factors; otherwise ")" is followed by the remaining factors.
        /// </summary>
        private string SetEndPoly(FactorStr fact, string endPoly, int degree)
        {

            if (degree > 1)
            {
                endPoly = ")^" + degree + "^";
            }
            else
                endPoly = ")" + _cFactTxt.getRemainingFactors(fact);



            return endPoly;
        }

        /// <summary>
        /// Cleans each factor's inside with PolyOper.clean inside a frame, with special handling
        /// when the expression is a single factor. It then moves a single-term factor to the front,
        /// drops factors equal to one, and calls itself again whenever the text changes.
        /// </summary>
        public StepHolder Clean()
        {
            StepHolder retStep = new StepHolder();
            string midStr = "";

            // have to distribute out the power first to get  (-1)(9x^4+2x)(4x^9+x)  to not be (9x^4+2x)(4x^9+x)(-1)

            // the idea here is to separate each factor and clean it out, then add all of the in betweens
            foreach (FactorStr factr in _cFactTxt.getFactors())
            {
                // Factors with trig, a radical or a variable power are not cleaned; they reach
                // midStr unchanged.
                if (!factr.hasTrig && !factr.hasRadical && !factr.power.hasVariableNoConst)
                {


                    //(5x^2)(sin(x)^5+cos(x)^3)(1/(x-3)(x^4))   turn to   5x^2(1/(x-3)(x^4))  and still get the overall power to work ()^2)

                    retStep.startPoly = SetStartPoly(factr, retStep.startPoly, midStr);

                    // The cast drops any fraction, so a power of 2.7 counts as degree 2.
                    int degree = (int)factr.power.toDecimal();
                    retStep.endPoly = SetEndPoly(factr, retStep.endPoly, degree);

                    StepHolder retStep2 = new PolyOper(factr.insideParen.str, _probInfo).clean(false);
                    //we don't really need the dist oper because of cleaning the parens
                    if (_cFactTxt.FactorCount == 1 && degree <= 1)
                    {
                        //get rid of extraneous parentheses so we don't get things like (5x^2+kx */+9x^3*)
                        if (new PolyStr(retStep2.lastOrOriginal(factr.insideParen.str)).numberOfTerms == 1 && new PolyStr(factr.insideParen.str).FindDegreeLagrange(factr.insideParen.getVarNoConstants(0), 1) <= 1)
                        {
                            //get rid of the parentheses
                            retStep.startPoly = "";
                            retStep.endPoly = "";
                            retStep2.merge(new PolyOper(_cFactTxt.str, _probInfo).simplify(false));
                            retStep2.replaceLastStep(PolyStr.addplus(retStep2.last), retStep2.lastExpl);
                        }
                        else if (_cFactTxt.frontTerm.isOne)
                        {
                            //remove the parentheses aorund (5x^2+k*9x^3), as long as there's not a front term multiplier
                            retStep.startPoly = "";
                            retStep.endPoly = "";
                            retStep2.merge((new CompoundPolyOper(retStep2.lastOrOriginal(factr.str), _probInfo)).removeParen());
                            if (retStep2.stepCount > 0)
                                retStep2.replaceLastStep(PolyStr.addplus(retStep2.last), retStep2.lastExpl);       //4x^3.-6
                        }
                        else if (_cFactTxt.frontTerm.isNegOne)
                        {
                            //move the * to inside of +'s and -'s and get rid of LHS negative which gets us -()()...)
                            retStep.startPoly = "";
                            retStep.endPoly = "";
                            string tempStr = "";
                            foreach (CompoundExprStr expr in (new CompoundPolyStr(retStep2.lastOrOriginal(factr.insideParen.str))).getExprAll())
                            {
                                if (expr.isNegative)
                                    tempStr = tempStr + "+" + expr.str.TrimStart('-');
                                else
                                    tempStr = tempStr + "-" + expr.replaceFrontPlus();
                            }
                            retStep2.add(tempStr, "get the negative sign inside");
                            retStep2.replaceLastStep(PolyStr.addplus(retStep2.last), retStep2.lastExpl);
                        }
                    }


                    //after we factor sometimes we have to get rid of parens in some places
                    retStep.merge(retStep2, "Clean up #" + factr.str + "# to get #" + retStep2.last + "#.");
                }

                // midStr gathers each factor's cleaned text, with the remaining-factor text cut
                // out by string replacement, so it becomes the prefix for the next factor.
                if (_cFactTxt.getRemainingFactors(factr) != "")
                    midStr += retStep.lastOrOriginal(factr.str).Replace(_cFactTxt.getRemainingFactors(factr), "");
                else
                    midStr += retStep.lastOrOriginal(factr.str);
            }
            if (retStep.last != "")
                _cFactTxt = new CompoundFactorStr(retStep.last);

            //look for a * that we may need to move back
            if (_cFactTxt.FactorCount > 1 && _cFactTxt.frontTerm.isOne)
            {
                string newAns = _cFactTxt.frontTerm.str;
                string fixedFactr = "";
                bool foundone = false;
                foreach (FactorStr factr in _cFactTxt.getFactors())
                {
                    if (factr.insideParen.IsOne())
                        foundone = true;
                    else if (factr.insideParen.numberOfTerms == 1 && !factr.insideParen.IsCompound && fixedFactr == "")
                        fixedFactr = factr.insideParen.str;
                    else
                        newAns += factr.str;
                }
                // The result is rebuilt only if a factor was moved or a factor of one was found.
                if (fixedFactr != "" | foundone)
                {
                    newAns = fixedFactr + newAns; //tack this on first


                    retStep.startPoly = "";
                    retStep.endPoly = "";
                    //do this pretty much just to trick the parens finder
                    if (newAns != _cFactTxt.str)
                    {
                        retStep.add(newAns, "Clean up the simple factors.");
                        _cFactTxt = new CompoundFactorStr(retStep.last);
                        // Recursion stops once the rebuilt text equals the current text, because
                        // no step is added then.
                        retStep.merge(Clean());
                    }
                }
            }

            return retStep;
        }




    }
}
