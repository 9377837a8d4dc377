/*
 * Wraps a single node as a span. It is written as <{...}> in plain text, "span(...)" in AsciiMath
 * and SEO text, angle brackets around braces in LaTeX and MathML, and an ISET group in solver
 * format. The inner node is held both in the list field and as the only entry in ChildNodes.
 */
using System.Collections.Generic;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;

namespace Solver.Solver2.LiteralNodes
{
    class ISetLiteral : LiteralNode
    {
        /// <summary>
        /// Set once, in the constructor, to the same node placed in ChildNodes[0].
        /// </summary>
        protected Node list;

        public ISetLiteral(Node listIn, Node stepParent = null, Explanation explanation = null)
                : base(stepParent, explanation)
        {
            list = listIn;
            ChildNodes = new List<Node>() { list };
        }

        public override string ToString()
        {
            return "<{" + list + "}>";
        }

        public override string ToSolverFormatUndecorated()
        {
            StringBuilder sb = new StringBuilder();
            // Puts the inner node's solver text between "+<Z>ISET," and "<z>".
            sb.Append("+<Z>ISET,").Append(list.ToSolverFormat()).Append("<z>");
            return sb.ToString();
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            StringBuilder sb = new StringBuilder();
            string indent = new string(' ', depth);
            string innerIndent = new string(' ', depth + 1);

            sb.Append(indent).Append("<mrow>\n");
                // The angle brackets and braces are written as the editor writes a set's braces,
                // which MathMLParser reads back as a span (it has no mfenced of "<" and ">").
                sb.Append(innerIndent).Append("<mo>&lt;</mo>\n").Append(innerIndent).Append("<mo>{</mo>\n");
                // The inner node sits one level deeper than the mrow.
                sb.Append(list.ToMathML(ci, depth + 1));
                sb.Append(innerIndent).Append("<mo>}</mo>\n").Append(innerIndent).Append("<mo>&gt;</mo>\n");
            sb.Append(indent).Append("</mrow>\n");

            return sb.ToString();
        }

        /// <summary>
        /// Nests \langle...\rangle around \{...\}, each pair sized with \left and \right.
        /// </summary>
        public override string ToLatex()
        {
            return "\\left\\langle\\left\\{" + list.ToLatex() + "\\right\\}\\right\\rangle";
        }

        public override string ToAsciiMath()
        {
            return "span(" + list.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "span(" + list.ToSeoText(options) + ")";
        }

        internal override Node Clone()
        {
            // Unlike the other literals, this deep-clones the inner node. The step parent and
            // explanation are not passed on, so the clone gets the defaults.
            return new ISetLiteral(list.Clone());
        }
    }
}
