/*
 * Evaluates cosecant terms in the solver's text notation and records each move as an explained
 * step in a StepHolder. simplify routes inverse terms to inverse and all other terms to
 * checkConstant. checkConstant computes 1/sin for arguments without variables or imaginary parts
 * and picks degrees or radians from ProblemInfo. doubleAngle and sumDiff rewrite csc through sine,
 * delegate the expansion to TrigTermOper, and show the resulting steps inside 1/( ). Evaluated
 * results go through PolyOper for a final simplification.
 */
using System;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.BasicMath;
using Solver.Input;

namespace Solver
{
    class CscOper
    {
        private readonly TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        public CscOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }
        public CscOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }
        public StepHolder simplify()
        {
            var ph = new StepHolder();

            if (cTrigTxt.isArcCsc())
                ph.merge(inverse());
            else
                ph.merge(checkConstant());

            return ph;
        }
        public StepHolder inverse()
        {
            var ph = new StepHolder();
            var inv = cTrigTxt.inside;
            string outPut = null;
            if (!inv.hasVariable() && !inv.hasVariableNoConst)
            {
                string temp = inv.toDecimalStr();
                // Arccosecant exists only for |x| >= 1 and is computed as asin(1/x): x = 2 gives
                // asin(0.5), about 0.524. An input such as 0.5 ends the problem as undefined.
                if (float.Parse(temp) <= -1 || float.Parse(temp) >= 1)
                {
                    outPut = new PiStr(Convert.ToString(Math.Asin(1 / float.Parse(inv.toDecimalStr())))).checkStandardAngle().str;

                    ph.add(outPut, "Take the inverse cosecant of #" + inv.str + "# to get #" + outPut + "#.");
                }
                else
                {
                    ph.add("Undefined", "The value of the cosecant function is only defined over the interval #(-INFINITY,-1]<Z>U<z>[1,INFINITY)#.");
                    ph.problemComplete = true;
                }
            }

            return ph;
        }
        public StepHolder doubleAngle()
        {
            // Setting the wrapper at construction makes every merged sine step display as the
            // reciprocal 1/( ... ).
            var ph = new StepHolder { startPoly = "1/(", endPoly = ")" };

            // Every csc in the term text becomes sin, so the coefficient, power and argument carry
            // over unchanged to the sine double and triple angle formulas.
            ph.merge(new TrigTermOper(cTrigTxt.str.Replace("csc", "sin"), probInfo).doubleTripleAngleFormulas());

            return ph;
        }
        private StepHolder checkConstant()
        {
            string outPut = null;
            var ph = new StepHolder();
            // The degree-marker removal only affects the parsed number. The degree test further
            // down reads the unstripped argument text instead.
            var csc = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));

            bool rad = false;

            if (!csc.hasVariableNoConst & !csc.hasImag())
            {
                string referenceAngle = csc.hasPI ? new ConversionOper(csc.str, probInfo).ReferenceAngle().last : new ConversionOper(csc.toDecimalStr(false, 0), probInfo).ReferenceAngle().last;
                // Cosecant is 1/sin, so it is undefined where sine is zero. That covers a zero
                // reference angle and an argument text beginning with +3.14 or -3.14, which is
                // read as pi. The undefined step also ends the problem.
                if (referenceAngle == "0" ||
                    referenceAngle == "+0" ||
                    referenceAngle == "0^o^" ||
                    referenceAngle == "+0^o^" ||
                    referenceAngle == "0°" ||
                    Regex.Match(csc.str, @"^(?:\+|-)3\.14[0-9]*").Success)
                {
                    ph.add("Undefined", "The value of the cosecant function is undefined for #" + csc.str + "#.");
                    ph.problemComplete = true;
                }
                else
                {
                    double angle;
                    if (csc.isNegative)
                        angle = Regex.Match(csc.str, @"^-3\.14[0-9]*").Success ? -Math.PI : Convert.ToDouble(csc.toDecimalStr(false, 0));
                    else
                        angle = Regex.Match(csc.str, @"^(?:\+)3\.14[0-9]*").Success ? Math.PI : Convert.ToDouble(csc.toDecimalStr(false, 0));

                    // forceRadians wins. Otherwise degrees apply when the original argument text
                    // is in degrees or forceDegrees is set, and in that case the angle is scaled
                    // by pi/180 before Math.Sin.
                    if (!probInfo.forceRadians)
                        if (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees)
                            outPut = new PiStr(Math.Round(1 / Math.Sin(angle * Math.PI / 180), 12).ToString()).checkStandardValues().str;
                        else
                            rad = true;
                    else
                        rad = true;

                    if (rad)
                        outPut = new PiStr(Math.Round(1 / Math.Sin(angle), 12).ToString()).checkStandardValues().str;

                    string oldOutput = outPut;

                    if (cTrigTxt.power.isNotOne)
                        outPut = "(" + outPut + ")^" + cTrigTxt.power.str + "^";

                    // A bare minus-sign coefficient would otherwise produce -*value, so it becomes
                    // -1*value.
                    if (!cTrigTxt.frontExpr.isOne())
                        outPut = (cTrigTxt.frontExpr.str + "*" + outPut).Replace("-*", "-1*");

                    ph.add("1/@sin(" + cTrigTxt.inside.str + ")&", "The reciprocal identity for cosecant is #@csc(x)&=1/@sin(x)&#.");
                    ph.add(outPut, "Take #1# divided by the sine of #" + cTrigTxt.inside.str + "# to get #" + oldOutput + "#.");
                    ph.merge(new PolyOper(outPut, probInfo).simplify(false));
                }
            }

            return ph;
        }
        public StepHolder sumDiff()
        {
            var ph = new StepHolder();
            string inside = "";
            string sim;

            inside = "+1/(+@sin(" + cTrigTxt.inside.str + ")&)";

            var tempPH = new StepHolder();

            tempPH.add("+@sin(" + cTrigTxt.inside.str + ")&", "Replace #csc# with #1/sin# in order to use the #sin# sum/difference formulas.");

            tempPH.merge(new TrigTermOper("@sin(" + cTrigTxt.inside.str + ")&", probInfo).sumDifference());

            tempPH.merge(new PolyOper(tempPH.last, probInfo).simplify(false));

            sim = tempPH.last;

            // A result equal to the plain reciprocal of sine, or an empty result, means the
            // sum/difference pass expanded nothing, so its steps are not kept.
            if ("+1/(" + sim + ")" != inside && sim != "")
            {
                // The wrapper applies only to this merge and is reset so the closing PolyOper step
                // is not wrapped.
                ph.startPoly = "+1/(";
                ph.endPoly = ")";
                ph.merge(tempPH);
                ph.startPoly = "";
                ph.endPoly = "";
            }

            ph.merge(new PolyOper(ph.last, probInfo).simplify(false));

            return ph;
        }
    }
}
