/*
 * Checks two parts of the OCR parser: combinators built from single-token parsers, and the
 * conversion of a recognised token stream into AsciiMath and input-format strings. The combinator
 * tests build parsers with `Many`, `+` and `Opt`, and register a named rule so that a reference
 * can point back to it. The token tests feed one space-separated stream to `IsParsable`,
 * `AsciiMath` and `InputFormat`, and expect the three to agree on whether the stream is valid.
 */
using System.Collections.Generic;
using Ocr.Parser;
using Xunit;

namespace Ocr.Tests
{
    public class ParserTests
    {
        [Fact]
        public void DigitsThenLetterSequenceStopsAtFirstMismatch()
        {
            var number = new DigitParser().Many(1);
            // The sum chains the two parsers in sequence. The first input matches one or more
            // digits and then a letter. The second input fails at once, because its first token is
            // a letter where a digit is required.
            var p = number + new LetterParser();
            var ok = p.Parse(new ParserInput<string>(new List<string> { "1", "2", "x" }));
            Assert.IsType<GoodParserResult<string>>(ok);
            var bad = p.Parse(new ParserInput<string>(new List<string> { "x", "2" }));
            Assert.IsAssignableFrom<ErrorParserResult<string>>(bad);
        }

        [Fact]
        public void AnOptionalReferenceToItsOwnRuleIsPrintedByName()
        {
            // Adding a string to a parser yields a literal part, shown quoted as '(' in the
            // expected text. The reference is printed by its name, not expanded, so printing the
            // rule that contains it does not recurse.
            var nested = "(" + new ReferenceParser<string>("nested").Opt() + ")";
            nested.Name = "nested";
            // The rule is named before it is registered, so the reference "nested" can find it
            // under that name.
            ReferenceParser<string>.Register(nested);
            Assert.Equal("'(' + (nested)? + ')'", nested.ToString());
        }

        /// <summary>
        /// The radical rows show how the part before delimRad becomes the root's index: with
        /// nothing there the result is sqrt{x}, and with 3 there it is root{3}{27}. The separate
        /// tokens 2 and 7 join into the single number 27.
        /// </summary>
        [Theory]
        [InlineData("startExpression startFrac 3 delimFrac 4 endFrac endExpression", "{3}/{4}", "{3}/{4}")]
        [InlineData("startExpression x startExp 2 endExp + 1 = 0 endExpression", "x^{2}+1=0", "x^{2}+1=0")]
        [InlineData("startExpression startRad delimRad x endRad endExpression", "sqrt{x}", "√{x}")]
        [InlineData("startExpression startRad 3 delimRad 2 7 endRad endExpression", "root{3}{27}", "√3:{27}")]
        public void TokensBecomeAsciiMathAndInput(string tokens, string asciiMath, string input)
        {
            Assert.True(NeighborFormatParser.IsParsable(tokens));
            Assert.Equal(asciiMath, NeighborFormatParser.AsciiMath(tokens));
            Assert.Equal(input, NeighborFormatParser.InputFormat(tokens));
        }

        [Fact]
        public void UnparsableTokensGiveNull()
        {
            // A fraction whose delimiter is followed directly by endFrac has no denominator. The
            // whole stream is rejected, and both converters return null rather than a partial
            // string.
            const string emptyDenominator = "startExpression startFrac 3 delimFrac endFrac endExpression";
            Assert.False(NeighborFormatParser.IsParsable(emptyDenominator));
            Assert.Null(NeighborFormatParser.AsciiMath(emptyDenominator));
            Assert.Null(NeighborFormatParser.InputFormat(emptyDenominator));
        }
    }
}
