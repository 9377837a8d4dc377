/*
 * Represents a word or other plain text, optionally with a subscript, and writes it in each output
 * format. The word is not split into child nodes; ChildNodes is empty and the subscript is held
 * apart. Only the MathML output translates the word, and only for a non-English culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class WordLiteral : LiteralNode
    {
        protected string Word;

        internal readonly Node Subscript;
        /// <summary>
        /// Shared by every instance and created on first need, so one translator serves all
        /// translated words.
        /// </summary>
        private static Language _translator;

        public WordLiteral(string word, Node subscript = null, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Word = word;
            Subscript = subscript;
            ChildNodes = new List<Node>();
        }

        public override string ToString()
        {
            var result = Word;
            if (Subscript != null)
                result += "[" + Subscript + "]";
            return result;
        }

        public override string ToAsciiMath()
        {
            var result = "text{" + Word + "}";
            if (Subscript != null)
                result += "_(" + Subscript.ToAsciiMath() + ")";
            return result;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Word + (Subscript != null ? "_" + Subscript.ToSeoText(options) : "");
        }

        public override string ToLatex()
        {
            var result = Word;
            if (Subscript != null)
                result += "_{" + Subscript + "}";
            return result;
        }

        public override string ToSolverFormatUndecorated()
        {
            string result = Word;
            if (Subscript != null)
                result += "「" + Subscript.ToSolverFormat() + "」";
            return result;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string tab = new string(' ', depth);
            var translateWord = Word;
            // With a null culture or English the word is written as is; otherwise it is translated
            // into the culture's two-letter language.
            if (ci != null && ci.TwoLetterISOLanguageName != "en")
            {
                _translator = _translator ?? new Language();
                translateWord = _translator.TranslateFormattedString(translateWord, ci.TwoLetterISOLanguageName,
                    false);
            }

            string resultingMathML = tab + "<mtext>" + translateWord + "</mtext>\n";
            if (Subscript != null)
            {
                // With a subscript, the word's mtext becomes the base of an msub and the subscript
                // its second child.
                resultingMathML = new string(' ', depth) + "<msub>\n" + resultingMathML + Subscript.ToMathML(ci, 0) +
                                  new string(' ', depth) + "</msub>\n";
            }
            return resultingMathML;
        }

        internal override Node Clone()
        {
            return new WordLiteral(Word, Subscript, this, Explanation);
        }

        /// <summary>
        /// Appends all strings in toAdd to this word, with no space separating them
        /// </summary>
        public WordLiteral Combine(IEnumerable<string> toAdd)
        {
            // Concatenates in order starting from the word, so ab with c and d gives abcd; the
            // result has no subscript, step parent or explanation.
            return new WordLiteral(toAdd.Aggregate(Word, (current, wl) => current + wl));
        }
    }
}
