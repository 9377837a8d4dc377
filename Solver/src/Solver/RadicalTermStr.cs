/*
 * Reads a single radical term in ~;index;radicand~ text and returns its radicand and the text
 * before and after it. Tildes are matched without regard to brackets, unlike the expression form.
 */
using System;
using Solver.Core;

namespace Solver
{
    class RadicalTermStr : RadicalBase
    {
        /// <summary>
        /// Extra parentheses are stripped from the radicand through PolyOper; the original text is
        /// used when that yields nothing.
        /// </summary>
        public CompoundPolyStr insideRadical
        {
            get
            {
                return new CompoundPolyStr(
                    new PolyOper(insideRadicalStr, new Solver.Input.ProblemInfo()).removeExtraParen().lastOrOriginal(insideRadicalStr));
            }
        } //end function
        /// <summary>
        /// Each tilde flips the flag, so after "3~;2;x~y" only "y" is kept, and the inside of any
        /// later radical is skipped.
        /// </summary>
        public string afterRadical
        {
            get
            {
                string s = "";
                MathBoolean isRad = new MathBoolean();
                bool start = false;
                foreach (char c in this.str)
                {
                    if (c == '~')
                    {
                        isRad.reverseBoolean();
                        start = true;
                    }
                    if ((start & !isRad.val) & !(c == '~'))
                        s += Convert.ToString(c);
                }
                return s;
            }
        } //end function
        /// <summary>
        /// Returns the text before the very first tilde, even one inside brackets.
        /// </summary>
        public string beforeRadical
        {
            get
            {
                string s = "";
                foreach (char c in this.str)
                {
                    if (c == '~')
                        break;
                    s += Convert.ToString(c);
                }
                return s;
            }
        } //end function
         public RadicalTermStr(string intxt)
            : base(intxt)
        {

        } //end sub
        public RadicalTermStr()
        {
        } //end function
    }
}
