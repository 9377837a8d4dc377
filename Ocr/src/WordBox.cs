/*
 * A box made of letter boxes, spanning the smallest rectangle that holds them all. Enumerating it
 * yields the connected components of every letter in order. EnumerateNeighborFormat yields either
 * each letter or one "word" marker, depending on whether the letters' combined best strings look
 * like math.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    public class WordBox : Box
    {
        public readonly Box[] Letters;
        public const int MinLettersForWord = 3;

        public WordBox(params Box[] letters) : base(GetBounds(letters))
        {
            // Copied element by element, so changes to the caller's array do not affect Letters.
            Letters = new Box[letters.Length];
            for (int i = 0; i < letters.Length; i++)
            {
                Letters[i] = letters[i];
            }
        }

        private static Tuple<int, int, int, int> GetBounds(Box[] boxes)
        {
            // An empty letter list makes Min throw.
            int left = boxes.Min(x => x.Left);
            int top = boxes.Min(x => x.Top);
            int right = boxes.Max(x => x.Right);
            int bottom = boxes.Max(x => x.Bottom);
            return Tuple.Create(left, top, right, bottom);
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return Letters.SelectMany(box => box).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            if (IsMath())
            {
                foreach (Box letter in Letters)
                {
                    yield return letter;
                }
            }
            else
            {
                // Marked at the horizontal middle, e.g. Left 10 and Right 25 give 17 by integer
                // division.
                yield return new Marker("word", Left + (Right - Left) / 2, this);
            }
        }

        private bool IsMath()
        {
            string text = string.Join("", Letters.Select(x => x.BestString)).ToLower();
            // Short groups count as math unless they spell "or", "of" or "if"; longer ones count
            // only when listed in mathWhitelist.
            if (Letters.Length < MinLettersForWord)
            {
                return !wordWhitelist.Contains(text);
            }
            return mathWhitelist.Contains(text);
        }

        private static HashSet<string> wordWhitelist = new HashSet<string>() { "or", "of", "if" };

        private static HashSet<string> mathWhitelist = new HashSet<string>()
        {
            "log", "sin", "cos", "tan", "csc", "sec", "cot",
            "sinh", "cosh", "tanh", "csch", "sech", "coth",
            "arcsin", "arccos", "arctan", "arccsc", "arcsec", "arccot",
            "abc", "pqr", "xyz"
        };
    }
}
