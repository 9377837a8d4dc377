/*
 * Holds one token or merged group from the problem text together with its classification flags.
 * solverFormat builds a converted form word by word and caches it; the text setter clears that
 * cache, so the form is rebuilt after every text change.
 */
using System;
using System.Text.RegularExpressions;

namespace Solver
{
    public class WordInfo
    {
        public bool isWord;
        public bool isProblem;
        public bool isVar;
        public bool isUnit;
        private string _text;
        private string _solFor;

       

        public bool endsWithNumber()
        {
            return Regex.IsMatch(_text, "[0-9]$");
        }

        public bool startsWithNumber()
        {
            return Regex.IsMatch(_text, "^[0-9]");
        }

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                _solFor = "";
            }
        }

        public string solverFormat()
        {
            if (_solFor == "")
            {
                // Each space-separated piece goes through Problem.addInitialPlusSigns; empty
                // pieces from repeated spaces keep one space, and trailing spaces are trimmed on
                // return.
                foreach (var word in text.Split(" ".ToCharArray()))
                {
                    if (word != "")
                    {
                        _solFor += Problem.addInitialPlusSigns(word) + " ";
                    }
                    else
                    {
                        _solFor += " ";
                    }
                }
            }
            return _solFor.TrimEnd(" ".ToCharArray());
        }

        public WordInfo clone()
        {
            // Copies the text and three of the flags; isVar stays false in the copy, and the
            // cached form is rebuilt because text goes through its setter.
            return new WordInfo
                   {
                       text = _text,
                       isWord = isWord,
                       isProblem = isProblem,
                       isUnit = isUnit
                   };
        }
    }
}
