/*
 * Turns a text expression into a double. CleanExpression normalizes input first: pipe pairs become
 * abs(...), "~" becomes sqr, spaces are removed, and implied multiplication gets an explicit "*".
 * EvaluateExpression then recurses on the string: it splits at the loosest top-level operator,
 * strips outer parentheses, dispatches named functions by the text before the first "(", and
 * finally parses a number. "^" goes through EvaluateNthRoot, which cleans and evaluates both sides
 * again; when Math.Pow gives NaN for a negative base, it picks a real root's sign from the parity
 * of the exponent written as a fraction. ConvertToFraction, CheckRoundZero and Factorial are
 * number helpers used around this.
 */
using Solver.General;
using static Solver.General.Variables;
using System;
using System.Text.RegularExpressions;

namespace Solver
{
   public class ExprEval
   {
      /// <summary>
      /// Operator precedence levels in descending order; EvaluateExpression splits on the top-level
      /// operator with the lowest level.
      /// </summary>
      public enum Precedence : int
      {
         /// <summary>
         /// '/' and '÷' share Times with '*', so the scan below does not assign Div; "\" (IntDiv)
         /// binds looser than "*", so "8*3\2" splits at "\" into 24\2 = 12.
         /// </summary>
         None = 11, Unary = 10, Power = 9, Times = 8, Div = 7, IntDiv = 6, Modulus = 5, Plus = 4
      }

