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
    /// root as "~;n;(radicand)~", a function as "@sin(x)&" (a log base between 「 and 」, or \u0002 and \u0003),
    /// π as "`", ∞ as "INFINITY", ± as a backslash and ÷ as "÷"; "d/dx [f]" and f' are derivatives,
    /// 5! and 25% follow their factor, and sets, tables, matrices, intervals and relations (",", ":",
    /// "&lt;=", "$" for ≠ ...) become literal nodes. The rest is rewritten into the markers of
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
            // A new line starts at <N> and ends at <n>.
            str = str.Replace("<n>", "").Trim(' ');
            // A bare sign, as the grid of a system puts = between the two sides, is the operator itself.
            if (str == "=") return Solver.Solver2.LiteralNodes.OperatorLiteral.EqualsSign;
            if (str == "+") return Solver.Solver2.LiteralNodes.OperatorLiteral.Plus;
            if (str == "-") return Solver.Solver2.LiteralNodes.OperatorLiteral.Minus;
            if (str == "!") return new Solver.Solver2.LiteralNodes.OperatorLiteral(Solver.Solver2.LiteralNodes.OperatorType.Factorial);
            // An empty side, as in ">=1" or a step that ends in "=", is left blank.
            if (str == "") return new Solver.Solver2.LiteralNodes.EmptyLiteral();
            // An ion written with its charge after its name, as the H+, OH- and "1 H+" of the pH steps, is one word.
            if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([0-9]+ )?[A-Z][A-Za-z]*[+-]$")) return new Solver.Solver2.LiteralNodes.WordLiteral(str);

            // A list, relation or ± in parentheses, such as a point "(x,y)", and anything in square
            // brackets, such as an interval "[a,b)", keeps its brackets as a literal.
            bool inParens = (str[0] == '(' || str[0] == '[') && SkipGroup(str, 0) == str.Length;
            var inside = inParens ? str.Substring(1, str.Length - 2) : str;
            if (inParens && (str[0] == '[' || str[str.Length - 1] == ']' || !IsPlain(inside)))
            {
                return new Solver.Solver2.LiteralNodes.ParenthesesLiteral(MakeNode(inside), null, str[0] == '[', str[str.Length - 1] == ']');
            }

            // Lists and unions bind loosest, then =, inequalities and the other relations; each splits
            // at its last place so a chain "a<b<c" is one list.
            foreach (var tier in Relations)
            {
                string relation;
                int at = FindRelation(str, tier, out relation);
                if (at < 0) continue;
                var left = MakeNode(str.Substring(0, at));
                var right = MakeNode(str.Substring(at + relation.Length));
                return relation == "="
                    ? new Solver.Solver2.Operators.BinaryOperators.Equality(left, right)
                    : new Solver.Solver2.LiteralNodes.ExpressionListLiteral(left, relation, right);
            }

            // The plus-or-minus sign is a backslash: "x\3" is x±3 and "\3" is ±3.
            int pm = FindTopLevel(str, '\\');
            if (pm >= 0)
            {
                return pm == 0
                    ? new PlusMinus(RationalNumber.Zero, MakeNode(str.Substring(1)))
                    : new PlusMinus(MakeNode(str.Substring(0, pm)), MakeNode(str.Substring(pm + 1)), false);
            }

            // "d/dx f" with no bracket, as a step begins "d/dx f=...", is the derivative of all that follows.
            var derivative = Derivative.Match(str.TrimStart('+'));
            var rest = str.TrimStart('+').Substring(derivative.Length);
            if (derivative.Success && !rest.StartsWith("["))
            {
                return new Solver2._0.Operators.UnaryOperators.Differentiation(MakeNode(rest), new Variable(derivative.Groups[1].Value));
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
                // An interval may open with one kind of bracket and close with the other: "[0,1)".
                case '(':
                case '[': close = ')'; break;
                case '{': close = '}'; break;
                case '「': close = '」'; break;
                case '\u0002': close = '\u0003'; break;
                // A word between #s, as the unit in "100#g#".
                case '#': close = '#'; break;
                case '@': close = '&'; break;
                case '~': close = '~'; break;
                case '^': close = '^'; break;
                case '|': close = '|'; break;
                default:
                    // Tagged parts: MIXED...ENDMIXED, symbols and sets <Z>...<z>, integrals <A>...<a>,
                    // crossed-out <X>...<x> and colored <C><I>color<i>...<c> parts, functions <O>f,x<o>,
                    // overbars <U>over,x<u>, scientific notation <V>sci,a,n<v>, matrices MATRIX...ENDMATRIX, limits LIMIT...ENDLIMIT
                    // and piecewise functions <W>...<w>.
                    foreach (var tags in new[] { new[] { "MIXED", "ENDMIXED" }, new[] { "<Z>", "<z>" }, new[] { "<A>", "<a>" }, new[] { "<X>", "<x>" }, new[] { "<C>", "<c>" }, new[] { "<O>", "<o>" }, new[] { "<U>", "<u>" }, new[] { "<V>", "<v>" }, new[] { "MATRIX", "ENDMATRIX" }, new[] { "LIMIT", "ENDLIMIT" }, new[] { "<W>", "<w>" } })
                    {
                        if (string.CompareOrdinal(s, i, tags[0], 0, tags[0].Length) == 0)
                        {
                            // Tags nest, as the union in <Z>SET,y|y<=-1<Z>U<z>y>=1<z>.
                            int end, from = i + tags[0].Length;
                            while ((end = s.IndexOf(tags[1], from, StringComparison.Ordinal)) >= 0)
                            {
                                int open = s.IndexOf(tags[0], from, StringComparison.Ordinal);
                                if (open < 0 || open > end) break;
                                from = SkipGroup(s, open);
                            }

                            if (end < 0) throw new ParseException("Unclosed " + tags[0] + " in " + s);
                            return end + tags[1].Length;
                        }
                    }
                    return i + 1;
            }

            int j = i + 1;
            while (j < s.Length && s[j] != close && !(close == ')' && s[j] == ']'))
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
        /// The relations between the items of a list, loosest first; ExpressionListLiteral shows each.
        /// </summary>
        private static readonly string[][] Relations =
        {
            new[] { "<N>", ",", ":", "<Z>U<z>", "<Z>X<z>" },
            new[] { "<->", "<=", ">=", "=>", "->", "APPROX", "<Z>E<z>", "=", "<", ">", "$" },
        };

        /// <summary>
        /// "d/dx " or "d/dx" before a bracket: the derivative with respect to x.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex Derivative = new System.Text.RegularExpressions.Regex(@"\Gd/d([A-Za-z])( |(?=\[))");

        /// <summary>
        /// Index of the last relation of the tier outside any group, or -1. A tag such as &lt;E&gt;
        /// is no relation.
        /// </summary>
        private static int FindRelation(string s, string[] tier, out string relation)
        {
            int found = -1;
            relation = null;
            for (int i = 0; i < s.Length;)
            {
                bool tag = s[i] == '<' && i + 2 < s.Length && s[i + 2] == '>';
                var at = Relations.SelectMany(x => x).FirstOrDefault(r => string.CompareOrdinal(s, i, r, 0, r.Length) == 0 && !(tag && r == "<"));
                if (at != null)
                {
                    if (tier.Contains(at)) { found = i; relation = at; }
                    i += at.Length;
                    continue;
                }

                int next = SkipGroup(s, i);
                i = tag && next == i + 1 ? i + 3 : next;
            }

            return found;
        }

        /// <summary>
        /// True when the text has no relation and no ± outside its groups, so the grammar reads it.
        /// </summary>
        private static bool IsPlain(string s)
        {
            string relation;
            return Relations.All(tier => FindRelation(s, tier, out relation) < 0) && FindTopLevel(s, '\\') < 0;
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
            // A factor cut out of a product keeps the '*' before it, as "*-i" or the "(*x)" of "(+2x*x)/(*x)".
            foreach (var term in SplitTerms(s.Trim(' ').TrimStart('*')))
            {
                var body = term;
                bool negative = false;
                if (body.StartsWith("+") || body.StartsWith("-"))
                {
                    negative = body[0] == '-';
                    // A plus after the sign, as in "-+1y", adds nothing.
                    body = body.Substring(1).TrimStart('+');
                }

                var translated = Term(body, placeholders);
                if (negative) sb.Append("-");
                else if (sb.Length > 0) sb.Append("+");
                sb.Append(translated);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A term "a/b" is the fraction of everything before the slash over everything after it up to
        /// a "*", where the solver's terms split (PolyBase): a/b*c/d is (a/b)(c/d).
        /// </summary>
        private static string Term(string t, List<Node> placeholders)
        {
            // "d/dx [f]" is the derivative of f and "d/dx f" that of the rest of the term.
            for (int i = 0; i < t.Length; i = SkipGroup(t, i))
            {
                var derivative = Derivative.Match(t, i);
                if (!derivative.Success) continue;
                int start = i + derivative.Length;
                bool bracket = start < t.Length && t[start] == '[';
                int end = bracket ? SkipGroup(t, start) : t.Length;
                var arg = bracket ? t.Substring(start + 1, end - start - 2) : t.Substring(start);
                var node = new Solver2._0.Operators.UnaryOperators.Differentiation(MakeNode(arg), new Variable(derivative.Groups[1].Value));
                return Term(t.Substring(0, i) + ManualParser.Add(placeholders, node) + t.Substring(end), placeholders);
            }

            // a÷b is a division, not a fraction.
            int divide = FindTopLevel(t, '÷');
            if (divide >= 0)
            {
                return ManualParser.Add(placeholders, new Division(MakeNode(t.Substring(0, divide)), MakeNode(t.Substring(divide + 1))));
            }

            int slash = FindTopLevel(t, '/');
            if (slash < 0) return Factors(t, placeholders);
            int times = FindTopLevel(t.Substring(slash), '*');
            if (times >= 0) return Term(t.Substring(0, slash + times), placeholders) + "*" + Expr(t.Substring(slash + times + 1), placeholders);
            return "<F>" + Group(t.Substring(0, slash), placeholders) + "/" + Group(t.Substring(slash + 1), placeholders) + "<f>";
        }

        /// <summary>
        /// A fraction side wrapped whole in parentheses loses them: they only group the side.
        /// </summary>
        private static string Group(string s, List<Node> placeholders)
        {
            s = s.Trim(' ');
            if (s.StartsWith("+")) s = s.Substring(1);
            if (s.StartsWith("(") && SkipGroup(s, 0) == s.Length && s.EndsWith(")"))
                s = s.Substring(1, s.Length - 2);
            return IsPlain(s) ? Expr(s, placeholders) : ManualParser.Add(placeholders, MakeNode(s));
        }

        private static string Factors(string t, List<Node> placeholders)
        {
            var sb = new StringBuilder();
            string name;
            int i = 0;
            while (i < t.Length)
            {
                char c = t[i];
                int end = SkipGroup(t, i);
                string inner = end - i >= 2 ? t.Substring(i + 1, end - i - 2) : "";
                // A prime, percent, factorial or degree sign applies to the factor (a whole number) before it.
                int factorEnd = end;
                while (char.IsDigit(c) && factorEnd < t.Length && (char.IsDigit(t[factorEnd]) || t[factorEnd] == '.')) factorEnd++;
                if (factorEnd < t.Length && "'%!°".IndexOf(t[factorEnd]) >= 0)
                {
                    bool paren = c == '(' && t[end - 1] == ')';
                    var node = MakeNode(paren ? inner : t.Substring(i, factorEnd - i));
                    for (; factorEnd < t.Length && "'%!°".IndexOf(t[factorEnd]) >= 0; factorEnd++)
                    {
                        node = t[factorEnd] == '°' ? (node is RationalNumber ? new Degree(((RationalNumber)node).Value) : (Node)new Solver.Solver2.Operators.BinaryOperators.Concatenation(node, Solver.Solver2.LiteralNodes.OperatorLiteral.Degrees))
                            : t[factorEnd] == '\'' ? new Solver.Solver2.LiteralNodes.PrimeLiteral(node, 1)
                            : t[factorEnd] == '%' ? new Solver.Solver2.Operators.UnaryOperators.Percent(node, paren)
                            : (Node)new Solver.Solver2.Operators.UnaryOperators.Factorial(node, paren);
                    }

                    sb.Append(ManualParser.Add(placeholders, node));
                    i = factorEnd;
                    continue;
                }

                switch (c)
                {
                    case '(':
                    case '[':
                        if (end < t.Length && t[end] == '「')
                        {
                            // A group with a subscript, as the (OH)「2」 of Ca(OH)「2」.
                            int subEnd = SkipGroup(t, end);
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.ParenthesesLiteral(MakeNode(inner), MakeNode(t.Substring(end + 1, subEnd - end - 2)), c == '[', t[end - 1] == ']')));
                            end = subEnd;
                            break;
                        }

                        sb.Append(c == '(' && t[end - 1] == ')' && IsPlain(inner) ? "(" + Expr(inner, placeholders) + ")" : ManualParser.Add(placeholders, MakeNode(t.Substring(i, end - i))));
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
                        // "@sin()&(x)", a function whose argument was read apart from it, takes the group after it.
                        if (inner.EndsWith("()") && end < t.Length && t[end] == '(')
                        {
                            int argEnd = SkipGroup(t, end);
                            inner = inner.Substring(0, inner.Length - 1) + t.Substring(end + 1, argEnd - end - 1);
                            end = argEnd;
                        }

                        sb.Append(Function(inner, placeholders));
                        break;
                    case '`':
                        sb.Append("pi");
                        break;
                    case '#':
                        sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.WordLiteral(inner)));
                        break;
                    default:
                        if (c == 'M' && end > i + 1 && t[i + 1] == 'I')
                        {
                            // MIXEDw,n/dENDMIXED
                            var parts = t.Substring(i + 5, end - i - 13).Split(',', '/');
                            sb.Append(ManualParser.Add(placeholders, new MixedNumber(uint.Parse(parts[0]), uint.Parse(parts[1]), uint.Parse(parts[2]))));
                        }
                        else if (c == '<' && t[i + 1] == 'A')
                        {
                            // <A>integral,[lower,upper,]integrand,variable<a> or <A>sum,from,to,term<a> (SeriesOper writes "+sum")
                            var parts = SplitList(t.Substring(i + 3, end - i - 6)).Select(x => x.Trim()).ToList();
                            if (parts[0].TrimStart('+') == "sum")
                            {
                                sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.SumLiteral(MakeNode(parts[3]), MakeNode(parts[1]), MakeNode(parts[2]))));
                                i = end;
                                continue;
                            }

                            var integrand = MakeNode(parts[parts.Count - 2]);
                            var variable = (Variable)MakeNode(parts[parts.Count - 1]);
                            sb.Append(ManualParser.Add(placeholders, parts.Count == 5
                                ? new Solver2._0.Operators.UnaryOperators.Integration(integrand, variable, true, MakeNode(parts[1]), MakeNode(parts[2]))
                                : new Solver2._0.Operators.UnaryOperators.Integration(integrand, variable)));
                        }
                        else if (string.CompareOrdinal(t, i, "<Z>SET,", 0, 7) == 0)
                        {
                            // <Z>SET,a,b<z> is the set {a,b}; <Z>SET,x|...<z> is built from x.
                            var items = t.Substring(i + 7, end - i - 10);
                            var builder = System.Text.RegularExpressions.Regex.Match(items, @"^\+?([A-Za-z])\|");
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.SetLiteral(builder.Success
                                ? new Solver.Solver2.LiteralNodes.ExpressionListLiteral(new Variable(builder.Groups[1].Value), "|", MakeNode(items.Substring(builder.Length)))
                                : MakeNode(items))));
                        }
                        else if (string.CompareOrdinal(t, i, "<Z>ISET,", 0, 8) == 0)
                        {
                            // <Z>ISET,a,b<z> is the span <{a,b}> of the vectors a and b.
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.ISetLiteral(MakeNode(t.Substring(i + 8, end - i - 11)))));
                        }
                        else if (string.CompareOrdinal(t, i, "<Z>table,", 0, 9) == 0)
                        {
                            // <Z>table,a,b:c,d<z>: "," between the cells of a column, ":" between columns.
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.TableLiteral(MakeNode(t.Substring(i + 9, end - i - 12)))));
                        }
                        else if (string.CompareOrdinal(t, i, "<Z>tally,", 0, 9) == 0)
                        {
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.TallyLiteral(int.Parse(t.Substring(i + 9, end - i - 12)))));
                        }
                        else if (string.CompareOrdinal(t, i, "<Z>BOLD,", 0, 8) == 0)
                        {
                            var node = MakeNode(t.Substring(i + 8, end - i - 11));
                            node.AddAttribute(new Solver.Solver2.Attributes.Bold());
                            sb.Append(ManualParser.Add(placeholders, node));
                        }
                        else if (string.CompareOrdinal(t, i, "MATRIX", 0, 6) == 0)
                        {
                            // MATRIXa,b:c,dENDMATRIX: "," between columns, ":" between rows; MATRIXD, a determinant.
                            bool det = string.CompareOrdinal(t, i, "MATRIXD,", 0, 8) == 0;
                            // The <n> of a double matrix (n columns left of its bar) is not shown.
                            var cells = System.Text.RegularExpressions.Regex.Replace(t.Substring(i + (det ? 8 : 6), end - i - (det ? 17 : 15)), @"^<\d+>", "");
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.MatrixLiteral(MakeNode(cells), det)));
                        }
                        else if (string.CompareOrdinal(t, i, "LIMIT", 0, 5) == 0)
                        {
                            // LIMITx:a,fENDLIMIT is the limit of f as x approaches a (LimitStr); "^+^" or "^{+}^"
                            // after a takes it from the right, "^-^" or "^{-}^" from the left. The editor's lim
                            // leaves f empty, which FixLimitParen writes "()" before a '*'; LimitStr moves the
                            // factors that followed in after it ("+()*2x"), so the empty group and its '*' go.
                            var body = t.Substring(i + 5, end - i - 13);
                            int colon = body.IndexOf(':'), comma = FindTopLevel(body, ',');
                            var approach = body.Substring(colon + 1, comma - colon - 1);
                            var side = System.Text.RegularExpressions.Regex.Match(approach, @"\^\{?([+-])\}?\^$");
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.Operators.UnaryOperators.Limit(
                                MakeNode(body.Substring(comma + 1).Replace("()*", "")), new Variable(body.Substring(0, colon).Trim().TrimStart('+')),
                                MakeNode(approach.Substring(0, approach.Length - side.Length)),
                                !side.Success ? Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness.TwoSided
                                : side.Groups[1].Value == "+" ? Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness.RightSided
                                : Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness.LeftSided)));
                        }
                        else if (string.CompareOrdinal(t, i, "<W>", 0, 3) == 0)
                        {
                            // <W>value,condition:value,condition<w>: "," between value and condition, ":" between pieces.
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.PiecewiseLiteral(MakeNode(t.Substring(i + 3, end - i - 6)))));
                        }
                        else if (string.CompareOrdinal(t, i, "<U>over,", 0, 8) == 0)
                        {
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.OverBarLiteral(MakeNode(t.Substring(i + 8, end - i - 11)))));
                        }
                        else if (string.CompareOrdinal(t, i, "<V>sci,", 0, 7) == 0)
                        {
                            // <V>sci,a,n<v> is a*10^n.
                            var parts = t.Substring(i + 7, end - i - 10).Split(',');
                            sb.Append(ManualParser.Add(placeholders, MakeNode("+" + parts[0] + "*10^" + parts[1] + "^")));
                        }
                        else if (char.IsLetter(c) && i + 1 < t.Length && t[i + 1] == '\u0304')
                        {
                            // x̄, a letter with a combining overbar.
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.LiteralNodes.OverBarLiteral(new Variable(c.ToString()))));
                            end = i + 2;
                        }
                        else if (c == '<' && t[i + 1] == 'O')
                        {
                            // <O>f,x<o> is f(x); <O>fogmode,fog<o> is the composite f∘g.
                            var parts = t.Substring(i + 3, end - i - 6).Split(new[] { ',' }, 2);
                            var functions = parts[1].Split('o');
                            sb.Append(ManualParser.Add(placeholders, parts[0] == "fogmode"
                                ? new Solver.Solver2.LiteralNodes.CompositeFunctionLiteral(functions[0], functions[1])
                                : (Node)new Solver.Solver2.LiteralNodes.FunctionLiteral(new Variable(parts[0].TrimStart('+')), MakeNode(parts[1]))));
                        }
                        else if (c == '<' && t[i + 1] == 'Z' && t.IndexOf(',', i, end - i) < 0)
                        {
                            // A symbol such as <Z>TRI<z> (Δ) stays a name in its tags.
                            sb.Append(ManualParser.Add(placeholders, new Variable(t.Substring(i, end - i))));
                        }
                        else if (string.CompareOrdinal(t, i, "INFINITY", 0, 8) == 0)
                        {
                            sb.Append(ManualParser.Add(placeholders, new Solver.Solver2.Factors.Infinity(true)));
                            end = i + 8;
                        }
                        else if (char.IsLetter(c) && i + 1 < t.Length && t[i + 1] == '「')
                        {
                            // A subscripted variable: x「1」.
                            int subEnd = SkipGroup(t, i + 1);
                            var subscript = MakeNode(t.Substring(i + 2, subEnd - i - 3));
                            sb.Append(ManualParser.Add(placeholders, new Variable(c.ToString(), subscript)));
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
                            sb.Append(ManualParser.Add(placeholders, node));
                        }
                        else if ((name = ManualParser.FunctionNames.Where(f => string.CompareOrdinal(t, i, f, 0, f.Length) == 0).OrderByDescending(f => f.Length).FirstOrDefault()) != null
                                 && (i + name.Length == t.Length || t[i + name.Length] == '^'))
                        {
                            // A function name written without @ and &: alone, a word, as the unit in "60sec" or
                            // the subscript in m「sec」; before a power, the function raised to it, as in
                            // "tan^-1^(y/x)" or "sin^2^x".
                            bool word = i + name.Length == t.Length;
                            int arg = word ? t.Length : SkipGroup(t, i + name.Length);
                            bool group = arg < t.Length && t[arg] == '(';
                            end = group ? SkipGroup(t, arg) : t.Length;
                            sb.Append(word ? ManualParser.Add(placeholders, new Variable(name))
                                : Function(group ? t.Substring(i, end - i) : t.Substring(i, arg - i) + "(" + t.Substring(arg) + ")", placeholders));
                        }
                        else if (StandIns.IndexOf(c) >= 0)
                        {
                            sb.Append(ManualParser.Add(placeholders, new Variable(c.ToString())));
                        }
                        else if (c != '+' || i == 0 || t[i - 1] != '*')
                        {
                            // A plus after a times sign, as in "10*+0.5", adds nothing.
                            sb.Append(c);
                        }

                        break;
                }

                i = end;
            }

            return sb.ToString();
        }

        /// <summary>
        /// ";n;(radicand)" from "~;n;(radicand)~" or "radicand" from "~radicand~"; the index 2 is not shown.
        /// </summary>
        private static string Radical(string inner, List<Node> placeholders)
        {
            int second = inner.StartsWith(";") ? inner.IndexOf(';', 1) : -1;
            if (inner.StartsWith(";") && second < 0)
            {
                throw new ParseException("Bad radical ~" + inner + "~");
            }

            // "~radicand~" with no index is a square root.
            var index = second < 0 ? "2" : inner.Substring(1, second - 1).Trim().TrimStart('+');
            var radicand = Group(inner.Substring(second + 1), placeholders);
            if (index == "2")
            {
                return "<R>{" + radicand + "}<r>";
            }

            return "<R><I>{" + Expr(index, placeholders) + "}<i>{" + radicand + "}<r>";
        }

        /// <summary>
        /// "sin(x)", "sin^2^(x)" or "log\u0002b\u0003(x)" or "log「b」(x)" from between "@" and "&".
        /// </summary>
        private static string Function(string inner, List<Node> placeholders)
        {
            int i = 0;
            while (i < inner.Length && char.IsLetter(inner[i])) i++;
            var name = inner.Substring(0, i);
            // The Solver writes inverse trig by its short names, as InverseTrig does: "@aco(x)&" is arccos(x).
            string longName;
            if (InverseTrigNames.TryGetValue(name, out longName)) name = longName;
            string logBase = null, power = null;
            while (i < inner.Length && inner[i] != '(')
            {
                int end = SkipGroup(inner, i);
                if (inner[i] == '\u0002' || inner[i] == '「') logBase = inner.Substring(i + 1, end - i - 2);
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

        private static readonly Dictionary<string, string> InverseTrigNames = new Dictionary<string, string>
        {
            { "asi", "arcsin" }, { "aco", "arccos" }, { "ata", "arctan" }, { "ase", "arcsec" }, { "acs", "arccsc" }, { "act", "arccot" }
        };

        /// <summary>
        /// The letters Solver.StepReplacer puts in place of trig and other parts (control codes 8 to
        /// 13 and the letters it prints them as) are variables. That is why only spaces are trimmed.
        /// </summary>
        private const string StandIns = "\b\t\n\v\f\rΓßδετ";
    }
}
