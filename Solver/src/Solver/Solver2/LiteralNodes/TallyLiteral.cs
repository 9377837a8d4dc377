/*
 * Represents a tally of Number marks and writes them as vertical bars grouped in fives.
 */
using System;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class TallyLiteral : LiteralNode
    {
        public readonly int Number;

        public TallyLiteral(int number, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Number = number;
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            var sb = new System.Text.StringBuilder(new string(' ', depth));
            for (var i = 0; i < Number; i++)
            {
                var space = "";
                // Every fifth mark after the first group, at i = 5, 10 and so on, gets medium
                // space on its left, so 7 marks render as five bars, a gap, then two.
                if (i != 0 && i%5 == 0)
                    space = " lspace=\"mediummathspace\" rspace=\"0\"";
                sb.Append("<mo" + space + ">|</mo>");
            }
            return sb.Append("\n").ToString();
        }

        public override string ToSolverFormatUndecorated()
        {
            return "<Z>tally," + Number + "<z>";
        }

        internal override Node Clone()
        {
            return new TallyLiteral(Number, this, Explanation);
        }

        public override string ToString()
        {
            // Puts a space after each full run of five bars and trims the trailing one: 7 gives
            // ||||| || and 10 gives ||||| |||||; zero gives an empty string.
            return new string('|', Number).Replace("|||||", "||||| ").TrimEnd();
        }

        public override string ToAsciiMath()
        {
            return new string('|', Number).Replace("|||||", "||||| ").TrimEnd();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return ToString();
        }
        internal TallyLiteral AddOne(Explanation expl = null)
        {
            // Returns a new tally one higher with this one as step parent; this tally is not
            // changed.
            return new TallyLiteral(Number + 1, this, expl);
        }
    }
}
