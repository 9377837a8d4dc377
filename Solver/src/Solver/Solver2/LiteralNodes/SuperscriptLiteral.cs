/*
 * Holds only the exponent part of an input, without a base, and writes it in each output format as
 * a superscript marker around the exponent's own output.
 */
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    /// <summary>
    /// A special LiteralNode that represents the superscript portion of an Input.
    /// </summary>
    internal class SuperscriptLiteral : LiteralNode
    {
        protected Node Superscript;

        public SuperscriptLiteral(Node superscript, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Superscript = superscript;
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            // An empty mrow stands as the base so msup still has its two children while only the
            // raised exponent shows.
            return "<msup><mrow/>" + Superscript.ToMathMLUndecorated(ci, depth) + "</msup>";
        }

        internal override Node Clone()
        {
            return new SuperscriptLiteral(Superscript, StepParent, Explanation);
        }

        public override string ToString()
        {
            return "^{" + Superscript + "}";
        }

        public override string ToAsciiMath()
        {
            return "^(" + Superscript.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            // Search text uses a bare caret with no brackets, e.g. ^2.
            return "^" + Superscript.ToSeoText(options);
        }

        public override string ToLatex()
        {
            return "^{" + Superscript.ToLatex() + "}";
        }

        public override string ToSolverFormatUndecorated()
        {
            return "<SUP>" + Superscript.ToSolverFormatUndecorated() + "<sup>";
        }
    }
}
