/*
 * Represents a function applied to one argument, with a count of prime marks. Each output format
 * writes the identifier, the primes as apostrophes, then the argument in parentheses or that
 * format's own brackets. The fields are readonly, so a node never changes after construction.
 * Clone shares the identifier and argument nodes with the original.
 */
using System;
using System.Linq;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;

namespace Solver.Solver2.LiteralNodes
{
    /// <summary>
    /// The prime number should be encoded as an integer "numPrime" rather
    /// than a LiteralNode, because this simplifies the implementation of 
    /// the function evaluation rule with primes. 
    /// </summary>
    class FunctionLiteral : LiteralNode
    {
        public readonly Node FunctionIdent;
        public readonly Node Arg;
        /// <summary>
        /// Each count is one apostrophe, so 2 renders f''(x). The count must not be negative,
        /// because new string('\'', n) throws for n &lt; 0 in every output method.
        /// </summary>
        public readonly int NumberOfPrime;

        public FunctionLiteral(Node functionIdentifier, Node arg, int numPrime=0,
                Node stepParent = null, Explanation explanation = null)
                : base(stepParent, explanation)
        {
            FunctionIdent = functionIdentifier;
            Arg = arg;
            NumberOfPrime = numPrime;
        }

        public override string ToString()
        {
            string primeString = new string('\'', NumberOfPrime);
            return FunctionIdent + primeString + "(" + Arg + ")";
        }

        public override string ToAsciiMath()
        {
            string primeString = new string('\'', NumberOfPrime);
            return FunctionIdent.ToAsciiMath() + primeString 
                + "(" + Arg.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            string primeString = new string('\'', NumberOfPrime);
            return FunctionIdent.ToSeoText(options) + primeString
                + "(" + Arg.ToSeoText(options) + ")";
        }

        /// <summary>
        /// Chooses a form by looking at the argument's solver text: f with argument x gives "f(x)".
        /// When that text contains "|", the output switches to "+&lt;O&gt;" identifier and primes,
        /// a comma, the argument, then "&lt;o&gt;".
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            StringBuilder sb = new StringBuilder();
            string primeString = new string('\'', NumberOfPrime);
            string argStr = Arg.ToSolverFormat();

            if (!argStr.Contains("|"))
            {
                sb.Append(FunctionIdent.ToSolverFormat()).Append(primeString)
                    .Append("(").Append(argStr).Append(")");
            }
            else
            {
                sb.Append("+<O>" + FunctionIdent.ToSolverFormat()).Append(primeString)
                    .Append(",").Append(argStr).Append("<o>");
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Wraps everything in an mrow. Primes, when present, become one mo element. The argument
        /// goes inside an mfenced with parentheses and no separators.
        /// </summary>
        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            StringBuilder sb = new StringBuilder();
            string indent = new string(' ', depth);
            string innerIndent = new string(' ', depth + 1);
            string primeString = new string('\'', NumberOfPrime);

            sb.Append(indent).Append("<mrow>\n");
                sb.Append(innerIndent).Append(FunctionIdent.ToMathML(ci, depth));
                if (NumberOfPrime > 0)
                {
                    sb.Append(innerIndent).Append("<mo>" + primeString + "</mo>\n");
                }
                sb.Append(innerIndent).Append("<mfenced open=\"(\" close=\")\" separators=\"\">\n");
                    sb.Append(innerIndent).Append(Arg.ToMathML(ci, depth));
                sb.Append(innerIndent).Append("</mfenced>\n");
            sb.Append(indent).Append("</mrow>");

            return sb.ToString();
        }

        /// <summary>
        /// The identifier is written with its ToString() text, while the argument goes through
        /// ToLatex(). The argument is wrapped in \left( and \right).
        /// </summary>
        public override string ToLatex()
        {
            string primeString = new string('\'', NumberOfPrime);
            return FunctionIdent + primeString + "\\left(" + Arg.ToLatex() + "\\right)";
        }

        /// <summary>
        /// Keeps the original's StepParent rather than pointing the clone at this node.
        /// </summary>
        internal override Node Clone()
        {
            return new FunctionLiteral(FunctionIdent, Arg, NumberOfPrime, StepParent, Explanation);
        }

        public override bool Equals(object o)
        {
            FunctionLiteral n = o as FunctionLiteral;
            if (n == null) return false;

            // NumberOfPrime is compared too, so f(x) and f'(x) differ; GetHashCode leaves it
            // out, which still keeps equal objects hashing alike.
            return FunctionIdent.Equals(n.FunctionIdent) && Arg.Equals(n.Arg)
                && NumberOfPrime == n.NumberOfPrime;
        }

        public override int GetHashCode()
        {
            return Node.MakeHash(
                Node.MakeHash(FunctionIdent),
                Node.MakeHash(Arg)); ;
        }
    }
}
