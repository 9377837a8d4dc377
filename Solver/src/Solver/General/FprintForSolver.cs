using System.Text;

namespace Solver.General
{
    /// <summary>
    /// The solver's side of the display tags the app's formatter draws: "&lt;F&gt;num/den&lt;f&gt;"
    /// for a fraction, "&lt;R&gt;..&lt;r&gt;" for a root and "&lt;E&gt;..&lt;e&gt;" for an exponent.
    /// Tags are one letter in angle brackets, upper case to open and lower case to close.
    /// </summary>
    public class FprintForSolver
    {
        /// <summary>
        /// Wraps each term holding a top-level "/" in fraction tags: "2x/3+1" gives
        /// "&lt;F&gt;2x/3&lt;f&gt;+1". A term's sign stays outside the tags, the denominator runs
        /// to the end of the term, and groups in ( ) and [ ] are tagged inside as well. A slash in
        /// an exponent or already inside fraction tags is left alone.
        /// </summary>
        public string InsertFTags2(string getString)
        {
            StringBuilder result = new StringBuilder();
            StringBuilder term = new StringBuilder();
            int depth = 0, tagDepth = 0, groupStart = -1;
            bool hasSlash = false;
            for (int i = 0; i < getString.Length; i++)
            {
                char c = getString[i];
                if (isTag(getString, i))
                {
                    string tag = getString.Substring(i, 3);
                    if (depth == 0)
                    {
                        if (tag == "<F>" || tag == "<E>") tagDepth++;
                        else if (tag == "<f>" || tag == "<e>") tagDepth--;
                        term.Append(tag);
                    }
                    i += 2;
                    continue;
                }
                if (c == '(' || c == '[')
                {
                    if (depth == 0)
                    {
                        term.Append(c);
                        groupStart = i + 1;
                    }
                    depth++;
                    continue;
                }
                if (c == ')' || c == ']')
                {
                    depth--;
                    if (depth == 0)
                    {
                        string inside = getString.Substring(groupStart, i - groupStart);
                        term.Append(tagDepth == 0 ? InsertFTags2(inside) : inside);
                        term.Append(c);
                    }
                    continue;
                }
                if (depth > 0)
                    continue;
                if (tagDepth == 0 && isTermBreak(getString, i))
                {
                    result.Append(closeTerm(term.ToString(), hasSlash));
                    result.Append(c);
                    term.Clear();
                    hasSlash = false;
                    continue;
                }
                if (c == '/' && tagDepth == 0)
                    hasSlash = true;
                term.Append(c);
            }
            if (depth > 0)
                term.Append(getString.Substring(groupStart));
            result.Append(closeTerm(term.ToString(), hasSlash));
            return result.ToString();
        }

        /// <summary>Removes the ( ) or [ ] that enclose a whole root, "&lt;R&gt;(x+1)&lt;r&gt;" gives "&lt;R&gt;x+1&lt;r&gt;".</summary>
        public string RTagRemoveOutsideParenBrack(string getString)
        {
            return removeOutsideParenBrack(getString, 'R');
        }

        /// <summary>Removes the ( ) or [ ] that enclose a whole exponent.</summary>
        public string ETagRemoveOutsideParenBrack(string getString)
        {
            return removeOutsideParenBrack(getString, 'E');
        }

        /// <summary>
        /// Removes the ( ) or [ ] that enclose a whole numerator or denominator, since the drawn
        /// fraction groups them: "&lt;F&gt;(x+1)/(x-1)&lt;f&gt;" gives "&lt;F&gt;x+1/x-1&lt;f&gt;".
        /// </summary>
        public string FTagRemoveOutsideParenBrack(string getString)
        {
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < getString.Length)
            {
                int open = getString.IndexOf("<F>", i);
                if (open < 0)
                    break;
                int close = matchingTag(getString, open, 'F');
                if (close < 0)
                    break;
                string inside = getString.Substring(open + 3, close - open - 3);
                int slash = topLevelSlash(inside);
                if (slash >= 0)
                    inside = stripGroup(FTagRemoveOutsideParenBrack(inside.Substring(0, slash))) + "/" + stripGroup(FTagRemoveOutsideParenBrack(inside.Substring(slash + 1)));
                else
                    inside = FTagRemoveOutsideParenBrack(inside);
                result.Append(getString, i, open - i).Append("<F>").Append(inside).Append("<f>");
                i = close + 3;
            }
            result.Append(getString.Substring(i));
            return result.ToString();
        }

