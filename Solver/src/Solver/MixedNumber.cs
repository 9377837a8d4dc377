/*
 * Turns a mixed number held in cExprTxt, written as MIXED whole,fraction ENDMIXED, into
 * step-by-step StepHolder explanations. It can produce an improper fraction, a decimal, or the
 * simplified result of two mixed numbers joined by an operator, and it can also turn a decimal
 * into a reduced mixed number. Each routine builds text by splitting on the MIXED and ENDMIXED
 * markers, records an explanation step, and hands the arithmetic to PolyOper or PercentOper,
 * merging their steps. Before a merge or add, startPoly and endPoly hold the text shown before and
 * after the merged work, and they are cleared afterwards. The calculus members of IOperations
 * return empty StepHolders.
 */
using System;
using System.Collections;
using Solver.BasicMath;
using Solver.Core;
using Solver.General;
using Solver.Input;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Parser;

namespace Solver
{
	/// <summary>
	/// For performing operations with a mixed number.
	/// INPUT: A mixed number can be input using MIXED 3,8/5 ENDMIXED.
	/// </summary>
	class MixedNumber : ExprBase, IOperations
	{
	  //########################################
	  //#       Constructors/Destructors       #
	  //########################################
		ExprStr cExprTxt = new ExprStr();

		/// <summary>
		/// Only the input text is kept, wrapped in an ExprStr; the ProblemInfo is not stored.
		/// </summary>
		public MixedNumber(string ins, ProblemInfo pInfo)
		{
			cExprTxt = new ExprStr(ins);
		}

		//########################################
		//#                 Methods              #
		//########################################
		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <param name="var"></param>
		/// <param name="implicitIdent"></param>
		/// <param name="usedName"></param>
		/// <returns></returns>
		public StepHolder derivative(string @var, Calculus.ImplicitInfo implicitIdent, ArrayList usedName)
		{
			// A mixed number yields no differentiation steps, so an empty StepHolder is returned;
			// evaluateLimit, factor and checkConvergent behave the same way.
			StepHolder instruct = new StepHolder();
			return instruct;
		}

		/// <summary>
		/// The explicit interface member forwards to the public lowercase method, so calls through
		/// IOperations and direct calls give the same steps.
		/// </summary>
		StepHolder IOperations.Derivative(string @var, Calculus.ImplicitInfo implicitIdent, ArrayList usedName) { return derivative(@var, implicitIdent, usedName); }

		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <param name="lim"></param>
		/// <param name="var"></param>
		/// <returns></returns>
		public StepHolder evaluateLimit(string lim, string @var)
		{
			StepHolder instruct = new StepHolder();

			return instruct;
		}

		StepHolder IOperations.EvaluateLimit(string lim, string @var) { return evaluateLimit(lim, @var); }

		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <returns></returns>
		public StepHolder factor()
		{
			StepHolder instruct = new StepHolder();
			return instruct;
		}

		StepHolder IOperations.Factor() { return factor(); }

		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <returns></returns>
		public StepHolder simplify()
		{
			StepHolder instruct = new StepHolder();

			// More than one ENDMIXED means two mixed numbers joined by an operator, which
			// multiFraction handles; a single one is converted by toFraction.
			if (cExprTxt.charCount("ENDMIXED") > 1)
			{
				instruct.merge(multiFraction());
			}
			else
			{
				instruct.merge(toFraction());
			}

			return instruct;
		}

		StepHolder IOperations.Simplify() { return simplify(); }

		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <param name="var"></param>
		/// <returns></returns>
		public StepHolder simplifyForLimit(string @var)
		{
			StepHolder instruct = new StepHolder();
			// Limits need no special handling here, so the ordinary simplify steps are reused.
			instruct.merge(this.simplify());

			return instruct;
		}

		StepHolder IOperations.SimplifyForLimit(string @var) { return simplifyForLimit(@var); }

		/// <summary>
		/// See IOperations.
		/// </summary>
		/// <param name="var"></param>
		/// <param name="start"></param>
		/// <param name="lim"></param>
		/// <returns></returns>
		public StepHolder checkConvergent(string @var, string start, string lim)
		{
			StepHolder instruct = new StepHolder();
			return instruct;
		}

		StepHolder IOperations.CheckConvergent(string @var, string start, string lim) { return checkConvergent(@var, start, lim); }


