using System;
using System.Collections;
using System.Text.RegularExpressions;

using Solver.BasicMath;
using Solver.Core;
using Solver.Input;

namespace Solver
{
	/// <summary>
	/// A wrapper class for different kinds of chemistry and math problems
	/// </summary>
	internal class StoichiometryOper
	{
		private readonly ProblemInfo probInfo;

		/// <summary>
		/// The chemical equation to deal with
		/// </summary>
		public ChemEquation ceq;

		/// <summary>
		/// A MoleculeWeightStr of the molecules in the reaction
		/// </summary>
		public MoleculeWeightStr cm;

		/// <summary>
		/// The molecule to find the mass of
		/// </summary>
		public Molecule find;

		/// <summary>
		/// Mass or volume
		/// </summary>
		public string oper;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="str">
		/// Unedited input chemical problem
		/// </param>
		/// <param name="pInfo">
		/// The parsed input parameters
		/// </param>
		public StoichiometryOper(string str, ProblemInfo pInfo)
		{
			probInfo = pInfo;
			string problem = str.Replace("<n>", "")
				.Replace("「", "")
				.Replace("」", "");
			// Keeps only the formula text right after "Using the formula", made of letters,
			// digits, =, + and >.
			ceq = new ChemEquation(Regex.Replace(problem, "Using the formula ([a-zA-Z0-9\\=\\+\\>]+).*$", "$1"));
			// The pattern swaps the two words around "is", so the molecule name ends up after the
			// given value in the string handed to MoleculeWeightStr.
			cm = new MoleculeWeightStr(Regex.Split(Regex.Replace(problem, "([A-Za-z0-9]+) is ([A-Za-z0-9]+)", "SPLIT$2 $1SPLIT"), "SPLIT")[1]);
			find = new Molecule(Regex.Split(Regex.Replace(problem, "find the [a-z]* of ([A-Za-z0-9]+)", "SPLIT$1SPLIT"), "SPLIT")[1]);
			// The word after "find the" chooses the quantity, such as mass or volume.
			oper = Regex.Split(Regex.Replace(problem, "find the ([a-z]*) of", "SPLIT$1SPLIT"), "SPLIT")[1];
		}

		/// <summary>
		/// Returns an empty set of steps
		/// </summary>
		/// <returns>
		///  Returns the steps
		/// </returns>
		public StepHolder twoMoles()
		{
			var wrapperMsg = new StepHolder();

			return wrapperMsg;
		}

		/// <summary>
		/// Balances the chemical equation
		/// </summary>
		/// <returns>
		///  Returns the steps
		/// </returns>
		public StepHolder checkBalanace()
		{
			var wrapperMsg = new StepHolder();
			wrapperMsg.merge(new ChemEquationOper(ceq.str, probInfo).balance());
			// An empty last step means balancing produced no new equation, so the parsed one is
			// kept.
			if (wrapperMsg.last != "")
			{
				ceq = new ChemEquation(wrapperMsg.last);
			}
			return wrapperMsg;
		}

		/// <summary>
		/// Finds the mass
		/// </summary>
		/// <returns>
		///  Returns the steps
		/// </returns>
		public StepHolder findMass()
		{
			var wrapperMsg = new StepHolder();
			wrapperMsg.merge(checkBalanace());

			var masses = new Hashtable();
			var coef = new Hashtable();
			// Coefficients are keyed by formula without its coefficient; a molecule on both sides,
			// or twice on one side, makes Hashtable.Add throw.
			foreach (Molecule j in ceq.leftsideC.getMolecules())
			{
				coef.Add(j.strNoCoef, j.coefficient());
				// Molar masses are computed only for the given and the wanted molecule, since only
				// they enter the proportion.
				if (j.strNoCoef == cm.molecule.str | j.strNoCoef == find.str)
				{
					StepHolder s = new MoleculeOper(j.strFormatted(), probInfo).moleMass();
					wrapperMsg.merge(s);
					masses.Add(j.strNoCoef, new Mass(s.rightSide()).strFormat);
				}
			}

			foreach (Molecule j in ceq.rightsideC.getMolecules())
			{
				coef.Add(j.strNoCoef, j.coefficient());
				if (j.strNoCoef == cm.molecule.str | j.strNoCoef == find.str)
				{
					StepHolder s1 = new MoleculeOper(j.strFormatted(), probInfo).moleMass();
					wrapperMsg.merge(s1);
					masses.Add(j.strNoCoef, new Mass(s1.rightSide()).strFormat);
				}
			}

			string eq = null;
			// The proportion is given mass over coefficient times molar mass equals x over the
			// same for the wanted molecule; for example 10/(2*5)=x/(1*20) gives x=20.
			eq = cm.massVal.strFormat + "/(" + Convert.ToString(coef[cm.molecule.strNoCoef]) + "*" +
			           Convert.ToString(masses[cm.molecule.str]) + ")=x/(" + Convert.ToString(coef[find.strNoCoef]) + "*" +
			           Convert.ToString(masses[find.str]) + ")";
			// Spaces are removed because the expression is parsed as a single token string.
			eq = eq.Replace(" ", "");
			// The # unit markers are dropped only from the displayed step; the solver still gets
			// the marked units.
			wrapperMsg.add(eq.Replace("#", ""), "Setup a proportion for the reaction based on the ratio of molar mass to mass for each molecule.",
						   "");

			wrapperMsg.merge(new UnitSimplify(eq, probInfo).Solve("x"));
			return wrapperMsg;
		}

