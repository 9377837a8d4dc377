/*
 * Repeats a parser until a terminator would match, checking the terminator first at each position.
 * The terminator is left unconsumed for the caller. At least min repetitions are required, and
 * with zero hits and min zero it succeeds with a null AST.
 */
namespace Ocr.Parser
{
    public class RepeatUntilParser<T> : Parser<T>
    {
        Parser<T> _parserToRepeat, _untilParser;
        private int _min;

        public RepeatUntilParser(Parser<T> parserToRepeat, Parser<T> untilParser, int min = 0)
        {
            _parserToRepeat = parserToRepeat;
            _untilParser = untilParser;
            _min = min;
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(Name ?? "RepeatUntil");
            int hits = 0;
            ParserResult<T> repeatRes = null, untilRes;
            do
            {
                // The do-loop runs once even on empty input, so the terminator is tried at end of
                // stream.
                untilRes = _untilParser.Parse(input);
                if (untilRes is GoodParserResult<T>) break;
                repeatRes = _parserToRepeat.Parse(input);
                if (repeatRes is GoodParserResult<T> good)
                {
                    hits++;
                    bool consumed = !Equals(good.Input, input);
                    input = good.Input;
                    ast.Add(good.Ast);
                    // A success that consumed nothing would repeat forever at the same position,
                    // so it is counted and then ends the loop.
                    if (!consumed) break;
                }
            } while (input.HasNext() && !(untilRes is GoodParserResult<T>) && repeatRes is GoodParserResult<T>);

            if (hits < _min)
            {
                // The error is chosen in this order: exhausted input, then the repeat parser's own
                // failure, then a plain error. For example, with min 2, a terminator that matches
                // after one hit gives the plain error.
                if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
                if (repeatRes is ErrorParserResult<T>) return repeatRes;
                return new ErrorParserResult<T>();
            }
            else if (hits == 0)
            {
                return new GoodParserResult<T>(input, null);
            }
            return new GoodParserResult<T>(input, ast);
        }

        public override string ToString()
        {
            return "(" + _parserToRepeat.NameOrToString() + ").Until(" + _untilParser.NameOrToString() + "," + _min + ")";
        }
    }
}
