using System;
using System.Collections.Generic;
using System.Linq;
using Solver.General;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Parser;

namespace Solver
{
	internal abstract class OperBase
	{
		#region variable methods
		/// <summary>
		/// Finds a specified number of characters not used in the probelm, starting at 'x'.
		/// </summary>
		/// <param name="length">The number of unused variable characters to return.</param>
		/// <param name="instr">The string with variables that should not be used.</param>
		/// <returns>An array of characters that can be used to represent a variable that is not used in the problem.</returns>
		public char[] findNewVars(int length, string instr)
		{
			// The limit of 26 matches one-letter names. A length the alphabet cannot supply after
			// excluding used letters also throws below.
			if (length > 26)
			{
				throw new ArgumentException("Cannot have more than 26 variables", "length");
			}

			if (length < 0)
			{
				throw new ArgumentException("Cannot have less than 0 variables", "length");
			}

			var newVars = new char[length];
			int i = 0;
			// Letters are taken in the order of Variables.Alphabet, skipping any that already
			// appear in instr.
			foreach (var ent in Variables.Alphabet)
			{
				if (!instr.Contains(ent.ToString()))
				{
					newVars[i] = ent;
					i++;
				}
				if (i >= length)
				{
					break;
				}
			}
			if (i < length)
			{
				throw new ArgumentException("There are not as many new variables as requested", "instr");
			}
			return newVars;
		}

		public string replaceWithReserved(string instr, string var, string valTosub)
		{
			var retVal = instr;

			// The function names are swapped for unused single letters so that replacing the
			// variable does not change their letters, as with the "s" or "c" in "sec".
			string[] reservedWords = "sin,cos,tan,cot,sec,csc,log,sinh,cosh,tanh".Split(',');
			char[] replacementChars = findNewVars(reservedWords.Length, instr + valTosub);

			/////replace all occurence of 'x' with (value)
			var swapper = new Dictionary<string, string>();
			int index = 0;
			foreach (string series in reservedWords)
			{
				// The swap is undone after substitution using this letter-to-name map, so each
				// placeholder must be a letter not found in instr or in the value.
				swapper.Add(replacementChars[index].ToString(), series);
				retVal = retVal.Replace(series, replacementChars[index].ToString());
				index++;
			}

			// Every occurrence of var is replaced by parenthesised text, including occurrences
			// inside other names.
			retVal = retVal.Replace(var, "(" + valTosub + ")");

			foreach (var rChar in replacementChars)
			{
				retVal = retVal.Replace(rChar.ToString(), swapper[rChar.ToString()]);
			}


			return retVal;
		}
		public StepHolder evalaute(MonomialStr instr, string varToSub, string valToSub)
		{
			return evaluate(instr.str, varToSub, valToSub);
		}

		public StepHolder evalaute(CompoundExprStr instr, string varToSub, string valToSub)
		{
			return evaluate(instr.str, varToSub, valToSub);
		}
		public StepHolder evalaute(ExprStr instr, string varToSub, string valToSub)
		{
			return evaluate(instr.str, varToSub, valToSub);
		}
		#endregion

		#region color methods

		/// <summary>
		/// addColor string with the predetermined gray color
		/// </summary>
		/// <param name="ins"></param>
		/// <returns></returns>
		public string addColor(string ins)
		{
			if (ins != "") { return "COLOR<I>gray<i>" + ins + "ENDCOLOR"; }
			return ins;
		}

		/// <summary>
		/// Removes the coloring.
		/// </summary>
		/// <param name="ins"></param>
		/// <returns></returns>
		public string removeColor(string ins)
		{
			// The prefix puts a color code between <I> and <i>; those markers become '#', and
			// everything between a pair of '#' is dropped, which removes the color codes.
			string orig = "<C><I>-2894893<i>" + ins + "<c>";
			string newStr = "";
			bool isIn = false;
			string intxt2 = orig.Replace("ENDCOLOR", "").Replace("COLOR", "").Replace("<C>", "").Replace("<c>", "").Replace("<I>", "#").Replace("<i>", "#");
			for (int i = 0; i < intxt2.Length; i++)
			{
				char c = intxt2[i];
				if (c == char.Parse("#"))
				{
					if (isIn)
					{
						isIn = false;
					}
					else
					{
						isIn = true;
					}
				}
				else
				{
					if (!isIn)
						newStr = newStr + Convert.ToString(c);
				}
			}
			return newStr;
		}
		#endregion

