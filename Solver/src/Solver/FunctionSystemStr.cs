/*
 * Parses a system of function definitions plus one operation to perform on them, such as a
 * composition, an evaluation, an inverse or a derivative. The constructor first treats every line
 * with an equals sign as a definition. It records the name in funcNames and the first text for
 * each name in origFuncs. Each other line is then parsed into the operation (oper) and argument
 * values keyed by name (operationVals). The getters such as fogMode and get_operationValue read
 * that state, and funcs holds the definitions as their own system.
 */
using System;
using System.Collections;
using System.Linq;
using Solver.General;

namespace Solver
{
	internal class FunctionSystemStr : EquationSystemStr
	{
		/// <summary>
		/// Doubled plus signs are collapsed before the base parse. Input with &lt;W&gt; after its
		/// first character is accepted without further parsing.
		/// </summary>
		public FunctionSystemStr(string ins) : base(ins.Replace("++", "+"))
		{
			string definitions = "";
			if (ins.IndexOf("<W>") > 0)
			{
				this._valid = true;
			}
			else
			{
				this._valid = true;
				// First pass: only the first definition for each name goes into origFuncs, and all
				// definitions are joined with commas for funcs.
				foreach (Equations.EquationStr equationStr in this.getAllEq())
				{
					if (equationStr.str.Contains("="))
					{
						FunctionStr functionStr = new FunctionStr(equationStr.str);
						string var = functionStr.Var;
						this.funcNames.Add(functionStr.FuncName);
						if (!this.origFuncs.ContainsKey(functionStr.FuncName))
						{
							this.origFuncs.Add(functionStr.FuncName, equationStr.str);
						}
						if (definitions == "")
						{
							definitions = equationStr.str;
						}
						else
						{
							definitions = definitions + "," + equationStr.str;
						}
					}
				}
				foreach (Equations.EquationStr equationStr2 in this.getAllEq())
				{
					if (!equationStr2.isEquation)
					{
						if (equationStr2.str.Contains("fogmode"))
						{
							// A fogmode line is split at the <o> marker. The left part, without
							// parentheses and tags, becomes the operation, and a right part in
							// parentheses gives the value to evaluate at.
							string eqText = equationStr2.str.Replace("<o>", "?");
							string[] parts = eqText.Split("?".ToCharArray());
							string value = parts[1];
							this.oper = new PolyStr("+" + parts[0].Replace("(", "").Replace(")", "").Replace("<O>", "").TrimStart(new char[]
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
							bool handled = false;
							// A line that repeats a definition exactly is left as it is.
							if (this.origFuncs.ContainsValue(equationStr2.str))
							{
								handled = true;
							}
							else if (equationStr2.RightSide.numberOfTerms == 1 & equationStr2.charCount("(") + equationStr2.charCount("[") > 1)
							{
								CompoundFactorStr compoundFactorStr = new CompoundFactorStr(equationStr2.RightSide.str);
								if (compoundFactorStr.FactorCount == 1)
								{
									string outerName = compoundFactorStr.frontTerm.str;
									CompoundFactorStr compoundFactorStr2 = new CompoundFactorStr(compoundFactorStr.getFactor(0).insideParen.str);
									string innerName = compoundFactorStr2.frontTerm.str;
									string innerArg = compoundFactorStr2.getFactor(0).insideParen.str;
									string chain = outerName + "o" + innerName;
									// While the remaining argument still has a variable and a
									// parenthesis, that variable is taken as one more function
									// name in the chain and removed from the argument.
									while (new ExprStr(innerArg).hasVariable() && innerArg.Contains("("))
									{
										chain = chain + "o" + new ExprStr(innerArg).getVar(0);
										innerArg = innerArg.Replace(new ExprStr(innerArg).getVar(0), "");
									}
									this.oper = new PolyStr("+fogmode," + chain);
									new FactorStr(chain);
									if (innerArg != "" & !new ExprStr(innerArg).hasVariable())
									{
										this.operationVals.Add("fogmode", innerArg);
									}
									handled = true;
								}
							}
							if (!handled)
							{
								string eqText = equationStr2.str;
								// Otherwise the line is scanned character by character, and text
								// outside calls is copied to operText. After a function name, or a
								// ')' on a one-term right side, the scanner reads primes, a ^...^
								// power and a bracketed argument.
								for (int pos = 0; pos <= eqText.Length - 1; pos++)
								{
									char c = eqText[pos];
									string charText = c.ToString();
									if ((this.funcNames.Contains(c.ToString()) || (c == ')' && equationStr2.RightSide.numberOfTerms == 1)) && pos < eqText.Length - 1)
									{
										string funcName = charText;
										operText += charText;
										pos++;
										c = eqText[pos];
										// Each prime adds one derivative order, so f'' sets
										// derivativeNumber to 2 and derivativeFunc to f.
										if (c == '\'')
										{
											do
											{
												pos++;
												c = (pos < eqText.Length) ? eqText[pos] : '\0';
												this.derivativeNumber++;
											}
											while (c == '\'');
											this.derivativeFunc = funcName;
										}
										else if (c == '^')
										{
											// A power is read up to its closing caret; "-1^" marks
											// the function as an inverse.
											do
											{
												pos++;
												c = eqText[pos];
												powerText += c.ToString();
											}
											while (c != '^');
											pos++;
											c = eqText[pos];
											if (powerText == "-1^")
											{
												this.inverses.Add(funcName);
												this.operationVals.Add(funcName, parenText);
											}
										}
										parenText = "";
										// depth counts nested brackets so that only the argument's
										// inside is kept. The scan runs on to the end of the text
										// and collects characters only while depth is at least 1.
										if (c == '(' || c == '[')
										{
											int depth = 1;
											do
											{
												pos++;
												c = eqText[pos];
												if (c == ')' || c == ']')
												{
													depth--;
												}
												else if (c == '(' || c == '[')
												{
													depth++;
												}
												if (depth >= 1)
												{
													parenText += c.ToString();
												}
											}
											while (pos != eqText.Length - 1);
											// The argument is stored under name^-1^ for an
											// inverse, under "oper" after a ')', and otherwise
											// under the function name. Hashtable.Add throws on a
											// key that is already present.
											if (powerText == "-1^")
											{
												this.operationVals.Add(funcName + "^-1^", parenText);
											}
											else if (funcName == ")")
											{
												this.operationVals.Add("oper", parenText);
											}
											else
											{
												this.operationVals.Add(funcName, parenText);
											}
										}
										else
										{
											// No bracket follows, so the scanner steps back and
											// the loop copies this character as ordinary text.
											pos--;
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
					// funcs is rebuilt from the joined definitions on each pass of this loop.
					this.funcs = new EquationSystemStr(definitions);
				}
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

		/// <summary>
		/// A composition is recognised by the fogmode marker or by the IsComposition pattern.
		/// </summary>
		public bool isFogMode()
		{
			return this.operation.str.IndexOf("fogmode") >= 0 || Variables.IsComposition.IsMatch(this.operation.str);
		}

		public string fullFogMode()
		{
			return this.operation.str.Replace("<O>", "").Replace("<o>", "").Replace("+fogmode,", "").Replace("+", "");
		}

		/// <summary>
		/// Throws when i is past the last name in the list.
		/// </summary>
		public string fogMode(int i)
		{
			return Convert.ToString(this.fogMode()[i]);
		}

		/// <summary>
		/// Splits the composition text on the letter o after removing tags, parentheses and plus
		/// signs. An operation of "+fogmode,fog" gives f then g; a non-composition gives an empty
		/// list.
		/// </summary>
		public ArrayList fogMode()
		{
			ArrayList result;
			if (this.isFogMode())
			{
				ArrayList arrayList = new ArrayList();
				string value = null;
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

		/// <summary>
		/// A missing key gives null, which Convert.ToString turns into "", so the polynomial is
		/// built from empty text.
		/// </summary>
		public PolyStr get_operationValue(string var)
		{
			return new PolyStr(Convert.ToString(this.operationVals[var]));
		}

		/// <summary>
		/// Returns the first definition whose name matches, or "" when none does.
		/// </summary>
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

		/// <summary>
		/// Arguments found while parsing, keyed by function name, name^-1^, "oper" or "fogmode".
		/// </summary>
		private Hashtable operationVals = new Hashtable();

		public ArrayList funcNames = new ArrayList();

		public Hashtable origFuncs = new Hashtable();

		public ArrayList inverses = new ArrayList();

		/// <summary>
		/// Number of primes read after derivativeFunc.
		/// </summary>
		public int derivativeNumber;

		public string derivativeFunc;
	}
}
