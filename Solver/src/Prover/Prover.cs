/*
 * Runs a forward-chaining geometry prover. Drawn shapes become tables of points, lines, circles
 * and enumerated polygons, and a large batch of implicit facts is queued. Given and goal
 * descriptors are parsed from text into statements. prove() repeatedly takes the queued statement
 * with the shortest supporting chain, checks it for numeric contradictions and against the goals,
 * and passes it with already tested statements to every public static Reason rule that accepts its
 * type. Rules receive this object as their first argument and add facts through addStatment, so
 * the queue grows while it drains. The constructor must run before prove(); the remaining members
 * resolve names to points, lines, angles, arcs, circles and polygons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver;
using Solver.Solver2.Explanations;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

namespace Prover
{
    public class Prover
    {
        public Solver.Input.ProblemInfo pInfo;
        /// <summary>
        /// Every drawn line or segment, in shape order. getLine, collinear and the intersection
        /// helpers scan this list linearly, and points.First()/Last() of a Line are used as its two
        /// extreme points.
        /// </summary>
        public List<Line> lines = new List<Line>();
        /// <summary>
        /// Points keyed by label. The first shape that lists a label fixes its coordinates, and
        /// getPoint throws KeyNotFoundException for any label not registered here.
        /// </summary>
        public Dictionary<string, Point> points = new Dictionary<string, Point>();
        /// <summary>
        /// Circles keyed by the label of their center point, since SetupFromShapes looks the center
        /// up with getPoint(shape.label).
        /// </summary>
        public Dictionary<string, Circle> circles = new Dictionary<string, Circle>();
        /// <summary>
        /// Angles collected only from line intersections in AddImplicitGivens; the angle-sum pass
        /// later pairs them by shared vertex.
        /// </summary>
        public SortedSet<Angle> angles = new SortedSet<Angle>();
        /// <summary>
        /// Value equality on coordinates and label, used with LINQ Intersect so that shared points
        /// of two point sets are matched by value.
        /// </summary>
        private class PointEquality : IEqualityComparer<Point>
        {
            public bool Equals(Point a, Point b)
            {
                return a.x == b.x && a.y == b.y && a.label == b.label;
            }

            public int GetHashCode(Point p)
            {
                // Hashes the same three fields through an anonymous type, so points that are Equal
                // above also hash alike, as Intersect requires.
                return new { p.x, p.y, p.label }.GetHashCode();
            }
        }

        /// <summary>
        /// Orders the work queue by the number of statements supporting each one, so prove() always
        /// takes the statement with the shortest derivation next; ties fall back to
        /// Statement.CompareTo.
        /// </summary>
        private class StatmentCompare : IComparer<Statement>
        {
            public int Compare(Statement a, Statement b)
            {
                if (a == null || b == null)
                    return 0;
                if (a.allStatments.Count == b.allStatments.Count)
                    return a.CompareTo(b);
                // Smaller support counts sort first: counts 2 and 5 give -3, so the two-step
                // statement comes out of the queue before the five-step one.
                return a.allStatments.Count - b.allStatments.Count;
            }
        }
        /// <summary>
        /// Treats statements as equal when their compareString texts match, whatever their reasons,
        /// so the same fact reached by two derivations counts as one.
        /// </summary>
        private class StatmentEquality : IEqualityComparer<Statement>
        {
            public bool Equals(Statement a, Statement b)
            {
                return a.compareString() == b.compareString();
            }

            public int GetHashCode(Statement a)
            {
                return a.compareString().GetHashCode();
            }
        }

        /// <summary>
        /// Queue of derived but not yet processed statements. Because SortedSet uses
        /// StatmentCompare, a new element that compares 0 to one already present is silently not
        /// added.
        /// </summary>
        public SortedSet<Statement> unTested = new SortedSet<Statement>(new StatmentCompare());
        /// <summary>
        /// Processed statements, filed under every type from the statement's runtime type up to but
        /// excluding object, so getTested&lt;Statement&gt;() returns all of them.
        /// </summary>
        public Dictionary<Type, SortedSet<Statement>> tested = new Dictionary<Type, SortedSet<Statement>>();
        /// <summary>
        /// Statements still to be reached; prove() removes each one when it is matched and stops
        /// once the set is empty.
        /// </summary>
        public SortedSet<Statement> goals = new SortedSet<Statement>();
        /// <summary>
        /// Parsed givens, kept separately as well as being queued through addStatment.
        /// </summary>
        public SortedSet<Statement> givens = new SortedSet<Statement>();
        /// <summary>
        /// Polygons found by findPolys, bucketed by vertex count; polygons[3] holds triangles.
        /// </summary>
        public Dictionary<int, SortedSet<Polygon>> polygons = new Dictionary<int, SortedSet<Polygon>>();
        public Dictionary<string, string> proportionalCache = new Dictionary<string, string>();

        /// <summary>
        /// Stopwatches by phase or rule name. Each phase adds its own key with Dictionary.Add, so
        /// the constructor and prove() are each meant to run once per instance; a second run throws
        /// on the duplicate key.
        /// </summary>
        private readonly Dictionary<string, Stopwatch> profile = new Dictionary<string, Stopwatch>();

        /// <summary>
        /// Maps a statement type to the Reason methods that take a parameter of that type, so
        /// prove() only invokes rules that can use the statement it just took.
        /// </summary>
        private readonly Dictionary<Type, List<MethodInfo>> typeToMethod = new Dictionary<Type, List<MethodInfo>>();
        /// <summary>
        /// For each Reason method, how many of its parameters have each statement type; filled by
        /// ReasonSetup.
        /// </summary>
        private readonly Dictionary<MethodInfo, Dictionary<Type, int>> parmCount = new Dictionary<MethodInfo, Dictionary<Type, int>>();

        /// <summary>
        /// Setup order matters: rules are indexed first, shapes and implicit facts next, and givens
        /// last, because parsing a given resolves labels through the point, line, circle and
        /// polygon tables.
        /// </summary>
        public Prover(GeomData gd, Solver.Input.ProblemInfo pInfo)
        {
            Stopwatch sw = new Stopwatch();
            profile.Add("Prover()", sw);
            sw.Start();
            this.pInfo = pInfo;

            ReasonSetup();
            SetupFromShapes(gd.shapes);
            // Givens are queued like any derived fact, so prove() feeds them to rules in the same
            // way.
            foreach (Statement s in getStatmentsFromGiven(gd.givenitems))
            {
                givens.Add(s);
                addStatment(s);
            }
            // Goals are parsed exactly like givens but only placed in goals, never queued, so they
            // must be derived to count as found.
            List<Statement> foundNewGoal = getStatmentsFromProve(gd.proveitems);

            goals.UnionWith(foundNewGoal);
            sw.Stop();
        }

        /// <summary>
        /// Builds typeToMethod and parmCount by reflection over Reason, then lets subclasses
        /// inherit the rules registered for their base types.
        /// </summary>
        public void ReasonSetup()
        {
            Stopwatch sw = new Stopwatch();
            profile.Add("ReasonSetup()", sw);
            sw.Start();
            // Only public static methods qualify. Their first parameter is skipped because prove()
            // always passes the Prover itself in that position.
            foreach (MethodInfo method in typeof(Reason).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                var param = method.GetParameters();
                var tempCount = new Dictionary<Type, int>();
                parmCount.Add(method, tempCount);
                foreach (var p in param.Skip(1))
                {
                    List<MethodInfo> all;
                    if (!typeToMethod.ContainsKey(p.ParameterType))
                    {
                        all = new List<MethodInfo>();
                        typeToMethod.Add(p.ParameterType, all);
                    }
                    else
                    {
                        all = typeToMethod[p.ParameterType];
                    }
                    // A rule with two parameters of the same type is listed once for that type;
                    // the repetition is kept in parmCount instead.
                    if (!all.Contains(method))
                        all.Add(method);

                    // Counts per type: a rule taking (Prover, X, X, Y) gives {X: 2, Y: 1}.
                    if (tempCount.ContainsKey(p.ParameterType))
                    {
                        tempCount[p.ParameterType]++;
                    }
                    else
                    {
                        tempCount[p.ParameterType] = 1;
                    }
                }
            }
            // Second pass: for each Statement subclass that has rules, its rules are appended to
            // every subclass of it, so a statement of a derived type also triggers rules written
            // for its base.
            foreach (Type type in typeof(Statement).Assembly.GetTypes().Where((Type type) => { return type.IsSubclassOf(typeof(Statement)); }))
            {
                if (typeToMethod.ContainsKey(type))
                {
                    foreach (var i in typeof(Statement).Assembly.GetTypes().Where((Type t) => { return t.IsSubclassOf(type) && !t.Equals(type); }))
                    {
                        if (typeToMethod.ContainsKey(i))
                        {
                            typeToMethod[i].AddRange(typeToMethod[type]);
                        }
                        else
                        {
                            typeToMethod.Add(i, new List<MethodInfo>(typeToMethod[type]));
                        }
                    }
                }
            }
            sw.Stop();
        }
        /// <summary>
        /// Registers every labeled point, builds a Line per segment or line and a Circle per
        /// circle, then derives all implicit facts. Shapes of any other type contribute only their
        /// points.
        /// </summary>
        public void SetupFromShapes(Collection<Solver.Shape> shapes)
        {
            foreach (var shape in shapes)
            {
                // Points shared between shapes are stored once under their label; later shapes
                // reuse the first entry.
                foreach (var p in shape.points)
                {
                    if (!points.ContainsKey(p.label))
                    {
                        points.Add(p.label, new Point(p.label, p.x, p.y));
                    }
                }
                // The Line constructor's second argument is true for "segment" and false for
                // "line".
                switch (shape.type)
                {
                    case "segment":
                        lines.Add(new Line(shape.points, true));
                        break;
                    case "line":
                        lines.Add(new Line(shape.points, false));
                        break;
                    case "circle":
                        // Points from index 1 onward form the circumference set, and the center is
                        // looked up by the shape's own label. Both must already be registered
                        // points, otherwise getPoint throws.
                        var set = new SortedSet<Point>(new PointCompare());
                        for (int j = 1; j < shape.points.Count(); j++)
                        {
                            set.Add(getPoint(shape.points[j].label));
                        }
                        // Keyed by shape label; two circles with the same label make
                        // Dictionary.Add throw.
                        circles.Add(shape.label, new Circle(getPoint(shape.label), set));
                        break;
                }
            }
            // Runs only after every shape is in place, because intersections, polygons and circle
            // facts need all points and lines.
            AddImplicitGivens();

        }
        /// <summary>
        /// Seeds the queue with facts that follow from the figure alone: intersections, reflexive
        /// congruences, polygon perimeters and area splits, circle and arc measures, segment and
        /// angle sums, and interior angle sums. Every solved form cites its sum statement as its
        /// reason.
        /// </summary>
        public void AddImplicitGivens()
        {
            Stopwatch sw = new Stopwatch();
            profile.Add("AddImplicitGivens()", sw);
            sw.Start();
            // Every ordered pair of lines, including a line with itself. intersect returns a point
            // only when the two lines share exactly one drawn point, so identical lines and lines
            // without a common drawn point are skipped.
            foreach (var i in lines)
            {
                foreach (var j in lines)
                {
                    Point p = intersect(i, j);
                    if (p != null)
                    {
                        addStatment(new StmIntersects(new Reason(), i, j, p));

                        Angle angle;
                        // The four angles pair an extreme point of each line with the
                        // intersection. For lines A-P-B and C-P-D these are APC, APD, BPC and BPD;
                        // getAngle returns null when an extreme point is P itself, so a corner
                        // meeting gives fewer angles.
                        angle = getAngle(i.points.First(), p, j.points.First());
                        if (angle != null)
                        {
                            addStatment(new StmReflexiveCongruentAngles(new Reason(null, "Reflexive Property", "Every angle is congruent with itself"),
                                                                              angle, angle));
                            // Recorded for the angle-sum pass further down.
                            angles.Add(angle);
                        }
                        angle = getAngle(i.points.First(), p, j.points.Last());
                        if (angle != null)
                        {
                            addStatment(new StmReflexiveCongruentAngles(new Reason(null, "Reflexive Property", "Every angle is congruent with itself"),
                                                                              angle, angle));
                            angles.Add(angle);
                        }
                        angle = getAngle(i.points.Last(), p, j.points.First());
                        if (angle != null)
                        {
                            addStatment(new StmReflexiveCongruentAngles(new Reason(null, "Reflexive Property", "Every angle is congruent with itself"),
                                                                              angle, angle));
                            angles.Add(angle);
                        }
                        angle = getAngle(i.points.Last(), p, j.points.Last());
                        if (angle != null)
                        {
                            addStatment(new StmReflexiveCongruentAngles(new Reason(null, "Reflexive Property", "Every angle is congruent with itself"),
                                                                              angle, angle));
                            angles.Add(angle);
                        }


                    }
                }
            }

            // Each ordered pair of distinct points on a line gives a segment congruent to itself.
            // The reversed pair is built as well and is then deduplicated by addStatment.
            foreach (var li in lines)
            {
                foreach (Point p1 in li.points)
                {
                    foreach (Point p2 in li.points)
                    {
                        if (p1.CompareTo(p2) != 0)
                        {
                            LineSegment seg = getSegment(p1, p2);
                            addStatment(new StmReflexiveCongruentSegments(new Reason(null, "Reflexive Property", "Every line segment is congruent with itself"), seg, seg));
                        }
                    }
                }
            }


            // Depth-first polygon search from every point as the first vertex; findPolys stores
            // what it finds in polygons.
            foreach (Point start in new SortedSet<Point>(points.Values))
            {
                var polyPoints = new List<Point>();
                var polySegs = new List<LineSegment>();

                polyPoints.Add(start);
                findPolys(polyPoints, polySegs);
            }
            // Only polygons reporting isCanonical are used here and below, so each shape gets one
            // set of facts rather than one per stored vertex ordering.
            foreach (Polygon p in allPolygons().Where(x => x.isCanonical()))
            {
                Perimeter per = new Perimeter(p);
                addStatment(per.makeStmPerimeterMeasure());
            }
            // Passed as the starting depth of decomposePolygon and not changed in this method.
            int unique = 0;
            foreach (Polygon poly in allPolygons().Where(x => x.isCanonical()))
            {
                // Each decomposition with more than one piece says the whole area equals the sum
                // of the pieces. Then each piece is solved out: for ABCD split into ABC and ACD,
                // area(ACD) = area(ABCD) - area(ABC).
                foreach(var set in decomposePolygon(poly,unique))
                {
                    if (set.Count() > 1)
                    {
                        Area a = poly.getArea();
                        var stm = new StmAreaMeasureWithShapes(new Reason(null, "Sum of Areas", "Sum of Areas"), a, MeasureWithShapes.makeSum(set.Select(x => x.getArea())));
                        addStatment(stm);
                        List<Statement> reason = new List<Statement>();
                        reason.Add(stm);
                        foreach (var p in set)
                        {
                            Area inner = p.getArea();
                            List<Area> areas = new List<Area>();
                            areas.Add(poly.getArea());
                            // {0} stands for the whole area and {1}, {2}, … for the other pieces
                            // in turn, so three pieces give "{0}-{1}-{2}" with areas [whole,
                            // other1, other2].
                            string format = "{0}";
                            int unint = 0;
                            foreach (var pin in set.Where(x => x.CompareTo(p) != 0))
                            {
                                unint++;
                                format += "-{" + unint + "}";
                                areas.Add(pin.getArea());
                            }
                            // The solved form cites the sum statement as its only supporting
                            // statement.
                            addStatment(new StmAreaMeasureWithShapes(new Reason(reason, new Explanation("Solve for {0}", inner), new Explanation("Solve for {0}", inner)), inner, (MeasureWithShapes)Measure.make(format, areas)));

                        }
                    }
                }
            }
            // A circle point joined to the center by a drawn line is taken as the end of a radius.
            // Each radius yields the circle's area in terms of that radius and, through the second
            // template, the radius in terms of the area.
            foreach (var cir in circles.Values)
            {
                foreach(Point p1 in cir.points)
                {
                LineSegment ls = getSegment(p1, cir.center);
                    if (getLine(ls) != null)
                    {
                        cir.radiuses.Add(ls);
                        Area area = new Area(cir);
                        var stm = new StmAreaMeasureWithShapes(new Reason(null, "Area of a Circle", "Area of a Circle"), area, new MeasureWithShapes("`*{0}^2^", ls));
                        addStatment(stm);
                        addStatment(new StmSegmentMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", ls), expl:new Explanation("Solve for {0}",ls), stms: stm), ls, new MeasureWithShapes("~;2;({0}/`)~", area)));
                    }
                // Each unordered pair of circle points is visited once (p2 before p1). A pair
                // joined by a drawn line is a chord, and a chord whose line passes through the
                // center is also a diameter.
                foreach (Point p2 in cir.points.Where(x => x.CompareTo(p1) < 0))
                {
                    
                        if (getLine(p1, p2) != null)
                            {
                                LineSegment lsNew = getSegment(p1, p2);
                                // Diameters yield the circumference in terms of the diameter and
                                // the inverse expression.
                                if (isOnDiameter(cir, lsNew))
                                {
                                    cir.diameters.Add(lsNew);
                                    Perimeter per = new Perimeter(cir);
                                    var stm2 = new StmPerimeterMeasureWithShapes(new Reason(null, "Circumference of a Circle", "Circumference of a Circle"), per, new MeasureWithShapes("`*{0}", lsNew));
                                    addStatment(stm2);
                                    addStatment(new StmSegmentMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", lsNew), expl: new Explanation("Solve for {0}", lsNew), stms: stm2), lsNew, new MeasureWithShapes("{0}/`", per)));
                                }
                                cir.chords.Add(lsNew);

                            }
                        }
                    
                }
            }
            // Runs after all radiuses, diameters and chords of every circle have been collected
            // above.
            foreach (var cir in circles.Values)
            {
                foreach (var dia1 in cir.diameters)
                {
                    foreach (var dia2 in cir.diameters.Where(x => x.CompareTo(dia1) < 0))
                    {
                        // Each unordered pair of diameters is congruent; the CompareTo filter
                        // stops a diameter being paired with itself or with a pair twice.
                        addStatment(new StmNonReflexiveCongruentSegments(new Reason(null, "The diameters of a circle are congruent", "The diameters of a circle are congruent"), dia1, dia2));
                    }
                    // Every radius is paired with every diameter of the same circle, giving radius
                    // = d/2 and d = 2·radius.
                    foreach (var rad in cir.radiuses)
                    {
                        addStatment(new StmSegmentMeasureWithShapes(new Reason(null, "The measure of the radius of a circle is half the diameter", "The measure of the radius of a circle is half the diameter."), rad, new MeasureWithShapes("{0}/2", dia1)));
                        addStatment(new StmSegmentMeasureWithShapes(new Reason(null, "The measure of the diameter of a circle is twice the radius", "The measure of the diameter of a circle is twice the radius."), dia1, new MeasureWithShapes("2*{0}", rad)));
                    }
                    // Any circle point off the diameter's ends fixes which half the arc means, and
                    // that arc through it is measured as 180.
                    foreach (var p1 in cir.points.Where(x => !dia1.endsWith(x)))
                    {
                        addStatment(new StmArcMeasureNumber(new Reason(null, new Explanation("The measure of a semicircle is {0}", 180), new Explanation("The measure of a semicircle is {0}", 180)),
                                                            new Arc(cir, dia1.start, dia1.end, p1), new MeasureNumber(180)));
                    }
                }
                // Each unordered pair of chords is visited once. Where their lines share a drawn
                // point, the case depends on where that point lies: on the circle, strictly inside
                // it, or outside it.
                foreach (var chord1 in cir.chords)
                {
                    foreach (var chord2 in cir.chords.Where(x => x.CompareTo(chord1) > 0))
                    {
                        Line l1 = getLine(chord1);
                        Line l2 = getLine(chord2);
                        if (l1 != null && l2 != null)
                        {
                            // Intersection is by shared drawn points only; chords whose lines
                            // cross at no labeled point produce nothing.
                            Point inter = intersect(l1, l2);
                            if (inter != null)
                            {
                                // A shared endpoint on the circle makes the angle between the two
                                // chords an inscribed angle, paired with the arc opposite the
                                // vertex.
                                if (cir.points.Contains(inter))
                                {
                                    Angle a = getAngle(chord1.otherEnd(inter), inter, chord2.otherEnd(inter));
                                    Arc arc = cir.oppositeArc(chord1.otherEnd(inter), chord2.otherEnd(inter), inter);
                                    addStatment(new StmInscribedAngle(new Reason(null, "Definition of Inscribed Angle", "An angle is inscribed if and only if its vertex lies on the circle and its sides contain chords of the circle."), cir, a, arc));
                                }
                                else if (cir.strictlyInside(inter))
                                {
                                    // Intersecting chords: the two pieces of each chord, from its
                                    // ends to the crossing point, give the equal-products
                                    // statement mp·op = pq·qr.
                                    LineSegment mp = new LineSegment(chord1.start, inter);
                                    LineSegment op = new LineSegment(chord1.end, inter);
                                    LineSegment pq = new LineSegment(chord2.start, inter);
                                    LineSegment qr = new LineSegment(chord2.end, inter);
                                    addStatment(new StmEqualMeasureWithShape(new Reason(null, "Segment Measures", "If two chords of a circle intersect, then the product of the measures of the segments of one chord equals the product of the measures of the segments of the other chord."), new MeasureWithShapes("{0}*{1}", mp, op), new MeasureWithShapes("{0}*{1}", pq, qr)));
                                    // Each of the four angles at the crossing point is paired with
                                    // the arc it faces and the arc faced by its vertical angle; an
                                    // angle is skipped when either arc cannot be formed.
                                    Angle insideSecant;
                                    Arc oppArc1;
                                    Arc oppArc2;
                                    insideSecant = getAngle(chord1.start,inter, chord2.start);
                                    oppArc1 = cir.oppositeArc(chord1.start, chord2.start, chord1.end);
                                    oppArc2 = cir.oppositeArc(chord1.end, chord2.end, chord1.start);
                                    if (oppArc1 != null && oppArc2 != null)
                                    {
                                        addStatment(new StmInsideSecant(new Reason(null, "Secant Angle", "Secant Angle"), cir, insideSecant, oppArc1, oppArc2));
                                    }

                                    insideSecant = getAngle(chord1.start, inter, chord2.end);
                                    oppArc1 = cir.oppositeArc(chord1.start, chord2.end, chord1.end);
                                    oppArc2 = cir.oppositeArc(chord1.end, chord2.start, chord1.start);
                                    if (oppArc1 != null && oppArc2 != null)
                                    {
                                        addStatment(new StmInsideSecant(new Reason(null, "Secant Angle", "Secant Angle"), cir, insideSecant, oppArc1, oppArc2));
                                    }

                                    insideSecant = getAngle(chord1.end, inter, chord2.end);
                                    oppArc1 = cir.oppositeArc(chord1.end, chord2.end, chord1.start);
                                    oppArc2 = cir.oppositeArc(chord1.start, chord2.start, chord1.end);
                                    if (oppArc1 != null && oppArc2 != null)
                                    {
                                        addStatment(new StmInsideSecant(new Reason(null, "Secant Angle", "Secant Angle"), cir, insideSecant, oppArc1, oppArc2));
                                    }

                                    insideSecant = getAngle(chord1.end, inter, chord2.start);
                                    oppArc1 = cir.oppositeArc(chord1.end, chord2.start, chord1.start);
                                    oppArc2 = cir.oppositeArc(chord1.start, chord2.end, chord1.end);
                                    if (oppArc1 != null && oppArc2 != null)
                                    {
                                        addStatment(new StmInsideSecant(new Reason(null, "Secant Angle", "Secant Angle"), cir, insideSecant, oppArc1, oppArc2));
                                    }
                                }
                                else
                                {
                                    // Crossing point outside the circle: each chord's line must
                                    // meet the circle at exactly two drawn points for the secant
                                    // facts.
                                    var in1 = intersect(l1, cir);
                                    var in2 = intersect(l2, cir);
                                    if (in1.Count() == 2 && in2.Count() == 2)
                                    {
                                        var a1 = in1.ElementAt(0);
                                        var a2 = in1.ElementAt(1);
                                        // Orders each pair so a1 and b1 are the nearer points to
                                        // the crossing point, which the product statement and the
                                        // arc lookups rely on.
                                        if ((inter.distanceSqr(a1) > inter.distanceSqr(a2)))
                                        {
                                            Swap(ref a1, ref a2);
                                        }
                                        var b1 = in2.ElementAt(0);
                                        var b2 = in2.ElementAt(1);
                                        if ((inter.distanceSqr(b1) > inter.distanceSqr(b2)))
                                        {
                                            Swap(ref b1, ref b2);
                                        }
                                        // Power of a point: for distances 2 and 8 along one secant
                                        // and 4 and 4 along the other, both products are 16.
                                        addStatment(new StmEqualMeasureWithShape(new Reason(null, "External Secant Segments", "If two secant segments are drawn to a circle from an exterior point, then the product of the measures of one secant segment and its external secant segment equals the product of the measures of the other secant segment and its external secant segment."), new MeasureWithShapes("{0}*{1}", new LineSegment(inter, a1), new LineSegment(inter, a2)), new MeasureWithShapes("{0}*{1}", new LineSegment(inter, b1), new LineSegment(inter, b2))));
                                        // The far and near intercepted arcs of the angle
                                        // a1-inter-b1; the statement is added only when both arcs
                                        // and the angle exist.
                                        Arc arc1 = cir.oppositeArc(a1, b1, a2);
                                        Arc arc2 = cir.oppositeArc(a2, b2, a1);
                                        Angle angle = getAngle(a1, inter, b1);
                                        if (arc1 != null && arc2 != null && angle != null)
                                        {
                                            addStatment(new StmOutsideSecant(new Reason(null, "Secant Angle", "Secant Angle"), cir, angle, arc1, arc2));
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // On each line, any three points in PointCompare order p1 < p2 < p3 give p1p3 = p1p2 +
            // p2p3, plus the two solved forms. For A, B, C that is AC = AB + BC, BC = AC - AB and
            // AB = AC - BC.
            var comp = new PointCompare();
            foreach (var line in lines)
            {
                foreach (var p1 in line.points)
                {
                    foreach (var p2 in line.points.Where(x => comp.Compare(p1, x) < 0))
                    {
                        var ls = getSegment(p1, p2);
                        foreach (var p3 in line.points.Where(x => comp.Compare(p2, x) < 0))
                        {
                            var l12 = getSegment(p1, p3);
                            var l23 = getSegment(p2, p3);
                            // l12 is the outer segment from p1 to p3, ls the segment p1p2 and l23
                            // the segment p2p3.
                            var sum = new StmSegmentMeasureWithShapes(new Reason(null, "Sum of segments", "Sum of segments"), l12, new MeasureWithShapes("{0}+{1}", ls, l23));
                            addStatment(sum);
                            addStatment(new StmSegmentMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", l23), expl: new Explanation("Solve for {0}", l23), stms: sum), l23, new MeasureWithShapes("{0}-{1}", l12, ls)));
                            addStatment(new StmSegmentMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", ls), expl: new Explanation("Solve for {0}", ls), stms: sum), ls, new MeasureWithShapes("{0}-{1}", l12, l23)));
                        }
                    }
                }
            }
                    // Pairs angles that share a vertex and one side point, each pair once. The
                    // angle spanned by their two other side points equals their sum when the
                    // shared point lies strictly inside it: ABD + DBC = ABC with D inside ABC.
                    foreach (var ang1 in angles)
                    {
                        foreach (var ang2 in angles.Where(x => x.vertex.CompareTo(ang1.vertex) == 0 &&
                                                               ang1.CompareTo(x) < 0 &&
                                                               (x.endsWith(ang1.start) || x.endsWith(ang1.end)) ))
                        {
                            Point commonPoint = ang1.getCommon(ang2);
                            Point a1End = ang1.otherEnd(commonPoint);
                            Point a2End = ang2.otherEnd(commonPoint);
                            Angle big = getAngle(a1End, ang1.vertex, a2End);
                            // Without the strictlyInside check, overlapping angles such as ABD
                            // inside ABC would be wrongly added together.
                            if (big != null && big.strictlyInside(commonPoint))
                            {
                                var st = new StmAngleMeasureWithShapes(new Reason(null, "Sum of angles", "Sum of angles"), big, new MeasureWithShapes("{0}+{1}", ang1, ang2));
                                addStatment(st);
                                addStatment(new StmAngleMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", ang1), expl: new Explanation("Solve for {0}", ang1), stms: st), ang1, new MeasureWithShapes("{0}-{1}", big, ang2)));
                                addStatment(new StmAngleMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", ang2), expl: new Explanation("Solve for {0}", ang2), stms: st), ang2, new MeasureWithShapes("{0}-{1}", big, ang1)));
                            }
                        }
                    }
            // Each triple of circle points in CompareTo order gives arc facts: the two arcs
            // between p1 and p2 sum to 360, the central angle matches one of them, and three
            // arc-addition identities hold.
            foreach (var c in circles.Values)
            {
                foreach (var p1 in c.points)
                {
                    foreach (var p2 in c.points.Where(x => p1.CompareTo(x) < 0))
                    {
                        foreach (var p3 in c.points.Where(x => p2.CompareTo(x) < 0))
                        {
                            // semi1 runs from p1 to p2 by way of p3; semi2 is the arc oppositeArc
                            // returns for the same triple.
                            Arc semi1 = new Arc(c, p1, p2, p3);
                            Arc semi2 = c.oppositeArc(p1, p2, p3);
                            if (semi1 != null && semi2 != null)
                            {
                                var st = new StmEqualMeasureWithShape(new Reason(null, new Explanation("A circle is {0} degrees", 360), new Explanation("A circle is {0} degrees", 360)), (MeasureWithoutShapes)new MeasureNumber(360), new MeasureWithShapes("{0}+{1}", semi1, semi2));
                                addStatment(st);
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", semi1), expl: new Explanation("Solve for {0}", semi1), stms: st), semi1, new MeasureWithShapes("360-{0}", semi2)));
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", semi2), expl: new Explanation("Solve for {0}", semi2), stms: st), semi2, new MeasureWithShapes("360-{0}", semi1)));
                            }
                            Angle angle = getAngle(p1, c.center, p2);
                            if (angle != null)
                            {
                                // The central angle p1-center-p2 takes the measure of whichever of
                                // the two arcs has p3 inside the angle.
                                if (angle.inside(p3))
                                {
                                    addStatment(new StmAngleMeasureWithShapes(new Reason(null, "Definition of Arc Measure", "The degree measure of a minor arc is the degree measure of its central angle."), angle, new MeasureWithShapes(semi1)));
                                    addStatment(new StmArcMeasureWithShapes(new Reason(null, "Definition of Arc Measure", "The degree measure of a minor arc is the degree measure of its central angle."), semi1, new MeasureWithShapes(angle)));
                                }
                                else
                                {
                                    addStatment(new StmAngleMeasureWithShapes(new Reason(null, "Definition of Arc Measure", "The degree measure of a minor arc is the degree measure of its central angle."), angle, new MeasureWithShapes(semi2)));
                                    addStatment(new StmArcMeasureWithShapes(new Reason(null, "Definition of Arc Measure", "The degree measure of a minor arc is the degree measure of its central angle."), semi2, new MeasureWithShapes(angle)));
                                }
                            }
                            // The same split built with each other point as the middle: cw1 is p2
                            // to p3 via p1, cw2 is p1 to p3 via p2, and cc1, cc2 are their
                            // opposite arcs.
                            Arc cw1 = new Arc(c, p2, p3, p1);
                            Arc cc1 = c.oppositeArc(p2, p3, p1);
                            Arc cw2 = new Arc(c, p1, p3, p2);
                            Arc cc2 = c.oppositeArc(p1, p3, p2);
                            // The three sums below are cw2 = semi2 + cc1, semi1 = cc1 + cc2 and
                            // cw1 = cc2 + semi2. Each is added with its two solved forms and only
                            // when every arc it uses is non-null.
                            if (semi2 != null && cc1 != null && cw2 != null)
                            {
                                var st = new StmArcMeasureWithShapes(new Reason(null, "Sum of arcs", "Sum of arcs"), cw2, new MeasureWithShapes("{0}+{1}", semi2, cc1));
                                addStatment(st);
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", semi2), expl: new Explanation("Solve for {0}", semi2), stms: st), semi2, new MeasureWithShapes("{0}-{1}", cw2, cc1)));
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", cc1), expl: new Explanation("Solve for {0}", cc1), stms: st), cc1, new MeasureWithShapes("{0}-{1}", cw2, semi2)));

                            }
                            if (cc1 != null && cc2 != null && semi1 != null)
                            {
                                var st = new StmArcMeasureWithShapes(new Reason(null, "Sum of arcs", "Sum of arcs"), semi1, new MeasureWithShapes("{0}+{1}", cc1, cc2));
                                addStatment(st);
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", cc1), expl: new Explanation("Solve for {0}", cc1), stms: st), cc1, new MeasureWithShapes("{0}-{1}", semi1, cc2)));
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", cc2), expl: new Explanation("Solve for {0}", cc2), stms: st), cc2, new MeasureWithShapes("{0}-{1}", semi1, cc1)));
                            }
                            if (cc2 != null && semi2 != null && cw1 != null)
                            {
                                var st = new StmArcMeasureWithShapes(new Reason(null, "Sum of arcs", "Sum of arcs"), cw1, new MeasureWithShapes("{0}+{1}", cc2, semi2));
                                addStatment(st);
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", cc2), expl: new Explanation("Solve for {0}", cc2), stms: st), cc2, new MeasureWithShapes("{0}-{1}", cw1, semi2)));
                                addStatment(new StmArcMeasureWithShapes(new Reason(reason: new Explanation("Solve for {0}", semi2), expl: new Explanation("Solve for {0}", semi2), stms: st), semi2, new MeasureWithShapes("{0}-{1}", cw1, cc2)));

                            }
                        }
                    }
                }
            }
            // An n-gon's interior angles sum to (n-2)·180: 180 for a triangle, 360 for a
            // quadrilateral, 540 for a pentagon.
            foreach (var pair in polygons)
            {
                int innerAngle = (pair.Key - 2) * 180;
                foreach (var poly in pair.Value.Where(x => x.isCanonical()))
                {
                    var st = new StmEqualMeasureWithShape(new Reason(null, "Interior Angles of a " + poly.name(), new Explanation("The interior angles of {0} sum to {1}.", poly, innerAngle)),
                                                          (MeasureWithoutShapes)new MeasureNumber(innerAngle), MeasureWithShapes.makeSum(poly.angles));

                    addStatment(st);
                    // Each interior angle is then solved out. For a quadrilateral the template
                    // becomes "360-{0}-{1}-{2}", filled with the three other angles in order.
                    foreach (var a in poly.angles)
                    {
                        var angs = new List<Angle>();
                        var base1 = innerAngle.ToString();
                        int i = 0;
                        foreach (var targ in poly.angles.Where(x => x.CompareTo(a) != 0))
                        {
                            base1 += "-{" + i + "}";
                            angs.Add(targ);
                            i++;
                        }

                        addStatment(new StmAngleMeasureWithShapes(new Reason(new Explanation("Solve for {0}", a), expl: new Explanation("Solve for {0}", a), stms: st), a, new MeasureWithShapes(base1, angs)));
                    }
                }
            }
            sw.Stop();
        }
        /// <summary>
        /// Extends the path polyPoints vertex by vertex along drawn lines, rejecting self-crossing
        /// edges and straight-angle vertices. When the path can close back to its start it becomes
        /// a polygon, stored once per vertex count. polySegs holds the edges of the current path.
        /// </summary>
        public void findPolys(List<Point> polyPoints, List<LineSegment> polySegs)
        {
            if (polyPoints.Count > 1)
            {
                //Adds the Segment that is made from the last two points
                Point a = polyPoints.Last();
                // b is the vertex shared with the previous edge, so edges touching b are left out
                // of the crossing test.
                Point b = polyPoints.ElementAt(polyPoints.Count - 2);
                LineSegment seg1 = getSegment(a, b);
                foreach (var i in polySegs.Where(x=>!x.endsWith(b)))
                {
                    if (seg1.intersect(i))
                        return;
                }
                polySegs.Add(seg1);
            }
            // Three consecutive collinear points would make a vertex with a straight angle, so
            // such a path and all its extensions are dropped.
            if (polyPoints.Count > 2 &&
                collinear(polyPoints.Last(), polyPoints.ElementAt(polyPoints.Count - 2), polyPoints.ElementAt(polyPoints.Count - 3)))
                return;
            // Closing needs at least three vertices, a drawn line from the last vertex back to the
            // first, and no straight angle at the first or last vertex once the loop is closed.
            if(polyPoints.Count > 2 && getLine(polyPoints.Last(), polyPoints.First()) != null &&
                !collinear(polyPoints.Last(), polyPoints.First(),polyPoints.ElementAt(1)) &&
                !collinear(polyPoints.ElementAt(polyPoints.Count()-2), polyPoints.First(), polyPoints.Last()))
            {
                LineSegment last = getSegment(polyPoints.Last(), polyPoints.First());
                bool intersect = false;
                // The closing edge may touch only the edges at its own two ends; any other
                // crossing means the loop is not simple.
                foreach(var i in polySegs.Where(x=> !x.endsWith(polyPoints.Last()) && ! x.endsWith(polyPoints.First())))
                {
                    if (last.intersect(i))
                        intersect = true;
                }
                if (!intersect)
                {
                    // Sums the turn value ccw at every vertex and is used only for its sign, which
                    // gives the path's orientation. Each vertex angle starts as the one getAngle
                    // returns and is swapped for getReflex where that vertex's turn is positive.
                    double area = 0;
                    List<Angle> tAngles = new List<Angle>();

                    for (int i1 = 0; i1 < polyPoints.Count(); i1++)
                    {
                        Point p1 = polyPoints[(i1 + polyPoints.Count() - 1) % polyPoints.Count()];
                        Point p2 = polyPoints[i1];
                        Point p3 = polyPoints[(i1 + 1) % polyPoints.Count()];
                        Angle p = getAngle(p1, p2, p3);
                        double tArea = ccw(p1, p2, p3);
                        area += tArea;
                        if (tArea > 0)
                        {
                            p = p.getReflex();
                        }
                        tAngles.Add(p);

                    }
                    // A positive total marks the path as counter-clockwise, and every entry is
                    // swapped once more, so the choice of reflex form follows the path's
                    // orientation.
                    if (area > 0)
                        for (int i = 0; i < tAngles.Count; i++)
                        {
                            tAngles[i] = tAngles[i].getReflex();
                        }
                    SortedSet<Polygon> pgs;

                    // Polygons are bucketed by vertex count; a missing bucket is created on first
                    // use.
                    if (polygons.ContainsKey(polyPoints.Count()))
                    {
                        pgs = polygons[polyPoints.Count()];
                    }
                    else
                    {

                        pgs = new SortedSet<Polygon>();
                        polygons.Add(polyPoints.Count(), pgs);
                    }
                    // Only the first stored copy of an equal polygon keeps its angles; later finds
                    // of the same polygon are ignored.
                    Polygon poly = Polygon.makePolygon(polyPoints);
                    if (!pgs.Contains(poly))
                    {
                        poly.setAngles(tAngles);
                        pgs.Add(poly);

                    }
                }
            }
            // Branches to every unvisited point joined to the last vertex by a drawn line, each
            // with its own copies of the lists. The search continues even after a closed loop is
            // recorded, so longer polygons with the same prefix are found too.
            foreach (var i in points.Values.Where(x => !polyPoints.Contains(x)))
            {
                if (getLine(polyPoints.Last(), i) != null)
                {
                    var branchPoints = new List<Point>(polyPoints);
                    branchPoints.Add(i);
                    var branchSegs = new List<LineSegment>(polySegs);
                    findPolys(branchPoints, branchSegs);
                }
            }
            return;
            
        }

        /// <summary>
        /// Lazily walks every bucket. Adding polygons while this is being enumerated would
        /// invalidate the enumeration.
        /// </summary>
        public IEnumerable<Polygon> allPolygons()
        {
            foreach (var i in polygons)
            {
                foreach (var j in i.Value)
                {
                    yield return j;
                }
            }
        }
        
        /// <summary>
        /// Yields sets of stored polygons that tile poly, ending with the set {poly} itself. Each
        /// split is into an inner polygon and the remainder found by subtractPoly, and the pieces
        /// of each side are decomposed recursively.
        /// </summary>
        public IEnumerable<SortedSet<Polygon>> decomposePolygon(Polygon poly, int depth)
        {
            // Once depth exceeds 10 nothing is yielded, not even {poly}, which bounds the
            // recursion.
            if (depth > 10)
                yield break;
            // Candidates are canonical polygons for which poly.inside reports true.
            foreach(var i in allPolygons().Where(x=> x.isCanonical() && poly.inside(x)))
            {
                
                Polygon inner2 = subtractPoly(poly, i);
                // The remainder must be a stored polygon, and the CompareTo test keeps only one
                // ordering of each pair of pieces.
                if (inner2 != null && i.CompareTo(inner2) < 0)
                {
                    depth++;//Makes it unique to the inner triangle and the decomposition
                    inner2 = inner2.getCanonical();
                    // Every decomposition of the inner piece is combined with every decomposition
                    // of the remainder, and their union is yielded as one tiling.
                    foreach(var polys1 in decomposePolygon(i,depth))
                    {
                        foreach (var polys2 in decomposePolygon(inner2, depth))
                        {
                            var final = new SortedSet<Polygon>(polys1.Union(polys2));
                            yield return final;
                        }

                    }
                }

            }
            // The undivided polygon is always the final option, so a whole piece still joins with
            // its partner's finer splits.
            var ret = new SortedSet<Polygon>();
            ret.Add(poly);
            yield return ret;
        }
        /// <summary>
        /// Queues s unless an equal fact, compared by compareString, was already tested. A queued
        /// duplicate is replaced only when s has fewer supporting statements; for example, a queued
        /// copy with 6 is replaced by a new one with 3.
        /// </summary>
        public void addStatment(Statement s)
        {
            if (!inTested(s))
            {
                // LINQ Contains with a comparer scans the whole queue, because the queue's own
                // ordering does not use compareString.
                if (!unTested.Contains(s, new StatmentEquality()))
                {
                    unTested.Add(s);
                }
                else
                {
                    Statement old = unTested.Where(x => new StatmentEquality().Equals(s, x)).First();
                    if (old.allStatments.Count > s.allStatments.Count)
                    {
                        unTested.Remove(old);
                        unTested.Add(s);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the live set filed under t, or a new empty set when nothing of that type has
        /// been tested.
        /// </summary>
        public IEnumerable<Statement> getTested(Type t)
        {
            if (tested.ContainsKey(t))
            {
                return tested[t];
            }
            return new SortedSet<Statement>();
        }
        /// <summary>
        /// Same lookup cast to T; since addTested files statements under every base type,
        /// getTested&lt;Statement&gt;() yields all tested statements.
        /// </summary>
        public IEnumerable<T> getTested<T>()
        {
            if (tested.ContainsKey(typeof(T)))
            {
                return tested[typeof(T)].Cast<T>();
            }
            return Enumerable.Empty<T>();
        }
        /// <summary>
        /// Looks only in the set for s's exact runtime type, which addTested always fills, and
        /// compares by compareString.
        /// </summary>
        public bool inTested(Statement s)
        {
            SortedSet<Statement> sorSet;
            if (tested.TryGetValue(s.GetType(), out sorSet))
            {
                return sorSet.Contains(s, new StatmentEquality());
            }
            return false;
        }
        /// <summary>
        /// Files s under its runtime type and each base type until object: a type C deriving from B
        /// deriving from Statement lands in the C, B and Statement sets.
        /// </summary>
        public void addTested(Statement s)
        {
            if (!inTested(s))
            {
                Type temp = s.GetType();

                for(;!temp.Equals(typeof(object));temp = temp.BaseType)
                {
                SortedSet<Statement> set;
                if (!tested.TryGetValue(temp, out set))
                {
                    set = new SortedSet<Statement>();
                    tested.Add(temp, set);
                }
                set.Add(s);
                }
            }
        }
        /// <summary>
        /// Takes statements from the queue until it or the goal set is empty, and returns the
        /// statements that meet goals. A numeric contradiction returns a single statement at once
        /// instead.
        /// </summary>
        public List<Statement> prove()
        {
            Stopwatch sw = new Stopwatch();
            profile.Add("prove()", sw);
            sw.Start();
            List<Statement> foundGoals = new List<Statement>();
            
            while (unTested.Count > 0 && goals.Count > 0)
            {
                // The first element under StatmentCompare is the statement with the fewest
                // supporting statements.
                Statement test = unTested.First();
                unTested.Remove(test);
                // Numeric measure facts are checked for contradictions before anything else uses
                // them.
                if(test is StmShapeMeasureNumber)
                {
                    var smn = (StmShapeMeasureNumber)test;
                    // A negative measure ends the search at once, returning only a statement built
                    // from it.
                    if (smn.getNumber() < 0)
                    {
                        foundGoals = new List<Statement>();
                        var formReason = new List<Statement>();
                        formReason.Add(smn);
                        foundGoals.Add(new StmShapeMeasure(new Reason(formReason, new Explanation("{0} is less than {1}", smn.shape, 0), new Explanation("{0} is less than {1}", smn.shape, 0)),
                                                     smn.shape, smn.measure));
                        return foundGoals;

                    }
                    // A tested numeric measure of the same shape with a different number also ends
                    // the search, returning only the statement that equates the two measures.
                    foreach (var smn2 in getTested<StmShapeMeasureNumber>().Where(x => x.shape.CompareTo(smn.shape) == 0))
                    {
                        if (smn.getNumber() != smn2.getNumber())
                        {
                            foundGoals = new List<Statement>();
                            var formReason = new List<Statement>();
                            formReason.Add(smn);
                            formReason.Add(smn2);
                            foundGoals.Add(new StmEqualMeasureWithoutShape(new Reason(formReason, new Explanation("{0} has two different measures", smn.shape), new Explanation("{0} has two different measures", smn.shape)),
                                                                        smn.measure, smn2.measure));
                            return foundGoals;
                        }
                    }
                    
                }
                // Goal matching uses the goals set's own ordering, not compareString.
                if (goals.Contains(test))
                {
                    goals.Remove(test);
                    foundGoals.Add(test);
                }
                List<Statement> removeGoals = new List<Statement>();
                foreach(var goal in goals)
                {
                    // A solve-for goal is served by any equation whose sides differ and that
                    // contains one of its variables; the equation is solved for that variable with
                    // EquationOperCore.
                    if (goal is StmSolveFor && test is StmEqualMeasureWithoutShape)
                    {
                        var seqms = (StmEqualMeasureWithoutShape)test;
                        if (!seqms.sameSides())
                        {
                        var sf = (StmSolveFor)goal;
                        for(int i = 0; i < sf.vars.Count();++i)
                        {
                            var f = sf.vars.ElementAt(i);
                            if (seqms.hasVar(f))
                            {
                                
                            var step = new Solver.Equations.EquationOperCore(seqms.ToString(), new Solver.Input.ProblemInfo(), f, "").Solve();
                            // A variable counts as solved only when the equation has a solution
                            // and is not an identity; the equation is then recorded as a found
                            // goal.
                            if (!step.noSolution && !step.alwaysTrue)
                            {
                                
                                sf.vars.Remove(f);
                                foundGoals.Add(test);
                            }
                            }
                        }
                        // Once every variable is solved, the goal is queued for removal.
                        if(!sf.vars.Any())
                            removeGoals.Add(goal);

                    }
                    }
                    else if(goal is StmFindMeasure && test is StmShapeMeasureWithoutShapes)
                    {
                        // A find-measure goal is met by a measure statement for the same shape. An
                        // unsimplified measure is wrapped in a "Simplify" statement whose only
                        // reason is the original.
                        var smws2 = (StmShapeMeasureWithoutShapes)test;
                        var sfm = (StmFindMeasure)goal;
                        if (sfm.shape.CompareTo(smws2.shape) == 0)
                        {
                            if (smws2.isSimplfied())
                            {
                                
                                foundGoals.Add(test);
                            }
                            else
                            {
                                var convert = new StmShapeMeasure(new Reason(new List<Statement>(){test},"Simplify", "Simplify"),sfm.shape,smws2.measure.getSimplfied());
                                
                                foundGoals.Add(convert);
                            }
                            removeGoals.Add(goal);
                        }
                    }
                }
                    // Removals happen after the loop over goals so the set is not changed during
                    // that enumeration.
                    foreach(var remove in removeGoals)
                    {
                        if(remove is StmSolveFor)
                        {
                            // Removing a solve-for goal clears every goal, which ends the outer
                            // loop after this iteration.
                            goals.Clear();
                            
                            break;
                        }
                        goals.Remove(remove);
                    }
                // Rules are run only while goals remain; otherwise the statement is just marked
                // tested.
                if (goals.Count > 0)
                {
                    List<MethodInfo> reasons;
                    // Rules are found by the statement's runtime type, which includes rules
                    // inherited from its base types in ReasonSetup.
                    if (typeToMethod.TryGetValue(test.GetType(), out reasons))
                    {
                        foreach (var reason in reasons)
                        {
                            Stopwatch localw;
                            if (!profile.TryGetValue(reason.ToString(), out localw))
                            {
                                localw = new Stopwatch();
                                profile.Add(reason.ToString(), localw);
                            }
                            localw.Start();

                            // usedTypes keeps one entry per parameter, duplicates included, while
                            // the candidate pool adds the tested statements of each distinct type
                            // only once.
                            List<Type> usedTypes = new List<Type>();
                            SortedSet<Statement> possibleVars = new SortedSet<Statement>();
                            foreach (var param in reason.GetParameters().Skip(1)) //skips prover
                            {
                                if (!usedTypes.Contains(param.ParameterType))
                                {
                                    possibleVars.UnionWith(getTested(param.ParameterType));
                                }
                                usedTypes.Add(param.ParameterType);
                            }

                            // For each parameter position count, fillCombinations is asked for
                            // argument arrays built from the current statement and the pool. The
                            // current statement is not yet in the pool, because addTested runs
                            // only after the rules.
                            TypeCombinations<Statement> combinations = new TypeCombinations<Statement>(usedTypes, possibleVars.ToList());
                            for (int count = 0; count < usedTypes.Count(); count++)
                            {
                                foreach (var comb in combinations.fillCombinations(test, count, new SortedSet<int>(), new Statement[usedTypes.Count], 0))
                                {

                                    List<Object> argList = new List<Object>();
                                    argList.Add(this);
                                    argList.AddRange(comb);
                                    // Rules return nothing: they add results through this object's
                                    // addStatment, which is why the Prover goes first in the
                                    // argument list.
                                    try
                                    {
                                        reason.Invoke(null, argList.ToArray());
                                    }
                                    catch (ThreadAbortException e)
                                    {
                                        throw e;
                                    }
                                    catch (Exception e)

                                    {
                                        // Any other exception from a rule, including the
                                        // TargetInvocationException wrapper from Invoke, is
                                        // swallowed and printed only in dev mode, so one failing
                                        // combination does not stop the search.
                                        if (Solver.General.Variables.GDevMode)
                                        {
                                            Console.WriteLine("{0}", e);
                                        }
                                    }
                                }
                            }

                            
                            localw.Stop();
                        }

                    }
                }
                // Marking the statement tested after its rules run makes it a candidate partner
                // for every later statement.
                addTested(test);
            }
            sw.Stop();
            // In dev mode, the profile and a derivation graph are written to files.
            if (Solver.General.Variables.GDevMode)
            {
                debug(foundGoals);
            }

            return foundGoals;
        }

        /// <summary>
        /// Writes profile.csv with phase and rule times, and graph.gdf with a node per statement
        /// and an edge from each statement to each of its reasons. Edges are flagged when both ends
        /// lie in the proof of the found goals. Both files are overwritten in the working
        /// directory.
        /// </summary>
        public void debug(List<Statement> foundGoals)
        {
            StreamWriter writer = new StreamWriter("profile.csv");
            foreach (var watch in profile.OrderByDescending(x => x.Value.ElapsedMilliseconds))
            {
                // "D4" pads the milliseconds to four digits, for example 42 becomes 0042.
                writer.WriteLine(watch.Value.ElapsedMilliseconds.ToString("D4") + "," + watch.Key);
            }
            // tested.Count() is the number of type buckets, not the number of statements.
            writer.WriteLine("Tested Count:" + tested.Count());
            writer.WriteLine("UnTested Count:" + unTested.Count());
            writer.Close();

            writer = new StreamWriter("graph.gdf");
            writer.WriteLine("nodedef>name VARCHAR,label VARCHAR,cat VARCHAR,stmType VARCHAR");
            foreach (var vertex in getTested<Statement>())
            {
                writer.Write(vertex.ToString() + "," + vertex.ToString() + ",");
                // Node category: goal when found, given when its reason lists no supporting
                // statements, otherwise other; queued statements are written as untested.
                if (foundGoals.Contains(vertex))
                {
                    writer.Write("goal");
                }
                else if (vertex.Reason.statments == null)
                {
                    writer.Write("given");
                }
                else
                {
                    writer.Write("other");
                }
                writer.WriteLine("," + vertex.GetType().Name);
            }
            foreach (var vertex in unTested)
            {
                writer.WriteLine(vertex.ToString() + "," + vertex.ToString() + ",untested," + vertex.GetType().Name);
            }
            // Collects the proof by walking back from each found goal through the supporting
            // statements of its reason until none are left.
            SortedSet<Statement> tempGoals = new SortedSet<Statement> (foundGoals);
            SortedSet<Statement> proof = new SortedSet<Statement>();
            while (tempGoals.Any())
            {
                Statement s = tempGoals.First();
                tempGoals.Remove(s);
                proof.Add(s);
                if (s.Reason.statments != null)
                {
                        tempGoals.UnionWith(s.Reason.statments);
                    
                }
            }

            writer.WriteLine("edgedef>node1 VARCHAR,node2 VARCHAR, inProof VARCHAR");
            foreach (var streamVert in getTested<Statement>())
            {
                    if(streamVert.Reason.statments != null)
                {
                    foreach (var outVert in streamVert.Reason.statments)
                    {
                        writer.Write(streamVert.ToString() + "," + outVert.ToString());
                        // An edge is marked as part of the proof only when both of its ends were
                        // reached by that walk.
                        if (proof.Contains(streamVert) && proof.Contains(outVert))
                        {
                            writer.WriteLine(",true");
                        }
                        else
                        {
                            writer.WriteLine(",false");
                        }
                    }
                }
            }
            foreach (var streamVert in unTested)
            {
                if (streamVert.Reason.statments != null)
                {
                    foreach (var outVert in streamVert.Reason.statments)
                    {
                        writer.WriteLine(streamVert + "," + outVert + ",false");
                    }
                }
            }
            writer.Close();
        }

        /// <summary>
        /// Appends s and, before it, everything it depends on to pps, numbering lines in the shared
        /// counter line. It returns the line number of s, and s.ProblemNumbersUsed lists the
        /// numbers of its premises, for example "3,5".
        /// </summary>
        public int makeProof(Solver.ProofProbStep pps, Statement s, ref int line)
        {
            // A statement whose step is at or below the current counter is treated as already
            // written and reuses its number, so shared premises appear once.
            if (s.step <= line)
                return s.step;
            List<int> reasons = new List<int>();
            if (s.Reason.statments != null)
            {
                
                // Premises are written before the statement that uses them: the ones with longer
                // support first, ties ordered by text, so the output is deterministic.
                foreach (var reason in s.Reason.statments.OrderByDescending(x => x.allStatments.Count).ThenBy(x => x.ToString()))
                {
                    reasons.Add(makeProof(pps, reason, ref line));
                }
            }
            line++;
            var usedLines = "";
            if (reasons.Any())
            {
                usedLines = "" + reasons[0];
                for (int i = 1; i < reasons.Count; ++i)
                    usedLines += "," + reasons[i];
            }
            s.step = line;
            s.ProblemNumbersUsed = usedLines;
            pps.Add(s);
            return line;
        }

        /// <summary>
        /// Linear search over all tested statements for one that compares equal to s; returns null
        /// when none does.
        /// </summary>
        public Statement getStatment(Statement s)
        {
            foreach (var i in getTested<Statement>())
            {
                if (i.CompareTo(s) == 0)
                    return i;
            }
            return null;
        }

        /// <summary>
        /// Tested measures of shape s that do not refer to other shapes.
        /// </summary>
        public IEnumerable<StmShapeMeasureWithoutShapes> getStmShapeMeasureWithoutShapes(Shape s)
        {
            return getTested<StmShapeMeasureWithoutShapes>().Where(x => x.shape.CompareTo(s) == 0);
        }
        /// <summary>
        /// Tested measures whose expression includes s among its shapes.
        /// </summary>
        public IEnumerable<StmShapeMeasureWithShapes> getStmShapeMeasureWithShapes(Shape s)
        {
            return getTested<StmShapeMeasureWithShapes>().Where(x => x.measure.shapes.Contains(s));
        }

        /// <summary>
        /// First tested congruence whose match accepts the pair a, b, or null when none does.
        /// </summary>
        public StmCongruentAngles getCongruentAngles(Angle a, Angle b)
        {
            var poss = getTested<StmCongruentAngles>().Where(x => x.match(a, b));
            if (poss.Any())
                return poss.First();
            return null;
        }
        public StmCongruentSegments getCongruentSegments(LineSegment a, LineSegment b)
        {
            var poss = getTested<StmCongruentSegments>().Where(x => x.match(a, b));
            if (poss.Any())
                return poss.First();
            return null;
        }

        /// <summary>
        /// Wraps each given as shape, operator and helper text and parses it with the same code as
        /// the goals.
        /// </summary>
        public List<Statement> getStatmentsFromGiven(Collection<Given> g)
        {
            Collection<JsonStatment> stms = new Collection<JsonStatment>();
            foreach (Given i in g)
            {
                stms.Add(new JsonStatment(i.shape, i._operator, i.helper));

            }
            return getStatmentsFromJsonStatment(stms);
        }
        public List<Statement> getStatmentsFromProve(Collection<Prove> g)
        {
            Collection<JsonStatment> stms = new Collection<JsonStatment>();
            foreach (Prove i in g)
            {
                stms.Add(new JsonStatment(i.shape, i._operator, i.helper));

            }
            return getStatmentsFromJsonStatment(stms);
        }
        /// <summary>
        /// Turns each descriptor into zero or one statement according to its operator. Shape and
        /// helper strings are read by prefix and fixed character positions, and an operator without
        /// a case produces nothing. s1 and s2 are scratch strings shared by the cases.
        /// </summary>
        public List<Statement> getStatmentsFromJsonStatment(Collection<JsonStatment> js)
        {
            List<Statement> givenStms = new List<Statement>();
            string s1 = "";
            string s2 = "";
            foreach (var item in js)
            {
                //So it will also accept Unicode names
                switch (item._operator)
                {

                    case "||":
                    case "is parallel to":
                        // The last two characters of each string are point labels; a string ending
                        // in "AB" names the drawn line through A and B.
                        s1 = item.shape;
                        s1 = s1.Substring(s1.Length - 2);
                        s2 = item.helper;
                        s2 = s2.Substring(s2.Length - 2);
                        Line l1 = getLine(getPoint(s1.Substring(0, 1)), getPoint(s1.Substring(1, 1)));
                        Line l2 = getLine(getPoint(s2.Substring(0, 1)), getPoint(s2.Substring(1, 1)));
                        givenStms.Add(new StmParallel(new Reason(), l1, l2));
                        break;
                    case "⊥":
                    case "is perpendicular to":
                        // Characters 8 and 9 of each string are read as point labels, which fits
                        // the "Segment AB" form. The statement is added only when the two lines
                        // share exactly one drawn point.
                        Line l3 = getLine(getPoint(item.shape.Substring(8,1)), getPoint(item.shape.Substring(9, 1)));
                        Line l4 = getLine(getPoint(item.helper.Substring(8, 1)), getPoint(item.helper.Substring(9, 1)));
                        Point p = intersect(l3, l4);
                        if (p != null)
                            givenStms.Add(new StmPerpendicular(new Reason(), l3, l4, p));
                        break;
                    case "is a perpendicular bisector of":
                        // The first line is the bisector, taken as the whole line through the
                        // shape segment; the second is the bisected segment, and their shared
                        // point is the foot.
                        LineSegment perpendicularL1 = getSegment(item.shape);
                        LineSegment perpendicularL2 = getSegment(item.helper);
                        Line l5 = getLine(perpendicularL1);
                        Point i = intersect(l5, getLine(perpendicularL2));
                        givenStms.Add(new StmPerpendicularBisector(new Reason(), l5, perpendicularL2, i));
                        break;
                    case "is tangent to":
                        Line l6 = getLine(getPoint(item.shape.Substring(8,1)), getPoint(item.shape.Substring(9, 1)));
                        // The last character of the helper is the circle's center label.
                        Circle circ1 = getCircle(item.helper.Substring(item.helper.Length - 1));
                        // The tangent point is the first drawn point shared by the line and the
                        // circle; with none, First throws.
                        Point tangentPoint = intersect(l6, circ1).First();
                        givenStms.Add(new StmLineTangentCircle(new Reason(), l6, circ1, tangentPoint));
                        break;
                    case "≅":
                    case "is congruent to":
                        // The shape prefix selects the kind of congruence, and anything that is
                        // not an angle, segment, circle or arc is read as a polygon.
                        if (item.shape.StartsWith("Angle"))
                        {
                            givenStms.Add(StmCongruentAngles.make(new Reason(), getAngle(item.shape), getAngle(item.helper)));

                        }
                        else if (item.shape.StartsWith("Segment"))
                        {
                            givenStms.Add(StmCongruentSegments.make(new Reason(), getSegment(item.shape), getSegment(item.helper)));

                        }
                        else if(item.shape.StartsWith("Circle"))
                        {
                            // Circles are named by the last character of each string, taken as the
                            // center's label.
                            s1 = item.shape.Substring(item.shape.Length-1);
                            s2 = item.helper.Substring(item.helper.Length - 1);
                            givenStms.Add(new StmCongruentCircles(new Reason(), getCircle(getPoint(s1)), getCircle(getPoint(s2))));
                        }
                        else if(item.shape.StartsWith("Arc"))
                        {
                            givenStms.Add(new StmCongruentArcs(new Reason(), getArc(item.shape), getArc(item.helper)));
                        }
                        else
                        {
                            givenStms.Add(new StmCongruentPolygons(new Reason(), getPolygon(item.shape), getPolygon(item.helper)));
                        }
                        break;
                    case "~":
                    case "is similar to":
                        givenStms.Add(new StmSimilarPolygons(new Reason(), getPolygon(item.shape), getPolygon(item.helper)));
                        break;
                    case "has a measure of":
                        string measure;
                        // Angle measures use the helper text as the measure; arc measures use the
                        // last two characters as endpoints on the first circle containing both,
                        // with no middle point.
                        if (item.shape.Substring(0, 5) == "Angle")
                        {
                            s1 = item.shape.Substring(item.shape.Length - 3);
                            measure = item.helper;
                            givenStms.Add(StmAngleMeasure.make(new Reason(), getAngle(item.shape), measure));
                        }
                        else if(item.shape.Substring (0,3) == "Arc")
                        {
                            s1 = item.shape.Substring(item.shape.Length - 2);
                            Point p1 = getPoint(s1.Substring(0, 1));
                            Point p2 = getPoint(s1.Substring(1, 1));
                            Arc measuredArc = new Arc(getCircleWith(p1,p2), p1, p2, null);
                            givenStms.Add(StmShapeMeasure.make(new Reason(), measuredArc, item.helper));
                        }
                        break;
                    case "has a perimeter of":
                        // The perimeter of the named polygon is given the helper text as its
                        // measure.
                        givenStms.Add(StmShapeMeasure.make(new Reason(),getPolygon(item.shape).getPerimeter() ,item.helper));
                        break;
                    case "has a circumference of":
                        givenStms.Add(StmPerimeterMeasure.make(new Reason(), new Perimeter(getCircle(item.shape)), Measure.make(item.helper)));
                        break;
                    case "has an area of":
                        // Circle areas use the named circle; polygon areas use the canonical form
                        // of the polygon, the one the implicit area facts were built on.
                        Shape p3 = null;
                        if(item.shape.StartsWith("Circle"))
                        {
                            p3 = getCircle(item.shape);
                        }
                        else
                        {
                            p3 = getPolygon(item.shape).getCanonical();
                        }
                        givenStms.Add(StmShapeMeasure.make(new Reason(), new Area(p3), item.helper));
                        break;
                    case "has a length of":
                        if(item.shape.StartsWith("Segment"))
                        {
                        givenStms.Add(StmShapeMeasure.make(new Reason(), getSegment(item.shape), item.helper));

                        }
                        else if(item.shape.StartsWith("Arc"))
                        {
                            Arc arc = getArc(item.shape);
                            givenStms.Add(StmShapeMeasure.make(new Reason(), arc, item.helper));
                        }
                        break;
                    // The point label is whatever remains after removing "Point ".
                    case "is the midpoint of":
                        LineSegment midSegment = getSegment(item.helper);
                        Point midPoint = getPoint(item.shape.Replace("Point ", ""));
                        givenStms.Add(new StmMidpoint(new Reason(), midPoint, midSegment));
                        break;
                    case "is a right angle":
                        givenStms.Add(new StmRightAngle(new Reason(), getAngle(item.shape)));
                        break;
                    case "bisects":
                        Line l7;
                        Angle a1;
                        // An angle helper makes the shape's line the angle bisector; a segment
                        // helper makes the shape segment bisect it at the shared drawn point.
                        if (item.helper.Substring(0, 5) == "Angle")
                        {
                            l7 = getLine(getPoint(item.shape.Substring(8, 1)), getPoint(item.shape.Substring(9, 1)));
                            a1 = getAngle(item.helper);
                            givenStms.Add(new StmSegmentBisectsAngle(new Reason(), l7, a1));
                        }
                        else if (item.helper.Substring(0, 7) == "Segment")
                        {
                            LineSegment l10 = getSegment(item.shape);
                            LineSegment l11 = getSegment(item.helper);
                            Point p10 = intersect(getLine(l10), getLine(l11));
                            givenStms.Add(new StmSegmentBisect(new Reason(), getLine(l10), l11, p10));
                        }
                        break;
                    case "is a median of":
                        // The segment end that is not a vertex of the triangle is passed as p4,
                        // and the vertex end is passed before it. If the start is a triangle
                        // vertex, p4 becomes the end.
                        LineSegment l9 = getSegment(item.shape);
                        Triangle t = getTriangle(item.helper);
                        Point p4 = l9.start;
                        if (t.isVertex(p4))
                            p4 = l9.end;
                        givenStms.Add(new StmMedianOf(new Reason(), t, l9.otherEnd(p4), p4, l9));
                        break;
                    case "is isosceles":
                         // Three labels start at character 9. The middle one is passed as the
                         // isosceles vertex, and the triangle must exist in that vertex order,
                         // otherwise First throws.
                         s1 = item.shape.Substring(9, 3);
                        givenStms.Add(new StmIsoscelesTriangle(new Reason(), getPoint(s1.Substring(1, 1)), getTrianglesInOrder(getPoint(s1.Substring(0, 1)),
                            getPoint(s1.Substring(1, 1)), getPoint(s1.Substring(2, 1))).First()));
                        break;
                    case "is equilateral":
                        givenStms.Add(new StmEquilateralPolygon(new Reason(), getPolygon(item.shape)));
                        break;
                    case "is equiangular":
                        givenStms.Add(new StmEquiangularPolygon(new Reason(), getPolygon(item.shape)));
                        break;
                    case "is regular":
                        givenStms.Add(new StmRegularPolygon(new Reason(), getPolygon(item.shape)));
                        break;
                    case "is a parallelogram":
                        givenStms.Add(new StmIsParallelogram(new Reason(), getPolygon(4, item.shape)));
                        break;
                    case "is a trapezoid":
                        Polygon pl = getPolygon(4, item.shape);
                        // The first and third sides of the quadrilateral are passed as the
                        // trapezoid's pair of sides.
                        givenStms.Add(new StmIsTrapezoid(new Reason(), pl, pl.segments[0], pl.segments[2]));
                        break;
                    case "is a rhombus":
                        givenStms.Add(new StmIsRhombus(new Reason(), getPolygon(4, item.shape)));
                        break;                    
                    case "is a rectangle":
                        givenStms.Add(new StmIsRectangle(new Reason(), getPolygon(4, item.shape)));
                        break;
                    case "is a square":
                        givenStms.Add(new StmIsSquare(new Reason(), getPolygon(4, item.shape)));
                        break;
                    case "is complementary with":
                        givenStms.Add(new StmCompAngles(new Reason(), getAngle(item.shape), getAngle(item.helper)));
                        break;
                    case "is supplementary with":
                        givenStms.Add(new StmSuppAngles(new Reason(), getAngle(item.shape), getAngle(item.helper)));
                        break;

                }
            }
            return givenStms;
        }
        /// <summary>
        /// Finds the single drawn point two lines share; none or several gives null. Intersection
        /// is by labeled points only, not by geometry.
        /// </summary>
        public Point intersect(Line a, Line b)
        {
            IEnumerable<Point> p = a.points.Intersect(b.points, new PointEquality());
            if (p.Count() != 1)
                return null;
            return p.First();
        }
        /// <summary>
        /// Drawn points lying on both the line and the circle, anywhere from zero to all shared
        /// points.
        /// </summary>
        public IEnumerable<Point> intersect(Line a, Circle b)
        {
            return a.points.Intersect(b.points, new PointEquality());
        }

        /// <summary>
        /// Keeps only the circle points on the ray: its start, its end, or between them. Returns
        /// null when no drawn line joins the two ray points.
        /// </summary>
        public IEnumerable<Point> intersect(Ray r, Circle b)
        {
            Line line = this.getLine(r.start, r.end);
            if (line != null)
                return this.intersect(line, b).Where(x=>x.CompareTo(r.start)==0||x.CompareTo(r.end)==0||between(r.start,x,r.end));
            return null;
        }

        /// <summary>
        /// Uses the segment's whole line, so circle points beyond the segment's ends are included.
        /// Returns null without a drawn line.
        /// </summary>
        public IEnumerable<Point> intersect(LineSegment a, Circle b)
        {
            Line l = getLine(a);
            if (l != null)
                return intersect(l, b);
            return null;
        }

        /// <summary>
        /// Lazily yields polygons of any size that match the given shapes, by matches or by
        /// matchesInOrder.
        /// </summary>
        public IEnumerable<Polygon> getPolygons(params Shape[] shapes)
        {
            foreach (var i in polygons.Values)
            {
                foreach (var j in i.Where(x => x.matches(shapes)))
                    yield return j;
            }
        }
        public IEnumerable<Polygon> getPolygonsInOrder(params Shape[] shapes)
        {
            foreach (var i in polygons.Values)
            {
                foreach (var j in i.Where(x => x.matchesInOrder(shapes)))
                    yield return j;
            }
        }
        /// <summary>
        /// Restricted to one vertex count, with an empty set when no polygon of that size exists.
        /// </summary>
        public IEnumerable<Polygon> getPolygons(int sides, params Shape[] shapes)
        {
            if (polygons.ContainsKey(sides))
            {
                return polygons[sides].Where(x => x.matches(shapes));
            }
            return new SortedSet<Polygon>();
        }
        public IEnumerable<Polygon> getPolygonsInOrder(int sides, params Shape[] shapes)
        {
            if (polygons.ContainsKey(sides))
            {
                return polygons[sides].Where(x => x.matchesInOrder(shapes));
            }
            return new SortedSet<Polygon>();
        }
        /// <summary>
        /// Returns the first polygon with as many vertices as ps whose points equal ps position by
        /// position, so ABC and BCA find different stored polygons.
        /// </summary>
        public Polygon getPolygon(params Point[] ps)
        {
            foreach (var a in getPolygons(ps.Count()))
            {
                int i = 0;
                for (; i < ps.Count(); i++)
                {
                    if ((ps[i].CompareTo(a.points[i]) != 0))
                        break;
                }
                if (i == ps.Count())
                    return a;
            }
            return null;
        }
        /// <summary>
        /// The last sides characters of str are vertex labels: (4, "square ABCD") reads A, B, C, D.
        /// </summary>
        public Polygon getPolygon(int sides, string str)
        {
            List<Point> ps = new List<Point>();
            str = str.Substring(str.Length - sides);
            for (int i = 0; i < str.Length; i++)
            {
                ps.Add(getPoint(str.Substring(i, 1)));
            }
            return getPolygon(ps.ToArray());
        }
        public Polygon getPolygon(string str)
        {
            // The number of vertices is the length after the last space, so "Triangle ABC" gives
            // 3. A string without a space uses its whole length.
            var index = str.LastIndexOf(" ");
            if (index > 0)//For polygons like square as STR given will be "square XXXX"
                return getPolygon(str.Length - index - 1, str);
            return getPolygon(str.Length, str);

        }
        /// <summary>
        /// Union of the sides of all matching polygons, with repeated sides stored once.
        /// </summary>
        public SortedSet<LineSegment> getPolygonLineSegments(int size, params Shape[] shapes)
        {
            SortedSet<LineSegment> ls = new SortedSet<LineSegment>();
            foreach (var poly in getPolygons(size, shapes))
            {
                ls.UnionWith(poly.segments);
            }
            return ls;

        }
        public SortedSet<LineSegment> getPolygonLineSegments(params Shape[] shapes)
        {
            SortedSet<LineSegment> ls = new SortedSet<LineSegment>();
            foreach (var poly in getPolygons(shapes))
            {
                ls.UnionWith(poly.segments);
            }
            return ls;

        }

        //Returns if b is between a and c on every line that it is a part of
        //Returns true if a == b, b == c
        public bool between(Point a, Point b, Point c)
        {
            // The sign of each point's order against b: for A < B < C, compare(A, B) is -1 and
            // compare(C, B) is 1, so B is between. If all three coincide, both signs are 0 and the
            // result is false.
            var comp = new PointCompare();
            var first = Math.Sign(comp.Compare(a, b));
            var second = Math.Sign(comp.Compare(c, b));
            return first != second;
        }
        /// <summary>
        /// True when one drawn line contains every given point; coordinates are never consulted.
        /// </summary>
        public bool collinear(params Point[] ps)
        {
            foreach (Line l in lines)
            {
                if (l.points.IsSupersetOf(ps))
                {
                    return true;
                }
            }
            return false;

        }

        //http://en.wikibooks.org/wiki/Algorithm_Implementation/Geometry/Convex_hull/Monotone_chain
        // 2D cross product of OA and OB vectors,
        // i.e. z-component of their 3D cross product.
        // Returns a positive value, if OAB makes a counter-clockwise turn,
        // negative for clockwise turn, and zero if the points are collinear.
        public static double ccw(Point a, Point b, Point c)//gets the area
        {
            // For a = (0,0), b = (1,0), c = (0,1) this gives 1·1 - 0·0 = 1, a counter-clockwise
            // turn; the value is twice the signed triangle area.
            return (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
        }

        /// <summary>
        /// First drawn line holding both points, or null when none does or a and b are the same
        /// point.
        /// </summary>
        public Line getLine(Point a, Point b)
        {
            if (a.CompareTo(b) == 0)
                return null;
            Line ret = null;
            foreach (var line in lines)
            {
                if (line.points.Contains(a) && line.points.Contains(b))
                {
                    ret = line;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// The chord cut by the line: returned only when exactly two points of the line lie on the
        /// circle.
        /// </summary>
        public LineSegment getSegment(Circle c, Line l)
        {
            var t = l.points.Intersect(c.points, new PointCompare());
            if (t.Count() == 2)
                return getSegment(t.First(), t.Last());
            return null;
        }
        /// <summary>
        /// Strips "Segment " and reads the next two characters as endpoint labels: "Segment AB"
        /// gives A and B.
        /// </summary>
        public LineSegment getSegment(string seg)
        {
            if (seg.StartsWith("Segment"))
            {
                seg = seg.Substring(8);

            }
            return getSegment(getPoint(seg.Substring(0, 1)), getPoint(seg.Substring(1, 1)));
        }
        /// <summary>
        /// Builds a new segment for any two distinct points without checking that a drawn line
        /// joins them; null when the points coincide.
        /// </summary>
        public LineSegment getSegment(Point a, Point b)
        {
            if (a.CompareTo(b) == 0)
                return null;
            return new LineSegment(a, b);
        }
        public Line getLine(LineSegment ls)
        {
            return getLine(ls.start, ls.end);
        }
        /// <summary>
        /// Assumes a lies on a drawn line; otherwise l is null and reading its points throws.
        /// </summary>
        public bool sameLine(LineSegment a, LineSegment b)
        {
            Line l = getLine(a);
            return (l.points.Contains(b.start) && l.points.Contains(b.end));
        }
        public Point getPoint(string l)
        {
            return points[l];
        }



        /// <summary>
        /// Builds the angle at v from the first two lines through it, taking from each line its
        /// first point, or its last when the first is v. Returns null when fewer than two lines
        /// contribute.
        /// </summary>
        public Angle getAngle(Point v)
        {
            Point[] temps = new Point[2];
            int amount = 0;
            foreach
                (Line temp in lines)
            {
                if (amount < 2)
                {

                    if (temp.points.Contains(v))
                    {
                        if (temp.points.First().CompareTo(v) != 0)
                        {
                            temps[amount] = temp.points.First();
                            ++amount;
                        }
                        else if (temp.points.Last().CompareTo(v) != 0)
                        {
                            temps[amount] = temp.points.Last();
                            ++amount;
                        }
                    }
                }
            }
            if (amount < 2)
            {
                return null;
            }
            return getAngle(temps[0], v, temps[1]);
            

        }
        /// <summary>
        /// Returns null when points coincide or a and b lie on one line through v. Each side is
        /// extended to the far end of its line, and the two ends are ordered by label, so ABC, CBA,
        /// and XBC with X further along ray BA all give the same Angle.
        /// </summary>
        public Angle getAngle(Point a, Point v, Point b)
        {
            if (a.CompareTo(b) == 0 || a.CompareTo(v) == 0 || b.CompareTo(v) == 0)
                return null;
            var l = getLine(a,b);
            if(l != null && l.points.Contains(v))
                return null;

            // Rays reach the extreme point of each line, so any point along a side maps to the
            // same end point.
            var r1 = getRay(v, a);
            var r2 = getRay(v, b);

            if (r1 != null && r2 != null && r1.CompareTo(r2) != 0)
            {
                Point start = r1.end;
                Point end = r2.end;
                if (start.label.CompareTo(end.label) > 0)
                {
                    Point temp = start;
                    start = end;
                    end = temp;
                }
                return new Angle(start, v, end, false);
            }
            return null;
        }
        /// <summary>
        /// "Angle ABC" becomes "ABC"; one letter names a vertex, three letters name side, vertex
        /// and side, and any other length gives null.
        /// </summary>
        public Angle getAngle(string ang)
        {
            if (ang.StartsWith("Angle"))
            {
                //Let the angle be ABC
                ang = ang.Substring(6);
            }
            if (ang.Length == 1)
            {
                return getAngle(getPoint(ang));
            }
            else if (ang.Length == 3)
            {
                return getAngle(getPoint(ang.Substring(0, 1)), getPoint(ang.Substring(1, 1)), getPoint(ang.Substring(2, 1)));
            }
            return null;
        }
        /// <summary>
        /// True when the segment starts at the vertex and lies along one of the angle's sides. For
        /// angle ABC and segment BD with D on ray BC, getAngle(D, B, A) normalizes to ABC.
        /// </summary>
        public bool partOfAngle(Angle angle, LineSegment lineSegment)
        {
            if (!lineSegment.endsWith(angle.vertex))
            {
                return false;
            }
            var temp = lineSegment.otherEnd(angle.vertex);
            var t = getAngle(temp, angle.vertex, angle.start);
            if (t != null && t.CompareTo(angle) == 0)
            {
                return true;
            }

            t = getAngle(temp, angle.vertex, angle.end);
            if (t != null && t.CompareTo(angle) == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Points from start toward a and ends at the line's extreme point on a's side, First when
        /// a precedes start and Last when it follows. Null without a line or when the points
        /// coincide.
        /// </summary>
        public Ray getRay(Point start, Point a)
        {
            var l = getLine(start, a);
            Ray temp = null;
            if (l != null)
            {
                var comp = new PointCompare();
                if (comp.Compare(start, a) > 0)
                {
                    temp = new Ray(start, l.points.First());
                }
                else if (comp.Compare(start, a) < 0)
                {
                    temp = new Ray(start, l.points.Last());
                }
            }
            return temp;
        }

        /// <summary>
        /// Assumes every polygon in the three-vertex bucket is a Triangle; Cast throws otherwise.
        /// </summary>
        public IEnumerable<Triangle> getTrianglesInOrder(params Shape[] shapes)
        {
            return getPolygonsInOrder(3, shapes).Cast<Triangle>();
        }
        public IEnumerable<Triangle> getTriangles(params Shape[] shapes)
        {
            return getPolygons(3, shapes).Cast<Triangle>();
        }
        /// <summary>
        /// Null unless three distinct non-null points and at least one triangle exist; otherwise
        /// the first triangle with those vertices in that order, or null.
        /// </summary>
        public Triangle getTriangle(Point a, Point b, Point c)
        {
            if (a != null && b != null && c != null &&
                a.CompareTo(b) != 0 && b.CompareTo(c) != 0 && a.CompareTo(c) != 0 && polygons.ContainsKey(3))
            {
                var temp = getTrianglesInOrder(a, b, c);
                if (temp.Any())
                    return temp.First();
            }
            return null;
        }
        /// <summary>
        /// Drops the "Triangle " prefix and reads three point labels.
        /// </summary>
        public Triangle getTriangle(string str)
        {
            if (str.StartsWith("Triangle"))
                str = str.Substring(9);
            return getTriangle(getPoint(str.Substring(0, 1)), getPoint(str.Substring(1, 1)), getPoint(str.Substring(2, 1)));
        }
        /// <summary>
        /// Accepts "Circle O" or just "O" and returns null for an unknown label.
        /// </summary>
        public Circle getCircle(string label)
        {
            if (label.StartsWith("Circle "))
            {
                label = label.Substring(7);
            }
            Circle c = null;
            circles.TryGetValue(label, out c);
            return c;
        }
        /// <summary>
        /// Circles are keyed by their center's label.
        /// </summary>
        public Circle getCircle(Point cent)
        {
            Circle c = null;
            circles.TryGetValue(cent.label, out c);
            return c;
        }
        /// <summary>
        /// First circle, in dictionary order, whose circumference points include every given point;
        /// null when none does.
        /// </summary>
        public Circle getCircleWith(params Point[] ps)
        {
            var tempVar = circles.Where(x => x.Value.points.IsSupersetOf(ps));
            if (tempVar.Any())
            {
                return tempVar.First().Value;
            }
            return null;
        }
        /// <summary>
        /// Drops "Arc " and reads two or three labels: "AB" is an arc from A to B, "AMB" runs from
        /// A through M to B. Any other length gives null.
        /// </summary>
        public Arc getArc(string arcStr)
        {
            if (arcStr.StartsWith("Arc"))
            {
                arcStr = arcStr.Substring(4);
            }
            Point start = getPoint(arcStr.Substring(0, 1));
            if (arcStr.Length == 2)
            {
                Point end = getPoint(arcStr.Substring(1, 1));
                // The circle is the first one through both endpoints and may be null.
                return new Arc(getCircleWith(start, end), start, end, null);
            }
            if (arcStr.Length == 3)
            {
                Point mp = getPoint(arcStr.Substring(1, 1));
                Point end = getPoint(arcStr.Substring(2, 1));
                return new Arc(getCircleWith(start, end), start, end, mp);
            }
            return null;
        }
        public Arc getArc(Circle c, LineSegment ls)
        {
            return getArc(c, ls.start, ls.end);
        }
        /// <summary>
        /// Null unless both points lie on the circle.
        /// </summary>
        public Arc getArc(Circle c, Point start, Point end)
        {
            if (c.points.Contains(start) &&
                c.points.Contains(end))
            {
                return new Arc(c, start, end, null);
            }
            return null;
        }

        /// <summary>
        /// Only a central angle gives an arc, the one between the angle's side points; any other
        /// vertex gives null.
        /// </summary>
        public Arc getArc(Angle angle, Circle c)
        {
            if (angle.vertex.CompareTo(c.center) == 0)
            {
                return new Arc(c, angle.start, angle.end, null);
            }
            return null;
        }
        /// <summary>
        /// First circle where the segment is a chord whose line passes through the center.
        /// </summary>
        public Circle getCircleByDiameter(LineSegment ls)
        {
            foreach (Circle circ in circles.Values)
            {
                if (circ.isChord(ls))
                {
                    Line l = getLine(ls);
                    if (l != null && l.points.Contains(circ.center))
                    {
                        return circ;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Checks only that the segment's line passes through the center; the endpoints are not
        /// checked against the circle.
        /// </summary>
        public bool isOnDiameter(Circle c, LineSegment ls)
        {
            Line l = getLine(ls);
            return (l != null && l.points.Contains(c.center));

        }
        /// <summary>
        /// The circle centered at center, provided r is one of its points; null otherwise.
        /// </summary>
        public Circle getCircleByRadius(Point center, Point r)
        {
            Circle circle = getCircle(center);
            if (circle != null && circle.points.Contains(r))
            {
                return circle;
            }
            return null;
        }
        /// <summary>
        /// Identical strings give "+1" directly; otherwise the quotient "(s1)/(s2)" is simplified.
        /// </summary>
        public static string simplifyRatio(string s1, string s2)
        {
            if (s1.CompareTo(s2) == 0)
                return "+1";
            return simplify("("+s1+")/("+s2+")");

        }
        /// <summary>
        /// lastOrOriginal is given the input as its fallback value.
        /// </summary>
        public static string removeExtraParen(string s)
        {
            var poly = new Solver.Core.PolyOper(s, new Solver.Input.ProblemInfo());
           return poly.removeExtraParen().lastOrOriginal(s);
        }
        public static string simplify(string s)
        {
            // Strings that are null, empty, or contain "_" or "m" are returned unchanged.
            if (s == null || s == "" || s.Contains("_") || s.Contains("m"))
                return s;
            s = removeExtraParen(s);
            double val;
            // A string that already parses as a double is rewritten with double.ToString, skipping
            // the polynomial step.
            if (double.TryParse(s, out val))
                return val.ToString();
            var poly = new Solver.Core.PolyOper(s, new Solver.Input.ProblemInfo());
            s = poly.simplify(false).lastOrOriginal(s);
            if (double.TryParse(s, out val))
                return val.ToString();
            // A leading plus sign left after simplifying is dropped.
            if (s.StartsWith("+"))
                s = s.Substring(1);
            return s;
        }
        /// <summary>
        /// Orders the two points by PointCompare, putting the smaller first.
        /// </summary>
        public static void SwapIfGreaterPoint(ref Point a, ref Point b)
        {
            var comp = new PointCompare();
            if (comp.Compare(a, b) > 0)
            {
                Point temp = a;
                a = b;
                b = temp;
            }
        }
        public static void SwapIfGreater<T>(ref T lhs, ref T rhs) where T : System.IComparable
        {
            if (lhs.CompareTo(rhs) > 0)
            {
                T temp = lhs;
                lhs = rhs;
                rhs = temp;
            }
        }
        public static void SwapIfGreaterLabel<T>(ref T lhs, ref T rhs) where T : Shape
        {
            if (lhs.label.CompareTo(rhs.label) > 0)
            {
                T temp = lhs;
                lhs = rhs;
                rhs = temp;
            }
        }
        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// True when no more than one flag is set: (true, false, false) is true, while (true, true,
        /// false) and (false, true, true) are false.
        /// </summary>
        public static bool atMostOne(bool a, bool b, bool c)
        {
            if (a) return !(b || c);
            else return !(b && c);
        }

        /// <summary>
        /// Compares every pair, so an empty or single-element list is true, and any pair that
        /// compares 0 gives false.
        /// </summary>
        public static bool notEqual<T>(params T[] stm) where T : System.IComparable
        {
            for (int i = 0; i < stm.Length; i++)
            {
                for (int j = i + 1; j < stm.Length; j++)
                {
                    if (stm[i].CompareTo(stm[j]) == 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits each segment into the pieces between consecutive drawn points of its line: on
        /// line A, B, C, D the segment AC yields AB and BC. Each segment must lie on a drawn line.
        /// </summary>
        public IEnumerable<LineSegment> subSegments(IEnumerable<LineSegment> segs)
        {
            foreach (var seg in segs)
            {
                var l = getLine(seg);
                bool inSeg = false;
                // Pieces are yielded from the first endpoint met until the second one is reached;
                // when the second endpoint is the line's last point, the loop ends on its own.
                for (int i = 0; i < l.points.Count() - 1; i++)
                {
                    if (seg.endsWith(l.points.ElementAt(i)))
                    {
                        if (inSeg)
                            break;
                        else
                            inSeg = true;
                    }
                    if (inSeg)
                    {
                        yield return getSegment(l.points.ElementAt(i), l.points.ElementAt(i + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the polygon left when poly2 is taken out of poly1, or null when the leftover
        /// edges do not form a single loop or no stored polygon has that exact vertex order.
        /// </summary>
        public Polygon subtractPoly(Polygon poly1, Polygon poly2)
        {
            SortedSet<LineSegment> parent = new SortedSet<LineSegment>(subSegments(poly1.segments));
            List<Point> ret = new List<Point>();
            // Sides present in only one polygon remain. For ABCD minus ABC, pieces AB and BC
            // cancel, leaving CD, DA and CA.
            parent.SymmetricExceptWith(subSegments(poly2.segments));
            var cur = parent.First();
            Point start = cur.start;
            ret.Add(start);
            Point curPoint = cur.otherEnd(start);
            int removeCount = 0;
            // Walks the loop edge by edge, each time taking the other edge at the current point,
            // until it returns to the start.
            while (curPoint.CompareTo(start) != 0)
            {
                // A middle point of three collinear vertices is dropped, so a side split into
                // pieces becomes a single edge again.
                if (ret.Count() >= 2 && collinear(ret[ret.Count() - 2], ret[ret.Count() - 1], curPoint))
                {
                    ret.RemoveAt(ret.Count() - 1);
                    removeCount++;
                }
                ret.Add(curPoint);
                cur = parent.Where(x => x.endsWith(curPoint) && x.CompareTo(cur) != 0).First();
                curPoint = cur.otherEnd(curPoint);
                
            }
            // Applies the same straight-angle check across the join between the last and first
            // vertex.
            if (ret.Count() >= 3 && collinear(ret[ret.Count() - 1], ret[0], ret[1]))
            {
                ret.RemoveAt(0);
                removeCount++;
            }
            if (ret.Count() < parent.Count()-removeCount)// There is a remainer in the add list so this is not subset
                return null;

            // The remaining vertex order must match a stored polygon exactly, as getPolygon
            // compares position by position.
            return getPolygon(ret.ToArray());
        }
    }
}
