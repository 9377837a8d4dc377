/*
 * Represents a decimal number shown with a trailing ellipsis, such as 3.14..., to mark that it
 * continues. Every text format reuses the base number's output and appends the mark, so the digits
 * are formatted exactly as for a plain rational number.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;

namespace Solver.Solver2.Factors
{
    internal class EllipsisNumber : RationalNumber
    {
        internal EllipsisNumber(decimal d)
            : base(d, 0)
        {
        }

        public override string ToString()
        {
            return base.ToString() + "...";
        }

        public override string ToAsciiMath()
        {
            return base.ToAsciiMath() + "...";
        }

        public override string ToSolverFormatUndecorated()
        {
            return base.ToSolverFormatUndecorated() + "...";
        }

        public override string ToLatex()
        {
            return base.ToLatex() + "\\ldots";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return ToString();
        }

        /// <summary>
        /// Groups the number's own markup and a horizontal ellipsis operator in one mrow, with both
        /// children indented one level deeper than the row.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            string tabInner = new string(' ', depth);
            string tab = new string(' ', depth + 1);
            sb.Append(tabInner).Append("<mrow>\n");
            sb.Append(tab).Append(ToMathMLWrapper(ci, depth + 1, false));
            sb.Append(tab).Append("<mo>&#x2026;</mo>\n");
            sb.Append(tabInner).Append("</mrow>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Negating keeps the ellipsis, so 3.14... becomes -3.14... and is still marked as
        /// continuing.
        /// </summary>
        internal override Node Negate()
        {
            return new EllipsisNumber(-Value);
        }
    }
}
