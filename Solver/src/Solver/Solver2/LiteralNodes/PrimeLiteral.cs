/*
 * Represents an expression followed by prime marks, stored as the base expression and a count.
 * Every export renders the base in its own format and then appends the count as apostrophes;
 * MathML converts those apostrophes into prime entities.
 */
using System;
using System.Linq;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;
using Solver2.Operators.UnaryOperators;
using Solver2.Operators.BinaryOperators;
using System.Globalization;


namespace Solver.Solver2.LiteralNodes
{
    class PrimeLiteral : LiteralNode
    {
        /// <summary>
        /// The constructor folds a PrimeLiteral argument into this one, so Arg does not end up
        /// being a PrimeLiteral and the count is the total. Example: wrapping f' (Arg f, count 1)
        /// with 2 more primes gives Arg f with count 3, rendered f'''.
        /// </summary>
        protected int NumberOfPrimes;
        protected Node Arg;

        public PrimeLiteral(Node arg, int numPrimes, Node stepParent = null, Explanation explanation = null)
            : base (stepParent, explanation)
        {
            if (arg is PrimeLiteral)
            {
                var primeArg = (PrimeLiteral)arg;
                Arg = primeArg.Arg;
                NumberOfPrimes = primeArg.NumberOfPrimes + numPrimes;
            }
            else
            {
                Arg = arg;
                NumberOfPrimes = numPrimes;
            }
        }

        public override string ToString()
        {
            // new String throws ArgumentOutOfRangeException for a negative count, so
            // NumberOfPrimes must not be negative when any export runs.
            return Arg.ToString() + new String('\'', NumberOfPrimes);
        }

        public override string ToSolverFormatUndecorated()
        {
            var primes = new String('\'', NumberOfPrimes);
            return Arg.ToSolverFormat() + primes;
        }

        public override string ToLatex()
        {
            var primes = new String('\'', NumberOfPrimes);
            return Arg.ToLatex() + primes;
        }

        public override string ToAsciiMath()
        {
            var primes = new String('\'', NumberOfPrimes);
            return Arg.ToAsciiMath() + primes;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var primes = new String('\'', NumberOfPrimes);
            return Arg.ToSeoText(options) + primes;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();

            // Every prime becomes a &prime; entity inside one mo element, and that element is
            // itself wrapped in an mi.
            var primes = "<mo>" + new String('\'', NumberOfPrimes).Replace("'", "&prime;") + "</mo>";
            var indent = new string(' ', depth);
            var indent1 = new string(' ', depth + 1);

            sb.Append(indent).Append("<mrow>\n");
            sb.Append(Arg.ToMathML(ci, depth + 1));
            sb.Append(indent1).Append("<mi>").Append(primes).Append("</mi>\n");
            sb.Append(indent).Append("</mrow>\n");

            return sb.ToString();
        }

        internal override Node Clone()
        {
            // Passing Arg and the count back through the constructor rebuilds the same node,
            // because Arg is not a PrimeLiteral and no folding happens. Arg itself is shared with
            // the original, not copied.
            return new PrimeLiteral(Arg, NumberOfPrimes, StepParent, Explanation);
        }
    }
}
