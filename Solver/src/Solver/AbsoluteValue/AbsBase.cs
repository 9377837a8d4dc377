/*
 * Splits an expression string around its first top-level absolute value into three parts: the text
 * before the opening bar, the text between the bars, and the text after the closing bar. Each
 * property rescans `this.str` from the start and counts nesting over `(` and `[`. A bar counts
 * only at depth zero, so bars inside brackets stay part of the surrounding text. Nothing is
 * cached, so every access recomputes from the current string.
 */
using Solver.Core;
using Solver.Input;

namespace Solver.AbsoluteValue
{
    internal class AbsBase : CompoundExprStr
    {
        public string AbsStr
        {
            get
            {
                return "|" + InsideAbs + "|";
            }
        }

        public CompoundPolyStr InsideAbs
        {
            get
            {
                // `inBars` flips at each top-level bar. The first bar turns collection on and the
                // second turns it off and ends the loop, so "2|x-1|+3" yields "x-1". A string with
                // no top-level bar yields an empty inside.
                var inBars = new MathBoolean();
                var inside = "";
                var depth = 0;
                string source = this.str;
                for (var i = 0; i < source.Length; i++)
                {
                    char ch = source[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        depth++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        depth--;
                    }
                    // A bar inside brackets, as in "(|x|)", sits at depth 1 and is ignored here,
                    // so it is copied as ordinary content.
                    if ((ch == char.Parse("|")) && (depth == 0))
                    {
                        inBars.reverseBoolean();
                        if (!inBars.val)
                        {
                            break;
                        }
                    }
                    // The top-level bars themselves are excluded, but bars at depth above zero are
                    // kept as part of the inside text.
                    if (inBars.val && !((ch == char.Parse("|")) && (depth == 0)))
                    {
                        inside = inside + System.Convert.ToString(ch);
                    }
                }
                return new CompoundPolyStr(inside);
            }
        }

        public string BeforeAbs
        {
            get
            {
                var before = "";
                var depth = 0;
                string source = this.str;
                for (var i = 0; i < source.Length; i++)
                {
                    char ch = source[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        depth++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        depth--;
                    }
                    // Stops at the first top-level bar. When there is none, the whole string is
                    // returned as the "before" part.
                    if ((ch == char.Parse("|")) && (depth == 0))
                    {
                        break;
                    }
                    before = before + System.Convert.ToString(ch);
                }
                return before;
            }
        }

        public string AfterAbs
        {
            get
            {
                var seenFirstBar = false;
                var after = "";
                var pastSecondBar = false;
                var barCount = 0;
                var depth = 0;
                string source = this.str;
                for (var i = 0; i < source.Length; i++)
                {
                    char ch = source[i];
                    if ((ch == '(') || (ch == '['))
                    {
                        depth++;
                    }
                    else if ((ch == ')') || (ch == ']'))
                    {
                        depth--;
                    }
                    if ((ch == char.Parse("|")) && (depth == 0))
                    {
                        if (seenFirstBar)
                        {
                            pastSecondBar = true;
                        }
                        else
                        {
                            seenFirstBar = true;
                        }
                        barCount++;
                    }
                    // Once the second top-level bar is reached, everything after it is kept,
                    // including later top-level bars, because their count exceeds 2. Tracing
                    // "|x|+|y|": bar 1 is at index 0 and bar 2 is skipped, then "+|y|" is
                    // collected.
                    if (pastSecondBar)
                    {
                        // Skips the closing bar itself; barCount counts top-level bars seen so far.
                        if ((ch != char.Parse("|")) || (depth != 0) || (barCount != 2))
                        {
                            after = after + System.Convert.ToString(ch);
                        }
                    }
                }
                return after;
            }
        }

        /// <summary>
        /// Both constructors only forward to `CompoundExprStr`, so the parsing above depends
        /// entirely on the inherited `str`.
        /// </summary>
        public AbsBase(string intxt) : base(intxt)
        {
        }

        public AbsBase()
        {
        }
    }
}
