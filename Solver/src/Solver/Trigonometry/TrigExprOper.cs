/*
 * Rewrites and evaluates a trigonometric expression kept as a numerator/denominator string, and
 * returns each operation's work as a StepHolder of explained steps: derivative, limit,
 * simplification, exact value, unit-circle lookup, rationalizing, Pythagorean substitution and
 * sin/cos/tan/cot conversions. Every operation reads the shared cTrigTxt field, and most replace
 * it with a new TrigExprStr parsed from their last step, so later calls on the same instance see
 * the rewritten text and the order of calls matters. Numerator and denominator are usually handled
 * one after the other, with startPoly and endPoly set before each merge so that steps on one part
 * are shown inside the whole fraction. General algebra goes to PolyOper, CompoundExprOper,
 * TrigFactorOper, TrigTermOper and TrigPolyOper, often after a StepReplacer has swapped
 * sub-expressions for placeholder names that are put back once the step is done.
 */
namespace Solver.Trigonometry
{
    using System;
    using System.Collections;

    using Solver.BasicMath;
    using Solver.Calculus;
    using Solver.Core;
    using Solver.Equations;
    using Solver.Input;
    using Solver.Trigonometry;

    using global::Solver2;
    using Solver2.Explanations;
    using Solver2.LiteralNodes;
    using Solver2.Operators.BinaryOperators;
    using global::Solver2.Operators.UnaryOperators;
    using global::Solver2.Parser;

    using Fraction = global::Solver2.Operators.BinaryOperators.Fraction;

    /// <summary>
    /// Each explicit IOperations member forwards to the public lower-case method of the same name.
    /// probInfo is assigned in the constructors but not declared here, so it comes from the base
    /// class.
    /// </summary>
    internal class TrigExprOper : ExprOperBase, IOperations
    {
        /// <summary>
        /// The expression being worked on, parsed into numerator and denominator parts. Most
        /// operations reassign it from their last step, so it holds the latest rewritten form and
        /// later calls build on it.
        /// </summary>
        private TrigExprStr cTrigTxt;
        /// <summary>
        /// Passed as the sin/cos option to TrigFactorOper when SimplifyNumDen and MovePowerIn work
        /// on the numerator or a non-fraction. The long constructor sets it to true; the short one
        /// leaves it false.
        /// </summary>
        private readonly bool _noSinCos;
        /// <summary>
        /// Passed to TrigFactorOper in SimplifyNumDen for both parts and in CheckForPhythag.
        /// </summary>
        private readonly bool _noDoubleTriple;
        /// <summary>
        /// When true, RemoveReciprocalsFromDen keeps a lone trig denominator instead of moving its
        /// reciprocal to the numerator.
        /// </summary>
        private readonly bool _noMinimize;

        /// <summary>
        /// Parses inStr into cTrigTxt and stores probInfo and the option flags that steer
        /// SimplifyNumDen, CheckForPhythag, MovePowerIn and RemoveReciprocalsFromDen.
        /// </summary>
        public TrigExprOper(string inStr, ProblemInfo pInfo, bool lastTerm, bool noSinCos, bool noDoubleTriple, bool noMinimize)
        {
            cTrigTxt = new TrigExprStr(inStr);
            _noSinCos = true;
            probInfo = pInfo;
            _noMinimize = noMinimize;
            _noDoubleTriple = noDoubleTriple;
        }

        /// <summary>
        /// Leaves every option flag at false, so RemoveReciprocalsFromDen may move reciprocals and
        /// TrigFactorOper receives false for the sin/cos and double/triple options.
        /// </summary>
        public TrigExprOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigExprStr(inStr);
            probInfo = pInfo;
        }

        #region Operations

        public StepHolder checkConvergent(string var, string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return this.checkConvergent(var, start, lim);
        }

        /// <summary>
        /// Picks the differentiation rule from the shape of cTrigTxt: the quotient rule when the
        /// denominator contains var, TrigTermOper's single-term derivative when the numerator is
        /// one factor or its one factor has a var-free front term, and the product rule over the
        /// numerator factors in every other case. Each rule's steps are merged into a fresh holder.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder retSH = new StepHolder();

            // Any var in the denominator sends the whole text to the quotient rule, even when the
            // numerator is constant; sin(x)/x goes here, sin(x)/2 does not.
            if (cTrigTxt.denominator.hasVariable(var))
            {
                retSH.merge(this.quotientRule(new CompoundExprStr(cTrigTxt.str), var, implicitIdent, usedName));
            }
            else if (cTrigTxt.numerator.singleFactorOnly() || (cTrigTxt.numerator.FactorCount == 1 && !cTrigTxt.numerator.frontTerm.hasVariable(var)))
            {
                // The full text, denominator included, is handed to TrigTermOper; on this path the
                // denominator contains no var.
                retSH.merge(new TrigTermOper(cTrigTxt.str, probInfo).derivative(var, implicitIdent, usedName, ""));
            }
            else
            {
                // Several numerator factors with var and a var-free denominator: only the
                // numerator is passed to the product rule.
                retSH.merge(this.productRule(cTrigTxt.numerator, var, implicitIdent, usedName));
            }

