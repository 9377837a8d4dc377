/*
 * Rewrites algebra strings one step at a time using pattern rules from the embedded resource
 * "Solver.steps_list.txt". simplify normalises signs with setup, loads the rules into stepList,
 * then keeps feeding the latest step back into simplifyStep while StepHolder.merge returns true.
 * simplifyStep finds a bracket section with PolyStr and getNextSection, and tries each top-level
 * term before trying the whole section. MathScript turns text into a template of placeholder
 * letters, matches it against rule keys through checkStep, and fills in the result from saveData.
 * Each template build clears and refills saveData, so the substitution must use the template just
 * built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Solver
{
	public class MathScriptCompiler
	{
		/// <summary>
		/// Maps placeholder names to the text they replaced; createTemplate also stores an
		/// uppercase key holding the sign and coefficient before the first letter.
		/// </summary>
		readonly Dictionary<string, string> saveData = new Dictionary<string, string>();
		/// <summary>
		/// Holds rule pattern to replacement text. Adding a duplicate pattern makes Add throw,
		/// which is why simplify clears it first.
		/// </summary>
		readonly Dictionary<string, string> stepList = new Dictionary<string, string>();
		/// <summary>
		/// Puts a sign before the whole string and after each '(' or '|', then merges doubled
		/// signs. Example: "-x+(y-2)" becomes "+-x+(+y-2)" and then "-x+(+y-2)".
		/// </summary>
		internal string setup(string prob)
		{
			var ret = prob;
			ret = "+" + ret;
			ret = ret.Replace("(", "(+");
			ret = ret.Replace("|", "|+");
			ret = ret.Replace("++", "+");
			ret = ret.Replace("+-", "-");

			return ret;
		}

		public StepHolder simplify(string prob)
		{
			var ret = new StepHolder();
			// Records the raw input as the first step, before the sign normalisation.
			ret.add(prob, "test", "", "", false, false, false, false, "", 1);

			var step = setup(prob);

			stepList.Clear();
			var stepAll = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.steps_list.txt"));
			while (stepAll.Peek() >= 0)
			{
				var onestep = stepAll.ReadLine();
				// A rule line needs at least one ";;" and one "=>" in its second field. For
				// example, "simplify;;P=>R" stores key "P" with value "R"; a shorter line throws
				// on indexing.
				if (onestep.IndexOf("simplify") >= 0)
				{
					var separator = new string[] { "=>" };
					var stringSeparators = new string[] { ";;" };
					var toAdd = onestep.Split(stringSeparators, 10, StringSplitOptions.None)[1].Split(separator, 2, StringSplitOptions.None);
					stepList.Add(toAdd[0], toAdd[1]);
				}
			}

			bool hide;
			do
			{
				hide = ret.merge(simplifyStep(step));
				step = ret.last;
			} while (hide);

			return ret;
		}

		/// <summary>
		/// Rewrites one term at a time. startPoly collects the already-handled earlier terms, and
		/// endPoly the untouched later ones, so the holder can rebuild the whole section.
		/// </summary>
		internal StepHolder simplifyEachExpression(string step)
		{
			var holder = new StepHolder();
			var expressions = getExpr(step);
			if (holder.last == "")
			{
				var startPoly = "";
				var endPoly = "";
				for (var i = 0; i < expressions.Count; i++)
				{
					endPoly = "";
					// For terms ["+2x","+3x","-y"] at i=0, endPoly is "+3x-y".
					for (var j = i + 1; j < expressions.Count; j++)
					{
						endPoly += expressions[j];
					}
					holder.startPoly = startPoly;
					holder.endPoly = endPoly;
					var ret = MathScript(expressions[i]);
					if (ret.last != "")
					{
						holder.merge(ret);
						startPoly += ret.last;
					}
					else
					{
						// If no rule matched the grouped template, retries with every letter
						// renamed on its own.
						ret = MathScript(expressions[i], true);
						if (ret.last != "")
						{
							holder.merge(ret);
							startPoly += ret.last;
						}
						else
						{
							startPoly += expressions[i];
						}
					}
				}
			}
			return holder;
		}

		internal StepHolder simplifyStep(string step)
		{
			// Strips these marker tags so they do not reach the templates.
			step = step.Replace("<F>", "").Replace("<f>", "");
			step = step.Replace("<E>", "").Replace("<e>", "");
			var holder = new StepHolder();

			var polyStr = new PolyStr(step);
			var parenDepth = polyStr.parenDepth;

			var times = polyStr.timesAtParenDepth(parenDepth);
			// Tries each run at the deepest depth in order and stops at the first one that yields
			// a step.
			for (var i = 1; i <= times; i++)
			{
				var curStr = getNextSection(step, polyStr.parenDepth, i);
				holder.startPoly = curStr[0];
				holder.endPoly = curStr[2];
				holder.merge(simplifyEachExpression(curStr[1]));
				if (holder.last != "")
				{
					break;
				}
				holder.merge(MathScript(curStr[1]));
				if (holder.last != "")
				{
					break;
				}
			}
			if (holder.last == "")
			{
				// Falls back one depth shallower, using only its first run. At depth 0 this passes
				// -1, and every character of balanced input goes into the middle part.
				var curStr = getNextSection(step, polyStr.parenDepth - 1, 1);
				holder.startPoly = curStr[0];
				holder.endPoly = curStr[2];
				holder.merge(simplifyEachExpression(curStr[1]));
				if (holder.last == "")
				{
					holder.merge(MathScript(curStr[1]));
				}
			}
			return holder;
		}

		/// <summary>
		/// Splits at top-level '+', '-' or '*', keeping the operator on the next piece. Example:
		/// "+2x-(a+b)*3" gives "+2x", "-(a+b)" and "*3"; empty input gives one empty string.
		/// </summary>
		internal Collection<string> getExpr(string ss)
		{
			var exprs = new Collection<string>();
			var depth = 0;
			var expr = "";
			foreach (var c in ss)
			{
				if (c == '(') depth = depth + 1;
				else if (c == ')') depth = depth - 1;
				if ((isOper(c) && depth == 0) && expr != "")
				{
					exprs.Add(expr);
					expr = "";
				}
				expr = expr + c;
			}
			exprs.Add(expr);

			return exprs;
		}

		internal StepHolder MathScript(string step, bool noTemplate = false)
		{
			var holder = new StepHolder();

			string template;
			if (noTemplate)
			{
				template = createTemplateReduction(step);
			}
			else
			{
				template = createTemplate(step);

			}

			// A match only ends the variant loop, so later keys are still tried and one call can
			// add several entries.
			foreach (var toLook in stepList.Keys)
			{
				var list = new Collection<string>();
				list.Add(toLook);
				// A "++" in a key stands for either sign, so both the "+" and "-" forms are tried.
				if (toLook.IndexOf("++") >= 0)
				{
					list.Add(toLook.Replace("++", "+"));
					list.Add(toLook.Replace("++", "-"));
				}
				foreach (var try_code in list)
				{
					if (checkStep(try_code, template))
					{
						var ret_code = stepList[toLook];
						foreach (var key in saveData.Keys)
						{
							ret_code = ret_code.Replace("$" + key, saveData[key]);
						}
						// $oper takes the template's leading operator, or "+" if there is none.
						ret_code = ret_code.Replace("$oper", getOper(template));
						holder.add(ret_code, "test", "", "", false, false, false, false, "", 1);
						break;
					}
				}
			}

			return holder;
		}
		
		internal bool hasCaps(string s)
		{
			var ret = false;
			foreach (var c in s)
			{
				if (Char.IsUpper(c))
				{
					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Handles two script kinds. "match[...];" is compared literally after removing its
		/// brackets. "if[...];" compares the evaluated sides of "==", or is compared literally if
		/// it has no "==". Any other script fails.
		/// </summary>
		internal bool checkStep(string script, string sin)
		{
			var ret = false;
			if (script.IndexOf("match") == 0)
			{
				if (script.Replace("match[", "").Replace("[", "").Replace("];", "") == sin)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			if (script.IndexOf("if") == 0)
			{
				var sss = script.Replace("if[", "").Replace("];", "");
				if (sss.IndexOf("==") >= 0)
				{
					var stringSeparators = new string[] { "==" };
					var checkem = sss.Split(stringSeparators, 10, StringSplitOptions.None);
					// evaluate returns "" for text without "&vars[", so two such sides count as
					// equal.
					if (evaluate(checkem[0]) == evaluate(checkem[1]))
					{
						return true;
					}
					return false;
				}
				if (sss == sin)
				{
					return true;
				}
				return false;
			}
			return ret;
		}

		internal string evaluate(string code)
		{
			var ret = "";
			if (code.IndexOf("&vars[") >= 0)
			{
				code = code.Replace("];", "");
				// The "&vars[" prefix is left in the text passed to MonomialStr; only "];" is
				// removed.
				var polyMon = new MonomialStr(Problem.addInitialPlusSigns(code));
				ret = polyMon.vars;
			}
			return ret;
		}

		internal bool isOper(char c)
		{
			var ret = false;
			if (c == '+' || c == '-' || c == '*')
			{
				ret = true;
			}
			return ret;
		}

		internal string getOper(string term)
		{
			var ret = "+";
			if (term != "")
			{
				var check = term[0];
				if (check == '+' || check == '-' || check == '*')
				{
					ret = check.ToString();
				}
			}
			return ret;
		}
		/// <summary>
		/// Gives each distinct letter the next name from x, y, z, a…w and reuses it on repeats.
		/// Example: "2b+b*c" becomes "2x+x*y" with x→"b" and y→"c". A 27th distinct letter runs
		/// past the array.
		/// </summary>
		internal string createTemplateReduction(string ss)
		{
			var ret = "";
			var v = new[]{
                                    "x", "y", "z", 
                                    "a", "b", "c", "d", "e", "f", "g", "h", "i", "j",
                                    "k", "l", "m", "n", "o", "p", "q", "r", "s", "t",
                                    "u", "v", "w"};
			var findx = 0;
			saveData.Clear();
			foreach (var c in ss)
			{
				if (Char.IsLetter(c))
				{
					if (saveData.ContainsValue(c.ToString()))
					{
						ret += saveData.First(p => p.Value == c.ToString()).Key;
					}
					else
					{
						ret += v[findx];
						saveData.Add(v[findx], c.ToString());
						findx++;
					}
				}
				else
				{
					ret += c.ToString();
				}
			}
			return ret;
		}
		/// <summary>
		/// Replaces each run between operators or brackets with one placeholder. Example: "+2x-3y"
		/// gives "+x+y" with x→"+2x", X→"+2", y→"-3y" and Y→"-3".
		/// </summary>
		internal string createTemplate(string ss)
		{
			var ret = "";
			var v = new[]{
                                    "x", "y", "z", 
                                    "a", "b", "c", "d", "e", "f", "g", "h", "i", "j",
                                    "k", "l", "m", "n", "o", "p", "q", "r", "s", "t",
                                    "u", "v", "w"};
			var findx = 0;
			var temp = "";
			var temporder = "";
			var foundAlph = false;
			saveData.Clear();
			foreach (var c in ss)
			{
				//seen any letters, nonletter indicates change
				if ((isOper(c) || c == '(' || c == ')') && temp != "")
				{
					foundAlph = false;
					var newChar = v[findx];
					findx++;
					saveData.Add(newChar, temp);
					var newCharu = newChar.ToUpper();
					if (!(temporder == "+" && temporder == "-"))
					{
						saveData.Add(newCharu, temporder);
					}
					ret = ret + getOper(temp) + newChar;
					temp = "";
					temporder = "";
				}
				if (Char.IsLetter(c))
				{
					foundAlph = true;
				}
				if ((c == '(') || (c == ')'))
				{
					ret += c.ToString();
				}
				else
				{
					if (!foundAlph)
					{
						// Only characters before the run's first letter go into temporder, which
						// gives the sign-and-coefficient prefix.
						temporder = temporder + c.ToString();
					}
					temp += c.ToString();

				}
			}
			if (temp != "")
			{
				saveData.Add(v[findx], temp);
				saveData.Add(v[findx].ToUpper(), temporder);
				ret = ret + "+" + v[findx];
			}
			return ret;
		}

		/// <summary>
		/// Returns the text before, inside and after the which-th run (from 1) at the given bracket
		/// depth; deeper characters stay in the middle part.
		/// </summary>
		internal string[] getNextSection(string st, int parenDepth, int which)
		{
			var ret = new[] { "", "", "" };
			var here = st;
			var counter = 0;
			var found = false;
			var foundAll = false;
			var runsClosed = 0;
			foreach (var c in here)
			{
				if (c == '(')
				{
					counter++;
				}
				else if (c == ')')
				{
					counter--;
					// Each drop back to the outer depth ends one run, which is how the which-th
					// run is located.
					if (counter == parenDepth - 1)
					{
						runsClosed++;
					}
				}
				// The '(' that opens the run and the ')' that closes it stay outside the middle
				// part. Example: "a+(b+(c))" at depth 1, which 1, gives "a+(", "b+(c)" and ")";
				// "(a)+(b)" with which 2 gives "(a)+(", "b" and ")".
				if (runsClosed == which - 1 && ((counter == parenDepth && !foundAll && (!(c == '('))) || counter > parenDepth))
				{
					ret[1] += c.ToString();
					found = true;
				}
				else if (found)
				{
					ret[2] += c.ToString();
					foundAll = true;
				}
				else
				{
					ret[0] += c.ToString();
				}
			}
			return ret;
		}
	}
}
