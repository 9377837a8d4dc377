/*
 * Rewrites one logarithmic term, which may be a fraction with a coefficient and log factors in the
 * numerator and the denominator, as a series of explained steps. Most operations build a
 * StepHolder and set startPoly and endPoly to the text around the factor being rewritten. They
 * hand that factor to LogTermOper, or hand the whole term to PolyOper, LogPolyOper or
 * CompoundPolyOper, then merge the result. They then replace cLogTxt with the last step so later
 * calls on the same instance continue from the rewritten form. simplify chains expansion,
 * placeholder substitution, pullInFactors and simpLogTerm in that order. The IOperations members
 * forward to the lower-case methods.
 */
#region

using System;
using System.Collections;
using Solver;
using Solver.Calculus;
using Solver.Core;
using Solver.Input;
using Solver2.Parser;
using Solver2.Operators.BinaryOperators;

#endregion

namespace Solver
{
    internal class LogExprOper : ExprOperBase, IOperations
    {
        /// <summary>
        /// The term being worked on. It is reassigned after most operations, so the order of calls
        /// on one instance matters.
        /// </summary>
        private LogTermStr cLogTxt;
        /// <summary>
        /// Forwarded to LogTermOper by logApprox and expandOnce. It stays false with the
        /// two-argument constructor.
        /// </summary>
        private readonly bool _makeDecimal;
        /// <summary>
        /// When set, pullInFactors returns an empty StepHolder. It stays false with the
        /// two-argument constructor.
        /// </summary>
        private readonly bool _noExpand;

        public LogExprOper(string inStr, ProblemInfo pInfo)
        {
            cLogTxt = new LogTermStr(inStr);
            probInfo = pInfo;
        }

        public LogExprOper(string inStr, ProblemInfo pInfo, bool makeDecimal, bool noExpand)
        {
            cLogTxt = new LogTermStr(inStr);
            _makeDecimal = makeDecimal;
            _noExpand = noExpand;
            probInfo = pInfo;
        }

