/*
 * Builds explained, step-by-step solutions for one integral parsed into an IntegralStr.
 * FundIntegral differentiates an integral whose upper bound holds the variable, using the
 * fundamental theorem and, when the bound's derivative is neither 0 nor 1, the chain rule.
 * Evaluate can simplify the integrand first. It then stops on a definite integral with a domain
 * break inside its bounds. Otherwise it integrates, and for a definite integral it substitutes
 * both bounds and simplifies the difference. The algebra comes from PolyOper, CompoundPolyOper and
 * TrigPolyOper. Each result is merged into one StepHolder. RemoveAtags cleans the step text before
 * bounds are substituted.
 */
#region

using System;
using System.Collections;

#endregion

namespace Solver.Calculus
{
    internal class NewIntegralOper
    {
        /// <summary>
        /// A constructor given only the ProblemInfo keeps this default IntegralStr.
        /// </summary>
        private readonly IntegralStr _integralTxt = new IntegralStr();

        /// <summary>
        /// Defaults to false, so Evaluate simplifies the integrand unless the three-argument
        /// constructor asked it not to.
        /// </summary>
        private readonly bool _noSimp;
        private readonly Input.ProblemInfo _probInfo;

        public NewIntegralOper(Input.ProblemInfo pInfo)
        {
            _probInfo = pInfo;
        }

        public NewIntegralOper(string ins, Input.ProblemInfo pInfo, bool noSimplify)
            : this(pInfo)
        {
            _integralTxt = new IntegralStr(ins);
            _noSimp = noSimplify;
        }

        public StepHolder FundIntegral()
        {
            var rtn = new StepHolder();
            // The derivative is taken with respect to the variable in the upper bound; for an
            // upper bound of x^2 this is x.
            string rVar = _integralTxt.RangeHigh.getVar();
            rtn.add("d/d" + rVar + " " + _integralTxt.Str,
                "Use the fundamental theorem of calculus to solve the integral.");

            // The derivative of the upper bound gives the du/dx factor of the chain rule. Its
            // value decides which branch runs below.
            StepHolder drvHolder = new Core.PolyOper(_integralTxt.RangeHigh.str, _probInfo).derivative(rVar,
                                                                                                       new ImplicitInfo(),
                                                                                                       new ArrayList());
            var drV = new ExprStr(drvHolder.rightSide());
            // Non-short-circuit &, so both tests run. An upper bound like x^2 (derivative 2x)
            // takes the chain-rule branch, while x (derivative 1) or a constant (derivative 0)
            // takes the else branch.
            if (!drV.isOne() & !drV.isZero())
            {
                string dStr3 = "d/du [" + _integralTxt.Str + "] du/d" + rVar;

                rtn.add(dStr3,
                    "Use the chain rule in conjuction with the fundamental theorem to solve the derivative.");

                string dStr4 = _integralTxt.Integrand.Substitute(_integralTxt.Var, "u", false);
                rtn.add(dStr4 + " du/d" + rVar,
                    "Using the fundamental theorem of calculus the derivative of the integral can be evaluated as #" +
                    dStr4 + "#.");

                // Multiplies f(u) by the bound's derivative and then puts the bound back for u.
                // For integrand sin(t) and bound x^2 this gives (sin(x^2))(2x).
                rtn.add(new PolyStr("(" + dStr4 + ")(" + drvHolder.rightSide() + ")").Substitute("u",
                                                                                                  _integralTxt.RangeHigh.
                                                                                                      str, false),
                        "Substitute back in #u=" + _integralTxt.RangeHigh.str + "#.");

                // The result is simplified with expansion, minimizing and sin/cos rewriting all
                // turned off, and those steps are merged under "Simplify the result."
                StepHolder tsh = new Core.PolyOper(rtn.last, _probInfo)
                                     {NoExpand = true, NoMinimize = true, NoSinCos = true}.simplify();
                tsh.changeToHighSetMedLow("Simplify the result.");
                rtn.merge(tsh);
            }
            else
            {
                // The variable is substituted by the upper bound; a constant upper bound gives zero.
                string st4 = drV.isZero()
                                 ? "0"
                                 : _integralTxt.Integrand.Substitute(_integralTxt.Var, _integralTxt.RangeHigh.str, false);
                rtn.add(st4,
                        "Using the fundamental theorem of calculus the derivative of the integral can be evaluated as #" +
                        st4 + "#.");

                StepHolder tsH = new Core.PolyOper(rtn.last, _probInfo).simplify();
                tsH.changeToHighSetMedLow("Simplify the result.");
                rtn.merge(tsH);
            }
            return rtn;
        }

