/*
 * Treats a chemical reaction as an equation string and reads its molecules side by side. The
 * constructor turns "=>" into "=" and drops the state markers (+g), (+s), (+l), (+aq) and any
 * leading "+" before the base class parses the text. The side properties wrap that side's text in
 * a new ChemExpr on every read. The other methods rebuild the "=>" form or compare element counts
 * across the sides.
 */
using System;

using Solver.Equations;

namespace Solver
{
	class ChemEquation : EquationStr
	{
		public ChemEquation(string str):base(str.Replace("=>", "=").Replace("(+g)", "").Replace("(+s)", "").Replace("(+l)", "").Replace("(+aq)", "").TrimStart("+".ToCharArray()))
		{
		}

		/// <summary>
		/// Joins each side's formatted molecules around "=&gt;", then strips "+" from the very
		/// start and from just after the arrow so each side begins with a molecule.
		/// </summary>
		public string strFormat()
		{
			string retstr="";
			foreach (Molecule mole in leftsideC.getMolecules())
			{
				retstr+=mole.strFormatted();
			}
			retstr+="=>";
			foreach (Molecule mole in rightsideC.getMolecules())
			{
				retstr+=mole.strFormatted();
			}
			retstr=retstr.TrimStart("+".ToCharArray());
			retstr=retstr.Replace("=>+","=>");
			return retstr;
		}

		/// <summary>
		/// Counts are compared as text for each element key on the left side, so an element that
		/// appears only on the right is not checked.
		/// </summary>
		public bool isBalanced()
		{
			bool retbool=true;
			System.Collections.Hashtable lsElem=leftsideC.getEachElement();
			System.Collections.Hashtable rsElem=rightsideC.getEachElement();
			foreach (string k in lsElem.Keys)
			{
				if (!(Convert.ToString(lsElem[k])==Convert.ToString(rsElem[k])))
				{
					retbool=false;
				}
			}
			return retbool;
		}

		public ChemExpr leftsideC
		{
			get
			{
				return new ChemExpr(LeftSide.str);
			}
		}
		public ChemExpr rightsideC
		{
			get
			{
				return new ChemExpr(RightSide.str);
			}
		}

		/// <summary>
		/// Adds the count of each atom term whose text, with its count and "+" removed, equals
		/// element, so an "O2" term adds 2 toward "O".
		/// </summary>
		public double atomCountLeftSide(string element)
		{
			double retd=0;
			foreach (Molecule molc in leftsideC.getMolecules())
			{
				foreach (ExprStr atom in molc.getMoleculesElements())
				{
					if (atom.str.Replace(atom.numerator.valu.str,"").Replace("+","")==element)
					{
						retd+=atom.numerator.valu.toDecimal();
					}
				}
			}
			return retd;
		}

		public double atomCountRightSide(string element)
		{
			double retd=0;
			foreach (Molecule molc in rightsideC.getMolecules())
			{
				foreach (ExprStr atom in molc.getMoleculesElements())
				{
					if (atom.str.Replace(atom.numerator.valu.str,"").Replace("+","")==element)
					{
						retd+=atom.numerator.valu.toDecimal();
					}
				}
			}
			return retd;
		}
	}
}
