/*
 * Builds worked solution steps for a problem that pairs a function with an equation or a value.
 * The constructor splits the input into a function part and an equation part through
 * FunctionAndEquationStr. Each public method starts a fresh StepHolder and chains FunctionOper and
 * PolyOper calls, taking the latest expression from one stage as the input of the next. The fields
 * are set once and never changed, so the methods can be called in any order and more than once.
 */
namespace Solver.Functions.FunctionAndEquation {
    #region Using Directives

    using System;

    using Solver.Core;
    using Solver.Equations;
    using Solver.General;
    using Solver.Input;

    #endregion

    /// <summary>
    /// The function and equation oper.
    /// </summary>
    internal class FunctionAndEquationOper {
        #region Fields

        /// <summary>
        /// The _c func txt.
        /// </summary>
        private readonly FunctionStr _cFuncTxt;

        /// <summary>
        /// The _c eq txt.
        /// </summary>
        private readonly EquationStr _cEqTxt;

        /// <summary>
        /// The Problem Information.
        /// </summary>
        protected readonly ProblemInfo ProbInfo;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionAndEquationOper"/> class.
        /// </summary>
        /// <param name="inTxt">
        /// The in txt.
        /// </param>
        public FunctionAndEquationOper(string inTxt, ProblemInfo pInfo) {
            // Each getter re-parses the normalized text on its own, so the function and the
            // equation come from two separate parses of the same input.
            this._cFuncTxt = new FunctionAndEquationStr(inTxt).GetFunction;
            this._cEqTxt = new FunctionAndEquationStr(inTxt).GetEquation;
            this.ProbInfo = pInfo;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The evaluate.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder Evaluate() {
            StepHolder steps = new StepHolder();
            StepHolder eqSimp = new StepHolder();

            // Only the right side of the equation is used as the value to substitute; for example,
            // "x=2+1" gives "2+1", which is simplified before it is substituted.
            string toUse = this._cEqTxt.RightSide.str;
            eqSimp = new PolyOper(toUse, this.ProbInfo).simplify(false);
            steps.merge(eqSimp, "Simplify #" + toUse + "# to substitute in #" + this._cFuncTxt.str + "#.");

            // If simplifying produced no result, the unsimplified toUse text is passed as the
            // fallback, so FunctionOper still gets a value.
            string simp = eqSimp.lastOrOriginal(toUse);
            steps.merge(new FunctionOper(this._cFuncTxt.str, this.ProbInfo).Evaluate(simp));

            new EquationStr(steps.lastOrOriginal(this._cFuncTxt.str));

            return steps;
        }

        /// <summary>
        /// The difference quotient eval.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder DifferenceQuotientEval() {
            StepHolder steps = new StepHolder();
            // The difference quotient is built symbolically first; its last step is an equation
            // whose right side is then evaluated at the given value.
            steps.merge(new FunctionOper(this._cFuncTxt.str, this.ProbInfo).DifferenceQuotient());
            string use = new EquationStr(steps.last).RightSide.str;
            // Every occurrence of the function's variable in the quotient is replaced by the
            // equation's right side; the merged result becomes steps.last and is simplified on the
            // next line.
            steps.merge(new PolyOper(use, this.ProbInfo).evaluate(use, this._cFuncTxt.Var, this._cEqTxt.RightSide.str));
            steps.merge(new PolyOper(steps.last, this.ProbInfo).simplify(false));

            return steps;
        }

        /// <summary>
        /// The derivative at val.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder DerivativeAtVal() {
            StepHolder steps = new StepHolder();

            // Computes the first derivative with respect to the function's own variable before any
            // value is substituted.
            StepHolder derv = new FunctionOper(this._cFuncTxt.str, this.ProbInfo).Derivative(this._cFuncTxt.Var, 1);
            steps.merge(derv, "Find the derivative.");

            // When the equation names the function's variable (for example f(x)=x^2 with x=3), the
            // derivative is evaluated through PolyOper; otherwise the else branch substitutes the
            // value by plain text replacement.
            if (this._cFuncTxt.Var == this._cEqTxt.LeftSide.replaceFrontPlus()) {
                // Sets the prefix that is shown before the evaluated result, for example "f'(3)=".
                steps.startPoly = this._cFuncTxt.FuncName + "'(" + this._cEqTxt.RightSide.str + ")=";
                StepHolder poly = new PolyOper(derv.last, this.ProbInfo).evaluate(
                    derv.last,
                    this._cFuncTxt.Var,
                    this._cEqTxt.RightSide.str);
                steps.merge(poly, "Evaluate the derivative at #" + this._cEqTxt.RightSide.str + "#.");

                // Simplifies the evaluated derivative; if evaluation added no step, the
                // unevaluated derivative is simplified instead.
                steps.merge(new PolyOper(poly.lastOrOriginal(derv.last), this.ProbInfo).simplify(false));
            }
            else {
                // Re-parses the derivative's last step as a function so its left side and equals
                // sign can be reused as the display prefix.
                FunctionStr tFunc = new FunctionStr(derv.last);
                steps.startPoly = tFunc.LeftSide.str + tFunc.Equal;

                // Every occurrence of the equation's left-side text is wrapped as "(value)", so a
                // negative value such as -2 keeps its sign when it is multiplied or raised to a
                // power.
                string rep = tFunc.RightSide.str.Replace(
                    this._cEqTxt.LeftSide.str,
                    "(" + this._cEqTxt.RightSide.str + ")");
                steps.add(
                    rep,
                    "The function variable doesn't match the variable provided. Replace all instances of the variable provided in the derivative.");
                steps.merge(
                    new PolyOper(rep, this.ProbInfo).simplify(false), "Simplify the derivative.");
            }

            return steps;
        }
        #endregion
    }
}
