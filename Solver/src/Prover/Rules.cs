/*
 * Draws conclusions from each tested statement. Definitions are expanded into their parts: a
 * rectangle gives four right angles and a parallelogram, and a midpoint gives congruent halves and
 * half measures. Congruences are chained, carried across to measures and used to match triangles.
 * Measures are substituted into expressions and equations. Each rule wraps its premises in a
 * Reason built by because and passes the new statement to p.addStatment. The shared helpers drop
 * null or self-congruent results and look up known congruences, first in the statement under test
 * and then in the prover, so a rule keeps no state of its own.
 */
using System.Collections.Generic;
using System.Linq;

namespace Prover
{
    /// <summary>
    /// The rules of the prover. Prover.prove() calls every public static method here whose first
    /// parameter is the prover and whose others are statement types, with each newly tested
    /// statement and the statements tested before it. A rule adds what it concludes with
    /// p.addStatment; it may look up other tested statements. Helpers stay private, or the prover
    /// would take them for rules.
    /// </summary>
    public partial class Reason
    {
        #region Helpers

        private static Reason because(string desc, string expl, params Statement[] stms)
        {
            // ToList copies the premises into a new list in the order given, so each rule lists
            // its premises in the order its theorem reads.
            return new Reason(stms.ToList(), desc, expl);
        }

        private static bool same(Shape a, Shape b)
        {
            // A null on either side gives false, so a failed lookup never counts as a match.
            // Equality goes through Shape.CompareTo, which orders by kind and then text, so two
            // separate objects both naming segment AB count as the same.
            return a != null && b != null && a.CompareTo(b) == 0;
        }

        private static void addCongruent(Prover p, Reason r, LineSegment a, LineSegment b)
        {
            // Null shapes, from segment or angle lookups that found nothing, are dropped. A
            // segment congruent to itself is dropped too, since it states nothing.
            if (a != null && b != null && !same(a, b))
                p.addStatment(StmCongruentSegments.make(r, a, b));
        }

        private static void addCongruent(Prover p, Reason r, Angle a, Angle b)
        {
            // Same filter as the segment version: no nulls and no angle congruent to itself.
            if (a != null && b != null && !same(a, b))
                p.addStatment(StmCongruentAngles.make(r, a, b));
        }

        /// <summary>
        /// The congruence of two segments: the statement being tested, or one tested before.
        /// </summary>
        private static StmCongruentSegments congruent(Prover p, Statement test, LineSegment a, LineSegment b)
        {
            // The triggering statement is checked first, with its own match deciding whether it
            // pairs a with b. Otherwise the prover's tested congruences are searched, and a null
            // result is read by triangleCongruence as "not known".
            var t = test as StmCongruentSegments;
            if (t != null && t.match(a, b))
                return t;
            return p.getCongruentSegments(a, b);
        }

        private static StmCongruentAngles congruent(Prover p, Statement test, Angle a, Angle b)
        {
            // Same order as for segments: the statement under test first, then the prover's tested
            // angle congruences.
            var t = test as StmCongruentAngles;
            if (t != null && t.match(a, b))
                return t;
            return p.getCongruentAngles(a, b);
        }

        /// <summary>
        /// A statement that the angle is right (a right angle or a measure of 90), or null.
        /// </summary>
        private static Statement rightAngle(Prover p, Statement test, Angle a)
        {
            // The search runs in this order: the statement under test, then tested right-angle
            // statements, then tested numeric measures of exactly 90. For example, angle ABC with
            // a tested measure of 90 but no right-angle statement still counts.
            var r = test as StmRightAngle;
            if (r != null && same(r.angle, a))
                return r;
            Statement found = p.getTested<StmRightAngle>().FirstOrDefault(x => same(x.angle, a));
            if (found == null)
                found = p.getTested<StmShapeMeasureNumber>().FirstOrDefault(x => same(x.shape, a) && x.getNumber() == 90);
            return found;
        }

        /// <summary>
        /// The same polygon in the same vertex order: matching it with itself shows nothing. (A
        /// triangle matched with itself in another order can be congruent, e.g. an isosceles one.)
        /// </summary>
        private static bool sameOrder(Polygon a, Polygon b)
        {
            // SequenceEqual compares the points pairwise in order, using Shape equality. ABC
            // against ABC is true, so that pair is skipped; ABC against ACB is false, so that pair
            // is still tried.
            return a.points.SequenceEqual(b.points);
        }