		#region basic methods

		/// <summary>
		/// Substitutes a value for a variable in the expression.
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="varToSub"></param>
		/// <param name="valToSub"></param>
		/// <returns></returns>
		public StepHolder evaluate(string instr, string varToSub, string valToSub)
		{
			var instruct = new StepHolder();
			var valueToSub = "";
			var cChar = "";
			var sr = new StepReplacer();
			// Function calls are taken out into placeholders first; their insides are substituted
			// separately so that the scan below does not touch them.
			var newStr = sr.replaceOutExpr(new PolyStr(instr));
			var prevLetter = ' ';
			var nextLetter = ' ';

			// Substitute X for value into trig functions, ln, etc.
			foreach (string name in sr.used)
			{
				string val = sr.get_val(name);
				sr.set_val(name, this.replaceWithReserved(val, varToSub, valToSub));
			}

			for (int i = 0; i <= newStr.Length - 1; i++)
			{
				cChar = Convert.ToString(newStr[i]);
				if (i > 0)
				{
					prevLetter = newStr[i - 1];
				}
				else
				{
					prevLetter = ' ';
				}

				if (i == newStr.Length - 1)
				{
					nextLetter = ' ';
				}
				else
				{
					nextLetter = newStr[i + 1];
				}

				bool prevIsParen = (prevLetter == '(' || prevLetter == '[');
				bool nextIsParen = (nextLetter == '(' || nextLetter == '[');
				bool nCloseParen = (nextLetter == ')' || nextLetter == ']');
				bool nextIsOper = (nextLetter == '+' || nextLetter == '-');


				if (cChar == varToSub)
				{
					// Right after an opening parenthesis and before a plus, a minus or a parenthesis,
					// the value goes in without extra parentheses; anywhere else it is wrapped so
					// that a sign or product stays grouped.
					if (prevIsParen || ((new ExprStr(valToSub)).isNegative && prevIsParen))
					{
						if (nextIsOper || nextIsParen || nCloseParen)
						{
							valueToSub += valToSub;
						}
						else
						{ valueToSub = valueToSub + "(" + valToSub + ")"; }
					}
					else
					{ valueToSub = valueToSub + "(" + valToSub + ")"; }
				}
				else
				{ valueToSub = valueToSub + cChar; }

			}
			{
				if (varToSub != "")
				{
					instruct.Add(new ProbStep {
								   new Explanation("Replace the variable {0} with {1} in the expression.", varToSub, valToSub),
								   new Explanation("{0}", valueToSub),
								 });
				}
				else
				{
					instruct.Add(new ProbStep {
								   new Explanation("Since there is no variable to replace, the result is {0}.", valueToSub),
								   new Explanation("{0}", valueToSub),
								 });
				}

				foreach (string name in sr.used)
				{
					string val = sr.get_val(name);
					var strTrig = new TrigTermStr(val);
					if (strTrig.hasTrig)
					{
						// Trig calls are rebuilt with '@' and '&', and with the power between
						// carets, so the text matches what the parser reads.
						if (strTrig.power.isNotOne)
						{
							val = "@" + strTrig.type + "^" + strTrig.power.str + "^" + strTrig.insideWithParen() + "&";
						}
						else
						{
							val = "@" + strTrig.type + strTrig.insideWithParen() + "&";
						}
					}
					// Sub 'x' for (value)
					instruct.replaceVarWithValue(name, val);
				}
				return instruct;
			}

		}


		#endregion
	}
}
