/*
 * Wraps one expression string in a CompoundPolyStr and offers solver operations on it: simplify,
 * factor, differentiate, evaluate limits, integrate, find the GCF or LCM, rewrite radicals and
 * scientific notation, and factor over the complex numbers. Each operation returns a StepHolder of
 * explained steps. Most operations either turn the boolean flags into SimplifyOptions for the
 * Solver2 Node engine, or check whether the string is compound and pass it to CompoundPolyOper or
 * SimplePolyOper, merging the steps they return. Many methods replace _cPolyTxt with the last
 * step's result, so later calls on the same instance work on the changed expression. Flags must
 * therefore be set, and calls made, in the order the caller intends.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

using Solver.Solver2.Explanations;

using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver.BasicMath;
using Solver.Calculus;
using Solver.Equations;
using static Solver.General.Completed;
using Solver.Input;
using Solver.Solver2.LiteralNodes;

using Node = Solver2.Node;
using SimplifyOptions = Solver2.SimplifyOptions;
using Solver2.Parser;

namespace Solver.Core {
    /// <summary>
    /// Holds the current expression text and the problem info. The explicit IOperations members
    /// only forward to the public lowercase methods, so the two entry points share all state.
    /// </summary>
    internal class PolyOper : OperBase, IOperations {
        #region priv. member vars
        /// <summary>
        /// Current expression. It is rebuilt from a StepHolder's last whenever that is non-empty,
        /// so after an operation it holds that operation's latest result, not the constructor
        /// input.
        /// </summary>
        private CompoundPolyStr _cPolyTxt;
        /// <summary>
        /// Passed on to every helper operator built here. Its forceRadians and forceDegrees values
        /// go into SimplifyOptions, and pName.isCalculus selects one TrigPolyOper argument in
        /// multiply and simplifyIt.
        /// </summary>
        private readonly ProblemInfo _probInfo;
        #endregion
        #region props
        /// <summary>
        /// Both constructors set these to "(" and ")". multiply and simplifyIt copy them onto the
        /// SimplePolyOper they create.
        /// </summary>
        public string FactorOpenParenType { get; set; }
        public string FactorCloseParenType { get; set; }
        #region public props
        #region bools
        /// <summary>
        /// True only when ForceToSingle and NoRational are both false. Only in that case do
        /// multiply and simplifyIt read and write step lists in GCompleted under the original
        /// expression text.
        /// </summary>
        public bool NoVariables { get { return ForceToSingle == false && NoRational == false; } }
        public bool ForceBaseTen { get; set; }
        public bool CombineNumericLogs { get; set; }
        public bool DontCombineLogl { get; set; }
        public bool ForceToSingle { get; set; }
        public bool DontConvertToReal { get; set; }
        public bool ForceArrange { get; set; }
        public bool DivideIt { get; set; }
        public bool DontMultiply { get; set; }
        public bool NoRational { get; set; }
        public bool DontFactor { get; set; }
        public bool NoDoubleTriple { get; set; }
        public bool NoMinimize { get; set; }
        public bool NoExpand { get; set; }
        public bool NoSinCos { get; set; }
        public bool MultiplyOut { get; set; }
        public bool Orig { get; set; }
        public bool NoArrange { get; set; }
        public bool ForceDivideOut { get; set; }

        #endregion
        #endregion
        #endregion
        #region public methods
        /// <summary>
        /// Builds a full StackTrace with file information for the current thread and throws a plain
        /// Exception when its frame count is above n. The short constructor calls this with 300.
        /// </summary>
        public void CheckStackTrace(int n) { //checks the stack trace to find how many recursive methods have occurred
            StackTrace stackTrace = new StackTrace(true);
            if (stackTrace.FrameCount > n) {
                throw new Exception();
            }
        }

        public void CheckFunctionDepth(int n, string func) {
        }

        /// <summary>
        /// Explicit interface members like this one add no logic; they call the matching public
        /// method.
        /// </summary>
        StepHolder IOperations.CheckConvergent(string var, string start, string lim) {
            return CheckConvergent(var, start, lim);
        }

        /// <summary>
        /// Does one left-to-right pass of each replacement, in this order. Example: "2x+-3--y"
        /// becomes "2x-3--y" after "+-", then "2x-3+y" after "--".
        /// </summary>
        public string cleanStr(string str) {
            return str.Replace("++", "+").Replace("+-", "-").Replace("--", "+").Replace("-+", "-");

        }

        /// <summary>
        /// Short constructor used by most nested operations. Unlike the long constructor, it
        /// defaults NoDoubleTriple to true, and it checks stack depth last.
        /// </summary>
        public PolyOper(string initStr, ProblemInfo pInfo) {
            FactorCloseParenType = ")";
            FactorOpenParenType = "(";
            DontMultiply = false;
            ForceToSingle = false;

            // Sign pairs are collapsed before parsing, so _cPolyTxt never starts with the raw "+-"
            // or "--" pairs of the input.
            _cPolyTxt = new CompoundPolyStr(cleanStr(initStr));
            NoDoubleTriple = true;
            _probInfo = pInfo;
            // Nested operations keep creating new PolyOper instances this way, so this call stops
            // the chain with an exception once the stack is deeper than 300 frames.
            CheckStackTrace(300);
        }

        /// <summary>
        /// Flags are passed by position in this order. Example: factorAny passes false, false,
        /// false, true, false, false, false, false, true, ..., which sets Orig and NoDoubleTriple
        /// and clears the rest. This constructor does not check stack depth.
        /// </summary>
        public PolyOper(string initStr, ProblemInfo pInfo, bool dontMultiply, bool forceToSingle, bool noRational = false, bool orig = false, bool divideIt = false, bool noArrange = false, bool dontFactor = false, bool noExpand = false, bool noDoubleTriple = false, bool noMinimize = false, bool forceArrange = false, bool noSinCos = false, bool multiplyOut = false) {
            FactorCloseParenType = ")";
            FactorOpenParenType = "(";
            _cPolyTxt = new CompoundPolyStr(cleanStr(initStr));
            Orig = orig;
            _probInfo = pInfo;
            DontMultiply = dontMultiply;
            ForceToSingle = forceToSingle;
            NoRational = noRational;
            DivideIt = divideIt;
            NoArrange = noArrange;
            NoExpand = noExpand;
            ForceArrange = forceArrange;
            MultiplyOut = multiplyOut;
            DontFactor = dontFactor;
            NoSinCos = noSinCos;
            NoMinimize = noMinimize;
            NoDoubleTriple = noDoubleTriple;
        }

        /// <summary>
        /// Only a compound string with parenDepth above zero goes to CompoundPolyOper. Otherwise
        /// the holder comes back empty, so callers use lastOrOriginal to get usable text.
        /// </summary>
        public StepHolder removeExtraParen() {
            StepHolder tempHolder = new StepHolder();
            if (_cPolyTxt.isCompound && _cPolyTxt.parenDepth > 0) {
                tempHolder = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, NoDoubleTriple, NoMinimize, false).removeExtraParen();
            }
            return tempHolder;
        }
        /// <summary>
        /// Same test as the overload above, applied to a given string. _cPolyTxt is neither read
        /// nor changed.
        /// </summary>
        public StepHolder removeExtraParen(string poly) {
            StepHolder tempHolder = new StepHolder();
            var cp = new CompoundPolyStr(poly);
            if (cp.isCompound && cp.parenDepth > 0) {
                tempHolder = new CompoundPolyOper(cp.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, NoDoubleTriple, NoMinimize, false).removeExtraParen();
            }
            return tempHolder;
        }
        /// <summary>
        /// Factors through the Solver2 engine with the same options simplify builds. Unlike
        /// simplify, it does not write the result back into _cPolyTxt.
        /// </summary>
        public StepHolder factor(bool trySlowMethods = false) {

            // CombineUnlikeTerms follows ForceToSingle, and PreferExpandDoubleAngles is the
            // inverse of NoDoubleTriple. ShowLogDetail is on only for a single-term expression
            // whose every term is a log, when Orig is set.
            var simpOpts = new SimplifyOptions {
                DontMultiply = DontMultiply,
                ForceToSingle = ForceToSingle,
                CombineUnlikeTerms = ForceToSingle,

                NoRational = NoRational,
                Orig = Orig,
                DivideIt = DivideIt,
                NoArrange = NoArrange,
                DontFactor = DontFactor,
                NoExpand = NoExpand,
                NoDoubleTriple = NoDoubleTriple,
                NoMinimize = NoMinimize,
                ForceArrange = ForceArrange,
                NoSinCos = NoSinCos,
                MultiplyOut = MultiplyOut,
                PreferExpandDoubleAngles = !NoDoubleTriple,
                ForceDivideOut = ForceDivideOut,
                DontCombineLog = DontCombineLogl,
                CombineNumericLogs = CombineNumericLogs,
                ForceRadians = _probInfo.forceRadians,
                ForceDegrees = _probInfo.forceDegrees,
                ForceBaseTen = ForceBaseTen,
                ShowLogDetail = _cPolyTxt.everyTermIsLog() && _cPolyTxt.numberOfTerms == 1 && Orig
            };

            // trySlowMethods is passed straight to the engine. The interface Factor always calls
            // this with false.
            return global::Solver2.Node.SolverFactor(_cPolyTxt.str, simpOpts, trySlowMethods);


        }
        StepHolder IOperations.Factor() {
            return factor(false);
        }

        /// <summary>
        /// Returns a double in the range [0, 1) from a new Random created on each call.
        /// </summary>
        public double RND() {
            Random random = new Random();
            return random.NextDouble();
        }

        /// <summary>
        /// Numeric spot check that two forms are equal. Each variable gets one random value from 0
        /// to 10, which is put in parentheses into both strings. Both are evaluated and compared
        /// after rounding to 3 decimals. Example: "2x+2" and "2(x+1)" with x=3.5 both give 9, so
        /// the result is true.
        /// </summary>
        public bool checkIt(string startStr, string endStr) {
            // Mixed numbers, imaginary parts and factorials are not tested; for them the method
            // returns true without evaluating.
            if (!_cPolyTxt.hasMixedNumber() & !_cPolyTxt.hasImag() & !_cPolyTxt.hasFactorial) {
                GraphEvaluate ge = new GraphEvaluate();
                string st = ge.formatForEval(startStr);
                string et = ge.formatForEval(endStr);
                foreach (string str in _cPolyTxt.varList()) {
                    // The same r replaces a variable in both strings, which is why the two results
                    // can be compared. Replace works on text, so every place the variable's name
                    // appears is substituted.
                    float r = Convert.ToSingle(RND() * 10.0);
                    st = st.Replace(str, "(" + r + ")");
                    et = et.Replace(str, "(" + r + ")");
                }
                double endVal = ExprEval.EvaluateExpression(st);
                double endVal2 = ExprEval.EvaluateExpression(et);
                // Rounding to 3 places lets floating-point noise pass. Values that differ in the
                // third decimal count as different.
                if (Math.Round(endVal, 3) != Math.Round(endVal2, 3)) {
                    return false;
                } else {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Compound expressions go to CompoundPolyOper.divideExpr. A simple expression is only
        /// simplified, with a fixed set of positional flags.
        /// </summary>
        public StepHolder divide() {
            StepHolder tempHolder = new StepHolder();
            if (_cPolyTxt.isCompound) {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).divideExpr(false));
            } else {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo, false, false, true, false, false, false, false, true, false, false, false, false).simplify());
            }
            return tempHolder;
        }
        /// <summary>
        /// Multiplies out by switching between the compound and simple operators. If the compound
        /// pass leaves a single term, a simple simplify follows; if the simple pass produces a
        /// compound result, a compound multiply follows. Afterwards the steps are recorded, and a
        /// trig pass runs when something changed.
        /// </summary>
        public StepHolder multiply() {
            StepHolder tempHolder = new StepHolder();
            StepHolder tempH = new StepHolder();
            var origStr = _cPolyTxt.str;

            // Text containing "Undefined" gets an empty holder, so the caller sees no change.
            if (_cPolyTxt.str.IndexOf("Undefined") >= 0) {
                return tempHolder;
            }
            // Reuses steps stored under the same original string, so the same input is not worked
            // twice. This lookup happens only when NoVariables holds.
            if (NoVariables && GCompleted.didSimplify(_cPolyTxt.str)) {
                tempHolder = GCompleted.getSimplifySteps(origStr);
                return tempHolder;
            }


            // In this branch, CompoundPolyOper receives the instance's NoDoubleTriple and
            // NoMinimize. The compound call in the simple branch below passes false for both.
            if (_cPolyTxt.isCompound) {

                CompoundPolyOper cpOper = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, NoDoubleTriple, NoMinimize, MultiplyOut);

                tempH = cpOper.multiply();
                tempHolder.merge(tempH);
                // A complete problem or an indeterminate form ends the work here. The steps
                // gathered so far are returned without the trig pass.
                if (tempHolder.problemComplete) {
                    return tempHolder;
                }
                if (tempHolder.indeterminateForm) {
                    return tempHolder;
                }
                // An empty last means the pass changed nothing, so the current text is kept.
                if (tempHolder.last != "") {
                    _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                }
                // The compound multiply can reduce the expression to a single term; a simple
                // simplify then finishes it.
                if (!_cPolyTxt.isCompound) {
                    SimplePolyOper spOper = new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, false, DivideIt, false, false, false, false, false, false, false, NoExpand, false);
                    tempHolder.merge(spOper.simplify());
                    if (tempHolder.problemComplete) {
                        return tempHolder;
                    }
                }
            } else {
                // The simple branch passes Orig, ForceArrange, DontFactor and NoRational through
                // to SimplePolyOper, and copies the paren types onto it.
                StepHolder tempH2 = new StepHolder();
                SimplePolyOper spOper = new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, Orig, DivideIt, false, false, ForceArrange, DontFactor, NoRational, false, false, NoExpand, false);
                spOper.FactorCloseParenType = FactorCloseParenType;
                spOper.FactorOpenParenType = FactorOpenParenType;
                tempH2 = spOper.simplify();
                tempHolder.merge(tempH2);
                if (tempHolder.problemComplete) {
                    return tempHolder;
                }

                if (tempHolder.last != "") {
                    _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                }

                // Simplifying a simple expression can produce a compound one, for example by
                // expanding a product; that result is then multiplied out as a compound.
                if (_cPolyTxt.isCompound) {
                    tempH = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, false, false, MultiplyOut).multiply();
                    tempHolder.merge(tempH);
                    if (tempHolder.problemComplete) {
                        return tempHolder;
                    }
                    if (tempHolder.last != "") {
                        _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                    }
                    if (!_cPolyTxt.isCompound) {
                        new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, Orig, DivideIt, false, false, false, DontFactor, false, false, false, NoExpand, false);
                        if (tempHolder.problemComplete) {
                            return tempHolder;
                        }
                    }
                }
            }
            // Records the steps under origStr at this point, before the trig pass, so a later call
            // with the same text can take the lookup at the top.
            if (NoVariables) {
                GCompleted.addSimplifySteps(origStr, tempHolder);
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }
            // The trig pass runs only when the expression still has trig and the steps actually
            // changed the original text.
            if (_cPolyTxt.hasTrigExpr && tempHolder.last != "" && tempHolder.last != origStr) {
                TrigPolyOper trigPolyOper = new TrigPolyOper(_cPolyTxt.str, _probInfo, true, (_probInfo.pName.isCalculus && !_cPolyTxt.hasCoTrig), NoDoubleTriple, DivideIt, NoMinimize, false);
                tempH = trigPolyOper.simplify();
                tempHolder.merge(tempH);
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }
            return tempHolder;

        }
        /// <summary>
        /// Divides each term by divExpr on its own, as "term*1/divisor", and simplifies it.
        /// startPoly holds the terms already done and endPoly the rest as "+1/divisor*(rest)", so
        /// each step shows the whole expression.
        /// </summary>
        public StepHolder divideAndSimplify(CompoundExprStr divExpr) {
            StepHolder tempHolder = new StepHolder();
            string lastPos = "";
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                tempHolder.startPoly = lastPos;
                if (_cPolyTxt.getRemainingExpr(exp) != "") {
                    // For the last term nothing remains, so endPoly is cleared and the step shows
                    // only the finished prefix and that term.
                    tempHolder.endPoly = "+1/" + divExpr.str + "*(" + _cPolyTxt.getRemainingExpr(exp) + ")";
                } else {
                    tempHolder.endPoly = "";
                }
                // Each term gets a new PolyOper, so simplifying it does not change this instance's
                // _cPolyTxt.
                StepHolder temp = new PolyOper(exp.str + "*1/" + divExpr.str, _probInfo).simplify(false);
                lastPos += temp.lastOrOriginal(exp.str);
                tempHolder.merge(temp);
            }
            return tempHolder;
        }
        /// <summary>
        /// Returns the simplified text. If the engine made no step, the original is returned in the
        /// parser's output format, so callers never receive an empty string for non-empty input.
        /// </summary>
        public string getSimplified() {
            string ret = simplify().last;
            if (string.IsNullOrEmpty(ret)) {
                ret = global::Solver2.Parser.SolverParser.MakeNode(_cPolyTxt.str).ToSolverFormat();
            }

            return ret;
        }

        /// <summary>
        /// Main simplify entry point. It builds SimplifyOptions from the flags, including
        /// DontConvertToReal, which factor does not pass. childrenOnly is passed to the engine.
        /// </summary>
        public StepHolder simplify(bool childrenOnly=false) {
            var simpOpts = new SimplifyOptions {
                DontMultiply = DontMultiply,
                ForceToSingle = ForceToSingle,
                CombineUnlikeTerms = ForceToSingle,
                DontConvertToReal = DontConvertToReal,
                NoRational = NoRational,
                Orig = Orig,
                DivideIt = DivideIt,
                NoArrange = NoArrange,
                DontFactor = DontFactor,
                NoExpand = NoExpand,
                NoDoubleTriple = NoDoubleTriple,
                NoMinimize = NoMinimize,
                ForceArrange = ForceArrange,
                NoSinCos = NoSinCos,
                MultiplyOut = MultiplyOut,
                PreferExpandDoubleAngles = !NoDoubleTriple,
                ForceDivideOut = ForceDivideOut,
                DontCombineLog = DontCombineLogl,
                CombineNumericLogs = CombineNumericLogs,
                ForceRadians = _probInfo.forceRadians,
                ForceDegrees = _probInfo.forceDegrees,
                ForceBaseTen = ForceBaseTen,
                ShowLogDetail = _cPolyTxt.everyTermIsLog() && _cPolyTxt.numberOfTerms == 1 && Orig
            };

            // The "PolyOper" tag identifies this caller to the engine.
            var steps = Node.SolverSimplify(_cPolyTxt.str, simpOpts, "PolyOper", childrenOnly);
            // noRounding is set on the result before it goes back to the caller.
            steps.noRounding = true;
            if (steps.last != "") {
                _cPolyTxt = new CompoundPolyStr(steps.last);
            }
            return steps;
        }
        StepHolder IOperations.Simplify() {
            return simplify();
        }

        /// <summary>
        /// Older simplify path that switches between the trig, compound and simple operators. With
        /// forLimit, each operator's simplifyForLimit(var) replaces simplify. Trig expressions are
        /// handled entirely by TrigPolyOper and return early.
        /// </summary>
        public StepHolder simplifyIt(bool forLimit, string var) {
            StepHolder tempHolder = new StepHolder();
            StepHolder tempH = new StepHolder();
            var origStr = _cPolyTxt.str;
            SimplePolyOper spOper = null;
            if (_cPolyTxt.str.IndexOf("Undefined") >= 0) {
                return tempHolder;
            }
            // A trig expression never reaches the compound and simple passes below; its steps are
            // stored and returned from inside this block.
            if (_cPolyTxt.hasTrigExpr) {
                // Here the fourth argument also becomes true when NoSinCos is set. The later trig
                // pass in this method uses only the calculus and co-trig test.
                TrigPolyOper trigPolyOper = new TrigPolyOper(_cPolyTxt.str, _probInfo, true, (NoSinCos || (_probInfo.pName.isCalculus & !_cPolyTxt.hasCoTrig)), NoDoubleTriple, DivideIt, NoMinimize, false);
                if (forLimit) {
                    tempH = trigPolyOper.simplifyForLimit();
                } else {
                    tempH = trigPolyOper.simplify();
                }
                tempHolder.merge(tempH);
                if (tempHolder.problemComplete) {
                    return tempHolder;
                }
                if (NoVariables) {
                    GCompleted.addSimplifySteps(origStr, tempHolder);
                }
                if (tempHolder.last != "") {
                    _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                }
                return tempHolder;

            }
            // Mirrors the compound branch of multiply, but calls simplify or simplifyForLimit. The
            // follow-up simple pass does not switch to limit mode.
            if (_cPolyTxt.isCompound) {
                if (forLimit) {
                    tempH = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, NoDoubleTriple, NoMinimize, MultiplyOut).simplifyForLimit(var);
                } else {
                    tempH = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, NoDoubleTriple, NoMinimize, MultiplyOut).simplify();
                }
                tempHolder.merge(tempH);
                if (tempHolder.problemComplete) {
                    return tempHolder;
                }
                if (tempHolder.indeterminateForm) {
                    return tempHolder;
                }
                if (tempHolder.last != "") {
                    _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                }
                if (!_cPolyTxt.isCompound) {
                    SimplePolyOper spOper2 = new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, false, DivideIt, false, false, false, false, false, false, false, NoExpand, false);
                    tempHolder.merge(spOper2.simplify());
                    if (tempHolder.problemComplete) {
                        return tempHolder;
                    }
                }
            } else {
                StepHolder tempH2 = new StepHolder();
                spOper = new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, Orig, DivideIt, false, false, ForceArrange, DontFactor, NoRational, false, false, NoExpand, false);
                spOper.FactorCloseParenType = FactorCloseParenType;
                spOper.FactorOpenParenType = FactorOpenParenType;
                if (forLimit) {
                    tempH2 = spOper.simplifyForLimit(var);
                } else {
                    tempH2 = spOper.simplify();
                }
                tempHolder.merge(tempH2);
                if (tempHolder.problemComplete) {
                    return tempHolder;
                }
                if (tempHolder.last != "") {
                    _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                }
                // When the simple pass produces a compound result, it is simplified as a compound.
                // If that reduces it to a single term, a final simple pass follows, in limit mode
                // when forLimit is set.
                if (_cPolyTxt.isCompound) {
                    if (forLimit) {
                        tempH = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, false, false, MultiplyOut).simplifyForLimit(var);
                    } else {
                        tempH = new CompoundPolyOper(_cPolyTxt.str, _probInfo, DontMultiply, NoRational, DivideIt, ForceToSingle, Orig, DontFactor, false, NoExpand, false, false, MultiplyOut).simplify();
                    }
                    tempHolder.merge(tempH);
                    if (tempHolder.problemComplete) {
                        return tempHolder;
                    }
                    if (tempHolder.last != "") {
                        _cPolyTxt = new CompoundPolyStr(tempHolder.last);
                        if (!_cPolyTxt.isCompound) {
                            SimplePolyOper spOper2 = new SimplePolyOper(_cPolyTxt.str, _probInfo, ForceToSingle, Orig, DivideIt, false, false, false, DontFactor, false, false, false, NoExpand, false);
                            if (forLimit) {
                                tempHolder.merge(spOper2.simplifyForLimit(var));
                            } else {
                                tempHolder.merge(spOper2.simplify());
                            }
                            if (tempHolder.problemComplete) {
                                return tempHolder;
                            }
                        }
                    }
                }
            }
            // Same order as multiply: steps are recorded for the original text, then the optional
            // trig pass runs.
            if (NoVariables) {
                GCompleted.addSimplifySteps(origStr, tempHolder);
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }
            // The trig pass runs only if trig remains and the text differs from the input.
            if (_cPolyTxt.hasTrigExpr && tempHolder.last != "" && tempHolder.last != origStr) {
                TrigPolyOper trigPolyOper = new TrigPolyOper(_cPolyTxt.str, _probInfo, true, (_probInfo.pName.isCalculus & !_cPolyTxt.hasCoTrig), NoDoubleTriple, DivideIt, NoMinimize, false);
                tempH = trigPolyOper.simplify();
                tempHolder.merge(tempH);
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }

            return tempHolder;

        }
        /// <summary>
        /// Limit-mode simplification first. If that leaves a single term, an ordinary simplify pass
        /// follows, and its steps are appended.
        /// </summary>
        public StepHolder simplifyForLimit(string var) {
            StepHolder tempHolder = new StepHolder();
            tempHolder.merge(simplifyIt(true, var));
            // The term count is taken from the merged last step.
            if (new PolyStr(tempHolder.last).numberOfTerms == 1) {
                tempHolder.merge(simplifyIt(false, var));
            }

            return tempHolder;
        }
        StepHolder IOperations.SimplifyForLimit(string var) {
            return simplifyForLimit(var);
        }

        /// <summary>
        /// Overload chain that ends at the four-argument form with noFirstStep false. implicitIdent
        /// must be non-null, because its members are read at the end.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName) {
            return derivative(var, usedName, implicitIdent, false);
        }
        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName) {
            return derivative(var, implicitIdent, usedName);
        }
        /// <summary>
        /// The result comes only from Node.SolverDifferentiate, using the current text, var, and
        /// implicitIdent's FunctionVar and SubVar.
        /// </summary>
        public StepHolder derivative(string var, ArrayList usedName, ImplicitInfo implicitIdent, bool noFirstStep) {
            return global::Solver2.Node.SolverDifferentiate(_cPolyTxt.str, var, implicitIdent.FunctionVar, implicitIdent.SubVar);
        }

        /// <summary>
        /// Takes the nth derivative by differentiating n times, feeding each round's right-hand
        /// side into the next. Each round is labelled "Find the 1st/2nd/... derivative." and gets a
        /// prefix label in front.
        /// </summary>
        public StepHolder nthDerivative(int n, string var, ArrayList usedName, ImplicitInfo implicitIdent, bool noFirstStep) {
            StepHolder tempHolder = new StepHolder();
            StepHolder tempH = new StepHolder();
            // The var argument is replaced by the first non-constant variable of the expression,
            // with "x" when there is none.
            var = _cPolyTxt.getVarNoConstants(0);
            if (var == "") var = "x";
            string tempStart = "f'(" + var + ")=";
            for (int i = 1; i <= n; i++) {
                ImplicitInfo ii = new ImplicitInfo();
                ii.IsImplicitProb = false;
                // Round 1 uses the expression with its leading plus removed. Later rounds parse
                // the previous round's last step as an equation and use its right side.
                string prob = (tempH.last != "" ? new EquationStr(tempH.last).RightSide.replaceFrontPlus() : _cPolyTxt.replaceFrontPlus());
                string suffix = AlgStr.addNumberSuffix(i);
                // Builds the label shown before each derivative. Rounds 2 and 3 add a prime,
                // giving f''(x)= and f'''(x)=. From round 4 on the label is f^+(i)^(x)=.
                if (i > 1 && i < 4) {
                    // Inserts one more prime before the first "(". Example: "f'(x)=" splits into
                    // "f'" and "x)=", giving "f''(x)=".
                    tempStart = tempStart.Split('(')[0] + "'(" + tempStart.Split('(')[1];
                } else if (i > 3) {
                    tempStart = "f^+(" + i + ")^(" + var + ")=";
                }
                // Each round uses a fresh PolyOper and a non-implicit ImplicitInfo. Earlier rounds
                // therefore leave no state behind, and each new instance runs the stack depth
                // check.
                tempH = new PolyOper(prob, _probInfo).derivative(var, ii, new ArrayList());
                tempH.CreateMoreSteps(new Solver.Solver2.Explanations.Explanation("Find the " + suffix + " derivative."));
                tempHolder.startPoly = tempStart;
                tempHolder.merge(tempH);
            }

            return tempHolder;
        }


        /// <summary>
        /// Passes the limit to the compound or simple operator. Indeterminate or complete results
        /// return at once. Otherwise the result becomes current, and it is simplified if no
        /// variable or infinity is left.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var) {
            StepHolder tempHolder = new StepHolder();
            if (_cPolyTxt.isCompound) {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).evaluateLimit(lim, var));
            } else {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).evaluateLimit(lim, var));
            }
            // An indeterminate form is returned before _cPolyTxt is updated, so the instance keeps
            // the text it had before the limit.
            if (tempHolder.indeterminateForm) {
                return tempHolder;
            }
            if (tempHolder.problemComplete) {
                return tempHolder;
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }
            // Only a purely numeric result is simplified further. Something like "infinity" or an
            // expression still in the variable is returned as it is.
            if (!_cPolyTxt.hasVariable() && !_cPolyTxt.hasInfinity) {
                tempHolder.merge(new PolyOper(_cPolyTxt.str, _probInfo).simplify());
            }
            return tempHolder;
        }
        StepHolder IOperations.EvaluateLimit(string lim, string var) {
            return evaluateLimit(lim, var);
        }

        /// <summary>
        /// Always returns an empty holder.
        /// </summary>
        public StepHolder combineToSingle() {
            return new StepHolder();
        }

        /// <summary>
        /// Treats the text as a comma-separated list. Each item that is not already factored is
        /// simplified first, and the items are joined again. The joined list replaces _cPolyTxt
        /// before the simple or compound LCM runs.
        /// </summary>
        public StepHolder findLCM() {
            StepHolder tempHolder = new StepHolder();
            string newStr = "";
            string[] splitStr = _cPolyTxt.str.Split(',');
            foreach (string str in splitStr) {
                CompoundFactorStr cfs = new CompoundFactorStr(str);
                StepHolder temp = new StepHolder();
                // get_isFactored receives whether the item has a fraction. Items that are already
                // factored keep their text through lastOrOriginal.
                if (!cfs.get_isFactored(cfs.hasFraction)) {
                    temp = new PolyOper(str, _probInfo).simplify();
                }
                newStr += temp.lastOrOriginal(str) + ",";

            }
            // Removes the comma added after the last item, so a list of n items joins back with
            // n-1 commas.
            newStr = newStr.TrimEnd(',');
            _cPolyTxt = new CompoundPolyStr(newStr);
            if (!_cPolyTxt.isCompound) {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).findLCM());
            } else {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).findLCM());
            }

            return tempHolder;
        }

        /// <summary>
        /// Passes an empty variable and false to the two-argument form, whatever var holds.
        /// </summary>
        public StepHolder findDegree(string var = "") {
            return findDegree("", false);
        }
        /// <summary>
        /// Simplifies repeatedly, then asks SimplePolyOper for the degree if the result is not
        /// compound. maxNumberOfRoots is passed through to identifyDegree.
        /// </summary>
        public StepHolder findDegree(string var, bool maxNumberOfRoots) {
            StepHolder tempHolder = new StepHolder();
            // Each pass's steps are merged with the label "Simplify.". The loop repeats while
            // merge returns true.
            do {
                const int MAX = 30;
                int counter = 0;
                if (++counter > MAX) //no crazy recursion
                {
                    throw new Exception();
                }
            } while (tempHolder.merge(simplify(), "Simplify."));

            // A compound result gets no degree step, so the holder then contains only
            // simplification steps.
            if (!_cPolyTxt.isCompound) {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo, false, false, DivideIt, false, false, false, false, false, false, false, false, false).identifyDegree(maxNumberOfRoots));
            }
            return tempHolder;
        }

        /// <summary>
        /// Converts each term to radical form with ExprOper. The terms already converted go into
        /// startPoly and the rest into endPoly, so every merged step shows the full expression.
        /// </summary>
        public StepHolder convertToRadical() {
            StepHolder tempHolder = new StepHolder();
            string lastPos = "";
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                StepHolder temp = new ExprOper(exp.str, _probInfo).convertToRadical();
                // lastPos grows only after the merge, so the current term's own step is not
                // repeated in its prefix.
                tempHolder.startPoly = lastPos;
                tempHolder.endPoly = _cPolyTxt.getRemainingExpr(exp);
                tempHolder.merge(temp);
                lastPos += temp.lastOrOriginal(exp.str);
            }
            return tempHolder;
        }

        /// <summary>
        /// Rewrites radicals with rational exponents in two passes. The first rebuilds each term's
        /// numerator so that a radical factor is joined to earlier factors by "*". The second
        /// converts either each term, the numerator and denominator of a single fraction, or the
        /// whole text.
        /// </summary>
        public StepHolder convertToExp() {
            StepHolder tempHolder = new StepHolder();
            string newStr = "";
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                CompoundFactorStr cfs = new CompoundFactorStr(exp.numerator.str);
                // Single-factor numerators are copied unchanged. Only products get the explicit
                // "*" in front of radicals.
                if (cfs.FactorCount > 1) {
                    string tStart = "";
                    foreach (FactorStr f in cfs.getFactors()) {
                        if (f.isRadical) {
                            // A radical that is not first gets "*" before it. Example: factors "2"
                            // and a radical r give "2*r"; a radical first gives "r" with no
                            // leading "*".
                            tStart += (tStart == "" ? f.str : "*" + f.str);
                        } else {
                            tStart += f.str;
                        }
                    }
                    newStr += tStart + (exp.denominator.str != "" ? "/" + exp.denominator.str : "");
                } else {
                    newStr += exp.str;
                }
            }
            // The rebuilt text becomes current, so the term split below sees the inserted "*"
            // signs.
            _cPolyTxt = new CompoundPolyStr(newStr);
            if (_cPolyTxt.numberOfTerms > 1) {
                foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                    // A term that begins with "*" keeps that sign in the prefix, and the sign is
                    // trimmed before the term is parsed as a radical.
                    if (exp.str.StartsWith("*")) {
                        tempHolder.startPoly += "*";
                    }
                    StepHolder temp = ConvertSingleRadicalExpr(new RadicalExprStr(exp.str.TrimStart('*')));
                    tempHolder.endPoly = _cPolyTxt.getRemainingExpr(exp);
                    tempHolder.merge(temp, "Rewrite #" + exp.removeMultDot() + "# with rational exponents.");
                    tempHolder.startPoly += temp.lastOrOriginal(exp.str);
                }
            } else if (_cPolyTxt.isFraction()) {
                if (_cPolyTxt.getExpr(0).numerator.hasRadical) {
                    StepHolder temp = new PolyOper(_cPolyTxt.getExpr(0).numerator.str, _probInfo).convertToExp();

                    tempHolder.endPoly = "/" + _cPolyTxt.getExpr(0).denominator.str;
                    tempHolder.merge(temp, "Rewrite #" + _cPolyTxt.getExpr(0).numerator.str + "# with rational exponents.");
                    tempHolder.startPoly = temp.lastOrOriginal(_cPolyTxt.getExpr(0).numerator.str) + "/";
                } else {
                    tempHolder.startPoly = _cPolyTxt.getExpr(0).numerator.str + "/";
                }
                if (_cPolyTxt.getExpr(0).denominator.hasRadical) {
                    tempHolder.endPoly = "";
                    StepHolder temp = new PolyOper(_cPolyTxt.getExpr(0).denominator.str, _probInfo).convertToExp();
                    tempHolder.merge(temp, "Rewrite #" + _cPolyTxt.getExpr(0).denominator.str + "# with rational exponents.");
                } else {
                    tempHolder.endPoly = "";
                }
            } else {
                RadicalExprStr res = new RadicalExprStr(_cPolyTxt.str);
                tempHolder.merge(ConvertSingleRadicalExpr(res));
            }
            return tempHolder;
        }

        /// <summary>
        /// Converts one radical to exponent form. A fraction goes straight to
        /// ConvertRootToExponentFraction. Otherwise the first factor's exponent decides whether the
        /// radical is simplified first.
        /// </summary>
        private StepHolder ConvertSingleRadicalExpr(RadicalExprStr radical) {
            StepHolder tempHolder = new StepHolder();
            if (!radical.isFraction) {
                // Looks at the first factor of the first term after extra parentheses are removed.
                // Example: an exponent of 2 gives |2| > 1, so the text is simplified before
                // converting; an exponent of 1 is converted directly.
                if (Math.Abs(new CompoundPolyStr(removeExtraParen(radical.str).lastOrOriginal(radical.str)).getExpr(0).numerator.getFactor(0).power.toDecimal()) > 1) {
                    tempHolder.merge(new PolyOper(radical.str, _probInfo).simplify(false), "Simplify #" + radical.str + "#.");
                    string newStr = tempHolder.lastOrOriginal(radical.str);
                    if (new ExprStr(newStr).IsFraction) {
                        tempHolder.merge(new RadicalExprOper(newStr, _probInfo).ConvertRootToExponentFraction());
                    } else {
                        tempHolder.merge(new RadicalExprOper(newStr, _probInfo).ConvertSimpleRootToExponent(new RadicalExprStr(newStr)));
                    }
                } else {
                    // The leading "*" from a multiplied term is trimmed both from the operator's
                    // input and from the RadicalExprStr it converts.
                    tempHolder.merge(new RadicalExprOper(removeExtraParen(radical.str).lastOrOriginal(radical.str.TrimStart('*')).TrimStart('*'), _probInfo).ConvertSimpleRootToExponent(new RadicalExprStr(removeExtraParen(radical.str).lastOrOriginal(radical.str.TrimStart('*')))));
                }
            } else {

                // For a fraction, the whole radical text goes to the fraction converter without
                // simplifying first.
                tempHolder.merge(new RadicalExprOper(radical.str, _probInfo).ConvertRootToExponentFraction());

            }
            return tempHolder;
        }

        /// <summary>
        /// Shows the limit definition of the derivative, builds the difference quotient with
        /// FunctionOper, then evaluates the limit as h goes to 0 of the quotient's right side with
        /// LimitOper.
        /// </summary>
        public StepHolder FindDerivativeUsingLimitDefinition(string var = "") {
            PolyStr ps = new PolyStr(_cPolyTxt.str);
            // For "f(x)=expr", only the text after the first "=" is kept.
            if (_cPolyTxt.str.Contains("=")) {
                string[] sides = _cPolyTxt.str.Split('=');
                _cPolyTxt = new CompoundPolyStr(sides[1]);
            }
            if (var == "") {
                var = new FunctionStr(_cPolyTxt.str).RightSide.getVarNoConstants(0);
            }
            StepHolder tempHolder = new StepHolder();
            FunctionOper fOper = new FunctionOper("f(" + var + ")=" + _cPolyTxt.str, _probInfo);
            string replacedStr = "(f(" + var + "+h)-f(" + var + "))/h";
            StepHolder temp = fOper.DifferenceQuotient(false, "", "", true);
            // The displayed definition uses the engine's LIMIT...ENDLIMIT form with h going to 0.
            string diffQuotStepStr = "f'(" + var + ")=+LIMITh:0," + replacedStr + "ENDLIMIT";
            tempHolder.Add(new ProbStep
                                  {
                                      Explanation.MakeWordExplanation("Consider the limit definition of the derivative."),
                                      new Explanation("{0}",diffQuotStepStr)
                                  });
            tempHolder.merge(temp);
            // The last step of the difference quotient must contain "=", because its right side is
            // taken as the limit's input.
            LimitOper lOper = new LimitOper(temp.last.Split('=')[1], _probInfo);
            StepHolder tempH = new StepHolder();
            tempH.merge(lOper.EvaluateLimit(false));
            tempHolder.merge(tempH);
            tempHolder.startPoly = "";
            return tempHolder;
        }

        /// <summary>
        /// Integrates the polynomial with respect to var through the Solver2 engine. With noBar, or
        /// when intStr has no limits, the antiderivative is found (the caller puts the bounds in);
        /// otherwise the definite integral with intStr's limits is evaluated.
        /// </summary>
        public StepHolder integrate(string var, IntegralStr intStr, bool noBar) {
            bool definite = !noBar && intStr.RangeHigh.str != "";
            string integral = definite ? intStr.get_integralSymbol(_cPolyTxt.str, false) : new IntegralStr(_cPolyTxt.str, var).Str;
            return Node.SolverIntegrate(integral, definite);
        }

        /// <summary>
        /// Simplifies first, which also updates _cPolyTxt. The function is then always written as
        /// f(x), whatever variable the text uses.
        /// </summary>
        public StepHolder FindCriticalPoints() {
            StepHolder tempHolder = new StepHolder();
            StepHolder tempH = simplify();
            tempH.CreateMoreSteps("Simplify #" + _cPolyTxt.str + "#.");
            tempHolder.merge(tempH);
            FunctionOper fOper = new FunctionOper("f(x)=" + _cPolyTxt.str, _probInfo);
            tempHolder.merge(fOper.FindCriticalPoints(false, false));
            return tempHolder;
        }



        /// <summary>
        /// Passes the text to EquationOper both as the problem and as its fourth argument, and
        /// returns its tangent-line steps.
        /// </summary>
        public StepHolder findTanUsingLimitDef() {
            StepHolder tempHolder = new StepHolder();
            EquationOper eOper = new EquationOper(_cPolyTxt.str, _probInfo, "", _cPolyTxt.str);
            tempHolder.merge(eOper.FindTanUsingLimitDef());
            return tempHolder;
        }

        /// <summary>
        /// Adds one fixed step that lists the four things a polynomial may not contain. It then
        /// simplifies and asks the compound or simple operator for the verdict. temp and tempHolder
        /// refer to the same holder.
        /// </summary>
        public StepHolder determineIfPolynomial() {
            StepHolder tempHolder = new StepHolder();
            StepHolder temp = tempHolder;
            temp.Add(
                new ProbStep
                {
                    new Explanation("A polynomial is a combination of terms separated using {0} or {1} signs. Polynomials cannot contain any of the following:",OperatorLiteral.Plus, OperatorLiteral.Minus),
                    new Explanation("1. Variables raised to a negative or fractional exponent.  ({0},{1},{2}).",new Multiplication(2,new Exponentiation(new Variable("x"), -2)),new Exponentiation(new Variable("x"), new Fraction(1, 2)), new EllipsisLiteral()),
                    new Explanation("2. Variables in the denominator. ({0},{1},{2}).", new Fraction(1,new Variable("x")),new Fraction(1,new Exponentiation(new Variable("x"), 2)), new EllipsisLiteral()),
                    new Explanation("3. Variables under a radical. ({0},{1},{2}).", new Radical(2, new Variable("x")),new Radical(3, new Variable("x")), new EllipsisLiteral()),
                    new Explanation("4. Special features. (trig functions, absolute values, logarithms, {0}).",new EllipsisLiteral())
                }
                );



            // The simplify steps get their own label and are merged after the rules step, so the
            // rules come first.
            StepHolder tempH = new StepHolder();
            tempH.merge(simplify());
            tempH.CreateMoreSteps("Simplify the expression.");
            tempHolder.merge(tempH);
            if (_cPolyTxt.isCompound) {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).determineIfPolynomial());
            } else {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).determineIfPolynomial());
            }
            return tempHolder;
        }

        /// <summary>
        /// List input is turned into one sum and factored, so the GCF comes out of factGCF. Single
        /// expressions use SimplePolyOper.getGCF, which reports 1 when nothing is common, and the
        /// sign is adjusted when isNegGCF says the GCF should be negative.
        /// </summary>
        public StepHolder findGCF() {
            StepHolder tempHolder;
            // Example: "4x,6x^2" becomes "4x+6x^2". A "<n>" marker is dropped and a "<N>" marker
            // becomes "+", then sign pairs are collapsed.
            if (_cPolyTxt.str.Contains(",") || _cPolyTxt.str.Contains("<n>") || _cPolyTxt.str.Contains("<N>")) {
                string temp = _cPolyTxt.str.Replace(",", "+").Replace("<n>", "").Replace("<N>", "+").Replace("+-", "-").Replace("++", "+");
                _cPolyTxt = new CompoundPolyStr(temp);
                return factGCF();
            } else {
                tempHolder = new StepHolder();
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).getGCF());
                // An empty last from getGCF means no common factor, so 1 is reported as the GCF.
                if (tempHolder.last == "") {
                    tempHolder.add("1", "Since there are no common factors, the only common factor for #" + _cPolyTxt.str + "# is #1#.", "", "", false, false, false, false, "", 1, null);
                } else if (isNegGCF(_cPolyTxt) && !tempHolder.last.StartsWith("-")) {
                    string newLast = "-" + tempHolder.last.TrimStart('+');
                    tempHolder.add(newLast, "The GCF is #" + newLast + "#.", "", "", false, false, false, false, "", 1, null);
                }
            }
            return tempHolder;
        }
        /// <summary>
        /// Decides the GCF sign from the leading term. Variables are taken in sorted order. For
        /// each one, the terms with the highest power of it are kept, with ties joined. The search
        /// narrows recursively until one term remains. The result is true when the term string kept
        /// at the end is negative.
        /// </summary>
        public bool isNegGCF(CompoundPolyStr poly) {
            var ret = false;
            var res = "";
            ArrayList al = new ArrayList();
            foreach (string var in poly.varList()) {
                al.Add(var);
            }
            al.Sort();
            // Example: "-3x^2+6x" with variable x keeps "-3x^2" (power 2 beats 1). That is a
            // single term, so the loop stops and the result is true.
            foreach (string var in al) {
                var max = 0.0;


                // max starts at 0, so a term without the variable never becomes the candidate. A
                // tie is kept only when the power is positive.
                foreach (CompoundExprStr x in poly.getExprAll()) {
                    if (x.numerator.frontTerm.getPower(var).toDecimal() > max) {
                        max = x.numerator.frontTerm.getPower(var).toDecimal();
                        res = x.str;
                    } else if (x.numerator.frontTerm.getPower(var).toDecimal() == max && max != 0) {
                        res += x.str;
                    }
                }
                CompoundPolyStr temp = new CompoundPolyStr(res);

                // Recursion happens only on a proper subset with more than one term, so each call
                // works on fewer terms than the last.
                if (temp.numberOfTerms > 1 && temp.numberOfTerms < poly.numberOfTerms && temp.str != poly.str) {
                    return isNegGCF(temp);
                } else if (temp.numberOfTerms == 1) {
                    break;
                }
            }
            // The sign is read from the candidate text built above, which may be several terms
            // joined together.
            if (new ExprStr(res).isNegative) { ret = true; }
            return ret;
        }

        /// <summary>
        /// Factors the text: compound input goes through factorAny without its "not factorable"
        /// step, simple input through SimplePolyOper.factor. The GCF is then reported: the saved
        /// factor if there is one, otherwise the front term of the factored result.
        /// </summary>
        public StepHolder factGCF() {
            StepHolder tempHolder = new StepHolder();
            if (new PolyStr(_cPolyTxt.str).IsCompound) {
                tempHolder.merge(factorAny(true));
            } else {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo, false, false, false, false, false, false, false, false, false, true, false, false).factor());
            }

            // An empty last means nothing factored, so the GCF is 1.
            if (tempHolder.last != "") {
                if (tempHolder.saveFactor != "") {
                    tempHolder.add(tempHolder.saveFactor, "The GCF (Greatest Common Factor) is the polynomial that was factored from each expression.", "", "", false, false, false, false, "", 1, null);
                } else {
                    CompoundFactorStr cfs = new CompoundFactorStr(tempHolder.last);
                    if (cfs.frontTerm.isNegOne) {
                        tempHolder.add("-1", "The GCF (Greatest Common Factor) is the term in front of the factored expression.", "", "", false, false, false, false, "", 1, null);
                    } else if (!cfs.frontTerm.isOne) {
                        tempHolder.add(cfs.frontTerm.str, "The GCF (Greatest Common Factor) is the term in front of the factored expression.", "", "", false, false, false, false, "", 1, null);
                    }
                }
            } else {
                tempHolder.add("1", "Since there are no common prime factors, the GCF is #1#.", "", "", false, false, false, false, "", 1, null);
            }
            return tempHolder;
        }
        /// <summary>
        /// Runs up to three factoring rounds, each starting from the previous result. A new
        /// PolyOper is built only when the last result changed, with Orig and NoDoubleTriple set.
        /// </summary>
        public StepHolder factorAny(bool noExtraStep) {
            StepHolder tempHolder = new StepHolder();
            PolyOper pm = null;
            int x = 0;
            if (_cPolyTxt.str != "") {
                do {
                    // On the first pass pm is null, so the operator is built from the original
                    // text.
                    if (pm == null || tempHolder.last != "") {
                        pm = new PolyOper(tempHolder.lastOrOriginal(_cPolyTxt.str), _probInfo, false, false, false, true, false, false, false, false, true, false, false, false, false);
                    }
                    x++;
                } while (tempHolder.merge(pm.factor(false)) & x != 3);
            }
            // When nothing factored and noExtraStep is false, a final step says the polynomial
            // cannot be factored over the reals.
            if (tempHolder.last == "" & !noExtraStep) {
                tempHolder.add("The polynomial is not factorable with real numbers.", "This expression can not be factored.", "", "", false, false, false, false, "", 1, null);
            }
            return tempHolder;
        }

        /// <summary>
        /// Simplifies, lists the terms, then rewrites each term as its coefficient over the
        /// variables with positive exponents. Each move gets its own step. hold2 collects the
        /// rewritten terms in order.
        /// </summary>
        public StepHolder negativeExponents() {
            StepHolder tempHolder = new StepHolder();
            SimplePolyOper spOper = null;
            string divide = "";
            string repDegree = "";
            string hold = "";
            string hold2 = "";
            string newRightStr = "";
            tempHolder.merge(simplify(), "First, simplify the polynomial.");
            // Terms are joined with commas only for the step that shows them one by one.
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                newRightStr += exp.str + ",";
            }
            newRightStr = newRightStr.TrimEnd(',');
            tempHolder.add(newRightStr, "To write the polynomial using negative exponents, take each expression individually.", "", "", false, false, false, false, "", 1, null);
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                spOper = new SimplePolyOper(exp.str, _probInfo);
                tempHolder.add(exp.str, "Start with the expression #" + exp.str + "#. First, save the coefficient. Then, cycle through each variable. If the exponent is positive, switch it to negative and put the variable in the denominator of the answer.", "", "", false, false, false, false, "", 1, null);
                tempHolder.merge(spOper.leadingCoefficient(), "For the expression #" + exp.str + "#, add the coefficient to the answer.");
                hold = tempHolder.last;
                foreach (string var in exp.varList()) {
                    StepHolder tempA = new StepHolder();
                    tempA.merge(spOper.variableDegree(var));
                    repDegree = tempA.last;
                    // Example: for 3x^2, x has degree 2 > 0, so divide becomes "x^-2^" and the
                    // step shows "3/x^-2^". A negative degree stays in the numerator part.
                    if (Convert.ToDouble(repDegree) > 0.0) {
                        divide += var + "^-" + repDegree + "^";
                        tempHolder.add(hold + "/" + divide, "The exponent for variable #" + var + "# is #" + repDegree + "#. Since the exponent is positive, switch it to negative and put the variable in the denominator.", "", "", false, false, false, false, "", 1, null);
                    } else {
                        hold += var + "^" + repDegree + "^";
                        tempHolder.add(divide == "" ? hold : hold + "/" + divide, "The exponent for variable #" + var + "# is #" + repDegree + "#. Since the exponent is negative, leave the variable where it is.", "", "", false, false, false, false, "", 1, null);
                    }
                }
                // With no numerator part the term becomes "1/" over the divisor. With no divisor
                // it is the numerator alone.
                if (hold == "") {
                    hold2 += "1/" + divide;
                } else if (divide == "") {
                    hold2 += hold;
                } else {
                    hold2 += hold + "/" + divide;
                }
                tempHolder.add(hold2, "Add each new term to find the polynomial written with negative exponents.", "", "", false, false, false, false, "", 1, null);
                hold = "";
                divide = "";
            }
            return tempHolder;
        }
        /// <summary>
        /// Solves expr=0 as a quadratic in the first variable, using a new ProblemInfo in place of
        /// _probInfo and passing true to AbcQuadratic.
        /// </summary>
        public StepHolder AbcQuadratic(bool originIsPoly) //normally provides extra steps.
        {
            return new QuadraticEquationOper(_cPolyTxt.str + "=0", new ProblemInfo(), new ExprStr(_cPolyTxt.str).getVar(0)).AbcQuadratic(true);
        }

        /// <summary>
        /// Graphs the text as "y=expr" by passing null to EquationOper.Graph.
        /// </summary>
        public StepHolder Graph() {
            return new EquationOper("y=" + _cPolyTxt.str, _probInfo, "y").Graph(null);
        }

        /// <summary>
        /// Runs the FunctionOper increasing/decreasing analysis on f(x)=expr. Every explanation
        /// line of its last step except the first is copied after a new graphing line, and the
        /// graph input for f(x) is attached.
        /// </summary>
        public StepHolder IncreasingDecreasing() {
            StepHolder tempHolder = new StepHolder();
            StepHolder shtemp = new FunctionOper("f(x)=" + _cPolyTxt.str, _probInfo).increasingDecreasingFuncs(false);

            ProbStep step = new ProbStep();
            step.Add(new Explanation("Graph the polynomial in order to determine the intervals over which it is increasing or decreasing."));
            // GetRange(1, Count-1) skips the first line and needs at least one line in the last
            // step. Each line is cast with "as", so a line that is not an Explanation is added as
            // null.
            foreach (ExplanationLine x in shtemp.Last().GetRange(1, shtemp.Last().Count - 1)) {
                step.Add(x as Explanation);
            }
            tempHolder.Add(step);
            tempHolder.graphInput = tempHolder.getGraphInput("f(x)=" + _cPolyTxt.str);
            return tempHolder;
        }

        /// <summary>
        /// Same options as simplify, but uses Node.SolverClean. The result also becomes current
        /// when non-empty.
        /// </summary>
        public StepHolder clean(bool childrenOnly = false) {
            var simpOpts = new SimplifyOptions {
                DontMultiply = DontMultiply,
                ForceToSingle = ForceToSingle,
                CombineUnlikeTerms = ForceToSingle,
                DontConvertToReal = DontConvertToReal,
                NoRational = NoRational,
                Orig = Orig,
                DivideIt = DivideIt,
                NoArrange = NoArrange,
                DontFactor = DontFactor,
                NoExpand = NoExpand,
                NoDoubleTriple = NoDoubleTriple,
                NoMinimize = NoMinimize,
                ForceArrange = ForceArrange,
                NoSinCos = NoSinCos,
                MultiplyOut = MultiplyOut,
                PreferExpandDoubleAngles = !NoDoubleTriple,
                ForceDivideOut = ForceDivideOut,
                DontCombineLog = DontCombineLogl,
                CombineNumericLogs = CombineNumericLogs,
                ForceRadians = _probInfo.forceRadians,
                ForceDegrees = _probInfo.forceDegrees,
                ForceBaseTen = ForceBaseTen,
                ShowLogDetail = _cPolyTxt.everyTermIsLog() && _cPolyTxt.numberOfTerms == 1 && Orig
            };

            // childrenOnly is not passed to SolverClean.
            var steps = Node.SolverClean(_cPolyTxt.str, simpOpts);
            steps.noRounding = true;
            if (steps.last != "") {
                _cPolyTxt = new CompoundPolyStr(steps.last);
            }
            return steps;
        }

        /// <summary>
        /// Hands the text to the simple or compound operator according to isCompound and returns
        /// its perfect-trinomial steps.
        /// </summary>
        public StepHolder findPerfectTrinomialNew() {
            StepHolder tempHolder = new StepHolder();

            if (!_cPolyTxt.isCompound) {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).findPerfectTrinomialNew());
            } else {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).findPerfectTrinomialNew());
            }


            return tempHolder;
        }

        /// <summary>
        /// Writes the text as f(vars)=expr, using the non-constant variable list, and asks
        /// FunctionOper for the quadratic's minimum or maximum.
        /// </summary>
        public StepHolder MinMaxOfQuadratic() {
            StepHolder tempHolder = new StepHolder();

            string vars = _cPolyTxt.varListNoConstants(0);
            string eq = "f(" + vars + ")=" + _cPolyTxt.str;
            tempHolder.merge(new FunctionOper(eq, _probInfo).MinMaxOfQuadratic());
            return tempHolder;
        }
        /// <summary>
        /// The degree is found with maxNumberOfRoots true. The right side of the last step is then
        /// reported as the maximum number of roots.
        /// </summary>
        public StepHolder MaxNumberOfRoots() {
            StepHolder tempHolder = new StepHolder();
            tempHolder.merge(findDegree("", true));

            // rightSide reads the last step, so the degree must be the holder's final entry.
            string xmax = tempHolder.rightSide();
            tempHolder.add(xmax, "The maximum number of possible roots is the degree of #" + _cPolyTxt.str + "#.", "", "", false, false, false, false, "", 1, null);
            return tempHolder;
        }
        /// <summary>
        /// Multiplies or divides scientific-notation values. One term or a "÷" is handled as a
        /// fraction or as a two-factor "÷"/product. Several terms are read as a product of the
        /// first two factors. Each side becomes n*10^a; mantissas and exponents are combined, then
        /// normalized so the mantissa is in [1, 10).
        /// </summary>
        public StepHolder ScientificNotationOperation() {
            StepHolder tempHolder = new StepHolder();
            string nStr = "";
            string dStr = "";
            StepHolder tempH = new StepHolder();
            double finalDub, finalExp;
            // A fraction splits into numerator and denominator. Any other input in this branch
            // splits on "÷", or takes the first two factors of a product.
            if (_cPolyTxt.numberOfTerms == 1 || _cPolyTxt.hasDivision()) {
                if (_cPolyTxt.isFraction()) {

                    nStr = new PolyOper(_cPolyTxt.getNumerator, _probInfo).removeExtraParen().lastOrOriginal(_cPolyTxt.getNumerator);
                    dStr = new PolyOper(_cPolyTxt.getDenominator, _probInfo).removeExtraParen().lastOrOriginal(_cPolyTxt.getDenominator);
                    if (new CompoundFactorStr(nStr).FactorCount > 1 || Math.Abs(new CompoundPolyStr(nStr).getExpr(0).numerator.getFactor(0).power.toDecimal()) > 1) {
                        tempH.merge(new PolyOper(nStr, _probInfo).ScientificNotationOperation());
                        nStr = tempH.last;
                        tempH.add("(" + tempH.last + ")/(" + dStr + ")", "Rewrite #" + _cPolyTxt.str + "#.", "", "", false, false, false, false, "", 1, null);
                        tempHolder.merge(tempH, "Simplify the numerator.");
                    }
                    if (new CompoundFactorStr(dStr).FactorCount > 1 || Math.Abs(new CompoundPolyStr(dStr).getExpr(0).numerator.getFactor(0).power.toDecimal()) > 1) {
                        tempH.merge(new PolyOper(dStr, _probInfo).ScientificNotationOperation());
                        dStr = tempH.last;
                        tempH.add("(" + nStr + ")/(" + tempH.last + ")", "Rewrite #" + _cPolyTxt.str + "#.", "", "", false, false, false, false, "", 1, null);
                        tempHolder.merge(tempH, "Simplify the denominator.");
                    }

                    tempHolder.startPoly = "";
                    tempHolder.endPoly = "";
                    if (new ExprStr(nStr).IsNumeric()) {
                        // A bare number gets "*10^0^" so that ScientificStr can read a mantissa
                        // and an exponent from it. The "÷" and product branch appends "*10^+0^".
                        nStr += "*10^0^";
                    }
                    if (new ExprStr(dStr).IsNumeric()) {
                        dStr += "*10^0^";
                    }
                    ScientificStr nScinot = new ScientificStr(nStr);
                    ScientificStr dScinot = new ScientificStr(dStr);
                    tempHolder.add("(n*10^a^)/(m*10^b^)=(n/m)*10^(a-b)^", "Division of two scientific notation expressions #n*10^a^# and #m*10^b^# can be represented as a combination of the bases and exponents.", "", "", false, false, false, false, "", 1, null);
                    tempHolder.add(_cPolyTxt.str + "=(" + nScinot.Val + "/" + dScinot.Val + ")*10^(" + nScinot.Exp + "-" + dScinot.Exp + ")^",
                        "Substitute the values into the equation.", "", "", false, false, false, false, "", 1, null);
                    finalDub = new PolyStr(
                            new PolyOper("(" + nScinot.Val + ")/(" + dScinot.Val + ")", _probInfo).getSimplified())
                            .toDecimal();
                    finalExp = new PolyStr(
                            new PolyOper("(" + nScinot.Exp + ")-(" + dScinot.Exp + ")", _probInfo).getSimplified())
                            .toDecimal();

                } else {
                    StepHolder tempH2 = new StepHolder();
                    if (_cPolyTxt.hasDivision()) {
                        // Only the parts before and after the first "÷" are used. A side with
                        // several factors is worked out first, the left side by a recursive call.
                        if (new CompoundFactorStr(_cPolyTxt.str.Split('÷')[0]).FactorCount > 1) {
                            tempH2.merge(new PolyOper(_cPolyTxt.str.Split('÷')[0], _probInfo).ScientificNotationOperation());
                            nStr = tempH2.last;
                            tempH2.add(_cPolyTxt.str.Replace(_cPolyTxt.str.Split('÷')[0], tempH2.last), "Rewrite #" + _cPolyTxt.str + "#.", "", "", false, false, false, false, "", 1, null);
                            tempHolder.merge(tempH2, "Simplify #" + _cPolyTxt.str.Split('÷')[0] + "#.");
                        } else {
                            nStr = new FactorStr(_cPolyTxt.str.Split('÷')[0]).insideParen.str;
                        }
                        if (new CompoundFactorStr(_cPolyTxt.str.Split('÷')[1]).FactorCount > 1) {
                            dStr = new PolyOper(_cPolyTxt.str.Split('÷')[1], _probInfo).simplify().last;
                        } else {
                            dStr = new FactorStr(_cPolyTxt.str.Split('÷')[1]).insideParen.str;
                        }
                    } else {
                        nStr = new CompoundFactorStr(_cPolyTxt.str).getFactor(0).insideParen.str;
                        if (Math.Abs(new CompoundFactorStr(_cPolyTxt.str).getFactor(0).power.toDecimal()) > 1) {
                            nStr = new PolyOper(new CompoundFactorStr(_cPolyTxt.str).getFactor(0).str, _probInfo).simplify().last;
                        }
                        if (new CompoundFactorStr(_cPolyTxt.str).FactorCount > 1) {
                            dStr = new CompoundFactorStr(_cPolyTxt.str).getFactor(1).insideParen.str;
                            if (Math.Abs(new CompoundFactorStr(_cPolyTxt.str).getFactor(1).power.toDecimal()) > 1) {
                                dStr = new PolyOper(new CompoundFactorStr(_cPolyTxt.str).getFactor(1).str, _probInfo).simplify().last;
                            }
                        }
                    }
                    // Both sides must be in n*10^a form before the combined step. isDiv then picks
                    // the rule shown and the operators used.
                    if (new ExprStr(nStr).IsNumeric()) {
                        nStr += "*10^+0^";
                    }
                    if (new ExprStr(dStr).IsNumeric()) {
                        dStr += "*10^+0^";
                    }
                    ScientificStr nScinot = new ScientificStr(nStr);
                    ScientificStr dScinot = new ScientificStr(dStr);
                    bool isDiv = _cPolyTxt.hasDivision();
                    if (isDiv) {
                        tempHolder.add("(n*10^a^)/(m*10^b^)=(n/m)*10^(a-b)^", "Division of two scientific notation expressions #n*10^a^# and #m*10^b^# can be represented as a combination of the bases and exponents.", "", "", false, false, false, false, "", 1, null);
                    } else {
                        tempHolder.add("(n*10^a^)*(m*10^b^)=(n*m)*10^(a+b)^", "Multiplication of two scientific notation expressions #n*10^a^# and #m*10^b^# can be represented as a combination of the bases and exponents.", "", "", false, false, false, false, "", 1, null);
                    }
                    tempHolder.add(_cPolyTxt.str + "=(" + nScinot.Val + (isDiv ? "/" : "*") + dScinot.Val + ")*10^(" + nScinot.Exp + (isDiv ? "-" : "+") + dScinot.Exp + ")^",
                        "Substitute the values into the equation.", "", "", false, false, false, false, "", 1, null);
                    // Multiplication rule: multiply the mantissas and add the exponents. For
                    // example, (3*10^2)(2*10^4) = 6*10^6. With '÷', divide and subtract instead.
                    finalDub = new PolyOper("(" + nScinot.Val + ")" + (isDiv ? "/" : "*") + "(" + dScinot.Val + ")", _probInfo).simplify().toDecimal();
                    finalExp = new PolyOper("(" + nScinot.Exp + ")" + (isDiv ? "-" : "+") + "(" + dScinot.Exp + ")", _probInfo).simplify().toDecimal();

                }
            } else {

                // For a sum of terms, the first term, or the whole text with extra parens removed,
                // is the first operand. The second factor supplies the other operand.
                if (new CompoundFactorStr(_cPolyTxt.getExpr(0).str).FactorCount > 1 || Math.Abs(_cPolyTxt.getExpr(0).numerator.getFactor(0).power.toDecimal()) > 1) {
                    nStr = new PolyOper(_cPolyTxt.getExpr(0).str, _probInfo).simplify()
                        .lastOrOriginal(_cPolyTxt.getExpr(0).str);
                } else {
                    nStr = new PolyOper(_cPolyTxt.str, _probInfo).removeExtraParen().lastOrOriginal(_cPolyTxt.str);
                }
                // Keeps only the first parenthesized factor. Example: "(3*10^2)*(2*10^4)" becomes
                // "(3*10^2?2*10^4)", whose first part plus ")" is "(3*10^2)".
                if (nStr.Contains(")*(")) {
                    nStr = nStr.Replace(")*(", "?").Split('?')[0] + ")";
                }
                // The second factor is simplified only when it has several factors or an exponent
                // with absolute value above 1. Otherwise the text with parens removed is used.
                if (new CompoundFactorStr(new CompoundFactorStr(_cPolyTxt.str).getFactor(1).str).FactorCount > 1 || Math.Abs(new CompoundFactorStr(_cPolyTxt.str).getFactor(1).power.toDecimal()) > 1) {
                    dStr = new PolyOper(new CompoundFactorStr(_cPolyTxt.str).getFactor(1).str, _probInfo).simplify()
                        .lastOrOriginal(_cPolyTxt.getExpr(1).str);
                } else {
                    dStr = new PolyOper(_cPolyTxt.str, _probInfo).removeExtraParen().lastOrOriginal(_cPolyTxt.str);
                }
                // Keeps the second parenthesized factor. Example: "(3*10^2)*(2*10^4)" gives "("
                // plus "2*10^4)".
                if (dStr.Contains(")*(")) {
                    dStr = "(" + dStr.Replace(")*(", "?").Split('?')[1];
                }
                if (new ExprStr(nStr).IsNumeric()) {
                    nStr += "*10^0^";
                }
                if (new ExprStr(dStr).IsNumeric()) {
                    dStr += "*10^0^";
                }
                ScientificStr nScinot = new ScientificStr(new PolyOper(nStr, _probInfo).removeExtraParen().lastOrOriginal(nStr));
                ScientificStr dScinot = new ScientificStr(new PolyOper(dStr, _probInfo).removeExtraParen().lastOrOriginal(dStr));
                tempHolder.Add(
                    new ProbStep
                    {
                        new Explanation("Multiplication of two scientific notation expressions {0} and {1} can be represented as a combination of the bases and exponents.", "n*10^a^", "m*10^b^"),
                        new Explanation("{0}", "(n*10^a^)(m*10^b^)=(n*m)*10^a+b^")
                    }
                    );

                tempHolder.add(_cPolyTxt.str + "=(" + nScinot.Val + "*" + dScinot.Val + ")*10^(" + nScinot.Exp + "+" + dScinot.Exp + ")^", "Substitute the values into the equation.", "", "", false, false, false, false, "", 1, null);
                finalDub = new PolyOper("(" + nScinot.Val + ")*(" + dScinot.Val + ")", _probInfo).simplify().toDecimal();
                finalExp = new PolyOper("(" + nScinot.Exp + ")+(" + dScinot.Exp + ")", _probInfo).simplify().toDecimal();
            }
            tempHolder.add(finalDub + "*10^" + finalExp + "^", "Simplify.", "", "", false, false, false, false, "", 1, null);
            // Normalizes the mantissa into [1, 10). Example: 60*10^5 becomes 6*10^6, and 0.25*10^3
            // becomes 2.5*10^2. Zero and infinity skip the loop, since scaling would never bring
            // them into range.
            while (finalDub != 0 && !double.IsInfinity(finalDub) && (Math.Abs(finalDub) >= 10 || Math.Abs(finalDub) < 1)) {
                if (Math.Abs(finalDub) >= 10) {
                    finalDub /= 10;
                    finalExp++;
                } else if (Math.Abs(finalDub) < 1) {
                    finalDub *= 10;
                    finalExp--;
                }
            }
            // The unnormalized "Simplify." step comes first, and this step shows the adjusted
            // pair.
            tempHolder.endPoly = "";
            tempHolder.add(finalDub + "*10^" + finalExp + "^", "The leading value must be greater than #1# and less than #10#. Adjust the value and corresponding exponent to valid scientific notation.", "", "", false, false, false, false, "", 1, null);
            return tempHolder;
        }

        /// <summary>
        /// Removes extra parentheses, then applies two regex rewrites that spread a parenthesized
        /// value over a two-letter group. A step is added only when the text changed. _cPolyTxt
        /// keeps the text with parens removed, not the distributed one.
        /// </summary>
        public StepHolder DistributeValue() {
            StepHolder tempHolder = new StepHolder();
            tempHolder.merge(removeExtraParen());
            // Example: "(x+y)(2)" becomes "x(2)+y(2)" through the first pattern, and "(xy)(3)"
            // becomes "x(3)*y(3)" through the second. Each operand must be a single letter,
            // optionally signed.
            _cPolyTxt = new CompoundPolyStr(tempHolder.lastOrOriginal(_cPolyTxt.str));
            //swap so pattern can be done
            string ss = Regex.Replace(_cPolyTxt.str, @"\(([\+-]*[a-zA-Z])([\+\-\*\/\÷])([a-zA-Z])\)\(([\+-]*[a-z0-9\+\-\*\/\÷]+)\)", "$1($4)$2$3($4)")
                .Replace("++", "+")
                .Replace("--", "+")
                .Replace("-+", "-")
                .Replace("+-", "-");
            //swap so pattern can be done
            ss = Regex.Replace(ss, @"\(([\+-]*[a-zA-Z])([a-zA-Z])\)\(([\+-]*[a-z0-9\+\-\*\/\÷]+)\)", "$1($3)*$2($3)")
                .Replace("++", "+")
                .Replace("--", "+")
                .Replace("-+", "-")
                .Replace("+-", "-");
            // Comparing with the text before the rewrites means no step is added when neither
            // pattern matched.
            if (_cPolyTxt.str != ss) {
                tempHolder.add(ss, "Distribute the value across the operation.", "", "", false, false, false, false, "", 1, null);
            }

            return tempHolder;
        }

        /// <summary>
        /// For each term with a decimal exponent that is not zero, the exponent is converted to a
        /// fraction with PercentOper. The conversion is shown first inside "base^...^", then in the
        /// whole expression, with the earlier terms as prefix and the rest as suffix.
        /// </summary>
        public StepHolder convertDecExpoToFracExpo() {
            StepHolder tempHolder = new StepHolder();
            string newStr = "";
            string oneToStr = "";
            foreach (CompoundExprStr exp in _cPolyTxt.getExprAll()) {
                StepHolder tempH = new StepHolder();
                // A term that is just "=" is copied as it is, so equation text passes through term
                // by term.
                if (exp.str != "=" && new ExprStr(exp.str).hasDecExp) {
                    FactorStr fs = new FactorStr(exp.str);
                    if (!fs.power.isZero) {
                        // Wraps the exponent conversion so its step reads as the base raised to
                        // the new fraction.
                        tempH.startPoly = exp.str.Split('^')[0] + "^";
                        tempH.endPoly = "^";
                        tempH.merge(new PercentOper(fs.power.str, _probInfo).ConvertToFraction());
                        oneToStr = tempH.lastOrOriginal(exp.str);
                        tempH.startPoly = "";
                        tempH.endPoly = "";
                        tempHolder.startPoly = newStr;
                        tempHolder.endPoly = _cPolyTxt.getRemainingExpr(exp);
                        tempHolder.merge(tempH);
                        newStr += oneToStr;
                    } else {
                        newStr += exp.str;
                    }
                } else {
                    newStr += exp.str;
                }
            }
            return tempHolder;
        }
        /// <summary>
        /// Factors over the complex numbers. After simplifying, and factoring unless orig is set,
        /// the constant is rewritten as a multiple of a placeholder letter squared, and the result
        /// is factored. Example: x^2+4 becomes x^2-4b^+2^, which factors as (x-2b)(x+2b), and b is
        /// then shown as i.
        /// </summary>
        internal StepHolder FactorComplex2(bool orig = false) {
            string i = "b";
            StepHolder tempHolder = new StepHolder();
            tempHolder.merge(simplify());
            if (!orig) {
                CompoundPolyStr temp = _cPolyTxt;
                StepHolder tempH = factor();
                if (tempH.stepCount > 0) {
                    tempHolder.merge(tempH);
                } else {
                    _cPolyTxt = temp;
                }
            }
            // The placeholder is "b" unless the text already contains "b", in which case it is
            // "c".
            if (_cPolyTxt.str.Contains(i)) {
                i = "c";
            }
            // The rewrite is tried only when every term but one contains the first variable, so
            // exactly one constant term gets the placeholder.
            if (_cPolyTxt.numberOfTermsContainingVar(_cPolyTxt.getVarNoConstants(0)) == _cPolyTxt.numberOfTerms - 1) {
                string newStr = "";

                foreach (CompoundExprStr cExp in _cPolyTxt.getExprAll()) {
                    if (!cExp.hasVariable()) {
                        if (cExp.isNegative) {
                            newStr += cExp.replaceFrontPlus() + i + "^+2^";
                        } else {
                            // A positive constant k becomes -k times the placeholder squared;
                            // since i^2 = -1, the value does not change.
                            newStr += "-" + cExp.replaceFrontPlus() + i + "^+2^";
                        }
                    } else {
                        newStr += cExp.str;
                    }
                }
                CompoundPolyStr temp = _cPolyTxt;
                _cPolyTxt = new CompoundPolyStr(newStr);
                tempHolder.add(newStr, "Multiply the constant in the polynomial by #-i^2^# where #i^2^# is equal to #-1#.", "", "", false, false, false, false, "", 1, null);
                // If the rewritten polynomial factors, the placeholder is replaced by "i" in every
                // merged step.
                StepHolder tempH = factor(true);
                if (tempH.last != "") {
                    tempHolder.merge(tempH);
                    tempHolder.replaceVarWithValue(i, "i");
                } else {
                    // Otherwise all steps so far are dropped, and the saved text is factored with
                    // Orig and NoDoubleTriple set. Its last step is rewritten without a leading
                    // plus.
                    tempHolder = new StepHolder();
                    tempHolder.merge(new PolyOper(temp.str, _probInfo, false, false, false, true, false, false, false, false, true, false, false, false, false).factor(true));
                    if (tempHolder.stepCount > 0) { //replace last step
                        tempHolder.replaceLastStep(new PolyStr(tempHolder.last).replaceFrontPlus(), tempHolder.lastExpl);
                    }
                }
            }
            return tempHolder;
        }

        /// <summary>
        /// Complex factoring one factor at a time. Each factor of degree above 1 is passed through
        /// setUpComplex, and the pieces are joined with the front term. The assembled text is
        /// factored, and the placeholder is replaced by "i".
        /// </summary>
        internal StepHolder FactorComplex(bool orig = false) {
            StepHolder tempHolder = new StepHolder();
            if (orig) {
                tempHolder.merge(factor(true));
                _cPolyTxt = new CompoundPolyStr(tempHolder.lastOrOriginal(_cPolyTxt.str));
            }
            CompoundFactorStr cfs = new CompoundFactorStr(_cPolyTxt.str);
            string newPoly = cfs.FrontTermNoOneStr.str;
            StepHolder tempH = null;
            // Same placeholder choice as FactorComplex2: "c" when the text already contains "b",
            // else "b".
            string useI = _cPolyTxt.str.Contains("b") ? "c" : "b";
            // With no factors, the whole text is simplified and treated as one factor.
            if (cfs.getFactors().Count == 0) {
                tempHolder.merge(simplify());
                FactorStr fs = new FactorStr(_cPolyTxt.str);
                // Linear factors have nothing to split over the complex numbers, so only degree
                // above 1 goes through setUpComplex.
                if (new PolyStr(fs.str).FindDegreeLagrange(fs.getVar(0)) > 1) {
                    var setUp = setUpComplex(fs, useI, orig);
                    if (setUp != "") {
                        tempHolder.Add(
                            new ProbStep
                            { new Explanation("Multiply the constant in the polynomial {0} by {1} where {2} is equal to {3}.",
                            fs.str, new Exponentiation(new Imaginary(),2).Negate(), new Exponentiation(new Imaginary(),2), -1),
                            new Explanation("{0}",setUp)
                            }
                            );
                        newPoly = setUp;
                    }
                }
            } else {
                bool didChange = false;
                foreach (FactorStr fs in cfs.getFactors()) {
                    if (new PolyStr(fs.str).FindDegreeLagrange(fs.getVar(0)) > 1) {
                        string withNonComplexes = cfs.getRemainingFactors(fs);
                        var setUp = setUpComplex(fs, useI, orig);
                        if (setUp != "") {
                            tempHolder.Add(
                                new ProbStep
                                { new Explanation("Multiply the constant in the polynomial {0} by {1} where {2} is equal to {3}.",
                                fs.str, new Exponentiation(new Imaginary(),2).Negate(), new Exponentiation(new Imaginary(),2), -1),
                                new Explanation("{0}",newPoly+setUp+withNonComplexes)
                                }
                                );
                            newPoly += setUp;
                            didChange = true;
                        } else {
                            newPoly += fs.str;
                        }
                    } else {
                        newPoly += fs.str;
                    }
                }
                // When no factor was rewritten and trig is present, the simplified text is
                // factored in place of the rebuilt one.
                if (!didChange && _cPolyTxt.hasTrig) {
                    tempHolder.merge(simplify());
                    newPoly = tempHolder.lastOrOriginal(cfs.str);
                }
            }
            // Only a non-empty factoring result is merged, so an unfactorable text keeps just the
            // setup steps.
            tempH = new PolyOper(newPoly, _probInfo).factor(true);
            if (tempH.last != "") {
                tempHolder.merge(tempH);
            }
            // The placeholder letter is shown as "i" in every step merged so far.
            tempHolder.replaceVarWithValue(useI, "i");
            return tempHolder;
        }
        /// <summary>
        /// Simplifies one factor. If every term but one contains its first variable, each constant
        /// is rewritten as a multiple of v^2. The result, in parentheses, is returned only if it
        /// changed and factoring it yields at least one step; otherwise the result is an empty
        /// string.
        /// </summary>
        internal string setUpComplex(FactorStr fact, string v, bool orig = false) {
            string str = new PolyOper(fact.str, _probInfo).simplify().lastOrOriginal(fact.str);
            if (str == "") { str = fact.str; }
            CompoundPolyStr cp = new CompoundPolyStr(str);
            // A factor with more than one constant-free term, or with two constants, keeps its
            // original form.
            if (cp.numberOfTermsContainingVar(cp.getVarNoConstants(0)) == cp.numberOfTerms - 1) {
                str = "";
                bool didChange = false;
                foreach (CompoundExprStr cExp in cp.getExprAll()) {

                    if (!cExp.hasVariable()) {
                        didChange = true;
                        if (cExp.isNegative) {
                            str += cExp.replaceFrontPlus() + v + "^+2^";
                        } else {
                            str += "-" + cExp.replaceFrontPlus() + v + "^+2^";
                        }
                    } else {
                        str += cExp.str;
                    }
                }
                // Factoring runs here only as a test. Its steps are discarded, and the caller
                // factors the result again.
                if (didChange && new PolyOper(str, _probInfo).factor().Count > 0) {
                    //we need to see if does anything and if it factors
                    return "(" + str + ")";
                }
            }
            return "";
        }
        /// <summary>
        /// Passes var, start and lim to the compound or simple operator's convergence check, then
        /// makes its last step the current text.
        /// </summary>
        public StepHolder CheckConvergent(string var, string start, string lim) {
            StepHolder tempHolder = new StepHolder();
            if (_cPolyTxt.isCompound) {
                tempHolder.merge(new CompoundPolyOper(_cPolyTxt.str, _probInfo).checkConvergent(var, start, lim));
            } else {
                tempHolder.merge(new SimplePolyOper(_cPolyTxt.str, _probInfo).checkConvergent(var, start, lim));
            }
            if (tempHolder.last != "") {
                _cPolyTxt = new CompoundPolyStr(tempHolder.last);
            }


            return tempHolder;
        }

        #endregion
    }
}
