using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver
{
    /// <summary>
    /// Base of the single-expression string classes (ExprStr, FractionStr, CompoundExprStr,
    /// MonomialStr, MixedNumber, MatrixExprStr, VectorExprStr). An expression is one term of a
    /// polynomial, written with its operator in front: "+3x", "-2/5", "*(x+1)".
    /// </summary>
    public abstract class ExprBase : Core.AlgStr
    {
        protected ExprBase(string inTxt) : base(inTxt)
        {
        }

        protected ExprBase()
        {
        }

        /// <summary>
        /// The sign or operator in front of the expression. Text with no leading sign has an
        /// implicit "+"; empty text has no operator.
        /// </summary>
        public string oper
        {
            get
            {
                if (str != "")
                {
                    switch (str[0])
                    {
                        case '+':
                        case '-':
                        case '*':
                        case '/':
                            return Convert.ToString(str[0]);
                    }
                    return "+";
                }
                return "";
            }
        }

        /// <summary>
        /// A zero such as "-0" or "+0.0" counts as neither negative nor positive; a factor "*-x"
        /// is negative.
        /// </summary>
        public bool isNegative
        {
            get { return oper == "*" ? new ExprStr(str.Substring(1)).isNegative : oper == "-" && !isZeroText(absNoSign()); }
        }

        public bool isPositive
        {
            get { return oper == "+" && !isZeroText(absNoSign()); }
        }

        private static bool isZeroText(string s)
        {
            return s != "" && s.Trim('0', '.') == "";
        }

        /// <summary>
        /// The expression without its leading operator: "-3x" gives "3x". A bare sign gives "",
        /// the implied coefficient 1.
        /// </summary>
        public string absNoSign()
        {
            return absNoSignStatic(str);
        }

        public static string absNoSignStatic(string str)
        {
            return removeFrontOperStatic(str);
        }

        /// <summary>
        /// The absolute value written as a positive term: "-3x" and "3x" both give "+3x", and a
        /// bare "-" gives "+".
        /// </summary>
        public string abs()
        {
            if (str == "")
            {
                return "";
            }
            return "+" + absNoSign();
        }

        /// <summary>
        /// The text with its sign flipped: "-x" gives "+x", "x" and "+x" give "-x", and "*-x"
        /// gives "*+x".
        /// </summary>
        public string changeSignStr()
        {
            return changeSignStatic(str);
        }

        private static string changeSignStatic(string s)
        {
            if (s == "")
            {
                return "";
            }
            switch (s[0])
            {
                case '-':
                    return "+" + s.Substring(1);
                case '+':
                    return "-" + s.Substring(1);
                case '*':
                    return "*" + changeSignStatic(s.Substring(1));
            }
            return "-" + s;
        }

        /// <summary>
        /// True when a parenthesis, bracket, radical, absolute value or function sits outside the
        /// exponents, so the expression is made of factors and not of plain monomials. "2x^(1/2)^"
        /// is not compound; "2(x+1)" and "@sin(x)&amp;" are.
        /// </summary>
        public bool IsCompound
        {
            get
            {
                bool inExp = false;
                int expParen = 0;
                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];
                    if (inExp)
                    {
                        if (c == '(' || c == '[')
                        {
                            expParen++;
                        }
                        else if (c == ')' || c == ']')
                        {
                            expParen--;
                        }
                        else if (c == '^' && expParen == 0)
                        {
                            inExp = false;
                        }
                    }
                    else if (c == '^')
                    {
                        inExp = true;
                    }
                    else if (c == '(' || c == '[' || c == '~' || c == '|' || c == '@' || (c == '<' && i + 1 < str.Length && str[i + 1] == 'R'))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A fraction whose denominator holds another top-level division, such as "a/b/c" (read as
        /// a over b/c).
        /// </summary>
        public bool isMultiLevel
        {
            get
            {
                string den = getDenominator;
                return den != "" && new ExprStr(den).getNumerator != den;
            }
        }

        public bool hasFracMarks
        {
            get { return str.Contains("<F>"); }
        }

        /// <summary>
        /// True when a variable repeats in the numerator or in the denominator, outside exponents,
        /// as in "x^2^yx^3^".
        /// </summary>
        public bool hasSameVar
        {
            get
            {
                return repeatsVar(new ExprStr(getNumerator).fullVarList()) || repeatsVar(new ExprStr(getDenominator).fullVarList());
            }
        }

        private static bool repeatsVar(List<string> vars)
        {
            return vars.Count != vars.Distinct().Count();
        }

        public bool isEquivalentTo(ExprStr expr)
        {
            return new ExprStr(str).get_isEquivalentTo(expr);
        }
    }

    internal static class ExprBaseExtensions
    {
        /// <summary>
        /// A copy of the expression, of the same type, without a leading multiplication sign:
        /// "*5x" gives "5x"; other text is copied unchanged.
        /// </summary>
        public static T removeMultDot<T>(this T expr) where T : ExprBase, new()
        {
            T result = new T();
            result.str = expr.str.StartsWith("*") ? expr.str.Substring(1) : expr.str;
            return result;
        }
    }
}