        /// <summary>
        /// Tries each match of a triangle holding a with a triangle holding b.
        /// </summary>
        private static void triangles(Prover p, Statement test, Shape a, Shape b)
        {
            // Only triangles passing isCanonical are taken as t1, while every triangle holding b
            // is taken as t2. ToList takes both lists before any statement is added inside the
            // loop.
            foreach (var t1 in p.getTriangles(a).Where(x => x.isCanonical()).ToList())
            {
                foreach (var t2 in p.getTriangles(b).ToList())
                {
                    if (!sameOrder(t1, t2))
                        triangleCongruence(p, test, t1, t2);
                }
            }
        }

        /// <summary>
        /// t1 and t2 matched vertex by vertex in their order: segments[i] joins points[i] and
        /// points[i+1], angles[i] is at points[i]. Adds the congruence (SSS, SAS, ASA, AAS, HL) or,
        /// failing that, the similarity (AA) that the known congruences show.
        /// </summary>
        private static void triangleCongruence(Prover p, Statement test, Triangle t1, Triangle t2)
        {
            // Slot i holds the known congruence between the parts at index i of each triangle, or
            // null. All later tests read only these six slots and the right-angle lookups.
            var s = new StmCongruentSegments[3];
            var a = new StmCongruentAngles[3];
            for (int i = 0; i < 3; i++)
            {
                s[i] = congruent(p, test, t1.segments[i], t2.segments[i]);
                a[i] = congruent(p, test, t1.angles[i], t2.angles[i]);
            }
            Reason r = null;
            // All three side slots being known is enough, whatever the angles.
            if (s[0] != null && s[1] != null && s[2] != null)
                r = because("SSS", "If three sides of one triangle are congruent to three sides of another triangle, the triangles are congruent.", s[0], s[1], s[2]);
            // Worked indices for i = 0: next is 1 and prev is 2. Segments 2 and 0 meet at
            // points[0], so with a[0] they are sides and included angle (SAS). Angles 0 and 1 sit
            // at the ends of segment 0 (ASA). Segment 1 or 2 is then a non-included side (AAS).
            // The loop stops at the first reason found, and SAS is tried before ASA, AAS and HL at
            // each vertex.
            for (int i = 0; i < 3 && r == null; i++)
            {
                int next = (i + 1) % 3, prev = (i + 2) % 3;
                if (s[prev] != null && a[i] != null && s[i] != null)
                    r = because("SAS", "If two sides and the included angle of one triangle are congruent to two sides and the included angle of another triangle, the triangles are congruent.", s[prev], a[i], s[i]);
                else if (a[i] != null && s[i] != null && a[next] != null)
                    r = because("ASA", "If two angles and the included side of one triangle are congruent to two angles and the included side of another triangle, the triangles are congruent.", a[i], s[i], a[next]);
                else if (a[i] != null && a[next] != null && (s[next] != null || s[prev] != null))
                    r = because("AAS", "If two angles and a non-included side of one triangle are congruent to two angles and the corresponding side of another triangle, the triangles are congruent.", a[i], a[next], s[next] ?? s[prev]);
                else if (s[next] != null && (s[i] != null || s[prev] != null))
                {
                    // Both right angles are sought at the same index, so they are corresponding
                    // angles of the match.
                    Statement right1 = rightAngle(p, test, t1.angles[i]);
                    Statement right2 = rightAngle(p, test, t2.angles[i]);
                    if (right1 != null && right2 != null)
                        r = because("HL", "If the hypotenuse and a leg of one right triangle are congruent to the hypotenuse and a leg of another right triangle, the triangles are congruent.", right1, right2, s[next], s[i] ?? s[prev]);
                }
            }
            // A congruence replaces the similarity, so AA is only tried when no congruence rule
            // applied.
            if (r != null)
            {
                p.addStatment(new StmCongruentPolygons(r, t1, t2));
                return;
            }
            // The index pairs (0,1), (1,2) and (2,0) cover every pair of a triangle's three
            // angles, so any two known angle congruences are found.
            for (int i = 0; i < 3; i++)
            {
                int next = (i + 1) % 3;
                if (a[i] != null && a[next] != null)
                {
                    p.addStatment(new StmSimilarPolygons(because("AA Similarity", "If two angles of one triangle are congruent to two angles of another triangle, the triangles are similar.", a[i], a[next]), t1, t2));
                    return;
                }
            }
        }