		/// <summary>
		/// Simplifies a multi-fraction.
		/// </summary>
		/// <returns></returns>
		public StepHolder multiFraction()
		{
			StepHolder steps = new StepHolder();
			// Worked example for MIXED3,8/5ENDMIXED*MIXED1,2/3ENDMIXED: cutting at the first
			// ENDMIXED and adding the marker back gives MIXED3,8/5ENDMIXED as the first operand.
			string newFrac = cExprTxt.str.Replace("ENDMIXED", "?").Split("?".ToCharArray())[0] + "ENDMIXED";
			// Replacing MIXED also hits the MIXED inside ENDMIXED, so the example splits into "",
			// "3,8/5END", "*", "1,2/3END" and ""; piece 3 wrapped in MIXED gives
			// MIXED1,2/3ENDMIXED.
			string newMixed = "MIXED" + cExprTxt.str.Replace("MIXED", "?").Split("?".ToCharArray())[3] + "MIXED";
			// Piece 2 is the operator text between the two mixed numbers, "*" in the example.
			string divisor = cExprTxt.str.Replace("MIXED", "?").Split("?".ToCharArray())[2];
			StepHolder stepsSimpTop = (new PolyOper(newFrac, Variables.GProbInfo)).simplify(false);

			// While the first operand's steps are shown, the operator and the second mixed number
			// trail behind, as in (…)*MIXED1,2/3ENDMIXED.
			steps.startPoly = "(";
			steps.endPoly = ")" + divisor + newMixed;

			steps.merge(stepsSimpTop);

			// An empty last means the simplification produced no step, so the original first
			// operand text stays.
			if (stepsSimpTop.last != "")
			{
				newFrac = stepsSimpTop.last;
			}

			// In the second pass, the first operand's result and the operator lead, and the second
			// mixed number's steps appear inside parentheses.
			steps.startPoly = newFrac + divisor + "(";
			steps.endPoly = ")";
			steps.merge((new PolyOper("+" + newMixed, Variables.GProbInfo)).simplify(false));

			return steps;
		}

		//#################################################
		//#               Stand alone methods             #
		//#################################################

		/// <summary>
		/// Converts the mixed number into a decimal string.
		/// </summary>
		/// <returns></returns>
		public string toDecimalStr()
		{
			// The whole toFraction conversion runs each time, and only its last step is read as a
			// FractionStr; because toFraction can replace cExprTxt when a percent is present,
			// later calls start from the converted text.
			FractionStr f = new FractionStr(toFraction().last);
			return f.toDecimalStr();
		}

		public double toDecimal()
		{
			FractionStr f = new FractionStr(toFraction().last);
			return f.toDecimal();
		}

		public StepHolder toFraction()
		{
			StepHolder instruct = new StepHolder();
			string wholeNumber = "";

			string newMixed = "";
			string wholeNumb = "";
			string fracPart = "";
			string orgFracPart = null;
			bool isNeg = false;

			//convert percent if there was one
			if (cExprTxt.hasPercent)
			{
				// A percent sign becomes ")/100", with an opening parenthesis added in front, so
				// the percentage is divided by 100; the stored expression is then replaced by the
				// result.
				instruct.add("(" + cExprTxt.str.Replace("%", ")/100"), "Convert the percentage to a value by multiplying by #100#", "", "", false, false, false, false);
				cExprTxt = new ExprStr(instruct.last);
			}

			// Text before the first ENDMIXED is the mixed number, and multOn[1] is whatever
			// follows it, such as a factor it is multiplied by.
			string[] multOn = cExprTxt.str.Replace("ENDMIXED", "?").Split('?');
			// For MIXED3,8/5ENDMIXED, orgFracPart is "3,8/5", which gives wholeNumb "3" and
			// fracPart "8/5".
			orgFracPart = multOn[0].Replace("ENDMIXED", "").Replace("MIXED", "");
			wholeNumb = orgFracPart.Split(',')[0].Replace("%", "");
			fracPart = orgFracPart.Split(',')[1].Replace("%", "");

			// A trailing percent is put back on both parts so that each is read as a percentage.
			if (orgFracPart.EndsWith("%"))
			{
				wholeNumb += "%";
				fracPart += "%";
			}

			// A negative whole number is stored without its sign; isNeg later frames the steps in
			// -( ) instead.
			if (new ExprStr(wholeNumb).isNegative)
			{
				wholeNumb = new ExprStr(wholeNumb).abs();
				isNeg = true;
			}
			else
			{
				// A plus sign is ensured without doubling it: "3" and "+3" both become "+3".
				wholeNumb = ("+" + wholeNumb).Replace("++", "+");
			}


			// A product inside the fractional part keeps its factor outside the parentheses around
			// whole plus fraction; for example, whole 3 and fracPart 8/5*x build (3+8/5)x behind
			// the operator prefix.
			if (fracPart.IndexOf("*") > 0)
			{
				ExprStr cStr = new ExprStr(wholeNumber);
				wholeNumber = cStr.oper + "(" + new ExprStr(wholeNumb).abs() + "+" + fracPart.Split("*".ToCharArray())[0] + ")" + fracPart.Split("*".ToCharArray())[1];
			}
			else
			{
				// Otherwise the sum is plain, for example "+3+8/5".
				wholeNumber = wholeNumb + "+" + fracPart;
			}

			string description = "Convert the mixed number to an improper fraction by adding the whole number portion to the fractional portion.";

			// A whole number starting with * sits inside a product, so the steps are framed as *(
			// ) and the marker is removed from both strings.
			if (wholeNumb.StartsWith("*"))
			{
				instruct.startPoly = "*(";
				instruct.endPoly = ")";

				wholeNumb = wholeNumb.Replace("*", "");
				wholeNumber = wholeNumber.Replace("*", "");
			}
			else if (isNeg)
			{
				instruct.startPoly = "-(";
				instruct.endPoly = ")";
			}


			// Text after ENDMIXED overrides the framing chosen above, so a -( ) or *( ) frame is
			// replaced by ( )* followed by that text.
			if (multOn[1] != "")
			{
				instruct.startPoly = "(";
				instruct.endPoly = ")*" + multOn[1];
			}

			instruct.add(wholeNumber, description, "", "", false, false, false, false);
			wholeNumber = instruct.last;

			// The framing is cleared so that PolyOper's arithmetic on the sum is shown without
			// surrounding text.
			instruct.startPoly = "";
			instruct.endPoly = "";
			instruct.merge((new PolyOper(wholeNumber, Variables.GProbInfo)).simplify(false));

			instruct.CreateMoreSteps(description);
			return instruct;
		}

