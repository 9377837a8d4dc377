using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prover
{
    /// <summary>
    /// The value of a measure, in solver format: a plain expression (MeasureWithoutShapes, a
    /// MeasureNumber when it is a number) or an expression over the measures of shapes
    /// (MeasureWithShapes, format "{0}+{1}" over its shapes).
    /// </summary>
    public abstract class Measure
    {
        public static Measure make(string str)
        {
            str = str.Trim();
            double number;
            if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return new MeasureNumber(number);
            return new MeasureWithoutShapes(str);
        }

        public static Measure make(string format, IEnumerable<Shape> shapes)
        {
            if (!shapes.Any())
                return make(format);
            return new MeasureWithShapes(format, shapes);
        }

        public virtual Measure getSimplfied()
        {
            return make(Prover.simplify(ToString()));
        }
    }

    public class MeasureWithoutShapes : Measure
    {
        public readonly string value;

        public MeasureWithoutShapes(string value)
        {
            this.value = value;
        }

        public bool hasVar(string variable)
        {
            return value.Contains(variable);
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class MeasureNumber : MeasureWithoutShapes
    {
        public readonly double number;

        public MeasureNumber(double number)
            : base(number.ToString(CultureInfo.InvariantCulture))
        {
            this.number = number;
        }

        public override Measure getSimplfied()
        {
            return this;
        }
    }

    public class MeasureWithShapes : Measure
    {
        public readonly string format;
        public readonly List<Shape> shapes;

        public MeasureWithShapes(Shape shape)
            : this("{0}", shape)
        {
        }

        public MeasureWithShapes(string format, params Shape[] shapes)
            : this(format, shapes.AsEnumerable())
        {
        }

        public MeasureWithShapes(string format, IEnumerable<Shape> shapes)
        {
            this.format = format;
            this.shapes = shapes.ToList();
        }

        public override Measure getSimplfied()
        {
            return this;
        }

        /// <summary>
        /// The sum of the measures of the shapes: "{0}+{1}+…".
        /// </summary>
        public static MeasureWithShapes makeSum(IEnumerable<Shape> shapes)
        {
            var list = shapes.ToList();
            return new MeasureWithShapes(string.Join("+", Enumerable.Range(0, list.Count).Select(i => "{" + i + "}")), list);
        }

        /// <summary>
        /// This measure with the measure of shape put in its place (in parentheses). The other
        /// shapes are numbered again in order; with none left the result is a plain measure.
        /// </summary>
        public Measure substitute(Shape shape, MeasureWithoutShapes value)
        {
            var rest = new List<Shape>();
            var args = new List<object>();
            foreach (var s in shapes)
            {
                if (s.CompareTo(shape) == 0)
                {
                    args.Add("(" + value + ")");
                }
                else
                {
                    args.Add("{" + rest.Count + "}");
                    rest.Add(s);
                }
            }
            string str = string.Format(format, args.ToArray());
            if (!rest.Any())
                return make(Prover.simplify(str));
            return new MeasureWithShapes(str, rest);
        }

        /// <summary>
        /// The format with its shapes numbered from first, for an Explanation whose earlier
        /// objects come before them.
        /// </summary>
        public string explanationFormat(int first)
        {
            return string.Format(format, Enumerable.Range(first, shapes.Count).Select(i => (object)("{" + i + "}")).ToArray());
        }

        public override string ToString()
        {
            return string.Format(format, shapes.Select(x => (object)("m" + x)).ToArray());
        }
    }
}
