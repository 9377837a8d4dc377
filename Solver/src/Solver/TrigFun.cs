/*
 * Works on trigonometric expressions in the solver's string form, where ` stands for π.
 * ComplexTrigFactorStr scans a compound factor's special factors and reads each one's TrigTermStr
 * type. PiStr wraps one expression and matches its numeric value against multiples of π, to
 * produce exact forms such as 3`/2, or against common radicals such as √2/2. Matching rounds both
 * sides to a fixed number of decimals rather than using exact arithmetic.
 */
using System;

namespace Solver
{
    internal class ComplexTrigFactorStr : CompoundFactorStr
    {

        public ComplexTrigFactorStr()
            : base()
        {
        }
        public ComplexTrigFactorStr(string inStr)
            : base(inStr)
        {
        }
        public bool isOne()
        {
            if (new ExprStr(this.str).isOne())
                return true;
            else
                return false;
        }
        /// <summary>
        /// Each has… check returns true at the first special factor whose TrigTermStr type equals
        /// the name; other factors are never parsed as trig terms.
        /// </summary>
        public bool hasSin()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "sin")
                    return true;
            }
            return false;
        }
        public bool hasCos()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "cos")
                    return true;
            }
            return false;
        }
        public bool hasTan()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "tan")
                    return true;
            }
            return false;
        }
        public bool hasCot()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "cot")
                    return true;
            }
            return false;
        }
        public bool hasSec()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "sec")
                    return true;
            }
            return false;
        }
        public bool hasCsc()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "csc")
                    return true;
            }
            return false;
        }
        public bool hasCis()
        {
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor() && new TrigTermStr(f.str).type == "cis")
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Counts every special factor, whatever its trig type.
        /// </summary>
        public int trigTermCount()
        {
            int cnt = 0;
            foreach (FactorStr f in this.getFactors())
            {
                if (f.isSpecialFactor())
                    cnt++;
            }
            return cnt;
        }
    }
    public class PiStr
    {
        readonly ExprStr cExprTxt;

        public PiStr() { }

        /// <summary>
        /// The parameterless constructor leaves cExprTxt null, so the methods that read it need
        /// this constructor.
        /// </summary>
        public PiStr(string inStr)
        {
            cExprTxt = new ExprStr(inStr);
        }
        /// <summary>
        /// Divides by π, rounds to 5 places and converts the result to a fraction. If that fraction
        /// has no decimal part, it builds n`/d, writing "-" for a numerator of −1 and leaving out a
        /// numerator or denominator of 1; for example, a ratio of 1/2 gives "`/2". When no exact
        /// fraction is found it returns an empty string.
        /// </summary>
        public string checkStandardAngleGraph(double angIn)
        {
            string resStr = "";
            ExprStr bob = new ExprStr(Convert.ToString(Math.Round(angIn / Math.PI, 5)));
            ExprStr asd = bob.convertDecFrac();
            if (!asd.hasDecimal())
            {
                if (asd.numerator.isNegOne)
                {
                    resStr = "-";
                }
                else if (!asd.numerator.isOne)
                {
                    resStr = asd.numerator.replaceFrontPlus();
                }
                resStr += "`";
                if (!asd.denominator.isOne)
                {
                    resStr += "/" + asd.denominator.replaceFrontPlus();
                }
            }
            return resStr;
        }
        /// <summary>
        /// Inputs of exactly 0 or 1 are returned at once as a rounded integer. Otherwise it tries
        /// i·π/j for i 0..11 and j 1..12, compared at 3 decimals, and returns the first match.
        /// Because i is the outer loop, π/2 (i=1, j=2) is found before the equal 2π/4.
        /// </summary>
        internal ExprStr checkStandardAngle()
        {
            var retStr = new ExprStr();
            double chkDecVal = 0, chkExVal;
            retStr = new ExprStr(Convert.ToString(Math.Round(double.Parse(cExprTxt.str))));
            if ((cExprTxt.isZero()) | cExprTxt.isOne())
                return retStr;
            for (var i = 0; i <= 11; i++)
            {
                for (var j = 1; j <= 12; j++)
                {
                    chkExVal = Math.Round((double)((i * Math.PI) / j), 3);
                    chkDecVal = Math.Round(double.Parse(cExprTxt.str), 3);
                    if (chkExVal == chkDecVal)
                    {
                        if (i == 1)
                        {
                            if (j != 1)
                                return new ExprStr("`/" + j);
                            return new ExprStr("`");
                        }
                        if (j != 1)
                            return new ExprStr("" + i + "`/" + j);
                        return new ExprStr("" + i + "`");
                    }
                    // A value equal to −iπ/j is rewritten as 6.283185307179586 − iπ/j and checked
                    // again, which gives the positive coterminal angle: −1.5708 becomes 4.712389,
                    // which matches i=3, j=2 as "3`/2".
                    if ((Math.Round((double)((-i * Math.PI) / j), 3) == Math.Round(double.Parse(cExprTxt.str), 3)))
                        return new PiStr(Convert.ToString((double)(6.283185307179586 - (i * Math.PI) / j))).checkStandardAngle();
                }
            }
            if ((retStr.isNegative & retStr.numerator.valu.isDecimal()))
                retStr = new ExprStr(new Solver.Core.PolyOper("" + retStr.str + "+2*" + Math.PI + "", new Solver.Input.ProblemInfo()).simplify(false).last);
            // When no multiple of π matches, the input value is returned as a plain decimal.
            retStr = new ExprStr(Convert.ToString(double.Parse(cExprTxt.str)));
            return retStr;
        }
        /// <summary>
        /// Compares the absolute value at 6 decimals with √2/2, √2, √3, √3/3, √3/2 and 1/2 in that
        /// order, and writes the first match in radical markup. The sign is always added
        /// explicitly: −0.7071068 gives "-~;2;(2)~/2", and an unmatched 0.3 gives "+0.3".
        /// </summary>
        internal ExprStr checkStandardValues()
        {
            float sqTwo = 0, sqThree = 0;
            string valu = null;
            float aVal = Convert.ToSingle(Math.Abs(double.Parse(cExprTxt.str)));
            sqTwo = Convert.ToSingle(Math.Sqrt(2));
            sqThree = Convert.ToSingle(Math.Sqrt(3));
            if (compare(aVal, sqTwo / 2))
                valu = "~;2;(2)~/2";
            else if (compare(aVal, sqTwo))
                valu = "~;2;(2)~";
            else if (compare(aVal, sqThree))
                valu = "~;2;(3)~";
            else if (compare(aVal, sqThree / 3))
                valu = "~;2;(3)~/3";
            else if (compare(aVal, sqThree / 2))
                valu = "~;2;(3)~/2";
            else if (compare(aVal, (float)0.5))
                valu = "1/2";
            else
                valu = Convert.ToString(Math.Abs(double.Parse(cExprTxt.str)));
            if (cExprTxt.isNegative)
                valu = "-" + valu;
            else
                valu = "+" + valu;
            return new ExprStr(valu);
        }
        /// <summary>
        /// Equality after rounding both sides to 6 decimals, so float noise beyond that place is
        /// ignored.
        /// </summary>
        bool compare(float v1, float v2)
        {
            float one = 0, two = 0;
            one = Convert.ToSingle(Math.Round((double)v1, 6));
            two = Convert.ToSingle(Math.Round((double)v2, 6));
            if (one == two)
                return true;
            return false;
        }
        /// <summary>
        /// True only when the numerator contains π, the denominator equals chkDenVal, and the
        /// numerator equals chkNumVal either directly or after the remainder modulo 2·chkDenVal.
        /// For example, 13`/6 checked against (1, 6) gives 13 % 12 = 1, so it returns true.
        /// </summary>
        bool checkPi(float chkNumVal, float chkDenVal)
        {
            bool retVal = false;
            float chkVal = 0;
            if (cExprTxt.numerator.hasPI)
            {
                float chkDenom = cExprTxt.denominator.valu.ToSingle();
                chkVal = cExprTxt.numerator.valu.ToSingle();
                if ((chkDenom == chkDenVal) && (chkVal == chkNumVal || (chkVal % (chkDenVal * 2)) == chkNumVal))
                    retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Converts the value to radians and returns true for zero or for any iπ/j with j in {3, 4,
        /// 6} and i in 0..11, compared at 3 decimals. Multiples also cover π/2 (as 2π/4) and π (as
        /// 3π/3): "90°" gives 1.571, which matches i=2, j=4. Negative values are rewritten as 2π
        /// minus their magnitude and checked again.
        /// </summary>
        internal bool isExactAngle()
        {
            int[] arr = new int[] { 3, 4, 6 };
            ExprStr retStr = new ExprStr();
            double chkVal = 0, snglAngVal;
            var ss = new ExprStr(this.cExprTxt.str.Replace("°", ""));
            double chkDec = ss.toDecimal();
            if (!this.cExprTxt.hasPI)
                chkDec = chkDec * 0.017453292519943295;
            if (this.cExprTxt.isZero())
                return true;
            chkVal = Math.Round(chkDec, 3);
            for (var i = 0; i <= 11; i++)
            {
                foreach (int j in arr)
                {
                    snglAngVal = Math.Round((double)((i * Math.PI) / j), 3);
                    if (snglAngVal == chkVal)
                    {
                        if (i == 1)
                            return true;
                        else
                            return true;
                    }
                    if (Math.Round((double)((-i * Math.PI) / j), 3) == Math.Round(chkDec, 3))
                        return new PiStr("2*`-(" + i + "`/" + j + ")").isExactAngle();
                }
            }
            return false;
        }
    }
}
