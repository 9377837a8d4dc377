/*
 * Runs integral operations on one IntegralStr parsed from the input: differentiation of the whole
 * integral text, simplification of the integrand, and evaluation with a graph description when an
 * upper bound is given, plus two helpers that strip tagged spans from result text. BasicSimplify
 * writes its result back into the shared _integralTxt, so a later Evaluate or FundIntegral call on
 * the same instance works on the simplified integrand. The one-argument constructor keeps the
 * default IntegralStr, so the integral methods only see parsed input when the three-argument
 * constructor is used.
 */
using System;

namespace Solver.Calculus
{
    class IntegralOper
    {
        private readonly bool _noSimp;
        private readonly Input.ProblemInfo _probInfo;
        private readonly IntegralStr _integralTxt = new IntegralStr();

        public IntegralOper(Input.ProblemInfo pInfo)
        {
            _probInfo = pInfo;
        }

        public IntegralOper(string ins, Input.ProblemInfo pInfo, bool noSimplify)
        {
            _integralTxt = new IntegralStr(ins);
            _probInfo = pInfo;
            _noSimp = noSimplify;
        }

        public StepHolder FundIntegral()
        {
            // The variable is read from the upper bound; when getVar gives an empty name, x is
            // assumed.
            var var = _integralTxt.RangeHigh.getVar();

            if (var == "")
            {
                var = "x";
            }

            // The full integral text, bounds included, is handed to SolverDifferentiate with that
            // variable.
            return global::Solver2.Node.SolverDifferentiate(_integralTxt.Str, var);
        }

        public StepHolder BasicSimplify()
        {
            var sHolder = new StepHolder();

            StepReplacer stepReplacer = new StepReplacer(true, true);
            // Subexpressions are swapped for placeholders before simplifying, then each
            // placeholder listed in stepReplacer.used is put back with its stored value, so the
            // simplification runs on the placeholder form.
            var oper = new Core.PolyOper((stepReplacer.replaceOutExpr(_integralTxt.Integrand)), _probInfo).simplify(false);

            foreach (string str in stepReplacer.used)
            {
                oper.replaceVarWithValue(str, stepReplacer.get_val(str));
            }
            // If simplification produced no step, the original integrand text is kept; either way
            // the field is overwritten for later calls.
            _integralTxt.Integrand = new CompoundPolyStr(oper.lastOrOriginal(_integralTxt.Integrand.str));

            sHolder.merge(oper, "Simplify.");

            return sHolder;
        }

        public StepHolder Evaluate()
        {
            StepHolder sHolder = new StepHolder();

            // A non-empty upper bound marks the integral as definite for SolverIntegrate.
            sHolder = global::Solver2.Node.SolverIntegrate(_integralTxt.Str, _integralTxt.RangeHigh.str != "");

            // Two shading conditions of the form y>f{low<v<high} and y<f{low<v<high}, where v is
            // the integrand's first non-constant variable.
            string s = "y>" + _integralTxt.Integrand + "{" + _integralTxt.RangeLow.str + "<" + _integralTxt.Integrand.getVarNoConstants(0) + "<" + _integralTxt.RangeHigh.str + "}";
            string s2 = "y<" + _integralTxt.Integrand + "{" + _integralTxt.RangeLow.str + "<" + _integralTxt.Integrand.getVarNoConstants(0) + "<" + _integralTxt.RangeHigh.str + "}";

            if (_integralTxt.RangeHigh.str != "")
            {
                // Integrands of degree above 1 in x with a negative leading coefficient get the y>
                // condition; every other case, linear ones included, gets y<. Without an upper
                // bound no graph input is set.
                if (new PolyStr(_integralTxt.Integrand.str).FindDegreeLagrange("x", 8) > 1 && new ExprStr(new Core.SimplePolyOper(_integralTxt.Integrand.str, _probInfo).leadingCoefficient().last).isNegative)
                {
                    sHolder.graphInput = "y=" + _integralTxt.Integrand.str + "_" + s;
                }
                else
                {
                    sHolder.graphInput = "y=" + _integralTxt.Integrand.str + "_" + s2;
                }
            }

            return sHolder;
        }

        public string RemoveAtags(string ins)
        {
            // PLUSC is removed before PLUS so no stray C is left behind. Each tag becomes one
            // marker character so the loop can track spans character by character.
            var s = ins.Replace("<A>", "?").Replace("<a>", "$").Replace("PLUSC", "").Replace("PLUS", "");

            var isIn = false;
            var outS = "";
            var strM = s;

            // Characters from a ? marker up to the next $ are dropped, markers included:
            // "2x<A>note<a>+1" becomes "2x+1". A ? or $ already present in the input is treated
            // the same as a tag.
            foreach (var m in strM)
            {
                if (m == char.Parse("?"))
                {
                    isIn = true;
                }
                else if (m == char.Parse("$"))
                {
                    isIn = false;
                }
                else if (!isIn)
                {
                    outS = outS + Convert.ToString(m);
                }
            }

            return outS;
        }

        public string RemoveAtagsBar(string ins)
        {
            // Only an opening tag directly followed by bar starts a hidden span here.
            var searchIn = ins.Replace("<A>bar", "?").Replace("<a>", "$").Replace("PLUSC", "").Replace("PLUS", "");

            bool isIn = false;
            string outS = "";
            string strM = searchIn;

            foreach (var m in strM)
            {
                if (m == char.Parse("?"))
                {
                    isIn = true;
                }
                else if (m == char.Parse("$") && isIn)
                {
                    isIn = false;
                }
                else if (!isIn)
                {
                    outS = outS + Convert.ToString(m);
                }
            }
            outS = outS.Replace("$", "<a>");
            return outS;
        }
    }
}
