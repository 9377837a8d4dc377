/*
 * Builds the explained steps for work on one radical expression in the solver's text notation,
 * where "~;n;(...)~" is an nth root and "^...^" an exponent. It covers simplifying, rationalizing
 * a denominator, pulling perfect powers out of the radicand, rewriting with fractional exponents,
 * limits, derivatives and two integration helpers. Each RadicalExprOper holds the current radical
 * in CRadTxt, and several stages replace CRadTxt with their latest result, so simplify runs them
 * as a pipeline in which each stage reads what the previous one left. Every method returns a
 * StepHolder, and an empty last string is how the code detects that a stage produced nothing. Most
 * stages set startPoly and endPoly before merging sub-results, so inner work on the radicand or
 * coefficient is written within the rest of the expression; polynomial work goes to PolyOper,
 * CompoundPolyOper and RadicalTermOper, which all share probInfo.
 */
using System;
using System.Collections;
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using System.Diagnostics.CodeAnalysis;

namespace Solver
{
    /// <summary>
    /// Exposes each operation twice: as a public lower-case method, and as an explicit IOperations
    /// member that only forwards to it, so both paths give the same steps.
    /// </summary>
    internal class RadicalExprOper : ExprOperBase, IOperations
    {
        /// <summary>
        /// The radical being worked on. simplifyInside, reduceNumDen, splitRootFraction,
        /// rationalize, pullOutPerfectRoot, factorRootNum and ConvertRootToExponentFraction each
        /// replace it with their latest result, so later calls operate on the rewritten text.
        /// </summary>
        private RadicalExprStr CRadTxt;
        /// <summary>
        /// Set only by the five-argument constructor; when true, simplify skips splitting,
        /// rationalizing and reducing the fraction.
        /// </summary>
        private readonly bool _noRational;
        /// <summary>
        /// Blocks the same stage as _noRational and is passed to the PolyOper built in
        /// simplifyInside. simplifyInside clears it whenever the radicand has no variable, and the
        /// cleared value persists for later calls on this instance.
        /// </summary>
        private bool _noMultiply;
        private bool _forceReduce;
        /// <summary>
        /// No factoring is defined for radicals, so this returns a StepHolder with no steps.
        /// </summary>
        public StepHolder factor() => new StepHolder();

        StepHolder IOperations.Factor()
        {
            return factor();
        }
        /// <summary>
        /// Multiplies the front of the radical with the inside when allowed.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        ///   <list type="bullet">
        ///     <item>
        ///       <description><include file="../../../doc/MultiplyFrontByInsideWhenEqual.xml" path='doc/test[@name="success"]'/></description>
        ///       <description><include file="../../../doc/MultiplyFrontByInsideWhenEqual.xml" path='doc/test[@name="error"]'/></description>
        ///     </item>
        ///   </list>
        /// </remarks>
        public StepHolder MultiplyFrontByInsideWhenEqual()
        {
            // All four conditions must hold: the coefficient text equals the radicand text exactly
            // as strings, the radicand contains a variable, and the problem is an implicit
            // calculus problem. Otherwise the empty holder is returned.
            var steps = new StepHolder();
            if (CRadTxt.beforeRadical == CRadTxt.insideRadicalParen && CRadTxt.insideRadical().hasVariable() && probInfo.pName.isCalculus && probInfo.isImplicit)
            {
                // Writes the radical as the coefficient times the parenthesized radicand raised to
                // 1/index. With coefficient x, radicand x and index 2 this gives "x(x)^1/2^",
                // which PolyOper can then combine into one power.
                var ans = CRadTxt.beforeRadical + "(" + CRadTxt.insideRadicalParen + ")^1/" + CRadTxt.index + "^";
                steps.add(ans, "Convert the radical to an equivalent expression with a fractional exponent.", string.Empty, string.Empty);
                // The combined form is simplified, and CreateMoreSteps labels those steps before
                // they join the conversion step.
                var mulSteps = new PolyOper(ans, this.probInfo).simplify(false);
                mulSteps.CreateMoreSteps("Simplify.");
                steps.merge(mulSteps);
            }

            return steps;
        }
        /// <summary>
        /// Simplifies a radical expression.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        ///   <list type="bullet">
        ///     <item>
        ///       <description><include file="../../../doc/simplify.xml" path='doc/test[@name="success"]'/></description>
        ///      <description><include file="../../../doc/simplify.xml" path='doc/test[@name="reduce (#2)"]'/></description>
        ///      <description><include file="../../../doc/simplify.xml" path='doc/test[@name="fractional exponent (#3)"]'/></description>
        ///      <description><include file="../../../doc/simplify.xml" path='doc/test[@name="ab (#4)"]'/></description>
        ///      <description><include file="../../../doc/simplify.xml" path='doc/test[@name="limCoef (#5)"]'/></description>
        ///      <description><include file="../../../doc/simplify.xml" path='doc/test[@name="multiplyRight(#8)"]'/></description>
        ///     </item>
        ///   </list>
        /// </remarks>
        public StepHolder simplify()
        {
            // Order matters: the radicand is simplified first so later stages see its reduced
            // form, and each stage works on CRadTxt as the one before left it.
            var stepH = new StepHolder();
            stepH.merge(simplifyInside());
            stepH.merge(MultiplyFrontByInsideWhenEqual());
            // A completed problem stops the pipeline at each checkpoint, so no further rewriting
            // is added after the answer.
            if (stepH.problemComplete) return stepH;
            stepH.merge(checkForFractionalExp());
            stepH.merge(pullOutPerfectRoot());
            if (stepH.problemComplete) return stepH;
            // stepH.last reflects all merged stages. This second pass of simplifyInside and
            // pullOutPerfectRoot therefore runs whenever any stage so far produced a step, not
            // only the immediately preceding one.
            if (stepH.last != "")
            {
                stepH.merge(simplifyInside());
            }

            if (stepH.last != "")
            {
                stepH.merge(pullOutPerfectRoot());
            }

            // The fraction-handling block applies only while the whole expression is still a
            // single term containing a radical factor.
            if (new PolyStr(CRadTxt.str).numberOfTerms <= 1 &&
                new CompoundExprStr(CRadTxt.str).hasRadicalFactor())
            {
                if (stepH.problemComplete) return stepH;
                // Both flags must be false; & on two bools evaluates both sides but otherwise acts
                // like &&.
                if (!_noRational & !_noMultiply)
                {
                    stepH.merge(splitRootFraction());
                    // Splitting can turn the expression into several terms or remove the radical,
                    // and then rationalizing no longer applies, so the steps are returned as they
                    // stand.
                    if (new PolyStr(CRadTxt.str).numberOfTerms > 1 ||
                        !new CompoundExprStr(CRadTxt.str).hasRadicalFactor())
                    {
                        return stepH;
                    }

                    var rationalize = this.rationalize();
                    stepH.merge(rationalize);
                    // rationalize adds a step whenever the denominator has a radical outside
                    // calculus problems. In that case reduceNumDen and the rest are skipped, and
                    // the rationalized steps are the result.
                    if (rationalize.last != "") return stepH;
                    if (stepH.problemComplete) return stepH;
                    if (stepH.last != "")
                    {
                        stepH.merge(pullOutPerfectRoot());
                    }

                    stepH.merge(reduceNumDen());
                }

                if (stepH.last != "")
                {
                    stepH.merge(pullOutPerfectRoot());
                }

                // Runs for every single radical term, whether or not the fraction stages ran, to
                // move a trailing plain factor in front of the radical.
                stepH.merge(cleanafterRadical());
            }

            return stepH;
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }
        public StepHolder checkForFractionalExp()
        {
            StepHolder stepH = new StepHolder();
            CompoundExprStr complexExpr = new CompoundExprStr(CRadTxt.str);
            // Converts only when the expression already mixes a fractional exponent with a radical
            // whose root contains a variable, so everything can be written in one exponent form.
            // The whole string, not just the radicand, goes to convertToExp.
            if (complexExpr.hasFracExp() && complexExpr.hasRadicalFactor() && complexExpr.getRootFactor().hasVariable())
            {
                stepH.merge(new Solver.Core.PolyOper(complexExpr.str, probInfo).convertToExp());
            }

            return stepH;
        }
        /// <summary>
        /// Moves the term after the radical to the front of the radical.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        ///   <list type="bullet">
        ///     <item>
        ///       <description><include file="../../../doc/cleanafterRadical.xml" path='doc/test[@name="success"]'/></description>
        ///       <description><include file="../../../doc/cleanafterRadical.xml" path='doc/test[@name="error"]'/></description>
        ///     </item>
        ///   </list>
        /// </remarks>
        public StepHolder cleanafterRadical()
        {
            var stepH = new StepHolder(); string ans = null;
            // The trailing text must be a plain factor. Anything that starts with an exponent
            // marker, a division, or an opening parenthesis or bracket is left where it is.
            if (CRadTxt.afterRadical != "" && !CRadTxt.afterRadical.StartsWith("^") && !CRadTxt.afterRadical.StartsWith("/") && !CRadTxt.afterRadical.StartsWith("(") && !CRadTxt.afterRadical.StartsWith("["))
            {
                // With coefficient 2 and trailing factor y the new front is "2*y"; with no
                // coefficient, the trailing factor alone becomes the front.
                if(CRadTxt.beforeRadical != ""){
                    ans = CRadTxt.beforeRadical + "*" + CRadTxt.afterRadical;
                }
                else { 
                    ans = CRadTxt.afterRadical;
                }
                // The move is made only if coefficient, radical and trailing text together still
                // read as at most one term. endPoly is set to the radical text so that the radical
                // follows the moved factor in this step and in the simplified steps merged after
                // it.
                if (new PolyStr(CRadTxt.beforeRadical + CRadTxt.radicalStr + CRadTxt.afterRadical).numberOfTerms <= 1)
                {
                    stepH.endPoly = CRadTxt.radicalStr;
                    stepH.add(ans, "Move the term after the radical to the front of the radical (#" + this.CRadTxt.str + "#).", "", "");
                    stepH.merge(new Solver.Core.PolyOper(ans, this.probInfo).simplify(false));
                }
            }

            return stepH;
        }

        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder stepH = new StepHolder();
            // The radicand's limit steps are written inside the unchanged coefficient, root and
            // trailing text.
            stepH.startPoly = CRadTxt.beforeRadical + "~;" + CRadTxt.index + ";(";
            stepH.endPoly = ")~" + CRadTxt.afterRadical;
            stepH.merge(new PolyOper(CRadTxt.insideRadicalParen, probInfo).evaluateLimit(lim, var));
            // An indeterminate form from the radicand is passed on without further work; a
            // determinate value goes on to the checks below.
            if (stepH.last != "" && !stepH.indeterminateForm)
            {
                // A denominator that depends on var is evaluated separately, with its steps framed
                // by the numerator just obtained. A zero limit there marks the result
                // indeterminate and ends the method.
                if (CRadTxt.denominator.hasVariable(var))
                {
                    stepH.startPoly = new CompoundExprStr(stepH.last).numerator.str + "/(";
                    stepH.endPoly = ")";
                    StepHolder denResult = new PolyOper(CRadTxt.denominator.str, probInfo).evaluateLimit(lim, var);
                    if (new ExprStr(denResult.last).isZero())
                    {
                        stepH.merge(denResult);
                        stepH.indeterminateForm = true;
                        return stepH;
                    }
                }

                // The last step is parsed again as a radical to read the value now under the root,
                // which is what the infinity checks inspect.
                RadicalExprStr radicalResult = new RadicalExprStr(stepH.last);
                CompoundExprStr numberResult = new CompoundExprStr(radicalResult.numerator.insideRadicalParen);
                stepH.startPoly = "";
                stepH.endPoly = "";
                // An even index has no real root of negative infinity, so index 2 gives Undefined
                // while index 3 gives -INFINITY; & evaluates both sides here.
                if (numberResult.numerator.hasInfinity & numberResult.isNegative)
                {
                    if (CRadTxt.index % 2 == 0)
                    {
                        stepH.add("Undefined", "The #" + CRadTxt.indexName + "# root of #-INFINITY# is undefined.", "", "");
                    }
                    else
                    {
                        stepH.add("-INFINITY", "The #" + CRadTxt.indexName + "# root of #-INFINITY# is #-INFINITY#.", "", "");
                    }
                }
                else if (numberResult.numerator.hasInfinity)
                {
                    // CRadTxt.oper is placed in front of INFINITY, so the sign stored there
                    // carries into the result.
                    stepH.add(CRadTxt.oper + "INFINITY", "The #" + CRadTxt.indexName + "# root of #INFINITY# is #INFINITY#.", "", "");
                }
            }

