/*
 * Holds an equation, inequality or similar relation as text and answers questions about it for the
 * solver. The constructor picks one relation symbol into EqualType, and LeftSide and RightSide
 * re-split the string on that symbol every time they are read, each returning a new
 * CompoundPolyStr. Most predicates combine the same test on both sides. Degree checks build a
 * single PolyStr from "left-(right)" so that every right-side term is negated as a group.
 * IsTheSameEq hands two equations to an EquationSystemOper, solves by addition, and reads the
 * result through HasInfinitSolutions and the system's order values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Input;
using static Solver.General.Variables;
using Solver.Core;
using Solver.Equations;

namespace Solver.Equations
{
    class EquationStr:AlgStr
    {
        public bool DidCheckFor = false;
        /// <summary>
        /// Two routes pass the first test. In the first, both sides contain var and each side
        /// either has a variable in a denominator or has only polynomial factors. In the second,
        /// either side has var itself in a denominator. Either route is then rejected when a
        /// variable sits in an exponent or radical. The one exception is a single left term set
        /// equal to zero whose left side has no variable exponent.
        /// </summary>
        public bool ValidToSolveWithRationalExprMethod(string var)
        {
            bool valid = false;

            // The && groups bind tighter than the outer ||, so a variable in either denominator is
            // enough on its own, even if var appears on only one side.
            if (((this.LeftSide.hasVarInDenom() || this.LeftSide.hasPolyFactorsOnly) && (this.RightSide.hasVarInDenom() || this.RightSide.hasPolyFactorsOnly) && this.LeftSide.hasVariable(var) && this.RightSide.hasVariable(var)) || (this.LeftSide.hasVarInDenom(var) || this.RightSide.hasVarInDenom(var)))
            {
                if (!this.hasVarInExp() && !this.hasVarInRadical())
                {
                    valid = true;
                }
                else if (this.LeftSide.numberOfTerms == 1 && this.RightSide.isZero() && !this.LeftSide.hasVarInExp())
                {
                    valid = true;
                }
            }


            return valid;
        }
        /// <summary>
        /// Only acts when lastStep contains a bracketed pair. A coordinate that still holds a
        /// variable is rewritten as "x=&lt;X&gt;" or "y=&lt;Y&gt;". If any equation of sys has the
        /// same order as that rewrite, the result is true. For example, with lastStep "(x,2x+1)", Y
        /// gives "y=2x+1", and any equation in sys with that order makes the result true.
        /// </summary>
        public bool HasInfinitSolutions(string lastStep, EquationSystemStr sys)
        {
            bool hasInfinit = false;
            // The match needs "(", a run of letters, digits or + - * / ÷ ±, exactly one comma,
            // another such run, then ")". The pattern is not anchored, so the pair may sit
            // anywhere inside lastStep.
            if (Regex.IsMatch(lastStep, @"\([a-zA-Z0-9\+\-\*\/\÷\±]+\,[a-zA-Z0-9\+\-\*\/\÷\±]+\)"))
            {
                Points.PointStr point = new Points.PointStr(lastStep); //last step is always a point
                var eqs = sys.getAllEq();
                foreach (EquationStr eq in eqs)
                {
                    if (point.X.hasVariable() && eq.order == new EquationStr("x=" + point.X.str).order)
                    {
                        hasInfinit = true;
                    }
                    if (point.Y.hasVariable() && eq.order == new EquationStr("y=" + point.Y.str).order)
                    {
                        hasInfinit = true;
                    }
                }

            }


            return hasInfinit;
        }
        /// <summary>
        /// When both are functions, each is rewritten as "y=&lt;right side&gt;" so the pair can be
        /// joined as a system. The two strings are joined with a comma into a fresh system that
        /// uses a new ProblemInfo, and it is solved by addition. The result is true when the solver
        /// reports the system always true, or when its last step is a point with a free coordinate.
        /// </summary>
        public bool IsTheSameEq(EquationStr eq, EquationSystemStr sys)
        {
            string one = this.str;
            string two = eq.str;
            // The receiver is rebuilt from its string before the isFunction call, so the check
            // runs on a fresh parse of this.str rather than on this instance.
            if (eq.isFunction() && new EquationStr(this.str).isFunction())
            {

                one = this.ConvertFuncToEq(new EquationStr(this.str));
                two = this.ConvertFuncToEq(eq);

            }
            Solver.Equations.Systems.EquationSystemOper sys2 = new Equations.Systems.EquationSystemOper(one+","+two, new ProblemInfo());
            StepHolder holder = sys2.SolveAddition(false);
            if (holder.alwaysTrue || this.HasInfinitSolutions(holder.last, sys))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Drops the left side entirely. For example, "f(x)=3x-1" gives "y=3x-1". The right side is
        /// the text after the last relation symbol.
        /// </summary>
        public string ConvertFuncToEq(EquationStr func)
        {
            return "y=" + func.RightSide.str;
        }
        /// <summary>
        /// The sides are matched pairwise, first in place and then crossed, so "a=b" and "b=a" both
        /// match. Only the sides are compared; EqualType is not consulted.
        /// </summary>
        public bool IsEquivalentTo(EquationStr eq)
        {
            if (this.LeftSide.get_isEquivalentTo(eq.LeftSide,false) && this.RightSide.get_isEquivalentTo(eq.RightSide,false))
            {
                return true;
            }
            else if (this.LeftSide.get_isEquivalentTo(eq.RightSide,false) && this.RightSide.get_isEquivalentTo(eq.LeftSide,false))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// "(3,4)" passes: "(3" has one more '(' than ')', and "4)" has one more ')' than '('. Any
        /// text after a second comma is ignored. With no comma, values has one element, and
        /// indexing values[1] throws.
        /// </summary>
        public bool IsPoint(CompoundPolyStr input)
        {

            string[] values = input.str.Split(',');
            return !input.hasVariableNoConst && EquationStr.CountChars(values[0], '(') - EquationStr.CountChars(values[0], ')') == 1 && (EquationStr.CountChars(values[1], ')') - EquationStr.CountChars(values[1], '(') == 1);
        }
        /// <summary>
        /// Linear scan that counts exact matches of ch. It returns 0 for an empty string.
        /// </summary>
        static int CountChars(string input, char ch)
        {
            int count = 0;
            foreach (char c in input)
            {
                if (c == ch) { count++; }
            }
            return count;
        }
        /// <summary>
        /// Each non-constant variable must have degree 0 or 1 in left-(right). Strings matching the
        /// function declaration or evaluation patterns are excluded. For example, "2x+3=y" gives
        /// "2x+3-(y)", whose degree is 1 in both x and y, so it is linear. With no variables, All
        /// over the empty list returns true, so an equation between constants with polynomial sides
        /// counts as linear.
        /// </summary>
        public bool IsLinear
        {
            get
            {
                bool isLinear = false;
                if (this.LeftSide.isPolynomial && this.RightSide.isPolynomial && !(FunctionDeclaration.IsMatch(this.str) || FunctionEvaluate.IsMatch(this.str)))
                {
                    PolyStr eq = new PolyStr(this.LeftSide.str + "-(" + this.RightSide.str + ")");
                    // Passing 1 as the kill degree is the limit handed to
                    // PolyStr.FindDegreeLagrange; each returned degree is then checked against 0
                    // and 1.
                    isLinear = this.VarListNoConstantsA().Select(v => eq.FindDegreeLagrange(v, 1)).All(deg => deg == 1 || deg == 0);
                }

                return isLinear;
            }
        }
        /// <summary>
        /// Any "θ" is first renamed "T" and the check is repeated on the copy. It is polar when the
        /// only variable is r or T, or when there are exactly two variables, r and T. For example,
        /// "r=3" qualifies; "r=x" has two variables without T and does not.
        /// </summary>
        public bool IsPolar
        {
            get
            {
                if (str.Contains("θ"))
                {
                    EquationStr eqStr = new EquationStr(str.Replace("θ", "T"));
                    return eqStr.IsPolar;
                }
                // By precedence this reads (one variable that is r or T) || (two variables && r &&
                // T).
                return (this.variableNoConstantsCount == 1 && (this.VarListNoConstantsA().Contains("r") || this.VarListNoConstantsA().Contains("T"))) || this.variableNoConstantsCount == 2 && this.VarListNoConstantsA().Contains("r") && this.VarListNoConstantsA().Contains("T");
            }
        }
        /// <summary>
        /// Matches only the exact result text "Always True", not an equation that merely reduces to
        /// it.
        /// </summary>
        public bool AlwaysTrue()
        {
            return this.str == "Always True";
        }
        /// <summary>
        /// Adjacent pairs written "(..)(..)" or "(..) (..)" are first rewritten to "),(", and every
        /// "),(" then becomes ";". A right side that lists two or more ordered pairs therefore
        /// contains ";". For example, "R=(1,2),(3,4)" gives "(1,2;3,4)".
        /// </summary>
        public bool IsRelation
        {
            get
            {

                string rightSide = this.RightSide.str;
                rightSide = rightSide.Replace(")(", "),(");
                rightSide = rightSide.Replace(") (", "),(");
                rightSide = rightSide.Replace("),(", ";");
                return this.str.Contains("=") && rightSide.Contains(";") && rightSide.Contains("(") && rightSide.Contains(")");

            }
        }
        public bool IsInterval
        {
            get
            {
                // A leading '+' is dropped, and "U+[" is tightened to "U[", so a union join
                // written with a sign still reads as one bracket after another.
                string s = this.str.TrimStart('+').Replace("U+[", "U[");
                // A doubled bracket at either end, such as "[[" or ")]", is never a single
                // interval.
                if (s.StartsWith("[[") || s.EndsWith("]]") || s.StartsWith("[(") || s.StartsWith("([") || s.EndsWith(")]") || s.EndsWith("])"))
                {
                    return false;
                }
                // By precedence this rejects text that does not start with '[' or '(', text that
                // does not end with ']' or ')', and any ")(" in the original string.
                if (!s.StartsWith("[") && !s.StartsWith("(") || (!s.EndsWith("]") && !s.EndsWith(")") || this.str.Contains(")(")))
                {
                    return false;
                }
                // Without a union "U" or an "X" join, the text must split into exactly two pieces,
                // so it holds exactly one comma.
                if (!this.str.Contains("U") && !this.str.Contains("X") && this.str.Split(new char[]
				{
					','
				}).Count<string>() != 2)
                {
                    return false;
                }
                // bounds keeps only the numbers and commas. Each "U" or "X" join becomes a '?'
                // separator, so "[1,5)U(7,9]" becomes "1,5?7,9".
                string bounds = s.Replace("[", "").Replace("(", "").Replace("]", "").Replace(")", "").Replace("<Z>", "").Replace("<z>", "").Replace("U", "?").Replace("X", "?");
                // s keeps its brackets but loses the joins and the <Z>/<z> markers, so PolyStr can
                // judge whether any variable other than "I" remains.
                s = s.Replace("<Z>", "").Replace("<z>", "").Replace("U", "").Replace("X", "");
                PolyStr polyStr = new PolyStr(s);
                if (this.str.Contains(","))
                {
                    if (!polyStr.hasVariableNoConst || (polyStr.hasVariable("I") && polyStr.variableNoConstantsCount == 1))
                    {
                        // Cuts s after the first closing bracket and requires exactly one comma
                        // there, so the first interval has exactly two bounds.
                        if (s.Replace(")", ")?").Replace("]", "]?").Split(new char[]
						{
							'?'
						})[0].Split(new char[]
						{
							','
						}).Length - 1 == 1)
                        {
                            // Each piece with a comma needs its lower bound strictly below its
                            // upper bound as decimals. "(1,5)" passes, while "(3,3)" or "(5,1)"
                            // fails.
                            bool result = true;
                            string[] pieces = bounds.Split(new char[]
							{
								'?'
							});
                            for (int i = 0; i < pieces.Length; i++)
                            {
                                string piece = pieces[i];
                                if (piece.Contains(",") && new ExprStr(piece.Split(new char[]
								{
									','
								})[0]).toDecimal() >= new ExprStr(piece.Split(new char[]
								{
									','
								})[1]).toDecimal())
                                {
                                    result = false;
                                }
                            }
                            if (result)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Only the left side is examined. The result is true when exactly one left expression
        /// contains var and that expression has no other variable. For example, "2x+y" gives true
        /// for "x", while "xy+3" gives false because its expression holds two variables.
        /// </summary>
        public bool SingleExprWithVariable(string var)
        {
            int count2 = 0;
            bool tooManyVars = false;
            foreach (CompoundExprStr expr in LeftSide.getExprAll())
            {
                if (expr.hasVariable(var))
                {
                    if (expr.variableCount > 1)
                    {
                        tooManyVars = true;
                    }
                    else
                    {
                        count2++;
                    }

                }

            }
            return !tooManyVars && count2 == 1;
        }
        public bool IsNumberSet
        {
            get
            {
                // Needs an equal sign, parentheses, and at least one comma on either side, as in
                // "S=(1,2,3)".
                return (this.hasEqual && this.RightSide.charCount(",") >= 1 && this.hasParen) || (this.hasEqual && this.LeftSide.charCount(",") >= 1 && this.hasParen);
            }
        }
        /// <summary>
        /// Plain alias for EqualType. Setting it changes how LeftSide and RightSide split the
        /// string.
        /// </summary>
        public string Equal
        {
            get
            {
                return this.EqualType;
            }
            set
            {
                this.EqualType = value;
            }
        }
        /// <summary>
        /// Returns the complement of an inequality, so "&lt;" becomes "&gt;=" and "&gt;=" becomes
        /// "&lt;". "=", "$" and the empty type are returned unchanged.
        /// </summary>
        public string OppositeSetEqual()
        {
            if (this.EqualType == "<")
            {
                return ">=";
            }
            if (this.EqualType == ">")
            {
                return "<=";
            }
            if (this.EqualType == ">=")
            {
                return "<";
            }
            if (this.EqualType == "<=")
            {
                return ">";
            }
            return this.EqualType;
        }
        /// <summary>
        /// Reverses direction while keeping strictness, so "&lt;=" becomes "&gt;=". Any other type
        /// is returned unchanged.
        /// </summary>
        public string FlipEqual()
        {
            if (this.EqualType == "<")
            {
                return ">";
            }
            if (this.EqualType == ">")
            {
                return "<";
            }
            if (this.EqualType == ">=")
            {
                return "<=";
            }
            if (this.EqualType == "<=")
            {
                return ">=";
            }
            return this.EqualType;
        }
        /// <summary>
        /// Markers and corner brackets are stripped before parsing as a MultiIneqStr. The three
        /// result texts give an empty side. A second relation (Equal2) yields the
        /// multi-inequality's own right side. With no relation, the whole string is returned.
        /// Otherwise the text after the last occurrence of EqualType is returned, for example "3"
        /// from "x=3".
        /// </summary>
        public CompoundPolyStr RightSideOrMultiRight
        {
            get
            {
                MultiIneqStr mehh = new MultiIneqStr(this.str.Replace("「", "").Replace("」", "").Replace("<O>", "").Replace("<o>", "").Replace("<A>", "").Replace("<a>", "").Replace("<L>", "").Replace("<l>", ""));
                if (this.str == "Always True" || this.str == "No Solution" || this.str == "No Algebraic Solution")
                {
                    return new CompoundPolyStr("");
                }
                if (mehh.Equal2 != "")
                {

                    return new CompoundPolyStr(mehh.RightSide.str);
                }
                if (this.EqualType == "")
                {
                    return new CompoundPolyStr(this.str);
                }
                string[] eqArr = this.str.Replace(this.EqualType, "#").Split("#".ToCharArray());

                int length = eqArr.Count<string>();
                // More than four occurrences of the relation symbol give over five pieces, and
                // that case throws.
                if (length > 5)
                {
                    throw new Exception();
                }
                return new CompoundPolyStr(eqArr[length - 1]);
            }
        }
        /// <summary>
        /// Unlike RightSideOrMultiRight, a chained inequality gives an empty side here, and
        /// &lt;Z&gt;/&lt;z&gt; are removed before splitting. For example, "x&lt;=4" becomes "x#4",
        /// and the method returns "4".
        /// </summary>
        public CompoundPolyStr RightSide
        {
            get
            {
                if (this.str == "Always True" || this.str == "No Solution" || this.str == "No Algebraic Solution" || new MultiIneqStr(this.str.Replace("「", "").Replace("」", "").Replace("<O>", "").Replace("<o>", "").Replace("<A>", "").Replace("<a>", "").Replace("<L>", "").Replace("<l>", "")).Equal2 != "")
                {
                    return new CompoundPolyStr("");
                }
                if (this.EqualType == "")
                {
                    return new CompoundPolyStr(this.str);
                }
                string[] eqArr = this.str.Replace("<Z>", "").Replace("<z>", "").Replace(this.EqualType, "#").Split("#".ToCharArray());

                int length = eqArr.Count<string>();
                // Up to six occurrences of the symbol are tolerated; more throw.
                if (length > 7)
                {
                    throw new Exception();
                }
                return new CompoundPolyStr(eqArr[length - 1]);

            }
        }
        /// <summary>
        /// True in solved form: no chained relation, a single left term with exactly one variable
        /// that is the only thing there, and that variable absent from the right. For example,
        /// "x=2y+1" qualifies, while "x=x+1" and "2x=4" do not.
        /// </summary>
        public bool EquationComplete
        {
            get
            {
                MultiIneqStr mehh = new MultiIneqStr(this.str);
                if (mehh.Equal2 != "")
                {
                    return false;
                }
                if (this.LeftSide.numberOfTerms == 1 && this.LeftSide.varList().Count == 1 && this.LeftSide.hasVariable() && !this.RightSide.hasVariable(this.LeftSide.getVar(0)) && LeftSide.isSingleVariableOnly)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Compares the left side, with its front plus removed, to var exactly, so "+x=5" counts
        /// for "x" and "2x=5" does not. The non-short-circuit &amp; evaluates both operands.
        /// </summary>
        public bool get_equationComplete(string var)
        {
            MultiIneqStr mehh = new MultiIneqStr(this.str);
            if (mehh.Equal2 != "")
            {
                return false;
            }
            if (this.LeftSide.numberOfTerms == 1 && (this.LeftSide.replaceFrontPlus() == var & !this.RightSide.hasVariable(var)))
            {
                return true;
            }
            return false;
        }
        public CompoundPolyStr LeftSide
        {
            get
            {
               
                // Reading LeftSide on a piecewise value overwrites EqualType with "=", which also
                // changes later RightSide, Equal and EquationType results.
                if (isPiecewise == true)
                    this.EqualType = "=";
                // IndexOf("") returns 0, so only the EqualType != "" test keeps an equation with
                // no relation from being split.
                if (this.str.IndexOf(this.EqualType) >= 0 & this.EqualType != "")
                {
                    
                    return new CompoundPolyStr(this.str.Replace(this.EqualType, "?").Split("?".ToCharArray())[0]);
                }
                return new CompoundPolyStr("");
            }
        }
        /// <summary>
        /// Both sides must be polynomial with at most two variables. The degree of left-(right) in
        /// var, with 3 as the kill degree, must come out as exactly 3.
        /// </summary>
        public bool isCubic(string var)
        {
            if (this.LeftSide.isPolynomial && this.RightSide.isPolynomial && this.variableCount <= 2)
            {
                PolyStr best = new PolyStr(this.LeftSide.str + "-(" + RightSide.str + ")");
                return best.FindDegreeLagrange(var, 3) == 3;
            }
            return false;
        }
        /// <summary>
        /// Both patterns are anchored, so only a bare lowercase letter set equal to an
        /// optional-sign integer matches, in either order, as in "x=5", "+y=-3" or "7=z". The digit
        /// group may be empty, so "x=" also matches.
        /// </summary>
        public bool IsAlreadySolved(string eq)
        {
            Regex varEqNumRx = new Regex(@"^\+*([a-z])\=\+*\-*([0-9]*)$");
            Regex numEqVarRx = new Regex(@"^\+*\-*([0-9]*)\=\+*([a-z])$");
            return varEqNumRx.IsMatch(eq) || numEqVarRx.IsMatch(eq);
        }
        public int FindDegreeLagrange(string var, int killDegree = 10)
        {
            // Function forms, and left sides tagged "<O>", are measured on the right side alone,
            // so "f(x)=x^2" is judged by "x^2" and the "f(x)" text plays no part. Every other case
            // uses left-(right).
            PolyStr poly = (this.LeftSide.str.Contains("<O>") || FunctionDeclaration.IsMatch(this.str) || FunctionDeclaration2.IsMatch(this.str) || FunctionEvaluate.IsMatch(this.str) || FunctionEvaluate2.IsMatch(this.str) || FunctionStart.IsMatch(this.str)) ? new PolyStr(this.RightSide.str) : new PolyStr(this.LeftSide.str + "-(" + RightSide.str + ")");
            return poly.FindDegreeLagrange(var, killDegree);
        }
        /// <summary>
        /// Defaults to allowing at most two variables.
        /// </summary>
        public bool IsQuadratic(string var)
        {
            return IsQuadratic(var, 2);
        }
        public bool IsQuadratic(string var, int numVars)
        {
            // Both sides must be polynomial and the variable count must not exceed numVars. The
            // combined left-(right) is then tested by PolyStr.IsQuadratic with 2.
            if (this.LeftSide.isPolynomial && this.RightSide.isPolynomial && this.variableCount <= numVars)
            {
                string str = this.LeftSide.str + "-(" + RightSide + ")";
                PolyStr best = new PolyStr(str);
                if (!best.IsQuadratic(var, 2))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        public bool PossibleToCompleteThePerfectSquare
        {
            get
            {
                bool posToCompleteSquare = false;
                // Requires a quadratic in the first non-constant variable with exactly one
                // variable overall. The result is true as soon as any expression on either side is
                // linear.
                if (this.IsQuadratic(this.getVarNoConstants(0)) && this.variableCount == 1)
                {

                    foreach (CompoundExprStr expr in this.RightSide.getExprAll())
                    {
                        posToCompleteSquare = posToCompleteSquare || expr.IsLinear;
                    }
                    foreach (CompoundExprStr expr in this.LeftSide.getExprAll())
                    {
                        posToCompleteSquare = posToCompleteSquare || expr.IsLinear;
                    }
                }
                return posToCompleteSquare;
            }
        }
        /// <summary>
        /// The two sides' order strings are compared as doubles, and the larger side's order is
        /// parsed as an int. When both sides report the same order, neither branch runs and the
        /// result is 0.
        /// </summary>
        public int get_order(string var)
        {
            int largestOrder = 0;
            PolyStr lps = new PolyStr(this.LeftSide.str);
            PolyStr rps = new PolyStr(this.RightSide.str);
            if (Double.Parse(lps.get_order(var)) > Double.Parse(rps.get_order(var)))
            {
                if (int.Parse(lps.get_order(var)) > largestOrder)
                {
                    largestOrder = int.Parse(lps.get_order(var));
                }
            }
            else if (Double.Parse(lps.get_order(var)) < Double.Parse(rps.get_order(var)))
            {
                if (int.Parse(rps.get_order(var)) > largestOrder)
                {
                    largestOrder = int.Parse(rps.get_order(var));
                }
            }

            return largestOrder;
        }
        /// <summary>
        /// Returns -1 when the right side is compound. For function forms, only right-side orders
        /// count, and their largest across variables is returned. Otherwise, for each variable, the
        /// larger of the two sides' orders competes for the maximum, and tied variables are
        /// skipped. With no variables, -1 is returned.
        /// </summary>
        public int order
        {
            get
            {
                int largestOrder = -1;

                if (!this.RightSide.isCompound)
                {

                    PolyStr lps = new PolyStr(this.LeftSide.str);
                    PolyStr rps = new PolyStr(this.RightSide.str);
                    if (this.isFunction())
                    {
                        foreach (string var in this.VarListNoConstantsA())
                        {
                            if (int.Parse(rps.get_order(var)) > largestOrder)
                            {
                                largestOrder = int.Parse(rps.get_order(var));
                            }
                        }
                        return largestOrder;
                    }
                    foreach (string var in this.VarListNoConstantsA())
                    {
                        // The comparison uses double parsing, but the stored value uses int.Parse.
                        // A fractional order string would pass the comparison and then fail to
                        // parse.
                        if (Double.Parse(lps.get_order(var)) > Double.Parse(rps.get_order(var)))
                        {
                            if (int.Parse(lps.get_order(var)) > largestOrder)
                            {
                                largestOrder = int.Parse(lps.get_order(var));
                            }
                        }
                        else if (Double.Parse(lps.get_order(var)) < Double.Parse(rps.get_order(var)))
                        {
                            if (int.Parse(rps.get_order(var)) > largestOrder)
                            {
                                largestOrder = int.Parse(rps.get_order(var));
                            }
                        }
                    }

                }
                else
                {
                    largestOrder = -1;
                }
                return largestOrder;
            }
        }
        /// <summary>
        /// Either side alone being all logs is enough; the two sides are not both required.
        /// </summary>
        public bool EveryTermIsLog()
        {
            return this.LeftSide.everyTermIsLog() || this.RightSide.everyTermIsLog();
        }
        public bool HasSpecialInRoot()
        {
            return this.LeftSide.hasSpecialInRoot() || this.RightSide.hasSpecialInRoot();
        }
        public bool HasVarInTrig(string var)
        {
            return this.LeftSide.hasVarInTrig(var) || this.RightSide.hasVarInTrig(var);
        }
        public bool HasVarInLog(string var)
        {
            return this.LeftSide.hasVarInLog(var) || this.RightSide.hasVarInLog(var);
        }
        public bool HasVarInLogBase(string var)
        {
            return this.LeftSide.hasVarInLogBase(var) || this.RightSide.hasVarInLogBase(var);
        }
        /// <summary>
        /// Everything other than "=", including "$" and an empty type, is reported as "inequality".
        /// </summary>
        public string EquationType()
        {
            if (this.Equal == "=")
            {
                return "equation";
            }
            return "inequality";
        }
        public bool HasFractionExpr()
        {
            return this.LeftSide.hasFractionExpr() || this.RightSide.hasFractionExpr();
        }
        public bool HasVarInDenom()
        {
            return this.LeftSide.hasVarInDenom() || this.RightSide.hasVarInDenom();
        }
        public bool hasRadicalInNum()
        {
            return this.LeftSide.hasRadicalInNum() || this.RightSide.hasRadicalInNum();
        }
        public bool hasFracExp()
        {
            return this.LeftSide.hasFracExp() || this.RightSide.hasFracExp();
        }
        /// <summary>
        /// Detects matrix content by the "&lt;M&gt;" or "MATRIX" text on either side.
        /// </summary>
        public bool hasMatrix()
        {
            if (this.LeftSide.str.Contains("<M>") || this.LeftSide.str.Contains("MATRIX") || this.RightSide.str.Contains("<M>") || this.RightSide.str.Contains("MATRIX"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks for an expression whose denominator is a single factor with a variable under a
        /// radical. The left side is scanned first, and its result returns immediately when found.
        /// </summary>
        public bool IsDenomEqualToRadicalContainsVariable()
        {
            bool isIt = false;
            bool isIt2 = false;
            foreach (CompoundExprStr expr in LeftSide.getExprAll())
            {
                if(expr.denominator.hasVarInRadical() && expr.denominator.FactorCount == 1)
                {
                    isIt = true;
                }
            }
            if (isIt)
            {
                return isIt;
            }
            foreach (CompoundExprStr expr2 in RightSide.getExprAll())
            {
                if (expr2.denominator.hasVarInRadical() && expr2.denominator.FactorCount == 1)
                {
                    isIt2 = true;
                }
            }
            return isIt2;

        }

        /// <summary>
        /// Only the four comparison symbols count; "=", "$" and the empty type do not.
        /// </summary>
        public bool IsInequality
        {
            get
            {
                if (this.EqualType == "<" || this.EqualType == ">" || this.EqualType == "<=" || this.EqualType == ">=")
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Three unanchored-start patterns all end on "^&lt;digits&gt;^". The first is an optional
        /// sign and coefficient before a bracket. The second adds a trailing signed single digit.
        /// The third allows a constant and sign before the bracket. The bracket must hold at least
        /// two characters from digits, x, + and -, and must not open with '-'. For example,
        /// "2(x-3)^2^" and "2(x-3)^2^+5" match.
        /// </summary>
        public bool IsInVertexForm(string rightSide)
        {
            return (Regex.IsMatch(rightSide, @"[+-]*[0-9]*\([^-][0-9x\+\-]+\)\^[\+]*[0-9]+\^$") || Regex.IsMatch(rightSide, @"[+-]*[0-9]*\([^-][0-9x\+\-]+\)\^[\+]*[0-9]+\^[\+\-]+[0-9]$")) || Regex.IsMatch(rightSide, @"[+-]*[0-9]+[\+\-0-9]+\([^-][0-9x\+\-]+\)\^[\+]*[0-9]+\^$");
        }
        /// <summary>
        /// Needs exactly two variables, a linear left side in one variable, and a right side
        /// matching IsInVertexForm.
        /// </summary>
        public bool isVertexFormParabola()
        {
            return this.variableNoConstantsCount == 2 && this.LeftSide.IsLinear && this.LeftSide.variableNoConstantsCount == 1 && this.IsInVertexForm(this.RightSide.str);
        }
        /// <summary>
        /// Set once by the constructor, or replaced through Equal or a piecewise LeftSide read. It
        /// is "" when no relation symbol was found.
        /// </summary>
        internal string EqualType = "";
        /// <summary>
        /// Two-character symbols are tested before "=", "&gt;" and "&lt;", so "x&lt;=3" is not read
        /// as "=" or "&lt;". "$" is tested before "&gt;=". The &lt;O&gt;/&lt;o&gt; markers and
        /// corner brackets are ignored during detection only, while the base keeps initStr
        /// unchanged. For example, "x&gt;=2" gets "&gt;=", and "x&lt;5" gets "&lt;".
        /// </summary>
        public EquationStr(string initStr)
            : base(initStr)
        {
            string tempStr = initStr.Replace("<O>", "").Replace("<o>", "").Replace("「", "").Replace("」", "");
            if (tempStr.IndexOf("<=") >= 0)
            {
                this.EqualType = "<=";
            }
            else if(tempStr.IndexOf("$") >= 0)
            {
                this.EqualType = "$";
            }
            else if(tempStr.IndexOf(">=") >= 0)
            {
                this.EqualType = ">=";
            }
            else if(tempStr.IndexOf("=") >= 0)
            {
                this.EqualType = "=";
            }
            else if(tempStr.IndexOf(">") >= 0)
            {
                this.EqualType = ">";
            }
            else if(tempStr.IndexOf("<") >= 0)
            {
                this.EqualType = "<";
            }
        }
        public bool HasVarInABS
        {
            get
            {
                return this.LeftSide.hasVarInABS() || this.RightSide.hasVarInABS();
            }
        }
        /// <summary>
        /// After '+' signs are removed, the whole string must be f, g or h applied to a plain
        /// number and set equal to a plain number, as in "f(2)=5" or "g(-1/2)=0.5". Numbers may
        /// contain digits, '.', '/' and a leading '-'.
        /// </summary>
        public bool isFuncEval
        {
            get
            {
                bool isFunc = false;
                if (this.str.Contains("f") || this.str.Contains("g") || this.str.Contains("h") || this.RightSide.numberOfTerms == 1 || this.RightSide.hasVariable())
                {
                    Regex func = new Regex(@"^[fgh]\([-]*[0-9\.\/]+\)\=[-]*[0-9\.\/]+$");
                    if (func.IsMatch(this.str.Replace("+","")))
                    {
                        isFunc = true;
                    }

                }

                return isFunc;
            }
        }
        public bool IsFuncEvalNoRightSide
        {
            get
            {
                // Decided entirely by the shared FGHQSPLZFunctionEval pattern from the statically
                // imported Variables.
                return FGHQSPLZFunctionEval.IsMatch(this.str);
            }
        }
        public bool IsFuncEvalWithRightSide
        {
            get
            {
                
                // The right side must contain a non-constant variable, and the left side must
                // match FGHFunctionEval.
                return this.RightSide.hasVariableNoConst && FGHFunctionEval.IsMatch(this.LeftSide.str);
                
            }
        }
        /// <summary>
        /// After '+' signs are removed, the string must start with f, g or h raised to "^(-1)",
        /// optionally wrapped in parentheses, as in "f^(-1)(3)" or "(g)^(-1)(x)". Text after that
        /// prefix is not checked.
        /// </summary>
        public bool IsFuncInverseNoRightSide
        {
            get
            {
                bool isFunc = false;
                if (this.str.Contains("f") || this.str.Contains("g") || this.str.Contains("h") || this.RightSide.numberOfTerms == 1 || this.RightSide.hasVariable())
                {
                    Regex func = new Regex(@"^\(*[fgh]\)*\^\(-1\)");
                    if (func.IsMatch(this.str.Replace("+", "")))
                    {
                        isFunc = true;
                    }

                }

                return isFunc;
            }
        }
      
       
    }
}
