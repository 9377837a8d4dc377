/*
 * Measures how many proof steps a result depends on by following each step's uses back through
 * topL's proof steps. buildStepsStart gathers a step and every step it relies on. The identify
 * methods set topL from the given drawing, then keep the start step whose set is smallest.
 */
using System;
using System.Collections;
using System.Linq;
using Solver.General;
using Solver.Input;

namespace Solver
{
	internal class GeomOperBase
	{
		/// <summary>
		/// Only sets smaller than 50 count, and 0 is returned when there is none. The strict test
		/// means that on a tie the earlier start step is kept.
		/// </summary>
		public int identifyShortestUses(ArrayList startStepIds, ref DrawingStr topDraw)
		{
			ArrayList arrayList = new ArrayList();
			int num = 50;
			int result = 0;
			this.topL = topDraw;
			foreach (object obj in startStepIds)
			{
				int stepId = (int)obj;
				arrayList = this.buildStepsStart(stepId, num, 0);
				if (arrayList.Count < num)
				{
					num = arrayList.Count;
					result = stepId;
				}
			}
			return result;
		}

		public int identifyShortestUsesReturnNumberofSteps(int stepId, ref DrawingStr topDraw)
		{
			return this.identifyShortestUsesReturnNumberofSteps(new ArrayList
			{
				stepId
			}, ref topDraw);
		}

		/// <summary>
		/// Returns the smallest set size, or 999 for an empty list.
		/// </summary>
		public int identifyShortestUsesReturnNumberofSteps(ArrayList startStepIds, ref DrawingStr topDraw)
		{
			ArrayList arrayList = new ArrayList();
			int num = 999;
			this.topL = topDraw;
			foreach (object obj in startStepIds)
			{
				int stepId = (int)obj;
				arrayList = this.buildStepsStart(stepId, num, 0);
				if (arrayList.Count < num)
				{
					num = arrayList.Count;
				}
			}
			return num;
		}

		/// <summary>
		/// cur counts the steps added, and the walk stops once cur passes min, so large sets are
		/// cut short. Each recursive call gets its own copy of cur. The result is the ids without
		/// duplicates, sorted, and including stepId.
		/// </summary>
		public ArrayList buildStepsStart(int stepId, int min, int cur)
		{
			ArrayList arrayList = new ArrayList();
			ProofStep proofStep = this.topL.gD.getProofStep(stepId);
			arrayList.Add(stepId);
			foreach (object obj in proofStep.uses)
			{
				string stepId2 = (string)obj;
				if (cur > min)
				{
					break;
				}
				foreach (object obj2 in this.buildStepsStart(Convert.ToInt16(stepId2), min, cur))
				{
					int num = (int)obj2;
					if (!arrayList.Contains(num))
					{
						arrayList.Add(num);
						cur++;
					}
					if (cur > min)
					{
						break;
					}
				}
			}
			arrayList.Sort();
			return arrayList;
		}

		internal ProblemInfo probInfo = new ProblemInfo();

		public DrawingStr topL;
	}
}
