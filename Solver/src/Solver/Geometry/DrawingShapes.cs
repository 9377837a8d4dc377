using System.Collections.Generic;

namespace Solver
{
    /// <summary>
    /// A point of a drawn shape, as the drawing sends it: its label and position, whether it is an
    /// end point or a point snapped onto a side, its place in the shape (index), and, for an
    /// intersection point, the intersection it belongs to (ixguid), the other shape (ixshapeguid)
    /// and the sides it lies on (ixindex1 on the other shape or this one, ixindex2 on this one).
    /// </summary>
    public class Point
    {
        public string label { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public string guid { get; set; }
        public short? index { get; set; }
        public bool endpoint { get; set; }
        public bool snapped { get; set; }
        public string ixguid { get; set; }
        public string ixshapeguid { get; set; }
        public short? ixindex1 { get; set; }
        public short? ixindex2 { get; set; }
    }

    /// <summary>
    /// A drawn shape: its type ("point", "segment", "line", "ray", "circle", "triangle", ...), its
    /// points in drawing order and its label.
    /// </summary>
    public class Shape
    {
        public string guid { get; set; }
        public string type { get; set; }
        public string label { get; set; }
        public Point[] points { get; set; }
    }

    /// <summary>
    /// A segment between two points of the drawing, in one direction; points holds, by label,
    /// the points found to lie on it.
    /// </summary>
    public class Segment
    {
        public string label { get; set; }
        public Point startpoint { get; set; }
        public Point endpoint { get; set; }
        public string name { get; set; }
        public string measure { get; set; }
        public SortedList<string, Point> points { get; set; }

        public Segment()
        {
            points = new SortedList<string, Point>();
        }
    }

    /// <summary>
    /// A fact the user gives about the drawing, e.g. shape "Segment AB", _operator "is congruent
    /// to", helper "Segment CD".
    /// </summary>
    public class Given
    {
        public string shape { get; set; }
        public string _operator { get; set; }
        public string helper { get; set; }
    }

    /// <summary>
    /// A fact the user asks to have proved, written as a Given is.
    /// </summary>
    public class Prove
    {
        public string shape { get; set; }
        public string _operator { get; set; }
        public string helper { get; set; }
    }
}
