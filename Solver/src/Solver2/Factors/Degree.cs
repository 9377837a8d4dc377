/*
 * Wraps a rational number as an angle in degrees, rendering it like its base value but with a
 * degree mark added in each output format: plain text, solver format, AsciiMath, LaTeX, readable
 * text and MathML.
 */
using System.Globalization;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Factors {
    internal class Degree : RationalNumber {
        internal Degree(decimal d) : base(d) {}

        /// <summary>Turns this <see cref="Degree"/> into a string.</summary>
        /// <returns>A string representation of this <see cref="Degree"/>.</returns>
        public override string ToString() {
            return base.ToString() + "°";
        }

        public override string ToAsciiMath() {
            return this.RoundToString() + "\\deg";
        }
        public override string ToSolverFormatUndecorated() {
            return base.ToSolverFormatUndecorated() + "°";
        }

        public override string ToLatex() {
            return this.RoundToString() + "^\\circ";

        }

        public override string ToSeoText(SeoTextOptions options) {
            // Only a value of exactly one takes the singular word, so 1 reads "1 degree" while 2
            // and -1 read "2 degrees" and "-1 degrees".
            return this.RoundToString() + (Value == decimal.One ? " degree" : " degrees");

        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth) {
            var sb = new StringBuilder();
            var indent = new string(' ', depth);
            var indent1 = new string(' ', depth + 1);
            // The number and the degree mark are grouped in one mrow, one level deeper than the
            // wrapper.
            sb.Append(indent).Append("<mrow>\n");
            sb.Append(indent1).Append(base.ToMathMLUndecorated(ci, depth));
            sb.Append(indent1).Append("<mi>°</mi>\n");
            sb.Append(indent).Append("</mrow>\n");
            return sb.ToString();
        }

        internal override Node Negate() {
            // Building a new Degree keeps the negated value an angle, so it still renders with the
            // degree mark.
            return new Degree(-Value);
        }
    }
}