        /// <summary>
        /// Produces no steps for a log term.
        /// </summary>
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            return (new StepHolder());
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        /// <summary>
        /// Applies the power law of logarithms in reverse. The numerator coefficient and other
        /// non-log factors become an exponent on the log's argument, and a constant denominator
        /// becomes a reciprocal exponent. For example, a coefficient 3 on a log of x gives a log of
        /// x^3^, and a denominator 2 then adds ^(+1/2)^ to that argument.
        /// </summary>
        public StepHolder pullInFactors(bool forceNegOne, bool dontRemoveLog)
        {
            var subStep = new StepHolder();
            var pow = "";
            var inner = "";
            string str_hold;
            var innerTerm = new LogTermStr();
            // This check comes first, so no step at all is produced when expansion is disabled.
            if (_noExpand)
            {
                return subStep;
            }
            if (cLogTxt.numerator.hasLogFactor() & !_noExpand)
            {
                // pow starts from the coefficient and every non-log factor is appended to it.
                // innerTerm keeps the last log factor seen, so with several log factors only the
                // last one receives the power.
                pow = cLogTxt.numerator.frontTerm.str;

                foreach (FactorStr f in cLogTxt.numerator.getFactors())
                {
                    if (!f.isLogFactor())
                    {
                        pow += f.str;
                        continue;
                    }
                    inner += f.str;
                    innerTerm = new LogTermStr(f.str);
                }
            }
            // A coefficient of 1 needs no rewrite. -1 is pulled in only when forceNegOne is set,
            // so by default a negated log keeps its sign outside.
            if (!new ExprStr(pow).isOne())
            {
                if ((new ExprStr(pow).isNegOne() & forceNegOne) | !new ExprStr(pow).isNegOne())
                {
                    if (pow != "")
                    {
                        // A coefficient that already carries an exponent of its own is left
                        // outside the log.
                        if (!new ExprStr(pow).hasExp)
                        {
                            string powL = null;
                            // A bare minus sign as the coefficient stands for -1 in the exponent.
                            if (pow == "-")
                            {
                                pow = "-1";
                            }
                            var powPoly = new PolyStr(pow);
                            // Exponents with several terms, a fraction or a compound part are
                            // parenthesized so the whole expression is the power: 1/2 gives
                            // ^(1/2)^, while 3 gives ^3^.
                            if (powPoly.numberOfTerms > 1 | powPoly.hasFraction | powPoly.IsCompound)
                            {
                                powL = "^(" + pow + ")^";
                            }
                            else
                            {
                                powL = "^" + pow + "^";
                            }
                            // A one-character argument such as x takes the power directly. Longer
                            // arguments are wrapped so the power applies to all of them.
                            if (innerTerm.inside.replaceFrontPlus().Length == 1)
                            {
                                powL = innerTerm.inside.replaceFrontPlus() + powL;
                            }
                            else
                            {
                                powL = "(" + innerTerm.inside.str + ")" + powL;
                            }
                            str_hold = "+@log" + innerTerm.baseWithMarks + innerTerm.getOpenParen + powL + innerTerm.getCloseParen + "&";
                            // At this stage the denominator stays outside the new log; the second
                            // block moves it in.
                            if (cLogTxt.IsFraction)
                            {
                                subStep.endPoly += "/" + cLogTxt.denominator.str;
                            }
                            subStep.startPoly = "+";
                            subStep.add(str_hold,
                                "Simplify #" + cLogTxt.str + "# by moving all terms inside the logarithm. The third law of logarithms states that the logarithm of a power of #x# is equal to the exponent of that power times the logarithm of #x# (#@log[b](x^n^)&=n@log[b](x)&#).");
                            // The new log is simplified at once. Its leading operator is removed
                            // because startPoly already supplies the sign.
                            StepHolder processed_step = new LogTermOper(str_hold, probInfo, false, false).simplify();
                            processed_step.removeFrontOper();
                            subStep.merge(processed_step);
                            // innerTerm is taken from the unsimplified string, so the denominator
                            // step below builds on the log with the power just pulled in.
                            innerTerm = new LogTermStr(str_hold);
                        }
                    }
                }
            }

            // Runs only when a numerator log factor was found, since innerTerm stays empty
            // otherwise.
            if (cLogTxt.IsFraction && innerTerm.str != "")
            {
                pow = cLogTxt.oper;

                // Only a constant denominator can become an exponent. With a variable or a log in
                // it, pow keeps just the sign, and the guard below skips the step.
                if (!cLogTxt.denominator.hasLogFactor() & !cLogTxt.denominator.hasVariable())
                {
                    if (!cLogTxt.denominator.frontTerm.isOne)
                    {
                        pow = pow + "/" + cLogTxt.denominator.frontTerm.replaceFrontPlus();
                    }
                    foreach (FactorStr f in cLogTxt.denominator.getFactors())
                    {
                        if (!f.isLogFactor())
                        {
                            pow += f.str;
                        }
                    }
                }
                // A sign followed directly by a slash gets an explicit 1, so a positive term over
                // 2 yields +1/2.
                pow = new ExprStr(pow).addplus();
                pow = pow.Replace("+/", "+1/");
                pow = pow.Replace("-/", "-1/");
                // A pow that is only an operator means there was nothing to move in.
                if (pow != "" & pow != "+" & pow != "*" & pow != "-")
                {
                    if (innerTerm.inside.replaceFrontPlus().Length > 1)
                    {
                        str_hold = "+@log" + innerTerm.baseWithMarks + innerTerm.getOpenParen + "(" + innerTerm.inside.str + ")";
                    }
                    else
                    {
                        str_hold = "+@log" + innerTerm.baseWithMarks + innerTerm.getOpenParen + innerTerm.inside.str;
                    }
                    str_hold = str_hold + "^(" + pow + ")^" + innerTerm.getCloseParen + "&";

                    // endPoly is cleared because the denominator now lives inside the log.
                    subStep.endPoly = "";
                    subStep.add(str_hold,
                                "Simplify #" + cLogTxt.str + "# by moving all denominator terms inside the logarithm. The third law of logarithms states that the logarithm of a power of #x# is equal to the exponent of that power times the logarithm of #x# (#@log[b](x^-n^)&=@log[b](x)&/n#).");
                }
            }
            // cLogTxt moves to the last step so later operations see the pulled-in form.
            if (subStep.last != "")
            {
                cLogTxt = new LogTermStr(subStep.last);
            }
            return subStep;
        }

        /// <summary>
        /// The convenience overloads default forceNegOne and dontRemoveLog to false.
        /// </summary>
        public StepHolder pullInFactors()
        {
            return pullInFactors(false);
        }

        public StepHolder pullInFactors(bool forceNegOne)
        {
            return pullInFactors(forceNegOne, false);
        }

