/*
 * Works on a comma-separated system of function definitions plus one operation and produces
 * step-by-step explanations as StepHolder objects. Solve is the entry point for evaluation work:
 * piecewise input goes straight to PiecewiseFunctionOper; otherwise Simplify runs first and may
 * replace the parsed system, then exactly one of composition (Composite followed by
 * OperationValue), derivative, inverse, or evaluation plus function arithmetic runs. The parsed
 * system and the composed expression are shared fields, so Composite must run before
 * OperationValue in composition mode. A second group compares two equations to describe a graph
 * transformation, gated by SimilarFunctionsType and dispatched by DescribeTransformation on the
 * shape of the first equation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.AbsoluteValue;
using Solver.Core;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Functions.FunctionAndEquation;
using Solver.General;
using Solver.Input;
using Solver.Points;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Addition = Solver2.Operators.BinaryOperators.Addition;

namespace Solver.Functions
{
    /// <summary>
    /// Each public method appends explanation steps to a fresh StepHolder and returns it; callers
    /// merge these into a larger result, so the startPoly and endPoly prefixes set here are reset
    /// before returning where they would otherwise leak into the caller's display.
    /// </summary>
    class MultipleFunctionOper
    {
        /// <summary>
        /// Parsed form of the whole input system. It is not read-only: Simplify replaces it with
        /// the simplified text, and the evaluation loop in OperationValue rebuilds it after every
        /// substituted call. Methods called later on the same instance therefore see the rewritten
        /// system, not the constructor input.
        /// </summary>
        private FunctionSystemStr _cMultiFuncTxt;
        /// <summary>
        /// Expression produced by Composite with the outermost function name and its opening
        /// parenthesis stripped. It stays null until Composite has run, so OperationValue in
        /// composition mode depends on Composite being called first, as Solve does.
        /// </summary>
        private string _completedFog;

        /// <summary>
        /// Filled by the non-composition branch of OperationValue with one entry per function name:
        /// the evaluated result when the function had an operation value, otherwise its original
        /// right side. Dictionary.Add throws on a key that is already present, so that branch can
        /// fill it only once per instance.
        /// </summary>
        private readonly Dictionary<string, string> _updatedValFunctions = new Dictionary<string, string>();

        /// <summary>
        /// Problem settings handed unchanged to every operator object this class creates, except
        /// where a static helper builds its own empty ProblemInfo.
        /// </summary>
        private readonly ProblemInfo _probInfo;

        /// <summary>
        /// The raw input is parsed immediately, so all later methods work on the FunctionSystemStr
        /// view of it rather than on the string.
        /// </summary>
        public MultipleFunctionOper(string ins, ProblemInfo pInfo)
        {
            _cMultiFuncTxt = new FunctionSystemStr(ins);

            _probInfo = pInfo;
        }

        /// <summary>
        /// Walks the system equation by equation and simplifies each function definition with
        /// FunctionOper.Solve. For every definition it frames the substeps with the text already
        /// processed (startPoly) and the remaining equations (endPoly), so the displayed steps read
        /// as edits inside the full system. Non-function entries are appended to the running text
        /// unchanged.
        /// </summary>
        public StepHolder Simplify()
        {
            var finalAnsm = new StepHolder();

            // Running display text of the system so far; definitions are joined with the <N> and
            // <n> markers and non-function entries are appended directly without a separator.
            var origFunc = "";
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                if (cEq.isFunction())
                {
                    // Once at least one entry has been processed, the prefix ends with <N> so the
                    // definition being simplified appears as a new segment after the earlier ones;
                    // on the first definition the prefix is empty and only the remaining equations
                    // are shown after it.
                    if (origFunc != "")
                    {
                        finalAnsm.startPoly = origFunc + "<N>";
                        finalAnsm.endPoly = _cMultiFuncTxt.getRemainingEquations(cEq, false);
                    }
                    else
                    {
                        finalAnsm.startPoly = origFunc;
                        finalAnsm.endPoly = _cMultiFuncTxt.getRemainingEquations(cEq, false);
                    }
                    // Each definition is simplified independently; the resulting steps are merged
                    // into the shared holder, which keeps the startPoly and endPoly just set.
                    var temp = new FunctionOper(cEq.str, _probInfo).Solve();
                    finalAnsm.merge(temp);

                    // If Solve produced no step, last is empty and the definition is carried
                    // forward as written; otherwise its simplified form replaces it in the running
                    // text.
                    if (temp.last != "")
                    {
                        if (origFunc == "")
                            origFunc = origFunc + temp.last;
                        else
                            origFunc = origFunc + "<N>" + temp.last + "<n>";
                    }
                    else
                    {
                        if (origFunc == "")
                            origFunc = origFunc + cEq.str;
                        else
                            origFunc = origFunc + "<N>" + cEq.str + "<n>";
                    }
                }
                else
                {
                    // Entries that are not function definitions, such as the operation to perform,
                    // are kept verbatim in the running text.
                    origFunc = origFunc + cEq.str;
                }
            }

            // When any simplification happened, the system is reparsed from the last step so
            // Composite, Derivative, Inverse and the evaluation methods operate on the simplified
            // definitions. With no steps the field keeps the constructor input.
            if (finalAnsm.last != "")
                _cMultiFuncTxt = new FunctionSystemStr(finalAnsm.last);

            return finalAnsm;
        }

        /// <summary>
        /// Differentiates the function named in the parsed derivative request and then evaluates
        /// the derivative at the value attached to that function's name. A derivative order of 1
        /// uses Derivative with the function's own variable; any higher order goes through
        /// NthDerivative, for example order 3 calls NthDerivative(3).
        /// </summary>
        public StepHolder Derivative()
        {
            var steps = new StepHolder();
            // The function text is looked up by the name recorded as the derivative target, not by
            // position, so the target may be any definition in the system.
            var eq1 = new FunctionStr(_cMultiFuncTxt.getFunction(_cMultiFuncTxt.derivativeFunc));
            var funcOper = new FunctionOper(eq1.str, _probInfo);
            if (_cMultiFuncTxt.derivativeNumber == 1)
                steps.merge(funcOper.Derivative(eq1.Var, 1));
            else
                steps.merge(funcOper.NthDerivative(_cMultiFuncTxt.derivativeNumber));

            // The last step holds the derivative; a new FunctionOper is built from it and
            // evaluated at the operation value keyed by the original function name, so the
            // evaluation uses the derivative, not the original function.
            steps.merge(new FunctionOper(steps.last, _probInfo).Evaluate(_cMultiFuncTxt.get_operationValue(eq1.FuncName).str, false));
            return steps;
        }

        /// <summary>
        /// For every function listed as needing an inverse, computes the inverse with
        /// FunctionOper.Inverse and, when an evaluation point is attached under the key name^-1^,
        /// substitutes that point into the inverse and simplifies. Each function's steps are
        /// appended in list order.
        /// </summary>
        public StepHolder Inverse()
        {
            var steps = new StepHolder();
            // inverses may list several names; each is handled independently and the shared holder
            // accumulates all of their steps.
            foreach (string funcName in _cMultiFuncTxt.inverses)
            {
                var eq1 = new FunctionStr(_cMultiFuncTxt.getFunction(funcName));
                var funcOper = new FunctionOper(eq1.str, _probInfo);
                var temp = funcOper.Inverse();
                steps.merge(temp);

                // The operation value is keyed by the inverse notation, so an inverse without an
                // evaluation point returns an empty string and only the inverse derivation is
                // shown.
                var allExpon = _cMultiFuncTxt.get_operationValue(funcName + "^-1^").str;
                if (allExpon != "")
                {
                    // Later steps for this evaluation display behind a prefix such as f^-1^(3)=
                    // when funcName is f and the point is 3.
                    steps.startPoly = funcName + "^-1^(" + allExpon + ")=";
                    // The last step is the inverse equation; only its right side is taken and the
                    // original function variable is replaced by the evaluation point.
                    var subValue = new CompoundPolyStr(new EquationStr(steps.last).RightSide.str).Substitute(eq1.Var, allExpon, false);
                    steps.add(subValue, "Evaluate the inverse #" + funcName + "^-1^# at #" + eq1.Var + "=" + allExpon + "#.", "", "", false, false, false, false, "", 1);

                    // The substituted expression is simplified separately and its steps are
                    // relabelled with one explanation before merging.
                    var tempAnsSteps = new PolyOper(subValue, _probInfo).simplify(false);
                    tempAnsSteps.CreateMoreSteps("Simplify the function.");
                    steps.merge(tempAnsSteps);
                }

                // Clearing the prefix keeps the next function's inverse steps from being shown
                // behind this function's evaluation prefix.
                steps.startPoly = "";
            }
            return steps;
        }

        /// <summary>
        /// Main dispatcher. The order matters: piecewise input returns before Simplify because it
        /// is handled as a whole, and Simplify runs before every other branch because it replaces
        /// the parsed system. Composition mode always evaluates without synthetic division,
        /// ignoring evalWithSynDiv. Only one of the composition, derivative, inverse or
        /// plain-evaluation branches runs.
        /// </summary>
        public StepHolder Solve(bool evalWithSynDiv)
        {
            var finalresult = new StepHolder();

            // Piecewise systems bypass all other processing and return immediately with only
            // PiecewiseFunctionOper.Evaluate steps.
            if (_cMultiFuncTxt.isPiecewise)
            {
                finalresult.merge(new PiecewiseFunctionOper(_cMultiFuncTxt.str, _probInfo).Evaluate());
                return finalresult;
            }

            finalresult.merge(Simplify());

            // Composite must precede OperationValue here because Composite sets the composed
            // expression that OperationValue substitutes into.
            if (_cMultiFuncTxt.isFogMode())
            {
                finalresult.merge(Composite());
                finalresult.merge(OperationValue(false));
            }
            else if (_cMultiFuncTxt.derivativeNumber > 0)
                finalresult.merge(Derivative());
            else if (_cMultiFuncTxt.inverses.Count > 0)
                finalresult.merge(Inverse());
            else
            {
                // Plain mode first evaluates any functions that have values attached, then
                // combines the functions as the operation requests.
                finalresult.merge(OperationValue(evalWithSynDiv));

                finalresult.merge(RunOperation());

                // The result of the combined operation is evaluated at the oper value only when
                // that value exists and carries parentheses; the last step so far, normally
                // RunOperation's simplified result, is the expression that gets evaluated.
                if (_cMultiFuncTxt.get_operationValue("oper").str != "" && _cMultiFuncTxt.get_operationValue("oper").hasParen)
                    finalresult.merge(RunFuncOperVal(finalresult.last));
            }

            // graphInput set by inner methods, such as RunOperation, is discarded so the returned
            // result carries no graph input.
            finalresult.graphInput = "";
            return finalresult;
        }

        /// <summary>
        /// Substitutes the operation value into a finished expression and simplifies. The variable
        /// replaced is always the one of the first function definition, and the replacement text is
        /// the raw oper value, so for input 2x+1 with variable x and value 3, Substitute replaces x
        /// by 3 before PolyOper simplifies.
        /// </summary>
        public StepHolder RunFuncOperVal(string ins)
        {
            var finalresult = new StepHolder();

            // Only the first definition decides which variable is replaced, so a result that uses
            // another variable is left unchanged by the substitution.
            var var = new FunctionStr(_cMultiFuncTxt.functions.get_equation(0).str).Var;
            var valFunc = _cMultiFuncTxt.get_operationValue("oper").str;

            var cPoly = new PolyStr(ins);

            // The false flag is passed through to Substitute unchanged, as in the other
            // substitution calls in this class.
            var val = cPoly.Substitute(var, valFunc, false);
            finalresult.add(val, "Evaluate the result at #" + var + "=" + valFunc + "#.", "", "", false, false, false, false, "", 1);

            var valAns = new PolyOper(val, _probInfo).simplify(false);

            finalresult.merge(valAns);

            return finalresult;
        }

        /// <summary>
        /// Performs arithmetic between functions, such as f+g or f/g at an argument. The last
        /// system entry is the operation; it is distributed, rewritten from the internal call
        /// notation into name(argument) form, and every call in it is evaluated through
        /// FunctionAndEquationOper and spliced back in. Finally each function designator is
        /// replaced by its parenthesized definition to build the composed expression, which is
        /// simplified. A two-entry system holding an inverse request short-circuits to
        /// PolyFunctionEquationOper.Inverse.
        /// </summary>
        public StepHolder RunOperation()
        {
            var finalresult = new StepHolder(); //THIS IS THE STEP HOLDER TO RETURN

            var operation = "";
            var completeFunc = "";

            var tempSteps = new StepHolder();

            // First non-constant variable of the first equation's right side; it is empty when
            // that right side is constant and is then filled from the first definition found
            // later.
            var var = _cMultiFuncTxt.get_equation(0).RightSide.getVarNoConstants(0);
            // Collects each definition's name(argument) text converted from the internal notation;
            // the conversion is the same one used for funcOper further down.
            var origFuncName = new Collection<string>();
            var funcOper = "";
            var numerator = "";
            var denominator = "";
            var funcExprInSolver3Format = "";
            var varInFunc = "";
            var cFuncDict = new Dictionary<string, string>();
            //create a collection of names of all functions in the fog operation
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                // Assigned on every pass, so after the loop operation holds the text of the last
                // entry in the system, which is the expression that combines the functions.
                operation = cEq.str;
                if (cEq.isFunction())
                {
                    // Converts the internal call form to plain notation: <O> is dropped, <o>
                    // becomes a closing parenthesis, the comma becomes an opening one and plus
                    // signs vanish, so <O>f,x<o> becomes f(x).
                    origFuncName.Add(cEq.LeftSide.str.Replace("<O>", "").Replace("<o>", ")").Replace(",", "(")
                        .Replace("+", ""));
                }
            }
            // If DistributeValue produces no step, lastOrOriginal on the next line falls back to
            // the undistributed operation text.
            finalresult.merge(new PolyOper(operation, _probInfo).DistributeValue(), "Simplify the function operation.");
            // The pattern matches two internal calls joined by one of + - * / ÷ and rewrites them
            // as name(arg)op name(arg), so <O>f,x<o>*<O>g,x<o> becomes f(x)*g(x). Afterwards
            // doubled signs collapse: ++ and -- become +, while -+ and +- become -.
            operation = Regex.Replace(finalresult.lastOrOriginal(operation),
                @"<O>([\+-]*[a-zA-Z]),([\+-]*[a-z0-9\+\-\*\/\÷]+)<o>([\+\-\*\/\÷])<O>([\+-]*[a-zA-Z]),([\+-]*[a-z0-9\+\-\*\/\÷]+)<o>", "$1($2)$3$4($5)").Replace("++", "+").Replace("--", "+")
                .Replace("-+", "-").Replace("+-", "-");

            // Snapshot of the operation before designators and values are substituted; it is
            // quoted in the explanation of the composition step.
            var prevOper = operation;
            var funcStr = "";

            // Becomes true once an entry that is an inverse request without a right side has been
            // seen; funcStr holds the most recent definition seen at that point, and is still
            // empty if the inverse entry comes before every definition.
            var invOccurred = false;
            foreach (var cEq in _cMultiFuncTxt.getAllEq())

            {
                if (cEq.isFunction())
                    funcStr = cEq.str;
                else if (cEq.IsFuncInverseNoRightSide)
                    invOccurred = true;

                // The system is reparsed on each pass to count its entries; a system of exactly
                // one definition plus one inverse request is answered by the inverse alone and the
                // rest of the method is skipped. The single & evaluates both operands every time.
                if ((new EquationSystemStr(_cMultiFuncTxt.str).getAllEq().Count == 2) & invOccurred)
                {
                    finalresult.merge(new PolyFunctionEquationOper(funcStr, _probInfo).Inverse());
                    return finalresult;
                }
            }

            // Replaces every call text in the operation with the designator returned by
            // GetFunctionName, so later passes can look definitions up by name.
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                if (cEq.isFunction())
                {
                    // Same conversion as above, turning the definition's left side into
                    // name(argument) form.
                    funcOper = cEq.LeftSide.str.Replace("<O>", "").Replace("<o>", ")").Replace(",", "(").Replace("+", "");
                    // The argument inside the parentheses is prefixed with a plus sign, so f(x)
                    // becomes f(+x). String.Replace changes every occurrence of the argument text
                    // within the call text, not only the one inside the parentheses.
                    funcOper = funcOper.Replace(new FactorStr(funcOper).insideParen.str,
                        "+" + new FactorStr(funcOper).insideParen.str);
                    // Every occurrence of the call text in the operation is replaced, not only the
                    // first.
                    operation = operation.Replace(funcOper, new FunctionStr(funcOper).GetFunctionName(funcOper));
                }
            }
            // The designator dictionary and scratch strings are reset before being rebuilt from
            // the definitions.
            cFuncDict = new Dictionary<string, string>();
            funcExprInSolver3Format = "";
            varInFunc = "";
            var completeFuncBuild = "";
            //create a dictionary of functions with their function designator
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                if (cEq.isFunction())
                {
                    // Each definition contributes its designator and right side; Dictionary.Add
                    // throws if two definitions produce the same designator.
                    var cFunc = new FunctionStr(cEq.str);
                    if (var == "") var = cFunc.Var;
                    varInFunc = cFunc.GetFunctionName(cEq.str);
                    funcExprInSolver3Format = new FunctionStr(cEq.str).RightSide.str;
                    // The stored value is the right side of the definition, which is what gets
                    // wrapped in parentheses when designators are replaced later.
                    cFuncDict.Add(varInFunc, funcExprInSolver3Format);
                    // Right sides joined by underscores, trailing one trimmed at the end; this
                    // becomes graphInput so each function can be drawn.
                    completeFuncBuild = completeFuncBuild + cEq.RightSide.str + "_";
                }
            }
            //substituting each function and its value in the dictionary
            foreach (var cEq in new PolyStr(operation).getExprAll())
            {
                // Changing cEq.str alters only the term object being inspected: a leading
                // multiplication sign is dropped and ÷ becomes / so the fraction test and
                // numerator and denominator access work. The operation string itself keeps its
                // original characters.
                if (cEq.str.StartsWith("*")) cEq.str = cEq.str.TrimStart('*');

                if (cEq.str.Contains("÷")) cEq.str = cEq.str.Replace("÷", "/");


                // Fraction terms are handled piecewise: a call in the numerator and a call in the
                // denominator are each evaluated and spliced back separately.
                if (new ExprStr(cEq.str).IsFraction)
                {
                    numerator = new ExprStr(cEq.str).numerator.str;
                    // Extra parentheses around the denominator are removed first; when that
                    // produces no step, last is empty and the raw denominator is used instead.
                    denominator = new PolyOper(new ExprStr(cEq.str).denominator.str, _probInfo).removeExtraParen().last;
                    if (denominator == "")
                        denominator = new ExprStr(cEq.str).denominator.str;

                    // A numerator containing parentheses is treated as a function call; the name
                    // is taken after trimming a leading minus so a negated call still resolves.
                    if (new EquationStr(numerator).hasParen)
                    {
                        funcOper = new FunctionStr(numerator.TrimStart('-')).GetFunctionName(numerator.TrimStart('-'));
                        // If the definition's right side has a variable, that variable is used for
                        // the definition built here; a constant definition falls back to the
                        // system-wide variable. The indexer throws KeyNotFoundException when the
                        // call names a function that has no definition.
                        if (new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) != "")
                        {
                            // The input to FunctionAndEquationOper has the form
                            // name(var)=definition,call. The explanation shows the name followed
                            // by the text after the first occurrence of that name in the
                            // numerator, with its leading operator removed.
                            tempSteps.merge(
                                new FunctionAndEquationOper(
                                    funcOper + "(" + new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) + ")=" +
                                    cFuncDict[funcOper] + "," + numerator, _probInfo).Evaluate(), "Evaluate #" +
                                funcOper + new ExprStr(numerator.Replace(funcOper, "?").Split('?')[1]).removeFrontOper() +
                                "#.");
                        }
                        else
                        {
                            // Constant definitions are written as name(var)=constant so
                            // FunctionAndEquationOper still receives a function of a variable. The
                            // existing comment below applies: a coefficient other than 1 or -1 is
                            // kept in front of the parenthesized result.
                            tempSteps.merge(
                                new FunctionAndEquationOper(funcOper + "(" + var + ")=" + cFuncDict[funcOper] + "," + numerator,
                                    _probInfo).Evaluate(), "Evaluate #" + new ExprStr(numerator).removeFrontOper() + "#.");
                        }
                        //if coefficient is 1 or -1, only parentheses around the function evaluation. if not both parentheses and a number in front
                        if (new ExprStr(numerator).coefficient != "" && new ExprStr(numerator).coefficient != "-1" &&
                            new ExprStr(numerator).coefficient != "+1" && new ExprStr(numerator).coefficient != "1")
                            operation = operation.Replace(new ExprStr(numerator).removeFrontOper(),
                                new ExprStr(numerator).coefficient + "(" + tempSteps.last + ")");
                        else
                            operation = operation.Replace(new ExprStr(numerator).removeFrontOper(),
                                "(" + tempSteps.last + ")");
                    }

                    // Same process with the denominator
                    if (new EquationStr(denominator).hasParen)
                    {
                        // The denominator is handled like the numerator, but the evaluated value
                        // is always spliced back in parentheses and no coefficient is kept in
                        // front of it.
                        funcOper = new FunctionStr(denominator.TrimStart('-')).GetFunctionName(denominator.TrimStart('-'));
                        if (new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) != "")
                        {
                            tempSteps.merge(
                                new FunctionAndEquationOper(
                                    funcOper + "(" + new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) + ")=" +
                                    cFuncDict[funcOper] + "," + denominator, _probInfo).Evaluate(), "Evaluate #" +
                                funcOper + new ExprStr(denominator.Replace(funcOper, "?").Split('?')[1]).removeFrontOper() +
                                "#.");
                        }
                        else
                        {
                            tempSteps.merge(
                                new FunctionAndEquationOper(funcOper + "(" + var + ")=" + cFuncDict[funcOper] + "," + denominator,
                                    _probInfo).Evaluate(), "Evaluate #" + new ExprStr(denominator).removeFrontOper() + "#.");
                        }
                        // The replaced text is the denominator with its leading operator removed,
                        // so a sign written before it stays in the operation.
                        operation = operation.Replace(new ExprStr(denominator).removeFrontOper(),
                            "(" + tempSteps.last + ")");
                    }
                }

                else if (new ExprStr(cEq.str).IsFraction && new EquationStr(cEq.str).hasParen &&
                         (new CompoundPolyStr(new FactorStr(cEq.str).insideParen.str).HasNumericTerm() ||
                          new ExprStr(new FactorStr(cEq.str).insideParen.str).isNegative))
                {
                }

                else
                {
                    //applying termFactor to the rest of the expressions
                    if (new PolyStr(cEq.str).hasParen)
                    {
                        // Terms that are not fractions but contain parentheses are treated as a
                        // single call, evaluated the same way as a numerator.
                        funcOper = new FunctionStr(cEq.str.TrimStart('-')).GetFunctionName(cEq.str.TrimStart('-'));
                        if (new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) != "")
                        {
                            tempSteps.merge(
                                new FunctionAndEquationOper(
                                    funcOper + "(" + new PolyStr(cFuncDict[funcOper]).getVarNoConstants(0) + ")=" +
                                    cFuncDict[funcOper] + "," + cEq.str, _probInfo).Evaluate(), "Evaluate #" + funcOper +
                                new ExprStr(cEq.str.Replace(funcOper, "?").Split('?')[1]).removeFrontOper() + "#.");
                        }
                        else
                        {
                            tempSteps.merge(
                                new FunctionAndEquationOper(funcOper + "(" + var + ")=" + cFuncDict[funcOper] + "," + cEq.str,
                                    _probInfo).Evaluate(), "Evaluate #" + funcOper +
                                                           new ExprStr(cEq.str.Replace(funcOper, "?").Split('?')[1])
                                                               .removeFrontOper() + "#.");
                        }
                        // Parsed evaluation result; its term count decides below whether the
                        // spliced value needs parentheses.
                        var startPoly = new PolyStr(tempSteps.last);
                        // Splicing rules, checked in order: a negated term gets its result in
                        // parentheses so the minus applies to all of it; a coefficient other than
                        // 1 or -1 stays in front, so a term with coefficient 3 becomes 3(result);
                        // a result with several terms is parenthesized; a single-term result
                        // replaces the call bare.
                        if (cEq.str.StartsWith("-"))
                            operation = operation.Replace(new ExprStr(cEq.str).removeFrontOper(),
                                "(" + tempSteps.last + ")");
                        else if (cEq.coefficient != "" && cEq.coefficient != "-1" && cEq.coefficient != "+1" &&
                                 cEq.coefficient != "1")
                            operation = operation.Replace(new ExprStr(cEq.str).removeFrontOper(),
                                cEq.coefficient + "(" + tempSteps.last + ")");
                        else if (startPoly.numberOfTerms > 1)
                            operation = operation.Replace(new ExprStr(cEq.str).removeFrontOper(),
                                "(" + tempSteps.last + ")");
                        else
                            operation = operation.Replace(new ExprStr(cEq.str).removeFrontOper(),
                                tempSteps.last);
                        // Splicing can place a plus sign next to a result that starts with one;
                        // the doubled sign is collapsed here.
                        operation = operation.Replace("++", "+");
                    }
                }
            }
            // All call evaluations accumulated in tempSteps are appended at once, after every term
            // has been processed.
            finalresult.merge(tempSteps);


            // The evaluated operation still contains designators; each listed function name,
            // leading plus trimmed, is replaced by its parenthesized definition. With f mapped to
            // 2x and g to x+1, the text f*g becomes (2x)*(x+1). Every occurrence of the name text
            // is replaced.
            completeFunc = operation;
            //completed function, after replacing all functions to their inside value
            foreach (string funcNames in _cMultiFuncTxt.funcNames)
                completeFunc = completeFunc.Replace(funcNames.TrimStart('+'), "(" + cFuncDict[funcNames] + ")");

            //adding the completed function as another step
            finalresult.add(
                completeFunc,
                "Compose the result function for #" + prevOper + "# by replacing the function designators with the actual functions.",
                "", "", false, false, false, false, "", 1);
            // The composed expression is simplified with ForceArrange set, and those steps are
            // appended under one explanation.
            var tempSteps1 = new StepHolder();
            tempSteps1.merge(new PolyOper(completeFunc, _probInfo) { ForceArrange = true }.simplify(false), "Simplify.");
            finalresult.merge(tempSteps1);
            // graphInput carries the definitions separated by underscores, not the combined
            // result; Solve clears it afterwards.
            finalresult.graphInput = completeFuncBuild.TrimEnd('_');
            return finalresult;
        }

        /// <summary>
        /// Evaluates functions at their attached values. In composition mode it substitutes the
        /// fogmode value, or failing that the oper value, into the composed expression left by
        /// Composite and simplifies. Otherwise, for each function with a value, it finds every call
        /// of that function in the second equation, evaluates each, splices the result into the
        /// expression and rebuilds the parsed system, or uses synthetic division when
        /// evalWithSynDiv is set.
        /// </summary>
        public StepHolder OperationValue(bool evalWithSynDiv)
        {
            var toReturn = new StepHolder();
            string valueOfVar = null;
            // Variable of the first function; when its right side is constant and more functions
            // exist, the second function's variable is used instead.
            var funcVar = _cMultiFuncTxt.functions.get_equation(0).RightSide.getVar(0);
            if (funcVar == "" && _cMultiFuncTxt.functions.getAllEq().Count > 1)
                funcVar = _cMultiFuncTxt.functions.get_equation(1).RightSide.getVar(0);

            // Composition mode does nothing unless a fogmode or oper value is present.
            if (_cMultiFuncTxt.isFogMode()) //FOG MODE
            {
                if (_cMultiFuncTxt.get_operationValue("fogmode").str != "" ||
                    _cMultiFuncTxt.get_operationValue("oper").str != "")
                {
                    // The fogmode value takes priority; the oper value is used only when no
                    // fogmode value exists. In both cases TrimWrapperParen first removes the
                    // unmatched trailing parenthesis left when Composite stripped the outer
                    // function name.
                    if (_cMultiFuncTxt.get_operationValue("fogmode").str != "")
                    {
                        //if function has a function value. then replaces var with functionvalue
                        valueOfVar = new PolyStr(TrimWrapperParen(_completedFog)).Substitute(funcVar, _cMultiFuncTxt.get_operationValue("fogmode").str, false);
                        toReturn.add(valueOfVar, "Evaluate the result function by replacing #" + funcVar + "# with #" + _cMultiFuncTxt.get_operationValue("fogmode").str + "# in the function.", "", "", false, false, false, false, "", 1);
                    }
                    else
                    {
                        //otherwise replaces var with the operation value
                        valueOfVar = new PolyStr(TrimWrapperParen(_completedFog)).Substitute(funcVar, _cMultiFuncTxt.get_operationValue("oper").str, false);
                        toReturn.add(valueOfVar, "Evaluate the result function by replacing #" + funcVar + "# with #" + _cMultiFuncTxt.get_operationValue("oper").str + "# in the function.", "", "", false, false, false, false, "", 1);
                    }
                    // The evaluated expression is simplified and its steps are relabelled before
                    // merging, so the simplification shows up under the explanation set here.
                    var tempAnsSteps = new PolyOper(valueOfVar, _probInfo).simplify(false);
                    tempAnsSteps.CreateMoreSteps("Simplify the evaluated function.");
                    tempAnsSteps.CreateMoreSteps("Simplify the evaluated function.");
                    toReturn.merge(tempAnsSteps);
                }
            }

            else
            {
                // Each function name is processed in list order; those without an attached value
                // only record their original right side.
                foreach (string funcName in _cMultiFuncTxt.funcNames)
                {
                    if (_cMultiFuncTxt.get_operationValue(funcName).str != "")
                    {
                        // origFuncs holds the definition text for each name; it is the source both
                        // for the variable to replace and for the right side that gets
                        // substituted.
                        var funcToEval = new FunctionStr(Convert.ToString(_cMultiFuncTxt.origFuncs[funcName]));
                        var argOfFunc = new List<string>();
                        var allEnclosedParen = "";
                        var countFunc = 0;
                        var countParen = 0;
                        // Collects the argument of every call of this function in the second
                        // equation by scanning characters. On seeing the name, the scan enters a
                        // call; the depth counter skips the outer parentheses but keeps inner
                        // ones. For f(2)+f(x+1) it collects 2 and x+1; for f(g(3)) it collects
                        // g(3). Because a single character is compared to the whole name, only
                        // one-letter names can match.
                        for (var x = 0; x < _cMultiFuncTxt.get_equation(1).str.Length; x++)
                        {
                            // Each character is converted to a one-character string so it can be
                            // compared with the name and the parenthesis strings.
                            var curChar = _cMultiFuncTxt.get_equation(1).str[x].ToString(CultureInfo.InvariantCulture);
                            if (curChar == funcName)
                                countFunc++;
                            // Characters before the first match are ignored; a call ends when
                            // depth returns to zero, which also decrements countFunc and stores
                            // the collected argument.
                            if (countFunc > 0)
                            {
                                if (curChar == "(")
                                    countParen++;
                                if (countParen > 0)
                                    if (curChar != "(" && curChar != ")" || countParen != 1)
                                        allEnclosedParen = allEnclosedParen + curChar;
                                if (curChar == ")")
                                {
                                    countParen--;
                                    if (countParen == 0)
                                    {
                                        countFunc--;
                                        argOfFunc.Add(allEnclosedParen);
                                        allEnclosedParen = "";
                                    }
                                }
                            }
                        }

                        // The synthetic-division route passes the definition and var=value to
                        // EquationSystemOper.EvalFuncRemainder and ignores the collected
                        // arguments; valueOfVar is set to the raw value.
                        if (evalWithSynDiv)
                        {
                            //value assigned to variable
                            valueOfVar = _cMultiFuncTxt.get_operationValue(funcName).str;
                            toReturn.merge(
                                new EquationSystemOper(
                                    _cMultiFuncTxt.origFuncs[funcName] + "," + funcToEval.Var +
                                    "=" + _cMultiFuncTxt.get_operationValue(funcName).str, _probInfo).EvalFuncRemainder());
                        }
                        else
                        {
                            // Each collected argument is evaluated in turn. The prefix name(arg)=
                            // frames the substitution and simplification steps, and it is cleared
                            // before the rewritten expression is shown.
                            foreach (var x in argOfFunc)
                            {
                                var evalAns = new StepHolder();
                                var funcExpr = funcName + "(" + x + ")";
                                toReturn.startPoly = funcExpr + "=";
                                valueOfVar = funcToEval.RightSide.Substitute(funcToEval.Var, x, false);
                                toReturn.add(valueOfVar, "Evaluate #" + funcExpr + "# by replacing #" + funcToEval.Var + "# with #" + x + "# in the function.", "", "", false, false, false, false, "", 1);
                                evalAns.merge(new PolyOper(valueOfVar, _probInfo).simplify(false));
                                toReturn.merge(evalAns, "Simplify the evaluated function.");
                                toReturn.startPoly = "";
                                // If simplification produced no step, the substituted but
                                // unsimplified text is spliced in; every occurrence of the call
                                // text is replaced, wrapped in parentheses.
                                var newExpr = _cMultiFuncTxt.get_equation(1).str.Replace(funcExpr, "(" + evalAns.lastOrOriginal(valueOfVar) + ")");
                                // The rebuilt system holds only this function's definition and the
                                // rewritten expression, and it is reparsed immediately so the next
                                // argument is spliced into the updated text.
                                _cMultiFuncTxt = new FunctionSystemStr(funcToEval.str + "," + newExpr);
                                toReturn.add(_cMultiFuncTxt.get_equation(1).str, "Replace #" + funcExpr + "# with the result in the original expression.", "", "", false, false, false, false, "", 1);
                            }
                        }
                        // rightSide reads the holder as a whole, which accumulates steps across
                        // every function name, so the recorded value is whatever the latest step
                        // shows; the substituted text is used only when that right side is empty.
                        _updatedValFunctions.Add(funcName, toReturn.rightSide() != "" ? toReturn.rightSide() : valueOfVar);
                    }
                    else
                        _updatedValFunctions.Add(funcName,
                                                 new EquationStr(Convert.ToString(_cMultiFuncTxt.origFuncs[funcName])).RightSide.str);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Removes one trailing ')' only when it has no matching '('.
        /// </summary>
        private static string TrimWrapperParen(string expr)
        {
            // For example (x+1)) has two closing and one opening parenthesis, so it becomes (x+1),
            // while (x+1) and x+1 are returned unchanged.
            if (expr.EndsWith(")") && expr.Count(c => c == ')') > expr.Count(c => c == '('))
                return expr.Substring(0, expr.Length - 1);
            return expr;
        }

        /// <summary>
        /// Composes a chain such as f(g(x)) from the innermost function outward. The first pass
        /// matches each chain entry with its definition and records the definition's variable and
        /// expression, taking an inverse or simplifying a modified entry when needed. The second
        /// pass walks the chain backward, substituting the running inner expression into each outer
        /// definition and simplifying, and finally stores the composed expression in _completedFog
        /// for OperationValue.
        /// </summary>
        public StepHolder Composite()
        {
            // Chain entry text, plus signs trimmed, mapped to the expression to substitute into;
            // the companion dictionary maps the same key to the definition's variable. When an
            // entry repeats, the first values recorded are kept.
            var allFogFunc = new Dictionary<string, string>();
            var allFogVar = new Dictionary<string, string>();
            var outerFunc = "";
            var ansFogFunc = "";
            var finalresult = new StepHolder();
            var allStart = "";
            var allEnd = "";
            // Counts every chain entry and definition pair inspected, not the matches; two entries
            // checked against two definitions give 4. The value decides the display framing in the
            // second pass.
            var funcCount = 0;
            var startFunc = "";
            var endFunc = "";
            //decide which function will keep going in, working from the end to the start
            foreach (string funcName in _cMultiFuncTxt.fogMode())
            {
                //goes through each function
                foreach (var cEq in _cMultiFuncTxt.functions.getAllEq())
                {
                    // Each definition is inspected for every chain entry, so the cost grows with
                    // entries times definitions.
                    var cFunc = new FunctionStr(cEq.str);
                    var cTerm = funcName.TrimStart("+".ToCharArray()).TrimEnd("+".ToCharArray());
                    var curTerm = new ExprStr(cTerm);

                    // Incremented before the match test, so non-matching pairs also count.
                    funcCount++;
                    // An entry matches a definition when its first variable is the definition's
                    // name, which also lets entries such as a power or multiple of the name match.
                    if (cFunc.FuncName == curTerm.getVar(0))
                    {
                        string ansFunc;
                        // An entry that is more than the bare name needs its own derivation: a
                        // power of -1 on the name in the numerator means the inverse; anything
                        // else substitutes the definition for the name and simplifies.
                        if (curTerm.str != cFunc.FuncName)
                        {
                            // Inverse steps are merged into the result; the inverse's right side
                            // is then read from the last step.
                            if (curTerm.numerator.getPower(cFunc.FuncName).str == "-1")
                                finalresult.merge(new FunctionOper(cFunc.str, _probInfo).Inverse());
                            else
                            {
                                // The name is replaced by the parenthesized definition wherever it
                                // occurs in the entry text before simplification.
                                var subFunc = cTerm.Replace(cFunc.FuncName,
                                                            "(" + cFunc.RightSide.str + ")");
                                finalresult.merge(
                                    new PolyOper(subFunc, _probInfo).simplify(false));
                            }
                            // The last step after merging holds the derived function; its right
                            // side becomes the expression used for this entry.
                            finalresult.startPoly = "";
                            ansFunc = new FunctionStr(finalresult.last).RightSide.str;
                        }
                        else
                            ansFunc = cFunc.RightSide.str;
                        // Opening text such as f(g( and its matching closing parentheses grow with
                        // each match, for display of the full composition.
                        allStart = allStart + cTerm + "(";
                        allEnd = allEnd + ")";
                        // Overwritten on every match, so the variable shown in the setup step is
                        // that of the last matched definition.
                        ansFogFunc = cFunc.Var;
                        // ContainsKey guards keep the first mapping when the same entry text
                        // appears more than once, avoiding Dictionary.Add throwing on the
                        // duplicate.
                        if (!allFogVar.ContainsKey(cTerm))
                        {

                            allFogVar.Add(cTerm, ansFogFunc);
                        }
                        if (!allFogFunc.ContainsKey(cTerm))
                        {

                            allFogFunc.Add(cTerm, ansFunc);
                        }
                    }
                }
            }
            // With entries f and g both defined in x, this gives f(g(x)).
            var origFuncComposite = allStart + ansFogFunc + allEnd;
            //adding the base of the fog work:
            finalresult.Add(new ProbStep { Explanation.MakeWordExplanation("Setup the composite result function."), new Explanation("{0}", origFuncComposite) });
            // Steps that follow are shown behind the composed prefix, such as f(g(x))=.
            finalresult.startPoly = allStart + ansFogFunc + allEnd + "=";
            var eval = "";
            // Runs from the second-to-last entry down to the first, each time substituting the
            // running expression of the entry to its right. A chain of a single entry skips the
            // loop, leaving only the setup step.
            for (var x = _cMultiFuncTxt.fogMode().Count - 2; x >= 0; x += -1)
            {
                //because we're going backwards, the ending of functions are all in reverse
                var miniStart = "";
                var miniEnd = "";
                // Builds the prefix for entries 0 through x; the loop ends at entry 0, so
                // outerFunc is always the outermost name followed by an opening parenthesis, and
                // miniEnd holds x+1 closing parentheses.
                for (var cMiniEnd = x; cMiniEnd >= 0; cMiniEnd += -1)
                {
                    miniStart = _cMultiFuncTxt.fogMode(cMiniEnd) + "(" + miniStart;
                    outerFunc = _cMultiFuncTxt.fogMode(cMiniEnd) + "(";
                    miniEnd += ")";
                }

                // Plus signs are trimmed from both ends so the names match the dictionary keys
                // recorded in the first pass.
                startFunc = _cMultiFuncTxt.fogMode(x).TrimStart("+".ToCharArray()).TrimEnd("+".ToCharArray());
                endFunc = _cMultiFuncTxt.fogMode(x + 1).TrimStart("+".ToCharArray()).TrimEnd("+".ToCharArray());
                // An entry with no recorded expression yields an empty string; a missing
                // definition is reported by the branches below instead of throwing.
                var fogFunc = allFogFunc.ContainsKey(startFunc) ? Convert.ToString(allFogFunc[startFunc]) : "";

                //evaluation of each FOG instance:
                if (!allFogVar.ContainsKey(startFunc))
                {
                    // A missing definition for either side of the pair produces a message step
                    // instead of a substitution, and the running expression is not advanced.
                    finalresult.startPoly = "";
                    finalresult.add("Missing " + startFunc + " definition", "There was no function definiton for #" + startFunc + "#."
                               , "", "", false, false, false, false, "", 1);
                }
                else if (!allFogVar.ContainsKey(endFunc))
                {
                    finalresult.startPoly = "";
                    finalresult.add("Missing " + endFunc + " definition", "There was no function definiton for #" + endFunc + "#."
                               , "", "", false, false, false, false, "", 1);
                }
                else
                {
                    // The running expression starts as the innermost entry's function on the first
                    // successful pair and is only replaced by later simplification results.
                    if (eval == "")
                        eval = Convert.ToString(allFogFunc[endFunc]);
                    var startTxt = miniStart + eval + miniEnd;
                    // The running expression replaces the outer definition's variable, making this
                    // step the composition of the two functions.
                    var subValue = new PolyStr(fogFunc).Substitute(Convert.ToString(allFogVar[startFunc]), eval, false);

                    // Since miniEnd holds x+1 parentheses, it differs from a single one whenever x
                    // is above 0, i.e. the step is not the outermost. When more than four pairs
                    // were inspected, such inner steps are framed inside the outermost function by
                    // the outerFunc prefix and a closing parenthesis suffix.
                    if (funcCount > 4 && miniEnd != ")")
                    {
                        finalresult.startPoly = startTxt + "=" + outerFunc;
                        finalresult.endPoly = ")";
                    }
                    else
                    {
                        finalresult.endPoly = "";
                        finalresult.startPoly = startTxt + "=";
                    }
                    finalresult.add(subValue, "Evaluate #" + miniStart + endFunc + "(" + Convert.ToString(allFogVar[endFunc]) + ")" + miniEnd + "# by substituting in the value of #" + endFunc + "# into #" + startFunc + "#.", "", "", false, false, false, false, "", 1);

                    // ForceArrange is set so the simplified result is arranged before it becomes
                    // the next running expression.
                    var stepsTemp = new PolyOper(subValue, _probInfo) { ForceArrange = true }.simplify(false);
                    finalresult.merge(stepsTemp);

                    // A simplification with no steps leaves the running expression as it was, not
                    // the unsimplified substitution.
                    if (stepsTemp.last != "")
                        eval = stepsTemp.last;
                }
            }
            // Clearing both frames keeps them from applying to steps merged later by Solve.
            finalresult.startPoly = "";
            finalresult.endPoly = "";
            // Removes the outermost "name(" prefix so that OperationValue can substitute directly
            // into the bare expression. OperationValue then trims the unmatched trailing ')'.
            _completedFog = new EquationStr(finalresult.last).RightSide.str.Replace(outerFunc, "");
            return finalresult;
        }

        /// <summary>
        /// Sets the right sides of the first two equations equal and solves for the first
        /// function's variable; for f(x)=2x+1 and g(x)=x+4 it solves 2x+1=x+4 for x. Other entries
        /// are ignored, and indexing the collection throws when fewer than two equations are
        /// present.
        /// </summary>
        internal StepHolder SolveFuncSys()
        {
            var stepResult = new StepHolder();
            var cFuncEq = new Collection<EquationStr>();
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                cFuncEq.Add(cEq);
            }

            // Only right sides are used, so left sides naming different functions are irrelevant
            // to the equation built.
            var writeFuncEq = cFuncEq[0].RightSide.str + "=" + cFuncEq[1].RightSide.str;
            var var = new FunctionStr(cFuncEq[0].str).Var;
            stepResult.merge(new EquationOperCore(writeFuncEq, _probInfo, var, writeFuncEq).Solve());
            return stepResult;
        }

        /// <summary>
        /// Numeric parameters of the form y=a·g(x−h)+k for one equation, filled by FindAHandK and
        /// compared between the two equations.
        /// </summary>
        private struct AHandK
        {
            internal double A, H, K;
        }

        /// <summary>
        /// Turns two function evaluations into the equation of the line through them. Each
        /// evaluation gives a point (argument, value), LineSegmentOper finds the point-slope
        /// equation, and in the last explanation y is replaced by the dependent name applied to x,
        /// for example f(x).
        /// </summary>
        public StepHolder FindEqUsingTwoFuncEval()
        {
            var steps = new StepHolder();
            var depVar = "";
            var cEqSys = new Collection<EquationStr>();
            foreach (var cEq in _cMultiFuncTxt.getAllEq())
            {
                cEqSys.Add(cEq);
            }
            // The names f, g and h and closing parentheses are stripped from the left side to
            // expose the argument, so f(2) with right side 5 becomes (2,5).
            var firXSubbed = "(" +
                             cEqSys[0].LeftSide.str.Replace("f(", "").Replace("g(", "").Replace("h(", "").Replace(")", "") +
                             "," + cEqSys[0].RightSide.str + ")";
            var secXSubbed = "(" +
                             cEqSys[1].LeftSide.str.Replace("f(", "").Replace("g(", "").Replace("h(", "").Replace(")", "") +
                             "," + cEqSys[1].RightSide.str + ")";

            //get the dependent variable
            if (!cEqSys[0].str.Contains("f"))
                depVar = cEqSys[0].getVarNoConstants(0);
            else
                depVar = cEqSys[0].str.Split('(')[0];

            // A plus sign left at the start of the argument is removed, so (+2,5) becomes (2,5).
            firXSubbed = firXSubbed.Replace("(+", "(");
            secXSubbed = secXSubbed.Replace("(+", "(");
            steps.add(firXSubbed + "," + secXSubbed, "#" + cEqSys[0].str + "#, which means #" + firXSubbed + "# is a point on the line. #" + cEqSys[1].str + "#, which means #" + secXSubbed + "# is a point on the line, too.",
                        "", "", false, false, false, false, "", 1);
            // Both points are passed as one comma-joined string; the point-slope derivation is
            // appended after the point step.
            steps.merge(new LineSegmentOper(firXSubbed + "," + secXSubbed, _probInfo).FindPointSlopeEquation());

            // The dependent name, such as f, is parsed into a node and applied to x to build f(x)
            // for the final rewrite.
            var functionLiteral = new FunctionLiteral(SolverParser.MakeNode(depVar),
                new Variable("x"));
            // The last explanation of the last step is copied with y replaced by the function
            // literal and added as a new step; the equation already shown is not changed.
            var probStep = new ProbStep { Explanation.MakeWordExplanation("Replace {0} by {1}.", new Variable("y"), functionLiteral) };
            probStep.Add(new Explanation("{0}",
                ((Explanation)steps.Last().Last()).ReplaceVarWithValue("y", functionLiteral.ToSolverFormatUndecorated())));


            steps.Add(probStep);
            // Clears any prefix left by the line derivation so it does not frame later steps.
            steps.startPoly = "";
            return steps;
        }


        /// <summary>
        /// Describes the transformation between two lines. Nothing is added when the two equations
        /// are equivalent. Otherwise it finds both y-intercepts and reports the vertical shift
        /// b2−b1, then both slopes, reporting stretch or compression by comparing their absolute
        /// values and a reflection about the y-axis when their signs differ. For y=2x+1 to y=2x+4
        /// it reports shifted up 3 units, no stretch and no reflection.
        /// </summary>
        public StepHolder DescribeTransformationContainLine()
        {
            var finalresult = new StepHolder();
            var transformExplainationList = new ProbStep { new Explanation("Describe the transformation from the function {0}.", this._cMultiFuncTxt.get_equation(0).str) };
            var y_intercept1 = "";
            var y_intercept2 = "";
            double m1 = 0;
            double m2 = 0;
            var slope1 = "";
            var slope2 = "";
            var yInter1 = "";
            var yInter2 = "";
            // Set whenever any transformation is found, not only a shift; if it stays false the
            // summary lists no transformation.
            var isShifted = false;

            //find Y-intercepts
            if (!this._cMultiFuncTxt.get_equation(0).IsEquivalentTo(this._cMultiFuncTxt.get_equation(1)))
            {
                StepHolder funcstep = new StepHolder();
                // When neither equation is written as a function, each is solved for y first;
                // otherwise its right side is wrapped as y=... directly.
                if (!this._cMultiFuncTxt.get_equation(0).isFunction() && !this._cMultiFuncTxt.get_equation(1).isFunction())
                {
                    // If SolveFor produces no step, the equation text is used as is.
                    yInter1 = new EquationOper(this._cMultiFuncTxt.get_equation(0).str, this._probInfo, "y").SolveFor(true, true).lastOrOriginal(this._cMultiFuncTxt.get_equation(0).str);
                    yInter2 = new EquationOper(this._cMultiFuncTxt.get_equation(1).str, this._probInfo, "y").SolveFor(true, true).lastOrOriginal(this._cMultiFuncTxt.get_equation(1).str);
                }
                else
                {
                    // Function notation is converted to y= form so FindSlopeYIntercept receives an
                    // equation in y.
                    yInter1 = "y=" + this._cMultiFuncTxt.get_equation(0).RightSide.str;
                    yInter2 = "y=" + this._cMultiFuncTxt.get_equation(1).RightSide.str;
                }
                // Only the right side of the last slope-intercept step is kept as the intercept
                // value.
                y_intercept1 = new LinearEquationOper(yInter1, this._probInfo, "y").FindSlopeYIntercept("1", false, false, false, true, "1", null).rightSide();
                y_intercept2 = new LinearEquationOper(yInter2, this._probInfo, "y").FindSlopeYIntercept("1", false, false, false, true, "1", null).rightSide();

                // Both names refer to the same holder, so the intercept steps added through
                // stepWithYInter end up in funcstep, which is merged next.
                StepHolder stepWithYInter = funcstep;


                var cStep = new ProbStep { new Explanation("The slope-intercept form is {0}, where {1} is the slope and {2} is the y-intercept.", "y=mx+b", "m", "b") };
                cStep.Add(new Explanation("{0}", "y=mx+b"));
                stepWithYInter.Add(cStep);

                cStep = new ProbStep { new Explanation("Using the slope-intercept form, find the y-intercept for {0}.", this._cMultiFuncTxt.get_equation(0).str) };
                cStep.Add(new Explanation("{0}", "b「1」=" + y_intercept1));
                stepWithYInter.Add(cStep);

                cStep = new ProbStep { new Explanation("Using the slope-intercept form, find the y-intercept for {0}.", this._cMultiFuncTxt.get_equation(1).str) };
                cStep.Add(new Explanation("{0}", "b「2」=" + y_intercept2));
                stepWithYInter.Add(cStep);

                cStep = new ProbStep { new Explanation("List the y-intercepts.") };
                cStep.Add(new Explanation("{0}", "b「1」=" + y_intercept1));
                cStep.Add(new Explanation("{0}", "b「2」=" + y_intercept2));
                stepWithYInter.Add(cStep);

                finalresult.merge(funcstep, "Find the y-intercepts.");
                // The difference b2−b1 is simplified and shown as the last step; the next tests
                // read its right side to decide the direction of the shift.
                finalresult.Add(new ProbStep { new Explanation("The vertical shift depends on the y-intercept value {0} ,  where {1}", "b", "b=b「2」-b「1」"), new Explanation("{0}", "b「2」-b「1」=" + new PolyOper(y_intercept2 + "-" + y_intercept1, this._probInfo).simplify(false).last) });

                // A difference of zero means no shift, and isShifted stays false.
                if (new EquationStr(finalresult.last).RightSide.isZero())
                {

                    finalresult.Add(new ProbStep { new Explanation("Since {0}, the graph is not shifted.", "b=0"), new Explanation("Not Shifted") });




                }
                else if (new EquationStr(finalresult.last).RightSide.isNegative)
                {

                    // The shift is reported as a magnitude, so its leading sign is removed before
                    // it is shown in units.
                    var fao = new EquationStr(finalresult.last).RightSide.removeFrontOper();
                    finalresult.Add(new ProbStep { new Explanation("Since {0}, the graph is shifted down {1} units.", "b<0", fao), new Explanation("Shifted down {0} units", fao) });
                    transformExplainationList.Add(new Explanation("Shifted down {0} units", fao));

                    isShifted = true;
                }
                else
                {

                    var fao = new EquationStr(finalresult.last).RightSide.removeFrontOper();
                    finalresult.Add(new ProbStep{new Explanation("Since {0}, the graph is shifted up {1} units.", "b>0", fao), new Explanation("Shifted up {0} units", fao)});
                    transformExplainationList.Add(new Explanation("Shifted up {0} units", fao));

                    isShifted = true;
                }
                //find slope
                StepHolder funcstep2 = new StepHolder();
                // Slopes are obtained the same way as the intercepts, using the solved forms when
                // neither equation is a function and the y= wrapped right sides otherwise; the
                // labels 1 and 2 distinguish the two lines.
                if (!this._cMultiFuncTxt.get_equation(0).isFunction() && !this._cMultiFuncTxt.get_equation(1).isFunction())
                {
                    slope1 = new EquationStr(new LinearEquationOper(yInter1, this._probInfo, "y").FindSlopeYIntercept("1", true, true, false, false, "1", null).last).RightSide.str;
                    slope2 = new EquationStr(new LinearEquationOper(yInter2, this._probInfo, "y").FindSlopeYIntercept("2", true, true, false, false, "2", null).last).RightSide.str;
                }
                else
                {
                    slope1 = new EquationStr(new LinearEquationOper("y=" + this._cMultiFuncTxt.get_equation(0).RightSide.str, this._probInfo, "y").FindSlopeYIntercept("1", true, true, false, false, "1", null).last).RightSide.str;
                    slope2 = new EquationStr(new LinearEquationOper("y=" + this._cMultiFuncTxt.get_equation(1).RightSide.str, this._probInfo, "y").FindSlopeYIntercept("2", true, true, false, false, "2", null).last).RightSide.str;
                }
                // Slopes are converted to numbers only for the absolute-value comparison; the sign
                // test below works on the slope text.
                m1 = new EquationStr(slope1).toDecimal();
                m2 = new EquationStr(slope2).toDecimal();

                StepHolder stepWithSlope = funcstep2;


                cStep = new ProbStep { new Explanation("The slope-intercept form is {0}, where {1} is the slope and {2} is the y-intercept.", "y=mx+b", "m", "b") };
                cStep.Add(new Explanation("{0}", "y=mx+b"));
                stepWithSlope.Add(cStep);

                cStep = new ProbStep { new Explanation("Using the slope-intercept form, find the slope for {0}.", this._cMultiFuncTxt.get_equation(0).str) };
                cStep.Add(new Explanation("{0}", "m「1」=" + slope1));
                stepWithSlope.Add(cStep);

                cStep = new ProbStep { new Explanation("Using the slope-intercept form, find the slope for {0}.", this._cMultiFuncTxt.get_equation(1).str) };
                cStep.Add(new Explanation("{0}", "m「2」=" + slope2));
                stepWithSlope.Add(cStep);

                cStep = new ProbStep { new Explanation("List the slopes.") };
                cStep.Add(new Explanation("{0}", "m「1」=" + slope1));
                cStep.Add(new Explanation("{0}", "m「2」=" + slope2));
                stepWithSlope.Add(cStep);

                finalresult.merge(funcstep2, "Find the slopes.");
                finalresult.Add(new ProbStep { new Explanation("The vertical stretch depends on the slope."), new Explanation("If {0}, vertical compression", "|m「2」|<|m「1」|"), new Explanation("If {0}, vertical stretch", "|m「2」|>|m「1」|"), new Explanation("If {0}, no vertical stretch or compression.", "|m「2」|=|m「1」|") });



                // A smaller absolute slope in the second line is reported as compression and a
                // larger one as stretch; equal magnitudes add a no-change step without setting
                // isShifted.
                if (Math.Abs(m2) < Math.Abs(m1))
                {
                    finalresult.add("Vertical compression", "Since #|m「2」|<|m「1」|# , the graph is vertically compressed.", "", "", false, false, false, false, "", 1);
                    transformExplainationList.Add(new Explanation("Vertical compression"));
                    isShifted = true;
                }
                else if (Math.Abs(m2) > Math.Abs(m1))
                {
                    finalresult.add("Vertical stretch", "Since #|m「2」|>|m「1」|# , the graph is vertically stretched.", "", "", false, false, false, false, "", 1);
                    transformExplainationList.Add(new Explanation("Vertical stretch"));
                    isShifted = true;
                }
                else
                {
                    finalresult.add("No vertical stretch or compression", "Since #|m「2」|=|m「1」|# , there is no vertical stretch or compression.", "", "", false, false, false, false, "", 1);
                }

                // Reflection requires one slope positive and the other negative according to
                // ExprStr, so a pair where either slope is neither is reported as not reflected.
                if ((new ExprStr(slope1).isNegative && new ExprStr(slope2).isPositive) || (new ExprStr(slope1).isPositive && new ExprStr(slope2).isNegative))
                {
                    finalresult.add("Reflected about the y-axis", "Since #m「1」# and #m「2」# have opposite signs, the graph is reflected about the y-axis.", "", "", false, false, false, false, "", 1);
                    transformExplainationList.Add(new Explanation("Reflected about the y-axis"));
                    isShifted = true;
                }
                else
                {
                    
                    finalresult.add("Not reflected about the y-axis", "Since #m「1」# and #m「2」# do not have opposite signs, the graph is not reflected about the y-axis.", "", "", false, false, false, false, "", 1);

                }
                // If no shift, stretch, compression or reflection was found, the summary step gets
                // a single no-transformation entry.
                if (!isShifted)
                {
                    transformExplainationList.Add(new Explanation("No transformation"));
                }
                finalresult.Add(transformExplainationList);

                // Both equations are passed for graphing, separated by an underscore.
                finalresult.graphInput = this._cMultiFuncTxt.get_equation(0).str + "_" + this._cMultiFuncTxt.get_equation(1).str;
            }

            return finalresult;
        }

        /// <summary>
        /// Uses the non-system variant, with the first equation's own text as the parent function.
        /// </summary>
        public StepHolder DescribeTransformation()
        {
            return DescribeTransformation(false);
        }

        /// <summary>
        /// Chooses the trig function of the first equation, checking sin, cos, tan, cot and sec in
        /// that order with sin as the default, and delegates to TrigTermOper for period, phase
        /// shift and amplitude. Only the first equation is analysed.
        /// </summary>
        public StepHolder DescribeTransformationContainTrig()
        {
            var theSteps = new StepHolder();
            // sin is also the answer when the first equation contains none of the tested
            // functions, such as csc alone.
            var trigType = "sin";
            if (this._cMultiFuncTxt.get_equation(0).hasSin)
            {
                trigType = "sin";
            }
            else if (this._cMultiFuncTxt.get_equation(0).hasCos)
            {
                trigType = "cos";
            }
            else if (this._cMultiFuncTxt.get_equation(0).hasTan)
            {
                trigType = "tan";
            }
            else if (this._cMultiFuncTxt.get_equation(0).hasCot)
            {
                trigType = "cot";
            }
            else if (this._cMultiFuncTxt.get_equation(0).hasSec)
            {
                trigType = "sec";
            }
            else if (this._cMultiFuncTxt.get_equation(0).hasCos)
            {
                trigType = "cos";
            }
            // If the right side is exactly the plain parent form for the chosen function, no steps
            // are produced; any other form is analysed.
            if (this._cMultiFuncTxt.get_equation(0).RightSide.str != "@" + trigType + "(x)&")
            {
                var trigOperation = new TrigTermOper(this._cMultiFuncTxt.get_equation(0).RightSide.str, this._probInfo, false, false);
                theSteps.merge(trigOperation.findPeriodPhaseAmplitude(false));
            }
            return theSteps;
        }

        /// <summary>
        /// Rewrites an absolute value or square root equation into the standard form y=a·|x−h|+k or
        /// y=a·√(x−h)+k by factoring the coefficient of x out of the inside. For a right side whose
        /// first term is 2|3x−6| and second term is 1, h is 2, the factored coefficient is 3 and a
        /// becomes 6. Equations that are neither absolute value nor square root produce an empty
        /// holder.
        /// </summary>
        public StepHolder FormStdAHandK(EquationStr eq, bool isSqrt, bool isAbs, bool isExponential)
        {
            var cTrans = new StepHolder();
            var k = 0d;
            // k is read by position: a two-term right side whose second term is not a
            // multiplication gives that term, a three-term one gives the third term, and otherwise
            // k stays 0.
            if (eq.RightSide.numberOfTerms == 2 && eq.RightSide.getExpr(1).oper != "*")
            {
                k = eq.RightSide.getExpr(1).toDecimal();
            }
            else if (eq.RightSide.numberOfTerms == 3)
            {
                k = eq.RightSide.getExpr(2).toDecimal();
            }

            // Starting value of a: the numeric front part of the first term, before the
            // coefficient taken out of the inside is multiplied in.
            var allA = eq.RightSide.getExpr(0).frontExpr.valueStr();


            string outCoe;
            var h = "";
            // The absolute value normally sits in the first term; when the first term lacks one
            // and the second term is a multiplied absolute value, that second term is used.
            if (isAbs)
            {
                var cExpr = new AbsExprStr(eq.RightSide.getExpr(0).str);
                if (!eq.RightSide.getExpr(0).hasABS && eq.RightSide.getExpr(1).hasABS &&
                    eq.RightSide.getExpr(1).oper == "*")
                {
                    cExpr = new AbsExprStr(eq.RightSide.getExpr(1).str);
                }
                // The inside of the absolute value is simplified with arrangement forced, falling
                // back to the unsimplified inside when no step is produced.
                var cPoly =
                    new PolyStr(
                        new PolyOper(new FactorStr("(" + cExpr.InsideAbs.str + ")").insideParen.str, this._probInfo) { ForceArrange = true }.simplify(false)
                            .lastOrOriginal(new FactorStr(cExpr.InsideAbs.str).insideParen.str));
                // h is the solution of inside=0 for the inside's variable; for 3x−6=0 it is 2.
                h = new EquationStr(new EquationOper(cPoly.str + "=0", this._probInfo, cPoly.getVarNoConstants(0)).Solve().lastOrOriginal(cPoly.str + "=0")).RightSide.str;
                // The coefficient of the first term of the inside is taken without its sign, so
                // −3x gives 3.
                var cCoe = new ExprStr(new PolyOper(cPoly.getExpr(0).str, this._probInfo).simplify(false).lastOrOriginal(cPoly.getExpr(0).str)).coefficient.TrimStart('-');

                // a becomes the product of its old value and the factored coefficient, simplified.
                allA = new PolyOper("(" + allA + ")*(" + cCoe + ")", this._probInfo).simplify(false).last;

                // The shifted core |x−(h)|+(k) is simplified; if that produces no step, the
                // unsimplified text with a in front is used.
                outCoe = new PolyOper("|x-(" + h + ")|+(" + k + ")", this._probInfo).simplify(false).lastOrOriginal(allA + "|x-(" + h + ")|+(" + k + ")");
                //if A is a fraction, then put paren around A
                if (new ExprStr(allA).IsFraction) allA = "(" + allA + ")";
                // a is written in front only when it is not 1 after trimming a plus sign; a
                // fraction is parenthesized first so it reads as one factor.
                if (allA.TrimStart('+') != "1")

                    outCoe = "y=" + allA + outCoe.TrimStart('+');
                else
                    outCoe = "y=" + outCoe.TrimStart('+');
                cTrans.add(outCoe, "Factor a #" + cCoe + "# out of the absolute value to make the coefficient of #x# equal to #1#.", "", "", false, false, false, false, "", 1);
            }


            else if (isSqrt)
            {
                // Same selection as the absolute value case: the radical in the first term, or a
                // multiplied radical in the second term when the first has none.
                var cExpr = new RadicalTermStr(eq.RightSide.getExpr(0).str);
                if (!eq.RightSide.getExpr(0).hasRadical && eq.RightSide.getExpr(1).hasRadical &&
                    eq.RightSide.getExpr(1).oper == "*")
                {
                    cExpr = new RadicalTermStr(eq.RightSide.getExpr(1).str);
                }
                var cPoly =
                    new PolyStr(
                        new PolyOper(new FactorStr("(" + cExpr.insideRadical.str + ")").insideParen.str, this._probInfo) { ForceArrange = true }.simplify(false)
                            .lastOrOriginal(new FactorStr(cExpr.insideRadical.str).insideParen.str));
                h = new EquationStr(new EquationOper(cPoly.str + "=0", this._probInfo, cPoly.getVarNoConstants(0)).Solve().lastOrOriginal(cPoly.str + "=0")).RightSide.str;
                var cCoe = new ExprStr(new PolyOper(cPoly.getExpr(0).str, this._probInfo).simplify(false).lastOrOriginal(cPoly.getExpr(0).str)).coefficient.TrimStart('-');

                // The core x−(h) is simplified once, and k is attached according to its sign: +k
                // when positive, as is when negative since the value carries its own minus, and
                // omitted when zero.
                var rootMove = new PolyOper("x-(" + h + ")", this._probInfo).simplify(false).last;
                var verMove = Convert.ToString(k);
                // Convert.ToString on a double writes k in decimal form, so k of 2 appears as 2
                // and k of 0.5 as 0.5.
                if (k > 0)
                    outCoe = "~;2;(" + rootMove + ")~+" + verMove;
                else if (k < 0)
                    outCoe = "~;2;(" + rootMove + ")~" + verMove;
                else
                    outCoe = "~;2;(" + rootMove + ")~";

                // Because the square root of c(x−h) equals √c·√(x−h), a is multiplied by the root
                // of the factored coefficient; a factor of 4 contributes √4.
                allA = new PolyOper("(" + allA + ")*(~;2;(" + cCoe + ")~)", this._probInfo).simplify(false).last;
                //if A is fraction, then put paren around A
                if (new ExprStr(allA).IsFraction) allA = "(" + allA + ")";
                if (allA.TrimStart('+') != "1")
                    outCoe = "y=" + allA + outCoe.TrimStart('+');
                else
                    outCoe = "y=" + outCoe.TrimStart('+');
                cTrans.add(outCoe, "Factor a #" + cCoe + "# out of the absolute value to make the coefficient of #x# equal to #1#.", "", "", false, false, false, false, "", 1);
            }
            return cTrans;
        }

        /// <summary>
        /// Reads a, h and k as numbers from an equation already in standard form. a is the numeric
        /// front part of the first term times its first factor when that factor has no variable; h
        /// is the negated second term inside the absolute value or root when the inside has two
        /// terms; k follows the positional rule of FormStdAHandK. Anything not found stays 0.
        /// </summary>
        private static AHandK FindAHandK(EquationStr eq, bool isSqrt, bool isAbs, bool isExponential)
        {
            var holder = new AHandK();
            // A first term with no numeric front part gives whatever toDecimal returns for it, and
            // a coefficient found below multiplies into that value.
            var A = new ExprStr(eq.RightSide.getExpr(0).frontExpr.valueStr()).toDecimal();
            // The method is static, so it uses a fresh ProblemInfo rather than the instance's
            // settings.
            var coefficientOfExpr =
                new PolyOper(eq.RightSide.getExpr(0).numerator.getFactor(0).str, new ProblemInfo()).simplify(false).lastOrOriginal(eq.RightSide.getExpr(0).numerator.getFactor(0).str);
            //if coefficient exists then multiply into A
            if (!new ExprStr(coefficientOfExpr).hasVariableNoConst && coefficientOfExpr != "")
                A = A * new ExprStr(coefficientOfExpr).toDecimal();
            double H = 0;
            if (isAbs)
            {
                var cExpr = new AbsExprStr(eq.RightSide.getExpr(0).str);
                if (!eq.RightSide.getExpr(0).hasABS && eq.RightSide.getExpr(1).hasABS &&
                    eq.RightSide.getExpr(1).oper == "*")
                {
                    cExpr = new AbsExprStr(eq.RightSide.getExpr(1).str);
                }
                // For |x−2| the inside has the terms x and −2, so H is −(−2)=2; an inside with any
                // other number of terms leaves H at 0.
                if (new FactorStr(cExpr.InsideAbs.str).insideParen.numberOfTerms == 2)
                    H = new FactorStr(cExpr.InsideAbs.str).insideParen.getExpr(1).toDecimal() * -1;
            }
            else if (isSqrt)
            {
                var cExpr = new RadicalExprStr(eq.RightSide.getExpr(0).str);
                if (!eq.RightSide.getExpr(0).hasRadical && eq.RightSide.getExpr(1).hasRadical &&
                    eq.RightSide.getExpr(1).oper == "*")
                {
                    cExpr = new RadicalExprStr(eq.RightSide.getExpr(1).str);
                }
                // The same two-term rule applies under the radical; otherwise, when the first
                // factor is a numeric radical such as a factored √4, the radical in the second
                // factor is read instead.
                if (new FactorStr(cExpr.insideRadicalParen).insideParen.numberOfTerms == 2)
                    H = new FactorStr(cExpr.insideRadicalParen).insideParen.getExpr(1).toDecimal() * -1;
                else if (eq.RightSide.getExpr(0).numerator.getFactor(0).isRadical && !eq.RightSide.getExpr(0).numerator.getFactor(0).hasVariableNoConst)
                {
                    // toDecimal of the second inside term is negated, giving the shift to the
                    // right for a positive h.
                    H = new FactorStr(new RadicalExprStr(eq.RightSide.getExpr(0).numerator.getFactor(1).str).insideRadicalParen).insideParen.getExpr(1).toDecimal() *
                        -1;
                }
            }
            double K = 0;
            // k is read by position exactly as in FormStdAHandK, so the two methods agree on which
            // term is the vertical shift.
            if (eq.RightSide.numberOfTerms == 2 && eq.RightSide.getExpr(1).oper != "*")
            {
                K = eq.RightSide.getExpr(1).toDecimal();
            }
            else if (eq.RightSide.numberOfTerms == 3)
            {
                K = eq.RightSide.getExpr(2).toDecimal();
            }


            holder.A = A;
            holder.H = H;
            holder.K = K;

            return holder;
        }

        /// <summary>
        /// Compares two square root equations, or two absolute value equations when isRadical is
        /// false. Both are rewritten to standard form, their a, h and k are extracted, and each
        /// difference is described: sign change of a as reflection about the x-axis, larger |a| as
        /// stretch, smaller as compression, h and k differences as right or left and up or down
        /// shifts. For h going from 0 to 3 it reports right 3 units; for k from 1 to −2, down 3
        /// units.
        /// </summary>
        private StepHolder DescribeAbsSqrtTransformation(String prnt, bool isRadical = true)
        {
            var stepHolder = new StepHolder();

            StepHolder initialEq0Standardized;
            StepHolder initialEq1Standardized;

            AHandK eq0AHandK;
            AHandK eq1AHandK;

            // Template equation shown to the reader as the target form, built as a node so it
            // renders as math rather than text.
            Node productWithNthRoot;

            // The same three boolean flags select the radical or absolute value path in both
            // helper calls, so standardizing and extracting stay consistent.
            if (isRadical)
            {
                initialEq0Standardized = FormStdAHandK(this._cMultiFuncTxt.get_equation(0), true, false, false);
                initialEq1Standardized = FormStdAHandK(this._cMultiFuncTxt.get_equation(1), true, false, false);

                // Parameters are read from the standardized text when standardizing produced a
                // step, otherwise from the equation as given.
                eq0AHandK = FindAHandK(new EquationStr(initialEq0Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(0).str)), true, false, false);
                eq1AHandK = FindAHandK(new EquationStr(initialEq1Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(1).str)), true, false, false);

                productWithNthRoot = new Equality
                    (new Variable("y"), new Addition(new Multiplication(new Variable("a"), new Radical(2, new Addition(new Variable("x"), new Variable("h").Negate()))), new Variable("k")));
            }
            else
            {
                initialEq0Standardized = FormStdAHandK(this._cMultiFuncTxt.get_equation(0), false, true, false);
                initialEq1Standardized = FormStdAHandK(this._cMultiFuncTxt.get_equation(1), false, true, false);

                eq0AHandK = FindAHandK(new EquationStr(initialEq0Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(0).str)), false, true, false);
                eq1AHandK = FindAHandK(new EquationStr(initialEq1Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(1).str)), false, true, false);

                productWithNthRoot = new Equality
                    (new Variable("y"), new Addition(new Multiplication(new Variable("a"), new Solver2.Operators.UnaryOperators.AbsoluteValue(new Addition(new Variable("x"), new Variable("h").Negate()))), new Variable("k")));
            }


            // The template step comes first, followed by the standardizing steps of each equation.
            stepHolder.Add(new ProbStep { new Explanation("The transformation from the first equation to the second one can be found by finding {0}, {1}, and {2} for each equation.", "a", "h", "k"), new Explanation("{0}", productWithNthRoot) });

            // All standardizing steps of each equation are relabelled with one rewrite explanation
            // before merging.
            initialEq0Standardized.CreateMoreSteps(new Explanation("Rewrite {0} in the standard form {1}.", this._cMultiFuncTxt.get_equation(0).str, productWithNthRoot));
            stepHolder.merge(initialEq0Standardized);
            var origA = eq0AHandK.A;
            var origH = eq0AHandK.H;
            var origK = eq0AHandK.K;
            initialEq1Standardized.CreateMoreSteps(new Explanation("Rewrite {0} in the standard form {1}.", this._cMultiFuncTxt.get_equation(1).str, productWithNthRoot));
            stepHolder.merge(initialEq1Standardized);
            var finalA = eq1AHandK.A;
            var finalH = eq1AHandK.H;
            var finalK = eq1AHandK.K;
            var verticalShift = new Explanation("");
            var horizontalShift = new Explanation("");
            var reflectionAboutXAxis = new Explanation("");
            var verticalStretch = new Explanation("");
            var verticalCompression = new Explanation("");

            // A reflection is reported only when a is strictly negative on one side and strictly
            // positive on the other.
            if (origA < 0 && finalA > 0 || origA > 0 && finalA < 0)
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: Reflected");
            else
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: None");

            // Numeric.Equals decides equality of a; otherwise the larger |a| in the second
            // equation is a stretch and anything else is reported as compression.
            if (Numeric.Equals(origA, finalA))
            {
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else if (Math.Abs(finalA) > Math.Abs(origA))
            {
                verticalStretch = new Explanation("Vertical Stretch: Stretched");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else
            {
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: Compressed");
            }

            // Shift sizes are absolute differences, and the direction comes from the sign: a
            // larger h in the second equation is a shift to the right.
            if (finalH > origH)
            {
                var horzShift = Math.Abs(finalH - origH);
                horizontalShift = new Explanation("Horizontal Shift: Right {0} Units", horzShift);
            }
            else if (finalH < origH)
            {
                var horzShift = Math.Abs(finalH - origH);
                horizontalShift = new Explanation("Horizontal Shift: Left {0} Units", horzShift);
            }
            else
                horizontalShift = new Explanation("Horizontal Shift: None");

            // A larger k in the second equation is a shift up by the absolute difference.
            if (finalK > origK)
            {
                var vertShift = Math.Abs(finalK - origK);
                verticalShift = new Explanation("Vertical Shift: Up {0} Units", vertShift);
            }
            else if (finalK < origK)
            {
                var vertShift = Math.Abs(finalK - origK);
                verticalShift = new Explanation("Vertical Shift: Down {0} Units", vertShift);
            }
            else
                verticalShift = new Explanation("Vertical Shift: None");



            // The first equation's values are listed only when they differ from the parent values
            // a=1, h=0 and k=0; the second equation's values are always listed.
            if (!Numeric.Equals(origA, 1) || !Numeric.Equals(origH, 0) || !Numeric.Equals(origK, 0))
                stepHolder.Add(new ProbStep() { new Explanation("Find {0}, {1}, and {2} for {3}.", "a", "h", "k", initialEq0Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(0).str)), new Explanation("{0}", "a=" + origA), new Explanation("{0}", "h=" + origH), new Explanation("{0}", "k=" + origK) });
            stepHolder.Add(new ProbStep() { new Explanation("Find {0}, {1}, and {2} for {3}.", "a", "h", "k", initialEq1Standardized.lastOrOriginal(this._cMultiFuncTxt.get_equation(1).str)), new Explanation("{0}", "a=" + finalA), new Explanation("{0}", "h=" + finalH), new Explanation("{0}", "k=" + finalK) });
            stepHolder.Add(new ProbStep() { new Explanation("The horizontal shift depends on the value of {0}. When {1}, the horizontal shift is described as:", "h", "h>0"), new Explanation("{0} - The graph is shifted to the left {1} units.", "y=f(x+h)", "h"), new Explanation("{0} - The graph is shifted to the right {1} units.", "y=f(x-h)", "h"), horizontalShift });
            stepHolder.Add(new ProbStep() { new Explanation("The vertical shift depends on the value of {0}. When {1}, the vertical shift is described as:", "k", "k>0"), new Explanation("{0} - The graph is shifted up {1} units.", "y=f(x)+k", "k"), new Explanation("{0} - The graph is shifted down {1} units.", "y=f(x)-k", "k"), verticalShift });
            stepHolder.Add( new ProbStep(){new Explanation("The sign of {0} describes the reflection across the x-axis. {1} means the graph is reflected across the x-axis.", "a", "-a"),reflectionAboutXAxis
                                      });
            var verticalStretchOrCompression = new ProbStep { new Explanation("The value of {0} describes the vertical stretch or compression of the graph.", new Variable("a")), new Explanation("{0} is a vertical stretch (makes it narrower)", "a>1"), new Explanation("{0} is a vertical compression (makes it wider)", "0<a<1") };
            var finalVSAndVC = new Explanation("");
            // Exactly one of stretched, compressed or neither has been set above, so one of these
            // branches always adds the stretch step and sets the summary entry.
            if (verticalCompression.description.Contains("None") && !verticalStretch.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalStretch);
                stepHolder.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalStretch;
            }
            else if (verticalStretch.description.Contains("None") && !verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalCompression);
                stepHolder.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalCompression;
            }
            else if (verticalStretch.description.Contains("None") && verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(new Explanation("Vertical Compression or Stretch: None"));
                stepHolder.Add(verticalStretchOrCompression);
                finalVSAndVC = new Explanation("Vertical Compression or Stretch: None");
            }
            
            // The summary names the parent function, parsed from prnt, followed by the four
            // findings in a fixed order.
            stepHolder.Add(new ProbStep() { new Explanation("To find the transformation, compare the two functions and check to see if there is a horizontal or vertical shift, reflection about the x-axis, and if there is a vertical stretch."), new Explanation("Parent Function: {0}", SolverParser.MakeNode(prnt)), horizontalShift, verticalShift, reflectionAboutXAxis, finalVSAndVC });

            return stepHolder;
        }
        
        /// <summary>
        /// Compares two exponential equations of the form y=a·b^(x−h)+k. The second equation is
        /// simplified first and shown. For each equation, a is taken from the first term's
        /// coefficient, h by solving the exponent equal to zero, and k from a numeric term after
        /// the exponential; a defaults to 1 and k to 0. The parameters are then compared like the
        /// absolute value and square root case.
        /// </summary>
        public StepHolder DescribeExponTransformation()
        {
            var theSteps = new StepHolder();
            // The template is written in the caret-delimited exponent notation used throughout
            // this file.
            theSteps.add("y=ab^+(x-h)^+k", "The transformation from the first equation to the second one can be found by finding #a#, #h#, and #k# for each equation.", "", "", false, false, false, false, "", 1);

            var a1 = "";
            var a2 = "";
            var h1 = "";
            var h2 = "";
            var k1 = "";
            var k2 = "";
            var cPow = "";
            var secEq = new StepHolder();
            // The simplification of the second equation is framed by its left side so it reads as
            // an equation, and the prefix is cleared right after.
            theSteps.startPoly = this._cMultiFuncTxt.get_equation(1).LeftSide.str + "=";
            secEq.merge(new PolyOper(this._cMultiFuncTxt.get_equation(1).RightSide.str, _probInfo).simplify(false), "Simplify.");
            theSteps.merge(secEq);
            theSteps.startPoly = "";

            //find a1,k1,h1
            foreach (var cExpr in new PolyStr(this._cMultiFuncTxt.get_equation(0).RightSide.str).getExprAll())
            {
                //first expr in the exp-trans eq
                //if coefficient is a number, assign a1
                if (!cExpr.hasVarInExp() || !new ExprStr(cExpr.coefficient).hasVarInExp())
                {
                    // a is set once, from the first term seen before any exponent has been found:
                    // the coefficient when it has no variable in an exponent, otherwise the term's
                    // first constant.
                    if (a1 == "" && h1 == "")
                    {
                        if (!new ExprStr(cExpr.coefficient).hasVarInExp())
                            a1 = cExpr.coefficient;
                        else
                            a1 = cExpr.getConstant(0);
                    }
                }
                //if expression doesn't have var but it's already gone through h1 status, assign k1
                if (!cExpr.hasVarInExp() && h1 != "")
                    k1 = cExpr.str;
                //assign h1
                if (cExpr.hasVarInExp())
                {
                    // The exponent is the text between the first and second caret of the
                    // numerator, so a numerator written 2^x−1^ gives x−1.
                    cPow = cExpr.numerator.str.Split('^')[1];
                    // Only linear exponents set h. A multi-term exponent is solved for zero, so
                    // x−1 gives h=1; a single-term exponent such as x gives h=0.
                    if (new PolyStr(cPow).IsLinear)
                    {
                        if (new PolyStr(cPow).numberOfTerms > 1)
                        {
                            // The solving variable is the exponent's first variable, and h is the
                            // right side of the solved equation.
                            cPow = new EquationOper(cPow + "=0", this._probInfo, new PolyStr(cPow).getVar(0)).Solve().last;
                            h1 = new EquationStr(cPow).RightSide.str;
                        }
                        else
                            h1 = "0";
                    }
                }
            }
            //set a1 to be at least "1"
            if (a1 == "")
                a1 = "1";
            // k is taken from a term without a variable in its exponent that appears after h was
            // set; with none, k defaults to 0.
            if (k1 == "")
                k1 = "0";

            //find a2,h2,k2
            foreach (var cExpr in new PolyStr(this._cMultiFuncTxt.get_equation(1).RightSide.str).getExprAll())
            {
                //same as above
                if ((!cExpr.hasVarInExp() || !new ExprStr(cExpr.coefficient).hasVarInExp()) && a2 == "" && h2 == "")
                {
                    // The second equation follows the same rules, except that the exponent is
                    // simplified before its terms are counted.
                    if (!new ExprStr(cExpr.coefficient).hasVarInExp())
                        a2 = cExpr.coefficient;
                    else
                        a2 = cExpr.getConstant(0);
                }
                else if (new ExprStr(cExpr.coefficient).hasVarInExp())
                {
                    // A term whose coefficient has a variable in its exponent and is negative
                    // forces a2 to −1, which makes the reflection test see a negative a.
                    if (new ExprStr(cExpr.coefficient).isNegative)
                        a2 = "-1";
                }
                if (!cExpr.hasVarInExp() && h2 != "")
                    k2 = cExpr.str;
                if (cExpr.hasVarInExp())
                {
                    // Same caret rule as for the first equation.
                    cPow = cExpr.numerator.str.Split('^')[1];
                    if (new PolyStr(cPow).IsLinear)
                    {
                        // The term count is taken after simplification, so an exponent that
                        // simplifies to one term gives h2=0.
                        if (new PolyStr(new PolyOper(cPow, this._probInfo).simplify(false).lastOrOriginal(cPow)).numberOfTerms > 1)
                        {
                            cPow = new EquationOper(cPow + "=0", this._probInfo, new PolyStr(cPow).getVar(0)).Solve().last;
                            h2 = new EquationStr(cPow).RightSide.str;
                        }
                        else
                            h2 = "0";
                    }
                }
            }
            //same as a1
            if (a2 == "")
                a2 = "1";
            if (k2 == "")
                k2 = "0";

            //find if the functions were reflected
            //build a matrix of the different types of horizontal and vertical shift explanations
            var horizontalShift = new Explanation("");
            var verticalShift = new Explanation("");
            var reflectionAboutXAxis = new Explanation("");
            var verticalStretch = new Explanation("");
            var verticalCompression = new Explanation("");


            // Reflection needs a strictly negative a on one side and a strictly positive one on
            // the other.
            if (new ExprStr(a1).toDecimal() < 0 && new ExprStr(a2).toDecimal() > 0 ||
                new ExprStr(a1).toDecimal() > 0 && new ExprStr(a2).toDecimal() < 0)
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: Reflected");
            else
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: None");

            // Equals compares the a values as text, so 2 and 2.0 count as different and go on to
            // the numeric comparison.
            if (Equals(a1, a2))
            {
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else if (Math.Abs(new ExprStr(a2).toDecimal()) > Math.Abs(new ExprStr(a1).toDecimal()))
            {
                verticalStretch = new Explanation("Vertical Stretch: Stretched");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else if (!Numeric.Equals(Math.Abs(new ExprStr(a2).toDecimal()), Math.Abs(new ExprStr(a1).toDecimal())))
            {
                // Only a real difference in magnitude is reported as compression; equal magnitudes
                // fall through to neither.
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: Compressed");
            }
            else
            {
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: None");
            }

            // h and k are compared numerically, with a larger h2 meaning a shift right and a
            // larger k2 a shift up, each by the absolute difference.
            if (new ExprStr(h2).toDecimal() > new ExprStr(h1).toDecimal())
            {
                var horzShift = Math.Abs(new ExprStr(h2).toDecimal() - new ExprStr(h1).toDecimal());
                horizontalShift = new Explanation("Horizontal Shift: Right {0} Units", horzShift);
            }
            else if (new ExprStr(h2).toDecimal() < new ExprStr(h1).toDecimal())
            {
                var horzShift = Math.Abs(new ExprStr(h2).toDecimal() - new ExprStr(h1).toDecimal());
                horizontalShift = new Explanation("Horizontal Shift: Left {0} Units", horzShift);
            }
            else
                horizontalShift = new Explanation("Horizontal Shift: None");

            if (new ExprStr(k2).toDecimal() > new ExprStr(k1).toDecimal())
            {
                var vertShift = Math.Abs(new ExprStr(k2).toDecimal() - new ExprStr(k1).toDecimal());
                verticalShift = new Explanation("Vertical Shift: Up {0} Units", vertShift);
            }
            else if (new ExprStr(k2).toDecimal() < new ExprStr(k1).toDecimal())
            {
                var vertShift = Math.Abs(new ExprStr(k2).toDecimal() - new ExprStr(k1).toDecimal());
                verticalShift = new Explanation("Vertical Shift: Down {0} Units", vertShift);
            }
            else
                verticalShift = new Explanation("Vertical Shift: None");


            theSteps.Add(new ProbStep { new Explanation("Find {0}, {1}, and {2} for {3}.", new Variable("a"), new Variable("h"), new Variable("k"), this._cMultiFuncTxt.get_equation(0).str), new Explanation("{0}", "a=" + a1),
                                                  new Explanation("{0}", "h="+h1), new Explanation("{0}", "k="+k1) });

            theSteps.Add(new ProbStep { new Explanation("Find {0}, {1}, and {2} for {3}.", new Variable("a"), new Variable("h"), new Variable("k"), this._cMultiFuncTxt.get_equation(1).str), new Explanation("{0}", "a=" + a2),
                                                  new Explanation("{0}", "h="+h2), new Explanation("{0}", "k="+k2) });


            theSteps.Add(new ProbStep { new Explanation("The horizontal shift depends on the value of {0}. The horizontal shift is described as:", "h"), 
                new Explanation("{0} - The graph is shifted to the left {1} units.", "y=f(x+h)", "h"), new Explanation("{0} - The graph is shifted to the right {1} units.", "y=f(x-h)", "h"), horizontalShift });

            theSteps.Add( new ProbStep(){ new Explanation("The vertical shift depends on the value of {0}. The vertical shift is described as:", "k"),
                                                  new Explanation("{0} - The graph is shifted up {1} units.", "y=f(x)+k", "k"),
                                                  new Explanation("{0} - The graph is shifted down {1} units.", "y=f(x)-k", "k"), verticalShift});

            theSteps.Add( new ProbStep(){
                                                  new Explanation("The sign of {0} describes the reflection across the x-axis. {1} means the graph is reflected across the x-axis.", "a", "-a"),reflectionAboutXAxis
                                              });

            var verticalStretchOrCompression = new ProbStep { new Explanation("The value of {0} describes the vertical stretch or compression of the graph.", new Variable("a")), new Explanation("{0} is a vertical stretch (makes it narrower)", "a>1"), new Explanation("{0} is a vertical compression (makes it wider)", "0<a<1") };
            var finalVSAndVC = new Explanation("");
            if (verticalCompression.description.Contains("None") && !verticalStretch.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalStretch);
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalStretch;
            }
            else if (verticalStretch.description.Contains("None") && !verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalCompression);
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalCompression;
            }
            else if (verticalStretch.description.Contains("None") && verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(new Explanation("Vertical Compression or Stretch: None"));
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = new Explanation("Vertical Compression or Stretch: None");
            }
            // The parent function shown in the summary is the first equation itself.
            theSteps.Add(new ProbStep { new Explanation("To find the transformation, compare the two functions and check to see if there is a horizontal or vertical shift, reflection about the x-axis, and if there is a vertical stretch."), new Explanation("Parent Function: {0}", SolverParser.MakeNode(this._cMultiFuncTxt.get_equation(0).str)), horizontalShift, verticalShift, reflectionAboutXAxis, finalVSAndVC });

            return theSteps;
        }

       
        /// <summary>
        /// Compares two rational equations of the form y=a/(x−h)+k. In each equation the term with
        /// a variable in its denominator gives a, the numerator, and h, the root of the
        /// denominator; a plain number term gives k. For y=3/(x−2)+1 this yields a=3, h=2 and k=1.
        /// h and k default to 0 and the values are compared like the other families.
        /// </summary>
        public StepHolder DescribeRationalTransformation()
        {
            var theSteps = new StepHolder();
            var fractionString = "";
            var h1 = "";
            var h2 = "";
            var k1 = "";
            var k2 = "";
            var vertStretch1 = "";
            var vertStretch2 = "";
         

            // The template step is added before any parameter is found.
            theSteps.add("y=a/(x-h)+k", "The transformation from the first equation to the second one can be found" +
                   " by finding #a#, #h#, and #k# for each equation.", "", "", false, false, false, false, "", 1);
            
            foreach (var cExpr in new PolyStr(this._cMultiFuncTxt.get_equation(0).RightSide.str).getExprAll())
            {
                // If several terms have a variable in the denominator, the last one processed
                // decides a and h.
                if (cExpr.HasVarInDenom())
                {
                    //just the fraction
                    if (cExpr.coefficient != "" && !new ExprStr(cExpr.coefficient).isOne())
                    {
                        // A term with a coefficient other than 1 is simplified first so
                        // coefficient and fraction merge into one fraction, keeping the numerator
                        // as the full value of a.
                        fractionString = new PolyOper(cExpr.str, this._probInfo).simplify(false).lastOrOriginal(cExpr.str);
                    }
                    else
                    {
                        fractionString = cExpr.str;
                    }
                    // a is the numerator with extra parentheses removed; h comes from solving
                    // denominator=0 for the denominator's first variable, falling back to that
                    // equation's own text when solving produces no step.
                    vertStretch1 = new PolyOper(new FractionStr(fractionString).numerator.str, this._probInfo).removeExtraParen().lastOrOriginal(new FractionStr(fractionString).numerator.str);

                    //the denominator's simplification done by EquationOper
                    h1 = new EquationStr(new EquationOper(new FractionStr(fractionString).denominator.str + "=0", this._probInfo, new FractionStr(fractionString).denominator.getVar(0)).Solve().lastOrOriginal(new FractionStr(fractionString).denominator.str + "=0")).RightSide.str;
                }
                else
                {
                    // Only terms that are plain numbers count toward k, and the last such term
                    // wins.
                    if (cExpr.isJustNumber)
                        k1 = cExpr.str;
                }
            }
            // Missing k or h means no shift, so both default to 0; a has no default.
            if (k1 == "")
                k1 = "0";
            if (h1 == "")
                h1 = "0";

            foreach (var cExpr in new PolyStr(this._cMultiFuncTxt.get_equation(1).RightSide.str).getExprAll())
            {
                if (cExpr.HasVarInDenom())
                {
                    if (cExpr.coefficient != "" && !new ExprStr(cExpr.coefficient).isOne())
                    {
                        fractionString = new PolyOper(cExpr.str, this._probInfo).simplify(false).lastOrOriginal(cExpr.str);
                    }
                    else
                    {
                        fractionString = cExpr.str;
                    }
                    vertStretch2 = new PolyOper(new FractionStr(fractionString).numerator.str, this._probInfo).removeExtraParen().lastOrOriginal(new FractionStr(fractionString).numerator.str);

                    h2 = new EquationStr(new EquationOper(new FractionStr(fractionString).denominator.str + "=0", this._probInfo, new FractionStr(fractionString).denominator.getVar(0)).Solve().lastOrOriginal(new FractionStr(fractionString).denominator.str + "=0")).RightSide.str;
                }
                else
                {
                    if (cExpr.isJustNumber)
                        k2 = cExpr.str;
                }
            }
            if (k2 == "")
                k2 = "0";
            if (h2 == "")
                h2 = "0";
            //build a matrix of the different types of horizontal and vertical shift explanations
            var horizontalShift = new Explanation("");
            var verticalShift = new Explanation("");
            var reflectionAboutXAxis = new Explanation("");
            var verticalStretch = new Explanation("");
            var verticalCompression = new Explanation("");

            // All parameters are converted to numbers once and reused by the comparisons below.
            var a1 = new ExprStr(vertStretch1).toDecimal();
            var a2 = new ExprStr(vertStretch2).toDecimal();
            var h1Dec = new ExprStr(h1).toDecimal();
            var h2Dec = new ExprStr(h2).toDecimal();
            var k1Dec = new ExprStr(k1).toDecimal();
            var k2Dec = new ExprStr(k2).toDecimal();

            if ((a1 < 0 && a2 > 0) || (a1 > 0 && a2 < 0))
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: Reflected");
            else
                reflectionAboutXAxis = new Explanation("Reflection about the x-axis: None");

            // The two numerators are first compared as text; identical text means neither stretch
            // nor compression.
            if (Object.Equals(vertStretch1, vertStretch2))
            {
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else if (Math.Abs(a2) > Math.Abs(a1))
            {
                verticalStretch = new Explanation("Vertical Stretch: Stretched");
                verticalCompression = new Explanation("Vertical Compression: None");
            }
            else if (!Numeric.Equals(Math.Abs(a2), Math.Abs(a1)))
            {
                // When the numerators differ as text but have equal absolute value, neither pair
                // is set, no stretch step is added below and the summary carries an empty
                // explanation.
                verticalStretch = new Explanation("Vertical Stretch: None");
                verticalCompression = new Explanation("Vertical Compression: Compressed");
            }

            if (h2Dec > h1Dec)
            {
                var horzShift = Math.Abs(h2Dec - h1Dec);
                horizontalShift = new Explanation("Horizontal Shift: Right {0} Units", horzShift);
            }
            else if (h2Dec < h1Dec)
            {
                var horzShift = Math.Abs(h2Dec - h1Dec);
                horizontalShift = new Explanation("Horizontal Shift: Left {0} Units", horzShift);
            }
            else
                horizontalShift = new Explanation("Horizontal Shift: None");

            if (k2Dec > k1Dec)
            {
                var vertShift = Math.Abs(k2Dec - k1Dec);
                verticalShift = new Explanation("Vertical Shift: Up {0} Units", vertShift);
            }
            else if (k2Dec < k1Dec)
            {
                var vertShift = Math.Abs(k2Dec - k1Dec);
                verticalShift = new Explanation("Vertical Shift: Down {0} Units", vertShift);
            }
            else
                verticalShift = new Explanation("Vertical Shift: None");

            theSteps.Add(new ProbStep() { new Explanation("Find {0}, {1}, and {2} for {3}.", new Variable("a"), new Variable("h"), new Variable("k"), this._cMultiFuncTxt.get_equation(0).str), new Explanation("{0}", "a=" + vertStretch1),
                                                  new Explanation("{0}", "h="+h1), new Explanation("{0}", "k="+k1) });

            theSteps.Add(new ProbStep() { new Explanation("Find {0}, {1}, and {2} for {3}.", new Variable("a"), new Variable("h"), new Variable("k"), this._cMultiFuncTxt.get_equation(1).str), new Explanation("{0}", "a=" + vertStretch2),
                                                  new Explanation("{0}", "h="+h2), new Explanation("{0}", "k="+k2) });

            theSteps.Add(new ProbStep() { new Explanation("The horizontal shift depends on the value of {0}. The horizontal shift is described as:", "h"), 
                new Explanation("{0} - The graph is shifted to the left {1} units.", "y=f(x+h)", "h"), new Explanation("{0} - The graph is shifted to the right {1} units.", "y=f(x-h)", "h"), horizontalShift });

            theSteps.Add(new ProbStep() { new Explanation("The vertical shift depends on the value of {0}. The vertical shift is described as:", "k"),
                                                  new Explanation("{0} - The graph is shifted up {1} units.", "y=f(x)+k", "k"),
                                                  new Explanation("{0} - The graph is shifted down {1} units.", "y=f(x)-k", "k"), verticalShift});

            theSteps.Add(new ProbStep()
            {
                                                  new Explanation("The sign of {0} describes the reflection across the x-axis. {1} means the graph is reflected across the x-axis.", "a", "-a"),reflectionAboutXAxis
                                              });

            var verticalStretchOrCompression = new ProbStep { new Explanation("The value of {0} describes the vertical stretch or compression of the graph.", new Variable("a")), new Explanation("{0} is a vertical stretch (makes it narrower)", "a>1"), new Explanation("{0} is a vertical compression (makes it wider)", "0<a<1") };
            var finalVSAndVC = new Explanation("");
            // Each branch adds the stretch step only when exactly one or neither of stretched and
            // compressed applies, as decided by the comparisons above.
            if (verticalCompression.description.Contains("None") && !verticalStretch.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalStretch);
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalStretch;
            }
            else if (verticalStretch.description.Contains("None") && !verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(verticalCompression);
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = verticalCompression;
            }
            else if (verticalStretch.description.Contains("None") && verticalCompression.description.Contains("None"))
            {
                verticalStretchOrCompression.Add(new Explanation("Vertical Compression or Stretch: None"));
                theSteps.Add(verticalStretchOrCompression);
                finalVSAndVC = new Explanation("Vertical Compression or Stretch: None");
            }
            // The parent function in the summary is the first equation itself.
            theSteps.Add(new ProbStep { new Explanation("To find the transformation, compare the two functions and check to see if there is a horizontal or vertical shift, reflection about the x-axis, and if there is a vertical stretch."), new Explanation("Parent Function: {0}", SolverParser.MakeNode(this._cMultiFuncTxt.get_equation(0).str)), horizontalShift, verticalShift, reflectionAboutXAxis, finalVSAndVC });

            return theSteps;
        }

        /// <summary>
        /// Uses the first equation as the parent function shown in the summary; isEqSys is passed
        /// through but not read by the two-argument overload.
        /// </summary>
        public StepHolder DescribeTransformation(bool isEqSys)
        {
            return DescribeTransformation(isEqSys, this._cMultiFuncTxt.get_equation(0).str);
        }

        /// <summary>
        /// Entry point for describing the transformation from the first equation to the second.
        /// SimilarFunctionsType must hold first, otherwise a single impossible-transformation step
        /// is returned. The first equation's shape then selects the method, in order: line without
        /// absolute values, trig, absolute value or radical, rational, exponential. Anything else
        /// uses a numeric comparison of one reference point on each graph.
        /// </summary>
        public StepHolder DescribeTransformation(bool isEqSys, string prnt)
        {
            var theSteps = new StepHolder();

            // The type check covers both equations, while the branch choice below looks at the
            // first equation only, except for the absolute value test in the line case.
            if (SimilarFunctionsType())
            {
                // A linear first equation goes to the line method only if neither right side has
                // an absolute value; an absolute value case drops through to the later branches.
                if (this._cMultiFuncTxt.get_equation(0).RightSide.IsLinear && !this._cMultiFuncTxt.get_equation(0).RightSide.hasABS && !this._cMultiFuncTxt.get_equation(1).RightSide.hasABS)
                {
                    theSteps.merge(DescribeTransformationContainLine());
                }
                else if (this._cMultiFuncTxt.get_equation(0).hasTrig)
                {
                    // The trig method produces its own steps and sets no graph input here.
                    theSteps.merge(DescribeTransformationContainTrig());
                }
                else if (this._cMultiFuncTxt.get_equation(0).RightSide.hasABS || this._cMultiFuncTxt.get_equation(0).RightSide.hasRadical)
                {
                    // Square roots are chosen when the first right side has a radical; otherwise
                    // the absolute value path is used.
                    theSteps.merge(DescribeAbsSqrtTransformation(prnt, this._cMultiFuncTxt.get_equation(0).RightSide.hasRadical));
                   
                    theSteps.graphInput = this._cMultiFuncTxt.get_equation(0).str + "_" + this._cMultiFuncTxt.get_equation(1).str;
                }
                else if (this._cMultiFuncTxt.get_equation(0).HasVarInDenom())
                {
                    theSteps.merge(DescribeRationalTransformation());
                    theSteps.graphInput = this._cMultiFuncTxt.get_equation(0).str + "_" + this._cMultiFuncTxt.get_equation(1).str;
                }
                else if (this._cMultiFuncTxt.get_equation(0).RightSide.hasVarInExp())
                {
                    theSteps.merge(DescribeExponTransformation());
                    theSteps.graphInput = this._cMultiFuncTxt.get_equation(0).str + "_" + this._cMultiFuncTxt.get_equation(1).str;
                }
                else
                {
                    //Graph first
                    var xIntCollection = new Collection<PointStr>();
                    // Reference point for the first graph: for a radical or degree-1 first-order
                    // equation it is the y-intercept (0, f(0)); otherwise the first critical point
                    // found graphically between −20 and 20.
                    if (this._cMultiFuncTxt.get_equation(0).hasRadical || (this._cMultiFuncTxt.get_equation(0).FindDegreeLagrange("x", 1) == 1 && this._cMultiFuncTxt.get_equation(0).order == 1))
                    {
                        //get zero
                        var yOne = new PolyOper(this._cMultiFuncTxt.get_equation(0).RightSide.str.Replace("x", "(0)"), new ProblemInfo()).simplify(false).lastOrOriginal(this._cMultiFuncTxt.get_equation(0).RightSide.str);
                        var firstXInt = "(0," + yOne + ")";
                        //divided by 0 situtation:
                        if (firstXInt.Contains("Division by 0"))
                        {
                            // When evaluating at 0 reports division by zero, the point at x=1 is
                            // used instead.
                            var secondX = new PolyOper(this._cMultiFuncTxt.get_equation(0).RightSide.str.Replace("x", "(1)"), new ProblemInfo()).simplify(false).lastOrOriginal(this._cMultiFuncTxt.get_equation(0).RightSide.str);
                            firstXInt = "(1," + secondX + ")";
                        }
                        xIntCollection.Add(new PointStr(firstXInt));
                    }
                    else
                    {
                        // findCriticalPointsGraphically scans only the range from −20 to 20.
                        xIntCollection = new FunctionOper(this._cMultiFuncTxt.get_equation(0).str, this._probInfo).findCriticalPointsGraphically(-20, 20);
                    }
                   

                    // With no graphical critical point, the first entry of FindCriticalPoints is
                    // used as a fallback; the second graph has no such fallback.
                    if (xIntCollection.Count == 0)
                    {
                        // Only the text before the first comma of the last step is parsed as the
                        // point.
                        xIntCollection.Add(new PointStr(new FunctionOper(this._cMultiFuncTxt.get_equation(0).str, this._probInfo).FindCriticalPoints(false, false).last.Split(',')[0]));

                    }

                    // An empty collection leaves an empty point, which is then read as coordinates
                    // below.
                    var a = new PointStr("");
                    if (xIntCollection.Count > 0)
                    {
                        a = xIntCollection[0];
                    }

                    var xIntCollection2 = new Collection<PointStr>();
                    // The second graph's reference point is chosen by the same rules as the first.
                    if (this._cMultiFuncTxt.get_equation(1).hasRadical || (this._cMultiFuncTxt.get_equation(1).FindDegreeLagrange("x", 1) == 1 && this._cMultiFuncTxt.get_equation(1).order == 1))
                    {
                        //get zero
                        var yOne = new PolyOper(this._cMultiFuncTxt.get_equation(1).RightSide.str.Replace("x", "(0)"), new ProblemInfo()).simplify(false).lastOrOriginal(this._cMultiFuncTxt.get_equation(1).RightSide.str);
                        var firstXInt = "(0," + yOne + ")";
                        //divided by 0 situtation:
                        if (firstXInt.Contains("Division by 0"))
                        {
                            var secondX = new PolyOper(this._cMultiFuncTxt.get_equation(1).RightSide.str.Replace("x", "(1)"), new ProblemInfo()).simplify(false).lastOrOriginal(this._cMultiFuncTxt.get_equation(1).RightSide.str);
                            firstXInt = "(1," + secondX + ")";
                        }
                        xIntCollection2.Add(new PointStr(firstXInt));
                    }
                    else
                    {
                        // Same scan range of −20 to 20 as for the first graph.
                        xIntCollection2 = new FunctionOper(this._cMultiFuncTxt.get_equation(1).str, this._probInfo).findCriticalPointsGraphically(-20, 20);
                    }

                    
                    // If the second graph has no point, an empty point is used.
                    var b = new PointStr("");

                    if (xIntCollection2.Count > 0)
                    {
                        b = xIntCollection2[0];
                    }

                    //find horizontal and vertical shift.

                    var x1X1 = Convert.ToDouble(a.X.toDecimalStr());
                    // Coordinates are converted to doubles for comparison and the stretch ratio;
                    // the symbolic differences are built separately for display.
                    var y1X1 = Convert.ToDouble(a.Y.toDecimalStr());
                    var x1X2 = Convert.ToDouble(b.X.toDecimalStr());
                    var y1X2 = Convert.ToDouble(b.Y.toDecimalStr());

                    // Both functions are wrapped in FunctionOper so they can be evaluated
                    // numerically at one unit right of each reference point.
                    var firstFunc = new FunctionOper(this._cMultiFuncTxt.get_equation(0).str, this._probInfo);
                    var secondFunc = new FunctionOper(this._cMultiFuncTxt.get_equation(1).str, this._probInfo);

                    //horizontal shift:
                    var horzShiftValue = new PolyOper(b.X.str + "-(" + a.X.str + ")", this._probInfo).simplify(false).toExprStr();

                    //vertical shift:
                    var vertShiftValue = new PolyOper(b.Y.str + "-(" + a.Y.str + ")", this._probInfo).simplify(false).toExprStr();

                    // The stretch factor compares the rise one unit right of each reference point:
                    // (g(bx+1)−by)/(f(ax+1)−ay). For f=x² at (0,0) and g=3(x−2)²+1 at (2,1), the
                    // rises are 1 and 3, giving 3, a stretch.
                    var choosenPoint = 1 + x1X1;
                    var xTimesPoint1 = firstFunc.evaluateFast(choosenPoint) - y1X1;
                    var point2 = 1 + x1X2;
                    var yTimesPoint2 = (secondFunc.evaluateFast(point2) - y1X2);
                    // A zero rise on the first graph makes the ratio infinite, and infinity is
                    // excluded from every test below.
                    var answer = yTimesPoint2 / xTimesPoint1;


                    //mirror part:
                    var isOddFunc = false;
                    var isEvenFunc = false;
                    var isVertCompression = false;
                    var isVertStretch = false;

                    var steps = new StepHolder();
                    var firstFuncSteps = new StepHolder();

                    // When the second equation is quadratic but not in vertex form, conic setup
                    // steps are produced to show its vertex form before the comparison.
                    var isV = new EquationStr("y=" + this._cMultiFuncTxt.get_equation(1).RightSide.str).IsQuadratic(this._cMultiFuncTxt.get_equation(1).RightSide.getVarNoConstants(0)) && 
                              !new EquationStr(this._cMultiFuncTxt.get_equation(1).str).IsInVertexForm(this._cMultiFuncTxt.get_equation(1).RightSide.str);

                    if ( isV)
                    {
                        // The second right side is wrapped as y=... and converted to an x-y
                        // equation for the conic operator.
                        var conicOper = new ConicOper(new EquationOper("y=" + this._cMultiFuncTxt.get_equation(1).RightSide.str, this._probInfo, "").ConvertEqToXYEq("y=" + this._cMultiFuncTxt.get_equation(1).RightSide.str), this._probInfo);


                        firstFuncSteps = conicOper.SetupConic(false, false,  true, false);
                    }



                    var horzShift = new Explanation("");
                    var vertShift = new Explanation("");
                    var reflectionAboutXAxis = new Explanation("");
                    var reflectionAboutYAxis = new Explanation("");
                    var verticalWidth = new Explanation("");

                    // Base explanation of the horizontal shift; exactly one of the three branches
                    // below adds the finding and appends it to the steps.
                    var horizTransform = new ProbStep{new Explanation("The horizontal shift depends on the value of {0}. The horizontal shift is described as:",
                                                                      "h"),
                                                                                           new Explanation(
                                                                                               "{0} - The graph is shifted to the left {1} units",
                                                                                               "y=f(x+h)", "h"),
                                                                                           new Explanation(
                                                                                               "{0} - The graph is shifted to the right {1} units.",
                                                                                               "y=f(x-h)", "h")};

                    //check the horizontal shift
                    if (x1X2 > x1X1)
                    {
                        horzShift = new Explanation("Horizontal Shift: Right {0} Units",
                                                    horzShiftValue.removeFrontOper());
                        // The shift size is the symbolic difference of the x coordinates with its
                        // leading sign removed.
                        horizTransform.Add(new Explanation("In this case, {0} is greater than {1}. The value of {2} is being subtracted from the variable, which matches the case {3} so the graph is shifted to the right {4} units.", "h=" + horzShiftValue.removeFrontOper(), 0, "h","y=f(x-h)",horzShiftValue.removeFrontOper()));  
                        horizTransform.Add(horzShift);
                        steps.Add(horizTransform);
                    }
                    else if (x1X2 < x1X1)
                    {
                        horzShift = new Explanation("Horizontal Shift: Left {0} Units",
                                                    horzShiftValue.removeFrontOper());
                        horizTransform.Add(new Explanation("In this case, {0} is less than {1}. The value of {2} is being added to the variable, which matches the case {3} so the graph is shifted to the left {4} units.", "h=" + horzShiftValue.removeFrontOper(), 0, "h", "y=f(x+h)", horzShiftValue.removeFrontOper()));
                        horizTransform.Add(horzShift);
                        steps.Add(horizTransform);
                    }
                    else
                    {
                        horzShift = new Explanation("Horizontal Shift: None");
                        horizTransform.Add(new Explanation("In this case, {0} which means that the graph is not shifted to the left or right.", "h=0"));
                        horizTransform.Add(horzShift);
                        steps.Add(horizTransform);
                    }

                    var vertTransform = new ProbStep{new Explanation("The vertical shift depends on the value of {0}. The vertical shift is described as:",
                                                "k"),
                                                      new Explanation("{0} - The graph is shifted up {1} units",
                                                                      "y=f(x)+k", "k"),
                                                      new Explanation("{0} - The graph is shifted down {1} units.",
                                                                      "y=f(x)-k", "k")};
                    //check the vertical shift
                    if (y1X2 > y1X1)
                    {
                        vertShift = new Explanation("Vertical Shift: Up {0} Units", vertShiftValue.removeFrontOper()); 
                        
                        vertTransform.Add(new Explanation("In this case, {0} is greater than {1}. The value of {2} is being added to the base function, which matches the case {3} so the graph is shifted up {4} units.", "k=" + vertShiftValue.removeFrontOper(), 0, "k", "y=f(x)+k", vertShiftValue.removeFrontOper()));
                        vertTransform.Add(vertShift);
                        steps.Add(vertTransform);
                    }
                    else if (y1X2 < y1X1)
                    {
                        vertShift = new Explanation("Vertical Shift: Down {0} Units",
                                                    vertShiftValue.removeFrontOper());
                        vertTransform.Add(new Explanation("In this case, {0} is less than {1}. The value of {2} is being subtracted from the base function, which matches the case {3} so the graph is shifted down {4} units.", "k=" + vertShiftValue.removeFrontOper(), 0, "k", "y=f(x)-k", vertShiftValue.removeFrontOper()));
                        vertTransform.Add(vertShift);
                        steps.Add(vertTransform);
                    }
                    else
                    {
                        vertShift = new Explanation("Vertical Shift: None");
                        vertTransform.Add(new Explanation("In this case, {0} which means that the graph is not shifted up or down.", "k=0"));
                        vertTransform.Add(vertShift);
                        steps.Add(vertTransform);
                    }

                    // A negative finite ratio means one graph rises where the other falls; only
                    // then is the first function tested, and the reflection is chosen by its
                    // symmetry: an even function means reflection about the x-axis, an odd one
                    // about the y-axis.
                    if (answer < 0 && !Double.IsInfinity(answer))
                    {
                        var funcOdd = new FunctionOper(this._cMultiFuncTxt.get_equation(0).str, this._probInfo);
                        var type = funcOdd.OddEvenNeither().last;
                        if (type.Contains("function is odd"))
                        {
                            isOddFunc = true;
                        }
                        else if (type.Contains("function is even"))
                        {
                            isEvenFunc = true;
                        }
                    }


                        //Check the relation with f(-func) or -f(func)
                        //add each one depending on what was found:
                        if (isEvenFunc)
                        {
                            // Steps for both reflections are added either way, stating whether
                            // each matches the observed change.
                            reflectionAboutXAxis = new Explanation("Reflection about the x-axis: Reflected");
                            var type = new ProbStep{new Explanation("The graph is reflected about the x-axis when {0}, which matches the transformation from {1} to {2}.",
                                                                 "y=-f(x)", this._cMultiFuncTxt.get_equation(0).str,
                                                                 this._cMultiFuncTxt.get_equation(1).str),reflectionAboutXAxis};
                            steps.Add(type);
                        }
                        else
                        {
                            reflectionAboutXAxis = new Explanation("Reflection about the x-axis: None");
                            var type = new ProbStep{new Explanation("The graph is reflected about the x-axis when {0}, which does not match the transformation from {1} to {2}.",
                                                                 "y=-f(x)", this._cMultiFuncTxt.get_equation(0).str,
                                                                 this._cMultiFuncTxt.get_equation(1).str),reflectionAboutXAxis};
                            steps.Add(type);
                        }

                        if (isOddFunc)
                        {
                            // Only an odd first function gets a y-axis reflection; otherwise none
                            // is reported.
                            reflectionAboutYAxis = new Explanation("Reflection about the y-axis: Reflected");
                            var type = new ProbStep{new Explanation("The graph is reflected about the x-axis when {0}, which matches the transformation from {1} to {2}.",
                                                                 "y=f(-x)", this._cMultiFuncTxt.get_equation(0).str,
                                                                 this._cMultiFuncTxt.get_equation(1).str),reflectionAboutYAxis};
                            steps.Add(type);
                        }
                        else
                        {
                            reflectionAboutYAxis = new Explanation("Reflection about the y-axis: None");
                            var type = new ProbStep{new Explanation("The graph is reflected about the x-axis when {0}, which does not match the transformation from {1} to {2}.",
                                                                 "y=f(-x)", this._cMultiFuncTxt.get_equation(0).str,
                                                                 this._cMultiFuncTxt.get_equation(1).str),reflectionAboutYAxis};
                            steps.Add(type);
                        }

                    var vert = new ProbStep{new Explanation("Compressing and stretching depends on the value of {0}.", "a"),
                                              new Explanation("When {0} is greater than {1}: Vertically stretched", "a", 1),
                                              new Explanation("When {0} is between {1} and {2}: Vertically compressed", "a", 0,
                                                              1)};
                    //Check if it's vertically stretched or compressed:
                    var compareVal = Convert.ToDouble(Convert.ToString(answer).TrimStart('+').TrimStart('-'));
                    
                    // Magnitude of the ratio: below 1 is compression, above 1 is stretch, exactly
                    // 1 or infinite is neither. The magnitude comes from trimming signs off the
                    // ratio's text and parsing it again.
                    if (compareVal < 1 && !Double.IsInfinity(compareVal))
                        isVertCompression = true;
                    else if (compareVal > 1 && !Double.IsInfinity(compareVal))
                        isVertStretch = true;

                    // A linear first equation never reports stretch or compression in this branch,
                    // whatever the ratio.
                    var isLin = this._cMultiFuncTxt.get_equation(0).IsLinear;
                    
                    if (isVertCompression && !isLin)
                    {

                        verticalWidth = new Explanation("Vertical Compression or Stretch: Compressed");
                        vert.Add(new Explanation("In this case, the graph {0} is vertically compressed.", this._cMultiFuncTxt.get_equation(1).replaceFrontPlus()));
                        vert.Add(verticalWidth);
                        steps.Add(vert);
                    }
                    else if (isVertStretch && !isLin)
                    {

                        verticalWidth = new Explanation("Vertical Compression or Stretch: Stretched");
                        vert.Add(new Explanation("In this case, the graph {0} is vertically stretched.", this._cMultiFuncTxt.get_equation(1).replaceFrontPlus()));
                        vert.Add(verticalWidth);
                        steps.Add(vert);
                    }
                    else
                    {
                        verticalWidth = new Explanation("Vertical Compression or Stretch: None");
                        vert.Add(new Explanation("In this case, the graph {0} is not compressed or stretched vertically.", this._cMultiFuncTxt.get_equation(1).replaceFrontPlus()));
                        vert.Add(verticalWidth);
                        steps.Add(vert);
                    }

                    theSteps.graphInput = this._cMultiFuncTxt.get_equation(0).str + "_" + this._cMultiFuncTxt.get_equation(1).str;
                    // A heading step naming both equations comes before the detailed steps, and
                    // graph input names both equations.
                    theSteps.add(this._cMultiFuncTxt.get_equation(0).str + "->" + this._cMultiFuncTxt.get_equation(1).str
                               , "The transformation being described is from #" + this._cMultiFuncTxt.get_equation(0).str + "# to #" + this._cMultiFuncTxt.get_equation(1).str + "#."
                               , "", "", false, false, false, false, "", 1);
                    
                    // The vertex-form steps are shown only when the conic setup produced any; the
                    // comparison steps are appended in every case.
                    if (firstFuncSteps.last != "")
                    {
                        theSteps.merge(firstFuncSteps, "Find the vertex form of #" + this._cMultiFuncTxt.get_equation(1).str + "#.");
                    }  
                        theSteps.merge(steps);

                    // The summary lists parent, both shifts, both reflections and the vertical
                    // finding.
                    var tTransform = new ProbStep{new Explanation("To find the transformation, compare the two functions and check to see if there is a horizontal or vertical shift, reflection about the x-axis, and if there is a vertical stretch."), new Explanation("Parent Function: {0}",SolverParser.MakeNode(prnt)), horzShift, vertShift, reflectionAboutXAxis, reflectionAboutYAxis, verticalWidth};
                    theSteps.Add(tTransform);
                }
                
            }
            
            else
            {
                // Reported when the two equations are not of a comparable type; no graph input is
                // set.
                theSteps.add("Impossible geometric transformation", "The given functions are from different types. Transforming a function does not change its type, so it is impossible to transfare #" + this._cMultiFuncTxt.get_equation(0).str + "# to #" + this._cMultiFuncTxt.get_equation(1).str + "#."
                           , "", "", false, false, false, false, "", 1);
            }
            return theSteps;
        }

        /// <summary>
        /// Decides whether two equations are of the same type and can be compared. True when both
        /// have a logarithm or both a radical, when both have the same trig function, when both are
        /// linear or constant, when both right sides have absolute values or radicals, or when
        /// their degrees in x, with a limit of 10, are equal. For x² and 3(x−1)²+2 the degrees are
        /// both 2.
        /// </summary>
        public bool SimilarFunctionsType()
        {
            var toReturn = false;

            var cPolyOne = new PolyStr(this._cMultiFuncTxt.get_equation(0).RightSide.str);
            var cPolyTwo = new PolyStr(this._cMultiFuncTxt.get_equation(1).RightSide.str);
            var degPol1 = cPolyOne.FindDegreeLagrange("x", 10);
            var degPol2 = cPolyTwo.FindDegreeLagrange("x", 10);

            var cTerm1 = new CompoundPolyStr(this._cMultiFuncTxt.get_equation(0).str);
            var cTerm2 = new CompoundPolyStr(this._cMultiFuncTxt.get_equation(1).str);


            // Logarithms, radicals and trig functions are detected on the whole equation text,
            // while the linear, absolute value and degree checks below look only at the right
            // sides.
            if ((cTerm1.hasLog && cTerm2.hasLog) || (cTerm1.hasRadical && cTerm2.hasRadical))
            {
                toReturn = true;
            }
            else if ((cTerm1.hasSin && cTerm2.hasSin) || (cTerm1.hasCos && cTerm2.hasCos) ||
                     (cTerm1.hasTan && cTerm2.hasTan) || (cTerm1.hasCot && cTerm2.hasCot) ||
                     (cTerm1.hasSec && cTerm2.hasSec) || (cTerm1.hasCsc && cTerm2.hasCsc))
            {
                toReturn = true;
            }
            else
            {
                // A constant counts as degree 0, so a line and a constant are also treated as the
                // same type.
                if ((this._cMultiFuncTxt.get_equation(0).RightSide.IsLinear || Numeric.Equals(degPol1, 0)) && (this._cMultiFuncTxt.get_equation(1).RightSide.IsLinear || Numeric.Equals(degPol2, 0)))
                {

                    toReturn = true;
                }
                else if ((this._cMultiFuncTxt.get_equation(0).RightSide.hasABS) && (this._cMultiFuncTxt.get_equation(1).RightSide.hasABS))
                {
                    toReturn = true;
                }
                else if ((this._cMultiFuncTxt.get_equation(0).RightSide.hasRadical) && (this._cMultiFuncTxt.get_equation(1).RightSide.hasRadical))
                {
                    toReturn = true;
                }
                else if (Numeric.Equals(degPol1, degPol2))
                {
                    // Equal degrees are the last resort, so two quadratics are comparable even
                    // when other tests fail.
                    toReturn = true;
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Converts two evaluations into points (argument, value) and returns LineSegmentOper's
        /// slope steps; f(1)=3 and f(4)=9 give (1,3) and (4,9) and a slope of 2.
        /// </summary>
        public StepHolder FindSlopeUsingTwoFuncEval()
        {
            var steps = new StepHolder();
            var eq1 = new FunctionStr(this._cMultiFuncTxt.get_equation(0).str);
            var eq2 = new FunctionStr(this._cMultiFuncTxt.get_equation(1).str);
            // The argument is the text inside the function call and the value is the right side,
            // unsimplified.
            var firXSubbed = "(" + eq1.GetInsideFunc + "," + this._cMultiFuncTxt.get_equation(0).RightSide.str + ")";
            var secXSubbed = "(" + eq2.GetInsideFunc + "," + this._cMultiFuncTxt.get_equation(1).RightSide.str + ")";

            steps.merge(new LineSegmentOper(firXSubbed + "," + secXSubbed, this._probInfo).FindSlope());
            return steps;
        }

        /// <summary>
        /// Delegates the continuity check to PiecewiseFunctionOper using the raw system text, not
        /// the parsed equations.
        /// </summary>
        public StepHolder CheckIfPiecewiseIsContinuity()
        {
            var theSteps = new StepHolder();
            theSteps.merge(new PiecewiseFunctionOper(this._cMultiFuncTxt.str, this._probInfo).CheckIfPiecewiseIsContinuous());
            return theSteps;
        }
    }
}
