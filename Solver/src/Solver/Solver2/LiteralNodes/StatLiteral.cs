/*
 * Represents a permutation or combination count such as nPr or nCr, holding the letter between the
 * two operands and writing the expression in each output format. The letter decides the reading: P
 * means permutation and C combination, and the AsciiMath and search-text forms treat every letter
 * other than P as a combination.
 */
using System.Globalization;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class StatLiteral : LiteralNode
    {
        protected Node Left;
        protected Node Right;
        protected char Middle;

        public StatLiteral(char middle, Node left, Node right, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Middle = middle;
            Left = left;
            Right = right;
        }

        /// <summary>
        /// Uses mmultiscripts so the letter is the base, Right is its lower-right script and Left
        /// its lower-left prescript, each paired with an empty superscript slot written as none.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            string tabBeforeBegin = new string(' ', depth);
            string tab = new string(' ', depth + 1);
            sb.Append(tabBeforeBegin + "<mmultiscripts>\n");
            sb.Append(tab + "<mo>" + Middle + "</mo>\n");
            sb.Append(Right.ToMathML(ci, 2));
            sb.Append(tab + "<none/>\n").Append(tab + "<mprescripts/>\n");
            sb.Append(Left.ToMathML(ci, 2));
            sb.Append(tab + "<none/>\n");
            sb.Append(tabBeforeBegin + "</mmultiscripts>\n");
            return sb.ToString();
        }

        public bool IsPermutation()
        {
            return Middle == 'P';
        }

        public bool IsCombination()
        {
            return Middle == 'C';
        }

        public override string ToString()
        {
            return "{" + Left + "}_" + Middle + "_{" + Right + "}";
        }

        public override string ToAsciiMath()
        {
            return (IsPermutation() ? "\\Perm" : "\\Comb") +
                   "{" + Left.ToAsciiMath() + "}{" + Right.ToAsciiMath() + "}";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Left.ToSeoText(options) + (IsPermutation() ? " permute " : " choose ") + Right.ToSeoText(options);
        }

        public override string ToSolverFormatUndecorated()
        {
            // Each operand's own solver format is wrapped in corner brackets with the letter
            // between them, e.g. 「n」C「r」.
            return "「" + Left.ToSolverFormat() + "」" + Middle + "「" + Right.ToSolverFormat() + "」";
        }

        internal override Node Clone()
        {
            return new StatLiteral(Middle, Left, Right, this, Explanation);
        }
    }
}