        /// <summary>
        /// The points of line, other than p, on the given side of p along it (-1 before, 1 after).
        /// </summary>
        private static IEnumerable<Point> pointsFrom(Line line, Point p, double dx, double dy, int side)
        {
            // Projects x minus p onto the direction (dx, dy) and keeps the points whose sign
            // equals side. For p = (0,0), direction (1,0) and x = (3,0), the product is 3, giving
            // side 1. The point p itself is dropped by label.
            return line.points.Where(x => x.CompareTo(p) != 0 && System.Math.Sign((x.x - p.x) * dx + (x.y - p.y) * dy) == side);
        }

        #endregion

        #region Angles

        public static void RightAngleMeasure(Prover p, StmRightAngle s)
        {
            // Turns the right-angle statement into a numeric measure, which the measure rules can
            // then carry across congruences and into substitutions.
            p.addStatment(new StmShapeMeasureNumber(because("Definition of a right angle", "A right angle measures 90 degrees.", s), s.angle, new MeasureNumber(90)));
        }

        public static void PerpendicularLines(Prover p, StmPerpendicular s)
        {
            // Pairs each end of the first line with each end of the second around the meeting
            // point, giving up to four angles. Any angle the prover does not return is skipped.
            foreach (var a in new[] { s.first.points.First(), s.first.points.Last() })
            {
                foreach (var b in new[] { s.second.points.First(), s.second.points.Last() })
                {
                    Angle angle = p.getAngle(a, s.point, b);
                    if (angle != null)
                        p.addStatment(new StmRightAngle(because("Definition of perpendicular lines", "Perpendicular lines meet at right angles.", s), angle));
                }
            }
        }

        public static void VerticalAngles(Prover p, StmIntersects s)
        {
            Point v = s.point;
            Point a1 = s.first.points.First(), a2 = s.first.points.Last();
            Point b1 = s.second.points.First(), b2 = s.second.points.Last();
            // When v is an end of either line, that line has no ray on the far side of v, so there
            // is no vertical pair. Otherwise a1 and a2 lie on opposite rays from v, as do b1 and
            // b2.
            if (new[] { a1, a2, b1, b2 }.Any(x => same(x, v)))
                return;
            Reason r = because("Vertical Angles Theorem", "Vertical angles are congruent.", s);
            // Opposite rays pair crosswise: angle a1-v-b1 faces a2-v-b2, and a1-v-b2 faces
            // a2-v-b1.
            addCongruent(p, r, p.getAngle(a1, v, b1), p.getAngle(a2, v, b2));
            addCongruent(p, r, p.getAngle(a1, v, b2), p.getAngle(a2, v, b1));
        }

        public static void LinearPair(Prover p, StmIntersects s)
        {
            Point v = s.point;
            // Each line takes a turn as the straight side of the pair. Only that line needs v
            // strictly between its ends; on the other line any end other than v will do, so a
            // T-shaped meeting also gives pairs.
            foreach (var pair in new[] { new[] { s.first, s.second }, new[] { s.second, s.first } })
            {
                Point a1 = pair[0].points.First(), a2 = pair[0].points.Last();
                if (same(a1, v) || same(a2, v))
                    continue;
                foreach (var e in new[] { pair[1].points.First(), pair[1].points.Last() }.Where(x => !same(x, v)))
                {
                    // x1 and x2 share the ray from v to e and use opposite rays along the straight
                    // line, so together they make 180.
                    Angle x1 = p.getAngle(a1, v, e);
                    Angle x2 = p.getAngle(a2, v, e);
                    if (x1 != null && x2 != null)
                        p.addStatment(new StmSuppAngles(because("Linear Pair Theorem", "If two angles form a linear pair, they are supplementary.", s), x1, x2));
                }
            }
        }

        public static void SupplementaryAngles(Prover p, StmSuppAngles s)
        {
            Reason r = because("Definition of supplementary angles", "The measures of supplementary angles add up to 180 degrees.", s);
            // Each angle is measured in terms of the other; the placeholder {0} stands for the
            // shape passed after the text. For ABC and CBD this gives m∠ABC = 180 - m∠CBD.
            // Substitution can later put in a known measure.
            p.addStatment(new StmAngleMeasureWithShapes(r, s.first, new MeasureWithShapes("180-{0}", s.second)));
            p.addStatment(new StmAngleMeasureWithShapes(r, s.second, new MeasureWithShapes("180-{0}", s.first)));
        }

