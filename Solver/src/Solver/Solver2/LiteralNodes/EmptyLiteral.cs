/*
 * A literal that stands for nothing: every renderer returns an empty string, so it can sit in a
 * tree without adding any output.
 */
using System.Collections.Generic;
using System.Globalization;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    class EmptyLiteral : LiteralNode
    {
        public EmptyLiteral(Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            // Starts with an empty child list, so code that walks ChildNodes finds no children
            // here.
            ChildNodes = new List<Node>();
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            return "";
        }

        internal override Node Clone()
        {
            // The copy keeps the step parent and the explanation.
            return new EmptyLiteral(StepParent, Explanation);
        }

        public override string ToString()
        {
            return "";
        }

        public override string ToAsciiMath()
        {
            return "";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "";
        }

        public override string ToSolverFormatUndecorated()
        {
            return "";
        }
    }
}