        private static bool isTag(string s, int i)
        {
            return s[i] == '<' && i + 2 < s.Length && s[i + 2] == '>' && char.IsLetter(s[i + 1]);
        }

        /// <summary>A top-level sign, relation or separator ends a term; a sign right after an operator or an opening tag does not.</summary>
        private static bool isTermBreak(string s, int i)
        {
            char c = s[i];
            if (c == '+' || c == '-')
            {
                // After a closing tag such as "<e>" a sign starts a new term; after an opening tag
                // or an operator it is the sign of what follows.
                if (i > 2 && isTag(s, i - 3))
                    return char.IsLower(s[i - 2]);
                return i > 0 && "*/^(=<>$,:".IndexOf(s[i - 1]) < 0;
            }
            return "=<>$,:;".IndexOf(c) >= 0;
        }

        private static string closeTerm(string term, bool hasSlash)
        {
            if (!hasSlash || term == "")
                return term;
            string sign = term[0] == '+' || term[0] == '-' ? term.Substring(0, 1) : "";
            return sign + "<F>" + term.Substring(sign.Length) + "<f>";
        }

        private static int matchingTag(string s, int open, char letter)
        {
            string openTag = "<" + letter + ">", closeTag = "<" + char.ToLower(letter) + ">";
            int level = 0;
            for (int i = open; i + 2 < s.Length; i++)
            {
                if (string.CompareOrdinal(s, i, openTag, 0, 3) == 0) level++;
                else if (string.CompareOrdinal(s, i, closeTag, 0, 3) == 0 && --level == 0) return i;
            }
            return -1;
        }

        private static int topLevelSlash(string s)
        {
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (isTag(s, i))
                {
                    if ("FERfer".IndexOf(s[i + 1]) >= 0)
                        depth += char.IsUpper(s[i + 1]) ? 1 : -1;
                    i += 2;
                }
                else if (s[i] == '(' || s[i] == '[') depth++;
                else if (s[i] == ')' || s[i] == ']') depth--;
                else if (s[i] == '/' && depth == 0) return i;
            }
            return -1;
        }

        /// <summary>Drops one pair of ( ) or [ ] when it encloses the whole text.</summary>
        private static string stripGroup(string s)
        {
            if (s.Length < 2 || !((s[0] == '(' && s[s.Length - 1] == ')') || (s[0] == '[' && s[s.Length - 1] == ']')))
                return s;
            int depth = 0;
            for (int i = 0; i < s.Length - 1; i++)
            {
                if (s[i] == '(' || s[i] == '[') depth++;
                else if (s[i] == ')' || s[i] == ']') depth--;
                if (depth == 0)
                    return s;
            }
            return s.Substring(1, s.Length - 2);
        }

        private string removeOutsideParenBrack(string getString, char letter)
        {
            string openTag = "<" + letter + ">";
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < getString.Length)
            {
                int open = getString.IndexOf(openTag, i);
                if (open < 0)
                    break;
                int close = matchingTag(getString, open, letter);
                if (close < 0)
                    break;
                string inside = removeOutsideParenBrack(getString.Substring(open + 3, close - open - 3), letter);
                result.Append(getString, i, open - i).Append(openTag).Append(stripGroup(inside)).Append("<" + char.ToLower(letter) + ">");
                i = close + 3;
            }
            result.Append(getString.Substring(i));
            return result.ToString();
        }
    }
}
