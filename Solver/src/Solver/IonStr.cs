/*
 * Represents an ion formula; all parsing and behavior come from Molecule.
 */
namespace Solver
{
	internal class IonStr : Molecule
	{
		
		public IonStr(string ins) : base(ins)
		{
		}
	}
}
