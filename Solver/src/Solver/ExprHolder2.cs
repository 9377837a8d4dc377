/*
 * FrontExprStr rewrites an expression's leading term in normal form, turning a numerator that is
 * only a sign into an explicit ±1 and dropping trivial denominators. IntervalStr keeps interval
 * text and gives its base an inequality converted by a fresh SolutionSet. MathBoolean wraps one
 * bool with in-place and returning negation.
 */
using System;
using Solver.Input;

namespace Solver
{
    internal class FrontExprStr : ExprStr
    {
        //expression stored as a string

        public FrontExprStr(string initstr) : base(initstr)
        {
        }

        public FrontExprStr()
        {
        }

        /// <summary>
        /// Rebuilds str from numerator and denominator. A denominator of "", "1", "+1" or "+" is
        /// dropped, and a "+" right after the slash is removed, so "+3/+4" becomes "+3/4".
        /// </summary>
        public string cleanFrontExpr()
        {
            string numStr = null;
            var ss = "";

            if ((numerator.str == "-") | (numerator.str == "+"))
            {
                numStr = numerator.str + "1";
            }
            else
            {
                numStr = numerator.str;
            }

            if (((denominator.str == "1") | (denominator.str == "") | (denominator.str == "+1") |
                 (denominator.str == "+")))
            {
                ss = numStr;
            }
            else if ((denominator.str != ""))
            {
                ss = numStr + "/" + denominator.str;
            }

            str = ss.Replace("/+", "/");
            return str;
        }
    }

    internal class IntervalStr : SolutionSet
    {
        private string _str = "";

        /// <summary>
        /// createIneq runs before the constructor body, so the base receives the converted
        /// inequality while _str keeps the original text.
        /// </summary>
        internal IntervalStr(string interval) : base(createIneq(interval))
        {
            _str = interval;
        }

        public string str
        {
            get
            {
                return _str;
            }
        }

        private static string createIneq(string interval)
        {
            return new SolutionSet().convertSimpleIntervalToInequality(interval);
        }
    }

    internal class MathBoolean
    {
        private bool _val;

        public bool val
        {
            get
            {
                return _val;
            }
            set
            {
                _val = value;
            }
        }

        public void reverseBoolean()
        {
            if ((_val))
            {
                _val = false;
            }
            else
            {
                _val = true;
            }
        }

        /// <summary>
        /// Returns the negated value without changing _val; reverseBoolean is the in-place version.
        /// </summary>
        public bool reverseBooleanReturnIt()
        {
            var result = false;
            if ((_val))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}