      /// <summary>
      /// Replaces bars by position: the 1st, 3rd, 5th... become "abs(" and the 2nd, 4th... become
      /// ")", so "|x-3|+2|y|" becomes "abs(x-3)+2abs(y)". Text with no "|" is returned unchanged.
      /// </summary>
      public static string BuildAbs(string outIdent)
      {
         if (outIdent.Contains("|"))
         {
            // i counts the bars seen so far; an even count opens a call, an odd count closes it.
            int i = 0;
            string type = "";
            foreach (var ch in outIdent)
            {
               if (ch == '|')
               {
                  if ((i % 2 == 0))
                  {
                     type += "abs(";
                  }
                  else
                  {
                     type += ")";
                  }
                  i++;
               }
               else
               {
                  type += ch.ToString();
               }
            }
            outIdent = type;
         }
         return outIdent;
      }
      /// <summary>
      /// Order matters here. BuildAbs runs first so that an "abs" made from bars gets the same "*"
      /// insertion as a typed one. "~" becomes "sqr" so that EvaluateExpression's "sqr" case and
      /// its "sqr&lt;n&gt;:" nth-root form see it.
      /// </summary>
      public static string CleanExpression(string expression)
      {
         // Function names whose neighbours get an implied "*" or parentheses; each one is also a
         // case name in EvaluateExpression.
         string[] alstTrig = { "sin", "cos", "abs", "sec", "csc", "cot", "log", "tan", "sqr", "logtn", "sinh", "cosh", "tanh", "asi", "aco", "ata", "ase", "acs", "act" };
         expression = BuildAbs(expression);
         expression = expression.Replace("~", "sqr");
         expression = expression.Replace(" ", "");
         // Adjacent groups multiply: "(x+1)(x-1)" becomes "(x+1)*(x-1)".
         expression = expression.Replace(")(", ")*(");
         // The function-specific rewrites below run only when the Func pattern matches the
         // expression.
         bool hastrig = Func.IsMatch(expression);
         if (hastrig)
         {
            foreach (string val in alstTrig)
            {
               // A power written on the function name moves outside the call when the argument is
               // numeric, so "sin^2(0.5)" and "sin^2((0.5))" both become "(sin(0.5))^2". The
               // double-parenthesis form runs first because the single form's "\(+" would take
               // both opening parentheses but only one closing one.
               if (expression.Contains(val + "^"))
               {
                  expression = Regex.Replace(expression, val + @"\^([0-9]+)\(\(+([0-9\.\^\-\*\+]+)\)\)", "(" + val + "($2))^$1");
                  expression = Regex.Replace(expression, val + @"\^([0-9]+)\(+([0-9\.\-\^\*\+]+)\)", "(" + val + "($2))^$1");
               }
               // ")sin" becomes ")*sin", "xsin" becomes "x*sin" and "ysin" becomes "y*sin"; a bare
               // "sinx" gets its argument wrapped as "sin(x)".
               expression = expression.Replace(")" + val, ")*" + val);
               expression = expression.Replace("x" + val, "x*" + val);
               expression = expression.Replace("y" + val, "y*" + val);
               expression = expression.Replace(val + "x", val + "(x)");
            }
         }
         // Add * between terms -> ex 2tan(x) -> 2*tan(x)
         for (int i = 0; (i <= 9); i++)
         {
            string num = i.ToString();
            if (expression.Contains(num))
            {
               // "3(" becomes "3*(", ")3" becomes ")*3", and ").5" becomes ")*.5".
               expression = expression.Replace(num + "(", num + "*(");
               expression = expression.Replace(")" + num, ")*" + num);
               expression = expression.Replace(")." + num, ")*." + num);
               if (hastrig)
               {
                  foreach (string val in alstTrig)
                  {
                     // Besides inserting "*" after a digit, "sin2x" becomes "sin(2x)" and "sinx^2"
                     // becomes "sin(x^2)".
                     expression = expression.Replace(num + val + "(", num + "*" + val + "(");
                     expression = expression.Replace(num + val, num + "*" + val);
                     expression = expression.Replace(val + num + "x", val + "(" + num + "x)");
                     expression = expression.Replace(val + "x^" + num, val + "(x^" + num + ")");
                  }
               }
            }
         }
         return expression;
      }
      /// <summary>
      /// Scans the string once at parenthesis depth 0 for the loosest operator. Each test uses
      /// &gt;=, so a later operator of the same level replaces an earlier one and the split is at
      /// the rightmost: "8-3-2" splits into "8-3" and "2", giving 3, and "2^3^2" splits into "2^3"
      /// and "2", giving 64. With no such operator it strips one outer pair of parentheses, applies
      /// a named function or parses a number, and otherwise throws FormatException.
      /// </summary>
      public static double EvaluateExpression(string expression)
      {
         // An empty string evaluates to 0, and so does the empty side of a split, so "5-" gives
         // 5-0 = 5.
         if ((expression == ""))
         {
            return 0d;
         }
         // A leading sign becomes a binary operator on 0: "-3+4" becomes "0-3+4", which splits at
         // "+" into (0-3)+4 = 1.
         if (((expression[0] == '+') || (expression[0] == '-')))
         {
            expression = ("0" + expression);
         }
         // firstToken is true at the start and after "(", "[" or an operator. These mark positions
         // where "+" or "-" is a sign, not a split point: in "2*-3" the "-" is skipped, the split
         // is at "*", and "-3" is evaluated as 0-3.
         bool firstToken = false;
         bool babs = false;
         int parenCount = 0;
         int len = 0;
         int op = 0;
         string lExpr = null;
         string rExpr = null;
         int opIndex = 0;
         Precedence precedence = 0;
         string parsedExpression = expression;
         len = parsedExpression.Length;
         if ((len == 0))
         {
            return 0d;
         }
         firstToken = true;
         precedence = Precedence.None;
         for (int i = 0; (i <= (len - 1)); i++)
         {
            op = parsedExpression[i];
            babs = false;
            switch (op)
            {
               case ' ':
                  break;
               case '(':
               case '[':
                  parenCount += 1;
                  babs = true;
                  break;
               case ')':
               case ']':
                  parenCount -= 1;
                  babs = false;
                  // A ")" that comes before its "(" is rejected at once; an unclosed "(" is caught
                  // after the loop.
                  if ((parenCount < 0))
                  {
                     throw new System.FormatException(("Too many close parentheses in \'" + (expression + "\'")));
                  }
                  break;
               default:
                  // Operators inside any brackets are ignored, so "(1+2)*3" splits only at "*".
                  if ((parenCount == 0))
                  {
                     switch (op)
                     {
                        case '^':
                        case '*':
                        case '/':
                        case '÷':
                        case '\\':
                        case '%':
                        case '+':
                        case '-':
                           babs = true;
                           switch (op)
                           {
                              case '^':
                                 if ((precedence >= Precedence.Power))
                                 {
                                    precedence = Precedence.Power;
                                    opIndex = i;
                                 }
                                 break;
                              case '*':
                              case '/':
                              case '÷':
                                 if ((precedence >= Precedence.Times))
                                 {
                                    precedence = Precedence.Times;
                                    opIndex = i;
                                 }
                                 break;
                              case '\\':
                                 if ((precedence >= Precedence.IntDiv))
                                 {
                                    precedence = Precedence.IntDiv;
                                    opIndex = i;
                                 }
                                 break;
                              case '%':
                                 if ((precedence >= Precedence.Modulus))
                                 {
                                    precedence = Precedence.Modulus;
                                    opIndex = i;
                                 }
                                 break;
                              case '+':
                              case '-':
                                 // !firstToken keeps unary signs from becoming split points.
                                 if ((!firstToken && (precedence >= Precedence.Plus)))
                                 {
                                    precedence = Precedence.Plus;
                                    opIndex = i;
                                 }
                                 break;
                           }
                           break;
                     }
                  }
                  break;
            }
            firstToken = babs;
         }
         if ((parenCount != 0))
         {
            throw new System.FormatException(("Missing close parenthesis in \'" + (expression + "\'")));
         }
         if ((precedence < Precedence.None))
         {
            // For "2*3+4" the split is at index 3, giving "2*3" and "4".
            lExpr = parsedExpression.Substring(0, opIndex);
            rExpr = parsedExpression.Substring((opIndex + 1));
            switch (parsedExpression[opIndex])
            {
               case '^':
                  // Powers go through EvaluateNthRoot, which cleans each side and recovers real
                  // odd roots of negative bases.
                  return EvaluateNthRoot(lExpr, rExpr);
               case '*':
                  return (EvaluateExpression(lExpr) * EvaluateExpression(rExpr));
               case '/':
                  return (EvaluateExpression(lExpr) / EvaluateExpression(rExpr));
               case '÷':
                  return (EvaluateExpression(lExpr) / EvaluateExpression(rExpr));
               case '\\':
                  // Both sides are rounded to whole numbers by Convert.ToInt64 (to nearest, ties
                  // to even) and divided as longs, which truncates: "7\2" gives 3 and "7.6\2"
                  // gives 8/2 = 4. A right side that rounds to 0 throws DivideByZeroException.
                  return (System.Convert.ToInt64(EvaluateExpression(lExpr)) / System.Convert.ToInt64(EvaluateExpression(rExpr)));
               case '%':
                  return (EvaluateExpression(lExpr) % EvaluateExpression(rExpr));
               case '+':
                  return (EvaluateExpression(lExpr) + EvaluateExpression(rExpr));
               case '-':
                  return (EvaluateExpression(lExpr) - EvaluateExpression(rExpr));
            }
         }
         // Reached only when there is no top-level operator.
         op = parsedExpression[0];
         // One outer pair of parentheses is removed per call, so "((2))" recurses twice.
         if (((op == '(') && parsedExpression.EndsWith(")")))
         {
            return EvaluateExpression(parsedExpression.Substring(1, (len - 2)));
         }
         if ((op == '-'))
         {
            return -EvaluateExpression(parsedExpression.Substring(1));
         }
         if ((op == '+'))
         {
            return EvaluateExpression(parsedExpression.Substring(2));
         }
         // A function call needs at least six characters and a trailing ")", as in "sin(1)". The
         // name is the text before the first "(", and the argument is the text between that "("
         // and the last character.
         if (((len > 5) && parsedExpression.EndsWith(")")))
         {
            // Rewrites a base written as "log「(n)」" to "log「n」" so that the first "(" is the one
            // opening the argument.
            parsedExpression = System.Text.RegularExpressions.Regex.Replace(parsedExpression, "log「" + @"\(([+-]?[0-9.]+)\)" + "」", "log「$1」");
            len = parsedExpression.Length;
            opIndex = parsedExpression.IndexOf('(');
            if ((opIndex > 0))
            {
               lExpr = parsedExpression.Substring(0, opIndex);
               rExpr = parsedExpression.Substring((opIndex + 1), (len - opIndex - 2));
               // Names match case-insensitively because the prefix is lowered.
               string strFunction = lExpr.ToLower();
               switch (strFunction)
               {
                  case "abs":
                     return System.Math.Abs(EvaluateExpression(rExpr));
                  case "log":
                     return System.Math.Log(EvaluateExpression(rExpr));
                  case "logtn":
                     return System.Math.Log10(EvaluateExpression(rExpr));
                  case "sin":
                     return System.Math.Sin(EvaluateExpression(rExpr));
                  case "cos":
                     return System.Math.Cos(EvaluateExpression(rExpr));
                  case "tan":
                     return System.Math.Tan(EvaluateExpression(rExpr));
                  case "cot":
                     return (1 / System.Math.Tan(EvaluateExpression(rExpr)));
                  case "asi":
                     return System.Math.Asin(EvaluateExpression(rExpr));
                  case "aco":
                     return System.Math.Acos(EvaluateExpression(rExpr));
                  case "ata":
                     return System.Math.Atan(EvaluateExpression(rExpr));
                  case "act":
                     // Inverse cotangent is computed as atan(-x) + pi/2.
                     return System.Math.Atan(EvaluateExpression("-(" + (rExpr + ")"))) + (System.Math.PI / 2);
                  case "ase":
                     // Inverse secant and cosecant are computed as acos(1/x) and asin(1/x); the
                     // argument is parenthesized so "1/(x+1)" keeps its grouping.
                     return System.Math.Acos(EvaluateExpression("1/(" + (rExpr + ")")));
                  case "acs":
                     return System.Math.Asin(EvaluateExpression("1/(" + (rExpr + ")")));
                  case "sqr":
                     return System.Math.Sqrt(EvaluateExpression(rExpr));
                  case "fact":
                     return Factorial(EvaluateExpression(rExpr));
                  case "sinh":
                     return System.Math.Sinh(EvaluateExpression(rExpr));
                  case "cosh":
                     return System.Math.Cosh(EvaluateExpression(rExpr));
                  case "tanh":
                     return System.Math.Tanh(EvaluateExpression(rExpr));
                  case "sec":
                     return (1d / System.Math.Cos(EvaluateExpression(rExpr)));
                  case "csc":
                     return (1d / System.Math.Sin(EvaluateExpression(rExpr)));
                  default:
                     // "log_b_(x)" gives the change of base ln(x)/ln(b). The name splits on "_"
                     // into "log", "b" and an empty tail, so "log_2_(8)" returns ln 8 / ln 2 = 3.
                     if (System.Text.RegularExpressions.Regex.IsMatch(strFunction, @"log_\(?([+-]?[0-9.]+)_"))
                     {
                        return System.Math.Log(EvaluateExpression(rExpr)) / System.Math.Log(EvaluateExpression(strFunction.Split(new char[] { '_' })[1]));
                     }
                     else if (System.Text.RegularExpressions.Regex.IsMatch(strFunction, "log「" + @"([+-]?[0-9.]+)" + "」"))
                     {
                        // The same change of base with the bracket pair as delimiters:
                        // "log「10」(100)" gives 2.
                        return System.Math.Log(EvaluateExpression(rExpr)) / System.Math.Log(EvaluateExpression(strFunction.Split("「」".ToCharArray())[1]));
                     }
                     else if (System.Text.RegularExpressions.Regex.IsMatch(strFunction, "^sqr[0-9]+:$"))
                     {
                        // The nth root "~n:(x)" of the input format, as changeToInputFormat writes it: x^(1/n).
                        return EvaluateNthRoot("(" + rExpr + ")", "(1/" + strFunction.Substring(3, strFunction.Length - 4) + ")");
                     }
                     else
                     {
                        // Unknown names fall through to the number parse, which then throws.
                        break;
                     }
               }
            }
         }
         double num = 0d;
         // Whatever remains must parse as a double; a variable such as "x" reaches the throw
         // below.
         if ((double.TryParse(parsedExpression, out num)))
         {
            return num;
         }
         throw new System.FormatException(("Error evaluating \'" + (expression + "\' as a constant.")));
      }

