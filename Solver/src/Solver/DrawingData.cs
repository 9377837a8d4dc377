/*
 * Keeps the proof steps and the segment, angle and shape lists for a geometry drawing, and finds
 * element ids by name. Each proof step gets a 1-based id equal to its position, so getProofStep
 * can turn an id straight into a list index. Removing only from the end keeps that match. The name
 * lookups return 0 when nothing matches. The segment, angle and triangle lists are not created
 * here and must be assigned before a lookup runs.
 */
using System;
using System.Collections;
using Solver.General;
using Solver.Input;

namespace Solver
{
	internal class DrawingData
	{
		public ArrayList _proofSteps = new ArrayList();

		public ArrayList _segments;

		public ArrayList _angles;

		public ArrayList relations = new ArrayList();

		public ArrayList _triangles;

		public ArrayList _quad = new ArrayList();

		public ArrayList _traps = new ArrayList();

		public ArrayList _rect = new ArrayList();

		public ArrayList _rhombus = new ArrayList();

		public ArrayList _square = new ArrayList();

		public ArrayList _pent = new ArrayList();

		public ArrayList _hex = new ArrayList();

		public ArrayList _hept = new ArrayList();

		public ArrayList _oct = new ArrayList();

		public int addProofStep(string statement, string reason, string expl, int uses)
		{
			// Turns the single step number into the comma-list form used by the string overload.
			return this.addProofStep(statement, reason, expl, Convert.ToString(uses));
		}

		/// <summary>
		/// uses is a comma-separated list of earlier step ids, and empty entries are skipped, so
		/// "3,,5" records 3 and 5. The explanation is cleaned before it is stored. Returns the new
		/// step's id.
		/// </summary>
		public int addProofStep(string statement, string reason, string expl, string uses)
		{
			ProofStep proofStep = new ProofStep();
			proofStep.statement = statement;
			proofStep.explanation = StepHolder.cleanOutputStep(expl, false, true);
			proofStep.reason = reason;
			if (uses != "")
			{
				foreach (string useId in uses.Split(new char[]
				{
					','
				}))
				{
					if (useId != "")
					{
						proofStep.addUse(useId);
					}
				}
			}
			// The id equals the list position plus one. This holds only while steps are removed
			// from the end.
			proofStep.id = this._proofSteps.Count + 1;
			this._proofSteps.Add(proofStep);
			return this._proofSteps.Count;
		}

		public void removeLastProofStep()
		{
			this._proofSteps.RemoveAt(this._proofSteps.Count - 1);
		}

		public ProofStep getProofStep(int id)
		{
			ProofStep result;
			// Ids outside 1..Count return a new, empty ProofStep instead of throwing.
			if (id <= this._proofSteps.Count & id > 0)
			{
				result = (ProofStep)this._proofSteps[id - 1];
			}
			else
			{
				result = new ProofStep();
			}
			return result;
		}

		public int getSegmentId(string segName)
		{
			int result = 0;
			// Underscores are removed before matching. When several segments match, the last one's
			// id is kept.
			segName = segName.Replace("_", "");
			foreach (object obj in this._segments)
			{
				SegmentStr segmentStr = (SegmentStr)obj;
				if (segmentStr.isSameSegment(segName))
				{
					result = segmentStr.id;
				}
			}
			return result;
		}

		public int getAngleId(string angName)
		{
			int result = 0;
			// A single letter left after removing the angle tag is taken as the vertex. The first
			// angle with that pivot, or whose altname equals the input, wins.
			if (angName.Replace("<ANGLE>", "").Length == 1)
			{
				foreach (object obj in this._angles)
				{
					AngleStr angleStr = (AngleStr)obj;
					if (angleStr.pivotPoint == angName.Replace("<ANGLE>", "") || angName == angleStr.altname)
					{
						result = angleStr.id;
						break;
					}
				}
			}
			else
			{
				// Longer names get the angle tag if they lack it and are matched forwards or
				// backwards, so ABC and CBA find the same angle. The last match is kept.
				if (angName.IndexOf("<ANGLE>") < 0)
				{
					angName = "<ANGLE>" + angName;
				}
				foreach (object obj2 in this._angles)
				{
					AngleStr angleStr2 = (AngleStr)obj2;
					string reversedName = "<ANGLE>" + angleStr2.rightPoint + angleStr2.pivotPoint + angleStr2.leftPoint;
					string forwardName = "<ANGLE>" + angleStr2.leftPoint + angleStr2.pivotPoint + angleStr2.rightPoint;
					if (angleStr2.name == angName | reversedName == angName | forwardName == angName)
					{
						result = angleStr2.id;
					}
				}
			}
			return result;
		}

		public int getTriangleId(string triName)
		{
			int result = 0;
			foreach (object obj in this._triangles)
			{
				TriStr triStr = (TriStr)obj;
				int matchId = triStr.id;
				string letters = triStr.name.Replace("<TRIANGLE>", "");
				// A triangle matches when every letter of its stored name appears in the request,
				// in any order, so CAB finds ABC. The first match is returned.
				for (int i = 0; i < letters.Length; i++)
				{
					char c = letters[i];
					if (triName.Replace("<TRIANGLE>", "").IndexOf(c) < 0)
					{
						matchId = 0;
					}
				}
				if (matchId != 0)
				{
					result = matchId;
					break;
				}
			}
			return result;
		}
	}
}
