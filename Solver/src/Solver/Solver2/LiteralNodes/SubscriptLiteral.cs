/*
 * Renders a standalone subscript that attaches to whatever precedes it, in MathML, ASCII math, SEO
 * text, solver format and LaTeX.
 */
using System.Globalization;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    class SubscriptLiteral : LiteralNode
    {
        protected Node Subscript;

        public SubscriptLiteral(Node subscript, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Subscript = subscript;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // The base is an empty mrow, so only the subscript is drawn.
            return "<msub><mrow/>" + Subscript.ToMathML(ci, depth) + "</msub>";
        }

        internal override Node Clone()
        {
            return new SubscriptLiteral(Subscript, StepParent, Explanation);
        }

        public override string ToString()
        {
            return @"^{" + Subscript + "}";
        }

        public override string ToAsciiMath()
        {
            return @"_(" + Subscript.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return @"_" + Subscript.ToSeoText(options);
        }

        public override string ToSolverFormatUndecorated()
        {
            // Solver format wraps the subscript in the <SUB> and <sub> markers.
            return "<SUB>" + Subscript.ToSolverFormatUndecorated() + "<sub>";
        }

        public override string ToLatex()
        {
            // The trailing space separates the LaTeX subscript from whatever follows it.
            return "_{" + Subscript.ToLatex() + "} ";
        }
    }
}
