/*
 * Reads a function definition such as f(x)=... from an equation string. The function's name and
 * its input variable come from the left side, or from the right side when the left has neither
 * parentheses nor a comma. The getters work on the raw text, removing tag markers and plus signs.
 * SetVarAsValue and the Var setter build new equation text from these parts.
 */
using System;
using Solver.General;
using Solver.Input;

namespace Solver
{
	internal partial class FunctionStr : Equations.EquationStr
	{
		public FunctionStr(string initStr) : base(initStr)
		{
		}

		/// <summary>
		/// With parentheses on the left, a two-factor left side takes its name from the inside of
		/// the first factor; otherwise the front term is the name. A comma form gives the part
		/// before the comma, a right side with parentheses is tried next, and "f" is the default.
		/// </summary>
		public string FuncName
		{
			get
			{
				string result;
				if (LeftSide.hasParen)
				{
					if (new CompoundFactorStr(LeftSide.str).FactorCount == 2)
					{
						result = new CompoundFactorStr(LeftSide.str).getFactor(0).insideParen.replaceFrontPlus();
					}
					else
					{
						result = new CompoundFactorStr(LeftSide.str).frontTerm.replaceFrontPlus();
					}
				}
				else
				{
					string text = null;
					text = LeftSide.str.Replace("<O>", "").Replace("<o>", "");
					if (text.Contains(","))
					{
						result = text.Replace("+", "").Split(new char[]
						{
							','
						})[0];
					}
					else if (RightSide.hasParen)
					{
						if (new CompoundFactorStr(RightSide.str).FactorCount == 2)
						{
							result = new CompoundFactorStr(RightSide.str).getFactor(0).insideParen.replaceFrontPlus();
						}
						else
						{
							result = new CompoundFactorStr(RightSide.str).frontTerm.replaceFrontPlus();
						}
					}
					else
					{
						result = "f";
					}
				}
				return result;
			}
		}

		public bool GraphableFunction
		{
			get
			{
				// True when the right side's only non-constant variable is Var, when it has no
				// non-constant variable, or when y is written in terms of x.
				return (RightSide.hasVariable(Var) && RightSide.variableNoConstantsCount == 1) || RightSide.variableNoConstantsCount == 0 || (RightSide.hasVariable("x") && LeftSide.hasVariable("y"));
			}
		}

		/// <summary>
		/// Tries FunctionStart's third capture group first, then the argument in parentheses on the
		/// left, then the bare left side without tags or plus signs. When the text holds a comma,
		/// the part after the first comma is the variable, so "f,x" gives x.
		/// </summary>
		public string Var
		{
			get
			{
				string text = null;
				if (Variables.FunctionStart.IsMatch(LeftSide.str))
				{
					text = Variables.FunctionStart.Replace(LeftSide.str, "$3").TrimStart(new char[]
					{
						'+'
					});
				}
				else
				{
					if (LeftSide.hasParen)
					{
						if (new CompoundFactorStr(LeftSide.str).FactorCount == 2)
						{
							text = new CompoundFactorStr(LeftSide.str).getFactor(1).insideParen.getVar(0);
						}
						else
						{
							text = new CompoundFactorStr(LeftSide.str).getFactor(0).insideParen.getVar(0);
							if (text == "")
							{
								text = new CompoundFactorStr(LeftSide.str).getFactor(0).insideParen.replaceFrontPlus();
							}
						}
					}
					else
					{
						text = LeftSide.str.Replace("<O>", "").Replace("<o>", "").Replace("<Z>", "").Replace("<z>", "");
						text = text.Replace("+", "");
					}
				}
				string result;
				if (text.IndexOf(",") >= 0)
				{
					result = text.Split(new char[]
					{
						','
					})[1];
				}
				else
				{
					result = text;
				}
				return result;
			}
			// Assigning rewrites the whole equation as name(value), the equals sign and the
			// current right side.
			set
			{
				str = string.Concat(new string[]
				{
					FuncName,
					"(",
					value,
					")",
					Equal,
					RightSide.str
				});
			}
		}

		public bool IsSquareRootFunc
		{
			get
			{
				return RightSide.hasRadical;
			}
		}

		public bool IsAbsFunc
		{
			get
			{
				return RightSide.hasABS;
			}
		}

		/// <summary>
		/// When the left side has no &lt;O&gt; tag and holds f(, g( or h(, returns what is inside
		/// with the parentheses and plus signs removed. Otherwise it falls back to Var.
		/// </summary>
		public string GetInsideFunc
		{
			get
			{
				string result;
				if (!LeftSide.str.Contains("<O>"))
				{
					if (LeftSide.str.Contains("f(") || LeftSide.str.Contains("g(") || LeftSide.str.Contains("h("))
					{
						result = LeftSide.str.Replace("f(", "").Replace("g(", "").Replace("h(", "").Replace("+", "").Replace(")", "");
						return result;
					}
				}
				result = Var;
				return result;
			}
		}

		/// <summary>
		/// Replaces every occurrence of the variable as plain text on both sides, and wraps the
		/// value in parentheses on the right side only.
		/// </summary>
		public string SetVarAsValue(string value)
		{
			return LeftSide.str.Replace(Var, value) + Equal + RightSide.str.Replace(Var, "(" + value + ")");
		}

		/// <summary>
		/// Text shaped like a function (a composition tag or any of the function patterns) gives
		/// its FuncName. Anything else gives its first non-constant variable.
		/// </summary>
		public string GetFunctionName(string func)
		{
			string result;
			if (func.Contains("<O>") || Variables.FunctionDeclaration.IsMatch(func) || Variables.FunctionDeclaration2.IsMatch(func) || Variables.FunctionEvaluate.IsMatch(func) || Variables.FunctionEvaluate2.IsMatch(func) || Variables.FunctionStart.IsMatch(func))
			{
				result = new FunctionStr(func).FuncName;
			}
			else
			{
				result = new ExprStr(func).getVarNoConstants(0);
			}
			return result;
		}
	}
}
