/*
 * Parses a solution-set string into values keyed by variable name, plus a list of free variables.
 * After display markers and spaces are stripped, the text before '|' is a parenthesized,
 * comma-separated tuple whose entries are assigned in order to the names in the first column of
 * vars. The text after '|' lists the free variables.
 */
using System;
using System.Collections;

namespace Solver
{
	internal class LinearSolutionSet
	{
		public ArrayList _free = new ArrayList();
		public Hashtable _vars = new Hashtable();
		public ArrayList _varlist = new ArrayList();

		public LinearSolutionSet(string ins, MatrixStr vars)
		{
			string str6 = ins.Replace("<Z>SET,", "").Replace("<Z>E<z>", "").Replace("<Z>R<z>", "").Replace(" ", "").Replace("<z>", "");
			string str = str6.Split("|".ToCharArray())[0];
			string str7 = "";
			if (str6.IndexOf("|") >= 0)
			{
				str7 = str6.Split("|".ToCharArray())[1];
			}
			if (str7 != "")
			{
				foreach (string str3 in str7.Split(new char[] { ',' }))
				{
					this._free.Add(str3);
				}
			}
			// Example: after stripping, "(1,t)|t" with vars x and y stores x→1 and y→t, with t as
			// the free variable.
			if (str != "")
			{
				int index = 0;
				foreach (string str4 in str.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }).Split(new char[] { ',' }))
				{
					// Hashtable.Add throws if vars names the same variable twice.
					this._vars.Add(vars.get_element(index, 0).str, str4);
					this._varlist.Add(vars.get_element(index, 0).str);
					index++;
				}
			}
			// Both lists are sorted by name, so allVariables and freeVariables do not keep the
			// input order.
			this._free.Sort();
			this._varlist.Sort();
		}

		public ArrayList allVariables
		{
			get
			{
				return this._varlist;
			}
		}

		public ArrayList freeVariables
		{
			get
			{
				return this._free;
			}
		}

		/// <summary>
		/// An unknown name yields an empty string, because the Hashtable returns null and
		/// Convert.ToString turns null into an empty string.
		/// </summary>
		public string get_values(string var)
		{
			return Convert.ToString(this._vars[var]);
		}
	}
}