        /// <summary>
        /// Approximates the first log factor of the numerator, then the first of the denominator,
        /// each through LogTermOper.logApprox with _makeDecimal. Coefficients and other factors are
        /// kept around the result as text.
        /// </summary>
        public StepHolder logApprox()
        {
            var ret = new StepHolder();
            if (cLogTxt.numerator.hasLogFactor())
            {
                // With unit coefficients only the sign is prefixed. Otherwise the coefficient and
                // the approximated factor are grouped in parentheses so the product stays intact.
                if ((cLogTxt.numerator.frontTerm.isOne) & (cLogTxt.denominator.frontTerm.isOne))
                {
                    ret.startPoly = cLogTxt.numerator.frontTerm.addplus();
                }
                else
                {
                    ret.startPoly = "+(" + cLogTxt.numerator.frontTerm.addplus();
                    ret.endPoly = ")";
                }
                if (cLogTxt.IsFraction)
                {
                    ret.endPoly += "/" + cLogTxt.denominator.str;
                }
                foreach (FactorStr f in cLogTxt.numerator.getFactors())
                {
                    if (f.isLogFactor())
                    {
                        // Only the first log factor is approximated; the loop stops after it.
                        StepHolder recur = new LogTermOper(f.str, probInfo, _makeDecimal, false).logApprox();
                        ret.merge(recur);
                        break;
                    }
                    // Non-log factors before the first log are kept as prefix text. Each one
                    // is appended to the prefix.
                    ret.startPoly += f.str;
                }
            }
            // cLogTxt is refreshed before the denominator pass so that pass builds its prefix from
            // the already approximated numerator.
            if (ret.last != "")
            {
                cLogTxt = new LogTermStr(ret.last);
            }
            if (ret.problemComplete)
            {
                return ret;
            }
            // The denominator's coefficient is written without its sign because the numerator text
            // already carries the sign.
            if (cLogTxt.denominator.hasLogFactor())
            {
                ret.startPoly = cLogTxt.numerator.str + "/";
                if (cLogTxt.denominator.frontTerm.isOne)
                {
                    ret.endPoly = "";
                }
                else
                {
                    ret.startPoly += "(" + cLogTxt.denominator.frontTerm.absNoSign();
                    ret.endPoly = ")";
                }
                foreach (FactorStr f in cLogTxt.denominator.getFactors())
                {
                    if (f.isLogFactor())
                    {
                        ret.merge(new LogTermOper(f.str, probInfo, _makeDecimal, false).logApprox());
                        break;
                    }
                    ret.startPoly += f.str;
                }
            }
            return ret;
        }

        /// <summary>
        /// Tries expansion first, then placeholder substitution and polynomial simplification, then
        /// pullInFactors, and finally simpLogTerm. It returns early whenever a step reports the
        /// problem complete.
        /// </summary>
        public StepHolder simplify(bool noRecursive)
        {
            var ret = new StepHolder();
            string tmp;
            var ff = new StepReplacer();
            var sExp = new StepHolder();
            // The expansion runs on a new LogExprOper built from the string and problem info only,
            // so _makeDecimal and _noExpand do not affect it.
            sExp.merge(new LogExprOper(cLogTxt.str, probInfo).expand());
            // An expansion into several terms is expanded term by term, and if any term has lost
            // its log, that result is returned. Otherwise these expansion steps are not merged,
            // and work continues on the unexpanded term.
            if (sExp.toPolyStr().numberOfTerms > 1)
            {
                sExp.merge(new LogPolyOper(sExp.last, probInfo).expand());
                foreach (CompoundExprStr ee in sExp.toCompoundPolyStr().getExprAll())
                {
                    if (!ee.hasLog)
                    {
                        ret.merge(sExp);
                        cLogTxt = new LogTermStr(ret.last);
                        return ret;
                    }
                }
            }
            else if (!sExp.toPolyStr().hasLog && sExp.stepCount > 0)
            {
                // A single term with no log left, reached after at least one step, is finished as
                // an ordinary polynomial. lastOrOriginal covers the case where that simplification
                // adds no step.
                ret.merge(sExp);
                ret.merge(new PolyOper(sExp.toPolyStr().str, probInfo).simplify(false));
                cLogTxt = new LogTermStr(ret.lastOrOriginal(sExp.toPolyStr().str));
            }

            // Substitution runs only for a single log whose argument contains no nested log.
            if ((!cLogTxt.hasMoreThanOneLog) & !cLogTxt.inside.hasLog)
            {
                // replaceOutExpr returns the term with parts replaced by variables recorded in
                // ff.used. If the text changed, the reduced form is simplified as a polynomial,
                // and each variable is then restored to its value from get_val.
                tmp = ff.replaceOutExpr(new CompoundPolyStr(cLogTxt.str));
                if (cLogTxt.str != tmp)
                {
                    ret.merge(new PolyOper(tmp, probInfo) { NoDoubleTriple = false }.simplify(false));
                    if (ret.last != "")
                    {
                        foreach (string v in ff.used)
                        {
                            ret.replaceVarWithValue(v, ff.get_val(v));
                        }
                        cLogTxt = new LogTermStr(ret.last);
                    }
                }
                if (ret.problemComplete)
                {
                    return ret;
                }
                //Don't pull in factors for calc problems, it messes everything up.
                if (!probInfo.pName.isCalculus | !cLogTxt.hasVariableNoConst)
                {
                    ret.merge(pullInFactors());
                }
            }

            if (ret.problemComplete)
            {
                return ret;
            }

            // simpLogTerm runs last so it sees cLogTxt after the expansion and the pulled-in
            // factors.
            ret.merge(simpLogTerm());
            return ret;
        }

