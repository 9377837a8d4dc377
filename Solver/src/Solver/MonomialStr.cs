/*
 * Reads a single algebraic term held as text in the solver's notation and answers questions about
 * it: its numeric coefficient, its variable part, each variable's exponent, its numerator and
 * denominator, and whether it equals zero, one or minus one. Most members scan the text character
 * by character, treating text between paired carets as an exponent, '(' and '[' as grouping, '@' …
 * '&' as a function name and '~' as the start of a radical. valu, valuWithVars, numerator and
 * getMaxPower save their first result and return it afterwards. Nothing clears these saved
 * results, so a later change to str, such as the one made by cleanFraction or by isZero, isOne and
 * isNegOne on an empty term, does not reach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solver.Core;
using Solver.General;
using Solver.Input;
using Solver.Solver2;
using Solver2.Parser;

namespace Solver
{
	public class MonomialStr : ExprBase
	{
	  //########################################
	  //#               Members                #
	  //########################################
		public string _maxPower = "";
		/// <summary>
		/// Cached coefficient, valid once _didValue is true.
		/// </summary>
		ValueStr _saveValu;
		bool _didValue;
		/// <summary>
		/// Cached valuWithVars result, valid once _didValueWithVars is true.
		/// </summary>
		ValueStr _saveValuWithVars;
		bool _didValueWithVars;
		/// <summary>
		/// Cached numerator, built on first read.
		/// </summary>
		MonomialStr _numm;
	  //########################################
	  //#       Constructors/Destructors       #
	  //########################################

		public MonomialStr(string inTxt)
		{
			// The text is stored as given; nothing is parsed until a member is read.
			str = inTxt;
		}

		public MonomialStr()
		{
		}

		//##################################################
		//#               Properties                       #
		//##################################################

		/// <summary>
		/// retrieves the whole number or simple fraction of a "term"(i.e. the 3 in 3x)
		/// </summary>
		/// <returns>2 -2 1/5 4/3</returns>
		public ValueStr valu
		{
			get
			{
				if (_didValue)
				{
					return _saveValu;
				}
				bool foundOne = false;
				string retVal = "";
				bool inExponent = false;
				bool lnFunction = false;
				ExprStr insideString = new ExprStr();
				int parenCount = 0;

				// The scan stops at the first variable outside both an exponent and a function
				// name, at the first '(' or '[' outside an exponent, or at '~'; for -3x^2^ it
				// collects "-3".
				foreach (char c in str)
				{
					bool isParen = (c == '(' || c == '[');
					bool isCloseParen = (c == ')' || c == ']');
					bool isVar = ProbChr.VARIABLES.Contains(c);
					// Only top-level carets toggle the exponent state, and brackets inside an
					// exponent are not counted.
					if (c == '^' && parenCount == 0)
					{
						inExponent = !inExponent;
					}
					if (c == '@')
					{
						lnFunction = !lnFunction;
					}
					else if (c == '&')
					{
						lnFunction = !lnFunction;
					}
					else if (c == '(' || c == '[')
					{
						if (!inExponent)
						{
							parenCount++;
						}
					}
					else if (c == ')' || c == ']')
					{
						if (!inExponent)
						{
							parenCount--;
						}
					}
					if ((isParen && parenCount > 0 && !inExponent) ||
						(c == '~' && !inExponent) ||
						(isVar && !inExponent && !lnFunction && parenCount == 0))
					{
						break;
					}
					else if ((!isVar | inExponent) && parenCount == 0 && !foundOne && c != '*' || (c == '*' & inExponent))
					{
						retVal += c;
					}
				}

				// A missing coefficient or a bare sign means an implicit one: "+x" gives +1 and
				// "-x" gives -1.
				if (retVal == "+" || retVal == "")
				{
					retVal = "+1";
				}
				if (retVal == "-")
				{
					retVal = "-1";
				}
				var output = new ValueStr(retVal);
				_saveValu = output;
				_didValue = true;
				return output;
			}
		}

		/// <summary>
		/// retrieves the whole number or simple fraction of a "term"(i.e. the a in ax or (b)(ax)) but includes if there is a variable without a power
		/// </summary>
		/// <returns>2 -2 -x 1/5 4/3</returns>
		public ValueStr valuWithVars
		{
			get
			{
				if (_didValueWithVars)
				{
					return _saveValuWithVars;
				}
				string retVal = "";
				bool inExponent = false;
				bool lnFunction = false;
				int parenCount = 0;

				// Unlike valu, variables do not end this scan, so -3x^2^(y+1) gives "-3x^2^",
				// stopping at the parenthesis; '*' outside exponents is dropped, so 2*x gives
				// "2x".
				foreach (char c in str)
				{
					bool isParen = (c == '(' || c == '[');
					if (c == '^' && parenCount == 0)
					{
						inExponent = !inExponent;
					}
					if (c == '@')
					{
						lnFunction = !lnFunction;
					}
					else if (c == '&')
					{
						lnFunction = !lnFunction;
					}
					else if (c == '(' || c == '[')
					{
						if (!inExponent)
						{
							parenCount++;
						}
					}
					else if (c == ')' || c == ']')
					{
						if (!inExponent)
						{
							parenCount--;
						}
					}
					if ((isParen && parenCount > 0 && !inExponent) || (c == '~' && !inExponent))
					{
						break;
					}
					else if (parenCount == 0 && c != '*' || (c == '*' & inExponent))
					{
						retVal += c;
					}
				}

				if (retVal == "+" || retVal == "")
				{
					retVal = "+1";
				}
				if (retVal == "-")
				{
					retVal = "-1";
				}
				var output = new ValueStr(retVal);
				_saveValuWithVars = output;
				_didValueWithVars = true;
				return output;
			}
		}

		/// <summary>
		/// Returns a fraction of a term
		/// </summary>
		/// <returns></returns>
		public FractionStr fraction
		{
			get
			{
				string retVal;
				// For 3x/4 the result is the numerator's coefficient over the denominator, 3/4; a
				// term that is not a fraction yields an empty FractionStr.
				if (isFraction())
				{
					retVal = numerator.valu.str + "/" + denominator.str;
				}
				else
				{
					retVal = "";
				}
				return new FractionStr(retVal);
			}
		}
		/// <summary>
		/// helps take the numerator of any monomial just in case there is an exponent and been fooled by the nominator in the exponent
		/// </summary>
		/// <returns></returns>
		public MonomialStr numerator
		{
			get
			{
				if (_numm == null)
				{
					_numm = new MonomialStr(getNumerator);
				}
				return _numm;
			}
		}

		/// <summary>
		/// Retrieves the denominator of a monomial or simple Fraction
		/// </summary>
		/// <returns></returns>
		public ValueStr denominator
		{
			get
			{
				// The denominator is not cached but worked out on every read, and an empty term
				// gives an empty ValueStr without calling getDenominator.
				if (str != "")
				{
					return new ValueStr(getDenominator);
				}
				return new ValueStr("");
			}
		}

		/// <summary>
		/// retrieves the constant symbols of a term that are not in an exponent, together with their powers
		/// </summary>
		/// <returns></returns>
		public MonomialStr constant
		{
			get
			{
				string retVal = "";
				MathBoolean inExponent = new MathBoolean();


				// Each symbol from varList whose first character is a constant and that occurs
				// outside an exponent is appended along with its caret power.
				if (hasConstant)
				{
					foreach (string term in varList())
					{
						if (isConstant(term[0]) && hasVariableNotInExp(term))
						{
							retVal += term + getPowerWithCarets(term);
						}
					}
					return new MonomialStr(retVal);
				}
				return new MonomialStr("");
			}
		}

		/// <summary>
		/// returns true if there is an exponent on a term
		/// </summary>
		/// <returns></returns>
		public bool hasExp
		{
			get
			{
				bool retVal = false;
				// Any caret counts, including one inside parentheses or on a coefficient.
				if (str.IndexOf("^") >= 0)
				{
					return true;
				}
				return retVal;
			}
		}

		/// <summary>
		/// returns true if there is a negative exponent for a type
		/// </summary>
		/// <returns></returns>
		public bool hasNegExp
		{
			get
			{
				bool retVal = false;

				// Only the exponents of variables are checked, each through get_hasNegExp; an
				// exponent on a constant coefficient is not considered.
				if (str.Contains("^") && hasVariable())
				{
					foreach (string ent in VarListNoConstantsA())
					{
						retVal = retVal | get_hasNegExp(ent);
					}
				}
				return retVal;
			}
		}

		public bool isFraction()
		{
			return (str.Contains("/") && (new ExprStr(str)).IsFraction);
		}

		public bool get_hasNegExp(string var)
		{
			PowStr pow = getPower(var, 1);

			// Only a one-term exponent is tested: x^-2^ reports negative, while x^(-2+y)^ has two
			// terms and gives false.
			if (pow.insideParen.numberOfTerms == 1)
				{
					if (pow.insideParen.getExpr(0).isNegative)
						return true;
					return false;
				}
			return false;
		}

		/// <summary>
		/// returns true if there is a fractional exponent on a term
		/// </summary>
		/// <returns></returns>
		public bool hasFracExp()
		{
			bool retVal = false;

			// Both a slash and a caret must appear after the first character. The coefficient's
			// exponent starts the result and any variable's exponent can turn it true, but with no
			// variable the result is false even when the coefficient's exponent holds a fraction.
			if (str.IndexOf("/") > 0 && str.IndexOf("^") > 0)
			{

				retVal = valu.power().insideParen.hasFraction;

				if (hasVariable())
				{
					foreach (string ent in varList())
					{
						retVal = retVal || hasFracExp(ent);
					}
				}
				else
				{
					retVal = false;
				}
			}
			return retVal;
		}

		public bool hasComplexExp
		{
			get
			{
				if (hasExp)
				{
					bool retVal = false;
					retVal = valu.power().isCompound;

					if (hasVariable())
					{
						foreach (string ent in varList())
						{
							retVal = retVal || this.get_hasComplexExp(ent);
						}
					}
					return retVal;
				}
				return false;
			}
		}


		public bool hasFracExp(string var)
		{
			PowStr pow = getPower(var, 1);

			if (new CompoundPolyStr(pow.str).hasFraction | new CompoundPolyStr(pow.insideParen.str).hasFraction)
			{
				return true;
			}
			return false;
		}

		public bool get_hasComplexExp(string var)
		{
			if (hasExp)
			{
				PowStr pow = getPower(var, 1);

				// An exponent counts as complex if it contains a variable, has more than one term,
				// or has more than one '('.
				if (pow.hasVariable() || pow.insideParen.numberOfTerms > 1 || pow.insideParen.charCount("(") > 1)
					{
						return true;
					}
				return false;
			}
			return false;
		}

		public string getExprExceptVar(string var)
		{
			string retVal = null;
			// The coefficient starts the result, and "+1" is cut to "+" before symbols are
			// appended; so xy without x gives "+y", and 3xy^2^ without x gives "3y^2^".
			retVal = valu.ToString();

			if (hasVariable(var))
			{
				foreach (string fVariable in varList())
				{
					if (fVariable != var)
					{
						if (retVal == "+1") { retVal = "+"; }
						// Symbols whose own exponent contains var are left out, as are symbols
						// found only inside exponents.
						if (!getPower(fVariable, 1).hasVariable(var) && hasVariableNotInExp(fVariable))
						{
							retVal += fVariable + getPowerWithCarets(fVariable);
						}
					}
				}
			}
			else
			{
				if (retVal == "+1") { retVal = "+"; }
				// When var is absent, the coefficient is followed by the whole variable part from
				// vars.
				retVal += vars;
			}

			return retVal;
		}

		public bool hasVariableNotInExp()
		{
			if (vars != "" && (hasVariable()))
			{
				return true;
			}
			return false;
		}

		public string getMaxPower()
		{
			// An empty result is not cached, since only a non-empty _maxPower is returned early; a
			// term with no qualifying variable is rescanned on every call.
			if (_maxPower != "")
			{
				return _maxPower;
			}
			string workvar = "";
			string retVal = "";
			foreach (string fVariable in varList())
			{
				if (hasVarNotInExp(fVariable))
				{
					PowStr a = getPower(fVariable, 1);

					// Compound exponents are skipped; among the rest, the exponent of the variable
					// whose PowStr wins getLargerExponent against the current best is kept.
					if (!a.insideParen.IsCompound)
					{
						workvar = a.insideParen.str;

						if (a.hasVariable() && retVal == "0")
						{
							retVal = workvar;
						}
						else if (a.getLargerExponent(new PowStr(retVal)) == a.str)
						{
							retVal = getPower(fVariable).insideParen.str;
						}
					}
				}

			}
			_maxPower = retVal;
			return _maxPower;
		}
		public bool isZero
		{
			get
			{
				// An empty term is rewritten to "1" in str itself, so it is not zero and every
				// later read sees "1".
				if (str == "")
				{
					str = "1";
				}
				if (str == "+0" || str == "0" || str == "-0" || str == "\\0")
				{
					return true;
				}

				global::Solver2.Node n;
				// Other spellings are parsed with any leading '*' removed; a parse that does not
				// yield a RationalNumber gives false.
				SolverParser.TryMakeNode(str.TrimStart('*'), out n);
				if (n is global::Solver2.Factors.RationalNumber && ((global::Solver2.Factors.RationalNumber)n).Value == decimal.Zero)
					return true;

				return false;
			}
		}

		public bool isOne
		{
			get
			{
				if (str == "")
				{
					str = "1";
				}
				// A bare "+" or "*", or a braced 1, stands for an implicit coefficient of one.
				if (str == "+" || str == "+1" || str == "1" || str == "" || str == "*" || str == "*1" || str == "{1}")
				{
					return true;
				}
				global::Solver2.Node n;
				SolverParser.TryMakeNode(str.TrimStart('*'), out n);
				if (n is global::Solver2.Factors.RationalNumber && ((global::Solver2.Factors.RationalNumber)n).Value == decimal.One)
					return true;

				return false;
			}
		}

		public bool isOneorIsNegOne
		{
			get
			{
				if (isOne | isNegOne)
				{
					return true;
				}
				return false;
			}
		}

		public bool isNegOne
		{
			get
			{
				if (str == "")
				{
					str = "1";
				}
				global::Solver2.Node n;
				// Unlike isZero and isOne, this parses the text without removing a leading '*'.
				SolverParser.TryMakeNode(str, out n);
				if (str == "-" | str == "-1" || (n is global::Solver2.Factors.RationalNumber && ((global::Solver2.Factors.RationalNumber)n).Value == decimal.MinusOne))
				{
					return true;
				}
				return false;
			}
		}
		public bool hasVariableNotInExp(string var)
		{
			// The variable must appear, the variable part from vars must be found in str, and var
			// must match an entry of fullVarList exactly.
			if (hasVariable(var) && str.IndexOf(vars) >= 0)
			{

				foreach (string fvar in fullVarList())
				{
					if (fvar == var)
					{
						return true;
					}
				}
				return false;

			}
			return false;
		}

		public bool IsMultiplyable
		{
			get
			{
				if (multiplyVer != "")
				{
					return true;
				}
				return false;
			}
		}

		public string multiplyVer
		{
			get
			{
				// A factor of +1 in any of these spellings changes nothing in a product, so it
				// maps to "" and IsMultiplyable is false; a bare "-" becomes "-1".
				if (str == "+" || str == "+1" || str == "*" || str == "*1")
				{
					return "";
				}
				if (str == "-")
				{
					return "-1";
				}
				return str;
			}
		}

		public MonomialStr varsStr
		{
			get
			{
				return new MonomialStr(vars);
			}
		}

		public string vars
		{
			get
			{
				bool foundVar = false;
				string retVal = "";
				MathBoolean inExponent = new MathBoolean();
				int parrenCount = 0;
				// Everything from the first variable outside an exponent to the end of the text is
				// returned, later exponents included: 3x^2^y gives "x^2^y", 2^x^y gives "y", and
				// -3 gives "".
				foreach (char c in str)
				{
					if (ProbChr.VARIABLES.Contains(c) && !inExponent.val)
					{
						foundVar = true;
					}
					else if (c == '^')
					{
						inExponent.reverseBoolean();
					}
					else if (c == '(' || c == '[')
					{
						parrenCount++;
					}
					else if (c == ')' || c == ']')
					{
						parrenCount--;
					}
					if (foundVar)
					{
						retVal += c;
					}
				}
				return retVal;
			}
		}

		public string varsNoImag
		{
			get
			{
				bool foundVar = false;
				string retVal = "";
				foreach (char c in str)
				{
					// Exponents are not tracked here, so the first variable other than 'i' starts
					// the copy even if it sits inside an exponent; 3ix gives "x".
					if (isVariable(c) && c != 'i')
					{
						foundVar = true;
					}
					if (foundVar)
					{
						retVal += c;
					}
				}
				return retVal;
			}
		}

		public ArrayList getPreviousVars(string startVar)
		{
			ArrayList retVal = new ArrayList();
			foreach (string t in varList())
			{
				// Order is decided by cCharInt value, not by position in the term.
				if (cCharInt(t) < cCharInt(startVar))
				{
					retVal.Add(t);
				}
			}
			return retVal;
		}

		public string getRemainingVars(string startVar)
		{
			bool foundNext = false;
			string retVal = "";
			// Each variable after startVar, in fullVarList order, is written with its exponent in
			// carets even when that exponent is the default "+1"; from x in x^2^yz this gives
			// y^+1^z^+1^.
			if (hasVariable(startVar) & startVar != "")
			{
				foreach (string fVar in fullVarList())
				{
					if (fVar == startVar)
					{
						foundNext = true;
					}
					else if (foundNext)
					{
						retVal += fVar + "^" + getPower(fVar, 1).str + "^";
					}
				}
			}
			else
			{
				// If startVar is empty or absent, the full variable part is returned.
				retVal = vars;
			}

			return retVal;
		}

		public string getPrecedingVars(string startVar)
		{
			string retVal = "";
			if (hasVariable(startVar) & startVar != "")
			{
				// Variables are collected in varList order until startVar is reached; only those
				// outside exponents are kept, each with a caret exponent.
				foreach (string t in varList())
				{
					if (t == startVar)
					{
						return retVal;
					}
					if (hasVariableNotInExp(t))
					{
						retVal += t + "^" + getPower(t, 1).str + "^";
					}
				}
			}
			else
			{
				retVal = "";
			}
			return retVal;
		}

		/// <summary>
		/// Changes the sign of the term
		/// </summary>
		/// <returns></returns>
		public MonomialStr changeSign()
		{
			return new MonomialStr(changeSignStr());
		}

		public bool get_isEquivalentTo(MonomialStr term)
		{
			// Equivalence is a text comparison after replaceFrontPlus is applied to both sides.
			if (term.replaceFrontPlus() == replaceFrontPlus())
			{
				return true;
			}
			return false;
		}

		public double getMonomialPower()
		{
			double retVal = 0;
			// The numeric exponent of each non-constant variable is summed, reading the first term
			// of each: x^2^y^3^ gives 5, and xy^2^ gives 3, because a missing exponent reads as
			// +1.
			foreach (string ent in (new ExprStr(str).numerator).VarListNoConstantsA())
			{
				retVal += (numerator.getPower(ent, 1).insideParen.getExpr(0)).numerator.valu.ToDouble();
			}
			return retVal;
		}
		public PowStr getPower(string var, int occurenceOfVar)
		{
			bool foundVar = false;
			bool inExponent = false;
			string retVal = "";
			int parenCount = 0;
			// A variable not found in the text has power +0, and text with no caret at all gives
			// +1.
			if (!str.Contains(var))
			{
				return new PowStr("+0");
			}
			if (str.IndexOf('^') >= 0)
			{
				// Occurrences of the variable outside exponents are counted so that occurenceOfVar
				// can pick, say, the second x in a term.
				Dictionary<string, int> countOfVars = new Dictionary<string, int>();
				foreach (string varL in varList())
				{
					countOfVars.Add(varL, 0);
				}
				foreach (char c in str)
				{
					if (c == '^' && parenCount == 0)
					{
						if (!inExponent)
						{
							inExponent = true;
						}
						else
						{
							inExponent = false;
						}
					}
					else if ((c == '(' || c == '[') && inExponent)
					{
						parenCount++;
					}
					else if ((c == ')' || c == ']') && inExponent)
					{
						parenCount--;
					}
					else if (c.ToString() == var && !inExponent)
					{
						foundVar = true;
						countOfVars[c.ToString()] = Convert.ToInt32(countOfVars[c.ToString()]) + 1;
					}
					else if (!inExponent && ProbChr.VARIABLES.Contains(c))
					{
						foundVar = false;
					}
					// Characters are collected while inside the exponent that follows the chosen
					// occurrence, excluding the top-level carets; for x^2^y^3^ and y this yields
					// "3".
					if (foundVar & inExponent && Convert.ToDouble(countOfVars[var]) == occurenceOfVar && !(c == '^' & parenCount == 0))
					{
						retVal = retVal + c;
					}
				}
			}
			if (retVal == "")
			{
				retVal = "+1";
			}
			return new PowStr(retVal);
		}

		public PowStr getPower(string var)
		{
			return getPower(var, 1);
		}

		public string getPowerWithCarets(string var)
		{
			string retVal = "";
			string power = getPower(var, 1).str;
			// A power of one gives "", so the result can be appended straight after a symbol; any
			// other power such as 2 becomes ^2^.
			if (power != "+1" && power != "1")
			{
				retVal = "^" + power + "^";
			}
			return retVal;
		}

		public bool isPerfectRoot(int index)
		{
			// A root index of zero is never perfect, and an empty term counts as perfect.
			if (index == 0) return false;
			if (str == "") { return true; }
			// A term with a variable but no exponent, such as x, gives false, as does any variable
			// inside an exponent.
			if (hasExponent() || !hasVariable())
			{
				if (!hasVarInExp())
				{
					// The term is placed under a radical written as ~;index;(term)~ and
					// simplified; for index 2 and 4x^2^ this is +~;2;(4x^2^)~.
					PolyOper newOp = new PolyOper("+~;" + index + ";(" + removeFrontOper() + ")~", new ProblemInfo());
					ExprStr newE = newOp.simplify(false).toExprStr();

					// The root is perfect when the simplified result is non-empty and holds
					// neither a radical nor an imaginary part.
					return !newE.hasRadical && newE.str != "" && !newE.hasImag();
				}
			}
			return false;
		}

		public string cleanFraction()
		{
			string retVal = null;
			string addStr = "";
			retVal = numerator.str;
			if (numerator.str == "-") { retVal = numerator.str + "1"; }

			if (str == "+/+")
			{
				addStr = "+1";
			}
			else if (str == "+/")
			{
				addStr = "+1";
			}
			else if (str == "*/")
			{
				addStr = "*1";
			}

			if (str == "+{+")
			{
				addStr = "+1";
			}
			else if (str == "+{")
			{
				addStr = "+1";
			}
			else if (str == "*{")
			{
				addStr = "*1";
			}

			if (str.StartsWith("/"))
			{
				addStr = "+1" + addStr;
			}

			// Bare signs become explicit ones, and an empty numerator becomes 1.
			if (retVal == "*") { retVal = "*1"; }
			if (retVal == "+") { retVal = "+1"; }
			if (retVal == "") { retVal = "1"; }
			// A denominator of one in any of these spellings leaves the numerator standing alone.
			if (denominator.str == "1" || denominator.str == "" || denominator.str == "+1" || denominator.str == "+")
			{
				addStr = retVal;
			}
			else if (denominator.str != "")
			{
				if (hasDivision())
				{
					// A term written with ÷ keeps ÷ rather than switching to /.
					addStr = retVal + "÷" + denominator.str;
				}
				else
				{
					addStr = retVal + "/" + denominator.str;
				}
			}

			ExprStr checker = new ExprStr(addStr);
			// A -1 coefficient in front of variables is shortened to a minus sign, so -1x/2
			// becomes -x/2.
			if (checker.numerator.vars != "" & checker.numerator.valu.isNegOne)
			{
				if (addStr.StartsWith("-1")) { addStr = "-" + addStr.Substring(2); }
			}
			// A plus right after / or ÷ is dropped and addplus is applied; the result replaces
			// str, but values already cached by other members are not updated.
			str = (new ExprStr((addStr.Replace("/+", "/").Replace("÷+", "÷")))).addplus();
			return str;
		}
	}
}
