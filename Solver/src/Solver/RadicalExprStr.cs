/*
 * Reads a radical expression stored as text, where a radical is written ~;index;radicand~, and
 * splits it into the text before the top-level radical, the radical itself and the text after it.
 * Tildes inside parentheses or brackets are skipped when locating that radical, so a nested
 * radical stays part of the surrounding text. Numerator, denominator and the inner polynomial are
 * rebuilt from the string on each access.
 */
using System;

namespace Solver
{
    class RadicalExprStr : RadicalBase
    {
        /// <summary>
        /// The parenthesised radicand is used first. Otherwise, only when the string holds exactly
        /// two tildes, the span from the first tilde through the second is re-read as a radical
        /// term and its radicand is taken. Any other tilde count gives an empty polynomial.
        /// </summary>
        public CompoundPolyStr insideRadical()
        {
            if (insideRadicalParen != "")
            {
                return new CompoundPolyStr(insideRadicalParen);
            }
            if (charCount("~") == 2)
            {
                int start = str.IndexOf("~");
                int end = str.IndexOf("~", start + 1);
                RadicalTermStr j = new RadicalTermStr(str.Substring(start, end - start + 1));
                return new CompoundPolyStr(j.insideRadicalStr);
            }
            return new CompoundPolyStr("");
        } //end function
        public RadicalTermStr numerator
        {
            get
            {
                return new RadicalTermStr(getNumerator);
            }
        } //end function
        public RadicalTermStr denominator
        {
            get
            {
                return new RadicalTermStr(getDenominator);
            }
        } //end function
        /// <summary>
        /// A leading +, -, * or / is returned as is. Any other first character means an implicit
        /// "+", so "x~;2;y~" gives "+", and an empty string gives "".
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
                        default:
                            break;
                    }
                    return "+";
                }
                return "";
            }
        } //end function
        /// <summary>
        /// Keeps everything after the first top-level radical closes. For "2~;2;x~+3" the result is
        /// "+3". Once that closing tilde is passed, later radicals are copied whole with their
        /// tildes, so "~;2;x~*~;3;y~" gives "*~;3;y~". Brackets are counted even inside a radical,
        /// so a tilde within them never toggles.
        /// </summary>
        public string afterRadical
        {
            get
            {
                string s = "";
                bool isRad = false;
                bool start = false;
                int nestCount = 0;
                bool prependMinus = false;

                foreach (char c in this.str)
                {
                    if (c.Equals('~') && nestCount == 0)
                    {
                        isRad = !isRad;
                        if (start)
                        {
                            prependMinus = true;
                        }

                        start = true;
                    }
                    else if (c.Equals('(') || c.Equals('['))
                    {
                        nestCount++;
                    }
                    else if (c.Equals(')') || c.Equals(']'))
                    {
                        nestCount--;
                    }

                    if (((start && !isRad)&& !c.Equals('~')) || (prependMinus && (s != "" || isRad)))                    
                        s += Convert.ToString(c);
                }
                return s;
            }
        } //end function
        public string radicalStr
        {
            get
            {
                // For index 2 and radicand x this yields ~;2;x~.
                return "~;" + index + ";" + insideRadicalStr + "~";
            }
        } //end function
        public ExprStr beforeRadicalStr
        {
            get
            {
                return new ExprStr(beforeRadical);
            }
        } //end function
        /// <summary>
        /// Stops at the first tilde outside brackets, so "(~;2;x~)3~;2;y~" gives "(~;2;x~)3".
        /// </summary>
        public string beforeRadical
        {
            get
            {
                string s = "";
                int nestCount = 0;
                foreach (char c in str)
                {
                    if (c == '~' & nestCount == 0)
                        break;
                    else if (c == '(' || c == '[')
                        nestCount += 1;
                    else if (c == ')' || c == ']')
                        nestCount -= 1;
                    s += c.ToString();
                }
                return s;
            }
        } //end function
        public bool isFraction
        {
            get
            {
                if (denominator.str != "")
                {
                    return true;
                }
                return false;
            }
        } //end function
         public RadicalExprStr(string intxt)
            : base(intxt)
        {

        } //end sub
        public RadicalExprStr()
        {
        } //end function
    }
}
