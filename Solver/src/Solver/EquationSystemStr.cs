/*
 * Splits a user's system input into separate EquationStr objects and answers questions about the
 * whole system. The constructor rewrites the raw text so that each top-level separator becomes
 * '?': a comma outside brackets and tags, a <N> tag or an underscore. It then restores commas
 * inside MIXED and MATRIX blocks and splits on '?'. Each equation's id is its position, and a
 * parallel _solved list holds one flag per equation. The classification methods rebuild the
 * variable list from the equations' text on each call, and the getRemaining/getPreceding methods
 * rebuild tagged text from chosen equations.
 */
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
namespace Solver
{
    class EquationSystemStr : AlgStr
    {
    //==============================================
        //-----------------------------------------------------------------------------
        // This is a class for the interface equation.
        // In other words, equations are what the user inputs for a system equation.
        //-----------------------------------------------------------------------------

        //===============================================================================================
        //
        //          PROPERTIES
        //
        //===============================================================================================
        public string str
        {
            // Passing -1 selects every equation, since ids start at 0; the first is written bare
            // and each later one is wrapped as <N>…<n>, e.g. "a=1<N>b=2<n>", with no color
            // markers.
            get { return (getRemainingEquations(-1, false)); }
        }
        //===============================================================================================
        //
        //          CLASS VARIABLES
        //
        //===============================================================================================
        private readonly Collection<EquationStr> _equations = new Collection<EquationStr>();
        /// <summary>
        /// Parallel to _equations: index k holds the solved flag of equation k. Only the string
        /// constructor fills it, so after the parameterless constructor, or after callers add
        /// through getAllEq(), get_solved and set_solved can go out of range.
        /// </summary>
        private readonly Collection<Boolean> _solved = new Collection<Boolean>();
        /// <summary>
        /// Wrapped around each equation by getRemainingEquations and getPrecedingEquations when
        /// addColor is true; the constructor strips these same strings from its input, so colored
        /// output fed back in parses as plain equations.
        /// </summary>
        public string frontColor = "<C><I>gray<i>";
        public string endColor = "<c>";
        public ProblemInfo probInfo = new ProblemInfo();


        //===============================================================================================
        //
        //          CONSTUCTOR
        //
        //===============================================================================================

