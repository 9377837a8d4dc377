/*
 * Wraps one node with an overbar and renders it in each format; solver format has a special case
 * for the plain variable x.
 */
using System.Globalization;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;

namespace Solver.Solver2.LiteralNodes
{
    class OverBarLiteral : LiteralNode
    {
        protected readonly Node Var;

        public OverBarLiteral(Node var, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Var = var;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var stringBuilder = new StringBuilder();
            // An accent mover draws the overline above the grouped node.
            stringBuilder.Append(@"<mover accent=""true"">").Append("<mrow>");
            stringBuilder.Append(Var.ToMathML(ci, depth));
            stringBuilder.Append("</mrow><mo>&OverBar;</mo></mover>");
            return stringBuilder.ToString();
        }

        internal override Node Clone()
        {
            return new OverBarLiteral(Var, StepParent, Explanation);
        }

        public override string ToString()
        {
            return Var + "-bar";
        }

        public override string ToAsciiMath()
        {
            return "bar" + Var.ToAsciiMath();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Var.ToSeoText(options) + @" bar";
        }

        public override string ToSolverFormatUndecorated()
        {
            // Only a node equal to a Variable named x takes this path; it becomes a variable whose
            // name already carries the bar, while every other node is wrapped in the <U>over, and
            // <u> markers.
            if (Var.Equals(new Variable(@"x")))
            {
                return new Variable("x̄").ToSolverFormatUndecorated();
            }

            return "<U>over," + Var.ToSolverFormat() + "<u>";
        }
    }
}