      /// <summary>
      /// Builds the fraction by continued fractions. Each step takes the floor of the remainder as
      /// the next term and forms a convergent from the previous two, starting from the seeds 1/0
      /// and 0/1. It stops once the convergent is within one millionth of the value, relative to
      /// its size. For 0.75 the terms are 0, 1 and 3, giving 0/1, 1/1 and then 3/4. Input that
      /// already contains "/" is returned unchanged.
      /// </summary>
      public static string ConvertToFraction(string x)
      {

         if (!x.Contains("/"))
         {
            int numerator = 1;
            int prevNumerator = 0;
            int denominator = 0;
            int prevDenominator = 1;

            double xVal = (new ExprStr(x)).toDecimal();

            do
            {
               // Math.Floor keeps the remainder in [0,1), so negative values work: -0.5 gives the
               // terms -1 and 2 and the fraction -1/2.
               int quotient = (int)Math.Floor(xVal);
               int tempNum = numerator;
               numerator = (quotient * numerator) + prevNumerator;
               prevNumerator = tempNum;
               int tempDen = denominator;
               denominator = (quotient * denominator) + prevDenominator;
               prevDenominator = tempDen;
               // An exact value makes this 1/0 = Infinity, but the stop test ends the loop before
               // that value is used; for 0.5 the convergents are 0/1 and then 1/2.
               xVal = 1 / (xVal - quotient);

            } while (Math.Abs((new ExprStr(x)).toDecimal() - ((double)numerator / (double)denominator)) > Math.Abs((new ExprStr(x)).toDecimal() * 0.000001));

            return numerator + "/" + denominator;
         }
         else
         {
            return x;
         }
      }

