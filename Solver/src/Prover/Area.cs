/*
 * Wraps a shape as the quantity "area of" that shape and renders it as text or MathML.
 */
namespace Prover
{
    public class Area : Shape
    {
        private readonly Shape shape;
        public Area(Shape shape)
        {
            this.shape = shape;
        }

        public override string ToString()
        {
            return "Area of " + shape.ToString();
        }

        /// <summary>
        /// Only the culture is passed on to the inner shape's rendering.
        /// </summary>
        public override string ToMathML(System.Globalization.CultureInfo ci, int depth = 0)
        {
            return "<mrow><mtext>Area of </mtext></mrow><mrow>"
                + shape.ToMathML(ci) + "</mrow>";
        }
    }
}
