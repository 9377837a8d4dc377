using System;
using System.Collections;
using System.Text.RegularExpressions;

using Solver.BasicMath;
using Solver.Core;
using Solver.Input;

namespace Solver
{
	/// <summary>
	/// Wrapper class for different kinds of chemistry and math problems
	/// </summary>
	internal class Solutions
	{
		public ArrayList acids = new ArrayList();
		public ArrayList bases = new ArrayList();

		/// <summary>
		/// A string arraylist representing the acids
		/// </summary>
		public ArrayList sacid = new ArrayList();

		/// <summary>
		/// A String ArrayList holding string representation of the bases
		/// </summary>
		public ArrayList sbases = new ArrayList();

		/// <summary>
		/// The unmodified problem string
		/// </summary>
		public string prob;

		/// <summary>
		/// The input parameters for this solutions problem
		/// </summary>
		public ProblemInfo probInfo;

		/// <summary>
		/// A String representing the molecule involved in the problem 
		/// </summary>
		public string molecule;

		/// <summary>
		/// A volume string
		/// </summary>
		public string v;

		/// <summary>
		/// A mass string
		/// </summary>
		public string m;

		/// <summary>
		/// A constructer
		/// </summary>
		/// <param name="str">
		/// Unmodified problem string
		/// </param>
		/// <param name="pinfo">
		/// Problem parameters
		/// </param>
		public Solutions(string str, ProblemInfo pinfo)
		{
			// The corner brackets mark subscripts in step text such as F「w」; they are removed so
			// the regex patterns below see plain text.
			prob = str.Replace("「", "")
				.Replace("」", "");
			probInfo = pinfo;
		}

		/// <summary>
		/// Finds the concentration of a molecule in a solvent and returns the steps
		/// </summary>
		/// <returns>
		/// Returns the steps
		/// </returns>
		public StepHolder concentration()
		{
			var wrapperMsg = new StepHolder();
			string temp = "";

			if (!prob.Contains("*{10}<E>"))
			{
				// Regex.Replace wraps the first captured group in SPLIT markers, so element [1] of
				// the split is that group; if the pattern does not match, the split has one
				// element and [1] throws.
				m = Regex.Split(Regex.Replace(prob, "concentration of ([0-9.0kg]+) .*", "SPLIT$1SPLIT"), "SPLIT")[1];
				molecule = Regex.Split(Regex.Replace(prob, "of ([A-Za-z0-9]+) in", "SPLIT$1SPLIT"), "SPLIT")[1];
			}
			else
			{
				// In the scientific-notation form the whole text before the marker is taken as m
				// and trimmed down further once the formula weight is known.
				m = Regex.Split(Regex.Replace(prob, "concentration of ([0-9.0kg]+) .*", "SPLIT$1SPLIT"), "SPLIT")[0];
				molecule = Regex.Split(Regex.Replace(prob, "of ([A-Za-z0-9]+) in", "SPLIT$1SPLIT"), "SPLIT")[1];
			}
			// The captured volume keeps its unit letters, for example "250mL"; mL becomes a
			// division by 1000 and the L is stripped when substituting.
			v = Regex.Split(Regex.Replace(prob, "in ([0-9\\.Llmd]+)", "SPLIT$1SPLIT"), "SPLIT")[1];

			temp = "F「w」CV=m";
			wrapperMsg.add(temp, "Use the equation #F「w」CV=m# where #C# is concentration in molar, #V# is the volume, and #m# is the mass of solute, and #F「w」# is the formula weight of the solute.",
						   "");

			temp = "C=m/(VF「w」)";
			wrapperMsg.add(temp, "Solve the equation for #C#.", "");

			// moleMass leaves the formula weight on the right side of the last step, so the steps
			// must be merged before rightSide is read.
			wrapperMsg.merge(new MoleculeOper(molecule, probInfo).moleMass());
			wrapperMsg.startPoly = "C=";
			string f = wrapperMsg.rightSide()
				.Replace("g", "");
			StepHolder c;

			if (prob.Contains("*{10}<E>"))
			{

				// Keeps only the text after the question prefix and before the first g, leaving
				// the bare number with its exponent marker.
				m = m.Replace("Find the concentration of", ",")
					.Split(new[] { ',' })[1].Replace("g", ",")
					.Split(new[] { ',' })[0];

				// Turns the markup into a form ScientificStr reads; for example "2.5*10<E>3"
				// becomes "2.5*10^+3".
				m = m.Replace("<E>", "^+")
					.Replace("<e>", "^")
					.Replace("{", "")
					.Replace("}", "");

				var v = new ScientificStr(m);

				// The custom format writes the value as plain digits with no exponent, so 2.5 with
				// exponent 3 becomes "2500".
				string r = (v.Val.ToDouble() * Math.Pow(10, v.Exp.toDecimal())).ToString("####################################.###########################################");

				wrapperMsg.add(r + "/((" + this.v.Replace("mL", "/1000").Replace("L", "") + ")(" + f + "))", "Substitute in the known values.", "");
			}
			else
			{
				wrapperMsg.add(m.Replace("g", "").Replace("Find the concentration of", "") + "/((" + this.v.Replace("mL", "/1000").Replace("L", "") + ")(" + f + "))", "Substitute in the known values.", "");
			}
			// rightSide now returns the substituted fraction just added, which is what gets
			// simplified.
			c = new PolyOper(wrapperMsg.rightSide(), probInfo).simplify(false);
			c.CreateMoreSteps("Evaluate the formula.");
			wrapperMsg.merge(c);
			return wrapperMsg;

		}

