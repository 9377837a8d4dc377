/*
 * Turns the input notation into Node trees in two stages. MakeNode first splits on an '=' or '±'
 * found outside any brackets and recurses on each side. Translate then rewrites what remains into
 * ManualParser's markers, and a placeholder list collects the nodes it builds directly: mixed
 * numbers, integrals, limits and subscripted variables. ManualParser.MakeNode parses the marked
 * string together with that list. SkipGroup and FindTopLevel do all bracket matching, so an
 * unclosed bracket raises ParseException; integrals, limits and subscripts call MakeNode again on
 * their parts, each with its own placeholder list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Irony.Parsing;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Parser
{
    /// <summary>
    /// Reads the input format that Node.Make and the rule tables are written in: fractions as
    /// "{a}/{b}", mixed numbers as "2{3}/{4}", powers as "x^2" or "a^{m-n}", roots as "√3",
    /// "√{x+1}" or "√n:x", "|x|", "±x", subscripts "z[1]", integrals "∫[f,x]" and limits
    /// "lim[x:a,f]". The text is rewritten into the markers of <see cref="ManualParser"/> and
    /// parsed with its grammar.
    /// </summary>
    internal static class InputParser
    {
        /// <summary>
        /// The grammar shared with <see cref="ManualParser"/>.
        /// </summary>
        public static LanguageData LangDat = ManualParser.LangDat;

        /// <summary>
        /// '=' is split before '±', so "x=±2" becomes an Equality whose right side is a PlusMinus.
        /// The split takes the first top-level sign and the right side recurses, so "a=b=c" nests
        /// as a=(b=c).
        /// </summary>
        public static Node MakeNode(string str)
        {
            str = str.Trim();
            int eq = FindTopLevel(str, '=');
            if (eq >= 0)
            {
                return new Solver.Solver2.Operators.BinaryOperators.Equality(MakeNode(str.Substring(0, eq)), MakeNode(str.Substring(eq + 1)));
            }

            int pm = FindTopLevel(str, '±');
            if (pm >= 0)
            {
                // A leading ± has no left operand and gets zero, so "±3" becomes PlusMinus(0, 3);
                // otherwise the text on each side of the first top-level ± is parsed.
                return pm == 0
                    ? new PlusMinus(RationalNumber.Zero, MakeNode(str.Substring(1)))
                    : new PlusMinus(MakeNode(str.Substring(0, pm)), MakeNode(str.Substring(pm + 1)), false);
            }

            // Translate fills this list through ManualParser.Add while writing the marked string,
            // and the same list goes with that string to ManualParser.MakeNode.
            var placeholders = new List<Node>();
            return ManualParser.MakeNode(Translate(str, placeholders), placeholders);
        }

        /// <summary>
        /// Returns the index just past the group opened at s[i], or i + 1 for any other character.
        /// Nested groups are skipped recursively, so "{a(b)}" at 0 returns 6. Since '|' both opens
        /// and closes, the first bar inside a bar group ends it. Throws ParseException if the
        /// string ends before the closer.
        /// </summary>
        private static int SkipGroup(string s, int i)
        {
            char close;
            switch (s[i])
            {
                case '(': close = ')'; break;
                case '{': close = '}'; break;
                case '[': close = ']'; break;
                case '|': close = '|'; break;
                default: return i + 1;
            }

            int j = i + 1;
            while (j < s.Length && s[j] != close)
            {
                j = SkipGroup(s, j);
            }

            if (j >= s.Length)
            {
                throw new ParseException("Unclosed " + s[i] + " in " + s);
            }

            return j + 1;
        }

        private static int FindTopLevel(string s, char c)
        {
            // Stepping by SkipGroup jumps over whole groups, so c is matched only outside
            // brackets: in "{x=1}=y" the '=' found is at index 5. Returns -1 if there is none.
            for (int i = 0; i < s.Length; i = SkipGroup(s, i))
            {
                if (s[i] == c) return i;
            }

            return -1;
        }

        /// <summary>
        /// end is the index past the closer, as SkipGroup returns it, so this drops both brackets:
        /// Inner("{ab}", 0, 4) is "ab".
        /// </summary>
        private static string Inner(string s, int start, int end)
        {
            return s.Substring(start + 1, end - start - 2);
        }

        /// <summary>
        /// The operand of ^ or √ that starts at s[i]: a group, a number, or one letter, with an
        /// optional minus; returns the index after it.
        /// </summary>
        private static int Operand(string s, int i, List<Node> placeholders, out string translated)
        {
            // A leading minus wraps the operand that follows, so "^-2" gives "{-2}".
            if (i < s.Length && s[i] == '-')
            {
                int end = Operand(s, i + 1, placeholders, out translated);
                translated = "{-" + translated + "}";
                return end;
            }

            if (i >= s.Length)
            {
                throw new ParseException("Missing operand in " + s);
            }

            // Parentheses become braces here, so "x^(n+1)" and "x^{n+1}" translate alike.
            if (s[i] == '{' || s[i] == '(')
            {
                int end = SkipGroup(s, i);
                translated = "{" + Translate(Inner(s, i, end), placeholders) + "}";
                return end;
            }

            // Without a group the operand is a run of digits and dots, else a single character: in
            // "x^23y" it is "23", in "x^ab" only "a".
            int j = i;
            while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
            if (j == i) j = i + 1;
            translated = Translate(s.Substring(i, j - i), placeholders);
            return j;
        }

        /// <summary>
        /// Walks s left to right; each branch sets end to the index after what it consumed, and i
        /// jumps there. Integrals, limits, subscripts and mixed numbers are built as Nodes and
        /// stored in placeholders; everything else becomes marker text.
        /// </summary>
        private static string Translate(string s, List<Node> placeholders)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int end;
                string operand;
                if (c == '{')
                {
                    end = SkipGroup(s, i);
                    // {a}/{b} is a fraction; any other braces only group.
                    if (end + 1 < s.Length && s[end] == '/' && s[end + 1] == '{')
                    {
                        int end2 = SkipGroup(s, end + 1);
                        // Both parts are translated recursively, so "{1}/{x^2}" becomes
                        // "<F>1/x<E>2<e><f>".
                        sb.Append("<F>" + Translate(Inner(s, i, end), placeholders) + "/" + Translate(Inner(s, end + 1, end2), placeholders) + "<f>");
                        end = end2;
                    }
                    else
                    {
                        sb.Append("{" + Translate(Inner(s, i, end), placeholders) + "}");
                    }
                }
                else if (char.IsDigit(c) && MixedNumberAt(s, i, out end, out var mixed))
                {
                    // Tested before the '(' and default branches, so "2{3}/{4}" becomes one
                    // MixedNumber rather than the digit 2 followed by a fraction. Digits that fail
                    // the test are copied one at a time by the default branch.
                    sb.Append(ManualParser.Add(placeholders, mixed));
                }
                else if (c == '(')
                {
                    end = SkipGroup(s, i);
                    sb.Append("(" + Translate(Inner(s, i, end), placeholders) + ")");
                }
                else if (c == '|')
                {
                    end = SkipGroup(s, i);
                    // Because SkipGroup ends at the next bar, the contents of |...| cannot hold
                    // another bar group.
                    sb.Append("abs(" + Translate(Inner(s, i, end), placeholders) + ")");
                }
                else if (c == '^')
                {
                    end = Operand(s, i + 1, placeholders, out operand);
                    // Only the operand returned by Operand is raised, so "x^2y" puts just "2"
                    // between the exponent markers.
                    sb.Append("<E>" + operand + "<e>");
                }
                else if (c == '√')
                {
                    // √n:x carries an index before the colon.
                    int colon = i + 1;
                    while (colon < s.Length && char.IsLetterOrDigit(s[colon])) colon++;
                    // The index form needs at least one letter or digit before the colon: "√3:8"
                    // gives index 3 and radicand 8. "√{x+1}" stops the scan at the brace and takes
                    // the plain path.
                    if (colon < s.Length && s[colon] == ':' && colon > i + 1)
                    {
                        var index = Translate(s.Substring(i + 1, colon - i - 1), placeholders);
                        end = Operand(s, colon + 1, placeholders, out operand);
                        sb.Append("<R><I>{" + index + "}<i>" + operand + "<r>");
                    }
                    else
                    {
                        end = Operand(s, i + 1, placeholders, out operand);
                        sb.Append("<R>" + operand + "<r>");
                    }
                }
                else if (c == '∫' && i + 1 < s.Length && s[i + 1] == '[')
                {
                    end = SkipGroup(s, i + 1);
                    var inner = Inner(s, i + 1, end);
                    // The last comma separates the variable, so commas inside the integrand stay
                    // with it. The text after that comma must parse to a Variable for the cast.
                    int comma = inner.LastIndexOf(',');
                    var integration = new Solver2._0.Operators.UnaryOperators.Integration(MakeNode(inner.Substring(0, comma)), (Variable)MakeNode(inner.Substring(comma + 1)));
                    sb.Append(ManualParser.Add(placeholders, integration));
                }
                else if (string.CompareOrdinal(s, i, "lim[", 0, 4) == 0)
                {
                    // i + 3 is the '['. This branch runs at 'l', before the subscript branch could
                    // reach "m[" and read it as a subscripted m.
                    end = SkipGroup(s, i + 3);
                    var inner = Inner(s, i + 3, end);
                    int colon = inner.IndexOf(':');
                    int comma = FindTopLevel(inner, ',');
                    // In "lim[x:0,{1}/{x}]" the first colon gives variable x, the first top-level
                    // comma ends the approached value 0, and the rest, {1}/{x}, is the body.
                    var limit = new Solver.Solver2.Operators.UnaryOperators.Limit(MakeNode(inner.Substring(comma + 1)), (Variable)MakeNode(inner.Substring(0, colon)), MakeNode(inner.Substring(colon + 1, comma - colon - 1)));
                    sb.Append(ManualParser.Add(placeholders, limit));
                }
                else if (char.IsLetter(c) && i + 1 < s.Length && s[i + 1] == '[')
                {
                    // A subscripted variable: z[1].
                    end = SkipGroup(s, i + 1);
                    // Only the single letter before '[' is the name; the bracket contents are
                    // parsed as its subscript.
                    sb.Append(ManualParser.Add(placeholders, new Variable(c.ToString(), MakeNode(Inner(s, i + 1, end)))));
                }
                else
                {
                    sb.Append(c);
                    end = i + 1;
                }

                i = end;
            }

            return sb.ToString();
        }

        /// <summary>
        /// A mixed number such as 2{3}/{4}: digits directly followed by a fraction of digits.
        /// </summary>
        private static bool MixedNumberAt(string s, int i, out int end, out Node mixed)
        {
            end = i;
            mixed = null;
            // Digits that continue a longer number or a name are not a whole part.
            if (i > 0 && (char.IsLetterOrDigit(s[i - 1]) || s[i - 1] == '.'))
            {
                return false;
            }

            int j = i;
            while (j < s.Length && char.IsDigit(s[j])) j++;
            // The whole part must be followed directly by '{'.
            if (j >= s.Length || s[j] != '{')
            {
                return false;
            }

            int numEnd = SkipGroup(s, j);
            if (numEnd + 1 >= s.Length || s[numEnd] != '/' || s[numEnd + 1] != '{')
            {
                return false;
            }

            int denEnd = SkipGroup(s, numEnd + 1);
            var numerator = Inner(s, j, numEnd);
            var denominator = Inner(s, numEnd + 1, denEnd);
            // Both braces must be non-empty and hold only digits, so "2{x}/{4}" is left to the
            // fraction branch.
            if (!numerator.Any() || !denominator.Any() || !numerator.All(char.IsDigit) || !denominator.All(char.IsDigit))
            {
                return false;
            }

            // For "2{3}/{4}" at i = 0, the digits end at j = 1, the numerator group ends at 4 and
            // the denominator group at 8. This gives MixedNumber(2, 3, 4) with end = 8.
            mixed = new MixedNumber(uint.Parse(s.Substring(i, j - i)), uint.Parse(numerator), uint.Parse(denominator));
            end = denEnd;
            return true;
        }
    }
}
