/*
 * Builds step-by-step solutions for three heat word problems from the question text. Each method
 * reads mass, temperatures and, where needed, heat out of _str with regular expressions. It then
 * adds its own explanation steps to a new StepHolder and passes a filled-in equation string to
 * BasicMath.UnitSimplify, whose returned steps are merged after its own. specificHeat solves
 * Q=mc<TRIANGLE>T for c, warmWater evaluates Q with c fixed at 1 cal per gram-degree, and massReq
 * divides that heat by 540 cal/g.
 */
using System;

using System.Text.RegularExpressions;
using Solver.Input;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;

namespace Solver
{
	internal class HeatCurve
	{
		
		public string _str;
		
		public ProblemInfo _probinfo;
		
		public HeatCurve(string str, ProblemInfo probInfo)
		{
			// Every occurrence of this marker is removed before any pattern below runs on the
			// text.
			this._str = str.Replace("<E>o<e>", "");
			this._probinfo = probInfo;
		}
		
		public StepHolder specificHeat()
		{
			StepHolder sh = new StepHolder();
			
			string strMass = null;
			string strInitTemp = null;
			string strFinalTemp = null;
			string strHeat = null;
			
			// Each value is read the same way: Regex.Replace wraps the captured text of each match
			// in SPLIT markers, and Split then gives the text between the first pair as element
			// [1]. For "the temperature of 50g" this yields "50#g#". With no match there is no
			// element [1], and an IndexOutOfRangeException is thrown.
			strMass = Regex.Split(Regex.Replace(this._str, @"the temperature of ([0-9\.]+)([kg]+)", "SPLIT$1#$2#SPLIT"), "SPLIT")[1];
			// Only the first "from" followed by digits or temperature letters counts, so "from 20C
			// to 80C" yields "20C".
			strInitTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			// Matching the whole "from X to Y" phrase and keeping only $2 gives the final
			// temperature, "80C" in the same example.
			strFinalTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+) to ([0-9cCfFkK]+)", "SPLIT$2SPLIT"), "SPLIT")[1];
			// Needs "if", a number and "cal" followed by a space; "if 500cal " gives "500#cal#".
			strHeat = Regex.Split(Regex.Replace(this._str, @"if ([0-9\.]+)cal ", "SPLIT$1#cal#SPLIT"), "SPLIT")[1];
			// Only uppercase C and F are removed, so "20C" becomes "20", while a K or a lowercase
			// letter stays in the value.
			strInitTemp = strInitTemp.Replace("C", "").Replace("F", "");
			strFinalTemp = strFinalTemp.Replace("C", "").Replace("F", "");
			
			string stepStr = null;
			stepStr = "Q=mc<TRIANGLE>T";
			sh.add(stepStr, "Use the equation for the heat required to change temperature in a certain mass of matter. #<TRIANGLE>T# (delta #T#) represents the change in temperature, #m# is the mass, and #c# is the specific heat.");
			// With 500#cal#, 50#g# and 20 to 80 degrees this reads
			// "500#cal#=(50#g#)(c)(80#deg#-20#deg#)", with final minus initial as the temperature
			// change.
			stepStr = strHeat + "=(" + strMass + ")(c)(" + strFinalTemp + "#deg#-" + strInitTemp + "#deg#)";
			sh.add(stepStr, "Fill in the known values.");
			// UnitSimplify gets the same string and the unknown c, and its steps follow the two
			// added above.
			sh.merge(new BasicMath.UnitSimplify(stepStr, this._probinfo).Solve("c"));
			return sh;
		}
		
		public StepHolder warmWater()
		{
			StepHolder sh = new StepHolder();
			
			string strMass = null;
			string strInitTemp = null;
			string strFinalTemp = null;
			
			strMass = Regex.Split(Regex.Replace(this._str, @"How much heat is needed to warm ([0-9\.]+)([kg]+)", "SPLIT$1#$2#SPLIT"), "SPLIT")[1];
			strInitTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			strFinalTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+) to ([0-9cCfFkK]+)", "SPLIT$2SPLIT"), "SPLIT")[1];
			
			strInitTemp = strInitTemp.Replace("C", "").Replace("F", "");
			strFinalTemp = strFinalTemp.Replace("C", "").Replace("F", "");
			
