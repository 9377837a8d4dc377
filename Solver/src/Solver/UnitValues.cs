/*
 * Answers value and unit lookups by variable over a list of found values. The first entry with
 * that variable wins, and a missing variable gives "0" from either lookup. The parameterless
 * constructor leaves the list null.
 */
using System.Collections.ObjectModel;

namespace Solver
{
	internal class UnitValues
	{
		public UnitValues()
		{
		}

		public UnitValues(Collection<UnitData> unitsdata)
		{
			this.units = unitsdata;
		}

		public string getValueForVar(string var)
		{
			string result;
			foreach (UnitData unitData in this.units)
			{
				if (unitData.variable == var)
				{
					result = unitData.value;
					return result;
				}
			}
			result = "0";
			return result;
		}

		public string getUnitsForVar(string var)
		{
			string result;
			foreach (UnitData unitData in this.units)
			{
				if (unitData.variable == var)
				{
					result = unitData.units;
					return result;
				}
			}
			result = "0";
			return result;
		}

		public Collection<UnitData> units;
	}
}
