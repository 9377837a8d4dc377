using System;
using System.Linq;


namespace Solver
{
	/// <summary>
	/// Names an ion by the sign of its charge and by how many atoms it contains.
	/// </summary>
	internal class IonOper
	{
		
		public IonStr cIonStr;
		
		public IonOper(string str)
		{
			cIonStr = new IonStr(str);
		}
		
		public StepHolder typeOfIon()
		{
			StepHolder sh = new StepHolder();
			
			string ionType = null;
			string explanation = null;
			// With no charge marker, ionType is null and IndexOf would throw; only a "-" yields
			// anion, and every other sign yields cation.
			if (cIonStr.ionType.IndexOf("-") >= 0)
			{
				ionType = "anion";
				explanation = "An ion with a negative charge is called an anion,";
			}
			else
			{
				ionType = "cation";
				explanation = "An ion with a positive charge is called a cation,";
			}
			// Counts the atoms of every element, so an ion made of one element repeated, such as
			// O2, is polyatomic too.
			if (cIonStr.getEachElemSym().Sum(sym => cIonStr.totalNumberOfElement(sym)) > 1)
			{
				ionType = "polyatomic " + ionType;
				explanation = explanation + " and this ion has multiple atoms so it is a " + ionType + ".";
			}
			else
			{
				ionType = "monatomic " + ionType;
				explanation = explanation + " and this ion has a single atom so it is a " + ionType + ".";
			}
			
			sh.add(ionType, explanation);
			return sh;
		}
	}
}