        public static void ComplementaryAngles(Prover p, StmCompAngles s)
        {
            Reason r = because("Definition of complementary angles", "The measures of complementary angles add up to 90 degrees.", s);
            p.addStatment(new StmAngleMeasureWithShapes(r, s.first, new MeasureWithShapes("90-{0}", s.second)));
            p.addStatment(new StmAngleMeasureWithShapes(r, s.second, new MeasureWithShapes("90-{0}", s.first)));
        }

        public static void AngleBisector(Prover p, StmSegmentBisectsAngle s)
        {
            Angle angle = s.angle;
            // The first point of the line, other than the vertex, that is strictly inside the
            // angle picks the bisecting ray. If no such point exists, nothing is added.
            Point inside = s.line.points.FirstOrDefault(x => !same(x, angle.vertex) && angle.strictlyInside(x));
            if (inside == null)
                return;
            Angle a1 = p.getAngle(angle.start, angle.vertex, inside);
            Angle a2 = p.getAngle(inside, angle.vertex, angle.end);
            addCongruent(p, because("Definition of angle bisector", "An angle bisector divides an angle into two congruent angles.", s), a1, a2);
        }

        public static void ParallelLines(Prover p, StmParallel par, StmIntersects x)
        {
            Line l, m, t;
            // Either line of the intersection may be one of the parallels. The line found becomes
            // l and the other becomes the transversal t; when neither is a parallel, the rule does
            // not apply.
            if (same(x.first, par.first) || same(x.first, par.second))
            {
                l = x.first;
                t = x.second;
            }
            else if (same(x.second, par.first) || same(x.second, par.second))
            {
                l = x.second;
                t = x.first;
            }
            else
                return;
            m = same(l, par.first) ? par.second : par.first;
            // A transversal that is itself the other parallel has no second crossing to compare.
            if (same(t, m))
                return;
            Point p1 = x.point;
            Point p2 = p.intersect(t, m);
            if (p2 == null)
                return;
            // u points along the transversal from the crossing with l toward the crossing with m.
            // away1 lies beyond p1, away from m, and away2 lies beyond p2, away from l.
            double ux = p2.x - p1.x, uy = p2.y - p1.y;
            Point away1 = pointsFrom(t, p1, ux, uy, -1).FirstOrDefault();
            Point away2 = pointsFrom(t, p2, ux, uy, 1).FirstOrDefault();
            Reason corresponding = because("Corresponding Angles Postulate", "If two parallel lines are cut by a transversal, corresponding angles are congruent.", par, x);
            Reason alternate = because("Alternate Interior Angles Theorem", "If two parallel lines are cut by a transversal, alternate interior angles are congruent.", par, x);
            foreach (Point d1 in new[] { l.points.First(), l.points.Last() }.Where(y => !same(y, p1)))
            {
                // d is the direction along l from p1 toward d1. d2 lies on m in that same
                // direction from p2, and e2 lies in the opposite direction.
                double dx = d1.x - p1.x, dy = d1.y - p1.y;
                Point d2 = pointsFrom(m, p2, dx, dy, 1).FirstOrDefault();
                Point e2 = pointsFrom(m, p2, dx, dy, -1).FirstOrDefault();
                if (d2 != null)
                {
                    // Both angles open along d and back along -u (toward away1 from p1, toward p1
                    // from p2), so they are corresponding.
                    if (away1 != null)
                        addCongruent(p, corresponding, p.getAngle(d1, p1, away1), p.getAngle(d2, p2, p1));
                    // Both angles open along d and forward along +u, which is again a
                    // corresponding pair.
                    if (away2 != null)
                        addCongruent(p, corresponding, p.getAngle(d1, p1, p2), p.getAngle(d2, p2, away2));
                }
                // The angle d1-p1-p2 opens along d and +u, while e2-p2-p1 opens along -d and -u,
                // so they are alternate interior angles.
                if (e2 != null)
                    addCongruent(p, alternate, p.getAngle(d1, p1, p2), p.getAngle(e2, p2, p1));
            }
        }

        #endregion

        #region Congruence

