/*
 * Evaluates secant terms in the solver's text notation and records each move as an explained step
 * in a StepHolder. simplify routes inverse terms to inverse and all other terms to checkConstant.
 * checkConstant computes 1/cos for arguments free of variables and imaginary parts, choosing
 * degrees or radians from ProblemInfo, and reports right-angle arguments as undefined. sumDiff
 * rewrites sec as 1/cos and delegates the cosine expansion to TrigTermOper. Evaluated results are
 * passed to PolyOper for a last simplification.
 */
using System;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.BasicMath;
using Solver.Input;

namespace Solver
{
    class SecOper
    {
        private readonly TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        public SecOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }
        public SecOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }
        public StepHolder simplify()
        {
            var ph = new StepHolder();

            if (cTrigTxt.isArcSec())
                ph.merge(inverse());
            else
                ph.merge(checkConstant());

            return ph;
        }
        public StepHolder inverse()
        {
            var ph = new StepHolder();
            CompoundPolyStr inv = cTrigTxt.inside;
            string outPut = null;
            // Arcsecant needs |x| >= 1 and is computed as acos(1/x). For example, x = 2 gives
            // acos(0.5), about 1.047, and x = -1 gives acos(-1), which is pi.
            if (!inv.hasVariableNoConst)
            {
                string temp = inv.toDecimalStr();
                if (float.Parse(temp) <= -1 || float.Parse(temp) >= 1)
                {
                    outPut = new PiStr(Convert.ToString(Math.Acos(1 / float.Parse(inv.toDecimalStr())))).checkStandardAngle().str;

                    ph.add(outPut, "Take the inverse secant of #" + inv.str + "# to get #" + outPut + "#.");
                }
                else
                {
                    ph.add("Undefined", "The value of the secant function is only defined over the interval #(-INFINITY,-1]<Z>U<z>[1,INFINITY)#.");
                    ph.problemComplete = true;
                }
            }

            return ph;
        }
        private StepHolder checkConstant()
        {
            string outPut = null;
            var ph = new StepHolder();
            var sec = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));

            bool rad = false;

            if (!sec.hasVariableNoConst & !sec.hasImag())
            {
                // Secant is 1/cos, which is undefined where cosine is zero. The reference angle
                // text is therefore compared with the listed right-angle forms, including 90
                // degrees, and a match ends the problem.
                string test = sec.hasPI ? new ConversionOper(sec.str, probInfo).ReferenceAngle().last : new ConversionOper(sec.toDecimalStr(false, 0), probInfo).ReferenceAngle().last;
                if (test == "`/2" ||
                    test == "+`/2" ||
                    test == "90^o^" ||
                    test == "+90^o^" ||
                    test == "90°")
                {
                    ph.add("Undefined", "The value of the secant function is undefined for #" + sec.str + "#.");
                    ph.problemComplete = true;
                }
                else
                {
                    double test2;
                    // An argument text beginning with a signed 3.14 is taken as exactly plus or
                    // minus Math.PI. That way sec(pi) evaluates to 1/cos(pi) = -1 with no rounding
                    // error.
                    if (sec.isNegative)
                        test2 = Regex.Match(sec.str, @"^-3\.14[0-9]*").Success ? -Math.PI : Convert.ToDouble(sec.toDecimalStr(false, 0));
                    else
                        test2 = Regex.Match(sec.str, @"^(?:\+)3\.14[0-9]*").Success ? Math.PI : Convert.ToDouble(sec.toDecimalStr(false, 0));

                    // forceRadians takes priority. Otherwise degrees are used when the original
                    // argument text is in degrees or forceDegrees is set, converting by pi/180.
                    if (!probInfo.forceRadians)
                        if (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees)
                            outPut = new PiStr(Math.Round(1 / Math.Cos(test2 * Math.PI / 180), 12).ToString()).checkStandardValues().str;
                        else
                            rad = true;
                    else
                        rad = true;

                    if (rad)
                        outPut = new PiStr(Math.Round(1 / Math.Cos(test2), 12).ToString()).checkStandardValues().str;

                    // Captured before the power and coefficient are applied, so the explanation
                    // quotes the bare secant value.
                    string oldOutput = outPut;

                    if (cTrigTxt.power.isNotOne)
                        outPut = "(" + outPut + ")^" + cTrigTxt.power.str + "^";

                    // A coefficient of only a minus sign is written as -1* instead of -*.
                    if (!cTrigTxt.frontExpr.isOne())
                        outPut = (cTrigTxt.frontExpr.str + "*" + outPut).Replace("-*", "-1*");

                    ph.add("1/@cos(" + cTrigTxt.inside.str + ")&", "The reciprocal identity for secant is #@sec(x)&=1/@cos(x)&#.");
                    ph.add(outPut, "Take #1# divided by the cosine of #" + cTrigTxt.inside.str + "# to get #" + oldOutput + "#.");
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

            inside = "+1/(+@cos(" + cTrigTxt.inside.str + ")&)";

            var tempPH = new StepHolder();

            tempPH.add("+@cos(" + cTrigTxt.inside.str + ")&", "Replace #sec# with #1/cos# in order to use the #cos# sum/difference formulas.");

            tempPH.merge(new TrigTermOper("@cos(" + cTrigTxt.inside.str + ")&", probInfo).sumDifference());

            tempPH.merge(new PolyOper(tempPH.last, probInfo).simplify(false));

            sim = tempPH.last;

            // An empty expansion, or one equal to the plain reciprocal of cosine, means nothing
            // changed. In that case no cosine steps are merged and only the final simplify runs.
            if ("+1/(" + sim + ")" != inside && sim != "")
            {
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
