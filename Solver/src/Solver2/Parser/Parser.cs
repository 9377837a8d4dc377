using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Irony.Ast;
using Irony.Parsing;
using Solver2;
using Solver2.Factors;
using Solver2.Operators;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver.Solver2.Explanations;

namespace Solver2.Parser
{
    /// <summary>
    /// A manual parser that uses Irony to parse mathematical expressions
    /// </summary>
    internal class ManualParser : Grammar
    {
        /// <summary>
        /// Initializes a new instance of the ManualParser class.
        /// </summary>
        public ManualParser()
        {

            IdentifierTerminalFactory it = new IdentifierTerminalFactory();
            // The letter e is left out here because it is the constant e; i is listed as a
            // constant too.
            // Capitals are variables too (pattern variables such as F, N and P, and point names),
            // and "§0", "§1", ... stand for nodes that SolverParser and InputParser build outside
            // this grammar.
            IdentTerminal variableT = it.GetIdentifierTerminal("variableT", new[] {"a", "b", "c", "d", "f", "g", "h", "j", "k",
                "l",
                "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "?", "θ", "α", "β", "λ", "μ", "σ"}
                .Concat(Enumerable.Range('A', 26).Select(c => ((char)c).ToString()))
                .Concat(Enumerable.Range(0, Placeholders).Select(n => Placeholder + n)).ToArray());
            IdentTerminal functionNameT = it.GetIdentifierTerminal("functionNameT", FunctionNames);
            IdentTerminal constantT = it.GetIdentifierTerminal("constantT", "pi", "e", "i");
            NumberLiteral numberT = new NumberLiteral("numberT");
            // Integer literals are read as doubles so that whole numbers and decimals share one
            // type.
            numberT.DefaultIntTypes = new TypeCode[] {TypeCode.Double};
            // Letters may follow a number directly, so "2x" lexes as the number 2 then the
            // variable x.
            numberT.Options = NumberOptions.AllowLetterAfter;

            NonTerminal addition = new NonTerminal("addition");
            NonTerminal multiplication = new NonTerminal("multiplication");
            NonTerminal fraction = new NonTerminal("fraction");
            NonTerminal negMultiplication = new NonTerminal("negMultiplication");
            NonTerminal exponentiation = new NonTerminal("exponentiation");
            NonTerminal negation = new NonTerminal("negation");
            NonTerminal factor = new NonTerminal("factor");
            NonTerminal root = new NonTerminal("root");
            NonTerminal function = new NonTerminal("function");
            NonTerminal functionArg = new NonTerminal("functionArg");
            NonTerminal paren = new NonTerminal("paren");

            // Subtraction is written as an addition followed by a negMultiplication, so "a-b"
            // parses as a + (-b); there is no binary minus rule.
            addition.Rule = multiplication | addition + "+" + multiplication | addition + negMultiplication;
            negMultiplication.Rule = ToTerm("-") + negation | negMultiplication + "*" + negation |
                                     negMultiplication + exponentiation;
            // A product can be continued by juxtaposing an exponentiation, which lets "2x" mean 2
            // times x without a "*".
            multiplication.Rule = negation | multiplication + "*" + negation | multiplication + exponentiation;
            negation.Rule = exponentiation | ToTerm("-") + negation;
            // Exponents, fractions and roots use bracketing markers such as "<E>" and "<e>"
            // instead of infix operators, so their extent is never ambiguous.
            exponentiation.Rule = factor | factor + "<E>" + addition + "<e>";
            factor.Rule = numberT | variableT | constantT | function | paren | fraction | root;
            // The plain form takes a square root; the "<R><I>" form carries an index before the
            // radicand, as in "<R><I>3<i>x<r>" for a cube root.
            root.Rule = "<R>" + multiplication + "<r>" | "<R><I>" + multiplication + "<i>" + multiplication + "<r>";
            fraction.Rule = "<F>" + addition + "/" + addition + "<f>";
            // The "「" and "」" markers hold an explicit base for the function, used by log.
            function.Rule = functionNameT + functionArg | functionNameT + "「" + multiplication + "」" + functionArg;
            functionArg.Rule = "(" + addition + ")" | multiplication;
            paren.Rule = "(" + addition + ")" | "{" + addition + "}";

            Root = addition;
        }


        /// <summary>
        /// The names functionNameT reads; SolverParser also reads them written bare.
        /// </summary>
        internal static readonly string[] FunctionNames = { "ln", "log", "sin", "cos", "tan", "sec", "csc", "cot", "sqr",
            "sqrt", "abs", "arcsin", "arccos", "arctan", "arcsec", "arccsc", "arccot" };

        /// <summary>
        /// The prefix and count of the placeholder variable names.
        /// </summary>
        internal const string Placeholder = "§";
        internal const int Placeholders = 64;

        /// <summary>
        /// Keeps node aside and returns the placeholder name that stands for it in the text.
        /// </summary>
        internal static string Add(List<Node> placeholders, Node node)
        {
            placeholders.Add(node);
            return " " + Placeholder + (placeholders.Count - 1) + " ";
        }

        public static Node MakeNode(string str)
        {
            // Irony leaves Root null when the text cannot be parsed; the first parser message then
            // becomes the exception text.
            ParseTree pt = new Irony.Parsing.Parser(LangDat).Parse(str);
            if (pt.Root == null)
            {
                throw new ParseException(pt.ParserMessages.First().Message);
            }
            bool b;
            return MakeAddition(pt.Root, out b);
        }

        /// <summary>
        /// Parses str, then puts each placeholder's node in place of its variable "§n".
        /// </summary>
        internal static Node MakeNode(string str, List<Node> placeholders)
        {
            if (placeholders.Count > Placeholders)
            {
                throw new ParseException("Too many nested parts in " + str);
            }

            Node node = MakeNode(str);
            foreach (var v in node.Enumerate<Variable>().Where(x => x.Name.StartsWith(Placeholder)).ToList())
            {
                var replacement = placeholders[int.Parse(v.Name.Substring(Placeholder.Length))];
                node = ReferenceEquals(node, v) ? replacement : node.Apply<Variable>(v, x => replacement);
            }

            // A freshly parsed node has no step history.
            return node.SkipIntermediateSteps(null);
        }

        /// <summary>
        /// Makes an object with type Addition from the given parse tree node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Addition</param>
        /// <param name="paren">Set to true if the subtree is parenthesized</param>
        /// <returns>The final Addition made from the parse tree</returns>
        public static Node MakeAddition(ParseTreeNode ptn, out bool paren)
        {
            // One child means this level only passes through to a tighter-binding rule, so no
            // Addition node is made.
            if (ptn.ChildNodes.Count == 1)
            {
                return MakeMultiplication(ptn.ChildNodes[0], out paren);
            }
            paren = false;
            bool isLeftHasParen, isRightHasParen;
            Node left = MakeAddition(ptn.ChildNodes[0], out isLeftHasParen);
            if (ptn.ChildNodes.Count == 3)
            {
                Node right = MakeMultiplication(ptn.ChildNodes[2], out isRightHasParen);
                return new Addition(left, right, false, isLeftHasParen, isRightHasParen);
            }
            if (ptn.ChildNodes.Count == 2)
            {
                Node right = MakeMultiplication(ptn.ChildNodes[1], out isRightHasParen, true);
                // A two-child addition means "a -b" with no plus sign, so the right side is built
                // as a negated multiplication and the Addition is marked as a subtraction.
                return new Addition(left, right, true, isLeftHasParen, isRightHasParen);
            }
            // Unreachable for trees produced by this grammar, since addition nodes only have one,
            // two or three children.
            return null;
        }

        /// <summary>
        /// Makes an object with type Multiplication from the given parse tree node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Multiplication</param>
        /// <param name="paren">Set to true if the subtree is parenthesized</param>
        /// <param name="neg">Set to true if subtree is negative -- used for mulitplication -> negMult -> exp</param>
        /// <returns>The final Multiplication made from the parse tree</returns>
        public static Node MakeMultiplication(ParseTreeNode ptn, out bool paren, bool neg = false)
        {
            if (ptn.ChildNodes.Count == 1)
            {
                return MakeNegation(ptn.ChildNodes[0], out paren);
            }
            else if (ptn.ChildNodes[0].Term.ToString().Equals("-"))
            {
                return MakeNegation(ptn, out paren);
            }
            else
            {
                paren = false;
                bool isLeftHasParen, isRightHasParen;
                Node left = MakeMultiplication(ptn.ChildNodes[0], out isLeftHasParen, neg);
                // Two children means implicit multiplication by juxtaposition, such as "2x" or
                // "3<E>2<e>"; three children means an explicit "*" between the operands.
                if (ptn.ChildNodes.Count == 2)
                {
                    Node right = MakeExponentiation(ptn.ChildNodes[1], out isRightHasParen);
                    return new Multiplication(left, right, true, false, isLeftHasParen, isRightHasParen);
                }
                else
                {
                    Node right = MakeNegation(ptn.ChildNodes[2], out isRightHasParen);
                    return new Multiplication(left, right, false, false, isLeftHasParen, isRightHasParen);
                }
            }
        }

        /// <summary>
        /// Makes an object with type Negation from the given parse tree node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Negation</param>
        /// <param name="paren">Set to true if the subtree is parenthesized</param>
        /// <returns>The final Negation made from the parse tree</returns>
        public static Node MakeNegation(ParseTreeNode ptn, out bool paren)
        {
            if (ptn.ChildNodes.Count == 1)
            {
                return MakeExponentiation(ptn.ChildNodes[0], out paren);
            }
            else
            {
                paren = false;
                bool isPositive;
                Node node = MakeNegation(ptn.ChildNodes[1], out isPositive);
                // A single minus before a number literal is folded into the literal's value, so
                // "-3" becomes the number -3 rather than -1*3. The check on the child's first term
                // keeps a double negation such as "--3" as a product, and a parenthesized number
                // is left as a product too.
                if (node is RationalNumber && isPositive == false &&
                    !(ptn.ChildNodes[1].ChildNodes[0].Term.ToString().Equals("-")))
                {
                    RationalNumber result = (RationalNumber) node;
                    return new RationalNumber(result.Value*-1);
                }
                else
                {
                    // Every other negation becomes -1 times the operand, flagged so it can be
                    // shown as a leading minus rather than an explicit product.
                    Node o = new RationalNumber(-1);
                    return new Multiplication(o, node, true, true, false, isPositive);
                }
            }
        }

        /// <summary>
        /// Makes an object with type Exponentiation from the given parse tree node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Exponentiation</param>
        /// <param name="paren">Set to true if the subtree is parenthesized</param>
        /// <returns>The final Exponentiation made from the parse tree</returns>
        public static Node MakeExponentiation(ParseTreeNode ptn, out bool paren)
        {
            if (ptn.ChildNodes.Count == 1)
            {
                return MakeFactor(ptn.ChildNodes[0], out paren);
            }
            else
            {
                paren = false;
                bool isFactorHasParen, isExpHasParen;
                Node left = MakeFactor(ptn.ChildNodes[0], out isFactorHasParen);
                Node right = MakeAddition(ptn.ChildNodes[2], out isExpHasParen);
                return new Exponentiation(left, right, isFactorHasParen, isExpHasParen);
            }
        }

        /// <summary>
        /// Makes an object with type Factor from the given parse tree node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Factor</param>
        /// <param name="paren">Set to true if the subtree is parenthesized</param>
        /// <returns>The final Factor made from the parse tree</returns>
        public static Node MakeFactor(ParseTreeNode ptn, out bool paren)
        {
            paren = false;
            switch (ptn.ChildNodes[0].Term.ToString())
            {
                case "numberT":
                {
                    // The token text is parsed again as decimal rather than taking the double
                    // token value, so the literal's digits are read exactly; a small value's text
                    // is in exponent form ("9.2735E-23").
                    return new RationalNumber(decimal.Parse(ptn.ChildNodes[0].Token.ValueString, System.Globalization.NumberStyles.Float));
                }
                case "variableT":
                {
                    return new Variable(ptn.ChildNodes[0].Token.ValueString);
                }
                case "constantT":
                {
                    return new Constant(ptn.ChildNodes[0].Token.ValueString);
                }
                case "function":
                {
                    string functionName = ptn.ChildNodes[0].ChildNodes[0].Token.ValueString;
                    Node baseNode = null;
                    // The argument is always the last child, whether or not an explicit base
                    // precedes it.
                    Node funcArg = MakeFunctionArg(ptn.ChildNodes[0].ChildNodes.Last());
                    // Five children means the "「base」" form was used, and the base sits at index
                    // 2.
                    if (ptn.ChildNodes[0].ChildNodes.Count == 5)
                    {
                        bool _;
                        baseNode = MakeMultiplication(ptn.ChildNodes[0].ChildNodes[2], out _);
                    }

                    if (functionName.Equals("ln"))
                    {
                        // ln is log with base e; the false flag records that the base was not
                        // written.
                        return new Log(new Constant("e"), funcArg, false);
                    }
                    if (functionName.Equals("log"))
                    {
                        // Without an explicit base, log defaults to base 10, and the flag tells
                        // whether the base was given.
                        return new Log(baseNode ?? new RationalNumber(10), funcArg, baseNode != null);
                    }
                    return Function.Make(functionName, funcArg);
                }
                case "paren":
                {
                    // Round brackets mark the node as parenthesized; curly braces only group and
                    // are not reported as parentheses.
                    if (ptn.ChildNodes[0].ChildNodes[0].Token.ValueString != "{")
                    {
                        paren = true;
                    }
                    bool _;
                    return MakeAddition(ptn.ChildNodes[0].ChildNodes[1], out _);
                }
                case "fraction":
                {
                    bool x, y;
                    return new Fraction(MakeAddition(ptn.ChildNodes[0].ChildNodes[1], out x),
                                        MakeAddition(ptn.ChildNodes[0].ChildNodes[3], out y),
                                        x, y);
                }
                case "root":
                {
                    bool _;
                    // Three children means the plain "<R> x <r>" form, so the index defaults to 2.
                    // In the indexed form the radicand is always the second-to-last child.
                    Node power = ptn.ChildNodes[0].ChildNodes.Count == 3 
                        ? new RationalNumber(2) 
                        : MakeMultiplication(ptn.ChildNodes[0].ChildNodes[1], out _);
                    Node baseNode = MakeMultiplication(ptn.ChildNodes[0].ChildNodes[ptn.ChildNodes[0].ChildNodes.Count - 2], out _);
                    return new Radical(power, baseNode, ptn.ChildNodes[0].ChildNodes.Count != 3);
                }
                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Makes an object with type Node from the given parse tree node, used for the argument inside of a function node
        /// </summary>
        /// <param name="ptn">The parse tree to use to create the Node</param>
        /// <returns>The final Node made from the parse tree</returns>
        public static Node MakeFunctionArg(ParseTreeNode ptn)
        {
            bool _;
            // One child is the bare multiplication form, as in "sin x"; otherwise the argument
            // sits between round brackets at index 1.
            if (ptn.ChildNodes.Count == 1)
            {
                return MakeMultiplication(ptn.ChildNodes[0], out _);
            }
            return MakeAddition(ptn.ChildNodes[1], out _);
        }

        /// <summary>
        /// The grammar is built once into shared language data that every MakeNode call reuses.
        /// </summary>
        public static LanguageData LangDat = new LanguageData(new ManualParser());
    }

    /// <summary>
    /// A class used to create a custom terminal by matching for chars
    /// </summary>
    internal class MatchCharTerminal : Terminal
    {
        /// <summary>
        /// The character to match for
        /// </summary>
        private char _matchingChar;

        /// <summary>
        /// Initializes a new instance of the MatchCharTerminal class.
        /// </summary>
        /// <param name="name">The name of the MatchCharTerminal</param>
        /// <param name="matchingChar">The character to match for</param>
        public MatchCharTerminal(string name, char matchingChar) : base(name)
        {
            _matchingChar = matchingChar;
        }

        /// <summary>
        /// Tries to match text enclosed between two matching chars
        /// </summary>
        /// <param name="context">The current context of the parser</param>
        /// <param name="source">The source stream to try and match</param>
        /// <returns>The token if a match was found or null</returns>
        public override Token TryMatch(ParsingContext context, ISourceStream source)
        {
            var pos = source.Location.Position;

            // first, is that the right character?
            if (source.Text[pos] != _matchingChar)
            {
                return null;
            }

            var begin = pos;
            var tlen = source.Text.Length;

            // Now find the end: a matching char that is outside of any brackets
            Stack<char> parStack = new Stack<char>();

            pos++;
            // The scan stops at the end of the text or at the first delimiter that is not inside
            // any bracket, so "|(a|b)|" matches the whole outer span.
            while (!(pos == tlen || (!parStack.Any() && source.Text[pos] == _matchingChar)))
            {
                switch (source.Text[pos])
                {
                    // whenever we have one of these, they need to close before we can
                    // find _matchingChar
                    case '(':
                    case '[':
                    case '{':
                    {
                        parStack.Push(source.Text[pos]);
                        break;
                    }
                    // if we are closing properly, then we remove the
                    // opening one from the stack, otherwise we bail because
                    // there is an error
                    case ')':
                    {
                        if (parStack.Any() && parStack.Peek() == '(')
                        {
                            parStack.Pop();
                        }
                        else
                        {
                            // A closing bracket that does not match the most recent opener makes
                            // the whole match fail instead of skipping the character.
                            return null;
                        }
                        break;
                    }
                    case '}':
                    {
                        if (parStack.Any() && parStack.Peek() == '{')
                        {
                            parStack.Pop();
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    }
                    case ']':
                    {
                        if (parStack.Any() && parStack.Peek() == '[')
                        {
                            parStack.Pop();
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    }
                }
                pos++;
            }

            // If we got here then we hit the end of the source without finding
            // a terminating target
            if (pos == tlen || source.Text[pos] != _matchingChar)
            {
                return null;
            }

            // We found it! Extract the body.
            string body = source.Text.Substring(begin + 1, pos - begin - 1);

            // Move source location to char just after string 
            source.PreviewPosition = pos + 1;
            // Create token. We could pass directly the string value as a parameter to CreateToken; 
            // this is slightly less efficient approach, but allows you to attach a "value" to the token to process it additionally
            return source.CreateToken(OutputTerminal, body);
        }
    }

    /// <summary>
    /// An exception to use to signal a parsing error
    /// </summary>
    public class ParseException : Exception
    {
        public ParseException(string s) : base(s)
        {
        }
    }
    
    public class LoopException : Exception
    {
        public LoopException(string s) : base(s)
        {
        }
    }
}
