using System.Collections.Generic;

namespace Solver.Points
{
    /// <summary>
    /// Four points in space, such as "(1,0,0)(0,1,0),(0,0,1)[1,1,1]"; each is kept as the
    /// expression text of the point.
    /// </summary>
    internal class Four3dPointsStr
    {
        public ExprStr p1Str;
        public ExprStr p2Str;
        public ExprStr p3Str;
        public ExprStr p4Str;

        public Four3dPointsStr(string initStr)
        {
            string[] parts = SplitPoints(initStr);
            p1Str = new ExprStr(parts[0]);
            p2Str = new ExprStr(parts[1]);
            p3Str = new ExprStr(parts[2]);
            p4Str = new ExprStr(parts[3]);
        }

        /// <summary>
        /// Splits point text at the commas between brackets: square brackets become round ones and
        /// adjacent points count as separated, as in FourPointStr. Each piece keeps its brackets.
        /// </summary>
        internal static string[] SplitPoints(string initStr)
        {
            string s = initStr.Replace("[", "(").Replace("]", ")").Replace(")(", "),(");
            List<string> parts = new List<string>();
            int depth = 0, from = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == ',' && depth == 0)
                {
                    parts.Add(s.Substring(from, i - from).TrimStart('+'));
                    from = i + 1;
                }
            }
            parts.Add(s.Substring(from).TrimStart('+'));
            return parts.ToArray();
        }
    }
}