      /// <summary>
      /// Evaluates lexpr^rexpr. Both sides are cleaned and evaluated, and then parentheses are
      /// stripped from the texts so the parity tests read "1/3" and "-8". The rest runs only when
      /// Math.Pow returns NaN for real operands: the exponent is read as n/d, and the parities of n
      /// and d choose -|b|^e, |b|^e or NaN. For (-8)^(1/3), n and d are odd, giving -2; (-8)^(2/3)
      /// has an even n, giving 4; (-4)^(1/2) has an even d and stays NaN.
      /// </summary>
      private static double EvaluateNthRoot(string lexpr, string rexpr)
      {
         double rValue = ExprEval.EvaluateExpression(ExprEval.CleanExpression(rexpr));
         double lValue = ExprEval.EvaluateExpression(ExprEval.CleanExpression(lexpr));
         lexpr = lexpr.Replace("(", "").Replace(")", "");
         rexpr = rexpr.Replace("(", "").Replace(")", "");

         double retVal = Math.Pow(lValue, rValue);

         if (double.IsNaN(retVal) && !double.IsNaN(rValue) && !double.IsNaN(lValue))
         {
            // A decimal exponent such as 0.5 is rewritten as a fraction by PercentOper so it can
            // be split at "/".
            if ((new ExprStr(rexpr)).hasDecimal())
            {
               rexpr = (new Solver.BasicMath.PercentOper(rexpr, new Solver.Input.ProblemInfo())).ConvertToFraction().last;
            }

            string[] s = rexpr.Split('/');
            string n = s[0];
            string dd = s[1];

            bool num = General.Numeric.Equals(float.Parse(n) % 2, 0);
            bool den = General.Numeric.Equals(float.Parse(dd) % 2, 0);
            // coeffString is the base text before its first sign; for "-8" it is empty, so coeff
            // stays false.
            var c = lexpr.Replace("-", "?").Replace("+", "?").Split('?');
            string coeffString = c[0];

            bool coeff = false;
            float c1;
            if (coeffString != "" && float.TryParse(coeffString, out c1))
            {
               coeff = General.Numeric.Equals((c1) % 2, 0);
            }

            // When the base itself has a power, the negative real root is used only if the
            // coefficient is not even, the exponent's denominator is odd, and the coefficient
            // divided by the exponent is not 1.
            if (lexpr.Contains("^") && rexpr.Contains("/"))
            {
               if (!coeff && !General.Numeric.Equals((float.Parse((rexpr.Split('/'))[1])) % 2, 0) && !General.Numeric.Equals(EvaluateExpression("(" + coeffString + ")/(" + rexpr + ")"), 1))
               {
                  retVal = -1 * Math.Pow((-1 * lValue), rValue);
               }
            }
            else if (!lexpr.Contains("^") && !rexpr.Contains("^") && rexpr.Contains("/"))
            {
               // Odd d: unless the exponent equals 1, an odd n gives the negative root and an even
               // n gives the positive one.
               if (!den)
               {
                  if (!General.Numeric.Equals(rValue, 1))
                  {
                     if (!num)
                     {
                        retVal = -1 * Math.Pow((-1 * lValue), rValue);
                     }
                     else
                     {
                        retVal = Math.Pow((-1 * lValue), rValue);
                     }
                  }
               }
               else
               {
                  // Both n and d even: nothing changes when d/n is even. Otherwise the result is
                  // negative if n divides d and positive if not, so 2/6 gives -|b|^(1/3).
                  if (num)
                  {
                     string numVal = n;
                     string denVal = dd;
                     if (!General.Numeric.Equals(float.Parse(denVal) / float.Parse(numVal) % 2, 0))
                     {
                        if (General.Numeric.Equals(float.Parse(denVal) % float.Parse(numVal), 0))
                        {
                           retVal = -1 * Math.Pow((-1 * lValue), rValue);
                        }
                        else
                        {
                           retVal = Math.Pow((-1 * lValue), rValue);
                        }
                     }
                  }
               }
            }
            // While still NaN, a negative base with an even leading coefficient and an
            // odd-denominator exponent takes the positive root.
            if (double.IsNaN(retVal) && !(lValue < 0 & den) && lValue < 0 && rexpr.Contains("/") && lValue < 0)
            {
               if (coeff)
               {
                  retVal = Math.Pow((-1 * lValue), rValue);
               }
            }
            // For a base with "/", the exponent without its sign goes through ConvertToFraction;
            // an even numerator gives the positive root and an odd one the negative root.
            if (double.IsNaN(retVal) && !(lValue < 0 & den) && lValue < 0 && lexpr.Contains("/"))
            {
               string tempExp = rexpr;
               bool isNeg = false;
               if (lValue < 0)
               {
                  isNeg = true;
                  tempExp = tempExp.Replace("-", "");
               }
               string converted = ConvertToFraction(tempExp);
               if (isNeg)
               {
                  converted = "-" + converted;
               }

               if (General.Numeric.Equals(float.Parse(converted.Split('/')[0]) % 2, 0))
               {
                  retVal = Math.Pow(Math.Abs(lValue), rValue);
               }
               else
               {
                  retVal = -1 * Math.Pow(Math.Abs(lValue), rValue);
               }
            }
         }
         return retVal;
      }