        public static void TransitiveSegments(Prover p, StmCongruentSegments a, StmCongruentSegments b)
        {
            // Self-congruences are skipped. When a and b are the same statement, the first branch
            // pairs a shape with itself, and addCongruent drops that pair.
            if (same(a.first, a.second) || same(b.first, b.second))
                return;
            Reason r = because("Transitive Property of Congruence", "Two segments congruent to the same segment are congruent to each other.", a, b);
            // Only the first shared segment is used. For example, AB ≅ CD and CD ≅ EF match
            // a.second with b.first and give AB ≅ EF.
            if (same(a.first, b.first)) addCongruent(p, r, a.second, b.second);
            else if (same(a.first, b.second)) addCongruent(p, r, a.second, b.first);
            else if (same(a.second, b.first)) addCongruent(p, r, a.first, b.second);
            else if (same(a.second, b.second)) addCongruent(p, r, a.first, b.first);
        }

        public static void TransitiveAngles(Prover p, StmCongruentAngles a, StmCongruentAngles b)
        {
            if (same(a.first, a.second) || same(b.first, b.second))
                return;
            Reason r = because("Transitive Property of Congruence", "Two angles congruent to the same angle are congruent to each other.", a, b);
            // Works like the segment case: the angle the two statements share is dropped, and the
            // remaining two are made congruent.
            if (same(a.first, b.first)) addCongruent(p, r, a.second, b.second);
            else if (same(a.first, b.second)) addCongruent(p, r, a.second, b.first);
            else if (same(a.second, b.first)) addCongruent(p, r, a.first, b.second);
            else if (same(a.second, b.second)) addCongruent(p, r, a.first, b.first);
        }

        public static void TrianglesBySides(Prover p, StmCongruentSegments s)
        {
            // The triggering congruence is passed as the test statement, so triangleCongruence
            // sees it even before the prover's lookup is consulted.
            triangles(p, s, s.first, s.second);
        }

        public static void TrianglesByAngles(Prover p, StmCongruentAngles a)
        {
            triangles(p, a, a.first, a.second);
        }

        public static void TrianglesByRightAngle(Prover p, StmRightAngle r)
        {
            // Only triangles holding the new right angle are taken as t1. Every triangle is taken
            // as t2, since the matching right angle may be anywhere, so the cost grows with the
            // triangle count.
            foreach (var t1 in p.getTriangles(r.angle).Where(x => x.isCanonical()).ToList())
            {
                foreach (var t2 in p.getTriangles().ToList())
                {
                    if (!sameOrder(t1, t2))
                        triangleCongruence(p, r, t1, t2);
                }
            }
        }

        public static void CorrespondingParts(Prover p, StmCongruentPolygons c)
        {
            // Parts correspond by index, because congruent polygons are stored matched vertex by
            // vertex. Segment i, angle i and point i of the first polygon match those of the
            // second.
            Reason r = because("CPCTC", "Corresponding parts of congruent " + (c.first is Triangle ? "triangles" : "polygons") + " are congruent.", c);
            for (int i = 0; i < c.first.points.Count; i++)
            {
                addCongruent(p, r, c.first.segments[i], c.second.segments[i]);
                addCongruent(p, r, c.first.angles[i], c.second.angles[i]);
            }
        }

        public static void SimilarPolygons(Prover p, StmSimilarPolygons s)
        {
            Reason r = because("Definition of similar polygons", "Corresponding angles of similar polygons are congruent.", s);
            // Only the angles are carried across; similar polygons give no side congruences.
            for (int i = 0; i < s.first.points.Count; i++)
                addCongruent(p, r, s.first.angles[i], s.second.angles[i]);
        }

        #endregion

        #region Segments

        public static void Midpoint(Prover p, StmMidpoint m)
        {
            // The halves run from each end to the midpoint. For M on AB this gives AM ≅ MB, with
            // AM = AB/2 and MB = AB/2.
            LineSegment half1 = p.getSegment(m.segment.start, m.point);
            LineSegment half2 = p.getSegment(m.point, m.segment.end);
            Reason r = because("Definition of midpoint", "A midpoint divides a segment into two congruent segments.", m);
            addCongruent(p, r, half1, half2);
            p.addStatment(new StmSegmentMeasureWithShapes(r, half1, new MeasureWithShapes("{0}/2", m.segment)));
            p.addStatment(new StmSegmentMeasureWithShapes(r, half2, new MeasureWithShapes("{0}/2", m.segment)));
        }

        public static void SegmentBisector(Prover p, StmSegmentBisect s)
        {
            // A bisector's crossing point is the segment's midpoint, so the Midpoint rule does the
            // rest.
            p.addStatment(new StmMidpoint(because("Definition of segment bisector", "A segment bisector passes through the midpoint of the segment.", s), s.point, s.segment));
        }

