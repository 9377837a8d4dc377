using System;
using System.Collections;
using Solver.AbsoluteValue;
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using global::Solver2;
using global::Solver2.Factors;
using global::Solver2.Operators.BinaryOperators;
using global::Solver2.Parser;
using Multiplication = global::Solver2.Operators.BinaryOperators.Multiplication;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver
{
    /// <summary>
    /// Works on a single log term held in cLogTxt. Most helpers below rebuild cLogTxt from the last
    /// step they add, so each later helper sees the rewritten term rather than the original input.
    /// </summary>
    class LogTermOper : ExprOperBase
    {
        private LogTermStr cLogTxt;
        private readonly bool _makeDecimal;
        private readonly bool _noRemoveLog;
        public LogTermOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }

        /// <summary>
        /// makeDecimal lets checkRemoveLog turn a constant argument into a decimal value even when
        /// the argument has no decimal point. noRemoveLog keeps the log in place after its inside
        /// has been simplified.
        /// </summary>
        public LogTermOper(string inStr, ProblemInfo pInfo, bool makeDecimal, bool noRemoveLog)
        {
            //log term
            cLogTxt = new LogTermStr(inStr);
            _makeDecimal = makeDecimal;
            _noRemoveLog = noRemoveLog;
            probInfo = pInfo;
        }


        /// <summary>
        /// Runs the simplifying rules in order and stops as soon as a rule marks the problem
        /// complete, for example when the term becomes Undefined.
        /// </summary>
        public StepHolder simplify()
        {
            //rule #1 log of zero is undefined
            //rule #2 log find root
            //rule #4 if integer and perfect power of other integer, e.g. square with base 2, exp = square root
            StepHolder retStep = new StepHolder();
            
            //does not work on num over den, expand will change to terms with different bases
            if (cLogTxt.numberOfTerms > 1)
            {
                return retStep;
            }

            // The zero check runs once before simplifying the inside, so a plain log(0) ends here.
            // It runs again after simplifying, because an inside such as 2-2 only becomes 0 then.
            retStep.merge(checkLogZero()); //log zero check does not work with fraction or coefficient
            if (retStep.problemComplete)
            {
                return retStep;
            }

            // simplifyInside replaces cLogTxt, so the log(1) and log(0) checks that follow see the
            // simplified argument.
            retStep.merge(simplifyInside());

            retStep.merge(checkLogOne());
            retStep.merge(checkLogZero());
            if (retStep.problemComplete)
            {
                return retStep;
            }

            //if no coefficient, other terms can't be removed, therefore just solve
            retStep.merge(checkRemoveLog());
            if (retStep.problemComplete)
            {
                return retStep;
            }

            //does not work on num over den, expand will change to terms with different bases
            if (cLogTxt.numberOfTerms > 1)
            {
                return retStep;
            }

            //try to separate the terms using the rules of logarithms
            if (!cLogTxt.hasVariable()&cLogTxt.hasLog)
            {

                //make the log into the most simplified form so rules of logarithms can work correctly, change nested logs
                StepHolder expanded = new LogTermOper(cLogTxt.str, probInfo, false, false).expand();
                new CompoundPolyStr(expanded.last);

                // An empty last value means expand produced no step, and then there is nothing to
                // pass on to LogExprOper.
                if (expanded.last != "")
                {
                    expanded.merge(new LogExprOper(expanded.last, probInfo, false, false).expand());
                    // The expansion is kept only if it changed the term. Otherwise identical steps
                    // would be shown to the learner.
                    if (expanded.last != cLogTxt.str)
                    {
                        retStep.merge(expanded);
                    }
                }
            }
            return retStep;
        }

        /// <summary>
        /// Applies the laws of logarithms in a fixed order. Each helper replaces cLogTxt, so the
        /// order decides which rule sees which form. For example, removing a constant power first
        /// turns log(8) into 3log(2) before the exponent is pulled out.
        /// </summary>
        public StepHolder expand()
        {
            StepHolder retStep = new StepHolder();
            //log of one is zero
            //pull out the power
            //find integer square root
            //rule #1 log(1)=0

            //rule #1 log of zero is undefined
            //rule #2 log find root
            //rule #4 if integer and perfect power of other integer, e.g. square with base 2, square root

            retStep.merge(checkRemoveConstant());
            retStep.merge(checkBaseEqualInside());
            retStep.merge(pullOutExponent());
            retStep.merge(simplifyInside());
            retStep.merge(checkLogZero());
            // If the numerator no longer holds a log factor, an earlier rule has already removed
            // the log, and the remaining rules have nothing to act on.
            if (!cLogTxt.numerator.hasLogFactor())
            {
                return retStep;
            }

            //might be a perfect square such as log(8/2)
            retStep.merge(checkRemoveConstant());

            retStep.merge(checkRemoveLog());
            if (retStep.problemComplete)
            {
                return retStep;
            }

            retStep.merge(expandFraction());
            retStep.merge(pullOutExponent());

            // A quotient has already been split by expandFraction, and the product rule below only
            // handles a single log.
            if (cLogTxt.IsFraction)
            {
                return retStep;
            }

            //if only one on top, it will not be separated and infinite loop
            if (!cLogTxt.numerator.hasLogFactor())
            {
                return retStep;
            }

            // logProductRule splits log(xy) into a sum of logs. cLogTxt is rebuilt from that sum,
            // so the single-term rules below only run when the split did not produce several
            // terms.
            retStep.merge(logProductRule());
            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            //multipliction or division will cause infinite loop
            if (new PolyStr(cLogTxt.str).numberOfTerms > 1) { return retStep; }
            retStep.merge(checkLogOne());
            retStep.merge(checkRemoveConstant());
            retStep.merge(checkLogZero());
            retStep.merge(checkRemoveLog());
            // DontCombineLogl stops PolyOper from joining the separated logs back into one log,
            // which would undo the expansion.
            PolyOper po = new PolyOper(cLogTxt.str, probInfo) 
            { DontCombineLogl = true };
            retStep.merge(po.simplify());
               
            return retStep;
        }

        /// <summary>
        /// Turns log(a/b) into log(a)-log(b), but only when the inside is exactly one fractional
        /// term. The caller may then factor out a GCD, and this split has to be reversible.
        /// </summary>
        public StepHolder removeDenominators()
        {
            StepHolder retStep = new StepHolder();
            //only remove denominator if it is a fractional term in only one denominator
            //because the caller will attempt to factor out the GCD, so the removal must be undoable within the function
            if (cLogTxt.inside.hasFraction & cLogTxt.inside.numberOfTerms == 1)
            {
                //get the whole term
                CompoundExprStr insideCed = cLogTxt.inside.getExpr(0);
                // The string is built in the solver's own notation. "@log" starts a log and "&"
                // closes it, and the front coefficient is kept on both logs of the difference.
                StepHolder logStepH = new LogPolyOper(cLogTxt.numerator.frontTerm.str + "@" + cLogTxt.logPlusBaseStr + "(" + insideCed.numerator.str + ")&-(" + cLogTxt.numerator.frontTerm.str + "@" + cLogTxt.logPlusBaseStr + "(" + insideCed.denominator.str + ")&)", probInfo).expand();
                //expand into the form that the rest of the logarithm function handles, this becomes the begin
                retStep.add(logStepH.last);
            }

            return retStep;
        }
        
        /// <summary>
        /// Takes the derivative of the term with respect to var. There are three paths: var inside
        /// the log, the implicit function variable inside the log, or neither. When neither path
        /// produces a step, the fallback at the end handles a plain log(var) and otherwise gives 0.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            //http://www.regentsprep.org/Regents/math/algtrig/ATE11/Logdif.htm
            //works for differential equation problems with variables ln@x@ and also for derivatives

            StepHolder retStep = new StepHolder();
            string finalAnswerStr = null;

            //check for the dependent variable with which the derivative is taken
            if (cLogTxt.inside.hasVariable(var))
            {
                //simplify the expression beginning with the node operator @ and no front terms
                retStep.startPoly = "d/d" + var + " ";
                // The term is expanded first, because logs of products, quotients and powers are
                // easier to differentiate once split into separate logs.
                StepHolder simplified = new LogPolyOper(cLogTxt.str, probInfo).expand();
                if (!simplified.undefined)
                {
                    retStep.merge(simplified);
                    retStep.startPoly = ""; //after simplifying the problem, the step string needs to no longer have the derivative, that it only in the first step
                }

                //find derivative of simplified result, which is only @,+,*,/ operators not recognized by regular poly
                if (retStep.last != "")
                {
                    // If the expansion gave several log terms, PolyOper differentiates them term
                    // by term. A single term goes back through this method with the simplified
                    // form.
                    if (new PolyStr(simplified.last).numberOfTerms > 1)
                    {
                        retStep.merge(new PolyOper(simplified.last, probInfo).derivative(var, implicitIdent, usedName));
                    }
                    else
                    {
                        retStep.merge(new LogTermOper(simplified.last, probInfo, false, false).derivative(var, implicitIdent, usedName));
                    }
                }
                else if (cLogTxt.inside.hasABS) //need to adjust to ABS if needed
                {
                    //pass in full term so it can be added in a chain rule explanation, the chain rule may not apply, but if the simplification did not change then it the chain rule will apply
                    retStep.merge(chainRule(new CompoundExprStr(cLogTxt.str), "log" + cLogTxt.baseWithMarks, var, implicitIdent, new AbsExprStr(cLogTxt.inside.str).InsideAbs, new PowStr("+1"), usedName));
                }
                else
                {
                    //pass in full term so it can be added in a chain rule explanation, the chain rule may not apply, but if the simplification did not change then it the chain rule will apply
                    retStep.merge(chainRule(new CompoundExprStr(cLogTxt.str), "log" + cLogTxt.baseWithMarks, var, implicitIdent, cLogTxt.inside, new PowStr("+1"), usedName));
                }


            }
            else if (implicitIdent.IsImplicitProb & cLogTxt.inside.hasVariable(implicitIdent.FunctionVar))
            {
                //call polyoper derivative with ln@x@, follows pattern for line
                //d/dx log(x+2y)=2y'
                // get implicit identifier found in the natural log

                //need to perform the simplified problem with polyderiv
                retStep.merge(new PolyOper(cLogTxt.str, probInfo).derivative(implicitIdent.FunctionVar, new ArrayList(), new ImplicitInfo(), false));
                // Here "=" only joins the label and the result in the shown step. It is not an
                // equation to be solved.
                retStep.startPoly = "d" + implicitIdent.FunctionVar + "/d" + var + " " + cLogTxt.str + "="; //equal symbol not equation and is not an input
                // The right side of the derivative just computed is multiplied by SubVar, which is
                // the chain-rule factor.
                retStep.add(new EquationStr(retStep.last).RightSide.str + "*" + implicitIdent.SubVar, "Using the chain rule, also find #" + implicitIdent.SubVar + "#.");
            }


            //final simplified information is not known in simplified rule, must be at lower level
            if (retStep.last == "")
            {
                //check for constant only derivatives
                if (cLogTxt.inside.replaceFrontPlus() == var)
                {
                    // This builds coefficient/(denominator coefficient * inside). For example,
                    // 3log(x) gives +3/x. A coefficient of 1 is written as "+1".
                    if (cLogTxt.numerator.frontTerm.isOne)
                    {
                        finalAnswerStr = "+1/";
                    }
                    else
                    {
                        finalAnswerStr = cLogTxt.numerator.frontTerm.str + "/";
                    }

                    if (!cLogTxt.denominator.frontTerm.isOne) //no need to put (1) in the denominator
                    {
                        finalAnswerStr += cLogTxt.denominator.frontTerm.replaceFrontPlus();
                    }
                    // Parentheses keep the denominator grouped. Without them, 1/(x+1) would be
                    // written as 1/x+1, and a negative inside would also be written wrongly.
                    if (cLogTxt.inside.numberOfTerms > 1 | cLogTxt.inside.getExpr(0).isNegative) //parenthesis required
                    {
                        finalAnswerStr = finalAnswerStr + "(" + cLogTxt.inside.str + ")";
                    }
                    else
                    {
                        finalAnswerStr += cLogTxt.inside.replaceFrontPlus();
                    }

                    //add base if not a common logarithm
                    if (cLogTxt.baseIdent != "e")
                    {
                        finalAnswerStr = finalAnswerStr + "@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" + cLogTxt.baseIdent + ")&";
                    }

                    finalAnswerStr = "d/d" + var + " " + cLogTxt.str + "=" + finalAnswerStr;
                }
                else
                {
                    finalAnswerStr = "d/d" + var + " " + cLogTxt.str + "=+0";
                }
                retStep.add(finalAnswerStr, "The derivative of #" + cLogTxt.str + "# is #" + finalAnswerStr + "#.");
            }
            return retStep;
        }

        /// <summary>
        /// Simplifies only the argument. startPoly and endPoly wrap each simplified argument back
        /// into the full log, coefficient included, so every shown step stays a complete log term.
        /// </summary>
        private StepHolder simplifyInside()
        {
            StepHolder retStep = new StepHolder();

            retStep.startPoly = !cLogTxt.frontExpr.isOne()
                ? "(" + cLogTxt.frontExpr + ")@log" + cLogTxt.baseWithMarks + cLogTxt.getOpenParen
                : "@log" + cLogTxt.baseWithMarks + cLogTxt.getOpenParen;

            retStep.endPoly = cLogTxt.getCloseParen + "&";

            // DontMultiply and ForceToSingle keep the argument as one expression instead of
            // letting PolyOper multiply it out or split it into several terms.
            PolyOper p = new PolyOper(cLogTxt.inside.str, probInfo)
            { DontMultiply = true, ForceToSingle = true };
            retStep.merge(p.simplify());
            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Returns a decimal value for a constant log. A base other than e is first rewritten as
        /// ln(a)/ln(n), so only natural logs need to be evaluated.
        /// </summary>
        public StepHolder logApprox()
        {
            //returns the decimal approximation and changes the step so it can be used in the next simplifying step

            StepHolder retStep = new StepHolder();
            string logApproxStr = null;

            // An argument that still has a variable cannot be turned into a number, so no step is
            // produced.
            if (cLogTxt.inside.hasVariableNoConst)
            {
                return retStep;
            }

            if (cLogTxt.baseIdent != "e")
            {
                //change to natural logarithm
                //coefficient should have been removed before getting to this function
                if (cLogTxt.frontExpr.isOne())
                {
                    logApproxStr = "+";
                }
                else
                {
                    logApproxStr = cLogTxt.frontExpr.str + "*";
                }
                logApproxStr = logApproxStr + "@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" + cLogTxt.inside.str + ")&";
                logApproxStr = logApproxStr + "/@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" + cLogTxt.baseIdent + ")&";
                retStep.add(logApproxStr, "To find an approximate value of #" + cLogTxt.str + "#, use the formula #log「n」a=ln(a)/ln(n)#.");
                // The quotient of natural logs is evaluated as a whole in this second step.
                retStep.add(new CompoundExprStr(logApproxStr).toDecimalStr(), "Find the value of each expression using a calculator.");
            }
            else
            {
                retStep.add(cLogTxt.toDecimalStr(), "Find the value of each expression using a calculator.");
            }

            return retStep;
        }

        /// <summary>
        /// Replaces log(1) with coefficient*(0), keeping any denominator. The check on an empty
        /// string stops an empty inside from being treated as 1.
        /// </summary>
        private StepHolder checkLogOne()
        {
            //rule log(1)=0
            StepHolder retStep = new StepHolder();
            string logOneResult = null;
            string logOneExpl;
            //simplification so the logs are simple factors so the expand rules can be used
            if (cLogTxt.inside.isOne() & cLogTxt.inside.str != "")
            {
                logOneResult = cLogTxt.numerator.frontTerm.str + "(+0)";
                if (cLogTxt.IsFraction)
                {
                    logOneResult = logOneResult + "/" + cLogTxt.denominator.str;
                }
                logOneExpl = "The logarithm of #1# for any base is #0#.";
                retStep.add(logOneResult, logOneExpl);
            }

            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Replaces log base b of b with coefficient*(1). Equivalence is tested on the parsed
        /// expressions, so it does not depend on how the two strings are written.
        /// </summary>
        private StepHolder checkBaseEqualInside()
        {
            //log_x(x)=1
            StepHolder retStep = new StepHolder();

            if (cLogTxt.inside.get_isEquivalentTo(new CompoundPolyStr(cLogTxt.baseIdent)))
            {
                string resultStr = cLogTxt.numerator.frontTerm.str + "(+1)";
                if (cLogTxt.IsFraction)
                {
                    resultStr = resultStr + "/" + cLogTxt.denominator.str;
                }

                string loglogg = "The logarithm of any value for the base of the same value is #1#.";
                retStep.add(resultStr, loglogg);
            }

            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// A zero argument makes the whole problem Undefined. problemComplete tells every caller to
        /// stop applying rules.
        /// </summary>
        private StepHolder checkLogZero()
        {
            //http://en.wikipedia.org/wiki/Logarithm
            //http://www.sparknotes.com/math/algebra2/exponentialsandlogarithms/section2.rhtml
            
            //log can be one or positive, cannot be 0 or negative

            StepHolder retStep = new StepHolder();

            string logZeroResult = null;
            string logZeroExpl;
            if (cLogTxt.inside.isZero())
            {
                logZeroResult = "Undefined";
                logZeroExpl = "The logarithm of #0# is undefined.";
                retStep.add(logZeroResult, logZeroExpl);
                retStep.problemComplete = true;
            }

            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Gives the wording used in explanations. Base e is called the natural logarithm, and any
        /// other base is named with its value.
        /// </summary>
        private string getLogName(string baseIdent)
        {
            //need a specialized answer name
            return baseIdent == "e" ? "natural logarithm" : "logarithm base #" + baseIdent + "#";
        }

        /// <summary>
        /// Splits the log of a constant fraction with the quotient rule. The split is kept only if
        /// further expansion changed it and the result collapsed back to a single term. For
        /// example, log2(16/2) becomes log2(16)-log2(2), then 4-1, then 3.
        /// </summary>
        private StepHolder expandFraction()
        {
            //assume fractional non-variable term is not in a fraction by itself because the numerator/denominator removal was checked earlier

            StepHolder retStep = new StepHolder();
            CompoundExprStr insideCed = null;
            StepHolder logStepH = new StepHolder();

            //simplify fractional non-variable term
            if (!cLogTxt.inside.hasVariableNoConst & cLogTxt.inside.numberOfTerms == 1)
            {
                //get the whole term
                insideCed = cLogTxt.inside.getExpr(0);
                if (insideCed.str != "" && insideCed.IsFraction)
                {
                    string expandedLogStr = null;
                    expandedLogStr = "@log" + cLogTxt.baseWithMarks + "(" + insideCed.numerator.str + ")&-@log" + cLogTxt.baseWithMarks + "(" + insideCed.denominator.str + ")&";
                    logStepH.add(expandedLogStr, "Expand the fraction using the quotient rule of logarithms.  The rule states that #log(x/y)=log(x)-log(y)#.");
                    logStepH.merge(new LogPolyOper(expandedLogStr, probInfo).expand());
                    // If the result stays as several terms, the split is thrown away, so a
                    // constant fraction is never left as two unsimplified logs.
                    if (logStepH.last != expandedLogStr && logStepH.toPolyStr().numberOfTerms == 1)
                    {
                        retStep.merge(logStepH);
                        cLogTxt = new LogTermStr(retStep.last);
                    }
                }
            }

            return retStep;
        }

        /// <summary>
        /// Rewrites a constant argument as a perfect power and moves the exponent out in front. For
        /// example, log(8) becomes log(2^3), then 3log(2).
        /// </summary>
        private StepHolder checkRemoveConstant()
        {
            StepHolder retStep = new StepHolder();
            CompoundExprStr insideCed = null;
            if (cLogTxt.inside.numberOfTerms == 1)
            {
                //get the whole term
                insideCed = cLogTxt.inside.getExpr(0);
                if (insideCed.str != "" && insideCed.isNumber()) //only causes single answer where base is the first number
                {

                    ExprStr insideEs = new ExprStr(insideCed.str);

                    //adaptively find the largest possible root
                    for (int y = 10; y >= 2; y--)
                    {
                        if (insideEs.isPerfectRoot(y))
                        {
                            // This is the solver's root notation for the y-th root of the
                            // argument. For example, the cube root of 8 gives 2.
                            string solvedInside = new PolyOper("~;" + y + ";(" + insideCed.str + ")~", probInfo).simplify().last;

                            // A base whose decimal value is 10 is written without a base marker,
                            // because that is how the common log is shown.
                            string baseStr = new ExprStr(cLogTxt.baseIdent).toDecimal().Equals(10) ? "" : ProbChr.OPENBASE + cLogTxt.baseIdent + ProbChr.CLOSEBASE;
                            string resultStr = "@log" + baseStr + "(" + solvedInside + "^" + y + "^)&";
                            retStep.add(resultStr, "Rewrite #" + cLogTxt.str + "# as #" + resultStr + "#.");
                            if (cLogTxt.numerator.frontTerm.isOne)
                            {
                                // The exponent becomes the coefficient. An existing coefficient c
                                // is kept as (y*c) in front of the log.
                                retStep.startPoly = y + "@log" + baseStr + "(";
                            }
                            else
                            {
                                retStep.startPoly = "(" + y + "*" + cLogTxt.frontExpr.str + ")@log" + baseStr + "(";
                            }
                            retStep.endPoly = ")&";
                            retStep.add(solvedInside, "Remove the exponent of #" + y + "# from inside the log.");
                            cLogTxt = new LogTermStr(retStep.last);
                            break;
                        }
                    }
                }
            }

            return retStep;
        }

        /// <summary>
        /// Tries to remove the log completely. It handles log_b(b^n)=n, integer roots of constant
        /// fractions, negative and zero arguments, and decimal values for base 10 and base e. It
        /// also handles arguments where the base variable appears as a factor. Every branch needs
        /// the argument to be a single term.
        /// </summary>
        private StepHolder checkRemoveLog()
        {
            StepHolder retStep = new StepHolder();
            string logResult = "";
            string logExpl = "";
            CompoundExprStr insideCed = null;
            //if input is db@log@ this@ function needs to change to a new input so the log search function can find the nested log
            //only one term because user should use the distributive property of logarithms to expand terms
            if (cLogTxt.inside.numberOfTerms == 1)
            {
                //get the whole term
                insideCed = cLogTxt.inside.getExpr(0);
                if (insideCed.str != "")
                {
                    //examples are d@log@x,log@log@
                    //when no parenthesis around front term or the front term contains no constants or no exponents

                    if (insideCed.numFrontOnly())
                    {
                        if (!insideCed.numerator.frontTerm.hasVariableNotInExp())
                        {
                            // The constant in the argument equals the base. For example, log2(2^5)
                            // becomes coefficient*(5)*(1). Without a power, it becomes
                            // coefficient*(1).
                            if (insideCed.numerator.frontTerm.valu.numOnly() == cLogTxt.baseIdent)
                            {
                                logResult = insideCed.numerator.frontTerm.valu.power().str != "" ? cLogTxt.numerator.frontTerm.str + "(" + insideCed.numerator.frontTerm.valu.power().str + ")(+1)" : cLogTxt.numerator.frontTerm.str + "(+1)";

                                if (cLogTxt.IsFraction)
                                {
                                    logResult = logResult + "/" + cLogTxt.denominator.str;
                                }
                                logExpl = "When the base of a logarithm and the base of the exponent are the same, the result is the exponent of argument.";
                                retStep.add(logResult, logExpl);
                                cLogTxt = new LogTermStr(retStep.last);
                                return retStep;
                            }
                        }
                        else //dealing with an expression as an exponent
                        {
                            // Here the argument has a variable outside any exponent. An argument
                            // that is exactly the base gives +1.
                            if (insideCed.replaceFrontPlus() == cLogTxt.baseIdent)
                            {
                                logResult = "+1";
                                logExpl = "When the base of a logarithm and the base of the exponent are the same, the result is the exponent of argument.";
                                retStep.add(logResult, logExpl);
                                cLogTxt = new LogTermStr(retStep.last);
                                return retStep;
                            }
                            //when the base is just one variable, check if that variable is an exponent (examples: a^ln@a@ conditional, aa^ln@a@,ln@a^a@,ln@a^ln@a@@)
                            else if (new ExprStr(cLogTxt.baseIdent).variableCount == 1)
                            {
                                if (insideCed.frontExpr.numerator.valu.isOne) //checking for coefficients on factor
                                {
                                    int foundVariableNotInExpCount = 0;
                                    foreach (string insideVar in insideCed.numerator.frontTerm.varList())
                                    {
                                        if (insideCed.numerator.hasVarNotInExp(insideVar))
                                        {
                                            foundVariableNotInExpCount++;
                                            if (insideVar == cLogTxt.baseIdent) //use .valu for ABS, or if exact equation was entered only ln@lna@
                                            {
                                                logResult = insideCed.numerator.frontTerm.getPower(insideVar).str;
                                                if (logResult == "") { logResult = "+1"; }
                                                logExpl =
                                                    "When the base of a logarithm and the base of the exponent are the same, the result is the exponent of argument.";
                                                retStep.add(logResult, logExpl);
                                                cLogTxt = new LogTermStr(retStep.last);
                                            }
                                        }
                                    }
                                    //if single variable, can't remove
                                    if (foundVariableNotInExpCount == 1) { return retStep; }
                                }
                            }
                        }
                    }

                    //if the argument inside the log is a fraction and the base is not a fraction, then the fraction might be able to be a single number powered to the exponent used in the log
                    //for example: log_2_(16/2)=3 because 16/2 can be shown as a power of 2 raised to a natural number. 
                    //http://www.regentsprep.org/Regents/math/algtrig/ATE11/Logdif.htm

                    //fraction without constants and not a radical or exponential
                    if (insideCed.IsFraction & !insideCed.hasVariable() & !new ExprStr(cLogTxt.baseIdent).hasVariable())
                    {
                        double numAttempt = 0;
                        double denAttempt = 0;
                        double.Parse(insideCed.toDecimalStr());

                        string testFractionDen = insideCed.denominator.str;
                        string testFractionNum = insideCed.numerator.str;
                        double testBase = double.Parse(new ExprStr(cLogTxt.baseIdent).toDecimalStr());

                        // 10^(log10(n)/base) is n raised to 1/base, which is the base-th root of
                        // n, rounded. For example, with base 2 and numerator 16, this gives 4.
                        numAttempt = Math.Round(Math.Pow(10, Math.Log10(double.Parse(testFractionNum)) / testBase));
                        denAttempt = Math.Round(Math.Pow(10, Math.Log10(double.Parse(testFractionDen)) / testBase));

                        //check to make sure both calculations are integers, if one is not, then the answer is a recursive equation
                        if (Math.Pow(numAttempt, testBase) == double.Parse(testFractionNum))
                        {
                            if (Math.Pow(denAttempt, testBase) == double.Parse(testFractionDen))
                            {
                                logResult = numAttempt + "/" + denAttempt;
                            }
                            else
                            {
                                //write an equation and see if the equation has a solution that is not a recursive equation, if it is recursive, go on
                                if (!probInfo.dontCheckRemoveLogRecursiveEquation)
                                {
                                    // The equation base^x = argument is solved for x. Its answer
                                    // is the value of the log.
                                    logResult = "+" + cLogTxt.baseIdent + "^+x^=" + insideCed.str;
                                    // A clone is used so that setting the flag does not change the
                                    // caller's problem info.
                                    ProblemInfo subProbInfo = probInfo.clone(false);
                                    //set property that this particular sub equation only resolves to numeric answers, set within the subproblem input creation the value is set to stop recursive events
                                    subProbInfo.dontCheckRemoveLogRecursiveEquation = true;
                                    StepHolder equationSh = new EquationOperCore(logResult, subProbInfo, "x", "").Solve();
                                    //if the stephold result does not contain a log then it was successful, it should be option not to allow this action
                                    if (equationSh.rightSide().IndexOf("log") < 0)
                                    {
                                        logExpl = "The " + getLogName(cLogTxt.baseIdent) + " of #" + insideCed.str + "# is #" + equationSh.rightSide() + "# since #" + cLogTxt.baseIdent + "^" + equationSh.rightSide() + "^=" + insideCed.str + "#.";
                                        retStep.add(equationSh.rightSide(), logExpl);
                                    }
                                }
                            }
                        }
                    }
                    else if (insideCed.isNegative && !insideCed.hasVariable()) //negative number all log function with e base
                    {
                        logResult = "Undefined";
                        retStep.add(logResult, "The natural logarithm of a negative number is undefined because there is no real exponent of #e# that produces a negative value.");
                        retStep.problemComplete = true;
                    }
                    //numerical value without variables or powers can sometimes be calculated as a decimal
                    //http://www.regentsprep.org/Regents/math/algtrig/ATE11/Logdif.htm first problem
                    //only works with base 10 and base e at present
                    else if (!insideCed.hasVariable() & (insideCed.hasDecimal() | _makeDecimal) & (cLogTxt.baseIdent == "e" | cLogTxt.baseIdent == "10"))
                    {
                        retStep.startPoly = "@log" + ProbChr.OPENBASE + cLogTxt.baseIdent + ProbChr.CLOSEBASE + "(";
                        retStep.endPoly = ")&";
                        retStep.merge(new PolyOper(insideCed.str, probInfo).simplify());
                        //check after simplification if the insideCed has changed to a single decimal number
                        if (retStep.last != "")
                        {
                            // The argument is re-read after PolyOper has simplified it, so the
                            // value below comes from its simplified form.
                            insideCed = new LogTermStr(retStep.last).inside.getExpr(0);
                        }
                        if (!_noRemoveLog)
                        {
                            if (cLogTxt.baseIdent == "e")
                            {
                                logResult += Convert.ToString(Math.Log(double.Parse(insideCed.toDecimalStr())));
                            }
                            else if (cLogTxt.baseIdent == "10")
                            {
                                double logResultDouble = Math.Log10(double.Parse(insideCed.toDecimalStr()));
                                logResult += Convert.ToString(logResultDouble);
                            }

                            // The parentheses replace the log wrapper, so the decimal value takes
                            // the place of the whole log in the next step.
                            retStep.startPoly = "(";
                            retStep.endPoly = ")";
                            retStep.add(logResult, "The " + getLogName(cLogTxt.baseIdent) + " of #" + insideCed.str + "# is #" + logResult + "#.");
                        }
                    }
                    //http://www.regentsprep.org/Regents/math/algtrig/ATE11/Logdif.htm
                    //third example

                    //look for monomials with a constant and a variable.  This can help single variable inside logs simplify using the change of bases formula
                    //this is for variables
                    //ln@x^2@-ln@x@

                    else if (new MonomialStr(cLogTxt.baseIdent).hasConstant & !insideCed.hasLog && !cLogTxt.hasFraction)
                    {
                        if (insideCed.hasVariable(cLogTxt.baseIdent))
                        {
                            //test for inclusion as an exponent only
                            string testforexp = insideCed.numerator.frontTerm.getPower(cLogTxt.baseIdent, 1).str;
                            if (testforexp == "") { testforexp = "1"; }
                            logResult = cLogTxt.numerator.frontTerm.str + "(" + testforexp + ")";
                            if (!insideCed.getExprExceptVar(cLogTxt.baseIdent).isOne())
                            {
                                logResult = logResult + "(" + insideCed.getExprExceptVar(cLogTxt.baseIdent).str +
                                            ")";
                            }

                            logExpl = "The " + getLogName(cLogTxt.baseIdent) + " of #" + insideCed.str +
                                      "# is #" + testforexp + "#.";
                            retStep.add(logResult, logExpl);
                        }

                    }
                    //http://www.regentsprep.org/Regents/math/algtrig/ATE11/Logbase.htm

                    //don't want to get ln@x^2^@ as a result when solving for the variable
                    else if (!(insideCed.IsCompound | 
                                insideCed.hasLog | 
                                insideCed.hasVariable()) & 
                                !new ExprStr(cLogTxt.baseIdent).hasVariable() & 
                                !cLogTxt.hasVarInExp() &
                                !insideCed.numerator.frontTerm.valu.hasExp())
                    {
                            double resultDouble = insideCed.numerator.frontTerm.valu.ToDouble();

                            // Zero and negative constant arguments fall through to the Undefined
                            // branch below.
                            if (resultDouble > 0)
                            {
                                //try to identify the relationship between the log
                                double logx = 0;
                                ExprStr baseEs = new ExprStr(cLogTxt.baseIdent);
                                // A fractional, radical or compound base, or a fractional
                                // argument, has to be turned into a decimal before dividing
                                // natural logs. The simple case can parse the base directly.
                                if (!insideCed.hasVariable()&(new ExprStr(cLogTxt.baseIdent).IsFraction | insideCed.IsFraction | baseEs.hasRadical |
                                                              baseEs.IsCompound))
                                {
                                    double testDecNum = double.Parse(insideCed.toDecimalStr());
                                    double testBase = double.Parse(new ExprStr(cLogTxt.baseIdent).toDecimalStr());
                                    // Rounding to 6 places makes near-integers count as whole
                                    // numbers. For example, ln(8)/ln(2) comes out as
                                    // 2.9999999999999996, which rounds to 3.
                                    logx = Math.Round(Math.Log(testDecNum) / Math.Log(testBase), 6);
                                }
                                else
                                {
                                    logx = Math.Round(Math.Log(resultDouble) / Math.Log(double.Parse(cLogTxt.baseIdent)), 6);
                                }

                                // A non-integer value is only shown when the input already had
                                // decimals. Otherwise the log is left for the evaluate path or
                                // kept exact.
                                if (Convert.ToInt32(logx) == logx | 
                                    insideCed.hasDecimal() | 
                                    new ExprStr(cLogTxt.baseIdent).hasDecimal())
                                {
                                    //if the answer is to many decimal places it is not a whole number and the equation probably has a recursive solution
                                    //if the decimal result has a recursive solution, it will be calculated lower in the workOutRelationship function
                                    float convertedFloat = Convert.ToSingle(logx);
                                    logResult = cLogTxt.numerator.frontTerm.str + "(+" + convertedFloat + ")";
                                    logExpl = "The " + getLogName(cLogTxt.baseIdent) + " of #" +
                                              insideCed.str + "# is #" + convertedFloat + "#.";
                                     retStep.add(logResult, logExpl);
                                }
                                else if (probInfo.subject.solveMethod == "evaluate")
                                {
                                    retStep.merge(evaluateLogExpanded());
                                }
                            }
                            else
                            {
                                logExpl = "The " + getLogName(cLogTxt.baseIdent) + " of #" + insideCed.str + "# is undefined.";
                                retStep.add("Undefined", logExpl);
                                retStep.problemComplete = true;
                            }
                    }
                }
            }

            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Moves an exponent inside the log to the front (log(x^n)=n·log(x)). This applies to a
        /// single variable with a power, a constant with a variable power, or one parenthesised
        /// factor with a power. A radical becomes a power of 1/index. An exponent in the
        /// denominator is pulled out as a negative coefficient.
        /// </summary>
        private StepHolder pullOutExponent()
        {
            //pull out a variable exponent

            StepHolder retStep = new StepHolder();
            string insideVar = "";
            CompoundExprStr insideCed = null;
            MonomialStr insideMs = null;
            string pulledOutTerm = "";
            string pulledOutBase = "'";

            Explanation exp = new Explanation("The exponent of a factor inside a logarithm can be expanded to the front of the expression using the third law of logarithms. The third law of logarithms states that the logarithm of a power of {0} is equal to the exponent of that power times the logarithm of {0} ({1}).", new Variable("x"), new Equality(new Log(new Variable("b"), new Exponentiation(new Variable("x"), new Variable("n"), false, false), false), new Multiplication(new Variable("n"), new Log(new Variable("b"), new Variable("x"), false), true, true)));


            if (cLogTxt.inside.numberOfTerms == 1)
            {
                //get the whole term
                insideCed = cLogTxt.inside.getExpr(0);
                if (insideCed.numFrontOnly()) //numerator only
                {
                    insideMs = insideCed.numerator.frontTerm;
                    // A coefficient of 1 means the power belongs to the single variable.
                    // Otherwise, only a variable exponent on the constant is pulled out. Constant
                    // powers are handled by checkRemoveConstant instead.
                    if (insideMs.valu.isOne) //check for coefficient
                    {
                        if (insideMs.hasVariable() & insideMs.fullVarList().Count == 1) //single variable
                        {
                            insideVar = insideMs.getVar(0);
                            if (insideMs.getPower(insideVar).isNotOne)
                            {
                                pulledOutTerm = insideMs.getPower(insideVar).str;
                                pulledOutBase = insideVar;
                            }
                        }
                    }
                    else //check for coefficient with exponent
                    {
                        if (insideMs.valu.power().hasVariable())
                        {
                            pulledOutTerm = insideMs.valu.power().str;
                            pulledOutBase = insideMs.valu.numOnly();
                        }
                    }

                }
                else if (insideCed.numSingleFactOnly() & insideCed.numerator.getFactor(0).power.isNotOne)
                {
                    pulledOutTerm = insideCed.numerator.getFactor(0).power.str;
                    pulledOutBase = insideCed.numerator.getFactor(0).insideParen.str;
                }
                else
                {
                    // A radical is first shown as a fractional power and then as log(...)/index.
                    // The method returns straight away, so the exponent path below is not applied
                    // to it.
                    if (insideCed.isRadical) //convert radical to pow search function
                    {
                        RadicalExprStr insideRad = new RadicalExprStr(insideCed.str);
                        string resultStr;
                        ProbStep radicalStep;

                        resultStr =
                                  "@log" + cLogTxt.baseWithMarks + "((" + insideRad.insideRadicalParen + ")^1/" + insideRad.index + "^)&";
                        radicalStep = new ProbStep();
                        radicalStep.Add(new Explanation("The radical term can be rewritten as a fractional exponent ({0} over the index of the radical).", 1));
                        radicalStep.Add(new Explanation("{0}", resultStr));
                        retStep.Add(radicalStep);

                        resultStr =
                                   "@log" + cLogTxt.baseWithMarks + "(" + insideRad.insideRadicalParen + ")&/" + insideRad.index;
                        radicalStep = new ProbStep();
                        radicalStep.Add(new Explanation("The exponent of a radical is {0} over the index of the radical.", RationalNumber.One));
                        radicalStep.Add(new Explanation("{0}", resultStr));
                        retStep.Add(radicalStep);

                        cLogTxt = new LogTermStr(retStep.last);
                        return retStep;
                    }
                    else //check for exponents in the denominator
                    {
                        if (insideCed.denFrontOnly()) //denominator only
                        {
                            insideMs = insideCed.denominator.frontTerm;
                            if (insideMs.valu.isOne) //check for coefficient
                            {
                                if (insideMs.hasVariable() & insideMs.varList().Count == 1) //single variable
                                {
                                    insideVar = insideMs.getVar(0);
                                    if (insideMs.getPower(insideVar).isNotOne)
                                    {
                                        // A power in the denominator is pulled out with a minus
                                        // sign, because log(1/x^n) = -n·log(x).
                                        pulledOutTerm = "-" + insideMs.getPower(insideVar).removeFrontOper();
                                        pulledOutBase = insideVar;
                                    }
                                }
                            }
                            else //check for coefficient with exponent
                            {
                                if (insideMs.valu.hasVarInExp())
                                {
                                    pulledOutTerm = "-(" + insideMs.valu.power(false).str + ")";
                                    pulledOutBase = insideMs.valu.numOnly();
                                }
                            }

                        }
                        else if (insideCed.denSingleFactOnly() & insideCed.denominator.getFactor(0).power.isNotOne)
                        {
                            pulledOutTerm = "-" + insideCed.denominator.getFactor(0).power.removeFrontOper();
                            pulledOutBase = insideCed.denominator.getFactor(0).insideParen.str;
                        }
                    }
                }

                // An empty pulledOutTerm means no exponent was found and nothing changes.
                if (pulledOutTerm != "")
                {
                    Node power = SolverParser.MakeNode(pulledOutTerm);
                    Node @base = SolverParser.MakeNode(cLogTxt.getBase());
                    Node value = SolverParser.MakeNode(pulledOutBase);

                    Node answer;

                    if(cLogTxt.numerator.frontTerm.isOne)
                    {
                        // A fractional or multi-term exponent is wrapped in parentheses so that
                        // multiplying by the log keeps it grouped. For example, (a+b)log(x) rather
                        // than a+b·log(x).
                        if (new ExprStr(pulledOutTerm).IsFraction)
                        {
                            answer = new ParenthesesLiteral(new Multiplication(power, new Log(@base, value, false), false));
                        }
                        else if(new PolyStr(pulledOutTerm).numberOfTerms > 1)
                        {
                            answer = new ParenthesesLiteral(new Multiplication(new ParenthesesLiteral(power), new Log(@base, value, false), true, true));
                        }
                        else
                        {
                            answer = new ParenthesesLiteral(new Multiplication(power, new Log(@base, value, false), true, true));
                        }
                    }
                    else
                    {
                        // With a coefficient c, the product becomes (c*n)·log(x), so the
                        // coefficient and the exponent are joined into one front factor.
                        answer = new Multiplication(new ParenthesesLiteral(new Multiplication(SolverParser.MakeNode(cLogTxt.numerator.frontTerm.str), power, false)), new Log(@base, value, false), true, true);
                    }
                    
                    ProbStep answerStep = new ProbStep();
                    answerStep.Add(exp);
                    answerStep.Add(new Explanation("{0}", answer));
                    retStep.Add(answerStep);
                
                    cLogTxt = new LogTermStr(answer.ToSolverFormatUndecorated());
                }
            }
            //there could be flat out better answer here, simplify inside the front term after expansion to cover (^)(a^(^)/^21^)@log@
            if (retStep.last != "")
            {
                cLogTxt = new LogTermStr(retStep.last);
                PolyOper po = new PolyOper(new FactorStr(retStep.last).insideParen.str, probInfo) { DontCombineLogl = true };
                retStep.startPoly = "(";
                retStep.endPoly = ")";
                retStep.merge(po.simplify());
                cLogTxt = new LogTermStr(retStep.last);
            }

            return retStep;
        }

        /// <summary>
        /// Splits the log of a product or quotient into a sum or difference of logs: one log for
        /// the constant, one for each variable with its power, and one for each factor. Numerator
        /// pieces are added and denominator pieces are subtracted.
        /// </summary>
        public StepHolder logProductRule()
        {
            //simplify terms to find a result, for example, logx^2y^3-logx^2y - third answer returns 2@log@y
            //http://www.sparknotes.com/math/algebra2/exponentialsandlogarithms/section2.rhtml
            //http://en.wikipedia.org/wiki/Logarithm
            
            StepHolder retStep = new StepHolder();
            string productRuleExpl = null;
            string productRuleResult = null;
            CompoundExprStr insideCed = null;
            int replaceCount = 0;

            productRuleExpl = "The logarithm of a product is equal to the sum of the logarithms of each factor (#log(xy)=log(x)+log(y)#). " +
                          "The logarithm of a division is equal to the difference of the logarithms of each factor (#log(x/y)=log(x)-log(y)#).";

            productRuleResult = "";

            if (cLogTxt.inside.numberOfTerms == 1)
            {
                // numerator or denominator must have factors
                insideCed = cLogTxt.inside.getExpr(0);
                string numTest = cLogTxt.numerator.frontTerm.str == "" & cLogTxt.numerator.FactorCount == 2 ? cLogTxt.numerator.getFactor(0).str : cLogTxt.numerator.frontTerm.str;
                string denTest = cLogTxt.denominator.frontTerm.str == "" & cLogTxt.numerator.FactorCount == 2 ? cLogTxt.numerator.getFactor(0).str : cLogTxt.denominator.frontTerm.str;

                //work on the numerator
                if (!insideCed.numerator.frontTerm.valu.isOne & (!insideCed.numerator.frontTerm.isNegative | insideCed.numerator.frontTerm.hasVariable()) && !insideCed.numerator.frontTerm.valu.isNegative())
                {
                    productRuleResult += new ExprStr(numTest + logTxt(insideCed.numerator.frontTerm.valu.str, true)).addplus();
                    replaceCount += 1;
                }
                foreach (string var in insideCed.numerator.frontTerm.fullVarList())
                {
                    productRuleResult += new ExprStr(numTest + logTxt("+" + var + insideCed.numerator.frontTerm.getPowerWithCarets(var), true)).addplus();
                    replaceCount += 1;
                }
                foreach (FactorStr insideFstr in insideCed.numerator.getFactors())
                {
                    productRuleResult += new ExprStr(numTest + logTxt(insideFstr.str, true)).addplus();
                    replaceCount += 1;
                }
                //work on the denominator
                if (!insideCed.denominator.frontTerm.valu.isOne)
                {
                    productRuleResult = productRuleResult + "-" +
                                        new MonomialStr(denTest + logTxt(insideCed.denominator.frontTerm.valu.str, true)).absNoSign();
                    replaceCount += 1;
                }
                foreach (string var in insideCed.denominator.frontTerm.fullVarList())
                {
                    productRuleResult = productRuleResult + "-" +
                                        new MonomialStr(denTest + logTxt("+" + var + insideCed.denominator.frontTerm.getPowerWithCarets(var), true)).absNoSign();
                    replaceCount += 1;
                }
                foreach (FactorStr insideFstr in insideCed.denominator.getFactors())
                {
                    productRuleResult = productRuleResult + "-" +
                                        new MonomialStr(denTest + logTxt(insideFstr.str, true)).absNoSign();
                    replaceCount += 1;
                }

            }
            else if (cLogTxt.inside.numberOfTerms == 2) //use distributive property
            {
                //if a couple of the logs have been simplified as ~c0;1.623791e+00~@+log@c2^3c3^d^@10&@+log@c0^3c3^d^@10&@+log@cc3^d^@@10&
                //the answer would be 3@log@c2^+3c3^+3c3^d^+d@@10&@-3@log@c0^+3c3^+3c3^d^+d@@10&@+@log@c+c3^+c3^d^+d@@10&
                //this answer is almost right but a couple scenes are needed to reduce this to the final answer
                //first step is to find common factors (c3^ and d) and collect (3+3+1=7), putting the d inside, factoring out c3^d changing the log to @log@cc2^3^@-@log@cc0^3^@
                //from there the quotient rule pulls out of the log
                //it takes awhile, but the product rule does its job

                insideCed = cLogTxt.inside.getExpr(0);
                if (cLogTxt.inside.getExpr(1).oper == "*")
                {
                    //each ced term
                    foreach (CompoundExprStr thisInsideCed in cLogTxt.inside.getExprAll())
                    {
                        productRuleResult = productRuleResult + "@log" +
                                            cLogTxt.baseWithMarks + "(" +
                                            thisInsideCed.str.Replace("*-", "-").Replace("*", "+") + ")&" + "+";
                    }
                    productRuleResult = productRuleResult.TrimEnd('+');

                    retStep.add(productRuleResult, productRuleExpl);
                }

            }

            // The result is used only when at least two pieces came out and it differs from the
            // input. Splitting a single factor would give the same term back and loop forever in
            // expand.
            if (replaceCount > 1 & productRuleResult != "" && new ExprStr(productRuleResult).replaceFrontPlus() != cLogTxt.replaceFrontPlus())
            {
                productRuleResult = new ExprStr(productRuleResult).replaceFrontPlus();
                retStep.add(productRuleResult, productRuleExpl);
                if (retStep.last != "")
                {
                    cLogTxt = new LogTermStr(retStep.last);
                }
            }

            return retStep;
        }

        /// <summary>
        /// Wraps inside in this term's log and base. Parentheses are only added when inside does
        /// not already have them. noFrontPlus leaves out the leading "+".
        /// </summary>
        private string logTxt(string inside, bool noFrontPlus)
        {
            string logExpression = null;
            if (inside.StartsWith("(") && inside.EndsWith(")"))
            {
                logExpression = "@log" + cLogTxt.baseWithMarks + inside + "&";
            }
            else
            {
                logExpression = "@log" + cLogTxt.baseWithMarks + "(" + inside + ")&";
            }

            if (!noFrontPlus)
            {
                logExpression = "+" + logExpression;
            }

            return logExpression;
        }

        /// <summary>
        /// Evaluates log_b(a) as log10(a)/log10(b), so a single decimal value can be shown. It is
        /// reached from checkRemoveLog only when the solve method is "evaluate".
        /// </summary>
        public StepHolder evaluateLogExpanded()
        {
            //this function only transliterates the logs into base 10 logarithms so there can be a single decimal at the end
            //this function only enabled when the evaluate setting chosen

            StepHolder retStep = new StepHolder();

            string lnLog0 = "@log" + ProbChr.OPENBASE + "10" + ProbChr.CLOSEBASE + "(" + cLogTxt.inside.str + ")&";
            string lnLog1 = "@log" + ProbChr.OPENBASE + "10" + ProbChr.CLOSEBASE + "(" + cLogTxt.baseIdent + ")&";
            //same operator will cause recursive function problem
            LogExprOper logStatement0 = new LogExprOper(lnLog0, probInfo, true, false);
            LogExprOper logStatement1 = new LogExprOper(lnLog1, probInfo, true, false);

            PolyOper po = new PolyOper(logStatement0.logApprox().last + "/" + logStatement1.logApprox().last, probInfo);
            ExprStr statementExpr = new ExprStr(po.simplify().last);

            //if the result can be represented as a decimal fraction, show the decimal fraction
            ExprStr statementDecAsFrac = statementExpr.convertDecFrac();

            // The change-of-base step is shown only when an explicit base other than 10 or e is
            // present. For the other bases, the value is shown directly.
            if (cLogTxt.hasBase && cLogTxt.baseIdent != "10" && cLogTxt.baseIdent != "e")
            {
                string logChangeLaw = "@log" + ProbChr.OPENBASE + "b" + ProbChr.CLOSEBASE + "(a)&=@log" + ProbChr.OPENBASE + "d" + ProbChr.CLOSEBASE + "(a)&/@log" + ProbChr.OPENBASE + "d" + ProbChr.CLOSEBASE + "(b)&";
                retStep.add(lnLog0 + "/" + lnLog1, @"To change the base of a logarithm into base #10#, use the identity #" + logChangeLaw + "# where #d# is #10#. In this case, #a# is #" + cLogTxt.inside.str + "# and #b# is #" + cLogTxt.baseIdent + "#.");
            }

            // An empty decimal-fraction form means the value cannot be shown as a fraction, so the
            // plain decimal is used instead.
            if (statementDecAsFrac.str == "")
            {
                retStep.add(statementExpr.toDecimalStr(), @"Solve the resulting logarithm.");
            }
            else
            {
                retStep.add(statementDecAsFrac.str, @"Solve the resulting logarithm.");
            }

            return retStep;
        }
    }
}