			string stepStr = null;
			stepStr = "Q=mc<TRIANGLE>T";
			sh.add(stepStr, "Use the equation for the heat required to change temperature in a certain mass of matter. #<TRIANGLE>T# (delta #T#) represents the change in temperatur, #m# is the mass, and #c# is the specific heat.");
			sh.startPoly = "Q=";
			// The specific heat is the fixed 1 #cal#/(#g#*#deg#) and the expression has no left
			// side, so Simplify evaluates it instead of solving for an unknown.
			stepStr = "(" + strMass + ")(1#cal#/(#g#*#deg#))(" + strFinalTemp + "#deg#-" + strInitTemp + "#deg#)";
			sh.add(stepStr, "Fill in the known values.");
			sh.merge(new BasicMath.UnitSimplify(stepStr, this._probinfo).Simplify());
			return sh;
		}
		
		public StepHolder massReq()
		{
			StepHolder sh = new StepHolder();
			
			string strMass = null;
			string strInitTemp = null;
			string strFinalTemp = null;
			string strTempOfStuff = null;
			
			strTempOfStuff = Regex.Split(Regex.Replace(this._str, @" at ([0-9CFKcfk]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			strMass = Regex.Split(Regex.Replace(this._str, @"to heat ([0-9\.]+)([kg]+)", "SPLIT$1#$2#SPLIT"), "SPLIT")[1];
			// Both temperatures come from one pattern, $1 for the start and $2 for the end, so
			// "from" and "to" must appear together.
			strInitTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+) to ([0-9cCfFkK]+)", "SPLIT$1SPLIT"), "SPLIT")[1];
			strFinalTemp = Regex.Split(Regex.Replace(this._str, @"from ([0-9cCfFkK]+) to ([0-9cCfFkK]+)", "SPLIT$2SPLIT"), "SPLIT")[1];
			strTempOfStuff.Replace("C", "").Replace("F", "");
			strInitTemp = strInitTemp.Replace("C", "").Replace("F", "");
			strFinalTemp = strFinalTemp.Replace("C", "").Replace("F", "");
			
            sh.Add(new ProbStep() { new Explanation("The total heat must be conserved as it transfers from one leg on the heat curve to another. In this case, call one leg {0} and the next leg {1}.", "c", "d"), new Explanation("{0}", "Q「c」=Q「d」") });
            sh.Add(new ProbStep() { new Explanation("Use the equation for the heat required to change temperature in a certain mass of matter. {0} (delta {1}) represents the change in temperature, {2} is the mass, and {3} is the specific heat.", "<Z>TRI<z>T", "T", "m", "c"), new Explanation("{0}", "Q「c」=m「c」c「c」<Z>TRI<z>T「c」"), new Explanation("{0}", "Q「d」=m「d」H「f」") });
            sh.Add(new ProbStep() { new Explanation("Equate the values of {0} from each equation.", "Q"), new Explanation("{0}", "m「d」H「f」=m「c」c「c」<Z>TRI<z>T「c」") });
            sh.Add(new ProbStep() { new Explanation("Solve for {0}.", new Variable("m", new Variable("d"))), new Explanation("{0}", "m「d」=(m「c」c「c」<Z>TRI<z>T「c」)/H「f」") });
			
			
			string stepStr = null;
			// This string is what UnitSimplify parses: mass times 1 cal per gram-degree times the
			// temperature change, all over 540 #cal#/#g#, which fills the H「f」 place in the solved
			// equation.
			stepStr = "((" + strMass + ")(1#cal#/(#g#*#deg#))(" + strFinalTemp + "#deg#-" + strInitTemp + "#deg#))/(540#cal#/#g#)";
			// Rebuilds the same expression as a node tree for display; only stepStr is simplified,
			// so the two must be kept in step.
			sh.Add(new ProbStep() { new Explanation("Fill in the known values."), new Explanation("{0}",
				new Fraction(
					new Multiplication(SolverParser.MakeNode(strMass),
						new Multiplication(
							new Fraction(new Multiplication(1, new WordLiteral("cal"), true, true, false, false), new Multiplication(new WordLiteral("g"), new WordLiteral("deg"), MultiplicationType.Dot, true, false, false), false, false),
							new Addition(
								new Multiplication(SolverParser.MakeNode(strFinalTemp), new WordLiteral("deg"), MultiplicationType.Implied, true, false, false),
								new Multiplication(SolverParser.MakeNode(strInitTemp), new WordLiteral("deg"), MultiplicationType.Implied, true, false, false).Negate(),
								true, false, false),
							true, true, false, true),
						true, true, false, true),
					new Multiplication(540, new Fraction(new WordLiteral("cal"), new WordLiteral("g"), false, false), true, true, false, false),
					false, false)) });
			sh.merge(new BasicMath.UnitSimplify(stepStr, this._probinfo).Simplify());
			// Takes the right side of the last step, removes every "g", converts the rest to a
			// decimal string and appends "g" as the answer's unit.
			sh.add(new ExprStr(sh.rightSide().Replace("g", "")).toDecimalStr() + "g", "Divide.");
			return sh;
		}
	}
}
