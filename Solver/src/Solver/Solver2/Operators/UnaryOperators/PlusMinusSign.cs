/*
 * Represents a ± sign applied to one argument node and renders it as plain text, LaTeX, MathML,
 * spoken-style SEO text and solver format. Every renderer except MathML puts the argument in
 * parentheses when NeedsParens says so. Match always returns an empty list, so pattern matching
 * finds no match through this node.
 */
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;
using Solver2.Operators;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.Operators.UnaryOperators
{
    class PlusMinusSign: UnaryOperation
    {
        public PlusMinusSign(Node arg, Node stepParent = null, Explanation explanation = null)
        :base(arg, stepParent, explanation)
        {
        }

        /// <summary>
        /// The new node records this one as its step parent and takes the new argument's
        /// explanation.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new PlusMinusSign(newArg, this, newArg.Explanation);
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            return new List<MatchObject>();
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            return "<mrow><mo>&#x00B1;" + Arg.ToMathML(ci, 0) + "</mo></mrow>";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            if (NeedsParens())
            {
                return "plus or minus (" + Arg.ToSeoText(options) + ")";
            }
            return "plus or minus " + Arg.ToSeoText(options);
        }

        internal override Node Clone()
        {
            // The argument is cloned and the explanation kept, with this node recorded as the
            // clone's step parent.
            return new PlusMinusSign(Arg.Clone(), this, Explanation);
        }

        public override string ToString()
        {
            if (NeedsParens())
            {
                return "±(" + Arg + ")";
            }
            return "±" + Arg;
        }

        public override string ToLatex()
        {
            if (NeedsParens())
            {
                return @"\pm(" + Arg.ToLatex() + ")";
            }
            return @"\pm" + Arg.ToLatex();
        }

        public override string ToSolverFormatUndecorated()
        {
            // Node.ToSolverFormat adds the attribute prefix and suffix around this.
            if (NeedsParens())
            {
                return @"\(" + Arg.ToSolverFormat() + ")";
            }
            else
            {
                return @"\" + RemoveLeadingPlus(Arg.ToSolverFormat());
            }
        }

        /// <summary>
        /// Parentheses are needed when the argument starts with a negative or is an Addition. This
        /// gives ±(a+b) rather than ±a+b, and ±(-3) rather than ±-3.
        /// </summary>
        private bool NeedsParens()
        {
            return Arg.HasLeadingNegative() || Arg is global::Solver2.Operators.BinaryOperators.Addition;
        }
    }
}
