/*
 * Represents a summation over one argument with optional lower and upper bounds and writes it in
 * each output format. The argument is the only entry in ChildNodes, while the bounds are held
 * apart, so code walking the children sees only the summand. Each formatter leaves out a missing
 * bound in its own way.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class SumLiteral : LiteralNode
    {
        protected Node SumFrom;
        protected Node SumTo;

        public SumLiteral(Node arg, Node sumFrom = null, Node sumTo = null, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            SumFrom = sumFrom;
            SumTo = sumTo;
            ChildNodes = new List<Node> { arg };
        }

        internal override Node Clone()
        {
            return new SumLiteral(ChildNodes[0], SumFrom, SumTo);
        }

        /// <summary>
        /// Builds a new sum with the same bounds around newArg instead of the current argument,
        /// then links it to this sum through SkipIntermediateSteps.
        /// </summary>
        internal Node ReplaceArg(Node newArg)
        {
            var newSum = ((SumLiteral)Clone());
            newSum.ChildNodes = new List<Node> { newArg };
            return newSum.SkipIntermediateSteps(this);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Σ[");
            // Bounds are written only when present, each followed by a comma: Σ[1,n,x] with both
            // bounds and Σ[x] with none.
            sb.Append(SumFrom != null ? SumFrom + "," : "");
            sb.Append(SumTo != null ? SumTo + "," : "");
            sb.Append(ChildNodes[0] + "]");
            return sb.ToString();
        }

        public override string ToAsciiMath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\\sum");
            sb.Append(SumFrom != null ? "_(" + SumFrom.ToAsciiMath() + ")" : "");
            sb.Append(SumTo != null ? "^(" + SumTo.ToAsciiMath() + ")" : "");
            sb.Append(ChildNodes[0].ToAsciiMath());
            return sb.ToString();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "sum " + (SumFrom != null ? "from " + SumFrom.ToSeoText(options) + " " : "") + (SumTo != null ? "to " + SumTo.ToSeoText(options) + " " : "") + "of " + ChildNodes[0].ToSeoText(options);
        }

        public override string ToSolverFormatUndecorated()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("+<A>sum,");
            // Unlike ToString, an empty bound field still gets its comma, so the fields keep fixed
            // positions: no bounds gives +<A>sum,,, then the argument and <a>.
            sb.Append(SumFrom != null ? SumFrom.ToSolverFormat() : "").Append(",");
            sb.Append(SumTo != null ? SumTo.ToSolverFormat() : "").Append(",");
            sb.Append(ChildNodes[0].ToSolverFormat()).Append("<a>");
            return sb.ToString();
        }

        public override string ToLatex()
        {
            return "\\sum_{" + (SumFrom != null ? SumFrom.ToLatex() : "") + "}^{" + (SumTo != null ? SumTo.ToLatex() : "") + "} " + ChildNodes[0];
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            string tabOp = new string(' ', depth); string tabInner = new string(' ', depth + 1);
            string tab = new string(' ', depth + 2); string tabInner2 = new string(' ', depth + 3);
            // The sigma and its bounds sit in a displaystyle munderover, lower bound first, so
            // they render stacked below and above the sign; the invisible function-application
            // character then joins the sign to the summand.
            sb.Append(tabOp + "<mrow>");
            sb.Append(tabInner + "<mstyle displaystyle=\"true\">\n");
            sb.Append(tab + "<munderover>\n");
            sb.Append(tabInner2 + "<mo>&#x2211;</mo>\n");
            sb.Append(SumFrom != null ? SumFrom.ToMathML(ci, 3) : "");
            sb.Append(SumTo != null ? SumTo.ToMathML(ci, 3) : "");
            sb.Append(tab + "</munderover>");
            sb.Append(tabInner + "</mstyle>");
            sb.Append(tabInner + "<mo>&#8289;</mo>\n");
            sb.Append(ChildNodes[0].ToMathML(ci, 2));
            sb.Append(tabOp + "</mrow>\n");
            return sb.ToString();
        }
    }
}
