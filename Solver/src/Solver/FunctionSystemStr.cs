using System;
using System.Collections;
using System.Linq;
using Solver.General;

namespace Solver
{
	internal class FunctionSystemStr : EquationSystemStr
	{
		/// <summary>
		/// A doubled plus is collapsed before parsing, while the "&lt;W&gt;" check below still
		/// reads the raw input. An index test of &gt; 0 misses a marker at position 0.
		/// </summary>
		public FunctionSystemStr(string ins) : base(ins.Replace("++", "+"))
		{
			string text = "";
			if (ins.IndexOf("<W>") > 0)
			{
				this._valid = true;
			}
			else
			{
				this._valid = true;
				// The first pass gathers the function names and first definitions before any
				// expression is scanned, because the second pass needs funcNames and origFuncs.
				foreach (Equations.EquationStr equationStr in this.getAllEq())
				{
					if (equationStr.str.Contains("="))
					{
						FunctionStr functionStr = new FunctionStr(equationStr.str);
						string var = functionStr.Var;
						this.funcNames.Add(functionStr.FuncName);
						// When a name repeats, only its first definition is kept in origFuncs.
						if (!this.origFuncs.ContainsKey(functionStr.FuncName))
						{
							this.origFuncs.Add(functionStr.FuncName, equationStr.str);
						}
						if (text == "")
						{
							text = equationStr.str;
						}
						else
						{
							text = text + "," + equationStr.str;
						}
					}
				}
				foreach (Equations.EquationStr equationStr2 in this.getAllEq())
				{
					if (!equationStr2.isEquation)
					{
						// In an explicit "fogmode" line, the text before "<o>" names the functions
						// and a parenthesised value after it is the evaluation point.
						if (equationStr2.str.Contains("fogmode"))
						{
							string text2 = equationStr2.str.Replace("<o>", "?");
							string[] array = text2.Split("?".ToCharArray());
							string value = array[1];
							this.oper = new PolyStr("+" + array[0].Replace("(", "").Replace(")", "").Replace("<O>", "").TrimStart(new char[]
							{
								'+'
							}));
							if (value.IndexOf("(") >= 0)
							{
								value = value.TrimStart("+".ToCharArray());
								value = value.TrimStart(")".ToCharArray());
								FactorStr factorStr = new FactorStr(value);
								this.operationVals.Add("fogmode", factorStr.insideParen.str);
							}
						}
						else
						{
							string operText = "";
							string parenText = "";
							string powerText = "";
							bool flag = false;
							if (this.origFuncs.ContainsValue(equationStr2.str))
							{
								flag = true;
							}
							else if (equationStr2.RightSide.numberOfTerms == 1 & equationStr2.charCount("(") + equationStr2.charCount("[") > 1)
							{
								CompoundFactorStr compoundFactorStr = new CompoundFactorStr(equationStr2.RightSide.str);
								if (compoundFactorStr.FactorCount == 1)
								{
									string str2 = compoundFactorStr.frontTerm.str;
									CompoundFactorStr compoundFactorStr2 = new CompoundFactorStr(compoundFactorStr.getFactor(0).insideParen.str);
									string str3 = compoundFactorStr2.frontTerm.str;
									string text3 = compoundFactorStr2.getFactor(0).insideParen.str;
									string text4 = str2 + "o" + str3;
									// Inner variables are peeled off one at a time, each one
									// extending the chain.
									while (new ExprStr(text3).hasVariable() && text3.Contains("("))
									{
										text4 = text4 + "o" + new ExprStr(text3).getVar(0);
										text3 = text3.Replace(new ExprStr(text3).getVar(0), "");
									}
									this.oper = new PolyStr("+fogmode," + text4);
									new FactorStr(text4);
									if (text3 != "" & !new ExprStr(text3).hasVariable())
									{
										this.operationVals.Add("fogmode", text3);
									}
									flag = true;
								}
							}
							if (!flag)
							{
								string text2 = equationStr2.str;
								// Scan character by character. A function name, or a closing
								// parenthesis in a one-term expression, starts an operand. Primes
								// count derivative orders, ^-1^ marks an inverse, and the
								// bracketed text after it is stored as that operand's value.
								for (int num = 0; num <= text2.Length - 1; num++)
								{
									char c = text2[num];
									string text5 = c.ToString();
									if ((this.funcNames.Contains(c.ToString()) || (c == ')' && equationStr2.RightSide.numberOfTerms == 1)) && num < text2.Length - 1)
									{
										string text6 = text5;
										operText += text5;
										num++;
										c = text2[num];
										if (c == '\'')
										{
											// Each prime raises derivativeNumber, so f'' gives 2.
											do
											{
												num++;
												c = (num < text2.Length) ? text2[num] : '\0';
												this.derivativeNumber++;
											}
											while (c == '\'');
											this.derivativeFunc = text6;
										}
										else if (c == '^')
										{
											// Everything up to and including the closing caret is
											// gathered, so an inverse yields "-1^".
											do
											{
												num++;
												c = text2[num];
												powerText += c.ToString();
											}
											while (c != '^');
											num++;
											c = text2[num];
											if (powerText == "-1^")
											{
												this.inverses.Add(text6);
												this.operationVals.Add(text6, parenText);
											}
										}
										parenText = "";
										if (c == '(' || c == '[')
										{
											// Depth counter for brackets. The loop runs to the end
											// of the string, so parenText holds only the text at
											// depth 1 or more.
											int num2 = 1;
											do
											{
												num++;
												c = text2[num];
												if (c == ')' || c == ']')
												{
													num2--;
												}
												else if (c == '(' || c == '[')
												{
													num2++;
												}
												if (num2 >= 1)
												{
													parenText += c.ToString();
												}
											}
											while (num != text2.Length - 1);
											if (powerText == "-1^")
											{
												this.operationVals.Add(text6 + "^-1^", parenText);
											}
											else if (text6 == ")")
											{
												this.operationVals.Add("oper", parenText);
											}
											else
											{
												this.operationVals.Add(text6, parenText);
											}
										}
										else
										{
											// Step back so the character after the name is handled
											// again as ordinary text.
											num--;
										}
									}
									else
									{
										operText += c.ToString();
									}
								}
								this.oper = new PolyStr(operText);
							}
						}
					}
					// The parsed function set is rebuilt from the equations on every pass of this
					// loop.
					this.funcs = new EquationSystemStr(text);
				}
				// Input counts as invalid only when no operation was found.
				if (this.oper == null)
				{
					this._valid = false;
				}
			}
		}

