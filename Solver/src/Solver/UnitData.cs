/*
 * Holds one value found in a problem, with its units, variable, type and the original text.
 */
namespace Solver
{
	internal class UnitData
	{
		public string type;

		public string value;

		public string variable;

		public string units;

		public string orig;
	}
}