		/// <summary>
		/// Returns the whole number portion of a mixed number
		/// </summary>
		/// <returns></returns>
		public string getWholeNumberPart()
		{
			string retVal = "";
			// For MIXED3,8/5ENDMIXED, removing MIXED and then END leaves "3,8/5", and the part
			// before the comma, "3", is the whole number; in -MIXED… the leading minus stays with
			// it.
			if (cExprTxt.str.Contains("MIXED"))
			{
				retVal = cExprTxt.str.Replace("MIXED", "").Replace("END", "").Split(',')[0]; ;
			}
			else
			{
				// Without the markers, the whole number is the numerator text before '{', so a
				// form such as 3{8}/5 gives "3".
				retVal = cExprTxt.numerator.str.Split('{')[0];
			}
			return retVal;
		}

		/// <summary>
		/// Returns the fractional part of a mixed number.
		/// </summary>
		/// <returns>
		/// </returns>
		public string getFractionalPart()
		{
			string retVal = "";

			if (cExprTxt.str.Contains("MIXED"))
			{
				retVal = cExprTxt.str.Replace("MIXED", "").Replace("END", "").Split(',')[1];
			}
			else
			{
				// In the braced form 3{8}/5, the numerator piece after '{' is "8}"; the
				// denominator is appended and the braces are removed, giving "8/5".
				retVal = cExprTxt.numerator.str.Split('{')[1] + "/" + cExprTxt.denominator.str;
				retVal = retVal.Replace("{", "").Replace("}", "");
			}
			return retVal;
		}

