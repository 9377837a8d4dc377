/*
 * Matches one token that is equal to any of the given values under default equality. It produces a
 * leaf node whose value is Name, or else the token's text.
 */
using System;
using System.Linq;

namespace Ocr.Parser
{
    public class MatchParser<T> : Parser<T>
    {
        private T[] _matches;

        public MatchParser(params T[] matches)
        {
            _matches = matches;
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
            if (_matches.Contains(input.Peek()))
                return new GoodParserResult<T>(input.Increment(), new AstNode(Name ?? input.Peek().ToString()));
            return new ErrorParserResult<T>();
        }

        public override string ToString()
        {
            if (Name != null) return Name;
            // A single value renders quoted, as 'x'. Several values render as [a b c].
            if (_matches.Length == 1) return "'" + _matches[0].ToString() + "'";
            return "[" + string.Join(" ", _matches) + "]";
        }
    }
}