        public StepHolder Evaluate()
        {
            var tsHolder = new StepHolder();
            // Holds the text that will be integrated. It is replaced by the simplified form when
            // simplification produced steps.
            string ier = _integralTxt.Integrand.str;
            #region Check for and handle simplification

            if (!_noSimp)
            {
                if (_integralTxt.Integrand.hasTrigExpr)
                {
                    tsHolder.merge(
                        new TrigPolyOper(ier, _probInfo, false, true, true, false, true, false).simplify());
                }
                else
                {
                    // A non-trig integrand is simplified with rational handling and expansion
                    // turned off and division turned on.
                    tsHolder.merge(
                        new Core.PolyOper(ier, _probInfo)
                            {NoRational = true, DivideIt = true, NoExpand = true, NoMinimize = true}.simplify());
                }
            }

            #endregion

            // Collects the domain break points that lie within the integration bounds.
            var unStHolder = new ArrayList();
            #region Check for Improper Integrals

            // Only runs for a definite integral, where both bounds are non-empty, and only while
            // tsHolder.unknown is true.
            if (_integralTxt.RangeHigh.str != "" & _integralTxt.RangeLow.str != "" & tsHolder.unknown)
            {
                // Any exception in this block, such as float.Parse failing on a non-numeric bound,
                // is caught and ignored, so integration goes on as if no break was found.
                try
                {
                    StepHolder sh = new CompoundPolyOper(_integralTxt.Integrand.str, _probInfo).findDomain();
                    // The text after the first '$' in the domain result is split on commas into
                    // excluded values. IndexOf > 0 needs a '$' somewhere after position 0.
                    if (sh.last != "" & sh.last.IndexOf("$", StringComparison.Ordinal) > 0)
                    {
                        foreach (
                            string n in
                                sh.last.Split("$".ToCharArray())[1].Split(new[] {','}))
                        {
                            var rightBound = float.Parse(new CompoundPolyStr(n).toDecimalStr());
                            var highBound = float.Parse(_integralTxt.RangeHigh.toDecimalStr());
                            var lowBound = float.Parse(_integralTxt.RangeLow.toDecimalStr());
                            // Inclusive at both ends: with bounds 1 and 5, excluded values 0 and 3
                            // collect only 3, and a break exactly at 5 would also count.
                            if (rightBound >= lowBound & rightBound <= highBound)
                                unStHolder.Add(rightBound);
                        }
                    }
                    if (unStHolder.Count > 0)
                    {
                        tsHolder.add("Improper Integral",
                                     "Improper integrals are not currently supported.");
                        // Returns early, with the message step added after any simplification
                        // steps.
                        return tsHolder;
                    }
                }
                catch (Exception)
                {
                }
            }

            #endregion

            #region Integration and Definite Integral Evaluation

            // An empty last step means nothing was simplified, and the original integrand is used.
            if (tsHolder.last != "")
            {
                ier = tsHolder.last;
            }

            // Each simplification step so far is rewrapped in the integral symbol so that it reads
            // as the integral being rewritten. The integration steps merged below are not
            // rewrapped.
            for (int i = 0; i <= tsHolder.stepCount - 1; i++)
            {
                tsHolder.set_stepTextUnformat(i,
                                              _integralTxt.get_integralSymbol(tsHolder.get_stepTextUnformat(i),
                                                                              false));
            }

            tsHolder.merge(new Core.PolyOper(ier, _probInfo).integrate(_integralTxt.Var, _integralTxt, true));
            if (_integralTxt.RangeHigh.str != "" & _integralTxt.RangeLow.str != "")
            {
                // The antiderivative is read from the last step with "=", the PLUSC constant
                // marker and tagged spans removed, and the upper bound is then substituted for the
                // variable.
                var hVal = new CompoundPolyStr(RemoveAtags(tsHolder.last.Replace("=", "").Replace("PLUSC", "")));
                tsHolder.startPoly = "";
                string newST = hVal.Substitute(_integralTxt.Var, _integralTxt.RangeHigh.str, false);
                
                
                // Read again for the lower bound. RemoveAtags also drops PLUSC, so this matches
                // the upper-bound copy.
                hVal = new CompoundPolyStr(RemoveAtags(tsHolder.last.Replace("=", "")));

                // Forms F(high)-[F(low)]. For x^2/2 on bounds 0 to 2 this gives 2^2/2-[0^2/2].
                newST = newST + "-[" +
                        hVal.Substitute(_integralTxt.Var, _integralTxt.RangeLow.str, false) + "]";
                // A constant factor in front of the integral multiplies the whole difference,
                // unless it is 1 or empty.
                if (!_integralTxt.FrontTerm.isOne() & _integralTxt.FrontTerm.str != "")
                {
                    newST = _integralTxt.FrontTerm.str + "(" + newST + ")";
                }
                newST = newST.Replace("PLUSC", "");
                tsHolder.add(newST,
                             "To evaluate the definite integral, first evaluate the solution at the upper bound of #" +
                             _integralTxt.RangeHigh.str + "#, then subtract the solution at the lower bound of #" +
                             _integralTxt.RangeLow.str +
                             "#.", 1);

                // Simplified twice, the second pass working on the first pass's result, and the
                // steps of both are kept.
                StepHolder tsHolder2 = new Core.PolyOper(newST, _probInfo).simplify();
                tsHolder2.merge(new Core.PolyOper(tsHolder2.last, _probInfo).simplify());
                var valOfDef = new CompoundPolyStr(tsHolder2.last);
                // A result with a fractional exponent is shown only as a decimal approximation,
                // and the simplification steps in tsHolder2 are dropped.
                if (valOfDef.hasFracExp())
                {
                    tsHolder.add(valOfDef.toDecimalStr(), "Approximate the solution.",1);
                }
                else
                {
                    // Pushes the simplification steps two detail levels deeper. The last step is
                    // then relabeled at levels 1 and 2 so that a shorter view still shows the
                    // final value.
                    tsHolder2.increaseDetailOneLevel();
                    tsHolder2.increaseDetailOneLevel();
                    tsHolder2.changeDetailLevelLastStep(1, "Simplify the result.");
                    tsHolder2.changeDetailLevelLastStep(2, "Simplify the result.");

                    tsHolder.merge(tsHolder2);
                }
            }

            #endregion

            return tsHolder;
        }

