/*
 * Represents n! as a unary operation and turns it into numbers. Expanding gives the product
 * n*(n-1)*...*1, and rewriting gives a partial product times a smaller factorial. SimplifyStep is
 * the entry point: it first tries the base class's step, then expands and simplifies the product.
 * It records option sets that made no progress in failedSimplifyAttempts, so later calls with
 * those options return an error at once. Expanding and rewriting accept only a non-negative
 * integer argument and otherwise return an error node. Paren adds parentheses around the argument
 * in every text format.
 */
using System.Collections.Generic;
using System.Globalization;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.Operators.UnaryOperators
{
    class Factorial : UnaryOperation
    {
        /// <summary>
        /// When true, text renderings wrap the argument in parentheses, as in (n+1)!; the MathML
        /// rendering does not use it.
        /// </summary>
        internal bool Paren;

        internal Factorial(Node arg, bool paren = false,
            Node stepParent = null, Explanation explanation = null) : base(arg, stepParent, explanation)
        {
            Paren = paren;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The argument and Paren are carried over. The step parent and the explanation are
            // reset to their defaults.
            return new Factorial(newArg, Paren);
        }

        internal Node ExpandFactorial()
        {
            var rat = Arg as RationalNumber;
            // Negative, fractional or non-numeric arguments cannot be expanded into a finite list
            // of integer factors.
            if (rat == null || !rat.IsInteger() || !rat.IsNonNegative())
            {
                return Node.MakeError("Can only expand non-negative arguments to factorial.");
            }

            var n = (int)rat.Value;
            var nodes = new List<Node>();
            // Counts down from n, so 4 gives the factors 4, 3, 2, 1.
            for (var i = n; i >= 1; i--)
            {
                nodes.Add(new RationalNumber(i));
            }

            var multiplication = Multiplication.MakeFromFactorArray(nodes.ToArray());
            // The product replaces this node in the step history, with an explanation that names
            // both forms.
            return multiplication.SkipIntermediateSteps(this, new Explanation(@"Expand {0} to {1}.", this, multiplication));
        }

        internal Node ExpandFactorialAndSimplify()
        {
            var expanded = ExpandFactorial();
            // The simplified result keeps the expanded product as its more detailed step, so the
            // steps show 4!, then 4*3*2*1, then its simplified value.
            return expanded.Simplify().MakeMoreDetail(expanded, new Explanation("Simplify."));
        }

        /// <summary>
        /// Rewrites n! as a product times a smaller factorial, for example 5! with lowerBase 3 becomes
        /// 5*4*3!.
        /// </summary>
        internal Node RewriteFactorial(RationalNumber lowerBase)
        {
            var rat = Arg as RationalNumber;
            if (rat == null || !rat.IsInteger() || !rat.IsNonNegative())
            {
                return Node.MakeError("Can only expand non-negative arguments to factorial.");
            }

            var n = (int)rat.Value;
            // lowerBase must be strictly smaller than the argument, otherwise no factors would come
            // before lowerBase!.
            if (n <= lowerBase.Value)
            {
                return Node.MakeError("Can only rewrite if the base is greater than the passed in base.");
            }
            var nodes = new List<Node>();
            // Stops just above lowerBase, so lowerBase itself is left inside the factorial.
            for (var i = n; i > (int)lowerBase.Value; i--)
            {
                nodes.Add(new RationalNumber(i));
            }

            var multiplication = new Multiplication(Multiplication.MakeFromFactorArray(nodes.ToArray()), new Factorial(lowerBase));
            return multiplication.SkipIntermediateSteps(this, new Explanation(@"Rewrite {0} as {1}.", this, multiplication));
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false,
            bool limitMatchPartDepth = false)
        {
            // Yields nothing, so a factorial never matches anything through this override.
            yield break;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // Each level indents by one more space, and the argument sits one level deeper inside
            // the mrow.
            var tabs = new string(' ', depth);
            return tabs + @"<mrow>
" + Arg.ToMathML(ci, depth + 1)
                   + tabs + @"<mo>!</mo></mrow>
";
        }

        public override string ToString()
        {
            var stringOfArg = Arg.ToString();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "!";
        }

        public override string ToAsciiMath()
        {
            var stringOfArg = Arg.ToAsciiMath();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "!";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var stringOfArg = Arg.ToSeoText(options);
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "!";
        }

        public override string ToLatex()
        {
            var stringOfArg = Arg.ToLatex();
            if (Paren)
            {
                stringOfArg = @"\left( " + stringOfArg + @"\right) ";
            }
            return stringOfArg + "!";
        }

        public override string ToSolverFormatUndecorated()
        {
            var stringOfArg = Arg.ToSolverFormat();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "!";
        }

        internal override Node Clone()
        {
            // The argument is cloned and this node becomes the step parent. The failed-option set
            // is copied, so later failures on the clone do not change this node's set.
            return new Factorial(Arg.Clone(), Paren, this, Explanation)
            {
                failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts)
            };
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // Options already recorded as failing are rejected without retrying.
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError("Not attempting simplification because it failed previously.");
            }

            var result = SimplifyStepInternal(so);
            // A result that is an error or this same node means no progress, so these options are
            // remembered.
            if (result.Error || ReferenceEquals(result, this))
            {
                failedSimplifyAttempts.Add(so);
            }
            return result;
        }
        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            // The base class's step runs first, and only if it returns this node unchanged is
            // expansion tried.
            var simplified = base.SimplifyStep();
            if (!ReferenceEquals(simplified, this))
            {
                return simplified;
            }
            simplified = ExpandFactorialAndSimplify();
            if (!simplified.Error)
            {
                return simplified;
            }
            // Returning this node tells SimplifyStep that nothing changed.
            return this;
        }

        /// <summary>
        /// Runs only the base class's step, which leaves the factorial itself unexpanded.
        /// </summary>
        internal Node SimplifyInsideFactorial()
        {
            var simplified = base.SimplifyStep();
            if (!ReferenceEquals(simplified, this))
            {
                return simplified;
            }
            return this;
        }
    }


}