        StepHolder IOperations.Simplify()
        {
            return simplify(false);
        }

        public StepHolder simplifyForLimit(string var)
        {
            return (new StepHolder());
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }

        /// <summary>
        /// Picks the differentiation rule by where var occurs. The quotient rule applies when the
        /// denominator contains var. The chain rule or LogTermOper applies when the numerator is
        /// one log, possibly with a coefficient free of var and of the implicit function variable.
        /// The product rule over the numerator applies otherwise. cLogTxt is not updated.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            var ret = new StepHolder();
            if (cLogTxt.denominator.hasVariable(var))
            {
                ret.merge(quotientRule(cLogTxt, var, implicitIdent, usedName));
            }
            else if ((cLogTxt.numerator.singleFactorOnly()) | ((cLogTxt.numerator.FactorCount == 1) &&
                                                               !cLogTxt.numerator.frontTerm.hasVariable(var) &&
                                                               (!cLogTxt.numerator.frontTerm.hasVariable(
                                                                   implicitIdent.FunctionVar))))
            {
                // A power other than 1 makes the log the outer function of a chain rule, with the
                // argument as the inner part and that power applied.
                if (cLogTxt.power.isNotOne)
                {
                    ret.merge(chainRule(cLogTxt, "log" + cLogTxt.baseWithMarks, var, implicitIdent, cLogTxt.inside,
                                        cLogTxt.power, usedName));
                }
                else
                {
                    ret.merge(new LogTermOper(cLogTxt.str, probInfo, false, false).derivative(var, implicitIdent,
                                                                                              usedName));
                }
            }
            else
            {
                //numerator.frontTerm has the variable, but numerator has multiple factors
                {
                    ret.merge(productRule(cLogTxt.numerator, var, implicitIdent, usedName));
                }
            }
            return ret;
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        /// <summary>
        /// Substitutes the limit value for var throughout the term and expands the result as a sum
        /// of logs. cLogTxt keeps the unsubstituted term.
        /// </summary>
        public StepHolder evaluatelimit(string lim, string var)
        {
            var ret = new StepHolder();
            var ff = new StepReplacer();
            string tmp;
            tmp = cLogTxt.Substitute(var, lim, false);
            ret.merge(new LogPolyOper(tmp, probInfo).expand());
            return ret;
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluatelimit(lim, var);
        }

