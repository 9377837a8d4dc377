/*
 * Wraps a DrawingData (gD) and point data (drawDat) to find drawing elements by id. It also lists
 * the ways an angle or a segment can be split into a sum of smaller parts. Both setup methods scan
 * every point key and look up the resulting segment and angle names through gD. They then recurse
 * into each part, so each entry in the result is a list of ids. The id lookups return null for an
 * unknown id.
 */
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
					// The segment that is returned is pointed at this drawing's data first.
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
		/// For angle ABC with vertex B, each point P whose segment PB passes angIsInBetween adds
		/// the pair of angle ids ABP and CBP, keeping those that exist. Each existing part is then
		/// expanded recursively, and every sum found for it is appended to a copy of the pair.
		/// </summary>
		public ArrayList setupAngleSumToCreate(int angId)
		{
			AngleStr angleStr = this.get_angle(angId);
			ArrayList sums = new ArrayList();
			// Gives the angle a reference back to this drawing before its own checks run.
			angleStr.topDraw = this;
			foreach (string pointKey in this.drawDat.points.Keys)
			{
				// A point key carries the point name before its first comma. Only that name is
				// used, and empty names are skipped.
				string pointName = pointKey.Split(new char[]
				{
					','
				})[0];
				if (!(pointName == ""))
				{
					int segmentId = this.gD.getSegmentId(pointName + angleStr.pivotPoint);
					SegmentStr segment = this.get_segment(segmentId);
					if (segmentId != 0)
					{
						double approxAngle = 0.0;
						approxAngle = segment.get_approxAngle(angleStr.pivotPoint);
						if (angleStr.angIsInBetween(approxAngle))
						{
							int leftAngleId = 0;
							int rightAngleId = 0;
							leftAngleId = this.gD.getAngleId(angleStr.leftPoint + angleStr.pivotPoint + pointName);
							rightAngleId = this.gD.getAngleId(angleStr.rightPoint + angleStr.pivotPoint + pointName);
							ArrayList parts = new ArrayList();
							if (leftAngleId != 0)
							{
								parts.Add(leftAngleId);
							}
							if (rightAngleId != 0)
							{
								parts.Add(rightAngleId);
							}
							// The pair is added even when neither angle exists, which gives an
							// empty entry.
							sums.Add(parts);
							if (leftAngleId != 0)
							{
								foreach (object subSum in this.setupAngleSumToCreate(leftAngleId))
								{
									// Each sub-result gets its own copy of parts, so entries do not
									// merge one another's ids.
									ArrayList leftExpansion = (ArrayList)parts.Clone();
									foreach (object id in ((ArrayList)subSum))
									{
										int subAngleId = (int)id;
										leftExpansion.Add(subAngleId);
									}
									sums.Add(leftExpansion);
								}
							}
							if (rightAngleId != 0)
							{
								foreach (object subSum in this.setupAngleSumToCreate(rightAngleId))
								{
									ArrayList rightExpansion = (ArrayList)parts.Clone();
									foreach (object id in ((ArrayList)subSum))
									{
										int subAngleId = (int)id;
										rightExpansion.Add(subAngleId);
									}
									sums.Add(rightExpansion);
								}
							}
						}
					}
				}
			}
			return sums;
		}

		/// <summary>
		/// For segment AB, each point P that checkIfPointOnSegment accepts adds the ids of BP and
		/// AP, keeping those that exist. Each part is then expanded the same way as in the angle
		/// version. A point that gives no existing parts still adds an empty entry.
		/// </summary>
		public ArrayList setupSegmentSumToCreate(int segId)
		{
			SegmentStr segment = this.get_segment(segId);
			ArrayList sums = new ArrayList();
			string pointName = null;
			foreach (string pointKey in this.drawDat.points.Keys)
			{
				pointName = pointKey.Split(new char[]
				{
					','
				})[0];
				if (segment.checkIfPointOnSegment(pointName))
				{
					ArrayList parts = new ArrayList();
					int segmentId = this.gD.getSegmentId(segment.endPoint2 + pointName);
					int segmentId2 = this.gD.getSegmentId(segment.endPoint1 + pointName);
					if (segmentId != 0)
					{
						parts.Add(segmentId);
					}
					if (segmentId2 != 0)
					{
						parts.Add(segmentId2);
					}
					sums.Add(parts);
					if (segmentId != 0)
					{
						foreach (object subSum in this.setupSegmentSumToCreate(segmentId))
						{
							ArrayList firstExpansion = (ArrayList)parts.Clone();
							foreach (object id in ((ArrayList)subSum))
							{
								int subSegmentId = (int)id;
								firstExpansion.Add(subSegmentId);
							}
							sums.Add(firstExpansion);
						}
					}
					if (segmentId2 != 0)
					{
						foreach (object subSum in this.setupSegmentSumToCreate(segmentId2))
						{
							ArrayList secondExpansion = (ArrayList)parts.Clone();
							foreach (object id in ((ArrayList)subSum))
							{
								int subSegmentId = (int)id;
								secondExpansion.Add(subSegmentId);
							}
							sums.Add(secondExpansion);
						}
					}
				}
			}
			return sums;
		}
	}
}
