/*
 * Turns input that combines a function with a value or equation into a comma-separated
 * "function,equation" string, and offers the two parts through getters that parse that string
 * again on each call. The constructor rewrites a single function evaluation that has a right side
 * into this paired form. GetFunction keeps the last function it finds; GetEquation sorts each
 * remaining entry into an equation, a bare number, a bare function call, or an expression that
 * contains a function call, and turns the last three into "variable=value" using the function's
 * variable.
 */
namespace Solver.Functions.FunctionAndEquation {
    #region Using Directives

    using System.Text.RegularExpressions;

    using Solver.Core;
    using Solver.Equations;
    using Solver.Input;

    #endregion

    /// <summary>
    /// The function and equation str.
    /// </summary>
    internal class FunctionAndEquationStr : AlgStr {
        #region Fields

        /// <summary>
        /// The str.
        /// </summary>
        private string _str;

        public ProblemInfo ProbInfo = new ProblemInfo();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionAndEquationStr"/> class.
        /// </summary>
        /// <param name="inStr">
        /// The in str.
        /// </param>
        public FunctionAndEquationStr(string inStr) {
            this._str = inStr;

            // Input that already holds a comma is taken to be a function-and-equation pair and is
            // kept unchanged.
            if (!inStr.Contains(",")) {
                EquationStr stre = new EquationStr(inStr);
                if (stre.IsFuncEvalWithRightSide) {

                    // Example: "f(2)=x^2+1" gives leftFunc "f", leftInside "2" and rightStr "x",
                    // so _str becomes "f(x)=x^2+1,x=2". Leading signs are stripped from the
                    // function name.
                    string leftFunc = stre.LeftSide.str.Split('(')[0].TrimStart('+').TrimStart('-');
                    string leftInside = stre.LeftSide.str.Split('(')[1].TrimEnd(')');
                    string rightStr = stre.RightSide.getVarNoConstants(0);
                    this._str = leftFunc + "(" + rightStr + ")=" + stre.RightSide.str + "," + rightStr + "=" +
                                leftInside;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the get function.
        /// </summary>
        public FunctionStr GetFunction {
            // The loop overwrites the result on each match, so the last function in the system
            // wins; if none matches, an empty FunctionStr is returned.
            get {
                FunctionStr returnFunc = new FunctionStr("");
                EquationSystemStr multiTester = new EquationSystemStr(this._str);
                foreach (EquationStr c in multiTester.getAllEq()) {
                    if (c.isFunction()) {
                        returnFunc = new FunctionStr(c.str);
                    }
                }

                return returnFunc;
            }
        }

        /// <summary>
        /// Gets the get equation.
        /// </summary>
        public EquationStr GetEquation {
            get {
                EquationStr returnEq = new EquationStr("");
                EquationSystemStr multiTester = new EquationSystemStr(this._str);
                foreach (EquationStr c in multiTester.getAllEq()) {
                    // Primes are removed first, so a derivative call such as f'(3) is classified
                    // like f(3).
                    EquationStr newStr = new EquationStr(c.str.Replace("'", ""));
                    string s = newStr.str.ToLower();
                    if (!newStr.isFunction() && newStr.isEquation) {
                        returnEq = new FunctionStr(newStr.str);
                    } else if (!newStr.isFunction() && !newStr.isEquation && newStr.IsNumeric()) {
                        // A bare number such as "3" becomes "x=3" when the function's variable is
                        // x.
                        returnEq = new EquationStr(this.GetFunction.Var + "=" + newStr.str);
                    } else if (newStr.IsFuncEvalNoRightSide) {
                        // A call with no right side, such as "f(3)", becomes "x=3".
                        returnEq = new EquationStr(this.GetFunction.Var + "=" + newStr.str.Split('(')[1].Replace(")", ""));
                    } else if (!newStr.IsFuncEvalNoRightSide && !s.Contains("=") && Regex.IsMatch(s, "[a-zA-Z]\\(")) {
                        CompoundExprStr tempFrac = new CompoundExprStr(c.str);
                        // For a quotient over h whose numerator is one parenthesized group of two
                        // terms, such as (f(2+h)-f(2))/h, only the second term, f(2), is kept to
                        // read the value from.
                        if (tempFrac.IsFraction && tempFrac.denominator.replaceFrontPlus() == "h" && tempFrac.numerator.getFactor(0).insideParen.numberOfTerms == 2) {
                            newStr = new EquationStr(tempFrac.numerator.getFactor(0).insideParen.getExpr(1).removeFrontOper());
                        }

                        string s1 = newStr.str.ToLower();
                        s1 = Regex.Replace(s1, "[a-zA-Z]\\(", "?");
                        // Every "name(" becomes "?" and the text after the first "?" is kept.
                        // Closing "))" is protected so that an inner paren survives the trim:
                        // "f((1+2))" becomes "(1+2))", then "(1+2?)", then "(1+2?", then "(1+2)".
                        s1 = s1.Split('?')[1].Replace("))", "?)").TrimEnd(')').Replace("?", ")");
                        returnEq = new EquationStr(this.GetFunction.Var + "=" + s1);
                    }
                }

                return returnEq;
            }
        }
        #endregion
    }
}