		/// <summary>
		/// Finds the volume of the molecule in a chemical equation
		/// </summary>
		/// <returns>
		/// Returns the steps
		/// </returns>
		public StepHolder findVolume()
		{
			var wrapperMsg = new StepHolder();
			wrapperMsg.merge(checkBalanace());

			var coef = new Hashtable();
			foreach (Molecule i in ceq.leftsideC.getMolecules())
			{
				coef.Add(i.strNoCoef, i.coefficient());
			}

			foreach (Molecule i in ceq.rightsideC.getMolecules())
			{
				coef.Add(i.strNoCoef, i.coefficient());
			}

			string eq = null;
			// For volumes the molar mass cancels and only the coefficients set the ratio; for
			// example 6 L with coefficients 2 and 3 gives x=9 L.
			eq = cm.massVal.strFormat + "/" + Convert.ToString(coef[cm.molecule.strNoCoef]) + "=x/" +
			     Convert.ToString(coef[find.strNoCoef]);
			eq = eq.Replace(" ", "");
			wrapperMsg.add(eq.Replace("#", ""), "Setup a proportion for the molecule on the right and left sides of the reaction, which is the ratio of the given volume to the equation coefficients.", "");

			wrapperMsg.merge(new UnitSimplify(eq, probInfo).Solve("x"));
			return wrapperMsg;
		}
	}

	/// <summary>
	/// Creates a wrapper for solution questions
	/// </summary>
	internal class WordMolecule
	{
		public string str;

		public WordMolecule(string moleculeName)
		{
			str = moleculeName;
		}

		public StepHolder findMolecule(string n)
		{
			return new StepHolder();
		}

		public StepHolder findName(string mol)
		{
			return new StepHolder();
		}
	}

	/// <summary>
	/// A class to represent a complex number: z = x + iy
	/// A complex number is split into an input a real part and imaginary part
	/// Imaginary part should be of the form b * i where b is real
	/// </summary>
	internal class ComplexNumber
	{
		private readonly float _r;

		private readonly float _i;

		public ComplexNumber(float real, float imag)
		{
			_r = real;
			_i = imag;
		}

		/// <summary>
		/// Defines the real part of the complex number a + bi as a
		/// </summary>
		/// <returns>
		/// Returns _r, which is the real part of the complex number
		/// </returns>
		public float real
		{
			get
			{
				return _r;
			}
		}

		/// <summary>
		///  Defines the imaginary part of the complex number a + bi as b
		/// </summary>
		/// <returns>
		///  Returns b* i, which is the imaginary part of the complex number.
		/// </returns>
		public float imag
		{
			get
			{
				return _i;
			}
		}

		/// <summary>
		/// Determines if the two complex numbers are equal
		/// Returns true if the two imaginary parts and the real parts
		/// of the complex numbers are equal.
		/// </summary>
		/// <param name="c">
		/// type: ComplexNumber
		/// </param>
		/// <returns>
		/// type: Boolean
		/// </returns>
		public bool equal(ComplexNumber c)
		{
			// Both parts are rounded to the shared precision before comparing so that float
			// round-off does not make equal values differ.
			if (Math.Round(c.real, General.Variables.GRoundVar) == Math.Round(_r, General.Variables.GRoundVar) &
			    Math.Round(c.imag, General.Variables.GRoundVar) == Math.Round(_i, General.Variables.GRoundVar))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines the sum of two complex numbers
		/// </summary>
		/// <param name="c">
		/// type: ComplexNumber
		/// </param>
		/// <returns>
		/// type: ComplexNumber
		/// </returns>
		public ComplexNumber add(ComplexNumber c)
		{
			float goal = 0;
			float tempG = c.real + _r;
			goal = _i + c.imag;
			return new ComplexNumber(tempG, goal);
		}

		/// <summary>
		/// Determines the difference of two complex numbers
		/// </summary>
		/// <param name="c">
		/// type: ComplexNumber
		/// </param>
		/// <returns>
		/// type: ComplexNumber
		/// </returns>
		public ComplexNumber subtract(ComplexNumber c)
		{
			float goal = 0;
			float tempG = _r - c.real;
			goal = _i - c.imag;
			return new ComplexNumber(tempG, goal);
		}

		/// <summary>
		/// Determines the product of two complex numbers
		/// </summary>
		/// <param name="c">
		/// type: ComplexNumber
		/// </param>
		/// <returns>
		/// type: ComplexNumber
		/// </returns>
		public ComplexNumber multiply(ComplexNumber c)
		{
			float goal = 0;
			// (a+bi)(c+di) = (ac - bd) + (ad + bc)i, since i squared is -1.
			float tempG = c.real * _r - 1 * _i * c.imag;
			goal = _r * c.imag + c.real * _i;
			return new ComplexNumber(tempG, goal);
		}

		/// <summary>
		/// Determines the quotient of two imaginary numbers, A/B
		/// </summary>
		/// <param name="c">
		/// type: ComplexNumber
		/// </param>
		/// <returns>
		/// type: ComplexNumber
		/// </returns>
		public ComplexNumber divideBy(ComplexNumber c)
		{
			float goal = 0;
			float tempG = 0;
			ComplexNumber tempB = null;
			// Multiplying by the conjugate makes the divisor real: (c+di)(c-di) = c² + d².
			ComplexNumber cTemp = c.complexConj();
			ComplexNumber tempA = multiply(cTemp);
			tempB = c.multiply(cTemp);
			// A zero divisor gives a zero denominator, so float division yields NaN or infinity
			// instead of throwing.
			goal = tempA.real / tempB.real;
			tempG = tempA.imag / tempB.real;
			return new ComplexNumber(goal, tempG);
		}

		/// <summary>
		/// Determines the complex conjugate of a complex number
		/// </summary>
		/// <returns>
		/// type: ComplexNumber
		/// </returns>
		public ComplexNumber complexConj()
		{
			float goal = 0;
			float tempG = _r;
			goal = -1 * _i;
			return new ComplexNumber(tempG, goal);
		}
	}
}