      /// <summary>
      /// In some cases, negative values cannot be evaluated; in this case, drop the negative. Ex: (-6)^(1/3) returns NAN, but (6)^(1/3) returns correctly
      /// </summary>
      /// <param name="x">The x value</param>
      /// <param name="y">The y value</param>
      /// <returns>An adjusted value or a value multiplied by -1</returns>
      private static double power(double x, double y)
      {
         double retVal = 0;
         // Only for 0 < y < 1. Convert.ToInt16 rounds 1/y: an odd result gives -|x|^y, so
         // power(-8, 1/3) is -2, while an even one keeps Math.Pow's NaN, as for power(-4, 0.5).
         if ((x < 0) && ((y < 1) && (y > 0)))
         {
            if (Convert.ToInt16(1 / y) % 2 == 1)
            {
               retVal = -1 * Math.Pow(Math.Abs(x), y);
            }
            else
            {
               retVal = Math.Pow(x, y);
            }
         }
         else
         {
            retVal = Math.Pow(x, y);
         }
         return retVal;
      }

      /// <summary>
      /// Rounds to 12 decimals only to test for zero: 1e-15 returns 0, while 0.1234567890123456 is
      /// returned unchanged, not rounded.
      /// </summary>
      public static double CheckRoundZero(double num)
      {
         double val = Math.Round(num, 12);
         if (!General.Numeric.Equals(val, 0))
         {
            val = num;
         }
         return val;
      }

      /// <summary>
      /// Rejects non-integers, since Convert.ToInt64 rounds them (3.5 becomes 4, which differs from
      /// 3.5), then multiplies value down to 2: 5 gives 120. 0, 1 and negative integers give 1.
      /// Values beyond the long range throw OverflowException, and results from 171! upward
      /// overflow to Infinity.
      /// </summary>
      private static double Factorial(double value)
      {
         double retVal = 0;
         if ((Convert.ToInt64(value) != value))
         {
            throw new System.ArgumentException("Parameter to Factorial function must be an integer in Factorial(" + value + ")");
         }
         retVal = 1;
         while ((value > 1))
         {
            retVal = retVal * value;
            value -= 1;
         }
         return retVal;
      }
   }

}
