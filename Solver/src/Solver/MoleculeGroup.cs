using System;


namespace Solver
{
	/// <summary>
	/// One parenthesised group such as "(OH)2", or a run of atoms outside any parentheses.
	/// </summary>
	internal class MoleculeGroup
	{
		
		public string _str;
		
		public MoleculeGroup(string str)
		{
			_str = str;
		}
		
		public string number
		{
			get
			{
				// Text without ")" after index 0 counts once.
				if (_str.IndexOf(")") > 0)
				{
					// Every character after the last ")" is read, so a count of 10 or more comes back
					// whole.
					string checkForNo = _str.Substring(_str.LastIndexOf(")") + 1);
					if (checkForNo == "")
					{
						return "1";
					}
					else
					{
						return checkForNo;
					}
				}
				else
				{
					return "1";
				}
			}
		}
		
		public Molecule moleculeInside
		{
			get
			{
				System.Text.RegularExpressions.Regex moleculeInGroup = new System.Text.RegularExpressions.Regex(@"\)[0-9]+");
				// Removes ")" together with all following digits, then removes "(", which leaves
				// only the inner formula.
				return new Molecule(moleculeInGroup.Replace(_str, "").Replace("(", ""));
			}
		}
	}
}
