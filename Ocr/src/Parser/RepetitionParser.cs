/*
 * Greedily applies a parser as long as it succeeds and never gives back a match. Fewer than min
 * successes is a failure. For digit.Many(1) on "1 2 a", it stops with an error at "a" and succeeds
 * there with two child nodes.
 */
namespace Ocr.Parser
{
    public class RepetitionParser<T> : Parser<T>
    {
        protected Parser<T> _parserToRepeat;

        public RepetitionParser(Parser<T> parserToRepeat, int min = 0)
        {
            _parserToRepeat = parserToRepeat;
            _min = min;
        }

        private int _min;

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(Name ?? "Repetition");
            int hits = 0;
            ParserResult<T> res;
            do
            {
                res = _parserToRepeat.Parse(input);
                if (res is GoodParserResult<T> good)
                {
                    hits++;
                    // Cursors compare by reference, and Increment always makes a new one. This is
                    // false only when the child returned the same cursor it was given, as
                    // OptionParser does on a miss.
                    bool advanced = !object.Equals(good.Input, input);
                    input = good.Input;
                    ast.Add(good.Ast);
                    if (!advanced) break;
                }
            } while (input.HasNext() && res is GoodParserResult<T>);

                if (hits < _min)
            {
                if (!input.HasNext()) return new ErrorEndOfStreamParserResult<T>();
                // With input remaining, the last result of the repeated parser is passed up as is.
                return res;
            }
            else if (hits == 0)
            {
                return new GoodParserResult<T>(input, null);
            }
            return new GoodParserResult<T>(input, ast);
        }

        public override string ToString()
        {
            if (_min == 0) return "(" + _parserToRepeat.NameOrToString() + ")*";
            if (_min == 1) return "(" + _parserToRepeat.NameOrToString() + ")+";
            return "(" + _parserToRepeat.NameOrToString() + ").Many(" + _min + ")";
        }
    }
}
