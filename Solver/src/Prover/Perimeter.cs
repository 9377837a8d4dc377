/*
 * Wraps a shape as the quantity "perimeter of" that shape, for display and for stating a polygon's
 * perimeter as the sum of its sides.
 */
namespace Prover
{
    public class Perimeter : Shape
    {
        private readonly Shape shape;
        public Perimeter(Shape shape)
        {
            this.shape = shape;
        }

        public override string ToString()
        {
            // Circles are worded as circumference in text, while ToMathML always says perimeter.
            if (shape is Circle)
            {
                return "Circumference of " + shape.ToString();
            }
            return "Perimeter of " + shape.ToString();
        }


        /// <summary>
        /// Only polygons yield a statement, which equates this perimeter with the sum of the
        /// polygon's segments; any other shape gives null.
        /// </summary>
        public StmPerimeterMeasureWithShapes makeStmPerimeterMeasure()
        {
            if (shape is Polygon)
            {
                Polygon p = shape as Polygon;
                return new StmPerimeterMeasureWithShapes(new Reason(null, "Perimeter", "Perimeter"), this, MeasureWithShapes.makeSum(p.segments));
            }
            return null;
        }


        public override string ToMathML(System.Globalization.CultureInfo ci, int depth = 0)
        {
            return "<mrow><mtext>Perimeter of</mtext></mrow><mrow>"
                + shape.ToMathML(ci) + "</mrow>";
        }

    }
}