            return retSH;

        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return this.derivative(var, implicitIdent, usedName);
        }

        /// <summary>
        /// Parses str, usually the value found by substituting the limit point, and sets
        /// indeterminateForm on the first case that matches: infinity over infinity, zero over
        /// zero, text containing the literal "Divis", or a quotient that reports itself undefined.
        /// The cases are exclusive, so at most one explanation step is added; if none matches, the
        /// holder comes back empty with indeterminateForm unset, and callers take that as a
        /// determinate value.
        /// </summary>
        public StepHolder CheckIndeterminate(string str)
        {
            StepHolder retSH = new StepHolder();
            TrigExprStr quotient = new TrigExprStr(str);

            // The single & is the non-short-circuit boolean AND, so both sides are evaluated; the
            // outcome is the same as with &&.
            if (quotient.numerator.hasInfinity & quotient.denominator.hasInfinity)
            {
                retSH.add(quotient.str + " is an indeterminate form.", "This is an indeterminate form; infinity divided by infinity can approach any value and therefore cannot be defined.");
                retSH.indeterminateForm = true;
            }
            else if (quotient.numerator.isZero() & quotient.denominator.isZero())
            {
                retSH.indeterminateForm = true;
                retSH.add(quotient.str + " is an indeterminate form.", "This is an indeterminate form; zero divided by zero can approach any value and therefore cannot be defined.");
            }
            else if (quotient.str.Contains("Divis"))
            {
                retSH.indeterminateForm = true;
                retSH.add(quotient.str + " is an indeterminate form.", "Since the expression is undefined, this is an indeterminate form.");
            }
            else if (quotient.isUndefined())
            {
                retSH.indeterminateForm = true;
                retSH.add(quotient.str + " is an indeterminate form.", "Since the expression is undefined, this is an indeterminate form.");
            }

            return retSH;
        }

        /// <summary>
        /// Handles a limit whose numerator's first factor is an arc function: applies the matching
        /// inverse function to both sides, evaluates the limit of the inner argument with PolyOper,
        /// then names the limit t and solves inverse(t) = value with EquationOperCore. If the first
        /// factor is not an arc function, nothing is added and problemComplete stays false, which
        /// lets evaluateLimit go on with its other methods.
        /// </summary>
        public StepHolder InverseLimit(string lim, string var)
        {
            StepHolder retSH = new StepHolder();
            // Only factor 0 is inspected; evaluateLimit calls this method only when the numerator
            // has a single factor.
            TrigTermStr trigTerm1 = new TrigTermStr(cTrigTxt.numerator.getFactor(0).str);

            if (trigTerm1.isArc())
            {
                // The limit is written with the <L>var:lim,expr<l> markers so limStr.str can stand
                // for the whole limit expression in the steps below.
                LimitStr limStr = new LimitStr("<L>" + var + ":" + lim + "," + cTrigTxt.str + "<l>");

                // While set, startPoly prefixes the following steps with inverse(limit)=, so the
                // inner limit work is shown as the right side of that equation; it is cleared
                // again before the t substitution.
                retSH.startPoly = trigTerm1.getInvTerm() + "(" + limStr.str + ")=";
                retSH.add("@" + trigTerm1.getInvTerm() + "(" + cTrigTxt.str + ")&", "Take the #" + trigTerm1.getInvTerm() + "# of each side of the limit equation.");
                retSH.add(trigTerm1.inside.str, "Simplify.");
                StepHolder sh2 = new PolyOper(trigTerm1.inside.str, probInfo).evaluateLimit(lim, var);
                retSH.merge(sh2);

                // The value of the inner limit; it becomes the right side of the equation in t.
                string shLast1 = sh2.last;

                // Cleared so the t steps below are shown on their own rather than after the
                // inverse(limit)= prefix.
                retSH.startPoly = "";
                retSH.add("Let t=" + limStr.str, "Set the value of the limit equal to #t# to make the solution easier to read.");
                retSH.add("@" + trigTerm1.getInvTerm() + "(t)&=" + shLast1, "Set up the same equation with #t# substituted in.");
                // Solves the equation just added for t; retSH.rightSide() then supplies the solved
                // value for the final line, which puts the limit expression back in place of t.
                retSH.merge(new EquationOperCore(retSH.last, probInfo, "t", false, true, false, false, true, false).Solve());
                retSH.add(limStr.str + "=" + retSH.rightSide(), "Replace the #t# with the actual limit expression to finalize the answer.");
                retSH.problemComplete = true;
                retSH.leftHandLimit = "yes";
            }

            return retSH;
        }

        /// <summary>
        /// Evaluates the limit of cTrigTxt as var approaches lim, in this order: InverseLimit for a
        /// single-factor numerator; multiplying out compound text; substituting the limit point; an
        /// indeterminate-form check on the substituted value. An indeterminate multi-factor
        /// numerator gets one simplify attempt. A single factor then tries pulling out a constant
        /// coefficient or the squeeze theorem on a sin or cos placeholder. Otherwise the simplified
        /// substituted value is returned. retSH collects the shown steps and sh1 collects the
        /// pre-check steps, merged in only where the value itself is the answer.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder retSH = new StepHolder();
            string cTxt = ""; 
            StepReplacer repl1 = new StepReplacer();
            string leftLim = "";
            string rightLim = "";
            // Sub-expressions are hidden behind placeholders so the compound test and
            // MultiplyOutExpr below see a simpler structure; repl1.used records which placeholders
            // must be restored.
            cTxt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

            /// if there is a possible operation on an unknown function then try to get that out 
            /// and solve separately.

            if (cTrigTxt.numerator.FactorCount == 1)
            {
                // When InverseLimit finishes the problem its steps are the whole answer; otherwise
                // it added nothing and the method carries on.
                retSH.merge(this.InverseLimit(lim, var));

                if (retSH.problemComplete)
                {
                    return retSH;
                }
            }

            // Only compound text is multiplied out. Each placeholder is then restored in every
            // step, and cTrigTxt is reparsed from the result so the substitution below works on
            // the expanded form.
            if (new ExprStr(cTxt).IsCompound)
            {
                retSH.merge(new CompoundExprOper(cTxt, probInfo).MultiplyOutExpr(false, false));

                foreach (string varHold in repl1.used)
                {
                    retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
                }

                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }
                
            }

            // Create two different StepHolders.  One holds all of the actual steps and the other one holds any pre-check steps.  
            // First evaluate the limit.  Depending on the answer will decide what to show/what path to take in solving.
            StepHolder sh1 = new StepHolder();
            StepHolder evalLimSH = new StepHolder();
            // The one-sided markers ^-^ and ^+^ are stripped, so the point itself is substituted
            // whichever side the limit comes from; evaluate is called on this instance but not
            // defined here.
            evalLimSH = this.evaluate(cTrigTxt.str, var, lim.Replace("^-^", "").Replace("^+^", ""));

            // if the result was undefined (because the denominator is 0) then don't have the simplify pass back an error
            if (!evalLimSH.divideByZero && !evalLimSH.last.Contains("INFINITY"))
            {
                // A value that has a divide-by-zero or contains INFINITY is not simplified;
                // CheckIndeterminate below still inspects it.
                sh1.merge(new PolyOper(evalLimSH.last, probInfo).simplify(false));
            }

            // The substitution steps are grouped under one summary line naming the expression and
            // the stripped limit point.
            evalLimSH.CreateMoreSteps("Evaluate the limit of #" + cTrigTxt.str + "# at #" + lim.Replace("^-^", "").Replace("^+^", "") + "#.");

            retSH.merge(evalLimSH);

            // Tests the substituted value, not the simplified one, for an indeterminate form; any
            // explanation goes into sh1, not retSH.
            sh1.merge(this.CheckIndeterminate(evalLimSH.last));

            // see if it is an indeterminate form.
            if (sh1.indeterminateForm)
            {
                // Indeterminate with several numerator factors and no denominator factors: one
                // simplify of the whole expression is tried, for example turning a sum into a
                // single trig function. Success replaces cTrigTxt and execution continues; an
                // empty result returns the indeterminate-form steps as the answer. Any other
                // indeterminate shape returns immediately.
                if (cTrigTxt.numerator.FactorCount > 1 & cTrigTxt.denominator.FactorCount == 0)
                {
                    // try converting a sum to a final trig function.
                    StepHolder shSimplify = new PolyOper(cTrigTxt.str, probInfo).simplify(false);

                    if (shSimplify.last != "")
                    {
                        retSH.merge(shSimplify);
                        cTrigTxt = new TrigExprStr(retSH.last);
                    }
                    else
                    {
                        retSH.merge(sh1);
                        return retSH;
                    }
                }
                else
                {
                    retSH.merge(sh1);
                    return retSH;
                }
            } 
            
            // check and see if there is an operation on an unknown factor.  If so try to replace it with a variable 
            // and solve separately.
            if (cTrigTxt.numerator.FactorCount == 1)
            {
                // The coefficient or squeeze path runs when the value was indeterminate (so the
                // simplify above has rewritten the expression) or when the argument of the single
                // trig term has var in a denominator and lim is exactly the text "0", as with x
                // approaching 0 in sin(1/x). A limit written as "0.0" or with one-sided markers
                // does not match that text test.
                if (sh1.indeterminateForm || (new TrigTermStr(cTrigTxt.str).inside.hasVarInDenom(var) & lim == "0"))
                {
                    string sqEq = "";
                    string sqExpl = "";

                    if (cTrigTxt.hasTrig)
                    {
                        // see if we pull off the teh trig portion of the final limit.
                        if (!cTrigTxt.numerator.frontTerm.hasVariable(var) & !cTrigTxt.denominator.hasVariable(var))
                        {
                            // Front term and denominator are var-free, so they are shown as a
                            // fixed prefix and suffix while TrigTermOper takes the limit of the
                            // single trig factor alone; e.g. for 3 sin(x)/2 the steps appear
                            // between 3 and /2.
                            retSH.startPoly = cTrigTxt.numerator.frontTerm.str;

                            if (cTrigTxt.IsFraction)
                            {
                                // The suffix is only needed when there is a denominator to show.
                                retSH.endPoly = "/" + cTrigTxt.denominator.str;
                            }
                            
                            retSH.merge(new TrigTermOper(cTrigTxt.numerator.getFactor(0).str, probInfo).evaluateLimit(lim, var));
                        }
                        else
                        {
                            // Placeholders are taken again from the current text, which may have
                            // changed since the first extraction; the squeeze theorem is only
                            // attempted when exactly one sub-expression was replaced.
                            cTxt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

                            if (repl1.used.Count == 1)
                            {
                                foreach (string varHold in repl1.used)
                                {
                                    TrigTermStr testTrig = new TrigTermStr(repl1.get_val(varHold));

                                    // Bounds are only set for a sin or cos placeholder. leftLim
                                    // and rightLim are cTxt with that placeholder name swapped by
                                    // String.Replace, which changes every occurrence; e.g. x^2*P
                                    // with P holding sin(1/x) gives x^2*(-1) and x^2*(1).
                                    if (testTrig.type == "sin" || testTrig.type == "cos")
                                    {
                                        retSH.add("-1<=" + repl1.get_val(varHold) + "<=1", "The #" + testTrig.type + "# function always has a value between #-1# and #1# inclusive.");
                                        leftLim = cTxt.Replace(varHold, "(-1)");
                                        rightLim = cTxt.Replace(varHold, "(1)");
                                    }
                                }

                                sqEq = leftLim + "<=" + cTrigTxt.str + "<=" + rightLim;
                                sqExpl = "Set up the inequality using the squeeze theorem principle, replacing the oscillating trigonometric function with its limits of #-1# and #1#.  If the limit of the left function and right function can be found and are equal then it has to be true that it also equals the limit of #" + cTrigTxt.str + "#.";
                                retSH.add(sqEq, sqExpl);

                                // The two bounds and the expression itself are each wrapped in
                                // LIMITvar:lim,...ENDLIMIT text so LimitOper can parse and
                                // evaluate every part of the inequality on its own.
                                leftLim = "LIMIT" + var + ":" + lim + "," + leftLim + "ENDLIMIT";
                                rightLim = "LIMIT" + var + ":" + lim + "," + rightLim + "ENDLIMIT";
                                string cTxtHold = "LIMIT" + var + ":" + lim + "," + cTrigTxt.str + "ENDLIMIT";

                                sqEq = leftLim + "<=" + cTxtHold + "<=" + rightLim;
                                sqExpl = "Evaluate the limit of each portion of the inequality.";
                                retSH.add(sqEq, sqExpl);

                                // Each bound's limit is computed in full before either is shown;
                                // the steps are then added left first, right second.
                                StepHolder shSQLeft = new LimitOper(leftLim, probInfo).EvaluateLimit(false);
                                StepHolder shSQRight = new LimitOper(rightLim, probInfo).EvaluateLimit(false);

                                retSH.add(leftLim, "First, evaluate the limit of the left expression.", "", "", true);
                                retSH.merge(shSQLeft);
                                retSH.add(rightLim, "Next, evaluate the limit of the right expression.", "", "", true);
                                retSH.merge(shSQRight);

                                // A conclusion is drawn only when both bound limits are
                                // determinate. Each value is the right side of that side's last
                                // step, read through EquationStr. Equal text gives that value as
                                // the limit; differing text ends with No Convergence. The
                                // comparison is on strings, so two values that are equal but
                                // written differently are treated as unequal. If either side is
                                // indeterminate, no conclusion is added and the method falls
                                // through to return the steps so far.
                                if (!shSQLeft.indeterminateForm & !shSQRight.indeterminateForm)
                                {
                                    string shSQLimLeft = new EquationStr(shSQLeft.last).RightSide.str;
                                    string shSQLimRight = new EquationStr(shSQRight.last).RightSide.str;

                                    if (shSQLimLeft == shSQLimRight)
                                    {
                                        retSH.add(shSQLimLeft + "<=" + cTxtHold + "<=" + shSQLimRight, "Substitute the derived limits back into the inequality.", "", "", true);
                                        retSH.add(shSQLimLeft, "Since the limits on either side of the inequality are equal, the limit of #" + cTrigTxt.str + "# is equal to #" + shSQLimLeft + "#.");
                                        retSH.problemComplete = true;
                                        return retSH;
                                    }
                                    else
                                    {
                                        retSH.add("No Convergence", "Since the limits on either side of the inequality are not equal, the limit does not converge and therefore does not exist.");
                                        retSH.problemComplete = true;
                                        return retSH;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    // Determinate single-factor case: a value with more than one term is
                    // simplified once more before the pre-check steps become the answer.
                    if (new PolyStr(sh1.last).numberOfTerms > 1)
                    {
                        sh1.merge(new PolyOper(sh1.last, probInfo).simplify(false));
                    }

                    retSH.merge(sh1);
                }
            }
            else
            {
                // Multi-factor numerator: the substituted value is simplified again and the
                // pre-check steps are appended as the answer.
                sh1.merge(new PolyOper(sh1.last, probInfo).simplify(false));
                retSH.merge(sh1);
            }

            return retSH;
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return this.evaluateLimit(lim, var);
        }

        /// <summary>
        /// Runs a fixed series of passes, each reparsing cTrigTxt from the last step: reciprocal
        /// removal, a numerator/denominator pass for variable-free text, factor and reduce, another
        /// numerator/denominator pass, then an ExprOper simplify with placeholders followed by
        /// parenthesis removal, and the same pair once more after a further numerator/denominator
        /// pass. It returns early when a pass sets problemComplete or when the result has more than
        /// one term, so a sum never goes through the fraction passes that follow.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder retSH = new StepHolder();
            string txt = null;
            StepReplacer repl1 = new StepReplacer(false, true, "", false, false);

            retSH.merge(RemoveReciprocalsFromDen());

            // remove reciprocals and simplify first.
            if (!cTrigTxt.hasVariable())
            {
                // Text without any variable gets an early numerator/denominator pass, which can
                // reach a final value and set problemComplete.
                retSH.merge(SimplifyNumDen());
            }

            if (retSH.problemComplete)
            {
                return retSH;
            }
            
            // FactorAndReduce and the SimplifyNumDen after it each reparse cTrigTxt when they
            // produce a step, so every pass builds on the last.
            retSH.merge(FactorAndReduce());
            
            retSH.merge(SimplifyNumDen());

            // A result with several terms is returned as it stands; the fraction-oriented passes
            // below are not applied to it.
            if (new PolyStr(retSH.last).numberOfTerms > 1)
            {
                return retSH;
            }

            // check for trig functions without variables that can be replaced with a constant and then simplify again.
            if (retSH.problemComplete)
            {
                return retSH;
            }

            // Trig sub-expressions are replaced by placeholders so ExprOper simplifies only the
            // surrounding algebra.
            txt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

            retSH.merge(new ExprOper(txt, probInfo, false, false, false, false, false, false, false, false, false, false, false, false, false, false, "").simplify());

            // Every recorded placeholder is restored in the steps, so the shown steps contain the
            // trig functions again before cTrigTxt is reparsed.
            foreach (string varHold in repl1.used)
            {
                retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
            }

            if (retSH.last != "")
            {
                cTrigTxt = new TrigExprStr(retSH.last);
            }


            // check for any parenthesis that can be removed.
            txt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

            // Only compound text goes through removeParen; restoring placeholders and reparsing
            // follow the same pattern as the simplify above.
            if (new PolyStr(txt).IsCompound)
            {
                retSH.merge(new CompoundPolyOper(txt, probInfo).removeParen());

                foreach (string varHold in repl1.used)
                {
                    retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
                }
                
                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }
            }

            // Same early exit as before, now tested on cTrigTxt after the first round of ExprOper
            // work.
            if (new PolyStr(cTrigTxt.str).numberOfTerms > 1)
            {
                return retSH;
            }

            // rewrite each section to see if we can reduce the fraction
            retSH.merge(SimplifyNumDen());

            if (retSH.problemComplete)
            {
                return retSH;
            }

            // The second round repeats the ExprOper simplify and parenthesis removal on the result
            // of the renewed numerator/denominator pass.
            txt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

            retSH.merge(new ExprOper(txt, probInfo, false, false, false, false, false, false, false, false, false, false, false, false, false, false, "").simplify());

            foreach (string varHold in repl1.used)
            {
                retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
            }

            if (retSH.last != "")
            {
                cTrigTxt = new TrigExprStr(retSH.last);
            }

            // check for any parenthesis that can be removed.
            txt = repl1.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));

            if (new PolyStr(txt).IsCompound)
            {
                retSH.merge(new CompoundPolyOper(txt, probInfo).removeParen());

                foreach (string varHold in repl1.used)
                {
                    retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
                }
                
                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }
            }

            return retSH;
        }

        StepHolder IOperations.Simplify()
        {
            return this.simplify();
        }

        public StepHolder simplifyForLimit(string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return this.simplifyForLimit(var);
        }


        #endregion


        #region specialOperations
        
        // this function will remove any reciprocals from a trig function in the denominator.
        public StepHolder RemoveReciprocalsFromDen()
        {
            // Runs one ConvertToTanCotNewOnce pass, which pairs sin/cos factors into tan or cot,
            // and reparses cTrigTxt. Then, unless _noMinimize is set, a denominator consisting of
            // one trig factor is replaced by the denominator part of that factor's invert() text,
            // placed in the numerator. The swap happens when the numerator is one or the trig
            // power is one, and the result is simplified by TrigPolyOper.
            StepHolder retSH = new StepHolder();
            string retStr = "";

            retSH.merge(this.ConvertToTanCotNewOnce());

            // Reparse from the pass result, or keep the current text when the pass added nothing.
            cTrigTxt = new TrigExprStr(retSH.lastOrOriginal(cTrigTxt.str));

            if (!this._noMinimize && cTrigTxt.denominator.hasTrigFactor() && cTrigTxt.denominator.FactorCount == 1)
            {
                TrigTermStr trig1 = new TrigTermStr(cTrigTxt.denominator.str);

                // A trig power other than one is only converted when the numerator is exactly one;
                // 1/sin^2(x) qualifies, 2/sin^2(x) does not.
                if (cTrigTxt.numerator.isOne() || trig1.power.toDecimal() == 1)
                {
                    // num is the reciprocal text: the denominator part of the expression that
                    // invert() returns for the trig term.
                    string num = new ExprStr(trig1.invert()).denominator.str;

                    if (cTrigTxt.numerator.isOne())
                    {
                        // Numerator of one: the reciprocal takes the expression's sign operator in
                        // place of its own front operator.
                        retStr = cTrigTxt.oper + new MonomialStr(num).removeFrontOper();
                    }
                    else
                    {
                        // Any other numerator is multiplied by the reciprocal inside +( ... ),
                        // e.g. numerator 3 with reciprocal R gives +(3*R).
                        retStr = "+(" + cTrigTxt.numerator.str + "*" + num + ")";
                    }

                    // A non-unit constant in the denominator stays as a divisor, so 1/(2 T)
                    // becomes R/2 with R the reciprocal of T.
                    if (!cTrigTxt.denominator.frontTerm.isOne)
                    {
                        retStr += "/" + cTrigTxt.denominator.frontTerm.str;
                    }

                    if (retStr != "")
                    {
                        retSH.add(retStr, "Replace #" + trig1.typeAndInside + "# with an equivalent expression in the numerator.");
                        // The rewritten text is simplified by TrigPolyOper, and cTrigTxt is only
                        // replaced when that produced a step.
                        retSH.merge(new TrigPolyOper(retStr, probInfo, false, true, false, false, false, false).simplify());

                        if (retSH.last != "")
                        {
                            cTrigTxt = new TrigExprStr(retSH.last);
                        }
                    }
                }
            }

            return retSH;
        }

        public StepHolder RemoveExtraParen()
        {
            StepHolder retSH = new StepHolder();
            
            return retSH;
        }

        // perform one sum or difference pass
        public StepHolder SumDiffOnce(ComplexTrigFactorStr trig)
        {
            // Works only on a part with one factor. A trig factor whose argument has two terms
            // goes straight to TrigTermOper.sumDifference; a one-term argument is first split into
            // two angles with known values and then expanded; the expansion is simplified
            // afterwards. A non-trig factor whose parentheses contain trig is handed to
            // TrigPolyOper.sumDiff. A part with several factors gives an empty holder.
            StepHolder retSH = new StepHolder();

            if (trig.FactorCount == 1)
            {
                if (trig.hasTrigFactor())
                {
                    TrigTermStr trigHold = new TrigTermStr(trig.str);

                    ConversionOper convPoly = new ConversionOper(trigHold.inside.str, probInfo);
                    convPoly.InDegrees();

                    if (trigHold.inside.numberOfTerms == 2)
                    {
                        // A coefficient other than one is held outside as c( ... ) while the
                        // expansion steps are shown.
                        if (!trig.frontTerm.isOne)
                        {
                            retSH.startPoly = trig.frontTerm.str + "(";
                            retSH.endPoly = ")";
                        }

                        retSH.merge(new TrigTermOper(trig.str, probInfo).sumDifference());
                    }
                    else if (trigHold.inside.numberOfTerms == 1)
                    {
                        string[] exacts = null;

                        // Candidate second angles for the split: the first list is used when the
                        // argument contains pi, the second holds degree values.
                        if (trigHold.hasPI)
                        {
                            exacts = new string[] { "`/3", "`/4", "`/6" };
                        }
                        else
                        {
                            exacts = new string[] { "60", "45", "30" };
                        }

                        PiStr pHold = new PiStr(trigHold.inside.str);
                        string termHold1 = "";
                        string termHold2 = "";

                        // An argument that is already exact is written as angle+0, so the sum
                        // formula applies with zero as the second angle; termHold1 is then
                        // non-empty, which makes the candidate loop below skip every entry.
                        if (pHold.isExactAngle())
                        {
                            termHold1 = trigHold.inside.str + "+0";
                            trig = new ComplexTrigFactorStr(trigHold.str.Replace(trigHold.inside.str, termHold1));
                            retSH.add(trig.str, "The angle #" + trigHold.inside.str + "# is an angle where the values of the six trigonometric functions are known. Because this is the case, add #0# to keep the value the same.");
                        }
                        
                        // Candidates are tried in list order and the first one whose difference
                        // from the argument is itself an exact angle is kept; once termHold1 is
                        // set, later candidates are skipped. The split is written
                        // difference+candidate, or candidate followed by the difference when it is
                        // negative, e.g. difference -15 with candidate 60 gives 60-15.
                        foreach (string ex in exacts)
                        {
                            if (termHold1 == "" && new PiStr(trigHold.inside.str + "-" + ex).isExactAngle())
                            {
                                termHold2 = new PolyOper(trigHold.inside.str + "-" + ex, probInfo).simplify(false).last;

                                termHold1 = new ExprStr(termHold2).isNegative ? ex + termHold2 : termHold2 + "+" + ex;
                                trig = new ComplexTrigFactorStr(trigHold.str.Replace(trigHold.inside.str, termHold1));
                                retSH.add(trig.str, "First, split the angle into two angles where the values of the six trigonometric functions are known. In this case, #" + trigHold.inside.str + "# can be split into #" + termHold1 + "#.");
                            }
                        }

                        // No split was found, so a No Solution step is returned; ExactValue looks
                        // for this text to fall back to half-angle identities.
                        if (termHold1 == "")
                        {
                            retSH.add("No Solution", "The angle #" + trigHold.inside.str + "# does not split into two angles where the values of the six trigonometric functions are known. The sum and difference formulas cannot be used.");
                            return retSH;
                        }
                        else
                        {
                            retSH.merge(new TrigTermOper(trig.str, probInfo).sumDifference());
                        }
                    }

                    if (retSH.last != "")
                    {
                        TrigPolyStr holdPoly = new TrigPolyStr(retSH.last);
                        StepHolder shHold1;

                        // Any expansion is then simplified: SimplifyExactTrig for a result of
                        // several terms, a plain PolyOper simplify otherwise, shown one detail
                        // level deeper. The coefficient frame is cleared first so these steps are
                        // not wrapped in c( ... ).
                        shHold1 = holdPoly.numberOfTerms > 1 ? new TrigPolyOper(holdPoly.str, probInfo).SimplifyExactTrig() : new PolyOper(holdPoly.str, probInfo).simplify(false);

                        shHold1.increaseDetailOneLevel();
                        retSH.endPoly = "";
                        retSH.startPoly = "";

                        retSH.merge(shHold1);
                    }
                }
                else
                {
                    // Parenthesised group containing trig: TrigPolyOper applies the sum or
                    // difference pass to what is inside the parentheses.
                    retSH.merge(new TrigPolyOper(trig.getFactor(0).insideParen.str, probInfo, false, false, false, false, false, false).sumDiff());
                }
            }

            return retSH;
        }

        /// <summary>
        /// Turns sec, csc and cot into sin, cos and tan, then applies SumDiffOnce to the numerator
        /// and, for a fraction, the denominator. A fraction's steps are framed first as ( ... )/den
        /// and then as num/( ... ), and cTrigTxt is reparsed after each part, so the denominator
        /// pass sees the rewritten numerator. For a non-fraction the result is simplified into a
        /// single term unless noSolution is set.
        /// </summary>
        public StepHolder SumDiff()
        {
            StepHolder retSH = new StepHolder();

            if (cTrigTxt.hasSec || cTrigTxt.hasCsc || cTrigTxt.hasCot)
            {
                // ConvertToSinCosTan repeats its own passes and reparses cTrigTxt, so the tests
                // below see the converted text.
                retSH.merge(this.ConvertToSinCosTan());
            }

            if (cTrigTxt.IsFraction)
            {
                retSH.startPoly = "(";
                retSH.endPoly = ")/" + cTrigTxt.denominator.str;

                retSH.merge(this.SumDiffOnce(cTrigTxt.numerator), "Use a sum or difference formula on the numerator.");
                
                cTrigTxt = new TrigExprStr(retSH.lastOrOriginal(cTrigTxt.str));

                retSH.startPoly = cTrigTxt.numerator.str + "/(";
                retSH.endPoly = ")";

                retSH.merge(this.SumDiffOnce(cTrigTxt.denominator), "Use a sum or difference formula on the denominator.");

                cTrigTxt = new TrigExprStr(retSH.lastOrOriginal(cTrigTxt.str));
            }
            else
            {
                retSH.merge(this.SumDiffOnce(cTrigTxt.numerator));

                if (!retSH.noSolution)
                {
                    PolyOper poly1 = new PolyOper(retSH.last, probInfo);
                    // ForceToSingle is switched on for this one simplify of the expansion.
                    poly1.ForceToSingle = true;
                    retSH.merge(poly1.simplify(false));
                }
            }

            return retSH;
        }

        // perform one half angle pass
        public StepHolder HalfAngleOnce(ComplexTrigFactorStr trig)
        {
            // Counterpart of SumDiffOnce for half-angle identities on a part with one factor. A
            // one-term trig argument that is not exact itself, but whose double is exact, is
            // rewritten as (1/2)*double, expanded by TrigTermOper.HalfAngle, then simplified. An
            // exact argument, or one whose double is not exact, gives the No Solution step. An
            // argument with several terms adds nothing. A non-trig factor with trig in its
            // parentheses goes to TrigPolyOper.halfAngle.
            StepHolder retSH = new StepHolder();
            if (trig.FactorCount == 1)
            {
                if (trig.hasTrigFactor())
                {
                    TrigTermStr trigHold = new TrigTermStr(trig.str);

                    ConversionOper convPoly = new ConversionOper(trigHold.inside.str, probInfo);
                    convPoly.InDegrees();

                    if (trigHold.inside.numberOfTerms == 1)
                    {
                        PiStr pHold = new PiStr(trigHold.inside.str);
                        string termHold1 = "";

                        if (!pHold.isExactAngle())
                        {
                            // The degree sign is dropped before doubling so PolyOper sees a plain
                            // number; an argument of 15° is doubled as 2*15.
                            string doubledAngle = new PolyOper("2*" + trigHold.inside.str.Replace("°", ""), probInfo).simplify(false).last;

                            PiStr pHold2 = new PiStr(doubledAngle);
                            if (pHold2.isExactAngle())
                            {
                                termHold1 = "(1/2)*" + doubledAngle;
                                trig = new ComplexTrigFactorStr(trigHold.str.Replace(trigHold.inside.str, termHold1));
                                retSH.add(trig.str, "First, rewrite the angle as the product of #1/2# and an angle where the values of the six trigonometric functions are known. In this case, #" + trigHold.inside.str + "# can be rewritten as #" + termHold1 + "#.");
                            }
                        }

                        // termHold1 is still empty when the argument was already exact or its
                        // double was not, so the identities cannot be used.
                        if (termHold1 == "")
                        {
                            retSH.add("No Solution", "The angle #" + trigHold.inside.str + "# cannot be rewritten as the product of #1/2# and an angle where the values of the six trigonometric functions are known. The half-angle identities cannot be used.");
                            return retSH;
                        }
                        else
                        {
                            retSH.merge(new TrigTermOper(trig.str, probInfo).HalfAngle());
                        }
                    }

                    if (retSH.last != "")
                    {
                        TrigPolyStr holdPoly = new TrigPolyStr(retSH.last);

                        StepHolder shHold1;

                        // Same finishing simplify as in SumDiffOnce, shown one level deeper under
                        // a Simplify the result heading.
                        shHold1 = holdPoly.numberOfTerms > 1 ? new TrigPolyOper(holdPoly.str, probInfo).SimplifyExactTrig() : new PolyOper(holdPoly.str, probInfo).simplify(false);

                        shHold1.increaseDetailOneLevel();

                        retSH.endPoly = "";
                        retSH.startPoly = "";

                        retSH.merge(shHold1, "Simplify the result.");
                    }
                }
                else
                {
                    retSH.merge(new TrigPolyOper(trig.getFactor(0).insideParen.str, probInfo, false, false, false, false, false, false).halfAngle());
                }
            }

            return retSH;
        }

        /// <summary>
        /// Same structure as SumDiff but with HalfAngleOnce. For a non-fraction, the half-angle
        /// steps are returned without a further single-term simplify.
        /// </summary>
        public StepHolder HalfAngle()
        {
            StepHolder retSH = new StepHolder();

            if (cTrigTxt.hasSec || cTrigTxt.hasCsc || cTrigTxt.hasCot)
            {
                retSH.merge(this.ConvertToSinCosTan());
            }

            if (cTrigTxt.IsFraction)
            {
                retSH.startPoly = "(";
                retSH.endPoly = ")/" + cTrigTxt.denominator.str;

                retSH.merge(this.HalfAngleOnce(cTrigTxt.numerator), "Use a half-angle identity on the numerator.");

                cTrigTxt = new TrigExprStr(retSH.lastOrOriginal(cTrigTxt.str));

                retSH.startPoly = cTrigTxt.numerator.str + "/(";
                retSH.endPoly = ")";

                retSH.merge(this.HalfAngleOnce(cTrigTxt.denominator), "Use a half-angle identity on the denominator.");

                cTrigTxt = new TrigExprStr(retSH.lastOrOriginal(cTrigTxt.str));
            }
            else
            {
                retSH.merge(this.HalfAngleOnce(cTrigTxt.numerator));
            }
            
            return retSH;
        }

        // exact value function.
        public StepHolder ExactValue()
        {
            // Finds the exact value of a trig expression, trying methods in this order: a nested
            // trig function; simplifying an argument of several terms; solving an inner trig
            // argument recursively; reducing a large angle to a coterminal one; then the unit
            // circle for an exact angle, or sum/difference and then half-angle formulas for any
            // other, with a decimal approximation last. trigExactValueMethod names the method
            // used; every assignment here only fills it while it is empty. Expressions that are
            // not a single factor are solved factor by factor and simplified.
            StepHolder retSH = new StepHolder();

            string txt = null;

            // Extra parentheses are removed first so the shape tests below see the bare function.
            cTrigTxt = new TrigExprStr((new PolyOper(cTrigTxt.str, probInfo).removeExtraParen()).lastOrOriginal(cTrigTxt.str));
            // A trig function of a trig function is handled entirely by TrigTermOper, and any step
            // it produces ends the method.
            retSH.merge(new TrigTermOper(cTrigTxt.str, probInfo, false, false).nestedTrigFunction());

            if (retSH.last != "")
            {
                return retSH;
            }

            // The single-factor path needs one factor, possibly negated, and hasVariableNoConst
            // false; every other shape goes factor by factor in the else branch.
            if ((cTrigTxt.numerator.singleFactorOnly() || cTrigTxt.numerator.negSingleFactorOnly()) & !cTrigTxt.hasVariableNoConst)
            {
                // The ^+o^ marker and degree signs are removed before the term is parsed, so the
                // angle tests below work on the bare number.
                TrigTermStr trig1 = new TrigTermStr(cTrigTxt.str.Replace("^+o^", "").Replace("°", ""));

                // An argument of several terms is simplified inside @type( ... )& framing, then
                // trig1 and cTrigTxt are rebuilt with the simplified argument, so an argument such
                // as 30+15 is combined before any lookup.
                if (trig1.inside.numberOfTerms > 1)
                {
                    retSH.startPoly = trig1.oper + "@" + trig1.type + "(";
                    retSH.endPoly = ")&";

                    StepHolder sh1 = new PolyOper(trig1.inside.str, probInfo).simplify(false);
                    retSH.merge(sh1, "Simplify #" + trig1.inside.str + "#.");

                    retSH.startPoly = "";
                    retSH.endPoly = "";

                    trig1 = new TrigTermStr(trig1.str.Replace(trig1.inside.str, sh1.last));
                    cTrigTxt = new TrigExprStr(trig1.str);
                }

                if (trig1.inside.numberOfTerms == 1)
                {
                    // An argument that is itself a trig expression is solved recursively by a new
                    // TrigExprOper, and its value replaces the argument in trig1 and cTrigTxt.
                    if (trig1.inside.hasTrig)
                    {
                        if (retSH.trigExactValueMethod == "")
                        {
                            retSH.trigExactValueMethod = "nested";
                        }
                        
                        retSH.merge(new TrigExprOper(trig1.inside.str, probInfo).ExactValue(), "Solve for #" + trig1.inside.str + "#.");
                        trig1 = new TrigTermStr(trig1.str.Replace(trig1.inside.str, retSH.last));
                        cTrigTxt = new TrigExprStr(trig1.str);
                    }

                    // check for the angle repeating.  If it does then convert it to a coterminal angle.
                    if ((trig1.inside.hasPI && (trig1.inside.toDecimal() > (2 * Math.PI) || trig1.inside.toDecimal() < (-2 * Math.PI))) || (!trig1.inside.hasPI && (trig1.inside.toDecimal() > 360 || trig1.inside.toDecimal() < -360)))
                    {
                        // Angles beyond one full turn are reduced: more than 2pi in size when the
                        // argument has pi, more than 360 otherwise; exactly 360 or 2pi is left
                        // alone. The coterminal steps are shown as A=..., and the new angle
                        // replaces the old text in cTrigTxt before trig1 is parsed again without
                        // markers.
                        StepHolder shHold1 = new StepHolder();
                        shHold1.merge(new ConversionOper(trig1.inside.str, probInfo).CoterminalAngle());
                        retSH.startPoly = "A=";
                        retSH.merge(shHold1, "Find an angle that is coterminal to #" + trig1.inside.str + "#.");
                        retSH.startPoly = "";
                        retSH.endPoly = "";

                        if (shHold1.last != "")
                        {
                            cTrigTxt = new TrigExprStr(cTrigTxt.str.Replace(trig1.inside.str, shHold1.last));
                            trig1 = new TrigTermStr(cTrigTxt.str.Replace("^+o^", "").Replace("°", ""));
                        }
                    }

                    PiStr testPi = new PiStr(trig1.inside.str);

                    // Exact angles and arc functions go on to the lookup below through txt; any
                    // other angle takes the formula route and returns from inside this branch.
                    if (testPi.isExactAngle() || trig1.hasArc)
                    {
                        txt = trig1.inside.str;
                    }
                    else
                    {
                        // txtHold keeps the expression so it can be restored after a failed
                        // SumDiff, which rewrites cTrigTxt.
                        string txtHold = cTrigTxt.str;

                        StepHolder shSum = new StepHolder();
                        // shSum and shHalf are separate holders, so the steps of a failed attempt
                        // are dropped; they are merged into retSH only when their method succeeds.
                        shSum.add(trig1.inside.str + " is not an exact angle", "Since #" + trig1.inside.str + "# is not an angle where the values of the six trigonometric functions are known, try using the sum or difference formula.");
                        shSum.merge(SumDiff());

                        // Sum/difference failed: the expression is restored and HalfAngle is
                        // tried. If that also gives No Solution, degree signs are removed,
                        // simplify() produces an approximate decimal from the reset cTrigTxt, and
                        // that value is reported with an explanation.
                        if (shSum.last.Contains("No Solution"))
                        {
                            cTrigTxt = new TrigExprStr(txtHold);

                            StepHolder shHalf = new StepHolder();
                            shHalf.add(trig1.inside.str + " is not an exact angle", "Since #" + trig1.inside.str + "# is not an angle where the values of the six trigonometric functions are known, try using half-angle identities.");
                            shHalf.merge(HalfAngle());
                            
                            if (!shHalf.last.Contains("No Solution"))
                            {
                                if (retSH.trigExactValueMethod == "")
                                {
                                    retSH.trigExactValueMethod = "halfangle";
                                }

                                retSH.merge(shHalf);
                            }
                            else
                            {
                                cTrigTxt = new TrigExprStr(txtHold.Replace("°", ""));
                                string sHolder = this.simplify().last;

                                retSH.add(sHolder, "The exact value of #" + txtHold.Replace("°", "") + "# cannot be found using sum and difference formulas or half-angle identities. The approximate decimal answer is #" + sHolder + "#.");
                            }
                        }
                        else
                        {
                            if (retSH.trigExactValueMethod == "")
                            {
                                retSH.trigExactValueMethod = "sumdiff";
                            }

                            retSH.merge(shSum);
                        }

                        return retSH;
                    }

                    // Reached for exact angles and arc functions; txtFinal rebuilds the function
                    // with its sign and type around the exact argument in @type( ... )& form.
                    if (txt != "" || trig1.hasArc)
                    {
                        if (txt != "")
                        {
                            string txtFinal = trig1.oper + "@" + trig1.type + "(" + txt + ")&";
                            PolyStr tPoly = new PolyStr(txt);
                            string exVal = "";

                            // exVal lists type(part) for each part of the argument, joined by
                            // commas, and is used only in the explanation text; parts 45 and 30 of
                            // a sine give sin(45),sin(30).
                            foreach (ExprStr exHold in tPoly.getExprAll())
                            {
                                exVal = exVal + trig1.type + "(" + exHold.str + "),";
                            }

                            exVal = exVal.TrimEnd(',');

                            // Arc functions are simplified by TrigTermOper; an undefined result
                            // ends the method before the final simplify below.
                            if (trig1.hasArc)
                            {
                                retSH.merge(new TrigTermOper(txtFinal.Replace("°", ""), probInfo).simplify());

                                if (retSH.undefined)
                                {
                                    return retSH;
                                }
                            }
                            else
                            {

                                StepHolder shUnit = new StepHolder();

                                // The unit circle is only tried for a one-part argument with no
                                // exponent on the function; in other cases shUnit stays empty.
                                if (trig1.inside.getExprAll().Count == 1 && !trig1.hasExponent())
                                {
                                    shUnit = this.UnitCircle();
                                }

                                // Fallback order when the unit circle gives nothing: a power of
                                // the function is simplified whole by PolyOper, otherwise the
                                // argument is split and expanded with the sum/difference formula.
                                if (shUnit.last != "")
                                {
                                    if (retSH.trigExactValueMethod == "")
                                    {
                                        retSH.trigExactValueMethod = "unitcircle";
                                    }
                                    
                                    retSH.merge(shUnit);
                                }
                                else if (trig1.hasExponent())
                                {
                                    retSH.merge(new PolyOper(trig1.str, probInfo).simplify(false));
                                }
                                else
                                {
                                    if (retSH.trigExactValueMethod == "")
                                    {
                                        retSH.trigExactValueMethod = "sumdiff";
                                    }

                                    retSH.add(txtFinal, "Split #" + trig1.inside.str + "# into multiple parts that have known values (#" + exVal + "#).");
                                    retSH.merge(new TrigTermOper(txtFinal, probInfo).sumDifference());
                                }
                            }
                        }
                    }
                }
                else if (trig1.inside.numberOfTerms == 2)
                {
                    // Reached when the argument still has two terms after the simplify above; the
                    // sum/difference formula expands it directly.
                    if (retSH.trigExactValueMethod == "")
                    {
                        retSH.trigExactValueMethod = "sumdiff";
                    }
                    
                    retSH.merge(new TrigTermOper(cTrigTxt.str, probInfo).sumDifference());
                }

                if (retSH.last != "")
                {
                    // A method that produced steps is finished by simplifying the right side of
                    // the last step, with any " radians" text removed.
                    retSH.merge(new PolyOper(retSH.rightSide().Replace(" radians", ""), probInfo).simplify(false));
                }
            }
            else
            {
                // Multi-factor or variable-bearing expressions: each trig factor is solved
                // recursively and its value substituted in parentheses, then the whole text is
                // simplified. The substitution replaces the factor's text wherever it appears, so
                // identical factors are all replaced on the first match.
                foreach (FactorStr factorHold in cTrigTxt.numerator.getFactors())
                {
                    if (factorHold.hasTrig)
                    {
                        retSH.merge(new TrigExprOper(factorHold.str, probInfo).ExactValue(), "Solve for #" + factorHold.str + "#.");
                        cTrigTxt = new TrigExprStr(cTrigTxt.str.Replace(factorHold.str, "(" + retSH.last + ")"));
                    }
                }

                retSH.merge(new PolyOper(cTrigTxt.str, probInfo).simplify(false));
            }

            return retSH;
        }

        /// <summary>
        /// This function attempts to place the trig function on the unit circle and figures out the answer.
        /// </summary>
        /// <returns></returns>
        public StepHolder UnitCircle()
        {
            // Gets the point for the angle from CosOper and SinOper constant checks, records graph
            // input for a unit circle with its reference triangle, and adds two explanation steps:
            // the ratio definition of the function and the same ratio with the coordinates
            // substituted. The value is then written as a fraction of coordinates, with the
            // hypotenuse as 1, and simplified, or reported as Undefined when the divisor reads as
            // zero. A non-exact angle gives the Not an exact value step; an argument of several
            // terms gives no steps.
            StepHolder retSH = new StepHolder();

            // first check if the angle is an exact angle that can be found on the unit circle.
            PiStr testPi = new PiStr(new TrigTermStr(cTrigTxt.str).insideWithParen());

            if (testPi.isExactAngle())
            {
                TrigTermStr trigHold = new TrigTermStr(cTrigTxt.str.Replace("^+o^", ""));

                if (trigHold.inside.numberOfTerms == 1)
                {
                    // get the x coordinate.
                    string x1 = new CosOper("@cos(" + trigHold.inside + ")&", probInfo).checkConstant().last.Replace("--", "+").Replace("-+", "-").Replace("+-", "-").Replace("++", "+");

                    // get te y coordinate.
                    string y1 = new SinOper("@sin(" + trigHold.inside + ")&", probInfo).checkConstant().last.Replace("--", "+").Replace("-+", "-").Replace("+-", "-").Replace("++", "+");

                    // The coordinate strings, already cleaned of doubled signs (-- to +, +- and -+
                    // to -, ++ to +), are also parsed into Node trees for the explanation
                    // equalities built below.
                    Node xNode = SolverParser.MakeNode(x1);
                    Node yNode = SolverParser.MakeNode(y1);

                    // Graph text: the circle equation, a segment from the origin to (x,y) and a
                    // vertical segment from (x,y) down to (x,0), separated by underscores, with
                    // coordinates as decimals.
                    retSH.graphInput = "x^2^+y^2^=1_" + "UnitCircleTriangle:" +
                                       "(0,0)-(" + new ExprStr(x1).toDecimalStr() + "," +
                                       new ExprStr(y1).toDecimalStr() + ")_" +
                                       "UnitCircleTriangle:(" + new ExprStr(x1).toDecimalStr() + "," + new ExprStr(y1).toDecimalStr() +
                                       ")-(" + new ExprStr(x1).toDecimalStr() + ",0)";

                    string retStr = "";
                    Trig ansType = null;
                    Fraction fractionDef = null;
                    Fraction fractionAns = null;

                    Node angle = SolverParser.MakeNode(trigHold.inside.str);

                    // The function is chosen by the first has-flag that is true, in the order sin,
                    // cos, tan, sec, csc, cot. Each case pairs its definition in opp, adj and hyp
                    // with the coordinates, using x for adj, y for opp and 1 for hyp; tan gives
                    // y/x and sec gives 1/x.
                    if (this.cTrigTxt.hasSin)
                    {
                        ansType = new Sin(angle, true);
                        fractionDef = new Fraction(new WordLiteral("opp"), new WordLiteral("hyp"));
                        fractionAns = new Fraction(yNode, 1);
                        retStr = "(" + y1 + ")/" + 1;
                    }
                    else if (this.cTrigTxt.hasCos)
                    {
                        ansType = new Cos(angle, true);
                        fractionDef = new Fraction(new WordLiteral("adj"), new WordLiteral("hyp"));
                        fractionAns = new Fraction(xNode, 1);
                        retStr = "(" + x1 + ")/" + 1;
                    }
                    else if (this.cTrigTxt.hasTan)
                    {
                        ansType = new Tan(angle, true);
                        fractionDef = new Fraction(new WordLiteral("opp"), new WordLiteral("adj"));
                        fractionAns = new Fraction(yNode, xNode);
                        retStr = "+(" + y1 + ")/(" + x1 + ")";
                    }
                    else if (this.cTrigTxt.hasSec)
                    {
                        ansType = new Sec(angle, true);
                        fractionDef = new Fraction(new WordLiteral("hyp"), new WordLiteral("adj"));
                        fractionAns = new Fraction(1, xNode);
                        retStr = "" + 1 + "/(" + x1 + ")";
                    }
                    else if (this.cTrigTxt.hasCsc)
                    {
                        ansType = new Csc(angle, true);
                        fractionDef = new Fraction(new WordLiteral("hyp"), new WordLiteral("opp"));
                        fractionAns = new Fraction(1, yNode);
                        retStr = "" + 1 + "/(" + y1 + ")";
                    }
                    else if (this.cTrigTxt.hasCot)
                    {
                        ansType = new Cot(angle, true);
                        fractionDef = new Fraction(new WordLiteral("adj"), new WordLiteral("opp"));
                        fractionAns = new Fraction(xNode, yNode);
                        retStr = "(" + x1 + ")/(" + y1 + ")";
                    }

                    // Two explanation steps built from Node trees: the function equal to its
                    // definition ratio, then the function equal to the same ratio with
                    // coordinates.
                    ProbStep definitionStep = new ProbStep();
                    definitionStep.Add(new Explanation("Find the value using the definition of " + ansType.TypeName() + "."));
                    definitionStep.Add(new Explanation("{0}", new Equality(ansType, fractionDef)));
                    retSH.Add(definitionStep);

                    ProbStep substituteStep = new ProbStep();
                    substituteStep.Add(new Explanation("Substitute the values into the definition."));
                    substituteStep.Add(new Explanation("{0}", new Equality(ansType, fractionAns)));
                    retSH.Add(substituteStep);

                    // Division by zero is read from the text: the divisor must be exactly (+0),
                    // (-0) or (0) after the sign clean-up above. Otherwise the fraction string is
                    // simplified by PolyOper under a Simplify the result heading.
                    if (retStr.Contains("/(+0)") || retStr.Contains("/(-0)") || retStr.Contains("/(0)"))
                    {
                        retSH.add("Undefined", "The value of a trigonometric function is undefined when the expression of its value (#" + retStr + "#) is an undefined quantity because of division by #0#.");
                    }
                    else
                    {
                        StepHolder sh1 = new PolyOper(retStr, probInfo).simplify(false);
                        sh1.CreateMoreSteps("Simplify the result.");
                        retSH.merge(sh1);
                    }
                }
            }
            else
            {
                retSH.add("Not an exact value", "The unit circle can be used to find the values for exact angles.");
            }

            return retSH;
        }

        /// <summary>
        /// For a numerator of one factor whose parenthesised content is two terms with no
        /// multiplication, forms the conjugate by flipping the sign of the second term, shows the
        /// multiplication by conjugate/conjugate, then multiplies out. For (1-cos(x))/x the
        /// conjugate is (1+cos(x)). If the denominator already equals the conjugate, it is written
        /// squared and only the numerator is multiplied out; otherwise MultiplyOutExpr runs on both
        /// parts.
        /// </summary>
        public StepHolder RationalizeNumerator()
        {
            StepHolder retSH = new StepHolder();
            FactorStr theFactor = null;
            string altFactor = "";
            string exprStr = "";

            if (cTrigTxt.numerator.FactorCount == 1)
            {
                theFactor = cTrigTxt.numerator.getFactor(0);

                if (theFactor.insideParen.numberOfTerms == 2 & !theFactor.insideParen.str.Contains("*"))
                {
                    altFactor = "(" + theFactor.insideParen.getExpr(0).str;

                    // A negative second term becomes +, anything else becomes -; removeFrontOper
                    // drops the term's own sign before it is appended.
                    if (theFactor.insideParen.getExpr(1).isNegative)
                    {
                        altFactor += "+";
                    }
                    else
                    {
                        altFactor += "-";
                    }
                    altFactor = altFactor + theFactor.insideParen.getExpr(1).removeFrontOper() + ")";

                    exprStr = this.cTrigTxt.str + "*" + altFactor + "/" + altFactor;
                    retSH.add(exprStr, "Multiply by a factor of #1# based on the conjugate of the numerator.");

                    // Products are written by juxtaposition: numerator followed by the conjugate,
                    // over the denominator followed by the conjugate.
                    exprStr = this.cTrigTxt.numerator.str + altFactor + "/" + cTrigTxt.denominator.str + altFactor;
                    retSH.add(exprStr, "Multiply the factors in the expression.");

                    // The denominator matches the conjugate only as identical text, including
                    // parentheses.
                    if (this.cTrigTxt.denominator.str == altFactor)
                    {
                        exprStr = this.cTrigTxt.numerator.str + altFactor + "/" + cTrigTxt.denominator.str + "^+2^";
                        retSH.add(exprStr, "Multiply the factors in the expression.");
                        cTrigTxt = new TrigExprStr(retSH.last);

                        retSH.merge(MultiplyOutExpr(true, false));
                    }
                    else
                    {
                        cTrigTxt = new TrigExprStr(retSH.last);

                        retSH.merge(MultiplyOutExpr(false, false));
                    }
                }
            }

            return retSH;
        }

        /// <summary>
        /// Same conjugate construction for a denominator of one factor whose content is two terms
        /// with no multiplication. A denominator equal to the conjugate is written squared and only
        /// the denominator is multiplied out. Otherwise a powered denominator keeps power-1 copies
        /// as a factor, multiplies one copy by the conjugate and simplifies the result; a power-one
        /// denominator is multiplied out directly.
        /// </summary>
        public StepHolder RationalizeDenominator()
        {
            StepHolder retSH = new StepHolder();
            FactorStr theFactor = null;
            string altFactor = "";
            string exprStr = "";

            if (cTrigTxt.denominator.FactorCount == 1)
            {
                theFactor = cTrigTxt.denominator.getFactor(0);

                if (theFactor.insideParen.numberOfTerms == 2 & !theFactor.insideParen.str.Contains("*"))
                {
                    altFactor = "(" + theFactor.insideParen.getExpr(0).str;

                    if (theFactor.insideParen.getExpr(1).isNegative)
                    {
                        altFactor += "+";
                    }
                    else
                    {
                        altFactor += "-";
                    }
                    altFactor = altFactor + theFactor.insideParen.getExpr(1).removeFrontOper() + ")";

                    exprStr = this.cTrigTxt.str + "*" + altFactor + "/" + altFactor;
                    retSH.add(exprStr, "Multiply by a factor of #1# based on the conjugate of the denominator.");

                    exprStr = this.cTrigTxt.numerator.str + altFactor + "/" + cTrigTxt.denominator.str + altFactor;
                    retSH.add(exprStr, "Multiply the factors in the expression.");

                    if (this.cTrigTxt.denominator.str == altFactor)
                    {
                        exprStr = this.cTrigTxt.numerator.str + altFactor + "/" + cTrigTxt.denominator.str + "^+2^";
                        retSH.add(exprStr, "Multiply the factors in the expression.");
                        cTrigTxt = new TrigExprStr(retSH.last);

                        retSH.merge(MultiplyOutExpr(false, true));
                    }
                    else
                    {
                        cTrigTxt = new TrigExprStr(retSH.last);

                        if (theFactor.power.isNotOne)
                        {
                            exprStr = this.cTrigTxt.numerator.str + "/";
                            // The power text must parse as a number, or double.Parse throws; power
                            // 3 gives (inside)^2^ as the factor kept aside.
                            string ans = "(" + theFactor.insideParen.str + ")^" + System.Convert.ToString(double.Parse(theFactor.power.str) - 1)+"^";
                            exprStr += ans;
                            string st = "(" + theFactor.insideParen.str + ")" + altFactor;
                            StepHolder shMult = new PolyOper(st, probInfo).simplify(false);
                            // The framing num/(inside)^(p-1)^( ... ) shows the product of one copy
                            // and the conjugate as the last factor of the denominator, and the
                            // whole is then simplified once more.
                            retSH.startPoly = exprStr + "(";
                            retSH.endPoly = ")";
                            retSH.merge(shMult);
                            retSH.merge(new PolyOper(retSH.last, probInfo).simplify(false));
                        }
                        else 
                        {
                            retSH.merge(MultiplyOutExpr(false, true));
                        }
                    }
                }
            }

            return retSH;
        }

        /// <summary>
        /// Applies TrigFactorOper.checkForPhythag to the numerator with /den as suffix, reparses
        /// cTrigTxt, then to the denominator with num/ as prefix, and finally removes parentheses
        /// from the last step. Text without trig produces no steps.
        /// </summary>
        public StepHolder CheckForPhythag()
        {
            StepHolder retSH = new StepHolder();
            if (cTrigTxt.hasTrig)
            {
                if (cTrigTxt.IsFraction)
                {
                    retSH.endPoly = "/" + cTrigTxt.denominator.str;
                }

                retSH.merge(new TrigFactorOper(cTrigTxt.numerator.str, probInfo, cTrigTxt.IsFraction, this._noDoubleTriple).checkForPhythag());

                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }

                // Prefix and suffix are reset between parts so the numerator's /den suffix does
                // not frame the denominator steps.
                retSH.startPoly = "";
                retSH.endPoly = "";

                if (cTrigTxt.IsFraction)
                {
                    retSH.startPoly = cTrigTxt.numerator.str + "/";
                    retSH.merge(new TrigFactorOper(cTrigTxt.denominator.str, probInfo, cTrigTxt.IsFraction, this._noDoubleTriple).checkForPhythag());
                }

                retSH.startPoly = "";
                retSH.endPoly = "";

                retSH.merge(new CompoundPolyOper(retSH.last, probInfo).removeParen());
            }
            
            return retSH;
        }

        /// <summary>
        /// Hides sub-expressions behind placeholders, lets CompoundExprOper multiply out the
        /// numerator, the denominator or both as numOnly and denOnly select, then restores every
        /// placeholder in the steps. cTrigTxt is not changed here.
        /// </summary>
        public StepHolder MultiplyOutExpr(bool numOnly, bool denOnly)
        {
            string txt = null;
            StepReplacer repl1 = new StepReplacer(false, true, "", false, false);
            StepHolder shMult = new StepHolder();
            StepHolder shMult2 = new StepHolder();

            txt = repl1.replaceOutExpr(new CompoundExprStr(this.cTrigTxt.str));

            shMult.merge(new CompoundExprOper(txt, probInfo).MultiplyOutExpr(numOnly, denOnly));

            foreach (string varHold in repl1.used)
            {
                shMult.replaceVarWithValue(varHold, repl1.get_val(varHold));
            }

            shMult2.merge(shMult);

            return shMult2;
        }

        /// <summary>
        /// Replaces a squared trig function with its Pythagorean counterpart, numerator first, then
        /// denominator. A numerator that is a single squared trig factor is rewritten directly and
        /// the method returns at once; sin^2(x) becomes 1-cos^2(x) and sec^2(x) becomes 1+tan^2(x),
        /// with any coefficient kept as c( ... ). A numerator that is not one trig factor goes to
        /// TrigFactorOper.subInPhy, falling back to the denominator when that yields nothing. The
        /// denominator gets the same treatment and framing.
        /// </summary>
        public StepHolder SubInPhy()
        {
            StepHolder retSH = new StepHolder();
            string termNew = "";

            // check if it is a trig factor.  Only one that it can do.
            if (cTrigTxt.numerator.FactorCount == 1 & cTrigTxt.numerator.hasTrigFactor())
            {
                // first its just 'sin^2(x)'
                TrigTermStr trig1 = new TrigTermStr(cTrigTxt.numerator.str);
                // A single trig factor whose power is not a square adds nothing here and moves on
                // to the denominator check.
                if (trig1.power.isSquared())
                {
                    string sqEq = "";

                    if (trig1.isSin())
                    {
                        // The argument keeps its parentheses, but replaceFrontPlus removes a
                        // leading plus; the denominator branch below uses insideWithParen
                        // unchanged.
                        termNew = "+1-@cos^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&";
                        sqEq = "@sin^2^x&+@cos^2^x&=1";
                    }
                    else if (trig1.isCos())
                    {
                        termNew = "+1-@sin^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&";
                        sqEq = "@sin^2^x&+@cos^2^x&=1";
                    }
                    else if (trig1.isTan())
                    {
                        termNew = "+@sec^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&-1";
                        sqEq = "@tan^2^x&+1=@sec^2^x&";
                    }
                    else if (trig1.isCot())
                    {
                        termNew = "+@csc^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&-1";
                        sqEq = "@cot^2^x&+1=@csc^2^x&";
                    }
                    else if (trig1.isSec())
                    {
                        sqEq = "@tan^+2^x&+1=@sec^2^x&";
                        termNew = "+1+@tan^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&";
                    }
                    else if (trig1.isCsc())
                    {
                        termNew = "+@cot^+2^" + new ExprStr(trig1.insideWithParen()).replaceFrontPlus() + "&+1";
                        sqEq = "@cot^2^x&+1=@csc^2^x&";
                    }

                    // A coefficient other than one multiplies the whole replacement; 3sin^2(x)
                    // becomes 3(+1-cos^2(x)).
                    if (!trig1.frontTerm().isOne)
                    {
                        termNew = trig1.frontTerm().str + "(" + termNew + ")";
                    }

                    retSH.add(termNew, "Replace the #" + trig1.str + "# with #" + termNew + "# based on the #" + sqEq + "# identity.");
                    return retSH;
                }
            }
            else
            {
                StepHolder shHold1 = null;

                // TrigFactorOper handles numerators with several factors; its steps are framed
                // with /den when the text is a fraction.
                shHold1 = new TrigFactorOper(cTrigTxt.numerator.str, probInfo).subInPhy();

                if (shHold1.last != "")
                {
                    if (cTrigTxt.IsFraction)
                    {
                        retSH.endPoly = "/" + cTrigTxt.denominator.str;
                    }

                    retSH.merge(shHold1);
                }
                else
                {
                    if (cTrigTxt.IsFraction)
                    {
                        shHold1 = new TrigFactorOper(cTrigTxt.denominator.str, probInfo).subInPhy();

                        retSH.startPoly = cTrigTxt.numerator.str + "/";
                        retSH.merge(shHold1);
                    }
                }
            }

            // now check the denominator.
            if (cTrigTxt.denominator.FactorCount == 1 & cTrigTxt.denominator.hasTrigFactor())
            {
                // first its just 'sin^2(x)'
                TrigTermStr trig1 = new TrigTermStr(cTrigTxt.denominator.str);
                if (trig1.power.isSquared())
                {
                    string sqEq = "";

                    if (trig1.isSin())
                    {
                        termNew = "+1-@cos^+2^" + trig1.insideWithParen() + "&";
                        sqEq = "@sin^2^x&+@cos^2^x&=1";
                    }
                    else if (trig1.isCos())
                    {
                        termNew = "+1-@sin^+2^" + trig1.insideWithParen() + "&";
                        sqEq = "@sin^2^x&+@cos^2^x&=1";
                    }
                    else if (trig1.isTan())
                    {
                        termNew = "+@sec^+2^" + trig1.insideWithParen() + "&-1";
                        sqEq = "@tan^2^x&+1=@sec^2^x&";
                    }
                    else if (trig1.isCot())
                    {
                        termNew = "+@csc^+2^" + trig1.insideWithParen() + "&-1";
                        sqEq = "@cot^2^x&+1=@csc^2^x&";
                    }
                    else if (trig1.isSec())
                    {
                        sqEq = "@tan^+2^x&+1=@sec^2^x&";
                        termNew = "+1+@tan^+2^" + trig1.insideWithParen() + "&";
                    }
                    else if (trig1.isCsc())
                    {
                        termNew = "+@cot^+2^" + trig1.insideWithParen() + "&+1";
                        sqEq = "@cot^2^x&+1=@csc^2^x&";
                    }

                    if (!trig1.frontTerm().isOne)
                    {
                        termNew = trig1.frontTerm().str + "(" + termNew + ")";
                    }

                    // Denominator version of the same rules, framed as num/( ... ). The method
                    // returns after this step, so at most one direct denominator substitution is
                    // made per call.
                    retSH.startPoly = cTrigTxt.numerator.str + "/(";
                    retSH.endPoly = ")";
                    retSH.add(termNew, "Replace the #" + trig1.str + "# with #" + termNew + "# based on the #" + sqEq + "# identity.");
                    return retSH;
                }
            }
            else
            {
                StepHolder shHold1 = null;

                // A denominator that is not one trig factor is tried through
                // TrigFactorOper.subInPhy, framed as num/( ... ).
                shHold1 = new TrigFactorOper(cTrigTxt.denominator.str, probInfo).subInPhy();

                if (shHold1.last != "")
                {
                    if (cTrigTxt.IsFraction)
                    {
                        retSH.startPoly = cTrigTxt.numerator.str + "/(";
                        retSH.endPoly = ")";
                    }

                    retSH.merge(shHold1);
                }
                else
                {
                    if (cTrigTxt.IsFraction)
                    {
                        shHold1 = new TrigFactorOper(cTrigTxt.denominator.str, probInfo).subInPhy();

                        retSH.startPoly = cTrigTxt.numerator.str + "/";
                        retSH.merge(shHold1);
                    }
                }
            }

            return retSH;
        }

        /// <summary>
        /// Repeats ConvertToSinCosOnce while merge reports a new pass, reparsing cTrigTxt from the
        /// last step before each pass so every pass works on the previous result; count tracks the
        /// number of passes.
        /// </summary>
        public StepHolder ConvertToSinCos()
        {
            // first in case there is a sec or csc convert to cos or sin only.
            StepHolder retSH = new StepHolder();

            int count = 0;

            do
            {
                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }
                
                count++;

                if (count > 10)
                {
                    System.Collections.ArrayList a = null;
                    a.Add(0);
                }
            } while (retSH.merge(ConvertToSinCosOnce()));

            return retSH;
        }

        /// <summary>
        /// Same loop as ConvertToSinCos around ConvertToSinCosTanOnce, which leaves tan in place.
        /// </summary>
        public StepHolder ConvertToSinCosTan()
        {
            // first in case there is a sec or csc convert to cos or sin only.
            StepHolder retSH = new StepHolder();

            int count = 0;

            do
            {
                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }

                count++;

                if (count > 10)
                {
                    System.Collections.ArrayList a = null;
                    a.Add(0);
                }
            } while (retSH.merge(ConvertToSinCosTanOnce()));

            return retSH;
        }

        /// <summary>
        /// One rewrite pass that rebuilds num and den as factor strings, starting from each side's
        /// front term. sec and csc move across the fraction bar as the reciprocal from invert();
        /// tan and cot become sin over cos or cos over sin with the same power; other trig factors
        /// are copied; parenthesised groups containing trig are converted by TrigPolyOper. A step
        /// is added only when something was converted; its explanation names the replaced function
        /// when exactly one was, and is generic otherwise.
        /// </summary>
        public StepHolder ConvertToSinCosOnce()
        {
            StepHolder retSH = new StepHolder();
            string num = "";
            TrigTermStr tempTrig = null;
            string den = "";
            string shHold1 = "";
            string shEq1 = "";
            string shExpl1 = "";
            bool HasOne = false;
            int shHoldCount = 0;

            // A bare +1 or -1 front term is reduced to its sign before a trig factor is appended,
            // so the text reads +sin(x) rather than +1sin(x).
            num = cTrigTxt.numerator.frontTerm.str;
            den = cTrigTxt.denominator.frontTerm.str;

            foreach (FactorStr factorHold in cTrigTxt.numerator.getFactors())
            {
                if (factorHold.isTrigFactor())
                {
                    tempTrig = new TrigTermStr(factorHold.str);

                    if (tempTrig.isSec() || tempTrig.isCsc())
                    {
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();

                        // A numerator sec or csc moves to the denominator as the denominator part
                        // of invert(); shHold1 keeps 1/... for the explanation.
                        shHold1 = new ExprStr(tempTrig.invert()).denominator.str;
                        shHoldCount++;
                        den += shHold1;
                        shHold1 = "1/" + shHold1;

                        HasOne = true;
                    }
                    else if (tempTrig.isTan())
                    {
                        shHoldCount++;
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();

                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }

                        // The power of tan is kept on both parts; tan^+2^(x) becomes sin^+2^(x) in
                        // the numerator and cos^+2^(x) in the denominator.
                        if (tempTrig.power.isNotOne)
                        {
                            num = num + "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            den = den + "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&/@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() +
                                   "&";
                        }
                        else
                        {
                            num = num + "@sin" + tempTrig.insideWithParen() + "&";
                            den = den + "@cos" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@sin" + tempTrig.insideWithParen() + "&/@cos" + tempTrig.insideWithParen() + "&";
                        }

                        HasOne = true;
                    }
                    else if (tempTrig.isCot())
                    {
                        shHoldCount++;
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }
                        if (tempTrig.power.isNotOne)
                        {
                            den = den + "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            num = num + "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&/@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() +
                                   "&";
                        }
                        else
                        {
                            den = den + "@sin" + tempTrig.insideWithParen() + "&";
                            num = num + "@cos" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@cos" + tempTrig.insideWithParen() + "&/@sin" + tempTrig.insideWithParen() + "&";
                        }

                        HasOne = true;
                    }
                    else
                    {
                        num += tempTrig.str;
                    }
                }
                else if (factorHold.insideParen.hasTrig)
                {
                    StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToSinCos();

                    if (shCheck.last != "")
                    {
                        shHoldCount++;
                        num = num + "(" + shCheck.last + ")";

                        HasOne = true;
                    }
                    else
                    {
                        num += factorHold.str;
                    }
                }
                else
                {
                    num += factorHold.str;
                }

            }

            // Denominator factors mirror the numerator rules: sec and csc move up to the numerator
            // as their reciprocal, and tan or cot put cos or sin in the numerator and the other
            // function in the denominator, so 1/tan(x) becomes cos(x)/sin(x).
            foreach (FactorStr factorHold in cTrigTxt.denominator.getFactors())
            {
                if (factorHold.isTrigFactor())
                {
                    tempTrig = new TrigTermStr(factorHold.str);

                    if (tempTrig.isSec() || tempTrig.isCsc())
                    {
                        shHoldCount++;
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();

                        shHold1 = new ExprStr(tempTrig.invert()).denominator.str;
                        num += shHold1;
                        shHold1 = "1/" + shHold1;

                        HasOne = true;
                    }
                    else if (tempTrig.isTan())
                    {
                        shHoldCount++;
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }
                        if (tempTrig.power.isNotOne)
                        {
                            den = den + "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            num = num + "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&/@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() +
                                   "&";
                        }
                        else
                        {
                            den = den + "@sin" + tempTrig.insideWithParen() + "&";
                            num = num + "@cos" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@sin" + tempTrig.insideWithParen() + "&/@cos" + tempTrig.insideWithParen() + "&";
                        }

                        HasOne = true;
                    }
                    else if (tempTrig.isCot())
                    {
                        shHoldCount++;
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }
                        if (tempTrig.power.isNotOne)
                        {
                            num = num + "@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            den = den + "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@cos^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() + "&/@sin^" + tempTrig.power.str + "^" + tempTrig.insideWithParen() +
                                   "&";
                        }
                        else
                        {
                            num = num + "@sin" + tempTrig.insideWithParen() + "&";
                            den = den + "@cos" + tempTrig.insideWithParen() + "&";
                            shHold1 = "@cos" + tempTrig.insideWithParen() + "&/@sin" + tempTrig.insideWithParen() + "&";
                        }

                        HasOne = true;
                    }
                    else
                    {
                        den += tempTrig.str;
                    }
                }
                else if (factorHold.insideParen.hasTrig)
                {
                    StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToSinCos();

                    if (shCheck.last != "")
                    {
                        HasOne = true;
                        shHoldCount++;
                        den = den + "(" + shCheck.last + ")";
                    }
                    else
                    {
                        den += factorHold.str;
                    }
                }
                else
                {
                    den += factorHold.str;
                }
            }

            // If the numerator was left empty or as a lone +, it becomes +1 so the fraction still
            // has a numerator.
            if (den != "" & (num == "" || num == "+"))
            {
                num = "+1";
            }

            shExpl1 = num;

            if (den != "")
            {
                shExpl1 = shExpl1 + "/" + den;
            }

            if (HasOne)
            {
                if (shHoldCount > 1)
                {
                    retSH.add(shExpl1, "Replace the expressions with an equivalent expression using the fundamental identities.");
                }
                else
                {
                    retSH.add(shExpl1, "Replace #" + shEq1 + "# with an equivalent expression #" + shHold1 + "# using the fundamental identities.");
                }
            }

            return retSH;
        }

        /// <summary>
        /// Variant of ConvertToSinCosOnce that leaves tan alone and moves sec, csc and cot across
        /// the fraction bar as their reciprocals from invert(); a numerator cot therefore goes to
        /// the denominator. Parenthesised trig groups are still converted by
        /// TrigPolyOper.convertToSinCos. Empty-numerator handling and the explanation choice are
        /// the same as in ConvertToSinCosOnce.
        /// </summary>
        public StepHolder ConvertToSinCosTanOnce()
        {
            StepHolder retSH = new StepHolder();
            string num;
            TrigTermStr tempTrig;
            string den;
            string shHold1 = "";
            string shEq1 = "";
            string shEq3 = "";
            bool HasOne = false;
            int shHoldCount = 0;

            num = cTrigTxt.numerator.frontTerm.str;
            den = cTrigTxt.denominator.frontTerm.str;

            foreach (FactorStr factorHold in cTrigTxt.numerator.getFactors())
            {
                if (factorHold.isTrigFactor())
                {
                    tempTrig = new TrigTermStr(factorHold.str);

                    if (tempTrig.isSec() || tempTrig.isCsc() || tempTrig.isCot())
                    {
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();

                        shHold1 = new ExprStr(tempTrig.invert()).denominator.str;
                        shHoldCount++;
                        den += shHold1;
                        shHold1 = "1/" + shHold1;

                        HasOne = true;
                    }
                    else
                    {
                        num += tempTrig.str;
                    }
                }
                else if (factorHold.insideParen.hasTrig)
                {
                    StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToSinCos();

                    if (shCheck.last != "")
                    {
                        shHoldCount++;
                        num = num + "(" + shCheck.last + ")";

                        HasOne = true;
                    }
                    else
                    {
                        num += factorHold.str;
                    }
                }
                else
                {
                    num += factorHold.str;
                }

            }

            foreach (FactorStr factorHold in cTrigTxt.denominator.getFactors())
            {
                if (factorHold.isTrigFactor())
                {
                    tempTrig = new TrigTermStr(factorHold.str);

                    // In the denominator, a bare +1 or -1 numerator is first reduced to its sign
                    // before the reciprocal is appended to it.
                    if (tempTrig.isSec() || tempTrig.isCsc() || tempTrig.isCot())
                    {
                        shHoldCount++;
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        if (num == "-1")
                        {
                            num = "-";
                        }
                        shEq1 = tempTrig.type + tempTrig.insideWithParen();

                        shHold1 = new ExprStr(tempTrig.invert()).denominator.str;
                        num += shHold1;
                        shHold1 = "1/" + shHold1;

                        HasOne = true;
                    }
                    else
                    {
                        den += tempTrig.str;
                    }
                }
                else if (factorHold.insideParen.hasTrig)
                {
                    StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToSinCos();

                    if (shCheck.last != "")
                    {
                        HasOne = true;
                        shHoldCount++;
                        den = den + "(" + shCheck.last + ")";
                    }
                    else
                    {
                        den += factorHold.str;
                    }
                }
                else
                {
                    den += factorHold.str;
                }
            }

            if (den != "" & (num == "" || num == "+"))
            {
                num = "+1";
            }

            shEq3 = num;

            if (den != "")
            {
                shEq3 = shEq3 + "/" + den;
            }

            if (HasOne)
            {
                if (shHoldCount > 1)
                {
                    retSH.add(shEq3, "Replace the expressions with an equivalent expression using the fundamental identities.");
                }
                else
                {
                    retSH.add(shEq3, "Replace #" + shEq1 + "# with an equivalent expression #" + shHold1 + "# using the fundamental identities.");
                }
            }

            return retSH;
        }

        /// <summary>
        /// Simplifies the whole text with PolyOper after hiding sub-expressions behind
        /// placeholders, removes a leading * left on the result, restores the placeholders in every
        /// step and reparses cTrigTxt when a step was produced.
        /// </summary>
        public StepHolder FactorAndReduce()
        {
            StepHolder retSH = new StepHolder();
            StepReplacer repl1 = new StepReplacer(false, true, "", false, false);

            StepHolder shFactor = new PolyOper(repl1.replaceOutExpr(new CompoundExprStr(cTrigTxt.str)), probInfo).simplify(false);

            if (shFactor.last.StartsWith("*"))
            {
                shFactor.removeFrontOper();
            }

            retSH.merge(shFactor);

            foreach (string varHold in repl1.used)
            {
                retSH.replaceVarWithValue(varHold, repl1.get_val(varHold));
            }

            if (retSH.last != "")
            {
                cTrigTxt = new TrigExprStr(retSH.last);
            }

            return retSH;
        }

        /// <summary>
        /// Moves trig powers inside with TrigFactorOper.moveTrigPowerInside, numerator first,
        /// framed with /den, then denominator, framed with the current numerator and /. The
        /// numerator call passes _noSinCos; the denominator call is made without option flags.
        /// cTrigTxt is reparsed from the last step at the end.
        /// </summary>
        public StepHolder MovePowerIn()
        {
            StepHolder retSH = new StepHolder();
            string txt = null;

            if (this.cTrigTxt.IsFraction)
            {
                StepHolder numSH = new StepHolder();
                StepHolder denSH = new StepHolder();

                numSH = new TrigFactorOper(cTrigTxt.numerator.str, probInfo, this._noSinCos, false).moveTrigPowerInside();

                if (numSH.last != "")
                {
                    txt = numSH.last;
                    retSH.startPoly = "";
                    retSH.endPoly = "/" + cTrigTxt.denominator.str;
                    retSH.merge(numSH);
                }
                else
                {
                    // txt is the numerator shown before the denominator steps: the rewritten one
                    // when the numerator changed, the unchanged text otherwise.
                    txt = cTrigTxt.numerator.str;
                }

                retSH.startPoly = txt + "/";
                retSH.endPoly = "";

                denSH = new TrigFactorOper(cTrigTxt.denominator.str, probInfo).moveTrigPowerInside();

                retSH.merge(denSH);
            }
            else
            {
                retSH.merge(new TrigFactorOper(cTrigTxt.str, probInfo, this._noSinCos, false).moveTrigPowerInside());
            }

            if (retSH.last != "")
            {
                cTrigTxt = new TrigExprStr(retSH.last);
            }
            return retSH;
        }

        // this rewrites the numerator and denominator as polynomials and reduces
        public StepHolder SimplifyNumDen()
        {
            // Simplifies numerator and denominator separately with TrigFactorOper, framing each
            // part's steps inside the whole fraction, then reparses cTrigTxt and, unless a step
            // completed the problem, runs CheckDenominator. A fraction nested inside a fraction is
            // flattened first by removeMultiFraction. A non-fraction is simplified in a single
            // call.
            StepHolder retSH = new StepHolder();
            string newTxt = "";

            if (this.cTrigTxt.IsFraction)
            {
                StepHolder numSH = new StepHolder();
                StepHolder denSH = new StepHolder();

                // first if we have an expression within an expression.
                if (cTrigTxt.isMultiLevel)
                {
                    StepHolder shExpr = new CompoundExprOper(cTrigTxt.str, probInfo).removeMultiFraction();
                    
                    if (shExpr.last != "")
                    {
                        retSH.merge(shExpr);
                        cTrigTxt = new TrigExprStr(shExpr.last);
                    }

                }

                numSH = new TrigFactorOper(cTrigTxt.numerator.str, probInfo, this._noSinCos, this._noDoubleTriple).simplify();

                if (numSH.last != "")
                {
                    retSH.startPoly = "";
                    retSH.endPoly = "/" + cTrigTxt.denominator.str;

                    // When the numerator steps need parentheses, the frame becomes ( ... )/den and
                    // the numerator shown before the denominator steps is wrapped too, giving
                    // (a+b)/den rather than a+b/den.
                    if (numSH.hasStepThatNeedsParen())
                    {
                        retSH.startPoly = retSH.startPoly + "(";
                        retSH.endPoly = ")" + retSH.endPoly;
                        newTxt = "(" + numSH.last + ")";
                    }
                    else
                    {
                        newTxt = numSH.last;
                    }

                    retSH.merge(numSH);
                }
                else
                {
                    newTxt = cTrigTxt.numerator.str;
                }

                retSH.startPoly = newTxt + "/";
                retSH.endPoly = "";

                // The denominator call passes false for the sin/cos option, while the numerator
                // call passes _noSinCos.
                denSH = new TrigFactorOper(cTrigTxt.denominator.str, probInfo, false, this._noDoubleTriple).simplify();

                if (denSH.hasStepThatNeedsParen())
                {
                    retSH.startPoly = retSH.startPoly + "(";
                    retSH.endPoly = ")" + retSH.endPoly;
                }

                retSH.merge(denSH);
            }
            else
            {
                retSH.merge(new TrigFactorOper(cTrigTxt.str, probInfo, this._noSinCos, this._noDoubleTriple).simplify());
            }

            if (retSH.last != "")
            {
                cTrigTxt = new TrigExprStr(retSH.last);
            }

            if (retSH.problemComplete)
            {
                return retSH;
            }

            // Frames are cleared so CheckDenominator's own framing starts from nothing.
            retSH.startPoly = "";
            retSH.endPoly = "";

            retSH.merge(this.CheckDenominator());

            return retSH;
        }

        /// <summary>
        /// See if the denominator resembles it's numerator given the rules of factoring.  If it does then divide and place it in parens.
        /// </summary>
        /// <returns></returns>
        public StepHolder CheckDenominator()
        {
            // For a fraction whose denominator has several factors and whose numerator has one,
            // simplifies the denominator with PolyOper. The result is adopted, framed as num/( ...
            // ), when it is equivalent to the polynomial inside the numerator, or when it reduces
            // to one term whose numerator has one factor. cTrigTxt is not reparsed here.
            StepHolder retSH = new StepHolder();

            // can only try this on fractions.
            if (this.cTrigTxt.IsFraction && this.cTrigTxt.denominator.FactorCount > 1)
            {
                StepHolder shHold1 = null;
                shHold1 = new PolyOper(cTrigTxt.denominator.str, probInfo).simplify(false);
                    
                if (shHold1.last != "")
                {
                    CompoundPolyStr polyHold1 = new CompoundPolyStr(shHold1.last);

                    if (cTrigTxt.numerator.FactorCount == 1)
                    {
                        // first case can work if only two terms and they are equal
                        if (cTrigTxt.numerator.getFactor(0).insideParen.get_isEquivalentTo(new PolyStr(polyHold1.str)) || (polyHold1.numberOfTerms == 1 && polyHold1.getExpr(0).numerator.FactorCount == 1))
                        {
                            retSH.startPoly = this.cTrigTxt.numerator.str + "/(";
                            retSH.endPoly = ")";
                            retSH.merge(shHold1);
                        }
                    }
                }
            }

            return retSH;
        }

        /// <summary>
        /// For a fraction with trig only in the denominator, moves each special factor that is one
        /// of the six trig functions to the numerator as the denominator part of its invert() text.
        /// Other factors stay in the denominator, after its front term. Only the numerator's front
        /// term is carried into the new numerator, with +1 or -1 reduced to its sign. A step is
        /// added only if at least one trig factor moved.
        /// </summary>
        public StepHolder RemoveOneOverFinal()
        {
            StepHolder retSH = new StepHolder();
            string tempTrig = "";
            string num = "";
            bool hasTrig = false;
            string den = "";
            string txt = "";

            // only works if we have a fraction
            if (this.cTrigTxt.IsFraction && !this.cTrigTxt.numerator.hasTrig & this.cTrigTxt.denominator.hasTrig)
            {
                ComplexTrigFactorStr cHold1 = new ComplexTrigFactorStr(this.cTrigTxt.denominator.str);

                num = this.cTrigTxt.numerator.frontTerm.str;
                
                den = this.cTrigTxt.denominator.frontTerm.str;

                foreach (FactorStr factorHold in cHold1.getFactors())
                {
                    TrigTermStr trigHold = new TrigTermStr(factorHold.str);
                    // isSpecialFactor gates the six-function test; non-special factors and special
                    // factors of another kind stay in the denominator.
                    if (factorHold.isSpecialFactor())
                    {
                        if (trigHold.isCsc() || trigHold.isCot() || trigHold.isSec() || trigHold.isSin() || trigHold.isCos() || trigHold.isTan())
                        {
                            if (num == "+1")
                            {
                                num = "+";
                            }
                            else if (num == "-1")
                            {
                                num = "-";
                            }
                            tempTrig = new ExprStr(new TrigTermStr(factorHold.str).invert()).denominator.str;
                            num += tempTrig;
                            hasTrig = true;
                        }
                        else
                        {
                            den += factorHold.str;
                        }
                    }
                    else
                    {
                        den += factorHold.str;
                    }
                }
            }

            if (hasTrig)
            {
                txt = num;

                if (den != "")
                {
                    txt = txt + "/" + den;
                }

                retSH.add(txt, "Invert the trigonometric factor in the denominator.");
            }

            return retSH;
        }

        public StepHolder factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Factor()
        {
            return this.factor();
        }

        /// <summary>
        /// Converts the numerator and denominator to only tangent and cotangent
        /// </summary>
        /// <returns></returns>
        public StepHolder ConvertToTanCotNew()
        {
            // Repeats ConvertToTanCotNewOnce while merge reports a new pass, reparsing cTrigTxt
            // before each pass.
            StepHolder retSH = new StepHolder();

            int count = 0;

            do
            {
                if (retSH.last != "")
                {
                    cTrigTxt = new TrigExprStr(retSH.last);
                }

                count++;

                if (count > 10)
                {
                    System.Collections.ArrayList a = null;
                    a.Add(0);
                }
            } while (retSH.merge(ConvertToTanCotNewOnce()));

            return retSH;
        }
        /// <summary>
        /// This will convert all the trig functions to sin, cos, tan, and cot.
        /// </summary>
        /// <returns></returns>
        public StepHolder ConvertToTanCotNewOnce()
        {
            // One pass that pairs a numerator sin factor with a denominator cos factor into tan,
            // or cos with sin into cot, balancing unequal powers, and converts parenthesised trig
            // groups with TrigPolyOper.convertToTanCot. The cancel array marks, by factor id,
            // denominator factors already written during pairing so the closing denominator loop
            // skips them; because it has 11 entries, ids must lie in 0 to 10. A step is added only
            // when something was paired or converted.
            StepHolder retSH = new StepHolder();
            string num;
            string den;
            string shExpl1 = "";
            bool HasOne = false;
            int shHoldCount = 0;

            num = cTrigTxt.numerator.frontTerm.str;
            den = cTrigTxt.denominator.frontTerm.str;

            bool[] cancel = new bool[11];
            foreach (FactorStr factorHold in cTrigTxt.numerator.getFactors())
            {
                if (factorHold.isTrigFactor())
                {
                    if (factorHold.hasSin & cTrigTxt.denominator.hasTrigFactor("cos"))
                    {
                        TrigTermStr numTrig = new TrigTermStr(factorHold.str);
                        TrigTermStr denTrig = cTrigTxt.denominator.getTrigFactor("cos");
                        int pDiff = 0;

                        // With n the numerator sin power and d the cos power: n = d gives tan^n; n
                        // > d gives tan^d followed by sin^(n-d); n < d gives tan^n and pDiff =
                        // n-d, leaving cos^(d-n) in the denominator. sin^3/cos gives tan^1 times
                        // sin^2, and sin/cos^3 gives pDiff -2.
                        if (numTrig.power.insideParen.toInt() == denTrig.power.insideParen.toInt())
                        {
                            num = num + "@tan^" + numTrig.power.str + "^(" + numTrig.inside.str + ")&";
                        }
                        else if (numTrig.power.insideParen.toInt() > denTrig.power.insideParen.toInt())
                        {
                            num = num + "@tan^" + denTrig.power.str + "^(" + numTrig.inside.str + ")&" + "@sin^" + (numTrig.power.insideParen.toInt() - denTrig.power.insideParen.toInt()) + "^(" + numTrig.inside.str + ")&";
                        }
                        else
                        {
                            num = num + "@tan^" + numTrig.power.str + "^(" + numTrig.inside.str + ")&";
                            pDiff = numTrig.power.insideParen.toInt() - denTrig.power.insideParen.toInt();
                        }
                        
                        // Every denominator factor is marked cancelled and written out here: each
                        // cos factor is replaced by the leftover power alone (nothing when pDiff
                        // is 0, the plain function when -1, function^+k^ with k = -pDiff when
                        // lower), and other factors are copied unchanged.
                        foreach (FactorStr factor2nd in cTrigTxt.denominator.getFactors())
                        {
                            if (factor2nd.hasCos)
                            {
                                
                                cancel[factor2nd.id] = true;
                                HasOne = true;
                                
                                TrigTermStr score1 = new TrigTermStr(factor2nd.str);

                                if (pDiff == -1)
                                {
                                    den = den + "@" + score1.type + score1.insideWithParen() + "&";
                                }
                                else if (pDiff < -1)
                                {
                                    den = den + "@" + score1.type + "^+" + (-1 * pDiff) + "^" + score1.insideWithParen() + "&";
                                }
                            }
                            else
                            {
                                cancel[factor2nd.id] = true;
                                den = den + factor2nd.str;
                            }
                        }
                    }
                    else if (factorHold.hasCos & cTrigTxt.denominator.hasTrigFactor("sin"))
                    {
                        // Same pairing for cos over sin, giving cot and keeping sin^(d-n) in the
                        // denominator when the sin power is larger.
                        TrigTermStr numTrig = new TrigTermStr(factorHold.str);
                        TrigTermStr denTrig = cTrigTxt.denominator.getTrigFactor("sin");
                        int pDiff = 0;

                        if (numTrig.power.insideParen.toInt() == denTrig.power.insideParen.toInt())
                        {
                            num = num + "@cot^" + numTrig.power.str + "^(" + numTrig.inside.str + ")&";
                        }
                        else if (numTrig.power.insideParen.toInt() > denTrig.power.insideParen.toInt())
                        {
                            num = num + "@cot^" + denTrig.power.str + "^(" + numTrig.inside.str + ")&" + "@cos^" + (numTrig.power.insideParen.toInt() - denTrig.power.insideParen.toInt()) + "^(" + numTrig.inside.str + ")&";
                        }
                        else
                        {
                            num = num + "@cot^" + numTrig.power.str + "^(" + numTrig.inside.str + ")&";
                            pDiff = numTrig.power.insideParen.toInt() - denTrig.power.insideParen.toInt();
                        }
                        
                        foreach (FactorStr factor2nd in cTrigTxt.denominator.getFactors())
                        {
                            if (factor2nd.hasSin)
                            {
                                cancel[factor2nd.id] = true;
                                HasOne = true;
                                TrigTermStr score1 = new TrigTermStr(factor2nd.str);
                                
                                if (pDiff == -1)
                                {
                                    den = den + "@" + score1.type + score1.insideWithParen() + "&";
                                }
                                else if (pDiff < -1)
                                {
                                    den = den + "@" + score1.type + "^+" + (-1 * pDiff) + "^" + score1.insideWithParen() + "&";
                                }
                            }
                            else
                            {
                                cancel[factor2nd.id] = true;
                                den = den + factor2nd.str;
                            }
                        }
                    }
                    else
                    {
                        num += factorHold.str;
                    }
                }
                else if (factorHold.insideParen.hasTrig)
                {
                    StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToTanCot();

                    if (shCheck.last != "")
                    {
                        shHoldCount++;
                        num = num + "(" + shCheck.last + ")";

                        HasOne = true;
                    }
                    else
                    {
                        num += factorHold.str;
                    }
                }
                else
                {
                    num += factorHold.str;
                }

            }

            // Denominator factors not already written by a pairing loop are copied, or converted
            // when they are parenthesised groups containing trig.
            foreach (FactorStr factorHold in cTrigTxt.denominator.getFactors())
            {
                if (!cancel[factorHold.id])
                {
                    if (factorHold.insideParen.hasTrig)
                    {
                        StepHolder shCheck = new TrigPolyOper(factorHold.insideParen.str, probInfo, false, false, false, false, false, false).convertToTanCot();

                        if (shCheck.last != "")
                        {
                            shHoldCount++;
                            den = den + "(" + shCheck.last + ")";

                            HasOne = true;
                        }
                        else
                        {
                            den += factorHold.str;
                        }
                    }
                    else
                    {
                        den += factorHold.str;
                    }
                }
            }

            // An empty or lone + numerator becomes +1 so the fraction keeps a numerator.
            if (den != "" & (num == "" || num == "+"))
            {
                num = "+1";
            }

            shExpl1 = num;

            if (den != "")
            {
                shExpl1 = shExpl1 + "/" + den;
            }

            if (HasOne)
            {
                retSH.add(shExpl1, "Replace the expressions with an equivalent expression using the fundamental identities.");
            }

            return retSH;
        }

        /// <summary>
        /// Removes extra functions to get a more "reduced" answer.
        /// </summary>
        /// <returns></returns>
        public StepHolder Cleanup()
        {
            // Runs, in order, the repeated sin/cos-to-tan/cot pairing, reciprocal removal from a
            // single trig denominator, and moving the remaining denominator trig factors up as
            // reciprocals. The first two reparse cTrigTxt when they produce steps, so each later
            // call sees the previous result.
            StepHolder retSH = new StepHolder();
            
            retSH.merge(this.ConvertToTanCotNew());
            retSH.merge(this.RemoveReciprocalsFromDen());
            retSH.merge(this.RemoveOneOverFinal());
            
            return retSH;
        }

        /// <summary>
        /// Removes extra functions to get a more "reduced" answer.
        /// </summary>
        /// <returns></returns>
        public StepHolder CleanupAllNoDenom()
        {
            // Pairs one sin/cos or cos/sin into tan or cot with ConvertToTanCot, then moves
            // special denominator factors up with RemoveAllFromFinal. ConvertToTanCot does not
            // reparse cTrigTxt, so RemoveAllFromFinal reads the same text ConvertToTanCot read.
            StepHolder retSH = new StepHolder();

            retSH.merge(this.ConvertToTanCot());
            retSH.merge(this.RemoveAllFromFinal());

            return retSH;
        }

        public StepHolder RemoveAllFromFinal()
        {
            // Like RemoveOneOverFinal, but the numerator may contain trig: the whole numerator
            // text is kept, every special denominator factor moves up as the denominator part of
            // its invert() text whatever its function, and the denominator's front term is not
            // carried over. A numerator of exactly +1 is reduced to + first so the reciprocal is
            // not preceded by 1.
            StepHolder retSH = new StepHolder();
            string tempTrig = "";
            string num = "";
            bool hasTrig = false;
            string den = "";
            string txt = "";

            // only works if we have a fraction
            if (this.cTrigTxt.IsFraction && this.cTrigTxt.denominator.hasTrig)
            {
                ComplexTrigFactorStr cHold1 = new ComplexTrigFactorStr(this.cTrigTxt.denominator.str);

                num = this.cTrigTxt.numerator.str;
                
                foreach (FactorStr factorHold in cHold1.getFactors())
                {
                    if (factorHold.isSpecialFactor())
                    {
                        if (num == "+1")
                        {
                            num = "+";
                        }
                        tempTrig = new ExprStr(new TrigTermStr(factorHold.str).invert()).denominator.str;
                        num += tempTrig;
                        hasTrig = true;
                    }
                    else
                    {
                        den += factorHold.str;
                    }
                }
            }

            if (hasTrig)
            {
                txt = num;

                if (den != "")
                {
                    txt = txt + "/" + den;
                }

                retSH.add(txt, "Invert the trigonometric factor in the denominator.");
            }

            return retSH;
        }

        /// <summary>
        /// Converts the numerator and denominator to only tangent and cotangent
        /// </summary>
        /// <returns></returns>
        public StepHolder ConvertToTanCot()
        {
            // Finds the first numerator sin or cos factor that has a denominator cos or sin factor
            // with an equivalent argument, and rewrites the expression once using sin/cos = tan or
            // cos/sin = cot, returning right after that step. Powers are balanced: the shared
            // power goes to tan or cot and the excess stays with the function that had more. Both
            // sides need a trig factor; otherwise, or when no pair is found, the holder stays
            // empty.
            StepHolder retSH = new StepHolder();
            string numRetStr = "";
            bool HasOne = false;

            TrigTermStr numTrig = null;
            TrigTermStr denTrig = null;

            string final = "";
            string numEq = "";

            if (cTrigTxt.denominator.hasTrigFactor() && cTrigTxt.numerator.hasTrigFactor())
            {
                foreach (FactorStr factorHold in cTrigTxt.numerator.getFactors())
                {
                    HasOne = false;
                    if (factorHold.isTrigFactor())
                    {
                        numTrig = new TrigTermStr(factorHold.str);

                        if (numTrig.isSin())
                        {
                            foreach (FactorStr factor2nd in cTrigTxt.denominator.getFactors())
                            {
                                denTrig = new TrigTermStr(factor2nd.str);

                                // A pair needs equivalent arguments by get_isEquivalentTo with
                                // false; denominator factors passed over before the match are
                                // appended to final as they are.
                                if (denTrig.isCos() & denTrig.inside.get_isEquivalentTo(numTrig.inside, false))
                                {
                                    float tDiff = 0;
                                    // Powers are parsed as numbers, so the power text must be
                                    // numeric. With n the sin power and d the cos power: d > n
                                    // keeps cos^(d-n) in the denominator and uses n for tan; n > d
                                    // keeps sin^(n-d) in the numerator and uses d; equal powers
                                    // use n. sin^3(x)/cos(x) gives sin^+2^(x) followed by tan(x);
                                    // sin(x)/cos^2(x) gives tan(x) over cos(x).
                                    if (double.Parse(denTrig.power.str) > double.Parse(numTrig.power.str))
                                    {
                                        tDiff = float.Parse(numTrig.power.str);
                                        numEq = new ExprStr(System.Convert.ToString(float.Parse(denTrig.power.str) - float.Parse(numTrig.power.str))).addplus();
                                        if (numEq != "+1")
                                        {
                                            final = final + "@" + denTrig.type + "^" + numEq + "^" + denTrig.insideWithParen() + "&";
                                        }
                                        else
                                        {
                                            final = final + "@" + denTrig.type + denTrig.insideWithParen() + "&";
                                        }
                                    }
                                    else if (double.Parse(numTrig.power.str) > double.Parse(denTrig.power.str))
                                    {
                                        tDiff = float.Parse(denTrig.power.str);
                                        numEq = new ExprStr(System.Convert.ToString(float.Parse(numTrig.power.str) - float.Parse(denTrig.power.str))).addplus();
                                        if (numEq != "+1")
                                        {
                                            numRetStr = numRetStr + "@" + numTrig.type + "^" + numEq + "^" + denTrig.insideWithParen() + "&";
                                        }
                                        else
                                        {
                                            numRetStr = numRetStr + "@" + numTrig.type + denTrig.insideWithParen() + "&";
                                        }
                                    }
                                    else
                                    {
                                        tDiff = float.Parse(numTrig.power.toDecimalStr());
                                    }

                                    // A tan power of one or less is written without an exponent.
                                    if (tDiff > 1)
                                    {
                                        numRetStr = numRetStr + "@tan^" + new ExprStr(System.Convert.ToString(tDiff)).addplus() + "^" + numTrig.insideWithParen() + "&";
                                    }
                                    else
                                    {
                                        numRetStr = numRetStr + "@tan" + numTrig.insideWithParen() + "&";
                                    }
                                    
                                    // The other factors of each side are appended, the
                                    // denominator's front term goes before the denominator text
                                    // and the numerator's front term before the numerator; an
                                    // empty denominator leaves no fraction bar.
                                    numRetStr += cTrigTxt.numerator.getRemainingFactors(factorHold);
                                    final += cTrigTxt.denominator.getRemainingFactors(factor2nd);

                                    final = cTrigTxt.denominator.frontTerm.str + final;

                                    if (final != "")
                                    {
                                        numRetStr = numRetStr + "/" + final;
                                    }

                                    numRetStr = cTrigTxt.numerator.frontTerm.str + numRetStr;
                                    retSH.add(numRetStr, "Rewrite the expression using the #sinx/cosx=tanx# identity.");
                                    return retSH;
                                }

                                final += factor2nd.str;
                            }
                        }
                        else if (numTrig.isCos())
                        {
                            // Mirror case for cos over sin producing cot, with the same power
                            // balancing and the same assembly of the remaining factors.
                            foreach (FactorStr factor2nd in cTrigTxt.denominator.getFactors())
                            {
                                denTrig = new TrigTermStr(factor2nd.str);

                                if (denTrig.isSin() & denTrig.inside.get_isEquivalentTo(numTrig.inside, false))
                                {
                                    float tDiff = 0;
                                    if (double.Parse(denTrig.power.str) > double.Parse(numTrig.power.str))
                                    {
                                        tDiff = float.Parse(numTrig.power.str);
                                        numEq = new ExprStr(System.Convert.ToString(float.Parse(denTrig.power.str) - float.Parse(numTrig.power.str))).addplus();
                                        if (numEq != "+1")
                                        {
                                            final = final + "@" + denTrig.type + "^" + numEq + "^" + denTrig.insideWithParen() + "&";
                                        }
                                        else
                                        {
                                            final = final + "@" + denTrig.type + denTrig.insideWithParen() + "&";
                                        }
                                    }
                                    else if (double.Parse(numTrig.power.str) > double.Parse(denTrig.power.str))
                                    {
                                        tDiff = float.Parse(denTrig.power.str);
                                        numEq = new ExprStr(System.Convert.ToString(float.Parse(numTrig.power.str) - float.Parse(denTrig.power.str))).addplus();
                                        if (numEq != "+1")
                                        {
                                            numRetStr = numRetStr + "@" + numTrig.type + "^" + numEq + "^" + denTrig.insideWithParen() + "&";
                                        }
                                        else
                                        {
                                            numRetStr = numRetStr + "@" + numTrig.type + denTrig.insideWithParen() + "&";
                                        }
                                    }
                                    else
                                    {
                                        tDiff = float.Parse(numTrig.power.str);
                                    }

                                    if (tDiff > 1)
                                    {
                                        numRetStr = numRetStr + "@cot^" + new ExprStr(System.Convert.ToString(tDiff)).addplus() + "^" + numTrig.insideWithParen() + "&";
                                    }
                                    else
                                    {
                                        numRetStr = numRetStr + "@cot" + numTrig.insideWithParen() + "&";
                                    }
                             
                                    numRetStr += cTrigTxt.numerator.getRemainingFactors(factorHold);
                                    final += cTrigTxt.denominator.getRemainingFactors(factor2nd);

                                    final = cTrigTxt.denominator.frontTerm.str + final;

                                    if (final != "")
                                    {
                                        numRetStr = numRetStr + "/" + final;
                                    }

                                    numRetStr = cTrigTxt.numerator.frontTerm.str + numRetStr;
                                    retSH.add(numRetStr, "Rewrite the expression using the #cosx/sinx=cotx# identity.");
                                    return retSH;
                                }

                                final += factor2nd.str;
                            }
                        }
                    }

                    // Numerator factors passed over before a pair is found are collected in
                    // numRetStr, so they come before the tan or cot part in the final text.
                    if (!HasOne)
                    {
                        numRetStr += factorHold.str;
                    }
                }
            }

            return retSH;
        }
        #endregion
    }
}