		/// <summary>
		/// Finds the mass of the solutes in a solution and returns the steps
		/// </summary>
		/// <returns>
		/// The steps of the solution
		/// </returns>
		public StepHolder massOfSolute()
		{
			var wrapperMsg = new StepHolder();
			string temp = null;

			// The marker is turned into a space so the patterns, which rely on spaces around "of",
			// can match.
			prob = prob.Replace("<N>", " ");
			// A molarity such as "0.5M" becomes "0.5#mol#/#L#" so UnitSimplify can cancel the
			// units.
			m = Regex.Split(Regex.Replace(prob, "of ([0-9M\\.]+) ", "SPLIT$1SPLIT"), "SPLIT")[1].Replace("M", "#mol#/#L#");
			molecule = Regex.Split(Regex.Replace(prob, " of ([A-Za-z0-9\\(\\)]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			// The unit is wrapped in # marks so it is handled as a unit rather than a variable.
			v = Regex.Split(Regex.Replace(prob, "is in ([0-9\\.]+)([Llmd]+)", "SPLIT$1#$2#SPLIT"), "SPLIT")[1];

			temp = "m=F「w」CV";
			wrapperMsg.add(temp, "Use the equation #m=F「w」CV# where #C# is concentration in molar, #V# is the volume, and #m# is the mass of solute, and #F「w」# is the formula weight of the solute.",
						   "");

			wrapperMsg.merge(new MoleculeOper(molecule, probInfo).moleMass());

			string r = wrapperMsg.rightSide()
				.Replace("g", "#g#") + "/#mol#";
			wrapperMsg.startPoly = "m=";


			temp = r + "*" + m + "*" + v;

			// A volume in millilitres gets a 1 L per 1000 mL factor so the litres cancel against
			// mol/L; for example 250 mL gives 0.25 L.
			if (v.IndexOf("mL") >= 0)
			{
				temp += "*1#L#/1000#mL#";
			}

			wrapperMsg.add(temp, "Substitute in the known values", "");

			StepHolder z = new UnitSimplify(temp, probInfo).Simplify();
			z.CreateMoreSteps("Evaluate the expression.");
			wrapperMsg.merge(z);

			return wrapperMsg;
		}

		/// <summary>
		/// Finds the steps to determine the number of moles in a solution
		/// </summary>
		/// <returns>
		/// The steps of the solution
		/// </returns>
		public StepHolder molesOfSolute()
		{
			var wrapperMsg = new StepHolder();
			string temp = null;

			// Same parsing as in massOfSolute, but the volume phrase here is "are in" rather than
			// "is in", and the <N> marker is not replaced first.
			m = Regex.Split(Regex.Replace(prob, "of ([0-9M\\.]+) ", "SPLIT$1SPLIT"), "SPLIT")[1].Replace("M", "#mol#/#L#");
			molecule = Regex.Split(Regex.Replace(prob, " of ([A-Za-z0-9\\(\\)]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			v = Regex.Split(Regex.Replace(prob, "are in ([0-9\\.]+)([Llmd]+)", "SPLIT$1#$2#SPLIT"), "SPLIT")[1];
			temp = "n=CV";

			wrapperMsg.add(temp, "Use the equation #n=CV# where #C# is concentration in molar, #V# is the volume, and #n# is the number of moles of solute.", "");

			wrapperMsg.startPoly = "n=";

			temp = m + "*" + v;

			if (v.IndexOf("mL") >= 0)
			{
				temp = temp + "*1#L#/1000#mL#";
			}

			wrapperMsg.add(temp, "Substitute in the known values", "");

			StepHolder z = new UnitSimplify(temp, probInfo).Simplify();
			z.CreateMoreSteps("Evaluate the expression.");
			wrapperMsg.merge(z);
			return wrapperMsg;
		}
	}
}
