/*
 * Wraps one numeric value, which may carry a sign, a caret-delimited exponent, a fraction or a "!"
 * mark. It offers parsing and tests used when formatting coefficients. Most members read the text
 * from the start, up to the first "^" or "/". A bare "+" or "-" stands for a coefficient of 1 or
 * -1.
 */
using System;

namespace Solver
{
    /// <summary>
    /// Sans operator, not monomial,  not polynomial
    /// </summary>
    public class ValueStr : Core.AlgStr
    {
        /// Class   ValueStr
        #region general methods

        public override string ToString()
        {
            return str;
        }

        public ValueStr ToValueRemoveOne()
        {
            // A value with an exponent is returned unchanged. Otherwise 1 becomes "+" and -1
            // becomes "-", so that a unit coefficient can be written as just its sign.
            if (new ExprStr(str).hasExponent())
            {
                return new ValueStr(str);
            }
            else
            {
                if (ToDouble() == 1.0)
                {
                    return new ValueStr("+");
                }
                else
                {
                    if (ToDouble() == -1.0)
                    {
                        return new ValueStr("-");
                    }
                    else
                    {
                        return new ValueStr(str);
                    }
                }
            }
        }

        public PowStr power(bool returnOneIfBlank)
        {
            PowStr power = this.power();
            string temp = power.str;
            if (temp == "")
            {
                // Any value without an exponent reports "+1" here, for example "5" gives "+1".
                power = new PowStr("+1");
            }
            return power;
        }

        public PowStr power()
        {
            string pow = "";
            bool collect = false;
            int parenDepth = 0;
            // Bracket depth is tracked so that carets inside () or [] do not end the exponent.
            // "x^(a^2^)^" gives "(a^2^)".
            foreach (char tempChar in str)
            {

                if (tempChar == '(' | tempChar == '[')
                {
                    parenDepth++;
                }
                else if (tempChar == ')' | tempChar == ']')
                {
                    parenDepth--;
                }

                // Each "^" at depth 0 toggles collecting. The opening caret is skipped by the
                // empty-pow check below. The closing caret turns collecting off before it can be
                // appended, so "x^2^" gives "2".
                if ((tempChar == '^' && parenDepth == 0))
                {
                    if (collect)
                    {
                        collect = false;
                    }
                    else
                    {
                        collect = true;
                    }
                }

                if (collect)
                {
                    if (!(pow == "" && (tempChar == '^')))
                    {
                        pow = pow + Convert.ToString(tempChar);
                    }
                }
            }
            return new PowStr(pow);
        }

        public string divisibleBy(float num)
        {
            string temp = "";
            // For numOnly "12": 12/4 = 3 equals its integer form, so "3" is returned. With num 5,
            // 2.4 differs from 2, so "" is returned. A num of 0 gives infinity, which
            // Convert.ToInt32 rejects with an OverflowException.
            if ((double)Convert.ToDouble(numOnly()) / (double)num == Convert.ToInt32((double)Convert.ToDouble(numOnly()) / (double)num))
            {
                temp = Convert.ToString((int)Convert.ToInt32((double)Convert.ToDouble(numOnly()) / (double)num));
            }
            return temp;
        }

        public string numOnlyNoOne()
        {
            string temp = numOnly();
            if (temp == "1")
            {
                return "";
            }
            else
            {
                return temp;
            }
        }

