/*
 * Solves a percent word problem given as a comma-separated record. The constructor strips the
 * markers and every "+" sign, takes the first field as the problem type and the rest as values,
 * and solve sends type "1" to percentOf. percentOf finds the unknown "Q" among the first three
 * values, writes the set-up equation, merges the simplification steps from PolyOper and ends with
 * a line that puts the result back into the statement. Any other type, or a record with no "Q",
 * yields an empty step holder.
 */
using System.Collections;
using Solver.Core;
using Solver.Input;

namespace Solver
{
	/// <summary>
	/// Solves word problems that begin with <+v>
	/// 1,a,b,?
	/// ?=(_)% of (_)
	/// </summary>
	internal class WordProblems
	{
		private readonly string[] vals;
		private readonly ProblemInfo probInfo;
		private readonly string type = "";

		public WordProblems(string ins, ProblemInfo pInfo)
		{
			ins = ins.Replace("<+V>", "").Replace("<+v>", "").Replace("+", "").Replace("<P>", "").Replace("<p>", "");
			string InputWP = ins;
			int count = 0;
			var Input = new ArrayList();
			type = InputWP.Split(',')[0];
			probInfo = pInfo;
			foreach (var s in InputWP.Split(','))
			{
				if (count == 0)
				{
					type = s;
				}
				else
				{
					Input.Add(s);
				}

				count++;
			}

			// vals has one slot more than there are values, left null. Example: "<+v>1,Q,50,20"
			// gives type "1" and vals "Q", "50", "20", null.
			vals = new string[Input.Count + 1];
			for (int v = 0; v <= Input.Count - 1; v++)
			{
				vals[v] = Input[v].ToString();
			}
		}


		public StepHolder solve()
		{
			var ReturnSteps = new StepHolder();
			switch (type)
			{
				case "1":
					ReturnSteps.merge(percentOf());
					break;
			}

			return ReturnSteps;
		}

		private StepHolder percentOf()
		{
			var ReturnSteps = new StepHolder();
			string tempStr;
			string tempStr2;
			string stepPoly ="";
			string expl;

			// Unknown percent: with vals "Q", "50", "20" the set-up is "?%=20/50*100".
			if (vals[0] == "Q")
			{
				stepPoly = "?%";
				tempStr = vals[2] + @"/" + vals[1] + "*100";
				expl = "To find out what % #" + vals[2] + "# is of #" + vals[1] + "#, divide #" + vals[2] + "# by #" + vals[1] + "# and mulitply by #100#.";
				ReturnSteps.add(stepPoly + "=" + tempStr, expl, "", "");
				// startPoly holds the left side while the simplification steps are merged and is
				// cleared before the substituted final line.
				ReturnSteps.startPoly = stepPoly + "=";
				StepHolder steps2 = new PolyOper(tempStr, probInfo).simplify(false);
				ReturnSteps.merge(steps2);
				tempStr2 = steps2.last + "% of " + vals[1] + "=" + vals[2];
				ReturnSteps.startPoly = "";
				ReturnSteps.add(tempStr2, "Substitute the result back into the original expression.", "", "");
			}
			else if (vals[1] == "Q")
			{
				// Unknown whole: with vals "20", "Q", "5" the set-up is "?=5/(20/100)".
				stepPoly = "?";
				tempStr = vals[2] + @"/(" + vals[0] + "/100)";
				expl = "To find the value that #" + vals[2] + "# is #" + vals[0] + "%# of, divide #" + vals[2] + "# by #" + vals[0] + "# and divide the percentage by #100# to convert it to a fraction.";
				ReturnSteps.add(stepPoly + "=" + tempStr, expl, "", "");
				ReturnSteps.startPoly = stepPoly + "=";
				StepHolder steps2 = new PolyOper(tempStr, probInfo).simplify(false);
				ReturnSteps.merge(steps2);
				tempStr2 = vals[0] + "% of " + steps2.last + "=" + vals[2];
				ReturnSteps.startPoly = "";
				ReturnSteps.add(tempStr2, "Substitute the result back into the original expression.", "", "");
			}
			else if (vals[2] == "Q")
			{
				// Unknown part: with vals "20", "50", "Q" the set-up is "?=20/100*50".
				stepPoly = "?";
				tempStr = vals[0] + @"/100*" + vals[1];
				expl = "To find out what value is #" + vals[0] + "# of #" + vals[1] + "#, convert the percent to a fraction by dividing by #100# and multiplying by #" + vals[1] + "#.";
				ReturnSteps.add(stepPoly + "=" + tempStr, expl, "", "");
				ReturnSteps.startPoly = stepPoly + "=";
				StepHolder steps2 = new PolyOper(tempStr, probInfo).simplify(false);
				ReturnSteps.merge(steps2);
				tempStr2 = vals[0] + "% of " + vals[1] + "=" + steps2.last;
				ReturnSteps.startPoly = "";
				ReturnSteps.add(tempStr2, "Substitute the result back into the original expression.", "", "");
			}

			return ReturnSteps;
		}
	} // end WordProblems 
}
