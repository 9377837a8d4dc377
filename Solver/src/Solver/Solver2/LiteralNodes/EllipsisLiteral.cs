/*
 * A literal node for an ellipsis that holds no value and only gives its text in each output
 * format: three dots in plain, AsciiMath, SEO and solver text, \ldots in LaTeX, and the horizontal
 * ellipsis character as an operator element in MathML.
 */
using Solver.Solver2.Explanations;
using Solver2;
using System.Globalization;

namespace Solver.Solver2.LiteralNodes
{
    class EllipsisLiteral : LiteralNode
    {
        public EllipsisLiteral(
          Node stepParent = null,
          Explanation explanation = null)
          : base(
          stepParent: stepParent,
          explanation: explanation)
        {
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // Indents by depth spaces and ends with a newline, so nested MathML output keeps one
            // element per line.
            return new string(' ', depth) + "<mo>&#x2026;</mo>\n";
        }

        public override string ToLatex()
        {
            return "\\ldots ";
        }

        internal override Node Clone()
        {
            // The copy takes this node as its step parent, not this node's own step parent.
            return new EllipsisLiteral(this, Explanation);
        }

        public override string ToString()
        {
            return "...";
        }

        public override string ToAsciiMath()
        {
            return "...";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "...";
        }

        public override string ToSolverFormatUndecorated()
        {
            return ToString();
        }
    }
}
