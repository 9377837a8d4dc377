/*
 * Represents a polygon as a cyclic list of vertices, with sides between consecutive vertices (the
 * last side closing back to the first) and an optional list of angles aligned with the vertices. A
 * canonical order puts the smallest vertex first and walks toward its smaller neighbour, so any
 * rotation or reversal of the same cycle of distinct vertices yields the same list. Constructors
 * fill points and segments, but angles stay unset until setAngles or the copy constructor supplies
 * them, so the angle-based methods need that first. Containment tests combine a tolerance-based
 * border check with a winding number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prover
{
    public class Polygon : Shape
    {
        public List<Point> points;
        /// <summary>
        /// Holds the flag that was passed in, not whether points is currently sorted; unordered
        /// input is sorted in the constructor.
        /// </summary>
        public bool ordered;
        public List<LineSegment> segments;
        /// <summary>
        /// Once setAngles has run, angles[i] is the angle at points[i]; the list and array
        /// constructors leave it null.
        /// </summary>
        public List<Angle> angles;

        /// <summary>
        /// Builds new lists but shares the Point, LineSegment and Angle objects; poly.angles must
        /// be set, since a List cannot be built from null.
        /// </summary>
        public Polygon(Polygon poly)
        {
            this.points = new List<Point>(poly.points);
            this.ordered = poly.ordered;
            this.segments = new List<LineSegment>(poly.segments);
            this.angles = new List<Angle>(poly.angles);
        }

        /// <summary>
        /// When ordered is false, the points are rotated and possibly reversed into canonical order
        /// before the sides are built, so segments always follow the final point order.
        /// </summary>
        public Polygon(List<Point> points, bool ordered = true)
        {
            this.points = new List<Point>(points);
            this.ordered = ordered;
            if (!ordered)
            {
                sortPoints();
            }
            setSegments();
        }

        public Polygon(bool ordered = true, params Point[] pointArray)
        {
            points = new List<Point>(pointArray);
            this.ordered = ordered;
            if (!ordered)
            {
                sortPoints();
            }
            setSegments();
        }

        /// <summary>
        /// Returns this when it is already canonical; otherwise makePolygon gives a Triangle for
        /// three points, the copy is sorted, and each vertex is re-paired with this polygon's angle
        /// at that vertex, so angles must be set.
        /// </summary>
        public Polygon getCanonical()
        {
            if (isCanonical())
            {
                return this;
            }
            Polygon newPoly = makePolygon(points);
            newPoly.sortPoints();
            // Sides must be rebuilt because sortPoints has reordered the points that the
            // constructor already used.
            newPoly.setSegments();
            newPoly.setAngles(angles);
            return newPoly;
        }

        /// <summary>
        /// Checks for the state sortPoints leaves: the smallest vertex first, and the following
        /// vertex smaller than the preceding one (the last). It needs at least two points.
        /// </summary>
        public bool isCanonical()
        {
            Point sp = smallestPoint();
            return (points.First().CompareTo(sp) == 0) && points[1].CompareTo(points.Last()) < 0;
        }

        /// <summary>
        /// Angles, segments and points match by list membership, and a Line matches when it
        /// contains any side; other shape types never match.
        /// </summary>
        public bool matches(Shape shape)
        {
            if (shape is Angle)
            {
                return angles.Contains(shape as Angle);
            }
            if (shape is LineSegment)
            {
                return segments.Contains(shape as LineSegment);
            }
            if (shape is Point)
            {
                return points.Contains(shape as Point);
            }
            if (shape is Line)
            {
                foreach (var item in segments)
                {
                    if ((shape as Line).contains(item))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Walks the boundary as the angle at points[0], the side points[0]–points[1], the angle at
        /// points[1], and so on, so angles and segments must be aligned with points.
        /// </summary>
        public IEnumerable<Shape> orderedShapes()
        {
            IEnumerator<Shape> segEnum = segments.GetEnumerator();
            foreach (Shape angle in angles)
            {
                yield return angle;
                segEnum.MoveNext();
                yield return segEnum.Current;
            }
        }

        public bool matches(params Shape[] shapes)
        {
            return matches(shapes.AsEnumerable());
        }

        /// <summary>
        /// True only if every shape is a part of the polygon; an empty sequence gives true.
        /// </summary>
        public bool matches(IEnumerable<Shape> shapes)
        {
            foreach (var shape in shapes)
            {
                if (!matches(shape))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One enumerator is shared across all requested shapes, so each must be found after the
        /// previous match with no wrap-around, and shapes of the other kind are skipped. A Point is
        /// checked against the vertex of the next angle, and a Line against the next side. For the
        /// boundary A, AB, B, BC, asking for AB and then A fails, because A's angle was already
        /// passed.
        /// </summary>
        public bool matchesInOrder(IEnumerable<Shape> shapes)
        {
            var ourShapes = orderedShapes().GetEnumerator();
            foreach (var shape in shapes)
            {
                if (shape is Angle)
                {
                    while (ourShapes.MoveNext() && !(ourShapes.Current is Angle));
                    if (ourShapes.Current == null || ourShapes.Current.CompareTo(shape) != 0) {
                        return false;
                    }
                } else if (shape is LineSegment)
                {
                    while (ourShapes.MoveNext() && !(ourShapes.Current is LineSegment));
                    if (ourShapes.Current == null || ourShapes.Current.CompareTo(shape) != 0) {
                        return false;
                    }
                } else if (shape is Point)
                {
                    while (ourShapes.MoveNext() && !(ourShapes.Current is Angle));
                    if (!(ourShapes.Current is Angle) || (ourShapes.Current as Angle).vertex.CompareTo(shape) != 0) {
                        return false;
                    }
                } else if (shape is Line)
                {
                    while (ourShapes.MoveNext() && !(ourShapes.Current is LineSegment));
                    if (ourShapes.Current == null || !(shape as Line).contains(ourShapes.Current as LineSegment)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This polygon and oldPoly must correspond vertex by vertex: each of newPoly's points is
        /// looked up in oldPoly, and this polygon's point and angle at that index are taken. With
        /// old [A,B,C], this [X,Y,Z] and new [B,C,A], the result is [Y,Z,X]. Every new point must
        /// occur in oldPoly, and angles must be set.
        /// </summary>
        public Polygon transform(Polygon oldPoly, Polygon newPoly)
        {
            List<Point> newPoints = new List<Point>();
            List<Angle> newAngles = new List<Angle>();

            foreach (var item in newPoly.points)
            {
                int index = oldPoly.points.IndexOf(item);
                newPoints.Add(points[index]);
                newAngles.Add(angles[index]);
            }
            var newPol = new Polygon(newPoints, true);
            newPol.setAngles(newAngles);
            return newPol;
        }


        /// <summary>
        /// Counts signed crossings of the horizontal ray running right from p. An edge whose ends
        /// lie strictly on opposite sides of p's row adds 1 going upward or subtracts 1 going
        /// downward, if the crossing lies right of p. inside and strictlyInside treat any nonzero
        /// result as inside.
        /// </summary>
        public double windingNumber(Point p)
        {
            double wn = 0;
            for (int i = 0; i < points.Count(); i++)
            {
                var p1 = points[i];
                var p2 = points[(i + 1) % points.Count()];
                double p1x = p1.x - p.x;
                double p1y = p1.y - p.y;
                double p2x = p2.x - p.x;
                double p2y = p2.y - p.y;
                if (p1y * p2y < 0)
                {
                    // Finds the crossing's x relative to p. For p at the origin and an edge from
                    // (1,-1) to (1,1): 1 + (-1)(0)/(-2) = 1 > 0, and p1y < 0, so wn rises by 1.
                    if (p1x + p1y * (p2x - p1x) / (p1y - p2y) > 0)
                    {
                        if (p1y < 0) { wn++; } else { wn--; }
                    }
                }
                else if (p1y == 0 && p1x > 0)
                {
                    // p1 lies on the ray. The half step takes its sign from p2's side, and the
                    // previous edge adds the matching half through the p2y == 0 branch, so passing
                    // through a vertex sums to one whole crossing.
                    if (p2y > 0) { wn += 0.5; } else { wn -= 0.5; }
                }
                else if (p2y == 0 && p2x > 0)
                {
                    if (p1y < 0) { wn += 0.5; } else { wn -= 0.5; }
                }
            }
            return wn;
        }

        /// <summary>
        /// A point counts as on the border if it is a vertex or if any side's distanceSqr to it is
        /// under 25, so near misses count as well as exact hits.
        /// </summary>
        public bool onBorder(Point p)
        {
            if (points.Contains(p))
            {
                return true;
            }
            foreach (var item in segments)
            {
                if (item.distanceSqr(p) < 25)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Border points, including those within the distance tolerance, give false even when the
        /// winding number is nonzero.
        /// </summary>
        public bool strictlyInside(Point p)
        {
            if (onBorder(p)) { return false; }
            return (windingNumber(p) != 0);
        }

        public bool inside(Point p)
        {
            return (onBorder(p)) || (windingNumber(p) != 0);
        }

        /// <summary>
        /// A segment is on the border if it equals a side or if any side's onSegment accepts it.
        /// </summary>
        public bool onBorder(LineSegment ls)
        {
            if (segments.Contains(ls))
            {
                return true;
            }
            foreach (var item in segments)
            {
                if (item.onSegment(ls))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sides that share an endpoint with ls are skipped, so touching at a vertex is not
        /// counted; true only when ls intersects some other side.
        /// </summary>
        public bool intersectSide(LineSegment ls)
        {
            foreach (var item in segments)
            {
                if (!ls.endsWith(item.start) && !ls.endsWith(item.end) && ls.intersect(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Apart from border segments, a segment counts as inside when its start, midpoint and end
        /// all pass inside(Point); only these three points are tested.
        /// </summary>
        public bool inside(LineSegment ls)
        {
            if (onBorder(ls))
            {
                return true;
            }
            Point mid = new Point("Mid" + ls.ToString(), (ls.start.x + ls.end.x) / 2, (ls.start.y + ls.end.y) / 2);
            return inside(ls.start) && inside(mid) && inside(ls.end);
        }

        /// <summary>
        /// Tests whether poly lies within this polygon: an equal polygon gives false, and every
        /// side of poly must be a side of this one or pass inside(LineSegment).
        /// </summary>
        public bool inside(Polygon poly)
        {
            if (CompareTo(poly) == 0)
            {
                return false;
            }
            foreach (var item in poly.segments)
            {
                if (!segments.Contains(item) && !inside(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rotates the vertex cycle until the smallest point is first, keeping the cyclic order
        /// intact.
        /// </summary>
        private void sortPoints()
        {

            Point sp = smallestPoint();
            while (points.First().CompareTo(sp) != 0)
            {
                Point p = points[0];
                points.RemoveAt(0);
                points.Add(p);
            }
            // A second vertex larger than the last means the walk runs the other way, so one more
            // rotation and a reversal keep the smallest first and flip the direction. For [A, C,
            // D, B] with A < B < C < D, the rotation gives [C, D, B, A] and the reversal gives [A,
            // B, D, C].
            if (points[1].CompareTo(points.Last()) > 0)
            {
                Point p = points[0];
                points.RemoveAt(0);
                points.Add(p);
                points.Reverse();
            }
        }

        /// <summary>
        /// Among equally small points, the first by position wins; First() throws on an empty list.
        /// </summary>
        public Point smallestPoint()
        {
            Point smallest = points.First();
            for (int i = 1; i < points.Count(); i++)
            {
                if (points[i].CompareTo(smallest) < 0)
                {
                    smallest = points[i];
                }
            }

            return smallest;
        }

        /// <summary>
        /// Side i runs from points[i] to points[i+1], and the modulo closes the last side back to
        /// points[0].
        /// </summary>
        private void setSegments()
        {
            segments = new List<LineSegment>();
            for (int i = 0; i < points.Count(); i++)
            {
                segments.Add(new LineSegment(points[i], points[(i + 1) % points.Count()]));
            }
        }

        /// <summary>
        /// For each vertex in order, takes the first input angle at that vertex, so angles lines up
        /// with points; First throws if a vertex has no angle, and extra input angles are ignored.
        /// </summary>
        public void setAngles(IEnumerable<Angle> anglesIN)
        {
            angles = new List<Angle>();
            foreach (var p in points)
            {
                var foundAngle = anglesIN.Where(x => x.vertex.CompareTo(p) == 0).First();
                angles.Add(foundAngle);
            }
        }

        /// <summary>
        /// Null when there is no angle, or more than one angle, at p.
        /// </summary>
        public Angle getAngle(Point p)
        {
            var anglesOfVertex = angles.Where(x => x.vertex.CompareTo(p) == 0);
            if (anglesOfVertex.Count() != 1)
            {
                return null;
            }
            return anglesOfVertex.First();
        }

        /// <summary>
        /// Returns the angle after a, wrapping from the last vertex to the first; null if a is not
        /// among this polygon's angles.
        /// </summary>
        public Angle nextAngle(Angle a)
        {
            for (int i = 0; i < angles.Count(); i++)
            {
                if (a.CompareTo(angles[i]) == 0)
                {
                    return angles[(i + 1) % angles.Count()];
                }
            }
            return null;
        }

        /// <summary>
        /// Cyclic successor like nextAngle: the last side is followed by the first, and an unknown
        /// segment gives null.
        /// </summary>
        public LineSegment nextSegment(LineSegment seg)
        {
            for (int i = 0; i < segments.Count(); i++)
            {
                if (seg.CompareTo(segments[i]) == 0)
                {
                    return segments[(i + 1) % segments.Count()];
                }
            }
            return null;
        }

        public bool isVertex(Point m)
        {
            return points.Contains(m);
        }

        /// <summary>
        /// Names the polygon by vertex count; zero or more than twelve vertices fall back to forms
        /// such as "13-gon".
        /// </summary>
        public string name()
        {
            string name = "";
            switch (points.Count)
            {
                case 1: name = "Henagon"; break;
                case 2: name = "Digon"; break;
                case 3: name = "Triangle"; break;
                case 4: name = "Quadrilateral"; break;
                case 5: name = "Pentagon"; break;
                case 6: name = "Hexagon"; break;
                case 7: name = "Heptagon"; break;
                case 8: name = "Octagon"; break;
                case 9: name = "Enneagon"; break;
                case 10: name = "Decagon"; break;
                case 11: name = "Hendecagon"; break;
                case 12: name = "Dodecagon"; break;
                default: name = Convert.ToString(points.Count) + "-gon"; break;
            }
            return name;
        }

        /// <summary>
        /// Three points give the Triangle subtype and other counts a plain Polygon, both built with
        /// ordered true, so no sorting happens here.
        /// </summary>
        public static Polygon makePolygon(List<Point> points)
        {
            if (points.Count == 3)
            {
                return new Triangle(points);
            }
            else
            {
                return new Polygon(points);
            }
        }

        public string pointsString()
        {
            string s = "";
            foreach (var item in points)
            {
                s += item.ToString();
            }
            return s;
        }


        /// <summary>
        /// Triangles print with a "&lt;TRIANGLE&gt;" tag instead of their name; other polygons use
        /// name() followed by the concatenated vertices.
        /// </summary>
        public override string ToString()
        {
            if (points.Count() == 3)
            {
                return "<TRIANGLE> " + pointsString();
            }
            return name() + " " + pointsString();
        }


        /// <summary>
        /// The vertex markup follows the name with no separators between the vertices.
        /// </summary>
        public override string ToMathML(System.Globalization.CultureInfo ci, int depth = 0)
        {
            return "<mrow><mtext>" + name() + "</mtext></mrow><mrow>"
                + String.Join("", points.Select(x => x.ToMathML(0))) + "</mrow>";
        }



        public Area getArea()
        {
            return new Area(this);
        }

        /// <summary>
        /// A polygon's Perimeter can later produce its sum-of-sides statement through
        /// makeStmPerimeterMeasure.
        /// </summary>
        public Perimeter getPerimeter()
        {
            return new Perimeter(this);
        }
    }
}