        public EquationSystemStr(string inStr)
        {

            if (inStr == null)
            {
                inStr = "";
            }

            // The base keeps the raw text as given, with null turned into empty; only the local
            // copy is rewritten below.
            base.str = inStr;


            TagStr _tt = new TagStr("");
            int parenCount = 0;
            string newEqString = "";
            bool inOpenFunc = false;
            bool inNewLineMode = false;
            // Wrapping every SET block in parentheses raises the bracket depth inside it, so
            // commas within a set are not treated as equation separators.
            inStr = inStr.Replace("<Z>SET", "(<Z>SET").Replace("<z>", "<z>)");
            char c = '\x0';
            bool InWSOpenClosedMode = false;
            for (
            int i = 0;
            i <= inStr.Length - 1;
            i++)
            {
                c = inStr[i];

                // <W> … <w> marks a region whose commas must not split equations; the flag is set
                // on the 'W' between '<' and '>' and cleared on the 'w'. This check runs only when
                // the input contains "<W>" at all.
                if (inStr.Contains("<W>"))
                {
                    // Open --->                            // Close <----
                    if (c == 'W' && i - 1 >= 0 && inStr[i - 1] == '<' && i + 1 <= inStr.Length - 1 && inStr[i + 1] == '>')
                    {
                        InWSOpenClosedMode = true;
                    }
                    else if (c == 'w' && i - 1 >= 0 && inStr[i - 1] == '<' && i + 1 <= inStr.Length - 1 && inStr[i + 1] == '>')
                    {
                        InWSOpenClosedMode = false;
                    }
                }

                // A three-character window is tested as a tag only while at least four characters
                // remain from i; near the end an empty TagStr matches no tag kind, so the last
                // characters fall through to the plain-character branch.
                if (i < inStr.Length - 3)
                {
                    _tt =
                    new TagStr(
                    inStr.Substring(i, 3));
                }
                else
                {
                    _tt = new TagStr("");
                }

                // A recognized function or newline tag is copied whole, and i skips its other two
                // characters while the loop adds the third, so its letters and brackets are never
                // counted or split. The mode flag set here stays on until the matching close tag.
                if (_tt.isOpenFunc())
                {
                    inOpenFunc = true;
                    newEqString = newEqString + inStr.Substring(i, 3);
                    i += 2;
                }
                else if (_tt.isCloseFunc())
                {
                    inOpenFunc = false;
                    newEqString = newEqString + inStr.Substring(i, 3);
                    i += 2;
                }
                else if (_tt.isNewLineOpen())
                {
                    inNewLineMode = true;
                    newEqString = newEqString + inStr.Substring(i, 3);
                    i += 2;
                }
                else if (_tt.isNewLineClose())
                {
                    inNewLineMode = false;
                    newEqString = newEqString + inStr.Substring(i, 3);
                    i += 2;
                }
                else 
                {
                    // ENsure the parens get counted too!
                    if (c == '(' || c == '[')
                    {
                        parenCount += 1;
                    }
                    else
                    {
                        if (c == ')' || c == ']')
                        {
                            parenCount -= 1;
                        }
                    }

                    // A comma becomes the '?' separator only at bracket depth 0 and outside
                    // function, newline and <W> regions. Example: "x+y=3,f(a,b)=1" becomes
                    // "x+y=3?f(a,b)=1", keeping the comma inside f( ). A negative depth from extra
                    // closers also keeps commas.
                    if (c == ',' & parenCount == 0 & !inOpenFunc & !inNewLineMode & !InWSOpenClosedMode)
                    {
                        newEqString = newEqString + "?";
                    }
                    else
                    {
                        newEqString = newEqString + c.ToString();
                    }
                }
            }

            // From here '?' marks every split point: <N> also becomes one and <n> is dropped, so
            // each <N>…<n> line is its own equation, and underscores split too.
            inStr = newEqString;

            // Start by separating everything into parts surrounded by parens
            inStr = inStr.Replace("<n>", "").Replace("<N>", "?");

            //Make sure underscores away are changed to commas
            inStr = inStr.Replace("_", "?");

            inStr = inStr.Replace(frontColor, "").Replace(endColor, "");

            // Interpret MIXED in such a way that it allows variables
            if (inStr.IndexOf("MIXED") >= 0)
            {
                // ENDMIXED must be replaced before MIXED because MIXED is inside it. Each keyword
                // becomes a one-letter marker so the loop can track whether it is between MIXED
                // and ENDMIXED and turn '?' back into ',' there. Example: "MIXED 1,2 ENDMIXED"
                // keeps its comma and stays one equation.
                string sTemp = inStr.Replace("ENDMIXED", "Q").Replace("MIXED", "G");
                string rebuilt = "";
                bool isMixedMode = false;
                foreach (char symbol in sTemp)
                {
                    if (symbol == char.Parse("Q"))
                    {
                        isMixedMode = false;
                        rebuilt += "ENDMIXED";
                    }
                    else if (symbol == char.Parse("G"))
                    {
                        isMixedMode = true;
                        rebuilt += "MIXED";
                    }
                    else if (isMixedMode & symbol == char.Parse("?"))
                    {
                        rebuilt += ",";
                    }
                    else
                    {
                        rebuilt += Convert.ToString(symbol);
                    }
                }
                inStr = rebuilt;
            }


            // Interpret MATRIX for mode for vectors to insert commas in the margins
            if (inStr.IndexOf("MATRIX") >= 0)
            {
                // Same pass as for MIXED, with J and H marking MATRIX and ENDMATRIX, so depth-0
                // commas between matrix entries stay inside one equation.
                string sTemp = inStr.Replace("ENDMATRIX", "H").Replace("MATRIX", "J");
                string rebuilt = "";
                bool isMixedMode = false;
                foreach (char symbol in sTemp)
                {
                    if (symbol == char.Parse("H"))
                    {
                        isMixedMode = false;
                        rebuilt += "ENDMATRIX";
                    }
                    else if (symbol == char.Parse("J"))
                    {
                        isMixedMode = true;
                        rebuilt += "MATRIX";
                    }
                    else if (isMixedMode & symbol == char.Parse("?"))
                    {
                        rebuilt += ",";
                    }
                    else
                    {
                        rebuilt += Convert.ToString(symbol);
                    }
                }
                inStr = rebuilt;

            }

            string[] strs;

            //Generate a list of equations out of the input string
            strs = inStr.Split("?".ToCharArray());

            // Ids follow split order starting at 0, and each equation gets a matching false entry
            // in _solved. Consecutive or trailing separators yield empty strings, which still
            // become equations; "x=1?" gives "x=1" and "".
            int j = 0;

            //Fill the system with equation classes made from the equations
            foreach (string Equation in strs)
            {
                EquationStr eq = new EquationStr(Equation.Replace("?", ","));
                eq.id = j;
                this._equations.Add(eq);
                j += 1;
                this._solved.Add(false);
            }
        }

        /// <summary>
        /// Leaves both lists empty; equations added later through getAllEq() get no _solved
        /// entries.
        /// </summary>
        public EquationSystemStr()
        {
            
        }
        


