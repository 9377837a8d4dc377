/*
 * Accepts one string token that is exactly one character long and a letter, so "b" matches but
 * "ab" and "1" do not. The token becomes a leaf AST node.
 */
using System;
using System.Linq;

namespace Ocr.Parser
{
    public class LetterParser : Parser<string>
    {
        public override ParserResult<string> Parse(ParserInput<string> input)
        {
            // This check comes before Peek, because Peek indexes the list without a bounds check.
            if (!input.HasNext()) return new ErrorEndOfStreamParserResult<string>();
            var val = input.Peek();
            if (val.Count() == 1 && char.IsLetter(val.First()))
            {
                return new GoodParserResult<string>(input.Increment(), new AstNode(val));
            }
            return new ErrorParserResult<string>();
        }

        public override string ToString()
        {
            if (Name != null) return Name;
            return "{Letter}";
        }
    }
}
