/*
 * Parses a chemical formula string and answers questions about it: element tokens and their
 * counts, bracketed groups, the leading coefficient, the charge sign and a set of fixed solubility
 * rules. The constructor records "+" or "-" in _ionType when a charge suffix is present and keeps
 * the formula without that suffix in _str, which every other member reads. groups is built on
 * first read and cached, and each MoleculeGroup yields an inner Molecule, so totals multiply the
 * coefficient, each token's count and the group count. The solubility properties overwrite _str on
 * each read, dropping a leading sign and any sign after "(", and later calls see that changed
 * text.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;


namespace Solver
{
	internal class Molecule
	{
		
		/// <summary>
		/// Holds the formula without its charge suffix; it may still hold a leading "+", a
		/// coefficient and 「」 subscript marks.
		/// </summary>
		public string _str = "";
		
		/// <summary>
		/// Backs groups; it stays null until groups is first read and is not rebuilt if _str
		/// changes afterwards.
		/// </summary>
		public ArrayList _groups;
		
		/// <summary>
		/// Holds "-" or "+" when the input had a charge suffix, otherwise null.
		/// </summary>
		public string _ionType;
		
		public Hashtable monoPolyAtomicIons = new Hashtable();
		
		public Hashtable oxNums = new Hashtable();
		
		public Hashtable biPolyAtomicIons = new Hashtable();
		
		public Hashtable triPolyAtomicIons = new Hashtable();
		
		/// <summary>
		/// A charge suffix is written as "-^", "+^", "-)^" or "+)^"; everything from the caret
		/// onward is dropped from _str, also after a subscript or a group, as in "O「2」^2-^".
		/// </summary>
		public Molecule(string moleculeStr)
		{
			
			// The negative markers are tested first, so a string holding both a negative and a
			// positive marker gets "-".
			if (moleculeStr.IndexOf("-)^") >= 0 | moleculeStr.IndexOf("-^") >= 0)
			{
				_ionType = "-";
				_str = Regex.Replace(moleculeStr, "([A-Za-z0-9」)]+)\\^.*", "$1");
			}
			else if (moleculeStr.IndexOf("+)^") >= 0 | moleculeStr.IndexOf("+^") >= 0)
			{
				_ionType = "+";
				_str = Regex.Replace(moleculeStr, "([A-Za-z0-9」)]+)\\^.*", "$1");
			}
			else
			{
				_str = moleculeStr;
			}
			
			monoPolyAtomicIons.Add("OH", "Hydroxide");
			monoPolyAtomicIons.Add("HCO3", "Bicarbonate");
			monoPolyAtomicIons.Add("NO2", "Nitrite");
			monoPolyAtomicIons.Add("NO3", "Nitrate");
			monoPolyAtomicIons.Add("CLO5", "Hypochlorite");
			monoPolyAtomicIons.Add("ClO3", "Chlorate");
			monoPolyAtomicIons.Add("ClO2", "Chlorite");
			monoPolyAtomicIons.Add("ClO4", "Perchlorate");
			monoPolyAtomicIons.Add("C2H3O2", "Acetate");
			monoPolyAtomicIons.Add("MnO4", "Permanganate");
			monoPolyAtomicIons.Add("HSO4", "Bisulfate");
			monoPolyAtomicIons.Add("NH4", "Ammonium");
			biPolyAtomicIons.Add("CO3", "Carbonate");
			biPolyAtomicIons.Add("SO3", "Sulfite");
			biPolyAtomicIons.Add("SO4", "Sulfate");
			biPolyAtomicIons.Add("B4O7", "Tetraborate");
			biPolyAtomicIons.Add("SiO3", "Silicate");
			biPolyAtomicIons.Add("CrO4", "Chromate");
			biPolyAtomicIons.Add("C2O4", "Oxalate");
			triPolyAtomicIons.Add("BO3", "Borate");
			triPolyAtomicIons.Add("PO4", "Phosphate");
			triPolyAtomicIons.Add("PO3", "Phosphite");
		}
		
		/// <summary>
		/// Valid only when ChemExpr sees exactly one term and no element token has an atomic mass
		/// of 0; a formula with no tokens passes the loop and returns true.
		/// </summary>
		public bool isValid()
		{
			ChemExpr cChemExpr = new ChemExpr(_str);
			if (cChemExpr.numberOfTerms == 1)
			{
				foreach (ElemMolecule elMolecule in this.getEachElemMolecule())
				{
					if (elMolecule.elem.atomicMass == 0)
					{
						//not real element
						return false;
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// The coefficient is every character before the first one with a code of 65 ("A") or more,
		/// so it stops at the first letter or 「 mark; "+", "(" and ")" are then removed. "+2H2O"
		/// gives 2.0, while "(NH4)2" leaves nothing and gives 1.
		/// </summary>
		public double coefficientDouble()
		{
			string output = "";
			foreach (char c in this._str)
			{
				if (c >= 65)
				{
					break;
				}
				output += Convert.ToString(c);
			}
			output = output.Replace("+", "").Replace("(", "").Replace(")", "");
			if (output == "")
			{
				output = "1";
			}
			return new ExprStr(output).toDecimal();
		}
		
		/// <summary>
		/// Breaks the formula into symbol-plus-count tokens at each uppercase letter, e.g.
		/// "Ca(OH)2" gives Ca, O2, H2; the count after a group multiplies each token inside it.
		/// </summary>
		public ArrayList getEachElemMolecule()
		{
			ArrayList arrayElemMolecule = new ArrayList();
			
			char c;
			string sECo = "";
			// Subscript marks are dropped, so a group count written ")「2」" reads as ")2".
			string elemStr = _str.TrimStart("+".ToCharArray()).Replace("「", "").Replace("」", "");
			// The index of the first token inside the open group.
			int groupStart = 0;
			int i;
			for (i = 0; i <= elemStr.Length - 1; i++)
			{
				
				c = elemStr[i];
				if ((c == char.Parse("(")) | (c == char.Parse(")")))
				{
					// A bracket ends the pending token, so the digits after ")" are not joined to
					// its count; they multiply every token since "(", e.g. Mg3(PO4)2 gives P2, O8.
					if (sECo != "" && sECo[0] >= char.Parse("A"))
					{
						arrayElemMolecule.Add(new ElemMolecule(sECo));
					}
					sECo = "";
					string groupNo = "";
					// Reads every digit after ")" as one count, so ")12" multiplies by 12; after
					// "(" this loop never runs.
					while (c == char.Parse(")") && i + 1 < elemStr.Length && char.IsNumber(elemStr[i + 1]))
					{
						i++;
						groupNo = groupNo + Convert.ToString(elemStr[i]);
					}
					// groupStart holds only the latest "(", so with nested brackets an outer count
					// reaches just the tokens since the inner "(".
					for (int j = groupStart; groupNo != "" && j < arrayElemMolecule.Count; j++)
					{
						((ElemMolecule) arrayElemMolecule[j]).number *= int.Parse(groupNo);
					}
					if (c == char.Parse("("))
					{
						groupStart = arrayElemMolecule.Count;
					}
				}
				else if (char.IsUpper(c))
				{
					// A pending token that starts below "A" is a leading coefficient, such as the
					// "2" in "2H2O", and is dropped rather than added.
					if (sECo != "" && sECo[0] >= char.Parse("A"))
					{
						arrayElemMolecule.Add(new ElemMolecule(sECo));
					}
					sECo = Convert.ToString(c);
				}
				else
				{
					// Lowercase letters and digits extend the current token, so "Ca" and "O2" each
					// stay one token.
					if (c != char.Parse("+"))
					{
						sECo = sECo + Convert.ToString(c);
					}
				}
				
			}
			
			// This separate add is needed because tokens are otherwise only flushed when the next
			// capital or bracket appears.
			if (sECo != "")
			{
				arrayElemMolecule.Add(new ElemMolecule(sECo));
			}
			
			return arrayElemMolecule;
		}
		
		/// <summary>
		/// True only for a formula PolyStr does not call a compound, with exactly one token, a
		/// count of 1 and a nonzero atomic mass; "O2" gives false because its count is 2.
		/// </summary>
		public bool isSingleAtom()
		{
			
			PolyStr pStr = new PolyStr(_str);
			if (pStr.IsCompound == false)
			{
				ArrayList eachElem = getEachElemMolecule();
				if (eachElem.Count == 1)
				{
					ElemMolecule ec = (ElemMolecule) eachElem[0];
					if (ec.number == 1)
					{
						if (ec.elem.atomicMass != 0)
						{
							return true;
						}
					}
					else
					{
						return false;
					}
				}
			}
			return false;
		}
		
		public ArrayList groups
		{
			get
			{
				// Splits _str into MoleculeGroup strings: "(" flushes the text so far and starts a
				// new group, ")" and the digits after it close that group, and a non-digit after
				// the count starts the next group. Digits are skipped while the group is empty,
				// "+" or "(", which drops a leading coefficient, so "2Ca(OH)2" gives "Ca" and
				// "(OH)2".
				if (this._groups == null)
				{
                    this._groups = new ArrayList();
					string groupStr = "";
					string lastChar = "";
					foreach (var c in this._str)
					{
						if (c == char.Parse("("))
						{
							if (groupStr != "")
							{
								this._groups.Add(new MoleculeGroup(groupStr));
							}
							groupStr = Convert.ToString(c);
						}
						else if (c == char.Parse(")"))
						{
							groupStr = groupStr + Convert.ToString(c);
						}
						else if (lastChar == ")")
						{
							// Every digit after ")" is taken as the group count, as lastChar stays ")";
							// a following letter starts the next group.
							if (char.IsNumber(c))
							{
								groupStr = groupStr + Convert.ToString(c);
								continue;
							}
							this._groups.Add(new MoleculeGroup(groupStr));
							groupStr = Convert.ToString(c);
						}
						else if (!((groupStr == "+" | groupStr == "" | groupStr == "(") & char.IsNumber(c)))
						{
							groupStr = groupStr + Convert.ToString(c);
						}
						lastChar = Convert.ToString(c);
					}
					if (groupStr != "")
					{
						this._groups.Add(new MoleculeGroup(groupStr));
					}
				}
				return this._groups;
			}
		}
		
		public string strNoCoefNoPlus
		{
			get
			{
				return this.strNoCoef.Replace("+", "");
			}
		}
		
		public string strNoCoef
		{
			get
			{
				string output = null;
				// Strips leading "+" signs and the digits right after them from the mark-free
				// formula: "+2H2O" gives "H2O".
				output = Regex.Replace(this.str, "^\\+*[0-9]*", "");
				return output;
			}
		}
		
		public string str
		{
			get
			{
                // Returns the formula with 「」 subscript marks removed, so "H「2」O" reads "H2O".
                return _str.Replace("「", "").Replace("」", "");
			}
		}
		
		public bool hasElement(string sym)
		{
			if (this.getEachElemSym().Contains(sym))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public string elementsOnly
		{
			get
			{
				string output = "";
				bool capMet = false;
				string c = this._str;
				for (int i = 0; i < c.Length; i++)
				{
					// Keeps everything from the first character with a code of 65 or more, then
					// drops "+", so "2(NH4)2" gives "NH4)2".
					if (c[i] >= 65)
					{
						capMet = true;
					}
					if (capMet)
					{
						output = output + Convert.ToString(c[i]);
					}
				}
				output = output.Replace("+", "");
				return output;
			}
		}
		
		public int totalNumberOfElement(string symbol)
		{
			// Adds coefficient × token count × group count for each token of each group's inner
			// Molecule. For "2Ca(OH)2" and "H", the group "(OH)2" holds H once, so the total is 2
			// × 1 × 2 = 4. A symbol that never occurs has no table entry and converts to 0.
			Hashtable elementTotal = new Hashtable();
			
			foreach (MoleculeGroup g in this.groups)
			{
				foreach (ElemMolecule e in g.moleculeInside.getEachElemMolecule())
				{
					elementTotal[e.elem.symbol] = System.Convert.ToInt32(elementTotal[e.elem.symbol]) + double.Parse(this.coefficient()) * e.number * Double.Parse(g.number);
				}
			}
			return Convert.ToInt32(elementTotal[symbol]);
		}
		
		public Collection<string> getEachElemSym()
		{
			Collection<string> eachElSym = new Collection<string>();
			
			foreach (MoleculeGroup g in this.groups)
			{
				foreach (ElemMolecule e in g.moleculeInside.getEachElemMolecule())
				{
					if (!(eachElSym.Contains(e.elem.symbol)))
					{
						eachElSym.Add(e.elem.symbol);
					}
				}
			}
			
			return eachElSym;
		}
		
		/// <summary>
		/// Uses the same prefix rule as coefficientDouble but returns text; with noOne true, an
		/// absent coefficient comes back as "" instead of "1".
		/// </summary>
		public string coefficient(bool noOne)
		{
			string output = "";
			string c = this._str;
			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] >= 65)
				{
					break;
				}
				output = output + Convert.ToString(c[i]);
			}
			output = output.Replace("+", "").Replace("(", "").Replace(")", "");
			if (noOne == false && output == "")
			{
				output = "1";
			}
			return output;
			
		}
		
		public string coefficient()
		{
			return coefficient(false);
		}
		
		public string ionType
		{
			get
			{
				return _ionType;
			}
		}
		
		public int getNumberForElement(string elSym)
		{
			// Returns the first matching token's count, which includes bracket counts but not the
			// coefficient; -1 when the symbol is absent.
			foreach (ElemMolecule em in this.getEachElemMolecule())
			{
				if (em.elem.symbol == elSym)
				{
					return em.number;
				}
			}
			return -1;
		}
		
		public string strFormatted()
		{
			// Wraps each digit run that follows a letter or ")" in 「」: "Ca(OH)2" becomes
			// "Ca(OH)「2」", while the leading "2" of "2H2O" stays plain.
			return Regex.Replace(this._str, "([A-Za-z\\)])([0-9]+)", "$1「$2」");
		}
		
		public bool hasAnElementFromGroupIA_soluble
		{
			get
			{
				// Every solubility getter starts with this same rewrite of _str, and the change
				// persists after the call.
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				string[] eleSyms = new string[] {"Li",
				"Na",
				"K",
				"Cs",
				"Rb"};
				bool rtnVal = false;
				
				for (int i = 0; i <= eleSyms.Length - 1; i++)
				{
					if (_str.Contains(eleSyms[i]))
					{
						rtnVal = true;
					}
				}
				return rtnVal;
			}
		}
		
		public bool hasAmmonium_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("NH4"))
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasAcetate_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("C2H3O2") || _str.Contains("C2H3OO"))
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasNitrate_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("NO3"))
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasChloride_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				// Any "Cl" substring qualifies, and the listed exceptions match only the whole
				// formula exactly, so "2AgCl" or a formula with subscript marks is still counted.
				if (_str.Contains("Cl") && _str != "AgCl" && _str != "Hg2Cl2" && _str != "PbCl2")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasBromide_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("Br") && _str != "AgBr" && _str != "HgBr2" && _str != "Hg2Br2" && _str != "PbBr2")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasIodide_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("I") && _str != "AgI" && _str != "HgI2" && _str != "Hg2I2" && _str != "PbI2")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasSulfate_soluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("SO4") && _str != "CaSO4" && _str != "SrSO4" && _str != "BaSO4" && _str != "Ag2SO4" && _str != "Hg2SO4" && _str != "PbSO4")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasCarbonate_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				// A formula containing "Li", "Na" or "K" anywhere is excluded, as is the exact
				// string "(NH4)2CO3".
				if (_str.Contains("CO3") && !_str.Contains("Li") && !_str.Contains("Na") && !_str.Contains("K") && _str != "(NH4)2CO3")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasPhosphate_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("PO4") && !_str.Contains("Li") && !_str.Contains("Na") && !_str.Contains("K") && _str != "(NH4)3PO4")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasSulfide_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				// Only a formula ending in sulfur with an optional count, e.g. "FeS" or "Ag2S", can be true.
				if (Regex.IsMatch(_str, "S[0-9]*$") && !_str.Contains("Li") && !_str.Contains("Na") && !_str.Contains("K") && _str != "(NH4)2S")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasHydroxide_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("OH") && !_str.Contains("Li") && !_str.Contains("Na") && !_str.Contains("K") && _str != "Ca(OH)2" && _str != "Sr(OH)2" && _str != "Ba(OH)2")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasSilver_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				// Any "Ag" qualifies except the two exact formulas listed.
				if (_str.Contains("Ag") && _str != "AgNO3" && _str != "Ag(C2H3O2)")
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasChromates_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				
				if (_str.Contains("Cr"))
				{
					rtnVal = true;
				}
				
				return rtnVal;
			}
		}
		
		public bool hasFluorides_insoluble
		{
			get
			{
				_str = _str.TrimStart('+');
				_str = _str.TrimStart('-');
				_str = _str.Replace("(+", "(");
				_str = _str.Replace("(-", "(");
				
				bool rtnVal = false;
				// Any "F" qualifies unless "Fe" appears anywhere in the formula.
				if (_str.Contains("F") && !_str.Contains("Fe"))
				{
					rtnVal = true;
				}
				return rtnVal;
			}
		}
		
		public bool hasLetter(string c)
		{
			foreach (char letter in c)
			{
				if (char.IsLetter(letter))
				{
					return true;
				}
			}
			return false;
		}
		
		public bool hasNumber(string c)
		{
			foreach (char number in c)
			{
				if (char.IsNumber(number))
				{
					return true;
				}
			}
			return false;
		}
		
		public Collection<ExprStr> getMoleculesElements()
		{
			Collection<ExprStr> eachElSym = new Collection<ExprStr>();
			
			foreach (MoleculeGroup g in this.groups)
			{
				foreach (var e in g.moleculeInside.getEachElemSym())
				{
					// Each entry is count times coefficient times group count followed by the
					// symbol; for "2Ca(OH)2" the group "(OH)2" gives "4O" and "4H".
					eachElSym.Add(new ExprStr(Convert.ToString(g.moleculeInside.totalNumberOfElement(e) * double.Parse(this.coefficient()) * double.Parse(g.number)) + e));
				}
			}
			return eachElSym;
		}
	}
}
