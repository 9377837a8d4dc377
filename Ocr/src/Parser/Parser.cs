/*
 * Base class for the combinators, with operators that build grammars from parsers and raw tokens;
 * a raw T operand becomes a MatchParser. An unnamed sequence or choice on the left is extended
 * rather than nested, so a + b + c yields one sequence of three parts. When Name is set, it
 * replaces the structural text in ToString and becomes the value of the AST node.
 */
namespace Ocr.Parser
{
    public abstract class Parser<T>
    {
        /// <summary>
        /// Name is also the default key used by ReferenceParser.Register.
        /// </summary>
        public string Name;
        public abstract ParserResult<T> Parse(ParserInput<T> input);

        public virtual string NameOrToString()
        {
            return Name ?? ToString();
        }

        /// <summary>
        /// The left sequence is extended in place only when both operands are unnamed, so the left
        /// variable itself is changed. Naming either side makes it a separate nested node instead.
        /// </summary>
        public static SequenceParser<T> operator +(Parser<T> a, Parser<T> b)
        {
            if (a is SequenceParser<T> seq &&
                a.Name == null &&
                b.Name == null)
            {
                seq.Add(b);
                return seq;
            }
            return new SequenceParser<T>(a, b);
        }

        public static SequenceParser<T> operator +(T a, Parser<T> b)
        {
            return new MatchParser<T>(a) + b;
        }

        public static SequenceParser<T> operator +(Parser<T> a, T b)
        {
            return a + new MatchParser<T>(b);
        }

        public Parser<T> Many(int min = 0)
        {
            return new RepetitionParser<T>(this, min);
        }

        public Parser<T> Until(Parser<T> until, int min = 0)
        {
            return new RepeatUntilParser<T>(this, until, min);
        }

        public Parser<T> Opt()
        {
            return new OptionParser<T>(this);
        }

        public static ChoiceParser<T> operator |(Parser<T> a, Parser<T> b)
        {
            // Appends to an existing unnamed choice in place, so that unnamed left operand is
            // changed; a named choice is nested instead.
            if (a is ChoiceParser<T> choice &&
                a.Name == null)
            {
                choice.Add(b);
                return choice;
            }
            return new ChoiceParser<T>(a, b);
        }

        public static ChoiceParser<T> operator |(T a, Parser<T> b)
        {
            return new MatchParser<T>(a) | b;
        }

        public static ChoiceParser<T> operator |(Parser<T> a, T b)
        {
            return a | new MatchParser<T>(b);
        }
    }
}
