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
    /// Reads the solver's string format (the text of ExprStr, PolyStr and friends) into a Node.
    /// The format writes each term with its sign, x^2 as "x^2^", a fraction as "+(num)/denom", a
    /// root as "~;n;(radicand)~", a function as "@sin(x)&" (a log base between \u0002 and \u0003),
    /// π as "`", ∞ as "INFINITY", ± as a backslash and ÷ as "÷". The text is rewritten into the markers of
    /// <see cref="ManualParser"/> and parsed with its grammar.
    /// </summary>
    internal static class SolverParser
    {
        /// <summary>
        /// The grammar shared with <see cref="ManualParser"/>.
        /// </summary>
        public static LanguageData LangDat = ManualParser.LangDat;

        public static Node MakeNode(string str)
        {
            str = str.Trim(' ');
            // A bare equals sign, as the grid of a system puts between the two sides, is the operator itself.
            if (str == "=") return Solver.Solver2.LiteralNodes.OperatorLiteral.EqualsSign;
            int eq = FindTopLevel(str, '=');
            if (eq >= 0)
            {
                return new Solver.Solver2.Operators.BinaryOperators.Equality(MakeNode(str.Substring(0, eq)), MakeNode(str.Substring(eq + 1)));
            }

            // The plus-or-minus sign is a backslash: "x\3" is x±3 and "\3" is ±3.
            int pm = FindTopLevel(str, '\\');
            if (pm >= 0)
            {
                return pm == 0
                    ? new PlusMinus(RationalNumber.Zero, MakeNode(str.Substring(1)))
                    : new PlusMinus(MakeNode(str.Substring(0, pm)), MakeNode(str.Substring(pm + 1)), false);
            }

            // A list such as a point "(x,y)" is kept as a list literal in its parentheses.
            bool inParens = str.StartsWith("(") && SkipGroup(str, 0) == str.Length;
            var list = inParens ? str.Substring(1, str.Length - 2) : str;
            if (FindTopLevel(list, ',') >= 0)
            {
                var items = SplitList(list).Select(MakeNode).ToList();
                Node literal = new Solver.Solver2.LiteralNodes.ExpressionListLiteral(items, Enumerable.Repeat(",", items.Count - 1));
                return inParens ? new Solver.Solver2.LiteralNodes.ParenthesesLiteral(literal) : literal;
            }

            var placeholders = new List<Node>();
            return ManualParser.MakeNode(Expr(str, placeholders), placeholders);
        }

        public static bool TryMakeNode(string str, out Node node)
        {
            try
            {
                node = MakeNode(str);
                return node != null;
            }
            catch (Exception)
            {
                node = null;
                return false;
            }
        }

        /// <summary>
        /// True when the solver-format text has a + or - between terms outside any group, e.g.
        /// "+x+1" but not "+x", "-(x+1)" or "+x^-2^".
        /// </summary>
        public static bool SovlerMoreThanOneTerm(string str)
        {
            return SplitTerms(str.Trim()).Count > 1;
        }

        /// <summary>
        /// Index after the group that opens at s[i], or i + 1 when s[i] opens no group.
        /// </summary>
        private static int SkipGroup(string s, int i)
        {
            char close;
            switch (s[i])
            {
                case '(': close = ')'; break;
                case '{': close = '}'; break;
                case '[': close = ']'; break;
                case '「': close = '」'; break;
                case '\u0002': close = '\u0003'; break;
                case '@': close = '&'; break;
                case '~': close = '~'; break;
                case '^': close = '^'; break;
                case '|': close = '|'; break;
                default:
                    // Tagged parts: MIXED...ENDMIXED, symbols and sets <Z>...<z>, integrals <A>...<a>,
                    // crossed-out <X>...<x> and colored <C><I>color<i>...<c> parts.
                    foreach (var tags in new[] { new[] { "MIXED", "ENDMIXED" }, new[] { "<Z>", "<z>" }, new[] { "<A>", "<a>" }, new[] { "<X>", "<x>" }, new[] { "<C>", "<c>" } })
                    {
                        if (string.CompareOrdinal(s, i, tags[0], 0, tags[0].Length) == 0)
                        {
                            int end = s.IndexOf(tags[1], i, StringComparison.Ordinal);
                            if (end < 0) throw new ParseException("Unclosed " + tags[0] + " in " + s);
                            return end + tags[1].Length;
                        }
                    }
                    return i + 1;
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

        /// <summary>
        /// The parts between the commas that are outside any group.
        /// </summary>
        private static List<string> SplitList(string s)
        {
            var parts = new List<string>();
            int start = 0;
            for (int i = 0; i <= s.Length; i = i < s.Length ? SkipGroup(s, i) : i + 1)
            {
                if (i == s.Length || s[i] == ',')
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }

            return parts;
        }

        private static int FindTopLevel(string s, char c)
        {
            for (int i = 0; i < s.Length; i = SkipGroup(s, i))
            {
                if (s[i] == c) return i;
            }

            return -1;
        }

        /// <summary>
        /// Splits at the signs that start a new term; a sign right after *, / or another sign belongs
        /// to the factor that follows it.
        /// </summary>
        private static List<string> SplitTerms(string s)
        {
            var terms = new List<string>();
            int start = 0;
            for (int i = 0; i < s.Length; i = SkipGroup(s, i))
            {
                if ((s[i] == '+' || s[i] == '-') && i > start && "*/÷+-".IndexOf(s[i - 1]) < 0)
                {
                    terms.Add(s.Substring(start, i - start));
                    start = i;
                }
            }

            if (start < s.Length) terms.Add(s.Substring(start));
            return terms;
        }

        private static string Expr(string s, List<Node> placeholders)
        {
            var sb = new StringBuilder();
            foreach (var term in SplitTerms(s.Trim(' ')))
            {
                var body = term;
                bool negative = false;
                if (body.StartsWith("+") || body.StartsWith("-"))
                {
                    negative = body[0] == '-';
                    body = body.Substring(1);
                }

                var translated = Term(body, placeholders);
                if (negative) sb.Append("-");
                else if (sb.Length > 0) sb.Append("+");
                sb.Append(translated);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A term "a/b" is the fraction of everything before the slash over everything after it.
        /// </summary>
        private static string Term(string t, List<Node> placeholders)
        {
            // a÷b is a division, not a fraction.
            int divide = FindTopLevel(t, '÷');
            if (divide >= 0)
            {
                return Add(placeholders, new Division(MakeNode(t.Substring(0, divide)), MakeNode(t.Substring(divide + 1))));
            }

            int slash = FindTopLevel(t, '/');
            if (slash < 0) return Factors(t, placeholders);
            return "<F>" + Group(t.Substring(0, slash), placeholders) + "/" + Group(t.Substring(slash + 1), placeholders) + "<f>";
        }

        /// <summary>
        /// A fraction side wrapped whole in parentheses loses them: they only group the side.
        /// </summary>
        private static string Group(string s, List<Node> placeholders)
        {
            s = s.Trim(' ');
            if (s.StartsWith("+")) s = s.Substring(1);
            if (s.StartsWith("(") && SkipGroup(s, 0) == s.Length)
                return Expr(s.Substring(1, s.Length - 2), placeholders);
            return Expr(s, placeholders);
        }

        private static string Factors(string t, List<Node> placeholders)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < t.Length)
            {
                char c = t[i];
                int end = SkipGroup(t, i);
                string inner = end - i >= 2 ? t.Substring(i + 1, end - i - 2) : "";
                switch (c)
                {
                    case '(':
                        sb.Append("(" + Expr(inner, placeholders) + ")");
                        break;
                    case '{':
                        sb.Append("{" + Expr(inner, placeholders) + "}");
                        break;
                    case '^':
                        sb.Append("<E>" + Expr(inner, placeholders) + "<e>");
                        break;
                    case '|':
                        sb.Append("abs(" + Expr(inner, placeholders) + ")");
                        break;
                    case '~':
                        sb.Append(Radical(inner, placeholders));
                        break;
                    case '@':
                        sb.Append(Function(inner, placeholders));
                        break;
                    case '`':
                        sb.Append("pi");
                        break;
                    default:
                        if (c == 'M' && end > i + 1 && t[i + 1] == 'I')
                        {
                            // MIXEDw,n/dENDMIXED
                            var parts = t.Substring(i + 5, end - i - 13).Split(',', '/');
                            sb.Append(Add(placeholders, new MixedNumber(uint.Parse(parts[0]), uint.Parse(parts[1]), uint.Parse(parts[2]))));
                        }
                        else if (c == '<' && t[i + 1] == 'A')
                        {
                            // <A>integral,[lower,upper,]integrand,variable<a>
                            var parts = SplitList(t.Substring(i + 3, end - i - 6)).Select(x => x.Trim()).ToList();
                            var integrand = MakeNode(parts[parts.Count - 2]);
                            var variable = (Variable)MakeNode(parts[parts.Count - 1]);
                            sb.Append(Add(placeholders, parts.Count == 5
                                ? new Solver2._0.Operators.UnaryOperators.Integration(integrand, variable, true, MakeNode(parts[1]), MakeNode(parts[2]))
                                : new Solver2._0.Operators.UnaryOperators.Integration(integrand, variable)));
                        }
                        else if (c == '<' && t[i + 1] == 'Z' && t.IndexOf(',', i, end - i) < 0)
                        {
                            // A symbol such as <Z>TRI<z> (Δ) stays a name in its tags.
                            sb.Append(Add(placeholders, new Variable(t.Substring(i, end - i))));
                        }
                        else if (string.CompareOrdinal(t, i, "INFINITY", 0, 8) == 0)
                        {
                            sb.Append(Add(placeholders, new Solver.Solver2.Factors.Infinity(true)));
                            end = i + 8;
                        }
                        else if (char.IsLetter(c) && i + 1 < t.Length && t[i + 1] == '「')
                        {
                            // A subscripted variable: x「1」.
                            int subEnd = SkipGroup(t, i + 1);
                            var subscript = MakeNode(t.Substring(i + 2, subEnd - i - 3));
                            sb.Append(Add(placeholders, new Variable(c.ToString(), subscript)));
                            end = subEnd;
                        }
                        else if (c == '<' && (t[i + 1] == 'X' || t[i + 1] == 'C'))
                        {
                            // The part keeps its crossed-out or colored look as an attribute.
                            var part = t.Substring(i + 3, end - i - 6);
                            Solver.Solver2.Attributes.NodeAttribute attribute = new Solver.Solver2.Attributes.CrossedOut();
                            if (t[i + 1] == 'C')
                            {
                                int color = part.IndexOf("<i>", StringComparison.Ordinal);
                                attribute = new Solver.Solver2.Attributes.Colored(part.Substring(3, color - 3));
                                part = part.Substring(color + 3);
                            }

                            var node = MakeNode(part);
                            node.AddAttribute(attribute);
                            sb.Append(Add(placeholders, node));
                        }
                        else if (StandIns.IndexOf(c) >= 0)
                        {
                            sb.Append(Add(placeholders, new Variable(c.ToString())));
                        }
                        else
                        {
                            sb.Append(c);
                        }

                        break;
                }

                i = end;
            }

            return sb.ToString();
        }

        /// <summary>
        /// ";n;(radicand)" from "~;n;(radicand)~"; the index 2 is not shown.
        /// </summary>
        private static string Radical(string inner, List<Node> placeholders)
        {
            int second = inner.IndexOf(';', 1);
            if (!inner.StartsWith(";") || second < 0)
            {
                throw new ParseException("Bad radical ~" + inner + "~");
            }

            var index = inner.Substring(1, second - 1).Trim().TrimStart('+');
            var radicand = Group(inner.Substring(second + 1), placeholders);
            if (index == "2")
            {
                return "<R>{" + radicand + "}<r>";
            }

            return "<R><I>{" + Expr(index, placeholders) + "}<i>{" + radicand + "}<r>";
        }

        /// <summary>
        /// "sin(x)", "sin^2^(x)" or "log\u0002b\u0003(x)" from between "@" and "&".
        /// </summary>
        private static string Function(string inner, List<Node> placeholders)
        {
            int i = 0;
            while (i < inner.Length && char.IsLetter(inner[i])) i++;
            var name = inner.Substring(0, i);
            string logBase = null, power = null;
            while (i < inner.Length && inner[i] != '(')
            {
                int end = SkipGroup(inner, i);
                if (inner[i] == '\u0002') logBase = inner.Substring(i + 1, end - i - 2);
                else if (inner[i] == '^') power = inner.Substring(i + 1, end - i - 2);
                i = end;
            }

            if (i >= inner.Length)
            {
                throw new ParseException("Function without argument @" + inner + "&");
            }

            var arg = inner.Substring(i + 1, SkipGroup(inner, i) - i - 2);
            var result = name + (logBase == null ? "" : "「" + Expr(logBase, placeholders) + "」") + "(" + Expr(arg, placeholders) + ")";
            return power == null ? result : result + "<E>" + Expr(power, placeholders) + "<e>";
        }

        /// <summary>
        /// The letters Solver.StepReplacer puts in place of trig and other parts (control codes 8 to
        /// 13 and the letters it prints them as) are variables. That is why only spaces are trimmed.
        /// </summary>
        private const string StandIns = "\b\t\n\v\f\rΓßδετ";

        private static string Add(List<Node> placeholders, Node node)
        {
            placeholders.Add(node);
            return " " + ManualParser.Placeholder + (placeholders.Count - 1) + " ";
        }
    }
}