        public StepHolder CheckForImproper()
        {
            //FINDING DOMAIN OF CURRENT
            var st1 = new StepHolder();
            var notStuff = new ArrayList();
            StepHolder sh = new CompoundPolyOper(_integralTxt.Integrand.str, _probInfo).findDomain();
            // A domain of all real numbers has no break points to check.
            if (!sh.last.Contains("All real numbers"))
            {
                float lowBound = float.Parse(_integralTxt.RangeLow.toDecimalStr());
                float highBound = float.Parse(_integralTxt.RangeHigh.toDecimalStr());
                foreach (
                    string n1 in
                        sh.last.Split("$".ToCharArray())[1].Split(new char[1] {','}))
                {
                    var intT = float.Parse(new ExprStr(n1).toDecimalStr());
                    // Strict on both ends, unlike the inclusive test in Evaluate, so a break that
                    // falls exactly on a bound is not collected.
                    if (intT > lowBound & intT < highBound)
                        notStuff.Add(n1);
                }
            }

            return st1;
        }

        /// <summary>
        /// Maps &lt;A&gt; to '?' and &lt;a&gt; to '$', then drops everything from a '?' through the
        /// next '$', markers included. It also removes PLUSC and PLUS. So
        /// "x&lt;A&gt;foo&lt;a&gt;+1" becomes "x+1". A literal '?' or '$' already in the input acts
        /// as a marker too.
        /// </summary>
        public string RemoveAtags(string ins)
        {
            string tstr = ins.Replace("<A>", "?").Replace("<a>", "$").Replace("PLUSC", "").Replace("PLUS", "");
            bool dStart = false;
            string rmStr = "";
            foreach (char stp in tstr)
            {
                if (stp == char.Parse("?"))
                    dStart = true;
                else if (stp == char.Parse("$"))
                    dStart = false;
                else if (!dStart)
                    rmStr += Convert.ToString(stp);
            }
            return rmStr;
        }

        /// <summary>
        /// Only "&lt;A&gt;bar" opens a span, and a '$' closes it only while inside one. A '$'
        /// outside a span is kept and turned back into &lt;a&gt;. So "&lt;A&gt;bar x&lt;a&gt;
        /// y&lt;a&gt;" becomes " y&lt;a&gt;".
        /// </summary>
        public string RemoveAtagsBar(string ins)
        {
            string tstr = ins.Replace("<A>bar", "?").Replace("<a>", "$").Replace("PLUSC", "").Replace("PLUS", "");
            bool dStart = false;
            string rmStr = "";
            foreach (char stp in tstr)
            {
                if (stp == char.Parse("?"))
                    dStart = true;
                else if (stp == char.Parse("$") & dStart)
                    dStart = false;
                else if (!dStart)
                    rmStr += Convert.ToString(stp);
            }
            rmStr = rmStr.Replace("$", "<a>");
            return rmStr;
        }
    }
}
