/*
 * Builds a token grammar for OCR-read math once, in the static constructor, and uses it to test
 * and convert token sequences. A token is either a symbol or a structural marker name such as
 * startFrac or endExp. Strings are split on single spaces into tokens, parsing starts at position
 * 0, and only a GoodParserResult counts as success. Rules that refer to each other go through
 * ReferenceParser names (monomial, add_expr, separators, list) that are registered once their
 * rules are built. The two renderers walk the resulting tree by node values that mirror the rule
 * names set here, and read fixed child positions to produce ASCIIMath or the input text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ocr.Parser
{
    public class NeighborFormatParser
    {
        #region Grammar

        /// <summary>
        /// Builds the grammar bottom-up. String literals combine with parsers as single-token
        /// matches, + chains parts into a sequence, | offers alternatives, Opt makes a part
        /// optional, and Many(n) asks for at least n repeats. Because + binds tighter than |, each
        /// alternative below is a whole sequence.
        /// </summary>
        static NeighborFormatParser()
        {
            // A forward reference to add_expr, which is registered further down. Until then it
            // lets parentheses, fractions, radicals and other rules contain a full expression.
            ReferenceParser<string> minus_expr = new ReferenceParser<string>("add_expr");
            // A single letter, optionally followed by a subscript monomial wrapped in
            // startSubscript and endSubscript tokens.
            SequenceParser<string> variable = new LetterParser()
                                              + ("startSubscript"
                                                 + new ReferenceParser<string>("monomial")
                                                 + "endSubscript").Opt();
            variable.Name = "variable";

            var naturalNumber = new DigitParser().Many(1);
            naturalNumber.Name = "naturalNumber";

            // Accepts digits, digits followed by "." and more digits, or "." followed by digits.
            var decimalNumber = naturalNumber + ("." + naturalNumber).Opt() | "." + naturalNumber;
            decimalNumber.Name = "decimalNumber";

            // A bracketed expression; each opening token must be closed by the matching kind.
            var paren = "(" + minus_expr + ")" | "{" + minus_expr + "}" | "[" + minus_expr + "]";
            paren.Name = "paren";

            var abs = "|" + minus_expr + "|";
            abs.Name = "abs";

            var fraction = "startFrac" + minus_expr + "delimFrac" + minus_expr + "endFrac";
            fraction.Name = "fraction";

            // The root index between startRad and delimRad is optional, which gives the tree a
            // different child count with and without it; the renderers rely on that count.
            var radical = "startRad" + naturalNumber.Opt() + "delimRad" + minus_expr + "endRad";
            radical.Name = "radical";

            var limits = "startLowerLimit" + minus_expr + "delimLimit" + minus_expr + "endUpperLimit";
            limits.Name = "integralLimits";

            // An integral is ∫, optional lower and upper limits, the integrand, the token "d",
            // then the integration variable.
            var integral = Match("∫") + limits.Opt() + minus_expr + "d" + variable;
            integral.Name = "integral";

            var lnFunctionName = Match("ln");
            lnFunctionName.Name = "lnFunctionName";
            var logFunctionName = Match("log");
            logFunctionName.Name = "logFunctionName";
            var trigFunctionName = Match("arcsin") | Match("arccos") | Match("arctan")
                                 | Match("sin") | Match("cos") | Match("tan")
                                 | Match("csc") | Match("sec") | Match("cot");
            trigFunctionName.Name = "trigFunctionName";

            var monomialReference = new ReferenceParser<string>("monomial");
            var functionArg = monomialReference + Match("").Opt();
            functionArg.Name = "functionArg";
            // Precedence limits the suffixes: ln takes none, only log can take a subscript base,
            // and only the trig names can take an exponent.
            var functionStart = lnFunctionName | logFunctionName + ("startSubscript" + monomialReference + "endSubscript").Opt() |
                                trigFunctionName + ("startExp" + minus_expr + "endExp").Opt();
            functionStart.Name = "functionStart";
            var functionEvaluation = functionStart + functionArg;
            functionEvaluation.Name = "function";


            var factor = paren | variable | decimalNumber | abs | fraction | radical | integral;
            factor.Name = "factor";
            // A factor with an optional exponent group of startExp, expression, endExp. The
            // renderers take the middle element as the exponent.
            var exponentiation = factor + ("startExp" + minus_expr + "endExp").Opt();
            exponentiation.Name = "exponentiation";

            var either = (new WordParser { Name = "word" });
            // One or more exponentiations, with a word token or a trig function name as the stop
            // condition handed to Until. Registering this rule under "monomial" resolves the
            // references used by variable and functionArg.
            var monomial = exponentiation.Until(either | trigFunctionName, 1);
            monomial.Name = "monomial";


            ReferenceParser<string>.Register(monomial, null);

            // Juxtaposed function calls and monomials form an implicit product. negation allows a
            // leading - or ±. mult_expr_2 chains these with explicit product or division operators
            // and is the node the renderers know as "mult_expr".
            var mult_expr = ((functionEvaluation | monomial).Many(1));
            var negation = Match("-", "±").Opt() + mult_expr;
            negation.Name = "negation";
            var mult_expr_2 = negation + (Match("*", "centerDot", "times", "÷", "/") + negation).Many(0);
            mult_expr_2.Name = "mult_expr";


            // Elements within a row are split by delimElement and rows by delimRow. Each element
            // is a negation, not a full sum.
            var matrix = "startMatrix" + (negation + ("delimElement" + negation).Many(0))
                + ("delimRow" + (negation + ("delimElement" + negation).Many(0))).Many(0) + "endMatrix";
            matrix.Name = "matrix";


            // A sum or difference chain of products, or a whole matrix. Once registered, the
            // minus_expr references inside paren, abs, fraction and the other rules resolve here.
            var add_expr = mult_expr_2 + (Match("+", "-") + mult_expr_2).Many(0) | matrix;
            add_expr.Name = "add_expr";
            ReferenceParser<string>.Register(add_expr, null);

            // Expressions chained by relational operators, so "a < b <= c" is one equation.
            var equation = add_expr + (Match("=", "<", "<=", ">", ">=") + add_expr).Many(0);
            equation.Name = "equation";
            var final_punctuation = Match(".", ";", "?", "=");
            final_punctuation.Name = "final_punctuation";

            var separators = new ReferenceParser<string>("separators");
            var startExpression = "startExpression" + separators.Opt();
            startExpression.Name = "startExpression";
            var endExpression = separators.Opt() + "endExpression";
            endExpression.Name = "endExpression";
            // An equation framed by startExpression and endExpression, with optional separators
            // just inside the frame and optional final punctuation. A system needs at least two of
            // these.
            var equation_expression = startExpression + equation + final_punctuation.Opt() + endExpression;
            equation_expression.Name = "equation_expression";
            var system = "startSystem" + (equation_expression).Many(2) + "endSystem";
            system.Name = "system";

            var point = "(" + add_expr + "," + add_expr + ")";
            point.Name = "point";

            var separator = Match(",", ";") | "word";
            separator.Name = "separator";
            var sepSequence = separator.Many(1);
            sepSequence.Name = "separators";
            ReferenceParser<string>.Register(sepSequence, null);


            // Accepts points with optional separators between them, an equation then a point, two
            // or more equations joined by separators, or a braced list that nests through the
            // "list" reference.
            var list = point + (sepSequence.Opt() + point).Many(0)
                       | equation + sepSequence + point
                       | equation + (sepSequence + equation).Many(1)
                       | "{" + new ReferenceParser<string>("list") + "}";
            list.Name = "list";
            ReferenceParser<string>.Register(list, null);

            // Top rule: a single framed equation, or a framed list or system.
            _expression = equation_expression | startExpression + (list + final_punctuation.Opt() | system) + endExpression;
            _expression.Name = "expression";
        }


        /// <summary>
        /// Matches the "word" token. Once ∫ appears in the parse history, it also tries to match
        /// "d".
        /// </summary>
        private class WordParser : Parser<string>
        {
            static readonly List<Parser<string>> Dictionary = new List<Parser<string>>
                                                                  {
                                                                      Match("word")
                                                                  };

            public override ParserResult<string> Parse(ParserInput<string> input)
            {
                foreach (Parser<string> pr in Dictionary)
                {
                    ParserResult<string> result = pr.Parse(input);
                    if (result is GoodParserResult<string>) return result;
                }
                // Returns the result of matching "d", which may itself be an error. This lets "d"
                // act as the monomial stop token inside an integral.
                if (input.HistoryHas("∫")) return Match("d").Parse(input);
                return new ErrorParserResult<string>();
            }

            public override string ToString()
            {
                return "word";
            }
        }

        /// <summary>
        /// Its Parse returns an ErrorParserResult for every input, and the static dictionary is
        /// never consulted.
        /// </summary>
        private class MathWordParser : Parser<string>
        {
            private static List<Parser<string>> _dictionary = new List<Parser<string>>();

            public override ParserResult<string> Parse(ParserInput<string> input)
            {
                return new ErrorParserResult<string>();
            }
            public override string ToString()
            {
                return "Math Word";
            }
        }

        private static Parser<string> _expression;

        /// <summary>
        /// True when the top rule produces a GoodParserResult from the start of the token list.
        /// </summary>
        public static bool IsParsable(IEnumerable<string> list)
        {
            var input = new ParserInput<string>(list.ToList(), 0);
            return _expression.Parse(input) is GoodParserResult<string>;
        }

        public static bool IsParsable(string input)
        {
            // Splits on single spaces only, so consecutive spaces produce empty-string tokens that
            // the grammar must then face.
            var pInput = new ParserInput<string>(input.Split(' ').ToList(), 0);
            return _expression.Parse(pInput) is GoodParserResult<string>;

        }

        /// <summary>
        /// Returns the ASCIIMath rendering of a parsable string, or null when parsing fails.
        /// </summary>
        public static string AsciiMath(string input)
        {
            var pInput = new ParserInput<string>(input.Split(' ').ToList(), 0);
            var result = _expression.Parse(pInput) as GoodParserResult<string>;
            if (result == null) return null;
            return AstToAsciiMath(result.Ast);
            
        }

        /// <summary>
        /// Renders a tree in the input text form. Named rule nodes get custom output that mostly
        /// skips their marker children by position. Any other node prints its value if it is a
        /// leaf, or otherwise concatenates its children. Marker strings are removed before the
        /// switch, so they print nothing.
        /// </summary>
        private static string AstToInputFormat(AstNode ast)
        {
            if (ast.Value == "delimElement") return ",";
            if (ast.Value == "delimRow") return "_";
            if (Marker.MarkerStrings.Contains(ast.Value))
                return "";
            switch (ast.Value)
            {
                case "centerDot":
                case "times":
                    return "*";
                case "final_punctuation":
                    return "";
                case "<=":
                    return "≤";
                case ">=":
                    return "≥";
                // Children[0] is the first factor and Children[1] holds the (operator, operand)
                // pairs. A "/" wraps the running left operand and its right operand in braces; any
                // other operator flushes the running operand and moves on. Trace for "a / b * c":
                // temp "{a}/{b}", then result "{a}/{b}*", temp "c", giving "{a}/{b}*c".
                case "mult_expr":
                    if (ast.Children.Count == 2)
                    {
                        string result = "";
                        string temp = AstToInputFormat(ast.Children[0]);
                        foreach (var child in ast.Children[1].Children)
                            if (child.Children[0].Value.Equals("/"))
                                temp = "{" + temp + "}/{" +
                                       AstToInputFormat(child.Children[1]) + "}";
                            else
                            {
                                result += temp + AstToInputFormat(child.Children[0]);
                                temp = AstToInputFormat(child.Children[1]);
                            }

                        result += temp;

                        return result;
                    }
                    break;
                case "exponentiation":
                    // Children[1] is the exponent group startExp, expr, endExp, so its middle
                    // child is the exponent. The exponent is wrapped in braces before the check,
                    // so "{o}" is the form that turns the exponent into a degree sign, e.g. "90°".
                    if (ast.Children.Count == 2)
                    {
                        string @base = AstToInputFormat(ast.Children[0]);
                        string exponent = AstToInputFormat((ast.Children)[1].Children[1]);
                        exponent = "{" + exponent + "}";
                        if (exponent == "o" || exponent == "{o}")
                            return @base + "°";
                        return @base + "^" +exponent;
                    }
                    break;
                // Children[1] skips the opening bar; a fraction takes the numerator at index 1 and
                // the denominator at index 3, between startFrac, delimFrac and endFrac.
                case "abs":
                    return "{|" + AstToInputFormat(ast.Children[1]) + "|}";
                case "fraction":
                    return "{" + AstToInputFormat(ast.Children[1]) + "}/" +
                           "{" + AstToInputFormat(ast.Children[3]) + "}";
                case "radical":
                    // Four children means the optional index is absent, so the body sits at index
                    // 2. Otherwise the index is at 1 and the body at 3, giving "√n:{body}".
                    if (ast.Children.Count == 4)
                    {
                        return "√{" + AstToInputFormat(ast.Children[2]) + "}";
                    }
                    return "√" + AstToInputFormat(ast.Children[1]) + ":{" + AstToInputFormat(ast.Children[3])+"}";
                case "variable":
                    if (ast.Children.Count == 2)
                        return ast.Children[0].Value + "[" + AstToInputFormat((ast.Children)[1].Children[1]) + "]";
                    break;

                case "integral":
                    // The two integral shapes are told apart by the child count of the first
                    // child. With three children, the second of them is joined with the variable;
                    // otherwise two parts are joined with it, all comma-separated inside ∫[...].
                    if (ast.Children[0].Children.Count == 3)
                        return "∫[" + AstToInputFormat(ast.Children[0].Children[1]) + 
                                    ","+AstToInputFormat(ast.Children[1]) +"]";
                    return "∫[" + AstToInputFormat(ast.Children[0].Children[1]) +
                          "," + AstToInputFormat(ast.Children[0].Children[2]) +
                           "," + AstToInputFormat(ast.Children[1]) + "]";
                case "integralLimits":
                    return AstToInputFormat(ast.Children[1]) +
                        "," + AstToInputFormat(ast.Children[3]);


                case "separators":
                case "separator":
                    return ",";
                case "function":
                    return AstToInputFormat(ast.Children[0]) +
                        AstToInputFormat(ast.Children[1]);
                case "functionStart":
                    {
                        // A "Sequence" first child holds the name and its optional suffix (the log
                        // subscript or the trig exponent); otherwise the node's own children are
                        // used. For example, "log startSubscript 2 endSubscript x" renders as
                        // "log[2](x)".
                        AstNode nameNode = ast.Children[0].Value == "Sequence" ?
                            ast.Children[0] : ast;
                        string functionString = AstToInputFormat(nameNode.Children[0]);
                        string exponents = "";
                        if (nameNode.Children.Count > 1)
                        {
                            switch (nameNode.Children[1].Children[0].Value)
                            {
                                case "startExp":
                                    exponents = "^{" + AstToInputFormat(nameNode.Children[1].Children[1]) + "}";
                                    break;
                                case "startSubscript":
                                    exponents = "[" + AstToInputFormat(nameNode.Children[1].Children[1]) + "]";
                                    break;
                            }
                        }
                        return functionString + exponents;
                    }
                case "lnFunctionName":
                    return "ln";
                case "logFunctionName":
                    return "log";
                case "trigFunctionName":
                    return ast.Children[0].Value;
                case "functionArg":
                    {
                        // Adds parentheses unless the argument already starts with "(" and ends
                        // with ")".
                        string rt = AstToInputFormat(ast.Children[0]);
                        if (!rt.StartsWith("(") || !rt.EndsWith(")")) rt = "(" + rt + ")";
                        return rt;
                    }
                case "matrix":
                    {
                        // Elements are joined by "," from delimElement and rows by "_" from
                        // delimRow, inside matrix[...].
                        StringBuilder rt = new StringBuilder("matrix[");
                        foreach (var c in ast.Children)
                            rt.Append(AstToInputFormat(c));
                        rt.Append("]");
                        return rt.ToString();
                    }
                case "system":
                    // Children[1] holds the repeated equation expressions, skipping startSystem;
                    // each is rendered and joined with "_".
                    return string.Join("_", ast.Children[1].Children
                            .Select(AstToInputFormat));
            }
            if (ast.Children == null || ast.Children.Count == 0) return ast.Value;
            return string.Join("", ast.Children.Select(AstToInputFormat));
        }

        /// <summary>
        /// Renders the same trees as ASCIIMath. inMatrix is passed down so that a delimRow inside a
        /// matrix closes one row and opens the next. Unlike AstToInputFormat, the marker check runs
        /// after the switch, so any value with its own case is rendered by that case.
        /// </summary>
        private static string AstToAsciiMath(AstNode ast, bool inMatrix = false)
        {
            switch (ast.Value)
            {
                case "delimElement":
                    return ",";
                case "delimRow":
                    // Outside a matrix a row delimiter becomes "↵". Inside one, with the "[[" and
                    // "]]" added by the matrix case, a 2x2 matrix renders as "[[a,b],[c,d]]".
                    if (!inMatrix) return "↵";
                    return "],[";
                case "centerDot":
                case "times":
                    return "*";
                case "final_punctuation":
                    return "";
                case "exponentiation":
                    if (ast.Children.Count == 2)
                    {
                        string @base = AstToAsciiMath(ast.Children[0], inMatrix);
                        string exponent = AstToAsciiMath((ast.Children)[1].Children[1], inMatrix);
                        exponent = "{" + exponent + "}";
                        // As in the input form, only the braced "{o}" matches, which yields a
                        // degree mark.
                        if (exponent == "o" || exponent == "{o}")
                            return @base + "\\deg";
                        return @base + "^" + exponent;
                    }
                    break;
                case "abs":
                    return "|" + AstToAsciiMath(ast.Children[1], inMatrix) + "|";
                case "fraction":
                    return "{" + AstToAsciiMath(ast.Children[1], inMatrix) + "}/" +
                           "{" + AstToAsciiMath(ast.Children[3], inMatrix) + "}";
                case "radical":
                    if (ast.Children.Count == 4)
                    {
                        return "sqrt{" + AstToAsciiMath(ast.Children[2], inMatrix) + "}";
                    }
                    // A radical with an index renders as root{n}{body}; one without an index
                    // renders as sqrt{body}.
                    return "root{" + AstToAsciiMath(ast.Children[1], inMatrix) + "}{" + AstToAsciiMath(ast.Children[3], inMatrix) + "}";
                case "variable":
                    if (ast.Children.Count == 2)
                        return ast.Children[0].Value + "_{" + AstToAsciiMath((ast.Children)[1].Children[1], inMatrix) + "}";
                    break;

                case "integral":
                    // The integral branches match the input form, but the limits render as
                    // _(a)^(b) and "d" is placed before the variable.
                    if (ast.Children[0].Children.Count == 3)
                        return "\\int" + AstToAsciiMath(ast.Children[0].Children[1], inMatrix) +
                            "d" + AstToAsciiMath(ast.Children[1], inMatrix);
                    return "\\int" + AstToAsciiMath(ast.Children[0].Children[1], inMatrix) +
                           " " + AstToAsciiMath(ast.Children[0].Children[2], inMatrix) +
                           "d" + AstToAsciiMath(ast.Children[1], inMatrix);
                case "integralLimits":
                    return "_(" + AstToAsciiMath(ast.Children[1], inMatrix) +
                        ")^(" + AstToAsciiMath(ast.Children[3], inMatrix) + ")";


                case "separators":
                case "separator":
                    return ",";
                case "function":
                    return AstToAsciiMath(ast.Children[0], inMatrix) +
                        AstToAsciiMath(ast.Children[1], inMatrix);
                case "functionStart":
                    {
                        AstNode nameNode = ast.Children[0].Value == "Sequence" ?
                            ast.Children[0] : ast;
                        string functionString = AstToAsciiMath(nameNode.Children[0], inMatrix);
                        string exponents = "";
                        if (nameNode.Children.Count > 1)
                        {
                            switch (nameNode.Children[1].Children[0].Value)
                            {
                                case "startExp":
                                    exponents = "^{" + AstToAsciiMath(nameNode.Children[1].Children[1], inMatrix) + "}";
                                    break;
                                case "startSubscript":
                                    // Subscripts on a function name become _{...} here, whereas
                                    // the input form uses [...].
                                    exponents = "_{" + AstToAsciiMath(nameNode.Children[1].Children[1], inMatrix) + "}";
                                    break;
                            }
                        }
                        return functionString + exponents;
                    }
                case "lnFunctionName":
                    return "ln";
                case "logFunctionName":
                    return "log";
                case "trigFunctionName":
                    return ast.Children[0].Value;
                case "functionArg":
                    {
                        string rt = AstToAsciiMath(ast.Children[0], inMatrix);
                        if (!rt.StartsWith("(") || !rt.EndsWith(")")) rt = "(" + rt + ")";
                        return rt;
                    }
                case "matrix":
                    {
                        // Every child is rendered with inMatrix true, so row delimiters inside
                        // become "],[".
                        StringBuilder rt = new StringBuilder("[[");
                        foreach (var c in ast.Children)
                            rt.Append(AstToAsciiMath(c, true));
                        rt.Append("]]");
                        return rt.ToString();
                    }
                case "system":
                    return string.Join("_", ast.Children[1].Children
                            .Select(x => AstToAsciiMath(x, inMatrix)));
            }
            if (Marker.MarkerStrings.Contains(ast.Value)) return "";
            if (ast.Children == null || ast.Children.Count == 0) return ast.Value;
            return string.Join("", ast.Children.Select(x => AstToAsciiMath(x, inMatrix)));
        }

        /// <summary>
        /// Same as AsciiMath, but renders the tree with AstToInputFormat; returns null when parsing
        /// fails.
        /// </summary>
        public static string InputFormat(string input)
        {
            var pInput = new ParserInput<string>(input.Split(' ').ToList(), 0);
            var result = _expression.Parse(pInput) as GoodParserResult<string>;
            if (result == null) return null;
            return AstToInputFormat(result.Ast);
        }
        #endregion

        /// <summary>
        /// Builds a single-token matcher that accepts any of the given strings, as in Match("-",
        /// "±").
        /// </summary>
        private static MatchParser<string> Match(params string[] strings)
        {
            return new MatchParser<string>(strings);
        }
    }
}
