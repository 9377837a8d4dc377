/*
 * Defines the statements a geometry prover works with, each held as a format string plus an array
 * of parts (shapes or text) that is filled into that format. Constructors call set once, ToString
 * fills and caches the text on first use, and StmExplanation passes the same format and parts on
 * unfilled. Measures reach a format through piece, which appends to one shared parts list and
 * returns placeholders that continue its numbering, so left-hand pieces must be built before
 * right-hand ones. Relations that read the same both ways sort their two shapes with order, and
 * polygon pairs build a key that is the same however the match is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;

namespace Prover
{
    /// <summary>
    /// A statement written as a format over its parts (shapes, or measures as text). The text is
    /// made once: statements do not change after they are made.
    /// </summary>
    public abstract class StmOfShapes : Statement
    {
        /// <summary>
        /// Until set runs, the format is empty and there are no parts, so ToString gives an empty
        /// string.
        /// </summary>
        private string format = "";
        private object[] parts = new object[0];
        /// <summary>
        /// Filled on the first ToString call and kept from then on.
        /// </summary>
        private string text;

        protected StmOfShapes(Reason r)
            : base(r)
        {
        }

        /// <summary>
        /// Call this from the constructor only; once ToString has cached the text, a later call
        /// changes the explanation but not the text.
        /// </summary>
        protected void set(string format, params object[] parts)
        {
            this.format = format;
            this.parts = parts;
        }

        /// <summary>
        /// Each part is turned into its own text and then placed by index, e.g. format "{0} and {1}
        /// are supplementary" with two angles gives the two angle texts joined by that phrase. A
        /// null part throws here.
        /// </summary>
        public override string ToString()
        {
            if (text == null)
                text = string.Format(format, parts.Select(x => (object)x.ToString()).ToArray());
            return text;
        }

        public override ExplanationLine StmExplanation
        {
            // Hands over the raw parts rather than the cached text, so the shapes stay objects; a
            // new Explanation is built on every read.
            get { return new Explanation(format, parts); }
        }

        /// <summary>
        /// "m" before the measure of an angle or arc.
        /// </summary>
        internal static string prefix(Shape s)
        {
            // Shapes other than angles and arcs get no prefix.
            return s is Angle || s is Arc ? "m" : "";
        }

        /// <summary>
        /// The format piece of a measure; its parts are added to parts.
        /// </summary>
        internal static string piece(Measure m, List<object> parts)
        {
            // Placeholder numbers come from parts.Count after each append. With parts already
            // holding one shape, a plain measure "45" becomes part 1 and the piece "{1}".
            var ws = m as MeasureWithShapes;
            if (ws == null)
            {
                parts.Add(m.ToString());
                return "{" + (parts.Count - 1) + "}";
            }
            // Each shape of the measure becomes its own part, e.g. a format "{0} + {1}" over two
            // angles, with one part already present, gives "m{1} + m{2}".
            var args = new List<object>();
            foreach (var s in ws.shapes)
            {
                parts.Add(s);
                args.Add(prefix(s) + "{" + (parts.Count - 1) + "}");
            }
            // The measure's own format is filled with placeholders, not with shape text, so the
            // result is itself a format over the shared parts list.
            return string.Format(ws.format, args.ToArray());
        }

        /// <summary>
        /// Puts two parts of a relation that reads the same both ways in order.
        /// </summary>
        internal static void order<T>(ref T a, ref T b) where T : Shape
        {
            // Equal shapes are left as they are; otherwise the smaller one ends up in a.
            if (a.CompareTo(b) > 0)
            {
                T temp = a;
                a = b;
                b = temp;
            }
        }
    }

    #region Measures

    /// <summary>
    /// States that a shape has a measure; the shape is always part 0 and the measure's parts follow
    /// it.
    /// </summary>
    public class StmShapeMeasure : StmOfShapes
    {
        public Shape shape;
        private readonly Measure _measure;

        public Measure measure { get { return _measure; } }

        public StmShapeMeasure(Reason r, Shape shape, Measure measure)
            : base(r)
        {
            this.shape = shape;
            this._measure = measure;
            // The shape goes in first so that the "{0}" in the format below refers to it.
            var parts = new List<object> { shape };
            string right = piece(measure, parts);
            set(prefix(shape) + "{0} = " + right, parts.ToArray());
        }

        /// <summary>
        /// Parses the text with Measure.make and then picks the class as the other overload does.
        /// </summary>
        public static StmShapeMeasure make(Reason r, Shape shape, string measure)
        {
            return make(r, shape, Measure.make(measure));
        }

        /// <summary>
        /// The subclass follows the kind of measure, with MeasureNumber tested first so it gets the
        /// most specific class. Any other measure is cast to MeasureWithShapes, which throws
        /// InvalidCastException if it is not one. This never yields the angle, arc, area, perimeter
        /// or segment subclasses below.
        /// </summary>
        public static StmShapeMeasure make(Reason r, Shape shape, Measure measure)
        {
            if (measure is MeasureNumber)
                return new StmShapeMeasureNumber(r, shape, (MeasureNumber)measure);
            if (measure is MeasureWithoutShapes)
                return new StmShapeMeasureWithoutShapes(r, shape, (MeasureWithoutShapes)measure);
            return new StmShapeMeasureWithShapes(r, shape, (MeasureWithShapes)measure);
        }
    }

    /// <summary>
    /// Forwards to StmShapeMeasure.make with the shape typed as an Angle; the returned class still
    /// depends only on the measure.
    /// </summary>
    public static class StmAngleMeasure
    {
        public static StmShapeMeasure make(Reason r, Angle angle, string measure)
        {
            return StmShapeMeasure.make(r, angle, measure);
        }
    }

    public static class StmPerimeterMeasure
    {
        public static StmShapeMeasure make(Reason r, Perimeter perimeter, Measure measure)
        {
            return StmShapeMeasure.make(r, perimeter, measure);
        }
    }

    public class StmShapeMeasureWithoutShapes : StmShapeMeasure
    {
        public StmShapeMeasureWithoutShapes(Reason r, Shape shape, MeasureWithoutShapes measure)
            : base(r, shape, measure)
        {
        }

        /// <summary>
        /// Hides the base property with a narrower type; the cast holds because the constructor
        /// only takes a MeasureWithoutShapes.
        /// </summary>
        public new MeasureWithoutShapes measure { get { return (MeasureWithoutShapes)base.measure; } }

        /// <summary>
        /// Numbers count as simplified; any other measure is simplified when Prover.simplify leaves
        /// its value unchanged.
        /// </summary>
        public bool isSimplfied()
        {
            return measure is MeasureNumber || Prover.simplify(measure.value) == measure.value;
        }
    }

    public class StmShapeMeasureNumber : StmShapeMeasureWithoutShapes
    {
        public StmShapeMeasureNumber(Reason r, Shape shape, MeasureNumber measure)
            : base(r, shape, measure)
        {
        }

        public new MeasureNumber measure { get { return (MeasureNumber)base.measure; } }

        /// <summary>
        /// Reads the number from the measure object given at construction.
        /// </summary>
        public double getNumber()
        {
            return measure.number;
        }
    }

    public class StmArcMeasureNumber : StmShapeMeasureNumber
    {
        public StmArcMeasureNumber(Reason r, Arc arc, MeasureNumber measure)
            : base(r, arc, measure)
        {
        }
    }

    /// <summary>
    /// Measure is written over shapes; each of its shapes becomes its own part.
    /// </summary>
    public class StmShapeMeasureWithShapes : StmShapeMeasure
    {
        public StmShapeMeasureWithShapes(Reason r, Shape shape, MeasureWithShapes measure)
            : base(r, shape, measure)
        {
        }

        public new MeasureWithShapes measure { get { return (MeasureWithShapes)base.measure; } }
    }

    public class StmAngleMeasureWithShapes : StmShapeMeasureWithShapes
    {
        public StmAngleMeasureWithShapes(Reason r, Angle angle, MeasureWithShapes measure)
            : base(r, angle, measure)
        {
        }
    }

    public class StmArcMeasureWithShapes : StmShapeMeasureWithShapes
    {
        public StmArcMeasureWithShapes(Reason r, Arc arc, MeasureWithShapes measure)
            : base(r, arc, measure)
        {
        }
    }

    public class StmAreaMeasureWithShapes : StmShapeMeasureWithShapes
    {
        public StmAreaMeasureWithShapes(Reason r, Area area, MeasureWithShapes measure)
            : base(r, area, measure)
        {
        }
    }

    public class StmPerimeterMeasureWithShapes : StmShapeMeasureWithShapes
    {
        public StmPerimeterMeasureWithShapes(Reason r, Perimeter perimeter, MeasureWithShapes measure)
            : base(r, perimeter, measure)
        {
        }
    }

    public class StmSegmentMeasureWithShapes : StmShapeMeasureWithShapes
    {
        public StmSegmentMeasureWithShapes(Reason r, LineSegment segment, MeasureWithShapes measure)
            : base(r, segment, measure)
        {
        }
    }

    /// <summary>
    /// Two measures are equal, the right one over shapes (e.g. 180 = m∠A + m∠B + m∠C).
    /// </summary>
    public class StmEqualMeasureWithShape : StmOfShapes
    {
        /// <summary>
        /// Parts are shared between sides: left "180" gives "{0}", then three angles on the right
        /// give "m{1} + m{2} + m{3}".
        /// </summary>
        public Measure left;
        public MeasureWithShapes right;

        public StmEqualMeasureWithShape(Reason r, Measure left, MeasureWithShapes right)
            : base(r)
        {
            this.left = left;
            this.right = right;
            var parts = new List<object>();
            // Left is built before right so that its placeholders take the lower numbers.
            string l = piece(left, parts);
            set(l + " = " + piece(right, parts), parts.ToArray());
        }
    }

    /// <summary>
    /// An equation between two plain measures, e.g. 2x+10 = 50.
    /// </summary>
    public class StmEqualMeasureWithoutShape : StmOfShapes
    {
        public MeasureWithoutShapes left;
        public MeasureWithoutShapes right;

        /// <summary>
        /// Both measures are turned into text now and joined with "=" and no spaces, as the single
        /// part "{0}".
        /// </summary>
        public StmEqualMeasureWithoutShape(Reason r, MeasureWithoutShapes left, MeasureWithoutShapes right)
            : base(r)
        {
            this.left = left;
            this.right = right;
            set("{0}", left + "=" + right);
        }

        /// <summary>
        /// True if either side mentions the variable.
        /// </summary>
        public bool hasVar(string variable)
        {
            return left.hasVar(variable) || right.hasVar(variable);
        }

        /// <summary>
        /// True when both sides have equal values under ==.
        /// </summary>
        public bool sameSides()
        {
            return left.value == right.value;
        }
    }

    /// <summary>
    /// Goal: find the measure of shape.
    /// </summary>
    public class StmFindMeasure : StmOfShapes
    {
        public Shape shape;

        /// <summary>
        /// The text reads "Find" followed by the shape, with "m" first for an angle or arc.
        /// </summary>
        public StmFindMeasure(Reason r, Shape shape)
            : base(r)
        {
            this.shape = shape;
            set("Find " + prefix(shape) + "{0}", shape);
        }
    }

    /// <summary>
    /// Goal: solve for the variables; each is removed once an equation gives it.
    /// </summary>
    public class StmSolveFor : StmOfShapes
    {
        public List<string> vars;

        /// <summary>
        /// Copies the variables into a new list, so removals do not touch the caller's sequence.
        /// The joined names are fixed in the parts now, so removing a variable later does not
        /// change the text.
        /// </summary>
        public StmSolveFor(Reason r, IEnumerable<string> vars)
            : base(r)
        {
            this.vars = vars.ToList();
            set("Solve for {0}", string.Join(",", this.vars));
        }
    }

    #endregion

    #region Congruence and similarity

    public class StmCongruentSegments : StmOfShapes
    {
        public LineSegment first;
        public LineSegment second;

        /// <summary>
        /// Sorting first means (a, b) and (b, a) give the same fields and the same text.
        /// </summary>
        public StmCongruentSegments(Reason r, LineSegment a, LineSegment b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} &cong; {1}", a, b);
        }

        /// <summary>
        /// Equal segments make the reflexive subclass, so a segment congruent to itself can be told
        /// apart by type.
        /// </summary>
        public static StmCongruentSegments make(Reason r, LineSegment a, LineSegment b)
        {
            if (a.CompareTo(b) == 0)
                return new StmReflexiveCongruentSegments(r, a, b);
            return new StmNonReflexiveCongruentSegments(r, a, b);
        }

        /// <summary>
        /// Matches in either order, using CompareTo rather than reference equality.
        /// </summary>
        public bool match(LineSegment a, LineSegment b)
        {
            return (first.CompareTo(a) == 0 && second.CompareTo(b) == 0) || (first.CompareTo(b) == 0 && second.CompareTo(a) == 0);
        }
    }

    public class StmReflexiveCongruentSegments : StmCongruentSegments
    {
        public StmReflexiveCongruentSegments(Reason r, LineSegment a, LineSegment b)
            : base(r, a, b)
        {
        }
    }

    public class StmNonReflexiveCongruentSegments : StmCongruentSegments
    {
        public StmNonReflexiveCongruentSegments(Reason r, LineSegment a, LineSegment b)
            : base(r, a, b)
        {
        }
    }

    public class StmCongruentAngles : StmOfShapes
    {
        public Angle first;
        public Angle second;

        public StmCongruentAngles(Reason r, Angle a, Angle b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} &cong; {1}", a, b);
        }

        /// <summary>
        /// Equal angles make the reflexive subclass; all other pairs make a plain
        /// StmCongruentAngles.
        /// </summary>
        public static StmCongruentAngles make(Reason r, Angle a, Angle b)
        {
            if (a.CompareTo(b) == 0)
                return new StmReflexiveCongruentAngles(r, a, b);
            return new StmCongruentAngles(r, a, b);
        }

        /// <summary>
        /// Matches in either order, using CompareTo.
        /// </summary>
        public bool match(Angle a, Angle b)
        {
            return (first.CompareTo(a) == 0 && second.CompareTo(b) == 0) || (first.CompareTo(b) == 0 && second.CompareTo(a) == 0);
        }
    }

    public class StmReflexiveCongruentAngles : StmCongruentAngles
    {
        public StmReflexiveCongruentAngles(Reason r, Angle a, Angle b)
            : base(r, a, b)
        {
        }
    }

    public class StmCongruentArcs : StmOfShapes
    {
        public Arc first;
        public Arc second;

        /// <summary>
        /// Arcs are sorted with order so that either argument order gives the same statement.
        /// </summary>
        public StmCongruentArcs(Reason r, Arc a, Arc b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} &cong; {1}", a, b);
        }
    }

    public class StmCongruentCircles : StmOfShapes
    {
        public Circle first;
        public Circle second;

        /// <summary>
        /// Circles are sorted with order, as for arcs.
        /// </summary>
        public StmCongruentCircles(Reason r, Circle a, Circle b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} &cong; {1}", a, b);
        }
    }

    /// <summary>
    /// Two polygons matched vertex by vertex in the order they are written. One match written
    /// from any vertex, in either direction, or with the polygons swapped, is one statement.
    /// </summary>
    public abstract class StmPolygonPair : StmOfShapes
    {
        public Polygon first;
        public Polygon second;
        /// <summary>
        /// Cached key for compareString; null until first asked for.
        /// </summary>
        private string key;

        /// <summary>
        /// The polygons are not sorted here: the written order stays in the text, and sameness is
        /// handled by the key.
        /// </summary>
        protected StmPolygonPair(Reason r, Polygon a, Polygon b, string relation)
            : base(r)
        {
            first = a;
            second = b;
            set("{0} " + relation + " {1}", a, b);
        }

        /// <summary>
        /// For every start vertex and both directions, lists the labels of both polygons in that
        /// same order, in both pair orders, and keeps the ordinal least string. A triangle gives 12
        /// candidates, e.g. start 0 forward gives "A,B,C,|D,E,F,". The type name leads each key, so
        /// a congruence and a similarity never share one.
        /// </summary>
        public override string compareString()
        {
            if (key == null)
            {
                // The count comes from first only, so second must have at least as many points.
                // With no points the candidate list is empty and Min throws.
                int n = first.points.Count;
                var keys = new List<string>();
                for (int start = 0; start < n; start++)
                {
                    // A step of n - 1 walks backward, e.g. for n = 3 from start 1 the order is 1,
                    // 0, 2.
                    foreach (int step in new[] { 1, n - 1 })
                    {
                        var order = Enumerable.Range(0, n).Select(i => (start + i * step) % n).ToList();
                        string a = string.Concat(order.Select(i => first.points[i].label + ","));
                        string b = string.Concat(order.Select(i => second.points[i].label + ","));
                        keys.Add(GetType().Name + a + "|" + b);
                        keys.Add(GetType().Name + b + "|" + a);
                    }
                }
                // Ordinal comparison keeps the chosen key the same under any culture.
                key = keys.Min(StringComparer.Ordinal);
            }
            return key;
        }
    }

    public class StmCongruentPolygons : StmPolygonPair
    {
        public StmCongruentPolygons(Reason r, Polygon a, Polygon b)
            : base(r, a, b, "&cong;")
        {
        }
    }

    public class StmSimilarPolygons : StmPolygonPair
    {
        public StmSimilarPolygons(Reason r, Polygon a, Polygon b)
            : base(r, a, b, "&sim;")
        {
        }
    }

    #endregion

    #region Angles

    public class StmCompAngles : StmOfShapes
    {
        public Angle first;
        public Angle second;

        /// <summary>
        /// Sorted so that the two written orders give the same statement.
        /// </summary>
        public StmCompAngles(Reason r, Angle a, Angle b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} and {1} are complementary", a, b);
        }
    }

    public class StmSuppAngles : StmOfShapes
    {
        public Angle first;
        public Angle second;

        /// <summary>
        /// Sorted as for complementary angles.
        /// </summary>
        public StmSuppAngles(Reason r, Angle a, Angle b)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} and {1} are supplementary", a, b);
        }
    }

    public class StmRightAngle : StmOfShapes
    {
        public Angle angle;

        /// <summary>
        /// The angle is the only part.
        /// </summary>
        public StmRightAngle(Reason r, Angle angle)
            : base(r)
        {
            this.angle = angle;
            set("{0} is a right angle", angle);
        }
    }

    public class StmInscribedAngle : StmOfShapes
    {
        public Circle circle;
        public Angle angle;
        public Arc arc;

        /// <summary>
        /// The text names the angle, then the circle, then the arc, in that order.
        /// </summary>
        public StmInscribedAngle(Reason r, Circle circle, Angle angle, Arc arc)
            : base(r)
        {
            this.circle = circle;
            this.angle = angle;
            this.arc = arc;
            set("{0} is inscribed in {1} and intercepts {2}", angle, circle, arc);
        }
    }

    /// <summary>
    /// An angle formed by two secants; near and far are the arcs it intercepts (for secants
    /// meeting inside, the arc it opens onto and the one opposite).
    /// </summary>
    public abstract class StmSecantAngle : StmOfShapes
    {
        public Circle circle;
        public Angle angle;
        public Arc near;
        public Arc far;

        /// <summary>
        /// The where word is fitted into the format before set, so it is fixed text and not a part.
        /// </summary>
        protected StmSecantAngle(Reason r, Circle circle, Angle angle, Arc near, Arc far, string where)
            : base(r)
        {
            this.circle = circle;
            this.angle = angle;
            this.near = near;
            this.far = far;
            set("{0} is formed by secants meeting " + where + " {1} and intercepts {2} and {3}", angle, circle, near, far);
        }
    }

    public class StmInsideSecant : StmSecantAngle
    {
        public StmInsideSecant(Reason r, Circle circle, Angle angle, Arc arc1, Arc arc2)
            : base(r, circle, angle, arc1, arc2, "inside")
        {
        }
    }

    public class StmOutsideSecant : StmSecantAngle
    {
        public StmOutsideSecant(Reason r, Circle circle, Angle angle, Arc nearArc, Arc farArc)
            : base(r, circle, angle, nearArc, farArc, "outside")
        {
        }
    }

    #endregion

    #region Lines and segments

    public class StmIntersects : StmOfShapes
    {
        public Line first;
        public Line second;
        public Point point;

        /// <summary>
        /// The lines are sorted but the point is not, so it stays part 2.
        /// </summary>
        public StmIntersects(Reason r, Line a, Line b, Point p)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            point = p;
            set("{0} and {1} intersect at {2}", a, b, p);
        }
    }

    public class StmParallel : StmOfShapes
    {
        public Line first;
        public Line second;

        public StmParallel(Reason r, Line a, Line b)
            : base(r)
        {
            // Sorted so that either argument order gives the same statement.
            order(ref a, ref b);
            first = a;
            second = b;
            set("{0} &#x2225; {1}", a, b);
        }
    }

    public class StmPerpendicular : StmOfShapes
    {
        public Line first;
        public Line second;
        public Point point;

        /// <summary>
        /// The lines are sorted; the point is stored but does not appear in the text.
        /// </summary>
        public StmPerpendicular(Reason r, Line a, Line b, Point p)
            : base(r)
        {
            order(ref a, ref b);
            first = a;
            second = b;
            point = p;
            set("{0} &#x22A5; {1}", a, b);
        }
    }

    public class StmPerpendicularBisector : StmOfShapes
    {
        public Line line;
        public LineSegment segment;
        public Point point;

        /// <summary>
        /// The line and segment are kept as given; the point is stored but not shown in the text.
        /// </summary>
        public StmPerpendicularBisector(Reason r, Line line, LineSegment segment, Point p)
            : base(r)
        {
            this.line = line;
            this.segment = segment;
            point = p;
            set("{0} is the perpendicular bisector of {1}", line, segment);
        }
    }

    public class StmSegmentBisect : StmOfShapes
    {
        public Line line;
        public LineSegment segment;
        public Point point;

        /// <summary>
        /// The point is stored but not shown in the text.
        /// </summary>
        public StmSegmentBisect(Reason r, Line line, LineSegment segment, Point p)
            : base(r)
        {
            this.line = line;
            this.segment = segment;
            point = p;
            set("{0} bisects {1}", line, segment);
        }
    }

    public class StmSegmentBisectsAngle : StmOfShapes
    {
        public Line line;
        public Angle angle;

        /// <summary>
        /// Line and angle are kept as given, with no sorting.
        /// </summary>
        public StmSegmentBisectsAngle(Reason r, Line line, Angle angle)
            : base(r)
        {
            this.line = line;
            this.angle = angle;
            set("{0} bisects {1}", line, angle);
        }
    }

    public class StmLineTangentCircle : StmOfShapes
    {
        public Line line;
        public Circle circle;
        public Point point;

        /// <summary>
        /// The point of tangency is part 2 of the text.
        /// </summary>
        public StmLineTangentCircle(Reason r, Line line, Circle circle, Point p)
            : base(r)
        {
            this.line = line;
            this.circle = circle;
            point = p;
            set("{0} is tangent to {1} at {2}", line, circle, p);
        }
    }

    public class StmMidpoint : StmOfShapes
    {
        public Point point;
        public LineSegment segment;

        /// <summary>
        /// The point comes first in the text, then the segment.
        /// </summary>
        public StmMidpoint(Reason r, Point p, LineSegment segment)
            : base(r)
        {
            point = p;
            this.segment = segment;
            set("{0} is the midpoint of {1}", p, segment);
        }
    }

    public class StmMedianOf : StmOfShapes
    {
        public Triangle triangle;
        public Point vertex;
        public Point midpoint;
        public LineSegment segment;

        /// <summary>
        /// Only the segment and the triangle appear in the text; vertex and midpoint are kept for
        /// use elsewhere.
        /// </summary>
        public StmMedianOf(Reason r, Triangle t, Point vertex, Point midpoint, LineSegment segment)
            : base(r)
        {
            triangle = t;
            this.vertex = vertex;
            this.midpoint = midpoint;
            this.segment = segment;
            set("{0} is a median of {1}", segment, t);
        }
    }

    #endregion

    #region Polygons

    public abstract class StmPolygonKind : StmOfShapes
    {
        public Polygon polygon;

        /// <summary>
        /// The kind is fitted into the format as fixed text, so the polygon is the only part.
        /// </summary>
        protected StmPolygonKind(Reason r, Polygon p, string kind)
            : base(r)
        {
            polygon = p;
            set("{0} is " + kind, p);
        }
    }

    public class StmEquiangularPolygon : StmPolygonKind
    {
        public StmEquiangularPolygon(Reason r, Polygon p) : base(r, p, "equiangular") { }
    }

    public class StmEquilateralPolygon : StmPolygonKind
    {
        public StmEquilateralPolygon(Reason r, Polygon p) : base(r, p, "equilateral") { }
    }

    public class StmRegularPolygon : StmPolygonKind
    {
        public StmRegularPolygon(Reason r, Polygon p) : base(r, p, "regular") { }
    }

    public class StmIsParallelogram : StmPolygonKind
    {
        public StmIsParallelogram(Reason r, Polygon p) : base(r, p, "a parallelogram") { }
    }

    public class StmIsRectangle : StmPolygonKind
    {
        public StmIsRectangle(Reason r, Polygon p) : base(r, p, "a rectangle") { }
    }

    public class StmIsRhombus : StmPolygonKind
    {
        public StmIsRhombus(Reason r, Polygon p) : base(r, p, "a rhombus") { }
    }

    public class StmIsSquare : StmPolygonKind
    {
        public StmIsSquare(Reason r, Polygon p) : base(r, p, "a square") { }
    }

    public class StmIsTrapezoid : StmOfShapes
    {
        public Polygon polygon;
        public LineSegment base1;
        public LineSegment base2;

        /// <summary>
        /// The bases are kept in the order given, not sorted.
        /// </summary>
        public StmIsTrapezoid(Reason r, Polygon p, LineSegment base1, LineSegment base2)
            : base(r)
        {
            polygon = p;
            this.base1 = base1;
            this.base2 = base2;
            set("{0} is a trapezoid with bases {1} and {2}", p, base1, base2);
        }
    }

    public class StmIsoscelesTriangle : StmOfShapes
    {
        public Point apex;
        public Triangle triangle;

        /// <summary>
        /// The text names the triangle first and then the apex.
        /// </summary>
        public StmIsoscelesTriangle(Reason r, Point apex, Triangle t)
            : base(r)
        {
            this.apex = apex;
            triangle = t;
            set("{0} is isosceles with vertex {1}", t, apex);
        }
    }

    #endregion
}
