/*
 * Rewrites a single algebraic term, or a fraction of two monomial terms, held as solver text, and
 * records every rewrite as an explained step in a StepHolder. Nearly every method reads the shared
 * cExprTxt field and replaces it after a change, so order matters: each later pass sees the text
 * the earlier one produced. simplify chains sign fixes, exponent reductions, zero and infinity
 * checks, variable combining, nested-fraction removal, alphabetical arrangement, fraction
 * reduction, negative-exponent removal and powers of i, and returns as soon as the text becomes
 * compound. Other entry points handle reciprocals, convergence, derivatives, limits, exponent
 * expansion, radicals, long division and mixed numbers, handing sub-expressions to Core.PolyOper
 * and related operators. Before merging sub-steps, methods set startPoly and endPoly to the text
 * around the part being worked on, then clear them.
 */
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver2.Parser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solver
{
    /// <summary>
    /// Operations on one term or one fraction of monomials. The IOperations members are implemented
    /// explicitly and forward to the public lower-case methods, so both names yield the same steps.
    /// </summary>
    internal class SimpleExprOper : ExprOperBase, IOperations
    {
        /// <summary>
        /// The expression being worked on. Most methods replace it with a new ExprStr built from
        /// their last step, so it tracks the latest rewrite; methods that need the starting text,
        /// such as simplify and evaluateLimit, copy it first.
        /// </summary>
        private ExprStr cExprTxt;
        /// <summary>
        /// When true, simplify skips reduceNumbersVarInExp and both calls to reduce. Only the
        /// six-argument constructors set it.
        /// </summary>
        private readonly bool _noReduce;
        /// <summary>
        /// When true, simplify skips the final rationalizeImag pass, so i may stay in a
        /// denominator.
        /// </summary>
        private readonly bool _noImag;
        /// <summary>
        /// When true, reduce sends a fraction without powered coefficients to divideDecimalReduce
        /// even when neither coefficient is a decimal.
        /// </summary>
        private readonly bool _makeDecimal;
        /// <summary>
        /// When true, simplify skips every removeSimpleExp call, leaving numeric powers such as
        /// 3^2^ unevaluated.
        /// </summary>
        private readonly bool _noExpand;
        /// <summary>
        /// Read by removeSimpleExpOnce: when a fractional exponent's root does not simplify, a
        /// radical is written only if this is set.
        /// </summary>
        private bool _convertToRadical;
        /// <summary>
        /// When true, simplify leaves negative exponents in place even if probInfo.noNegExp asks
        /// for their removal.
        /// </summary>
        public bool _dontDoNegativeExp;
        /// <summary>
        /// Leaves all four option flags false, so simplify runs all of its reduce, expand and
        /// imaginary passes.
        /// </summary>
        public SimpleExprOper(string inExprTxt, ProblemInfo pInfo)
        {
            cExprTxt = new ExprStr(inExprTxt);
            probInfo = pInfo;
        }
        /// <summary>
        /// Parses the text into a new ExprStr and sets the four option flags; _convertToRadical and
        /// _dontDoNegativeExp stay false.
        /// </summary>
        public SimpleExprOper(string inExprTxt, ProblemInfo pInfo, bool noReduce, bool noImag, bool makeDecimal, bool noExpand)
        {
            cExprTxt = new ExprStr(inExprTxt);
            _noReduce = noReduce;
            _noImag = noImag;
            _makeDecimal = makeDecimal;
            _noExpand = noExpand;
            probInfo = pInfo;
        }
        /// <summary>
        /// Keeps the given ExprStr object itself as cExprTxt instead of parsing text, with the same
        /// four option flags as the text constructor.
        /// </summary>
        public SimpleExprOper(ExprStr inExpr, ProblemInfo pInfo, bool noReduce, bool noImag, bool makeDecimal, bool noExpand)
        {
            cExprTxt = inExpr;
            _noReduce = noReduce;
            _noImag = noImag;
            _makeDecimal = makeDecimal;
            _noExpand = noExpand;
            probInfo = pInfo;
        }
        /// <summary>
        /// Simplifies first so the flip acts on the reduced form, then swaps numerator and
        /// denominator as text: 2/3 gives 3/2 and a whole term 5 gives 1/5.
        /// </summary>
        public StepHolder reciprocal()
        {
            StepHolder stepHolder = new StepHolder();
            string inTxt = null;
            string explain = null;
            // The simplified result becomes cExprTxt; lastOrOriginal keeps the old text when
            // simplify produced no step.
            stepHolder.merge(new Core.PolyOper(this.cExprTxt.str, this.probInfo).simplify(false));
            this.cExprTxt = new ExprStr(stepHolder.lastOrOriginal(this.cExprTxt.str));
            // A fraction swaps its two parts; a whole term has no written denominator, so its
            // numerator is placed under 1.
            if (this.cExprTxt.IsFraction)
            {
                inTxt = this.cExprTxt.denominator.str + "/" + this.cExprTxt.numerator.str;
                explain = "To find the reciprocal of a fraction, flip the fraction so the numerator (#" + this.cExprTxt.numerator.str + "#) becomes the denominator and the denominator (#" + this.cExprTxt.denominator.str + "#) becomes the numerator.";
            }
            else
            {
                inTxt = "1/" + this.cExprTxt.numerator.str;
                explain = "To find the reciprocal of a number, the number (#" + this.cExprTxt.numerator.str + "#) becomes the denominator under a numerator of #1#.";
            }
            stepHolder.add(inTxt, explain);
            // A numerator of 1 or -1 leaves a denominator of 1 after the flip (1/4 becomes 4/1),
            // so the flipped text is simplified once more to remove it.
            if (this.cExprTxt.numerator.absNoSign() == "1")
            {
                stepHolder.merge(new Core.PolyOper(inTxt, this.probInfo).simplify(false));
            }
            return stepHolder;
        }
        /// <summary>
        /// Compound text goes to the polynomial convergence check; a single term that contains var
        /// gets the ratio test on its text; a term without var yields an empty holder, meaning no
        /// steps.
        /// </summary>
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            StepHolder stepHolder = new StepHolder();
            if (this.cExprTxt.IsCompound)
            {
                stepHolder.merge(new Core.PolyOper(this.cExprTxt.str, this.probInfo).CheckConvergent(var, start, lim));
            }
            else if (this.cExprTxt.hasVariable(var))
            {
                stepHolder.merge(ratioTest(new CompoundExprStr(this.cExprTxt.str), var, start, lim));
            }
            return stepHolder;
        }
        /// <summary>
        /// Explicit interface members below forward unchanged to the public methods of the same
        /// purpose.
        /// </summary>
        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }
        /// <summary>
        /// Returns an empty holder, so factoring through this class adds no steps.
        /// </summary>
        public StepHolder factor()
        {
            return new StepHolder();
        }
        StepHolder IOperations.Factor()
        {
            return factor();
        }
        /// <summary>
        /// Runs a fixed chain of passes, each merging its steps and, when it changes the text,
        /// replacing cExprTxt. The chain stops early when a division by zero marks the problem
        /// complete, or when a change makes the text compound or multi-term, because the later
        /// passes read only one numerator monomial and one denominator monomial. The two snapshots
        /// below let it tell whether a stage changed anything.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder stepHolder = new StepHolder();
            // isFraction is taken once from the starting text and is not recomputed, so the
            // fraction-only passes below follow the original shape even after earlier passes
            // rewrote cExprTxt.
            string originalStr = this.cExprTxt.str;
            bool isFraction = this.cExprTxt.IsFraction;
            // checkSigns moves a minus sign out of a denominator such as 3/-4; the check is
            // repeated after later passes because they can produce a new "/-" in the text.
            if (this.cExprTxt.str.Contains("/-"))
            {
                stepHolder.merge(checkSigns());
            }
            // With a caret present, reduceValues merges a shared numeric base across the fraction
            // bar, so 2^5^ over 2^3^ becomes one power of 2.
            if (this.cExprTxt.str.Contains("^"))
            {
                stepHolder.merge(reduceValues());
            }
            // removeDivOne records the numerator as a step when the denominator is 1, but it does
            // not replace cExprTxt.
            if (isFraction)
            {
                stepHolder.merge(removeDivOne());
            }
            if (this.cExprTxt.str.Contains("/-"))
            {
                stepHolder.merge(checkSigns());
            }
            // Zero and infinity checks run before the heavier passes; a zero denominator sets
            // problemComplete and the steps so far are returned.
            stepHolder.merge(checkDivideByZero());
            stepHolder.merge(checkDivideByInf());
            if (stepHolder.problemComplete)
            {
                return stepHolder;
            }
            // Merges a base that repeats inside a term, such as x^2^ times x^3^, by adding the
            // exponents.
            stepHolder.merge(combineSimilarVariables());
            if (stepHolder.problemComplete)
            {
                return stepHolder;
            }
            // Stacked fractions such as a/b/c are flattened one level at a time until none is
            // left.
            if (isFraction)
            {
                stepHolder.merge(removeMultiFraction());
            }
            if (this.cExprTxt.str.Contains("/-"))
            {
                stepHolder.merge(checkSigns());
            }
            stepHolder.merge(checkDivideByZero());
            if (stepHolder.problemComplete)
            {
                return stepHolder;
            }
            if (this.cExprTxt.str.Contains("/-"))
            {
                stepHolder.merge(checkSigns());
            }
            // Puts the variables into the order arrangeExprOnce defines, skipping texts already
            // known to be in order.
            stepHolder.merge(arrangeExpr());
            // Simplifies exponents that are not plain numbers, such as sums, fractions or
            // logarithms.
            if (this.cExprTxt.str.Contains("^"))
            {
                stepHolder.merge(simplifyExponents());
            }
            // If anything above changed the text and it is now compound or has several terms, the
            // steps are returned; the single-term passes below cannot read such text.
            if (this.cExprTxt.str != originalStr && (this.cExprTxt.IsCompound || this.cExprTxt.toPolyStr.numberOfTerms > 1))
            {
                return stepHolder;
            }
            // Snapshot so the check after the next two passes can tell whether they changed the
            // text.
            string beforeReduceStr = this.cExprTxt.str;
            if (!this._noReduce)
            {
                stepHolder.merge(reduceNumbersVarInExp());
            }
            // removeSimpleExp evaluates numeric powers, 3^2^ to 9, unless expansion is turned off.
            if (!this._noExpand && this.cExprTxt.hasExp)
            {
                stepHolder.merge(removeSimpleExp());
            }
            if (beforeReduceStr != this.cExprTxt.str && (this.cExprTxt.IsCompound || this.cExprTxt.toPolyStr.numberOfTerms > 1))
            {
                return stepHolder;
            }
            // A second expansion only for powers without variables, which the reduction above may
            // have produced.
            if (!this._noExpand)
            {
                if (this.cExprTxt.hasExp && !this.cExprTxt.hasVariable())
                {
                    stepHolder.merge(removeSimpleExp());
                }
                if (this.cExprTxt.IsCompound)
                {
                    return stepHolder;
                }
            }
            // reduce cancels common factors. Its decimal path records a result without updating
            // cExprTxt, so the text is read back from the last step here.
            if (isFraction && !this._noReduce)
            {
                stepHolder.merge(reduce());
                this.cExprTxt = new ExprStr(stepHolder.lastOrOriginal(this.cExprTxt.str));
                if (this.cExprTxt.IsCompound)
                {
                    return stepHolder;
                }
            }
            // Negative exponents are rewritten only when the problem asks for none
            // (probInfo.noNegExp) and this instance has not opted out through _dontDoNegativeExp.
            if (this.cExprTxt.hasNegExp && !this._dontDoNegativeExp && this.probInfo.noNegExp)
            {
                stepHolder.merge(removeNegativeExp());
            }
            // Any rewrite above can yield compound text; such text is returned as it stands.
            if (this.cExprTxt.IsCompound)
            {
                return stepHolder;
            }
            if (!this._noExpand)
            {
                if (this.cExprTxt.hasExp && !this.cExprTxt.hasVariable())
                {
                    stepHolder.merge(removeSimpleExp());
                }
                if (this.cExprTxt.IsCompound)
                {
                    return stepHolder;
                }
            }
            // Powers of i, such as i^6^, are replaced using the repeating cycle i, -1, -i, 1.
            if (this.cExprTxt.hasImag())
            {
                stepHolder.merge(reduceImag());
            }
            if (this.cExprTxt.IsCompound)
            {
                return stepHolder;
            }
            // A second reduction after the exponent and imaginary rewrites, which can expose new
            // common factors; unlike the first, it does not reread the last step into cExprTxt.
            if (isFraction && !this._noReduce)
            {
                stepHolder.merge(reduce());
                if (this.cExprTxt.IsCompound)
                {
                    return stepHolder;
                }
            }
            // Multiplies by i/i when i remains in the denominator, unless _noImag is set.
            if (!this._noImag)
            {
                stepHolder.merge(rationalizeImag());
            }
            // Final zero check catches a zero coefficient or a -0 produced by the passes above.
            stepHolder.merge(checkDivideByZero());
            return stepHolder;
        }
        StepHolder IOperations.Simplify()
        {
            return simplify();
        }
        /// <summary>
        /// var is not used; the steps are exactly those of simplify.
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
        /// Differentiates with respect to RespectToVar while treating FunctionVar as depending on
        /// it. The numerator decides the rule: both variables inside its exponents use exponential
        /// or chain rules; both as bases use the product rule; numerator and denominator each
        /// holding one use the quotient rule; otherwise the term is differentiated normally, and
        /// SubVar is appended when FunctionVar was the variable present.
        /// </summary>
        public StepHolder implicitDerivative(ImplicitInfo implicitIdent)
        {
            StepHolder stepHolder = new StepHolder();
            ImplicitInfo innerIdent = null;
            string result = null;
            if (this.cExprTxt.numerator.hasVarInExp(implicitIdent.RespectToVar) && this.cExprTxt.numerator.hasVarInExp(implicitIdent.FunctionVar))
            {
                // A numeric base whose exponent is exactly RespectToVar, as in 2^x^, has
                // derivative a^x^ times the natural log of the base, written with the @loge(...)&
                // text.
                if (this.cExprTxt.numerator.valu.power().replaceFrontPlus() == implicitIdent.RespectToVar)
                {
                    result = this.cExprTxt.str + "*@loge(" + this.cExprTxt.numerator.valu.numOnly() + ")&";
                    stepHolder.add(result, "Standard exponential.");
                }
                else if (this.cExprTxt.numerator.constant.str == "e^+" + implicitIdent.RespectToVar + "^")
                {
                    result = this.cExprTxt.str;
                    stepHolder.add(result, "The derivative of #e^x^# is #e^x^#.  This is true because #d/dx# #a^x^=a^x^ln(a)#. In this case, the base is #e# and #ln(e)=1#, so the derivative is #e^x^#.");
                }
                else
                {
                    // Chain rule: find the exponent that contains RespectToVar, differentiate it,
                    // and multiply the whole term by that derivative.
                    ArrayList usedName = new ArrayList();
                    StepHolder exponentDerivative = new StepHolder();
                    // A coefficient carrying the variable in its exponent supplies the exponent to
                    // differentiate; otherwise the loop scans variable bases whose exponent
                    // contains RespectToVar, and when several match the last one wins.
                    if (this.cExprTxt.numerator.valu.hasVarInExp(implicitIdent.RespectToVar))
                    {
                        exponentDerivative = (new Core.PolyOper(this.cExprTxt.numerator.valu.power().str, this.probInfo)).derivative(implicitIdent.RespectToVar, implicitIdent, usedName);
                    }
                    else
                    {
                        string vars = this.cExprTxt.numerator.vars;
                        for (int i = 0; i < vars.Length; i++)
                        {
                            string variable = Convert.ToString(vars[i]);
                            if (this.cExprTxt.numerator.hasVariableNotInExp(variable) && this.cExprTxt.numerator.getPower(variable, 1).hasVariable(implicitIdent.RespectToVar))
                            {
                                exponentDerivative = (new Core.PolyOper(this.cExprTxt.numerator.getPower(variable, 1).str, this.probInfo)).derivative(implicitIdent.RespectToVar, implicitIdent, usedName);
                            }
                        }
                    }
                    string equationStr = null;
                    // The nested derivative may end in an equation such as dy/dx=...; only its
                    // right side is used as the factor.
                    if (!(new EquationStr(exponentDerivative.last)).hasEqual)
                    {
                        equationStr = exponentDerivative.last;
                    }
                    else
                    {
                        equationStr = (new EquationStr(exponentDerivative.last)).RightSide.str;
                    }
                    // A multi-term factor is parenthesised so the product covers all of it, giving
                    // term*(2x+1) rather than term*2x+1.
                    if ((new PolyStr(equationStr)).numberOfTerms <= 1)
                    {
                        result = this.cExprTxt.str + "*" + equationStr;
                    }
                    else
                    {
                        result = this.cExprTxt.str + "*(" + equationStr + ")";
                    }
                    stepHolder.add(result, string.Concat("Using the chain rule, the derivative of #", this.cExprTxt.str, "# is #", result, "#."));
                    // The product text is simplified and its steps appended after the chain-rule
                    // step.
                    stepHolder.merge((new Core.PolyOper(result, this.probInfo)).simplify(false));
                }
            }
            else if (this.cExprTxt.numerator.hasVariable(implicitIdent.RespectToVar) && this.cExprTxt.numerator.hasVariable(implicitIdent.FunctionVar))
            {
                // Both variables appear as bases in the numerator, so the term is handled as a
                // product of two factors.
                stepHolder.merge(productRule(new CompoundFactorStr(this.cExprTxt.str), implicitIdent.RespectToVar, implicitIdent, new ArrayList()));
            }
            else if ((this.cExprTxt.numerator.hasVariable(implicitIdent.RespectToVar) || this.cExprTxt.numerator.hasVariable(implicitIdent.FunctionVar)) && (this.cExprTxt.denominator.hasVariable(implicitIdent.RespectToVar) || this.cExprTxt.denominator.hasVariable(implicitIdent.FunctionVar)))
            {
                // Numerator and denominator each hold one of the two variables, so the quotient
                // rule applies to the whole fraction.
                stepHolder.merge(quotientRule(new CompoundExprStr(this.cExprTxt.str), implicitIdent.RespectToVar, implicitIdent, new ArrayList()));
            }
            else if (this.cExprTxt.hasVariable(implicitIdent.FunctionVar))
            {
                // Only FunctionVar is present: a clone differentiates with respect to FunctionVar
                // with IsImplicitProb off, so derivative does not route back here, and the last
                // step is then repeated with SubVar appended.
                innerIdent = implicitIdent.Clone();
                innerIdent.IsImplicitProb = false;
                innerIdent.RespectToVar = implicitIdent.FunctionVar;
                stepHolder.merge(derivative(innerIdent.RespectToVar, innerIdent, new ArrayList()));
                stepHolder.add(string.Concat(stepHolder.last, implicitIdent.SubVar), string.Concat(new string[] { "Since #", implicitIdent.FunctionVar, "# is a function of #", implicitIdent.RespectToVar, "#, include the derivative of #", implicitIdent.FunctionVar, "#.  The derivative of #", implicitIdent.FunctionVar, "# can only be derived implicitly, so include #", implicitIdent.SubVar, "# in the result." }));
            }
            else
            {
                // Neither case applied: ordinary differentiation on a clone with IsImplicitProb
                // off, which stops derivative from calling this method again and looping.
                innerIdent = implicitIdent.Clone();
                innerIdent.IsImplicitProb = false;
                stepHolder.merge(derivative(implicitIdent.RespectToVar, innerIdent, new ArrayList()));
            }
            return stepHolder;
        }
        /// <summary>
        /// Differentiates one term with respect to var. Implicit problems are handed to
        /// implicitDerivative; a var in the denominator is first moved up with a negative exponent;
        /// then the rule is chosen from where var occurs: only as a base (power rule), in both
        /// fraction parts (quotient rule), as a base and in a coefficient exponent (product rule),
        /// in a numeric base's exponent (exponential rule), as e^var^, as a base and inside its own
        /// exponent (logarithmic differentiation), or only in other bases' exponents (chain rule).
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder stepHolder = new StepHolder();
            string result = "";
            string stepTxt = null;
            PowStr power = null;
            string explain = null;
            if (implicitIdent.IsImplicitProb)
            {
                stepHolder.merge(implicitDerivative(implicitIdent));
                return stepHolder;
            }
            // MoveVarFromDen rewrites cExprTxt, so 3/x^2^ becomes 3x^-2^ and the branches below
            // normally find var only in the numerator.
            if (this.cExprTxt.denominator.hasVariable(var))
            {
                stepHolder.merge(MoveVarFromDen(var));
            }
            // Power rule: var appears as a base and nowhere inside an exponent.
            if (!this.cExprTxt.hasVarInExp(var))
            {
                if (this.cExprTxt.numerator.hasVariable(var))
                {
                    power = this.cExprTxt.numerator.getPower(var, 1);
                    // For exponent n other than 1 the step shows the new exponent n-1 inside a
                    // prefix of coefficient*n*var^ and a suffix of ^ plus the other variables; for
                    // 4x^3^ the prefix reads 4*3*x^ and the exponent step is 3-1.
                    if (power.isNotOne)
                    {
                        // A coefficient of 1 is left out of the prefix, with or without variables
                        // before var.
                        if (this.cExprTxt.numerator.valu.isOne)
                        {
                            if (this.cExprTxt.numerator.getPrecedingVars(var) == "")
                            {
                                stepHolder.startPoly = string.Concat(stepHolder.startPoly, power.str, "*", var, "^");
                            }
                            else
                            {
                                stepHolder.startPoly = string.Concat(new string[] { stepHolder.startPoly, this.cExprTxt.numerator.getPrecedingVars(var), "*", power.str, "*", var, "^" });
                            }
                        }
                        else
                        {
                            stepHolder.startPoly = string.Concat(new string[] { stepHolder.startPoly, this.cExprTxt.numerator.valu.str, this.cExprTxt.numerator.getPrecedingVars(var), "*", power.str, "*", var, "^" });
                        }
                        // The power text may carry a leading plus; removing "*+" keeps the prefix
                        // in the form 4*3*x^.
                        stepHolder.startPoly = stepHolder.startPoly.Replace("*+", "*");
                        // The suffix closes the exponent and appends the variables that follow var
                        // in the term.
                        stepHolder.endPoly = string.Concat("^", this.cExprTxt.numerator.getRemainingVars(var));
                        if (this.cExprTxt.IsFraction)
                        {
                            stepHolder.endPoly = string.Concat(stepHolder.endPoly, "/", this.cExprTxt.denominator.str);
                        }
                        stepTxt = string.Concat(power.str, "-1");
                        explain = string.Concat(new string[] { "To find the derivative of #", this.cExprTxt.str, "#, multiply the base (#", var, "#) by the exponent (#", power.str, "#), then subtract #1# from the exponent." });
                        // The exponent expression n-1 is shown, then simplified on its own; the
                        // prefix and suffix make each of its steps display the whole term.
                        stepHolder.add(stepTxt, explain);
                        StepHolder exponentSteps = (new Core.PolyOper(stepTxt, this.probInfo)).simplify(false);
                        stepHolder.merge(exponentSteps, string.Concat("Simplify #", stepTxt, "#."));
                    }
                    else
                    {
                        stepTxt = string.Concat(this.cExprTxt.numerator.valu.str, this.cExprTxt.numerator.getPrecedingVars(var), this.cExprTxt.numerator.getRemainingVars(var));
                        // For a fraction the denominator is kept as a suffix of this step.
                        if (this.cExprTxt.IsFraction)
                        {
                            stepHolder.endPoly = string.Concat(stepHolder.endPoly, "/", this.cExprTxt.denominator.str);
                        }
                        explain = string.Concat(new string[] { "To find the derivative of #", this.cExprTxt.str, "#, multiply the base (#", var, "#) by the exponent (#", power.str, "#), then subtract #1# from the exponent (#1-1=0#).  Since the exponent is now #0#, #", var, "# is eliminated from the term." });
                        stepHolder.add(stepTxt, explain);
                    }
                    // Clears noNegExp on probInfo before simplifying, so the simplify of this
                    // class keeps negative exponents such as x^-3^ that the rule produced; the
                    // flag stays cleared afterwards.
                    this.probInfo.noNegExp = false;
                    StepHolder simplified = (new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false);
                    // The affixes are cleared before merging because the last step already holds
                    // the whole term.
                    stepHolder.startPoly = "";
                    stepHolder.endPoly = "";
                    stepHolder.merge(simplified, string.Concat("Simplify #", stepHolder.last, "#."));
                }
                else if (!this.cExprTxt.denominator.hasVariable(var))
                {
                    // var appears nowhere: the term is a constant and its derivative is 0.
                    stepHolder.add("+0", string.Concat(string.Concat("Since #", this.cExprTxt.str, "# does not contain #"), var, string.Concat("#, the derivative of #", this.cExprTxt.str, "# is #0#.")));
                }
                else
                {
                    // var is still in the denominator. With exponent 1 the result is written
                    // directly as -1*numerator over the denominator with var squared.
                    power = this.cExprTxt.denominator.getPower(var, 1);
                    if (!power.isNotOne)
                    {
                        stepTxt = string.Concat(new string[] { "-1*", this.cExprTxt.numerator.replaceFrontPlus(), "/", this.cExprTxt.denominator.valu.replaceFrontPlus(), this.cExprTxt.denominator.getPrecedingVars(var), var, "^+2^", this.cExprTxt.numerator.getRemainingVars(var) });
                        explain = string.Concat(new string[] { "To find the derivative of #", this.cExprTxt.str, "#, multiply the base (#", var, "#) by the exponent (#-1#), then subtract #1# from the exponent (#-1-1=-2#).  Since the exponent is negative, the variable remains in the denominator." });
                        stepHolder.add(stepTxt, explain);
                    }
                    else
                    {
                        // Exponent n above 1: the prefix holds -n*numerator/var^ and the step
                        // shows n+1, so c/x^n^ becomes -n*c/x^(n+1)^.
                        if (this.cExprTxt.denominator.valu.isOne)
                        {
                            stepHolder.startPoly = string.Concat(new string[] { stepHolder.startPoly, "-", power.removeFrontOper(), "*", this.cExprTxt.numerator.str, "/", this.cExprTxt.denominator.getPrecedingVars(var), var, "^" });
                        }
                        else
                        {
                            stepHolder.startPoly = string.Concat(new object[] { stepHolder.startPoly, "-", power.removeFrontOper(), "*", this.cExprTxt.numerator.str, "/", this.cExprTxt.denominator.valu.replaceFrontPlus(), this.cExprTxt.denominator.getPrecedingVars(var), var, "^" });
                        }
                        stepHolder.endPoly = string.Concat("^", this.cExprTxt.numerator.getRemainingVars(var));
                        stepTxt = string.Concat(power.str, "+1");
                        explain = string.Concat(new string[] { "To find the derivative of #", this.cExprTxt.str, "#, multiply the base (#", var, "#) by the exponent (#-", power.replaceFrontPlus(), "#), then subtract #1# from the exponent.  Since the exponent is negative, the variable remains in the denominator." });
                        stepHolder.add(stepTxt, explain);
                        StepHolder exponentSteps = (new Core.PolyOper(stepTxt, this.probInfo)).simplify(false);
                        exponentSteps.CreateMoreSteps("Simplify.");
                        stepHolder.merge(exponentSteps);
                    }
                    // The full result is simplified, the affixes cleared, and all steps grouped
                    // under the rule's explanation.
                    StepHolder simplified = (new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false);
                    stepHolder.startPoly = "";
                    stepHolder.endPoly = "";
                    stepHolder.merge(simplified);
                    stepHolder.CreateMoreSteps(explain);
                }
            }
            else if (this.cExprTxt.numerator.hasVariable(var) && this.cExprTxt.denominator.hasVariable(var))
            {
                // var in both parts of the fraction: quotient rule on the whole text.
                stepHolder.merge(quotientRule(new CompoundExprStr(this.cExprTxt.str), var, implicitIdent, usedName));
            }
            else if (this.cExprTxt.numerator.hasVariableNotInExp(var) && (this.cExprTxt.numerator.valu.hasVarInExp(var) || this.cExprTxt.numerator.constant.hasVarInExp(var)))
            {
                // var as a base and also inside the exponent of the coefficient or constant, as in
                // x*2^x^: product rule on the numerator.
                stepHolder.merge(productRule(new CompoundFactorStr(this.cExprTxt.numerator.str), var, implicitIdent, usedName));
            }
            else if (this.cExprTxt.numerator.valuWithVars.power().hasVariable(var))
            {
                // Exponential with a numeric base, as in 2^(3x)^: the inner exponent is
                // differentiated, the right side of its last step is taken, and unless it is 1 it
                // multiplies term*log_e(base).
                stepTxt = (new EquationStr((new Core.PolyOper(this.cExprTxt.numerator.valuWithVars.power().insideParen.str, this.probInfo)).derivative(var, implicitIdent, usedName).last)).RightSide.replaceFrontPlus();
                result = this.cExprTxt.str + "*@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" + this.cExprTxt.numerator.valuWithVars.numOnly() + ")&";
                if (stepTxt != "1")
                {
                    result = string.Concat(result, "*(", stepTxt, ")");
                }
                stepHolder.add(result, string.Concat(new string[] { "The derivative of #", this.cExprTxt.str, "# is #", result, "#." }));
            }
            else if (this.cExprTxt.numerator.constant.str == "e^+" + var + "^")
            {
                // e raised to var is its own derivative.
                result = this.cExprTxt.str;
                stepHolder.add(result, "The derivative of #e^x^# is #e^x^#.  This is true because #d/dx# #a^x^=a^x^ln(a)#. In this case, the base is #e# and #ln(e)=1#, so the derivative is #e^x^#.");
            }
            else if (this.cExprTxt.numerator.hasVariableNotInExp(var))
            {
                // var is a base and also sits inside an exponent, as in x^x^: logarithmic
                // differentiation. The term is set equal to y, the natural log of both sides is
                // differentiated implicitly with respect to var, and y is replaced by the term in
                // the right side of the result.
                stepHolder.add("y=" + this.cExprTxt.str, string.Concat("Set up an equation and use implicit differentiation to find the derivative of #", this.cExprTxt.str, "#."));
                string logEquation = "+@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "y&=+@log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE + "(" + this.cExprTxt.str + ")&";
                stepHolder.add(logEquation, string.Concat("Set up an equation and use implicit differentiation to find the derivative of #", this.cExprTxt.str, "#."));
                stepHolder.merge((new EquationOper(logEquation, this.probInfo, "y", false, false, false, false, false, false)).ImplicitDiff(string.Concat("dy/d", var)));
                // The right side of the implicit result still contains y; Substitute replaces each
                // y with the original term text.
                logEquation = (new MultiIneqStr(stepHolder.last)).RightSide.str;
                CompoundPolyStr polyStr = new CompoundPolyStr(logEquation);
                logEquation = polyStr.Substitute("y", this.cExprTxt.str, false);
                stepHolder.add(logEquation, "Replace #y=" + this.cExprTxt.str + "# in the solution to find the final result.");
            }
            else
            {
                StepHolder exponentDerivative = new StepHolder();
                if (this.cExprTxt.numerator.valu.hasVarInExp(var))
                {
                    exponentDerivative = (new Core.PolyOper(this.cExprTxt.numerator.valu.power().str, this.probInfo)).derivative(var, implicitIdent, usedName);
                }
                else
                {
                    string vars = this.cExprTxt.numerator.vars;
                    // The loop keeps the derivative of the last variable base whose exponent
                    // contains var.
                    for (int i = 0; i < vars.Length; i++)
                    {
                        string variable = Convert.ToString(vars[i]);
                        if (this.cExprTxt.numerator.hasVariableNotInExp(variable) && this.cExprTxt.numerator.getPower(variable, 1).hasVariable(var))
                        {
                            exponentDerivative = (new Core.PolyOper(this.cExprTxt.numerator.getPower(variable, 1).str, this.probInfo)).derivative(var, implicitIdent, usedName);
                        }
                    }
                }
                // Nothing is added when no exponent derivative was found.
                if (exponentDerivative.last != "")
                {
                    string innerDerivative = null;
                    if (!(new EquationStr(exponentDerivative.last)).hasEqual)
                    {
                        innerDerivative = exponentDerivative.last;
                    }
                    else
                    {
                        innerDerivative = (new EquationStr(exponentDerivative.last)).RightSide.str;
                    }
                    if ((new PolyStr(innerDerivative)).numberOfTerms <= 1)
                    {
                        result = string.Concat(this.cExprTxt.str, "*", innerDerivative);
                    }
                    else
                    {
                        result = string.Concat(this.cExprTxt.str, "*(", innerDerivative, ")");
                    }
                    stepHolder.merge(exponentDerivative);
                    stepHolder.add(result, string.Concat("Using the chain rule, the derivative of #", this.cExprTxt.str, "# is #", result, "#."));
                    stepHolder.merge((new Core.PolyOper(result, this.probInfo)).simplify(false));
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Rewrites var^n^ in the denominator as var^-n^ in the numerator and makes that the new
        /// cExprTxt. 3/(2x^2^) becomes 3x^-2^/2: the exponent -(2) is simplified inside var^...^,
        /// the numerator gains the factor, and the denominator keeps what else it held or
        /// disappears when nothing is left.
        /// </summary>
        public StepHolder MoveVarFromDen(string var)
        {
            string remainingDen = "";
            string newNumerator = "";
            StepHolder stepHolder = new StepHolder();
            PowStr power = this.cExprTxt.denominator.getPower(var, 1);
            StepHolder exponentSteps = new StepHolder();
            // First step shows the moved factor alone with its exponent sign flipped.
            stepHolder.add(string.Concat(new string[] { var, "^-", power.replaceFrontPlus(), "^" }), string.Concat(new string[] { "Move the variable #", var, "^", power.replaceFrontPlus(), "^# to the numerator by changing its exponent sign. For example, #1/x^n^=x^-n^#" }));
            exponentSteps.merge(new Core.PolyOper(string.Concat("-(", power.replaceFrontPlus(), ")"), this.probInfo).simplify(false));
            // The affixes make each exponent simplification step display as var^...^.
            stepHolder.startPoly = string.Concat(var, "^");
            stepHolder.endPoly = "^";
            stepHolder.merge(exponentSteps, string.Concat(new string[] { "simplify exponent #-", power.replaceFrontPlus(), "# to get the exponent of #", var, "# in the numerator." }));
            stepHolder.startPoly = "";
            stepHolder.endPoly = "";
            // A numerator of 1 is replaced rather than multiplied, so 1/x^2^ gives x^-2^ instead
            // of 1x^-2^.
            if (this.cExprTxt.numerator.isOne)
            {
                newNumerator = string.Concat(new string[] { var, "^", exponentSteps.last, "^" });
            }
            else
            {
                newNumerator = string.Concat(new object[] { this.cExprTxt.numerator, var, "^", exponentSteps.last, "^" });
            }
            remainingDen = this.cExprTxt.denominator.getExprExceptVar(var);
            ExprStr exprStr = new ExprStr();
            // An empty remainder, or one of just + or +1, means the denominator held only var and
            // the result is no longer a fraction.
            if (remainingDen == "+" || remainingDen == "+1" || remainingDen == "")
            {
                exprStr = new ExprStr(newNumerator);
            }
            else
            {
                exprStr = new ExprStr(newNumerator + "/" + remainingDen);
            }
            stepHolder.add(exprStr.str, string.Concat("Move the variable #", var, "# to the numerator to find the derivative."));
            this.cExprTxt = exprStr;
            return stepHolder;
        }
        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }
        /// <summary>
        /// Takes the limit of the term as var approaches lim by evaluating numerator and
        /// denominator separately with evaluateLimitTerm, then reading the form that results:
        /// infinity over infinity is marked indeterminate, infinity over a finite value becomes
        /// signed infinity, and a finite value over infinity becomes 0.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder stepHolder = new StepHolder();
            string limitValue = "";
            string explain = "";
            string original = null;
            original = this.cExprTxt.str;
            if (this.cExprTxt.IsFraction)
            {
                // While the numerator is evaluated the denominator is the suffix, and while the
                // denominator is evaluated the new numerator is the prefix, so each step displays
                // the whole fraction.
                stepHolder.endPoly = string.Concat("/", this.cExprTxt.denominator.str);
                stepHolder.merge(evaluateLimitTerm(this.cExprTxt.numerator, var, lim));
                if (stepHolder.last != "")
                {
                    this.cExprTxt = new ExprStr(stepHolder.last);
                }
                stepHolder.endPoly = "";
                stepHolder.startPoly = string.Concat(this.cExprTxt.numerator.str, "/");
                StepHolder denominatorSteps = evaluateLimitTerm(this.cExprTxt.denominator, var, lim);
                // A negative denominator limit is wrapped in parentheses so the slash is not
                // followed directly by a minus sign.
                if ((new ExprStr(denominatorSteps.last)).isNegative)
                {
                    stepHolder.startPoly = string.Concat(stepHolder.startPoly, "(");
                    stepHolder.endPoly = string.Concat(")", stepHolder.endPoly);
                }
                stepHolder.merge(denominatorSteps);
            }
            else
            {
                stepHolder.merge(evaluateLimitTerm(this.cExprTxt.numerator, var, lim));
            }
            if (stepHolder.last != "")
            {
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            if (this.cExprTxt.numerator.hasInfinity)
            {
                // INFINITY over INFINITY: limitValue is still empty, so the step carries only the
                // explanation, and indeterminateForm is set on the holder.
                if (this.cExprTxt.denominator.hasInfinity)
                {
                    stepHolder.add(limitValue, "#INFINITY/INFINITY# is an indeterminate form.");
                    stepHolder.indeterminateForm = true;
                }
                else if (this.cExprTxt.IsFraction)
                {
                    // Infinite numerator over a finite denominator: the sign of the expression is
                    // placed before INFINITY.
                    limitValue = this.cExprTxt.oper + "INFINITY";
                    if (!this.cExprTxt.IsFraction)
                    {
                        explain = string.Concat(new string[] { "The limit of #", this.cExprTxt.str, "# as #", var, "# approaches #", lim, "# is #", limitValue, "# the expression approaches #INFINITY#." });
                    }
                    else
                    {
                        explain = "As the numerator approaches #INFINITY#, the expression approaches #INFINITY#.";
                    }
                    stepHolder.add(limitValue, explain);
                }
            }
            else if (this.cExprTxt.denominator.hasInfinity)
            {
                // Finite numerator over an infinite denominator gives 0; the affixes are cleared
                // so the step is the bare value.
                explain = "As the denominator approaches #INFINITY#, the expression approaches #0#.";
                stepHolder.startPoly = "";
                stepHolder.endPoly = "";
                stepHolder.add("+0", explain);
            }
            else if (limitValue != "")
            {
                stepHolder.merge(new Core.PolyOper(limitValue, this.probInfo).simplify(false));
            }
            // All steps are grouped under one line naming the original term, the limit point and
            // the final value.
            stepHolder.CreateMoreSteps(string.Concat(new string[] { "The limit of #", original, "# as #", var, "# approaches #", lim, "# is #", stepHolder.last, "#" }));
            return stepHolder;
        }
        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }
        /// <summary>
        /// Raises the whole term to power by raising each factor of numerator and denominator
        /// separately, then simplifies the expanded text; for 2x over y with power 3, each of 2, x
        /// and y gets the exponent 3.
        /// </summary>
        public StepHolder expandExp(string power)
        {
            StepHolder stepHolder = new StepHolder();
            string expanded = "";
            expanded = expandExp(this.cExprTxt.numerator, power);
            if (this.cExprTxt.IsFraction)
            {
                expanded = string.Concat(expanded, "/", expandExp(this.cExprTxt.denominator, power));
            }
            if (expanded != "")
            {
                // A numerator that expands to nothing would leave text starting with a slash; +1
                // is put in front.
                if (expanded.StartsWith("/"))
                {
                    expanded = string.Concat("+1", expanded);
                }
                stepHolder.add(expanded, string.Concat(new string[] { "Expand the exponent #", power, "# to #", this.cExprTxt.str, "#." }));
                StepHolder simplified = (new Core.PolyOper(expanded, this.probInfo)).simplify(false);
                simplified.CreateMoreSteps(string.Concat("Simplify the exponents of #", expanded, "#."));
                stepHolder.merge(simplified);
            }
            return stepHolder;
        }
        /// <summary>
        /// Builds the text of one monomial raised to power. The coefficient is skipped when it is
        /// 1; each variable base then gets the power, multiplied with any exponent it already has.
        /// An empty result becomes +1.
        /// </summary>
        private string expandExp(MonomialStr term, string power)
        {
            string expanded = "";
            string radical = "";
            if (!term.valu.isOne && term.str != "+1")
            {
                // A negative coefficient keeps its sign inside parentheses, (-2)^3^. With a
                // fractional power p/q it is written as the radical ~;q;((base)^p^)~ instead,
                // which is appended after the variables.
                if (term.isNegative)
                {
                    PowStr powStr = new PowStr(power);
                    if (!powStr.insideParen.hasFraction)
                    {
                        expanded = string.Concat("(", term.valu.numOnly(), ")^");
                        // A coefficient that already has an exponent m gets m*power as its
                        // exponent, since (a^m^)^n^ = a^(m*n)^.
                        if (!term.valu.hasExp())
                        {
                            expanded = string.Concat(expanded, (new ExprStr(power)).addplus(), "^");
                        }
                        else
                        {
                            expanded = string.Concat(expanded, term.valu.power().insideParen.addplus(), "*", power, "^");
                        }
                    }
                    else
                    {
                        CompoundExprStr compoundExprStr = new CompoundExprStr(powStr.insideParen.str);
                        // The radical markup reads ~;index;(radicand)~, with the power's
                        // denominator as index; a numerator of 1 leaves the base unpowered inside.
                        radical = string.Concat("~;", compoundExprStr.denominator.str, ";");
                        if (!compoundExprStr.numerator.isOne())
                        {
                            radical = string.Concat(new string[] { radical, "((", term.valu.str, ")^", compoundExprStr.numerator.str, "^)~" });
                        }
                        else
                        {
                            radical = string.Concat(radical, "(", term.valu.str, ")~");
                        }
                    }
                }
                else
                {
                    expanded = string.Concat(term.valu.numOnly(), "^");
                    if (!term.valu.hasExp())
                    {
                        expanded = string.Concat(expanded, (new ExprStr(power)).addplus(), "^");
                    }
                    else
                    {
                        expanded = string.Concat(expanded, term.valu.power().insideParen.addplus(), "*", power, "^");
                    }
                }
            }
            // Only variables used as bases are raised; a variable appearing only inside an
            // exponent is skipped.
            var variables = term.varList();
            for (int j = 0; j < variables.Count; j++)
            {
                string variable = variables[j];
                if (term.hasVariableNotInExp(variable))
                {
                    if (!term.getPower(variable, 1).isNotOne)
                    {
                        // Exponent 1: x with power 3 becomes x raised to 3.
                        expanded = string.Concat(expanded, variable, "^", (new ExprStr(power)).addplus(), "^");
                    }
                    else if (!term.getPower(variable, 1).isCompound)
                    {
                        // A simple exponent m is multiplied by power: x^2^ with power 3 becomes
                        // x^(2*3)^.
                        expanded = string.Concat(new string[] { expanded, variable, "^(", term.getPower(variable, 1).insideParen.str, "*", power, ")^" });
                    }
                    else
                    {
                        // A compound exponent is written as a product after the new power:
                        // x^(a+b)^ with power 3 becomes x^(3)(a+b)^.
                        expanded = string.Concat(new string[] { expanded, variable, "^(", power, ")(", term.getPower(variable, 1).insideParen.str, ")^" });
                    }
                }
            }
            expanded = string.Concat(expanded, radical);
            if (expanded == "")
            {
                expanded = "+1";
            }
            return expanded;
        }
        /// <summary>
        /// Applies a power to the whole term. A purely numeric fraction raised above the fourth
        /// power is first turned into a decimal; otherwise, for a power without variables,
        /// numerator and denominator are expanded with expandExp and simplified. Without forceIt,
        /// an expansion under a compound power that simplified to nothing and is still compound or
        /// a fraction is discarded and cExprTxt restored.
        /// </summary>
        public StepHolder expandExpToExpr(PowStr pow, bool forceIt)
        {
            StepHolder stepHolder = new StepHolder();
            string decimalStr = "";
            string original = this.cExprTxt.str;
            // && short-circuits, so float.Parse runs only after checkNumeric passes and the term
            // is a variable-free fraction.
            if (pow.checkNumeric() && this.cExprTxt.IsFraction && !this.cExprTxt.hasVariable() && float.Parse(pow.insideParen.str) > 4f)
            {
                decimalStr = this.cExprTxt.toDecimalStr();
            }
            if (this.cExprTxt.str != decimalStr && decimalStr != "")
            {
                // The decimal step is shown inside (...)^power^ so the exponent stays visible,
                // then the result is simplified.
                stepHolder.startPoly = "(";
                stepHolder.endPoly = string.Concat(")^", pow.str, "^");
                stepHolder.add(decimalStr, string.Concat(new string[] { "Divide #", this.cExprTxt.numerator.str, "# by #", this.cExprTxt.denominator.str, "# to get #", decimalStr, "#." }));
                stepHolder.startPoly = "";
                stepHolder.endPoly = "";
                stepHolder.merge((new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false));
            }
            else if (!pow.hasVariable())
            {
                if (this.cExprTxt.IsFraction)
                {
                    // While the numerator expands, the denominator with its own power is the
                    // suffix; afterwards the expanded numerator becomes the prefix for the
                    // denominator's step.
                    stepHolder.endPoly = string.Concat(new string[] { "/(", this.cExprTxt.denominator.str, ")^", pow.str, "^" });
                }
                stepHolder.add(expandExp(this.cExprTxt.numerator, pow.str), string.Concat("Expand the exponent (#", pow.insideParen.str, "#) to the expression."));
                CompoundExprStr compoundExprStr = new CompoundExprStr(stepHolder.last);
                if (compoundExprStr.IsFraction)
                {
                    stepHolder.startPoly = string.Concat(compoundExprStr.numerator.str, "/");
                    stepHolder.endPoly = "";
                    stepHolder.add(expandExp(this.cExprTxt.denominator, pow.str), string.Concat("Expand the exponent (#", pow.insideParen.str, "#) to the expression."));
                }
                if (stepHolder.last != "")
                {
                    stepHolder.startPoly = "";
                    // The expanded text becomes cExprTxt, and its numerator and then denominator
                    // are simplified, each wrapped so the steps show the whole fraction.
                    this.cExprTxt = new ExprStr(stepHolder.last);
                    StepHolder simplified = new StepHolder();
                    if (this.cExprTxt.IsFraction)
                    {
                        simplified.startPoly = string.Concat(simplified.startPoly, "+(");
                        simplified.endPoly = string.Concat(simplified.endPoly, ")/", this.cExprTxt.denominator.str);
                    }
                    simplified.merge((new Core.PolyOper(this.cExprTxt.numerator.str, this.probInfo)).simplify(false));
                    if (simplified.last != "")
                    {
                        this.cExprTxt = new ExprStr(simplified.last);
                    }
                    if (this.cExprTxt.IsFraction)
                    {
                        simplified.startPoly = string.Concat(this.cExprTxt.numerator.str, "/(");
                        simplified.endPoly = ")";
                        simplified.merge((new Core.PolyOper(this.cExprTxt.denominator.str, this.probInfo)).simplify(false));
                    }
                    // Undo: without forceIt, a compound power whose expansion simplified to
                    // nothing is dropped while the term is compound or a fraction, restoring the
                    // original text and returning no steps.
                    if (!forceIt && pow.isCompound && simplified.last == "")
                    {
                        if (this.cExprTxt.IsCompound || this.cExprTxt.IsFraction)
                        {
                            stepHolder = new StepHolder();
                            this.cExprTxt = new ExprStr(original);
                            return stepHolder;
                        }
                    }
                    if (simplified.last != "")
                    {
                        this.cExprTxt = new ExprStr(simplified.last);
                        stepHolder.merge(simplified);
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Writes variable raised to a fractional power as a radical whose index is the power's
        /// denominator: x with 2/3 gives ~;3;(x^2^)~. For other powers it returns variable^pow^
        /// when returnOreginalIfNotRadical is set, otherwise an empty string.
        /// </summary>
        public string makeRadical(string variable, PowStr pow, bool returnOreginalIfNotRadical)
        {
            string radical = "";
            if (returnOreginalIfNotRadical)
            {
                radical = string.Concat(new object[] { variable, "^", pow, "^" });
            }
            if (pow.insideParen.hasFraction)
            {
                ExprStr exprStr = new ExprStr(pow.insideParen.str);
                string numerator = exprStr.numerator.str;
                string index = exprStr.denominator.str;
                radical = string.Concat(new string[] { "~;", index, ";(", variable, "^", numerator, "^)~" });
            }
            return radical;
        }
        /// <summary>
        /// Rewrites each fractional power in the term, on the coefficient or on a variable, as a
        /// radical and joins the pieces back into (numerator)/(denominator). A step is added, and
        /// cExprTxt replaced, only when the rebuilt text contains a radical.
        /// </summary>
        public StepHolder convertToRadical()
        {
            StepHolder stepHolder = new StepHolder();
            this.cExprTxt = new ExprStr(stepHolder.lastOrOriginal(this.cExprTxt.str));
            string numeratorTxt = "";
            string denominatorTxt = "";
            string result = "";
            string baseTxt = "";
            PowStr basePower = new PowStr();
            // No variables in the numerator: only the coefficient can carry a fractional power.
            if (this.cExprTxt.numerator.variableCount <= 0)
            {
                if (!this.cExprTxt.numerator.valu.power().insideParen.hasFraction)
                {
                    numeratorTxt = this.cExprTxt.numerator.str;
                }
                else
                {
                    baseTxt = this.cExprTxt.numerator.valu.numOnly();
                    basePower = this.cExprTxt.numerator.valu.power();
                    numeratorTxt = makeRadical(baseTxt, basePower, true);
                }
            }
            else
            {
                // Each variable is converted in turn and the pieces joined with *; plain powers
                // come back unchanged because makeRadical is asked to return the original.
                foreach (string variable in this.cExprTxt.numerator.varList())
                {
                    numeratorTxt = string.Concat(numeratorTxt, makeRadical(variable, this.cExprTxt.numerator.getPower(variable), true), "*");
                }
                numeratorTxt = numeratorTxt.TrimEnd("*".ToCharArray());
                // A coefficient of 1 or -1 is dropped and only the expression's operator kept in
                // front.
                if (!this.cExprTxt.numerator.valu.isOne && !this.cExprTxt.numerator.valu.isNegOne)
                {
                    if (!this.cExprTxt.numerator.valu.power().insideParen.hasFraction)
                    {
                        numeratorTxt = string.Concat(this.cExprTxt.numerator.valu.str, numeratorTxt);
                    }
                    else
                    {
                        baseTxt = this.cExprTxt.numerator.valu.numOnly();
                        basePower = this.cExprTxt.numerator.valu.power();
                        numeratorTxt = string.Concat(makeRadical(baseTxt, basePower, true), numeratorTxt);
                    }
                }
                else
                {
                    numeratorTxt = string.Concat(this.cExprTxt.oper, numeratorTxt);
                }
            }
            if (this.cExprTxt.denominator.variableCount <= 0)
            {
                // No denominator text: the result is the numerator alone, without parentheses.
                if (this.cExprTxt.denominator.str == "")
                {
                    result = numeratorTxt;
                }
                else
                {
                    if (!this.cExprTxt.denominator.valu.power().insideParen.hasFraction)
                    {
                        denominatorTxt = this.cExprTxt.denominator.valu.str;
                    }
                    else
                    {
                        baseTxt = this.cExprTxt.denominator.valu.numOnly();
                        basePower = this.cExprTxt.denominator.valu.power();
                        denominatorTxt = makeRadical(baseTxt, basePower, true);
                    }
                    // A numeric denominator, radical or not, is parenthesised together with the
                    // numerator.
                    result = string.Concat(new string[] { "(", numeratorTxt, ")/(", denominatorTxt, ")" });
                }
            }
            else if (!this.cExprTxt.IsFraction)
            {
                // A denominator with variables on text that is not a fraction: only the numerator
                // is used.
                result = numeratorTxt;
            }
            else
            {
                // Denominator variables are converted the same way, followed by the coefficient
                // unless it is 1.
                foreach (string variable in this.cExprTxt.denominator.varList())
                {
                    denominatorTxt = string.Concat(denominatorTxt, makeRadical(variable, this.cExprTxt.denominator.getPower(variable), true), "*");
                }
                denominatorTxt = denominatorTxt.TrimEnd("*".ToCharArray());
                if (this.cExprTxt.denominator.valu.str.TrimStart("+".ToCharArray()) != "1")
                {
                    if (!this.cExprTxt.denominator.valu.power().insideParen.hasFraction)
                    {
                        denominatorTxt = string.Concat(this.cExprTxt.denominator.valu.str, denominatorTxt);
                    }
                    else
                    {
                        baseTxt = this.cExprTxt.denominator.valu.numOnly();
                        basePower = this.cExprTxt.denominator.valu.power();
                        denominatorTxt = string.Concat(makeRadical(baseTxt, basePower, true), denominatorTxt);
                    }
                }
                result = string.Concat(new string[] { "(", numeratorTxt, ")/(", denominatorTxt, ")" });
            }
            // The explanation's a, x and n come from the last coefficient converted; when only
            // variables were converted, baseTxt is empty and basePower is a default PowStr.
            if ((new ExprStr(result)).hasRadical)
            {
                stepHolder.add(result, string.Concat(new string[] { "Use the rule to convert #", this.cExprTxt.str, "# to a radical, where #a=", baseTxt, "# , #x=", (new ExprStr(basePower.insideParen.str)).numerator.str, "# , and #n=", (new ExprStr(basePower.insideParen.str)).denominator.str, "#." }));
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// When the numerator and denominator coefficients share a numeric base other than 1, at
        /// least one has a numeric exponent and neither exponent contains a variable, the exponents
        /// are subtracted. 2^5^x over 2^3^ builds the step 5-3 inside 2^...^ followed by the
        /// variables, which simplifies to 2^2^x. Returns null when the conditions do not hold.
        /// </summary>
        public StepHolder reduceNumbersVarInExp()
        {
            StepHolder stepHolder = null;
            if (this.cExprTxt.IsFraction && General.Numeric.Equals(double.Parse(this.cExprTxt.numerator.valu.numOnly()), double.Parse(this.cExprTxt.denominator.valu.numOnly())) && (this.cExprTxt.numerator.valu.hasExp() || this.cExprTxt.denominator.valu.hasExp()) && !this.cExprTxt.numerator.valu.hasVarInExp() && !this.cExprTxt.denominator.valu.hasVarInExp() && this.cExprTxt.numerator.valu.numOnly() != "1")
            {
                stepHolder = new StepHolder()
                {
                    startPoly = string.Concat(this.cExprTxt.oper, this.cExprTxt.numerator.valu.numOnly(), "^")
                };
                string numeratorPower = this.cExprTxt.numerator.valu.power().str;
                string denominatorPower = this.cExprTxt.denominator.valu.power().replaceFrontPlus();
                // A base without a written exponent counts as power 1, so 2 over 2^3^ gives the
                // step 1-3.
                if (numeratorPower == "")
                {
                    numeratorPower = "+1";
                }
                if (denominatorPower == "")
                {
                    denominatorPower = "+1";
                }
                string difference = "";
                // A negative denominator exponent is parenthesised so the whole of it is
                // subtracted: 5-(-2).
                if (!this.cExprTxt.denominator.valu.power().insideParen.getExpr(0).isNegative)
                {
                    difference = string.Concat(numeratorPower, "-", denominatorPower);
                }
                else
                {
                    difference = string.Concat(new string[] { numeratorPower, "-(", denominatorPower, ")" });
                }
                // The suffix closes the exponent and appends the variables of both parts, so the
                // step displays as base^(difference)^vars/vars.
                stepHolder.endPoly = string.Concat("^", this.cExprTxt.numerator.vars);
                if (this.cExprTxt.denominator.vars != "")
                {
                    stepHolder.endPoly = string.Concat(stepHolder.endPoly, "/", this.cExprTxt.denominator.vars);
                }
                stepHolder.add(difference, string.Concat(new string[] { "To divide #", this.cExprTxt.numerator.valu.str, "# by #", this.cExprTxt.denominator.valu.str, "#, subtract the denominator exponent from the numerator exponent." }));
                StepHolder simplified = (new Core.PolyOper(difference, this.probInfo)).simplify(false);
                stepHolder.merge(simplified);
                // The simplified difference becomes cExprTxt through the holder's last step.
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// Divides the numerator coefficient by the denominator's as doubles and keeps each part's
        /// variables, so 1.5x over 0.5 gives 3x. A zero denominator coefficient gives an infinite
        /// or NaN double rather than an exception. cExprTxt is not updated here; simplify reads the
        /// result back from the last step.
        /// </summary>
        public StepHolder divideDecimalReduce()
        {
            StepHolder stepHolder = new StepHolder();
            string result = "";
            double quotient = 0;
            double numeratorValue = 0;
            double denominatorValue = 0;
            string explain = null;
            numeratorValue = this.cExprTxt.numerator.valu.ToDouble();
            denominatorValue = this.cExprTxt.denominator.valu.ToDouble();
            quotient = numeratorValue / denominatorValue;
            // A zero quotient on a term with variables adds no step.
            if (quotient == 0 && this.cExprTxt.hasVariable())
            {
                return stepHolder;
            }
            explain = string.Concat(new object[] { "Divide #", numeratorValue, "# by #", denominatorValue, "# to get #", quotient, "# (to #", General.Variables.GRoundVar, "# decimal places)." });
            string term = "";
            // Quotient 1 with variables shows just the variables; -1 with variables shows -1
            // before them; any other quotient is written in front of the variables.
            if (quotient == 1 && this.cExprTxt.numerator.vars != "")
            {
                term = this.cExprTxt.numerator.vars;
            }
            else if (quotient != -1 || !(this.cExprTxt.numerator.vars != ""))
            {
                term = string.Concat(quotient, this.cExprTxt.numerator.vars);
            }
            else
            {
                term = string.Concat("-1", this.cExprTxt.numerator.vars);
            }
            result = (new MonomialStr(term)).addplus();
            // Denominator variables stay below the bar, so 3xy over 1.5y gives 2x/y.
            if (this.cExprTxt.denominator.vars != "")
            {
                result = string.Concat(result, "/", this.cExprTxt.denominator.vars);
            }
            stepHolder.add(result, explain);
            return stepHolder;
        }
        /// <summary>
        /// Used when both coefficients have equivalent exponents. With equal bases the powers
        /// cancel and only variables remain, so 3^2^x over 3^2^y gives x/y and nothing left gives
        /// 1. With different bases the two combine under the shared exponent, so 2^3^x over 5^3^
        /// gives (2/5)^3^*x.
        /// </summary>
        public StepHolder reduceValueExponentsEqual()
        {
            string result = "";
            StepHolder stepHolder = new StepHolder();
            if (this.cExprTxt.numerator.valu.numOnly() == this.cExprTxt.denominator.valu.numOnly())
            {
                result = this.cExprTxt.numerator.vars;
                if (this.cExprTxt.denominator.hasVariable())
                {
                    result = string.Concat(result, "/", this.cExprTxt.denominator.vars);
                }
                if (result == "")
                {
                    result = "1";
                }
                // A numerator with no variables leaves text starting with a slash; a 1 goes in
                // front, so 3^2^ over 3^2^y becomes 1/y.
                if (result.StartsWith("/"))
                {
                    result = string.Concat("1", result);
                }
                if (result == "1/")
                {
                    result = "1";
                }
                stepHolder.add(string.Concat(this.cExprTxt.oper, result), string.Concat(new string[] { "Reduce the expression by removing a factor of #", this.cExprTxt.numerator.str, "# from the numerator and denominator." }));
            }
            else
            {
                string numeratorBase = this.cExprTxt.numerator.valu.numOnly();
                string denominatorBase = this.cExprTxt.denominator.valu.numOnly();
                // The remainder is built from the variable parts of both numerator and
                // denominator, which include their constants. An empty denominator part leaves a
                // trailing "/", which is trimmed; an empty numerator part gets a 1.
                string remainder = string.Concat(this.cExprTxt.numerator.vars, "/", this.cExprTxt.denominator.vars);
                remainder = remainder.TrimEnd("/".ToCharArray());
                if (remainder.StartsWith("/"))
                {
                    remainder = string.Concat("1", remainder);
                }
                // The combined base is written as (a/b) raised to the denominator's exponent,
                // which is equivalent to the numerator's here.
                result = string.Concat(new string[] { this.cExprTxt.oper, "(", numeratorBase, "/", denominatorBase, ")^", this.cExprTxt.denominator.valu.power().insideParen.str, "^" });
                if (remainder != "")
                {
                    result = string.Concat(result, "*", remainder);
                }
                stepHolder.add(result, string.Concat(new string[] { "Since the #", numeratorBase, "# and #", denominatorBase, "# have the same exponent, they can be combined." }));
            }
            return stepHolder;
        }
        /// <summary>
        /// Subtracts the denominator coefficient's exponent from the numerator's and keeps the
        /// power on the side where it is positive: 2^5^ over 2^3^ gives 2^(2)^, and 2^3^ over 2^5^
        /// gives 1/2^(2)^. A zero difference adds no step. The base written is the numerator's in
        /// the first case and the denominator's in the second.
        /// </summary>
        public StepHolder reduceValueExponents()
        {
            StepHolder stepHolder = new StepHolder();
            string result = "";
            stepHolder.startPoly = "";
            stepHolder.endPoly = "";
            // The difference is the last step of simplifying numerator power minus denominator
            // power.
            string difference = (new Core.PolyOper(string.Concat(this.cExprTxt.numerator.valu.power().str, "-", this.cExprTxt.denominator.valu.power().str), this.probInfo)).simplify(false).last;
            if (!(new ExprStr(difference)).isZero())
            {
                string prefix = "";
                string reduced = null;
                if (!(new ExprStr(difference)).isNegative)
                {
                    prefix = difference;
                    reduced = string.Concat(new string[] { this.cExprTxt.oper, this.cExprTxt.numerator.valu.numOnly(), "^(", prefix, ")^", this.cExprTxt.numerator.vars });
                    if (this.cExprTxt.denominator.vars != "")
                    {
                        reduced = string.Concat(reduced, "/", this.cExprTxt.denominator.vars);
                    }
                }
                else
                {
                    // Negative difference: the power moves below the bar with its sign flipped by
                    // simplifying -(difference), and a numerator without variables becomes 1.
                    prefix = string.Concat(this.cExprTxt.oper, this.cExprTxt.numerator.vars == "" ? "1" : this.cExprTxt.numerator.vars);
                    StepHolder negated = (new Core.PolyOper(string.Concat("-(", difference, ")"), this.probInfo)).simplify(false);
                    reduced = string.Concat(new string[] { prefix, "/", this.cExprTxt.denominator.valu.numOnly(), "^(", negated.last, ")^", this.cExprTxt.denominator.vars });
                }
                result = string.Concat(result, reduced);
                stepHolder.add(result, string.Concat(new string[] { "Use the laws of exponents to a pull a factor of #", this.cExprTxt.numerator.valu.numOnly(), "^", difference, "^# from the expression." }));
                // A * after the first character means a product, which is simplified term by term;
                // a leading * is not counted.
                if (result.IndexOf("*") > 0)
                {
                    stepHolder.merge((new Core.SimplePolyOper(result, this.probInfo)).simplifyEachTerm());
                }
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// Cancels what numerator and denominator share and records the crossing out as steps.
        /// Decimal coefficients go to divideDecimalReduce, a zero numerator gives 0, and two
        /// powered coefficients go to the exponent reductions. Otherwise the GCF of the two parts
        /// drives a numeric division and a per-variable subtraction of exponents, after which
        /// cExprTxt holds the reduced text.
        /// </summary>
        public StepHolder reduce()
        {
            StepHolder stepHolder = new StepHolder();
            string reduced = "";
            string numeratorVars = "";
            string denominatorVars = "";
            ExprStr divided = null;
            string removedFactor = "";
            if (this.cExprTxt.IsFraction)
            {
                // Decimal path: no powers on either coefficient, the term does not follow a
                // multiplication, and either a decimal coefficient or _makeDecimal. && binds
                // tighter than ||, so a decimal numerator counts only when the denominator
                // coefficient is not 1.
                if (!this.cExprTxt.numerator.valu.hasExp() && !this.cExprTxt.denominator.valu.hasExp() && this.cExprTxt.oper != "*" && (this.cExprTxt.numerator.valu.isDecimal() && !this.cExprTxt.denominator.valu.isOne || this.cExprTxt.denominator.valu.isDecimal() || this._makeDecimal))
                {
                    stepHolder.merge(divideDecimalReduce());
                }
                else if (this.cExprTxt.numerator.isZero)
                {
                    // A zero numerator makes the whole fraction 0, and cExprTxt is replaced at
                    // once.
                    reduced = "+0";
                    stepHolder.add(reduced, "#0# divided by any number or variable is #0#.");
                    this.cExprTxt = new ExprStr(reduced);
                }
                else if (this.cExprTxt.numerator.valu.hasExp() && this.cExprTxt.denominator.valu.hasExp())
                {
                    // Equivalent exponents cancel or combine bases; differing exponents are
                    // subtracted.
                    if (this.cExprTxt.numerator.valu.power().insideParen.get_isEquivalentTo(this.cExprTxt.denominator.valu.power().insideParen))
                    {
                        stepHolder.merge(reduceValueExponentsEqual());
                    }
                    else
                    {
                        stepHolder.merge(reduceValueExponents());
                    }
                }
                else
                {
                    // The two parts are joined as terms of one polynomial so getGCF returns the
                    // factor they share; an empty GCF means nothing can be cancelled and no step
                    // is added.
                    string gcfTxt = (new Core.SimplePolyOper(string.Concat(this.cExprTxt.numerator.str, this.cExprTxt.denominator.addplus()), this.probInfo)).getGCF(false).last;
                    ExprStr gcf = new ExprStr(gcfTxt);
                    if (gcf.replaceFrontPlus() != "")
                    {
                        // Each numerator variable that is also a base in the denominator has its
                        // exponents compared, and removedFactor collects what is cancelled.
                        foreach (string variable in this.cExprTxt.numerator.fullVarList())
                        {
                            if (this.cExprTxt.denominator.hasVariableNotInExp(variable))
                            {
                                PowStr numeratorPower = this.cExprTxt.numerator.getPower(variable, 1);
                                PowStr denominatorPower = this.cExprTxt.denominator.getPower(variable, 1);
                                if (!numeratorPower.insideParen.IsCompound && !denominatorPower.insideParen.IsCompound && !denominatorPower.insideParen.hasFraction && !numeratorPower.insideParen.hasFraction && !numeratorPower.insideParen.hasVariable() && !denominatorPower.insideParen.hasVariable())
                                {
                                    // With plain numeric exponents the larger side keeps the
                                    // difference: x^5^ over x^2^ leaves x^+3^ above and removes
                                    // x^+2^; x^2^ over x^5^ leaves x^+3^ below; equal exponents
                                    // remove the variable from both sides.
                                    double numeratorExp = numeratorPower.insideParen.getExpr(0).numerator.valu.ToDouble();
                                    double denominatorExp = denominatorPower.insideParen.getExpr(0).numerator.valu.ToDouble();
                                    if (numeratorExp > denominatorExp)
                                    {
                                        numeratorVars = string.Concat(new string[] { numeratorVars, variable, "^+", Convert.ToString(numeratorExp - denominatorExp), "^" });
                                        removedFactor = string.Concat(new string[] { removedFactor, variable, "^+", Convert.ToString(denominatorExp), "^" });
                                    }
                                    else if (numeratorExp >= denominatorExp)
                                    {
                                        removedFactor = string.Concat(new string[] { removedFactor, variable, "^", Convert.ToString(numeratorExp), "^" });
                                    }
                                    else
                                    {
                                        denominatorVars = string.Concat(new string[] { denominatorVars, variable, "^+", Convert.ToString(denominatorExp - numeratorExp), "^" });
                                        removedFactor = string.Concat(new string[] { removedFactor, variable, "^+", Convert.ToString(numeratorExp), "^" });
                                    }
                                }
                                else
                                {
                                    string startTxt = "";
                                    if (this.cExprTxt.numerator.valu.isOne && numeratorVars != "")
                                    {
                                        startTxt = numeratorVars;
                                    }
                                    else if (!this.cExprTxt.numerator.valu.isOne)
                                    {
                                        startTxt = string.Concat(this.cExprTxt.numerator.valu, numeratorVars);
                                    }
                                    string denominatorTxt = null;
                                    if (this.cExprTxt.denominator.valu.isOne && numeratorVars != "")
                                    {
                                        denominatorTxt = string.Concat("/", denominatorVars, this.cExprTxt.denominator.getRemainingVars(variable));
                                    }
                                    else if (!this.cExprTxt.denominator.valu.isOne || this.cExprTxt.denominator.getExprExceptVar(variable) != "")
                                    {
                                        if (!this.cExprTxt.denominator.valu.isOne)
                                        {
                                            denominatorTxt = string.Concat(new object[] { "/", this.cExprTxt.denominator.valu.absNoSign(), this.cExprTxt.denominator.getPrecedingVars(variable), denominatorVars, this.cExprTxt.denominator.getRemainingVars(variable) });
                                        }
                                        else
                                        {
                                            denominatorTxt = string.Concat("/", denominatorVars, this.cExprTxt.denominator.getExprExceptVar(variable));
                                        }
                                    }
                                    else
                                    {
                                        denominatorTxt = "";
                                    }
                                    // A denominator reduced to a lone plus sign is dropped.
                                    if (denominatorTxt == "/+")
                                    {
                                        denominatorTxt = "";
                                    }
                                    stepHolder.startPoly = string.Concat(startTxt, variable, "^");
                                    stepHolder.endPoly = string.Concat(new string[] { "^", this.cExprTxt.numerator.getRemainingVars(variable), denominatorTxt });
                                    // A trailing slash or a "/+1" left in the suffix is removed so
                                    // the displayed fraction has no empty or unit denominator.
                                    stepHolder.endPoly = stepHolder.endPoly.TrimEnd("/".ToCharArray());
                                    stepHolder.endPoly = stepHolder.endPoly.Replace("/+1", "");
                                    string exponentDiff = null;
                                    // A denominator exponent without its own parentheses is
                                    // wrapped so the whole of it is subtracted, giving a-(b).
                                    if (denominatorPower.hasParen)
                                    {
                                        exponentDiff = string.Concat(numeratorPower.str, "-", denominatorPower.str);
                                    }
                                    else
                                    {
                                        exponentDiff = string.Concat(new string[] { numeratorPower.str, "-(", denominatorPower.str, ")" });
                                    }
                                    stepHolder.add(exponentDiff, string.Concat("Reduce the exponents of #", variable, "# by subtracting the denominator exponents from the numerator exponents."));
                                    StepHolder exponentSteps = (new Core.PolyOper(exponentDiff, this.probInfo)).simplify(false);
                                    exponentSteps.CreateMoreSteps(string.Concat("Simplify the exponent of ", variable, "."));
                                    string newExponent = null;
                                    // A multi-term new exponent is bracketed with the same bracket
                                    // type as the numerator's power, both in the display and in
                                    // numeratorVars.
                                    if ((new PolyStr(exponentSteps.last)).numberOfTerms <= 1)
                                    {
                                        newExponent = exponentSteps.last;
                                    }
                                    else
                                    {
                                        stepHolder.startPoly = string.Concat(stepHolder.startPoly, numeratorPower.getOpenParenType());
                                        stepHolder.endPoly = string.Concat(numeratorPower.getCloseParenType(), stepHolder.endPoly);
                                        newExponent = string.Concat(numeratorPower.getOpenParenType(), exponentSteps.last, numeratorPower.getCloseParenType());
                                    }
                                    stepHolder.merge(exponentSteps);
                                    stepHolder.startPoly = "";
                                    stepHolder.endPoly = "";
                                    numeratorVars = string.Concat(new string[] { numeratorVars, variable, "^", newExponent, "^" });
                                }
                            }
                            else
                            {
                                // Numerator variables absent from the denominator pass through
                                // with their powers.
                                numeratorVars = string.Concat(numeratorVars, variable, this.cExprTxt.numerator.getPowerWithCarets(variable));
                            }
                        }
                        foreach (string variable in this.cExprTxt.denominator.varList())
                        {
                            // Denominator variables absent from the numerator pass through
                            // likewise.
                            if (!this.cExprTxt.numerator.hasVariableNotInExp(variable) && this.cExprTxt.denominator.hasVariableNotInExp(variable))
                            {
                                denominatorVars = string.Concat(denominatorVars, variable, this.cExprTxt.denominator.getPowerWithCarets(variable));
                            }
                        }
                        double numeratorValue = 0;
                        double denominatorValue = 0;
                        // Coefficients with variable or fractional exponents cannot be divided
                        // numerically, so they count as 1 here.
                        if (this.cExprTxt.numerator.valu.hasVarInExp() || this.cExprTxt.numerator.valu.hasFracExp)
                        {
                            numeratorValue = 1;
                        }
                        else
                        {
                            numeratorValue = this.cExprTxt.numerator.valu.ToDouble();
                        }
                        if (this.cExprTxt.denominator.valu.hasVarInExp() || this.cExprTxt.denominator.valu.hasFracExp)
                        {
                            denominatorValue = 1;
                        }
                        else
                        {
                            denominatorValue = this.cExprTxt.denominator.valu.ToDouble();
                        }
                        // Both coefficients are divided by the numeric part of the GCF, so 6x over
                        // 4 with GCF 2 gives 3 and 2.
                        ValueStr numeratorReduced = new ValueStr(numeratorValue / gcf.numerator.valu.ToDouble());
                        ValueStr denominatorReduced = new ValueStr(denominatorValue / gcf.numerator.valu.ToDouble());
                        string sign = null;
                        // A coefficient with a variable exponent that divided down to 1 is put
                        // back as written.
                        if (numeratorReduced.ToDouble() == 1 && this.cExprTxt.numerator.valu.hasVarInExp())
                        {
                            numeratorReduced = new ValueStr(this.cExprTxt.numerator.valu.str);
                        }
                        if (denominatorReduced.ToDouble() == 1 && this.cExprTxt.denominator.valu.hasVarInExp())
                        {
                            denominatorReduced = new ValueStr(this.cExprTxt.denominator.valu.str);
                        }
                        // Exactly one of the whole expression and the denominator being negative
                        // gives a minus sign, written *- when the term follows a multiplication;
                        // otherwise the expression's own operator is kept.
                        if (this.cExprTxt.isNegative ^ this.cExprTxt.denominator.isNegative)
                        {
                            if (this.cExprTxt.oper == "*")
                            {
                                sign = "*-";
                            }
                            else
                            {
                                sign = "-";
                            }
                        }
                        else
                        {
                            sign = this.cExprTxt.oper;
                        }
                        divided = new ExprStr(string.Concat(new object[] { sign, numeratorReduced.ToValueRemoveOne().absNoSign(), numeratorVars, "/", denominatorReduced.ToValueRemoveOne().absNoSign(), denominatorVars }));
                        MonomialStr commonVars = new MonomialStr(removedFactor);
                        string newNumerator = "";
                        string newDenominator = "";
                        string expanded = null;
                        string numeratorCrossout = null;
                        string denominatorCrossout = null;
                        string numeratorTxt = null;
                        // Numerator of the reduced fraction: -1 with variables becomes a leading
                        // minus, 1 is dropped, and any other value stays before the variables.
                        if (numeratorReduced.isNegOne && divided.numerator.vars != "")
                        {
                            numeratorTxt = string.Concat("-", divided.numerator.vars);
                        }
                        else if (!numeratorReduced.isOne)
                        {
                            numeratorTxt = string.Concat(numeratorReduced.str, divided.numerator.vars);
                        }
                        else
                        {
                            numeratorTxt = divided.numerator.vars;
                        }
                        string denominatorTxt2 = null;
                        if (!denominatorReduced.isOne)
                        {
                            denominatorTxt2 = string.Concat(denominatorReduced.str, divided.denominator.vars);
                        }
                        else
                        {
                            denominatorTxt2 = divided.denominator.vars;
                        }
                        // remaining is the fully reduced fraction; the loop below rebuilds it one
                        // variable at a time for display.
                        ExprStr remaining = new ExprStr(string.Concat(numeratorTxt, "/", denominatorTxt2));
                        remaining.cleanFraction();
                        // A numeric GCF other than 1 gets a cross-out step that strikes it from
                        // both parts.
                        if (!gcf.numerator.valu.isOne)
                        {
                            global::Solver2.Node numeratorNode = (new Core.SimplePolyOper("", this.probInfo)).setupCrossout(this.cExprTxt.numerator, new MonomialStr(gcf.numerator.valu.str), divided.numerator, true, true, true);
                            global::Solver2.Node denominatorNode = (new Core.SimplePolyOper("", this.probInfo)).setupCrossout(this.cExprTxt.denominator, new MonomialStr(gcf.numerator.valu.str), divided.denominator, true, false, true);
                            expanded = string.Concat(new string[] { "(", remaining.numerator.str, "*", gcf.numerator.valu.str, ")/(", remaining.denominator.str, "*", gcf.numerator.valu.str, ")" }).Replace("*+", "*");
                            // A factored form with an empty side, detected by "(*" or "*)", is
                            // dropped and the explanation omits its since-clause.
                            if (expanded.IndexOf("(*") >= 0)
                            {
                                expanded = "";
                            }
                            else if (expanded.IndexOf("*)") >= 0)
                            {
                                expanded = "";
                            }
                            Explanation explanation = null;
                            if (expanded != "")
                            {
                                explanation = Explanation.MakeWordExplanation("Cancel the common factor of {0} in {1} since {2}.", new object[] { gcf.numerator.valu.str, this.cExprTxt.str, new Equality(SolverParser.MakeNode(this.cExprTxt.str), SolverParser.MakeNode(expanded), null, null) });
                            }
                            else
                            {
                                explanation = Explanation.MakeWordExplanation("Cancel the common factor of {0} in {1}.", new object[] { gcf.numerator.valu.str, this.cExprTxt.str });
                            }
                            ProbStep crossoutStep = new ProbStep();
                            crossoutStep.Add(explanation);
                            crossoutStep.Add(new Explanation("{0}", new object[] { new global::Solver2.Operators.BinaryOperators.Fraction(numeratorNode, denominatorNode, false, false, null, null) }));
                            stepHolder.Add(crossoutStep);
                            // The text of the cross-out step is saved on the holder as
                            // saveCrossoutStep.
                            stepHolder.saveCrossoutStep = stepHolder.last;
                        }
                        ExprStr previous = null;
                        // Each cancelled variable factor gets its own step: remaining is rebuilt
                        // with that variable at its reduced power, and the cancel step is folded
                        // into the previous one when the crossed-out text already equals
                        // remaining, or added with its factored form otherwise.
                        foreach (string variable in commonVars.fullVarList())
                        {
                            stepHolder.add(remaining.addplus(), "Remove the common factors that were cancelled out.");
                            numeratorCrossout = (new Core.SimplePolyOper("", this.probInfo)).setupCrossout(remaining.numerator, new MonomialStr(variable + commonVars.getPowerWithCarets(variable)), divided.numerator, true, true);
                            denominatorCrossout = (new Core.SimplePolyOper("", this.probInfo)).setupCrossout(remaining.denominator, new MonomialStr(variable + commonVars.getPowerWithCarets(variable)), divided.denominator, true, false);
                            previous = new ExprStr(remaining.str);
                            // A coefficient of 1 or -1 is reduced to the sign alone.
                            if (remaining.numerator.valu.isOne || remaining.numerator.isNegOne)
                            {
                                newNumerator = remaining.oper;
                            }
                            else
                            {
                                newNumerator = remaining.numerator.valu.addplus();
                            }
                            newNumerator = string.Concat(newNumerator, remaining.numerator.getPrecedingVars(variable));
                            if (remaining.numerator.hasVariableNotInExp(variable))
                            {
                                newNumerator = string.Concat(newNumerator, variable, divided.numerator.getPowerWithCarets(variable));
                            }
                            newNumerator = string.Concat(newNumerator, remaining.numerator.getRemainingVars(variable));
                            if (!remaining.denominator.valu.isOne)
                            {
                                newDenominator = remaining.denominator.valu.str;
                            }
                            else
                            {
                                newDenominator = "";
                            }
                            newDenominator = string.Concat(newDenominator, remaining.denominator.getPrecedingVars(variable));
                            if (remaining.denominator.hasVariableNotInExp(variable))
                            {
                                newDenominator = string.Concat(newDenominator, variable, remaining.denominator.getPowerWithCarets(variable));
                            }
                            newDenominator = string.Concat(newDenominator, remaining.denominator.getRemainingVars(variable));
                            remaining = new ExprStr(string.Concat(newNumerator, "/", newDenominator));
                            remaining.cleanFraction();
                            // The factored form shows the cancelled power multiplied into both
                            // parts; the * is left out when the numerator is empty or a bare sign.
                            expanded = string.Concat(new string[] { "(", remaining.numerator.str, (remaining.numerator.str == "" || remaining.numerator.str == "+" || remaining.numerator.str == "-" ? "" : "*"), variable, commonVars.getPowerWithCarets(variable), ")/(", remaining.denominator.str, "*", variable, commonVars.getPowerWithCarets(variable), ")" });
                            string crossedOut = string.Concat(this.cExprTxt.oper, numeratorCrossout);
                            if (denominatorCrossout != "1" && denominatorCrossout != "")
                            {
                                crossedOut = string.Concat(crossedOut, "/", denominatorCrossout);
                            }
                            if (crossedOut == remaining.addplus())
                            {
                                stepHolder.CreateMoreSteps(string.Concat(new string[] { "Cancel the common factor of #", variable, commonVars.getPowerWithCarets(variable), "# in #", this.cExprTxt.str, "#." }));
                            }
                            else
                            {
                                stepHolder.add(crossedOut, string.Concat(new string[] { "Cancel the common factor of #", variable, commonVars.getPowerWithCarets(variable), "# in #", previous.str, "# since #", previous.str, "=", expanded, "#." }));
                            }
                        }
                        reduced = remaining.cleanFraction();
                        // A term that follows a multiplication keeps its leading * instead of a
                        // plus.
                        if (this.cExprTxt.oper == "*")
                        {
                            reduced = string.Concat("*", reduced.TrimStart("+".ToCharArray()));
                        }
                        // The GCF's numeric part is added to removedFactor only when the numerator
                        // coefficient actually changed.
                        if (!this.cExprTxt.numerator.valu.hasVarInExp() && !this.cExprTxt.numerator.hasFracExp() && numeratorReduced.ToDouble() != this.cExprTxt.numerator.valu.ToDouble())
                        {
                            removedFactor = string.Concat(gcf.numerator.valu, removedFactor);
                        }
                        // reduceStepRemoved exposes the cancelled factor on the returned holder.
                        stepHolder.reduceStepRemoved = removedFactor;
                        Explanation reduceExplanation = null;
                        // Text with an explicit division gets a divide explanation; otherwise the
                        // explanation names the removed factor.
                        if (this.cExprTxt.hasDivision())
                        {
                            reduceExplanation = Explanation.MakeWordExplanation("Divide {0} by {1} to get {2}.", new object[] { this.cExprTxt.numerator.removeMultDot().str, this.cExprTxt.denominator.str, reduced });
                        }
                        else
                        {
                            reduceExplanation = Explanation.MakeWordExplanation("Reduce the expression {0} by removing a factor of {1} from the numerator and denominator.", new object[] { this.cExprTxt.removeMultDot().str, removedFactor });
                        }
                        reduced = (new ExprStr(reduced)).removeFrontPlusOrStar();
                        ProbStep reduceStep = new ProbStep();
                        reduceStep.Add(reduceExplanation);
                        reduceStep.Add(new Explanation("{0}", new object[] { reduced }));
                        stepHolder.Add(reduceStep);
                        this.cExprTxt = new ExprStr(reduced);
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Divides numerator and denominator separately by value and joins the two simplified
        /// results with a slash, working on a clone of probInfo rather than the shared one.
        /// </summary>
        private string createIncorrectReduceStep(string value)
        {
            string denominator = null;
            string numerator = (new Core.PolyOper(string.Concat(this.cExprTxt.numerator.str, "/(", value, ")"), this.probInfo.clone(false))).simplify(false).last;
            denominator = (new Core.PolyOper(string.Concat(this.cExprTxt.denominator.str, "/(", value, ")"), this.probInfo.clone(false))).simplify(false).last;
            return string.Concat(numerator, "/", (new MonomialStr(denominator)).removeFrontOper());
        }
        /// <summary>
        /// Simplifies non-plain exponents in the numerator and then the denominator with
        /// simplifyExponentsOnce, wrapping each with the other part so the steps show the whole
        /// fraction. Returns null when the term has no exponent; otherwise cExprTxt becomes the
        /// last step when there is one.
        /// </summary>
        private StepHolder simplifyExponents()
        {
            StepHolder stepHolder = null;
            if (this.cExprTxt.hasExp)
            {
                string last = null;
                stepHolder = new StepHolder();
                StepHolder termSteps = simplifyExponentsOnce(this.cExprTxt.numerator);
                if (termSteps.last != "")
                {
                    stepHolder.startPoly = "";
                    if (this.cExprTxt.IsFraction)
                    {
                        stepHolder.endPoly = string.Concat("/", this.cExprTxt.denominator);
                    }
                    stepHolder.merge(termSteps);
                    last = termSteps.last;
                }
                else
                {
                    // No change in the numerator: its original text becomes the prefix for the
                    // denominator pass.
                    last = this.cExprTxt.numerator.str;
                }
                if (this.cExprTxt.IsFraction && this.cExprTxt.denominator.str != "")
                {
                    termSteps = simplifyExponentsOnce(this.cExprTxt.denominator);
                    stepHolder.startPoly = string.Concat(last, "/");
                    if (termSteps.last == "")
                    {
                        last = string.Concat(last, "/", this.cExprTxt.denominator);
                    }
                    else
                    {
                        last = string.Concat(last, "/", termSteps.last);
                    }
                    stepHolder.endPoly = "";
                    stepHolder.merge(termSteps);
                }
            }
            if (stepHolder != null && stepHolder.last != "")
            {
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// Moves a minus sign out of the denominator: a/-b becomes -a/b, or *-a/b when the
        /// numerator follows a multiplication, and -a/-b becomes +a/b. Returns null when the text
        /// has no "/-"; cExprTxt is replaced only when the denominator is negative.
        /// </summary>
        private StepHolder checkSigns()
        {
            StepHolder stepHolder = null;
            string result = "";
            string explain = null;
            if (this.cExprTxt.str.Contains("/-"))
            {
                stepHolder = new StepHolder();
                if (this.cExprTxt.denominator.isNegative)
                {
                    if (!this.cExprTxt.numerator.isNegative)
                    {
                        if (!(this.cExprTxt.numerator.oper == "*"))
                        {
                            result = string.Concat(new object[] { "-", this.cExprTxt.numerator.removeFrontOper(), "/", this.cExprTxt.denominator.removeFrontOper() });
                            explain = "Move the minus sign in the denominator to the front of the expression.";
                        }
                        else
                        {
                            result = string.Concat(new object[] { "*-", this.cExprTxt.numerator.removeFrontOper(), "/", this.cExprTxt.denominator.removeFrontOper() });
                            explain = "Move the minus sign in the denominator to the front of the expression.";
                        }
                    }
                    else
                    {
                        result = string.Concat(new object[] { "+", this.cExprTxt.numerator.removeFrontOper(), "/", this.cExprTxt.denominator.removeFrontOper() });
                        explain = "Since the numerator and denominator are both negative, remove the minus sign from each.";
                    }
                    stepHolder.add(result, explain);
                    this.cExprTxt = new ExprStr(result);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Evaluates numeric powers through removeSimpleExpOnce: for a single term on the numerator
        /// alone; for a fraction on the numerator with the denominator as suffix, then on the
        /// denominator with the new numerator as prefix. A part that turns into a fraction, as a
        /// negative exponent written as 1/a^n^ does, leaves a stacked fraction that is simplified
        /// again.
        /// </summary>
        private StepHolder removeSimpleExp()
        {
            StepHolder stepHolder = null;
            if (!this.cExprTxt.IsFraction)
            {
                if (this.cExprTxt.numerator.hasExp)
                {
                    stepHolder = removeSimpleExpOnce(this.cExprTxt.numerator, false);
                }
            }
            else
            {
                stepHolder = new StepHolder();
                StepHolder numeratorSteps = new StepHolder();
                StepHolder denominatorSteps = new StepHolder();
                // The operator and the denominator frame the numerator's steps.
                stepHolder.startPoly = this.cExprTxt.oper;
                stepHolder.endPoly = string.Concat("/", this.cExprTxt.denominator.str);
                numeratorSteps = removeSimpleExpOnce(this.cExprTxt.numerator, false);
                numeratorSteps.removeFrontOper();
                if (!(new ExprStr(numeratorSteps.last)).IsFraction)
                {
                    stepHolder.merge(numeratorSteps, true);
                }
                else
                {
                    // A numerator that became a fraction is multiplied by 1 over the old
                    // denominator inside parentheses, so the combined text can be simplified as
                    // one product.
                    stepHolder.startPoly = string.Concat("(", stepHolder.startPoly);
                    stepHolder.endPoly = string.Concat("*1", stepHolder.endPoly, ")");
                    stepHolder.merge(numeratorSteps, true);
                    stepHolder.endPoly = "";
                    stepHolder.startPoly = "";
                    stepHolder.merge((new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false));
                }
                if (stepHolder.last != "")
                {
                    // The expression's operator is put before the new numerator unless both are
                    // minus signs, so a numerator already starting with - is not given a second
                    // one.
                    if (!numeratorSteps.last.StartsWith("-") || !(this.cExprTxt.oper == "-"))
                    {
                        stepHolder.startPoly = string.Concat(new string[] { this.cExprTxt.oper, numeratorSteps.last, "/" });
                    }
                    else
                    {
                        stepHolder.startPoly = string.Concat(numeratorSteps.last, "/");
                    }
                }
                else
                {
                    stepHolder.startPoly = string.Concat(this.cExprTxt.numerator.str, "/");
                }
                stepHolder.endPoly = "";
                // isDenom tells removeSimpleExpOnce it works on the denominator, which changes the
                // sign it writes and how it parenthesises its steps.
                denominatorSteps = removeSimpleExpOnce(this.cExprTxt.denominator, true);
                if (!(new ExprStr(denominatorSteps.last)).IsFraction)
                {
                    stepHolder.merge(denominatorSteps);
                }
                else
                {
                    // A denominator that became a fraction is parenthesised, then simplified once
                    // inside the parentheses and once as a whole fraction.
                    stepHolder.startPoly = string.Concat(stepHolder.startPoly, "(");
                    stepHolder.endPoly = string.Concat(stepHolder.endPoly, ")");
                    stepHolder.merge(denominatorSteps);
                    denominatorSteps = (new Core.PolyOper(denominatorSteps.last, this.probInfo)).simplify(false);
                    denominatorSteps.CreateMoreSteps(new Explanation("Simplify the multi-level fraction by multiplying by the reciprocal of the denominator.", new object[0]));
                    stepHolder.merge(denominatorSteps);
                    stepHolder.startPoly = "";
                    stepHolder.endPoly = "";
                    denominatorSteps = (new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false);
                    denominatorSteps.CreateMoreSteps(new Explanation("Simplify the multi-level fraction by multiplying by the reciprocal of the denominator.", new object[0]));
                    stepHolder.merge(denominatorSteps);
                    stepHolder.CreateMoreSteps(string.Concat(new string[] { "Remove the negative exponent from the expression #", this.cExprTxt.str, "# and simplify." }));
                }
            }
            if (stepHolder.last != "")
            {
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// a/1: records the numerator as the next step.
        /// </summary>
        private StepHolder removeDivOne()
        {
            StepHolder stepHolder = new StepHolder();
            if (this.cExprTxt.IsFraction && this.cExprTxt.denominator.isOne)
            {
                stepHolder.add(this.cExprTxt.numerator.str, "Any expression divided by #1# is the expression.");
            }
            return stepHolder;
        }
        /// <summary>
        /// Evaluates or rewrites one power carried by the coefficient or, failing that, by the
        /// term's first constant. Non-plain exponents (variables, several terms, fractions, nested
        /// powers) are simplified and then handled by shape: a logarithm in the exponent, a
        /// fractional exponent as a root, or a numeric factor moved into the base. Plain numeric
        /// exponents are evaluated: decimals with Math.Pow, negatives as reciprocals, positive
        /// integers as products, fractions as roots.
        /// </summary>
        private StepHolder removeSimpleExpOnce(MonomialStr inTerm, bool isDenom)
        {
            PowStr power = null;
            string product = "";
            StepHolder stepHolder = new StepHolder();
            double exponentValue = 0;
            string baseTxt = "";
            string negativeExplain = "";
            string explain = "";
            string detailExplain = "";
            StepHolder exponentSteps = new StepHolder();
            CompoundExprStr exponentExpr = null;
            string baseWithOper = "";
            bool isConstant = false;
            // Nothing is done unless the coefficient or a constant is raised to a power.
            if (inTerm.valu.hasExp() || inTerm.constant.hasExp)
            {
                if (inTerm.valu.hasExp())
                {
                    power = inTerm.valu.power();
                    baseWithOper = inTerm.valu.numOnly();
                }
                else if (inTerm.constant.hasExp)
                {
                    // For a constant, the base text is its coefficient from numOnlyNoOne followed
                    // by the constant, and isConstant marks the case.
                    power = inTerm.constant.getPower(inTerm.constant.getConstant(0), 1);
                    baseWithOper = string.Concat(inTerm.valu.numOnlyNoOne(), inTerm.constant.getConstant(0));
                    isConstant = true;
                }
                baseWithOper = string.Concat(this.cExprTxt.oper, baseWithOper);
                // Base 1 or 0 with no variables: the value is recorded as a step, and the method
                // goes on.
                if (inTerm.valu.isOne && !inTerm.hasVariable())
                {
                    stepHolder.add("+1", "#1# raised to any power is #1#.");
                }
                else if (inTerm.valu.isZero && !inTerm.hasVariable())
                {
                    stepHolder.add("+0", "#0# raised to any power is #0#.");
                }
                if (power.insideParen.IsCompound || power.hasVariable() || power.insideParen.numberOfTerms > 1 || power.insideParen.hasFraction || power.hasExponent())
                {
                    // Exponent steps display inside base^...^, parenthesised when the exponent has
                    // several terms.
                    stepHolder.startPoly = string.Concat(baseWithOper, "^");
                    stepHolder.endPoly = "^";
                    if (power.insideParen.numberOfTerms > 1)
                    {
                        stepHolder.startPoly = string.Concat(stepHolder.startPoly, "(");
                        stepHolder.endPoly = string.Concat(")", stepHolder.endPoly);
                    }
                    CompoundFactorStr exponentFactor = new CompoundFactorStr(power.insideParen.str);
                    string newTxt = "";
                    // An exponent whose front factor is -1, as in 2^(-x)^, becomes 1/2^x^ times
                    // the term's variables (and the old denominator, for a numerator), and the
                    // method returns at once.
                    if (exponentFactor.frontTerm.isNegOne && !isConstant)
                    {
                        newTxt = inTerm.vars;
                        if (this.cExprTxt.IsFraction && !isDenom)
                        {
                            newTxt = string.Concat(newTxt, "/", this.cExprTxt.denominator.str);
                        }
                        if (newTxt != "")
                        {
                            newTxt = string.Concat(newTxt, "*");
                        }
                        newTxt = string.Concat(new string[] { newTxt, isDenom ? inTerm.oper : this.cExprTxt.oper, "1/", inTerm.valu.numOnly(), "^", exponentFactor.str.TrimStart("-".ToCharArray()), "^" });
                        stepHolder.startPoly = "";
                        stepHolder.endPoly = "";
                        stepHolder.add(newTxt, "Remove the negative exponent in the numerator.");
                        return stepHolder;
                    }
                    // A single logarithm exponent is left for the check below; any other exponent
                    // is simplified first.
                    if (!power.hasLog || power.insideParen.numberOfTerms != 1)
                    {
                        exponentSteps = (new Core.PolyOper(power.insideParen.str, this.probInfo)).simplify(false);
                    }
                    if (exponentSteps.last != "")
                    {
                        // Variables other than the constant follow the exponent in the suffix.
                        if (inTerm.vars != inTerm.constant.str)
                        {
                            stepHolder.endPoly = string.Concat(stepHolder.endPoly, inTerm.vars);
                        }
                        stepHolder.merge(exponentSteps);
                        newTxt = exponentSteps.last;
                    }
                    else
                    {
                        newTxt = power.str;
                    }
                    // simplifiedPower is the exponent after simplification, or the original power
                    // when nothing changed.
                    PowStr simplifiedPower = new PowStr(newTxt);
                    if (simplifiedPower.insideParen.numberOfTerms == 1)
                    {
                        exponentExpr = new CompoundExprStr(simplifiedPower.insideParen.str);
                        // Exponent is one logarithm over 1: base^(log_base u)^ = u. Matching
                        // bases, or a log base equal to the constant, give the argument directly;
                        // otherwise findGCR is asked about the two bases and, when the first
                        // comma-separated field of its reply equals the log base, the exponent is
                        // multiplied by the third field and raised on that base.
                        if (exponentExpr.numerator.hasLogFactor() && exponentExpr.numerator.singleFactorOnly() && exponentExpr.denominator.frontTerm.isOne && exponentExpr.denominator.FactorCount == 0)
                        {
                            LogTermStr logTermStr = new LogTermStr(exponentExpr.str);
                            stepHolder.startPoly = "";
                            stepHolder.endPoly = "";
                            string logExplain = "When the base of a logarithm in the exponent and the base of the exponent are the same, the result is the argument of the logarithm.";
                            if ((new MonomialStr(logTermStr.baseIdent)).abs() == (new MonomialStr(inTerm.valu.numOnly())).abs())
                            {
                                stepHolder.add(logTermStr.inside.str, logExplain);
                            }
                            else if ((new MonomialStr(logTermStr.baseIdent)).absNoSign() == inTerm.constant.getConstant(0))
                            {
                                stepHolder.add(logTermStr.inside.str, logExplain);
                            }
                            else
                            {
                                newTxt = (new EquationOperCore("", this.probInfo, "")).findGCR(logTermStr.baseIdent, inTerm.valu.numOnly());
                                if (newTxt != "")
                                {
                                    string[] parts = newTxt.Split(",".ToCharArray());
                                    if (parts[0] == logTermStr.baseIdent)
                                    {
                                        string modified = string.Concat(parts[2], "(", exponentExpr.str, ")");
                                        stepHolder.startPoly = string.Concat(new string[] { this.cExprTxt.oper, parts[0], "^(" });
                                        stepHolder.endPoly = ")^";
                                        stepHolder.add(modified, "Modify the expression to make the term and the base of the logarithm in the exponent equal.");
                                        StepHolder modifiedSteps = (new Core.PolyOper(modified, this.probInfo)).simplify(false);
                                        stepHolder.merge(modifiedSteps, "Simplify the exponent.");
                                        stepHolder.startPoly = "";
                                        stepHolder.endPoly = "";
                                        // Several terms after the rewrite: each becomes a separate
                                        // power of the common base, the powers are joined by * and
                                        // the product simplified.
                                        if (modifiedSteps.toPolyStr().numberOfTerms != 1)
                                        {
                                            string expandedTerms = this.cExprTxt.oper;
                                            foreach (CompoundExprStr term in modifiedSteps.toCompoundPolyStr().getExprAll())
                                            {
                                                expandedTerms = string.Concat(new string[] { expandedTerms, parts[0], "^(", term.str, ")^*" });
                                            }
                                            expandedTerms = expandedTerms.TrimEnd("*".ToCharArray());
                                            stepHolder.add(expandedTerms, "Test");
                                            stepHolder.merge((new Core.PolyOper(expandedTerms, this.probInfo)).simplify(false));
                                        }
                                        else
                                        {
                                            stepHolder.add((new LogTermStr(modifiedSteps.last)).inside.str, logExplain);
                                        }
                                    }
                                }
                            }
                        }
                        else if (exponentExpr.IsFraction && !exponentExpr.hasVariableNoConst && !inTerm.valu.isOne && !inTerm.valu.isNegOne)
                        {
                            string baseAbs = (new ExprStr(inTerm.valu.numOnly())).absNoSign();
                            stepHolder.startPoly = string.Concat(inTerm.oper, "(+");
                            stepHolder.endPoly = string.Concat(")^", exponentExpr.numerator.str, "^");
                            if (inTerm.vars != "")
                            {
                                stepHolder.startPoly = string.Concat(inTerm.oper, "((+");
                                stepHolder.endPoly = string.Concat(stepHolder.endPoly, "*", inTerm.vars, ")");
                            }
                            // Bases 0 and 1 give an empty radical text, which falls through to the
                            // cases below.
                            if (baseAbs != "0" && baseAbs != "1")
                            {
                                newTxt = string.Concat(new string[] { "~;", exponentExpr.denominator.str, ";(", baseAbs, ")~" });
                            }
                            else
                            {
                                newTxt = "";
                            }
                            StepHolder radicalSteps = (new Core.PolyOper(newTxt, this.probInfo)).simplify(false);
                            if (radicalSteps.last != "")
                            {
                                stepHolder.add(newTxt, "An expression with a fractional exponent can be written as a radical with an index equal to the denominator of the exponent.");
                                stepHolder.merge(radicalSteps);
                                stepHolder.startPoly = "";
                                stepHolder.endPoly = "";
                                // The outer power is simplified last; for a term after a
                                // multiplication the leading * is kept in the prefix and removed
                                // from the steps.
                                StepHolder finalSteps = (new Core.PolyOper(stepHolder.last.TrimStart("*".ToCharArray()), this.probInfo)).simplify(false);
                                if (inTerm.oper == "*")
                                {
                                    stepHolder.startPoly = "*";
                                    finalSteps.removeFrontOper();
                                }
                                stepHolder.merge(finalSteps);
                            }
                            else if ((new MonomialStr(inTerm.valu.numOnly())).removeFrontOper() == "1")
                            {
                                stepHolder.startPoly = inTerm.oper;
                                stepHolder.endPoly = "";
                                stepHolder.add("1", "#1# raised to any power is equal to #1#.");
                            }
                            else if ((new MonomialStr(inTerm.valu.numOnly())).removeFrontOper() == "0")
                            {
                                stepHolder.startPoly = "+";
                                stepHolder.endPoly = "";
                                stepHolder.add("0", "#0# raised to any power is equal to #0#.");
                            }
                            else if (this._convertToRadical)
                            {
                                baseAbs = string.Concat(new string[] { "+(", (new ExprStr(inTerm.valu.numOnly())).absNoSign(), ")^", exponentExpr.numerator.str, "^" });
                                stepHolder.startPoly = string.Concat(new string[] { inTerm.oper, "~;", exponentExpr.denominator.str, ";(" });
                                stepHolder.endPoly = ")~";
                                stepHolder.add(baseAbs, "An expression with a fractional exponent can be written as a radical with an index equal to the denominator of the exponent.");
                                stepHolder.merge((new Core.PolyOper(baseAbs, this.probInfo)).simplify(false));
                            }
                        }
                        else if (!isConstant && !exponentExpr.numerator.frontTerm.valu.isOne && !exponentExpr.numerator.frontTerm.valu.isZero && !this.cExprTxt.numerator.valu.isOne)
                        {
                            string reducedExponent = (new Core.PolyOper(string.Concat(exponentExpr.str, "/", exponentExpr.numerator.frontTerm.valu.numOnly().Replace("+", "")), this.probInfo)).simplify(false).last;
                            string expandedBase = string.Concat(new string[] { this.cExprTxt.numerator.valu.numOnly(), "^", exponentExpr.numerator.frontTerm.valu.str, "^" });
                            stepHolder.startPoly = "";
                            stepHolder.endPoly = string.Concat("^", reducedExponent, "^");
                            if (inTerm.vars != "")
                            {
                                stepHolder.endPoly = string.Concat(stepHolder.endPoly, "*", inTerm.vars);
                            }
                            stepHolder.add(expandedBase, "Expand the constant portion of the #" + exponentExpr.str + "# exponent to the base of #" + this.cExprTxt.numerator.valu.numOnly() + "#.");
                            StepHolder expandedSteps = (new Core.PolyOper(expandedBase, this.probInfo)).simplify(false);
                            expandedSteps.CreateMoreSteps("Simplify the result.");
                            stepHolder.merge(expandedSteps);
                            stepHolder.startPoly = "";
                            stepHolder.endPoly = "";
                            stepHolder.merge((new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false));
                        }
                    }
                    return stepHolder;
                }
                // Plain numeric exponent on the coefficient; exponentValue is the numeric value of
                // the first term of the exponent.
                if (inTerm.valu.hasExp() && !inTerm.valu.hasFracExp)
                {
                    exponentValue = power.insideParen.getExpr(0).numerator.valu.ToDouble();
                    baseTxt = (new ExprStr(inTerm.valu.numOnly())).absNoSign();
                    // Missing base text, negative exponent, or decimal exponent.
                    if (baseTxt == "" || exponentValue < 0 || power.hasDecimal())
                    {
                        if (power.hasDecimal())
                        {
                            string raised = null;
                            explain = string.Concat(new object[] { "Raise #", inTerm.valu.numOnly(), "# to the #", power.str, "#th power." });
                            // Decimal power: Math.Pow of the absolute base, so 4 to 0.5 gives 2,
                            // followed by the variables; a NaN result marks the problem complete
                            // instead.
                            raised = Convert.ToString(Math.Pow(Math.Abs(double.Parse(inTerm.valu.numOnly())), double.Parse(power.insideParen.str)));
                            if (!double.IsNaN(double.Parse(raised)))
                            {
                                raised = string.Concat(raised, inTerm.vars);
                                stepHolder.add(string.Concat(inTerm.oper, (new MonomialStr(raised)).removeFrontOper()), explain);
                            }
                            else
                            {
                                stepHolder.problemComplete = true;
                            }
                        }
                        else if (baseTxt != "" && (inTerm.str.IndexOf("^-") >= 0 || inTerm.str.Contains("^(-")))
                        {
                            string rewritten = "";
                            string positivePower = null;
                            exponentValue = -1 * exponentValue;
                            positivePower = string.Concat(new object[] { (new MonomialStr(baseTxt)).absNoSign(), "^", exponentValue, "^" });
                            if (inTerm.vars == "")
                            {
                                rewritten = string.Concat(inTerm.oper, "1/", positivePower);
                            }
                            else
                            {
                                rewritten = string.Concat(inTerm.oper, inTerm.vars, "/", positivePower);
                            }
                            negativeExplain = string.Concat(new string[] { "Remove the negative exponent by rewriting #", inTerm.str, "# as #", rewritten, "#.  A negative exponent follows the rule #a^-n^=1/a^n^#." });
                            stepHolder.add(rewritten, negativeExplain);
                        }
                    }
                    else if (!power.insideParen.IsCompound && exponentValue != 1 && !power.insideParen.hasFraction)
                    {
                        // Positive integer exponents below 5 are written as a repeated product,
                        // 3^4^ as 3*3*3*3; larger ones are evaluated with Math.Pow, 2^6^ giving
                        // 64; exponent 0 gives 1.
                        if (exponentValue != 0)
                        {
                            if (exponentValue < 5)
                            {
                                for (long i = 1; i <= Convert.ToInt64(exponentValue); i++)
                                {
                                    product = string.Concat(product, (new ExprStr(baseTxt)).absNoSign(), "*");
                                }
                                product = product.TrimEnd("*".ToCharArray());
                            }
                            else
                            {
                                product = Convert.ToString(Math.Pow(double.Parse(baseTxt), exponentValue));
                            }
                        }
                        else
                        {
                            product = "1";
                        }
                        if (exponentValue == 2)
                        {
                            explain = string.Concat(new string[] { "Squaring a number is the same as multiplying the number by itself (#", baseTxt, "*", baseTxt, "#)." });
                        }
                        else if (exponentValue != 3)
                        {
                            explain = exponentValue != 0 ? string.Concat(new object[] { "Raising a number to the #", power.str, "#th power is the same as multiplying the number by itself #", power.str, "# times." }) : "Any number raised to the power of #0# is #1#.";
                        }
                        else
                        {
                            explain = "Cubing a number is the same as multiplying the number by itself #3# times.";
                        }
                        // A negative factor after a multiplication keeps its *- prefix.
                        if (inTerm.str.IndexOf("*-") < 0)
                        {
                            stepHolder.startPoly = inTerm.oper;
                        }
                        else
                        {
                            stepHolder.startPoly = "*-";
                        }
                        // With variables, or inside a denominator, the product is shown in
                        // parentheses so the variables stay outside, as in (3*3)x.
                        if (inTerm.vars != "" | isDenom)
                        {
                            stepHolder.startPoly = string.Concat(stepHolder.startPoly, "(");
                            stepHolder.endPoly = string.Concat(inTerm.vars, ")");
                        }
                        stepHolder.add(product, explain);
                        StepHolder productSteps = (new Core.PolyOper(product, this.probInfo)).simplify(false);
                        productSteps.removeFrontOper();
                        stepHolder.merge(productSteps);
                        stepHolder.endPoly = "";
                        if (inTerm.str.IndexOf("*-") < 0)
                        {
                            stepHolder.startPoly = inTerm.oper;
                        }
                        else
                        {
                            stepHolder.startPoly = "*-";
                        }
                        // A denominator puts the parenthesis before the sign, a numerator after
                        // it, for the display of the simplified product.
                        if (inTerm.vars != "" | isDenom)
                        {
                            if (!isDenom)
                            {
                                stepHolder.startPoly = string.Concat(stepHolder.startPoly, "(");
                            }
                            else
                            {
                                stepHolder.startPoly = string.Concat("(", stepHolder.startPoly);
                            }
                            stepHolder.endPoly = ")";
                        }
                        // A product that simplify left unchanged, such as a Math.Pow result, is
                        // used as it stands.
                        string last = productSteps.last;
                        if (last == "")
                        {
                            last = product;
                        }
                        if ((last + inTerm.vars) != "")
                        {
                            // Last step joins the value with the variables once the parentheses
                            // are gone.
                            stepHolder.add(string.Concat(last, inTerm.vars), "Remove the parentheses.");
                        }
                        string resultAbs = (new ExprStr(last)).absNoSign();
                        if (exponentValue == 2)
                        {
                            detailExplain = string.Concat(new string[] { "Squaring a number is the same as multiplying the number by itself (#", baseTxt, "*", baseTxt, "#).  In this case, #", baseTxt, "# squared is #", resultAbs, "#." });
                        }
                        else if (exponentValue != 3)
                        {
                            detailExplain = exponentValue != 0 ? string.Concat(new string[] { "Raising a number to the #", power.str, "#th power is the same as multiplying the number by itself #", power.str, "# times.  In this case, #", baseTxt, "# raised to the #", power.str, "#th power is #", resultAbs, "#." }) : explain;
                        }
                        else
                        {
                            detailExplain = string.Concat(new string[] { "Cubing a number is the same as multiplying the number by itself #3# times (#", baseTxt, "*", baseTxt, "*", baseTxt, "#).  In this case, #", baseTxt, "# cubed is #", resultAbs, "#." });
                        }
                        // All steps of this evaluation are grouped under an explanation that also
                        // states the result.
                        stepHolder.CreateMoreSteps(detailExplain);
                    }
                    else if (inTerm.valu.hasExp() && power.insideParen.hasFraction && !inTerm.hasVariable())
                    {
                        ExprStr fractionExponent = new ExprStr(power.insideParen.str);
                        string expandedTxt = "";
                        StepHolder numeratorSteps = new StepHolder();
                        if (!fractionExponent.numerator.isOne)
                        {
                            expandedTxt = string.Concat(new string[] { "(", inTerm.valu.numOnly(), ")^", fractionExponent.numerator.str, "^" });
                        }
                        else
                        {
                            expandedTxt = inTerm.valu.numOnly();
                        }
                        numeratorSteps = (new Core.PolyOper(expandedTxt, this.probInfo)).simplify(false);
                        if (!(numeratorSteps.last != "") || numeratorSteps.stepCount <= 0)
                        {
                            if (!fractionExponent.numerator.isOne)
                            {
                                expandedTxt = string.Concat(new object[] { inTerm.valu.numOnly(), "^", fractionExponent.numerator.str, "^" });
                            }
                            else
                            {
                                expandedTxt = inTerm.valu.numOnly();
                            }
                            stepHolder.startPoly = string.Concat(new string[] { "~;", fractionExponent.denominator.str, ";(" });
                            stepHolder.endPoly = ")~";
                            stepHolder.add(expandedTxt, "The denominator of the fractional exponent can also be represented by a root of the denominator value.");
                            numeratorSteps = (new Core.PolyOper(expandedTxt, this.probInfo)).simplify(false);
                            stepHolder.merge(numeratorSteps);
                        }
                        else
                        {
                            stepHolder.startPoly = "(";
                            stepHolder.endPoly = string.Concat(")^(1/", fractionExponent.denominator.str, ")^");
                            stepHolder.add(expandedTxt, "Expand the numerator of the fractional exponent.");
                            stepHolder.merge(numeratorSteps);
                            expandedTxt = string.Concat(new string[] { "~;", fractionExponent.denominator.str, ";(", numeratorSteps.last, ")~" });
                            stepHolder.startPoly = "";
                            stepHolder.endPoly = "";
                            stepHolder.add(expandedTxt, "The denominator of the fractional exponent can also be represented by a root of the denominator value.");
                            stepHolder.CreateMoreSteps(string.Concat(new string[] { "Expand the fraction exponent #", fractionExponent.str, "#." }));
                        }
                    }
                    else if (exponentValue == 1 && !power.hasVariable())
                    {
                        stepHolder.add(inTerm.valu.numOnly(), "Any number raised to the first power is the number.");
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Moves factors with negative exponents across the fraction bar with positive exponents,
        /// by a^-n^ = 1/a^n^. Numerator negatives go to the denominator first; if simplifying that
        /// result yields a step, the method returns there. Otherwise denominator negatives move to
        /// the numerator and the rebuilt fraction is simplified.
        /// </summary>
        public StepHolder removeNegativeExp()
        {
            string numeratorNegVars = "";
            string denominatorNegVars = "";
            string numeratorTxt = "";
            string denominatorTxt = "";
            StepHolder stepHolder = new StepHolder();
            string result = "";
            string newDenominator = "";
            string newNumerator = "";
            string original = this.cExprTxt.ToString();
            int negativeCount = 0;
            string explain = "";
            string ruleTxt = "  A negative exponent follows the rule: #a^-n^=1/a^n^#.";
            if (this.cExprTxt.hasNegExp)
            {
                // Coefficients other than 1 start the two part texts; the denominator's is written
                // without its sign.
                if (!this.cExprTxt.numerator.valu.isOne)
                {
                    numeratorTxt = this.cExprTxt.numerator.valu.ToString();
                }
                if (!this.cExprTxt.denominator.valu.isOne)
                {
                    denominatorTxt = this.cExprTxt.denominator.valu.absNoSign();
                }
                stepHolder.startPoly = this.cExprTxt.oper;
                // Numerator bases are split: powers that are not a single negative term stay in
                // numeratorTxt, single negative ones are collected in numeratorNegVars with their
                // absolute value, so x^-2^ is collected as x^2^.
                foreach (string variable in this.cExprTxt.numerator.varList())
                {
                    if (!this.cExprTxt.numerator.hasVariableNotInExp(variable))
                    {
                        continue;
                    }
                    PowStr powStr = this.cExprTxt.numerator.getPower(variable, 1);
                    if (powStr.insideParen.numberOfTerms != 1 || !powStr.insideParen.getExpr(0).isNegative)
                    {
                        numeratorTxt = string.Concat(numeratorTxt, variable, "^", powStr, "^");
                    }
                    else
                    {
                        // e with a variable exponent stops the method at once with no step added.
                        if (variable == "e" && powStr.insideParen.hasVariable())
                        {
                            numeratorTxt = string.Concat(numeratorTxt, variable, "^", powStr.str, "^");
                            return stepHolder;
                        }
                        numeratorNegVars = string.Concat(new string[] { numeratorNegVars, variable, "^", powStr.insideParen.getExpr(0).abs(), "^" });
                        negativeCount++;
                    }
                }
                // The same split for the denominator; negativeCount counts only numerator
                // negatives.
                foreach (string variable in this.cExprTxt.denominator.varList())
                {
                    if (!this.cExprTxt.denominator.hasVariableNotInExp(variable))
                    {
                        continue;
                    }
                    PowStr powStr = this.cExprTxt.denominator.getPower(variable, 1);
                    if (powStr.insideParen.numberOfTerms != 1 || !powStr.insideParen.getExpr(0).isNegative)
                    {
                        denominatorTxt = string.Concat(denominatorTxt, variable, "^", powStr, "^");
                    }
                    else
                    {
                        if (variable == "e" && powStr.insideParen.hasVariable())
                        {
                            denominatorTxt = string.Concat(new string[] { denominatorTxt, variable, "^", powStr.str, "^" });
                            return stepHolder;
                        }
                        denominatorNegVars = string.Concat(new string[] { denominatorNegVars, variable, "^", powStr.insideParen.getExpr(0).abs(), "^" });
                    }
                }
                if (numeratorNegVars != "")
                {
                    // Numerator negatives join the denominator, in parentheses after any text it
                    // already has: a/b with x^-2^ gives a/b(x^2^).
                    if (this.cExprTxt.denominator.str == "")
                    {
                        newDenominator = numeratorNegVars;
                    }
                    else
                    {
                        newDenominator = string.Concat(this.cExprTxt.denominator.str, "(", numeratorNegVars, ")");
                    }
                    result = (new ExprStr(string.Concat(numeratorTxt, "/", newDenominator))).removeFrontOper();
                    if (result.StartsWith("/"))
                    {
                        result = string.Concat("1", result);
                    }
                    // A bare slash after a sign gets a 1 in front: +/x becomes +1/x.
                    result = result.Replace("+/", "+1/").Replace("-/", "-1/").Replace("*/", "*1/");
                    if (negativeCount != 1)
                    {
                        explain = string.Concat(new string[] { "Move all negative exponents from the numerator to the denominator and make the exponents positive.", ruleTxt });
                    }
                    else
                    {
                        explain = string.Concat(new object[] { "Remove the negative exponent in the numerator by rewriting #", this.cExprTxt.str, "# as #", result, "#.", ruleTxt });
                    }
                    stepHolder.add(result, explain);
                    StepHolder simplified = null;
                    // The result with the expression's operator is simplified; when that produces
                    // a step, it is merged and the method returns.
                    simplified = (new Core.PolyOper(string.Concat(this.cExprTxt.oper, result), this.probInfo)).simplify(false);
                    if (simplified.last != "")
                    {
                        if (numeratorNegVars != "" && !this.cExprTxt.hasImag())
                        {
                            if (negativeCount != 1)
                            {
                                explain = string.Concat(new string[] { "Move all negative exponents from the denominator to the numerator and make the exponents positive.", ruleTxt });
                            }
                            else
                            {
                                explain = string.Concat(new object[] { "Remove the negative exponent in the denominator by rewriting #", this.cExprTxt.str, "# as #", result, "#.", ruleTxt });
                            }
                            simplified.CreateMoreSteps(explain);
                        }
                        stepHolder.startPoly = "";
                        stepHolder.merge(simplified);
                        this.cExprTxt = new ExprStr(stepHolder.last);
                        return stepHolder;
                    }
                }
                else
                {
                    newDenominator = denominatorTxt;
                }
                if (denominatorNegVars != "")
                {
                    // Denominator negatives join the numerator, in parentheses unless the
                    // numerator is 1.
                    if (this.cExprTxt.numerator.str != "1" && this.cExprTxt.numerator.str != "+1")
                    {
                        newNumerator = string.Concat(new string[] { numeratorTxt, "(", (new ExprStr(denominatorNegVars)).addplus(), ")" });
                    }
                    else
                    {
                        newNumerator = denominatorNegVars;
                    }
                    result = newNumerator;
                    if (newDenominator != "1" && newDenominator != "")
                    {
                        result = string.Concat(result, "/", newDenominator);
                    }
                    result = (new ExprStr(result)).removeFrontOper();
                    result = result.Replace("+/", "+1/").Replace("-/", "-1/").Replace("*/", "*1/");
                    if (negativeCount != 1)
                    {
                        explain = string.Concat(new string[] { "Move all negative exponents from the denominator to the numerator and make the exponents positive.", ruleTxt });
                    }
                    else
                    {
                        explain = string.Concat(new object[] { "Remove the negative exponent in the denominator by rewriting #", this.cExprTxt.str, "# as #", result, "#.", ruleTxt });
                    }
                    stepHolder.add(result, explain);
                }
                else
                {
                    newNumerator = numeratorTxt;
                }
                // Without numerator negatives newDenominator is the denominator coefficient; the
                // parts are joined, with 1/ used for an empty numerator.
                result = newNumerator;
                if (newDenominator != "1" && newDenominator != "")
                {
                    if (!(newNumerator == ""))
                    {
                        result = string.Concat(result, "/", newDenominator);
                    }
                    else
                    {
                        result = string.Concat(result, "1/", newDenominator);
                    }
                }
                result = (new ExprStr(result)).removeFrontOper();
                StepHolder finalSteps = (new Core.PolyOper(result, this.probInfo)).simplify(false);
                finalSteps.CreateMoreSteps("Multiply out the values in the numerator and denominator to remove the parentheses in the expression.");
                finalSteps.removeFrontOper();
                stepHolder.merge(finalSteps);
                this.cExprTxt = new ExprStr(stepHolder.last);
                // More than one moved factor gets a summary line naming the original term;
                // otherwise the last explanation heads the group.
                if (negativeCount > 1)
                {
                    stepHolder.CreateMoreSteps(string.Concat("Remove all negative exponents in the term #", original, "#."));
                }
                else
                {
                    stepHolder.CreateMoreSteps(explain);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Runs combineSimilarVarOnce on the numerator and then the denominator when the term has
        /// variables, a non-fractional denominator and a repeated base. Returns null otherwise.
        /// Each part's steps are wrapped by the other part.
        /// </summary>
        private StepHolder combineSimilarVariables()
        {
            StepHolder stepHolder = null;
            if (this.cExprTxt.hasVariable() && !this.cExprTxt.denominator.isFraction() && this.cExprTxt.hasSameVar)
            {
                stepHolder = new StepHolder();
                if (!this.cExprTxt.IsFraction)
                {
                    stepHolder.merge(combineSimilarVarOnce(this.cExprTxt.numerator));
                    if (stepHolder.last != "")
                    {
                        this.cExprTxt = new ExprStr(stepHolder.last);
                    }
                }
                else
                {
                    stepHolder.endPoly = string.Concat("/", this.cExprTxt.denominator.str);
                    stepHolder.merge(combineSimilarVarOnce(this.cExprTxt.numerator), "Combine the similar variables in the numerator.");
                    if (stepHolder.last != "")
                    {
                        this.cExprTxt = new ExprStr(stepHolder.last);
                    }
                    stepHolder.endPoly = "";
                    stepHolder.startPoly = string.Concat(this.cExprTxt.numerator.str, "/");
                    stepHolder.merge(combineSimilarVarOnce(this.cExprTxt.denominator), "Combine the similar variables in the denominator.");
                    if (stepHolder.last != "")
                    {
                        this.cExprTxt = new ExprStr(stepHolder.last);
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Adds the exponents of a repeated base in one monomial. fullVarList lists each
        /// occurrence, counts numbers them, and powers builds a sum of their exponents as text:
        /// x^2^ times x^3^ gives powers[x] = +2+3, simplified to 5. A step is added only when a
        /// base repeats and the rebuilt text differs.
        /// </summary>
        private StepHolder combineSimilarVarOnce(MonomialStr term)
        {
            StepHolder stepHolder = new StepHolder();
            Hashtable powers = new Hashtable();
            string combined = null;
            Hashtable counts = new Hashtable();
            bool hasRepeatedVar = false;
            if (term.hasInfinity)
            {
                return stepHolder;
            }
            foreach (string variable in term.fullVarList())
            {
                // First occurrence stores the exponent; later ones, fetched by occurrence number
                // through getPower, are appended to the sum.
                if (powers[variable] == null)
                {
                    counts[variable] = Convert.ToInt32(counts[variable]) + 1;
                    powers.Add(variable, term.getPower(variable, 1).insideParen.addplus());
                }
                else
                {
                    counts[variable] = Convert.ToInt32(counts[variable]) + 1;
                    powers[variable] = string.Concat(Convert.ToString(powers[variable]), term.getPower(variable, Convert.ToInt32(counts[variable])).insideParen.addplus());
                }
                if (Convert.ToInt32(counts[variable]) > 1)
                {
                    hasRepeatedVar = true;
                }
            }
            // The rebuilt term starts with the operator and, unless it is 1 or -1, the coefficient
            // without its sign.
            combined = term.oper;
            if (!term.valu.isOne && !term.valu.isNegOne)
            {
                combined = string.Concat(combined, term.valu.absNoSign());
            }
            // Hashtable enumeration order is not insertion order, so the bases can come out in a
            // different order than in the input; in simplify, arrangeExpr runs later and sorts
            // them.
            foreach (string variable in powers.Keys)
            {
                if (Convert.ToInt32(counts[variable]) > 1)
                {
                    PolyStr polyStr = new PolyStr(Convert.ToString(powers[variable]));
                    // A single-term sum needs no simplification and is written as it is.
                    if (polyStr.numberOfTerms <= 1)
                    {
                        combined = string.Concat(new string[] { combined, variable, "^", Convert.ToString(powers[variable]), "^" });
                        continue;
                    }
                    StepHolder exponentSteps = (new Core.PolyOper(polyStr.str, this.probInfo)).simplify(false);
                    if (!(exponentSteps.last != ""))
                    {
                        combined = string.Concat(new string[] { combined, variable, "^", polyStr.str, "^" });
                    }
                    else
                    {
                        // Exponent steps display inside the full term: coefficient, preceding
                        // variables, base^ and then the remaining variables.
                        if (term.valu.isOne)
                        {
                            stepHolder.startPoly = string.Concat(new string[] { term.oper, term.getPrecedingVars(variable), variable, "^" });
                        }
                        else
                        {
                            stepHolder.startPoly = string.Concat(new string[] { term.valu.str, term.getPrecedingVars(variable), variable, "^" });
                        }
                        stepHolder.endPoly = string.Concat("^", term.getRemainingVars(variable));
                        stepHolder.merge(exponentSteps);
                        combined = string.Concat(new string[] { combined, variable, "^", exponentSteps.last, "^" });
                        stepHolder.startPoly = "";
                        stepHolder.endPoly = "";
                    }
                }
                else
                {
                    combined = string.Concat(new string[] { combined, variable, "^", Convert.ToString(powers[variable]), "^" });
                }
            }
            bool hasRepeatedChar = false;
            foreach (string variable in term.fullVarList())
            {
                if (term.charCount(variable) > 1)
                {
                    hasRepeatedChar = true;
                }
            }
            // charCount confirms the base letter appears more than once in the text; ^+^ marks an
            // empty exponent and is removed.
            if (hasRepeatedVar && hasRepeatedChar && (new ExprStr(combined)).replaceFrontPlus() != term.replaceFrontPlus())
            {
                combined = combined.Replace("^+^", "");
                string explanation = "Combine all similar variables in the expression.";
                stepHolder.add(combined, explanation);
                stepHolder.CreateMoreSteps(explanation);
            }
            return stepHolder;
        }
        /// <summary>
        /// Finds the limit of one monomial. For a finite limit the value is substituted with
        /// evaluate and the result simplified. For INFINITY or -INFINITY the result follows from
        /// where var occurs: as a base with a numeric power, the parity of the power and the signs
        /// decide; only in an exponent, +INFINITY for INFINITY and +0 for -INFINITY; absent, the
        /// term is its own limit.
        /// </summary>
        private StepHolder evaluateLimitTerm(MonomialStr term, string var, string lim)
        {
            StepHolder stepHolder = new StepHolder();
            PowStr powStr = null;
            string limitValue = "";
            if (lim != "INFINITY" && lim != "-INFINITY")
            {
                // The markers ^+^ and ^-^ are removed from lim before substituting.
                lim = lim.Replace("^+^", "").Replace("^-^", "");
                stepHolder.add(this.evaluate(term.str, var, lim).last, string.Concat("Evaluate the limit of #", term.str, "# at #", lim, "#."));
                StepHolder simplified = (new Core.PolyOper(stepHolder.last, this.probInfo)).simplify(false);
                simplified.CreateMoreSteps("Simplify the expression.");
                simplified.CreateMoreSteps("Simplify the expression.");
                stepHolder.merge(simplified);
            }
            else
            {
                // A powered coefficient: a base of at least 1 gives +INFINITY, a smaller one +0;
                // later branches may overwrite this.
                if (term.valu.hasExp())
                {
                    if (term.valu.numOnlyDbl() >= 1)
                    {
                        limitValue = "+INFINITY";
                    }
                    else
                    {
                        limitValue = "+0";
                    }
                }
                if (!term.hasVariableNotInExp(var))
                {
                    if (!term.hasVarInExp(var))
                    {
                        // var does not appear at all, so the term is its own limit.
                        limitValue = term.str;
                    }
                    else if (term.valu.hasVarInExp(var) || term.constant.hasVarInExp(var) || term.hasVarInExp(var) && !term.hasVariable(var))
                    {
                        if (lim != "-INFINITY")
                        {
                            limitValue = "+INFINITY";
                        }
                        else
                        {
                            limitValue = "+0";
                        }
                    }
                    else
                    {
                        limitValue = term.str;
                    }
                }
                else
                {
                    limitValue = string.Concat(limitValue, "*");
                    // var is a base: a compound power leaves limitValue as set so far with a *
                    // appended.
                    powStr = term.getPower(var, 1);
                    if (!term.getPower(var, 1).isCompound)
                    {
                        // Even power: the term's own sign with INFINITY, so -2x^2^ goes to
                        // -INFINITY in both directions. Odd power: the sign flips for a negative
                        // term and again for -INFINITY, so -3x^3^ goes to +INFINITY as x goes to
                        // -INFINITY.
                        if (float.Parse(powStr.str) % 2 == 0)
                        {
                            limitValue = string.Concat(term.oper, "INFINITY");
                        }
                        else if (lim == "-INFINITY")
                        {
                            if (term.isNegative)
                            {
                                limitValue = "+INFINITY";
                            }
                            else
                            {
                                limitValue = "-INFINITY";
                            }
                        }
                        else if (term.isNegative)
                        {
                            limitValue = "-INFINITY";
                        }
                        else
                        {
                            limitValue = "+INFINITY";
                        }
                    }
                }
                // A case that left no value falls back to the term itself.
                if (limitValue == "")
                {
                    limitValue = term.str;
                }
                if (limitValue != "")
                {
                    stepHolder.add(limitValue, string.Concat(new string[] { "As #", var, "# approaches #", lim, "#, #", term.str, "# approaches #", limitValue, "#." }));
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Sorts the variables of the term unless its text is already in
        /// General.Completed.GCompleted.arrangedExpr, a shared collection of texts found to be in
        /// order. A text whose arrangement changes nothing is added there, so later calls on the
        /// same text, in any instance, skip the work.
        /// </summary>
        private StepHolder arrangeExpr()
        {
            StepHolder stepHolder = null;
            if (!General.Completed.GCompleted.arrangedExpr.Contains(this.cExprTxt.str) && this.cExprTxt.hasVariable())
            {
                stepHolder = this.arrangeExprOnce(this.cExprTxt);
                if (stepHolder == null || !(stepHolder.last != ""))
                {
                    General.Completed.GCompleted.arrangedExpr.Add(this.cExprTxt.str);
                }
                else
                {
                    this.cExprTxt = new ExprStr(stepHolder.last);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// A denominator text containing INFINITY turns the whole term into 0 and replaces
        /// cExprTxt; otherwise returns null.
        /// </summary>
        private StepHolder checkDivideByInf()
        {
            StepHolder stepHolder = null;
            if (this.cExprTxt.denominator.str.Contains("INFINITY"))
            {
                stepHolder = new StepHolder();
                stepHolder.add("0", "Any expression divided by #INFINITY# is #0#.");
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
        /// <summary>
        /// A cheap text check for the digit 0 comes first; text without it returns null. A zero
        /// denominator yields a Division by 0 step and sets problemComplete; a zero coefficient on
        /// a term with variables, or a negative zero, yields +0. cExprTxt is not replaced.
        /// </summary>
        private StepHolder checkDivideByZero()
        {
            StepHolder stepHolder = null;
            if (this.cExprTxt.str.IndexOf("0") >= 0)
            {
                stepHolder = new StepHolder();
                if (!this.cExprTxt.denominator.isZero)
                {
                    if (!this.cExprTxt.numerator.valu.isZero || !this.cExprTxt.numerator.hasVariable())
                    {
                        if (this.cExprTxt.numerator.isZero && this.cExprTxt.isNegative)
                        {
                            stepHolder.add("+0", "#-0# is equal to #0#.");
                        }
                    }
                    else
                    {
                        stepHolder.add("+0", "Any term with a coefficient of #0# is #0#.");
                    }
                }
                else
                {
                    stepHolder.add("Division by 0", string.Concat("The problem cannot be solved because the expression #", this.cExprTxt.str, "# has a #0# in the denominator.  Division by #0# is undefined."));
                    stepHolder.problemComplete = true;
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Multiplies a term with i in its denominator by i/i, simplifies the product with
        /// SimplePolyOper and then reduces the powers of i that appear. Returns null when the
        /// denominator has no i.
        /// </summary>
        private StepHolder rationalizeImag()
        {
            StepHolder stepHolder = null;
            string multiplied = null;
            if (this.cExprTxt.denominator.hasImag())
            {
                stepHolder = new StepHolder();
                multiplied = string.Concat(this.cExprTxt.str, "*i/i");
                stepHolder.add(multiplied, string.Concat(new string[] { "To remove the #i# from the denominator, multiply #", this.cExprTxt.str, "# by #i/i#." }));
                StepHolder simplified = (new Core.SimplePolyOper(multiplied, this.probInfo, false, false, false, true, true, false, false, false, false, false, false, false)).simplify();
                simplified.CreateMoreSteps(string.Concat("Simplify the expression #", multiplied, "#."));
                simplified.CreateMoreSteps(string.Concat("Rationalize the denominator of #", this.cExprTxt.str, "# to remove the imaginary term from the denominator."));
                stepHolder.merge(simplified);
                if (stepHolder.last != "")
                {
                    this.cExprTxt = new ExprStr(stepHolder.last);
                }
                // The multiplication can leave i^2^ in the text, which reduceImag turns into -1.
                stepHolder.merge(reduceImag());
                if (stepHolder.last != "")
                {
                    this.cExprTxt = new ExprStr(stepHolder.last);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Reduces powers of i first in the numerator, wrapped by the operator and the denominator,
        /// then in the denominator, whose result is put back as numerator/(...). After each part,
        /// removeParen clears the parentheses that reduceImagOnce places around its result.
        /// </summary>
        private StepHolder reduceImag()
        {
            StepHolder stepHolder = new StepHolder();
            StepHolder parenSteps = null;
            if (this.cExprTxt.numerator.hasImag())
            {
                stepHolder.startPoly = this.cExprTxt.oper;
                if (this.cExprTxt.IsFraction)
                {
                    stepHolder.endPoly = string.Concat("/", this.cExprTxt.denominator.str);
                }
                stepHolder.merge(reduceImagOnce(this.cExprTxt.numerator));
                if (stepHolder.last != "")
                {
                    this.cExprTxt = new ExprStr(stepHolder.last);
                }
                if (stepHolder.last != "")
                {
                    stepHolder.startPoly = "";
                    stepHolder.endPoly = "";
                    // Only runs after the numerator changed; the removeParen steps are grouped
                    // under one explanation.
                    parenSteps = (new CompoundPolyOper(this.cExprTxt.str, this.probInfo)).removeParen();
                    if (parenSteps.last != "")
                    {
                        parenSteps.CreateMoreSteps(string.Concat("Simplify the imaginary term in #", this.cExprTxt.str, "#."));
                        parenSteps.CreateMoreSteps(string.Concat("Simplify the imaginary term in #", this.cExprTxt.str, "#."));
                        stepHolder.merge(parenSteps);
                        this.cExprTxt = new ExprStr(stepHolder.last);
                    }
                }
            }
            if (this.cExprTxt.denominator.hasImag())
            {
                stepHolder.startPoly = "";
                stepHolder.endPoly = "";
                stepHolder.merge(reduceImagOnce(this.cExprTxt.denominator));
                if (stepHolder.last != "")
                {
                    // The reduced denominator is parenthesised under the current numerator before
                    // removeParen tidies it.
                    this.cExprTxt = new ExprStr(string.Concat(this.cExprTxt.numerator.str, "/(", stepHolder.last, ")"));
                }
                if (stepHolder.last != "")
                {
                    stepHolder.startPoly = "";
                    stepHolder.endPoly = "";
                    parenSteps = (new CompoundPolyOper(this.cExprTxt.str, this.probInfo)).removeParen();
                    if (parenSteps.last != "")
                    {
                        parenSteps.CreateMoreSteps(string.Concat("Simplify the imaginary term in #", this.cExprTxt.str, "#."));
                        parenSteps.CreateMoreSteps(string.Concat("Simplify the imaginary term in #", this.cExprTxt.str, "#."));
                        stepHolder.merge(parenSteps);
                        this.cExprTxt = new ExprStr(stepHolder.last);
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Adds explanation steps only. Powers above 4 get the rules for i^2^, i^3^ and i^4^, then
        /// a long division of the power by 4 whose quotient q and remainder r give i^(4q+r)^ =
        /// i^r^; 7 divided by 4 is 1 r 3. Exponent 3 or 4 gets its identity; other powers add
        /// nothing.
        /// </summary>
        private StepHolder reduceImageSteps(MonomialStr term)
        {
            StepHolder stepHolder = new StepHolder();
            PowStr powStr = term.getPower("i", 1);
            if (powStr.toDecimal() > 4)
            {
                ProbStep rulesStep = new ProbStep();
                rulesStep.Add(new Explanation("To calculate any high power of {0}, break the exponent into a factor of {1} and its remainder.", new object[] { new Imaginary(), 4 }));
                rulesStep.Add(new Explanation("{0}", new object[] { "i^2^=-1" }));
                rulesStep.Add(new Explanation("{0}", new object[] { "i^3^=i^2+1^=(i^2^)(i^1^)=(-1)(i)=-i" }));
                rulesStep.Add(new Explanation("{0}", new object[] { "i^4^=i^2+2^=(i^2^)(i^2^)=(-1)(-1)=1" }));
                stepHolder.Add(rulesStep);
                StepHolder divisionSteps = new StepHolder();
                divisionSteps.merge((new SimpleExprOper(string.Concat(powStr, "/4"), this.probInfo)).longDivision());
                divisionSteps.CreateMoreSteps(string.Concat("Divide the power of #i#, #", powStr, "#, by #4# to break the exponent into a factor of #4# and its remainder."));
                stepHolder.merge(divisionSteps);
                string quotient = "";
                string remainder = "";
                string last = "";
                // Long division ends in quotient r remainder text; without r the division is
                // exact, the remainder is 0 and the final step text stays empty.
                if (!divisionSteps.last.Contains("r"))
                {
                    quotient = divisionSteps.last;
                    remainder = "0";
                }
                else
                {
                    quotient = divisionSteps.last.Split("r".ToCharArray())[0];
                    remainder = divisionSteps.last.Split("r".ToCharArray())[1];
                    last = string.Concat(new string[] { "i^", quotient, "*4+", remainder, "^=i^", quotient, "*4^*i^", remainder, "^=1*i^", remainder, "^" });
                }
                stepHolder.add(last, string.Concat(new string[] { "#i# raised to the #", powStr.str, "# power is equal to #i# raised to #", remainder, "# power." }));
            }
            else if (powStr.toDecimal() != 4)
            {
                if (powStr.toDecimal() == 3)
                {
                    stepHolder.add("i^3^=i^2+1^=(i^2^)(i^1^)=(-1)(i)=-i", "Understanding that #i^2^=-1#, It is simple to see that #i^3^=i^2+1^=(i^2^)(i^1^)=(-1)(i)=-i#.");
                }
            }
            else
            {
                stepHolder.add("i^4^=i^2+2^=(i^2^)(i^2^)=(-1)(-1)=1", "Understanding that #i^2^=-1#, It is simple to see that #i^4^=i^2+2^=(i^2^)(i^2^)=(-1)(-1)=1#.");
            }
            return stepHolder;
        }
        /// <summary>
        /// Replaces i^n^ by its value from n mod 4: 1 gives i, 2 gives -1, 3 gives -i, 0 gives 1,
        /// so i^6^ becomes -1. The coefficient's absolute value and the other variables are put
        /// back around it, the result shown in parentheses and simplified. A compound power or
        /// exponent 1 adds only the explanation steps.
        /// </summary>
        private StepHolder reduceImagOnce(MonomialStr term)
        {
            StepHolder stepHolder = new StepHolder();
            string result = "";
            PowStr powStr = term.getPower("i", 1);
            string explain = "";
            stepHolder.merge(reduceImageSteps(term));
            if (!powStr.isCompound && powStr.isNotOne)
            {
                if (double.Parse(powStr.str) % 4 != 0)
                {
                    if (double.Parse(powStr.str) % 4 != 3)
                    {
                        if (double.Parse(powStr.str) % 4 != 2)
                        {
                            if (double.Parse(powStr.str) % 4 == 1)
                            {
                                result = "i";
                                explain = string.Concat(new object[] { "#i# raised to the #", powStr.str, "# power is #i#." });
                            }
                        }
                        else
                        {
                            result = "-1";
                            explain = string.Concat(new object[] { "#i# raised to the #", powStr.str, "# power is #-1#." });
                        }
                    }
                    else
                    {
                        result = "-i";
                        explain = string.Concat(new object[] { "#i# raised to the #", powStr.str, "# power is #-i#." });
                    }
                }
                else
                {
                    result = "";
                    explain = string.Concat(new object[] { "#i# raised to the #", powStr.str, "# power is #1#." });
                }
                // A coefficient other than 1 is joined to the value of the power with *, which the
                // final simplify multiplies out.
                if (!term.valu.isOne)
                {
                    result = string.Concat(term.valu.abs(), "*", result);
                }
                foreach (string variable in term.varList())
                {
                    if (variable == "i")
                    {
                        continue;
                    }
                    result = string.Concat(result, variable, term.getPowerWithCarets(variable));
                }
                result = result.TrimEnd("*".ToCharArray());
                // Remainder 0 with nothing else left gives +1.
                if (result == "")
                {
                    result = "+1";
                }
                stepHolder.startPoly = "(";
                stepHolder.endPoly = ")";
                stepHolder.add(result, explain);
                stepHolder.merge((new Core.PolyOper(result.Replace("*+", "*"), this.probInfo)).simplify(false));
            }
            return stepHolder;
        }
        /// <summary>
        /// Repeats removeFractionOnce while the text is a stacked fraction, replacing cExprTxt and
        /// merging the steps after each level.
        /// </summary>
        private StepHolder removeMultiFraction()
        {
            StepHolder stepHolder = new StepHolder();
            while (this.cExprTxt.isMultiLevel)
            {
                StepHolder fractionSteps = this.removeFractionOnce(this.cExprTxt);
                if (fractionSteps.last == "")
                {
                    continue;
                }
                this.cExprTxt = new ExprStr(fractionSteps.last);
                stepHolder.merge(fractionSteps);
            }
            return stepHolder;
        }
        /// <summary>
        /// Rebuilds one monomial variable by variable. Plain exponents are copied; a zero exponent
        /// drops its variable through a (+1) step; other exponents are simplified inside var^...^;
        /// a logarithm exponent whose base is the variable gives the log's argument.
        /// </summary>
        private StepHolder simplifyExponentsOnce(MonomialStr term)
        {
            string remainingVars;
            StepHolder stepHolder = new StepHolder();
            string result = "";
            // The rebuilt term starts with the operator and, unless it is 1 or -1, the coefficient
            // without sign.
            if (!term.valu.isOne && !term.valu.isNegOne)
            {
                result = string.Concat(result, term.oper, term.valu.absNoSign());
            }
            else
            {
                result = string.Concat(result, term.oper);
            }
            foreach (string variable in term.fullVarList())
            {
                if (!term.get_hasComplexExp(variable) && !term.getPower(variable).insideParen.hasFraction)
                {
                    if (!term.getPower(variable, 1).isZero)
                    {
                        result = string.Concat(result, variable);
                        result = string.Concat(result, term.getPowerWithCarets(variable));
                    }
                    else
                    {
                        string zeroExplain = "Any variable raised to the power of #0# is #1#.";
                        remainingVars = term.getRemainingVars(variable);
                        // Other factors in the term: the 1 is shown in place of the variable and
                        // then removed. The variable alone gives +1.
                        if (result != "+" && result != "" || remainingVars != "")
                        {
                            string withOne = string.Concat(result, "(+1)");
                            stepHolder.endPoly = remainingVars;
                            stepHolder.add(withOne, zeroExplain);
                            // A bare sign left after removing the 1 becomes -1, and a bare *
                            // becomes empty.
                            if (result == "-")
                            {
                                result = "-1";
                            }
                            if (result == "*")
                            {
                                result = "";
                            }
                            stepHolder.add(result, "Remove the factor of #1# from the expression.");
                            stepHolder.CreateMoreSteps(zeroExplain);
                        }
                        else
                        {
                            result = string.Concat(result, "+1");
                            stepHolder.add(result, zeroExplain);
                        }
                    }
                }
                else
                {
                    CompoundExprStr compoundExprStr = new CompoundExprStr(term.getPower(variable, 1).insideParen.getExpr(0).str);
                    if (!compoundExprStr.numerator.hasLogFactor() || !compoundExprStr.numerator.singleFactorOnly() || !compoundExprStr.denominator.frontTerm.isOne || compoundExprStr.denominator.FactorCount != 0)
                    {
                        result = string.Concat(result, variable);
                        PowStr powy = term.getPower(variable, 1);
                        // Single-term exponents without nested powers need no brackets around the
                        // step; otherwise the power's own bracket type is used.
                        if (powy.insideParen.numberOfTerms <= 1 && !powy.insideParen.hasExponent())
                        {
                            stepHolder.startPoly = string.Concat(result, "^");
                            remainingVars = term.getRemainingVars(variable);
                            stepHolder.endPoly = string.Concat("^", remainingVars);
                        }
                        else
                        {
                            stepHolder.startPoly = string.Concat(new string[] { result, "^", powy.getOpenParenType() });
                            remainingVars = term.getRemainingVars(variable);
                            stepHolder.endPoly = string.Concat(powy.getCloseParenType(), "^", remainingVars);
                        }
                        StepHolder exponentSteps = (new Core.PolyOper(powy.insideParen.str, this.probInfo)).simplify(false);
                        stepHolder.merge(exponentSteps);
                        result = string.Concat(new string[] { result, "^", powy.getOpenParenType(), exponentSteps.lastOrOriginal(powy.insideParen.str), powy.getCloseParenType(), "^" });
                    }
                    else
                    {
                        LogTermStr logTermStr = new LogTermStr(compoundExprStr.str);
                        string logExplain = "When the base of a logarithm in the exponent and the base of the exponent are the same, the result is the argument of the logarithm.";
                        // A coefficient other than +1 frames the log result in parentheses.
                        if (term.valu.isOne && term.oper == "+")
                        {
                            stepHolder.startPoly = "";
                            stepHolder.endPoly = "";
                        }
                        else
                        {
                            stepHolder.startPoly = string.Concat(term.valu.str, "(");
                            stepHolder.endPoly = ")";
                        }
                        if (logTermStr.baseIdent == variable)
                        {
                            stepHolder.add(logTermStr.inside.str, logExplain);
                        }
                    }
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Sorts the variables of a term into a fixed order and rebuilds it. Numerator bases go
        /// prime mark first, then other characters by code, then uppercase letters and trig
        /// sub-variables, then codes 8 to 13; denominator bases lowercase then uppercase. A
        /// coefficient of 1 or -1 is dropped. Returns null for text with infinity or when nothing
        /// changed.
        /// </summary>
        private StepHolder arrangeExprOnce(ExprStr expr)
        {
            StepHolder stepHolder = null;
            if (expr.hasInfinity)
            {
                return stepHolder;
            }
            ArrayList lowerVars = new ArrayList();
            ArrayList upperVars = new ArrayList();
            string denominatorTxt = "";
            string arranged = null;
            string explain = "";
            bool removedNegOne = false;
            bool removedOne = false;
            ArrayList primeVars = new ArrayList();
            bool replacedE = false;
            ArrayList specialVars = new ArrayList();
            // e is swapped for A so it sorts with the uppercase group, after the lowercase
            // variables, and is swapped back before the step is recorded; this is done only when A
            // is not already in use.
            if (expr.hasVariable("e") && !expr.hasVariable("A") && !expr.hasTrigSubVars())
            {
                expr = new ExprStr(expr.str.Replace("e", "A"));
                replacedE = true;
            }
            if (expr.numerator.hasVariableNotInExp())
            {
                foreach (string fullVar in expr.numerator.fullVarList())
                {
                    // Convert.ToChar throws unless the string has exactly one character, so each
                    // variable name here must be a single character.
                    char chr = Convert.ToChar(fullVar);
                    // Variables that appear only inside exponents are skipped.
                    if (expr.numerator.hasVarInExp(fullVar) && !expr.numerator.hasVariable(fullVar))
                    {
                        continue;
                    }
                    if (fullVar == "`")
                    {
                        primeVars.Add(Convert.ToInt32(Convert.ToChar(fullVar)));
                    }
                    else if ((Convert.ToInt32(chr) < Convert.ToInt32(Convert.ToChar("A")) || Convert.ToInt32(chr) > Convert.ToInt32(Convert.ToChar("Z"))) && !(new ExprStr(fullVar)).hasTrigSubVars())
                    {
                        if (Convert.ToInt32(chr) < 8 || Convert.ToInt32(chr) > 13)
                        {
                            lowerVars.Add(Convert.ToInt32(chr));
                        }
                        else
                        {
                            specialVars.Add(Convert.ToInt32(chr));
                        }
                    }
                    else
                    {
                        upperVars.Add(Convert.ToInt32(chr));
                    }
                }
                // Each group is sorted by character code, and the groups are appended in the order
                // prime, other, uppercase, codes 8 to 13.
                specialVars.Sort();
                lowerVars.Sort();
                upperVars.Sort();
                // Coefficient 1 or -1: only a minus sign is kept, and the flags pick the
                // explanation.
                if (!(expr.numerator.valu.absNoSign() != "1"))
                {
                    arranged = "";
                    if (expr.numerator.isNegative)
                    {
                        arranged = "-";
                        if (expr.numerator.str.IndexOf("1") >= 0 && expr.numerator.valu.isNegOne)
                        {
                            removedNegOne = true;
                        }
                    }
                }
                else
                {
                    arranged = expr.numerator.valu.str;
                }
                if (expr.numerator.str.IndexOf("1") >= 0 && expr.numerator.isOne)
                {
                    removedOne = true;
                }
                foreach (int code in primeVars)
                {
                    arranged = string.Concat(arranged, Convert.ToChar(code).ToString(), expr.numerator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                }
                foreach (int code in lowerVars)
                {
                    arranged = string.Concat(arranged, Convert.ToChar(code).ToString(), expr.numerator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                }
                foreach (int code in upperVars)
                {
                    arranged = string.Concat(arranged, Convert.ToChar(code).ToString(), expr.numerator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                }
                foreach (int code in specialVars)
                {
                    arranged = string.Concat(arranged, Convert.ToChar(code).ToString(), expr.numerator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                }
                lowerVars.Clear();
                upperVars.Clear();
                specialVars.Clear();
            }
            else
            {
                arranged = expr.numerator.removeMultDot().str;
            }
            // A term after a multiplication keeps its leading *.
            if (expr.oper == "*")
            {
                arranged = string.Concat(expr.oper, arranged);
            }
            if (expr.IsFraction)
            {
                if (expr.denominator.hasVariable())
                {
                    foreach (string variable in expr.denominator.fullVarList())
                    {
                        if (!expr.denominator.hasVariableNotInExp(variable) || !expr.denominator.hasVariableNotInExp(variable))
                        {
                            continue;
                        }
                        char chr = Convert.ToChar(variable);
                        if (Convert.ToInt32(chr) >= Convert.ToInt32(Convert.ToChar("A")) && Convert.ToInt32(chr) <= Convert.ToInt32(Convert.ToChar("Z")) || (new ExprStr(variable)).hasTrigSubVars())
                        {
                            upperVars.Add(Convert.ToInt32(Convert.ToChar(variable)));
                        }
                        else
                        {
                            lowerVars.Add(Convert.ToInt32(Convert.ToChar(variable)));
                        }
                    }
                    lowerVars.Sort();
                    upperVars.Sort();
                    // The denominator coefficient is written without its sign before the sorted
                    // denominator variables.
                    denominatorTxt = expr.denominator.valu.ToValueRemoveOne().absNoSign();
                    foreach (int code in lowerVars)
                    {
                        denominatorTxt = string.Concat(denominatorTxt, Convert.ToChar(code).ToString(), expr.denominator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                    }
                    foreach (int code in upperVars)
                    {
                        denominatorTxt = string.Concat(denominatorTxt, Convert.ToChar(code).ToString(), expr.denominator.getPowerWithCarets(Convert.ToString(Convert.ToChar(code))));
                    }
                    lowerVars.Clear();
                    upperVars.Clear();
                }
                else
                {
                    denominatorTxt = expr.denominator.str;
                }
                arranged = string.Concat(arranged, "/", denominatorTxt);
            }
            // A step is recorded only when the sorted text differs from the input, ignoring the
            // leading operator.
            if ((new ExprStr(arranged)).removeFrontOper() != expr.removeFrontOper())
            {
                arranged = (new ExprStr(arranged)).addplus();
                if (replacedE)
                {
                    arranged = arranged.Replace("A", "e");
                }
                if (removedOne)
                {
                    explain = string.Concat(new object[] { "Remove the #", 1, "# from #", expr.str, "#." });
                }
                else if (removedNegOne)
                {
                    explain = string.Concat("Remove the #-1# from #", expr.str, "#.");
                }
                else
                {
                    explain = string.Concat(new string[] { "Arrange the variables alphabetically within the expression #", expr.str, "#.  This is the standard way of writing an expression." });
                }
                if (arranged != "")
                {
                    stepHolder = new StepHolder();
                    stepHolder.add(arranged, explain);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Flattens one level of a stacked fraction by moving the inner denominator into a product:
        /// text a/b/c becomes a/(b*c), and a/b/c/d becomes a/(b*c)/d; the result is then
        /// simplified.
        /// </summary>
        private StepHolder removeFractionOnce(ExprStr expr)
        {
            StepHolder stepHolder = new StepHolder();
            string result = "";
            ExprStr denominatorExpr = new ExprStr(expr.denominator.str);
            ExprStr innerExpr = new ExprStr(denominatorExpr.denominator.str);
            result = string.Concat(expr.numerator.str, "/(", denominatorExpr.numerator.str, "*");
            Explanation explanation = new Explanation("Remove the multi-level fraction by breaking it into two fractions, one divided by the other. Dividing by a fraction is the same as multiplying by its reciprocal.", new object[0]);
            if (!innerExpr.IsFraction)
            {
                StepHolder simplified = new StepHolder();
                result = string.Concat(result, innerExpr.numerator.str, ")");
                ProbStep probStep = new ProbStep();
                probStep.Add(explanation);
                probStep.Add(new Explanation("{0}", new object[] { result }));
                stepHolder.Add(probStep);
                simplified = (new Core.PolyOper(result, this.probInfo)).simplify(false);
                stepHolder.merge(simplified);
            }
            else
            {
                ExprStr innerDenominator = new ExprStr(innerExpr.denominator.str);
                result = string.Concat(new string[] { result, innerExpr.numerator.str, ")/", innerExpr.denominator.str });
                if (innerDenominator.IsFraction)
                {
                    // A further level below is carried as a suffix so the displayed steps keep it.
                    stepHolder.endPoly = string.Concat(stepHolder.endPoly, "/", innerDenominator.denominator.str);
                }
                ProbStep probStep = new ProbStep();
                probStep.Add(explanation);
                probStep.Add(new Explanation("{0}", new object[] { result }));
                stepHolder.Add(probStep);
                StepHolder simplified = new StepHolder();
                simplified = (new Core.PolyOper(result, this.probInfo)).simplify(false);
                stepHolder.merge(simplified);
            }
            return stepHolder;
        }
        /// <summary>
        /// Converts a fraction to a mixed number by long division. The sign is removed first and
        /// restored by negating the result; the whole part and remainder are read from the quotient
        /// r remainder text of the last division step, so 7/3 gives 2 r 1 and 2 1/3. No
        /// mixed-number step is added when the division is exact or the parts are not unsigned
        /// integers.
        /// </summary>
        public StepHolder toMixedNumber()
        {
            global::Solver2.Node node;
            StepHolder stepHolder = new StepHolder();
            bool isNegative = false;
            if (this.cExprTxt.isNegative)
            {
                isNegative = true;
                this.cExprTxt = new ExprStr(this.cExprTxt.abs());
            }
            // Sets the text on the current ExprStr object itself rather than replacing it.
            this.cExprTxt.str = (new Core.PolyOper(this.cExprTxt.str, this.probInfo)).removeExtraParen().lastOrOriginal(this.cExprTxt.str);
            stepHolder.merge(this.longDivision());
            if (stepHolder.last.IndexOf("r") >= 0)
            {
                // "+r" and # signs are removed so the text splits on r into whole part and
                // remainder.
                string[] parts = stepHolder.last.Replace("+r", "r").Replace("#", "").Split("r".ToCharArray());
                string wholeTxt = parts[0].Trim(" ".ToCharArray());
                string remainderTxt = parts[1].Trim(" ".ToCharArray());
                uint whole = 0;
                uint remainder = 0;
                if (uint.TryParse(wholeTxt, out whole) && uint.TryParse(remainderTxt, out remainder))
                {
                    // uint.Parse throws unless the denominator text is a non-negative integer.
                    global::Solver2.Factors.MixedNumber mixedNumber = new global::Solver2.Factors.MixedNumber(whole, remainder, uint.Parse(this.cExprTxt.denominator.str), null, null);
                    if (isNegative)
                    {
                        node = mixedNumber.Negate();
                    }
                    else
                    {
                        node = mixedNumber;
                    }
                    ProbStep mixedStep = new ProbStep();
                    mixedStep.Add(new Explanation("Use the long division solution to convert the original fraction {0} to a mixed number. The whole number portion of the mixed number will be the number of times the denominator of the original fraction divides evenly into the numerator of the original fraction {1}, and the fraction portion of the mixed number will be the remainder of the original fraction division {2} over the denominator of the original fraction {3}", new object[] { new ParenthesesLiteral(SolverParser.MakeNode(this.cExprTxt.str), null, false, false, false, null, null), new ParenthesesLiteral(SolverParser.MakeNode(whole.ToString()), null, false, false, false, null, null), new ParenthesesLiteral(SolverParser.MakeNode(remainder.ToString()), null, false, false, false, null, null), new ParenthesesLiteral(SolverParser.MakeNode(this.cExprTxt.denominator.str), null, false, false, false, null, null) }));
                    mixedStep.Add(new Explanation("{0}", new object[] { node }));
                    stepHolder.Add(mixedStep);
                }
            }
            return stepHolder;
        }
        /// <summary>
        /// Shows the long division of a numeric fraction step by step. A Fraction or Division node
        /// with rational parts is accepted; a zero divisor yields an Undefined step, and other
        /// non-rational input throws ArgumentException. A decimal divisor is shifted to a whole
        /// number first. The last step is quotient r remainder, or the quotient alone.
        /// </summary>
        public StepHolder longDivision()
        {
            global::Solver2.Node node = SolverParser.MakeNode(this.cExprTxt.str);
            StepHolder stepHolder = new StepHolder();
            RationalNumber divisor = null;
            RationalNumber dividend = null;
            global::Solver2.Operators.BinaryOperators.Fraction fraction = node as global::Solver2.Operators.BinaryOperators.Fraction;
            if (fraction != null)
            {
                divisor = fraction.Denominator as RationalNumber;
                dividend = fraction.Numerator as RationalNumber;
            }
            global::Solver2.Operators.BinaryOperators.Division division = node as global::Solver2.Operators.BinaryOperators.Division;
            if (division != null)
            {
                divisor = division.Divisor as RationalNumber;
                dividend = division.Dividend as RationalNumber;
            }
            ProbStep item;
            if (divisor != null && divisor.IsZero())
            {
                StepHolder undefinedSteps = new StepHolder();
                item = new ProbStep();
                item.Add(new Explanation("Any number divided by {0} is undefined.", new object[] { RationalNumber.Zero }));
                item.Add(new Explanation("Undefined", new object[0]));
                undefinedSteps.Add(item);
                return undefinedSteps;
            }
            if (divisor == null || dividend == null)
            {
                throw new ArgumentException("Rational dividend and divisor expected.");
            }
            // The unshifted division is kept for the first displayed step.
            LongDivision originalDivision = new LongDivision(dividend, divisor);
            string zeros = "";
            // k decimal places in the divisor append k zeros to 1, so 7.5/0.25 multiplies both by
            // 100 and gives 750/25.
            if ((new ExprStr(divisor.ToString())).hasDecimal())
            {
                int length = divisor.ToString().Split(".".ToCharArray())[1].Length;
                for (int i = 1; i <= length; i++)
                {
                    zeros = string.Concat(zeros, "0");
                }
                dividend = new RationalNumber(Convert.ToDecimal((new Core.PolyOper(string.Concat(new object[] { dividend, "*1", zeros }), this.probInfo)).simplify(false).toDecimal()), 0, false, null, null);
                divisor = new RationalNumber(Convert.ToDecimal((new Core.PolyOper(string.Concat(new object[] { divisor, "*1", zeros }), this.probInfo)).simplify(false).toDecimal()), 0, false, null, null);
            }
            LongDivision shiftedDivision = new LongDivision(dividend, divisor);
            item = new ProbStep();
            item.Add(new Explanation("Set up the division problem in long division format.", new object[0]));
            item.Add(originalDivision.GetExplanation());
            stepHolder.Add(item);
            item = new ProbStep();
            item.Add(new Explanation("Move the decimal the same amount of places in both numbers until the divisor is a whole number.", new object[0]));
            item.Add(shiftedDivision.GetExplanation());
            stepHolder.Add(item);
            bool leadingDigits = true;
            RationalNumber remainder = RationalNumber.Zero;
            int maxIndex = shiftedDivision.Grid.GetRow(1).MaxIndex();
            // The loop runs while the quotient position is within the dividend row. Leading digits
            // whose partial remainder is below the divisor put a 0 in the quotient without a step;
            // after the first real digit each pass brings down a dividend digit, divides,
            // multiplies back and subtracts.
            while (shiftedDivision.QuotientOffset <= maxIndex)
            {
                if (!leadingDigits)
                {
                    shiftedDivision.PullDownDividendDigit();
                    item = new ProbStep();
                    item.Add(new Explanation("Bring down the next number of the dividend.", new object[0]));
                    item.Add(shiftedDivision.GetExplanation());
                    stepHolder.Add(item);
                }
                remainder = shiftedDivision.GetRemainder();
                if (remainder.Value < shiftedDivision.Divisor.Value && leadingDigits)
                {
                    shiftedDivision.PushQuotient(new NodeCell(RationalNumber.Zero), false);
                }
                else
                {
                    leadingDigits = false;
                    // Digit and remainder use the shifted divisor: partial remainder 17 and
                    // divisor 5 give digit 3, multiple 15 and difference 2.
                    RationalNumber digit = (RationalNumber)decimal.Truncate(remainder.Value / divisor.Value);
                    RationalNumber multiple = new RationalNumber(digit.Value * divisor.Value, 0, false, null, null);
                    RationalNumber difference = (RationalNumber)decimal.Truncate(remainder.Value % divisor.Value);
                    shiftedDivision.PushQuotient(new NodeCell(digit), true);
                    item = new ProbStep();
                    item.Add(new Explanation("Divide {0} by {1} to get {2}.  Place this next digit in the quotient on top of the division symbol.", new object[] { remainder, divisor, digit }));
                    item.Add(shiftedDivision.GetExplanation());
                    stepHolder.Add(item);
                    shiftedDivision.AddRow(multiple, true);
                    item = new ProbStep();
                    item.Add(new Explanation("Multiply the newest quotient digit ({0}) by the divisor {1}.", new object[] { digit, divisor }));
                    item.Add(shiftedDivision.GetExplanation());
                    stepHolder.Add(item);
                    shiftedDivision.AddRow(difference, false);
                    item = new ProbStep();
                    item.Add(new Explanation("Subtract {0} from {1} to get {2}.", new object[] { multiple, remainder, difference }));
                    item.Add(shiftedDivision.GetExplanation());
                    stepHolder.Add(item);
                    remainder = difference;
                }
            }
            // A non-zero final remainder is written as quotient r remainder, the form
            // toMixedNumber and reduceImageSteps split on r.
            if (!remainder.Equals(RationalNumber.Zero))
            {
                item = new ProbStep();
                item.Add(new Explanation("The result of division of {0} is {1} with a remainder of {2}.", new object[] { node, shiftedDivision.GetQuotient(), remainder }));
                item.Add(new Explanation("{0} {1} {2}", new object[] { shiftedDivision.GetQuotient(), "r", remainder }));
                stepHolder.Add(item);
            }
            else
            {
                item = new ProbStep();
                item.Add(new Explanation("The result of division of {0} is {1}.", new object[] { node, shiftedDivision.GetQuotient() }));
                item.Add(new Explanation("{0}", new object[] { shiftedDivision.GetQuotient() }));
                stepHolder.Add(item);
            }
            return stepHolder;
        }
        /// <summary>
        /// When numerator and denominator coefficients share a numeric base and at least one has a
        /// power, writes one power of that base with the exponent difference, 3^5^x over 3^2^y as 3
        /// raised to (5)-(2) times x over y, then simplifies. Returns null for stacked fractions or
        /// differing bases.
        /// </summary>
        public StepHolder reduceValues()
        {
            StepHolder stepHolder = null;
            if (!this.cExprTxt.isMultiLevel && this.cExprTxt.IsFraction && (this.cExprTxt.numerator.valu.hasExp() || this.cExprTxt.denominator.valu.hasExp()) && this.cExprTxt.numerator.valu.numOnly() == this.cExprTxt.denominator.valu.numOnly())
            {
                stepHolder = new StepHolder();
                string exponentDiff = string.Concat(new string[] { "(", this.cExprTxt.numerator.valu.power(true).str, "-(", this.cExprTxt.denominator.valu.power(true).insideParen.str, "))" });
                string combined = string.Concat(new object[] { this.cExprTxt.numerator.valu.numOnly(), "^", exponentDiff, "^", this.cExprTxt.numerator.vars });
                if (this.cExprTxt.denominator.vars != "")
                {
                    combined = string.Concat(combined, "/", this.cExprTxt.denominator.vars);
                }
                stepHolder.add(combined, "Subtract the exponent from the denominator from the exponent of the numerator for the same base");
                StepHolder simplified = (new Core.PolyOper(combined, this.probInfo)).simplify(false);
                stepHolder.merge(simplified);
                this.cExprTxt = new ExprStr(stepHolder.last);
            }
            return stepHolder;
        }
    }
}