        public string numOnly()
        {
            string temp = "";

            string noParen = str;

            // Keeps the text before the first "^" or "/": "3/4" gives "3", and "^2^" gives "",
            // which then becomes "1".
            foreach (char tempChar in noParen)
            {
                string tempStr = Convert.ToString(tempChar);
                if ((tempStr == "^") || (tempStr == "/"))
                {
                    break;
                }
                else
                {
                    temp = temp + tempStr;
                }
            }
            temp = temp.Replace(@"\", "");

            if (temp == "")
            {
                temp = "1";
            }

            return new MonomialStr(temp).replaceFrontPlus();
        }

        public double numOnlyDbl()
        {
            string temp = "";
            string noParen = str;

            foreach (char tempChar in noParen)
            {
                string tempStr = Convert.ToString(tempChar);
                if ((tempStr == "^") || (tempStr == "/"))
                {
                    break;
                }
                else
                {
                    temp = temp + tempStr;
                }
            }

            temp = temp.Replace(@"\", "");

            if (temp == "")
            {
                temp = "1";
            }

            return Convert.ToDouble(temp);
        }

        public double ToDouble()
        {
            // A bare sign is a unit coefficient. "!" is removed before parsing, and so are all "+"
            // signs, so "+2.5" gives 2.5.
            if (str == "+")
            {
                return Convert.ToDouble(1);
            }
            else if (str == "-")
            {
                return Convert.ToDouble(-1);
            }
            if (str.IndexOf("!") >= 0)   // Special formatting for probability
            {
                return Convert.ToDouble(str.Replace("!", ""));
            }
            return Convert.ToDouble(str.Replace("+", ""));
        }
        
        public float ToSingle()
        {
            return Single.Parse(str.Replace("+", ""));
        }

        public int SignificantFigures()
        {
            int sigfig = 0;
            if (isDecimal())
            {
                // For "-1.50", the whole part is "1" and the decimal part is "50", giving 3.
                // Without a point, "-120" gives 3.
                string wholePart = str.Split('.')[0].TrimStart('-').TrimStart('+');
                string decPart = str.Split('.')[1].TrimStart('0');
                sigfig = wholePart.Length + decPart.Length;
            }
            else
            {
                sigfig = str.TrimStart('+').TrimStart('-').Length;
            }

            return sigfig;
        }

        public bool isOne
        {
            get
            {
                // An empty string counts as one, and so does any text whose numOnly result is "1".
                if ((str == "+") || (str == "+1") || (str == "1") || (str == "") || (numOnly() == "1"))
                { return true; }
                return false;
            }
        }


        public bool isNegOne
        {
            get
            {
                if ((str == "-") || (str == "-1"))
                { return true; }
                return false;
            }
        }

        public bool hasExp()
        {
            if (str.IndexOf("^") >= 0)
            { return true; }
            return false;
        }

        public bool hasFracExp
        {
            get
            {
                return power().insideParen.hasFraction;
            }
        }

        public string abs()
        {
            // don't trim exponents
            if (str == "+")
            {
                // Returns "" for a bare sign, the same as a magnitude of 1 written without a
                // digit. The Substring call below needs a non-empty str.
                return "";
            }
            else if (str == "-")
            {
                return "";
            }
            else if (str.Substring(0, 1) == "-")
            {
                return str.Substring(1, str.Length - 1);
            }
            return str.Replace("!", "");
        }


        public bool isZero
        {
            get
            {

                if ((str == "+0" || (str == "0") || (str == "-0")))
                { return true; }
                return false;
            }
        }

        public string absNoSign()
        {
            // Needs a non-empty str. The first character is dropped only when the base class
            // isOperator accepts it.
            if (isOperator(str[0]))  // index 0
            {
                return str.Substring(1, str.Length - 1);
            }
            else
            {
                return str;
            }
        }

        public bool isDecimal()
        {
            if (str.IndexOf(".") >= 0)
            { return true; }
            return false;
        }

        public MonomialStr ToTermStr()
        {
            return new MonomialStr(str);
        }

        public bool isNegative()
        {
            if (str.IndexOf("-") == 0)
            { return true; }
            return false;
        }
        #endregion
        /// END OF Class   ValueStr

        #region constructors
        public ValueStr(string txt) : base(txt)
        {
        }
        /// <summary>
        /// Convert.ToString follows the current culture, so the decimal separator in the stored
        /// text depends on it.
        /// </summary>
        public ValueStr(double val) : base(Convert.ToString(val))
        {
        }

        #endregion        
    }
}
