/*
 * Wraps ExprStr so numerator and denominator come back as new ComplexTrigFactorStr objects built
 * from the base parts' strings; hasTrigFactor checks both parts.
 */
using Solver;

namespace Solver
{
	class TrigExprStr : ExprStr
	{
		public TrigExprStr() { }
		public TrigExprStr(string inStr) : base(inStr){}

		public bool hasTrigFactor()
		{
			return (this.numerator.hasTrigFactor() | this.denominator.hasTrigFactor());
		}
		
		public ComplexTrigFactorStr numerator
		{
			get
			{
				return new ComplexTrigFactorStr(base.numerator.str);
			}
		}
		
		public ComplexTrigFactorStr denominator
		{
			get
			{
				return new ComplexTrigFactorStr(base.denominator.str);
			}
		}
	}
}