        //===============================================================================================
        //
        //          EQUATIONS
        //
        //===============================================================================================
        //Accessors saves equations to in class list as strings
        public EquationStr get_equation(int i)
        {
            // Indexes past the end yield a fresh empty equation instead of throwing; a negative
            // index still reaches the collection indexer and throws.
            if (i < _equations.Count)
            {
                return (_equations[i]);
            }
            else
            {
                return new EquationStr("");
            }

        }
        public EquationStr this[int i] => get_equation(i);
        public void set_equation(int i, EquationStr Value)
        {
            // Overwrites the id so it keeps matching the position that the
            // getRemaining/getPreceding filters rely on; i must already exist, since the indexer
            // cannot append.
            Value.id = i;
            _equations[i] = Value;
        }

        public Collection<EquationStr> getAllEq()
        {
            // Returns the live collection, so adding or removing through it changes this system
            // directly without touching _solved or renumbering ids.
            return _equations;
        }

        public int equationcount
        {
            get { return getAllEq().Count; }
        }

        //===============================================================================================
        //
        //          ALGEBRA METHODS
        //
        //===============================================================================================

        //Returns a sorted list of the unique variables in the system
        public ArrayList uniqueVariables()
        {
            // Joining every equation's text with '+' into one EquationStr lets its own variable
            // scan collect variables across all equations at once; the result is then sorted with
            // the default comparer. The list is rebuilt on each call.
            string sAll = "";
            ArrayList temp = new ArrayList();

            foreach (EquationStr eq in _equations)
            {
                sAll = sAll + eq.str + "+";
            }

            EquationStr Target_temp = new EquationStr(sAll);

            foreach (string svar in Target_temp.VarListNoConstantsA())
            {
                temp.Add(svar);
            }

            temp.Sort();
            return (temp);
        }

        //Return the ith variable that was found in the system
        public string uniqueVariables(int i)
        {
            // Recomputes and sorts the whole list on each call; an out-of-range i throws.
            return (Convert.ToString(uniqueVariables()[i]));
        }

        public bool get_solved(int i)
        {
            // Index i must be below the number of equations made by the string constructor.
            return Convert.ToBoolean(_solved[i]);
        }
        public void set_solved(int i, bool Value)
        {
            _solved[i] = Value;
        }

        public bool isNonLinearSolveable()
        {
            //Check to see that a x^2 or xy term is present in any of the eqs first.
            foreach (EquationStr eq1 in getAllEq())
            {
                foreach (EquationStr eq2 in getAllEq())
                {
                    int k1 = 0;
                    // k1 and k2 are term positions, used to avoid matching a left-side term with
                    // itself when both loops are on the same equation.
                    foreach (CompoundExprStr cr1 in eq1.LeftSide.getExprAll())
                    {
                        int k2 = 0;
                        foreach (CompoundExprStr cr2 in eq2.LeftSide.getExprAll())
                        {
                            // This matches when any two distinct left-side terms share a
                            // non-empty variable string.
                            if ((!ReferenceEquals(eq1, eq2) || k1 != k2) & cr1.numerator.frontTerm.vars != "" & cr1.numerator.frontTerm.vars == cr2.numerator.frontTerm.vars)
                                return true;
                            k2++;
                        }

                        foreach (CompoundExprStr cr2 in eq2.RightSide.getExprAll())
                        {
                            // Left terms are also compared with right-side terms, including those
                            // of the same equation. Example: for "x+y=3" and "x-y=1", if both
                            // leading x terms report vars "x", the first left-side comparison
                            // already returns true.
                            if (cr1.numerator.frontTerm.vars != "" & cr1.numerator.frontTerm.vars == cr2.numerator.frontTerm.vars)
                                return true;
                        }
                        k1++;
                    }
                }
            }

            // Reached only when no two compared terms share a non-empty vars string, including
            // when there are no equations.
            return false;
        }

        public bool isXYSystem()
        {
            // True only when the sorted variable list has exactly two entries and both x and y are
            // among them.
            if (uniqueVariables().Count == 2 && hasVariable("x") & hasVariable("y"))
            {
                return true;
            }

            return false;
        }

        public bool isLinearXYSystem()
        {
            // Accepts the variable sets {x, y}, {x} or {y}, then also requires isLinearSystem; the
            // variable list is rebuilt for each Count check.
            return ((uniqueVariables().Count == 2 && hasVariable("x") && hasVariable("y")) || (uniqueVariables().Count == 1 && (hasVariable("x") || hasVariable("y")))) && isLinearSystem();
        }
        public bool isLinearSystemNew()
        {
            bool isLinear = true;
            foreach (EquationStr eq in getAllEq())
            {
                // Non-short-circuit AND over every equation's IsLinear; an empty system counts as
                // linear.
                isLinear = isLinear & eq.IsLinear;
            }

            return isLinear;
        }

