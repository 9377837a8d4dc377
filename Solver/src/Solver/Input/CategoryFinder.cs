/*
 * Turns one math or chemistry problem string into a list of topic labels. FindCategory first
 * normalizes the text: set symbols become tags, a trailing newline is dropped, "sen" becomes
 * "sin", a trailing "=" is trimmed and mixed-number tags are marked. It then tries early exits:
 * thousands separators, chemistry, word problems, statistics markup and tagged inputs in
 * BasicChecks. If none applies, it parses the text into a CompoundPolyStr and picks one branch by
 * the input's shape, such as logs, matrices, piecewise, systems, functions, points, inequalities,
 * equations or plain expressions. Every helper reads and writes the one static _category list,
 * most return it, and callers reassign _category from the result, so call order decides which
 * labels survive. Several paths call FindCategory again, and those nested runs reuse and reset the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Chemistry;
using Solver.Equations;
using Solver.General;
using Solver.Input;
using static Solver.Matrix;
using Solver.Points;
using Solver.Solver2.Explanations;

namespace Solver.Input
{
    internal static class CategoryFinder
    {
        /// <summary>
        /// One label list shared by every method and by every call, nested ones included; a
        /// top-level call empties it through CheckThousandsSeparator unless the separator branch
        /// runs, and ClearCategoriesExcept and FindCategChem can swap in a different list object.
        /// </summary>
        static List<string> _category = new List<string>();

        /// <summary>
        /// Result of UpdateInputAndFindIfMultipleInput: the input text and its equation system,
        /// possibly rewritten so that adjacent groups are comma-separated, plus a flag that sends
        /// FindCategory to MultipleInputChecks.
        /// </summary>
        private struct FindValues
        {
            /// <summary>
            /// True when the input is a group of three coordinates or its system splits into more
            /// than one entry.
            /// </summary>
            public bool HasMultiInput;
            /// <summary>
            /// The same object passed in unless ")(" was rewritten to "),(".
            /// </summary>
            public CompoundPolyStr NewInpoly;
            /// <summary>
            /// Rebuilt with the same ")(" rewrite as NewInpoly so both describe the same entries.
            /// </summary>
            public EquationSystemStr Sys;
        }

        /// <summary>
        /// Tallies filled by FindInputProperties in one pass over the entries of a system; within
        /// its else-if chain each entry raises at most one branch's counters, while HasLine and
        /// RelationSetsCount are set outside that chain.
        /// </summary>
        private struct SetValues
        {
            /// <summary>
            /// M counts compound inequalities, Equ plain "=" equations, Ineq single inequalities,
            /// Equxy equations read as x/y equations, XEqualNum entries of the form x=number, and
            /// HasVarEqual entries where EquationComplete holds.
            /// </summary>
            public int M, Equ, Ineq, FuncCount, FuncEvalCount, FuncEvalNoRightSide, ExprCount, TrigExprCount, Points,
                PointsWithVar,
                Points3D, HasVarEqual, TrigEqu, VarCount, NumberSets, Relations, Interval, Equxy, XEqualNum,
                RelationSetsCount,
                ProbOfEventGivenEvent, ProbOfEventAndEvent, ProbOfEventOrEvent, FuncProbCount, NumCount;

            /// <summary>
            /// Flags that keep their value once set during the pass, for example HasSlope when some
            /// "=" equation contains m.
            /// </summary>
            public bool HasAbs, HasRadical, HasTrig, HasPoint, Has3DPoint, HasLine, HasSlope, HasRadius, HasYint, LineSeg,
                Newton, HasXequal, HasYequal;

            /// <summary>
            /// FuncVar holds the variable of the last function declaration seen in the pass.
            /// </summary>
            public string FuncVar, stringPoints;
        }

        /// <summary>
        /// Flags filled by setStatsVars; each entry of the system sets at most one of them.
        /// </summary>
        private struct StatisticsStruct
        {
            public bool
                HasN,
                HasZ,
                HasX,
                HasProb,
                HasConfidenceLevel,
                HasMu,
                HasSigma,
                HasXbar,
                HasMuSubXbar,
                HasSigmaSubXbar,
                HasDegreesOfFreedom,
                HasError;
        }

        /// <summary>
        /// Default entry point: chemistry detection on and the thousands-separator check enabled.
        /// </summary>
        public static List<string> FindCategory(string userProb, ProductName productName)
        {
            return FindCategory(userProb, true, false, productName);
        }

        /// <summary>
        /// Trims only space characters, not tabs or newlines, then applies two Variables regexes:
        /// the first keeps capture group one and appends "=", the second replaces its whole match
        /// with "y=".
        /// </summary>
        private static string CleanUp(string userProb)
        {
            userProb = userProb.Trim(' ');
            userProb = Variables.FunctionThenY.Replace(userProb, "$1=");
            userProb = Variables.YThenFunction.Replace(userProb, "y=");
            return userProb;
        }

        /// <summary>
        /// Splits number-with-separator input two ways. Both readings are classified and their
        /// labels are merged. A non-empty result makes FindCategory return at once. When the branch
        /// does not apply, it empties the shared list, and this is how every top-level call starts
        /// from no labels.
        /// </summary>
        private static List<string> CheckThousandsSeparator(string userProb, bool skipThousandsCommaCheck, ProductName productName)
        {
            // Needs a comma, an "=", no comma inside parentheses, and a match of the separator
            // regex, so a point such as (1,200) is never split this way.
            if (userProb.Contains(",") && !skipThousandsCommaCheck && !HasCommaInParen(userProb) &&
                Variables.ThousandsSeparatorCheck.IsMatch(userProb) && userProb.Contains("="))
            {
                // Keeps capture group one of each separator match, which drops the separator comma
                // from the matched number.
                var commaRemoved = Variables.ThousandsSeparatorReplace.Replace(userProb, "$1");
                // Labels are copied into a string because each nested FindCategory call reuses and
                // overwrites the shared list; without the copy the second call would erase the
                // first call's labels.
                string tmp = "";
                // The separator-free text is classified with the check still enabled.
                var y = FindCategory(commaRemoved, true, false, productName);
                for (int i = 0; i < y.Count(); i++)
                   tmp += y[i] + ",";
                // The original text is classified with skipThousandsCommaCheck true, so the nested
                // call cannot enter this branch again and recurse.
                var z = FindCategory(userProb, true, true, productName);
                for (var j = 0; j < z.Count(); j++)
                    tmp += z[j] + ",";
                // Example: labels {a} then {b} give "a,b," and, after trimming, "a,b", which
                // splits back into the two names.
                tmp = tmp.TrimEnd(',');
                var valCategs = tmp.Split(',');
                for (var j = 0; j < valCategs.Count(); j++)
                    _category.Add(valCategs[j]);
                return _category;
            }

            _category.Clear();
            return _category;
        }

        /// <summary>
        /// Tracks parenthesis depth while scanning; a comma counts only at non-zero depth. "(1,2)"
        /// gives true and "1,2" false. In "(1,2),(3,4)" the middle comma is at depth 0, but the
        /// inner commas already make the result true.
        /// </summary>
        private static bool HasCommaInParen(string userProb)
        {
            bool hasCommaInParen = false;
            int parentCount = 0;
            for (int i = 0; i < userProb.ToCharArray().Length; i++)
            {
                var ch = userProb[i];
                if (ch == '(')
                    parentCount++;
                else if (ch == ')')
                    parentCount--;
                else if (ch == ',' && parentCount != 0)
                    hasCommaInParen = true;
            }

            return hasCommaInParen;
        }

        /// <summary>
        /// True only when some comma sits inside parentheses and some single character inside
        /// parentheses is a variable per ExprStr.hasVariable; the two need not be in the same
        /// group. Backticks are ignored.
        /// </summary>
        private static bool HasVarInPoint(string userProb)
        {
            bool hasCommaInParen = false;
            bool hasVarInParen = false;
            hasCommaInParen = HasCommaInParen(userProb);
            int parentCount = 0;

            for (int i = 0; i < userProb.ToCharArray().Length; i++)
            {
                var ch = userProb[i];
                // Each character is judged on its own, so a multi-letter name is tested letter by
                // letter.
                if (ch == '(')
                    parentCount++;
                else if (ch == ')')
                    parentCount--;
                else if (new ExprStr(ch.ToString()).hasVariable() && parentCount != 0 && ch != '`')
                    hasVarInParen = true;
            }

            if (hasCommaInParen & hasVarInParen)
                return true;

            return false;
        }

        /// <summary>
        /// Clears the list and looks for statistics-specific shapes: probability tables,
        /// combinations and permutations, hypotheses, and a variance stated as a number. It can
        /// return an empty list, and FindCategory then goes on to the general checks.
        /// </summary>
        private static List<string> CheckCategoriesInStatistics(string str)
        {
            _category.Clear();
            // Keeps the markup text, because the variance test below compares against the original
            // sigma tag that the rewrites remove.
            string withVars = str;
            // Compound tags, such as mu over an x-bar subscript, are rewritten before plain mu and
            // sigma; in the other order the plain rewrite would break the compound tags first.
            str = str.Replace("<Z>mu<z>「<U>over,x<u>」", "uxb").Replace("<Z>mu<z><U>over,+x<u>", "uxb");
            str = str.Replace("<Z>sigma<z>「<U>over,x<u>」", "sxb");
            str = str.Replace("<U>over,x<u>", "xb");
            str = str.Replace("<Z>alpha<z>", "a");
            str = str.Replace("<Z>mu<z>", "u");
            str = str.Replace("<Z>sigma<z>", "s");
            str = str.Replace("<U>over,x<u>", "xb");
            // A P(...) form together with the word "table" marks a distribution table.
            if (Variables.PFunction.IsMatch(str) && str.Contains("table"))
            {
                // "<z>" is turned into '?' to split on it; element 1 is the text after the first
                // "<z>".
                string[] tableVal = str.Replace("<z>", "?").Split('?');
                if (tableVal.Length > 1 && tableVal[1] != "")
                {
                    // An inequality or equal sign in that text gives distTable_over_interval; an
                    // equation also adds distTable_zScore, so both labels can appear.
                    if (new Solver.Equations.EquationStr(tableVal[1]).IsInequality ||
                        new CompoundPolyStr(tableVal[1]).hasEqual)
                        _category.Add("distTable_over_interval");
                    if (new Solver.Equations.EquationStr(tableVal[1]).isEquation)
                        _category.Add("distTable_zScore");
                }
                else if (str.Split('-').Length - 1 < 1)
                {
                    _category.Clear();
                    _category.Add("distribution");
                }

                return _category;
            }

            // Combination and permutation notation overrides anything gathered so far.
            if (Variables.Combination.IsMatch(str) || Variables.Permutation.IsMatch(str))
            {
                _category.Clear();
                _category.Add("comb_perm");
                return _category;
            }

            // Hypothesis markers are only read when the text has no comma.
            if (str.Split(',').Length - 1 == 0)
                if (str.Contains("Ha") || str.Contains("H^0^") || str.Contains("H^a^") || str.Contains("H^1^"))
                {
                    _category.Clear();
                    // The null-hypothesis markers are tested first, so text that carries both
                    // kinds gets nullHyp only.
                    if (str.Contains("H^0^") || str.Contains("H「0」"))
                        _category.Add("nullHyp");
                    else if (str.Contains("Ha") || str.Contains("H^1^") || str.Contains("H^a^") ||
                        str.Contains("H^1^") || str.Contains("H^a^"))
                        _category.Add("altHyp");
                }

            // Parsed from the untouched text so the sigma tag is still present.
            var authentic = new EquationStr(withVars);
            // The squared-sigma form must sit alone on one side with a number on the other, for
            // example sigma squared equal to 4; this replaces any labels found earlier.
            if ((authentic.LeftSide.str == "(<Z>sigma<z>)^(2)^" && authentic.RightSide.IsNumeric()) ||
                (authentic.RightSide.str == "(<Z>sigma<z>)^(2)^" && authentic.LeftSide.IsNumeric()))
            {
                ClearAndAdd("stdDeviation");
            }

            return _category;
        }

        /// <summary>
        /// Mixed-number tags become MIXED and ENDMIXED, and commas between them become
        /// "mixedDelim", so later comma counts do not read the parts of a mixed number as list
        /// items. Example: "&lt;J&gt;2,1,3&lt;j&gt;" becomes
        /// "MIXED2mixedDelim1mixedDelim3ENDMIXED".
        /// </summary>
        private static string UpdateMixedNumberNotation(string userProb)
        {
            userProb = userProb.Replace("<J>", "MIXED").Replace("<j>", "ENDMIXED");
            if (userProb.Contains("MIXED"))
            {
                // ENDMIXED is replaced before MIXED because MIXED is a suffix of ENDMIXED; in the
                // other order the ending marker would become "ENDG".
                var withQuestion = userProb.Replace("ENDMIXED", "Q").Replace("MIXED", "G");
                string newProb = "";
                // True between a start and an end marker; only commas seen while it is true are
                // rewritten.
                bool hasMixed = false;
                for (var i = 0; i < withQuestion.ToCharArray().Length; i++)
                {
                    var ch = withQuestion[i];
                    if (ch == char.Parse("Q"))
                    {
                        hasMixed = false;
                        newProb += "ENDMIXED";
                    }
                    else if (ch == char.Parse("G"))
                    {
                        hasMixed = true;
                        newProb += "MIXED";
                    }
                    else if (hasMixed && ch == char.Parse(","))
                    {
                        newProb += "mixedDelim";
                    }
                    else
                    {
                        newProb += Convert.ToString(ch);
                    }
                }

                userProb = newProb;
            }

            return userProb;
        }

        /// <summary>
        /// Replaces every occurrence of "sen", wherever it appears in the text.
        /// </summary>
        private static string UpdateForInternationalStandards(string userProb)
        {
            userProb = userProb.Replace("sen", "sin");
            return userProb;
        }

        /// <summary>
        /// Removes an "=" that sits directly before a line tag, a comma or an underscore, then
        /// trims trailing "=" only from text without &lt;=, &gt;=, line tags, commas, semicolons or
        /// underscores. "2+3=" becomes "2+3"; "5==" loses both signs; "2+3=," becomes "2+3,", and
        /// its comma blocks the trim.
        /// </summary>
        private static string CleanEndingEqualSign(string userProb)
        {
            string updatedInput = userProb;
            updatedInput = updatedInput.Replace("=<N>", "<N>");
            updatedInput = updatedInput.Replace("=<n>", "<n>");
            updatedInput = updatedInput.Replace("=,", ",");
            updatedInput = updatedInput.Replace("=_", "_");
            if (!updatedInput.Contains("<=") && !updatedInput.Contains(">=") && !updatedInput.Contains("<N>") &&
                !updatedInput.Contains(",") && !updatedInput.Contains(";") && !updatedInput.Contains("_"))
                updatedInput = updatedInput.TrimEnd('=');

            return updatedInput;
        }

        /// <summary>
        /// Adds a "_domain" companion for each base label already in the list, when the input has
        /// exactly one non-constant variable. It runs last in FindCategory on the normalized text.
        /// </summary>
        private static List<string> CheckDomainCategory(string str)
        {
            var varCount1 = new CompoundPolyStr(str).VarListNoConstantsA().Count;
            // The letters f, g and h are removed everywhere, so the function name in "f(x)=..."
            // stops counting as a variable; this count is used only when a function declaration
            // matches and Variables.Func does not.
            var varCount2 = new CompoundPolyStr(str.Replace("f", "").Replace("g", "").Replace("h", "")).VarListNoConstantsA().Count;
            if (varCount1 == 1 || (Variables.FunctionDeclaration.IsMatch(str) && !Variables.Func.IsMatch(str) && varCount2 == 1))
            {
                // Each check is independent, so "rad_expr" gives both expr_domain and
                // single_radical_domain, and a list with polynomial and rational gets both
                // companions.
                if (HasCategory(_category, "expr") || HasCategory(_category, "single_expr") ||
                    HasCategory(_category, "expr_withVar") || HasCategory(_category, "rad_expr"))
                {
                    _category.Add("expr_domain");
                }

                if (HasCategory(_category, "single_radical") ||
                    HasCategory(_category, "rad_expr"))
                {
                    _category.Add("single_radical_domain");
                }

                if (HasCategory(_category, "polynomial"))
                {
                    _category.Add("polynomial_domain");
                }

                if (HasCategory(_category, "rational"))
                {
                    _category.Add("rational_domain");
                }

                if (HasCategory(_category, "function"))
                {
                    _category.Add("function_domain");
                }

                if (HasCategory(_category, "log"))
                {
                    _category.Add("log_domain");
                }
            }

            return _category;
        }

        private static bool IsInvalidProb(string userProb)
        {
            // Null, empty and whitespace-only text all count as invalid.
            return string.IsNullOrWhiteSpace(userProb);
        }

        /// <summary>
        /// Empties the shared list through CheckThousandsSeparator or fills it from the separator
        /// branch. A physics product with nothing found gets physics_word, and FindCategory then
        /// returns at once.
        /// </summary>
        private static List<string> CategoryQuickCheck(string userProb, bool checkChem, bool skipThousandsCommaCheck, ProductName productName)
        {
            _category = CheckThousandsSeparator(userProb, skipThousandsCommaCheck, productName);
            if (_category.Count == 0 && productName.isPhysics)
                _category.Add("physics_word");
            return _category;
        }

        private static string UpdateUserProb(string userProb)
        {
            // "sen" is rewritten before the trailing-"=" cleanup.
            userProb = UpdateForInternationalStandards(userProb);
            userProb = CleanEndingEqualSign(userProb);
            return userProb;
        }

        /// <summary>
        /// Builds the parsed object used by all later shape tests. It strips &lt;Z&gt;/&lt;z&gt;
        /// tags, maps mixed-number tags the same way UpdateMixedNumberNotation does, and turns
        /// platform newlines into &lt;N&gt;. It trims only spaces.
        /// </summary>
        private static CompoundPolyStr CreatePoly(string str)
        {
            // Any '?' becomes 'q' because later checks insert '?' as a split marker; a '?' left
            // from the input would split the text in the wrong place.
            var inPoly = new CompoundPolyStr(str.Replace("<Z>", "").Replace("<z>", "").Replace("<J>", "MIXED")
                .Replace("<j>", "ENDMIXED").Replace("?", "q")
                .Replace(Environment.NewLine, "<N>")
                .TrimEnd(" ".ToCharArray()).TrimStart(" ".ToCharArray()));
            return inPoly;
        }

        /// <summary>
        /// One group of three numbers: the text must start with '(' and end with ')'. The part up
        /// to and including the first ')' must hold exactly two commas, with no variables and no
        /// second group. "(1,2,3)" passes; "(1,2)" has one comma and fails; "(1,2,3),(4,5,6)" fails
        /// on "),(".
        /// </summary>
        private static bool Is3DPoint(CompoundPolyStr inPoly)
        {
            return inPoly.str.StartsWith("(") && inPoly.str.EndsWith(")") &&
                   inPoly.str.Replace(")", ")?").Split('?')[0].Split(',').Length - 1 == 2 &&
                   !inPoly.hasVariable() && !inPoly.str.Contains("),(") && !inPoly.str.Contains(")(");
        }

        /// <summary>
        /// Detects input made of more than one entry. A leading group of three coordinates causes
        /// adjacent groups to be rewritten as comma-separated groups. A system that already parses
        /// into several entries is also flagged.
        /// </summary>
        private static FindValues UpdateInputAndFindIfMultipleInput(CompoundPolyStr inPoly, EquationSystemStr sys)
        {
            FindValues values = new FindValues();
            values.NewInpoly = inPoly;
            values.HasMultiInput = false;
            values.Sys = sys;
            // Element 0 of the first split is the text through the first ')'. Because the text
            // starts with '(', element 1 of the second split is the text from that '(' to just
            // before the next '('. Both must hold exactly two commas.
            if (inPoly.str.StartsWith("(") && inPoly.str.EndsWith(")") &&
                inPoly.str.Replace(")", ")?").Split('?')[0].Split(',').Length - 1 == 2 &&
                inPoly.str.StartsWith("(") && inPoly.str.EndsWith(")") &&
                inPoly.str.Replace("(", "?(").Split('?')[1].Split(',').Length - 1 == 2 &&
                !inPoly.str.Contains("),("))
            {
                // "(1,2,3)(4,5,6)" becomes "(1,2,3),(4,5,6)", so the system sees two entries.
                values.NewInpoly = new CompoundPolyStr(inPoly.str.Replace(")(", "),("));
                values.Sys = new EquationSystemStr(sys.str.Replace(")(", "),("));
                values.HasMultiInput = true;
            }

            // Tested after the rewrite branch, and always on the system that was passed in.
            if (sys.getAllEq().Count > 1)
            {
                values.HasMultiInput = true;
            }

            return values;
        }

        /// <summary>
        /// Labels function inputs. The first branch handles calls from SetLogCategories whose text
        /// has exactly one comma. The second handles any function declaration, with or without
        /// logs. abs_func is appended at the end whenever "function" is present and a variable sits
        /// inside an absolute value.
        /// </summary>
        private static List<string> SetFunctionsCategories(CompoundPolyStr inPoly, bool hasPiecewise, bool hasLog, EquationSystemStr sys)
        {
            // A log function whose text does not have exactly one comma skips this branch and goes
            // to the declaration branch below.
            if (hasLog && inPoly.charCount(",") == 1)
            {
                if (Variables.PrimeFunctionStart.IsMatch(inPoly.str))
                {
                    ClearAndAdd("prime_function");
                }
                else if (!hasPiecewise)
                {
                    // get_order is read in the first variable; degree 3 or more gives
                    // function_polynomial followed by function, anything else resets the list to
                    // function.
                    if (!inPoly.isCompound && int.Parse(new PolyStr(inPoly.str).get_order(inPoly.getVar(0))) >= 3)
                    {
                        ClearAndAdd("function_polynomial");
                        _category.Add("function");
                    }
                    else
                    {
                        ClearAndAdd("function");
                    }

                    var fn = new FunctionStr(inPoly.str);
                    // Inside this check the inner condition repeats the outer one, so
                    // xfunction_one_var is added with xfunction whenever the function variable is
                    // x.
                    if (fn.RightSide.varList().Count <= 1)
                    {
                        if (fn.Var == "x")
                        {
                            _category.Add("xfunction");
                            if (fn.RightSide.varList().Count <= 1)
                                _category.Add("xfunction_one_var");
                        }

                        // AddMoreFunctionProperties appends to the shared list and returns it.
                        _category = AddMoreFunctionProperties(fn);
                    }
                }
            }
            else if (Variables.FunctionDeclaration.IsMatch(inPoly.str))
            {
                // A trig declaration resets the list to trig_function before the declaration
                // checks below run.
                if (inPoly.hasTrig || (inPoly.hasTrig && inPoly.hasPI))
                    ClearAndAdd("trig_function");
                var fn = new FunctionSystemStr(inPoly.str);
                // One more entry than declared function names means an extra entry. If any entry
                // is neither a function nor an equation, the list is reset to func_oper, as for an
                // expression that combines declared functions.
                if (fn.equationcount == (fn.funcNames.Count + 1))
                {
                    bool hasExpVar = false;
                    foreach (var equ in fn.getAllEq())
                    {
                        if (!equ.isFunction() && !equ.isEquation)
                            hasExpVar = true;
                    }

                    if (hasExpVar)
                        ClearAndAdd("func_oper");
                }
                else if (Variables.PrimeFunctionStart.IsMatch(inPoly.str))
                {
                    _category.Add("prime_function");
                }
                else if (!hasPiecewise)
                {
                    // Plain single-function path. Later lines append to "function" rather than
                    // replace it.
                    _category.Add("function");
                    var equ = new EquationStr(inPoly.str);
                    // A P(...) left side equal to a number that isBetween accepts for 0 and 1 is
                    // read as a probability statement.
                    if (Variables.PFunction.IsMatch(equ.LeftSide.str) && equ.RightSide.IsNumeric() &&
                        equ.RightSide.isBetween(0, 1))
                    {
                        _category.Add("one_prob_event");
                    }

                    if (inPoly.hasABS)
                        _category.Add("ABSTo_piece_wise");
                    var func = new FunctionStr(inPoly.str);
                    // The shape labels below need at most one non-constant variable on the right
                    // side.
                    if (func.RightSide.variableNoConstantsCount <= 1)
                    {
                        if (func.Var == "x" && func.RightSide.hasVariable("x"))
                        {
                            _category.Add("xfunction");
                            if (func.RightSide.varList().Count <= 1)
                                _category.Add("xfunction_one_var");
                            _category = AddMoreFunctionProperties(func);
                        }

                        if (func.RightSide.IsLinear)
                            _category.Add("function_linear");
                        // The quadratic test passes when the degree reads as 2 or the text shows a
                        // squared form: ")^", "^2" or "^+2^". The inner check also needs
                        // IsQuadratic and no radical, trig or absolute value. If the text test
                        // passes but the inner one fails, nothing is added.
                        if (double.Parse(new PolyStr(func.RightSide.str).get_order(func.RightSide.getVar(0))).Equals(2) ||
                            func.RightSide.str.Contains(")^") || func.RightSide.str.Contains("^2") ||
                            func.RightSide.str.Contains("^+2^"))
                        {
                            if (!inPoly.hasVarInRadical() && !inPoly.hasTrig && !inPoly.hasVarInABS() &&
                                new PolyStr(func.RightSide.str).IsQuadratic(func.RightSide.getVar(0)))
                            {
                                _category.Add("function_quadratic");
                                _category.Add("parabola");
                            }
                        }
                        else
                        {
                            // The list allows duplicates, so this second "function" sits beside
                            // the one added above.
                            _category.Add("function_polynomial");
                            _category.Add("function");
                        }
                    }

                    if (inPoly.hasTrig)
                    {
                        // Remove drops only the first function_linear entry, then trig_function is
                        // appended.
                        _category.Remove("function_linear");
                        _category.Add("trig_function");
                    }
                }
            }

            if (HasCategory(_category, "function") && inPoly.hasABS && inPoly.hasVarInABS())
            {
                _category.Add("abs_func");
            }

            return _category;
        }

        /// <summary>
        /// Log inputs: function declarations go to SetFunctionsCategories, then inequalities, then
        /// equations, and anything else is read as a log expression with counts of variables and
        /// terms. For example, a sum of two log terms has two terms and gets multi_log, while one
        /// log gets single_log.
        /// </summary>
        private static List<string> SetLogCategories(CompoundPolyStr inPoly, EquationSystemStr sys, bool hasFunction,
            bool isEquation, bool hasPiecewise)
        {
            if (hasFunction)
            {
                _category = SetFunctionsCategories(inPoly, hasPiecewise, true, sys);
            }
            else if (inPoly.hasInequality)
            {
                ClearAndAdd("inequality");
            }
            else if (isEquation)
            {
                ClearAndAdd("log_equation");
                _category.Add("equation");
            }
            else
            {
                ClearAndAdd("log");
                // The variable count is taken again for each test; no count, one, or several give
                // log_noVar, log_WithOneVar or log_WithVar, plus the oneVar_polynomial family for
                // one variable.
                if (inPoly.VarListNoConstantsA().Count == 0)
                    _category.Add("log_noVar");
                if (inPoly.VarListNoConstantsA().Count == 1 && !inPoly.isFunctionStart())
                {
                    _category.Add("oneVar_polynomial");
                    if (inPoly.hasVariable("x"))
                        _category.Add("xpoly");
                    if (inPoly.hasVariable("t"))
                        _category.Add("tpoly");
                }

                if (inPoly.VarListNoConstantsA().Count > 0)
                    _category.Add("log_WithVar");
                if (inPoly.VarListNoConstantsA().Count == 1)
                    _category.Add("log_WithOneVar");
                if (!inPoly.hasVariable())
                    _category.Add("novariables");
                if (inPoly.numberOfTerms == 1)
                    _category.Add("single_log");
                else
                    _category.Add("multi_log");
            }

            return _category;
        }

        /// <summary>
        /// With one '(', the equal-sign case is a number set, and a bracket group at the end of the
        /// input is a point. Point labels are skipped when a variable appears inside the brackets.
        /// Input with no ')' gets no point label.
        /// </summary>
        public static List<string> SetPointNumberSetOrSolutionSetsCategories(CompoundPolyStr inPoly)
        {
            if (inPoly.charCount("(") == 1)
            {
                // An equal sign with one variable is read as a number set and replaces the list.
                if (inPoly.hasEqual && inPoly.variableCount == 1)
                {
                    ClearAndAdd("number_set");
                }
                else if (inPoly.hasVariable() && inPoly.variableCount == 1 && inPoly.str.Contains(")") &&
                         inPoly.str.Split(')')[1] == string.Empty)
                {
                    if (!HasVarInPoint(inPoly.str))
                        ClearAndAdd("point");
                }
                else if (inPoly.str.Contains(")") && inPoly.str.Split(')')[1] == string.Empty &&
                         inPoly.str.TrimStart('+').Split('(')[0] == string.Empty)
                {
                    if (!HasVarInPoint(inPoly.str))
                        ClearAndAdd("point");
                    _category.Add("number_set");
                    _category.Add("quadratic_solution_set");
                }
            }
            else
            {
                // With zero or several '(' the decision falls to IsPoint, which reads the second
                // comma-separated piece, so the text must contain a comma.
                if (IsPoint(inPoly))
                {
                    if (!HasVarInPoint(inPoly.str))
                        ClearAndAdd("point");
                    _category.Add("number_set");
                    _category.Add("quadratic_solution_set");
                }
            }

            return _category;
        }

        /// <summary>
        /// Uses MultiIneqStr to tell a compound inequality from a single one. A compound inequality
        /// such as 1&lt;x&lt;5 fills both relation slots; anything else is handled as a single
        /// inequality.
        /// </summary>
        private static List<string> SetInequalityCategories(CompoundPolyStr inPoly)
        {
            MultiIneqStr multi = new MultiIneqStr(inPoly.str);
            if (multi.Equal1 != "" && multi.Equal2 != "")
            {
                // Union or intersection forms keep the earlier labels and only append the union or
                // intersection labels below.
                if (!multi.HasUnion && !multi.HasIntersection)
                {
                    ClearAndAdd("multi_ineq");
                }

                // "multi_ineq_NOVar" checks for any variable, while "multi_ineq_withVar" checks
                // only non-constant ones, so the two tests are not exact opposites.
                if (!inPoly.hasVariable())
                    _category.Add("multi_ineq_NOVar");
                if (inPoly.hasVariableNoConst)
                    _category.Add("multi_ineq_withVar");
                // The first variable being z, in either case, marks a z-score probability.
                if (multi.getVar(0).ToLower() == "z")
                {
                    _category.Add("prob_zscore");
                }

                if (multi.HasUnion)
                    _category.Add("union_ineq");
                if (multi.HasIntersection)
                    _category.Add("intersection_ineq");
            }
            else
            {
                // Single inequality: with non-constant variables the list becomes inequality and
                // inequality_withVar, plus inequality_withxy when the only variables are x and y.
                ClearAndAdd("inequality");
                if (inPoly.VarListNoConstantsA().Count > 0)
                {
                    _category.Add("inequality_withVar");
                    if (inPoly.variableCount == 2 && inPoly.hasVariable("x") && inPoly.hasVariable("y"))
                        _category.Add("inequality_withxy");
                }
                else
                {
                    // Without non-constant variables the inequality labels are dropped and the
                    // input is read as a statement to prove.
                    _category.Clear();
                    if (inPoly.VarListNoConstantsA().Count == 0)
                        _category.Add("prove_statment");
                }

                // The z-score label is added on either path, after the labels above.
                if (multi.getVar(0).ToLower() == "z")
                {
                    _category.Add("prob_zscore");
                }
            }

            return _category;
        }

        /// <summary>
        /// Called for inputs with an equal sign that earlier branches did not take.
        /// </summary>
        private static List<string> SetEqualityCategories(CompoundPolyStr inPoly)
        {
            // A function evaluation with a right side only appends its label to the current list
            // and returns. Every other equation clears the list and is rebuilt by EquationChecks.
            if ((new EquationStr(inPoly.str)).IsFuncEvalWithRightSide)
            {
                _category.Add("funcEvalWithRightSideContainVar");
                return _category;
            }

            _category.Clear();
            _category = EquationChecks(inPoly);
            return _category;
        }

        /// <summary>
        /// True when there are exactly two non-constant variables and FindDegreeLagrange reports
        /// degree 2 for each. x^2+y^2=9 qualifies; y=x^2 does not, because y has degree 1.
        /// </summary>
        static bool isConicLagrange(Solver.Equations.EquationStr eq)
        {
            if (eq.VarListNoConstantsA().Count() != 2)
            {
                return false;
            }
            if (eq.FindDegreeLagrange(eq.getVarNoConstants(0), 2) == 2 && eq.FindDegreeLagrange(eq.getVarNoConstants(1), 2) == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends equation-shape labels after the main branch has produced "equation". The labels
        /// cover conic or non-conic, x/y forms, y= and x= forms, polar forms, conics, quadratics
        /// and one-variable kinds. Most tests are independent, so many labels can apply together.
        /// An equation without variables ends with only log_equation kept and prove_statment added.
        /// </summary>
        private static List<string> SetEquationCategories(CompoundPolyStr inPoly)
        {
            var eq = new EquationStr(inPoly.str);
            bool isConic = isConicLagrange(eq);
            if (!isConic)
            {
                _category.Add("equation_no_conic");
            }
            // The log-base check uses the first non-constant variable only.
            if (!isConic && !eq.HasVarInLogBase(eq.getVarNoConstants(0)))
            {
                _category.Add("equation_no_conic_no_logBaseVar");
            }
            if (inPoly.variableNoConstantsCount > 1)
            {
                _category.Add("multiple_var_equation");
                if (!isConic) { _category.Add("multiple_var_equation_no_conic"); }
            }

            if (inPoly.hasABS && inPoly.hasVarInABS()) _category.Add("abs_eq");

            // Lower- and upper-case x and y both count here.
            if (eq.hasVariable("x") || eq.hasVariable("X"))
                if (eq.hasVariable("y") || eq.hasVariable("Y"))
                {
                    if (eq.isEquation && eq.IsLinear)
                    {
                        _category.Add("xyequation_linear");
                        _category.Add("xyequation_no_conic");
                    }
                }

            if (!eq.IsLinear)
                _category.Add("equation_nonlinear");
            // With get_equationComplete("y"), yequals is added. yequals_number further needs
            // single-term sides, a bare y on the left and a number on the right, as in y=5.
            if (eq.get_equationComplete("y"))
            {
                _category.Add("yequals");

                if (eq.RightSide.numberOfTerms == 1 && eq.RightSide.getExpr(0).isNumber() && eq.LeftSide.numberOfTerms == 1 && eq.LeftSide.replaceFrontPlus() == "y")
                {
                    _category.Add("yequals_number");
                }
                // A right side in x alone, or a constant one, gives yequals_xpoly, as in y=3x+1.
                if ((eq.RightSide.VarListNoConstantsA().Count == 1 &&
                     (eq.RightSide.hasVariable("x") || eq.RightSide.hasVariable("X"))) ||
                    eq.RightSide.VarListNoConstantsA().Count == 0)
                {
                    _category.Add("yequals_xpoly");
                    _category.Add("xyequation_no_conic");
                }
            }
            else if (eq.get_equationComplete("x"))
            {
                if (eq.RightSide.numberOfTerms == 1 && eq.RightSide.getExpr(0).isNumber() && eq.LeftSide.numberOfTerms == 1 && eq.LeftSide.replaceFrontPlus() == "x")
                {
                    _category.Add("xequals_number");
                }
            }

            // Polar labelling needs both r and θ; a lone r or θ passes the outer test but adds
            // nothing.
            if ((eq.varList().Count == 2 && eq.hasVariable("r") && eq.hasVariable("θ")) ||
                (eq.varList().Count == 1 && (eq.hasVariable("r") || eq.hasVariable("θ"))))
            {
                if (eq.hasVariable("r") && eq.hasVariable("θ"))
                {
                    _category.Add("rtequation");
                } //Only do r or t equaitons if they have both variables.
            }

            // The outer test allows only x and y; the nested tests also accept upper case.
            if ((eq.varList().Count == 2 && eq.hasVariable("x") && eq.hasVariable("y")) ||
                (eq.varList().Count == 1 && (eq.hasVariable("x") || eq.hasVariable("y"))))
            {
                if (eq.hasVariable("x") || eq.hasVariable("X"))
                    if (eq.hasVariable("y") || eq.hasVariable("Y"))
                    {
                        _category.Add("xyequation");
                        if (!_category.Contains("abs_eq"))
                        {
                            _category.Add("xyequationNoABS");

                            // ConicStr decides the conic type when both x and y are quadratic;
                            // ellipse is tested before hyperbola and circle.
                            if (eq.IsQuadratic("x") && eq.IsQuadratic("y"))
                            {
                                var conVar = new Solver.Equations.ConicStr(eq.str);
                                if (conVar.IsEllipse)
                                {
                                    _category.Add("ellipse");
                                    // ")^" in the text means a squared group, so (x-1)^2+(y-2)^2=4
                                    // gets StdAndVertexFormCircle and x^2+y^2-2x=0 gets
                                    // expandedFormCircle, if ConicStr reports a circle.
                                    if (eq.str.Contains(")^")) _category.Add("StdAndVertexFormEllipse");
                                    else _category.Add("expandedFormEllipse");
                                }
                                else if (conVar.IsHyper)
                                {
                                    _category.Add("hyperbola");
                                    if (eq.str.Contains(")^")) _category.Add("StdAndVertexFormHyperbola");
                                    else _category.Add("expandedFormHyperbola");
                                }
                                else if (conVar.IsCircle)
                                {
                                    _category.Add("circle");
                                    if (eq.str.Contains(")^")) _category.Add("StdAndVertexFormCircle");
                                    else _category.Add("expandedFormCircle");
                                }
                            }
                        }

                        if (!_category.Contains("abs_eq"))
                        {
                            // Exactly one of x and y quadratic reads as a parabola, as in y=x^2+1;
                            // absolute-value equations are excluded.
                            if ((eq.IsQuadratic("x") && !eq.IsQuadratic("y")) || (!eq.IsQuadratic("x") && eq.IsQuadratic("y")))
                            {
                                _category.Add("quadratic_xOryequationNoABS");
                                _category.Add("parabola"); //Parabola is being swapped with quadratic XOry Equation
                            }
                        }

                        if (!isConic)
                        {
                            _category.Add("xyequation_no_conic");
                        }
                    }

                // The else branch covers linear equations and also nonlinear ones with trig or
                // logs, which get "linear" unless their first variable is in a log base.
                var isNonlinear = !eq.IsLinear;
                if (!eq.hasTrig && !eq.hasLogOrLn && isNonlinear)
                {
                    if (!eq.hasVariable("y") && eq.variableNoConstantsCount > 0)
                        _category.Add("nonLinear_noY");
                    _category.Add("nonlinear");
                }
                else
                {
                    if (!eq.HasVarInLogBase(eq.getVarNoConstants(0)))
                        _category.Add("linear");
                }
            }

            // IsQuadratic is checked in the first non-constant variable; "quardratic_equation"
            // needs exactly one variable.
            var isQuad = eq.IsQuadratic(eq.getVarNoConstants(0));
            if (eq.varList().Count == 1 & isQuad)
            {
                _category.Add("quardratic_equation");
            }

            if (eq.varList().Count == 2)
            {
                if (isQuad || eq.IsQuadratic(eq.getVarNoConstants(1)))
                {
                    _category.Add("quardratic_xyequation");
                    if (!isConic) { _category.Add("quardratic_xyequation_no_conic"); }
                }
            }

            if (eq.PossibleToCompleteThePerfectSquare) _category.Add("eq_solve_by_completingThePerfectSquare");
            if (eq.hasVarInSquareRoot()) _category.Add("hasVarInSqrt");

            if (eq.variableCount == 1 && eq.IsLinear) _category.Add("OneVarLinearEq");
            if (eq.variableNoConstantsCount == 1 && !eq.IsLinear && !eq.HasVarInLogBase(eq.getVarNoConstants(0)))
                _category.Add("OneVarNoneLinearEq");
            // One variable, or one non-constant variable when ln is present, gives OneVarEquation
            // for a true equation whose first variable is not in a log base.
            if (eq.variableCount == 1 || (eq.variableNoConstantsCount == 1 && eq.hasLn)) if (eq.isEquation && !eq.HasVarInLogBase(eq.getVarNoConstants(0))) _category.Add("OneVarEquation");
            if (eq.hasVariable("x")) _category.Add("hasX");
            if (eq.hasVariable("y")) _category.Add("hasY");
            // r or θ appearing in exactly one term gives r_or_tequation.
            if (eq.variableNoConstantsCount == 1)
                if (eq.hasVariable("r") || eq.hasVariable("θ"))
                    if (inPoly.numberOfTermsContainingVar(eq.getVar(0)) == 1) _category.Add("r_or_tequation");
            // x or y appearing in exactly one term gives x_or_yequation, plus graph_x_or_yequation
            // when linear, as in x=4.
            if (eq.variableCount == 1 || (eq.variableCount == 2 && eq.variableNoConstantsCount == 1 && eq.hasLn))
                if (eq.hasVariable("y") || eq.hasVariable("x"))
                    if (inPoly.numberOfTermsContainingVar(eq.getVar(0)) == 1)
                    {
                        _category.Add("x_or_yequation");
                        if (eq.IsLinear)
                            _category.Add("graph_x_or_yequation");
                    }

            if (inPoly.VarListNoConstantsA().Count == 0)
            {
                // ClearCategoriesExcept swaps in a new list that holds at most log_equation.
                ClearCategoriesExcept(_category, new Collection<string> { "log_equation" });
                _category.Add("prove_statment");
            }

            return _category;
        }

        /// <summary>
        /// Works on an explanation tree rather than text and returns its own sorted set, so it
        /// neither reads nor changes the shared list. "unit" is added when Any reports a Unit node,
        /// called with null as its argument.
        /// </summary>
        internal static SortedSet<string> FindCategoryNode(Explanation userProbExplanation, ProductName productInfo)
        {
            var categories = new SortedSet<string>();

            if (userProbExplanation != null && userProbExplanation.Any<Solver.Solver2.Factors.Unit>(null))
            {
                categories.Add("unit");
            }

            return categories;
        }

        /// <summary>
        /// Labels a single fractional term by its numerator and denominator. Each side is taken
        /// from the inside of its first parenthesized factor, or from the whole side when it has no
        /// factors. For (x+1)/(x-2), read as one factor on each side, it gives expr, expr_poly,
        /// oneVar_polynomial, xpoly, single_denom_factor, linear_denom_factor and xExpr.
        /// </summary>
        private static List<string> SetFractionNoVar(CompoundPolyStr inPoly)
        {
            var inPolyFraction = new CompoundExprStr(inPoly.str);
            var numerator = inPolyFraction.numerator.getFactor(0).insideParen;
            var denominator = inPolyFraction.denominator.getFactor(0).insideParen;
            if (inPolyFraction.numerator.FactorCount == 0)
                numerator = new PolyStr(inPolyFraction.numerator.str);
            if (inPolyFraction.denominator.FactorCount == 0)
                denominator = new PolyStr(inPolyFraction.denominator.str);

            if (inPolyFraction.numerator.FactorCount >= 0 || inPolyFraction.denominator.FactorCount >= 0)
            {
                if (numerator.numberOfTerms > 1 || denominator.numberOfTerms > 1)
                {
                    // With an imaginary unit present, a numerator without non-constant variables
                    // resets the list to expr_imag; otherwise expr_withVar and expr are appended.
                    if (numerator.hasImag() || denominator.hasImag())
                    {
                        if (!numerator.hasVariableNoConst)
                            ClearAndAdd("expr_imag");
                        if (numerator.hasVariableNoConst)
                        {
                            _category.Add("expr_withVar");
                            _category.Add("expr");
                        }
                    }
                    else
                    {
                        // Without imaginary parts the list restarts: a single-level fraction is
                        // expr and expr_poly, a nested one is divide.
                        _category.Clear();
                        if (!inPoly.getExpr(0).isMultiLevel)
                        {
                            _category.Add("expr");
                            _category.Add("expr_poly");
                        }
                        else _category.Add("divide");

                        if (inPoly.variableNoConstantsCount == 1 && !inPoly.isFunctionStart())
                        {
                            _category.Add("oneVar_polynomial");
                            if (inPoly.hasVariable("x"))
                                _category.Add("xpoly");
                            if (inPoly.hasVariable("t"))
                                _category.Add("tpoly");
                        }
                    }
                }
                else if (numerator.hasParen && numerator.numberOfTerms == 1 )
                {
                    _category.Clear();
                    if (new CompoundFactorStr(numerator.str).getFactor(0).insideParen.numberOfTerms > 1)
                        _category.Add("expr");
                    else
                        _category.Add("expr");
                }

                else
                {
                    ClearAndAdd("expr");
                }

                // Denominator shape: more than one term gives single_denom_factor, plus
                // linear_denom_factor when linear; parenthesized gives mulitple_factors_in_denom;
                // a single plain term gives single_denom_term.
                if (denominator.numberOfTerms > 1)
                {
                    _category.Add("single_denom_factor");
                    if (new PolyStr(denominator.str).IsLinear)
                    {
                        _category.Add("linear_denom_factor");
                    }
                }
                else if (denominator.hasParen)
                    _category.Add("mulitple_factors_in_denom");
                else if (denominator.numberOfTerms == 1)
                    _category.Add("single_denom_term");
                if (inPoly.hasImagInDenominator())
                    _category.Add("expr_imag");
            }

            // numeric_poly_notrig needs numeric_poly and no trig_expr_no_var label.
            if (!inPoly.hasVariableNoConst)
            {
                _category.Add("numeric_poly");
                if (!HasCategory(_category, "trig_expr_no_var") && HasCategory(_category, "numeric_poly"))
                    _category.Add("numeric_poly_notrig");
            }

            if (inPoly.hasVariable("x") && inPoly.variableNoConstantsCount == 1)
                _category.Add("xExpr");

            if (inPoly.hasPI) _category.Add("simplePiExpr");

            return _category;
        }

        /// <summary>
        /// A single fraction with a variable and without radicals, absolute values, commas,
        /// division signs, trig or logs.
        /// </summary>
        private static bool IsFractionNoVar(CompoundPolyStr inPoly)
        {
            return !inPoly.hasRadical && !inPoly.hasABS && !inPoly.hasComma && inPoly.hasFraction &&
                   !inPoly.hasDivision() && inPoly.hasVariable() && !inPoly.hasTrig && !inPoly.hasLog;
        }

        /// <summary>
        /// Labels a single compound term that holds a radical; FindCategory then always runs
        /// SetOperationsCategories on the result. An input without variables resets the list to
        /// expr before the radical labels are appended.
        /// </summary>
        private static List<string> OneTermRadicalExpressionCategories(CompoundPolyStr inPoly)
        {
            _category.Add("oneVar_polynomial");
            _category.Add("1terms");
            _category.Add("single_expr");

            if (inPoly.hasVariable())
            {
                _category.Add("expr_withVar");
                if (!inPoly.hasMixedNumber())
                    _category.Add("expr_withVar_noMixed");
                if (inPoly.variableNoConstantsCount == 1)
                {
                    if (inPoly.getVarNoConstants(0) == "x")
                        _category.Add("xpoly");
                    if (inPoly.getVarNoConstants(0) == "t")
                        _category.Add("tpoly");
                }
            }
            else
            {
                ClearAndAdd("expr");
            }

            // Radicals can sit inside parenthesized numerator factors, so each factor's inside is
            // checked as well as the whole term.
            var hasInnerFactorWithRadicalDenominator = false;
            var hasInnerFactorWithRadicalNumerator = false;

            var factors = inPoly.getExpr(0).numerator.getFactors();
            foreach (var f in factors)
            {
                var frontTermPoly = new CompoundPolyStr(f.insideParen.str);
                if (frontTermPoly.hasRadicalInDenom())
                    hasInnerFactorWithRadicalDenominator = true;
                if (frontTermPoly.hasRadicalInNum())
                    hasInnerFactorWithRadicalNumerator = true;
            }

            if (inPoly.hasRadicalInDenom() | hasInnerFactorWithRadicalDenominator)
                _category.Add("fraction_RadicalInDen");
            // The single '|' evaluates both sides; a term that is itself a radical also counts as
            // a radical in the numerator.
            if (inPoly.hasRadicalInNum() | hasInnerFactorWithRadicalNumerator || inPoly.isRadical)
            {
                _category.Add("fraction_RadicalInNum");
            }

            _category.Add("rad_expr");

            if (!inPoly.hasVariable())
            {
                _category.Add("constant_radical");
            }

            if (inPoly.isRadicalOnly)
            {
                var radExpr = new RadicalExprStr(inPoly.str);
                // constant_sqrt needs a square root over one positive whole-number term with no
                // variables, fractions or exponents, as in sqrt(8).
                if (radExpr.index == 2 && !inPoly.hasFraction && !inPoly.hasExponent() && !inPoly.hasVariable() &&
                    radExpr.insideRadical().numberOfTerms == 1 && !radExpr.insideRadical().isNegative &&
                    !radExpr.insideRadical().hasFraction)
                {
                    _category.Add("constant_sqrt");
                }
            }

            return _category;
        }

        /// <summary>
        /// Called only for piecewise input. A function evaluation after the piecewise block gives
        /// evaluate_piecewise_function; otherwise piecewise_function.
        /// </summary>
        private static List<string> PiecewiseCategories(CompoundPolyStr inPoly, bool hasPiecewise)
        {
            if (hasPiecewise)
            {
                var isMatchEval = false;
                if (Variables.FunctionEvaluate2.IsMatch(inPoly.str))
                    isMatchEval = new EquationStr(inPoly.str.Replace("<w><N>", "?").Replace("<w>,", "?")
                        .Replace("<w>", "?").Split('?')[1].Replace("<N>", "").Replace("<n>", "")).IsFuncEvalNoRightSide;

                if (isMatchEval)
                    _category.Add("evaluate_piecewise_function");
                else
                {
                    _category.Add("piecewise_function");
                }
            }

            return _category;
        }

        /// <summary>
        /// Appends interval. Square brackets reset the list to interval alone; a union or
        /// intersection appends multi_interval.
        /// </summary>
        private static List<string> IntervalCategories(CompoundPolyStr inPoly)
        {
            _category.Add("interval");
            if (inPoly.str.Contains("[") || inPoly.str.Contains("]"))
            {
                ClearAndAdd("interval");
            }
            else if (inPoly.HasIntersection || inPoly.HasUnion)
            {
                _category.Add("multi_interval");
            }

            return _category;
        }

        /// <summary>
        /// Adds derivative-rule labels. For an equation only the right side is inspected. A
        /// fraction or division gives quotient_rule, and a compound expression gives chain_rule.
        /// product_rule is added once, when some term is a product.
        /// </summary>
        private static List<string> DerivativeChecks(CompoundPolyStr inPoly)
        {
            PolyStr poly = inPoly.isEquation ? new PolyStr((new EquationStr(inPoly.str)).RightSide.str) : new PolyStr(inPoly.str);
            if (poly.hasFraction || poly.hasDivision())
                _category.Add("quotient_rule");
            if (poly.IsCompound)
            {
                _category.Add("chain_rule");
            }

            var totalRight = poly.getExprAlla();
            for (int i = 0; i < totalRight.Count(); i++)
            {
                var expr = poly.getExpr(i);
                var expr2 = new CompoundExprStr(expr.str.TrimStart('*'));
                if (!_category.Contains("product_rule"))
                {
                    // e counts a front coefficient other than 1 or -1 as one more factor. 3(x+1)
                    // gives 1+1=2 factors and (x+1)(x-2) gives 2, so both get product_rule; -(x+1)
                    // gives 1 and does not.
                    var e = (expr2.numerator.frontTerm.isOneorIsNegOne || expr2.numerator.frontTerm.str == " ") ? 0 : 1;
                    if (expr.oper == "*" || expr2.numerator.FactorCount + e > 1)
                    {
                        if (!_category.Contains("product_rule"))
                            _category.Add("product_rule");
                    }
                }
            }

            return _category;
        }

        /// <summary>
        /// Keeps only arithmetic-operation labels, in their original order, and adds
        /// show_evaluate_and_simplify; _category then points to a new list object.
        /// </summary>
        private static List<string> NumericOperations()
        {
            ClearCategoriesExcept(_category, new Collection<string>()
            {
                "addition",
                "division",
                "subtraction",
                "divide",
                "multiplication",
                "add",
                "subtract",
                "multiply",
                "scientific_multiply",
                "scientific_divide",
                "numeric_poly_noExponent",
            });
            _category.Add("show_evaluate_and_simplify");

            return _category;
        } 

        /// <summary>
        /// Subscript brackets become square brackets and a leading plus inside them is dropped, so
        /// "a「+1」" becomes "a[1]".
        /// </summary>
        private static string FixSubscripts(string str)
        {
            return str.Replace("「+", "「").Replace("「", "[").Replace("」", "]");
        }

        /// <summary>
        /// Set symbols become the tag form that the union and intersection tests read.
        /// </summary>
        private static string HackToChangeUnicodeToOlderTagFormat(string str)
        {
            return str.Replace("∪", "<Z>U<z>").Replace("∩", "<Z>X<z>");
        }

        /// <summary>
        /// Main classifier. The early exits are blank input, the thousands-separator or physics
        /// quick check, chemistry-only products and word problems. Without one, statistics and
        /// tagged-input checks run, then one shape branch, then one refinement, then derivative and
        /// domain labels. The result is the shared list itself, or null for blank non-geometry
        /// input and possibly for chemistry-only input.
        /// </summary>
        public static List<string> FindCategory(string userProb, bool checkChem, bool skipThousandsCommaCheck, ProductName productName)
        {
            // Runs first so every later union or intersection test sees the tag form.
            userProb = HackToChangeUnicodeToOlderTagFormat(userProb);

            // The trailing newline goes before the blank test, so a lone newline counts as blank.
            userProb = Variables.EndingNewLine.Replace(userProb, "");
            // Geometry products continue with blank input; others get null, not an empty list.
            if (IsInvalidProb(userProb)
                 && !productName.isGeometry) return null;

            // Besides checking, this call empties the shared list, so each top-level call starts
            // clean; a non-empty result has already been decided.
            if (CategoryQuickCheck(userProb, checkChem, skipThousandsCommaCheck, productName).Count > 0)
                return _category;

            // Chemistry-only products return FindCategChem's result as is. Other chemistry
            // products keep it, or keep the current list when it is null, and go on.
            if (productName.isChemistry & checkChem)
            {
                var chemCategory = FindCategChem(userProb, productName);
                if (productName.IsChemistryOnly())
                    return chemCategory;
                _category = chemCategory ?? _category;
            }

            var swapInternationalCharacters = UpdateUserProb(userProb);
            // A space marks a word problem for all products except economics. word_prob is
            // appended to any chemistry labels already present.
            if (swapInternationalCharacters.Contains(" ") && !productName.isEconomics)
            {
                _category.Add("word_prob");
                return _category;
            }

            // Replaces the list; the statistics check reads the text before the "sen" and
            // trailing-"=" changes.
            if (productName.isStatistics || productName.isFiniteMath)
                _category = CheckCategoriesInStatistics(userProb);

            swapInternationalCharacters = UpdateMixedNumberNotation(swapInternationalCharacters);
            var inPoly = CreatePoly(swapInternationalCharacters);

            // Captured from this first parse, before the subscript and comma rewrites below, and
            // passed on to PolynomialChecks.
            var hasIntersection = inPoly.HasIntersection;

            // Tagged inputs such as sets, shapes, triangles, integrals, limits, scientific
            // notation and combinations are settled by BasicChecks.
            if (_category.Count == 0)
                _category = BasicChecks(inPoly.str);

            // The shape-based classification runs only when no earlier step produced a label.
            if (_category.Count == 0)
            {
                _category = BasicChecks(inPoly.str);
                // The log flag and comma count are taken before the subscript rewrite below.
                var hasLogOrLn = inPoly.hasLogOrLn;
                var delimCount = inPoly.charCount(",");
                inPoly = new CompoundPolyStr(FixSubscripts(inPoly.str));
                // Counts function declaration and evaluation matches, with a minimum of 1.
                var count = Variables.FunctionDeclaration.Matches(inPoly.str).Count +
                          Variables.FunctionDeclaration2.Matches(inPoly.str).Count +
                          Variables.FunctionEvaluate.Matches(inPoly.str).Count +
                          Variables.FunctionEvaluate2.Matches(inPoly.str).Count;
                if (count == 0)
                    count = 1;
                // Commas outside function tags beyond that count mean a list of groups.
                // "(1,2)and(3,4)" has 2 commas against a count of 1, so it becomes "(1,2),(3,4)".
                if (Variables.RemoveCommaInFuncTag.Replace(inPoly.str, "").Split(',').Length - 1 > count)
                {
                    inPoly = new CompoundPolyStr(inPoly.str.Replace(")(", "),(").Replace("),and,(", "),(")
                                .Replace("),and(", "),(").Replace(")and,(", "),(").Replace(")and(", "),("));
                }

                var sys = new EquationSystemStr(inPoly.str);

                // A single entry wrapped in doubled parentheses, with two or more commas and no
                // "=", is unwrapped: "((1,2,3))" becomes "(1,2,3)". It is rebuilt from the
                // normalized text, so the subscript and comma rewrites above are dropped.
                if (delimCount > 1 && !inPoly.hasEqual && sys.equationcount == 1 &&
                    swapInternationalCharacters.StartsWith("((") && swapInternationalCharacters.EndsWith("))"))
                {
                    swapInternationalCharacters = swapInternationalCharacters.Replace("((", "(").Replace("))", ")");
                    inPoly = new CompoundPolyStr(swapInternationalCharacters);
                }
                // These flags are taken before UpdateInputAndFindIfMultipleInput can rewrite the
                // text.
                var hasFunction = Variables.FunctionDeclaration.IsMatch(inPoly.str);
                var isEquation = inPoly.hasEqual;
                var isMatrix = inPoly.hasTag("M") || inPoly.HasMatrix();
                var hasPiecewise = inPoly.hasTag("W");
                var is3DPoint = Is3DPoint(inPoly);

                var mutliInput = UpdateInputAndFindIfMultipleInput(inPoly, sys);
                bool hasMultiInput = mutliInput.HasMultiInput;
                inPoly = mutliInput.NewInpoly;
                sys = mutliInput.Sys;

                // Degree, minute and second notation is labelled only without trig. It also needs
                // no variables, or a single variable starting with "o", like the "o" of the ^o^
                // degree form that CheckUnit strips.
                if (!inPoly.hasTrig)
                {
                    if (Variables.Degrees.IsMatch(inPoly.str) || Variables.Minutes.IsMatch(inPoly.str) ||
                        Variables.Seconds.IsMatch(inPoly.str))
                    {
                        if ((inPoly.variableCount == 1 && inPoly.getVar(0).StartsWith("o")) ||
                            !inPoly.hasVariable())
                        {
                            // A plain degree value without minute marks also gets degree_angle; a
                            // decimal adds decimal_degree_angle.
                            if (!inPoly.str.Contains("'") && !inPoly.str.Contains("''"))
                                _category.Add("degree_angle");
                            _category.Add("degreeMinutesSecondsToDec");
                            if (inPoly.hasDecimal())
                                _category.Add("decimal_degree_angle");
                        }
                    }
                }

                // First matching shape wins, in this order: logs, a single mixed number, matrices,
                // piecewise, several entries, functions, a 3D point, vector arithmetic, two
                // adjacent points, one comma, inequalities, equal signs, then plain expressions.
                // Degree labels from above survive only where the chosen branch appends.
                if (hasLogOrLn && (delimCount == 0 || (hasFunction && delimCount == 1)))
                {
                    _category = SetLogCategories(inPoly, sys, hasFunction, isEquation, hasPiecewise);
                }
                else if (inPoly.numberOfTerms == 1 && inPoly.hasMixedNumber())
                {
                    if (!inPoly.hasPercent)
                        _category.Add("mixed_number_noPercent");
                    else
                        _category = PolynomialChecks(inPoly, hasIntersection, productName);
                    _category.Add("mixed_number");
                }
                else if (isMatrix)
                {
                    _category = MatrixChecks(inPoly, isEquation);
                }
                else if (hasPiecewise)
                {
                    _category = PiecewiseCategories(inPoly, true);
                }
                else if (hasMultiInput)
                {
                    _category = MultipleInputChecks(inPoly, sys, false, productName);
                }
                else if (hasFunction)
                {
                    _category = SetFunctionsCategories(inPoly, hasPiecewise, false, sys);
                }
                else if (is3DPoint)
                {
                    _category.Add("single3dPoint");
                    _category.Add("number_set");
                }
                else if (inPoly.hasVectorArithmetic && delimCount >= 2)
                {
                    if (inPoly.hasLineSegment)
                    {
                        ClearAndAdd("line_segment");
                        _category.Add("vector_arith");
                        _category.Add("two_points");
                    }
                    else
                    {
                        ClearAndAdd("vector_arith");
                    }
                }
                else if (inPoly.str.Contains(")(") && delimCount == 2 && Variables.Point.IsMatch(inPoly.str))
                {
                    ClearAndAdd("two_points");
                }

                else if (delimCount == 1 && !inPoly.str.Contains("[") && !inPoly.str.Contains("]"))
                {
                    _category = SetPointNumberSetOrSolutionSetsCategories(inPoly);
                }
                else if (inPoly.hasInequality)
                {
                    _category = SetInequalityCategories(inPoly);
                }
                else if (inPoly.hasEqual)
                {
                    _category = SetEqualityCategories(inPoly);
                }
                else
                {
                    // && binds tighter than ||, so the term must be compound or a fraction with a
                    // variable in a denominator that is not only a variable, and IsFractionNoVar
                    // must also hold.
                    if (inPoly.numberOfTerms == 1 && (inPoly.isCompound || inPoly.isFraction() &&
                         inPoly.hasVarInDenom() && !inPoly.denomIsVariableOnly()) &&
                        IsFractionNoVar(inPoly))
                    {
                        _category = SetFractionNoVar(inPoly);
                    }
                    else if (inPoly.numberOfTerms == 1 && inPoly.isCompound && inPoly.hasRadical && !inPoly.hasTrig)
                    {
                        _category = OneTermRadicalExpressionCategories(inPoly);
                        _category = SetOperationsCategories(inPoly);
                    }
                    else if (inPoly.str.Contains(":") && !inPoly.hasLimit())
                    {
                        ClearAndAdd("ratio");
                    }
                    else if (!_category.Contains("degreeMinutesSecondsToDec") && !_category.Contains("equation") &&
                             !_category.Contains("function") && !_category.Contains("inequality") && !inPoly.hasComma)
                    {
                        _category = PolynomialChecks(inPoly, hasIntersection, productName);
                    }
                }

                // Refinement stage: intervals, then equations, then fractional-exponent
                // expressions, then function evaluations with an equal sign. Otherwise, for
                // single-entry input, division, fraction and numeric-operation labels are added.
                if ((new EquationStr(inPoly.str)).IsInterval)
                {
                    _category = IntervalCategories(inPoly);
                }
                else if (HasCategory(_category, "equation"))
                {
                    _category = SetEquationCategories(inPoly);
                }
                else if (HasCategory(_category, "expr") && inPoly.hasFracExpNew())
                {
                    _category.Add("fractional_exponent_poly");
                }
                else if (Variables.FunctionEvaluate.IsMatch(inPoly.str) && inPoly.hasEqual)
                {
                    _category.Add("evaluate");
                }

                else if (!hasMultiInput)
                {
                    var poly = new PolyStr(inPoly.str);
                    var realDivision = false;
                    // Division labels are considered only when the expression has a denominator.
                    if (inPoly.getDenominator != "")
                    {
                        foreach (var d in poly.getExprAlla())
                            if (d.numerator.getPower(d.str).str != "")
                                realDivision = true;
                        // divide_poly needs a single term, realDivision, no mixed number, and
                        // division or a fraction; it also needs numeric_poly, or a single term in
                        // the parsed expression. Inequalities are excluded.
                        if ((!inPoly.hasMixedNumber() && (HasCategory(_category, "numeric_poly") &&
                                                          (inPoly.hasDivision() || inPoly.hasFraction)
                                                          || (inPoly.numberOfTerms == 1 && (inPoly.hasDivision() ||
                                                                                            inPoly.hasFraction)))) &&
                            realDivision && poly.numberOfTerms == 1)
                            if (!(new EquationStr(inPoly.str)).IsInequality)
                                _category.Add("divide_poly");
                        if (inPoly.isFraction() && inPoly.hasImagInDenominator())
                            _category.Add("fraction_IInDen");
                    }

                    // fraction_decomposition needs a single term with one variable in the
                    // denominator, and no fractional exponent, log, trig or mixed number;
                    // equations and inequalities are excluded.
                    if (inPoly.hasVarInDenom() && !inPoly.hasFracExpNew() && !inPoly.hasLogOrLn && !inPoly.hasTrig &&
                        !inPoly.hasMixedNumber() && inPoly.variableCount == 1 &&
                        !(new EquationStr(inPoly.str)).IsInequality && !isEquation && inPoly.numberOfTerms == 1)
                    {
                        _category.Add("fraction_decomposition");
                    }

                    // Pure arithmetic is narrowed to operation labels. For 2+3, CheckPolyNoVar has
                    // added numeric_poly and numeric_poly_noExponent and SetOperationsCategories
                    // has added add, so the list shrinks to numeric_poly_noExponent, add and
                    // show_evaluate_and_simplify.
                    if ((HasCategory(_category, "numeric_poly") && poly.numberOfTerms > 1) || ((HasCategory(_category, "subtract") ||
                        HasCategory(_category, "add") || HasCategory(_category, "multiply")) && poly.hasMixedNumber())
                        || (HasCategory(_category, "numeric_poly") && HasCategory(_category, "multiply")
                        && poly.numberOfTerms == 1))
                    {
                        _category = NumericOperations();
                    }

                    // A single expression or two-term input with no non-constant variables, or
                    // with a mixed number, also gets show_evaluate_and_simplify.
                    if (HasCategory(_category, "single_expr") || HasCategory(_category, "2terms"))
                        if (Solver.General.Numeric.Equals(poly.VarListNoConstantsA().Count, 0) ||
                            poly.hasMixedNumber())
                            _category.Add("show_evaluate_and_simplify");
                    // A complex number inside an absolute value is read as a magnitude problem and
                    // replaces the list.
                    if (HasCategory(_category, "complex_number") && HasCategory(_category, "abs_poly"))
                    {
                        ClearAndAdd("show_evaluate_and_simplify");
                        _category.Add("complex_number_magnitude");
                    }
                }

            }

            // Runs even when the main block was skipped; it then inspects the parse built by
            // CreatePoly.
            if (HasCategory(_category, new List<string>() { "expr", "yequals", "function", "polynomial", "rad_expr", "arctrig_poly" }))
            {
                _category = DerivativeChecks(inPoly);
            }

            // Runs on the normalized text, not the rewritten parse, and its return value is the
            // final result.
            _category = CheckDomainCategory(swapInternationalCharacters);
            return _category;
        }

        /// <summary>
        /// Appends function-feature labels for the right side, ending with a term count such as
        /// func_3terms for x^2+2x+1; it returns the shared list.
        /// </summary>
        private static List<string> AddMoreFunctionProperties(FunctionStr func)
        {
            if (func.RightSide.hasVarInDenom())
                _category.Add("func_varindenom");
            if (func.RightSide.hasVarInRadical())
                _category.Add("func_varinradical");
            if (func.RightSide.hasVarInABS())
                _category.Add("func_varinabs");
            if (func.RightSide.hasVarInExp())
                _category.Add("func_varinexp");
            if (func.RightSide.varList().Count <= 1)
                _category.Add("function_one_var");
            if (func.hasSin)
                _category.Add("hasSin");
            if (func.hasCos)
                _category.Add("hasCos");
            if (func.hasTan)
                _category.Add("hasTan");
            if (func.hasRadical)
                _category.Add("hasRadical");

            _category.Add("func_" + func.RightSide.numberOfTerms + "terms");
            return _category;
        }

        private static bool HasCategory(List<string> category, string checkCategory)
        {
            // Exact, case-sensitive match on the label name.
            return category.Contains(checkCategory);
        }

        /// <summary>
        /// True as soon as any one of the given labels is present; false for an empty check list.
        /// </summary>
        private static bool HasCategory(List<string> category, List<string> cats)
        {
            for (var i = 0; i < cats.Count(); i++)
            {
                var cat = cats[i];
                if (category.Contains(cat))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Polar when r is the only variable and neither side is compound, or when exactly r and θ
        /// appear.
        /// </summary>
        private static bool IsPolarEq(EquationStr eqs)
        {
            return (eqs.hasVariable("r") && eqs.varList().Count == 1 && !eqs.LeftSide.isCompound &&
                    !eqs.RightSide.isCompound) ||
                   (eqs.hasVariable("r") && eqs.hasVariable("θ") && eqs.varList().Count == 2);
        }

        /// <summary>
        /// No non-constant variables; the text before the first comma has one more '(' than ')',
        /// and the second piece has one more ')' than '('. "(1,2)" passes; "((1,2))" fails with a
        /// difference of 2. Text without a comma has no second piece to read.
        /// </summary>
        private static bool IsPoint(CompoundPolyStr input)
        {
            var vals = input.str.Split(',');
            return !input.hasVariableNoConst && (CountChars(vals[0], '(') - CountChars(vals[0], ')')) == 1 &&
                   (CountChars(vals[1], ')') - CountChars(vals[1], '(')) == 1;
        }

        private static int CountChars(string input, char ch)
        {
            int cnt = 0;
            foreach (var c in input)
            {
                if (c == ch)
                    cnt++;
            }

            return cnt;
        }

        /// <summary>
        /// Both sides are single terms and exactly one side holds trig, as in sin(x)=1/2.
        /// </summary>
        private static bool IsTrigEqualEq(EquationStr eqs)
        {
            var isTrigEq = false;
            if (eqs.LeftSide.numberOfTerms == 1 && eqs.RightSide.numberOfTerms == 1)
            {
                if ((eqs.LeftSide.hasTrig && !eqs.RightSide.hasTrig) ||
                    (eqs.RightSide.hasTrig && !eqs.LeftSide.hasTrig))
                {
                    isTrigEq = true;
                }
            }

            return isTrigEq;
        }

        /// <summary>
        /// The right side is a list of pairs when, after doubled parentheses collapse and "),("
        /// becomes ';', it has one more comma than semicolons. "(1,2),(3,4)" becomes "(1,2;3,4)": 2
        /// commas and 1 semicolon, so it passes. "(1,2,3)" has 2 commas and 0 semicolons and fails.
        /// </summary>
        private static bool IsRelationEq(CompoundPolyStr inpoly)
        {
            var isRelEq = false;
            var relation =
                new EquationStr(inpoly.str).RightSide.replaceFrontPlus().Replace("((", "(").Replace("))", ")")
                    .Replace("),(", ";");
            if ((new ExprStr(relation).charCount(",") == new ExprStr(relation).charCount(";") + 1))
            {
                isRelEq = true;
            }

            return isRelEq;
        }

        /// <summary>
        /// Left side exactly v and a two-term right side in i and j, as in v=3i+4j.
        /// </summary>
        private static bool IsVectorIjEq(EquationStr eqs)
        {
            return eqs.LeftSide.numberOfTerms == 1 && eqs.LeftSide.replaceFrontPlus() == "v" &&
                   eqs.LeftSide.hasVariable("v") &&
                   eqs.RightSide.numberOfTerms == 2 && eqs.RightSide.hasVariable("i") &&
                   eqs.RightSide.hasVariable("j");
        }

        /// <summary>
        /// Both sides single terms with an exponent on one of them and a variable somewhere, as in
        /// 2^x=8.
        /// </summary>
        private static bool IsEqToLogForm(EquationStr eqs)
        {
            var isEqToLogForm = false;
            if (eqs.hasVariable() && eqs.hasExponent() && eqs.RightSide.numberOfTerms == 1 &&
                eqs.LeftSide.numberOfTerms == 1)
            {
                if (eqs.RightSide.hasExponent() || eqs.LeftSide.hasExponent())
                {
                    isEqToLogForm = true;
                }
            }

            return isEqToLogForm;
        }

        /// <summary>
        /// Rebuilds the list from an equation. Cases: a variable in a denominator, a ratio, polar,
        /// trig, an exponential, a function match, number sets, other equations, and no-variable
        /// statements. It always finishes by appending labels for zero or one on the right and for
        /// each side's term count and radicals.
        /// </summary>
        private static List<string> EquationChecks(CompoundPolyStr inpoly)
        {
            var eqs = new EquationStr(inpoly.str);
            _category.Clear();
            // Any equation containing r gets this label, polar equations included.
            if (inpoly.hasEqual && inpoly.hasVariable("r")) _category.Add("coefficient_of_determination");
            if (eqs.HasVarInDenom())
            {
                _category.Add("rational");
                _category.Add("equation");
                if (!eqs.IsLinear)
                    _category.Add("rational_nonlinear");
            }

            // A colon makes it a ratio equation, and none of the variable cases below apply.
            if (inpoly.str.Contains(":"))
                _category.Add("ratio_eq");
            else if (inpoly.VarListNoConstantsA().Count > 0)
            {
                if (IsPolarEq(eqs))
                {
                    _category.Add("polar");
                    _category.Add("equation");
                }
                else if (eqs.hasTrig)
                {
                    _category.Add("equation");
                    _category.Add("verify_trig");
                    _category.Add("trig_eq");
                    if (IsTrigEqualEq(eqs))
                        _category.Add("trig_equals");
                    if (eqs.hasSin)
                        _category.Add("hasSin");
                    if (eqs.hasCos)
                        _category.Add("hasCos");
                    if (eqs.hasTan)
                        _category.Add("hasTan");
                }
                else if (eqs.LeftSide.numberOfTerms == 1 && eqs.RightSide.numberOfTerms == 1 && eqs.hasVarInExp())
                {
                    _category.Clear();
                    _category.Add("equation");
                    _category.Add("exp_equation");
                    _category.Add("eqToLogForm");
                }
                else if (Variables.Function.IsMatch(inpoly.str))
                {
                    _category.Clear();
                    _category.Add("eval_func_done");
                }
                else if ((new EquationStr(inpoly.str)).IsNumberSet)
                {
                    _category.Add("number_set");
                    if (IsRelationEq(inpoly))
                    {
                        _category.Clear();
                        _category.Add("relation");
                    }
                }
                else
                {
                    _category.Add("equation");
                    if (IsVectorIjEq(eqs))
                        _category.Add("vector_i_j");
                    else if (IsEqToLogForm(eqs))
                        _category.Add("eqToLogForm");
                }
            }
            else
            {
                // Without variables the equation is a statement to prove, unless it starts like a
                // function.
                if (!Variables.FunctionStart.IsMatch(inpoly.str))
                {
                    _category.Add("prove_statment");
                }

                if (inpoly.hasExponent())
                    _category.Add("exp_equation_novar");
            }

            if (HasCategory(_category, "equation") && inpoly.hasVariable("z"))
                _category.Add("equation_containZ");
            // More than two non-constant variables in one equation, without trig or commas, resets
            // the list; the side labels below are still appended.
            if (new EquationSystemStr(inpoly.str).variableNoConstantsCount > 2 && inpoly.isEquation &&
                new EquationSystemStr(inpoly.str).equationcount == 1 && !inpoly.hasTrig && !inpoly.hasComma)
            {
                _category.Clear();
                _category.Add("three_vars_one_eq");
            }

            if (eqs.RightSide.isZero())
                _category.Add("right_side_equation_zero");
            if (eqs.RightSide.isOne())
                _category.Add("right_side_equation_one");

            // For example, 2x+1=5 adds leftside_terms_2 and rightside_terms_1, if the left side
            // parses as two terms.
            _category.Add("leftside_terms_" + eqs.LeftSide.numberOfTerms);
            _category.Add("rightside_terms_" + eqs.RightSide.numberOfTerms);
            if (eqs.LeftSide.hasRadical)
                _category.Add("leftside_radical");
            if (eqs.RightSide.hasRadical)
                _category.Add("rightside_radical");
            return _category;
        }
        /// <summary>
        /// Labels a single number. Pi or percent outside trig and precalculus products reduce the
        /// list to show_evaluate_and_simplify. A percent replaces number with percent. Exponents,
        /// factorials and percents skip the fraction and integer labels. Fractions return early.
        /// </summary>
        private static List<string> CheckOneNumericTerm(CompoundPolyStr inpoly, ProductName productName)
        {
            _category.Add("number");
            if (!inpoly.hasPI && !inpoly.hasPercent)
                _category.Add("number_noPi");
            else if (!productName.isTrigonometry && !productName.isPreCalculus)
            {
                ClearAndAdd("show_evaluate_and_simplify");
                if (!inpoly.hasVarInABS())
                    _category.Add("numeric_poly_notrigOrABS");
            }

            if (inpoly.hasPercent || inpoly.hasFactorial || inpoly.hasExponent())
            {
                if (inpoly.hasPercent)
                {
                    _category.Add("percent");
                    _category.Remove("number");
                }
            }
            else
            {
                // Fractions and divisions return early, so they never reach the integer labels.
                if (inpoly.hasDivision() || inpoly.hasFraction)
                {
                    if (!inpoly.hasMixedNumber())
                    {
                            // Counts ÷ signs (CreatePoly has already turned any '?' in the input
                            // into 'q'); two or more mean a chain of divisions, which gets no
                            // division label.
                            if (inpoly.str.Replace("÷", "?").Count(c => c == '?') < 2)
                                //too many division symbol
                                _category.Add("division");
                        string num = inpoly.getExpr(0).numerator.str;
                        string den = inpoly.getExpr(0).denominator.str;
                        if (!(new ExprStr(num)).hasConstant && !(new ExprStr(den)).hasConstant)
                        {
                            var numVal = inpoly.getExpr(0).numerator.toDecimal();
                            var denVal = inpoly.getExpr(0).denominator.toDecimal();
                            // Proper or improper is decided on decimal values: 3/4 gives 0.75, so
                            // 3 ≤ 4 is proper; 7/4 is improper; 4/4 counts as proper because of ≤.
                            if (inpoly.getExpr(0).IsFraction && !inpoly.hasDivision())
                            {
                                _category.Add("fraction");
                                if (numVal <= denVal)
                                    _category.Add("properFraction");
                                else if (numVal > denVal)
                                    _category.Add("improperFraction");
                            }
                        }
                        else if (inpoly.getExpr(0).IsFraction && !inpoly.hasDivision())
                        {
                            _category.Add("fraction");
                        }

                        return _category;
                    }
                }

                // Plain numbers that were not turned into evaluate-and-simplify and hold no pi get
                // the number-property labels.
                if (!_category.Contains("show_evaluate_and_simplify") && !inpoly.hasPI)
                {
                    _category.Add("number_simp");
                    _category.Add("whole_numberProperty");

                    if (inpoly.hasDecimal())
                    {
                        // Decimals outside [-1, 1] also get decimal_toMixed: 2.5 does, 0.5 does
                        // not.
                        if (new ExprStr(inpoly.str).toDecimal() < -1 || new ExprStr(inpoly.str).toDecimal() > 1)
                        {
                            _category.Add("decimal_toMixed");
                        }
                        _category.Add("decimal");
                    }
                    else if (!inpoly.hasConstant && Convert.ToInt64(inpoly.str) < 11 && Convert.ToInt64(inpoly.str) >= 2)
                    {
                        _category.Add("numberNoConstant");
                    }

                    if (!inpoly.hasDecimal())
                        _category.Add("integer");
                }
            }

            return _category;
        }

        private static bool IsOneNumericTerm(CompoundPolyStr inpoly)
        {
            // One term without non-constant variables, compound factors, an equal sign or trig.
            return inpoly.numberOfTerms == 1 && !inpoly.hasVariableNoConst && !inpoly.isCompound && !inpoly.hasEqual &&
                   !inpoly.hasTrig;
        }

        /// <summary>
        /// Labels two-number arithmetic. Both numbers below 10 get nothing, unless there is a
        /// decimal, because single-digit sums are left to other labels. 12-5 gives subtraction when
        /// 5 &lt; 12; 12*3 gives multiplication; 12+3 gives addition; 3-5 gives nothing.
        /// </summary>
        private static List<string> CheckTwoNumericTermsNoFractions(CompoundPolyStr inpoly)
        {
            double val1 = 0, val2 = 0;
            bool bothNumbers = false;
            if (!inpoly.getExpr(0).numerator.frontTerm.valu.hasExp())
            {
                val1 = inpoly.getExpr(0).numerator.frontTerm.valu.ToDouble();
                if (!inpoly.getExpr(1).numerator.frontTerm.valu.hasExp())
                {
                    // The second value is read as an absolute value, so in 12-5 it is 5 and the
                    // subtraction test compares 5 with 12.
                    val2 = double.Parse(inpoly.getExpr(1).numerator.frontTerm.valu.abs());
                    bothNumbers = true;
                }
            }

            if (!(val1 < 10 && val2 < 10 && bothNumbers) || inpoly.hasDecimal())
            {
                if (!inpoly.hasParen && !inpoly.hasABS && !inpoly.hasRadical && !inpoly.hasTrig)
                {
                    if (inpoly.getExpr(1).isNegative)
                    {
                        if (val2 < val1)
                            _category.Add("subtraction");
                    }
                    else if (inpoly.getExpr(1).oper == "*" && !inpoly.hasExponent() && !inpoly.hasRadical &&
                             !inpoly.hasDivision())
                    {
                        _category.Add("multiplication");
                    }
                    else if (!inpoly.hasMixedNumber() && inpoly.getExpr(0).oper != "-" &&
                             inpoly.getExpr(1).oper != "-" &&
                             !inpoly.hasParen && inpoly.getExpr(1).oper != "*" && !inpoly.hasExponent() &&
                             !inpoly.hasLog &&
                             !inpoly.hasPI && !inpoly.hasRadical && !inpoly.hasVariable() && !inpoly.hasDivision() &&
                             !inpoly.hasFraction && inpoly.getExpr(1).oper == "+")
                    {
                        _category.Add("addition");
                    }
                }
            }

            return _category;
        }

        /// <summary>
        /// Two terms with no fractions or percents, and not both a negative second term and a
        /// division.
        /// </summary>
        private static bool IsTwoNumericTermsNoFractions(CompoundPolyStr inpoly)
        {
            return inpoly.numberOfTerms == 2 && !inpoly.hasFraction && !inpoly.hasPercent &&
                   (!inpoly.getExpr(1).isNegative || !inpoly.hasDivision());
        }

        private static bool IsComplexNum(CompoundPolyStr inpoly)
        {
            // The only variable is i, so the input is a complex number such as 3+2i.
            return inpoly.varList().Count == 1 && inpoly.getVar(0) == "i";
        }

        /// <summary>
        /// Sorts each term into a kind: a constant integer, a k·x term with coefficient 1, an x^2
        /// term, a lone k or c, or an x term. x^2+kx+9 gives k_trinomial and x^2+6x+c gives
        /// perfect_trinomial.
        /// </summary>
        private static List<string> CheckTrinomial(CompoundPolyStr inpoly)
        {
            bool hasNum = false, hasX = false, hasKX = false, hasXsq = false, hasK = false;
            foreach (var term in inpoly.getExprAll())
            {
                if (term.isInt())
                {
                    hasNum = true;
                    continue;
                }

                // The degree is taken before the branch tests, and the x^2 test runs before the k
                // or c test, so a squared term is never read as a constant.
                var order = new PolyStr(term.str).FindDegreeLagrange("x", 2);
                if (term.variableNoConstantsCount == 2 && term.str.ToLower().Contains("k") && term.str.ToLower().Contains("x"))
                {
                    if (!term.numerator.hasExponent() &&
                        term.numerator.frontTerm.valu.str.TrimStart('-').TrimStart('+') == "1")
                    {
                        hasKX = true;
                    }
                }
                else if (term.variableNoConstantsCount == 1 && term.hasVariable("x") && order == 2)
                {
                    hasXsq = true;
                }
                else if (term.variableNoConstantsCount == 1 &&
                         (term.str.ToLower().Contains("k") || term.str.ToLower().Contains("c")) &&
                         term.numerator.frontTerm.valu.str.TrimStart('-').TrimStart('+') == "1")
                {
                    hasK = true;
                    continue;
                }
                else if (term.variableNoConstantsCount == 1 && term.hasVariable("x") && order == 1)
                {
                    hasX = true;
                    continue;
                }
            }

            if (hasNum && hasXsq && hasKX)
            {
                _category.Add("k_trinomial");
            }

            if (hasX && hasXsq && hasK)
            {
                _category.Add("perfect_trinomial");
            }

            return _category;
        }

        private static bool IsSimpleTrinomialContainXAndCorK(CompoundPolyStr inpoly)
        {
            // Exactly three non-compound terms in x and in c or k, as in x^2+6x+c; CheckTrinomial
            // then decides the labels.
            var isTrinomialKOrC = false;
            if (inpoly.hasVariable("x"))
                if (inpoly.hasVariable("c") || inpoly.hasVariable("k"))
                {
                    if (inpoly.numberOfTerms == 3 && !inpoly.isCompound)
                    {
                        isTrinomialKOrC = true;
                    }
                }

            return isTrinomialKOrC;
        }

        private static bool IsIjVector(CompoundPolyStr inpoly)
        {
            return inpoly.numberOfTerms == 2 && inpoly.varList().Count == 2 && inpoly.hasVariable("i") &&
                   inpoly.hasVariable("j");
        }

        /// <summary>
        /// Labels inputs without variables. Single numbers and mixed numbers go to
        /// CheckOneNumericTerm; multi-term arithmetic gets evaluation, operation, radical and
        /// division labels. Fraction labels are added last, unless evaluate-and-simplify was chosen
        /// or pi appears.
        /// </summary>
        private static List<string> CheckPolyNoVar(CompoundPolyStr inpoly, ProductName productName)
        {
            _category.Add("numeric_poly");
            if (!inpoly.hasTrig)
                _category.Add("numeric_poly_notrig");
            _category.Add("polynomial_novariables");
            _category.Add("novariables");
            if (IsOneNumericTerm(inpoly) || inpoly.hasMixedNumber())
            {
                _category = CheckOneNumericTerm(inpoly, productName);
                if (!inpoly.hasExponent() && !inpoly.hasDivision() && !inpoly.hasRadical)
                {
                    _category.Add("numeric_poly_noExponent");
                }
            }
            else if (inpoly.numberOfTerms > 1)
            {
                _category.Add("evalTerms");
                if (!inpoly.hasExponent() && !inpoly.hasDivision() && !inpoly.hasRadical)
                    _category.Add("numeric_poly_noExponent");
                if (IsTwoNumericTermsNoFractions(inpoly))
                    _category = CheckTwoNumericTermsNoFractions(inpoly);
                if (inpoly.hasRadical)
                    _category.Add("simplifyRadical");
                // Replacing ÷ with + tests whether the input is one number divided by another:
                // "12÷-4" becomes "12+4", two terms.
                if (inpoly.hasDivision() && new PolyStr(inpoly.str.Replace("÷-", "+").Replace("÷+", "+")
                        .Replace("÷", "+")).numberOfTerms == 2)
                {
                    _category.Add("divide");
                }
            }

            if (!_category.Contains("show_evaluate_and_simplify") && !inpoly.hasPI)
            {
                if (inpoly.isFraction())
                {
                    _category.Add("fraction");
                    _category.Add("number");
                    if (!inpoly.hasPercent)
                        _category.Add("number_noPi");
                }

                // The same test for a single term, so "12÷4" gets divide.
                if (inpoly.numberOfTerms == 1 && inpoly.hasDivision() && new PolyStr(inpoly.str.Replace("÷-", "+")
                        .Replace("÷+", "+").Replace("÷", "+")).numberOfTerms == 2)
                {
                    _category.Add("divide");
                }
            }

            return _category;
        }

        /// <summary>
        /// A single power of a two-term group with coefficient 1 and a positive exponent other than
        /// 1: (x+2)^5 qualifies; 3(x+2)^5 and (x+2)^-1 do not.
        /// </summary>
        private static bool IsBinomialTheorem(CompoundPolyStr inpoly)
        {
            var isBinomTheorem = false;
            if (inpoly.numberOfTerms == 1)
            {
                var cmplExpr = new CompoundExprStr(inpoly.str);
                if (!cmplExpr.IsFraction && cmplExpr.numerator.FactorCount == 1 && cmplExpr.numerator.frontTerm.isOne &&
                    !cmplExpr.hasRadical && !cmplExpr.hasABS)
                {
                    var factor = cmplExpr.numerator.getFactor(0);
                    if (factor.power.isNotOne && !factor.power.isNegative && factor.insideParen.numberOfTerms == 2)
                    {
                        isBinomTheorem = true;
                    }
                }
            }

            return isBinomTheorem;
        }

        /// <summary>
        /// Two non-compound terms in one variable, or in two variables when one is c, give
        /// binomial. Powers 1 and 2 of the first non-constant variable, in either order, add
        /// binomial_to_completeTheSquare: x^2+6x qualifies, x^3+x does not.
        /// </summary>
        private static List<string> CheckBinomial(CompoundPolyStr inpoly)
        {
            var normalizedVarList = inpoly.getVarNoConstants(0);
            if (inpoly.numberOfTerms == 2)
            {
                if (inpoly.varList().Count == 1 || (inpoly.varList().Count == 2 && inpoly.hasVariable("c")))
                {
                    if (!inpoly.isCompound)
                    {
                        _category.Add("binomial");
                        var powDegree1 = inpoly.getExpr(0).numerator.frontTerm.getPower(normalizedVarList);
                        var powDegree2 = inpoly.getExpr(1).numerator.frontTerm.getPower(normalizedVarList);

                        if ((powDegree1.isOne() && powDegree2.isSquared()) ||
                            (powDegree1.isSquared() && powDegree2.isOne()))
                        {
                            _category.Add("binomial_to_completeTheSquare");
                        }
                    }
                }
            }

            return _category;
        }

        /// <summary>
        /// Reads a unit from the text; the first match wins. Unit letters parse as variables, so
        /// the variable count is part of each test: "12ft" has the two variables f and t and gives
        /// feet. "in" is looked for after removing "sin". "m" must end the text and "mm" must be
        /// absent.
        /// </summary>
        private static List<string> CheckUnit(CompoundPolyStr inpoly)
        {
            if (inpoly.VarListNoConstantsA().Count == 1 && inpoly.getVar(0) == "g")
            {
                _category.Add("grams");
            }
            else if (inpoly.str.EndsWith("rpm"))
            {
                _category.Add("rpm");
            }
            else if (inpoly.str.Contains("ft") && inpoly.VarListNoConstantsA().Count == 2)
            {
                _category.Add("feet");
            }
            else if (inpoly.str.Replace("sin", "").Contains("in") && inpoly.VarListNoConstantsA().Count == 1)
            {
                _category.Add("inches");
            }
            else if (inpoly.str.Contains("mi") && inpoly.VarListNoConstantsA().Count == 1)
            {
                _category.Add("miles");
            }
            else if (inpoly.str.Contains("km") && inpoly.VarListNoConstantsA().Count == 2)
            {
                _category.Add("kilometers");
            }
            else if (inpoly.str.EndsWith("m") && inpoly.VarListNoConstantsA().Count == 1 && !(inpoly.str.Contains("mm")))
            {
                _category.Add("meters");
            }
            else if (inpoly.str.Contains("oz") && inpoly.VarListNoConstantsA().Count == 2)
            {
                _category.Add("ounces");
            }
            else if (inpoly.str.Contains("lbs"))
            {
                _category.Add("pounds");
            }
            else if (inpoly.str.Contains("yds"))
            {
                _category.Add("yards");
            }
            else if (inpoly.str.EndsWith("f") && inpoly.VarListNoConstantsA().Count == 1)
            {
                _category.Add("faren");
            }
            else if (inpoly.str.EndsWith("c") && inpoly.VarListNoConstantsA().Count == 1)
            {
                _category.Add("celsius");
            }
            else if (!inpoly.hasTrig && Variables.Degrees.IsMatch(inpoly.str))
            {
                _category.Clear();
                _category.Add("degree_angle");
                if (new CompoundPolyStr(inpoly.str.Replace("^o^", "").Replace("^o", "").Replace("°", ""))
                        .variableCount == 0 && inpoly.hasDecimal())
                    _category.Add("decimal_degree_angle");
            }

            return _category;
        }

        /// <summary>
        /// Appends lower-case feature labels without checking for duplicates, so a second call
        /// repeats them.
        /// </summary>
        private static List<string> CheckTopicOrderingCat(CompoundPolyStr inpoly)
        {
            if (inpoly.hasVarInRadical())
                _category.Add("hasvarinradical");
            if (inpoly.hasRadical)
                _category.Add("hasradical");
            if (inpoly.hasConstant)
                _category.Add("hasconstant");
            if (inpoly.hasVarInExp())
                _category.Add("hasvarinexp");
            if (inpoly.hasDecimal())
                _category.Add("hasdecimal");
            if (inpoly.isCompound)
                _category.Add("iscompound");
            if (inpoly.hasVarInDenom())
                _category.Add("hasvarindenom");
            return _category;
        }

        /// <summary>
        /// Labels one-term inputs. A radical without trig gives approx_root; otherwise the term may
        /// be a binomial power. Trig without variables is a numeric trig expression. Trig with a
        /// variable in the denominator may need rationalizing.
        /// </summary>
        private static List<string> CheckOneTermPolynomial(CompoundPolyStr inpoly)
        {
            if (inpoly.hasRadical && !inpoly.hasTrig)
            {
                _category.Add("approx_root");
            }
            else if (IsBinomialTheorem(inpoly))
            {
                _category.Add("binomial_theorem");
            }

            if (inpoly.hasTrig)
            {
                if (inpoly.VarListNoConstantsA().Count == 0)
                {
                    _category.Add("trig_expr_no_var");
                    _category.Add("numeric_poly");
                    if (!(HasCategory(_category, "trig_expr_no_var")) && HasCategory(_category, "numeric_poly"))
                        _category.Add("numeric_poly_notrig");
                    // trig_expr_no_arc_or_var needs no inverse trig function.
                    if (!inpoly.HasInverseTrig())
                        _category.Add("trig_expr_no_arc_or_var");
                }
                else if (inpoly.hasVarInDenom())
                {
                    // The first denominator factor must be two terms with a 1 in either place, as
                    // in 1+sin(x).
                    var factor = inpoly.getExpr(0).denominator.getFactor(0).insideParen;
                    if (factor.numberOfTerms == 2)
                        if (factor.getExpr(0).isOne() || factor.getExpr(1).isOne())
                            _category.Add("rationalize_denominator");
                }
            }
            return _category;
        }

        /// <summary>
        /// Labels multi-term polynomials: reordering, i/j vectors and binomials for two terms, and
        /// trinomials in x with c or k.
        /// </summary>
        private static List<string> CheckMoreThanOneTermPolynomial(CompoundPolyStr inpoly)
        {
            if ((inpoly.VarListNoConstantsA().Count > 0 && !HasCategory(_category, "single_expr")) ||
                new PolyStr(inpoly.str.Replace("MIXED", "")).variableCount > 0)
            {
                // Mixed-number markers are stripped first so their letters do not count as
                // variables; without variables nothing needs reordering.
                if (new PolyStr(inpoly.str.Replace("MIXED", "").Replace("mixed", "")
                        .Replace("Delim", "").Replace("END", "")).variableCount > 0)
                {
                    _category.Add("standard_polynomial_to_reorder");
                }
            }

            if (inpoly.numberOfTerms == 2)
            {
                if (inpoly.varList().Count == 2)
                {
                    if (IsIjVector(inpoly))
                        _category.Add("vector_i_j");
                }
                else if (inpoly.varList().Count == 1)
                {
                    _category = CheckBinomial(inpoly);
                }
            }
            else if (IsSimpleTrinomialContainXAndCorK(inpoly))
            {
                _category = CheckTrinomial(inpoly);
            }
            return _category;
        }

        /// <summary>
        /// Three or more plain numeric terms with no products, exponents, percents, parentheses or
        /// compound factors, so a sum such as 1+2+3 qualifies.
        /// </summary>
        private static bool IsSimpleSequence(List<string> category, CompoundPolyStr inpoly)
        {
            var isSimpleSequence = false;
            if (HasCategory(category, "numeric_poly") && inpoly.numberOfTerms >= 3 &&
                !inpoly.isCompound && !inpoly.hasPercent && !inpoly.hasExponent() &&
                !inpoly.hasVariableNoConst && !inpoly.str.Contains("*") && inpoly.parenDepth == 0)
            {
                isSimpleSequence = true;
            }
            return isSimpleSequence;
        }

        /// <summary>
        /// Labels single-term and polynomial inputs that have no union or intersection. Other
        /// shapes go to complex trig, multi-term expressions with a variable in a denominator,
        /// equations, or division; division is classified again after ÷ is replaced by '/'.
        /// </summary>
        private static List<string> CheckPolyNoUnionOrIntersection(CompoundPolyStr inpoly, ProductName productName)
        {
            // A two-term product counts as one term here.
            if (inpoly.numberOfTerms == 1 || (inpoly.numberOfTerms == 2 && inpoly.str.Contains("*")))
            {
                _category = CheckOneTermPolynomial(inpoly);
                if (inpoly.VarListNoConstantsA().Count > 0)
                {
                    if (inpoly.hasRadical)
                        _category.Add("single_radical");
                    else
                        _category.Add("single_expr");
                }

                // Units are only looked for in single expressions.
                if (_category.Contains("single_expr"))
                {
                    _category = CheckUnit(inpoly);
                }
            }

            if (inpoly.isPolynomial && !inpoly.isFunctionStart())
            {
                if (inpoly.variableCount >= 1 && !inpoly.hasMixedNumber() && !inpoly.hasPI)
                {
                    _category.Add("standard_polynomial");
                    if (inpoly.numberOfTerms > 1)
                    {
                        _category.Add("standard_poly_multiple_expr");
                    }
                }

                // IsQuadratic uses the first variable; quadratic_polynomial_twoTermsHasVar needs
                // two terms holding that variable, so x^2+5x+6 gets it and x^2+4 does not.
                if (new PolyStr(inpoly.str).IsQuadratic(inpoly.getVar(0)))
                {
                    if (inpoly.variableCount == 1)
                    {
                        _category.Add("quadratic_polynomial");
                    }

                    var varStr = inpoly.getVarNoConstants(0);
                    if (inpoly.variableCount == 1 && inpoly.numberOfTermsContainingVar(varStr) == 2)
                    {
                        _category.Add("quadratic_polynomial_twoTermsHasVar");
                    }

                    if (inpoly.variableNoConstantsCount == 2)
                    {
                        bool hasQuadVal = false, hasLinearVal = false;
                        var vr = "";

                        foreach (var term in inpoly.getExprAll())
                        {
                            var order = new PolyStr(term.str).FindDegreeLagrange(vr, 2);
                            if (order == 2)
                                hasQuadVal = true;
                            if (order == 1)
                                hasLinearVal = true;
                        }

                        // complete_square needs both a degree-2 term and a degree-1 term among the
                        // terms.
                        if (hasLinearVal & hasQuadVal)
                            _category.Add("complete_square");
                    }
                }
                
                if (inpoly.numberOfTerms == 1)
                {
                    _category = CheckOneTermPolynomial(inpoly);
                }
                else
                {
                    _category = CheckMoreThanOneTermPolynomial(inpoly);
                }

                // A single non-constant variable n reads as a given sequence formula.
                if (inpoly.VarListNoConstantsA().Count == 1 && inpoly.getVar(0) == "n")
                {
                    _category.Add("sequence_given");
                }
            }
            else if (inpoly.hasImag() && inpoly.hasTrig)
            {
                _category.Clear();
                _category.Add("complex_trig");
            }
            else if (inpoly.numberOfTerms >= 2 && inpoly.hasVarInDenom())
            {
                _category.Add("twoormore_expr_denom");
            }
            else if (inpoly.hasEqual)
            {
                _category.Clear();
                _category.Add("equation");
            }
            else if (inpoly.hasDivision())
            {
                // The nested call goes through the default overload, so it empties the shared
                // list, and its result replaces the labels gathered here.
                _category = FindCategory(inpoly.str.Replace("÷", "/"), productName);
            }

            return _category;
        }

        /// <summary>
        /// True when every term after the first has the given operator; a single-term input gives
        /// true, so callers pair it with a term-count test. "2+3+4" with "+" gives true; "2+3-4"
        /// gives false.
        /// </summary>
        public static bool HasSameOperForAllTerms(CompoundPolyStr inpoly, string oper)
        {
            var hasSameOper = true;
            var indexr = 0;
            foreach (var term in inpoly.getExprAll())
            {
                if (indexr != 0)
                {
                    if (oper == "-")
                    {
                        if (term.oper != "-")
                        {
                            hasSameOper = false;
                        }
                    }
                    else if (oper == "+")
                    {
                        if (term.oper != "+")
                        {
                            hasSameOper = false;
                        }
                    }
                    else if (oper == "*")
                    {
                        if (term.oper != "*")
                        {
                            hasSameOper = false;
                        }
                    }
                }

                indexr++;
            }

            return hasSameOper;
        }

        /// <summary>
        /// True when some compound term has a factor, in its numerator or otherwise its
        /// denominator, that is a constant multi-term group such as (2+3), or a radical over one
        /// such as sqrt(2+7). 4(2+3) gives true; 4(x+3) gives false.
        /// </summary>
        public static bool HasCompoundWithSimpleAdditionOrSubtraction(CompoundPolyStr inpoly)
        {
            var hasComplexMultiFactor = false;
            foreach (var term in inpoly.getExprAll())
            {
                if (term.IsCompound)
                {
                    foreach (var factor in term.numerator.getFactors())
                    {
                        if (factor.insideParen.numberOfTerms > 1 && !factor.hasVariable() && !factor.hasRadical)
                        {
                            hasComplexMultiFactor = true;
                            // break leaves only the factor loop; the term loop goes on, but the
                            // flag stays true.
                            break;
                        }

                        if (factor.hasRadical)
                        {
                            var inp = new RadicalExprStr(factor.str).insideRadical();
                            if (inp.numberOfTerms > 1 && !inp.hasVariable())
                            {
                                hasComplexMultiFactor = true;
                                break;
                            }
                        }
                    }

                    if (!hasComplexMultiFactor)
                        foreach (var factor in term.denominator.getFactors())
                        {
                            if (factor.insideParen.numberOfTerms > 1 && !factor.hasVariable() && !factor.hasRadical)
                            {
                                hasComplexMultiFactor = true;
                                break;
                            }

                            if (factor.hasRadical)
                            {
                                var inp = new RadicalExprStr(factor.str).insideRadical();
                                if (inp.numberOfTerms > 1 && !inp.hasVariable())
                                {
                                    hasComplexMultiFactor = true;
                                    break;
                                }
                            }
                        }
                }
            }

            return hasComplexMultiFactor;
        }

        /// <summary>
        /// Adds operation labels in place; callers may ignore the return value because it is the
        /// shared list. Products, scientific-notation products and quotients are labelled only
        /// without trig, absolute values, mixed numbers or commas. add or subtract come from the
        /// second block.
        /// </summary>
        private static List<string> SetOperationsCategories(CompoundPolyStr inpoly)
        {
            if (!inpoly.hasTrig && !inpoly.hasABS && !inpoly.hasMixed() && !inpoly.hasComma)
            {
                if (inpoly.numberOfTerms > 1)
                {
                    // Multi-term products get multiply only when no add or subtract label exists
                    // yet and no factor is a constant sum.
                    if (!HasCategory(_category, "add") && !HasCategory(_category, "subtract") &&
                        HasSameOperForAllTerms(inpoly, "*") && !HasCompoundWithSimpleAdditionOrSubtraction(inpoly))
                    {
                        _category.Add("multiply");
                    }
                    else if (inpoly.numberOfTerms == 2 && inpoly.getExpr(0).isScientific() &&
                             inpoly.getExpr(1).isScientific() &&
                             inpoly.getExpr(1).oper == "*")
                    {
                        _category.Add("scientific_multiply");
                    }
                }
                else if (inpoly.numberOfTerms == 1 && !inpoly.isFraction() && !inpoly.isRadical &&
                         inpoly.isCompound &&
                         !HasCompoundWithSimpleAdditionOrSubtraction(inpoly) && !inpoly.hasDivision())
                {
                    // A single compound term is a product when its coefficient is not 1 and it is
                    // not a fraction, or when it has more than one factor; constants also get
                    // multiplication.
                    if ((!inpoly.getExpr(0).numerator.frontTerm.isOne && !inpoly.getExpr(0).IsFraction) ||
                        inpoly.getExpr(0).numerator.FactorCount > 1)
                    {
                        _category.Add("multiply");
                        if (!inpoly.hasVariable() && !inpoly.hasRadical)
                            _category.Add("multiplication");
                    }
                    else if (inpoly.hasVariableNoConst && inpoly.getExpr(0).hasExp)
                    {
                        _category.Add("multiply");
                    }
                }
                else if (inpoly.numberOfTerms == 1 && inpoly.hasFraction && (new ExprStr(inpoly.getNumerator))
                             .isScientific() &&
                         (new ExprStr(inpoly.getDenominator)).isScientific())
                {
                    _category.Add("scientific_divide");
                }
                else if (inpoly.numberOfTerms == 1 && !inpoly.getExpr(0).IsFraction &&
                         inpoly.getExpr(0).numerator.FactorCount == 2 && (new ExprStr(inpoly.getNumerator)).isScientific())
                    _category.Add("scientific_multiply");
            }

            // && binds tighter than ||, so the last clause needs both one non-constant variable
            // and the same degree in every term. 3x+5x qualifies through it; 3x+5 does not, unless
            // another clause holds.
            if (!inpoly.hasABS && !HasCompoundWithSimpleAdditionOrSubtraction(inpoly))
                if (inpoly.HasMixedNumberNoVariable || inpoly.hasFraction || !inpoly.hasVariableNoConst ||
                    inpoly.hasTrig || inpoly.getExpr(0).IsCompound || inpoly.variableNoConstantsCount == 1 &&
                    inpoly.HasSameDegreeForEveryExpr(inpoly.varListNoConstants(0)))
                {
                    if (HasSameOperForAllTerms(inpoly, "+") && inpoly.numberOfTerms > 1)
                    {
                        _category.Add("add");
                    }
                    else if (HasSameOperForAllTerms(inpoly, "-") && inpoly.numberOfTerms >= 2 && !inpoly.hasDivision())
                    {
                        _category.Add("subtract");
                    }
                }

            return _category;
        }

        /// <summary>
        /// Labels plain polynomial and numeric expressions. Numeric input goes through
        /// CheckPolyNoVar; a variable with union or intersection returns early. Complex numbers
        /// reset the list, then come the general polynomial checks, sequences, absolute values, a
        /// term count, topic-ordering or variable labels, and polynomial, single-variable and
        /// operation labels.
        /// </summary>
        private static List<string> PolynomialChecks(CompoundPolyStr inpoly, bool hasIntersection, ProductName productName)
        {
            // A lone "E" skips the analysis block and only gets the labels that follow it.
            if (inpoly.replaceFrontPlus() != "E")
            {
                if (inpoly.hasFracExpNew())
                {
                    _category.Add("fractional_exponent_poly");
                }

                if (inpoly.HasMixedNumberNoVariable || (!inpoly.hasVariableNoConst && !inpoly.hasComma))
                {
                    _category = CheckPolyNoVar(inpoly, productName);
                    // Numeric input with pi that was turned into evaluate-and-simplify returns
                    // before any other label is added.
                    if (_category.Contains("show_evaluate_and_simplify") && inpoly.hasPI)
                        return _category;
                }
                else
                {
                    // Unions and intersections with variables return before the term-count label.
                    if (inpoly.HasUnion | hasIntersection) return _category;
                }

                if (IsComplexNum(inpoly))
                {
                    _category.Clear();
                    _category.Add("complex_number");
                    if (inpoly.hasImagInDenominator())
                        _category.Add("expr_imag");
                }

                _category = CheckPolyNoUnionOrIntersection(inpoly, productName);

                if (IsSimpleSequence(_category, inpoly))
                {
                    _category.Add("simple_sequence");
                    _category.Add("numSequence");
                }
                else if (inpoly.hasABS && inpoly.hasVarInABS())
                {
                    _category.Add("ABSTo_piece_wise");
                }
            }

            // For example, three terms give "3terms".
            _category.Add(inpoly.numberOfTerms + "terms");
            // d used as a variable and in a denominator, as in dy/dx.
            if (inpoly.hasVariable("d") && inpoly.hasVarInDenom("d"))
                _category.Add("possible_derivative");
            if (HasCategory(_category, "numeric_poly"))
            {
                _category = CheckTopicOrderingCat(inpoly);
            }
            else if (!inpoly.isEquation && inpoly.VarListNoConstantsA().Count > 0 && !inpoly.hasMixedNumber())
            {
                _category.Add("polynomial_withVariables");
            }

            if (!_category.Contains("degree_angle"))
            {
                if (inpoly.hasVariable() && !inpoly.hasMixedNumber() && inpoly.numberOfTerms >= 1 &&
                    !Variables.Degrees.IsMatch(inpoly.str) && inpoly.VarListNoConstantsA().Count > 0)
                {
                    if (inpoly.hasTrig)
                    {
                        // With trig, a single term with an inverse function that is not a
                        // fraction, such as arcsin(x), gives arctrig_poly; other trig expressions
                        // with variables are polynomial.
                        if (inpoly.numberOfTerms > 1 ||
                            ((inpoly.isFraction() && inpoly.VarListNoConstantsA().Count > 0) ||
                             (inpoly.VarListNoConstantsA().Count > 0 && !inpoly.hasArc)))
                            _category.Add("polynomial");
                        else if (inpoly.varList().Count > 0 && inpoly.hasArc)
                            _category.Add("arctrig_poly");
                    }
                    else if (!inpoly.hasPI)
                        _category.Add("polynomial");
                }

                if (inpoly.hasABS && inpoly.hasVarInABS())
                    _category.Add("abs_poly");

                if (inpoly.variableNoConstantsCount == 1 && !inpoly.isFunctionStart())
                {
                    _category.Add("oneVar_polynomial");
                    if (inpoly.hasVariable("x"))
                    {
                        _category.Add("xpoly");
                        if (inpoly.hasTrig)
                        {
                            _category.Add("xpoly_trig");
                        }
                        else if (inpoly.IsLinear)
                        {
                            _category.Add("xpoly_linear");
                        }
                    }

                    if (inpoly.hasVariable("t"))
                        _category.Add("tpoly");
                }
                else if (!inpoly.hasImag() && !inpoly.isFunctionStart() && (inpoly.hasVariable() || inpoly.hasSpecial))
                {
                    _category.Add("polynomial_noComplexNumber");
                }

                // The return value is not needed because SetOperationsCategories appends to the
                // shared list.
                if (inpoly.numberOfTerms > 1 || (inpoly.isCompound && !inpoly.isFraction()))
                    SetOperationsCategories(inpoly);

                // A two-term input with a negative first term gets the topic-ordering labels
                // again.
                if (inpoly.numberOfTerms == 2)
                    if (inpoly.getExpr(0).isNegative)
                        _category = CheckTopicOrderingCat(inpoly);
            }

            return _category;
        }

        /// <summary>
        /// Handles tagged and special-syntax inputs: scientific notation, combinations and
        /// permutations, templates, sets, triangles, other shapes, integrals and series, and
        /// limits. Most branches reset the list; set handling, limits and the set-solution label
        /// append. Nothing is added for untagged plain math.
        /// </summary>
        private static List<string> BasicChecks(string inPoly)
        {
            var poly = new PolyStr(inPoly);

            if (poly.variableCount == 0 && poly.numberOfTerms == 2)
            {
                ExprStr val1 = poly.getExpr(0), val2 = poly.getExpr(1);

                // A plain number followed by a term containing "*10^" is rewritten to a <V>sci tag
                // with the number and the text after the first '^'. If the parser splits 3*10^5
                // into 3 and *10^5, this gives "<V>sci,3,5<v>", which the <V> branch labels
                // scientific.
                if (val1.isJustNumber && val2.getNumerator.Contains("*10^"))
                {
                    inPoly = "<V>sci," + val1.str + "," + val2.str.Split('^')[1] + "<v>";
                }
            }

            if (Variables.Combination.IsMatch(inPoly) || Variables.Permutation.IsMatch(inPoly))
            {
                _category.Clear();
                _category.Add("comb_perm");
                return _category;
            }

            if (inPoly.Contains("<V>"))
            {
                _category.Clear();
                _category.Add(inPoly.Contains("sci") ? "scientific" : "word_prob_template");
            }
            else if (inPoly.Contains("ISET"))
            {
                _category.Clear();
                _category.Add(inPoly.Contains("<N>") ? "iset_plus_vector" : "iset");
            }
            else if (inPoly.Contains("SET"))
            {
                if (inPoly.Contains("<N>"))
                {
                    _category.Add("set_plus_vector");
                    // Replacing "SET" with '?' and counting '?' counts the set markers.
                    if (inPoly.Replace("SET", "?").Count(f => f == '?') == 2)
                        _category.Add("two_sets");
                }
                else
                {
                    var count = inPoly.Replace("SET", "?").Count(f => f == '?');
                    if (count <= 1)
                    {
                        _category.Add("set");

                        // The text between the first and second comma decides between matrix sets
                        // and polynomial sets.
                        var poly1 = new PolyStr(inPoly.Split(',')[1]);
                        string tempInput = inPoly.Replace("SET,", "");
                        // Same list detection as in FindCategory: with more commas than function
                        // forms, adjacent groups are rewritten as comma-separated.
                        var functCount = Variables.FunctionDeclaration.Matches(tempInput).Count + Variables.FunctionDeclaration2.Matches(tempInput).Count +
                                           Variables.FunctionEvaluate.Matches(tempInput).Count + Variables.FunctionEvaluate.Matches(tempInput).Count;
                        if (functCount == 0)
                            functCount = 1;
                        if (inPoly.Replace("SET,", "").Split(',').Length - 1 > functCount)
                        {
                            tempInput = tempInput.Replace(")(", "),(").Replace("),and,(", "),(")
                                        .Replace("),and(", "),(").Replace(")and,(", "),(").Replace(")and(", "),(");
                        }

                        SetValues values = FindInputProperties(new CompoundPolyStr(tempInput), new EquationSystemStr(tempInput));

                        if (poly1.hasMatrix())
                        {
                            _category.Add("matrix_set");
                        }
                        else if (poly1.hasVariable())
                        {
                            _category.Add("poly_set");
                        }
                        else if (values.Points > 0)
                        {
                            _category.Add("xyPair_list");
                        }

                        // Several points together with any variable give set_var; otherwise
                        // number_set, plus set_of_numbers when no variable remains after commas
                        // are removed.
                        if (values.Points > 1 && (new PolyStr(inPoly)).hasVariable())
                            _category.Add("set_var");
                        else
                        {
                            _category.Add("number_set");
                            if ((new ExprStr(tempInput.Replace(",", ""))).VarListNoConstantsA().Count == 0)
                                _category.Add("set_of_numbers"); //Is the set made of numbers.
                        }
                    }
                    else
                    {
                        _category.Add("multiple_sets");
                        if (count == 2) _category.Add("two_sets");
                    }
                }

                // Exactly two commas add quadratic_solution_set whichever set branch ran.
                if (inPoly.Split(',').Length - 1 == 2)
                {
                    _category.Add("quadratic_solution_set");
                }
            }
            else if (inPoly.StartsWith("<G>tri,"))
            {
                _category.Clear();
                var triangle = new TriangleStr(inPoly);
                // Any angle or side given with a variable selects the "WithVar" labels.
                if ((new ExprStr(triangle.get_angle("C").value)).hasVariableNoConst ||
                    (new ExprStr(triangle.get_angle("B").value)).hasVariableNoConst ||
                    (new ExprStr(triangle.get_angle("A").value)).hasVariableNoConst ||
                    (new ExprStr(triangle.get_sides("AB").length)).hasVariableNoConst ||
                    (new ExprStr(triangle.get_sides("AC").length)).hasVariableNoConst ||
                    (new ExprStr(triangle.get_sides("CB").length)).hasVariableNoConst)
                {
                    // A right angle is recognized only when an angle's text is exactly "90".
                    if (triangle.get_angle("C").value == "90" || triangle.get_angle("B").value == "90" ||
                        triangle.get_angle("A").value == "90")
                    {
                        _category.Add("rt_triangle_withVar");
                        _category.Add("rt_triangle");
                    }
                    else
                    {
                        _category.Add("triangle_WithVar");
                        _category.Add("triangle");
                    }
                }
                else
                {
                    if (triangle.get_angle("C").value == "90" || triangle.get_angle("B").value == "90" ||
                        triangle.get_angle("A").value == "90")
                        _category.Add("rt_triangle");
                    else
                        _category.Add("triangle");
                }
            }
            else if (inPoly.Contains("<G>"))
            {
                _category.Clear();
                var shape = inPoly;
                // Rectangle, square and cube are tested in that order; any other shape's label is
                // whatever IdentifyShape returns.
                if (ShapeStr.IsRectangle(shape))
                {
                    _category.Add("rectangle");
                }
                else if (ShapeStr.IsSquare(shape))
                {
                    _category.Add("square");
                }
                else if (ShapeStr.IsCube(shape))
                {
                    _category.Add("cube");
                }
                else
                {
                    _category.Add(ShapeStr.IdentifyShape(shape));
                }
            }
            else if (inPoly.Contains("<A>"))
            {
                _category.Clear();
                // integral needs no "="; function_integral takes priority over series labels.
                if (inPoly.Contains("integral") && !inPoly.Contains("="))
                    _category.Add("integral");

                if (Variables.FunctionDeclaration.IsMatch(inPoly) && !Variables.Func.IsMatch(inPoly))
                    _category.Add("function_integral");
                else if (HasSummation(inPoly) && !inPoly.Contains("integral"))
                    _category.Add("series_summation");
                else if (inPoly.Contains("integral"))
                    _category.Add("series_integral");
            }
            else if (inPoly.Contains("<L>") || inPoly.Contains("LIMIT"))
            {
                // Appends limit to any labels already present.
                _category.Add("limit");
            }

            return _category;
        }

        public static bool HasSummation(string str)
        {
            // Any "sum" substring counts, not only the symbol.
            return str.Contains("∑") || str.Contains("sum");
        }

        /// <summary>
        /// True for one plain equation plus matrix definitions, where exactly one variable of the
        /// plain equation is not defined as a matrix. AX=B with A and B defined would qualify, if
        /// each letter parses as a variable. Any matrix entry without an equal sign gives false.
        /// </summary>
        private static bool CheckIfMatrixEquationWithSetOfMatrices(string input)
        {
            EquationSystemStr sys = new EquationSystemStr(input);
            Collection<string> varList1 = new Collection<string>();
            Collection<string> varList2 = new Collection<string>();
            int numEquations = 0;
            bool hasEqualSign = false;
            foreach (EquationStr equation in sys.getAllEq())
            {
                if (equation.isEquation && !equation.hasMatrix())
                {
                    numEquations++;
                    // numEquations must end up 1, so this holds the variables of that one
                    // equation.
                    varList1 = equation.VarListNoConstantsA();
                }
            }
            if (numEquations == 1)
            {

                foreach (EquationStr equation in sys.getAllEq())
                {
                    if (equation.isEquation && equation.hasMatrix())
                    {

                        MatrixEquationStr mEquation = new MatrixEquationStr(equation.str, new ProblemInfo());

                        string matrixName = mEquation.MatrixName();
                        varList2.Add(matrixName);
                    }
                    else if (!(equation.isEquation) && equation.hasMatrix())
                    {
                        hasEqualSign = true;

                    }
                }
                if (!hasEqualSign)
                {
                    int numMatrices = 0;

                    foreach (string val in varList1)
                    {
                        if (!(varList2.Contains(val)))
                        {
                            numMatrices++;
                        }
                    }

                    if (numMatrices == 1)
                    {
                        return true;
                    }

                }
                return false;

            }
            return false;
        }
        private static bool HasEquationWithoutMatrix(string input)
        {
            EquationSystemStr sys = new EquationSystemStr(input);
            
            foreach (EquationStr val in sys.getAllEq())
            {
                if ((val.isEquation) && !(val.hasMatrix()))
                {
                    return true;
                }
            }

            return false;

        }
        
        /// <summary>
        /// Labels matrix input, after clearing the list. The cases are an equation with a set of
        /// matrices, a single matrix, several matrix entries, and several matrices in one entry
        /// with their operator. If some entry is an equation without a matrix and the first case
        /// does not apply, the list stays empty.
        /// </summary>
        private static List<string> MatrixChecks(CompoundPolyStr inpoly, bool isEquation)
        {
            // ENDMATRIX is removed before MATRIX becomes '?', so each matrix is counted once, in
            // either tag style; two tagged matrices give two '?'.
            var matrixname = (inpoly.str.Replace("<M>", "?").Replace("ENDMATRIX", "")).Replace("MATRIX", "?");
            // Tags are normalized to MATRIX and ENDMATRIX for MatrixExprStr.
            var tempMatrixInpoly = inpoly.str.Replace("<M>", "MATRIX").Replace("<m>", "ENDMATRIX");

            MatrixExprStr matrixterem = new MatrixExprStr(tempMatrixInpoly); 
            var countMatrices = new ExprStr(matrixname).charCount("?");
            _category.Clear();
            EquationSystemStr mathsys = new EquationSystemStr(tempMatrixInpoly);
          
            bool isBuilderValidation = false;
            if (isEquation && countMatrices > 1)
            {
                isBuilderValidation = CheckIfMatrixEquationWithSetOfMatrices(tempMatrixInpoly);
            }

            if (isBuilderValidation)
            {
                _category.Add("matrixEq_plus_setOfMatrices_for_each_var_but_one");
            }
            else if (!HasEquationWithoutMatrix(tempMatrixInpoly))
            {
                if (countMatrices == 1)
                {
                    if (!isEquation)
                    {
                        if (!(matrixterem.frontTerm.isOne()))
                        {
                            // With one matrix and a front term other than 1, the last character of
                            // the front text picks the operation: '+' add, '-' subtract, '/'
                            // divide, anything else multiply.
                            string ch = matrixterem.frontTerm.str.Substring(matrixterem.frontTerm.str.Length - 1, 1);
                            _category.Add("matrix_oper");
                            _category.Add("simplify_matrix");
                            if (ch == "+")
                            {
                                _category.Add("matrix_oper_add");
                            }
                            else if (ch == "-")
                            {
                                _category.Add("matrix_oper_sub");
                            }
                            else if (ch == "/")
                            {
                                _category.Add("matrix_oper_div");
                            }
                            else
                            {
                                _category.Add("matrix_oper_mult");
                            }
                        }
                        else
                        {
                            _category.Add("matrix");
                            _category.Add("simplify_matrix");
                            
                        }
                    }

                    // A square single matrix resets the list to matrix, sq_matrix and
                    // simplify_matrix; a non-square one only appends matrix.
                    if (matrixterem.matrix.rowCount() == matrixterem.matrix.columnCount())
                    {
                        _category.Clear();
                        _category.Add("matrix");
                        _category.Add("sq_matrix");
                        _category.Add("simplify_matrix");
                    }
                    else
                        _category.Add("matrix");
                }
                else if (mathsys.getAllEq().Count > 1)
                {
                    var hasValMatrixTransform = false;
                    foreach (var equat in mathsys.getAllEq())
                    {
                        // Several entries: any entry with an equality type, when more than one
                        // matrix is present, marks a transformation applied to a vector.
                        if (equat.EqualType != "" && countMatrices > 1)
                            hasValMatrixTransform = true;
                    }

                    if (hasValMatrixTransform)
                        _category.Add("matrix_transformation_vector");
                    else
                        _category.Add("matrix_definition");
                }
                else if (countMatrices > 1)
                {
                    if (isEquation)
                    {
                        if (matrixterem.hasVariable())
                            _category.Add("matrix_equation");
                        _category.Add("matrix_transformation");
                    }
                    else
                    {
                        _category.Add("matrix_oper");
                        _category.Add("simplify_matrix");
                        if (matrixterem.matrixCount == 2)
                        {
                            string operator1;
                            // "ENDMATRIXMATRIX" means two matrices written next to each other,
                            // which reads as multiplication; otherwise a division in the second
                            // matrix's front term, or its own operator, decides.
                            if (matrixterem.str.Contains("ENDMATRIXMATRIX"))
                                operator1 = "*";
                            else if ((matrixterem.getMatrices()[1].frontTerm).hasDivision())
                                operator1 = "÷";
                            else
                                operator1 = matrixterem.getMatrices()[1].oper;
                            if (operator1 == "+")
                            {
                                _category.Add("matrix_oper_add");
                            }
                            else if (operator1 == "-")
                            {
                                _category.Add("matrix_oper_sub");
                            }
                            else if (operator1 == "*")
                            {
                                _category.Add("matrix_oper_mult");
                            }
                            else if (operator1 == "/" || operator1 == "÷")
                            {
                                _category.Add("matrix_oper_div");
                            }
                        }
                    }
                }
                else if (matrixterem.matrix.rowCount() == matrixterem.matrix.columnCount())
                    _category.Add("sq_matrix");
                else
                {
                    _category.Add("matrix_oper");
                    _category.Add("simplify_matrix");
                }
            }

            return _category;
        }

        /// <summary>
        /// Any of the letters A, B, C, a, b, c as a variable, or a two-vertex side name, counts as
        /// a possible triangle.
        /// </summary>
        private static bool HasTriangleSide(EquationSystemStr sys)
        {
            return sys.hasVariable("A") || sys.hasVariable("B") || sys.hasVariable("C") ||
                   sys.hasVariable("a") || sys.hasVariable("b") || sys.hasVariable("c") ||
                   sys.str.Contains("AC") || sys.str.Contains("AB") || sys.str.Contains("BC");
        }

        private static bool HasTableCategories(CompoundPolyStr inpoly)
        {
            return inpoly.str.Contains("table");
        }

        /// <summary>
        /// Labels table input. Economics products split one table from two; otherwise a P(...) form
        /// gives a distribution and an "a=" entry gives table_a. More than one '-', with ",-" for
        /// negative entries ignored, marks ranges such as 10-19 and 20-29 as a frequency
        /// distribution. These four cases reset the list; the last two only append.
        /// </summary>
        private static void SetTableCategories(CompoundPolyStr inpoly, ProductName productName)
        {
            if (productName.isEconomics)
            {
                if (inpoly.charCount("table") == 2)
                {
                    ClearAndAdd("two_tables");
                    return;
                }

                ClearAndAdd("table");
                return;
            }

            if (Variables.PFunction.IsMatch(inpoly.str))
            {
                ClearAndAdd("distribution");
                return;
            }

            if (inpoly.hasVarEquals("a"))
            {
                ClearAndAdd("table_a");
                return;
            }

            if (inpoly.str.Replace(",-", ",").Split('-').Length - 1 > 1)
            {
                _category.Add("frequency_distribution");
                return;
            }

            _category.Add("table");
        }

        /// <summary>
        /// Every entry must have a single-term left side and either a single-term right side or one
        /// variable there. The left side must name a vertex or side, unless the right side has a
        /// variable. No entry may have trig or logs, and the first failure stops the scan. A
        /// passing set such as A=30, b=5, c=7 resets the list to triangle_eq; a right-side variable
        /// instead appends triangle_eq_withVar and triangle_eq.
        /// </summary>
        private static void SetTriangleEquationCategories(EquationSystemStr sys)
        {
            bool allEqAreAside = true, hasVarOnRightSide = false;
            foreach (var equ in sys.getAllEq())
            {
                var eqVal = equ.LeftSide.getExpr(0).replaceFrontPlus();
                if ((new ExprStr(equ.RightSide.str)).hasVariableNoConst)
                    hasVarOnRightSide = true;
                if (equ.LeftSide.numberOfTerms == 1 &&
                    (equ.RightSide.numberOfTerms == 1 || (equ.RightSide.hasVariable() &&
                                                          equ.RightSide.variableCount == 1)))
                {
                    if (eqVal != "A" && eqVal != "B" && eqVal != "C" && eqVal != "a" && eqVal != "b" && eqVal != "c" &&
                        eqVal != "AC" && eqVal != "AB" && eqVal != "CB" && eqVal != "CA"
                        && eqVal != "BA" && eqVal != "BC" && !equ.RightSide.hasVariable())
                    {
                        allEqAreAside = false;
                        break;
                    }

                    if (equ.hasTrig || equ.hasLog)
                    {
                        allEqAreAside = false;
                        break;
                    }

                    continue;
                }

                allEqAreAside = false;
                break;
            }

            if (hasVarOnRightSide & allEqAreAside)
            {
                _category.Add("triangle_eq_withVar");
                _category.Add("triangle_eq");
                return;
            }

            if (allEqAreAside)
            {
                _category.Clear();
                _category.Add("triangle_eq");
            }
        }

        /// <summary>
        /// Picks statistics labels from the number of equations and inequalities and the quantities
        /// present. For example μ=100, σ=15 and x&gt;120 give two equations and one inequality with
        /// mean, deviation and x, hence mean_stddev_val and prob_z_nonstd. The labels append.
        /// </summary>
        private static void SetStatisticsAndFinitemathCategories(CompoundPolyStr inpoly, EquationSystemStr sys, int equ,
            int ineq, int funcProbCount, int probOfEventGivenEvent, int probOfEventAndEvent,
            int probOfEventOrEvent, int funcEvalCount)
        {
            var stats = setStatsVars(sys);

            // With two probability statements, conditional, then "and", then "or" forms are
            // checked, and only the first present adds its label.
            if (funcProbCount == 2)
            {
                _category.Add("prob_add_mult");
                _category.Add("two_prob_events");

                if (probOfEventGivenEvent >= 1)
                {
                    _category.Add("two_prob_and_probOfEventGivenEvent");
                }
                else if (probOfEventAndEvent >= 1)
                {
                    _category.Add("two_prob_and_probOfEventAndEvent");
                }
                else if (probOfEventOrEvent >= 1)
                {
                    _category.Add("two_prob_and_probOfEventOrEvent");
                }
            }

            if (funcEvalCount == 2)
                _category.Add("twoFuncEval");

            if (equ == 1)
            {
                if (stats.HasN && inpoly.hasPercent)
                    _category.Add("percent_n");
                if (stats.HasZ)
                    _category.Add("zscore_prob");
            }

            // Two equations: with no inequality the variable n, then μ, then confidence level with
            // degrees of freedom are checked; with one inequality n and μ lead to critical values
            // or normal probabilities.
            if (equ == 2)
            {
                if (ineq == 0)
                {
                    if (inpoly.hasVariable("n"))
                    {
                        if (stats.HasProb)
                            _category.Add("binomial_dist");
                        if (stats.HasSigma)
                            _category.Add("sigma_n");
                    }
                    else if (stats.HasMu)
                    {
                        if (stats.HasX)
                            _category.Add("mean_val");
                        if (stats.HasSigma)
                            _category.Add("mean_stddev");
                    }
                    else if (stats.HasConfidenceLevel && stats.HasDegreesOfFreedom)
                        _category.Add("t_value_conf");
                }

                if (ineq == 1)
                {
                    if (stats.HasN)
                    {
                        if (stats.HasMu)
                        {
                            if (stats.HasConfidenceLevel)
                            {
                                _category.Add("critical_t");
                            }
                            else if (stats.HasX)
                                _category.Add("prob_norm_dist");
                        }
                        else if (stats.HasX && stats.HasProb)
                            _category.Add("approx_binomial_normal_ineq");
                    }
                    else if (stats.HasMu && stats.HasSigma && stats.HasX)
                    {
                        _category.Add("mean_stddev_val");
                        _category.Add("prob_z_nonstd");
                    }
                }
            }

            // Three equations: with n, a mean with confidence gives critical_t, and otherwise x
            // with p gives a binomial approximation; without n, sigma leads to mean_stddev_val or
            // sample_size.
            if (equ == 3)
            {
                if (stats.HasN)
                {
                    if (stats.HasMu)
                    {
                        if (stats.HasConfidenceLevel)
                        {
                            _category.Add("critical_t");
                        }
                    }
                    else if (stats.HasX)
                    {
                        if (stats.HasProb)
                        {
                            _category.Add("approx_binomial_normal");
                        }
                        else if (ineq == 1 && stats.HasMuSubXbar && stats.HasSigma)
                        {
                            _category.Add("clt");
                        }
                    }
                }
                else if (stats.HasSigma)
                {
                    if (stats.HasMu && stats.HasX)
                        _category.Add("mean_stddev_val");
                    if (stats.HasConfidenceLevel && stats.HasError)
                        _category.Add("sample_size");
                }
            }

            if (equ == 4)
            {
                if (ineq == 1)
                {
                    if (stats.HasMuSubXbar && stats.HasSigmaSubXbar && stats.HasConfidenceLevel &&
                        stats.HasXbar && stats.HasN)
                        _category.Add("claim_mean");
                }
                else if (ineq == 0 && stats.HasN && stats.HasXbar && stats.HasSigma && stats.HasConfidenceLevel)
                    _category.Add("max_error_estimate");
            }

            // Five equations with both sample-mean quantities, x̄, n and a confidence level give
            // claim_mean and ttest.
            if (equ == 5)
                if (stats.HasMuSubXbar && stats.HasSigmaSubXbar && stats.HasConfidenceLevel && stats.HasXbar &&
                    stats.HasN)
                {
                    _category.Add("claim_mean");
                    _category.Add("ttest");
                }
        }

        /// <summary>
        /// Each entry sets only the first flag that matches, so the order matters. μ or σ over x̄
        /// are tested before x̄, and x̄ before x, so an entry with μ[x̄] sets only HasMuSubXbar. An
        /// entry such as z=(x-μ)/σ sets only HasX.
        /// </summary>
        private static StatisticsStruct setStatsVars(EquationSystemStr sys)
        {
            var stats = new StatisticsStruct();
            foreach (var equ in sys.getAllEq())
            {
                if (equ.hasVariable("μ「x̄」") || equ.hasVariable("μ「+x̄」") || equ.hasVariable("μ[x̄]"))
                    stats.HasMuSubXbar = true;
                else if (equ.hasVariable("σ「x̄」") || equ.hasVariable("σ「+x̄」") || equ.hasVariable("σ[x̄]"))
                    stats.HasSigmaSubXbar = true;
                else if (equ.hasVariable("x̄"))
                    stats.HasXbar = true;
                else if (equ.hasVariable("x"))
                    stats.HasX = true;
                else if (equ.hasVariable("μ"))
                    stats.HasMu = true;
                else if (equ.hasVariable("s") || equ.hasVariable("σ"))
                    stats.HasSigma = true;
                else if (equ.hasVariable("z"))
                    stats.HasZ = true;
                else if (equ.hasVariable("n"))
                    stats.HasN = true;
                else if (equ.hasVariable("a") || equ.hasVariable("α"))
                    stats.HasConfidenceLevel = true;
                else if (equ.hasVariable("v") || equ.hasVariable("df"))
                    stats.HasDegreesOfFreedom = true;
                else if (equ.hasVariable("E"))
                    stats.HasError = true;
                else if (equ.hasVariable("p"))
                    stats.HasProb = true;
            }

            return stats;
        }

        /// <summary>
        /// One pass over the system's entries fills SetValues. For each entry, the first matching
        /// case in the chain raises its counters: function declarations, probability statements,
        /// function evaluations, relations, number sets, two-comma entries, points, intervals,
        /// inequalities, compound inequalities, "=" equations, trig expressions, and plain
        /// expressions.
        /// </summary>
        private static SetValues FindInputProperties(CompoundPolyStr inpoly, EquationSystemStr sys)
        {
            var values = new SetValues();

            for (var index = 0; index < sys.equationcount; index++)
            {
                EquationStr equation = sys.get_equation(index);
                if (equation.isEquation && equation.IsLinear)
                    values.HasLine = true;
                var oneInput = new MultiIneqStr(equation.str);
                if (equation.isEquation)
                {
                    // Pair lists are counted the same way as in IsRelationEq.
                    var relations =
                        equation.RightSide.replaceFrontPlus().Replace("((", "(").Replace("))", ")").Replace("),(", ";");
                    if ((new ExprStr(relations).charCount(",") == new ExprStr(relations).charCount(";") + 1))
                    {
                        values.RelationSetsCount++;
                    }
                }

                if (Variables.FunctionDeclaration.IsMatch(equation.str) && !Variables.Func.IsMatch(equation.str))
                {
                    // Text containing "fogmode" counts as an expression, not a function.
                    if (equation.str.Contains("fogmode")) //fog declaration
                    {
                        values.ExprCount++;
                    }
                    else
                    {
                        // A declaration with a comma on a side that is not itself a declaration
                        // reads as a relation and a point.
                        if ((!Variables.FunctionDeclaration.IsMatch(equation.RightSide.str) &&
                             equation.RightSide.hasComma) ||
                            (!Variables.FunctionDeclaration.IsMatch(equation.LeftSide.str) &&
                             equation.LeftSide.hasComma))
                        {
                            ++values.Relations;
                            ++values.Points;
                        }
                        else
                        {
                            ++values.FuncCount;
                        }

                        values.FuncVar = (new FunctionStr(equation.str)).Var;
                        if (Variables.PFunction.IsMatch(equation.LeftSide.str) && equation.RightSide.IsNumeric() &&
                            equation.RightSide.isBetween(0, 1))
                        {
                            values.FuncProbCount++;
                        }
                    }
                }
                else if (Variables.PFunction.IsMatch(equation.LeftSide.str) && equation.str.Contains("given") &&
                         equation.RightSide.isBetween(0, 1))
                {
                    values.ProbOfEventGivenEvent++;
                }
                else if (Variables.PFunction.IsMatch(equation.LeftSide.str) && equation.str.Contains("and") &&
                         equation.RightSide.isBetween(0, 1))
                {
                    values.ProbOfEventAndEvent++;
                }
                else if (Variables.PFunction.IsMatch(equation.LeftSide.str) && equation.str.Contains("or") &&
                         equation.RightSide.isBetween(0, 1))
                {
                    values.ProbOfEventOrEvent++;
                }
                else if (equation.isFuncEval)
                {
                    values.FuncEvalCount++;
                }
                else if (equation.IsFuncEvalNoRightSide)
                {
                    values.FuncEvalNoRightSide++;
                }
                else if (equation.IsRelation)
                {
                    values.Relations++;
                }
                else if (equation.IsNumberSet)
                {
                    values.NumberSets++;
                    values.Relations++;
                    if (equation.charCount(",") == 1 &&
                        ((!equation.RightSide.hasVariable() && equation.RightSide.hasComma) ||
                         (!equation.LeftSide.hasVariable() && equation.LeftSide.hasComma)))
                    {
                        values.Points += 1;
                    }
                }
                else if (equation.charCount(",") == 2)
                {
                    values.LineSeg = true;
                    if (equation.replaceFrontPlus().StartsWith("(") && equation.str.EndsWith(")"))
                    {
                        values.Has3DPoint = true;
                        values.Points3D++;
                    }
                }
                else if (equation.charCount(",") == 1 && equation.replaceFrontPlus().StartsWith("(") &&
                         equation.str.EndsWith(")"))
                {
                    // A one-comma group in parentheses is a point when it has no non-constant
                    // variables; one with a variable goes to PointsWithVar.
                    if (!(new ExprStr(equation.str.Replace(",", ""))).hasVariableNoConst)
                    {
                        values.HasPoint = true;
                        ++values.Points;
                    }
                    else if ((new ExprStr(equation.str.Replace(",", ""))).hasVariableNoConst)
                    {
                        values.PointsWithVar++;
                    }

                    if (equation.hasEqual)
                        values.Relations += 1;
                    // A number pair such as (1,5) counts as a point and also as an interval, so
                    // both counters rise.
                    if (equation.variableNoConstantsCount == 0 &&
                        !Variables.FunctionStart.IsMatch(equation.str))
                        values.Interval += 1;
                }
                else if (equation.charCount(",") == 1 && equation.str.Contains("(") && equation.str.Contains(")") &&
                         Variables.PointStart.IsMatch(equation.str))
                {
                    if (!(new ExprStr(equation.str.Split('(')[1].Replace(",", ""))).hasVariable())
                    {
                        values.HasPoint = true;
                        ++values.Points;
                    }
                }
                else if (equation.IsInterval)
                {
                    values.Interval += 1;
                }
                else if (equation.IsInequality)
                {
                    values.Ineq++;
                }
                else if (oneInput.Equal2 != "" && (oneInput.Equal1 != "=" || oneInput.Equal2 != "="))
                {
                    values.M++;
                }
                else if (equation.EqualType == "=")
                {
                    values.Equ++;
                    values.HasAbs = values.HasAbs || equation.hasVarInABS();
                    values.HasRadical = values.HasRadical || equation.hasVarInRadical();
                    values.HasTrig = values.HasTrig || equation.hasTrig;
                    if (equation.hasVariable("m"))
                        values.HasSlope = true;
                    else if (equation.hasVariable("r"))
                        values.HasRadius = true;
                    else if (equation.hasVariable("b"))
                        values.HasYint = true;
                    else if (equation.str.Contains("x1"))
                        values.Newton = true;
                    else if (equation.hasTrig)
                        values.TrigEqu++;

                    else if ((equation.LeftSide.replaceFrontPlus() == "x" && !equation.RightSide.hasVariable()) ||
                             equation.RightSide.replaceFrontPlus() == "x" && !equation.LeftSide.hasVariable())
                    {
                        values.HasXequal = true;
                        values.Equxy++;
                        ++values.XEqualNum;
                    }
                    else if ((equation.LeftSide.replaceFrontPlus() == "y" && !equation.RightSide.hasVariable()) ||
                             (equation.RightSide.replaceFrontPlus() == "y" && !equation.LeftSide.hasVariable()))
                    {
                        values.HasYequal = true;
                        values.Equxy += 1;
                    }
                    else
                    {
                        // These tests count variables over the whole input, not only this entry;
                        // with two variables overall, y=2x+1 counts as an x/y equation.
                        if (inpoly.varList().Count == 1)
                        {
                            if (equation.hasVariable("x") || equation.hasVariable("y"))
                            {
                                values.Equxy++;
                            }
                        }

                        if (inpoly.varList().Count == 2 && equation.hasVariable("x") && equation.hasVariable("y"))
                            values.Equxy += 1;
                    }

                    if (equation.EquationComplete)
                        values.HasVarEqual++;
                }
                else if (equation.hasTrig)
                {
                    values.TrigExprCount++;
                }
                else if (equation.hasComma)
                {
                    if (equation.IsInterval)
                    {
                        values.Interval += 1; // Inside else if(equation.hasComma)
                    }
                }
                else
                {
                    // A single-character entry such as "x" also counts as a lone variable; an
                    // entry without variables also raises NumCount.
                    if (equation.str.Length == 1)
                        ++values.VarCount;
                    ++values.ExprCount;
                    if (!equation.hasVariable())
                        ++values.NumCount;
                }
            }

            return values;
        }

        /// <summary>
        /// Labels inputs that hold points, using the counts from FindInputProperties. The cases are
        /// an inequality, a function with an interval or two points, slope with a point, bare point
        /// lists, a function, one equation with point-related extras, and two equations. A list
        /// made only of points also gets the list labels.
        /// </summary>
        private static void PointsCategory(CompoundPolyStr inpoly, bool hasLine, bool hasRadius, bool hasYint,
            bool hasSlope,
            int equxy, int ineq, int funcCount, int interval, int points, int pointsWithVar, int equ,
            int totalCount, string funcVar)
        {
            if (inpoly.str.Contains(")("))
            {
                // This rewrite changes the str of the object passed in, so the caller's
                // CompoundPolyStr keeps the comma-separated form.
                inpoly.str = inpoly.str.Replace(")(", "),(");
            }

            if (ineq == 1)
            {
                ClearAndAdd("ineq_pt");
            }
            else if (funcCount == 1 && interval == 1)
            {
                if (funcVar == "x")
                    ClearAndAdd("xfunction_interval");
                _category.Add("function_interval");
            }
            else if (funcCount == 1 && points == 2 && inpoly.str.Split(',').Length - 1 == 4)
            {
                if (funcVar == "x")
                    ClearAndAdd("xfunction_twoPoints");
            }
            else if ((equ == 1 & hasSlope && points == 1 && pointsWithVar == 0))
            {
                _category.Add("point_slope");
            }
            else if ((equ == 1 & hasSlope && points == 1 && pointsWithVar == 1))
            {
                _category.Add("twoPoints_OnePointwithVar_slope");
            }
            else if (equ == 0 && !(inpoly.hasEqual) && funcCount == 0)
            {
                if (points == 2)
                {
                    ClearAndAdd("two_points");
                }
                else if (points == 3)
                    ClearAndAdd("three_points");
                else if (points == 4)
                    _category.Add("four_points");
            }
            else if (funcCount == 1)
            {
                _category.Add("relation");
            }
            else if (equ == 1)
            {
                // One equation: slope gives point_slope or two_point_slope, the latter when the
                // input has three entries. A y-intercept or radius gives point_yint or
                // point_radius. Otherwise come the eq_point family, line_point and xyEq_twoPoints.
                if (hasSlope)
                {
                    _category.Clear();
                    if (totalCount == 3)
                        _category.Add("two_point_slope");
                    else
                        _category.Add("point_slope");
                }
                else if (hasYint)
                    ClearAndAdd("point_yint");
                else if (hasRadius)
                    ClearAndAdd("point_radius");
                else
                {
                    if (points == 1)
                    {
                        // linearxOryEq_point needs an equation with one variable, x or y, that is
                        // linear, as in x=4 together with a point.
                        var equation = new EquationPointStr(inpoly.str);
                        if (equation.Eq.variableNoConstantsCount == 1) { 
                            if (equation.Eq.hasVariable("x") || equation.Eq.hasVariable("y"))
                            {
                                if (equation.Eq.IsLinear)
                                    _category.Add("linearxOryEq_point");
                            }
                            
                        }
                       
                        _category.Add("eq_point");
                    }

                    if (hasLine && points == 1)
                        _category.Add("line_point");
                    if (equxy == 1 && points == 2)
                        _category.Add("xyEq_twoPoints");
                }

                if (interval == 1)
                {
                    if (equxy == 1)
                    {
                        _category.Add("xyequation_interval");
                    }

                    _category.Add("equation_interval");
                }
            }
            else if (equ == 2)
            {
                ClearAndAdd("point_two_eq");
            }

            // All entries are points, and there is more than one.
            if (points > 1 && points == totalCount)
            {
                _category.Add("xyPair_list");
                _category.Add("points_list");
            }
        }

        /// <summary>
        /// Labels input where every entry is an equation. It checks known formula sets, quadratic
        /// systems, a sequence in a, then system labels and known kinds of system (parametric,
        /// Newton, trig, finance). It finishes with x=, y=, z= forms. Labels append, except the
        /// simple-interest case.
        /// </summary>
        private static void ListOfEquationsCategories(CompoundPolyStr inpoly, EquationSystemStr sys,
            ProductName productName,
            int equ, int hasVarEqual, bool hasXequal, bool hasYequal)
        {
            if (equ == 2 && inpoly.varList().Count == 4 && inpoly.hasVariable("m") && inpoly.hasVariable("x") &&
                inpoly.hasVariable("y"))
            {
                _category.Add("find_constant_slope_eq");
            }
            else if (equ == 2 && inpoly.hasVariable("s") && inpoly.hasVariable("n"))
            {
                _category.Add("sigma_n");
            }
            else if ((equ == 4 || equ == 3) && inpoly.hasVariable("n") && inpoly.hasVariable("x") &&
                     inpoly.hasVariable("p"))
            {
                _category.Add("approx_binomial_normal");
            }
            else if (equ == 4 && inpoly.hasVariable("n") && inpoly.hasVariable("xb") && inpoly.hasVariable("s") &&
                     inpoly.hasVariable("a"))
            {
                _category.Add("max_error_estimate");
            }
            else if (equ == 3 && inpoly.hasVariable("n") && inpoly.hasVariable("xb") && inpoly.hasVariable("s") &&
                     inpoly.hasVariable("%"))
            {
                _category.Add("max_error_estimate");
            }
            else if (equ == 3 && inpoly.hasVariable("s") && inpoly.hasVariable("a") && inpoly.hasVariable("E"))
            {
                _category.Add("sample_size");
            }
            else if (equ == 2 & hasXequal & hasYequal)
                _category.Add("xequal_yequal");

            var sysNew = new EquationSystemStr(inpoly.str);
            // Two equations that are both quadratic in x, or that each have one variable, form a
            // quadratic system.
            if (equ == 2)
            {
                if ((sysNew.get_equation(0).IsQuadratic("x") && sysNew.get_equation(1).IsQuadratic("x")) ||
                    (sysNew.get_equation(0).variableCount == 1 && sysNew.get_equation(1).variableCount == 1))
                {
                    _category.Add("quadratic_equationSystem");
                }
            }

            if (equ == 2 && !hasXequal && !hasYequal && (inpoly.hasVariable("a") && inpoly.variableCount == 1))
            {
                _category.Add("simple_sequence");
            }
            else
            {
                // Equations in EquationComplete form must number at least the equation count minus
                // one, so with three equations at least two qualify.
                if (hasVarEqual >= sys.equationcount - 1)
                {
                    bool hasEvalEqMatch = false;
                    foreach (var equation in sys.getAllEq())
                    {
                        if (!equation.isFunction() && equation.variableNoConstantsCount == 1 &&
                            equation.get_equationComplete(equation.getVar(0)) && !equation.RightSide.hasVariableNoConst)
                        {
                            hasEvalEqMatch = true;
                        }
                    }

                    // Exactly two entries, one giving a variable a constant value, give
                    // evaluate_eq.
                    if (sys.equationcount == 2 & hasEvalEqMatch)
                    {
                        _category.Add("evaluate_eq");
                    }

                    // formula is added unless two or more entries have several non-constant
                    // variables.
                    bool oneVar = false, hasMultiVar = false;
                    foreach (var equation in sys.getAllEq())
                    {
                        if (equation.variableNoConstantsCount > 1)
                        {
                            if (oneVar)
                            {
                                hasMultiVar = true;
                                break;
                            }

                            oneVar = true;
                        }
                    }

                    if (!hasMultiVar)
                        _category.Add("formula");
                }

                _category.Add("systems");
                _category.Add("systems_graph");

                //For XY systems
                if (sys.isLinearSystemNew())
                {
                    _category.Add("systems_linear");
                    if (sys.is3d())
                    {
                        _category.Add("systems_linear_3d");
                    }
                }

                // More variables than equations give an underdetermined-system label.
                if (inpoly.varList().Count > equ)
                    _category.Add("systems_arb");
                if (productName.isCalculus && inpoly.hasVariable("u") && inpoly.varList().Count == 3)
                {
                    _category.Add("systems_chainrule");
                }
                else if (sys.isLinearXYSystem())
                    _category.Add("systems_linearxy");
                else if ((productName.isChemistry && inpoly.hasVariable("P")) || inpoly.hasVariable("p"))
                {
                    _category.Add("pvt");
                }
                else if (inpoly.varList().Count == 2)
                {
                    var eqSysTemp = new EquationSystemStr(inpoly.str);
                    // Two variables with the first equation in EquationComplete form read as a
                    // variation problem.
                    if (eqSysTemp.getAllEq().Count == 2 && eqSysTemp.get_equation(0).EquationComplete)
                    {
                        _category.Add("systems_variation");
                    }
                }

                if (Variables.XofTFunction.IsMatch(inpoly.str) && Variables.YofTFunction.IsMatch(inpoly.str))
                {
                    _category.Add("systems_param");
                }
                else if (inpoly.varList().Count == 3 && inpoly.hasVariable("x") && inpoly.hasVariable("y") &&
                         inpoly.hasVariable("t"))
                {
                    _category.Add("systems_param");
                }
                else if (inpoly.str.Contains("<N>x1=") || inpoly.str.Contains(",x1"))
                {
                    _category.Add("newtons");
                }
                else if (inpoly.hasTrig)
                {
                    _category.Add("systems_trig");
                }
                else if (new FinanceStr(inpoly.str).valid())
                {
                    var values = new FinanceStr(inpoly.str);
                    // FinanceStr fields decide: rate, time and principal reset the list to
                    // fv_simple_interest; present value, future value and time give
                    // rate_of_return; future value, rate and time give present_value.
                    if (values.rate.val != "" && values.time.val != "" && values.principal.val != "")
                    {
                        ClearAndAdd("fv_simple_interest");
                    }
                    else if (values.presentValue.val != "" && values.futureValue.val != "" && values.time.val != "")
                    {
                        _category.Add("rate_of_return");
                    }
                    else if (values.futureValue.val != "" && values.rate.val != "" && values.time.val != "")
                    {
                        _category.Add("present_value");
                    }
                }
            }

            var sysNewer = new EquationSystemStr(inpoly.str);
            // Three equations setting x, y and z to right sides without variables.
            if (equ == 3 && inpoly.variableCount == 3 && inpoly.hasVarEquals("x") && inpoly.hasVarEquals("y") &&
                inpoly.hasVarEquals("z") && !sysNewer.get_equation(0).RightSide.hasVariable() &&
                !sysNewer.get_equation(1).RightSide.hasVariable() && !sysNewer.get_equation(2).RightSide.hasVariable())
            {
                _category.Add("xequal_yequal_zequal");
            }
            if (equ == 2 && inpoly.variableCount == 2 && inpoly.hasVarEquals("x") && inpoly.hasVarEquals("y"))
            {
                _category.Add("xequal_yequal");
            }

            // get_equation is zero-based, so this checks the second and third entries for x= and
            // y= in either order.
            if (equ == 3 && inpoly.variableCount == 2)
            {
                if ((new EquationSystemStr(inpoly.str).get_equation(1).str.StartsWith("x=") &&
                     new EquationSystemStr(inpoly.str).get_equation(2).str.StartsWith("y=")) ||
                    (new EquationSystemStr(inpoly.str).get_equation(2).str.StartsWith("x=") &&
                     new EquationSystemStr(inpoly.str).get_equation(1).str.StartsWith("y=")))
                {
                    _category.Add("poly_xequal_yequal");
                }
            }
        }

        /// <summary>
        /// Labels input where every entry is an expression. Basic-math input with variables, and
        /// any percent, leave the list unchanged. U or O variables mean number sets; other input
        /// becomes a list. Lists of numbers add sequence labels, and one comma adds
        /// compare_expressions.
        /// </summary>
        private static void ListOfExpressionsCategories(CompoundPolyStr inpoly, EquationSystemStr sys,
            ProductName productName,
            int exprCount)
        {
            if (productName.isBasicMath && inpoly.hasVariable())
            {
                return;
            }

            if (inpoly.hasPercent)
                return;

            if (inpoly.hasVariable("U") || inpoly.hasVariable("O"))
            {
                ClearAndAdd("number_sets");
                return;
            }

            ClearAndAdd("list");

            if (inpoly.VarListNoConstantsA().Count == 0)
            {
                _category.Add("numSequence");
                _category.Add("simple_sequence");

                // Plain numbers, and compound ones with fractions or radicals, count as a list of
                // numbers.
                if (!inpoly.isCompound || (inpoly.isCompound && (inpoly.hasFraction || inpoly.hasRadical)))
                    _category.Add("listOfNumbers");
                if (inpoly.charCount(",") == 1)
                    _category.Add("compare_expressions");
            }

            if (inpoly.hasFraction)
                _category.Add("list_of_fractions");

            if (exprCount == 2 && inpoly.hasVariable())
            {
                _category.Add("list_two_poly");

                foreach (var equation in sys.getAllEq())
                {
                    var oneted = new PolyStr(equation.str);
                    if (equation.hasVariableNoConst)
                        if (equation.IsLinear || (equation.IsQuadratic(equation.getVarNoConstants(0)) && oneted.numberOfTerms <= 2))
                        {
                            _category.Add("list_two_poly_one_linear_or_quadratic");
                            break;
                        }
                }
            }

            if (exprCount > 1 && inpoly.hasVariable())
                _category.Add("poly_list");
        }

        /// <summary>
        /// Labels one function with one equation. An entry that gives a variable a constant value,
        /// as in x=3, adds evaluate labels. Three variables including k reset the list to
        /// eval_func_constant.
        /// </summary>
        private static void FunctionAndEquationCategories(CompoundPolyStr inpoly)
        {
            _category.Add("func_equation");
            bool hasEvalEqMatch = false;
            var fs = new EquationSystemStr(inpoly.str);
            foreach (var equation in fs.getAllEq())
            {
                if (!equation.isFunction() && equation.VarListNoConstantsA().Count == 1 &&
                    equation.get_equationComplete(equation.getVar(0)) && !equation.RightSide.hasVariableNoConst)
                {
                    hasEvalEqMatch = true;
                }
            }

            if (hasEvalEqMatch)
            {
                _category.Add("func_var_equals_val_eq");
                _category.Add("evaluate_function");
            }

            if (inpoly.varList().Count == 3 && inpoly.hasVariable("k"))
            {
                ClearAndAdd("eval_func_constant");
            }
        }

        /// <summary>
        /// Parametric x(t) and y(t) come first. Two functions are checked for a repeated name by
        /// looking it up in a running concatenation of earlier names.
        /// </summary>
        private static void ListOfFunctionsCategories(CompoundPolyStr inpoly, EquationSystemStr sys, int funcCount)
        {
            if (Variables.XofTFunction.IsMatch(inpoly.str) && Variables.YofTFunction.IsMatch(inpoly.str))
            {
                _category.Add("systems_param");
                return;
            }

            if (funcCount == 2)
            {
                string funcTempName = "";
                var hasRepeatedFunc = false;
                foreach (var equation in sys.getAllEq())
                {
                    var funcs = new FunctionStr(equation.str);
                    if (funcTempName.Contains(funcs.FuncName)) hasRepeatedFunc = true;
                    else funcTempName += funcs.FuncName;
                }

                if (hasRepeatedFunc)
                {
                    _category.Add("two_same_function");
                    return;
                }

                _category.Add("two_functions");
            }
        }

        /// <summary>
        /// Clears the shared list in place, so every reference to it sees the change, then adds one
        /// label.
        /// </summary>
        private static void ClearAndAdd(string cat)
        {
            _category.Clear();
            _category.Add(cat);
        }


        /// <summary>
        /// Keeps the entries of categories that are in categoriesToKeep, in their original order.
        /// It then empties the current _category object and points _category at the new list; a
        /// reference to the old object sees it empty.
        /// </summary>
        private static void ClearCategoriesExcept(List<string> categories, Collection<string> categoriesToKeep)
        {
            var workingCategory = new List<string>();
            foreach (string category in categories)
            {
                if (categoriesToKeep.Contains(category))
                {
                    workingCategory.Add(category);
                }
            }

            _category.Clear();
            _category = workingCategory;
        }

        private static void PiecewiseCategories()
        {
            _category.Add("func_oper");
        }

        /// <summary>
        /// Two points give two_points and xyPair_list; any other count gives only xyPair_list.
        /// </summary>
        private static void PointsCategories(int pintsCount)
        {
            if (pintsCount == 2)
            {
                ClearAndAdd("two_points");
                _category.Add("xyPair_list");
            }
            else
            {
                ClearAndAdd("xyPair_list");
            }
        }

        /// <summary>
        /// s and u together give area_dist with an inequality, claim_mean with a, and area_dist
        /// otherwise; all append.
        /// </summary>
        private static void TwoEquationsAndOneMultipleInequalityCategories(CompoundPolyStr inpoly, int equationsCount,
            int multiInequalitiesCount)
        {
            if (inpoly.hasVariable("s") && inpoly.hasVariable("u"))
            {
                if (inpoly.hasInequality)
                    _category.Add("area_dist");
                else if (inpoly.hasVariable("a"))
                    _category.Add("claim_mean");
                else
                    _category.Add("area_dist");
            }

            if (multiInequalitiesCount == 1 && equationsCount == 4 && inpoly.hasVariable("a") && inpoly.hasVariable("n"))
            {
                _category.Add("claim_mean");
            }
        }

        /// <summary>
        /// Labels an expression with a point; the variable count picks the one- or two-variable
        /// label, and a numeric expression adds num_point.
        /// </summary>
        private static void PolynomialAndPointCategories(int numCount, CompoundPolyStr inpoly)
        {
            _category.Add("polynomial_and_point");
            if (inpoly.variableNoConstantsCount == 1)
            {
                _category.Add("oneVarPolynomial_and_point");
            }
            else if (inpoly.variableNoConstantsCount == 2)
            {
                _category.Add("twoVarPolynomial_and_point");
            }

            if (numCount == 1)
            {
                _category.Add("num_point");
            }
        }

        /// <summary>
        /// Checks both orders for one function with at most one variable on its right side next to
        /// a simple non-function entry. That entry has no inequality, imaginary unit or exponent,
        /// and at most one variable; a comma is allowed only with h present.
        /// </summary>
        private static bool IsEvaluateDifferenceQuotientTopic(EquationStr eq1, EquationStr eq2)
        {
            var isEvaluateDiffQuotient = false;
            if (eq1.isFunction() && eq1.RightSide.variableNoConstantsCount <= 1
                                 && !eq2.isFunction() && !eq2.IsInequality && !eq2.hasImag() && !eq2.hasExponent() &&
                                 (
                                     ((!eq2.hasComma || eq2.hasVariable("h")) && eq2.variableNoConstantsCount <= 1)
                                     || (!eq1.hasComma && eq2.variableNoConstantsCount <= 1 && !eq2.hasVariable("h"))
                                 ))
            {
                isEvaluateDiffQuotient = true;
            }

            if (eq2.isFunction() && eq2.RightSide.variableNoConstantsCount <= 1
                                 && !eq1.isFunction() && !eq1.IsInequality && !eq1.hasImag() && !eq1.hasExponent() &&
                                 (
                                     ((!eq1.hasComma || eq1.hasVariable("h")) && eq2.variableNoConstantsCount <= 1)
                                     || (!eq1.hasComma && eq1.variableNoConstantsCount <= 1 && !eq1.hasVariable("h"))
                                 ))
            {
                isEvaluateDiffQuotient = true;
            }

            return isEvaluateDiffQuotient;
        }

        /// <summary>
        /// Labels input that declares functions, after the main chain. The cases are several
        /// functions with an expression, the difference quotient by exact text, prime notation
        /// (evaluate or find a derivative), and plain evaluations. Labels for one function with an
        /// evaluation or polynomial are appended unless both entries are equations.
        /// </summary>
        private static void FunctionCategories(CompoundPolyStr inpoly, int funcCount,
            int funcEvalNoRightSideCount)
        {
            //Multi funcs
            var input = new FunctionSystemStr(inpoly.str);
            
            var eq1 = input.get_equation(0);
            var eq2 = input.get_equation(1);
            int filterCount = 0;
            if (input.validInput && funcCount > 1)
            {
                var temp = new EquationSystemStr(input.str);
                bool hasExpVar = false;
                foreach (var equ in temp.getAllEq())
                {
                    if (!equ.isFunction() && !equ.isEquation)
                        hasExpVar = true;
                    if ((new ExprStr(temp.str)).IsFraction || equ.isFunction() || equ.isEquation ||
                        (new PolyStr(equ.str)).numberOfTerms > 1 || equ.hasDivision())
                        filterCount++;
                }

                // One more entry than function names, with an entry that is neither a function nor
                // an equation, means an operation on functions.
                if (input.equationcount == (input.funcNames.Count + 1) && hasExpVar)
                    _category.Add("func_oper");
            }
            else if (eq1.str == "(f(x+h)-f(x))/(h)" || eq2.str == "(f(x+h)-f(x))/(h)" ||
                     eq1.str == "(f(a+h)-f(a))/(h)" || eq2.str == "(f(a+h)-f(a))/(h)")
            {
                _category.Add("function_differenceQuotient");
            }
            else if (eq1.str.Contains((new FunctionStr(eq1.str)).FuncName + "'") ||
                     eq2.str.Contains((new FunctionStr(eq2.str)).FuncName + "'"))
            {
                foreach (var equationT in input.getAllEq()) {
                    // The prime is removed so the entry can be tested as an ordinary function
                    // evaluation.
                    EquationStr withoutPrime = new EquationStr(equationT.str.Replace("'", ""));
                    if (input.equationcount == 2)
                    {
                        if (withoutPrime.IsFuncEvalNoRightSide && !eq1.IsInequality && !eq2.IsInequality)
                        {
                            if ((eq1.isFunction() && eq2.RightSide.variableNoConstantsCount == 1) ||
                                (eq2.isFunction() && eq1.RightSide.variableNoConstantsCount == 1))
                            {
                                ClearAndAdd("evaluate_function");
                                _category.Add("evaluate_function_OneMatchingVar");
                            }
                        }
                    }
                }

                // Without an evaluation match the list is reset to find_derivative.
                if (!_category.Contains("evaluate_function") && !_category.Contains("evaluate_function_OneMatchingVar"))
                    ClearAndAdd("find_derivative");
            }
            else
            {
                // Two non-inequality entries, one a function and the other with one variable, that
                // are not a difference quotient give evaluate_function.
                if (input.equationcount == 2 && !IsEvaluateDifferenceQuotientTopic(eq1, eq2) && !eq1.IsInequality &&
                    !eq2.IsInequality)
                {
                    if ((eq1.isFunction() && eq2.VarListNoConstantsA().Count == 1) ||
                        (eq2.isFunction() && eq1.VarListNoConstantsA().Count == 1))
                    {
                        _category.Add("evaluate_function");
                    }
                }

                if (IsEvaluateDifferenceQuotientTopic(eq1, eq2))
                    _category.Add("evaluate_function_OneMatchingVar");
            }

            // The last labels need no inequality and at least one entry that is not an equation.
            if (!eq1.IsInequality && !eq2.IsInequality)
            {
                if (eq1.isEquation && eq2.isEquation)
                {
                    return;
                }

                if (funcCount == 1 && funcEvalNoRightSideCount == 1)
                    _category.Add("oneFuncAndOneFuncEvalNoRightSide");
                if ((funcCount == 1 && funcEvalNoRightSideCount == 0))
                {
                    _category.Add("oneFuncAndOnePoly");
                    if (eq2.IsFuncInverseNoRightSide)
                        _category.Add("oneFuncAndInverseNoRightSide");
                }
            }
        }

        /// <summary>
        /// Adds the linear-pair label when systems_linearxy is already present, then
        /// two_xyequations.
        /// </summary>
        private static void TwoXyEquations()
        {
            if (HasCategory(_category, "systems_linearxy"))
                _category.Add("two_linear_xyequations");
            _category.Add("two_xyequations");
        }

        /// <summary>
        /// Resets the list to equation_interval, adding xyequation_interval for one x/y equation.
        /// </summary>
        private static void EquationIntervalCategories(int xyEquationCount)
        {
            ClearAndAdd("equation_interval");
            if (xyEquationCount == 1)
                _category.Add("xyequation_interval");
        }

        /// <summary>
        /// No equations means a line segment; one equation with slope and exactly two entries gives
        /// two_point_slope.
        /// </summary>
        private static void LineSegmentCategories(int equationsCount, int totalCount, bool hasSlope)
        {
            if (equationsCount == 0)
            {
                ClearAndAdd("line_segment");
            }
            else if (equationsCount == 1)
            {
                if (hasSlope && totalCount == 2)
                {
                    ClearAndAdd("two_point_slope");
                }
            }
        }

        /// <summary>
        /// Only an x function resets the list; function_interval is appended in every case.
        /// </summary>
        private static void FunctionIntervalCategories(string funcVar)
        {
            if (funcVar == "x")
                ClearAndAdd("xfunction_interval");
            _category.Add("function_interval");
        }

        /// <summary>
        /// Two 3D points with exactly two parenthesis pairs, or exactly four 3D points, get a
        /// label; other counts get none.
        /// </summary>
        private static void Points3DCategories(CompoundPolyStr inpoly, int points3DCount)
        {
            if (points3DCount > 0)
            {
                if (points3DCount == 2 && inpoly.charCount("(") == 2 && inpoly.charCount(")") == 2)
                {
                    _category.Add("two_3dPoints");
                }
                else if (points3DCount == 4)
                    _category.Add("four_3dPoints");
            }
        }

        /// <summary>
        /// All entries are number sets; more than one pair list turns the label into
        /// relations_system.
        /// </summary>
        private static void RelationsAndSetsCategories(int relationSetsCount)
        {
            ClearAndAdd("number_set_system");
            if (relationSetsCount > 1)
                ClearAndAdd("relations_system");
        }

        /// <summary>
        /// s and u together give area_dist with an inequality, claim_mean with a (both reset the
        /// list), and an appended area_dist otherwise.
        /// </summary>
        private static void StatisticsCategories(CompoundPolyStr inpoly)
        {
            if (inpoly.hasVariable("s") && inpoly.hasVariable("u"))
            {
                if (inpoly.hasInequality) ClearAndAdd("area_dist");
                else if (inpoly.hasVariable("a"))
                    ClearAndAdd("claim_mean");
                else _category.Add("area_dist");
            }
        }

        /// <summary>
        /// A function with a point takes priority; otherwise one equation with a point is labelled
        /// by its variable count, plus yequals_and_point.
        /// </summary>
        private static void FunctionAndPointOrEquationAndPointCategories(int funcCount, int equationCount,
            CompoundPolyStr inpoly)
        {
            if (funcCount == 1)
            {
                _category.Add("function_and_point");
            }
            else if (equationCount == 1)
            {
                if (inpoly.variableNoConstantsCount == 1)
                    _category.Add("oneVarEq_and_point");
                else if (inpoly.variableNoConstantsCount == 2)
                    _category.Add("twoVarEq_and_point");
                _category.Add("yequals_and_point");
            }
        }

        /// <summary>
        /// Compares the variable of the first two entries, using the function's own variable for
        /// declarations. f(x)=x^2 with x=3 match and give only evaluate_function_OneMatchingVar.
        /// f(x)=x^2 with t=3 give evaluate_function, and also eval_notMatchedVar because x differs
        /// from t.
        /// </summary>
        private static void FunctionEvaluateCategories(CompoundPolyStr inpoly)
        {
            var funcVar = "";
            var funcVar2 = "";
            var temp = new EquationSystemStr(inpoly.str);
            var eq1 = temp.get_equation(0);
            if (eq1.isFunction())
                funcVar = new FunctionStr(eq1.str).Var;
            else
                funcVar = eq1.varListNoConstants(0);

            var eq2 = temp.get_equation(1);
            if (eq2.isFunction())
                funcVar2 = new FunctionStr(eq2.str).Var;
            else
                funcVar2 = eq2.varListNoConstants(0);

            if (funcVar == funcVar2)
            {
                _category.Add("evaluate_function_OneMatchingVar");
                return;
            }

            _category.Add("evaluate_function");
            var temp1 = new EquationSystemStr(inpoly.str);
            var rightSideVar = temp1.get_equation(0).RightSide.getVarNoConstants(0);
            var otherSideVar = temp1.get_equation(1).getVarNoConstants(0);
            // When the first entry's right side has no variable, its left side is used.
            if (rightSideVar == string.Empty)
                rightSideVar = temp1.get_equation(0).LeftSide.getVarNoConstants(0);
            if (rightSideVar != otherSideVar || otherSideVar == "")
                _category.Add("eval_notMatchedVar");
            if (inpoly.hasVariable("k"))
            {
                _category.Add("evaluate_function_k");
            }
        }

        /// <summary>
        /// Adds the linearization label once for each non-function entry in a or x that gives that
        /// variable a constant value.
        /// </summary>
        private static void FunctionEvaluateLinearization(CompoundPolyStr inpoly)
        {
            var temp = new EquationSystemStr(inpoly.str);

            foreach (EquationStr equProper in temp.getAllEq()) 
            {
                if (!equProper.isFunction())
                {
                    if (equProper.hasVariable("a") || equProper.hasVariable("x"))
                    {
                        if (equProper.variableNoConstantsCount == 1 &&
                            equProper.get_equationComplete(equProper.getVar(0)) &&
                            !equProper.RightSide.hasVariableNoConst) _category.Add("evaluate_function_linearization");
                    }
                }
            }
        }

        /// <summary>
        /// Three entries with one function evaluation take priority; otherwise a y-intercept resets
        /// the list to slope_yIntercept.
        /// </summary>
        private static void SlopeCategories(int equationCount, int funcEvalCount, bool hasYint)
        {
            if (equationCount == 3 && funcEvalCount == 1)
            {
                _category.Add("funcEval_slope_findValue");
            }
            else if (hasYint)
            {
                ClearAndAdd("slope_yIntercept");
            }
        }

        /// <summary>
        /// Labels input with exactly one entry that is not an equation. Functions defer to
        /// FunctionEvaluateCategories. Otherwise, without a line segment, an expression with an
        /// equation gives evaluate, and an interval with an equation gives interval labels. One
        /// function with one equation also gets the linearization check.
        /// </summary>
        private static void EvaluateAndSolveCategories(CompoundPolyStr inpoly, int funcCount, bool lineSeg,
            int exprCount, int trigExprCount, int equationsCount, int intervalCount, int varCount,
            int xyEquationsCount)
        {
            if (funcCount > 0)
            {
                FunctionEvaluateCategories(inpoly);
            }
            else if (!lineSeg)
            {
                if (exprCount == 1 || trigExprCount == 1)
                {
                    if (equationsCount >= 1)
                    {
                        _category.Add("evaluate");

                        // Line tags and underscores become commas, and the first piece with "="
                        // (or else the second piece) is taken as the equation.
                        var temp = inpoly.str.Replace("<n>", "").Replace("<N>", ",")
                            .Replace("_", ",").Split(',');
                        var input = temp[0].Contains("=") ? new EquationStr(temp[0]) : new EquationStr(temp[1]);

                        // With a single variable overall and an equation that sets it to a number
                        // or numeric fraction, "x^2+3x-4,x=1" gets synthetic_division.
                        if (inpoly.VarListNoConstantsA().Count == 1 && input.hasVariableNoConst &&
                            ((input.LeftSide.isSingleVariableOnly &&
                               (input.RightSide.IsNumeric() || input.RightSide.isNumericFraction()))
                              || (input.RightSide.isSingleVariableOnly &&
                                  (input.LeftSide.IsNumeric() || input.LeftSide.isNumericFraction()))))
                            _category.Add("synthetic_division");
                    }
                }
                else if (intervalCount == 1 && equationsCount == 1)
                {
                    EquationIntervalCategories(xyEquationsCount);
                }

                if (varCount == 1)
                    _category.Add("equation_var");
            }

            if (funcCount == 1 && equationsCount == 1)
            {
                FunctionEvaluateLinearization(inpoly);
            }
        }

        private static List<string> PiecewiseOrPolynomialAndPointCategories(bool hasPiecewise, int exprCount,
            int points,
            int numCount, CompoundPolyStr inpoly)
        {
            if (hasPiecewise)
                PiecewiseCategories();
            if (exprCount == 1 && points == 1)
            {
                PolynomialAndPointCategories(numCount, inpoly);
            }

            return _category;
        }

        /// <summary>
        /// Labels input with several entries, using FindInputProperties counts. Piecewise input and
        /// an expression with a point exit early. Then come tables or triangles, and statistics or
        /// a general chain. A chain compares the counts with the number of entries. Overlays for
        /// functions, inequalities, x/y pairs, variable lists and two-equation forms come last.
        /// </summary>
        private static List<string> MultipleInputChecks(CompoundPolyStr inpoly, EquationSystemStr sys,
            bool hasPiecewise, ProductName productName)
        {
            // Taken before any rewrite so every later comparison uses the entry count of the
            // system passed in.
            int originalCount = sys.getAllEq().Count;
            var values = FindInputProperties(inpoly, sys);

            // FindCategory passes false for hasPiecewise, so from there only the
            // expression-with-point case exits here.
            if (hasPiecewise || (values.ExprCount == 1 && values.Points == 1))
            {
                return PiecewiseOrPolynomialAndPointCategories(hasPiecewise, values.ExprCount,
                    values.Points, values.NumCount, inpoly);
            }

            if (inpoly.str.Contains("table"))
                SetTableCategories(inpoly, productName);
            else if (HasTriangleSide(sys))
                SetTriangleEquationCategories(sys);

            if (productName.isStatistics || productName.isFiniteMath)
            {
                SetStatisticsAndFinitemathCategories(inpoly, sys, values.Equ, values.Ineq,
                    values.FuncProbCount, values.ProbOfEventGivenEvent, values.ProbOfEventAndEvent,
                    values.ProbOfEventOrEvent, values.FuncEvalCount);
            }
            else
            {
                // General chain; only the first matching case runs.
                if (values.Equ == 2 && inpoly.hasVarEquals("r") &&
                    (inpoly.hasVarEquals("θ") || inpoly.hasVarEquals("n")))
                {
                    _category.Add("arcLength_angle_and_raduis");
                }
                else if (values.XEqualNum == 2)
                    ClearAndAdd("quadratic_solution_set");
                else if (values.FuncEvalCount == 2)
                {
                    _category.Add("twoFuncEval");
                }
                else if (values.HasSlope)
                {
                    SlopeCategories(sys.equationcount, values.FuncEvalCount, values.HasYint);
                }
                else if (values.NumberSets == sys.equationcount)
                {
                    RelationsAndSetsCategories(values.RelationSetsCount);
                }
                else if (values.Relations == sys.equationcount)
                {
                    _category.Add("func_points_oper");
                }
                else if (values.M == 1 && values.Equ == 2)
                {
                    TwoEquationsAndOneMultipleInequalityCategories(inpoly, values.Equ, values.M);
                }
                else if (values.FuncCount == 1 && values.Equ == 1)
                {
                    FunctionAndEquationCategories(inpoly);
                }
                else if (values.Points3D > 0)
                {
                    Points3DCategories(inpoly, values.Points3D);
                }
            }

            // Point input, line segments without 3D points, and inequality systems come first in
            // this chain, before the count-based list cases.
            if (values.HasPoint)
            {
                PointsCategory(inpoly, values.HasLine, values.HasRadius, values.HasYint, values.HasSlope,
                    values.Equxy, values.Ineq, values.FuncCount, values.Interval, values.Points,
                    values.PointsWithVar, values.Equ, originalCount, values.FuncVar);
            }
            else if (values.LineSeg && !values.Has3DPoint)
            {
                LineSegmentCategories(values.Equ, originalCount, values.HasSlope);
            }
            else if (values.Ineq == originalCount - 1 && (values.Equ == 1 || values.ExprCount == 1))
            {
                ClearAndAdd("systems_ineq_eq");
            }
            else if (values.Ineq == originalCount)
            {
                ClearAndAdd("systems_ineq");
                bool hasOnlyOneSameVar = true;
                // The first entry's variable is the reference; every inequality must have exactly
                // that one variable.
                var oneVar = sys.getAllEq()[0].getVarNoConstants(0);
                foreach (var eq in sys.getAllEq())
                {
                    if (eq.variableNoConstantsCount != 1 || eq.getVarNoConstants(0) != oneVar)
                        hasOnlyOneSameVar = false;
                }

                if (hasOnlyOneSameVar)
                    _category.Add("systems_ineq_oneSameVar");
            }
            else if ((values.M == 1 && values.FuncCount == 1) ||
                     (values.FuncCount == 1 && values.Interval == 1 && originalCount == 2))
            {
                FunctionIntervalCategories(values.FuncVar);
            }
            else if (values.Equ == 5 && inpoly.hasVariable("n") && inpoly.hasVariable("x") &&
                     inpoly.str.Contains("xb"))
            {
                ClearAndAdd("claim_mean");
                _category.Add("ttest");
            }
            else if ((values.Equ == originalCount) && !_category.Contains("slope_yIntercept"))
            {
                ListOfEquationsCategories(inpoly, sys, productName, values.Equ, values.HasVarEqual,
                    values.HasXequal, values.HasYequal);
            }
            else if (values.Equ == 2 && values.Newton)
            {
                ClearAndAdd("newtons");
                _category.Add("systems");
            }
            else if (values.Equ == 1 && (values.M == 1 || values.Interval == 1) && originalCount == 2)
            {
                EquationIntervalCategories(values.Equxy);
            }
            else if (values.Equ == 1 && values.M > 0)
            {
                EquationIntervalCategories(values.Equxy);
            }
            else if (values.FuncCount == originalCount)
            {
                ListOfFunctionsCategories(inpoly, sys, values.FuncCount);
            }
            else if ((values.M == 1 || values.Ineq == 1) && values.Equ == 2)
            {
                StatisticsCategories(inpoly);
            }
            else if (values.M == 1 && values.Equ == 4 && inpoly.hasVariable("a") && inpoly.hasVariable("n"))
            {
                ClearAndAdd("claim_mean");
            }
            else if (originalCount - values.Equ == 1)
            {
                EvaluateAndSolveCategories(inpoly, values.FuncCount, values.LineSeg, values.ExprCount,
                    values.TrigExprCount, values.Equ, values.Interval, values.VarCount, values.Equxy);
            }
            else if (values.Equ == 1 && values.TrigExprCount == 1)
            {
                ClearAndAdd("evaluate_trig_sing");
            }
            else if (values.ExprCount == originalCount && !HasTableCategories(inpoly))
            {
                ListOfExpressionsCategories(inpoly, sys, productName, values.ExprCount);
            }
            else if (values.ExprCount == originalCount - 1 && values.Equ == 1 && !inpoly.hasPercent)
            {
                ClearAndAdd("list_and_equation");
            }
            else if (values.Points == originalCount)
            {
                PointsCategories(values.Points);
            }

            // Function declarations add FunctionCategories labels on top of whatever the chain
            // produced.
            if (Variables.FunctionDeclaration.IsMatch(inpoly.str) || Variables.FunctionDeclaration2.IsMatch(inpoly.str))
            {
                FunctionCategories(inpoly, values.FuncCount, values.FuncEvalNoRightSide);
            }
            else if (values.Equ == 1 && values.Ineq + values.Equ == originalCount && values.Ineq > 0 &&
                     inpoly.variableNoConstantsCount == 1)
            {
                _category.Add("systems_ineq");
                // If only one var and all inequations are one var operations
                bool hasOnlyOneSameVar = true;
                var oneVar = sys.getAllEq()[0].getVarNoConstants(0);
                foreach (var eq in sys.getAllEq())
                {
                    if (eq.variableNoConstantsCount != 1 || eq.getVarNoConstants(0) != oneVar)
                        hasOnlyOneSameVar = false;
                }

                if (hasOnlyOneSameVar)
                    _category.Add("systems_ineq_oneSameVar");
            }

            if (values.TrigEqu == 1 && values.TrigExprCount == 1 && originalCount == 2)
            {
                _category.Add("evaluate_trigExpression");
            }
            else if (values.Equxy == 2)
            {
                TwoXyEquations();
            }
            else if (values.Points == 1)
            {
                FunctionAndPointOrEquationAndPointCategories(values.FuncCount, values.Equ, inpoly);
            }

            // Several entries with variables and no equal sign read as a set of variables.
            if (sys.equationcount > 1 && !inpoly.hasEqual && inpoly.hasVariable())
            {
                _category.Add("set_var");
            }

            // A comma list with variables and no equal signs, operators, exponents, logs, radicals
            // or trig: more than one point from PointStr adds point_list_with_var.
            if (sys.variableCount > 0 && !sys.hasAnyEqual() && !sys.hasExponent() && !sys.hasLog && !sys.hasRadical &&
                !sys.str.Contains("+") && !sys.str.Contains("*") && !sys.hasTrig && sys.hasComma)
            {
                var pntListing = new PointStr(sys.str);
                if (HasCategory(_category, "set_var") && pntListing.Point.Count() > 1)
                    _category.Add("point_list_with_var");
            }

            EquationSystemStr origSys = new EquationSystemStr(inpoly.str);
            // Three entries where the second and third set x and y, each with one variable, as in
            // a function followed by x= and y= lines.
            if (origSys.equationcount == 3 && origSys.get_equation(1).isEquation &&
                origSys.get_equation(1).variableCount == 1 &&
                origSys.get_equation(1).str.StartsWith("x=") && origSys.get_equation(2).isEquation &&
                origSys.get_equation(2).variableCount == 1 && origSys.get_equation(2).str.StartsWith("y="))
            {
                _category.Add("func_twoEqs");
            }
            return _category;
        }

        /// <summary>
        /// Tells a reaction from an ordinary equation: "=&gt;" or a single "=" in text that is
        /// neither a function nor an exponent form. Math-looking cases give false: exactly x and y,
        /// one variable, trig, no variables, or a numeric term on either side.
        /// </summary>
        private static bool IsChemicalEq(string userProb)
        {
            var thisCompound = new CompoundPolyStr(userProb);
            var hasRegularEq = true;
            if (userProb.Contains("=>") ||
                (userProb.Contains("=") && userProb.Split('=').Length - 1 == 1 && !thisCompound.isFunction() &&
                 !thisCompound.hasExponent()))
            {
                var equation = new EquationStr(userProb);
                if ((thisCompound.VarListNoConstantsA().Count == 2 && thisCompound.str.ToLower().Contains("x") &&
                     thisCompound.str.ToLower().Contains("y")) ||
                    (thisCompound.VarListNoConstantsA().Count == 1 || (new EquationStr(userProb)).hasTrig ||
                     thisCompound.VarListNoConstantsA().Count == 0 ||
                     equation.LeftSide.HasNumericTerm() || equation.RightSide.HasNumericTerm()))
                {
                    hasRegularEq = false;
                }
            }
            else
            {
                hasRegularEq = false;
            }

            return hasRegularEq;
        }

        /// <summary>
        /// Matches fixed English phrases and notation in order: mass or volume questions, ions,
        /// heat questions, percent data, reactions, gas laws, sentence questions, single-variable
        /// equations, atoms and molecules. It clears the list first, and input that fits none is
        /// classified as math.
        /// </summary>
        private static List<string> FindCategChem(string userProb, ProductName productName)
        {
            // Built once from the text with subscript brackets removed; it is used only in the
            // atom and molecule branches.
            var molecule = new Solver.Molecule(userProb.Replace("「+", "").Replace("「", "").Replace("」", ""));

            _category.Clear();
            if (userProb.Contains("<C>") || userProb == string.Empty)
            {
                // Tagged chemistry input and empty input return null, not an empty list. The
                // caller then keeps its current _category list.
                return null;
            }
            else if (userProb.Contains("Using the ") && userProb.Contains(" find the "))
            {
                if (userProb.Contains(" find the volume"))
                    _category.Add("find_volume");
                else if (userProb.Contains(" find the mass"))
                    _category.Add("find_mass");
            }
            else if (userProb.Contains("+^") || userProb.Contains("-^"))
                _category.Add("ion");
            else if (userProb.Contains("How much heat is needed"))
                _category.Add("warm_water");
            else if (userProb.Contains("What is the specific heat"))
                _category.Add("specific_heat");
            else if (userProb.Contains("What mass of "))
                _category.Add("mass_req_heat");
            else if (userProb.Contains(",") && userProb.Contains("%"))
            {
                if (userProb.Contains("mm"))
                    _category.Add("find_partial");
                else
                    _category.Add("mass_percent");
            }
            else if (IsChemicalEq(userProb))
            {
                _category.Add("chem_equation");
            }
            else if ((userProb.Contains("P") || userProb.Contains("V")) && userProb.Contains("="))
            {
                _category.Add("pvt");
            }
            else if (userProb.Contains(" "))
            {
                if (!userProb.Contains(","))
                {
                    if (userProb.Contains("How many moles of"))
                    {
                        _category.Add("moles_of_solute");
                    }
                    else if (userProb.Contains("Find the mass"))
                    {
                        _category.Add("mass_of_solute");
                    }
                    else if (userProb.Contains(" in ") && userProb.StartsWith("Find the concentration of"))
                    {
                        _category.Add("concentration");
                    }
                    else if ((Variables.Kg.IsMatch(userProb)))
                    {
                        _category.Add("molecule_weight");
                    }
                    else if (userProb.Contains("solution"))
                    {
                        _category.Add("solution");
                    }
                }
            }
            else if ((new EquationStr(userProb)).isEquation && (new EquationStr(userProb)).variableNoConstantsCount == 1)
            {
                _category.Add("equation");
            }
            else if (molecule.isSingleAtom())
            {
                _category.Add("element");
                _category.Add("molecule");
            }
            else if (molecule.isValid())
            {
                _category.Add("molecule");
            }
            else
            {
                // Classified again as math with checkChem false, so the nested call cannot come
                // back here.
                _category = FindCategory(userProb, false, false, productName);
            }

            return _category;
        }
    }
}
