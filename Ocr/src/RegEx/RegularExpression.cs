/*
 * Compiles a small regular-expression language over tokens into this object's own DFA tables. The
 * pattern text is parsed into a RegularExpressionNode tree, and the tree writes transitions into
 * an NfaMachine between its start and final states. The NFA then fills the DFA through
 * MakeDfaMachine. Tokens are whole strings such as "a" or "startFrac" rather than characters, and
 * quoted text, reserved words and bracket sets name them. The reserved-word and union tables are
 * static and shared, and ToString renders pattern text back from the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class RegularExpression : DfaMachine
    {
        private readonly RegularExpressionNode _ast;

        /// <summary>
        /// Make strips every space first, so spaces in a pattern never match anything.
        /// </summary>
        public RegularExpression(string regEx, bool optionalWhitespace = true)
            : this(Make(regEx), optionalWhitespace)
        {
        }

        public RegularExpression(RegularExpressionNode regEx, bool optionalWhitespace = true)
        {
            _ast = regEx;
            var nfa = new NfaMachine(optionalWhitespace);
            // These are the NFA's first two claimed states, 0 and 1.
            var start = ((NfaState) nfa.GetStartState()).First();
            var end = nfa.GetFinalState().First();
            regEx.MakeTable(start, end, nfa);
            // The DfaMachine base constructor has already claimed the DFA start state, which
            // MakeDfaMachine maps the NFA start set onto.
            nfa.MakeDfaMachine(this);
        }

        private static RegularExpressionNode Make(string str)
        {
            // Spaces are removed everywhere, even inside quotes, so "\"start Frac\"" names the
            // token startFrac.
            str = str.Replace(" ", "");
            int pos = 0;
            return Make(str, ref pos);
        }

        /// <summary>
        /// Parses a sequence until the end of the text or a closing brace and leaves pos after what
        /// it consumed. Items go on a stack. "|" pops the last item and unions it with the next
        /// single item, while ? and * wrap the last item. For example, "ab|c" becomes a followed by
        /// (b|c), and "a|b*" becomes (a|b)*.
        /// </summary>
        private static RegularExpressionNode Make(string str, ref int pos)
        {
            var stack = new Stack<RegularExpressionNode>();
            var result = GetNextReg(str, ref pos);
            if (result != null)
            {
                stack.Push(result);
            }

            // GetNextReg returns null only when pos is past the end, so an empty pattern skips the
            // loop.
            var done = result == null || !(pos < str.Length);
            while (!done)
            {
                switch (str[pos])
                {
                    case '|':
                        ++pos;
                        var nextReg = GetNextReg(str, ref pos);
                        if (nextReg == null)
                        {
                            // A trailing "|" has nothing to union with and is rejected.
                            throw new Exception("Parse error in " + str + " at " + pos + ".");
                        }
                        var unionLeft = stack.Pop();
                        stack.Push(new UnionRegularExpression(new[] {unionLeft, nextReg}));
                        break;
                    // Closes the group that GetNextReg opened at "{", leaving pos just after the
                    // brace for the caller.
                    case '}':
                        ++pos;
                        done = true;
                        break;
                    case '?':
                        ++pos;
                        var optionalItem = stack.Pop();
                        stack.Push(new OptionalRegularExpression(optionalItem));
                        break;
                    case '*':
                        ++pos;
                        var repeatedItem = stack.Pop();
                        stack.Push(new KleenStarRegularExpression(repeatedItem));
                        break;
                    default:
                        // Any other character starts a new item that is concatenated after the
                        // previous ones.
                        nextReg = GetNextReg(str, ref pos);
                        if (nextReg != null)
                            stack.Push(nextReg);
                        else
                            done = true;
                        break;
                }

                done = done || !(pos < str.Length);
            }

            if (stack.Count == 1)
            {
                // A lone item is returned as it is, without a one-element concatenation.
                return stack.First();
            }
            // A stack enumerates from the top, so Reverse restores input order.
            return new ConcatenationRegularExpression(stack.Reverse());
        }

        /// <summary>
        /// Characters that ConstantRegularExpression.ToString prefixes with a backslash when they
        /// form a one-character token.
        /// </summary>
        public static SortedSet<char> ReservedChars = new SortedSet<char>()
                                                      {
                                                          '\\',
                                                          '"',
                                                          '{', '}',
                                                          '[', ']',
                                                          '*', '?', '.'
                                                      };

        /// <summary>
        /// Named token classes. The last constructor argument is the name ToString shows for the
        /// class. The "eps" entry is the empty-move token itself.
        /// </summary>
        public static Dictionary<string, RegularExpressionNode> Unions =
            new Dictionary<string, RegularExpressionNode>()
            {
                {"eps", new ConstantRegularExpression("eps")},
                {
                    "digit",
                    new UnionRegularExpression(new[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9"}, "digit")
                },
                {
                    "alpha",
                    new UnionRegularExpression(
                        new[]
                        {
                            "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r",
                            "s", "t", "u", "v", "w", "x", "y", "z", "A", "B", "R"
                        }, "alpha")
                },
                {
                    "symbol",
                    new UnionRegularExpression(new[]
                                               {
                                                   "π", "∫", "θ"
                                               }, "symbol")
                },
                {
                    "equality",
                    new UnionRegularExpression(new[]
                                               {
                                                   "="
                                               }, "equality")
                },
                {
                    "inequality",
                    new UnionRegularExpression(new[]
                                               {
                                                   "=", "<", ">", "<=", ">="
                                               }, "inequality")
                },
                {
                    "operator",
                    new UnionRegularExpression(new[]
                                               {
                                                   "+", "-", "times", "/"
                                               }, "operator")
                },
                {
                    "container",
                    new UnionRegularExpression(new[]
                                               {
                                                   "(", ")", "|", "[", "]", "{", "}"
                                               }, "container")
                },
                {
                    "punct",
                    new UnionRegularExpression(new[]
                                               {
                                                   ".", ",",
                                                   ";", ":"
                                               }, "punct")
                },
                {
                    "startMarker",
                    new UnionRegularExpression(new[]
                                               {
                                                   "startExp",
                                                   "startFrac",
                                                   "startRad",
                                                   "startLowerLimit", 
                                                   "startSystem",
                                                   "startMatrix"
                                               }, "startMarker")
                },
                {
                    "delimMarker",
                    new UnionRegularExpression(new[]
                                               {
                                                   "delimFrac",
                                                   "delimRad",
                                                   "delimLimit",
                                                    "delimElement",
                                                    "delimRow"
                                               }, "delimMarker")
                },
                {
                    "endMarker",
                    new UnionRegularExpression(new[]
                                               {
                                                   "endExp",
                                                   "endFrac",
                                                   "endRad",
                                                   "endLimit",
                                                   "endSystem",
                                                   "endMatrix"
                                               }, "endMarker")
                },
            };

        /// <summary>
        /// Start and end markers used by box. startExp and endExp are not in it, nor in any other
        /// part of box.
        /// </summary>
        private static readonly RegularExpressionNode NotExpMarkers = new UnionRegularExpression(new[]
                                                                                                  {
                                                                                                      "startFrac",
                                                                                                      "startRad",
                                                                                                      "startLowerLimit",
                                                                                                      "startSystem",
                                                                                                      "startMatrix",
                                                                                                      "startExpression",
                                                                                                      "endFrac",
                                                                                                      "endRad",
                                                                                                      "endLimit",
                                                                                                      "endSystem",
                                                                                                      "endMatrix"
                                                                                                  });

        /// <summary>
        /// Static fields are initialized in textual order, so Unions and NotExpMarkers must stay
        /// declared above this array.
        /// </summary>
        private static readonly RegularExpressionNode[] BoxNodes = { Unions["digit"], Unions["alpha"],
                                     Unions["symbol"], Unions["operator"],
                                     Unions["equality"], Unions["container"],
                                     Unions["punct"], Unions["delimMarker"],
                                     NotExpMarkers
                                     };

        /// <summary>
        /// Words the parser reads as classes instead of letters, matched case-insensitively. For
        /// example, "boxes" parses as box followed by e and s. No word is a prefix of another, so
        /// the order of the checks does not change the result. Box builds a new union on each use,
        /// while the others return the shared node from Unions.
        /// </summary>
        public static SortedDictionary<string, Func<RegularExpressionNode>> ReservedWords =
            new SortedDictionary<string, Func<RegularExpressionNode>>()
        {
            {"eps", () => Unions["eps"]},
            {"digit", () => Unions["digit"]},
            {"alpha", () => Unions["alpha"]},
            {"symbol", () => Unions["symbol"]},
            {"equality", () => Unions["equality"]},
            {"operator", () => Unions["operator"]},
            {"container", () => Unions["container"]},
            {"punct", () => Unions["punct"]},
            {"startMarker", () => Unions["startMarker"]},
            {"delimMarker", () => Unions["delimMarker"]},
            {"endMarker", () => Unions["endMarker"]},
            {"box", () => new UnionRegularExpression(BoxNodes)}
        };

        /// <summary>
        /// Reads exactly one item at pos and advances pos past it. It returns null only at the end
        /// of the text.
        /// </summary>
        private static RegularExpressionNode GetNextReg(string str, ref int pos)
        {
            if (pos >= str.Length)
            {
                return null;
            }
            switch (str[pos])
            {
                case '\\':
                    // A backslash takes the next character literally as a one-character token. \s
                    // and \S instead stay as the two-character whitespace-class tokens that
                    // NfaMachine treats specially.
                    pos += 2;
                    var c = str[pos - 1];
                    if (c == 's' || c == 'S')
                    {
                        return new ConstantRegularExpression("\\" + c);
                    }
                    return new ConstantRegularExpression(c.ToString());
                case '{':
                    ++pos;
                    // The nested call stops after the matching "}", so a braced group becomes one
                    // item.
                    return Make(str, ref pos);
                // Each character up to "]" becomes its own one-character token in a union. The
                // bracket text itself is kept as the name, so "[ab]" unions "a" and "b" and prints
                // as "[ab]".
                case '[':
                    var start = pos;
                    ++pos;
                    var constants = new SortedSet<string>();
                    while (str[pos] != ']')
                    {
                        constants.Add(str[pos].ToString());
                        ++pos;
                    }
                    ++pos;
                    return new UnionRegularExpression(constants.ToArray(), str.Substring(start, pos - start));
                // Quoted text becomes one multi-character token, so "\"startFrac\"" matches the
                // single token startFrac.
                case '"':
                    //get all the chars up to the next quote
                    ++pos;
                    var nextQuote = str.IndexOf("\"", pos, StringComparison.Ordinal);
                    if (nextQuote < 0)
                    {
                        throw new Exception("Unmatched \" in " + str + " at " + pos + ".");
                    }
                    var subStart = pos;
                    var subLength = nextQuote - pos;
                    pos = nextQuote + 1;
                    return new ConstantRegularExpression(str.Substring(subStart, subLength));

                // A dot is one item that accepts any single token.
                case '.':
                    ++pos;
                    return new UniversalRegularExpression();
                default:
                    foreach (var kvp in ReservedWords)
                    {
                        var word = kvp.Key;
                        // The bound check ensures Substring stays inside the text before the word
                        // is compared.
                        if (pos + word.Length - 1 < str.Length && str.Substring(pos, word.Length).Equals(word, StringComparison.OrdinalIgnoreCase))
                        {
                            pos += word.Length;
                            return kvp.Value();
                        }
                    }
                    // Any other character is a one-character token. This covers "|", "?" and "*"
                    // when they begin an item, so the pattern "?" matches the literal token "?".
                    pos += 1;
                    var ch = str[pos - 1];
                    return new ConstantRegularExpression(ch.ToString());
            }

        }

        public static RegularExpression RegExFromNf(string nf)
        {
            // The text is split on single spaces, and the pieces go to
            // ConcatenationRegularExpression.ConcatenateEnum.
            return new RegularExpression(ConcatenationRegularExpression.ConcatenateEnum(nf.Split(' ')));
        }

        /// <summary>
        /// Builds pattern text in which every token is quoted. startExpression is followed by .*
        /// and endExpression is preceded by .*, so any tokens may follow the start marker and
        /// precede the end marker. For example, "startExpression x endExpression" yields
        /// "\"startExpression\" .*\"x\".* \"endExpression\"", and Make then strips its spaces.
        /// </summary>
        public static RegularExpression RegExFromNfSubstring(string nf)
        {
            var regEx = "";
            foreach (var value in nf.Split(' '))
            {
                if (value == "startExpression")
                {
                    regEx += "\"startExpression\" .*";
                }
                else if (value == "endExpression")
                {
                    regEx += ".* \"endExpression\"";
                }
                else
                {
                    regEx += "\"" + value + "\"";
                }
            }
            return new RegularExpression(regEx);
        }

        /// <summary>
        /// Renders the stored parse tree back as pattern text.
        /// </summary>
        public override string ToString()
        {
            if (_ast == null)
            {
                return "";
            }
            return _ast.ToString();
        }

        /// <summary>
        /// One shared instance built during type initialization. "." parses to a
        /// UniversalRegularExpression and "*" wraps it in a KleenStarRegularExpression.
        /// </summary>
        public static RegularExpression AcceptEverything = new RegularExpression(".*");

    }

    public abstract class RegularExpressionNode
    {
        /// <summary>
        /// Writes this node's transitions into nfa so that matching the node leads from startState
        /// to finalState.
        /// </summary>
        public abstract void MakeTable(int startState,int finalState, NfaMachine nfa);

        /// <summary>
        /// Renders the node so that it parses back as a single item when embedded in a larger
        /// pattern. Multi-character text is wrapped in braces unless it is a reserved word, a
        /// two-character escape or a bracket set. For example, "digit", "\*" and "[ab]" stay as
        /// they are.
        /// </summary>
        protected internal string GroupString()
        {
            var str = ToString();
            if (str.Length > 1 && !RegularExpression.ReservedWords.ContainsKey(str))
            {
                if (str.Length != 2 || str[0] != '\\')
                {
                    if (!str.StartsWith("[") || !str.EndsWith("]"))
                    {
                        return "{" + str + "}";
                    }
                }
            }
            return str;
        }
    }

    /// <summary>
    /// Matches exactly one token equal to its string. The string "eps" produces an empty move
    /// instead.
    /// </summary>
    class ConstantRegularExpression : RegularExpressionNode
    {
        private readonly string _constStr;

        internal ConstantRegularExpression(string constStr)
        {
            _constStr = constStr;
        }

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            nfa.Add(startState, _constStr, finalState);
        }

        /// <summary>
        /// Multi-character tokens that are not reserved words are quoted, and one-character
        /// reserved characters are escaped. For example, startFrac prints as "\"startFrac\"", *
        /// prints as "\*", and eps prints as eps.
        /// </summary>
        public override string ToString()
        {
            if (_constStr.Length > 1
                && !RegularExpression.ReservedWords.ContainsKey(_constStr))
            {
                return "\"" + _constStr + "\"";
            }
            if (RegularExpression.ReservedChars.Contains(_constStr[0]))
            {
                return "\\" + _constStr;
            }
            return _constStr;
        }
    }
}
