/*
 * Holds a congruence statement between two shapes from Prover and renders it in each output format
 * as left shape, congruence mark, right shape.
 */
using System.Globalization;
using System.Text;
using Solver.Solver2.Explanations;
using Prover;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    class CongruencyLiteral : LiteralNode
    {
        internal Prover.Shape Left;
        internal Prover.Shape Right;

        public CongruencyLiteral(Prover.Shape left, Prover.Shape right, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            Left = left;
            Right = right;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth = 0)
        {
            var stringBuilder = new StringBuilder();
            // Both shapes are rendered at the same depth as this node, not one level deeper.
            stringBuilder.Append(Left.ToMathML(ci, depth)).Append(@"<mo>&cong;</mo>").Append(Right.ToMathML(ci, depth));
            return stringBuilder.ToString();
        }

        internal override Node Clone()
        {
            // The clone shares the same two shape objects.
            return new CongruencyLiteral(Left, Right, StepParent, Explanation);
        }

        public override string ToString()
        {
            return Left + "≅" + Right;
        }

        public override string ToAsciiMath()
        {
            return Left + @"~=" + Right;
        }

        public override string ToSolverFormatUndecorated()
        {
            // The plain, ASCII, solver and SEO forms all take the shapes' own ToString text
            // through string concatenation; solver format marks congruence with @.
            return Left + "@" + Right;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Left + @" is congruent to " + Right;
        }
    }
}
