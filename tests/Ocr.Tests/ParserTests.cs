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
            var p = number + new LetterParser();
            var ok = p.Parse(new ParserInput<string>(new List<string> { "1", "2", "x" }));
            Assert.IsType<GoodParserResult<string>>(ok);
            var bad = p.Parse(new ParserInput<string>(new List<string> { "x", "2" }));
            Assert.IsAssignableFrom<ErrorParserResult<string>>(bad);
        }
    }
}
