/*
 * Runs its parts in order, with each part starting where the previous one stopped. The non-null
 * ASTs of the parts become children of one node. The first failing part's result is returned
 * unchanged, and the partial match is discarded.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Parser
{
    public class SequenceParser<T> : Parser<T>
    {
        List<Parser<T>> Sequence;
        public SequenceParser(Parser<T> a, Parser<T> b)
        {
            Sequence = new List<Parser<T>> { a, b };
        }

        /// <summary>
        /// Operator + calls this to extend an unnamed sequence instead of nesting it.
        /// </summary>
        public void Add(Parser<T> p)
        {
            Sequence.Add(p);
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            var ast = new AstNode(Name ?? "Sequence");
            foreach (var p in Sequence)
            {
                var res = p.Parse(input);
                if (res is GoodParserResult<T> good)
                {
                    input = good.Input;
                    ast.Add(good.Ast);
                }
                else return res;
            }
            return new GoodParserResult<T>(input, ast);
        }

        public override string ToString()
        {
            return string.Join(" + ", Sequence.Select(x => x.NameOrToString()));
        }
    }
}
