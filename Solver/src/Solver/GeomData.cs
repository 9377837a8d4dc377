/*
 * Builds a label-indexed geometry model from a collection of drawn shapes. Named polygons, points,
 * segments, arcs and angles are stored in sorted lists keyed by concatenated point labels, and
 * closed polygons are then searched for by chaining angles. The shape-taking constructor runs the
 * init steps in a fixed order: shapes and points, then segments from each shape's edges, snapped
 * points and intersection data, then arcs on circles, then angles from segment pairs. It ends with
 * a time-limited polygon search that reads angles and segments and adds to shapeslist. The
 * remaining methods are guid and index lookups, name checks, and builders for "X within AB" facts
 * and name-to-label maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;
using System.Threading;

namespace Solver
{
    #region GeomData Class
    /// <summary>
    /// Every key is built by concatenating point labels, so lookups assume point labels are
    /// distinct; when two items produce the same key, the first one added is kept and later ones
    /// are dropped.
    /// </summary>
    public class GeomData
    {
        #region Properties
        /// <summary>
        /// Input shapes as supplied; every init method and most lookups iterate this collection,
        /// and initShapes writes each non-point shape's label back into it.
        /// </summary>
        public Collection<Shape> shapes { get; set; }
        /// <summary>
        /// Keyed by the concatenated labels of a shape's non-snapped endpoints, for example "ABC"
        /// for a triangle with endpoints A, B, C. The background search also adds the polygons it
        /// finds here.
        /// </summary>
        public SortedList<string, Shape> shapeslist { get; set; }
        /// <summary>
        /// One entry per distinct point label; when two shapes hold points with the same label, the
        /// first point met keeps the key.
        /// </summary>
        public SortedList<string, Point> points { get; set; }
        /// <summary>
        /// Each segment is stored in both directions, for example "AB" and "BA", as separate
        /// Segment objects with reversed start and end points.
        /// </summary>
        public SortedList<string, Segment> segments { get; set; }
        public SortedList<string, Arc> arcs { get; set; }
        /// <summary>
        /// Keys are three-label names such as "ABC" (vertex in the middle) stored with their mirror
        /// "CBA". A vertex that has only that one mirror pair also gets a one-label key such as
        /// "B".
        /// </summary>
        public SortedList<string, Angle> angles { get; set; }
        /// <summary>
        /// Both constructors start these with no items and an empty topic; nothing in this class
        /// fills them.
        /// </summary>
        public Collection<Given> givenitems { get; set; }
        public Collection<Prove> proveitems { get; set; }
        public string topic { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every collection empty and runs none of the init steps, so the lookups find
        /// nothing until the lists are filled elsewhere.
        /// </summary>
        public GeomData()
        {
            shapes = new Collection<Shape>();
            shapeslist = new SortedList<string, Shape>();
            points = new SortedList<string, Point>();
            segments = new SortedList<string, Segment>();
            arcs = new SortedList<string, Arc>();
            angles = new SortedList<string, Angle>();
            givenitems = new Collection<Given>();
            proveitems = new Collection<Prove>();
            topic = "";
        }

        /// <summary>
        /// The call order matters. initSegments reads shapes through getEndPoints and getShape.
        /// initAngles reads segments and also records collinear points into each segment's points
        /// list. The polygon search reads angles and those recorded points, and adds into the
        /// shapeslist that initShapes created.
        /// </summary>
        public GeomData(Collection<Shape> _shapes)
        {
            shapes = _shapes;
            initShapes();
            initPoints();
            initSegments();
            initArcs();
            // Besides building angles, this step fills Segment.points, which isInnerPoint and
            // createSegInSegmentData rely on later.
            initAngles();
            // Shape search runs on its own thread with a 2 second limit. The search can grow
            // exponentially, so it is told to stop after the limit (threads can't be aborted); the
            // second Join waits for the thread to finish before shapeslist is used. Whatever shapes
            // were added before the stop stay in shapeslist.
            Thread thread = new Thread(new ThreadStart(initAdditionalShapes));
            thread.Start();
            if (!thread.Join(2000))
            {
                stopShapeSearch = true;
                thread.Join();
            }
            // These are set after the search thread has finished, so the worker never sees them
            // half-made.
            givenitems = new Collection<Given>();
            proveitems = new Collection<Prove>();
            topic = "";
        }

        #endregion

        #region Init Methods

        /// <summary>
        /// Set by the constructing thread and read by the search thread; volatile makes the write
        /// visible to the worker promptly. It is never reset to false.
        /// </summary>
        private volatile bool stopShapeSearch;

        /// <summary>
        /// Points, segments and labels are skipped. Snapped endpoints are left out of the label, so
        /// a triangle whose endpoints are A, B and C with a snapped point M on one edge is still
        /// labelled "ABC". The label overwrites the input shape's own label.
        /// </summary>
        private void initShapes()
        {
            shapeslist = new SortedList<string, Shape>();

            foreach (Shape shape in shapes)
            {
                if (shape.type != "point" && shape.type != "segment" && shape.type != "label")
                {
                    string label = "";
                    Collection<Point> pointcol = new Collection<Point>();
                    foreach (Point point in shape.points)
                    {
                        if (point.endpoint && !point.snapped)
                        {
                            pointcol.Add(point);
                            label += point.label;
                        }
                    }

                    shape.label = label;

                    if (!shapeslist.ContainsKey(shape.label))
                        shapeslist.Add(shape.label, shape);

                }

            }


        }

        /// <summary>
        /// Gathers every point of every shape, including snapped and non-endpoint points. A vertex
        /// shared by two shapes under one label therefore maps to a single Point object.
        /// </summary>
        private void initPoints()
        {
            points = new SortedList<string, Point>();
            foreach (Shape s in shapes)
            {
                foreach (Point  p in s.points)
                {
                    if (!points.ContainsKey(p.label))
                        points.Add(p.label, p);
                }
            }
        }

        /// <summary>
        /// Produces directed segments in both orientations from three sources: consecutive corner
        /// pairs of each shape, snapped points lying on an edge, and points that record an
        /// intersection with another shape.
        /// </summary>
        private void initSegments()
        {

            segments = new SortedList<string, Segment>();

            foreach (Shape s in shapes)
            {
                // Circles and the solid types produce no segments here; circles are handled by
                // initArcs.
                if (s.type != "point" && s.type != "circle" && s.type != "sphere" && s.type != "cylinder" && s.type != "cone" && 
                    s.type != "box" && s.type != "pyramid")
                {
                    // Only non-snapped endpoints are kept, so p1 and p2 below are corners of the
                    // shape.
                    Collection<Point> pointcol = getEndPoints(s, false);

                    int count;

                    // Open types stop one short, so there is no closing edge. For a polygon, the
                    // last corner pairs with pointcol[0]: corners A, B, C give AB, BC and then CA.
                    if (s.type == "segment" || s.type == "ray" || s.type == "line")
                        count = pointcol.Count - 1;  // only 1 segment
                    else count = pointcol.Count;

                    for (int i = 0; i < count; i++)
                    {
                        Point p1 = pointcol[i];
                        Point p2 = null;

                        // Because pointcol holds no snapped points, the break fires on the first
                        // pass. i stays unchanged and p2 is the next corner, or the first corner
                        // when p1 is the last one. A one-corner polygon pairs p1 with itself.
                        for (; i < count; i++)
                        {
                            if (i < pointcol.Count - 1)
                                p2 = pointcol[i + 1];
                            else p2 = pointcol[0];

                            if (!p2.snapped)
                                break;
                        }

                        // Skips a degenerate self-segment such as "AA" when both ends carry the
                        // same label.
                        if (p1.label != p2.label)
                        {
                            Segment seg = new Segment();
                            seg.startpoint = p1;
                            seg.endpoint = p2;
                            seg.label = p1.label + p2.label;

                            if (!segments.ContainsKey(seg.label))
                                segments.Add(seg.label, seg);

                            Segment seg1 = new Segment();
                            seg1.startpoint = p2;
                            seg1.endpoint = p1;
                            seg1.label = p2.label + p1.label;

                            if (!segments.ContainsKey(seg1.label))
                                segments.Add(seg1.label, seg1);
                        }

                        // Snapped points on the edge from p1 to p2 are linked to both ends and to
                        // each other. Edge AB with snapped M gives AM, MA, BM and MB; a second
                        // snapped point N also adds MN and NM.
                        Collection<Point> snaps = getSnappedPoints(s, p1, p2);

                        if (snaps.Count > 0)
                        {
                            foreach (Point snap in snaps)
                            {
                                if (p1.label != snap.label)
                                {
                                    Segment seg = new Segment();
                                    seg.startpoint = p1;
                                    seg.endpoint = snap;
                                    seg.label = p1.label + snap.label;

                                    if (!segments.ContainsKey(seg.label))
                                        segments.Add(seg.label, seg);

                                    Segment seg1 = new Segment();
                                    seg1.startpoint = snap;
                                    seg1.endpoint = p1;
                                    seg1.label = snap.label + p1.label;

                                    if (!segments.ContainsKey(seg1.label))
                                        segments.Add(seg1.label, seg1);
                                }

                                if (p2.label != snap.label)
                                {
                                    Segment seg = new Segment();
                                    seg.startpoint = p2;
                                    seg.endpoint = snap;
                                    seg.label = p2.label + snap.label;

                                    if (!segments.ContainsKey(seg.label))
                                        segments.Add(seg.label, seg);

                                    Segment seg1 = new Segment();
                                    seg1.startpoint = snap;
                                    seg1.endpoint = p2;
                                    seg1.label = snap.label + p2.label;

                                    if (!segments.ContainsKey(seg1.label))
                                        segments.Add(seg1.label, seg1);
                                }

                                foreach (Point snapin in snaps)
                                {
                                    // The guid and label checks keep a snapped point from being
                                    // paired with itself.
                                    if (snap.guid != snapin.guid && snap.label != snapin.label)
                                    { 
                                        Segment seg = new Segment();
                                        seg.startpoint = snap;
                                        seg.endpoint = snapin;
                                        seg.label = snap.label + snapin.label;

                                        if (!segments.ContainsKey(seg.label))
                                            segments.Add(seg.label, seg);

                                        Segment seg1 = new Segment();
                                        seg1.startpoint = snapin;
                                        seg1.endpoint = snap;
                                        seg1.label = snapin.label + snap.label;

                                        if (!segments.ContainsKey(seg1.label))
                                            segments.Add(seg1.label, seg1);
                                    }
                                }

                            }

                        }

                    }

                    // A point with ixguid is an intersection point. The code gathers the points at
                    // the ends of the edge or edges it lies on into ps, then links the point to
                    // each of them.
                    foreach (Point p in s.points)
                    {
                        if (p.ixguid != null)
                        {
                            Collection<Point> ps = new Collection<Point>();
                            Shape ix = null;

                            // ix stays null when the point names no other shape or that guid is
                            // not in shapes.
                            if (p.ixshapeguid != null)
                                ix = getShape(p.ixshapeguid);

                            if (p.ixindex1 != null)
                            {
                                // ixindex1 is read as an edge of the other shape: its points at
                                // index ixindex1 and at the next index. The index wraps to 0 when
                                // ixindex1 is that shape's last endpoint index, counted with
                                // snapped endpoints included. For example, a shape with 4
                                // endpoints and ixindex1 = 3 gives the points at 3 and 0.
                                if (ix != null && ix.type != "circle")
                                {
                                    Point tpoint = getPoint(p.ixshapeguid, (short)p.ixindex1);
                                    if(tpoint != null)
                                        ps.Add(tpoint);

                                    if ((int)p.ixindex1 == getEndPoints(p.ixshapeguid).Count - 1)
                                        tpoint = getPoint(p.ixshapeguid, 0);

                                    else tpoint = getPoint(p.ixshapeguid, (short)((int)p.ixindex1 + 1));

                                    if(tpoint != null)
                                        ps.Add(tpoint);
 
                                }
                                else
                                {
                                    // With no usable other shape, ixindex1 is read as an edge of
                                    // this shape s. The gathered points are the other points of s
                                    // sharing the same ixindex1, plus the points of s at ixindex1
                                    // and ixindex1+1, wrapping to 0 at the last non-snapped
                                    // corner.
                                    foreach (Point sp in s.points)
                                    {
                                        if (sp.guid != p.guid)
                                        {
                                            if ((int?)sp.ixindex1 == (int?)p.ixindex1)
                                                ps.Add(sp);
                                        }
                                    }

                                    Point tpoint = getPoint(s, (short)p.ixindex1);
                                    if (tpoint != null)
                                        ps.Add(tpoint);

                                    if ((int)p.ixindex1 == pointcol.Count - 1)
                                        tpoint = getPoint(s, 0);

                                    else tpoint = getPoint(s, (short)((int)p.ixindex1 + 1));

                                    if (tpoint != null)
                                        ps.Add(tpoint);
                                }
                            }

                            // ixindex2 is only used when the other shape exists and is not a
                            // circle. Its neighbours are still taken from this shape s by index,
                            // with the same wrap on pointcol.
                            if (p.ixindex2 != null && ix != null && ix.type != "circle")
                            {
                                foreach (Point sp in s.points)
                                {
                                    if (sp.guid != p.guid)
                                    { 
                                        if ((int?)sp.ixindex2 == (int?)p.ixindex2)
                                            ps.Add(sp);
                                    }
                                }

                                Point tpoint = getPoint(s, (short)p.ixindex2);
                                if (tpoint != null)
                                    ps.Add(tpoint);

                                if ((int)p.ixindex2 == pointcol.Count - 1)
                                    tpoint = getPoint(s, 0);

                                else tpoint = getPoint(s, (short)((int)p.ixindex2 + 1));

                                if (tpoint != null)
                                    ps.Add(tpoint);

                            }

                            // Each gathered neighbour with a different label is linked to the
                            // intersection point in both directions.
                            foreach (Point op in ps)
                            {
                                    if (p.label != op.label)
                                    { 
                                        Segment seg = new Segment();
                                        seg.startpoint = p;
                                        seg.endpoint = op;
                                        seg.label = p.label + op.label;

                                        if (!segments.ContainsKey(seg.label))
                                            segments.Add(seg.label, seg);

                                        Segment seg1 = new Segment();
                                        seg1.startpoint = op;
                                        seg1.endpoint = p;
                                        seg1.label = op.label + p.label;

                                        if (!segments.ContainsKey(seg1.label))
                                            segments.Add(seg1.label, seg1);
                                    }

                            }
                        }

                    }

                }
            }

        }
        
        /// <summary>
        /// Only circles produce arcs. The points used are those that are either not endpoints or
        /// are snapped. Every ordered pair of distinct points becomes an arc, so points P, Q, R
        /// give PQ, PR, QP, QR, RP and RQ.
        /// </summary>
        private void initArcs()
        {
            arcs = new SortedList<string, Arc>();

            foreach (Shape s in shapes)
            {
                if (s.type == "circle")
                {
                    Collection<Point> mypointcol = new Collection<Point>();

                    foreach (Point p in s.points)
                    {
                        if (!p.endpoint || p.snapped)
                            mypointcol.Add(p);
                    }

                    foreach (Point p in mypointcol)
                    {
                        foreach (Point pinner in mypointcol)
                        {
                            if (p.guid != pinner.guid)
                            {
                                Arc arc = new Arc();
                                arc.startpoint = p;
                                arc.endpoint = pinner;
                                arc.label = p.label + pinner.label;
                                arc.shape = s;
                                // Arc keys are only two labels, so two circles sharing two
                                // labelled points keep only the first circle's arc.
                                if (!arcs.ContainsKey(arc.label))
                                    arcs.Add(arc.label, arc);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs each segment with every segment touching one of its ends by label, giving an angle
        /// whose point2 is the shared vertex. A pair that is almost straight is not stored as an
        /// angle. Instead, the far point is recorded as lying within s1 when it falls inside s1's
        /// bounding box.
        /// </summary>
        private void initAngles()
        {
            angles = new SortedList<string, Angle>();

            #region Initial Find angles based of segments

            foreach (Segment s1 in segments.Values)
            {
                // getSegments matches by label at either end, so s2 may start or end at the
                // vertex; the label test below picks s2's far end as point3.
                foreach (Segment s2 in getSegments(s1.endpoint))
                {
                    // These two tests drop s2 when it is the same object as s1 or s1's exact
                    // reverse pair, which would not form an angle.
                    if (s1.startpoint != s2.startpoint || s1.endpoint != s2.endpoint)
                    {
                        if (s1.startpoint != s2.endpoint || s1.endpoint != s2.startpoint)
                        {
                            Angle angle = new Angle();

                            angle.point1 = s1.startpoint;
                            angle.point2 = s1.endpoint;

                            if (s1.endpoint.label != s2.startpoint.label)
                                angle.point3 = s2.startpoint;
                            else angle.point3 = s2.endpoint;

                            // Law of cosines at point2: a = |P1P2|, b = |P3P2|, c = |P1P3|, angle
                            // = acos((a²+b²−c²)/(2ab)). For P1=(1,0), P2=(0,0), P3=(0,1): a=1,
                            // b=1, c=√2, (1+1−2)/2 = 0, acos 0 = π/2.
                            double a = Math.Sqrt(Math.Pow(angle.point1.x - angle.point2.x, 2.0) + Math.Pow(angle.point1.y - angle.point2.y, 2.0));
                            double b = Math.Sqrt(Math.Pow(angle.point3.x - angle.point2.x, 2.0) + Math.Pow(angle.point3.y - angle.point2.y, 2.0));
                            double c = Math.Sqrt(Math.Pow(angle.point1.x - angle.point3.x, 2.0) + Math.Pow(angle.point1.y - angle.point3.y, 2.0));
                            double angleInRadians = Math.Acos((a * a + b * b - c * c) / (2.0 * a * b));

                            // Angles within 0.05 rad (about 2.9°) of 0 or π count as collinear. A
                            // zero-length side gives NaN, which fails both comparisons and drops
                            // into the collinear branch.
                            if (Math.Abs(angleInRadians) > .05 && Math.Abs(Math.Abs(angleInRadians) - Math.PI) > .05)
                            {
                                // Both ABC and its mirror CBA are stored, so later code can look
                                // an angle up from either side.
                                angle.label = angle.point1.label + angle.point2.label + angle.point3.label;
                                if (!angles.ContainsKey(angle.label))
                                    angles.Add(angle.label, angle);

                                Angle angle1 = new Angle();
                                angle1.point1 = angle.point3;
                                angle1.point2 = angle.point2;
                                angle1.point3 = angle.point1;
                                angle1.label = angle1.point1.label + angle1.point2.label + angle1.point3.label;

                                if (!angles.ContainsKey(angle1.label))
                                    angles.Add(angle1.label, angle1);
                            }
                            else if((angle.point3.x >= s1.startpoint.x && angle.point3.x <= s1.endpoint.x && angle.point3.y >= s1.endpoint.y && angle.point3.y <= s1.startpoint.y)
                                || (angle.point3.x >= s1.endpoint.x && angle.point3.x <= s1.startpoint.x && angle.point3.y >= s1.startpoint.y && angle.point3.y <= s1.endpoint.y)
                                || (angle.point3.x >= s1.endpoint.x && angle.point3.x <= s1.startpoint.x && angle.point3.y >= s1.endpoint.y && angle.point3.y <= s1.startpoint.y)
                                || (angle.point3.x >= s1.startpoint.x && angle.point3.x <= s1.endpoint.x && angle.point3.y >= s1.startpoint.y && angle.point3.y <= s1.endpoint.y))
                            {
                                // The four clauses test whether point3 lies in s1's bounding box
                                // for each start and end orientation. For s1 from (0,0) to (4,0),
                                // point3 (2,0) passes the last clause (0≤2≤4, 0≤0≤0) and is
                                // recorded in s1.points under its label.
                                if (!s1.points.ContainsKey(angle.point3.label))
                                    s1.points.Add(angle.point3.label, angle.point3);
                            }
                        }
                    }
                }

                // Mirrors the loop above with the vertex at s1's startpoint, so point1 is s1's
                // endpoint. The tests are the same apart from the extra 2π check and a wider box.
                foreach (Segment s2 in getSegments(s1.startpoint))
                {
                    if (s1.startpoint != s2.startpoint || s1.endpoint != s2.endpoint)
                    {
                        if (s1.startpoint != s2.endpoint || s1.endpoint != s2.startpoint)
                        {
                            Angle angle = new Angle();

                            angle.point1 = s1.endpoint;
                            angle.point2 = s1.startpoint;

                            if (s1.startpoint.label != s2.startpoint.label)
                                angle.point3 = s2.startpoint;
                            else angle.point3 = s2.endpoint;

                            double a = Math.Sqrt(Math.Pow(angle.point1.x - angle.point2.x, 2.0) + Math.Pow(angle.point1.y - angle.point2.y, 2.0));
                            double b = Math.Sqrt(Math.Pow(angle.point3.x - angle.point2.x, 2.0) + Math.Pow(angle.point3.y - angle.point2.y, 2.0));
                            double c = Math.Sqrt(Math.Pow(angle.point1.x - angle.point3.x, 2.0) + Math.Pow(angle.point1.y - angle.point3.y, 2.0));
                            double angleInRadians = Math.Acos((a * a + b * b - c * c) / (2.0 * a * b));

                            if (Math.Abs(angleInRadians) > .05 && Math.Abs(Math.Abs(angleInRadians) - Math.PI) > .05
                                && Math.Abs(Math.Abs(angleInRadians) - (Math.PI * 2)) > .05)
                            {
                                angle.label = angle.point1.label + angle.point2.label + angle.point3.label;
                                if (!angles.ContainsKey(angle.label))
                                    angles.Add(angle.label, angle);

                                Angle angle1 = new Angle();
                                angle1.point1 = angle.point3;
                                angle1.point2 = angle.point2;
                                angle1.point3 = angle.point1;
                                angle1.label = angle1.point1.label + angle1.point2.label + angle1.point3.label;

                                if (!angles.ContainsKey(angle1.label))
                                    angles.Add(angle1.label, angle1);
                            }
                            else if ((angle.point3.x >= s1.startpoint.x - 10 && angle.point3.x <= s1.endpoint.x + 10 && angle.point3.y >= s1.endpoint.y - 10 && angle.point3.y <= s1.startpoint.y + 10)
                            || (angle.point3.x >= s1.endpoint.x - 10 && angle.point3.x <= s1.startpoint.x + 10 && angle.point3.y >= s1.startpoint.y - 10 && angle.point3.y <= s1.endpoint.y + 10)
                            || (angle.point3.x >= s1.endpoint.x - 10 && angle.point3.x <= s1.startpoint.x + 10 && angle.point3.y >= s1.endpoint.y - 10 && angle.point3.y <= s1.startpoint.y + 10)
                            || (angle.point3.x >= s1.startpoint.x - 10 && angle.point3.x <= s1.endpoint.x + 10 && angle.point3.y >= s1.startpoint.y - 10 && angle.point3.y <= s1.endpoint.y + 10))
                            {
                                // Here the bounding box is widened by 10 units on every side. For
                                // s1 from (0,0) to (4,0), point3 (5,3) passes because −10 ≤ 5 ≤ 14
                                // and −10 ≤ 3 ≤ 10.
                                if (!s1.points.ContainsKey(angle.point3.label))
                                    s1.points.Add(angle.point3.label, angle.point3);
                            }
                        }
                    }
                }
            }

            #endregion

            #region Find angles single angles with point2
            
            //find single angles where angle2 = that point

            SortedList<string, Angle> singles = new SortedList<string, Angle>();

            // count is the number of other angles at the same vertex. Exactly one means the vertex
            // has only the mirror pair, so the vertex alone names the angle. In a triangle ABC,
            // vertex A has only BAC and CAB. Key order meets "BAC" first, so the single "A" copies
            // point1 B and point3 C.
            foreach (Angle a in angles.Values)
            {
                short count = 0;
                foreach (Angle a1 in angles.Values)
                {
                    if (a.label != a1.label && a.point2.label == a1.point2.label)
                        count++;
                }

                if(count == 1)
                {
                    Angle a1 = new Angle();
                    a1.point1 = a.point1;
                    a1.point2 = a.point2;
                    a1.point3 = a.point3;
                    a1.label = a.point2.label;

                    if(!singles.ContainsKey(a1.label))
                        singles.Add(a1.label, a1);
                }
            }

            // Added in a separate pass because changing angles while the counting loop enumerates
            // it would throw.
            foreach (Angle a in singles.Values)
            {
                if (!angles.ContainsKey(a.label))
                    angles.Add(a.label, a);
            }

            #endregion

        }

        /// <summary>
        /// Runs on the worker thread. The search only starts when there are fewer than 25 angles;
        /// otherwise shapeslist keeps just the drawn shapes. Each angle seeds a walk whose path
        /// starts with that angle's point1.
        /// </summary>
        private void initAdditionalShapes()
        {
                if (angles.Count < 25)
                {
                    foreach (Angle a1 in angles.Values)
                    {
                        Dictionary<string, Point> points1 = new Dictionary<string, Point>();
                        points1.Add(a1.point1.label, a1.point1);
                        findShapes(a1, a1.point1.label, points1);
                    }                   
                }
        }

        /// <summary>
        /// Depth-first walk along chained angles. Each step moves on to an angle whose first two
        /// points are the current angle's last two. _points is the path so far, copied per branch
        /// so sibling branches don't share points. The walk closes when point3 returns to
        /// startlabel. For BAC from path {B}, the next angle ACB ends at B; the path becomes {B, A,
        /// C} and is stored as triangle "BAC".
        /// </summary>
        private void findShapes(Angle _angle, string startlabel, Dictionary<string, Point> _points)
        {
            foreach (Angle innerangle in findAngles(_angle))
            {
                // Returns only from this level; each enclosing level meets the flag on its next
                // iteration, so the whole recursion unwinds soon after the stop.
                if (stopShapeSearch)
                    return;
                Dictionary<string, Point> newpoints = new Dictionary<string, Point>();
                foreach (Point pc in _points.Values)
                {
                    newpoints.Add(pc.label, pc);
                }

                // A point3 already on the path, or lying within a path segment, ends this branch.
                // It becomes a shape only when that point is the start.
                if (newpoints.ContainsKey(innerangle.point3.label) || isInnerPoint(innerangle.point3, newpoints))
                {
                    if (innerangle.point3.label == startlabel)
                    {
                        // innerangle's first two points equal _angle's point2 and point3, so
                        // adding these two completes the path's last vertices.
                        if (!newpoints.ContainsKey(_angle.point2.label))
                            newpoints.Add(_angle.point2.label, _angle.point2);
                        if (!newpoints.ContainsKey(_angle.point3.label))
                            newpoints.Add(_angle.point3.label, _angle.point3);

                        bool addshape = false;
                        foreach(Point p in newpoints.Values)
                        {
                            // A path point recorded as lying inside a path edge or its closing
                            // edge means the walk is not a proper polygon, so no shape is added.
                            if(isInnerPoint(p, newpoints, true))
                            {
                                addshape = true;
                                break;
                            }
                        }

                        if (!addshape)
                        {


                            Shape s = new Shape();
                            string s1 = "";
                            s.points = normalizePoints(newpoints);

                            foreach (Point p in s.points)
                            {
                                s1 += p.label;
                            }
                            s.label = s1;

                            // A point count with no case leaves type as the new Shape had it; the
                            // add below is skipped when that is null or empty.
                            switch (newpoints.Count)
                            {
                                case 3:
                                    s.type = "triangle";
                                    break;
                                case 4:
                                    s.type = "quadrilateral";
                                    break;
                                case 5:
                                    s.type = "pentagon";
                                    break;
                                case 6:
                                    s.type = "hexagon";
                                    break;
                                case 7:
                                    s.type = "heptagon";
                                    break;
                                case 8:
                                    s.type = "octagon";
                                    break;
                            }

                            // The label follows the dictionary's enumeration order. The same
                            // polygon reached from another start can get another label, such as
                            // "ACB", and is then stored again under that key.
                            if (!shapeslist.ContainsKey(s.label) && !String.IsNullOrEmpty(s.type))
                                shapeslist.Add(s.label, s);
                        }
                    }
                }
                else
                {
                    // Extends the path with the current vertex. Recursion only goes deeper while
                    // the path has fewer than 5 points, which bounds the depth of the search.
                    if (!newpoints.ContainsKey(innerangle.point1.label))
                        newpoints.Add(innerangle.point1.label, innerangle.point1);

                    if(newpoints.Count < 5)
                        findShapes(innerangle, startlabel, newpoints);
                }
            }
        }

        /// <summary>
        /// Copies the dictionary's values into an array in enumeration order, with no reordering.
        /// </summary>
        private Point[] normalizePoints(Dictionary<string, Point> _points)
        {
            Point[] ps = new Point[_points.Count];
            short ncount = 0;

            foreach (Point p in _points.Values)
            {
                ps[ncount++] = p;
            }

            return ps;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the angles that continue the walk: from angle B-A-C, the angles A-C-x. Each call
        /// scans all angles.
        /// </summary>
        private Collection<Angle> findAngles(Angle _angle)
        {
            Collection<Angle> anglecol = new Collection<Angle>();
            foreach (Angle angle in angles.Values)
            {
                if (_angle.point2.label == angle.point1.label && _angle.point3.label == angle.point2.label)
                    anglecol.Add(angle);
            }

            return anglecol;
        }

        /// <summary>
        /// Segments leaving where _segment ends, excluding one that runs straight back to its
        /// start; ends are compared by reference, not by label.
        /// </summary>
        private Collection<Segment> findSegments(Segment _segment)
        {
            Collection<Segment> segmentcol = new Collection<Segment>();
            foreach(Segment seg in segments.Values)
            {
                if (_segment.endpoint == seg.startpoint && _segment.startpoint != seg.endpoint)
                    segmentcol.Add(seg);
            }

            return segmentcol;
        }

        /// <summary>
        /// Walks consecutive path points in enumeration order and returns true when _point was
        /// recorded in the points of the segment between them, in either direction. With closepath
        /// it also checks the closing edge from last to first. It then checks, for each triple
        /// including the two that wrap around, whether the middle point lies on the segment joining
        /// its neighbours. With closepath the path needs at least three points, since the
        /// wrap-around checks read from1 and innerSeg.
        /// </summary>
        private bool isInnerPoint(Point _point, Dictionary<string, Point> _points, bool closepath = false)
        {
            Point from = null;
            Point to = null;
            Point from1 = null;
            Point to1 = null;
            Point innerSeg = null;

            foreach (Point p in _points.Values)
            {
                if (to != null)
                    from = to;

                to = p;

                if (from != null)
                {
                    string label1 = from.label + to.label;
                    if (segments.ContainsKey(label1) && segments[label1].points.ContainsKey(_point.label))
                        return true;

                    string label2 = to.label + from.label;
                    if (segments.ContainsKey(label2) && segments[label2].points.ContainsKey(_point.label))
                        return true;
                }
                else to1 = to;

            }

            // After the first loop, to is the last point and to1 the first, so these two tests
            // cover the closing edge.
            if (closepath)
            {
                string label1 = to.label + to1.label;
                if (segments.ContainsKey(label1) && segments[label1].points.ContainsKey(_point.label))
                    return true;

                string label2 = to1.label + to.label;
                if (segments.ContainsKey(label2) && segments[label2].points.ContainsKey(_point.label))
                    return true;

                from = null;
                to = null;
                to1 = null;

                // from, from1 and to trail as a window of three consecutive points. The first
                // point is held in to1 and the second in innerSeg, so the triples that wrap past
                // the end can be tested after the loop.
                foreach (Point p in _points.Values)
                {
                    if (from1 != null)
                        from = from1;
                    if (to != null)
                        from1 = to;

                    to = p;

                    if (from != null && from1 != null)
                    {
                        string innerlabel1 = from.label + to.label;
                        if (segments.ContainsKey(innerlabel1) && segments[innerlabel1].points.ContainsKey(from1.label))
                            return true;

                        string innerlabel2 = to.label + from.label;
                        if (segments.ContainsKey(innerlabel2) && segments[innerlabel2].points.ContainsKey(from1.label))
                            return true;
                    }
                    else if (to1 == null)
                    {
                        to1 = to;
                    }
                    else innerSeg = to;

                }

                // Tests whether the last point lies between the second-to-last and the first.
                string endlabel1 = from1.label + to1.label;
                if (segments.ContainsKey(endlabel1) && segments[endlabel1].points.ContainsKey(to.label))
                    return true;

                string endlabel2 = to1.label + from1.label;
                if (segments.ContainsKey(endlabel2) && segments[endlabel2].points.ContainsKey(to.label))
                    return true;

                // Tests whether the first point lies between the last and the second.
                string seglabel1 = to.label + innerSeg.label;
                if (segments.ContainsKey(seglabel1) && segments[seglabel1].points.ContainsKey(to1.label))
                    return true;

                string seglabel2 = innerSeg.label + to.label;
                if (segments.ContainsKey(seglabel2) && segments[seglabel2].points.ContainsKey(to1.label))
                    return true;

            }

            return false;
        }

        /// <summary>
        /// Linear scan; a null guid returns null without scanning, and the first shape with a
        /// matching guid wins.
        /// </summary>
        public Shape getShape(string guid)
        {
            if (guid != null)
            {
                foreach (Shape s in shapes)
                {
                    if (s.guid == guid)
                        return s;
                }
            }

            return null;

        }

        /// <summary>
        /// Returns the first shape holding a point with that guid, or null if there is none.
        /// </summary>
        public Shape getShapeByPointGUID(string guid)
        {
            foreach (Shape s in shapes)
            {
                foreach (Point p in s.points)
                {
                    if (p.guid == guid)
                        return s;
                }
            }

            return null;

        }

        /// <summary>
        /// Returns the first point across all shapes with that guid, or null.
        /// </summary>
        public Point getPoint(string guid)
        {
            foreach (Shape s in shapes)
            {
                foreach (Point p in s.points)
                {
                    if (p.guid == guid)
                        return p;
                }
            }

            return null;
        }

        /// <summary>
        /// The lifted comparison means a point with a null index never matches.
        /// </summary>
        public Point getPoint(Shape shape, short index)
        {

            foreach (Point p in shape.points)
            {
                if ((int?)p.index == (int)index)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Returns null both when no shape has the guid and when no point has the index.
        /// </summary>
        public Point getPoint(string guid, short index)
        {
            Shape shape = getShape(guid);

            if (shape != null)
            {
                foreach (Point p in shape.points)
                {
                    if (p.index == (int)index)
                        return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps the shape's point order. Passing false drops snapped endpoints, leaving only the
        /// corners.
        /// </summary>
        public Collection<Point> getEndPoints(Shape shape, bool includesnappedpoints = true)
        {
            Collection<Point> pc = new Collection<Point>();

            foreach (Point p in shape.points)
            {
                if (p.endpoint)
                {
                    if (includesnappedpoints || !p.snapped)
                        pc.Add(p);
                }
            }

            return pc;

        }

        /// <summary>
        /// Returns an empty collection, not null, when the guid matches no shape.
        /// </summary>
        public Collection<Point> getEndPoints(string guid, bool includesnappedpoints = true)
        {
            Collection<Point> pc = new Collection<Point>();
            Shape shape = getShape(guid);

            if (shape != null)
            {
                foreach (Point p in shape.points)
                {
                    if (p.endpoint)
                    {
                        if (includesnappedpoints || !p.snapped)
                            pc.Add(p);
                    }
                }
            }

            return pc;

        }

        /// <summary>
        /// Collects points across all shapes whose ixguid equals the argument; a null argument
        /// matches points whose ixguid is null.
        /// </summary>
        public Collection<Point> getIntersectionPoints(string ixguid)
        {
            Collection<Point> pc = new Collection<Point>();

            foreach (Shape s in shapes)
            {
                foreach (Point p in s.points)
                {
                    if (p.ixguid == ixguid)
                        pc.Add(p);
                }
            }

            return pc;
        }

        /// <summary>
        /// When endpoint.index is above 0, only snapped points with index strictly between the two
        /// ends are kept. For start 0 and end 2, a snapped point at 1 is kept. A closing edge back
        /// to index 0, or a null index, takes every snapped point after startpoint.
        /// </summary>
        public Collection<Point> getSnappedPoints(Shape shape, Point startpoint, Point endpoint)
        {
            Collection<Point> pc = new Collection<Point>();

            foreach (Point p in shape.points)
            {
                if (endpoint.index > 0)
                {
                    if (p.snapped && (int?)p.index > (int?)startpoint.index && (int?)p.index < (int?)endpoint.index)
                        pc.Add(p);

                }
                else if (p.snapped && (int?)p.index > (int?)startpoint.index)
                    pc.Add(p);

            }

            return pc;
        }

        /// <summary>
        /// Matches by label at either end. Segments are stored in both directions, so each
        /// connection appears twice.
        /// </summary>
        public Collection<Segment> getSegments(Point point)
        {
            Collection<Segment> segs = new Collection<Segment>();

            foreach (Segment s in segments.Values)
            {
                if (s.startpoint.label == point.label || s.endpoint.label == point.label)
                    segs.Add(s);
            }

            return segs;

        }

        /// <summary>
        /// True as soon as any shape has one of the solid types.
        /// </summary>
        public bool is3d()
        {
            foreach (Shape s in shapes)
            {
                if (s.type == "sphere" || s.type == "box" || s.type == "cylinder" || s.type == "cone" || s.type == "pyramid")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A given matches when its shape, operator and helper are all equal under == to an
        /// existing item's.
        /// </summary>
        public bool givenExists(Given _given)
        {
            foreach (Given g in givenitems)
            {
                if (g.shape == _given.shape && g._operator == _given._operator && g.helper == _given.helper)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Compares names with ==, so a null name matches any segment whose name is null.
        /// </summary>
        public bool segmentNameExists(string name)
        {
            foreach (Segment s in segments.Values)
            {
                if (s.name == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Point order is ignored: a drawn shape, counted by its non-snapped endpoints, or a found
        /// shape matches when it has the same number of points and each of its labels appears in
        /// _shape. For example, "ABC" matches "CAB".
        /// </summary>
        private bool shapeExists(Shape _shape)
        {
            foreach (Shape s in shapes)
            {
                Collection<Point> pc = getEndPoints(s, false);

                if (pc.Count == _shape.points.Length)
                {
                    bool bln = false;
                    foreach (Point p in pc)
                    {
                        bln = false;

                        foreach (Point p1 in _shape.points)
                        {
                            if (p.label == p1.label)
                            {
                                bln = true;
                                break;
                            }
                        }

                        if (bln == false)
                            break;
                    }

                    if (bln == true)
                        return true;

                }

            }

            foreach (Shape s in shapeslist.Values)
            {
                if (s.points.Length == _shape.points.Length)
                {
                    bool bln = false;
                    foreach (Point p in s.points)
                    {
                        bln = false;

                        foreach (Point p1 in _shape.points)
                        {
                            if (p.label == p1.label)
                            {
                                bln = true;
                                break;
                            }
                        }

                        if (bln == false)
                            break;
                    }

                    if (bln == true)
                        return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Same name test as for segments, over arcs.
        /// </summary>
        public bool arcNameExists(string name)
        {
            foreach (Arc a in arcs.Values)
            {
                if (a.name == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same name test, over angles.
        /// </summary>
        public bool angleNameExists(string name)
        {
            foreach (Angle a in angles.Values)
            {
                if (a.name == name)
                    return true;
            }

            return false;
        }

        #endregion

        #region  Shape Data Members

        /// <summary>
        /// Sorts the input shapes' labels into per-type lists. Types not listed, triangles
        /// included, are not added here. It appends without clearing, so each call adds the labels
        /// again.
        /// </summary>
        private void getShapeData()
        {
            foreach (Shape s in shapes)
            {
                if (s.type == "square")
                    squares.Add(s.label);

                else if (s.type == "rectangle")
                    rectangles.Add(s.label);

                else if (s.type == "circle")
                    circles.Add(s.label);

                else if (s.type == "quadrilateral")
                    quadrilaterals.Add(s.label);

                else if (s.type == "pentagon")
                    pentagons.Add(s.label);

                else if (s.type == "hexagon")
                    hexagons.Add(s.label);

                else if (s.type == "heptagon")
                    heptagons.Add(s.label);

                else if (s.type == "octagon")
                    octagons.Add(s.label);
            }
        }
        
        /// <summary>
        /// Holds facts of the form "M within AB", filled by createSegInSegmentData.
        /// </summary>
        public Collection<string> segmentInSegment = new Collection<string>();
        public Collection<string> triangles = new Collection<string>();
        public Collection<string> quadrilaterals = new Collection<string>();
        public Collection<string> squares = new Collection<string>();
        public Collection<string> rectangles = new Collection<string>();
        public Collection<string> circles = new Collection<string>();
        public Collection<string> pentagons = new Collection<string>();
        public Collection<string> hexagons = new Collection<string>();
        public Collection<string> heptagons = new Collection<string>();
        public Collection<string> octagons = new Collection<string>();

        /// <summary>
        /// Maps a user-given name to the label key of a segment or angle; the first name added
        /// keeps its entry.
        /// </summary>
        public Dictionary<string, string> labelsToShapeName = new Dictionary<string, string>();

        /// <summary>
        /// For every segment key and every point recorded in its points by initAngles, it appends a
        /// "P within AB" fact. Both directions are separate keys, so a point can yield both "M
        /// within AB" and "M within BA". The list is never cleared.
        /// </summary>
        public void createSegInSegmentData()
        {
            foreach (string segkey in segments.Keys)
            {
                foreach (string ikey in segments[segkey].points.Keys)
                {
                    segmentInSegment.Add(ikey + " within " + segkey);
                }
            }

        }

        /// <summary>
        /// Segments are processed before angles, so when a segment and an angle share a name, the
        /// segment's label is the one kept.
        /// </summary>
        public void associateLabels()
        {
            foreach (string key in segments.Keys)
            {
                Segment s = segments[key];
                if (!String.IsNullOrEmpty(s.name) && !(labelsToShapeName.ContainsKey(s.name)))
                    labelsToShapeName.Add(s.name, key);
            }

            foreach (string key in angles.Keys)
            {
                Angle a = angles[key];
                if (!String.IsNullOrEmpty(a.name) && !(labelsToShapeName.ContainsKey(a.name)))
                    labelsToShapeName.Add(a.name, key);
            }
        }

        #endregion
    }
    #endregion
}