            return stepH;
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }
        /// <summary>
        /// Rewrites as a power and applies DER.
        /// </summary>
        /// <param name="var"></param>
        /// <param name="implicitIdent"></param>
        /// <returns></returns>
        /// <remarks>
        ///   <list type="bullet">
        ///     <item>
        ///       <description><include file="../../../doc/derivative.xml" path='doc/test[@name="success (#1)"]'/></description>
        ///      <description><include file="../../../doc/derivative.xml" path='doc/test[@name="radical sqrt() (#2)"]'/></description>
        ///      <description><include file="../../../doc/derivative.xml" path='doc/test[@name="radical quotient rule (#3)"]'/></description>
        ///      <description><include file="../../../doc/derivative.xml" path='doc/test[@name="fractional exponent (#4)"]'/></description>
        ///     </item>
        ///   </list>
        /// </remarks>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            var stepH = new StepHolder();
            var outString = "";
            var expression = new FactorStr("(" + CRadTxt.insideRadicalParen + ")");
            var complexExpr = new CompoundExprStr(CRadTxt.str);
            // A coefficient that depends on var, or a division after the radical, needs the
            // product or quotient rule rather than a single power rule.
            if (CRadTxt.beforeRadicalStr.hasVariable(var) || CRadTxt.afterRadical.Contains("/"))
            {
                // A slash in either the coefficient or the trailing text selects the quotient rule
                // on the whole expression; otherwise the coefficient and radical are
                // differentiated as a product.
                if (CRadTxt.beforeRadical.Contains("/") || CRadTxt.afterRadical.Contains("/"))
                {
                    stepH.merge(quotientRule(new CompoundExprStr(CRadTxt.str), var, implicitIdent, usedName));
                }
                else
                {
                    stepH.merge(productRule(new CompoundFactorStr(CRadTxt.str), var, implicitIdent, usedName));
                }
            }
            else if (!new MonomialStr(CRadTxt.afterRadical).hasVariable(var))
            {
                // Reached only when the coefficient has no var and the trailing text has no slash;
                // if the trailing factor contains var, neither branch runs and no steps are
                // returned. Here a numerator of exactly two factors over a var-free denominator
                // goes to the product rule as a whole.
                if (complexExpr.numerator.FactorCount == 2 && !complexExpr.denominator.hasVariable(var))
                {
                    stepH.merge(productRule(complexExpr.numerator, var, implicitIdent, usedName));
                    return stepH;
                }

                // The radical becomes the parenthesized radicand raised to +1/index. It stays in
                // the numerator or goes under the division, matching where the radical sits, so
                // PolyOper can differentiate a power.
                if (CRadTxt.numerator.hasRadical)
                {
                    outString = CRadTxt.beforeRadical + expression.str + "^+1/" + CRadTxt.index + "^";
                    if (CRadTxt.isFraction)
                    {
                        outString = outString + "/" + CRadTxt.denominator.str;
                    }
                }
                else if (CRadTxt.denominator.hasRadical)
                {
                    outString = CRadTxt.beforeRadical + "/" + expression.str + "^+1/" + CRadTxt.index + "^" + CRadTxt.afterRadical;
                }

                // Collapses any doubled slash produced by joining the pieces above.
                outString = outString.Replace("//", "/");
                stepH.merge(new Solver.Core.PolyOper(outString, probInfo).derivative(var, implicitIdent, usedName));
                // After differentiation, StepReplacer swaps the last step's subexpressions out
                // before simplifying. Each placeholder recorded in replacer.used is then put back
                // with replaceVarWithValue, so the simplifier works with those subexpressions
                // hidden.
                if (stepH.last != "")
                {
                    stepH.startPoly = "";
                    stepH.endPoly = "";
                    var replacer = new StepReplacer();
                    var replaceStep = new StepHolder();
                    string replaceResult = null;
                    // When the last step is an equation, only its right side is rewritten and
                    // simplified.
                    if (stepH.toPolyStr().hasEqual)
                    {
                        var equationStr = new EquationStr(stepH.last);
                        replaceResult = replacer.replaceOutExpr(equationStr.RightSide);
                        replaceStep.merge(new PolyOper(replaceResult, this.probInfo, false, false, true, false, false, false, false, false, true, false, false, false, false).simplify(false));
                    }
                    else
                    {
                        var compoundStr = new CompoundExprStr(stepH.last);
                        replaceResult = replacer.replaceOutExpr(compoundStr);
                        replaceStep.merge(new PolyOper(replaceResult, this.probInfo, false, false, true, false, false, false, false, false, true, false, false, false, false).simplify(false));
                    }

                    foreach (string single in replacer.used)
                    {
                        replaceStep.replaceVarWithValue(single, replacer.get_val(single));
                    }

                    stepH.merge(replaceStep);
                }
            }