        /// <summary>
        /// Simplifies each log factor of the numerator, then of the denominator, through
        /// LogTermOper.simplify, using decimal mode when the term already has decimals. vhold
        /// collects the factors already handled, in rewritten form when a step was produced. This
        /// lets each sub-step appear inside the term built so far, with getRemainingFactors
        /// supplying the text after the current factor.
        /// </summary>
        public StepHolder simpInsideConstant()
        {
            var vhold = "";
            var steptemp = new StepHolder();
            if (cLogTxt.numerator.FactorCount >= 2)
            {
                foreach (FactorStr f in cLogTxt.numerator.getFactors())
                {
                    steptemp.startPoly = cLogTxt.numerator.frontTerm.str + "(" + vhold;
                    steptemp.endPoly = ")" + cLogTxt.numerator.getRemainingFactors(f);
                    if (cLogTxt.IsFraction)
                    {
                        steptemp.endPoly += "/" + cLogTxt.denominator.str;
                    }
                    if (f.isLogFactor())
                    {
                        StepHolder sOb = new LogTermOper(f.str, probInfo, cLogTxt.hasDecimal(), false).simplify();
                        steptemp.merge(sOb);
                        if (sOb.last != "")
                        {
                            vhold += sOb.last;
                        }
                        else
                        {
                            vhold += f.str;
                        }
                    }
                    else
                    {
                        vhold += f.str;
                    }
                }
            }
            else
            {
                // A single-factor numerator keeps its coefficient only when it is not 1.
                steptemp.startPoly = cLogTxt.numerator.frontTerm.isOne ? "" : cLogTxt.numerator.frontTerm.str;
                if (cLogTxt.IsFraction)
                {
                    steptemp.endPoly += "/" + cLogTxt.denominator.str;
                }
                var term = cLogTxt.numerator.getFactor(0);
                if (term.str != "" && term.isLogFactor())
                {
                    StepHolder sOb = new LogTermOper(term.str, probInfo, cLogTxt.hasDecimal(), false).simplify();
                    steptemp.merge(sOb);
                }
            }
            // cLogTxt is refreshed between the passes so the denominator pass prefixes the
            // simplified numerator.
            if (steptemp.last != "")
            {
                cLogTxt = new LogTermStr(steptemp.last);
            }
            // vhold restarts empty for the denominator factors.
            vhold = "";
            foreach (FactorStr f in cLogTxt.denominator.getFactors())
            {
                steptemp.startPoly = cLogTxt.numerator.str + "/" + cLogTxt.denominator.frontTerm.str + vhold;
                steptemp.endPoly = cLogTxt.denominator.getRemainingFactors(f);
                if (f.isLogFactor())
                {
                    StepHolder sOb = new LogTermOper(f.str, probInfo, cLogTxt.hasDecimal(), false).simplify();
                    steptemp.merge(sOb);
                    if (sOb.last != "")
                    {
                        vhold += sOb.last;
                    }
                    else
                    {
                        vhold += f.str;
                    }
                }
                else
                {
                    vhold += f.str;
                }
            }
            if (steptemp.last != "")
            {
                cLogTxt = new LogTermStr(steptemp.last);
            }
            return steptemp;
        }

        /// <summary>
        /// Hands a bare log to LogTermOper.simplify, and does the same for a fraction whose
        /// numerator or denominator is a bare log. The sign is prefixed, and the other part of the
        /// fraction is kept as surrounding text.
        /// </summary>
        public StepHolder simpLogTerm()
        {
            var ret = new StepHolder();
            //For 1/log(x) simplification
            if (cLogTxt.isJustLogTerm)
            {
                ret.startPoly = cLogTxt.oper;
                ret.merge(new LogTermOper(cLogTxt.str, probInfo, cLogTxt.hasDecimal(), false).simplify());
            }
            if (cLogTxt.IsFraction)
            {
                if (cLogTxt.numerator.isJustLogTerm)
                {
                    ret.startPoly = cLogTxt.oper;
                    if (cLogTxt.IsFraction)
                    {
                        ret.endPoly = "/" + cLogTxt.denominator.str;
                    }
                    ret.merge(new LogTermOper(cLogTxt.numerator.str, probInfo, cLogTxt.hasDecimal(), false).simplify());
                    // Refreshed here so the denominator check reads the simplified numerator.
                    if (ret.last != "")
                    {
                        cLogTxt = new LogTermStr(ret.last);
                    }
                }
                if (cLogTxt.denominator.isJustLogTerm)
                {
                    ret.startPoly = cLogTxt.numerator.str + "/";
                    ret.endPoly = "";
                    ret.merge(new LogTermOper(cLogTxt.denominator.str, probInfo, cLogTxt.hasDecimal(), false)
                                  .simplify());
                }
            }
            if (ret.last != "")
            {
                cLogTxt = new LogTermStr(ret.last);
            }
            return ret;
        }

        /// <summary>
        /// When the parser reads the whole string as a Log node, Log.LogExpand handles it and the
        /// method returns at once, leaving cLogTxt unchanged. Otherwise a numerator with exactly
        /// one log marker and a constant argument is simplified first. expandOnce then runs, and
        /// CompoundPolyOper removes leftover parentheses unless the problem is already complete.
        /// </summary>
        public StepHolder expand()
        {
            var ret = new StepHolder();
            if (SolverParser.MakeNode(cLogTxt.str) is Log)
            {
                ret = Log.LogExpand(cLogTxt.str);
                return ret;
            }

            if (cLogTxt.numerator.charCount("@") == 1 && !cLogTxt.inside.hasVariable())
            {
                ret.merge(simpInsideConstant());
            }

            ret.merge(expandOnce());
            if (ret.problemComplete) return ret;
            ret.merge(new CompoundPolyOper(cLogTxt.str, probInfo).removeParen());
            return ret;
        }

