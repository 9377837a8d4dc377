/*
 * Evaluates and analyses algebraic expressions held as text in the inherited str field. Evaluation
 * rewrites that text into a plain arithmetic string, filling in variable values, pi, e and log
 * bases, and passes it to ExprEval. The dictionary and one-value overloads all end in the
 * two-argument evaluate. FindDegreeLagrange estimates a polynomial degree by sampling at 0, 1, 2,
 * … and growing a Lagrange interpolant until it predicts several samples in a row. Term splitting
 * scans the text once and caches the pieces that numberOfTerms counts; some methods overwrite str
 * and others cache results per instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Core;

namespace Solver {
    public abstract class PolyBase : AlgStr {

        #region local variables, constructor

        public PolyBase() { }

        public PolyBase(string inTxt) {
            this.str = inTxt;
        }

        /// <summary>
        /// Term count cache; -1 means not yet counted, and 0 is used for an empty str.
        /// </summary>
        public int _numberOfTerms = -1;
        /// <summary>
        /// Cached top-level terms of str; an empty collection means they have not been computed
        /// yet.
        /// </summary>
        internal Collection<string> _getExprAllStr = new Collection<string>();
        #endregion

        #region evaluate

        /// <summary>
        /// Each non-empty key is textually replaced by its value in parentheses, so x=2 turns "3x"
        /// into "3(2)", and the result is evaluated with x and y both 0.
        /// </summary>
        public double evaluate(Dictionary<string, double> vals) {
            string str = this.str;
            foreach (string key in vals.Keys)
                if (key != "")
                    str = str.Replace(key, "(" + vals[key] + ")");
            return new PolyStr(str).evaluate(0, 0);
        }
        #endregion
        /// <summary>
        /// Rewritten form of str built on the first call to evaluate(x, y) and reused afterwards;
        /// an empty string means not built yet.
        /// </summary>
        string _inputFormat = "";
        #region evaluate1

        /// <summary>
        /// Picks which variable receives value from the first non-constant variable of poly: "x"
        /// feeds x, "y" feeds y with x held at 0.
        /// </summary>
        public double evaluate(double value, PolyBase poly) {
            double ans = 0;
            if (poly.getVarNoConstants(0) == "x")
                ans = this.evaluate(value);
            else if (poly.getVarNoConstants(0) == "y")
                ans = this.evaluate(0, value);
            else if (new ExprStr(str).hasVariable()) {
                // Renames this expression's own first variable to x in str itself, so the change
                // persists for later calls on this instance.
                str = str.Replace(this.getVarNoConstants(0), "x");
                ans = this.evaluate(value);
            }
            else
                ans = this.evaluate(value);
            return ans;
        }
        #endregion


        #region evaluate

        public double evaluate(double x) {
            return this.evaluate(x, 0);
        }

        /// <summary>
        /// Every other numeric overload ends here.
        /// </summary>
        public double evaluate(double x, double y) {

            // Fixed 32-decimal format keeps substituted values out of scientific notation, so
            // 0.00001 is inserted as 0.0000100… and not 1E-05.
            string format = "{0:0.00000000000000000000000000000000}";
            if (this._inputFormat == "") {
                string str = "";
                // Simple fractions are rebuilt as sign(|numerator|)/(denominator) so the sign
                // stays outside the division.
                foreach (ExprStr child in new PolyStr(this.str).getExprAll()) {
                    if (child.IsFraction && !child.isMultiLevel)
                        str += child.oper + "(" + child.numerator.abs() + ")/(" + child.denominator + ")";
                    else
                        str += child;
                }
                this._inputFormat = AlgStr.changeToInputFormat(str, false).Replace("@", "").Replace("&", "");
            }
            // Brackets become parentheses, log( becomes logtn(, an explicit base-e marker is
            // dropped, and parentheses directly inside base markers are removed.
            string newstr = (_inputFormat).Replace("[", "(").Replace("]", ")").Replace("log(", "logtn(").Replace(ProbChr.OPENBASE + "e" +
                ProbChr.CLOSEBASE, "").Replace(ProbChr.OPENBASE + "(", ProbChr.OPENBASE).Replace(")" + ProbChr.CLOSEBASE, ProbChr.CLOSEBASE);

            var pol = new PolyStr(newstr);

            // A single non-y variable is substituted as the input; otherwise the literal x is, and
            // y always receives the second value.
            string evalString = ExprEval.CleanExpression(newstr.Replace("`", "(" + Math.PI + ")").Replace(pol.variableNoConstantsCount == 1 && pol.getVarNoConstants(0) != "y" ? pol.getVarNoConstants(0) : "x", "(" +
                string.Format(format, x) + ")").Replace("y", "(" + string.Format(format, y) + ")"));
            if (evalString.Contains(ProbChr.OPENBASE)) {
                // Numeric bases between base markers are rewritten as _n_, for example base 2
                // becomes _2_.
                evalString = System.Text.RegularExpressions.Regex.Replace(evalString, ProbChr.OPENBASE + "([+-]?[0-9.]+)" + ProbChr.CLOSEBASE, "_$1_");
            }

            // Letters in "sec" and "ase" are protected while each remaining e becomes Math.E, then
            // adjacent groups ")(" get an explicit "*".
            evalString = evalString.Replace("sec", "SEC").Replace("ase", "ASE").Replace("e", "(" + Math.E + ")")
                .Replace("SEC", "sec").Replace("ASE", "ase").Replace(")(", ")*(");
            if (evalString.Contains("E")) {
                // Remaining exponent notation, for example from dictionary values, becomes
                // "*10^(…)" so 1E-05 reads as 1*10^(-05).
                evalString = System.Text.RegularExpressions.Regex.Replace(evalString, "E([+-][0-9]+)", "*10^($1)");
            }

            return ExprEval.EvaluateExpression(evalString);
        }
        #endregion


        #region evaluateDerivative

        /// <summary>
        /// Forward difference in x with step 0.00001 and y held fixed; for x^2 at x=3 it gives
        /// about 6.00001.
        /// </summary>
        public double evaluateDerivative(double x, double y) {
            return (evaluate(x + .00001, y) - evaluate(x, y)) / .00001;
        }
        #endregion


        #region Interpolate

        /// <summary>
        /// Builds Lagrange form text for the first n points: each Y[i] multiplied by (var-(X[j]))
        /// over j≠i, divided by the product of ((X[i])-(X[j])), with the terms joined by "+". For
        /// n=1 it returns the rounded constant Y[0].
        /// </summary>
        private string interpolate(double[] X, double[] Y, int n, string var) {
            string eqn = "";
            if (n == 1) return (Math.Round(Y[0], 10)).ToString();
            for (int i = 0; i < n; i++) {
                eqn += "(" + Math.Round(Y[i], 10) + ")";
                for (int j = 0; j < n; j++) {
                    if (j != i)
                        eqn += "(" + var + "-(" + X[j] + "))";
                }
                eqn += "/(";
                for (int j = 0; j < n; j++) {
                    if (j != i)
                        eqn += "((" + X[i] + ")-(" + X[j] + "))";
                }
                eqn += ")" + "+";



            }
            // Drops the trailing "+" added after the final term.
            return eqn.Substring(0, eqn.Length - 1);
        }

        #endregion

        #region FindDegreeLagrange

        /// <summary>
        /// Returns -1 when the variable sits in a radical, trig function or log, when f(0) is not
        /// finite, or when more points are needed than min(maxDeg, killDeg)+1.
        /// </summary>
        public int FindDegreeLagrange(int killDeg, int maxDeg, double threshold, int errorTol, string var) {
            if (this.hasVarInRadical() || HasVarInTrig() || hasLogOrLn) return -1;
            // Exponents lie between paired carets, so odd segments are exponents; a base whose
            // exponent is non-numeric or above 3 has its digit runs replaced by 1.
            var str1 = str.Split(new[] { '^' });
            string str2 = "";
            var regex = new System.Text.RegularExpressions.Regex(@"[0-9]+");
            for (int i = 0; i < str1.Length; i++) {
                string str3 = str1[i];
                if (i % 2 == 0) {
                    if (i + 1 < str1.Length) {
                        ExprStr expr = new ExprStr(str1[i + 1]);
                        if ((expr.IsNumeric() && expr.toDecimal() > 3) || !expr.IsNumeric())
                            str2 += regex.Replace(str3, "1");
                        else
                            str2 += str3;
                    }
                    else
                        str2 += str3;
                }
                else
                    str2 += "^" + str3 + "^";
            }
            // Overwrites str with the simplified text.
            str = str2;
            int d = 0, count = 0;
            string prevstr = "";


            // Sized maxDeg+2 because d can reach min(maxDeg, killDeg)+1 before the -1 check fires.
            var x = new double[maxDeg + 2];
            var y = new double[maxDeg + 2];
            double swit = 0;
            Dictionary<string, double> vals = new Dictionary<string, double>();
            vals.Add(var, swit);
            x[0] = 0;
            y[0] = this.evaluate(vals);
            if (double.IsInfinity(y[0]) || double.IsNaN(y[0])) return -1;
            prevstr = interpolate(x, y, d + 1, var);
            // Exponent notation in the interpolant is rewritten into caret form, and the closing
            // caret is appended.
            prevstr = prevstr.Contains("E") ? (prevstr.Replace("E", "*10^")) + "^" : prevstr;
            prevstr = prevstr.Replace("Infinity", "999999999999");
            PolyStr pre = new PolyStr(prevstr);
            swit++;
            vals.Remove(var);


            double val;
            // Stops after errorTol consecutive samples agree within threshold. For 3x^2^, points
            // 0, 1 and 2 raise d to 2, after which samples 3 to 8 agree and 2 is returned.
            while (count < errorTol) {
                vals.Add(var, swit);



                val = this.evaluate(vals);
                if (Math.Abs(pre.evaluate(vals) - val) > threshold) {
                    if (d > Math.Min(maxDeg, killDeg)) return -1;
                    d++;
                    count = 0;
                    x[d] = swit;
                    y[d] = val;
                    prevstr = interpolate(x, y, d + 1, var);
                    prevstr = prevstr.Contains("E") ? (prevstr.Replace("E", "*10^")) + "^" : prevstr;
                    prevstr = prevstr.Replace("Infinity", "999999999999");
                    pre = new PolyStr(prevstr);



                }
                else
                    count++;
                swit++;
                vals.Remove(var);
            }

            return d;
        }

        /// <summary>
        /// True when any term's non-constant variable appears inside a trig function.
        /// </summary>
        public bool HasVarInTrig() {
            CompoundPolyStr s = new CompoundPolyStr(this.str);
            foreach (var expr in s.getExprAll()) {
                for (int i = 0; i < expr.variableNoConstantsCount; i++)
                    if (expr.hasVarInTrig(expr.getVarNoConstants(i)))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Every variable other than var and the pi mark ` is set to 1 on a copy, so only var
        /// drives the sampling; it uses maxDeg 9, threshold 0.00001 and six confirming samples.
        /// </summary>
        public int FindDegreeLagrange(string var, int killDeg = 10) {
            if (hasVarInRadical() || HasVarInTrig() || hasLogOrLn || hasVarInExp() || this.str.Contains("MIXED")
               || this.str.Contains("!"))
                return -1;
            string str = this.str.Replace("÷", "/");

            foreach (string s in varList()) {
                if (s != var && s != "`")
                    str = new PolyStr(str).Substitute(s, "(1)", false);
            }
            return new PolyStr(str).FindDegreeLagrange(killDeg, 9, .00001, 6, var);
        }


        #endregion

        #region numberOfTerms



        /// <summary>
        /// Lazily counted from the cached terms.
        /// </summary>
        public int numberOfTerms {
            get {
                if (_numberOfTerms == -1) {
                    if (this.str == "")
                        this._numberOfTerms = 0;
                    else
                        _numberOfTerms = _baseGetExprAllStr().Count;
                }
                return _numberOfTerms;
            }
        }

        internal Collection<string> _baseGetExprAllStr() {
            if (this._getExprAllStr.Count == 0) {
                _getExprAllStr = baseGetExprAllStr(this.str);
            }
            return _getExprAllStr;
        }

        internal static int numberOfTermsStatic(string strIn) {
            return baseGetExprAllStr(strIn).Count;
        }

        /// <summary>
        /// Splits at top-level operators or '=', and each operator starts the next term. No split
        /// happens after 'E', inside a ^…^ power, parentheses or brackets, |…| bars or ~…~ groups,
        /// or on an empty factor, so a leading sign never yields an empty term.
        /// </summary>
        internal static Collection<string> baseGetExprAllStr(string strIn) {
            Collection<string> ans = new Collection<string>();
            char prevChar = ' ';
            bool isInBar = false;
            bool isTrigPower = false;
            bool inTilde = false;
            int openBraceCount = 0;
            int mixedCount = 0;
            string factor = "";
            int existsCount = 0;
            bool isExists = false;
            bool isPower = false;
            // "++" is removed before scanning.
            string strOrg = strIn.Replace("++", "");
            bool isMixed = false;
            foreach (char item in strOrg) {


                // '^' toggles the power state except after '@' inside a power, until the matching
                // '&'.
                if (item == '^' && !isPower) {
                    isTrigPower = !isTrigPower;
                }
                else if (item == 'G' & isMixed)
                    isExists = true;
                else if (item == 'Q' & isMixed)
                    isExists = false;

                else if (item == '@') {
                    existsCount++;
                    if (isTrigPower)
                        isPower = true;
                }
                else if (item == '&') {
                    existsCount--;
                    isPower = false;
                }
                else if (item == '(' || item == '[')
                    openBraceCount++;
                else if (item == '|' && !inTilde)
                    isInBar = !isInBar;
                else if (item == ')' || item == ']')
                    openBraceCount--;
                else if (item == '~' && openBraceCount == 0)
                    inTilde = !inTilde;
                else if (AlgStr.isOperator(item) || item == '=') {
                    if (prevChar != 'E' && !isTrigPower && openBraceCount == 0) {
                        // A sign right after '*' or '/' stays in the current term, so "2*-5" is
                        // not split at the '-'.
                        bool isSignAfterMulDiv = (item == '+' || item == '-') && (prevChar == '*' | prevChar == '/');
                        if (!isSignAfterMulDiv) {
                            if (!isInBar && factor != "" && mixedCount == 0 && !inTilde && !isExists) {
                                if (isMixed) {
                                    factor = factor.Replace("Q", "ENDMIXED");
                                    factor = factor.Replace("G", "MIXED");
                                }
                                ans.Add(factor);
                                factor = "";
                            }
                        }
                    }
                }
                factor += item;
                prevChar = item;
            }
            if (isMixed) {
                factor = factor.Replace("Q", "ENDMIXED");
                factor = factor.Replace("G", "MIXED");
            }
            // The last factor is always added, so a non-empty result always holds at least one
            // entry.
            ans.Add(factor);
            return ans;
        }


        #endregion



    }
}
