/*
 * Represents the composition of two functions as a literal node and renders it as MathML, solver
 * format, ASCII math, SEO text and a plain string. Each rendering writes the outer function, then
 * a composition mark, then the inner function. It hands each part to that child node's own
 * renderer for the same format. The code here sets the two parts only in the constructors.
 */
using System.Globalization;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;

namespace Solver.Solver2.LiteralNodes
{
    class CompositeFunctionLiteral : LiteralNode
    {
        protected Node OuterFunction;
        protected Node InnerFunction;

        public CompositeFunctionLiteral(Node outerFunc, Node innerFunc, Node stepParent = null,
            Explanation explanation = null) : base(stepParent, explanation)
        {
            OuterFunction = outerFunc;
            InnerFunction = innerFunc;
        }

        /// <summary>
        /// Wraps both plain names in Variable nodes, so the names f and g become the variables f
        /// and g.
        /// </summary>
        public CompositeFunctionLiteral(string outerFunc, string innerFunc, Node stepParent = null,
            Explanation explanation = null) : base(stepParent, explanation)
        {
            OuterFunction = new Variable(outerFunc);
            InnerFunction = new Variable(innerFunc);
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var stringBuilder = new StringBuilder();
            // An mfenced with an empty separators attribute keeps the composition grouped without
            // adding commas between its three children, and the children render one level deeper
            // than this node.
            stringBuilder.Append("<mfenced separators=''>");
            stringBuilder.Append(OuterFunction.ToMathMLUndecorated(ci, depth + 1));
            stringBuilder.Append("<mo>&#x2218;</mo>");
            stringBuilder.Append(InnerFunction.ToMathMLUndecorated(ci, depth + 1));
            stringBuilder.Append("</mfenced>");

            return stringBuilder.ToString();
        }

        public override string ToSolverFormatUndecorated()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(OuterFunction.ToSolverFormatUndecorated()).Append("∘")
                .Append(InnerFunction.ToSolverFormatUndecorated());
            return stringBuilder.ToString();
        }

        internal override Node Clone()
        {
            // The clone refers to the same outer and inner node objects rather than to copies of
            // them.
            return new CompositeFunctionLiteral(OuterFunction, InnerFunction, StepParent, Explanation);
        }

        public override string ToString()
        {
            return OuterFunction + "∘" + InnerFunction;
        }

        public override string ToAsciiMath()
        {
            // ASCII math uses @ as the composition mark, so f and g give f@g.
            return OuterFunction.ToAsciiMath() + "@" + InnerFunction.ToAsciiMath();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return OuterFunction.ToSeoText(options) + @"o" + InnerFunction.ToSeoText(options);
        }
    }
}
