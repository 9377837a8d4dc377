using System;
using System.Collections;
using Solver.General;
using Solver.Input;

namespace Solver
{
	internal class DrawingStr
	{
		public DrawingData gD;

		public GeomData drawDat;

		private ProblemInfo probInfo = new ProblemInfo();

		public bool[] angleChange = new bool[6];

		public ArrayList segments
		{
			get
			{
				return this.gD._segments;
			}
		}

		public ArrayList triangles
		{
			get
			{
				return this.gD._triangles;
			}
		}

		public ArrayList angles
		{
			get
			{
				return this.gD._angles;
			}
		}

		public ArrayList quadrilaterals
		{
			get
			{
				return this.gD._quad;
			}
		}

		public SegmentStr get_segment(int id)
		{
			foreach (object obj in this.gD._segments)
			{
				SegmentStr segmentStr = (SegmentStr)obj;
				if (segmentStr.id == id)
				{
					// The returned segment is bound to this drawing's data.
					segmentStr.gD = this.gD;
					return segmentStr;
				}
			}
			return null;
		}

		public AngleStr get_angle(int id)
		{
			AngleStr result;
			foreach (object obj in this.angles)
			{
				AngleStr angleStr = (AngleStr)obj;
				if (angleStr.id == id)
				{
					result = angleStr;
					return result;
				}
			}
			result = null;
			return result;
		}

		public TriStr get_triangle(int id)
		{
			TriStr result;
			foreach (object obj in this.triangles)
			{
				TriStr triStr = (TriStr)obj;
				if (triStr.id == id)
				{
					result = triStr;
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// For every point whose segment to the pivot falls inside the angle, the two sub-angles
		/// are collected and expanded recursively. Each result entry is a list of angle ids that
		/// together make up angId.
		/// </summary>
		public ArrayList setupAngleSumToCreate(int angId)
		{
			AngleStr angleStr = this.get_angle(angId);
			ArrayList arrayList = new ArrayList();
			// A null id throws here, since get_angle returns null when no angle matches.
			angleStr.topDraw = this;
			foreach (string text in this.drawDat.points.Keys)
			{
				string text2 = text.Split(new char[]
				{
					','
				})[0];
				// Keys of the form "name,..." have the name taken, and empty names are skipped.
				if (!(text2 == ""))
				{
					int segmentId = this.gD.getSegmentId(text2 + angleStr.pivotPoint);
					SegmentStr segment = this.get_segment(segmentId);
					if (segmentId != 0)
					{
						double num = 0.0;
						num = segment.get_approxAngle(angleStr.pivotPoint);
						if (angleStr.angIsInBetween(num))
						{
							int angleId = 0;
							int angleId2 = 0;
							angleId = this.gD.getAngleId(angleStr.leftPoint + angleStr.pivotPoint + text2);
							angleId2 = this.gD.getAngleId(angleStr.rightPoint + angleStr.pivotPoint + text2);
							ArrayList arrayList2 = new ArrayList();
							if (angleId != 0)
							{
								arrayList2.Add(angleId);
							}
							if (angleId2 != 0)
							{
								arrayList2.Add(angleId2);
							}
							arrayList.Add(arrayList2);
							ArrayList arrayList3 = (ArrayList)arrayList2.Clone();
							if (angleId != 0)
							{
								foreach (object obj in this.setupAngleSumToCreate(angleId))
								{
									foreach (object obj2 in ((ArrayList)obj))
									{
										int num2 = (int)obj2;
										// The same accumulating list is appended once per
										// sub-result, so the entries share one list instance.
										arrayList3.Add(num2);
									}
									arrayList.Add(arrayList3);
								}
							}
							ArrayList arrayList4 = (ArrayList)arrayList2.Clone();
							if (angleId2 != 0)
							{
								foreach (object obj3 in this.setupAngleSumToCreate(angleId2))
								{
									foreach (object obj4 in ((ArrayList)obj3))
									{
										int num3 = (int)obj4;
										arrayList4.Add(num3);
									}
									arrayList.Add(arrayList4);
								}
							}
						}
					}
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Same decomposition for segments. Every point on the segment splits it into two parts,
		/// and each part is broken down recursively.
		/// </summary>
		public ArrayList setupSegmentSumToCreate(int segId)
		{
			SegmentStr segment = this.get_segment(segId);
			ArrayList arrayList = new ArrayList();
			// arrayList2 is created once for all points, so the ids from each split accumulate in
			// it.
			ArrayList arrayList2 = new ArrayList();
			string text = null;
			foreach (string text2 in this.drawDat.points.Keys)
			{
				text = text2.Split(new char[]
				{
					','
				})[0];
				if (segment.checkIfPointOnSegment(text))
				{
					int segmentId = this.gD.getSegmentId(segment.endPoint2 + text);
					int segmentId2 = this.gD.getSegmentId(segment.endPoint1 + text);
					if (segmentId != 0)
					{
						arrayList2.Add(segmentId);
					}
					if (segmentId2 != 0)
					{
						arrayList2.Add(segmentId2);
					}
					arrayList.Add(arrayList2);
					ArrayList arrayList3 = (ArrayList)arrayList2.Clone();
					if (segmentId != 0)
					{
						foreach (object obj in this.setupSegmentSumToCreate(segmentId))
						{
							foreach (object obj2 in ((ArrayList)obj))
							{
								int num = (int)obj2;
								arrayList3.Add(num);
							}
							arrayList.Add(arrayList3);
						}
					}
					ArrayList arrayList4 = (ArrayList)arrayList2.Clone();
					if (segmentId2 != 0)
					{
						foreach (object obj3 in this.setupSegmentSumToCreate(segmentId2))
						{
							foreach (object obj4 in ((ArrayList)obj3))
							{
								int num2 = (int)obj4;
								arrayList4.Add(num2);
							}
							arrayList.Add(arrayList4);
						}
					}
				}
			}
			return arrayList;
		}
	}
}
