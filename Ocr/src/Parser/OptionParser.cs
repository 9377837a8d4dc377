/*
 * Never fails. When input is exhausted or the wrapped parser fails, it succeeds at the unchanged
 * cursor with a null AST, and AstNode.Add skips that null in parent nodes.
 */
namespace Ocr.Parser
{
    public class OptionParser<T> : Parser<T>
    {
        Parser<T> _optionalParser;
        public OptionParser(Parser<T> optionalParser)
        {
            _optionalParser = optionalParser;
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            if(input.HasNext())
                if (_optionalParser.Parse(input) is GoodParserResult<T> good)
                    return good;
            return new GoodParserResult<T>(input, null);
        }

        public override string ToString()
        {
            return "(" + _optionalParser.NameOrToString() + ")?";
        }
    }
}
