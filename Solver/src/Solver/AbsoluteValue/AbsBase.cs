using Solver.Core;
using Solver.Input;

namespace Solver.AbsoluteValue
{
    /// <summary>
    /// Splits an expression around its first top-level |...| pair; bars inside () or [] are
    /// ignored.
    /// </summary>
    internal class AbsBase : CompoundExprStr
    {
        public string AbsStr
        {
            get
            {
                return "|" + InsideAbs + "|";
            }
        }

        /// <summary>
        /// Text between the first two top-level bars; with only one bar it runs to the end.
        /// </summary>
        public CompoundPolyStr InsideAbs
        {
            get
            {
                var boolean = new MathBoolean();
                var str = "";
                var num = 0;
                string str2 = this.str;
                for (var i = 0; i < str2.Length; i++)
                {
                    char ch = str2[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        num++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        num--;
                    }
                    if ((ch == char.Parse("|")) && (num == 0))
                    {
                        boolean.reverseBoolean();
                        if (!boolean.val)
                        {
                            break;
                        }
                    }
                    if (boolean.val && !((ch == char.Parse("|")) && (num == 0)))
                    {
                        str = str + System.Convert.ToString(ch);
                    }
                }
                return new CompoundPolyStr(str);
            }
        }

        /// <summary>
        /// Everything before the first top-level bar, or the whole string if there is none.
        /// </summary>
        public string BeforeAbs
        {
            get
            {
                var str = "";
                var num = 0;
                string str2 = this.str;
                for (var i = 0; i < str2.Length; i++)
                {
                    char ch = str2[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        num++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        num--;
                    }
                    if ((ch == char.Parse("|")) && (num == 0))
                    {
                        break;
                    }
                    str = str + System.Convert.ToString(ch);
                }
                return str;
            }
        }

        /// <summary>
        /// Text after the second top-level bar; empty when fewer than two bars appear.
        /// </summary>
        public string AfterAbs
        {
            get
            {
                var boolean = false;
                var str = "";
                var flag2 = false;
                var num = 0;
                var num2 = 0;
                string str2 = this.str;
                for (var i = 0; i < str2.Length; i++)
                {
                    char ch = str2[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        num2++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        num2--;
                    }
                    if ((ch == char.Parse("|")) && (num2 == 0))
                    {
                        if (boolean)
                        {
                            flag2 = true;
                        }
                        else
                        {
                            boolean = true;
                        }
                        num++;
                    }
                    if (flag2)
                    {
                        // Skips the closing bar itself; num counts top-level bars seen so far.
                        if ((ch != char.Parse("|")) || (num2 != 0) || (num != 2))
                        {
                            str = str + System.Convert.ToString(ch);
                        }
                    }
                }
                return str;
            }
        }

        public AbsBase(string intxt) : base(intxt)
        {
        }

        public AbsBase()
        {
        }
    }
}
