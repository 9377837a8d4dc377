/*
 * Represents a percentage of one argument and simplifies it by dividing a rational argument by
 * 100. SimplifyStep guards with failedSimplifyAttempts: option sets whose attempt ended in an
 * error or in no change are remembered and rejected on later calls. Only a RationalNumber argument
 * converts; any other argument leaves the node as it is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Solver.Solver2.LiteralNodes;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.Operators.UnaryOperators
{
    class Percent : UnaryOperation
    {
        /// <summary>
        /// When true, text renderings wrap the argument in parentheses; the MathML rendering does
        /// not use it.
        /// </summary>
        internal bool Paren;

        internal Percent(Node arg, bool paren = false,
            Node stepParent = null, Explanation explanation = null) : base(arg, stepParent, explanation)
        {
            Paren = paren;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // The argument is replaced. Paren and the explanation are carried over, and this node
            // becomes the step parent.
            return new Percent(newArg, Paren, this, Explanation);
        }

        internal RationalNumber MakeRationalNumber()
        {
            // Only a bare RationalNumber converts; an argument such as 2+3 is not a RationalNumber
            // here and gets the error result.
            if (Arg is RationalNumber)
            {
                // The argument is divided by 100 through a Fraction, so 25% becomes 25/100, whose
                // value is 0.25; the step is recorded as replacing this node.
                return (RationalNumber)new Fraction(Arg, new RationalNumber(100)).MakeRationalNumber()
                    .SkipIntermediateSteps(this, new Explanation(@"Convert {0} to a decimal.", this));
            }

            // The error comes back as a RationalNumber, so callers can check Error without a cast.
            return RationalNumber.MakeError(@"Argument is not a rational number.");
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false,
            bool limitMatchPartDepth = false)
        {
            // Yields nothing, so a percent never matches anything through this override.
            yield break;
        }


        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var tabs = new String(' ', depth);
            // The % sign is written as an identifier element, indented one space past this node's
            // own level.
            return tabs + @"<mrow>
" + Arg.ToMathML(ci, depth + 1)
                   + tabs + @" <mi>%</mi>
" + tabs + @"</mrow>
";
        }

        public override string ToString()
        {
            var stringOfArg = Arg.ToString();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "%";
        }

        public override string ToAsciiMath()
        {
            var stringOfArg = Arg.ToAsciiMath();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "%";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var stringOfArg = Arg.ToSeoText(options);
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "%";
        }

        public override string ToSolverFormatUndecorated()
        {
            var stringOfArg = Arg.ToSolverFormat();
            if (Paren)
            {
                stringOfArg = "(" + stringOfArg + ")";
            }
            return stringOfArg + "%";
        }

        internal override Node Clone()
        {
            // Clones the argument, makes this node the step parent, and copies the failed-option
            // set so the two nodes record failures separately.
            return new Percent(Arg.Clone(), Paren, this, Explanation)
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

            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError("Not attempting simplification because it failed previously.");
            }

            var result = SimplifyStepInternal(so);
            // An error or an unchanged node means no progress, so these options will be refused on
            // the next call.
            if (result.Error || ReferenceEquals(result, this))
            {
                failedSimplifyAttempts.Add(so);
            }
            return result;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            // A failed conversion falls back to returning this node, which SimplifyStep counts as
            // a failure.
            var result = MakeRationalNumber();
            if (!result.Error)
                return result;

            return this;
        }
    }
}
