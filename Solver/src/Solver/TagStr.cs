/*
 * Wraps one markup token and compares it with fixed three-character tags, where an uppercase
 * letter opens and the lowercase one closes: F for fractions, E for exponents, O for functions and
 * N for new lines. The parameterless constructor leaves the text null. addColor ignores the
 * wrapped text and surrounds its argument with <C> and <c>.
 */
using System;

namespace Solver
{
    class TagStr
    {
        private readonly string _intxt;

        public TagStr(string inTxt)
        {
            _intxt = inTxt;
        }

        public TagStr()
        {
        }

        public bool isOpenFrac()
        {
            if (_intxt == "<F>") { return true; } return false;
        }

        public bool isCloseFrac()
        {
            if (_intxt == "<f>") { return true; } return false;
        }

        public bool isOpenExp()
        {
            if (_intxt == "<E>") { return true; } return false;
        }

        public bool isOpenFunc()
        {
            if (_intxt == "<O>") { return true; } return false;
        }

        public bool isCloseFunc()
        {
            if (_intxt == "<o>") { return true; } return false;
        }

        public bool isCloseExp()
        {
            if (_intxt == "<e>") { return true; } return false;
        }

        public bool isNewLineClose()
        {
            if (_intxt == "<n>") { return true; } return false;
        }

        public bool isNewLineOpen()
        {
            if (_intxt == "<N>") { return true; } return false;
        }

        public bool isTag()
        {
            {
                // Only the first and third characters are checked, so the text needs at least
                // three characters; for example "<x>" and "<xy>..." both pass.
                if ((_intxt[0] == Char.Parse("<")) & (_intxt[2] == Char.Parse(">"))) { return true; }
            }
            return false;
        }

        public string addColor(string inTxt)
        {
            return "<C>" + inTxt + "<c>";
        }
    }
}
