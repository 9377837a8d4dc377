/*
 * Evaluates cotangent terms written in the solver's text notation and records each move as an
 * explained step in a StepHolder. simplify sends inverse terms to inverse and all other terms to
 * checkConstant, which only evaluates arguments with no variables or imaginary parts. sumDiff
 * rewrites cot as 1/tan and passes the tangent to TrigTermOper's sum/difference formulas. Each
 * evaluated result is then handed to PolyOper for a final simplification, and the ProblemInfo
 * flags decide whether a constant argument is read in degrees or radians.
 */
using System;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.BasicMath;
using Solver.Input;

namespace Solver
{
    class CotOper
    {
        /// <summary>
        /// Parsed term holding the coefficient, power, inside argument and inverse flag. Only the
        /// string constructor sets it, and every public method reads it.
        /// </summary>
        private readonly TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        public CotOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }
        public CotOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }
        public StepHolder simplify()
        {
            var ph = new StepHolder();

            if (cTrigTxt.isArcCot())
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
            if (!inv.hasVariable() && !inv.hasVariableNoConst)
            {
                // Uses arccot(x) = atan(1/x). For x = 1 this is atan(1), about 0.785. For x = 0
                // the float division gives infinity, so atan returns about 1.571, and a negative x
                // gives a negative angle.
                outPut = new PiStr(Convert.ToString(Math.Atan(1 / float.Parse(inv.toDecimalStr())))).checkStandardAngle().str;

                ph.add(outPut, "Take the inverse cotangent of #" + inv.str + "# to get #" + outPut + "#.");
            }

            return ph;
        }
        private StepHolder checkConstant()
        {
            string outPut = null;
            var ph = new StepHolder();
            // Degree markers are stripped so the argument parses as a number; InDegrees() is later
            // asked about the original text.
            var cot = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));
            bool rad = false;

            if (!cot.hasVariableNoConst & !cot.hasImag())
            {
                string referenceAngle = cot.hasPI ? new ConversionOper(cot.str, probInfo).ReferenceAngle().last : new ConversionOper(cot.toDecimalStr(false, 0), probInfo).ReferenceAngle().last;
                // Cotangent is cos/sin, so it is undefined where the reference angle is zero or
                // where the argument text begins with +3.14 or -3.14, which is read as pi. The
                // step also ends the problem.
                if (referenceAngle == "0" ||
                    referenceAngle == "+0" ||
                    referenceAngle == "0^o^" ||
                    referenceAngle == "+0^o^" ||
                    referenceAngle == "0°" ||
                    Regex.Match(cot.str, @"^(?:\+|-)3\.14[0-9]*").Success)
                {
                    ph.add("Undefined", "The value of the cotangent function is undefined for #" + cot.str + "#.");
                    ph.problemComplete = true;
                }
                else
                {
                    double angle;
                    if (cot.isNegative)
                        angle = Regex.Match(cot.str, @"^-3\.14[0-9]*").Success ? -Math.PI : Convert.ToDouble(cot.toDecimalStr(false, 0));
                    else
                        angle = Regex.Match(cot.str, @"^(?:\+)3\.14[0-9]*").Success ? Math.PI : Convert.ToDouble(cot.toDecimalStr(false, 0));

                    // forceRadians overrides everything. Otherwise degrees are used when the
                    // original argument text is in degrees or forceDegrees is set, and the angle
                    // is multiplied by pi/180.
                    if (!probInfo.forceRadians)
                        if (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees)
                            outPut = new PiStr(Math.Round((1 / Math.Tan(angle * Math.PI / 180)), 12).ToString()).checkStandardValues().str;
                        else
                            rad = true;
                    else
                        rad = true;

                    if (rad)
                        outPut = new PiStr(Math.Round((1 / Math.Tan(angle)), 12).ToString()).checkStandardValues().str;

                    // Keeps the bare value for the explanation text before the power and
                    // coefficient are wrapped around it.
                    string oldOutput = outPut;

                    if (cTrigTxt.power.isNotOne)
                        outPut = "(" + outPut + ")^" + cTrigTxt.power.str + "^";

                    // A coefficient that is only a minus sign would give -*value, so it is
                    // rewritten as -1*value.
                    if (!cTrigTxt.frontExpr.isOne())
                        outPut = (cTrigTxt.frontExpr.str + "*" + outPut).Replace("-*", "-1*");

                    ph.add("1/@tan(" + cTrigTxt.inside.str + ")&", "The reciprocal identity for cotangent is #@cot(x)&=1/@tan(x)&#.");
                    ph.add(outPut, "Take #1# divided by the tangent of #" + cTrigTxt.inside.str + "# to get #" + oldOutput + "#.");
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

            inside = "+1/(@tan(" + cTrigTxt.inside.str + ")&)";

            var tempPH = new StepHolder();

            tempPH.add("@tan(" + cTrigTxt.inside.str + ")&", "Replace #cot# with #1/tan# in order to use the #tan# sum/difference formulas.");

            tempPH.merge(new TrigTermOper("@tan(" + cTrigTxt.inside.str + ")&", probInfo).sumDifference());

            tempPH.merge(new PolyOper(tempPH.last, probInfo).simplify(false));

            sim = tempPH.last;

            // If the result equals the unchanged 1/tan form or is empty, nothing was expanded and
            // the tangent steps are dropped.
            if ("+1/(" + sim + ")" != inside && sim != "")
            {
                // The +1/( ) wrapper is set only around this merge and cleared before the final
                // simplify.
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
