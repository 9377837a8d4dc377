/*
 * Produces explained step lists about a single number held as an ExprStr: expanded notation,
 * rounding to a chosen place, factors, prime factorization, prime or composite, the quadrant of an
 * angle, perfect squares and which number sets it belongs to. Most methods hand the arithmetic to
 * PolyOper.simplify and read the answer back from the last step of the returned StepHolder, so the
 * text of that last step is what later checks compare against. PrimeComposite builds on
 * PrimeFactorization, DetermineIfRational on DetermineSet, and FindQuadrantOfAnAngleInt on
 * FindQuadrantOfAnAngle. Round and FindQuadrantOfAnAngle replace the stored expression, so later
 * calls on the same instance see the changed value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Solver.Calculus;
using Solver.Core;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Parser;
using System.Collections.Generic;
using Solver.Functions;

namespace Solver.BasicMath
{
	//Handles Numeric (Number) Expressions.
	internal class NumberOper
	{
		//Class Variables.
		private ExprStr _cExprTxt;
		/// <summary>
		/// Filled lazily by Primes; an empty collection is read as not yet computed.
		/// </summary>
		private Collection<int> _primes = new Collection<int>();

		//Constructor.
		//Takes a string that should be an expression representing a number.
		public NumberOper(string ins)
		{
			_cExprTxt = new ExprStr(ins);
		}

		//Expands a number.
		//(Ex. 123 -> 1 hundred, 2 tens, 3 ones)
		public StepHolder Expanded()
		{
			var s = new StepHolder();
			var addstr = "";
			if (_cExprTxt.hasDecimal() || _cExprTxt.hasVariable())
			{
				s.add("Can't be expanded", "This expression cannot be expanded because it has a constant or a decimal value.");
				return s;
			}
			// Works on the absolute value; a number large enough for double to print it in E
			// notation falls back to the original text without its leading plus.
			var digits = Convert.ToString(Math.Abs(double.Parse(_cExprTxt.str)));
			if (digits.Contains("E"))	digits = _cExprTxt.replaceFrontPlus();
			for (var c = 0; c <= digits.Length - 1; c++)
			{
				// slen is the place count from the right, so for 123 the digits get 3, 2 and 1: "1
				// hundred", "2 ten" plus "s", "3 one" plus "s", giving "1 hundred, 2 tens, 3
				// ones". Only places up to 24 digits have a name.
				var slen = digits.Length - c;
				var schar = Convert.ToString(digits[c]);
				if (slen == 24)	addstr += (schar + " hundred sextillion");
				else if (slen == 23)	addstr += (schar + " ten sextillion");
				else if (slen == 22)	addstr += (schar + " sextillion");
				else if (slen == 21)	addstr += (schar + " hundred quintillion");
				else if (slen == 20)	addstr += (schar + " ten quintillion");
				else if (slen == 19)	addstr += (schar + " quintillion");
				else if (slen == 18)	addstr += (schar + " hundred quadrillion");
				else if (slen == 17)	addstr += (schar + " ten quadrillion");
				else if (slen == 16)	addstr += (schar + " quadrillion");
				else if (slen == 15)	addstr += (schar + " hundred trillion");
				else if (slen == 14)	addstr += (schar + " ten trillion");
				else if (slen == 13)	addstr += (schar + " trillion");
				else if (slen == 12)	addstr += (schar + " hundred billion");
				else if (slen == 11)	addstr += (schar + " ten billion");
				else if (slen == 10)	addstr += (schar + " billion");
				else if (slen == 9)	addstr += (schar + " hundred million");
				else if (slen == 8)	addstr += (schar + " ten million");
				else if (slen == 7)	addstr += (schar + " million");
				else if (slen == 6)	addstr += (schar + " hundred thousand");
				else if (slen == 5)	addstr += (schar + " ten thousand");
				else if (slen == 4)	addstr += (schar + " thousand");
				else if (slen == 3)	addstr += (schar + " hundred");
				else if (slen == 2)	addstr += (schar + " ten");
				else if (slen == 1)	addstr += (schar + " one");
				if (schar != "1" & schar != ".")	addstr += "s";
				addstr += ", ";
			}
			// Removes the final ", " the loop leaves behind.
			addstr = addstr.TrimEnd(" ".ToCharArray()).TrimEnd(new[] {','});
			s.add(addstr, "#" + _cExprTxt.str + "# in expanded notation.");
			return s;
		}

		//Rounds a number.
		public StepHolder Round(int which = 0) {
			var s = new StepHolder();
			// The text is simplified first so an expression is rounded by its value; E notation is
			// turned into a plain decimal and a leading point gets a 0, so splitting on "." always
			// yields a whole part.
			_cExprTxt = new ExprStr(_cExprTxt.replaceFrontPlus().Replace("E+", "E"));
			s.merge(new PolyOper(_cExprTxt.str, new ProblemInfo()).simplify(false), "Simplify the expression.");
			_cExprTxt = new ExprStr(s.lastOrOriginal(_cExprTxt.str));
			if (_cExprTxt.str.Contains("E"))	_cExprTxt = new ExprStr(_cExprTxt.toDecimalStr());
			if (_cExprTxt.str.StartsWith("."))	_cExprTxt = new ExprStr("0" + _cExprTxt.str);
			// Four zeros are padded left of the whole part and right of the decimal part, so the
			// digit lookups below at index 4 or at decPlacesToRoundTo stay in range even for short
			// numbers like 5 or 2.3.
			var strWholeNum = _cExprTxt.str.Contains(".") ? "0000" + _cExprTxt.str.Split('.')[0] : "0000" + _cExprTxt.str;
			var strDecNum = _cExprTxt.str.Contains(".") ? _cExprTxt.str.Split('.')[1] + "0000" : "0000";
			//Set the defaults if there was no break down to whole number.
			var decPlacesToRoundTo = 0;
			var index = 1;
			var whichWord = "whole number";
			//Determine which branch the user wants to round to.
			var whichDbl = 1.0;
			// which picks the place: 1 to 3 round to thousands, hundreds or tens, 4 to 6 to
			// tenths, hundredths or thousandths, and any other value to the nearest whole number;
			// index is how many places from the right of strWholeNum the target digit sits.
			switch (which)
			{
				case 1:
					whichDbl = 1000;
					index = 4;
					whichWord = "thousand";
					break;
				case 2:
					whichDbl = 100;
					index = 3;
					whichWord = "hundred";
					break;
				case 3:
					whichDbl = 10;
					index = 2;
					whichWord = "ten";
					break;
				case 4:
					whichDbl = .1;
					decPlacesToRoundTo = 1;
					whichWord = "tenth";
					break;
				case 5:
					whichDbl = .01;
					decPlacesToRoundTo = 2;
					whichWord = "hundredth";
					break;
				case 6:
					whichDbl = .001;
					decPlacesToRoundTo = 3;
					whichWord = "thousandth";
					break;
			}
			// Places above one are rounded by dividing, rounding to an integer and multiplying
			// back, so 47.3 at tens gives 4.73, which rounds to 5 and becomes 50; other places
			// round directly to decPlacesToRoundTo digits. Halves go away from zero, so 2.5
			// becomes 3 and -2.5 becomes -3.
			var rounded = (whichDbl > 1) ? 
				Math.Round(new ExprStr(strWholeNum + "." + strDecNum).toDecimal() / whichDbl, decPlacesToRoundTo, MidpointRounding.AwayFromZero) * whichDbl : 
				Math.Round(new ExprStr(strWholeNum + "." + strDecNum).toDecimal(), decPlacesToRoundTo, MidpointRounding.AwayFromZero);
			decimal computation;
			// The rounded value is formatted with exactly the chosen number of decimals, group
			// commas are removed and non-negative values get a "+" before parsing back; if parsing
			// fails, computation stays 0.
			decimal.TryParse(rounded >= 0 ? "+" + rounded.ToString("N" + decPlacesToRoundTo).Replace(",", "") : rounded.ToString("N" + decPlacesToRoundTo).Replace(",", ""), out computation);
			var finalRationalNumber = new RationalNumber(computation);
			Explanation resultingExplanation;
			// The explanations name the target digit and the one to its right: for 2.346 to
			// hundredths strDecNum is "3460000", giving 4 and 6; for tens, index 2 takes the last
			// two whole digits.
			if (Numeric.Equals(_cExprTxt.toDecimal(),rounded))
				resultingExplanation = Explanation.MakeWordExplanation("{0} is already rounded to the nearest " + whichWord + ".", _cExprTxt.str);
			else if (decPlacesToRoundTo > 0)
				resultingExplanation = Explanation.MakeWordExplanation("Find the number in the " + whichWord + " place {0} and look one place to the right for the rounding digit {1}. Round up if this number is greater than or equal to {2} and round down if it is less than {2}.",
					SolverParser.MakeNode("(" + strDecNum[decPlacesToRoundTo - 1] + ")"), SolverParser.MakeNode("(" + strDecNum[decPlacesToRoundTo] + ")"), 5);
			else if (index > 1)
			{
				// A negative number keeps its "-" inside the padded whole part, so for -5 at tens
				// the target character is "-" and is shown as a minus sign instead of being parsed
				// as a digit.
				var cur1 = strWholeNum[strWholeNum.Length - index]; 
				Node node1 = cur1 == '-' ? new ParenthesesLiteral(OperatorLiteral.Minus) : SolverParser.MakeNode("(" + cur1 + ")");
				var cur2 = strWholeNum[strWholeNum.Length - index + 1]; Node node2 = cur2 == '-' ? new ParenthesesLiteral(OperatorLiteral.Minus) : SolverParser.MakeNode("(" + cur2 + ")");
				resultingExplanation = Explanation.MakeWordExplanation("Find the number in the " + whichWord + " place {0} and look one place to the right for the rounding digit {1}. Round up if this number is greater than or equal to {2} and round down if it is less than {2}.",
					node1, node2, 5);
			}
			else
			{
				// For whole-number rounding the target is the last whole digit and the rounding
				// digit is the first decimal digit, which is the padding 0 when there is no
				// decimal part.
				var curr = strWholeNum[strWholeNum.Length - index]; Node currNode = curr == '-' ? new ParenthesesLiteral(OperatorLiteral.Minus) : SolverParser.MakeNode("(" + curr + ")");
				resultingExplanation = Explanation.MakeWordExplanation("Find the number in the " + whichWord + " place {0} and look one place to the right for the rounding digit on the right side of the decimal point {1}." +
				                                                       "Round up if this number is greater than or equal to {2} and round down if it is less than {2}.",
					currNode, SolverParser.MakeNode("(" + strDecNum[0] + ")"), 5);
			}
			s.Add(new ProbStep(resultingExplanation, new Explanation("{0}", finalRationalNumber)));
			s.noRounding = true;
			return s;
		}

		public Collection<int> Primes
		{
			get
			{
				// Computed on first use from the integer value of the expression; when the result
				// is empty, as for values below 4, it is rebuilt on every access.
				if (_primes.Count == 0)	_primes = CreatePrimes(int.Parse(_cExprTxt.str));
				return _primes;
			}
		}

		//Creates a collection of prime numbers.
		private Collection<int> CreatePrimes(int max)
		{
			var primes = new Collection<int>();
			// Trial division runs only up to max/2, so for 10 it checks 2 through 5 and returns 2,
			// 3 and 5; a prime equal to max itself is not included.
			for (var i = 2; i <= Convert.ToInt32(max / 2); i++)
			{
				var notprime = false;
				// j runs up to i but i == j is skipped, so any smaller divisor marks i as not
				// prime.
				for (var j = 2; j <= i; j++)
				{
					if (i % j == 0 & !(i == j))
					{
						notprime = true;
						break;
					}
				}
				if (!notprime)	
					primes.Add(i);
			}
			return primes;
		}
	
		//Find factors.
		public StepHolder GetFactors()
		{
			var s = new StepHolder();
			var ex = new ExprStr(_cExprTxt.str);
			if (!ex.IsFraction && !ex.hasDecimal() && !ex.hasExp && !ex.hasTrig && !ex.hasLog)
			{
				var factors = "";
				// The text must parse as an int here; Convert.ToInt32 throws on anything else.
				var number = Convert.ToInt32(_cExprTxt.str);
				if (number == 0)
				{
					s.add("0 is the only factor", "The only factor for #0# is #0# itself.");
				}
				else
				{
					s.add("Check numbers between -" + number.ToString(CultureInfo.InvariantCulture).TrimStart(new[] { '-' }) + "  and " + number.ToString(CultureInfo.InvariantCulture).TrimStart(new[] { '-' }), 
						"The factors for #" + number + "# are all numbers between #-" + number.ToString(CultureInfo.InvariantCulture).TrimStart(new[] { '-' }) + "# and #" + number.ToString(CultureInfo.InvariantCulture).TrimStart(new[] { '-' }) + 
						"#, which divides #" + number + "# evenly.");
					// Divisors are searched from -|n| to |n|, and the i != 0 test runs before the
					// modulo to avoid dividing by zero; 6 yields -6,-3,-2,-1,1,2,3,6, each with
					// its own step before the combined list.
					for (var i = -Math.Abs(number); i <= Math.Abs(number); i++)
					{
						if (i != 0 && number % i == 0)
						{
							factors += i + ",";
							s.add(i.ToString(CultureInfo.InvariantCulture), "Since #" + number + "# divided by #" + i + "# is a whole number, #" + i + "# is a factor for #" + number + "#.");
						}
					}
					factors = factors.TrimEnd(new[] { ',' });
					s.add(factors, "List the factors for #" + number + "#.");
				}
			}
			else if (ex.IsFraction)
			{
				// A fraction is reported with the factors 1 and the fraction itself.
				s.Add(new ProbStep(new Explanation("The factors for {0} are {1} and itself.", ex.str, 1), new Explanation("{0}", $"1,{ex.str}")));
			}
			else
			{
				s.add("No factors", "There are no factors for #" + ex.str + "#.");
			}
			return s;
		}

		//Find the Prime Factorization for the initial _cExprStr.
		public StepHolder PrimeFactorization()
		{
			var s = new StepHolder();
			new ProblemInfo();
		    var remainder = "";
			s.IgnoreMergeStartEndPoly = true;
			if (_cExprTxt.hasConstant | _cExprTxt.hasDecimal())
			{
                s.add("No Prime Factorization", "The prime factorization cannot be found because #" + _cExprTxt.str + "# is not an integer.");
				return s;
			}
			if (_cExprTxt.isNegative)
			{
                s.add("Not prime", "Negative numbers are not prime.");
				return s;
			}
			string current_List = _cExprTxt.isNegative ? _cExprTxt.str.TrimStart(new[] { '-' }) : _cExprTxt.str;
			if (!_cExprTxt.hasDecimal())
			{
				bool found;
				do
				{
					found = false;
					// Each pass finds the smallest divisor i between 2 and half of current_List,
					// records "i*" in remainder and divides; for 12 the steps read "2*6" and then
					// "2*2*3", and the do loop stops at 3 once a pass finds none.
					for (long i = 2; i <= Convert.ToInt64((long.Parse(current_List) / 2)); i++)
					{
						// Divisibility is tested by comparing the double quotient with its Int64
						// conversion; the equality test keeps the number from dividing itself.
						if (Convert.ToInt64(double.Parse(current_List) / i) == double.Parse(current_List) / i & !(long.Parse(current_List) == i))
						{
						    remainder += (i + "*");
							var denominator = current_List;
							current_List = Convert.ToString(double.Parse(current_List) / i);
							s.add(remainder + current_List, "#" + denominator + "# has factors of #" + i + "# and #" + current_List + "#.");
							found = true;
							break;
						}
					}
				} while (found);
			}
			// 0 and 1 add no steps in the loop because half of each is below 2, so they get their
			// own messages; a prime also leaves the loop without steps, and the check on s.last
			// below then reports it as prime.
			if (_cExprTxt.isOne())	s.add("Not prime", "The number 1 is not a prime number because it only has one positive factor, which is itself.");
			else if (_cExprTxt.isZero())	s.add("Not prime", "Zero has infinitely many factors, so it cannot be prime.");
			else
			{
				s.CreateMoreSteps("The prime factorization of #" + _cExprTxt.str + "# is #" + s.last + "#.");
				if (s.last == "")	s.add(_cExprTxt.str + " is a prime number", "Since #" + current_List + "# has no factors besides #1# and #" + current_List + "#.");
			}
            return s;
		}

		public StepHolder PrimeComposite()
		{
			var s = new StepHolder();
			if (_cExprTxt.isZero())
			{
				s.Add(new ProbStep(new Explanation("A prime number is a number which has exactly two factors: itself and one. Zero has infinitely many factors, so it cannot be prime. "
					+ "A composite number is a number which can be represented by the product of two positive integers, neither of which can be itself. Since zero cannot be represented as the product of two non-zero numbers, "
					+"it cannot be a composite number."),
				 new Explanation("{0} is neither composite nor prime", 0)));
				return s;
			}
			if (_cExprTxt.isOne())
			{
				s.add("#1# is neither composite nor prime", "The number 1 is neither prime nor composite because it only has one positive factor, which is itself. A prime number is a "
						   +"number which has exactly two factors; itself and one.  A composite number " +
				           "is a number which can be represented by the product of two positive integers, neither of which can be itself.");
				return s;
			}
			if (_cExprTxt.hasConstant | _cExprTxt.hasDecimal())
			{
				s.add("Can't determine prime or composite.", "The integer type (prime or composite) cannot be found because #" + _cExprTxt.str + "# is not an integer.");
				return s;
			}
			// Past the special cases, the prime factorization steps are reused as this method's
			// steps.
			s = PrimeFactorization();
			// IndexOf returns -1 when "prime" is absent, as in a factor product like "2*2*3", and
			// only then is the composite step added; "7 is a prime number" and "Not prime" both
			// contain the word after position 0.
			if (s.last.IndexOf("prime", StringComparison.Ordinal) <= 0)	s.add(_cExprTxt.str + " is a composite number", "Since #" + _cExprTxt.str + "# has factors other than #" + _cExprTxt.str + 
			                                                                                                     "# and #1#, #" + _cExprTxt.str + "# is a composite number.");
		    return s;
		}

		public int FindQuadrantOfAnAngleInt()
		{
			var s = FindQuadrantOfAnAngle();
			// Angles on an axis are given a neighbouring quadrant: 0° and 90° count as 1, 180° as
			// 2 and 270° as 4; any other last step gives 0.
			switch (s.last)
			{
				case "Quadrant 1":
				case "Between Quadrant 4 and 1":
				case "Between Quadrant 1 and 2":
					return 1;
				case "Quadrant 2":
				case "Between Quadrant 2 and 3":
					return 2;
				case "Quadrant 3":
					return 3;
				case "Quadrant 4":
				case "Between Quadrant 3 and 4":
					return 4;
				default:
					return 0;
			}
		}

		public StepHolder FindQuadrantOfAnAngle()
		{
			var s = new StepHolder();
			var probInfo = new ProblemInfo();
			var cop = new ConversionOper(_cExprTxt.str, probInfo);
			double angle = Convert.ToDouble(new ExprStr(_cExprTxt.str.Replace("^+o^", "").Replace("°", "")).toDecimalStr());
			// Text with no degree marker and a value strictly between -6.28 and 6.28, or text
			// containing "`", is taken as radians and converted; the degree value is then read
			// back from the last step.
			if (!_cExprTxt.str.Contains("o") && !_cExprTxt.str.Contains("°") && angle < 6.28 && angle > -6.28 || _cExprTxt.str.Contains("`"))
			{
				s.merge(cop.RadiansToDegrees());
				s.CreateMoreSteps("Convert the radian measure to degrees.");
				angle = Convert.ToDouble(new ExprStr(s.last.Replace("^+o^", "").Replace("degrees", "").Replace("°", "")).toDecimalStr());
			}
			if (angle < 0d)
			{
				// Adding 360 until the angle is at least 0 maps, for example, -450 to -90 and then
				// to 270.
				while (angle < 0)
				{
					angle = angle + 360;
				}
				s.add(angle.ToString(CultureInfo.InvariantCulture), "For angles smaller than #0°#, add #360°# to the angle over and over until the angle is larger than #0°# to move counter" +
					 " clockwise instead of moving clockwise. In this case the angle after the subtraction is #" + angle + "#.");
			}

			// Open intervals are tested first; values within 0.0001 of a multiple of 90 fall
			// through to the boundary cases.
			if (angle > 0 & angle < 90)
			{
				s.add("Quadrant 1", "The angle is in the first quadrant.");
			}
			else if (angle > 90 & angle < 180)
			{
				s.add("Quadrant 2", "The angle is in the second quadrant.");
			}
			else if (angle > 180 & angle < 270)
			{
				s.add("Quadrant 3", "The angle is in the third quadrant.");
			}
			else if (angle > 270 & angle < 360)
			{
				s.add("Quadrant 4", "The angle is in the fourth quadrant.");
				// Equals one of the special angles.
			}
			else if (Math.Abs(angle) < 0.0001 || Math.Abs(angle - 360) < 0.0001 || Math.Abs(angle - -360) < 0.0001)
			{
				s.add("Between Quadrant 4 and 1", "The angle is between the forth and first quadrant.");
			}
			else if (Math.Abs(angle - 90) < 0.0001 || Math.Abs(angle - -90) < 0.0001)
			{
				s.add("Between Quadrant 1 and 2", "The angle is between the first and second quadrant.");
			}
			else if (Math.Abs(angle - 180) < 0.0001 || Math.Abs(angle - -180) < 0.0001)
			{
				s.add("Between Quadrant 2 and 3", "The angle is between the second and third quadrant.");
			}
			else if (Math.Abs(angle - 270) < 0.0001 || Math.Abs(angle - -270) < 0.0001)
			{
				s.add("Between Quadrant 3 and 4", "The angle is between the third and forth quadrant.");
			}
			else if (angle > 360)
			{
				// Angles above 360 are reduced by PolyOper subtraction, e.g. 765 to 405 to 45; the
				// stored text gets "°" appended, so the recursive call below treats it as degrees
				// and classifies it.
				do
				{
					_cExprTxt = new ExprStr(new PolyOper(angle + "-360", probInfo).simplify(false).last + "°");
					angle = Convert.ToDouble(_cExprTxt.str.Replace("^+o^", "").Replace("°", ""));
				} while (angle > 360);
					s.add(angle.ToString(CultureInfo.InvariantCulture), "For angles greater than #360°#, subtract #360°# from the angle over and over until the angle is less than #360°#" +
					                 " to see the angle without worrying about the period of #2`#. In this case the angle after the addition is #" + angle + "#.");
					s.merge(FindQuadrantOfAnAngle());
			}
			// The graph draws two rays of length 5 from the origin, one along the positive x axis
			// and one at the angle, with ends rounded to 2 places; 45° ends at (3.54,3.54).
			double yAxis = Math.Round(5 * (Math.Sin(angle * Math.PI / 180)), 2);
			double xAxis = Math.Round(5 * (Math.Cos(angle * Math.PI / 180)), 2);
			s.graphInput = "(0,0)-(5,0)_(0,0)-(" + xAxis + "," + yAxis + ")";
			s.showQuadrants = true;
			return s;
		}

		public StepHolder DetermineIfPerfectSquare()
		{
			var s = new StepHolder();
			var probInfo = new ProblemInfo();
			var question = "~;2;(" + _cExprTxt.str + ")~";
			var squareRoot = new ExprStr(new PolyOper(question, probInfo).simplify(false).lastOrOriginal(question));
			// The number counts as a perfect square when the simplified question has no radical
			// left, is not negative and contains no "i"; otherwise a decimal approximation is
			// shown.
			if (!squareRoot.hasRadical && !squareRoot.isNegative && !squareRoot.str.Contains("i"))
			{
				s.add(question + "=" + squareRoot.str, "A perfect square number is an integer that is the square of another integer. #" + question + "=" + squareRoot.str + "#, which is an integer number.");
				s.add(_cExprTxt.str + " is a perfect square number", "Since #" + _cExprTxt.str + "# is the square of #" + squareRoot.str + "#, it is a perfect square number.");
			}
			else
			{
				s.add(question + "≈" + squareRoot.toDecimalStr(), "A perfect square number is an integer that is the square of another integer. #" + question + "≈" + squareRoot.toDecimalStr() +
				      "#, which is not an integer number.");
				s.Add(new ProbStep(new Explanation("Since {0} can't be the square of another integer, it is not a perfect square number.", SolverParser.MakeNode(_cExprTxt.str))));
			}
			return s;
		}

		public StepHolder DetermineSet()
		{
			var s = new StepHolder();
			var finalSet = "";
			List<Node> nat = new List<Node>
			{
				1, 2, 3, 4, 5, new EllipsisLiteral()
			};
			List<Node> integers = new List<Node>
			{
				new EllipsisLiteral(), -3, -2, -1, 0, 1, 2, 3, new EllipsisLiteral()
			};
			s.Add(new ProbStep(new Explanation("There are six common sets of numbers."),
				new Explanation("Natural (Counting) Numbers: {0}", new SetLiteral(nat)),
				new Explanation("Whole Numbers: Natural Numbers and {0}", "<Z>SET,0<z>"),
				new Explanation("Integers: {0}", new SetLiteral(integers)),
				new Explanation("Rational Numbers: Integers, Fractions, and Terminating or Repeating Decimals"),
				new Explanation("Irrational Numbers: Non Terminating or Non Repeating Decimals"),
				new Explanation("Real Numbers: Rational Numbers and Irrational Numbers")));
			// The set is decided on the simplified value, falling back to the original text when
			// simplification gives nothing.
			var mathf = new PolyOper(_cExprTxt.str, new ProblemInfo()).simplify(false);
			var variable = mathf == null || mathf.last == "" ? _cExprTxt : new ExprStr(mathf.last);
			if (variable.hasImag())	s.add("No Set", "Because the number is imaginary, it is not included in one of the six common sets of numbers.");
			else
			{
				// Order matters: radicals, pi and e are checked before fractions, so a value with
				// both counts as irrational; negatives are checked before zero, so -3 gives
				// Integers, Rational Numbers, Real Numbers, while 7 gets all five real sets.
				if (variable.hasRadical || variable.hasPI || variable.hasE())	finalSet = "Irrational Numbers,Real Numbers";
				else if (variable.hasFraction || variable.hasDecimal() || variable.hasDivision())	finalSet = "Rational Numbers,Real Numbers";
				else if (variable.toDecimal() < 0)    finalSet = "Integers,Rational Numbers,Real Numbers";
				else if (variable.isZero())    finalSet = "Whole Numbers,Integers,Rational Numbers,Real Numbers";
				else   finalSet = "Natural Numbers,Whole Numbers,Integers,Rational Numbers,Real Numbers";
				s.add(finalSet, "Determine which sets the number fits into.");
			}
			return s;
		}

		public StepHolder DetermineIfRational()
		{
			var s = new StepHolder();
			var set = DetermineSet().last;
			// "irrational" contains "rational", so both checks are needed; an imaginary number's
			// "No Set" step ends up as Not Rational.
			if (set.ToLower().Contains("rational") && !set.ToLower().Contains("irrational"))	
				s.Add(new ProbStep(new Explanation("A rational number is any integer, fraction, terminating decimal, or repeating decimal."), new Explanation("Rational")));
			else
				s.Add(new ProbStep(new Explanation("A rational number is any integer, fraction, terminating decimal, or repeating decimal."), new Explanation("Not Rational")));
			return s;
		}
	}
}
