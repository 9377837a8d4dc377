/*
 * Splits a comma-separated problem string into mole amounts, the formula written after each
 * amount, and equation terms. breakdown walks the pieces from args in order and sorts them into
 * the lists. The numbered properties then return the first or second entry of each list as text.
 */
using System;
using System.Collections;

namespace Solver
{
	class ChemBreakdown : ProblemBreakdown
	{
		public ArrayList moles = new ArrayList();
		public ArrayList sym = new ArrayList();
		public ArrayList eq = new ArrayList();
		public ArrayList molecules=new ArrayList();
		public ArrayList mass=new ArrayList();

		public ChemBreakdown(string str):base (str, new ProductName())
		{
		}

		/// <summary>
		/// A piece containing "mol" is a mole amount and marks the following piece as its formula.
		/// For example, "2 mol,H2O,A=B" puts "2 mol" in moles, "H2O" in sym and "A=B" in eq. A
		/// piece right after an amount goes to sym even if it contains "=", and a piece matching no
		/// rule is dropped.
		/// </summary>
		public void breakdown()
		{
			bool isNext=false;
			foreach (string k in args)
			{
				if (k.IndexOf("mol")>=0)
				{
					moles.Add(k);
					isNext=true;
				}
				else if (isNext)
				{
					isNext=false;
					sym.Add(k);
				}
				else if (k.IndexOf("=")>=0)
				{
					eq.Add(k);
				}
			}
		}

		/// <summary>
		/// Rebuilt from probin on every read with no trimming, so pieces keep any spaces around the
		/// commas.
		/// </summary>
		public ArrayList args
		{
			get
			{
				ArrayList retAr=new ArrayList();
				foreach (string k in probin.Split(Convert.ToChar(",")))
				{
					retAr.Add(k);
				}
				return retAr;
			}
		}

		public string moles1
		{
			get
			{
				// Each numbered accessor returns that item once the list holds at least that many,
				// otherwise an empty string.
				if (moles.Count>=1)
				{
					return Convert.ToString(moles[0]);
				}
				return "";
			}
		}

		public string moles2
		{
			get
			{
				if (moles.Count>=2)
				{
					return Convert.ToString(moles[1]);
				}
				return "";
			}
		}

		public string moles1sym
		{
			get
			{
				if (sym.Count>=1)
				{
					return Convert.ToString(sym[0]);
				}
				return "";
			}
		}

		public string moles2sym
		{
			get
			{
				if (sym.Count>=2)
				{
					return Convert.ToString(sym[1]);
				}
				return "";
			}
		}

		public string molecules1
		{
			get
			{
				if (molecules.Count>=1)
				{
					return Convert.ToString(molecules[0]);
				}
				return "";
			}
		}

		public string molecules2
		{
			get
			{
				if (molecules.Count>=2)
				{
					return Convert.ToString(molecules[1]);
				}
				return "";
			}
		}

		public string mass1
		{
			get
			{
				if (mass.Count>=1)
				{
					return Convert.ToString(mass[0]);
				}
				return "";
			}
		}

		public string mass2
		{
			get
			{
				if (mass.Count>=2)
				{
					return Convert.ToString(mass[1]);
				}
				return "";
			}
		}

	}
}
