/*
 * Works out whether one acid or base solution is strong or weak and builds the worked steps for
 * its pH. The constructor splits the problem text into a concentration and a formula. It also
 * fills fixed tables: weak acids with Ka, weak bases with Kb, and lists of strong acid and strong
 * base formulas. ph checks the formula against those tables in a set order and, for the first
 * match, adds step strings and explanations to a StepHolder. It uses PolyOper to simplify the
 * arithmetic before taking the base-10 logarithm.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Solver.Input;
using Solver.Core;

namespace Solver
{
	class AcidBases
	{
		/// <summary>
		/// Problem text with each occurrence of "solution" removed.
		/// </summary>
		public string prob;
		public ProblemInfo probInfo;
		/// <summary>
		/// Concentration text and formula, parsed from the first two space-separated words of the
		/// input.
		/// </summary>
		public string moles, molecule;

		/// <summary>
		/// Weak acid entries (Acid) and weak base entries (Bases), searched in insertion order so
		/// the first matching entry wins.
		/// </summary>
		public ArrayList acids=new ArrayList();
		public ArrayList bases=new ArrayList();

		/// <summary>
		/// Strong acid and strong base formulas as plain strings, matched only by exact,
		/// case-sensitive text.
		/// </summary>
		public ArrayList sacid=new ArrayList();
		public ArrayList sbases=new ArrayList();

		public AcidBases (string str, ProblemInfo pInfo)
		{
			prob=str.Replace("solution","");
			probInfo=pInfo;

			// The first word with every letter stripped becomes the concentration, so "0.5M H2SO4
			// solution" gives moles "0.5" and molecule "H2SO4"; input with only one word makes the
			// next line throw IndexOutOfRangeException.
			moles=Regex.Replace(str.Split(" ".ToCharArray())[0],"[a-zA-Z]+","").Replace(" ","");
			// The second word, with spaces and the 「」 bracket characters removed, is the formula
			// every lookup in ph uses.
			molecule=str.Split(" ".ToCharArray())[1].Replace(" ","").Replace("「","").Replace("」","");

			// Each entry is name, formula, Ka and pKa, with Ka built from mantissa times a power
			// of ten and narrowed to float, e.g. 1.74 * 10^-5 for acetic acid.
			acids.Add(new Acid ("acetic acid",		"H(C2H3O2)", Convert.ToSingle(1.74 * Math.Pow(10, -5)), Convert.ToSingle(4.76)));
			acids.Add(new Acid ("ascorbic acid",	"H2(C6H6O6)", Convert.ToSingle(7.94 * Math.Pow(10, -5)), Convert.ToSingle(4.10)));
			acids.Add(new Acid ("boric acid",		"H3BO3", Convert.ToSingle(5.37 * Math.Pow(10, -10)), Convert.ToSingle(9.27)));
			acids.Add(new Acid ("butanoic acid",	"H(C4H7O2)", Convert.ToSingle(1.48 * Math.Pow(10, -5)), Convert.ToSingle(4.83)));
			acids.Add(new Acid ("carbonic acid",	"H2CO3", Convert.ToSingle(4.47 * Math.Pow(10, -7)), Convert.ToSingle(6.35)));
			acids.Add(new Acid ("chromic acid",		"H2CrO4", Convert.ToSingle(1.82 * Math.Pow(10, -1)), Convert.ToSingle(0.74)));
			acids.Add(new Acid ("citric acid",		"H3(C6H5O7)", Convert.ToSingle(7.24 * Math.Pow(10, -4)), Convert.ToSingle(3.14)));
			acids.Add(new Acid ("formic acid",		"H(CHO2)", Convert.ToSingle(1.78 * Math.Pow(10, -4)), Convert.ToSingle(3.75)));
			acids.Add(new Acid ("heptanoic acid",	"H(C7H13O2)", Convert.ToSingle(1.29 * Math.Pow(10, -5)), Convert.ToSingle(4.89)));
			acids.Add(new Acid ("hexanoic acid",	"H(C6H11O2)", Convert.ToSingle(1.41 * Math.Pow(10, -5)), Convert.ToSingle(4.84)));
			acids.Add(new Acid ("hydrocyanic acid",	"HCN", Convert.ToSingle(6.17 * Math.Pow(10, -10)), Convert.ToSingle(9.21)));
			acids.Add(new Acid ("hydrofluoric acid","HF", Convert.ToSingle(6.31 * Math.Pow(10, -4)), Convert.ToSingle(3.2)));
			acids.Add(new Acid ("lactic acid",		"H(C3H5O3)", Convert.ToSingle(8.32 * Math.Pow(10, -4)), Convert.ToSingle(3.08)));
			acids.Add(new Acid ("nitrous acid",		"HNO2", Convert.ToSingle(5.62 * Math.Pow(10, -4)), Convert.ToSingle(3.25)));
			acids.Add(new Acid ("octanoic acid",	"H(C8H15O2)", Convert.ToSingle(1.29 * Math.Pow(10, -5)), Convert.ToSingle(4.89)));
			acids.Add(new Acid ("oxalic acid",		"H2(C204)", Convert.ToSingle(5.89 * Math.Pow(10, -2)), Convert.ToSingle(1.23)));
			acids.Add(new Acid ("pentanoic acid",	"H(C5H9O2)", Convert.ToSingle(3.31 * Math.Pow(10, -5)), Convert.ToSingle(4.84)));
			acids.Add(new Acid ("phosphoric acid",	"H3PO4", Convert.ToSingle(6.92 * Math.Pow(10, -3)), Convert.ToSingle(2.16)));
			acids.Add(new Acid ("propanoic acid",	"H(C3H5O2)", Convert.ToSingle(1.38 * Math.Pow(10, -5)), Convert.ToSingle(4.86)));
			acids.Add(new Acid ("sulfuric acid",	"(HSO4)-", Convert.ToSingle(1.05 * Math.Pow(10, -2)), Convert.ToSingle(1.98)));
			acids.Add(new Acid ("sulfurous acid",	"H2SO3", Convert.ToSingle(1.41 * Math.Pow(10, -2)), Convert.ToSingle(1.85)));
			acids.Add(new Acid ("uric acid",		"H(C5H3N4O3)", Convert.ToSingle(1.29 * Math.Pow(10, -4)), Convert.ToSingle(3.89)));

			sacid.Add("HNO3");
			sacid.Add("HCl");
			sacid.Add("H2SO4");
			sacid.Add("HClO4");
			sacid.Add("HBr");
			sacid.Add("HI");

			// Bases entries use the same layout with Kb and pKb.
			bases.Add(new Bases ("alanine",		"C3H5O2NH2", Convert.ToSingle(7.41 * Math.Pow(10, -5)), Convert.ToSingle(4.13)));
			bases.Add(new Bases ("ammonia",		"NH3(NH4OH)", Convert.ToSingle(1.78 * Math.Pow(10, -5)), Convert.ToSingle(4.75)));
			bases.Add(new Bases ("dimethylamine",	"(CH3)2NH", Convert.ToSingle(4.79 * Math.Pow(10, -4)), Convert.ToSingle(3.32)));
			bases.Add(new Bases ("ethylamine",		"C2H5NH2", Convert.ToSingle(5.01 * Math.Pow(10, -4)), Convert.ToSingle(3.30)));
			bases.Add(new Bases (" ",		"NH4OH", Convert.ToSingle(1.78 * Math.Pow(10, -5)), 0));
			bases.Add(new Bases ("glycine",		"C2H3O2NH2", Convert.ToSingle(6.03 * Math.Pow(10, -5)), Convert.ToSingle(4.22)));
			bases.Add(new Bases ("hydrazine",		"N2H4", Convert.ToSingle(1.26 * Math.Pow(10, -5)), Convert.ToSingle(5.90)));
			bases.Add(new Bases ("methylamine",	"CH3NH2", Convert.ToSingle(4.27 * Math.Pow(10, -4)), Convert.ToSingle(3.37)));
			bases.Add(new Bases ("trimethylamine",	"(CH3)3N", Convert.ToSingle(6.31 * Math.Pow(10, -5)), Convert.ToSingle(4.20)));

			sbases.Add("LiOH");
			sbases.Add("NaOH");
			sbases.Add("KOH");
			sbases.Add("RbOH");
			sbases.Add("CsOH");
			sbases.Add("Mg(OH)2");
			sbases.Add("Ca(OH)2");
			sbases.Add("Sr(OH)2");
			sbases.Add("Ba(OH)2");
		}

		/// <summary>
		/// Returns Ka of the first entry whose formula matches, or -1 when none does. A formula
		/// matches either exactly or after all parentheses are removed, so "HC2H3O2" finds
		/// "H(C2H3O2)". The parameter hides the molecule field.
		/// </summary>
		public float getKa(string molecule)
		{
			foreach (Acid k in acids)
			{
				if (k.str==molecule|k.str.Replace("(","").Replace(")","")==molecule)
				{
					return k.ka;
				}
			}
			return -1;
		}

		/// <summary>
		/// Same lookup over the bases table, returning Kb or -1; "(CH3)2NH" is found either as
		/// written or as "CH32NH".
		/// </summary>
		public float getKb(string molecule)
		{
			foreach (Bases k in bases)
			{
				if (k.str==molecule|k.str.Replace("(","").Replace(")","")==molecule)
				{
					return k.kb;
				}
			}
			return -1;
		}

		/// <summary>
		/// Plain ArrayList membership, so "hcl" or "H2SO4(aq)" is not found.
		/// </summary>
		public bool isStrongAcid (string molecule)
		{
			if (sacid.Contains(molecule))
			{
				return true;
			}
			return false;
		}

		public bool isStrongBase (string molecule)
		{
			if (sbases.Contains(molecule))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the same matching rule as getKa, so whenever this returns true getKa returns a
		/// table value rather than -1.
		/// </summary>
		public bool isWeakAcid (string molecule)
		{
			foreach (Acid k in acids)
			{
				if (k.str==molecule|k.str.Replace("(","").Replace(")","")==molecule)
				{
					return true;
				}
			}
			return false;
		}

		public bool isWeakBase (string molecule)
		{
			foreach (Bases k in bases)
			{
				if (k.str==molecule|k.str.Replace("(","").Replace(")","")==molecule)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the steps for the stored formula and concentration. Strong acid is tested before
		/// strong base, weak acid and weak base, so a formula on two lists takes the earlier
		/// branch. A formula on none of them gets back a StepHolder with no steps added.
		/// </summary>
		public StepHolder ph()
		{
			StepHolder stphd=new StepHolder();
			Molecule mole=new Molecule(molecule);

			string poly="";
			string desc="";

			string numMoles=null;
			if (isStrongAcid(molecule))
			{
				// The hydrogen count per formula scales the concentration: HCl gives 1 and
				// numMoles stays "0.5", while H2SO4 gives 2 and numMoles becomes "2(0.5)".
				int i=mole.getNumberForElement("H");
				if (i==1)
				{
					numMoles=moles;
					desc="  In this case there is only #1 H+# ion per molecule so the number of moles is the same as the number of #H+# ions.";
				}
				else
				{
					numMoles=i+"("+moles+")";
				}
				stphd.add(numMoles,
					"To find the amount of #[H+]# ions in the solution, multiply the number of #H# atoms in each molecule by the total number of moles."
					+desc);
				poly="pH=@log([H+])&";
				stphd.add(poly,
					"Use the formula to find the #pH# of the strong acid.  Since the #H+# ions contributed by the water in the solution are small (#<5%#) relative to those contributed by the acid, they can be ignored.");
				stphd.startPoly="pH=";
				poly="-@log("+numMoles+")&";
				stphd.add(poly,"Fill in the known values.");
				// The bracketed concentration text is simplified by PolyOper and parsed as a
				// float, and its negative base-10 log is the pH; a concentration of 0.01 gives pH
				// 2. Text that is not a plain number makes float.Parse throw FormatException.
				stphd.add(Convert.ToString(-1*Math.Log10(float.Parse(new PolyOper("("+numMoles+")",probInfo).simplify(false).lastOrOriginal(numMoles)))),"Simplify the expression.");
			}
			else if (isStrongBase(molecule))
			{
				// Oxygen atoms per formula are taken as the number of OH- ions; every listed
				// strong base has oxygen only in its hydroxide groups, so Ca(OH)2 counts 2 and
				// NaOH counts 1.
				int i=mole.getNumberForElement("O");
				if (i==1)
				{
					numMoles=moles;
					desc="  In this case their is only #1 OH-# ion per molecule so the number of moles is the same as the number of #OH-# ions.";
				}
				else
				{
					numMoles=i+"("+moles+")";
				}
				stphd.add(numMoles,
					"To find the amount of #[OH-]# ions in the solution, multiply the number of #OH# ions in each molecule by the total number of moles."
					+desc);
				poly="pH=@log([OH-])&";
				stphd.add(poly,
					"Use the formula to find the #pH# of the strong base.  Since the #OH-# ions contributed by the water in the solution are small (#<5%#) relative to those contributed by the acid, they can be ignored.");
				stphd.startPoly="pOH=";
				poly="-@log("+numMoles+")&";
				stphd.add(poly,"Fill in the known values.");
				// This value is the pOH, and the next step parses it back from stphd.rightSide().
				stphd.add(Convert.ToString(-1*Math.Log10(float.Parse(new PolyOper("("+numMoles+")",probInfo).simplify(false).lastOrOriginal(numMoles)))),"Simplify the expression.");
				stphd.startPoly="";
				// pH is 14 minus the pOH just added; a pOH of 1.3 gives pH 12.7.
				stphd.add("pH=14-pOH=" + Convert.ToString(14-float.Parse(stphd.rightSide())),
					"The #pH# is related to the #pOH# by subtracting it from #14#.");
			}
			else if (isWeakAcid(molecule))
			{
				// The [H+] expression is built from the table Ka and the stated concentration.
				stphd.startPoly= "[H+]=";
				poly = "~(k「A」["+molecule+"])~";
				stphd.add(poly,
					"Arrange the formula for #k「A」# to solve for the number of #H+# ions.");
				poly ="~(("+getKa(molecule)+")("+moles+"))~";
				stphd.add(poly,"Fill in the known values.");
				// merge adds PolyOper's simplification steps, and the right side read afterwards
				// is used as the [H+] value in the log step.
				stphd.merge(new PolyOper(poly,probInfo).simplify(false));
				numMoles=stphd.rightSide();

				stphd.startPoly="pH=";
				poly="-@log("+numMoles+")&";
				stphd.add(poly,"Fill in the known values.");
				stphd.add(Convert.ToString(-1*Math.Log10(float.Parse(new PolyOper("("+numMoles+")",probInfo).simplify(false).lastOrOriginal(numMoles)))),"Simplify the expression.");
			}
			else if (isWeakBase(molecule))
			{
				// Mirrors the weak acid path with Kb, producing [OH-], then pOH, then pH as 14
				// minus pOH.
				stphd.startPoly= "[OH-]=";
				poly = "~(k「b」["+molecule+"])~";
				stphd.add(poly,
					"Arrange the formula for #k「A」# to solve for the number of #OH-# ions.");
				poly="~(("+getKb(molecule)+")("+moles+"))~";
				stphd.add(poly,"Fill in the known values.");
				stphd.merge(new PolyOper(poly,probInfo).simplify(false));
				numMoles=stphd.rightSide();

				stphd.startPoly="pOH=";
				poly="-@log("+numMoles+")&";
				stphd.add(poly,"Fill in the known values.");
				stphd.add(Convert.ToString(-1*Math.Log10(float.Parse(new PolyOper("("+numMoles+")",probInfo).simplify(false).lastOrOriginal(numMoles)))),"Simplify the expression.");
				stphd.startPoly="";
				stphd.add("pH=14-pOH=" + Convert.ToString(14-float.Parse(stphd.rightSide())),
					"The #pH# is related to the #pOH# by subtracting it from #14#.");
			}
			return stphd;
		}

		public StepHolder titration()
		{
			// Returns a new StepHolder with no steps added.
			StepHolder retHd=new StepHolder();
			return retHd;
		}
	}
}