		public StepHolder ConvertMixedNumberToDecimal()
		{
			StepHolder steps = new StepHolder();
			string addStr = "";
			bool isNeg = false;
			string wholeNum = getWholeNumberPart();
			string fracPart = getFractionalPart();
			// A negative expression is written as whole minus fraction, such as -3-8/5, because
			// the whole number text already carries the minus.
			if (new ExprStr(cExprTxt.str).isNegative)
			{
				addStr = wholeNum + "-" + fracPart;
				isNeg = true;
			}
			else
			{
				addStr = wholeNum + "+" + fracPart;
			}

			steps.Add(new ProbStep {
				new Explanation("A mixed number is the sum of a whole number and a fraction."),
				new Explanation("{0}", SolverParser.MakeNode(addStr)),
			});
			// The whole number and its sign stay in front while PercentOper converts only the
			// fraction to a decimal.
			if (isNeg)
			{
				steps.startPoly = wholeNum + "-";
			}
			else
			{
				steps.startPoly = wholeNum + "+";
			}
			steps.merge((new PercentOper(fracPart, new ProblemInfo())).ConvertToDecimal(), "Convert #" + fracPart + "# to a decimal.");

			steps.startPoly = "";
			// The last step now holds whole plus decimal, which PolyOper adds up.
			string endStr = steps.last;
			steps.merge((new PolyOper(endStr, new ProblemInfo())).simplify(false), "Simplify.");
			return steps;
		}
		public string reduceMixed(string wholeNum, string num, string den)
		{
			string newFrac = "";
			string wholeNumber = getWholeNumberPart();
			string fracPart = getFractionalPart();
			// The fractional part is simplified on its own; if there is no simplification step,
			// the original fracPart is kept.
			newFrac = (new PolyOper(fracPart, new ProblemInfo())).simplify(false).lastOrOriginal(fracPart);
			// A fractional part of zero, as in 2.0, leaves the whole number alone.
			if (new ExprStr(newFrac).isZero())
			{
				return cExprTxt.oper + new ExprStr(wholeNumber).removeFrontOper();
			}
			// The result is rebuilt as the expression's operator followed by MIXED whole,num/den
			// ENDMIXED, with front operators stripped from each number; for example, whole +2 with
			// fraction 1/2 gives MIXED2,1/2ENDMIXED after the operator.
			newFrac = cExprTxt.oper +
			   "MIXED" +
			   (new ExprStr(wholeNumber).removeFrontOper()) +
			   "," +
			   (new ExprStr(new FractionStr(newFrac).numerator.str).removeFrontOper()) +
			   "/" +
			   (new ExprStr(new FractionStr(newFrac).denominator.str).removeFrontOper()) +
			   "ENDMIXED";
			return newFrac;
		}
		public StepHolder ConvertToMixedNumber()
		{
			StepHolder steps = new StepHolder();
			// For 2.75, dStr is "0.75" and wPart is the whole number portion, "2".
			string dStr = "0." + cExprTxt.getDecimalPortion;
			string wPart = cExprTxt.getWholeNumberPortion;
			string frac2 = "";
			// The count of digits after the point decides the power of ten: two in the example, so
			// frac2 becomes "00".
			int numDigits = cExprTxt.str.Split(".".ToCharArray())[1].Length;
			for (int x = 1; x <= numDigits; x++)
			{
				frac2 += "0";
			}

			// Exponents are written between carets, so two digits give 10^2^.
			string overTenPow = "10^" + numDigits + "^";
			// Leading zeros are trimmed from the digits, so 0.05 gives "5"; an all-zero decimal
			// part gives "", which is replaced by "0" next.
			string numPart = new ExprStr(dStr).replaceFrontPlus().Split(".".ToCharArray())[1].TrimStart("0".ToCharArray());
			// The example yields +75/100: the decimal's sign, the digits, and 1 followed by the
			// zeros.
			string convertToFrac = (dStr.StartsWith("-") ? "-" : "+") + (numPart == "" ? "0" : numPart) + "/1" + frac2;

			// frac2 now holds the power of ten as a number, "100", for the explanation text.
			frac2 = "1" + frac2;

			// The unsigned parts go to Solver2.Factors.MixedNumber, and its string form is read
			// back through getWholeNumberPart and getFractionalPart; the sign comes back through
			// cExprTxt.oper.
			string mixedStr = new global::Solver2.Factors.MixedNumber(uint.Parse(new ExprStr(wPart).removeFrontOper()), uint.Parse(new FractionStr(new ExprStr(convertToFrac).removeFrontOper()).numerator.str),
															  uint.Parse(new FractionStr(new ExprStr(convertToFrac).removeFrontOper()).denominator.str), null, null).ToString();
			string wholePart = new MixedNumber(mixedStr, new ProblemInfo()).getWholeNumberPart();
			string fracPart = new MixedNumber(mixedStr, new ProblemInfo()).getFractionalPart();
			mixedStr = cExprTxt.oper + "MIXED" + wholePart + "," + fracPart + "ENDMIXED";


			// The two branches differ only in the words "is" and "are" in the explanation.
			if (numDigits == 1)
			{
				steps.Add(new ProbStep {
					new Explanation("Convert the decimal number to a fraction by placing the decimal number over a power of ten.  " +
						"Since there is {0} number to the right of the decimal point, place the decimal number over {1} ({2}). " +
						"Next, add the whole number to the left of the decimal.",
						SolverParser.MakeNode(Convert.ToString(numDigits)), SolverParser.MakeNode(overTenPow),
						SolverParser.MakeNode(frac2)),
					new Explanation("{0}", mixedStr),
				});
			}
			else
			{
				steps.Add(new ProbStep {
					new Explanation("Convert the decimal number to a fraction by placing the decimal number over a power of ten.  " +
						"Since there are {0} number to the right of the decimal point, place the decimal number over {1} ({2}). " +
						"Next, add the whole number to the left of the decimal.",
						SolverParser.MakeNode(Convert.ToString(numDigits)), SolverParser.MakeNode(overTenPow),
						SolverParser.MakeNode(frac2)),
					new Explanation("{0}", mixedStr),
				});
			}

			// The mixed number from the last step, such as 2,75/100, has its fractional part
			// reduced by reduceMixed.
			steps.add((new MixedNumber(steps.last, new ProblemInfo()).reduceMixed(wPart, new FractionStr(convertToFrac).numerator.str, new FractionStr(convertToFrac).denominator.str)), "Reduce the fractional part of the mixed number.", "", "", false, false, false, false);
			return steps;
		}
	}
}
