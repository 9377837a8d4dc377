/*
 * Holds one element's count and side flags for balancing, with eqMult starting at 1.
 */
namespace Solver
{
	class BalanceResults
	{
		public string element;
		public float n;
		public bool lside;
		public bool rside;
		public string elementsOnly;
		public int eqMult=1;

		public BalanceResults ()
		{
		}
	}
}