        public static void PerpendicularBisector(Prover p, StmPerpendicularBisector s)
        {
            Reason r = because("Definition of perpendicular bisector", "A perpendicular bisector is perpendicular to the segment at its midpoint.", s);
            p.addStatment(new StmMidpoint(r, s.point, s.segment));
            // The perpendicular is only stated when the segment lies on a known line.
            Line segmentLine = p.getLine(s.segment);
            if (segmentLine != null)
                p.addStatment(new StmPerpendicular(r, s.line, segmentLine, s.point));
        }

        public static void Median(Prover p, StmMedianOf m)
        {
            // Removing the vertex from a triangle's three points leaves the two ends of the
            // opposite side.
            var others = m.triangle.points.Where(x => !same(x, m.vertex)).ToList();
            p.addStatment(new StmMidpoint(because("Definition of median", "A median joins a vertex to the midpoint of the opposite side.", m), m.midpoint, p.getSegment(others[0], others[1])));
        }

        #endregion

        #region Measures

        public static void CongruentSegmentMeasure(Prover p, StmCongruentSegments c, StmShapeMeasureWithoutShapes m)
        {
            Reason r = because("Definition of congruent segments", "Congruent segments have equal measures.", c, m);
            // A segment congruent to itself would only restate m. Otherwise the measure moves to
            // whichever side m does not name: AB ≅ CD with AB measured 5 gives CD measured 5.
            if (same(c.first, c.second))
                return;
            if (same(m.shape, c.first))
                p.addStatment(StmShapeMeasure.make(r, c.second, m.measure));
            else if (same(m.shape, c.second))
                p.addStatment(StmShapeMeasure.make(r, c.first, m.measure));
        }

        public static void CongruentAngleMeasure(Prover p, StmCongruentAngles c, StmShapeMeasureWithoutShapes m)
        {
            Reason r = because("Definition of congruent angles", "Congruent angles have equal measures.", c, m);
            // Same transfer as for segments: the measure of one angle is given to the angle it is
            // congruent to.
            if (same(c.first, c.second))
                return;
            if (same(m.shape, c.first))
                p.addStatment(StmShapeMeasure.make(r, c.second, m.measure));
            else if (same(m.shape, c.second))
                p.addStatment(StmShapeMeasure.make(r, c.first, m.measure));
        }

        public static void CongruentByMeasure(Prover p, StmShapeMeasureNumber a, StmShapeMeasureNumber b)
        {
            // Only different shapes with equal numbers count, and only two segments or two angles;
            // a segment and an angle of equal measure give nothing. For example, AB = 7 and CD = 7
            // give AB ≅ CD.
            if (same(a.shape, b.shape) || a.getNumber() != b.getNumber())
                return;
            if (a.shape is LineSegment && b.shape is LineSegment)
                addCongruent(p, because("Definition of congruent segments", "Segments with equal measures are congruent.", a, b), (LineSegment)a.shape, (LineSegment)b.shape);
            else if (a.shape is Angle && b.shape is Angle)
                addCongruent(p, because("Definition of congruent angles", "Angles with equal measures are congruent.", a, b), (Angle)a.shape, (Angle)b.shape);
        }

        public static void Substitution(Prover p, StmShapeMeasureWithShapes s, StmShapeMeasureWithoutShapes m)
        {
            // Applies only when m's shape appears in s's expression and is not s's own shape.
            if (same(s.shape, m.shape) || !s.measure.shapes.Any(x => same(x, m.shape)))
                return;
            Reason r = because("Substitution", "Substitute the measure of each part.", s, m);
            // If substitution leaves the expression without shapes, the result becomes a plain
            // measure of s.shape; otherwise another expression is stated.
            Measure value = s.measure.substitute(m.shape, m.measure);
            if (value is MeasureWithShapes)
                p.addStatment(new StmShapeMeasureWithShapes(r, s.shape, (MeasureWithShapes)value));
            else
                p.addStatment(StmShapeMeasure.make(r, s.shape, value));
        }

