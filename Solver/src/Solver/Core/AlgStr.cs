/*
 * Wraps a math expression held as text in str and answers questions about it by scanning its
 * characters: which variables and constants it has, whether it holds exponents, radicals, absolute
 * values, logs, trig names or keyword tags, how deep its parentheses go, and where it splits into
 * numerator and denominator. Paired markers such as ^, ~ and | both open and close a region, so
 * most scanners flip a flag at each one and treat everything between two of them as inside. The
 * variable lists and the numerator and denominator strings are cached on first read and cleared
 * only by sets_str. toDecimalStr rewrites the text into plain arithmetic and hands it to PolyStr
 * for a number, while Substitute and ReplaceVarWithValue build new text with a value in place of a
 * variable. The static cleanInput, cleanIt and changeToInputFormat turn raw input with ^ and ~
 * markers into angle-bracket tags such as <E>...<e> and <R>...<r>, and back again.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
#region

using Solver.Equations;
using Solver.General;

#endregion

namespace Solver.Core
{



    /// <summary>
    /// Summary description for AlgStr.
    /// </summary>
    /// 
    public abstract class AlgStr
    {
        /// <summary>
        /// These four lists are filled on first use and then cached. sets_str resets them, but a
        /// direct write to str does not. A list read after such a write still describes the old
        /// text.
        /// </summary>
        private List<string> _fullVarList;
        private Collection<string> _varList;
        /// <summary>
        /// Filled by VarListNoConstantsA from varList, keeping varList's first-appearance order and
        /// dropping each entry whose first character is i, ` or e.
        /// </summary>
        private Collection<string> _varListNoConstants;
        /// <summary>
        /// Filled by constantList with the varList entries whose first character is i, ` or e, in
        /// the same order as varList.
        /// </summary>
        private List<string> _constantList;


        //make sure AlgStr isn't used, should be abstract
        protected AlgStr(string inTxt)
        {
            // The caches are still null at this point, so the first list query builds them from
            // this text.
            str = inTxt;
        }
        /// <summary>
        /// The initializer runs before either constructor body, so a new instance starts with empty
        /// text rather than null.
        /// </summary>
        public string str = "";
        /// <summary>
        /// Caches for getNumerator and getDenominator. An empty string stands for "not computed
        /// yet", so an expression whose numerator or denominator really is empty is scanned again
        /// on each read.
        /// </summary>
        public string _num = "";
        public string _den = "";

        public override string ToString()
        {
            // Returns the raw text with any tags still in it, so printing an instance after
            // cleanIt shows markup such as <E> and <e>.
            return str;
        }

        public string StrReplaceUnionWithUnderscore()
        {
            // Folds the tagged union <Z>U<z>, the word or, and a spaced U into a bare U, then
            // turns every U into a tagged 0 followed by an underscore. The tagged form must be
            // replaced first; otherwise its inner U would be rewritten on its own and leave the
            // <Z> and <z> tags around the result. Every step is a plain substring replace, so an
            // or inside a longer word is changed too.
            return str.Replace("<Z>U<z>", "U").Replace("or", "U").Replace(" U ", "U").Replace("U", "<C>0<c>_");
        }

        public void sets_str(string ins)
        {
            // Assigning str alone would leave the caches holding results for the old text;
            // clearing all six here makes the next list, numerator or denominator read rebuild
            // from ins.
            str = ins;
            _fullVarList = null;
            _varList = null;
            _varListNoConstants = null;
            _constantList = null;
            _num = "";
            _den = "";
        }
        public int cCharInt(string v)
        {
            // Convert.ToChar(string) throws unless v is exactly one character long; for "a" the
            // result is 97, its UTF-16 code.
            return Convert.ToInt32(Convert.ToChar(v));
        }

        public bool isUndefined()
        {
            // Case-sensitive substring test, so the word counts wherever it sits, inside tags or
            // other words included, while "undefined" does not match.
            if (str.IndexOf("Undefined") >= 0)
            {
                return true;
            }

            return false;
        }

        public bool hasTag(string capLet)
        {
            // The letter is wrapped in angle brackets, so hasTag("E") looks for "<E>"; the
            // lower-case closing form needs its own call, as hasTag("e") for "<e>".
            if (str.IndexOf("<" + capLet + ">") >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// gets the i-th variable found in string starting from index 0
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string getVar(int i = 0)
        {
            // The local list is the cached varList result. Only the upper end is checked: for
            // "x+y", i=1 gives "y" and i=2 gives the empty string.
            Collection<string> _varList = varList();
            if (i <= _varList.Count - 1)
            {
                return _varList[i];
            }

            return "";
        }

        /// <summary>
        /// gets the i-th variable found in string starting from index 0
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string getVarNoConstants(int i = 0)
        {
            // Checks i against the constant-free list, then reads the name through
            // varListNoConstants; an index past the end gives the empty string.
            if (i <= VarListNoConstantsA().Count - 1)
            {
                return varListNoConstants(i);
            }

            return "";
        }

        public string getConstant(int i)
        {
            // Same upper-bound check against the list of constants; an index past the end returns
            // the empty string.
            if (i <= constantList().Count - 1)
            {
                return constantList(i);
            }

            return "";
        }

        private string cleanVarList(string ins)
        {
            // Strips function names and keyword words so that their letters are not read as
            // variables by the scanners that call this. Function names are stripped only when the
            // text holds an @ marker; INFINITY always goes, and the MIXED, END and MATRIX words
            // only when a capital X is present.
            var inStr = ins;

            //try to remove all logs that are between ln
            if (ins.Contains("@"))
            {
                // ln( keeps its opening parenthesis, while log drops both its name and the
                // subscript bracket 「 or parenthesis that follows it.
                inStr = inStr.Replace("ln(", "(").Replace("log「", "").Replace("log(", "");
                inStr = inStr.Replace("@ln", "").Replace("@log", "").Replace("log", "");
                // Hyperbolic names are removed before the plain ones: removing sin first from sinh
                // would leave its h behind to be read as a variable.
                inStr = inStr.Replace("sinh", "").Replace("cosh", "").Replace("tanh", "").Replace("csch", "").Replace("sech", "").Replace("coth", "");
                inStr = inStr.Replace("sin", "").Replace("cos", "").Replace("tan", "").Replace("csc", "").Replace("sec", "").Replace("cot", "");
                // The three-letter hyperbolic codes such as sih and coh, which cleanIt later
                // expands to full names, are stripped here as well.
                inStr = inStr.Replace("sih", "").Replace("coh", "").Replace("tah", "").Replace("csh", "").Replace("seh", "").Replace("cth", "");
                // The arc abbreviations asi, aco, act and ase become ?, while ata and acs are
                // removed outright.
                inStr = inStr.Replace("asi", "?").Replace("aco", "?").Replace("ata", "").Replace("act", "?").Replace("ase", "?").Replace("acs", "");
                inStr = inStr.Replace("ln", "");
                // By this point the lines above have already taken sin, cos and the like out of
                // names such as arcsin, so only arc is left to remove.
                inStr = inStr.Replace("arc", "");
            }

            inStr = inStr.Replace("INFINITY", "");
            
            if (inStr.Contains("X"))
            {
                inStr = inStr.Replace("MIXED", "");
                // END is removed before MATRIX, so ENDMATRIX has already lost its END when the
                // MATRIX replace runs, and it disappears whole.
                inStr = inStr.Replace("END", "");
                inStr = inStr.Replace("ENDMATRIX", "");
                inStr = inStr.Replace("MATRIX", "");
            }

            // The ^o^ and ^o markers are removed only when PolyStr finds trig in the original ins;
            // removing them keeps their o out of varList, which does not skip exponents.
            if (new PolyStr(ins).hasTrig)
            {
                inStr = inStr.Replace("^o^","").Replace("^o","");
            }
            return inStr;
        }

        public List<string> fullVarList()
        {
            // On the first call _list and _fullVarList are filled side by side; later calls return
            // the cached list, which has the same contents.
            if (_fullVarList != null)
            {
                return _fullVarList;
            }
            List<string> _list = new List<string>();
            bool isExp = false;
            _fullVarList = new List<string>();
            char temp;
            // f( goes first so the f of a function call such as f(x) is not counted.
            string _str = cleanVarList(str.Replace("f(", ""));
            
            // Tag markers and subscript brackets are removed whole so their letters, such as the N
            // of <N>, are not reported, while the text between them stays. With <E> and <e> gone,
            // an exponent written in tag form is scanned like ordinary text; only ^-delimited
            // exponents are skipped.
            _str = _str.Replace("<N>", "").Replace("<n>", "");
            _str = _str.Replace("「", "").Replace("」", "");
            _str = _str.Replace("<E>", "").Replace("<e>", "");
            _str = _str.Replace("<F>", "").Replace("<f>", "");
            // Unlike varList, this records single characters in order and with repeats: "x^2^+x"
            // gives {x, x}, because the 2 sits between the ^ markers and each x is recorded
            // separately.
            for (int i = 0; i <= _str.Length - 1; i++)
            {
                temp = _str[i];
                  // isVariable also accepts capital letters other than E, the ` character, nine
                  // listed Greek and other letters, and characters with codes 8 through 13, so
                  // these show up in the list as well.
                  if (isVariable(temp) & !isExp)
                    {
                        
                        _list.Add(temp.ToString());
                        _fullVarList.Add(temp.ToString());
                    }
                    else if (temp == '^')
                    {
                        // The same ^ opens and closes an exponent, so a flag flip tracks it; an
                        // exponent nested inside another is not told apart from its parent.
                        isExp = !isExp;
                    }
            }
            return _list;
        }

        /// <summary>
        /// Gets the i-th value from the string. Starts at 0 from left to right.
        /// "x+y", varlist(1)="y"
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string varList(int i)
        {
            // No bounds check: an index outside the cached list makes the Collection indexer throw
            // ArgumentOutOfRangeException.
            return varList()[i];
        }

        /// <summary>
        /// Gets the number of constant-less variables, ignoring (, [ numbers, etc...
        /// </summary>
        public int variableNoConstantsCount
        {
            get
            {
                // Reading the count builds varList and the constant-free cache on first use.
                return VarListNoConstantsA().Count;
            }
        }

        /// <summary>
        /// How many variables are there in this string without duplicates
        /// </summary>
        public int variableCount
        {
            get
            {
                // Counts distinct names: "x+x^2^+y" gives 2, since varList lists x only once and
                // does not skip exponents.
                return varList().Count;
            }
        }

        /// <summary>
        /// Gets a List of variables (<see cref="Collection{T}"/> of <see cref="String"/> o's) which are not in exponential positions.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// "2x+x^2+y", would be (about) a collection of {"x","y"}
        /// </remarks>
        public Collection<string> varListNotInExp()
        {
            // hasVarNotInExp rejects a name if any of its occurrences sits between ^ markers, so
            // for "x+y^x^" the x is left out even though it also appears outside, and the result
            // is {y}.
            Collection<string> top = new Collection<string>();
            foreach (string _varInSequence in varList())
            {
                if (hasVarNotInExp(_varInSequence))
                {
                    top.Add(_varInSequence);
                }
            }
            return top;
        }

        /// <summary>
        /// Builds distinct variable names in order of first appearance. A name is one letter from
        /// ProbChr.VARIABLES plus any digits right after it, or x with a combining bar, or a letter
        /// followed by a bracketed subscript.
        /// </summary>
        public Collection<string> varList()
        {
            if (_varList != null)
            {
                return _varList;
            }
            string VarListString = cleanVarList(str.Replace("f(", ""));
            // Tags are handled only if an angle bracket appears at all. <N> becomes an underscore
            // here, rather than being dropped as in fullVarList.
            if (VarListString.IndexOf("<") >= 0)
            {
                VarListString = VarListString.Replace("<N>", "_").Replace("<n>", "");
                VarListString = VarListString.Replace("<E>", "").Replace("<e>", "");
                VarListString = VarListString.Replace("<F>", "").Replace("<f>", "");
            }

            _varList = new Collection<string>();
            for (int i = 0; i < VarListString.Length; i++)
            {
                char c = VarListString[i];
                // Letters are judged by ProbChr.VARIABLES here, not by isVariable as in
                // fullVarList.
                if (ProbChr.VARIABLES.Contains(c))
                {
                    bool addedToEnd = false;
                    string tempVar = c.ToString();
                    // Digits right after the letter join the name, and i moves past them so they
                    // are not scanned again: "x12+y" yields "x12" and "y".
                    for (; (i + 1 < VarListString.Length && char.IsNumber(VarListString[i+1])); i++)
                    {
                        addedToEnd = true;
                        tempVar += VarListString[i + 1].ToString();
                    }
                    //check for x bar, or check for x[2]
                    if (!addedToEnd && i + 1 < VarListString.Length)
                    {
                        // A bar or subscript is looked for only when no digits were taken, so in
                        // "x2[3]" the name stops at "x2" and the main loop resumes at the bracket,
                        // which is not a letter. The pair is compared to the two-character x-bar
                        // string, an x followed by a combining macron, so only x takes a bar this
                        // way.
                        if (tempVar + VarListString[i + 1].ToString() == "x̄")
                        {
                            tempVar += VarListString[i + 1].ToString();
                            i++;
                        }
                        else if ((VarListString[i + 1] == '[' || VarListString[i + 1] == ProbChr.OPENBASE[0]))
                        {
                            // The name and index are saved so a subscript with no closing bracket
                            // can be abandoned: for "x[2" the scan runs off the end, the name goes
                            // back to "x", i returns to the letter, and the main loop resumes at
                            // the bracket.
                            string _TempStr = tempVar;
                            int indexToReturnToIfSubscriptError = i;
                            for (; (i + 1 < VarListString.Length && (VarListString[i + 1] != ']' && VarListString[i + 1] != ProbChr.CLOSEBASE[0])); i++)
                            {
                                tempVar += VarListString[i + 1].ToString();
                            }
                            if (i + 1 >= VarListString.Length)
                            {
                                //malformed subscript, return previous
                                tempVar = _TempStr;
                                i = indexToReturnToIfSubscriptError;

                            }
                            else
                            {
                                // The closing bracket is appended and skipped so "x[2]" becomes
                                // one entry; letters inside a subscript, such as the n in "x[n]",
                                // are not listed on their own.
                                tempVar += VarListString[i + 1].ToString();
                                i++;
                            }
                        }
                    }

                    // Each name enters once; "x" and "x[1]" count as different names.
                    if (!_varList.Contains(tempVar))
                    {
                        _varList.Add(tempVar);
                    }
                }
            }

            return _varList;
        }

        /// <summary>
        /// Gets a constant from the AlgStr
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string constantList(int i)
        {
            // Convert.ToString on a string returns it unchanged; the index is not bounds-checked,
            // so one past the end throws.
            return Convert.ToString(constantList()[i]);
        }

        /// <summary>
        /// Gets a list of constants in the AlgStr
        /// </summary>
        /// <returns></returns>
        private List<string> constantList()
        {
            if (_constantList == null)
            {
                _constantList = new List<string>();
                //foreach constant in _varList
                foreach (string curVar in varList())
                {
                    // Only the first character is tested, so a name such as "e2" counts as a
                    // constant; order follows varList.
                    if (isConstant(curVar[0]))
                    {
                        _constantList.Add(curVar);
                    }
                }
            }
            return _constantList;
        }

        /// <summary>
        /// Returns a collection of variables no constants
        /// </summary>
        /// <returns></returns>
        public Collection<string> VarListNoConstantsA()
        {
            // With null the cached collection itself is returned, not a copy, so a caller that
            // adds to it changes what later calls see.
            return VarListNoConstantsA(null);
        }

        /// <summary>
        /// Returns a list of variables that do not include constants
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public Collection<string> VarListNoConstantsA(string[] arrayOfVariables)
        {
            if (_varListNoConstants == null)
            {
                // The filter runs once per cache; later calls reuse the result until sets_str
                // clears it.
                _varListNoConstants = new Collection<string>();

                //for each var in this modePoly's vars
                foreach (string curVar in varList())
                {
                    //if it is not a constant
                    if (isVariableNotConstant(curVar[0]))
                    {
                        // Only the first character of each name was tested, so a name such as "i2"
                        // is dropped along with "i".
                        _varListNoConstants.Add(curVar);
                    }
                }
            }
            // A new collection is built each time an array is given, so the cache keeps its own
            // order.
            Collection<string> returnThisCollection = new Collection<string>();
            //if we're not passing any arrays of variables then just return the variableNoConstantsCount collection
            if (arrayOfVariables == null)
            {
                return _varListNoConstants;
            }
            // With an array, the supplied names that occur in varList come first in array order,
            // then the other constant-free names. For "x+y+z" and {"z","q"} the result is {z, x,
            // y}: q is not in varList and z is not repeated. A supplied constant such as e is kept
            // if varList holds it, since this step tests only membership.
            foreach (string possibleVariable in arrayOfVariables)
            {
                if (varList().Contains(possibleVariable))
                {
                    returnThisCollection.Add(possibleVariable);
                }
            }
            foreach (string variableNoConstant in _varListNoConstants)
            {
                if (!returnThisCollection.Contains(variableNoConstant))
                {
                    returnThisCollection.Add(variableNoConstant);
                }
            }
            return returnThisCollection;
        }

        public string varListNoConstants(int i)
        {
            // This call makes sure the field is filled before it is read directly on the next
            // line; without it the field could still be null.
            VarListNoConstantsA();
            return Convert.ToString(_varListNoConstants[i]);
        }

        public string varListNoConstantsStr(int i)
        {
            // Returns exactly what varListNoConstants(i) returns, under the same index rules.
            VarListNoConstantsA();
            return varListNoConstants(i);
        }
        
        /// <summary>
        /// Checks to see if the string is just a numeric value.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool isJustNumber
        {
            get
            {
                double temp = 0;
                // Uses double.TryParse with the current culture and default styles, unlike
                // IsNumeric, which fixes en-US, allows any number style and reads ` as pi.
                return double.TryParse(str, out temp);
            }
        }

        //checks to see if a trig function has a subvariable in it.
        public bool hasTrigSubVars()
        {
            // True when any character with code 8 through 13 is present; isVariable counts the
            // same codes as variables.
            if (str.IndexOf(Convert.ToChar(8)) >= 0 | str.IndexOf(Convert.ToChar(9)) >= 0 | str.IndexOf(Convert.ToChar(10)) >= 0 | str.IndexOf(Convert.ToChar(11)) >= 0 | str.IndexOf(Convert.ToChar(12)) >= 0 | str.IndexOf(Convert.ToChar(13)) >= 0)
            {
                //>=8 And <= 13).
                return true;
            }
            return false;
        }

        public bool hasRadicalSubVars()
        {
            // Looks for a capital W, Y or Z anywhere, which also matches these letters inside tags
            // such as <Z> or inside words.
            if (str.IndexOf("W") >= 0 | str.IndexOf("Y") >= 0 | str.IndexOf("Z") >= 0)
            {
                return true;
            }
            return false;
        }

        public int id { get; set; }

        public int parenDepth
        {
            get
            {
                // Highest nesting of ( and [ reached outside exponents and outside ~ and | pairs;
                // while any of those flags is set, brackets are ignored. "(x+(y))" gives 2, and
                // "(x)^(y)^" gives 1 because the parentheses between the ^ markers are skipped.
                int _parenDepth = 0;
                bool isAbs = false;
                bool isRadical = false;
                bool isExp = false;
                int count = 0;
                string _str = str;

                for (int j = 0; j < _str.Length; j++)
                {
                    char c = _str[j];

                    if ((c == '(' || c == '[') & !isRadical & !isAbs & !isExp)
                    {
                        count++;
                    }
                    else if ((c == ')' || c == ']') & !isRadical & !isAbs & !isExp)
                    {
                        count--;
                    }
                    else if (c == '~')
                    {
                        isAbs = !isAbs;
                    }
                    else if (c == '^')
                    {
                        isExp = !isExp;
                    }
                    else if (c == '|')
                    {
                        isRadical = !isRadical;
                    }

                    // The maximum is taken after every character. A closer with no opener drives
                    // the count below zero, and later openers then count up from there.
                    if (count > _parenDepth)
                    {
                        _parenDepth = count;
                    }
                }
                return _parenDepth;
            }
        }

        /// <summary>
        /// Tells how many times there is a parenthesis at 
        /// </summary>
        /// <param name="depth"></param>
        /// <returns></returns>
        /// <remarks>
        /// Cannot have a paren at the beginning of the problem. "(x+3)" timesAtParenDepth "1" would return 0
        /// "(x+3)+(x+4)" timesAtParenDepth "1" would return 2;
        /// </remarks>
        public int timesAtParenDepth(int depth)
        {
            // Counts openers that bring the count to exactly depth, ignoring brackets inside ^, ~
            // and | pairs as parenDepth does. For "(x+3)+(x+4)" at depth 1 the first ( reaches 1,
            // the ) returns to 0 and the second ( reaches 1 again, giving 2; for "((x))" at depth
            // 2 the answer is 1.
            int _timesAt = 0;
            // The three flags are read through val and changed through reverseBoolean at each |, ~
            // or ^.
            MathBoolean isRadical = new MathBoolean();
            MathBoolean isAbs = new MathBoolean();
            MathBoolean isExp = new MathBoolean();
            int count = 0;
            string _str = str;

            for (int j = 0; j < _str.Length; j++)
            {
                char c = _str[j];

                if ((c == '(' || c == '[') & !isRadical.val & !isAbs.val & !isExp.val)
                {
                    count++;
                    if (count == depth)
                    {
                        _timesAt++;
                    }
                }
                else if ((c == ')' || c == ']') & !isRadical.val & !isAbs.val & !isExp.val)
                {
                    count--;
                }
                else if (c == '~')
                {
                    isAbs.reverseBoolean();
                }
                else if (c == '^')
                {
                    isExp.reverseBoolean();
                }
                else if (c == '|')
                {
                    isRadical.reverseBoolean();
                }
            }
            return _timesAt;
        }

        /// <summary>
        /// Has parenthesis at this step in the equation?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool hasParenStatic(string str)
        {
            // Square brackets count as parentheses here; curly braces do not.
            return (str.Contains("(") || str.Contains("["));
        }
        public bool hasParen
        {
            get
            {
                return (str.Contains("(") || str.Contains("["));
            }
        }

        /// <summary>
        /// has an Absolute value in this AlgStr?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool hasAbsStatic(string str)
        {
            // | marks an absolute value in this notation, while ~ marks a radical.
            return str.Contains("|");
        }
        public bool hasABS
        {
            get
            {
                return hasAbsStatic(str);
            }
        }

        /// <summary>
        /// has a radical in this AlgStr?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool hasRadicalStatic(string str)
        {
            // Accepts the raw ~ marker or the <R> tag that changeToRootTag writes for an opening
            // ~, so it gives the same answer before and after cleaning.
            return str.IndexOf("~") >= 0 || str.IndexOf("<R>") >= 0;
        }
        public bool hasRadical
        {
            get
            {
                return hasRadicalStatic(str);
            }
        }

        /// <summary>
        /// has a square root in this AlgStr
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool hasSquareRoot
        {
            get
            {
                // Matches only the raw square-root form with index 2 between semicolons.
                // cleanInput and cleanIt tag it as <R><I>2<i> and then delete the <I>2<i> part, so
                // a cleaned square root no longer holds this pattern.
                return str.Contains("~;2;");
            }
        }

        /// <summary>
        /// has log or ln
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool hasLogOrLn
        {
            get
            {
                // hasLog differs only by asking for ln with its parenthesis; both accept any log.
                return str.IndexOf("log") >= 0 || str.IndexOf("ln") >= 0;
            }
        }

        /// <summary>
        /// has log or ln(
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool hasLog
        {
            get
            {
                return str.IndexOf("log") >= 0 || str.IndexOf("ln(") >= 0;
            }
        }

        /// <summary>
        /// has ln in this AlgStr
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasLn
        {
            get
            {
                // Natural log is either ln( or log with e between ProbChr.OPENBASE and
                // ProbChr.CLOSEBASE, followed directly by an opening parenthesis.
                return str.Contains("ln(") || str.Contains("log"+ProbChr.OPENBASE+"e"+ProbChr.CLOSEBASE+"(");
            }
        }

        /// <summary>
        /// has base in the log
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasBase
        {
            get
            {
                // Either base bracket alone is enough.
                return str.IndexOf(ProbChr.OPENBASE) >= 0 || str.IndexOf(ProbChr.CLOSEBASE) >= 0;
            }
        }

        /// <summary>
        /// Detects if there is any trig in this AlgStr
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasTrig
        {
            get
            {
                // Text shorter than three characters cannot hold a three-letter function name.
                // TrigTermStr reports a type, and any non-empty type other than "log" counts as
                // trig.
                if (str.Length < 3)
                {
                    return false;
                }
                string _type = new TrigTermStr(str).type;
                if (_type != "" && _type != "log")
                {
                    return true;
                }

                return false;
            }
        }

        public int numberOfTrigFunctions
        {
            get
            {
                // Each property is a yes or no, so this counts kinds among the six basic
                // functions, not occurrences. Each property builds its own TrigTermStr, so one
                // call builds six.
                return (hasSin ? 1 : 0) + (hasCos ? 1 : 0) + (hasTan ? 1 : 0) + (hasSec ? 1 : 0) + (hasCsc ? 1 : 0) + (hasCot ? 1 : 0);                
            }
        }

        public bool hasSin
        {
            get
            {
                // Only this getter returns early on short text; the others build a TrigTermStr
                // whatever the length.
                if (str.Length < 3)
                {
                    return false;
                }
                TrigTermStr _tStr = new TrigTermStr(str);
                // The search runs on the str of the TrigTermStr, not on this instance's text, so
                // whatever text TrigTermStr holds decides the answer.
                if (_tStr.str.IndexOf("sin") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCos
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("cos") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasTan
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("tan") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasSec
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("sec") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCsc
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("csc") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCot
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("cot") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasSinh
        {
            get
            {
                // Hyperbolic functions are searched for by their three-letter codes sih, coh, tah,
                // cth, csh and seh; cleanIt expands these codes to full names such as sinh.
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("sih") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCosh
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("coh") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasTanh
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("tah") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCoth
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("cth") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasCsch
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("csh") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasSech
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.IndexOf("seh") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// ArcSin,ArcTan,ArcSec,ArcCsc,ArcCos,ArcCot
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasArc
        {
            get
            {
                // Stops at the first arc kind found. Each arc getter looks for the @-prefixed
                // abbreviation or the @-prefixed full name.
                return (hasArcSin || hasArcCos || hasArcTan || hasArcSec || hasArcCsc || hasArcCot);
            }
        }

        public bool hasArcSin
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.Contains("@asi" ) || _tStr.str.Contains("@arcsin") )
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasArcCos
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.Contains("@aco") || _tStr.str.Contains("@arccos"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasArcTan
        {
            get
            {
                TrigTermStr _tStr = new TrigTermStr(str);
                if (_tStr.str.Contains("@ata") || _tStr.str.Contains("@arctan"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasArcCot
        {
            get
            {
                TrigTermStr _TStr = new TrigTermStr(str);
                if (_TStr.str.Contains("@act") || _TStr.str.Contains("@arccot"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasArcSec
        {
            get
            {
                TrigTermStr _TStr = new TrigTermStr(str);
                if (_TStr.str.Contains("@ase") || _TStr.str.Contains("@arcsec"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasArcCsc
        {
            get
            {
                TrigTermStr _TStr = new TrigTermStr(str);
                if (_TStr.str.Contains("@acs") || _TStr.str.Contains("@arccsc"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// has cot, sec, or csc
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasCoTrig
        {
            get
            {
                // Stops building TrigTermStr objects at the first kind found, so one call makes
                // between one and three of them.
                return hasCot || hasSec || hasCsc;
            }
        }

        /// <summary>
        /// Deprecate in favor of hasSin, hasCos, hasTan, hasSec, hasCsc, hasCot, hasSinh, hasCosh, hasTanh, hasCoth, hasCsch, hasSech, 
        /// </summary>
        /// <remarks></remarks>
        public bool get_hasTrig(string type)
        {
            // A raw substring test on this text with no TrigTermStr involved; type can be any
            // string, such as "sin" or "log".
            return str.IndexOf(type) >= 0;
        }

        /// <summary>
        /// Returns true if it has an @ or a &
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool hasSpecialStatic(string stri)
        {
            // Only @ is tested.
            return stri.Contains("@");
        }
        public bool hasSpecial
        {
            get
            {
                return hasSpecialStatic(str);
            }
        }

        public bool hasPI
        {
            get
            {
                // The ` character stands for pi: toDecimalStr and IsNumeric both replace it with
                // Math.PI before evaluating.
                return str.IndexOf("`") >= 0;
            }
        }

        public bool hasConstant
        {
            get
            {
                // A plain character search over the whole text, so the e or i may belong to a
                // function name or tag, as in "sin" or "<e>".
                return (str.Contains("e") || str.Contains("i") || str.Contains("`"));
            }
        }

        public bool hasInfinity
        {
            get
            {
                return str.Contains("INFINITY") || System.Text.RegularExpressions.Regex.IsMatch(str, "(?<![A-Za-z<])I(?![A-Za-z>])");
            }
        }

        public bool hasNegInfinity
        {
            get
            {
                // Also true for "-INFINITY", which begins with the same two characters.
                return str.IndexOf("-I") >= 0;
            }
        }

        /// <summary>
        /// Does this problem have a percent sign in it?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasPercent
        {
            get
            {
                // The test is greater than zero, so a percent sign as the very first character is
                // not counted; "5%" is.
                return str.IndexOf("%") > 0;
            }
        }

        /// <summary>
        /// Does this problem have a comma in it?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasComma
        {
            get
            {
                return str.Contains(",");
            }
        }

        /// <summary>
        /// Does this problem have a factorial in it?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasFactorial
        {
            get
            {
                // As with hasPercent, a ! at index 0 is not counted; "5!" is.
                return str.IndexOf('!') > 0;
            }
        }

        /// <summary>
        /// Does this equation have a union symbol, like "U"?
        /// </summary>
        /// <returns></returns>
        public bool HasUnion
        {
            get
            {
                // Any capital U counts, whether tagged, standing alone, or part of a word or tag.
                return str.Contains("<Z>U<z>") || str.Contains("U");
            }
        }

        /// <summary>
        /// Does this equation have an intersection symbol,like "X"?
        /// </summary>
        /// <returns></returns>
        public bool HasIntersection
        {
            get
            {
                // Any capital X counts, including those inside MIXED and MATRIX.
                return str.Contains("<Z>X<z>") || str.Contains("X");
            }
        }

        /// <summary>
        /// Does this equation have an vecto arithmetic symbols, like "-", "+", or "&middot;"?
        /// </summary>
        /// <returns></returns>
        public bool hasVectorArithmetic
        {
            get
            {
                // Operators count only when squeezed between a closing and an opening parenthesis,
                // as in "(1,2)+(3,4)"; with spaces around the sign nothing matches.
                return str.Contains(")-(") || str.Contains(")+(") || str.Contains(")*(");
            }
        }
        /// <summary>
        /// Does this equation have a line segment, in the form ")-(" in it, such as a proof problem?
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasLineSegment
        {
            get
            {
                // Uses the same pattern as vector subtraction, so text such as "(1,2)-(3,4)" makes
                // both properties true.
                return str.Contains(")-(");
            }
        }

        /// <summary>
        /// Returns a string representation of the value from this expression.
        /// </summary>
        /// <param name="trig"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public string toDecimalStr(bool trig, int c)
        {
            // outL starts as the original text and is the value returned when the text turns out
            // to be imaginary.
            string outL = str;
            string outS = "";
            string _str = "";
            // c acts as a cap: above 10 the answer is "0". The overloads in this class pass 0.
            if (c > 10)
            {
                return "0";
            }

            if (hasInfinity)
            {
                // ExprStr supplies a numerator and a denominator part. Infinity on top over a
                // finite bottom gives ±999999999, the sign taken from a "-I" in the numerator, and
                // infinity in the bottom gives "+0"; otherwise the method goes on below.
                ExprStr _strE = new ExprStr(str);
                if (_strE.numerator.hasInfinity & !_strE.denominator.hasInfinity)
                {
                    if (_strE.numerator.hasNegInfinity)
                    {
                        return "-999999999";
                    }
                    return "999999999";
                }
                else if (_strE.denominator.hasInfinity)
                {
                    return "+0";
                }
            }

            //if it has any brackets on it, return the string.
            if (str.IndexOf('|') >= 0)
            {
                // Any | means an absolute value, and such text is returned unevaluated.
                return str;
            }

            _str = str;
            _str = _str.Replace("[", "(").Replace("]", ")");
            // The ^+o^ marker is turned into a multiply by pi/180, the degrees-to-radians factor,
            // so "30^+o^" becomes 30*3.14159.../180.
            _str = _str.Replace("^+o^", "*" + Math.PI + "/180");
            // A percent is a hundredth (the evaluator reads a bare % as the remainder): 5%*3 is (5/100)*3.
            _str = System.Text.RegularExpressions.Regex.Replace(_str, @"([0-9.]+)%", "($1/100)");
            // sec and sin are shielded in capitals because the next lines rewrite every e and
            // remove every i, which would break these two names; cos, tan, csc and cot hold
            // neither letter. Both are restored after addplus.
            _str = _str.Replace("sec", "SEC").Replace("sin", "SIN");
            // Pi goes in parentheses so "2`" becomes "2(3.14159...)" and reads as a product.
            _str = _str.Replace("`", "(" + Convert.ToString(Math.PI) + ")");
            // Every lower-case e left becomes (2.71828...), whatever it sits in.
            _str = _str.Replace("e", "(" + Convert.ToString(Math.E) + ")");
            _str = _str.Replace("i", "");
            // Puts the plain letter e back between the log base brackets, undoing the e rewrite
            // above for a log of base e.
            _str = _str.Replace(ProbChr.OPENBASE + "(" + Convert.ToString(Math.E) + ")" + ProbChr.CLOSEBASE, ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE);
            _str = new ExprStr(_str).addplus();
            _str = _str.Replace("SEC", "sec");
            _str = _str.Replace("SIN", "sin");

            // Only after SEC and SIN are back in lower case is a capital E read as scientific
            // notation: "3E5" becomes "3*10^5^" and "2E-3" becomes "2*10^-3^", the ^ pair marking
            // the exponent.
            if (_str.Contains("E"))
            {
                _str = System.Text.RegularExpressions.Regex.Replace(_str, "E([-])*([0-9]+)", "*10^$1$2^");
            }

            // Imaginary text is returned as it came in, since outL still holds the original.
            if (hasImag())
            {
                return outL;
            }
            // Text with a real variable is not evaluated; outL is emptied so the else branch below
            // returns the original str.
            if (new PolyStr(_str).hasVariableNoConst)
            {
                outL = "";
            }
            else if (!_str.Contains(","))
            {
                // Runs only for text without a comma; text with a comma keeps the original text in
                // outL and goes through the parse below, which leaves outS empty unless that text
                // parses as a double. PolyStr evaluates the text, and the string form of its
                // result is checked below.
                outL = new PolyStr(_str).evaluate(0, 0).ToString();
            }

            // "aN" catches NaN in the output; NaN or an empty outL makes the method return the
            // original text.
            if (outL != "" & outL.IndexOf("aN") < 0)
            {
                // Radical or imaginary results stay as text.
                if (new ExprStr(outL).hasRadical | new ExprStr(outL).hasImag())
                {
                    outS = outL;
                }
                else
                {
                    double temp;
                    // The trip through double normalizes the number's format; a result that does
                    // not parse leaves outS empty.
                    if (double.TryParse(outL, out temp))
                    {
                        outS = Convert.ToString(temp);
                    }
                }
            }
            else
            {
                outS = str;
            }
            // With trig, a value above 10 is taken to be in degrees and converted to radians. For
            // example, 90 becomes about 1.5708. A result that is not a number, such as one holding
            // a variable, is returned as it is.
            float degrees;
            if (trig && float.TryParse(outS, out degrees) && degrees > 10)
            {
                outS = Convert.ToString(degrees * Math.PI / 180);
            }
            return outS;
        }

        /// <summary>
        /// Returns whether a equation's value is between a minimum and a maximum.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public bool isBetween(double min, double max)
        {
            // Calls the three-argument form with inclusive true, so the ends count as inside.
            return isBetween(min, max, true);
        }

        /// <summary>
        /// Returns whether a equation's value is between a minimum and a maximum.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="inclusive"></param>
        /// <returns></returns>
        public bool isBetween(double min, double max, bool inclusive)
        {
            // toDecimal throws FormatException when toDecimalStr returns text that is not a
            // number, such as an expression with a variable, so this applies to numeric text only.
            double _value = toDecimal();
            bool _isBetween = false;
            if (inclusive)
            {
                // For a value of 5, isBetween(0, 5) is true when inclusive and false when not.
                if (_value >= min && _value <= max)
                {
                    _isBetween = true;
                }
            }
            else
            {
                if (_value > min && _value < max)
                {
                    _isBetween = true;
                }
            }


            return _isBetween;
        }

        /// <summary>
        /// Evaluates a variable that has no variable in it
        /// </summary>
        /// <returns></returns>
        public double toDecimal()
        {
            return Convert.ToDouble(toDecimalStr(false, 0));
        }

        /// <summary>
        /// Returns a string representation of the value from this expression.
        /// </summary>
        /// <returns></returns>
        public string toDecimalStr()
        {
            // The overloads chain toDecimalStr() to toDecimalStr(false) to toDecimalStr(false, 0):
            // no degree conversion, and the cap counter at 0.
            return toDecimalStr(false);
        }

        /// <summary>
        /// Returns a string representation of the value from this expression.
        /// </summary>
        /// <param name="trig"></param>
        /// <returns></returns>
        public string toDecimalStr(bool trig)
        {
            return toDecimalStr(trig, 0);
        }

        public bool hasVarInABS()
        {
            int _xabs = 0;
            // The flag flips at each |, and the first character isVariable accepts while it is set
            // gives true: "|x|+2" is true, "|3|+x" is false.
            bool isAbs = false;
            string _str = str;

            for (int i = 0; i < _str.Length; i++)
            {
                char _char = _str[i];
                if (_char == '(' || _char == '[')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == '|')
                {
                    if (isAbs)
                    {
                        isAbs = false;
                    }
                    else
                    {
                        isAbs = true;
                    }
                }

                if (isAbs && isVariable(_char))
                {
                    return true;
                }
            }
            return false;
        }
        public bool hasVarInABS(string var)
        {
            int _xabs = 0;
            bool isAbs = false;
            string _str = str;
            for (int i = 0; i < _str.Length; i++)
            {
                char _char = _str[i];
                if (_char == '(' || _char == '[')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == '|')
                {
                    if (isAbs)
                    {
                        isAbs = false;
                    }
                    else
                    {
                        isAbs = true;
                    }
                }

                // Char.Parse throws FormatException unless var is exactly one character, so a name
                // such as "x1" cannot be asked about.
                if (isAbs && _char == Char.Parse(var))
                {
                    return true;
                }
            }
            return false;
        }


        public int varInABSCount(string var)
        {
            int _xabs = 0;
            bool isAbs = false;
            // Counts absolute-value groups that hold var, at most once per group, because hasCount
            // is reset at every |. For "|x+x|+|x|" with "x" the answer is 2.
            int _count = 0;
            bool hasCount = false;
            string _str = str;
            for (int i = 0; i < _str.Length; i++)
            {
                char _char = _str[i];
                if (_char == '(' || _char == '[')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == '|')
                {
                    if (isAbs)
                    {
                        isAbs = false;
                    }
                    else
                    {
                        isAbs = true;
                    }
                    hasCount = false;
                }

                if (isAbs && _char == Char.Parse(var) && !hasCount)
                {
                    _count = _count + 1;
                    hasCount = true;
                }
            }
            return _count;
        }

        /// <summary>
        /// Same walk as hasVarInABS(string), with ~ as the toggle: "~;2;(x)~" with "x" is true.
        /// </summary>
        public bool hasVarInRadical(string var)
        {
            int _xabs = 0;
            bool isAbs = false;
            string _str = str;
            for (int i = 0; i < _str.Length; i++)
            {
                char _char = _str[i];
                if (_char == '(' || _char == '[')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == '~')
                {
                    if (isAbs)
                    {
                        isAbs = false;
                    }
                    else
                    {
                        isAbs = true;
                    }
                }

                if (isAbs && _char == Char.Parse(var))
                {
                    return true;
                }
            }
            return false;
        }

        public bool hasVarInSquareRoot()
        {
            bool _hasVarInSqrt = false;
            // The variable test and the search for the raw "~;2;(" opener each run over the whole
            // text; tagged text lacks that opener and gives false.
            if (hasVarInRadical() && str.Contains("~;2;("))
            {
                _hasVarInSqrt = true;
            }
            return _hasVarInSqrt;
        }
        public bool hasVarInRadicalNotSqrt()
        {
            bool _hasVarInSqrt = false;
            // True exactly when hasVarInRadical holds and hasVarInSquareRoot does not.
            if (hasVarInRadical() && !hasVarInSquareRoot())
            {
                _hasVarInSqrt = true;
            }
            return _hasVarInSqrt;
        }

        /// <summary>
        /// Determines if this equation has a variables inside of a radical.
        /// </summary>
        /// <returns></returns>
        public bool hasVarInRadical()
        {
            // Only raw ~ markers are seen; once changeToRootTag has replaced them with <R> and
            // <r>, this returns false.
            int _xabs = 0;
            bool isAbs = false;
            string _str = str;
            for (int i = 0; i < _str.Length; i++)
            {
                char _char = _str[i];
                if (_char == '(' || _char == '[')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    _xabs = _xabs + 1;
                }
                else if (_char == '~')
                {
                    if (isAbs)
                    {
                        isAbs = false;
                    }
                    else
                    {
                        isAbs = true;
                    }
                }

                if (isAbs && isVariable(_char))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if this AlgStr has a mixed number
        /// </summary>
        /// <returns></returns>
        public bool hasMixedNumber()
        {
            // hasMatrix accepts the raw word or the <M> tag from cleanIt, while hasMixedNumber and
            // hasLimit look only for the raw words, which cleanIt turns into <J> and <L> tags.
            return str.Contains("MIXED");
        }

        /// <summary>
        /// Determines if this AlgStr has a limit
        /// </summary>
        /// <returns></returns>
        public bool hasLimit()
        {
            return str.Contains("LIMIT");
        }

        /// <summary>
        /// Determines if this AlgStr has a matrix
        /// </summary>
        /// <returns></returns>
        public bool hasMatrix()
        {
            return str.Contains("MATRIX") || str.Contains("<M>");
        }

        /// <summary>
        /// Determines if this AlgStr has a variable in an exponent.
        /// </summary>
        /// <remarks>
        /// x+x^3 hasVarInExp("x") = False
        /// </remarks>
        /// <returns>True if it has a variable in an exponent, False if not.</returns>
        public bool hasVarInExp(string var)
        {
            int _xabs = 0;
            bool hasExp = false;
            // An empty var, or one missing from the text, gives false at once, and text without ^
            // is not scanned.
            if (var == "")
            {
                return false;
            }
            if (str.Contains(var))
            {
                // Only the first character of var is compared, so for "x1" any x inside an
                // exponent counts. "2^x^" with "x" is true, while "x+x^3^" is false because only
                // the 3 sits between the markers.
                char c = var[0];
                //1+3x*3x^x
                if (str.IndexOf('^') >= 0)
                {
                    string _str2 = str;
                    for (int i = 0; i < _str2.Length; i++)
                    {
                        char _char1 = _str2[i];
                        if (_char1 == '(' || _char1 == '[')
                        {
                            _xabs = _xabs + 1;
                        }
                        else if (_char1 == ')' || _char1 == ']')
                        {
                            _xabs = _xabs - 1;
                        }
                        else if (_char1 == '^')
                        {
                            if (hasExp)
                            {
                                hasExp = false;
                            }
                            else
                            {
                                hasExp = true;
                            }
                        }
                        if (hasExp && _char1 == c)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Detects if there is a log in the exponent.
        /// </summary>
        /// <returns></returns>
        public bool hasLogInExp()
        {
            // Collects every character from an opening ^ up to the closing one, the opening ^
            // included, then looks for log in what was collected: "2^log(x)^" is true and
            // "log(2^x^)" is false.
            int _xabs = 0;
            bool hasExp = false;
            string _str2 = "";
            // hasExponent also accepts an <E> tag, but the scan below flips only at ^, so
            // exponents written as tags are not collected.
            if (str.Contains("log") && hasExponent())
            {
                string _str = str;
                for (int i = 0; i < _str.Length; i++)
                {
                    char _char = _str[i];
                    if (_char == '(' || _char == '[')
                    {
                        _xabs = _xabs + 1;
                    }
                    else if (_char == ')' || _char == ']')
                    {
                        _xabs = _xabs + 1;
                    }
                    else if (_char == '^')
                    {
                        if (hasExp)
                        {
                            hasExp = false;
                        }
                        else
                        {
                            hasExp = true;
                        }
                    }
                    if (hasExp)
                    {
                        _str2 = _str2 + _char;
                    }
                }
                if (_str2.IndexOf("log") >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool hasVarInExp()
        {
            int _xabs = 0;
            bool hasExp = false;
            // True at the first character isVariable accepts between ^ markers: "2^n^" is true,
            // "2^3^" false. isVariable counts constants, so "2^e^" is true here and false in
            // HasVarInExpNoConstant.
            if (hasExponent())
            {
                string _str = str;
                for (int i = 0; i < _str.Length; i++)
                {
                    char _char = _str[i];
                    if (_char == '(' || _char == '[')
                    {
                        if (hasExp)
                        {
                            _xabs = _xabs + 1;
                        }
                    }
                    else if (_char == ')' || _char == ']')
                    {
                        if (hasExp)
                        {
                            _xabs = _xabs - 1;
                        }
                    }
                    else if (_char == '^')
                    {
                        _xabs = 0;
                        if (hasExp)
                        {
                            hasExp = false;
                        }
                        else
                        {
                            hasExp = true;
                        }
                    }
                    if (hasExp && isVariable(_char))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determins if this expression has any variables in the exponent after the expression.
        /// </summary>
        /// <returns></returns>
        public bool HasVarInExpNoConstant()
        {
            int _xabs = 0;
            bool hasExp = false;
            if (hasExponent())
            {
                string _str = str;
                for (int i = 0; i < _str.Length; i++)
                {
                    char _char = _str[i];
                    if (_char == '(' || _char == '[')
                    {
                        if (hasExp)
                        {
                            _xabs = _xabs + 1;
                        }
                    }
                    else if (_char == ')' || _char == ']')
                    {
                        if (hasExp)
                        {
                            _xabs = _xabs - 1;
                        }
                    }
                    else if (_char == '^')
                    {
                        _xabs = 0;
                        if (hasExp)
                        {
                            hasExp = false;
                        }
                        else
                        {
                            hasExp = true;
                        }
                    }
                    // isVariableNotConstant leaves out i, ` and e, so an exponent holding only
                    // constants gives false.
                    if (hasExp && isVariableNotConstant(_char))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsLinear
        {
            get
            {
                // The cheap text tests come first and && stops at the first failure, so
                // EquationStr is built only when all of them pass. Prefixing "y=" lets a bare
                // expression like "2x+3" be judged as "y=2x+3"; str itself may hold at most one =.
                return !hasLog && !hasTrig && !hasABS && !hasVarInRadical() && !hasImag() && !hasSpecial && charCount("=") < 2 && new EquationStr("y=" + str).IsLinear;
            }
        }

        public bool isRadical
        {
            get
            {
                // After one leading + or * is dropped, the text must start with ~ at index 0 or 1
                // and end with ~. "-~;2;(4)~" passes, with the minus in front of the radical.
                string _tStr = removeFrontPlusOrStar();
                if (_tStr.Length < 2)
                {
                    return false;
                }
                if (_tStr[0] == char.Parse("~") || _tStr[1] == char.Parse("~"))
                {
                    if (_tStr[_tStr.Length - 1] == char.Parse("~"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        public bool isRadicalOnly
        {
            get
            {
                if (str.Length < 2)
                {
                    return false;
                }
                // Reads str as it is and allows ~ in second place only after a +, so "-~;2;(4)~"
                // is false here though isRadical gives true.
                if (str[0] == char.Parse("~") || (str[0] == '+' && str[1] == char.Parse("~")))
                {
                    if (str[str.Length - 1] == char.Parse("~"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool hasVariableNoImag()
        {
            int i;
            char charStr;
            bool _hasVar = false;
            for (i = 0; i <= str.Length - 1; i++)
            {
                charStr = str[i];
                // Scans the raw text with isVariable, so letters of function names count as well;
                // only the lower-case i is left out.
                if (isVariable(charStr) && charStr != 'i')
                {
                    _hasVar = true;
                    break;
                }
            }
            return _hasVar;
        }

        /// <summary>
        /// determines if an equation has a equal sign, and also has a variable followed by an equals, for example x= or x + y =. 
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public bool hasVarEquals(string v)
        {
            // var must sit right before the =: "x=3" matches "x", "x =3" does not, and "ax=3" also
            // matches "x".
            return str.Contains(v + "=");
        }

        /// <summary>
        /// Determines if an equation has any variables, such as "x".
        /// </summary>
        /// <returns></returns>
        public bool hasVariable()
        {
            int i;
            bool _hasVar = false;
            // As in cleanVarList, function names are stripped only when the text holds @, and
            // ProbChr.VARIABLES decides which characters are letters.
            string _str = cleanVarList(str);
            for (i = 0; i <= _str.Length - 1; i++)
            {
                if (ProbChr.VARIABLES.Contains(_str[i]))
                {
                    _hasVar = true;
                    break;
                }
            }
            return _hasVar;
        }

        /// <summary>
        /// Returns a boolean depending on if it has a variable, or constant (such as 'e', 'i'), but not a subvariable such as 'ln(e)'.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasVariableNoConst
        {
            get
            {
                bool _hasVar = false;

                // The degree marker ^+o^ goes first so its o is not taken as a variable; a new
                // PolyStr over that text supplies the constant-free names, and the first letter of
                // each is tested again.
                foreach (string curVar in new PolyStr(str.Replace("^+o^","")).VarListNoConstantsA())
                {
                    char charStr = curVar[0];
                    if (isVariable(charStr) && !isConstant(charStr))
                    {
                        _hasVar = true;
                        break;
                    }
                }

                return _hasVar;
            }
        }

        /// <summary>
        /// Checks to see if it has a variable and that the variable is not inside an exponent
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public bool hasVarNotInExp(string var)
        {
            // Both must hold, so a variable that appears both inside and outside an exponent gives
            // false.
            return hasVariable(var) && !hasVarInExp(var);
        }

        public bool hasAnyVariable(Collection<string> vars)
        {
            // Stops at the first name found; an empty collection gives false.
            foreach (string curVar in vars)
            {
                if (hasVariable(curVar))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// determines if any variable is in the equation.
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool hasVariable(string var)
        {
            // Three tiers: null or empty gives false; an exact match in varList gives true, so
            // whole names like "x12" or "x[2]" are found; otherwise the raw text is searched after
            // function names, tags and keywords are removed.
            if (var == null | var == "")
            {
                return false;
            }

            //can't do this all the time! will give wrong values for things like x[3z]
            foreach (string curVar in varList())
            {
                if (var == curVar)
                {
                    return true;
                }
            }

            string _str = str;

            System.Text.RegularExpressions.Regex _regex;
            if (_str.Contains(var))
            {
                // This stripping works whether or not an @ is present, unlike cleanVarList, and
                // keeps every tag except <n>.
                _str = _str
                        .Replace("sin", "")
                        .Replace("cos", "")
                        .Replace("tan", "")
                        .Replace("sec", "")
                        .Replace("csc", "")
                        .Replace("cot", "")
                        .Replace("asi", "").Replace("aco", "").Replace("ata", "").Replace("act", "")
                        .Replace("ase", "").Replace("acs", "")
                        .Replace("arcsin", "").Replace("arccos", "").Replace("arctan", "")   //arc stuff
                        .Replace("arcsec", "").Replace("arccsc", "").Replace("arccot", "")
                        .Replace("<n>", "")
                        .Replace("log", "").Replace("MIXED", "").Replace("END", "")
                        .Replace("LIMIT", "").Replace("MATRIX", "");

                //a variable directly followed by a subscript is not counted
                _regex = new System.Text.RegularExpressions.Regex(var.Replace("+", "\\+") + "[\\[「]");
                // Only + in var is escaped before it becomes a pattern; for "x" the pattern is x
                // followed by [ or 「. One subscripted occurrence anywhere makes the answer false,
                // so "x[2]+x" gives false while "x+1" gives true.
                if (_str.Contains(var) && !_regex.IsMatch(_str))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Determines if an equation has an "i" var.
        /// </summary>
        /// <returns></returns>
        public bool hasImag()
        {
            // Goes through hasVariable, so an entry "i" in varList is enough.
            if (hasVariable("i"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if an equation has a plus/minus, or backslash (such as "3±2" or "3\2"). Used typically for quadratic formulas and distance
        /// </summary>
        /// <returns></returns>
        public bool hasPlusMinus()
        {
            // The backslash counts too; isOperator also treats it as an operator.
            if (str.Contains("±") || str.Contains("\\"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if an equation will cause an imaginary number, like sqrt(-1) or -1^[1/2]
        /// </summary>
        /// <returns></returns>
        public bool willProduceImaginary()
        {
            // Applies only when the whole text is a single radical: an even index with a numeric,
            // negative inside gives true. An odd index such as 3 gives false whatever is inside.
            if (isRadical)
            {
                RadicalExprStr _tStr = new RadicalExprStr(str);
                if (_tStr.index % 2 == 0 && _tStr.insideRadical().IsNumeric() && _tStr.insideRadical().isNegative)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// determines if an equation has e in it, such as "3e^4x".
        /// </summary>
        /// <returns></returns>
        public bool hasE()
        {
            if (hasVariable("e"))
            {
                return true;
            }
            return false;
        }

        public string getTempUnusedVar()
        {
            // Returns the first lower-case letter from a to z missing from the raw text, so "a+b"
            // gives "c". Letters inside function names or tags count as used, and the empty string
            // comes back when all 26 occur.
            for (int i = Convert.ToInt32(Convert.ToChar("a")); i <= Convert.ToInt32(Convert.ToChar("z")); i++)
            {
                if (str.IndexOf(Convert.ToChar(i)) == -1)
                {
                    return Convert.ToString(Convert.ToChar(i));
                }
            }
            return "";
        }

        /// <summary>
        /// Removes an operator from the front of an equation
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        /// <remarks>
        /// "*4x" returns 4x, "4x*4z" returns "4x*4z", and "(4x)*4z" returns "(4x)*4z"
        /// </remarks>
        public static string removeFrontPlusOrStarStatic(string str)
        {
            if (str == "")
            {
                return "";
            }
            // Removes one character only: "++x" gives "+x" and "-x" is unchanged.
            char _char = str[0];
            if (_char == '+' | _char == '*')
            {
                return str.Substring(1, str.Length - 1);
            }
            return str;
        }
        public string removeFrontPlusOrStar()
        {
            return removeFrontPlusOrStarStatic(str);
        }

        public static string removeFrontOperStatic(string str)
        {
            if (str == "")
            {
                return "";
            }
            char _char = str[0];
            // Unlike removeFrontPlusOrStar, this also drops a leading minus, so "-4x" becomes
            // "4x".
            switch (_char)
            {
                case '+':
                case '-':
                case '*':
                    return str.Substring(1, str.Length - 1);
            }
            return str;
        }
        public string removeFrontOper()
        {
            return removeFrontOperStatic(str);
        }

        /// <summary>
        /// Determines if we need parenthesis to replace the substituted variable. Is a check against FractionInSub
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool NeedParen(string prob, string value, string var)
        {
            PolyStr _pStr = new PolyStr(value);
            // Works only on its arguments; this instance's text plays no part. Value "3" for var
            // "x" in "x^2^" needs no parentheses, while value "y" in the same problem does, since
            // it holds a variable and the problem has an exponent and is more than the variable
            // alone. A negative, fractional or multi-term value always needs them.
            return value.StartsWith("-") || _pStr.hasFraction || _pStr.numberOfTerms != 1 || (_pStr.hasVariable() && prob != var && prob.Contains("^"));
        }

        /// <summary>
        /// Determines if we need parenthesis to replace the substituted variable. If checking for insides of radicals, use NeedParen
        /// </summary>
        /// <param name="part"></param>
        /// <param name="value"></param>
        /// <param name="position"></param>
        /// <param name="hasExpAfter"></param>
        /// <param name="afterVarStartsWithOpenVar"></param>
        /// <returns></returns>
        public bool NoNeedForParen(string part, string value, int position, bool hasExpAfter, bool afterVarStartsWithOpenVar)
        {
            PolyStr _pStr = new PolyStr(value);
            // From ReplaceVarWithValue, part is the text before an occurrence and position its
            // index. Part "2+" with value "3" gives true, so "2+3"; part "2*" at position 1 gives
            // false, so "2*(3)". At position 0 with an empty part the answer is false only for a
            // negative, fractional or variable value followed by an exponent: "-3" before ^2^
            // becomes "(-3)^2^", while "3" stays bare.
            if ((!(part.EndsWith("+") && !value.StartsWith("-")) && !part.EndsWith("(")) || ((value.StartsWith("-") || _pStr.hasFraction || _pStr.hasVariable()) && (hasExpAfter || afterVarStartsWithOpenVar)))
            {
                if (position == 0 && part == "")
                {
                    return !((value.StartsWith("-") || _pStr.hasFraction || _pStr.hasVariable()) && hasExpAfter);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces variables with a specific value. Does not use parenthesis on values that are just one number.
        /// </summary>
        /// <param name="prob"></param>
        /// <param name="var"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ReplaceVarWithValue(string prob, string var, string value)
        {
            // Every occurrence of var becomes ? and the text is split there, so each piece but the
            // last is followed by one occurrence; a ? already in prob also splits. For prob
            // "x^2^+3x", var "x" and value "-1" the pieces are "", "^2^+3" and "", and the result
            // is "(-1)^2^+3(-1)".
            string[] _tStr = prob.Replace(var, "?").Split('?');
            string _vStr = "";
            for (int i = 0; i < _tStr.Length; i++)
            {
                bool hasExpAfter = false;
                bool afterVarStartsWithOpenVar = false;
                // The flags look at the piece after this occurrence: a following exponent or
                // opening parenthesis can force parentheses.
                if (i + 1 < _tStr.Length)
                {
                    if (_tStr[i + 1].StartsWith("^"))
                    {
                        hasExpAfter = true;
                    }
                    else if (_tStr[i + 1].StartsWith("("))
                    {
                        afterVarStartsWithOpenVar = true;
                    }
                }
                if (NoNeedForParen(_tStr[i], value, i, hasExpAfter, afterVarStartsWithOpenVar))
                {
                    _vStr += _tStr[i] + value;
                    // ++ is collapsed over the whole text built so far, so part "2+" with value
                    // "+3" gives "2+3".
                    _vStr = _vStr.Replace("++", "+");
                }
                else if (i != _tStr.Length - 1)
                {
                    _vStr += _tStr[i] + "(" + value + ")";
                }
                else
                {
                    // The last piece has no occurrence after it, so it is appended without the
                    // value.
                    _vStr += _tStr[i];
                }
            }

            return _vStr;
        }

        /// <summary>
        /// Substitutes a var with a specified value (can supply ""), while color marking it.
        /// </summary>
        /// <param name="var"></param>
        /// <param name="value"></param>
        /// <param name="colorMark"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string Substitute(string var, string value, bool colorMark = false)
        {
            string _retVal = "";
            string _tempStr = "";
            Hashtable _sinHT = new Hashtable();
            // Each function name present is swapped for a capital letter before substituting, so
            // replacing a var such as n cannot touch the n of sin. _sinHole starts one below A and
            // the loop raises it before each test, so the first letter tried is A, and letters
            // hasVariable finds in the text are skipped.
            int _sinHole = Convert.ToInt32(Convert.ToChar("A")) - 1;
            _tempStr = str;
            string[] _tFunctions = { "sin", "cos", "tan", "cot", "csc", "sec", "log" };
            foreach (string _tFunction in _tFunctions)
            {
                if (this.str.Contains(_tFunction))
                {
                    //KnownBugs what if there are more than 52 trig functions? (impossible) 20 At the most in this case.
                    do
                    {
                        _sinHole = _sinHole + 1;
                    } while (hasVariable(Convert.ToString(Convert.ToChar(_sinHole))));
                    // Every occurrence of that name takes the same letter, and the table remembers
                    // the pair for the way back.
                    _tempStr = _tempStr.Replace(_tFunction, Convert.ToString(Convert.ToChar(_sinHole)));
                    _sinHT.Add(Convert.ToString(Convert.ToChar(_sinHole)), _tFunction);
                }
            }

            if (var != "")
            {
                // The value goes in parentheses; an empty value leaves "()" wherever var stood.
                _tempStr = _tempStr.Replace(var, '('+value+')');
            }

            char _lastChar = ' ';
            for (int i = 0; i <= _tempStr.Length - 1; i++)
            {
                char _curChar = _tempStr[i];
                // After a closing ) or ] a * goes in before any letter: "xsin(y)" with x as 3
                // becomes "(3)A(y)", then "(3)*A(y)", and after restoring "(3)*sin(y)". The
                // placeholder letters pass isVariable, which is why they get the * too.
                if ((_lastChar == ')' || _lastChar == ']') && isVariable(_curChar))
                {
                    _retVal += "*";
                }

                _retVal += _curChar;

                _lastChar = _curChar;
            }
            foreach (string curKey in _sinHT.Keys)
            {
                // Every placeholder letter in the result is turned back into its function name.
                _retVal = _retVal.Replace(curKey, Convert.ToString(_sinHT[curKey]));
            }
            return _retVal;

        }

        public AlgStr()
        {
            // Public, but the class is abstract, so only subclasses reach it; str is already empty
            // from its initializer.
            str = "";
        }

        /// <summary>
        /// determines if the equation has a decimal
        /// </summary>
        /// <returns></returns>
        public bool hasDecimal()
        {
            // Any dot counts, whether or not it sits in a number.
            if (str.IndexOf(".") >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// determines if the symbol "/" is in the equation.
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool hasFraction
        {
            get
            {
                // Tests only /; ÷ is checked by hasDivision, while getNumerator and getDenominator
                // split at either.
                return str.Contains("/");
            }
        }

        /// <summary>
        /// Replaces a positive sign in the front of a problem, if it exists.
        /// </summary>
        /// <returns></returns>
        public string replaceFrontPlus()
        {
            string _tempStr = null;
            if (str.StartsWith("+"))
            {
                // TrimStart removes every leading +, so "++x" gives "x", unlike
                // removeFrontPlusOrStar, which removes one.
                _tempStr = str.TrimStart("+".ToCharArray());
            }
            else
            {
                _tempStr = str;
            }
            return _tempStr;
        }


        public string cleanForCustomTopics()
        {
            string _tempStr = this.str;
            if (_tempStr.StartsWith("+"))
            {
                _tempStr = _tempStr.TrimStart("+".ToCharArray());
            }
            // For "+x=+3,(+2)" the result is "x=3,(2)": the leading + goes, then the + after =,
            // then the one after (.
            _tempStr = _tempStr.Replace("=+", "=").Replace("(+", "(").Replace(",+", ",");
            return _tempStr;
        }

        /// <summary>
        /// Replaces the "/1" part of equation if it appers at the end (like "x/1", "x/1=2")
        /// </summary>
        /// <returns></returns>
        public string doReplaceDivOne()
        {
            string _tempStr = null;
            // Only the first matching case applies: "x/1" gives "x", and "/1=2" gives "=2", since
            // the Substring keeps everything from index 2.
            if (str.EndsWith("/1"))
            {
                _tempStr = str.Substring(0, str.Length - 2);
            }
            else if (str.StartsWith("/1="))
            {
                _tempStr = str.Substring(2, str.Length - 2);
            }
            else
            {
                _tempStr = str;
            }
            return _tempStr;
        }

        /// <summary>
        /// Gets the numerator of the expression
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public string getNumerator
        {
            get
            {
                // Cached result; text with neither / nor ÷ is its own numerator.
                if (_num != "")
                {
                    return _num;
                }
                if (str.IndexOf("/") < 0 && str.IndexOf("÷") < 0)
                {
                    _num = str;
                    return str;
                }

                int _xabs = 0;
                string _sStr = "";
                bool openDim = false;
                bool hasAbs = false;
                bool hasRadical = false;
                bool isExp = false;

                if (str != "")
                {
                    // Copies characters until the first / or ÷ that sits outside exponents,
                    // parentheses, brackets, ~ and | pairs and base brackets. "1/2/3+4/5" gives
                    // "1", "(1/2)/3" gives "(1/2)", and "2^1/2^/3" gives "2^1/2^".
                    for (int i = 0; i <= str.Length - 1; i++)
                    {
                        char _char = str[i];
                        string _charStr = _char.ToString();
                        //need to find if we're in an exponent. If so, / symbols don't count
                        if (_char == '^')
                        {
                            // ^ is tested before the slash, so a slash inside an exponent falls
                            // through to the final else and is copied.
                            isExp = !isExp;
                            _sStr += _char.ToString();
                        }
                        else if ((_char == '/' || _char == '÷') && !isExp)
                        {
                            //1/2/3+4/5
                            if (_xabs == 0 & !hasRadical & !hasAbs & !openDim)
                            {
                                break;
                            }
                            _sStr += _char.ToString();
                        }
                        else if (_charStr == ProbChr.OPENBASE)
                        {
                            openDim = true;
                            _sStr += _charStr;
                        }
                        else if (_charStr == ProbChr.CLOSEBASE)
                        {
                            openDim = false;
                            _sStr += _charStr;
                        }
                        else if (_char == '~')
                        {
                            hasRadical = !hasRadical;
                            _sStr += _charStr;
                        }
                        else if (_char == '|')
                        {
                            hasAbs = !hasAbs;
                            _sStr += _charStr;
                        }
                        else if (_char == '(' || _char == '[')
                        {
                            _xabs = _xabs + 1;
                            _sStr += _charStr;
                        }
                        else if (_char == ')' || _char == ']')
                        {
                            _xabs = _xabs - 1;
                            _sStr += _charStr;
                        }
                        else
                        {
                            _sStr = _sStr + _charStr;
                        }
                    }
                }
                _num = _sStr;
                return _num;
            }
        }

        /// <summary>
        /// Gets the denominator of the expression
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public string getDenominator
        {
            get
            {
                // A cached value is returned, and so is the empty _den when the text has no / or
                // ÷.
                if (_den != "" || (str.IndexOf("/") < 0 && str.IndexOf("÷") < 0))
                {
                    return _den;
                }

                int _xabs = 0;
                bool hasChar = false;
                bool hasAbs = false;
                bool hasRadical = false;
                bool isExp = false;

                // Everything after the first top-level slash is collected, later slashes included:
                // "1/2/3+4/5" gives "2/3+4/5" and "(1/2)/3" gives "3". hasChar is cleared only at
                // that first slash, which keeps the slash itself out.
                int fractionCount = 0;
                bool openDim = false;

                if (str != null)
                {
                    string _str = str;
                    for (int i = 0; i < _str.Length; i++)
                    {
                        char _char = _str[i];
                        hasChar = true;
                        string _charStr = _char.ToString();
                        //need to find if we're in an exponent. If so, / symbols don't count
                        if (_char == '^')
                        {
                            isExp = !isExp;
                        }
                        else if (_char == '/' || _char == '÷')
                        {
                            if (!isExp && _xabs == 0 && !hasRadical && !hasAbs && !openDim)
                            {
                                fractionCount = fractionCount + 1;
                                if (fractionCount == 1)
                                {
                                    hasChar = false;
                                }
                            }
                        }

                        // Depth and marker flags are updated after the slash test, in a separate
                        // chain, so the character that changes them is judged by the old state.
                        if (_char == '(' || _char == '[')
                        {
                            _xabs = _xabs + 1;
                        }
                        else if (_char == ')' || _char == ']')
                        {
                            _xabs = _xabs - 1;
                        }
                        else if (_charStr == ProbChr.OPENBASE)
                        {
                            openDim = true;
                        }
                        else if (_charStr == ProbChr.CLOSEBASE)
                        {
                            openDim = false;
                        }
                        else if (_char == '|')
                        {
                            hasAbs = !hasAbs;
                        }
                        else if (_char == '~')
                        {
                            hasRadical = !hasRadical;
                        }

                        if ((fractionCount >= 1) & hasChar)
                        {
                            _den = _den + _charStr;
                        }
                    }
                    // <F> and <f> tags are stripped from the collected text before it is cached.
                    _den = _den.Replace("<F>", "").Replace("<f>", "");
                }
                else
                {
                    _den = "";
                }

                return _den;
            }
        }
        /// <summary>
        /// Returns true if it has an "equals" sign in a string, like &lt;,=,&gt;
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool hasEqual
        {
            get
            {
                // Any = counts, so "<=" and ">=" count too.
                if (str.IndexOf("=") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasInequality
        {
            get
            {
                // Any < or > counts, including those of tags such as <E>, so tagged text counts
                // here.
                if (str.Contains(">") || str.Contains("<"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool hasExponent()
        {
            if (str.IndexOf("^") >= 0 | str.IndexOf("<E>") >= 0)
            {
                return true;
            }
            return false;
        }

        public bool hasDivision()
        {
            if (str.IndexOf("÷") >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the O,N,F,C, tags from the problem
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ReplaceTags(string strIn)
        {
            string _retVal = strIn.Replace("<O>", "").Replace("<o>", "").Replace("<N>", "").Replace("<n>", "").Replace(ProbChr.OPENBASE, "").Replace(ProbChr.CLOSEBASE, "");
            _retVal = _retVal.Replace("<C>", "").Replace("<c>", "").Replace("<F>", "").Replace("<f>", "");
            return _retVal;
        }

        /// <summary>
        /// returns true if the equation is an equation, so has an = sign, only one = sign, and no inequalities
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public bool isEquation
        {
            get
            {
                // ReplaceTags strips only the O, N, C and F tags and the base brackets before <
                // and > are looked for, so other tags still supply them. The split count less one
                // is the number of = signs: "x=2" is true, while "x=y=2" and "x<=2" are false.
                if (str.Contains("=") && !ReplaceTags(str).Contains(">") && !ReplaceTags(str).Contains("<") && (str.Split(Convert.ToChar("=")).Count() - 1) == 1)
                {
                    return true;
                }
                return false;
            }
        }

        public bool isPiecewise
        {
            get
            {
                // Needs an = plus both the <W> and <w> tags.
                if (str.Contains("=") && str.Contains("<W>") && str.Contains("<w>"))
                {
                    return true;
                }
                return false;
            }
        }

        public bool isFunction()
        {
            // The <O> tag or any one of the Variables patterns qualifies, but an = must also be
            // present.
            if ((str.Contains("<O>") || Variables.FunctionDeclaration.IsMatch(str) ||
                Variables.FunctionDeclaration2.IsMatch(str) || Variables.FunctionEvaluate.IsMatch(str) ||
                Variables.FunctionEvaluate2.IsMatch(str) || Variables.FunctionStart.IsMatch(str)) &&
                hasEqual)
            {
                return true;
            }
            return false;
        }

        public bool isFunctionStart()
        {
            // Unlike isFunction, no = is needed.
            if (str.Contains("f(x)") || Variables.FofXFunction.IsMatch(str) || str.Contains("<O>"))
            {
                return true;
            }
            return false;
        }

        public bool hasAnyEqual()
        {
            // Tags supply < and > too, so any tagged text gives true.
            if (str.Contains("=") || str.Contains(">") || str.Contains("<"))
            {
                return true;
            }
            return false;
        }

        public string subString(int i, int length)
        {
            string _tempStr = null;
            // Returns the empty string when i >= Length - length: for "abcd", subString(0, 3)
            // gives "abc" and subString(1, 3) gives "".
            if (i >= str.Length - length)
            {
                _tempStr = "";
            }
            else
            {
                _tempStr = str.Substring(i, length);
            }
            return _tempStr;
        }

        public void addOneToOper()
        {
            // A bare sign becomes a signed unit coefficient: "+" or "" gives "+1" and "-" gives
            // "-1". This writes str directly, so the caches are not cleared.
            if (str == '+'.ToString() | str == "")
            {
                str = "+1";
            }

            if (str == '-'.ToString())
            {
                str = "-1";
            }
        }

        public bool isExponent
        {
            get
            {
                // Only the raw ^ or the opening tag <E> counts; the closing <e> does not.
                if (str == '^'.ToString() | str == "<E>")
                {
                    return true;
                }
                return false;
            }
        }

        public bool isEqual()
        {
            // Whole-text comparison against one relation symbol; "=<" is not among them.
            if (str == '<'.ToString() | str == '>'.ToString() | str == '='.ToString() | str == "<=" | str == ">=")
            {
                return true;
            }
            return false;
        }

        public bool ispm()
        {
            bool _isParenModifier = false;
            if (str == '+'.ToString() | str == '-'.ToString())
            {
                _isParenModifier = true;
            }
            else
            {
                _isParenModifier = false;
            }
            return _isParenModifier;
        }
        public bool IsNumeric()
        {
            if (str == null)
            {
                // A null str is replaced with the empty string as a side effect, so later calls on
                // this instance see "".
                str = "";
            }
            if (str.Length > 0)
            {
                double _d = 0;
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US", true);
                // NumberStyles.Any under en-US accepts forms such as "1,000", "(5)", "$3" and
                // "1E5"; ` is replaced by the text of Math.PI first, so a lone ` is numeric.
                return double.TryParse(str.Replace("`", Convert.ToString(Math.PI)), System.Globalization.NumberStyles.Any, ci.NumberFormat, out _d);
            }
            return false;
        }

        public bool isOpenSpecial()
        {
            if (str == '@'.ToString())
            {
                return true;
            }
            return false;
        }

        public bool isCloseSpecial()
        {
            if (str == '&'.ToString())
            {
                return true;
            }
            return false;
        }

        public bool isOperator()
        {
            // Looks at the first character only; empty text makes the index throw
            // IndexOutOfRangeException.
            return isOperator(str[0]);
        }

        public static bool isOperator(char c)
        {
            bool retValue = false;
            switch (c)
            {
                case '+':
                case '-':
                case '*':
                // The backslash counts as an operator here; / and ÷ do not.
                case '\\':
                    retValue = true;
                    break;
                default:
                    retValue = false;
                    break;
            }
            return retValue;
        }

        public bool isScientific()
        {
            // "3E5" and "3*10^5^" qualify when hasVariable finds no variable.
            return (!hasVariable() && (str.Contains("E") || str.Contains("*10^")));
        }

        public bool hasScientific()
        {
            // Any capital E counts, whether in a number, in a word such as END, or in an <E> tag.
            if (str.Contains("E"))
            {
                return true;
            }
            return false;
        }

        public bool isDivision()
        {
            if (str == "÷")
            {
                return true;
            }
            return false;
        }

        public bool isImag()
        {
            if (str == "i")
            {
                return true;
            }
            return false;
        }

        public bool isPi()
        {
            if (str == "`")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the variable is a constant, such as "e" (basic constant), "i" (imaginary constant), "`" (pi)...eventually more
        /// </summary>
        /// <param name="charIn"></param>
        /// <returns></returns>
        public bool isConstant(char charIn)
        {
            // The same three characters mark constants for constantList and VarListNoConstantsA.
            if (charIn == 'i' || charIn == '`' || charIn == 'e')
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isVariable(char charIn)
        {
            bool retValue = false;
            // Capital E is rejected before anything else; elsewhere in this class a capital E is
            // read as scientific notation.
            if (charIn != 'E')
            {
                //is it a subvariable (ie parenthesis, brackets, space, tab, or linefeed)
                int ding = Convert.ToInt32(Convert.ToChar(charIn));

                // Accepted: codes 8 through 13, a to z, A to Z except E, the ` character, nine
                // listed letters, and ProbChr.QMARK.
                if (ding >= 8 & ding <= 13)
                {
                    retValue = true;
                }
                else if (ding >= Convert.ToInt32(Convert.ToChar("a")) && ding <= Convert.ToInt32(Convert.ToChar("z")))
                {
                    retValue = true;
                }
                else if (ding >= Convert.ToInt32(Convert.ToChar("A")) && ding <= Convert.ToInt32(Convert.ToChar("Z")))
                {
                    retValue = true;
                }
                else if (charIn == '`')
                {
                    retValue = true;
                }
                else if (charIn == 'θ' || charIn == 'α' || charIn == 'ß' || charIn == 'Γ' || charIn == 'δ' || charIn == 'ε' || charIn == 'μ' || charIn == 'τ' || charIn == 'σ')
                {
                    retValue = true;
                }
                else if (charIn.ToString() == ProbChr.QMARK)
                {
                    retValue = true;
                }
            }
            return retValue;
        }

        public bool isVariableNotConstant(char c)
        {
            // & evaluates both sides; the result is isVariable less i, ` and e.
            if (isVariable(c) & !isConstant(c))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isAbs()
        {
            if (str == "|")
            {
                return true;
            }
            return false;
        }

        public bool isOpenParen()
        {
            if (str == '('.ToString() || str == '['.ToString())
            {
                return true;
            }
            return false;
        }

        public bool isCloseParen()
        {
            // A closing curly brace counts here too.
            if (str == ')'.ToString() || str == '}'.ToString() || str == ']'.ToString())
            {
                return true;
            }
            return false;
        }

        public string addplus()
        {
            return addplus(str);
        }

        public static string addplus(string str)
        {
            // "3x" gives "+3x"; text starting with +, - or * is unchanged, and "" stays "".
            if (str == "")
            {
                return "";
            }
            char _char = str[0];
            if (_char != '+' & _char != '-' & _char != '*')
            {
                return '+' + str;
            }
            return str;
        }

        /// <summary>
        /// Obtain a count for how many times this character appears in the AlgStr.
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int charCount(string ch)
        {
            int _counter = 0;
            // For a single character each match counts. For a longer needle matches may overlap,
            // so "aa" in "aaa" counts 2, and that branch runs only when str is longer than ch.
            if (ch.Length == 1)
            {
                if (str != "")
                {
                    string _str = str;
                    for (int i = 0; i < _str.Length; i++)
                    {
                        if (Convert.ToString(_str[i]) == ch)
                        {
                            _counter++;
                        }
                    }
                }
            }
            else if (str != "" & str.Length > ch.Length)
            {
                for (int i = 0; i <= str.Length - 1; i++)
                {
                    if (i + ch.Length <= str.Length && str.Substring(i, ch.Length) == ch)
                    {
                        _counter = _counter + 1;
                    }
                }
            }
            return _counter;
        }

        /// <summary>
        /// Changes each exponent symbol in the mathema pad to an <E> or <e> tag.
        /// </summary>
        /// <param name="inStr"></param>
        static string changeToExpTag(string inStr)
        {
            string _str = "";
            // Keeps one flag per paren depth from 0 to 10, flipped at each ^ at that depth; an
            // opening ^ becomes <E> and a closing one <e>. "2^(x^2^)^" becomes
            // "2<E>(x<E>2<e>)<e>". Nesting past 10, or a ) before any (, puts the index outside
            // the 11 slots and throws IndexOutOfRangeException.
            bool[] isExp = new bool[10 + 1];
            //stop tracking at 10 deep

            int xCount = 0;
            string _str2 = inStr;
            for (int i = 0; i < _str2.Length; i++)
            {
                char _char = _str2[i];
                if (_char == '^')
                {
                    if (isExp[xCount])
                    {
                        isExp[xCount] = false;
                    }
                    else
                    {
                        isExp[xCount] = true;
                    }
                }
                else if (_char == '(' || _char == '[')
                {
                    xCount = xCount + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    xCount = xCount - 1;
                }
                if (_char == '^')
                {
                    if (isExp[xCount])
                    {
                        _str = _str + "<E>";
                    }
                    else
                    {
                        _str = _str + "<e>";
                    }
                }
                else
                {
                    _str = _str + Convert.ToString(_char);
                }
            }
            return _str;
        }

        /// <summary>
        /// Changes every "sqrt" symbol (~) to an <R> or <r> symbol
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        static string changeToRootTag(string inStr)
        {
            string _str = "";
            // The same per-depth flipping turns an opening ~ into <R> and a closing one into <r>.
            bool[] isExp = new bool[10 + 1];
            //stop tracking at 10 deep
            int xCount = 0;
            bool[] slashCount = new bool[10 + 1];
            //stop tracking at 10 deep
            string _str2 = inStr;
            for (int i = 0; i < _str2.Length; i++)
            {
                char _char = _str2[i];
                if (_char == '~')
                {
                    if (isExp[xCount])
                    {
                        isExp[xCount] = false;
                    }
                    else
                    {
                        isExp[xCount] = true;
                    }
                }
                else if (_char == '(' || _char == '[')
                {
                    xCount = xCount + 1;
                }
                else if (_char == ')' || _char == ']')
                {
                    xCount = xCount - 1;
                }
                else if (_char != '/')
                {
                    slashCount[xCount] = true;
                }

                if (_char == '~')
                {
                    if (isExp[xCount])
                    {
                        _str = _str + "<R>";
                    }
                    else
                    {
                        _str = _str + "<r>";
                    }
                }
                else if (_char == ';')
                {
                    // A ; right after a tag becomes <I> and any other ; becomes <i>, so "~;2;(x)~"
                    // becomes "<R><I>2<i>(x)<r>".
                    if (_str.Substring(_str.Length - 1, 1) == ">")
                    {
                        _str = _str + "<I>";
                    }
                    else
                    {
                        _str = _str + "<i>";
                    }
                }
                else
                {
                    _str = _str + Convert.ToString(_char);
                }
            }
            return _str;
        }

        /// <summary>
        /// Cleans the input (uses internal fTags)
        /// </summary>
        /// <param name="ins"></param>
        /// <returns></returns>
        public static string cleanInput(string ins)
        {
            // Calls the two-argument form with fTags on, so text with a / also goes through
            // InsertFTags2.
            return cleanInput(ins, true);
        }

        /// <summary>
        /// Determines if we're going to even use fTags in the input or not (other refactors do the same thing)
        /// </summary>
        /// <param name="ins"></param>
        /// <param name="useFTags"></param>
        /// <returns></returns>
        public static string cleanInput(string ins, bool useFTags)
        {
            string outS = ins;
            if (outS != "")
            {
                // An exponent of exactly 1 is dropped: "x^1^" becomes "x".
                outS = outS.Replace("^1^", "");
                // The scan below runs only when a + is present and also drops "+1" and "(+1)"
                // exponents: "x^+1^+2" becomes "x+2". A last exponent with no closing ^ is put
                // back after a single ^.
                if (outS.IndexOf('+') >= 0)
                {
                    string _str = "";
                    string _str2 = "";
                    bool isExp = false;
                    string _outS = outS;
                    for (int i = 0; i < _outS.Length; i++)
                    {
                        char _char = _outS[i];
                        if (_char == '^')
                        {
                            if (isExp)
                            {
                                isExp = false;
                                if (!(_str2 == "(+1)" || _str2 == "+1" || _str2 == "1"))
                                {
                                    _str = _str + '^' + _str2 + '^';
                                }
                                _str2 = "";
                            }
                            else
                            {
                                isExp = true;
                            }
                        }
                        else if (isExp)
                        {
                            _str2 = _str2 + Convert.ToString(_char);
                        }
                        else
                        {
                            _str = _str + Convert.ToString(_char);
                        }
                    }
                    if (_str2 != "")
                    {
                        outS = _str + '^' + _str2;
                    }
                    else
                    {
                        outS = _str;
                    }
                    // A + right after (, * or = is then removed.
                    outS = outS.Replace("(+", "(");
                    outS = outS.Replace("*+", "*");
                    outS = outS.Replace("=+", "=");
                }
                if (outS.Contains("<"))
                {
                    // A + after <c> or <x> is doubled so that the >+ replacement two lines down
                    // turns it back into a single +: "<c>+" becomes "<c>++" and then "<c>+". After
                    // any other tag the + is removed.
                    outS = outS.Replace("<c>+", "<c>++");
                    outS = outS.Replace("<x>+", "<x>++");
                    outS = outS.Replace(">+", ">");
                    outS = outS.Replace("<+", "<");
                    outS = outS.Replace("<N>+", "<N>");
                }

                outS = outS.Replace("#+", "#");
                outS = outS.Replace("$+", "$");
                outS = outS.Replace("\\+", "\\");

                if (outS.Contains("^"))
                {
                    outS = changeToExpTag(outS);
                }
                if (outS.Contains("~"))
                {
                    outS = changeToRootTag(outS);
                }
                // A + right after an opening exponent tag is dropped: "2<E>+3<e>" becomes
                // "2<E>3<e>".
                outS = outS.Replace("<E>+", "<E>");

                if (outS.Contains("/") & useFTags)
                {
                    outS = Variables.GFprintForSolver.InsertFTags2(outS);
                }
                outS = outS.Replace(",+", ",");
                //takes care of strange case where there is an imag as a subvariable
                outS = outS.Replace("<I>2<i>", "");
            }
            return outS;
        }


        public static string addInSubscript(string ins)
        {
            if (ins.IndexOf("log") >= 0)
            {
                // Digits, dots or e right after @log are wrapped in 「」 before the (: "@log2(x)"
                // becomes "@log「2」(x)". An empty base and a base of 10 lose their brackets, so
                // "@log10(x)" becomes "@log(x)".
                return System.Text.RegularExpressions.Regex.Replace(ins, "@log([e0-9.]*)\\(", "@log「$1」(").Replace("「」", "").Replace("「10」", "");
            }
            return ins;
        }
        /// <summary>
        /// Remove the "+" sign (positive) symbol if there are any inside of an absolute value symbol.
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        static string removeABSPlus(string inStr)
        {
            string _str = inStr;
            if (inStr.Contains("|"))
            {
                _str = "";
                bool[] isExp = new bool[10 + 1];
                //stop tracking at 10 deep
                int xCount = 0;
                // realStr holds the previous character; a + right after an opening | is skipped,
                // so "|+x|" becomes "|x|", while a + after a closing | stays and "|x|+2" is
                // unchanged.
                char realStr = ' ';
                string _str2 = inStr;
                for (int i = 0; i < _str2.Length; i++)
                {
                    char _char = _str2[i];
                    if (_char == '|')
                    {
                        if (!isExp[xCount])
                        {
                            isExp[xCount] = true;
                        }
                        else
                        {
                            isExp[xCount] = false;
                        }
                    }
                    else if (_char == '(' && _char == '[')
                    {
                        xCount = xCount + 1;
                    }
                    else if (_char == ')' && _char == ']')
                    {
                        xCount = xCount - 1;
                    }
                    if (realStr == '|' && isExp[xCount])
                    {
                        if (_char != '+')
                        {
                            _str = _str + Convert.ToString(_char);
                        }
                    }
                    else
                    {
                        _str = _str + Convert.ToString(_char);
                    }
                    realStr = _char;
                }
            }
            return _str;
        }

        /// <summary>
        /// Cleans the AlgStr for use with MathTools
        /// </summary>
        /// <param name="ins"></param>
        /// <param name="dontFormat"></param>
        /// <param name="isProof"></param>
        /// <returns></returns>
        public static string cleanIt(string ins, bool dontFormat = false, bool isProof = false)
        {
            string inStr = ins;
            // Null or empty input becomes "" and passes through every later step unchanged.
            if (string.IsNullOrEmpty(ins))
            {
                inStr = "";
            }

            // The added + lets the "+APPROX" replacement near the end take the + and the word into
            // one tag.
            inStr = inStr.Replace("APPROX", "+APPROX");
            bool option = false;
            // In proof mode the @ markers become a congruence tag before the general @ removal
            // below, and option also turns off some + stripping and adds removeSegment at the end.
            if (inStr.IndexOf("PROOF") >= 0 | isProof)
            {
                inStr = inStr.Replace("@", "<Z>CONGRUENT<z>");
                option = true;
            }
            // With dontFormat only the APPROX and PROOF steps and the final showOne replace apply.
            if (inStr != "" & !dontFormat)
            {
                inStr = addInSubscript(inStr);
                // Saved as PLUS so the + stripping below cannot remove it; PLUS becomes + again
                // later.
                inStr = inStr.Replace("<a>+", "<a>PLUS");
                inStr = inStr.Replace("PLUSCPLUSC", "PLUSC");

                if (inStr.IndexOf("@a") >= 0)
                {
                    // Must run before the @ removal a few lines down, which would otherwise leave
                    // the abbreviations without their prefix.
                    inStr = inStr.Replace("@asi", "@arcsin");
                    inStr = inStr.Replace("@aco", "@arccos");
                    inStr = inStr.Replace("@ata", "@arctan");
                    inStr = inStr.Replace("@act", "@arccot");
                    inStr = inStr.Replace("@ase", "@arcsec");
                    inStr = inStr.Replace("@acs", "@arccsc");
                }
                inStr = inStr.Replace("**", "*");
                inStr = inStr.Replace("(*", "(");
                inStr = inStr.Replace("@", "");
                inStr = inStr.Replace("&", "");
                // ENDCOLOR goes first; otherwise the COLOR replace would turn it into END<C>.
                inStr = inStr.Replace("ENDCOLOR", "<c>");
                inStr = inStr.Replace("COLOR", "<C>");
                inStr = inStr.Replace("DONTTOUCH", "");

                string _str = "";
                string _str2 = "";
                bool isExp = false;
                string _inStr = inStr;
                // Same exponent-of-one removal as in cleanInput, run here whether or not a + is
                // present.
                for (int i = 0; i < _inStr.Length; i++)
                {
                    char _char = _inStr[i];
                    if (_char == '^')
                    {
                        if (isExp)
                        {
                            isExp = false;
                            if (!(_str2 == "(+1)" || _str2 == "+1" || _str2 == "1"))
                            {
                                _str = _str + '^' + _str2 + '^';
                            }
                            _str2 = "";
                        }
                        else
                        {
                            isExp = true;
                        }
                    }
                    else if (isExp)
                    {
                        _str2 = _str2 + Convert.ToString(_char);
                    }
                    else
                    {
                        _str = _str + Convert.ToString(_char);
                    }
                }

                if (!string.IsNullOrEmpty(_str2))
                {
                    inStr = _str + '^' + _str2;
                }
                else
                {
                    inStr = _str;
                }
                // A lone + exponent is saved as PLUS so the + stripping below leaves it; after
                // tagging it reads "<E>+<e>".
                inStr = inStr.Replace("^+^", "^PLUS^");
                inStr = inStr.Replace("(+", "(");
                inStr = inStr.Replace("*+", "*");
                inStr = inStr.Replace("**", "*");
                inStr = inStr.Replace("=+", "=");
                // Doubled for the same reason as in cleanInput, and undone by the >+ step when
                // that step runs.
                inStr = inStr.Replace("<c>+", "<c>++");
                inStr = inStr.Replace("<x>+", "<x>++");
                // Subscript brackets with a + beside them are parked as SAVESUB words so those +
                // signs survive the stripping; the forms with + go first, or the plain bracket
                // replaces would split them. They are restored after the PLUS step.
                inStr = inStr.Replace("「+", "SAVESUBOPEN1");
                inStr = inStr.Replace("+「", "SAVESUBOPEN2");
                inStr = inStr.Replace("」+", "SAVESUBCLOSE1");
                inStr = inStr.Replace("+」", "SAVESUBCLOSE2");
                inStr = inStr.Replace("「", "SAVESUBOPEN3");
                inStr = inStr.Replace("」", "SAVESUBCLOSE3");
                if (!inStr.Contains("<E>") && !option)
                {
                    //x >+2 unaffected, but >+2 changed to >2. added 6-13-08, to stop some problems
                    inStr = inStr.Replace(">+", ">");
                    inStr = inStr.Replace("<+", "<");
                }
                inStr = inStr.Replace("[+", "[");
                if (!option)
                {
                    // In proof mode a + after a space stays.
                    inStr = inStr.Replace(" +", " ");
                }
                inStr = inStr.Replace(":+", ":");
                inStr = inStr.Replace("#+", "#");
                inStr = inStr.Replace("#*", "#");
                inStr = inStr.Replace("<N>+", "<N>");
                inStr = inStr.Replace("$+", "$");
                inStr = inStr.Replace("\\+", "\\");
                if (inStr.IndexOf("MATRIX") >= 0)
                {
                    // ENDMATRIX must go before MATRIX; the same order holds for LIMIT and MIXED
                    // below.
                    inStr = inStr.Replace("ENDMATRIX", "<m>");
                    inStr = inStr.Replace("MATRIX+", "MATRIX");
                    inStr = inStr.Replace("MATRIX", "<M>");
                }
                inStr = inStr.Replace("ENDLIMIT", "<l>");
                inStr = inStr.Replace("LIMIT", "<L>");
                if (inStr.IndexOf("^") >= 0 || inStr.IndexOf("<E>") >= 0)
                {
                    // changeToExpTag converts only ^, so <E> tags already present stay as they
                    // are.
                    inStr = changeToExpTag(inStr);
                }

                //Stop trying to change roots over to tags for proofs...it's handled in the solve anyway.
                if (!isProof)
                {
                    if (inStr.IndexOf("<Y>") < 0)
                    {
                        if (inStr.IndexOf("~") >= 0)
                        {
                            inStr = changeToRootTag(inStr);
                        }
                    }
                }
                else
                {
                    if (inStr.IndexOf("~") >= 0)
                    {
                        inStr = changeToRootTag(inStr);
                    }
                }

                if (inStr.IndexOf("E") > 0)
                {
                    inStr = addScientificTag(inStr);
                }
                inStr = inStr.Replace(";<y>", "<y>");

                //I know I can't do this first, would have messed up
                //stuff before. It needs the 3.4E5x+5 (3.4E5x) to be 3.4<E>5x<e>+5(3.4<E>5x<e>)
                inStr = removeABSPlus(inStr);

                // Runs before PLUS becomes +, so a + saved as PLUS inside an exponent keeps its
                // sign.
                inStr = inStr.Replace("<E>+", "<E>");
                if (inStr.IndexOf("MIXED") >= 0)
                {
                    inStr = inStr.Replace("ENDMIXED", "<j>");
                    inStr = inStr.Replace("MIXED", "<J>");
                }

                inStr = inStr.Replace("PLUS", "+");

                if (inStr.IndexOf("SAVESUB") >= 0)
                {
                    inStr = inStr.Replace("SAVESUBOPEN1", "「+");
                    inStr = inStr.Replace("SAVESUBOPEN2", "+「");
                    inStr = inStr.Replace("SAVESUBCLOSE1", "」+");
                    inStr = inStr.Replace("SAVESUBCLOSE2", "+」");
                    inStr = inStr.Replace("SAVESUBOPEN3", "「");
                    inStr = inStr.Replace("SAVESUBCLOSE3", "」");
                }

                if (inStr.IndexOf("E") > 0)
                {
                    // Needs a decimal point and an explicit sign: "2.5E+3" becomes
                    // "2.5TIMES10<E>+3<e>", then "2.5TIMES10<E>3<e>", and TIMES becomes * at the
                    // end; "3E5" is left alone.
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("([0-9]+\\.[0-9]+)E([\\+\\-]+[0-9]+)");
                    inStr = r.Replace(inStr, "$1TIMES10<E>$2<e>");
                    inStr = inStr.Replace("<E>+", "<E>");
                }

                //Stop trying to change subscripts before making brackets for fractions into the ~ tags.
                if (!isProof)
                {
                    if (inStr.IndexOf('/') >= 0)
                    {
                        if (inStr.Contains("log"))
                        {
                            // With log present, the base brackets become 「」 before InsertFTags2
                            // runs.
                            inStr = inStr.Replace(ProbChr.OPENBASE, "「");
                            inStr = inStr.Replace(ProbChr.CLOSEBASE, "」");
                        }
                        inStr = Variables.GFprintForSolver.InsertFTags2(inStr);
                    }
                    if (inStr.IndexOf("<R>") >= 0)
                    {
                        inStr = Variables.GFprintForSolver.RTagRemoveOutsideParenBrack(inStr);
                    }
                    if (inStr.IndexOf("<E>") >= 0)
                    {
                        inStr = Variables.GFprintForSolver.ETagRemoveOutsideParenBrack(inStr);
                    }
                }

                inStr = inStr.Replace('θ'.ToString(), "<Z>T<z>");
                inStr = inStr.Replace(",+", ",");
                //takes care of strange case where there is an imag as a subvariable
                inStr = inStr.Replace("<I>2<i>", "");
                // INFINITY becomes <Z>I<z>, a form hasInfinity accepts.
                inStr = inStr.Replace("INFINITY", "<Z>I<z>");
                inStr = inStr.Replace("PLUS", "+");
                inStr = inStr.Replace("MINUS", "-");
                // +APPROX goes first so the + added at the start is taken into the tag.
                inStr = inStr.Replace("+APPROX", "<Z>APPR<z>");
                inStr = inStr.Replace("APPROX+", "<Z>APPR<z>");
                inStr = inStr.Replace("APPROX", "<Z>APPR<z>");
                inStr = inStr.Replace("<a><A>", "<a>+<A>");
                inStr = inStr.Replace(ProbChr.OPENBASE, "「");
                inStr = inStr.Replace(ProbChr.CLOSEBASE, "」");
                inStr = inStr.Replace("<CARRY>", "<E>");
                inStr = inStr.Replace("<ANGLE>", "<Z>ANGLE<z>");
                inStr = inStr.Replace("<TRIANGLE>", "<Z>TRI<z>");
                inStr = inStr.Replace("<PERP>", "<Z>PERP<z>");
                inStr = inStr.Replace("<PAR>", "<Z>PARA<z>");
                inStr = inStr.Replace("CURLYOPEN", "<Z>{<z>");
                inStr = inStr.Replace("CURLYCLOSE", "<Z>}<z>");
                inStr = inStr.Replace("EXPONENTONE", "<E>1<e>");
                inStr = inStr.Replace(ProbChr.QMARK, "?");
                inStr = inStr.Replace("ITALAMBDA", "ITAL");
                inStr = inStr.Replace("LAMBDA", "<Z>L<z>");
                // Expands the three-letter hyperbolic codes that cleanVarList and the hasSinh
                // family search for.
                inStr = inStr.Replace("sih", "sinh");
                inStr = inStr.Replace("coh", "cosh");
                inStr = inStr.Replace("tah", "tanh");
                inStr = inStr.Replace("cth", "coth");
                inStr = inStr.Replace("seh", "sech");
                inStr = inStr.Replace("csh", "csch");
                // Also turns the TIMES10 from the scientific-notation step into *10.
                inStr = inStr.Replace("TIMES", "*");
                if (option)
                {
                    // When reached from here, & has already been removed, so only _ pairs are
                    // changed.
                    inStr = removeSegment(inStr);
                }
            }
            // showOne becomes 1 even with dontFormat.
            return inStr.Replace("showOne", "1");
        }

        public static string addScientificTag(string str)
        {
            return str;
        }

        public static string removeSegment( string ins)
        {
            // Pairs of _ wrap text in an over tag and pairs of & in an arc tag: "_AB_" becomes
            // "<U>over,AB<u>" and "&AB&" becomes "<U>arc,AB<u>". Text with neither is returned as
            // is.
            bool isOver = false;
            string outStr = "";
            bool isArc = false;
            if (ins.IndexOf("_") >= 0 | ins.IndexOf("&") >= 0)
            {
                string _ins = ins;
                for (int i = 0; i < _ins.Length; i++)
                {
                    char c = _ins[i];
                    if (c == '_')
                    {
                        if (!isOver)
                        {
                            outStr = outStr + "<U>over,";
                            isOver = true;
                        }
                        else
                        {
                            outStr = outStr + "<u>";
                            isOver = false;
                        }
                    }
                    else if (c == '&')
                    {
                        if (!isArc)
                        {
                            outStr = outStr + "<U>arc,";
                            isArc = true;
                        }
                        else
                        {
                            outStr = outStr + "<u>";
                            isArc = false;
                        }
                    }
                    else
                    {
                        outStr = outStr + Convert.ToString(c);
                    }
                }
                return outStr;
            }
            return ins;
        }

        internal string changeToInputFormat()
        {
            return changeToInputFormat(str, true);
        }

        internal static string changeToInputFormat(string str)
        {
            return changeToInputFormat(str, true);
        }


        internal static string changeToInputFormat(string str, bool usefTag)
        {
            // cleanInput tags the text first, then Problem.replaceExpTags and
            // Problem.changeRootToInput handle the exponent and root tags before the pass below.
            string _retVal = "";
            StepHolder _step = new StepHolder();
            string _tStr = "";
            if (str != "")
            {
                _retVal = cleanInput(str, usefTag);
                if (_retVal.IndexOf("<E>") >= 0 || _retVal.IndexOf("^") >= 0)
                {
                    _retVal = Problem.replaceExpTags(_retVal, true);
                }
                if (_retVal.IndexOf("<R>") >= 0 || _retVal.IndexOf("~") >= 0)
                {
                    _retVal = Problem.changeRootToInput(_retVal);
                }

                int xCount = 0;
                //stop tracking at 10 deep
                Collection<int> isExp = new Collection<int>();
                int i;
                for (i = 0; i <= 10; i++)
                {
                    isExp.Add(0);
                }
                string _tempStr = _retVal;
                // A counter per depth keeps only odd-numbered ^ at each depth, so the first ^ of a
                // pair stays and the closing one goes: "2^x^" becomes "2^x".
                for (i = 0; i < _tempStr.Length; i++)
                {
                    char _char = _tempStr[i];
                    if (_char == '^')
                    {
                        isExp[xCount] = isExp[xCount] + 1;
                        if (isExp[xCount] % 2 == 1)
                        {
                            _tStr = _tStr + Convert.ToString(_char);
                        }
                    }
                    else
                    {
                        if (_char == '(' || _char == '[')
                        {
                            xCount = xCount + 1;
                        }
                        else if (_char == ')' || _char == ']')
                        {
                            xCount = xCount - 1;
                        }
                        _tStr = _tStr + Convert.ToString(_char);
                    }
                }
                _retVal = _tStr;
                // The index-2 marks go first, then the root tags map to input symbols:
                // "<R><I>3<i>(x)<r>" becomes "~3:(x)", and a square root loses its index entirely.
                _retVal = _retVal.Replace("<I>2<i>", "");
                _retVal = _retVal.Replace("<R>", "~");
                _retVal = _retVal.Replace("<F>", "");
                _retVal = _retVal.Replace("<f>", "");
                _retVal = _retVal.Replace("<I>", "");
                _retVal = _retVal.Replace("<i>", ":");
                if (_retVal.Contains("~("))
                {
                    // A parenthesis opened before a radical index is dropped: "~(3:" becomes
                    // "~3:".
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("~\\(([0-9]+):");
                    _retVal = r.Replace(_retVal, "~$1:");
                }
                _retVal = _retVal.Replace("<r>", "");
                _retVal = _retVal.Replace("<N>", "_");
                _retVal = _retVal.Replace("<n>", "");
                _retVal = _retVal.Replace(":+", ":");
                if (_retVal.Contains("<O>"))
                {
                    // "<O>f,x<o>" becomes "f(x)".
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("\\<O\\>([a-z]+)\\,([a-z]+)\\<o\\>");
                    _retVal = r.Replace(_retVal, "$1($2)");
                }
                // "<A>integral," becomes "integral[" and every <a> becomes "]".
                _retVal = _retVal.Replace("<A>integral,", "integral[").Replace("<a>", "]");
            }
            return _retVal;
        }

        public static string addNumberSuffix(int i)
        {
            // Numbers ending in 11, 12 or 13 take th: 21 gives "21st", 112 gives "112th", and 3
            // gives "3rd".
            switch (i % 10)
            {
                case 1:
                    if (i % 100 == 11)
                    {
                        return i + "th";
                    }
                    return i + "st";
                case 2:
                    if (i % 100 == 12)
                    {
                        return i + "th";
                    }
                    return i + "nd";
                case 3:
                    if (i % 100 == 13)
                    {
                        return i + "th";
                    }
                    return i + "rd";
                default:
                    return i + "th";
            }
        }


    }

}
