/*
 * Stores one weak base's name, formula, Kb and pKb as passed in.
 */
namespace Solver
{
	class Bases
	{
		public string str, name;
		public float kb, pKb;

		public Bases (string name, string str, float kb, float pkb)
		{
			this.str = str;
			this.kb=kb;
			this.pKb=pkb;
			this.name=name;
		}

	}
}
