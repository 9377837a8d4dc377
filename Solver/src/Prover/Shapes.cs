using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prover
{
    /// <summary>
    /// Anything a statement can be about. Shapes order first by kind (all polygons are one kind)
    /// and then by their text, so two objects naming the same shape compare, and are, equal.
    /// </summary>
    public abstract class Shape : IComparable<Shape>, IComparable, Solver.Solver2.IMathMLable
    {
        public string label;

        public abstract string ToMathML(CultureInfo ci, int depth = 0);

        public string ToMathML(int depth)
        {
            return ToMathML(CultureInfo.InvariantCulture, depth);
        }

        private string kind()
        {
            return this is Polygon ? "Polygon" : GetType().Name;
        }

        public int CompareTo(Shape other)
        {
            if (other == null)
                return 1;
            int byKind = string.CompareOrdinal(kind(), other.kind());
            if (byKind != 0)
                return byKind;
            return string.CompareOrdinal(ToString(), other.ToString());
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as Shape);
        }

        public override bool Equals(object obj)
        {
            return obj is Shape && CompareTo((Shape)obj) == 0;
        }

        public override int GetHashCode()
        {
            return (kind() + ToString()).GetHashCode();
        }

        internal static string Letters(params Point[] points)
        {
            return string.Concat(points.Select(x => "<mi>" + x.label + "</mi>"));
        }
    }

    public class Point : Shape
    {
        public double x;
        public double y;

        public Point(string label, double x, double y)
        {
            this.label = label;
            this.x = x;
            this.y = y;
        }

        public double distanceSqr(Point p)
        {
            return (x - p.x) * (x - p.x) + (y - p.y) * (y - p.y);
        }

        public override string ToString()
        {
            return label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return Letters(this);
        }
    }

    /// <summary>
    /// Orders points along a line: by x, and by y where x is the same. A point keeps its place by
    /// label, so one label is one point even where two shapes give it slightly different places.
    /// </summary>
    public class PointCompare : IComparer<Point>, IEqualityComparer<Point>
    {
        private const double Tolerance = 1e-6;

        public int Compare(Point a, Point b)
        {
            if (a.label == b.label)
                return 0;
            if (Math.Abs(a.x - b.x) > Tolerance)
                return a.x.CompareTo(b.x);
            if (Math.Abs(a.y - b.y) > Tolerance)
                return a.y.CompareTo(b.y);
            return string.CompareOrdinal(a.label, b.label);
        }

        public bool Equals(Point a, Point b)
        {
            return Compare(a, b) == 0;
        }

        public int GetHashCode(Point p)
        {
            return p.label.GetHashCode();
        }
    }

    /// <summary>
    /// A drawn line or segment with every labelled point on it, in order along it.
    /// </summary>
    public class Line : Shape
    {
        public SortedSet<Point> points = new SortedSet<Point>(new PointCompare());
        public bool isSegment;

        public Line(IEnumerable<Solver.Point> pts, bool isSegment)
        {
            foreach (var p in pts)
                points.Add(new Point(p.label, p.x, p.y));
            this.isSegment = isSegment;
            label = points.First().label + points.Last().label;
        }

        public bool contains(LineSegment ls)
        {
            return points.Contains(ls.start) && points.Contains(ls.end);
        }

        public override string ToString()
        {
            return "line " + label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return "<mover><mrow>" + Letters(points.First(), points.Last()) + "</mrow><mo>&#x2194;</mo></mover>";
        }
    }

    /// <summary>
    /// A segment; its ends are kept in label order, so AB and BA are one segment.
    /// </summary>
    public class LineSegment : Shape
    {
        public Point start;
        public Point end;

        public LineSegment(Point a, Point b)
        {
            if (string.CompareOrdinal(a.label, b.label) > 0)
            {
                Point temp = a;
                a = b;
                b = temp;
            }
            start = a;
            end = b;
            label = a.label + b.label;
        }

        /// <summary>
        /// Squared distance from p to the nearest point of the segment.
        /// </summary>
        public double distanceSqr(Point p)
        {
            double dx = end.x - start.x;
            double dy = end.y - start.y;
            double len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : ((p.x - start.x) * dx + (p.y - start.y) * dy) / len;
            t = Math.Max(0, Math.Min(1, t));
            double nx = start.x + t * dx - p.x;
            double ny = start.y + t * dy - p.y;
            return nx * nx + ny * ny;
        }

        /// <summary>
        /// True when ls lies along this segment, within the border tolerance Polygon uses.
        /// </summary>
        public bool onSegment(LineSegment ls)
        {
            return distanceSqr(ls.start) < 25 && distanceSqr(ls.end) < 25;
        }

        public bool endsWith(Point p)
        {
            return start.CompareTo(p) == 0 || end.CompareTo(p) == 0;
        }

        public Point otherEnd(Point p)
        {
            return start.CompareTo(p) == 0 ? end : start;
        }

        /// <summary>
        /// True when the two segments cross or touch.
        /// </summary>
        public bool intersect(LineSegment other)
        {
            double d1 = Prover.ccw(other.start, other.end, start);
            double d2 = Prover.ccw(other.start, other.end, end);
            double d3 = Prover.ccw(start, end, other.start);
            double d4 = Prover.ccw(start, end, other.end);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                return true;
            return (d1 == 0 && other.distanceSqr(start) == 0) || (d2 == 0 && other.distanceSqr(end) == 0)
                || (d3 == 0 && distanceSqr(other.start) == 0) || (d4 == 0 && distanceSqr(other.end) == 0);
        }

        public override string ToString()
        {
            return label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return "<mover><mrow>" + Letters(start, end) + "</mrow><mo>&#xAF;</mo></mover>";
        }
    }

    public class Ray : Shape
    {
        public Point start;
        public Point end;

        public Ray(Point start, Point through)
        {
            this.start = start;
            this.end = through;
            label = start.label + through.label;
        }

        public override string ToString()
        {
            return "ray " + label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return "<mover><mrow>" + Letters(start, end) + "</mrow><mo>&#x2192;</mo></mover>";
        }
    }

    /// <summary>
    /// The angle at vertex between the rays to start and end: the one under 180 degrees, or, when
    /// reflex, the one over.
    /// </summary>
    public class Angle : Shape
    {
        public Point start;
        public Point vertex;
        public Point end;
        public bool reflex;

        public Angle(Point start, Point vertex, Point end, bool reflex)
        {
            this.start = start;
            this.vertex = vertex;
            this.end = end;
            this.reflex = reflex;
            label = start.label + vertex.label + end.label;
        }

        public bool endsWith(Point p)
        {
            return start.CompareTo(p) == 0 || end.CompareTo(p) == 0;
        }

        public Point otherEnd(Point p)
        {
            return start.CompareTo(p) == 0 ? end : start;
        }

        /// <summary>
        /// The side point the two angles share, or null.
        /// </summary>
        public Point getCommon(Angle other)
        {
            if (other.endsWith(start))
                return start;
            if (other.endsWith(end))
                return end;
            return null;
        }

        public Angle getReflex()
        {
            return new Angle(start, vertex, end, !reflex);
        }

        /// <summary>
        /// Side of the ray vertex-to-a that b is on: 1 turning one way, -1 the other, 0 along it.
        /// </summary>
        private int side(Point a, Point b)
        {
            return Math.Sign(Prover.ccw(vertex, a, b));
        }

        /// <summary>
        /// Strictly inside the angle under 180 degrees between the two rays.
        /// </summary>
        private bool inSmallAngle(Point p)
        {
            return side(start, p) == side(start, end) && side(end, p) == side(end, start) && side(start, end) != 0;
        }

        /// <summary>
        /// On one of the two rays, vertex included.
        /// </summary>
        private bool onSide(Point p)
        {
            return onRay(start, p) || onRay(end, p);
        }

        private bool onRay(Point a, Point p)
        {
            return side(a, p) == 0 && (p.x - vertex.x) * (a.x - vertex.x) + (p.y - vertex.y) * (a.y - vertex.y) >= 0;
        }

        public bool strictlyInside(Point p)
        {
            if (reflex)
                return !inSmallAngle(p) && !onSide(p);
            return inSmallAngle(p);
        }

        public bool inside(Point p)
        {
            return strictlyInside(p) || onSide(p);
        }

        public override string ToString()
        {
            return (reflex ? "reflex " : "") + "<ANGLE>" + label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return (reflex ? "<mtext>reflex </mtext>" : "") + "<mo>&#x2220;</mo>" + Letters(start, vertex, end);
        }
    }

    /// <summary>
    /// A circle, named by its centre, with the labelled points on it and the radii, diameters and
    /// chords the drawing shows.
    /// </summary>
    public class Circle : Shape
    {
        public Point center;
        public SortedSet<Point> points;
        public SortedSet<LineSegment> radiuses = new SortedSet<LineSegment>();
        public SortedSet<LineSegment> diameters = new SortedSet<LineSegment>();
        public SortedSet<LineSegment> chords = new SortedSet<LineSegment>();

        public Circle(Point center, SortedSet<Point> onCircle)
        {
            this.center = center;
            this.points = onCircle;
            label = center.label;
        }

        public bool isChord(LineSegment ls)
        {
            return points.Contains(ls.start) && points.Contains(ls.end);
        }

        private double radiusSqr()
        {
            return points.Any() ? points.Average(x => x.distanceSqr(center)) : 0;
        }

        public bool strictlyInside(Point p)
        {
            return p.distanceSqr(center) < radiusSqr() - 1e-9;
        }

        /// <summary>
        /// The arc from p1 to p2 that does not pass through p3, or null when p3 is p1 or p2.
        /// </summary>
        public Arc oppositeArc(Point p1, Point p2, Point p3)
        {
            if (p3.CompareTo(p1) == 0 || p3.CompareTo(p2) == 0 || p1.CompareTo(p2) == 0)
                return null;
            return new Arc(this, p1, p2, null, -Arc.sideOf(p1, p2, p3));
        }

        public override string ToString()
        {
            return "circle " + label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            return "<mo>&#x2299;</mo>" + Letters(center);
        }
    }

    /// <summary>
    /// An arc of a circle between start and end, on one side of the chord between them. With no
    /// point given it is the minor arc. It is named through the first labelled point on its side,
    /// so every name of one arc gives the same arc.
    /// </summary>
    public class Arc : Shape
    {
        public Circle circle;
        public Point start;
        public Point end;
        public Point through;
        /// <summary>
        /// Side of the chord start-end (in label order) the arc lies on: 1 or -1.
        /// </summary>
        public int side;

        public Arc(Circle c, Point start, Point end, Point through)
            : this(c, start, end, through, through == null ? 0 : sideOf(start, end, through))
        {
        }

        internal Arc(Circle c, Point start, Point end, Point through, int side)
        {
            if (string.CompareOrdinal(start.label, end.label) > 0)
            {
                Point temp = start;
                start = end;
                end = temp;
            }
            circle = c;
            this.start = start;
            this.end = end;
            if (side == 0)
            {
                // The minor arc lies on the side away from the centre.
                side = -sideOf(start, end, c.center);
                if (side == 0)
                    side = 1;
            }
            this.side = side;
            this.through = c.points.Where(x => x.CompareTo(start) != 0 && x.CompareTo(end) != 0 && sideOf(start, end, x) == side)
                .OrderBy(x => x.label, StringComparer.Ordinal).FirstOrDefault();
            label = start.label + (this.through == null ? "" : this.through.label) + end.label;
        }

        /// <summary>
        /// Side of the chord from a to b, taken in label order, that p is on.
        /// </summary>
        internal static int sideOf(Point a, Point b, Point p)
        {
            if (string.CompareOrdinal(a.label, b.label) > 0)
            {
                Point temp = a;
                a = b;
                b = temp;
            }
            return Math.Sign(Prover.ccw(a, b, p));
        }

        public bool isMajor()
        {
            return side == sideOf(start, end, circle.center);
        }

        public override string ToString()
        {
            return (through == null && isMajor() ? "major " : "") + "arc " + label + " of " + circle.label;
        }

        public override string ToMathML(CultureInfo ci, int depth = 0)
        {
            var ends = through == null ? Letters(start, end) : Letters(start, through, end);
            return (through == null && isMajor() ? "<mtext>major </mtext>" : "") + "<mover><mrow>" + ends + "</mrow><mo>&#x2322;</mo></mover>";
        }
    }

    public class Triangle : Polygon
    {
        public Triangle(List<Point> points)
            : base(points)
        {
        }
    }
}
