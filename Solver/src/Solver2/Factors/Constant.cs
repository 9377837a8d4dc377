/*
 * Represents named constants as factor nodes identified only by their name string: π, e, the two
 * infinities built through a subclass, and any other name passed in. The constructor folds the
 * spellings "pi" and "`" into "π". Equals, GetHashCode and CompareTo all work from that stored
 * name, so two constants with the same name are interchangeable whatever their subclass. The To...
 * methods render the name for plain text, AsciiMath, MathML, solver format, LaTeX and SEO text.
 * MakeDoubleApproximation and MakeRationalNumber give numeric values only for π and e.
 */
using System;
using Solver.Solver2.Explanations;

namespace Solver2.Factors
{
    /// <summary>
    ///     Notable constant values, pi and e
    /// </summary>
    internal class Constant : Factor, IComparable<Constant>
    {
        /// <summary>
        /// Name that identifies the constant; all equality, hashing and ordering use it.
        /// </summary>
        internal readonly string ConstName;
        internal static readonly Constant Pi = new Constant("π");
        internal static readonly Constant E = new Constant("e");
        /// <summary>
        /// Built through the Infinity subclass; IsPositive and the MathML output compare against
        /// these instances by name through Equals.
        /// </summary>
        internal static readonly Constant PositiveInfinity = new Solver.Solver2.Factors.Infinity(true);
        internal static readonly Constant NegativeInfinity = new Solver.Solver2.Factors.Infinity(false);

        public override string ToString()
        {
            // Only π is respelled; every other name, including "e", prints as stored.
            if (ConstName == "π")
                return "pi";
            return ConstName;
        }

        public override String ToAsciiMath()
        {
            switch (ConstName)
            {
                case "π":
                    return @"\pi";
                case "e":
                    return "e";
                case "∞":
                    return @"\infty";
                case "-∞":
                    return @"-\infty";
                default:
                    return ConstName;
            }
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            // Negative infinity gets its minus sign as a separate operator element. All other
            // constants become a single identifier element holding the name, indented by depth
            // spaces.
            if (Equals(NegativeInfinity))
            {
                return new string(' ', depth) + "<mrow><mo>-</mo><mi>∞</mi></mrow>\n";
            }
            return new string(' ', depth) + "<mi>" + ConstName + "</mi>\n";
        }
        /// <summary>
        /// Maps π to "`", which the constructor maps back to "π", so a constant written in solver
        /// format as "+`" reads back as Pi. Names other than π and "∞" pass through unchanged.
        /// </summary>
        private string SolverName()
        {
            switch (ConstName)
            {
                case "π":
                    return "`";
                case "∞":
                    return "INFINITY";
                default:
                    return ConstName;
            }
        }
        public override string ToSolverFormatUndecorated()
        {
            return "+" + SolverName();
        }
        public override string ToLatex()
        {
            return ConstName;
        }

        public override string ToSeoText(Solver.Solver2.Explanations.SeoTextOptions options)
        {
            switch (ConstName)
            {
                case "π":
                    return "pi";
                case "e": 
                    return "e";
                case "∞": 
                    return "infinity";
                case "-∞":
                    return "negative infinity";
                default:
                    return ConstName;
            }
        }

        /// <summary>
        /// Checked by name through Equals, so any Constant named like Pi, E or PositiveInfinity
        /// counts. Every other constant, including NegativeInfinity and "i", reports false.
        /// </summary>
        internal override bool IsPositive()
        {
            if (Equals(Pi))
                return true;

            if (Equals(E))
                return true;

            if (Equals(PositiveInfinity))
                return true;

            return false;
        }

        /// <summary>
        /// stepParent and explanation go to the Factor base, which records this node in Factors. A
        /// null name throws ArgumentNullException. "pi" and "`" are stored as "π", so new
        /// Constant("pi").Equals(Pi) is true.
        /// </summary>
        internal Constant(string constName, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            if (constName == null)
            {
                throw new ArgumentNullException("constName");
            }
            if (constName.Equals("pi") || constName.Equals("`"))
            {
                constName = "π";
            }
            ConstName = constName;
        }
        /// <summary>
        /// Passing this as stepParent links the copy to the original, which keeps the same name and
        /// explanation.
        /// </summary>
        internal override Node Clone()
        {
            return new Constant(ConstName, this, Explanation);
        }

        /// <summary>
        /// Ordinal comparison of the names, so ordering is by character code, not by numeric value.
        /// </summary>
        public int CompareTo(Constant other)
        {
            return String.Compare(ConstName, other.ConstName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Any Constant with the same name is equal, so an Imaginary and a plain Constant named "i"
        /// compare equal. GetHashCode hashes the same name, which keeps hashing consistent with
        /// this.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return obj is Constant && ((Constant) obj).ConstName.Equals(ConstName);
        }

        /// <summary>
        /// Error constant named "error" that carries the explanation and is flagged Error.
        /// </summary>
        internal new static Constant MakeError(Explanation expl)
        {
            return new Constant("error") {Explanation = expl, Error = true};
        }

        /// <summary>
        /// Only π and e have numeric values here. Any other name, including "error", gives NaN,
        /// which MakeRationalNumber treats as failure.
        /// </summary>
        internal override double MakeDoubleApproximation()
        {
            switch (ConstName)
            {
                case "π": return Math.PI;
                case "e": return Math.E;
                default: return Double.NaN;
            }
        }

        /// <summary>
        /// π becomes a decimal built from Math.PI, so the rational is an approximation, recorded
        /// with an explanation step. A NaN approximation yields an error RationalNumber instead of
        /// throwing.
        /// </summary>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            var approx = MakeDoubleApproximation();
            if (Double.IsNaN(approx))
            {
                return RationalNumber.MakeError(new Explanation("Cannot make {0} into a rational number.", this));
            }
            return new RationalNumber((decimal)approx, 0, false, this, new Explanation("Replace {0} with an approximation.", this));
        }

        public override int GetHashCode()
        {
            return ConstName.GetHashCode();
        }
    }
}
