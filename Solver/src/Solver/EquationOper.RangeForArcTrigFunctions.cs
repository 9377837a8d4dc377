/*
 * Builds explained range steps for equations with an inverse trig function, and for one form of a
 * constant fraction raised to a variable exponent. FindRangeForArcTrigFunctions solves the
 * equation for the variable outside the trig function and overwrites CEqTxt with the result. It
 * then reads coefficients a, b, c, d from that solved text and passes them to the range builder
 * for the first inverse function found. Each builder makes interval, inequality and set-notation
 * strings and adds only the forms its flags ask for. RangeForNumFracToVarExponent works on the
 * right-side terms of CEqTxt instead.
 */
using System;
using System.Collections.Generic;
using Solver.Core;
using Solver.Equations;
using Solver;
using Solver.Solver2.Explanations;
using Solver.General;

namespace Solver {
    internal partial class EquationOper : EquationOperCore {
        /// <summary>
        /// For var "x" the endpoints come from a and d; for any other var they come from b and c.
        /// Each branch keeps its fixed strings only when the coefficients are a=1, d=0 or |b|=1,
        /// c=0.
        /// </summary>
        public StepHolder ArcCscRange(Dictionary<string, string> abcdTrig, string var, bool showInterval, bool showInequality, bool showSetNotation)
        {
            var psHolder = new StepHolder();
            string answer, inequality, set;
            ProbStep ps;
            if (var == "x")
            {
                answer = "[-`/2,+0)<Z>U<z>(+0,+`/2]";
                inequality = "-`/2<=y<=+`/2,y$+0";
                set = "<Z>SET,y|" + inequality + "<z>";
                var a = (new ExprStr(abcdTrig["a"])).toDecimal();
                var d = (new ExprStr(abcdTrig["d"])).toDecimal();
                if (!Numeric.Equals(a, 1) || !Numeric.Equals(d, 0))
                {
                    // The leading minus is trimmed from a, so a=-2 gives the same endpoints as a=2
                    // and less stays below greater. For a=2, d=1: less is (-((2)`)/2)+(1), greater
                    // is (((2)`)/2)+(1), and 1 is excluded between them.
                    var less = new PolyOper("(-((" + abcdTrig["a"].TrimStart(new char[]{'-'}) + ")`)/2)+(" + d + ")", this.ProbInfo).getSimplified();
                    var greater = new PolyOper("(((" + abcdTrig["a"].TrimStart(new char[] { '-' }) + ")`)/2)+(" + d + ")", this.ProbInfo).getSimplified();
                    // lastOrOriginal falls back to the raw d text when simplification gives no
                    // step.
                    var dval = new PolyOper(abcdTrig["d"], this.ProbInfo).simplify(false).lastOrOriginal(abcdTrig["d"]);
                    answer = "[" + less + "," + dval + ")<Z>U<z>(" + dval + "," + greater + "]";
                    inequality = less + "<=y<=" + greater + ",y$" + dval;
                    set = "<Z>SET,y|" + inequality + "<z>";
                }
            }
            else
            {
                // The absolute value of b is used only for the default check; the division below
                // uses the signed b text.
                var b = Math.Abs((new ExprStr(abcdTrig["b"])).toDecimal());
                var c = (new ExprStr(abcdTrig["c"])).toDecimal();
                answer = "(-INFINITY,-1]<Z>U<z>[+1,+INFINITY)";
                inequality = "y<=-1<Z>U<z>y>=+1";
                set = "<Z>SET,y|" + inequality + "<z>";
                if (!Numeric.Equals(b, 1) || !Numeric.Equals(c, 0))
                {
                    // These bounds come from (±1 - c)/b. For b=2, c=1: less=(-1-1)/2=-1 and
                    // greater=(1-1)/2=0, giving (-INFINITY,-1] U [0,+INFINITY).
                    var less = new PolyOper("(-1)+(-(" + abcdTrig["c"] + "))", this.ProbInfo).getSimplified();
                    var greater = new PolyOper("(+1)+(-(" + abcdTrig["c"] + "))", this.ProbInfo).getSimplified();
                    less = new PolyOper("(" + less + ")/(" + abcdTrig["b"] + ")", this.ProbInfo).getSimplified();
                    greater = new PolyOper("(" + greater + ")/(" + abcdTrig["b"] + ")", this.ProbInfo).getSimplified();
                    // Dividing by a negative b reverses the order. For b=-2, c=0, less=1/2 and
                    // greater=-1/2 before the swap.
                    if ((new ExprStr(abcdTrig["b"])).toDecimal() < 0)
                    {
                        var tmp = less;
                        less = greater;
                        greater = tmp;
                    }
                    answer = "(-INFINITY," + less + "]<Z>U<z>[" + greater + ",+INFINITY)";
                    inequality = "y<=" + less + "<Z>U<z>y>=" + greater;
                    set = "<Z>SET,y|" + inequality + "<z>";
                }
            }
            ps = new ProbStep();
            // This intro line is always added, so with all three flags false the step holds only
            // this explanation.
            ps.Add(new Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", new object[] { "y" }));
            if (showInterval){
                ps.Add(new Explanation("{0}", new object[] { answer }));
            }
            if (showInequality)
            {
                ps.Add(new Explanation("{0}", new object[] { inequality }));
            }
            if (showSetNotation)
            {
                ps.Add(new Explanation("{0}", new object[] { set }));
            }
            psHolder.Add(ps);
            return psHolder;
        }

        public StepHolder FindRangeForArcTrigFunctions(bool showInterval, bool showInequality, bool showSet)
        {
            StepHolder psHolder = new StepHolder();
            string inVar = GetVarInsideTrig(this.CEqTxt);
            string outVar = "";
            // outVar is whichever of x and y is not inside the trig function.
            if (inVar == "x")
            {
                outVar = "y";
            }
            else
            {
                outVar = "x";
            }
            // The solved form replaces CEqTxt for this and every later use. If solving yields no
            // step, the original text is kept.
            this.CEqTxt = new EquationStr(new EquationOper(outVar, this.ProbInfo, inVar).Solve().lastOrOriginal(this.CEqTxt.str));
            Dictionary<string, string> abcdTrig = FindTrigABCD(this.CEqTxt);
            // Only the first matching inverse function is handled. If none matches, only
            // graphInput is set.
            if (this.CEqTxt.hasArcSin)
            {
                psHolder.merge(ArcSinRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            else if (this.CEqTxt.hasArcCos)
            {
                psHolder.merge(ArcCosRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            else if (this.CEqTxt.hasArcTan)
            {
                psHolder.merge(ArcTanRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            else if (this.CEqTxt.hasArcCot)
            {
                psHolder.merge(ArcCotRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            else if (this.CEqTxt.hasArcSec)
            {
                psHolder.merge(ArcSecRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            else if (this.CEqTxt.hasArcCsc)
            {
                psHolder.merge(ArcCscRange(abcdTrig, inVar, showInterval, showInequality, showSet));
            }
            // The graph input uses the solved equation text, not the one passed in.
            psHolder.graphInput = psHolder.getGraphInput(this.CEqTxt.str);
            return psHolder;
        }

        internal StepHolder RangeForNumFracToVarExponent()
        {
            StepHolder psHolder = new StepHolder();
            bool isOnePointTwoFiveForm = false,isNumberRHS=false;
            string numberRHS = "";
            string greaterLess = ">";
            foreach (var item in this.CEqTxt.RightSide.getExprAll())
            {
                
                // Each term is judged by its factor part with extra parentheses removed.
                var check = new CompoundExprStr(new PolyOper(new FactorStr(item.str).factorOnly,this.ProbInfo).removeExtraParen().lastOrOriginal(new FactorStr(item.str).factorOnly));
                // A negative constant fraction with a variable in the exponent ends the scan at
                // once with a "No Solution" step.
                if (!check.hasVariableNoConst && check.IsFraction && check.isNegative && item.hasVarInExp())
                {
                    psHolder.add("No Solution", "The range of this expression could not be found.", "", "", false, false, false, false, "", 1, null);
                    return psHolder;
                }
                // Any form is recorded only when the right side has exactly two terms.
                if (this.CEqTxt.RightSide.numberOfTerms == 2)
                {
                    if (!check.hasVariableNoConst && check.IsFraction && ! check.isNegative && item.hasVarInExp())
                    {
                        isOnePointTwoFiveForm = true;
                        // A negative leading numerator coefficient turns the bound into "<".
                        if (item.numerator.frontTerm.valu.isNegative())
                        {
                            greaterLess = "<";
                        }
                    }
                    if (item.IsNumeric())
                    {
                        isNumberRHS = true;
                        numberRHS = item.str;
                    }
                }
            }
            // The set-notation step is added only when a positive fraction term and a numeric term
            // were both found. Otherwise the holder is returned empty.
            if (isOnePointTwoFiveForm && isNumberRHS)
            {
                string setNotation = "<Z>SET,y|y" + greaterLess + numberRHS + "<z>";
                psHolder.add(setNotation, "The range is the set of all valid #y# values. Use the graph to find the range.", "", "", false, false, false, false, "", 1, null);
                return psHolder;
            }
            return psHolder;
        }
    }
}