		public bool validInput
		{
			get
			{
				return this._valid;
			}
		}

		public PolyStr operation
		{
			get
			{
				return this.oper;
			}
		}

		public PowStr operationPower
		{
			get
			{
				return this.operPow;
			}
		}

		public bool isPiecewise
		{
			get
			{
				return this.str.IndexOf("<W>") >= 0;
			}
		}

		public bool isFogMode()
		{
			return this.operation.str.IndexOf("fogmode") >= 0 || Variables.IsComposition.IsMatch(this.operation.str);
		}

		public string fullFogMode()
		{
			return this.operation.str.Replace("<O>", "").Replace("<o>", "").Replace("+fogmode,", "").Replace("+", "");
		}

		public string fogMode(int i)
		{
			return Convert.ToString(this.fogMode()[i]);
		}

		public ArrayList fogMode()
		{
			ArrayList result;
			if (this.isFogMode())
			{
				ArrayList arrayList = new ArrayList();
				string value = null;
				// The chain is split on "o", so a function name containing the letter o would be
				// split as well.
				string[] array = this.fullFogMode().Replace("(", "").Replace(")", "").Split("o".ToCharArray());
				foreach (string s in array)
				{
					if (s != "o")
					{
						value = s.Replace("+", "");
						arrayList.Add(value);
					}
				}
				result = arrayList;
			}
			else
			{
				result = new ArrayList();
			}
			return result;
		}

		public PolyStr get_operationValue(string var)
		{
			return new PolyStr(Convert.ToString(this.operationVals[var]));
		}

		public string getFunction(string funcName)
		{
			foreach (Equations.EquationStr equationStr in this.funcs.getAllEq())
			{
				FunctionStr functionStr = new FunctionStr(equationStr.str);
				if (functionStr.FuncName == funcName)
				{
					return equationStr.str;
				}
			}
			return "";
		}

		public EquationSystemStr functions
		{
			get
			{
				return this.funcs;
			}
		}

		private EquationSystemStr funcs;

		private bool _valid;

		private PolyStr oper = new PolyStr();

		private PolyStr operVal = new PolyStr();

		private PowStr operPow = new PowStr();

		private Hashtable operationVals = new Hashtable();

		public ArrayList funcNames = new ArrayList();

		public Hashtable origFuncs = new Hashtable();

		public ArrayList inverses = new ArrayList();

		public int derivativeNumber;

		public string derivativeFunc;
	}
}