        public static void SubstitutionInEquation(Prover p, StmEqualMeasureWithShape e, StmShapeMeasureWithoutShapes m)
        {
            var leftShapes = e.left as MeasureWithShapes;
            // The left side may have no shapes; the right side is always an expression with
            // shapes, so it is always searched.
            bool inLeft = leftShapes != null && leftShapes.shapes.Any(x => same(x, m.shape));
            if (!inLeft && !e.right.shapes.Any(x => same(x, m.shape)))
                return;
            Reason r = because("Substitution", "Substitute the measure of each part.", e, m);
            Measure left = inLeft ? leftShapes.substitute(m.shape, m.measure) : e.left;
            Measure right = e.right.substitute(m.shape, m.measure);
            // When the right side has lost all its shapes, the sides swap so that any side still
            // holding shapes ends up on the right. If neither side holds shapes, both casts below
            // hold.
            if (!(right is MeasureWithShapes))
            {
                Measure temp = left;
                left = right;
                right = temp;
            }
            if (right is MeasureWithShapes)
                p.addStatment(new StmEqualMeasureWithShape(r, left, (MeasureWithShapes)right));
            else
                p.addStatment(new StmEqualMeasureWithoutShape(r, (MeasureWithoutShapes)left, (MeasureWithoutShapes)right));
        }

        public static void EqualMeasures(Prover p, StmShapeMeasureWithoutShapes a, StmShapeMeasureWithoutShapes b)
        {
            // Applies only to two different values on the same shape, and not to two plain
            // numbers. A shape measured by two expressions becomes an equation between them.
            if (!same(a.shape, b.shape) || a.measure.value == b.measure.value || (a.measure is MeasureNumber && b.measure is MeasureNumber))
                return;
            p.addStatment(new StmEqualMeasureWithoutShape(because("Substitution", "Two measures of one shape are equal.", a, b), a.measure, b.measure));
        }

        #endregion

        #region Triangles and polygons

        public static void IsoscelesTriangle(Prover p, StmIsoscelesTriangle s)
        {
            // The apex's two sides are the legs. The angles at the other two vertices are the base
            // angles.
            var others = s.triangle.points.Where(x => !same(x, s.apex)).ToList();
            addCongruent(p, because("Definition of isosceles triangle", "The legs of an isosceles triangle are congruent.", s),
                p.getSegment(s.apex, others[0]), p.getSegment(s.apex, others[1]));
            addCongruent(p, because("Base Angles Theorem", "The base angles of an isosceles triangle are congruent.", s),
                s.triangle.getAngle(others[0]), s.triangle.getAngle(others[1]));
        }

        public static void Rectangle(Prover p, StmIsRectangle s)
        {
            Reason r = because("Definition of rectangle", "A rectangle has four right angles and is a parallelogram.", s);
            // Each angle is stated as right. The parallelogram statement then brings in the
            // parallel sides and opposite congruences.
            foreach (var a in s.polygon.angles)
                p.addStatment(new StmRightAngle(r, a));
            p.addStatment(new StmIsParallelogram(r, s.polygon));
        }

        public static void Square(Prover p, StmIsSquare s)
        {
            // Both statements are added, so the rectangle and rhombus rules fire in turn and give
            // all the square's parts.
            Reason r = because("Definition of square", "A square is a rectangle and a rhombus.", s);
            p.addStatment(new StmIsRectangle(r, s.polygon));
            p.addStatment(new StmIsRhombus(r, s.polygon));
        }

        public static void Rhombus(Prover p, StmIsRhombus s)
        {
            Reason r = because("Definition of rhombus", "A rhombus has four congruent sides and is a parallelogram.", s);
            // Only consecutive pairs are stated: sides 0-1, 1-2 and 2-3 for four sides. Congruence
            // between sides further apart follows through the transitive rule.
            for (int i = 0; i + 1 < s.polygon.segments.Count; i++)
                addCongruent(p, r, s.polygon.segments[i], s.polygon.segments[i + 1]);
            p.addStatment(new StmIsParallelogram(r, s.polygon));
        }

        public static void Parallelogram(Prover p, StmIsParallelogram s)
        {
            Polygon poly = s.polygon;
            Reason parallel = because("Definition of parallelogram", "The opposite sides of a parallelogram are parallel.", s);
            Reason congruentParts = because("Properties of parallelograms", "The opposite sides and the opposite angles of a parallelogram are congruent.", s);
            // With sides and angles listed in order around four vertices, i = 0 and 1 pick the
            // opposite pairs (0,2) and (1,3).
            for (int i = 0; i < 2; i++)
            {
                Line l1 = p.getLine(poly.segments[i]);
                Line l2 = p.getLine(poly.segments[i + 2]);
                // The parallel statement needs both sides on known lines; the congruences do not.
                if (l1 != null && l2 != null)
                    p.addStatment(new StmParallel(parallel, l1, l2));
                addCongruent(p, congruentParts, poly.segments[i], poly.segments[i + 2]);
                addCongruent(p, congruentParts, poly.angles[i], poly.angles[i + 2]);
            }
        }

