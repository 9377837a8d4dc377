/*
 * Finds quantities with units in a word problem, matches them to a stored formula and writes
 * solution steps. getData turns each number that carries a known unit key into a UnitData.
 * getFormulasForProb turns the set of variables found into a key for the formula table. solve
 * picks the formula for the requested quantity and fills in the values found. FormulaData carries
 * one rearranged formula together with those values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solver.Input;

namespace Solver
{
	internal class UnitProcessor
	{
		public UnitProcessor(string str)
		{
			this.prob = str;
			this.probInfo = new ProblemInfo();
		}

		public UnitProcessor(string str, ProblemInfo pInfo)
		{
			this.prob = str;
			this.probInfo = pInfo;
		}

		public Collection<UnitData> getData()
		{
			string text = "";
			// Text with spaces is broken into words, and only the problem parts are kept, joined
			// by commas so that each becomes one equation.
			if (this.prob.Contains(" "))
			{
				foreach (WordInfo wordInfo in new ProblemBreakdown(this.prob, this.probInfo.pName).breakdownWords())
				{
					if (wordInfo.isProblem)
					{
						text = text + wordInfo.text + ",";
					}
				}
				text = text.TrimEnd(new char[]
				{
					','
				});
			}
			else
			{
				text = this.prob;
			}
			Collection<UnitData> collection = new Collection<UnitData>();
			foreach (Equations.EquationStr equationStr in new EquationSystemStr(text).getAllEq())
			{
				foreach (string text2 in General.Variables.GUnits.Keys)
				{
					double num;
					// An equation counts when removing one unit key leaves a number that parses:
					// with key u, the text "5u" leaves 5. Only the first key that works is used.
					if (equationStr.str.Contains(text2) && double.TryParse(equationStr.str.Replace(text2, ""), out num))
					{
						UnitData unitData = new UnitData();
						unitData.units = General.Variables.GUnits[text2];
						// Trailing minus signs are removed from the stored value.
						unitData.value = equationStr.str.Replace(text2, "").TrimEnd(new char[]
						{
							'-'
						});
						unitData.variable = General.Variables.GUnitsToVariable[unitData.units];
						unitData.type = General.Variables.GVariables[unitData.variable];
						unitData.orig = equationStr.str;
						collection.Add(unitData);
						break;
					}
				}
			}
			return collection;
		}

		/// <summary>
		/// The "Find the " prefix is removed, and the first formula whose variable name equals the
		/// rest is used. The steps are the original formula, the rearranged one, the formula with
		/// values filled in, and then the simplify steps.
		/// </summary>
		public StepHolder solve(string topicname)
		{
			StepHolder stepHolder = new StepHolder();
			string text = topicname.Replace("Find the ", "");
			foreach (FormulaData formulaData in this.getFormulasForProb())
			{
				if (formulaData.getVarName == text)
				{
					string left = formulaData.r;
					foreach (string text2 in new PolyStr(formulaData.r).varList())
					{
						// Each variable on the right is replaced by its value followed by its
						// units.
						left = new PolyStr(left).Substitute(text2, formulaData.units.getValueForVar(text2) + formulaData.units.getUnitsForVar(text2), false);
					}
					string key = formulaData.l + "=" + formulaData.r;
					// The original formula is looked up by the rearranged l=r text.
					string origFormula = General.Variables.GOrigFormula[key];
					stepHolder.add(origFormula, "Use " + General.Variables.GOrigFormulaName[origFormula] + " to solve find the " + text + ".", "", "", false, false, false, false, "", 1, null);
					stepHolder.add(formulaData.l + "=" + formulaData.r, "Solve the formula for #" + formulaData.l + "#.", "", "", false, false, false, false, "", 1, null);
					stepHolder.add(formulaData.l + "=" + left, "Fill in the known values of the formula.", "", "", false, false, false, false, "", 1, null);
					stepHolder.startPoly = formulaData.l + "=";
					stepHolder.merge(this.simplify(left, formulaData.units));
					break;
				}
			}
			return stepHolder;
		}

		/// <summary>
		/// Replaces each unit key in the text with its GUnits entry and records the result as one
		/// step.
		/// </summary>
		public StepHolder simplify(string prob, UnitValues units)
		{
			StepHolder stepHolder = new StepHolder();
			string text = prob;
			foreach (string text2 in General.Variables.GUnits.Keys)
			{
				text = text.Replace(text2, General.Variables.GUnits[text2]);
			}
			stepHolder.add(text, "test", "", "", false, false, false, false, "", 1, null);
			return stepHolder;
		}

		public Collection<FormulaData> getFormulasForProb()
		{
			Collection<UnitData> data = this.getData();
			// SortedList keeps the variable names in order, so the same set always gives the same
			// key.
			SortedList<string, string> sortedList = new SortedList<string, string>();
			foreach (UnitData unitData in data)
			{
				// A variable that several values map to is kept only once.
				sortedList[unitData.variable] = unitData.variable;
			}
			return this.getSolveable(sortedList, data);
		}

		public Collection<Subject> getTopics()
		{
			Collection<Subject> collection = new Collection<Subject>();
			foreach (FormulaData formulaData in this.getFormulasForProb())
			{
				// Each formula yields a topic built from subject "663", with VALUE in its screen
				// text replaced by the formula's variable name.
				Subject subject = new Subject("663");
				subject.userScreen = subject.userScreen.Replace("VALUE", formulaData.getVarName);
				collection.Add(subject);
			}
			return collection;
		}

		/// <summary>
		/// The sorted variable names are joined with no separator to form the GFormula key, so
		/// variables a and b give "ab". Each stored rearrangement becomes a FormulaData solved for
		/// its left side. All of them share the same found values.
		/// </summary>
		public Collection<FormulaData> getSolveable(SortedList<string, string> vars, Collection<UnitData> units)
		{
			Collection<FormulaData> collection = new Collection<FormulaData>();
			string text = "";
			foreach (string text2 in vars.Keys)
			{
				text += text2;
			}
			if (General.Variables.GFormula.ContainsKey(text))
			{
				foreach (string text3 in General.Variables.GFormula[text].Keys)
				{
					FormulaData formulaData = new FormulaData();
					formulaData.l = text3;
					formulaData.r = General.Variables.GFormula[text][text3];
					formulaData.solvedFor = formulaData.l;
					formulaData.units = new UnitValues(units);
					collection.Add(formulaData);
				}
			}
			return collection;
		}

		public string prob;

		public ProblemInfo probInfo;
	}

	internal class FormulaData
	{
		/// <summary>
		/// Display name of the variable the formula is solved for.
		/// </summary>
		public string getVarName
		{
			get
			{
				return General.Variables.GVariables[this.solvedFor];
			}
		}

		public string l;

		public string r;

		public string solvedFor;

		public UnitValues units;
	}
}