            return stepH;
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }
        public StepHolder reduceNumDen()
        {
            var stepH = new StepHolder();
            CompoundExprStr numDenCompoundExpr = null;
            var stepHolder = new StepHolder();
            var denominator = new StepHolder();
            numDenCompoundExpr = new CompoundExprStr(CRadTxt.insideRadicalParen);
            // Works only when the radicand is a single term. The radical's numerator is simplified
            // by RadicalTermOper, which is told whether the radicand has a variable and whether
            // the radical has a decimal.
            if (new PolyStr(numDenCompoundExpr.str).numberOfTerms == 1)
            {
                stepHolder = new RadicalTermOper(CRadTxt.numerator.str, this.probInfo, CRadTxt.insideRadical().hasVariable(), CRadTxt.hasDecimal(), false).simplify();
                // For a radicand that is itself a fraction, the numerator steps are written over
                // the unchanged denominator. The denominator's own simplification is then written
                // beneath the numerator result.
                if (numDenCompoundExpr.IsFraction)
                {
                    stepH.startPoly = "+";
                    stepH.endPoly = "/" + CRadTxt.denominator.str;
                    stepH.merge(stepHolder);
                    stepH.startPoly = stepHolder.last + "/ ";
                    stepH.endPoly = "";
                    denominator = new RadicalTermOper(CRadTxt.denominator.str, this.probInfo, CRadTxt.hasVariable(), CRadTxt.hasDecimal(), false).simplify();
                    stepH.merge(denominator);
                }
                else
                {
                    // For a non-fraction radicand, an outer denominator is carried as a suffix. In
                    // the decimal case both frames are cleared before merging, so those steps are
                    // merged without the surrounding text.
                    if (CRadTxt.isFraction)
                    {
                        stepH.endPoly = "/" + CRadTxt.denominator.str;
                    }

                    if (CRadTxt.hasDecimal())
                    {
                        stepH.startPoly = "";
                        stepH.endPoly = "";
                        stepH.merge(stepHolder);
                    }
                    else if (stepHolder.last != "")
                    {
                        // The sign comes from CRadTxt.oper and is removed from the numerator
                        // steps, so each step carries it once.
                        stepH.startPoly = CRadTxt.oper;
                        stepHolder.removeFrontOper();
                        stepH.endPoly = "";
                        stepH.merge(stepHolder);
                    }
                }

                // Stores the reduced form for later stages.
                if (stepH.last != "") CRadTxt = new RadicalExprStr(stepH.last);
            }

            return stepH;
        }

        public StepHolder ConvertSimpleRootToExponent(RadicalExprStr root)
        {
            // Works only from the root parameter, not from CRadTxt, and returns the explained
            // steps that rewrite that radical with a fractional exponent.
            StepHolder stepH = new StepHolder();
            string index = Convert.ToString(root.index);
            // A missing coefficient becomes a leading plus, so the coefficient text used below is
            // never empty.
            root = root.beforeRadical == "" ? new RadicalExprStr("+" + root.str) : root;
            string ans = root.beforeRadical;
            string pAns = root.beforeRadical;
            if (root.insideRadical().numberOfTerms == 1)
            {
                // A single-term radicand that is compound or has a fraction is raised to +1/index
                // as a whole and simplified, and the method ends there.
                if (root.insideRadical().isCompound || root.insideRadical().hasFraction)
                {
                    string step = "(" + root.insideRadical().str + ")^+1/" + root.index + "^";
                    stepH.add(step, "If #n# is a positive integer that is greater than #x# and #a# is a real number or a factor, then #~;n;(a^x^)~=a^(x/n)^#.", string.Empty, string.Empty);
                    var complexRad = new Solver.Core.PolyOper(step, probInfo).simplify(false);
                    stepH.merge(complexRad, "Simplify the expression.");
                    return stepH;
                }

                var IRad = new ExprStr(root.insideRadical().str);
                // The radicand's numeric coefficient enters the answer when it is not 1, or when
                // the radicand is the bare number 1; a coefficient of 1 in front of a variable is
                // dropped.
                if (!IRad.numerator.valu.isOne || (IRad.numerator.valu.isOne && !IRad.numerator.hasVariable()))
                {
                    ans += IRad.numerator.valu.str;
                    pAns = pAns + "(" + IRad.numerator.valu.str + ")^1/" + index + "^";
                }

                // Collapses the sign pairs produced by joining the outside coefficient with the
                // inside one: "+" followed by "-3" becomes "-3", and "--" becomes "+".
                ans = ans.Replace("++", "+").Replace("--", "+").Replace("-+", "-").Replace("+-", "-");
                pAns = pAns.Replace("++", "+").Replace("--", "+").Replace("-+", "-").Replace("+-", "-");
                if (root.insideRadical().hasVariable())
                {
                    string holderPAns = ans;
                    StepHolder powerHolder = new StepHolder();
                    // For each variable with a nonzero power, holderPAns collects var^power^
                    // unchanged, while pAns gets the exponent power/index after simplifying. For
                    // x^6^ under index 3 the exponent text before simplifying is 6/3.
                    foreach (string var in root.insideRadical().VarListNoConstantsA())
                    {
                        PowStr power = new ExprStr(root.insideRadicalParen).numerator.getPower(var);
                        if (!power.isZero)
                        {
                            string exp = power.str + "/" + index;
                            holderPAns = holderPAns + var + "^" + power + "^";
                            var result = new Solver.Core.PolyOper(exp, this.probInfo).simplify(false).lastOrOriginal(exp);
                            powerHolder.merge(new Solver.Core.PolyOper(exp, this.probInfo).simplify(false), "Simplify the exponent #" + exp + "# to get #" + result + "#.");
                            pAns = pAns + var + "^" + result + "^";
                        }
                    }

                    string rootVar = root.getVar(0);
                    // When the coefficient equals the radicand with its first variable deleted,
                    // pAns is shown directly. Otherwise the radicand is shown as one base raised
                    // to 1/index and then simplified, with a "*" coefficient carried in startPoly
                    // rather than in the simplified string.
                    if (root.beforeRadical == root.insideRadical().str.Replace(rootVar, ""))
                    {
                        stepH.add(pAns, "If #n# is a positive integer that is greater than #x# and #a# is a real number or a factor, then #~;n;(a^x^)~=a^(x/n)^#.", string.Empty, string.Empty);
                    }
                    else
                    {
                        stepH.add(root.beforeRadical + "(" + holderPAns.Replace(root.beforeRadical, "") + ")^1/" + index + "^", "If #n# is a positive integer that is greater than #x# and #a# is a real number or a factor, then #~;n;(a^x^)~=a^(x/n)^#.", string.Empty, string.Empty);
                        if (root.beforeRadical == "*")
                        {
                            stepH.startPoly = "*";
                        }

                        stepH.merge(new Solver.Core.PolyOper(stepH.last.TrimStart('*'), this.probInfo).simplify(false));
                        stepH.startPoly = string.Empty;
                        // Keeps the simplified form in the remained field.
                        remained = stepH.last;
                    }

                    // If the latest step no longer holds a fractional exponent, pAns is shown
                    // again, once as the distributed form and once as the form with each exponent
                    // simplified.
                    if (!new ExprStr(stepH.last).hasFracExp)
                    {
                        stepH.add(pAns, "Distribute the fractional exponent to each variable under the radical.", string.Empty, string.Empty);
                        stepH.add(pAns, "Simplify the exponent for each variable under the radical.", string.Empty, string.Empty);
                    }

                    // Compares the coefficient with part of root.str: the text between the first
                    // "(" and the text after the first ")", cut off at the first variable. On a
                    // match, pAns is simplified as a whole.
                    if (root.beforeRadical != "" && root.beforeRadical != "+" && root.beforeRadical == root.str.Split('(')[1].Replace(root.str.Split(')')[1], "").Replace(")", string.Empty).Replace("~", string.Empty).Replace(rootVar, "?").Split('?')[0])
                    {
                        stepH.merge(new Solver.Core.PolyOper(pAns, this.probInfo).simplify(false), "Simplify the expression.");
                    }

                    // Checks whether the text before the first "(" repeats the text inside it. For
                    // pAns "2(2)^1/2^" both are "2", so the coefficient and the powered base are
                    // combined by simplifying.
                    if (pAns.Contains("(") && pAns.Split('(')[0] == pAns.Split('(')[1].Replace(pAns.Split(')')[1], "").Replace(")", ""))
                    {
                        var sh = new StepHolder();
                        sh.merge(new Solver.Core.PolyOper(pAns, this.probInfo).simplify(false), "Simplify.");
                        stepH.merge(sh);
                    }
                }
                else
                {
                    stepH.add(pAns, "If #n# is a positive integer that is greater than #x# and #a# is a real number or a factor, then #~;n;(a^x^)~=a^(x/n)^#.", string.Empty, string.Empty);
                    // The same coefficient-equals-base check, for a radicand without variables.
                    if (pAns.Split('(')[0] == pAns.Split('(')[1].Replace(pAns.Split(')')[1], "").Replace(")", ""))
                    {
                        var sh = new StepHolder();
                        sh.merge(new Solver.Core.PolyOper(pAns, this.probInfo).simplify(false), "Simplify.");
                        // If simplifying brought back a radical, it is rewritten as the text
                        // before the first "~" times the radicand raised to 1/index, so the answer
                        // stays in exponent form.
                        if (sh.last.Contains("~"))
                        {
                            pAns = sh.last.Split('~')[0] + "(" + sh.last.Split('(')[1].Replace(pAns.Split(')')[1], "").Replace(")", "").Replace("~", "") + ")^1/" + index + "^";
                            sh.add(pAns, "Rewrite with fractional exponents.", string.Empty, string.Empty);
                        }

                        stepH.merge(sh);
                    }
                }
            }
            else
            {
                // A multi-term expression with no radical is returned with no steps; otherwise the
                // whole radicand is raised to 1/index and simplified.
                if (!root.hasRadical)
                {
                    return stepH;
                }

                string pRoot = "1/" + index;
                pAns = "(" + root.insideRadical().str + ")^" + pRoot + "^";
                stepH.add(pAns, "If #n# is a positive integer that is greater than #x# and #a# is a real number or a factor, then #~;n;(a^x^)~=a^(x/n)^#.", string.Empty, string.Empty);
                stepH.merge(new Solver.Core.PolyOper(pAns.TrimStart('*'), this.probInfo).simplify(false), "Simplify the expression.");
            }

            return stepH;
        }

        public StepHolder ConvertRootToExponentFraction()
        {
            // Converts a fractional radical expression to exponent form in two passes, numerator
            // first and then denominator, each written over the unchanged other part.
            StepHolder stepH = new StepHolder();
            StepHolder holder = new StepHolder();
            StepHolder numSteps = new StepHolder();
            // Extra parentheses are stripped first so the term count reflects the real numerator;
            // lastOrOriginal falls back to the input when no step was produced.
            var newNum = new PolyStr(new Solver.Core.PolyOper(CRadTxt.numerator.str, this.probInfo).removeExtraParen().lastOrOriginal(CRadTxt.numerator.str));
            // A multi-term numerator is converted as a whole by convertToExp and written as
            // "(...)/(denominator)".
            if (newNum.numberOfTerms > 1)
            {
                stepH.startPoly = "(";
                stepH.endPoly = ")/(" + CRadTxt.denominator + ")";
                stepH.merge(new Solver.Core.PolyOper(newNum.str, this.probInfo).convertToExp());
            }
            else
            {
                stepH.endPoly = "/(" + CRadTxt.denominator.str + ")";
                CompoundFactorStr complexNum = new CompoundFactorStr(newNum.str);
                holder.startPoly = "(";
                // The non-unit front term is handled first. A front term that is itself a fraction
                // recurses through a new operator; any other goes through
                // ConvertSimpleRootToExponent.
                if (complexNum.FrontTermNoOneStr.str != "")
                {
                    holder.endPoly = complexNum.getAllFactors() + ")";
                    RadicalExprStr rootNum = new RadicalExprStr(complexNum.FrontTermNoOneStr.str);
                    if (rootNum.isFraction)
                    {
                        holder.merge(new RadicalExprOper(rootNum.str, this.probInfo).ConvertRootToExponentFraction(), "Rewrite #" + rootNum.str + "# with rational exponents.");
                    }
                    else
                    {
                        holder.merge(new RadicalExprOper(rootNum.str, this.probInfo).ConvertSimpleRootToExponent(rootNum), "Rewrite #" + rootNum.str + "# with rational exponents.");
                    }

                    holder.startPoly = holder.startPoly + stepH.lastOrOriginal(complexNum.FrontTermNoOneStr.str);
                }

                // Each factor is converted in turn. startPoly grows by each converted factor and
                // endPoly holds the factors not yet converted, so every step shows the numerator
                // with the earlier factors already rewritten.
                foreach (FactorStr fact in complexNum.getFactors())
                {
                    StepHolder a = new StepHolder();
                    holder.endPoly = complexNum.getRemainingFactors(fact) + ")";
                    var numFact = new PolyStr(fact.str);
                    if (numFact.numberOfTerms > 1)
                    {
                        a.merge(new Solver.Core.PolyOper(numFact.str, this.probInfo).convertToExp());
                    }
                    else
                    {
                        RadicalExprStr rootNum = new RadicalExprStr(numFact.str);
                        if (rootNum.isFraction)
                        {
                            a.merge(new RadicalExprOper(rootNum.str, this.probInfo).ConvertRootToExponentFraction());
                        }
                        else
                        {
                            a.merge(new RadicalExprOper(rootNum.str, this.probInfo).ConvertSimpleRootToExponent(rootNum));
                        }
                    }

                    holder.merge(a, "Rewrite #" + fact.str + "# with rational exponents.");
                    holder.startPoly = holder.startPoly + a.lastOrOriginal(fact.str);
                }

                stepH.merge(holder, "Rewrite the numerator with rational exponents.");
            }

            // CRadTxt is reset to the numerator pass's result, without extra parentheses, so the
            // denominator pass reads the rewritten numerator.
            CRadTxt = new RadicalExprStr(new Solver.Core.PolyOper(stepH.lastOrOriginal(CRadTxt.str), this.probInfo).removeExtraParen().lastOrOriginal(stepH.lastOrOriginal(CRadTxt.str)));
            stepH.startPoly = "";
            stepH.endPoly = "";
            PolyStr newDen = new PolyStr(new Solver.Core.PolyOper(CRadTxt.denominator.str, this.probInfo).removeExtraParen().lastOrOriginal(CRadTxt.denominator.str));
            // The denominator pass mirrors the numerator pass, with the rewritten numerator
            // written in front of "/".
            if (newDen.numberOfTerms > 1)
            {
                stepH.startPoly = "+(" + CRadTxt.numerator + ")/(";
                stepH.endPoly = ")";
                stepH.merge(new Solver.Core.PolyOper(newDen.str, this.probInfo).convertToExp());
            }
            else
            {
                stepH.startPoly = "+(" + CRadTxt.numerator + ")/";
                CompoundFactorStr complexDen = new CompoundFactorStr(newDen.str);
                numSteps.startPoly = "(";
                if (complexDen.FrontTermNoOneStr.str != "")
                {
                    numSteps.endPoly = complexDen.getAllFactors() + ")";
                    RadicalExprStr rootDen = new RadicalExprStr(complexDen.FrontTermNoOneStr.str);
                    if (rootDen.isFraction)
                    {
                        numSteps.merge(new RadicalExprOper(rootDen.str, this.probInfo).ConvertRootToExponentFraction(), "Rewrite #" + rootDen.str + "# with rational exponents.");
                    }
                    else
                    {
                        numSteps.merge(new RadicalExprOper(rootDen.str, this.probInfo).ConvertSimpleRootToExponent(rootDen), "Rewrite #" + rootDen.str + "# with rational exponents.");
                    }

                    numSteps.startPoly = numSteps.startPoly + stepH.lastOrOriginal(complexDen.FrontTermNoOneStr.str);
                }

                foreach (FactorStr fact in complexDen.getFactors())
                {
                    var tempSteps = new StepHolder();
                    numSteps.endPoly = complexDen.getRemainingFactors(fact) + ")";
                    var numFact = new PolyStr(fact.str);
                    if (numFact.numberOfTerms > 1)
                    {
                        tempSteps.merge(new Solver.Core.PolyOper(numFact.str, this.probInfo).convertToExp());
                    }
                    else
                    {
                        RadicalExprStr rootDen = new RadicalExprStr(numFact.str);
                        if (rootDen.isFraction)
                        {
                            tempSteps.merge(new RadicalExprOper(rootDen.str, this.probInfo).ConvertRootToExponentFraction());
                        }
                        else
                        {
                            tempSteps.merge(new RadicalExprOper(rootDen.str, this.probInfo).ConvertSimpleRootToExponent(rootDen));
                        }
                    }

                    numSteps.merge(tempSteps, "Rewrite #" + fact.str + "# with rational exponents.");
                    numSteps.startPoly = numSteps.startPoly + tempSteps.lastOrOriginal(fact.str);
                }

                stepH.merge(numSteps, "Rewrite the denominator with rational exponents.");
            }

            return stepH;
        }

        public StepHolder simplifyInside()
        {
            var stepH = new StepHolder();
            var hold = "";
            StepHolder encapsulatedStep = new StepHolder();
            Solver.Core.PolyOper poper = null;
            // Simplifies the radicand alone; the frames keep the coefficient, root, original
            // parentheses and trailing text around each inner step.
            hold = CRadTxt.insideRadicalParen;
            stepH.startPoly = CRadTxt.beforeRadical + "~;" + CRadTxt.index + ";" + CRadTxt.insideRadicalOpenParen;
            stepH.endPoly = CRadTxt.insideRadicalCloseParen + "~" + CRadTxt.afterRadical;
            // A radicand with no variable always allows multiplication, which overrides
            // _noMultiply for this call and later ones.
            if (!CRadTxt.insideRadical().hasVariable())
            {
                _noMultiply = false;
            }

            poper = new Solver.Core.PolyOper(hold, this.probInfo, _noMultiply, true, false, false, true, false, false, false, true, false, false, false, false);
            var simplePoly = new PolyStr(hold);
            // Handles radicands of several terms, or single compound terms that are not already
            // factored; other single terms go to the branch at the end.
            if ((simplePoly.numberOfTerms > 1) || (simplePoly.IsCompound && !new CompoundFactorStr(hold).get_isFactored(simplePoly.hasFraction)))
            {
                // Factoring is tried first only for radicands that have no nested radical and
                // contain a non-constant variable.
                if (!simplePoly.hasRadical && simplePoly.hasVariableNoConst)
                {
                    encapsulatedStep = poper.factor(false);
                }

                // If factoring produced nothing, the radicand is simplified and the result
                // factored. Both sets of steps are kept only when the factored form is not
                // equivalent to the original radicand.
                if (encapsulatedStep.last == "")
                {
                    encapsulatedStep = poper.simplify(false);
                    if (encapsulatedStep.last != "")
                    {
                        StepHolder stepHolder = null;
                        stepHolder = new Solver.Core.PolyOper(encapsulatedStep.last, probInfo, false, false, false, false, false, false, false, false, true, true, false, false, false).factor(false);
                        if (!new PolyStr(stepHolder.last).get_isEquivalentTo(new PolyStr(hold)))
                        {
                            stepH.merge(encapsulatedStep);
                            stepH.merge(stepHolder);
                        }
                    }
                }
                else
                {
                    StepHolder more = null;
                    // More parentheses after factoring than before means factoring split the
                    // radicand into groups.
                    if (new PolyStr(encapsulatedStep.last).charCount("(") > CRadTxt.insideRadical().charCount("("))
                    {
                        CompoundFactorStr cf = new CompoundFactorStr(encapsulatedStep.last);
                        bool allowsSingle = true;
                        // A result that only pulls a -1 out of a single factor with power 1 is not
                        // kept.
                        if (cf.frontTerm.isNegOne && cf.FactorCount == 1 && !cf.getFactor(0).power.isNotOne)
                        {
                            allowsSingle = false;
                        }

                        if (allowsSingle && !cf.hasImag())
                        {
                            // The factored radicand is accepted only if a radical built from it
                            // simplifies further and the first factor's first term has no radical
                            // in its denominator. The second operator built here is used only to
                            // test this; its steps are not merged.
                            more = new RadicalExprOper("+~;" + CRadTxt.index + ";(" + encapsulatedStep.last + ")~", probInfo).simplify();
                            if (more.last != "" && !more.toCompoundExprStr().numerator.getFactor(0).insideParen.getExpr(0).denominator.hasRadical)
                            {
                                stepH.merge(encapsulatedStep);
                            }
                        }
                    }
                    else
                    {
                        // In calculus problems, factoring that adds no new groups is accepted only
                        // when it lets the radical disappear entirely. Otherwise the radicand's
                        // sub-expressions are simplified by CompoundPolyOper instead.
                        if (probInfo.pName.isCalculus)
                        {
                            var t = new RadicalExprOper("~;" + CRadTxt.index + ";(" + encapsulatedStep.last + ")~", probInfo).simplify().last;
                            if (!t.Contains("~") && t != "")
                            {
                                stepH.merge(encapsulatedStep);
                            }
                            else
                            {
                                stepH.merge(new CompoundPolyOper(hold, probInfo).simplifyExpressions(false));
                            }
                        }
                        else
                        {
                            stepH.merge(encapsulatedStep);
                        }
                    }
                }
            }
            else if (simplePoly.numberOfTerms == 1)
            {
                // A single-term radicand is simplified only if it has a fraction, an imaginary
                // part, a zero coefficient, a percent or a factorial.
                if (simplePoly.hasFraction || simplePoly.hasImag() || simplePoly.getExpr(0).numerator.valu.isZero || simplePoly.hasPercent || simplePoly.hasFactorial)
                {
                    stepH.merge(poper.simplify(false));
                }
            }

            // Stores the result so later stages work on the simplified radicand.
            if (stepH.last != "") CRadTxt = new RadicalExprStr(stepH.last);
            return stepH;
        }

        public StepHolder simplifyForLimit(string var)
        {
            // var is not used; preparing for a limit is the same as simplify.
            var stepH = new StepHolder();
            stepH.merge(simplify());
            return stepH;
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }

        public StepHolder splitRootFraction()
        {
            var stepH = new StepHolder();
            var numExpr = "";
            var denExpr = "";
            var holdStr = default(string);
            var sParen = "";
            var eParen = "";
            var pNum = "";
            var zParen = default(string);
            // Applies only outside calculus, to a single-term radicand that is a fraction: the
            // root of a quotient becomes a quotient of roots.
            if (this.CRadTxt.insideRadical().numberOfTerms == 1 && !(probInfo.pName.isCalculus))
            {
                var iRad = new ExprStr(CRadTxt.insideRadicalParen);
                if (iRad.IsFraction)
                {
                    sParen = CRadTxt.insideRadicalOpenParen;
                    eParen = CRadTxt.insideRadicalCloseParen;
                    // Parentheses around the numerator are removed when removeParen produces a
                    // step; otherwise the numerator is used as written.
                    var nHolder = new CompoundPolyOper(iRad.numerator.str, this.probInfo).removeParen();
                    if (nHolder.last != "")
                    {
                        pNum = nHolder.last;
                    }
                    else
                    {
                        pNum = iRad.numerator.str;
                    }

                    var pRad = CRadTxt.beforeRadical;
                    numExpr = "";
                    // A numerator equal to 1 gets no radical, and the empty numerator is replaced
                    // by "+1" below.
                    if (!new ExprStr(pNum).isOne())
                    {
                        numExpr = numExpr + "~;" + CRadTxt.index + ";" + sParen + pNum + eParen + "~";
                    }

                    nHolder = new CompoundPolyOper(iRad.denominator.str, this.probInfo).removeParen();
                    if (nHolder.last != "")
                    {
                        zParen = nHolder.last;
                    }
                    else
                    {
                        zParen = iRad.denominator.str;
                    }

                    // The denominator radical is preceded by the outer denominator's front term
                    // with its sign removed.
                    denExpr = new CompoundExprStr(CRadTxt.str).denominator.frontTerm.removeFrontOper() + "~;" + CRadTxt.index + ";" + sParen + zParen + eParen + "~";
                    if (numExpr == "+")
                    {
                        numExpr = "+1";
                    }

                    if (numExpr == string.Empty)
                    {
                        numExpr = "+1";
                    }

                    // The first step shows the coefficient times the split fraction. The numerator
                    // and denominator radicals are then simplified separately by CompoundPolyOper
                    // with noParen set.
                    holdStr = pRad + "(" + numExpr + "/" + denExpr + ")";
                    stepH.add(holdStr, "Split the fraction inside the radical into a separate radical expression in the numerator and the denominator.  A fraction of roots is equivalent to a root of the fraction.", string.Empty, string.Empty);
                    var eHolder = new CompoundPolyOper(numExpr, this.probInfo);
                    eHolder.noParen = true;
                    var dHolder = new CompoundPolyOper(denExpr, this.probInfo);
                    dHolder.noParen = true;
                    var nHold = eHolder.simplify();
                    var dHold = dHolder.simplify();
                    if (nHold.last != string.Empty)
                    {
                        // Numerator steps are written over the unsimplified denominator radical.
                        holdStr = nHold.last;
                        stepH.startPoly = string.Empty;
                        stepH.endPoly = "/" + denExpr;
                        stepH.merge(nHold);
                    }
                    else
                    {
                        holdStr = numExpr;
                    }

                    if (dHold.last != "")
                    {
                        // Denominator steps are written under the simplified numerator inside the
                        // coefficient's parentheses, with their leading sign removed.
                        stepH.startPoly = pRad + "(" + holdStr + "/";
                        stepH.endPoly = ")";
                        dHold.removeFrontOper();
                        stepH.merge(dHold);
                        holdStr = holdStr + "/" + dHold.last;
                    }
                    else
                    {
                        holdStr = holdStr + "/" + denExpr;
                    }
                }
            }

            // Stores the split form for the rationalize stage.
            if (stepH.last != "") this.CRadTxt = new RadicalExprStr(stepH.last);
            return stepH;
        }

        public StepHolder rationalize()
        {
            var stepH = new StepHolder();
            var holdStr = string.Empty;
            var numSteps = new StepHolder();
            var denRightParen = string.Empty;
            var remainder = string.Empty;
            var rad4 = string.Empty;
            var insideDenParen = string.Empty;
            var num = default(string);
            num = CRadTxt.insideRadicalOpenParen;
            denRightParen = CRadTxt.insideRadicalCloseParen;
            // Only denominators containing a radical are rationalized, and never in calculus
            // problems.
            if (CRadTxt.denominator.hasRadical & !(probInfo.pName.isCalculus))
            {
                // The multiplier repeats the denominator's radicand raised to index-1, so the
                // product under one root is that radicand raised to the index. For a cube root the
                // multiplier's radicand carries ^2^, while a square root needs no exponent.
                if (CRadTxt.index == 2)
                {
                    rad4 = string.Empty;
                }
                else
                {
                    rad4 = "^" + Convert.ToString(CRadTxt.index - 1) + "^";
                }
                var oneFac = new CompoundExprStr(CRadTxt.str);
                insideDenParen = CRadTxt.denominator.insideRadicalParen;
                // oneFrac is the multiplier radical, and the first step multiplies the expression
                // by oneFrac/oneFrac, which is a factor of one.
                var oneFrac = "~;" + CRadTxt.index + ";" + num + insideDenParen + denRightParen + rad4 + "~";
                holdStr = CRadTxt.str + "*" + oneFrac + "/" + oneFrac;
                var step1 = "To rationalize the denominator of a fraction, rewrite the fraction so that the new fraction has the same value as the original and has a rational denominator.  The factor to multiply by should be an expression that will eliminate the radical in the denominator.  In this case, the expression that will eliminate the radical in the denominator is #" + oneFrac + "/" + oneFrac + "#.";
                stepH.add(holdStr, step1, string.Empty, string.Empty);
                string iHDT = string.Empty;
                // The new denominator is the denominator's front term times its radicand, or
                // whichever of the two is non-empty; a multi-term result is parenthesized.
                if (insideDenParen != "" & oneFac.denominator.frontTerm.str != "")
                {
                    iHDT = "(" + oneFac.denominator.frontTerm.str + "*" + insideDenParen + ")";
                }
                else if(insideDenParen != "")
                {
                    iHDT = insideDenParen;
                }
                else if(oneFac.denominator.frontTerm.str != "")
                {
                    iHDT = oneFac.denominator.str;
                }
                if (new PolyStr(iHDT).numberOfTerms > 1)
                {
                    iHDT = "(" + iHDT + ")";
                }

                // The second step is the numerator radical times the multiplier radical, over the
                // rationalized denominator.
                holdStr = CRadTxt.oper + num + CRadTxt.numerator.str + "*~;" + CRadTxt.index + ";" + num + insideDenParen + denRightParen + rad4 + "~" + denRightParen + "/" + iHDT;
                stepH.add(holdStr, "Multiply the original expression by a factor of #1# (#" + oneFrac + "/" + oneFrac + "#) to eliminate the radical from the denominator.", string.Empty, string.Empty);
                // remainder is the product that will sit under the numerator's root. It is the
                // numerator radicand times the multiplier's radicand, or the multiplier's radicand
                // alone when the numerator radicand is 1 or empty; factoring it exposes perfect
                // powers.
                if (!new ExprStr(CRadTxt.numerator.insideRadicalStr).isOne() && CRadTxt.numerator.insideRadicalStr != "")
                {
                    remainder = CRadTxt.numerator.insideRadicalStr + "*" + num + insideDenParen + denRightParen + rad4;
                }
                else
                {
                    remainder = "+" + num + num + insideDenParen + denRightParen + rad4 + denRightParen;
                }

                numSteps = new Solver.Core.PolyOper(remainder, this.probInfo, true, false, false, false, false, false, false, false, true, false, false, false, false).factor(false);
                var denStep = new StepHolder();
                // The denominator's simplification steps keep their parentheses when the new
                // denominator has them.
                if (new ExprStr(iHDT).hasParen)
                {
                    denStep.startPoly = "(";
                    denStep.endPoly = ")";
                }

                denStep.merge(new Solver.Core.PolyOper(iHDT, this.probInfo, true, false, false, false, false, false, false, false, true, false, false, false, false).simplify(false));
                // Factored steps go inside the numerator root, with the coefficient (only the sign
                // when it is 1) before and the denominator after. Then the denominator steps go
                // under that numerator. If factoring produced nothing, only the two setup steps
                // return and CRadTxt is unchanged.
                if (numSteps.last != "")
                {
                    if (new ExprStr(CRadTxt.numerator.beforeRadical).isOne())
                    {
                        stepH.startPoly = CRadTxt.oper + "~;" + CRadTxt.index + ";" + num;
                    }
                    else
                    {
                        stepH.startPoly = CRadTxt.numerator.beforeRadical + "~;" + CRadTxt.index + ";" + num;
                    }

                    stepH.endPoly = denRightParen + "~/" + iHDT;
                    stepH.merge(numSteps);
                    var temp = new CompoundExprStr(stepH.last);
                    stepH.startPoly = temp.numerator.str + "/";
                    stepH.endPoly = "";
                    stepH.merge(denStep);
                    CRadTxt = new RadicalExprStr(stepH.last);
                    stepH.CreateMoreSteps("Simplify the rationalized fraction.");
                }
            }

            return stepH;
        }

        private StepHolder pullOutPerfectRoot()
        {
            var stepH = new StepHolder();
            var rootSteps = new StepHolder();
            MonomialStr pulled = null;
            string replacedInside = null;
            var simplifiedFront = new StepHolder();
            var frontStr = "";
            // Radicands already recorded in probInfo.noPerfectRoot are skipped, which avoids
            // repeated attempts across every operator sharing probInfo.
            if (!probInfo.noPerfectRoot.Contains(CRadTxt.insideRadicalParen))
            {
                // Steps are framed by the coefficient and the trailing text. A radical denominator
                // adds parentheses; otherwise the coefficient is kept in frontStr to be multiplied
                // by whatever is pulled out.
                stepH.startPoly = CRadTxt.beforeRadical;
                if (CRadTxt.denominator.hasRadical)
                {
                    stepH.startPoly += "(";
                    stepH.endPoly = ")";
                }
                else
                {
                    frontStr = CRadTxt.beforeRadical;
                }

                stepH.endPoly += CRadTxt.afterRadical;
                if (CRadTxt.insideRadical().numberOfTerms == 1)
                {
                    // Sub-expressions are replaced by placeholders before factorRootNum and put
                    // back in every produced step afterwards, so the root search sees a simpler
                    // radicand.
                    var replacer = new StepReplacer();
                    bool signHandled = false;
                    replacedInside = replacer.replaceOutExpr(CRadTxt.insideRadical());
                    rootSteps.merge(factorRootNum(new CompoundExprStr(replacedInside), CRadTxt.index));
                    foreach (string single in replacer.used)
                    {
                        rootSteps.replaceVarWithValue(single, replacer.get_val(single));
                    }

                    if (rootSteps.last != "")
                    {
                        // pulled is the front term of the factored result, the part taken out of
                        // the root.
                        pulled = new MonomialStr(new CompoundFactorStr(rootSteps.last).frontTerm.str.TrimEnd('*'));
                        // The coefficient handling below applies only when there is a real
                        // coefficient, not an empty, "+" or "*" start.
                        if (pulled.str != "" && !pulled.isZero && stepH.startPoly != "" && stepH.startPoly != "+" && stepH.startPoly != "*")
                        {
                            if (frontStr != "")
                            {
                                if (stepH.startPoly == "-")
                                {
                                    // A bare minus becomes -1 so that it can act as a number.
                                    stepH.startPoly = "-1";
                                }

                                // A -1 coefficient with a positive pulled part is shown as a plain
                                // minus, and the sign is removed from the root steps so it does
                                // not appear twice.
                                if (stepH.startPoly == "-1" & pulled.oper == "+")
                                {
                                    stepH.startPoly = "-";
                                    stepH.endPoly = stepH.endPoly ?? "";
                                    rootSteps.removeFrontOper();
                                    signHandled = true;
                                }
                                else
                                {
                                    // Any other coefficient is written as a product, with the root
                                    // steps inside "+(coefficient*...)".
                                    stepH.startPoly = "+(" + stepH.startPoly + "*";
                                    stepH.endPoly += ")";
                                }
                            }
                        }
                        else if (pulled.isNegative || stepH.startPoly == "-" || pulled.isZero)
                        {
                            // With no usable coefficient, a negative or zero pulled part, or a
                            // lone minus start, is parenthesized.
                            stepH.startPoly += "(";
                            stepH.endPoly += ")";
                        }

                        // When the coefficient is not 1 and the pulled part is neither 1 nor 0,
                        // the root steps are followed by a step that multiplies the two. That step
                        // is written before the factors left under the root, and "-*" becomes
                        // "-1*" so a bare minus coefficient stays numeric.
                        if (!new ExprStr(frontStr).isOne() & pulled.str != "" && !pulled.isOne && !pulled.isZero && stepH.startPoly != "" && frontStr != "" && !signHandled)
                        {
                            stepH.merge(rootSteps);
                            var rootResult = new CompoundExprStr(rootSteps.last);
                            stepH.endPoly = rootResult.numerator.getRemainingFactors(0) + CRadTxt.afterRadical;
                            if (rootResult.IsFraction)
                            {
                                stepH.endPoly = stepH.endPoly + "/" + rootResult.denominator.str;
                            }

                            frontStr = frontStr + "*" + pulled.replaceFrontPlus();
                            frontStr = frontStr.Replace("-*", "-1*");
                            stepH.startPoly = "+(";
                            stepH.endPoly += ")";
                            simplifiedFront = new Solver.Core.PolyOper(frontStr, this.probInfo, true, false, false, false, false, false, false, false, true, false, false, false, false).simplify(false);
                            stepH.merge(simplifiedFront, "Simplify the radical expression.");
                        }
                        else
                        {
                            stepH.merge(rootSteps);
                        }
                    }
                }

                // An empty result records the radicand in noPerfectRoot so it is not tried again.
                if (stepH.last != "")
                {
                    CRadTxt = new RadicalExprStr(stepH.last);
                }
                else
                {
                    probInfo.noPerfectRoot.Add(CRadTxt.insideRadicalParen);
                }
            }

            return stepH;
        }

        public StepHolder checkConvergent(string var, string start, string lim)
        {
            // Convergence is not checked for radicals; an empty StepHolder is returned.
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        public StepHolder factorRootNum(CompoundExprStr complexExpr, double index)
        {
            // Splits the radicand into the part taken out of an index-th root and the part left
            // under it, and returns steps that first factor the radicand and then pull the perfect
            // powers out.
            var stepH = new StepHolder();
            var leftInside = "";
            var pulledOut = "";
            double rootCount = 0d;
            double remainingPower = 0d;
            CompoundFactorStr numerator = null;
            var denInside = "";
            var prefix = "";
            string explanation = null;
            var lastPulled = "";
            var denPulled = "";
            numerator = complexExpr.numerator;
            var radicand = "";
            var result = "";
            var denSteps = new StepHolder();
            // && binds tighter than ||, so the front coefficient is processed when it is not 1, or
            // when there are no factors and no fraction.
            if (!numerator.frontTerm.isOne || numerator.FactorCount == 0 && !complexExpr.IsFraction)
            {
                // The coefficient's root is simplified on its own. If nothing changes, the
                // coefficient stays inside; any remaining radicand other than 1 also stays inside,
                // and whatever the simplifier puts in front is taken as pulled out.
                StepHolder frontSteps = new Solver.Core.PolyOper("~;" + index + ";(" + numerator.frontTerm.str + ")~", probInfo).simplify(false);
                radicand = new RadicalExprStr(frontSteps.last).insideRadicalParen;
                if (frontSteps.last == "")
                {
                    leftInside = numerator.frontTerm.str;
                }
                else if (!new MonomialStr(radicand).isOne)
                {
                    leftInside = radicand;
                }

                pulledOut = new RadicalExprStr(frontSteps.last).beforeRadical;
                lastPulled = pulledOut;
            }

            // The denominator's front term is rooted separately: its pulled part becomes
            // "/pulled", and what remains stays under the root as "/radicand", joined with the
            // other denominator factors. If nothing can be pulled out, the whole denominator stays
            // inside.
            if (complexExpr.IsFraction)
            {
                denSteps = new RadicalTermOper("~;" + index + ";(" + complexExpr.denominator.frontTerm.str + ")~", probInfo, CRadTxt.insideRadical().hasVariable(), CRadTxt.hasDecimal(), false).simplify();
                radicand = new RadicalExprStr(denSteps.last).insideRadicalParen;
                if (denSteps.last != "")
                {
                    denPulled = "/" + new CompoundFactorStr(denSteps.last).frontTerm.removeFrontOper();
                    if (complexExpr.denominator.FactorCount > 0)
                    {
                        denInside = "/" + radicand + complexExpr.denominator.getRemainingFactors(0);
                    }
                    else if (radicand != "")
                    {
                        denInside = "/" + radicand;
                    }
                }
                else
                {
                    denPulled = "";
                    denInside = "/" + complexExpr.denominator.str;
                }
            }

            string openParen = "";
            string closeParen = null;
            foreach (FactorStr fact in numerator.getFactors())
            {
                // Only factors with a plain numeric power are examined; those with compound or
                // fractional powers are neither pulled out nor added to leftInside here.
                // double.Parse must be able to read the power text and uses the current culture.
                if (!fact.power.isCompound && !fact.power.hasFracExp())
                {
                    openParen = fact.getOpenParenType();
                    closeParen = fact.getCloseParenType();
                    if (double.Parse(fact.power.str) >= index)
                    {
                        // rootCount is how many whole index-th powers fit in the exponent, and
                        // remainingPower is what stays under the root. x^7^ with index 3 gives
                        // rootCount 2 and remainingPower 1, so x^2^ comes out and x^1^ stays in.
                        rootCount = Math.Floor(Convert.ToDouble(double.Parse(fact.power.str) / index));
                        remainingPower = double.Parse(fact.power.str) - rootCount * index;
                        if (remainingPower != 0d)
                        {
                            leftInside = leftInside + openParen + fact.insideParen.str + closeParen + "^" + remainingPower + "^";
                        }

                        // A single root is written without an exponent.
                        if (rootCount != 1d)
                        {
                            lastPulled = openParen + fact.insideParen.str + closeParen + "^" + Convert.ToString(rootCount) + "^";
                        }
                        else
                        {
                            lastPulled = openParen + fact.insideParen.str + closeParen;
                        }

                        pulledOut += lastPulled;
                    }
                    else
                    {
                        // Powers below the index stay inside unchanged.
                        leftInside += fact.str;
                    }
                }

                // Once anything has been pulled out, each later pass of the loop adds a step
                // showing the pulled part before the root of what remains.
                if (pulledOut != "")
                {
                    string rootName = null;
                    // Index 2 and 3 have names; other indices use the number followed by "th", so
                    // 4 gives "4th".
                    if (index == 2d)
                    {
                        rootName = "square";
                    }
                    else if (index == 3d)
                    {
                        rootName = "cube ";
                    }
                    else
                    {
                        rootName = index + "th";
                    }

                    explanation = "Pull all perfect " + rootName + " roots out from under the radical.  In this case, remove the #" + lastPulled + "# because it is a perfect root.";
                    if (leftInside == "")
                    {
                        stepH.add(pulledOut + denPulled, explanation, "", "");
                    }
                    else
                    {
                        string insideRest = prefix + leftInside + numerator.getRemainingFactors(fact) + denInside;
                        string factStep = null;
                        // Parentheses are added unless the remaining text already starts and ends
                        // with them.
                        if (insideRest.StartsWith("(") & insideRest.EndsWith(")"))
                        {
                            factStep = pulledOut + "~;" + index + ";" + prefix + leftInside + numerator.getRemainingFactors(fact) + denInside + "~" + denPulled;
                        }
                        else
                        {
                            factStep = pulledOut + "~;" + index + ";(" + prefix + leftInside + numerator.getRemainingFactors(fact) + denInside + ")~" + denPulled;
                        }

                        stepH.add(factStep, explanation, "", "");
                    }
                }
            }

            // The denominator text joins the inside part. If that leaves only a leading "/",
            // prefix becomes "1" so the root holds "1/..." rather than a bare division.
            leftInside += denInside;
            stepH.endPoly = "";
            bool onlyDenominator = false;
            if (leftInside == "")
            {
                onlyDenominator = true;
            }
            else if (leftInside.Substring(0, 1) == "/")
            {
                onlyDenominator = true;
            }

            if ((prefix == "" && denInside != "") & onlyDenominator)
            {
                prefix = "1";
            }

            // factoredRadicand shows the pulled part repeated index times under the root before
            // what remains: pulled part 2, index 3 and remainder x give "~;3;(2*2*2*x)~", after
            // any pulled denominator.
            string factoredRadicand = "";
            if (leftInside != "")
            {
                result = pulledOut + denPulled + "*~;" + index + ";(" + prefix + leftInside + ")~";
                factoredRadicand = denPulled + "~;" + index + ";(" + pulledOut;
                // Runs index-1 times, counting down from index to 2, which together with the first
                // copy gives index copies.
                for (int count = Convert.ToInt32(index); count > 1; count--)
                {
                    factoredRadicand = factoredRadicand + "*" + pulledOut;
                }

                factoredRadicand = factoredRadicand + "*" + prefix + leftInside + ")~";
            }
            else
            {
                // With nothing left inside, the result is just the pulled part, and the pulled
                // denominator follows the shown radicand.
                result = pulledOut + denPulled;
                factoredRadicand = "~;" + index + ";(" + pulledOut;
                for (int count = Convert.ToInt32(index); count > 1; count--)
                {
                    factoredRadicand = factoredRadicand + "*" + pulledOut;
                }

                factoredRadicand = factoredRadicand + ")~" + denPulled;
            }

            if (pulledOut != "")
            {
                // Doubled parentheses at the root's edges are collapsed only when both the opening
                // and closing pairs are present.
                if (result.IndexOf(";((") >= 0 & result.IndexOf("))~") >= 0)
                {
                    result = result.Replace(";((", ";(");
                    result = result.Replace("))~", ")~");
                }

                // A decimal pulled part is described as taking the root of the coefficient, not as
                // removing a perfect power.
                if (new ExprStr(pulledOut).numerator.valu.isDecimal())
                {
                    explanation = "Take the " + CRadTxt.indexName + " root of #" + numerator.frontTerm.str + "# to get #" + pulledOut + "#.";
                }
                else
                {
                    string indexName = CRadTxt.indexName;
                    explanation = "Pull all perfect " + indexName + " roots out from under the radical.  In this case, remove the #" + lastPulled + "# because it is a perfect " + indexName + ".";
                }

                // The two final steps are the radicand factored into repeated copies, then the
                // root with those copies taken out; addplus is applied to each.
                stepH.add(new ExprStr(factoredRadicand).addplus(), "Factor the radicand to find the perfect roots.", "", "");
                stepH.add(new ExprStr(result).addplus(), explanation, "", "");
                StepHolder simplified = new Solver.Core.PolyOper(stepH.last, probInfo).simplify(false);
                // CRadTxt takes the simplified final form, or the final step itself when
                // simplifying produces nothing.
                CRadTxt = new RadicalExprStr(simplified.lastOrOriginal(stepH.last));
            }

            return stepH;
        }

        /// <summary>
        /// Written by ConvertSimpleRootToExponent with its simplified coefficient form.
        /// </summary>
        private string remained = "";
        public RadicalExprOper(string initStr, Solver.Input.ProblemInfo pInfo)
        {
            // The parsed radical's str is overwritten with the exact input text, so CRadTxt.str
            // stays what the caller passed.
            this.CRadTxt = new RadicalExprStr(initStr);
            this.CRadTxt.str = initStr;
            probInfo = pInfo;
        }

        public RadicalExprOper(string initStr, ProblemInfo pInfo, bool noRational, bool noMultiply, bool forceReduce)
        {
            // Same as the two-argument constructor, and also records the option flags that
            // simplify and simplifyInside read.
            this.CRadTxt = new RadicalExprStr(initStr);
            this.CRadTxt.str = initStr;
            this._noRational = noRational;
            this._noMultiply = noMultiply;
            this._forceReduce = forceReduce;
            this.probInfo = pInfo;
        }
        /// <summary>
        /// Integrates radical expressions with a binomial radicand using the arcsecant formula.
        /// </summary>
        /// <param name="var">The variable</param>
        /// <returns></returns>
        /// <remarks>
        ///   <list type="bullet">
        ///     <item>
        ///       <description><include file="../../../doc/arcSecSqrt.xml" path='doc/test[@name="success"]'/></description>
        ///       <description><include file="../../../doc/arcSecSqrt.xml" path='doc/test[@name="error"]'/></description>
        ///     </item>
        ///   </list>
        /// </remarks>
        public StepHolder arcSecSqrt(string var)
        {
            var stepH = new StepHolder();
            // Only a two-term radicand is handled. val becomes the negation of the term without
            // var, so a constant term -9 gives val 9; if both terms lack var the later one wins,
            // and if neither does, val stays empty.
            PolyStr polyIRad = new PolyStr(CRadTxt.insideRadicalParen);
            string val = "";
            //checks if radicand is a binomial
            if (polyIRad.numberOfTerms == 2)
            {
                foreach (ExprStr expr in polyIRad.getExprAll())
                {
                    if (!expr.hasVariable(var))
                    {
                        val = new Solver.Core.PolyOper("-1*(" + expr.str + ")", probInfo).simplify(false).last;
                    }
                }
                // An empty val means no constant term was found, and no steps are returned.
                if (val != "")
                {
                    string step = "";
                    //checks if the constant is negative
                    if (val.StartsWith("-"))
                    {
                        // A negative val is parenthesized after "1/", and the absolute value
                        // inside the arcsecant is negated.
                        step = "1/(" + val + ")*@ase(-|" + var + "|/" + val + ")&";
                    }
                    else
                    {
                        step = "1/" + val + "*@ase(|" + var + "|/" + val + ")&";
                    }

                    // The step applies the arcsecant formula with a set to val; the result is then
                    // simplified and those steps are labelled.
                    stepH.add(step, "Use the formula #<A>integral,1/u~;2;(u^2^-a^2^)~,u<a>=1/a*@ase(|u|/a)&# to find the integral of #" + CRadTxt.str + "# where #a=" + val + "#.", "", "");
                    StepHolder temp = new PolyOper(stepH.last, probInfo).simplify(false);
                    temp.CreateMoreSteps("Simplify the result.");
                    stepH.merge(temp);
                }
            }

            return stepH;
        }

        //replaces trig functions of θ with ratios of the triangle sides
        public string trigSubReplacement(string resin, string opp, string adj, string hyp)
        {
            // The two exponent suffixes are the empty string and "^+2^", so both the plain and the
            // squared forms are replaced.
            string ans = resin;
            foreach (string expon in ",^+2^".Split(','))
            {
                // Each function of θ becomes the simplified ratio of sides, raised to the same
                // exponent: sine opp/hyp, cosine adj/hyp, secant hyp/adj, cosecant hyp/opp,
                // tangent opp/adj, cotangent adj/opp. Contains only skips the simplifier when the
                // name is absent; Replace matches the exact "@name(θ)&" form.
                if (ans.Contains("sin"))
                {
                    ans = ans.Replace("@sin" + expon + "(θ)&", "(" + new PolyOper("((" + opp + ")/(" + hyp + "))" + expon, probInfo).simplify(false).last + ")");
                }

                if (ans.Contains("cos"))
                {
                    ans = ans.Replace("@cos" + expon + "(θ)&", "(" + new PolyOper("((" + adj + ")/(" + hyp + "))" + expon, probInfo).simplify(false).last + ")");
                }

                if (ans.Contains("sec"))
                {
                    ans = ans.Replace("@sec" + expon + "(θ)&", "(" + new PolyOper("((" + hyp + ")/(" + adj + "))" + expon, probInfo).simplify(false).last + ")");
                }

                if (ans.Contains("csc"))
                {
                    ans = ans.Replace("@csc" + expon + "(θ)&", "(" + new PolyOper("((" + hyp + ")/(" + opp + "))" + expon, probInfo).simplify(false).last + ")");
                }

                if (ans.Contains("tan"))
                {
                    ans = ans.Replace("@tan" + expon + "(θ)&", "(" + new PolyOper("((" + opp + ")/(" + adj + "))" + expon, probInfo).simplify(false).last + ")");
                }

                if (ans.Contains("cot"))
                {
                    ans = ans.Replace("@cot" + expon + "(θ)&", "(" + new PolyOper("((" + adj + ")/(" + opp + "))" + expon, probInfo).simplify(false).last + ")");
                }
            }

            return ans;
        }
    }
}