        /// <summary>
        /// Expands the first log factor of the numerator, then the first of the denominator,
        /// through LogTermOper.expand. The numerator result is wrapped in an extra pair of
        /// parentheses because expanding a log can produce a sum, which must stay multiplied by the
        /// coefficient as a whole.
        /// </summary>
        public StepHolder expandOnce()
        {
            var subStep = new StepHolder();
            if (cLogTxt.numerator.hasLogFactor())
            {
                if (cLogTxt.numerator.frontTerm.isOne && cLogTxt.denominator.frontTerm.isOne)
                {
                    subStep.startPoly = "+";
                }
                else
                {
                    subStep.startPoly = cLogTxt.numerator.frontTerm + "(";
                    subStep.endPoly = ")";
                }
                if (cLogTxt.IsFraction)
                {
                    subStep.endPoly = subStep.endPoly + "/" + cLogTxt.denominator.str;
                }
                foreach (FactorStr f in cLogTxt.numerator.getFactors())
                {
                    if (f.isLogFactor())
                    {
                        StepHolder recur = new LogTermOper(f.str, probInfo, _makeDecimal, false).expand();
                        subStep.startPoly += "(";
                        subStep.endPoly = ")" + subStep.endPoly;
                        subStep.merge(recur);
                        break;
                    }
                    subStep.startPoly += f.str;
                }
            }

            if (subStep.last != "")
            {
                cLogTxt = new LogTermStr(subStep.last);
            }

            // Stops before the denominator when the numerator step has finished the problem.
            if (subStep.problemComplete)
            {
                return subStep;
            }

            if (cLogTxt.denominator.hasLogFactor())
            {
                subStep.startPoly = cLogTxt.numerator.str + "/";
                if (cLogTxt.denominator.frontTerm.isOne)
                {
                    subStep.endPoly = "";
                }
                else
                {
                    subStep.startPoly += "(" + cLogTxt.denominator.frontTerm.absNoSign();
                    subStep.endPoly = ")";
                }
                foreach (FactorStr f in cLogTxt.denominator.getFactors())
                {
                    if (f.isLogFactor())
                    {
                        subStep.merge(new LogTermOper(f.str, probInfo, _makeDecimal, false).expand());
                        break;
                    }
                    subStep.startPoly += f.str;
                }
            }
            if (subStep.last != "")
            {
                cLogTxt = new LogTermStr(subStep.last);
            }

            return subStep;
        }

        /// <summary>
        /// Applies change of base to each numerator log factor whose base is neither e nor 10,
        /// writing it as a log base e of the argument over a log base e of the old base. Other
        /// factors are copied after the coefficient unchanged. The result is emitted as one step,
        /// denominator logs are not converted, and cLogTxt stays as it was.
        /// </summary>
        public StepHolder convertToLn()
        {
            var subStep = new StepHolder();
            string str_hold;
            if (cLogTxt.numerator.hasLogFactor())
            {
                if (cLogTxt.IsFraction)
                {
                    subStep.endPoly = subStep.endPoly + "/" + cLogTxt.denominator.str;
                }
                str_hold = cLogTxt.numerator.frontTerm.str;
                foreach (FactorStr f in cLogTxt.numerator.getFactors())
                {
                    if (f.isLogFactor())
                    {
                        var temp = new LogTermStr(f.str);
                        if ((temp.baseIdent != "e") & (temp.baseIdent != "10"))
                        {
                            str_hold = str_hold + "(@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE +
                                       "(" + temp.inside.str + ")&/@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" +
                                       temp.baseIdent + ")&)";
                        }
                        else
                        {
                            str_hold = str_hold + f.str;
                        }
                    }
                    else
                    {
                        str_hold = str_hold + f.str;
                    }
                }
                subStep.add(str_hold, "Temp");
            }
            return subStep;
        }

        /// <summary>
        /// Factoring a log term consists only of simpLogTerm.
        /// </summary>
        public StepHolder factor()
        {
            var ret = new StepHolder();
            ret.merge(simpLogTerm());
            return ret;
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }
    }
}
