/*
 * Tries the alternatives in list order and commits to the first one that succeeds. The winner's
 * AST is wrapped in a node that records which alternative matched.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Parser
{
    public class ChoiceParser<T> : Parser<T>
    {
        List<Parser<T>> _choices;
        public ChoiceParser(Parser<T> a, Parser<T> b)
        {
            _choices = new List<Parser<T>> { a, b };
        }

        public void Add(Parser<T> p)
        {
            _choices.Add(p);
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            // This is the index of the alternative being tried. For 'a' | 'b' on input "b", the
            // node gets Choice 1.
            int choice = 0;
            foreach (var p in _choices)
            {
                if (p.Parse(input) is GoodParserResult<T> good)
                {
                    var ast = new AstNode(Name ?? "Choice", new List<AstNode> { good.Ast }, choice);
                    good.Ast = ast;
                    return good;
                }
                choice++;
            }
            // The failures of the individual alternatives are dropped, including end of stream,
            // and a plain error is returned instead.
            return new ErrorParserResult<T>();
        }

        public override string ToString()
        {
            return string.Join(" | ", _choices.Select(x => x.NameOrToString()));
        }
    }
}
