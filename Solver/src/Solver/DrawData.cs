/*
 * Groups the elements of a drawing into separate untyped lists, one for each kind of element:
 * segments, nested segments, points, circles, arcs, points on circles, angles and polygons by side
 * count. Two more lists hold the given and prove statements. Every list starts empty.
 */
using System.Collections;
using Solver.General;
using Solver.Input;

namespace Solver
{
	public class DrawData
	{
		public ArrayList Segments = new ArrayList();
		public ArrayList SegmentWithinSegment = new ArrayList();
		public ArrayList Points = new ArrayList();
		public ArrayList PointsAvailable = new ArrayList();
		public ArrayList Circles = new ArrayList();
		public ArrayList Arcs = new ArrayList();
		public ArrayList PointsOnCircle = new ArrayList();
		public ArrayList Angles = new ArrayList();
		public ArrayList Triangles = new ArrayList();
		public ArrayList Quadrilaterals = new ArrayList();
		public ArrayList Pentagons = new ArrayList();
		public ArrayList Hexagons = new ArrayList();
		public ArrayList Heptagons = new ArrayList();
		public ArrayList Octagons = new ArrayList();
		public ArrayList Given = new ArrayList();
		public ArrayList Prove = new ArrayList();
	}
}