        public bool is3d()
        {
            //  Assuming we input a variable named z, we would assume we want a 3d surface.
            if (hasVariable("z") && uniqueVariables().Count > 1)
            {
                // Every variable must be x, y or z. Examples: {x, z} is 3D, {z} alone is not
                // because the count must exceed 1, and {t, x, z} is not.
                foreach (string s in uniqueVariables())
                {
                    if (s != "x" && s != "y" && s != "z")
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        //Checks to see if the system has no higher than first order terms.  That means there are no exponents besides 1, 
        //variables in rads, isDenominator etc.
        public bool isLinearSystem()
        {
            bool aIsLinear = true;

            foreach (EquationStr eq in getAllEq())
            {
                // Because & binds tighter than |, the order test is (order > 1 and order != 1000),
                // and any one of the other checks alone makes the system nonlinear; an order of
                // exactly 1000 does not by itself count as nonlinear.
                if (eq.order > 1 & eq.order != 1000 | eq.hasVarInABS() | eq.hasVarInExp() | eq.hasVarInRadical() | eq.HasVarInDenom() | eq.hasTrig)
                {
                    aIsLinear = false;
                }

            }

            // An empty system stays linear.
            return aIsLinear;
        }


        public string getRemainingEquations(int i, bool addColor)
        {
            string temp = "";

            foreach (EquationStr eq in _equations)
            {

                // Selection is by id, not position, and output follows collection order. Equation
                // 0 is written bare and every other selected one as <N>…<n>, and when i > 0 a
                // leading <n> is added below. Example with e0, e1, e2: i = -1 gives
                // "e0<N>e1<n><N>e2<n>", i = 0 gives "<N>e1<n><N>e2<n>", i = 1 gives "<n><N>e2<n>".
                if (eq.id > i)
                {
                    if (eq.id == 0)
                    {
                        if (addColor)
                        {
                            temp = temp + frontColor + eq.str + endColor;
                        }
                        else
                        {
                            temp = temp + eq.str;
                        }
                    }
                    else
                    {
                        if (addColor)
                        {
                            temp = temp + "<N>" + frontColor + eq.str + endColor + "<n>";
                        }
                        else
                        {
                            temp = temp + "<N>" + eq.str + "<n>";
                        }
                    }

                }
            }

            if (i > 0)
            {
                temp = "<n>" + temp;
            }

            return temp;
        }

        public string getRemainingEquationsCommas(int i)
        {
            string temp = ("");

            foreach (EquationStr eq in _equations)
            {
                if (eq.id > i)
                {
                    // Each selected equation except id 0 is preceded by a comma, so for i >= 0 the
                    // result starts with one: with e0, e1, e2 and i = 0 it is ",e1,e2".
                    temp = temp + (eq.id == 0 ? eq.str : "," + eq.str);
                }
            }

            return temp;

        }

        public string getRemainingEquations(int i)
        {
            return (getRemainingEquations(i, false));
        }

        //Gets a list of remaining equations as a string following equation eq
        public string getRemainingEquations(EquationStr eq, bool addColor)
        {
            // Uses eq's stored id, so eq need not belong to this system; its id alone decides what
            // follows.
            return (getRemainingEquations(eq.id, addColor));
        }
        public string getRemainingEquations(EquationStr eq)
        {
            return (getRemainingEquations(eq, false));
        }
        public string getPrecedingEquations(int i, bool addColor)
        {
            string temp = "";
            foreach (EquationStr eq in _equations)
            {

                // Unlike getRemainingEquations, the bare item is whichever selected equation comes
                // first, tested by an empty result so far, and a trailing <N> is added. Example:
                // e0, e1, e2 with i = 2 gives "e0<N>e1<n><N>"; i = 0 gives "".
                if (eq.id < i)
                {
                    if (temp == "")
                    {
                        if (addColor)
                        {
                            temp = temp + frontColor + eq.str + endColor;
                        }
                        else
                        {
                            temp = temp + eq.str;
                        }
                    }
                    else
                    {
                        if (addColor)
                        {
                            temp = temp + "<N>" + frontColor + eq.str + endColor + "<n>";
                        }
                        else
                        {
                            temp = temp + "<N>" + eq.str + "<n>";
                        }
                    }

                }
            }
            if (temp != "")
            {
                temp = temp + "<N>";
            }


            return temp;
        }
        public string getPrecedingEquations(int i)
        {
            return getPrecedingEquations(i, false);
        }
        public string getPrecedingEquations(EquationStr eq, bool addColor)
        {
            return getPrecedingEquations(eq.id, addColor);
        }
        public string getPrecedingEquations(EquationStr eq)
        {
            return getPrecedingEquations(eq, false);
        }



    }

}