        public static void Trapezoid(Prover p, StmIsTrapezoid s)
        {
            Line l1 = p.getLine(s.base1);
            Line l2 = p.getLine(s.base2);
            // Nothing is added unless both bases lie on known lines.
            if (l1 != null && l2 != null)
                p.addStatment(new StmParallel(because("Definition of trapezoid", "The bases of a trapezoid are parallel.", s), l1, l2));
        }

        public static void EquilateralPolygon(Prover p, StmEquilateralPolygon s)
        {
            Reason r = because("Definition of equilateral polygon", "All sides of an equilateral polygon are congruent.", s);
            // The n sides give n-1 chained statements; the transitive rule links the rest.
            for (int i = 0; i + 1 < s.polygon.segments.Count; i++)
                addCongruent(p, r, s.polygon.segments[i], s.polygon.segments[i + 1]);
        }

        public static void EquiangularPolygon(Prover p, StmEquiangularPolygon s)
        {
            Reason r = because("Definition of equiangular polygon", "All angles of an equiangular polygon are congruent.", s);
            // Chained like the sides: n-1 statements for n angles.
            for (int i = 0; i + 1 < s.polygon.angles.Count; i++)
                addCongruent(p, r, s.polygon.angles[i], s.polygon.angles[i + 1]);
        }

        public static void RegularPolygon(Prover p, StmRegularPolygon s)
        {
            Reason r = because("Definition of regular polygon", "A regular polygon is equilateral and equiangular.", s);
            // Both statements are added, so the equilateral and equiangular rules expand them.
            p.addStatment(new StmEquilateralPolygon(r, s.polygon));
            p.addStatment(new StmEquiangularPolygon(r, s.polygon));
        }

        #endregion

        #region Circles

        public static void InscribedAngle(Prover p, StmInscribedAngle s)
        {
            // {0} is the intercepted arc, so the angle's measure is half the arc's measure.
            p.addStatment(new StmAngleMeasureWithShapes(because("Inscribed Angle Theorem", "The measure of an inscribed angle is half the measure of its intercepted arc.", s), s.angle, new MeasureWithShapes("{0}/2", s.arc)));
        }

        public static void SecantAngle(Prover p, StmSecantAngle s)
        {
            // Inside the circle the arcs add. Outside, {1} is the far arc and {0} the near one, so
            // with far 100 and near 40 the angle is (100-40)/2 = 30.
            if (s is StmInsideSecant)
                p.addStatment(new StmAngleMeasureWithShapes(because("Secant Angle", "The measure of an angle formed by two secants meeting inside a circle is half the sum of the measures of the intercepted arcs.", s), s.angle, new MeasureWithShapes("({0}+{1})/2", s.near, s.far)));
            else
                p.addStatment(new StmAngleMeasureWithShapes(because("Secant Angle", "The measure of an angle formed by two secants meeting outside a circle is half the difference of the measures of the intercepted arcs.", s), s.angle, new MeasureWithShapes("({1}-{0})/2", s.near, s.far)));
        }

        public static void Tangent(Prover p, StmLineTangentCircle s)
        {
            // The radius line runs from the centre to the point of tangency. If the drawing has no
            // such line, nothing is added.
            Line radius = p.getLine(s.circle.center, s.point);
            if (radius != null)
                p.addStatment(new StmPerpendicular(because("Tangent Theorem", "A tangent to a circle is perpendicular to the radius drawn to the point of tangency.", s), radius, s.line, s.point));
        }

        public static void CongruentCircles(Prover p, StmCongruentCircles s)
        {
            Reason r = because("Definition of congruent circles", "Congruent circles have congruent radii.", s);
            // Every radius of one circle is paired with every radius of the other. A segment that
            // is a radius of both is paired with itself, and addCongruent drops that pair.
            foreach (var r1 in s.first.radiuses)
                foreach (var r2 in s.second.radiuses)
                    addCongruent(p, r, r1, r2);
        }

        #endregion
    }
}
