/*
 * Expands a topic's template text into the list of Subject entries offered for one problem,
 * filling tokens such as @VAR, @EQ, @POINT1, @SET1, @QUADRANT or @PROBABILITY from the parsed
 * problem string. AddCustomTopics first rewrites mixed numbers into superscript and subscript
 * fraction form. It then switches on the subject id to one handler, passing the template text as
 * textOverride and a shared collection that each handler the switch calls appends to. Handlers
 * parse the input with the equation, point, segment, set, relation and triangle string classes,
 * usually emitting one Subject per candidate variable, ordering or quadrant. Afterwards "~" root
 * markers and backticks in the filled text become radical signs and π.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Equations;
using Solver.General;
using Solver.Points;

namespace Solver.Input
{
    /// <summary>
    /// All members are static and the class keeps no fields, so every handler works only from its
    /// arguments and writes its results into the collection it is given.
    /// </summary>
    class CustomizeTopics
    {
        /// <summary>
        /// Returns a new collection holding every Subject produced for probIn, in the order the
        /// chosen handler appended them. subjIn.userScreen is the template passed to handlers as
        /// textOverride. inputFormat is read only by the variable handler for ids 1, 3, 5 and 52,
        /// and geomData only by the angle and segment handlers. Handlers may add nothing, so an
        /// empty result is possible.
        /// </summary>
        public static IEnumerable<Subject> AddCustomTopics(Subject subjIn, string probIn, string inputFormat, GeomData geomData) {
            // The working id starts as the caller's id but can be replaced below; from then on
            // both the branch choice and the ids given to new Subjects use this value, not
            // subjIn.id.
            int sid = subjIn.id;
            Collection<Subject> idCollect = new Collection<Subject>();

            // A template reading exactly "Solve for VAR" is routed through id 3, so it goes to the
            // variable handler shared with ids 1, 5 and 52 whatever the caller's id was.
            if (subjIn.userScreen == "Solve for VAR")
            {
                sid = 3;
            }

            //Modify problem to use Solver format so we don't have to make tweaks to how it's passed into the solver.
            if (Variables.MixedNumberCustomizeTopics.IsMatch(probIn))
            {
                // The regex's three groups are wrapped as "?g1,g2,g3?", so after splitting on '?'
                // every odd index holds one comma-joined match. For groups 2, 3 and 4, the piece
                // "2,3,4" is replaced by "2³/₄": first group kept, second superscripted, a slash,
                // third subscripted.
                string modProbIn = Variables.MixedNumberCustomizeTopics.Replace(probIn, "?$1,$2,$3?");
                string[] replSplit = modProbIn.Split('?');
                for (int i = 1; i < replSplit.Count(); i = i + 2)
                {
                    // Each wrapped piece is expected to hold exactly three comma-separated parts;
                    // bits[1] and bits[2] are read directly.
                    string[] bits = replSplit[i].Split(',');
                    modProbIn = modProbIn.Replace(replSplit[i], (bits[0] + GetSuperscript(bits[1])) + '/' + GetSubscript(bits[2]));
                }
                // With every match rewritten, all '?' characters are removed, which drops the
                // wrappers and leaves only the fraction text.
                probIn = modProbIn.Replace("?", "");
            }

            // Each case passes the template as textOverride together with idCollect; grouped case
            // labels share one handler that still receives the specific id, so the handler can
            // tell those ids apart.
            switch (sid)
            {
                case 146:
                    Topic146(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1:
                case 3:
                case 5:
                case 52:
                    Topic1_3_5_52(probIn, inputFormat, sid, idCollect, subjIn.userScreen);
                    break;
                case 487:
                    Topic487(geomData, sid, idCollect, subjIn.userScreen);
                    break;
                case 488:
                    Topic488(geomData, sid, idCollect, subjIn.userScreen);
                    break;
                case 386:
                    Topic386(probIn, idCollect, subjIn.userScreen);
                    break;
                case 590:
                    Topic590(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 599:
                    Topic599(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 591:
                case 594:
                case 589:
                case 598:
                case 701:
                    Topic591_594_589_598_701(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 659:
                case 664:
                    Topic659_664(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 755:
                    Topic755(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 756:
                    Topic756(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 715:
                    Topic715(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 730:
                    Topic730(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 739: //Conditional of not Disjoint Events
                    Topic739(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 740: //Probability of Disjoint Events
                    Topic740(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 731:
                    Topic731(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 738:
                    Topic738(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 732:
                    Topic732(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 741: //Independent Events
                    Topic741(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 733:
                    Topic733(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 734:
                    Topic734(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 735:
                    Topic735(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 299:
                    Topic299(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 717:
                    Topic717(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 718:
                    Topic718(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 721:
                case 722:
                    Topic721_722(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 712:
                    Topic712(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 713:
                    Topic713(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 698:
                    Topic698(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1074:
                case 1120:
                case 1121:
                case 1122:
                    Topic1074_1120_1121_1122(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1155:
                    Topic1155(probIn, idCollect, subjIn.userScreen);
                    break;
                case 681:
                    Topic681(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 771:
                    Topic771(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 680:
                    Topic680(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 682:
                    Topic682(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 59:
                    Topic59(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 568:
                    Topic568(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 278:
                    Topic278(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 284:
                case 375:
                    Topic284_375(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 279:
                    Topic279(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 181:
                    Topic181(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 43: //Find the indicated trig info
                case 374:
                case 379:
                    Topic43_374_379(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1060:
                    Topic1060(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 232:
                    Topic232(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1131:
                case 1132:
                    Topic1131_1132(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1163:
                    Topic1163(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1181:
                    Topic1181(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1189:
                case 1190:
                    Topic1189_1190(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                case 1196:
                    Topic1196(probIn, sid, idCollect, subjIn.userScreen);
                    break;
                default:
                    // Ids in this list take the equation route, where the branch below depends on
                    // whether the parsed equation is a function or not.
                    if (sid == 44 || sid == 209 || sid == 364 || (sid >= 364 && sid <= 373) || sid == 14 || sid == 46 || sid == 47 || sid == 48 || (sid >= 24 && sid <= 27))
                    {
                        // The markers <Z> and <z> are removed, <N> becomes a comma and <n> is
                        // removed before the text is parsed as an equation.
                        EquationStr trigEq = new EquationStr(probIn.Replace("<Z>", "").Replace("<z>", "").Replace("<N>", ",").Replace("<n>", ""));
                        // When the left side cleans to exactly "y", the equation is already solved
                        // for y, so y is left out of the variable choices below.
                        bool solvedForY = trigEq.LeftSide.cleanForCustomTopics() == "y";
                        // For a non-function equation, one Subject is added per variable listed by
                        // VarListNoConstantsA, skipping y when solvedForY holds and any variable
                        // named U.
                        if (!trigEq.isFunction())
                        {
                            bool addedVar = false;
                            foreach (string varName in trigEq.VarListNoConstantsA())
                            {
                                if (!(varName == "y" && solvedForY) && varName != "U")
                                {
                                    Subject s = new Subject(sid);
                                    s.userScreen = subjIn.userScreen;
                                    // A T written between <Z> and <z> in the raw problem is shown
                                    // as θ; any other variable name goes into @VAR unchanged.
                                    if (probIn.Contains("<Z>T<z>") && varName == "T")
                                    {
                                        s.userScreen = s.userScreen.Replace("@VAR", "θ");
                                    }
                                    else
                                    {
                                        s.userScreen = s.userScreen.Replace("@VAR", varName);
                                    }
                                    addedVar = true;
                                    idCollect.Add(s);
                                }
                            }
                            // If every variable was skipped, for example an equation whose only
                            // variable is the y it is solved for, one Subject with @VAR set to x
                            // is still added so the list is not empty.
                            if (!addedVar)
                            {
                                Subject s = new Subject(sid);
                                s.userScreen = subjIn.userScreen;
                                s.userScreen = s.userScreen.Replace("@VAR", "x");
                                idCollect.Add(s);
                            }
                        }
                        else if (sid == 14 || (sid >= 24 && sid <= 27))
                        {
                            Subject s = new Subject(sid);
                            s.userScreen = subjIn.userScreen;
                            // Function input with id 14 or 24 through 27 names no variable: the
                            // text " - d/d@VAR" is cut out of the template and the rest is kept.
                            s.userScreen = s.userScreen.Replace(" - d/d@VAR", "");
                            idCollect.Add(s);
                        }
                        else
                        {
                            Subject s = new Subject(sid);
                            s.userScreen = subjIn.userScreen;
                            // Any other function input fills @VAR with the variable FunctionStr
                            // reads from the same cleaned text.
                            s.userScreen = s.userScreen.Replace("@VAR", new FunctionStr(trigEq.str).Var);
                            idCollect.Add(s);
                        }
                    }
                    else if (sid >= 1191 && sid <= 1192)
                    {
                        // For ids 1191 and 1192, the first item whose right side contains a
                        // variable supplies its first non-constant variable; if no item has one,
                        // @VAR is replaced with empty text.
                        String userVar = "";
                        foreach (EquationStr eq in new EquationSystemStr(probIn).getAllEq())
                        {
                            if (eq.RightSide.hasVariable())
                            {
                                userVar = eq.RightSide.getVarNoConstants(0);
                                break;
                            }
                        }
                        Subject s = new Subject(sid);
                        s.userScreen = subjIn.userScreen;
                        s.userScreen = s.userScreen.Replace("@VAR", userVar);
                        idCollect.Add(s);
                    }
                    else
                    {
                        // Any other id passes the caller's Subject through, so the later π and
                        // root rewrites modify that same object rather than a copy.
                        idCollect.Add(subjIn);
                    }
                    break;
            }

            //Fix roots display
            if (idCollect.Count > 0 && idCollect[0].userScreen.Contains("~"))
            {
                // Only the first Subject's text decides whether this pass runs, yet every Subject
                // is rewritten. Both "~;" and "~(" become '!' so the text splits right after each
                // root marker; a piece holding ';' starts with a root index ("3;x~" gives "3"),
                // and a piece holding ")~" contributes the text before it.
                string[] roots = idCollect[0].userScreen.Replace("~;", "!").Replace("~(", "!").Split('!');
                Collection<string> rootNums = new Collection<string>();
                foreach (string root in roots)
                {
                    if (root.Contains(";"))
                    {
                        rootNums.Add(root.Split(';')[0]);
                    }
                    else if (root.Contains(")~"))
                    {
                        rootNums.Add(root.Replace(")~", "!").Split('!')[0]);
                    }
                }

                foreach (string rootNum in rootNums)
                {
                    // For each collected index the marker "~;n;" becomes "~", the superscript
                    // index and a radical sign, so "~;3;x~" turns into "~³√x~"; the remaining "~"
                    // characters are cleared in the next loop.
                    string superRootNum = GetSuperscript(rootNum);
                    for (int i = 0; i < idCollect.Count; i++)
                    {
                        string[] parts = idCollect[i].userScreen.Split(' ');

                        // Parentheses are counted in the last space-separated word before any
                        // replacement; if that word had more '(' than ')', one ')' is appended to
                        // the whole text.
                        int openParenLen = parts.Last().Split('(').Length - 1;
                        int closeParenLen = parts.Last().Split(')').Length - 1;

                        idCollect[i].userScreen = idCollect[i].userScreen.Replace("(~", "~").Replace("~)", "~").Replace("~;" + rootNum + ";", "~" + superRootNum + "√");
                        if(openParenLen > closeParenLen)
                        {
                            idCollect[i].userScreen = idCollect[i].userScreen + ")";
                        }
                    }
                }

                for (int i = 0; i < idCollect.Count; i++)
                {
                    string[] parts = idCollect[i].userScreen.Split(' ');

                    int openParenLen = parts.Last().Split('(').Length - 1;
                    int closeParenLen = parts.Last().Split(')').Length - 1;

                    // The order of these replacements matters: "(~" and "~)" collapse to "~"
                    // first, then "~(" becomes "√(" and ")~" becomes ")", and only then are all
                    // remaining "~" removed. So "~(x+1)~" ends as "√(x+1)", and each backtick
                    // becomes π.
                    idCollect[i].userScreen = idCollect[i].userScreen.Replace("`", "π").Replace("(~", "~").Replace("~)", "~").Replace("~(", "√(").Replace(")~", ")").Replace("~", "");
                    if (openParenLen > closeParenLen)
                    {
                        idCollect[i].userScreen = idCollect[i].userScreen + ")";
                    }
                }
            }

            // Every returned Subject has its backticks turned into π here, whether or not the root
            // pass ran; the Subjects are the same objects the handlers created, gathered into a
            // fresh collection.
            Collection<Subject> idCollectReturn = new Collection<Subject>();
            foreach (Subject s in idCollect)
            {
                s.userScreen = s.userScreen.Replace("`", "π");
                idCollectReturn.Add(s);
            }

            return idCollectReturn;
        }

        /// <summary>
        /// Tests whether a compound expression reads as a coordinate point: no variable, the text
        /// before the first comma has exactly one more '(' than ')', and the piece after it, up to
        /// any next comma, exactly one more ')' than '('. For "(2,3)" the parts "(2" and "3)" each
        /// give 1, so it is a point. At least one comma is required, as splitInput[1] is read
        /// directly.
        /// </summary>
        private static Boolean IsPoint(CompoundPolyStr input)
        {
            //no variable and has parenthesis and has a comma
            string[] splitInput = input.str.Split(',');
            string first = splitInput[0];
            return !input.hasVariableNoConst && CountChars(first, '(') - CountChars(first, ')') == 1 
                && CountChars(splitInput[1], ')') - CountChars(splitInput[1], '(') == 1;
        }

        /// <summary>
        /// Counts occurrences of ch by a linear scan over the string; an empty string gives 0.
        /// </summary>
        private static int CountChars(string input, char ch)
        {
            int r = 0;
            foreach (char c in input)
                if (c == ch) r++;
            return r;
        }

        public static void Topic1181(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            ArrayList matches = new ArrayList();
            string point = "";

            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (!eq.isEquation && IsPoint(new CompoundPolyStr(eq.str)))
                {
                    point = eq.cleanForCustomTopics();
                }
                else
                {
                    matches = GetImplicitChoices(eq.cleanForCustomTopics());
                }
            }

            Subject s1 = new Subject(sid);
            Subject s2 = new Subject(sid);
            s1.userScreen = s1.userScreen.Replace("@IMPLICIT", matches[0].ToString()).Replace("@POINT1", point);
            s2.userScreen = s2.userScreen.Replace("@IMPLICIT", matches[1].ToString()).Replace("@POINT1", point);
            outIdent.Add(s1);
            outIdent.Add(s2);

        }
        /// <summary>
        /// Maps each ASCII digit to its Unicode superscript form one character at a time and leaves
        /// every other character as it is, so "12" becomes "¹²" and "x2" becomes "x²".
        /// </summary>
        public static String GetSuperscript(string number)
        {
            return number.Replace("0", "⁰").Replace("1", "¹").Replace("2", "²").Replace("3", "³").Replace("4", "⁴")
            .Replace("5", "⁵").Replace("6", "⁶").Replace("7", "⁷").Replace("8", "⁸").Replace("9", "⁹");
        }
        /// <summary>
        /// Same digit-by-digit mapping into Unicode subscript digits, for example "10" becomes
        /// "₁₀"; non-digits pass through unchanged.
        /// </summary>
        public static String GetSubscript(string number)
        {
            return number.Replace("0", "₀").Replace("1", "₁").Replace("2", "₂").Replace("3", "₃").Replace("4", "₄")
            .Replace("5", "₅").Replace("6", "₆").Replace("7", "₇").Replace("8", "₈").Replace("9", "₉");
        }

        private static void Topic146(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            s.userScreen = s.userScreen.Replace("@EQ", (!eqSys.get_equation(1).isFunction()) ? eqSys.get_equation(1).cleanForCustomTopics().Replace("`", "π") : eqSys.get_equation(0).cleanForCustomTopics().Replace("`", "π"));
            outIdent.Add(s);
        }

        /// <summary>
        /// Plus signs are inserted before parsing, then the first two items are read as functions.
        /// Both composition orders use the first function's variable, so f(x) and g(x) give
        /// "f(g(x))" and "g(f(x))", each in its own Subject, in that order.
        /// </summary>
        private static void Topic232(string probIn, int sid, Collection<Subject> outIdent, string textOverride)
        {
            EquationSystemStr sys = new EquationSystemStr(Problem.addInitialPlusSigns(probIn, null));
            FunctionStr f1 = new FunctionStr(sys.get_equation(0).cleanForCustomTopics()), f2 = new FunctionStr(sys.get_equation(1).cleanForCustomTopics());
            string s1 = (f1.FuncName) + "(" + (f2.FuncName) + "(" + (f1.Var) + "))";
            string s2 = (f2.FuncName) + "(" + (f1.FuncName) + "(" + (f1.Var) + "))";
            if (sid == 1231)
            {
                s1 = s1 + "'";
                s2 = s2 + "'";
            }

            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@COMPOSITION", s1);
            outIdent.Add(s);

            Subject s_2 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s_2.userScreen = textOverride;
            s_2.userScreen = s_2.userScreen.Replace("@COMPOSITION", s2);
            outIdent.Add(s_2);
        }

        private static void Topic43_374_379(String probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            // The arc forms are removed before the plain trig names, since removing "sin" from
            // "arcsin" first would leave "arc" behind. Each implicit choice of the stripped text
            // becomes one Subject, with T shown as θ when the problem writes <Z>T.
            ArrayList matches = GetImplicitChoices(probIn.Replace("<Z>", "").Replace("<z>", "").Replace("arcsin", "")
                .Replace("arccos", "").Replace("arctan", "").Replace("arcsec", "").Replace("arccsc", "").Replace("arccot", "")
                .Replace("sin", "").Replace("cos", "").Replace("tan", "").Replace("cot", "").Replace("sec", "").Replace("csc", "")
                .Replace("log", "").Replace("ln", ""));
            foreach (string key in matches)
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace("@IMPLICIT", (key.Contains("T") && probIn.Contains("<Z>T")) ? key.Replace("T", "θ") : key);
                outIdent.Add(s);
            }
        }

        private static void Topic181(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            // One Subject per distinct variable the system reports, each with @VAR set to that
            // name; a system with no variables adds nothing.
            foreach (string key in eqSys.uniqueVariables())
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace("@VAR", key);
                outIdent.Add(s);
            }
        }

        private static void Topic279(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            // The input is treated as a comma-separated list whose length n gives the two
            // positions after its end, n+1 and n+2; for "1,4,9" these are 4 and 5. The template
            // must contain " @NUM " with its surrounding spaces, which are kept.
            int eqLen = probIn.Split(',').Length;
            for (int position = eqLen + 1; position <= eqLen + 2; position++)
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace(" @NUM ", " " + Convert.ToString(position) + " ");
                outIdent.Add(s);
            }
        }

        public static void Topic284_375(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            // With an @NTH template, three Subjects for 2nd, 3rd and 4th are added, each starting
            // from the text new Subject(sid) provides rather than from textOverride; otherwise one
            // Subject carries the override text. Contains is called on textOverride, so it must
            // not be null.
            if (textOverride.Contains("@NTH"))
            {
                foreach (string ordinal in (new string[] { "2nd", "3rd", "4th" }))
                {
                    s = new Subject(sid);
                    s.userScreen = s.userScreen.Replace("@NTH", ordinal);
                    outIdent.Add(s);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                outIdent.Add(s);
            }
        }

        public static void Topic278(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            // The ordinals come from the list length: n comma-separated items give positions n+1
            // and n+2, turned into ordinal text by AlgStr.addNumberSuffix. Without @NTH a single
            // Subject with the override text is added.
            int eqLen = probIn.Split(',').Length;
            if (textOverride.Contains("@NTH"))
            {
                for (int position = eqLen + 1; position <= eqLen + 2; position++)
                {
                    s = new Subject(sid);
                    string ordinal = Solver.Core.AlgStr.addNumberSuffix(position);
                    s.userScreen = s.userScreen.Replace("@NTH", ordinal);
                    outIdent.Add(s);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                outIdent.Add(s);
            }
        }

        /// <summary>
        /// Builds the three ordinal Subjects (2nd, 3rd, 4th) from an id alone and returns them in a
        /// new collection instead of appending to a shared one.
        /// </summary>
        public static Collection<Subject> Topic284_375PreTranslate(int sid)
        {
            Collection<Subject> outIdent = new Collection<Subject>();
            foreach (string ordinal in (new string[] { "2nd", "3rd", "4th" }))
            {
                Subject s = new Subject(sid);
                s.userScreen = s.userScreen.Replace("@NTH", ordinal);
                outIdent.Add(s);
            }
            return outIdent;
        }

        public static Collection<Subject> Topic278PreTranslate(string probIn, int sid)
        {
            Collection<Subject> outIdent = new Collection<Subject>();
            int eqLen = probIn.Split(',').Length;
            for (int position = eqLen + 1; position <= eqLen + 2; position++)
            {
                Subject s = new Subject(sid);
                string ordinal = Solver.Core.AlgStr.addNumberSuffix(position);
                s.userScreen = s.userScreen.Replace("@NTH", ordinal);
                outIdent.Add(s);
            }
            return outIdent;
        }

        private static void Topic568(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            string var = "";
            // The last comma-separated piece without "=" becomes @VAR, so "x+y=3,y" gives "y"; if
            // every piece has "=", @VAR is replaced with empty text.
            foreach (string s in probIn.Split(','))
            {
                if (!s.Contains("="))
                {
                    var = s;
                }
            }

            Subject subject = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) subject.userScreen = textOverride;
            subject.userScreen = subject.userScreen.Replace("@VAR", var);
            outIdent.Add(subject);
        }

        private static void Topic59(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {

            EquationStr eq = new EquationStr(probIn);
            TrigTermStr T = null;
            double sideValue = 0;
            // Exactly one side must hold the trig term and the other side no variable; otherwise T
            // stays null and no Subject is added. The constant side's decimal value then picks the
            // case.
            if (eq.LeftSide.hasTrig && !eq.RightSide.hasVariable())
            {
                T = new TrigTermStr(eq.LeftSide.cleanForCustomTopics());
                sideValue = eq.RightSide.toDecimal();
            }
            else if (eq.RightSide.hasTrig && !eq.LeftSide.hasVariable())
            {
                T = new TrigTermStr(eq.RightSide.cleanForCustomTopics());
                sideValue = eq.LeftSide.toDecimal();
            }

            if (T != null)
            {
                if (sideValue > 0)
                {
                    if (T.isSin() || T.isCsc())
                    {
                        Subject subject_1 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_1.userScreen = textOverride;
                        subject_1.userScreen = subject_1.userScreen.Replace("@QUADRANT", "I");
                        outIdent.Add(subject_1);
                        subject_1 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_1.userScreen = textOverride;
                        subject_1.userScreen = subject_1.userScreen.Replace("@QUADRANT", "II");
                        outIdent.Add(subject_1);
                    }
                    else if (T.isCos() || T.isSec())
                    {
                        Subject subject_2 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_2.userScreen = textOverride;
                        subject_2.userScreen = subject_2.userScreen.Replace("@QUADRANT", "I");
                        outIdent.Add(subject_2);
                        subject_2 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_2.userScreen = textOverride;
                        subject_2.userScreen = subject_2.userScreen.Replace("@QUADRANT", "IV");
                        outIdent.Add(subject_2);
                    }
                    else if (T.isTan() || T.isCot())
                    {
                        Subject subject_3 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_3.userScreen = textOverride;
                        subject_3.userScreen = subject_3.userScreen.Replace("@QUADRANT", "I");
                        outIdent.Add(subject_3);
                        subject_3 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_3.userScreen = textOverride;
                        subject_3.userScreen = subject_3.userScreen.Replace("@QUADRANT", "III");
                        outIdent.Add(subject_3);
                    }
                }
                else if (sideValue < 0)
                {
                    if (T.isSin() || T.isCsc())
                    {
                        Subject subject_1 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_1.userScreen = textOverride;
                        subject_1.userScreen = subject_1.userScreen.Replace("@QUADRANT", "III");
                        outIdent.Add(subject_1);
                        subject_1 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_1.userScreen = textOverride;
                        subject_1.userScreen = subject_1.userScreen.Replace("@QUADRANT", "IV");
                        outIdent.Add(subject_1);
                    }
                    else if (T.isCos() || T.isSec())
                    {
                        Subject subject_2 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_2.userScreen = textOverride;
                        subject_2.userScreen = subject_2.userScreen.Replace("@QUADRANT", "II");
                        outIdent.Add(subject_2);
                        subject_2 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_2.userScreen = textOverride;
                        subject_2.userScreen = subject_2.userScreen.Replace("@QUADRANT", "III");
                        outIdent.Add(subject_2);
                    }
                    else if (T.isTan() || T.isCot())
                    {
                        Subject subject_3 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_3.userScreen = textOverride;
                        subject_3.userScreen = subject_3.userScreen.Replace("@QUADRANT", "II");
                        outIdent.Add(subject_3);
                        subject_3 = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) subject_3.userScreen = textOverride;
                        subject_3.userScreen = subject_3.userScreen.Replace("@QUADRANT", "IV");
                        outIdent.Add(subject_3);
                    }
                }
                else if (sideValue == 0)
                {
                    string[] quadArray = "I,II,III,IV".Split(',');
                    foreach (string quad in quadArray)
                    {
                        Subject s = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                        s.userScreen = s.userScreen.Replace("@QUADRANT", quad);
                        outIdent.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Takes three points and offers center, focus and vertex role assignments. When all three
        /// x values differ, distances are measured along x; when all x values match and all y
        /// values differ, along y; any other arrangement, including repeated point text, adds
        /// nothing. For each point taken as center, the nearer of the other two becomes the focus
        /// and the farther one the vertex.
        /// </summary>
        private static void Topic682(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            ThreePointStr sys = new ThreePointStr(probIn);
            // A role assignment is made only when the two distances from the center differ by more
            // than this tolerance, so a point equidistant from the other two gets no Subject as
            // center.
            Double o = 0.0001;
            if (sys.point1.Str != sys.point2.Str && sys.point1.Str != sys.point3.Str && sys.point2.Str != sys.point3.Str)
            {
                Double a = Convert.ToDouble(new ExprStr(sys.point1.X.str).toDecimalStr());
                Double b = Convert.ToDouble(new ExprStr(sys.point2.X.str).toDecimalStr());
                Double c = Convert.ToDouble(new ExprStr(sys.point3.X.str).toDecimalStr());
                Double d = Convert.ToDouble(new ExprStr(sys.point1.Y.str).toDecimalStr());
                Double e = Convert.ToDouble(new ExprStr(sys.point2.Y.str).toDecimalStr());
                Double f = Convert.ToDouble(new ExprStr(sys.point3.Y.str).toDecimalStr());
                if (!Numeric.Equals(a, b) && !Numeric.Equals(a, c) && !Numeric.Equals(b, c))
                {
                    // In this branch no point is equidistant from the other two, so each center
                    // yields at most one Subject, up to three in all, with center 1 emitted first.
                    if (!Numeric.Equals(System.Math.Abs(a - b), System.Math.Abs(a - c)) && !Numeric.Equals(System.Math.Abs(b - a), System.Math.Abs(b - c)) && !Numeric.Equals(System.Math.Abs(c - a), System.Math.Abs(c - b)))
                    {
                        if (System.Math.Abs(a - c) > System.Math.Abs(a - b) && System.Math.Abs(System.Math.Abs(a - c) - System.Math.Abs(a - b)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                        if (System.Math.Abs(a - b) > System.Math.Abs(a - c) && System.Math.Abs(System.Math.Abs(a - b) - System.Math.Abs(a - c)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        if (System.Math.Abs(b - c) > System.Math.Abs(b - a) && System.Math.Abs(System.Math.Abs(b - c) - System.Math.Abs(b - a)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(c - b) > System.Math.Abs(c - a) && System.Math.Abs(System.Math.Abs(c - b) - System.Math.Abs(c - a)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(b - a) > System.Math.Abs(b - c) && System.Math.Abs(System.Math.Abs(b - a) - System.Math.Abs(b - c)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(c - a) > System.Math.Abs(c - b) && System.Math.Abs(System.Math.Abs(c - a) - System.Math.Abs(c - b)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                    }
                    else if (Numeric.Equals(System.Math.Abs(a - b), System.Math.Abs(a - c)) || Numeric.Equals(System.Math.Abs(b - a), System.Math.Abs(b - c)) || Numeric.Equals(System.Math.Abs(c - a), System.Math.Abs(c - b)))
                    {
                        // Here at least one point is equidistant from the other two; the same
                        // tests run, but centers 2 and 3 are emitted before center 1. For x values
                        // 0, 2 and 4, point 2 gets nothing and the result is center 3 with focus 2
                        // and vertex 1, then center 1 with focus 2 and vertex 3.
                        if (System.Math.Abs(b - c) > System.Math.Abs(b - a) && System.Math.Abs(System.Math.Abs(b - c) - System.Math.Abs(b - a)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(c - b) > System.Math.Abs(c - a) && System.Math.Abs(System.Math.Abs(c - b) - System.Math.Abs(c - a)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(b - a) > System.Math.Abs(b - c) && System.Math.Abs(System.Math.Abs(b - a) - System.Math.Abs(b - c)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(c - a) > System.Math.Abs(c - b) && System.Math.Abs(System.Math.Abs(c - a) - System.Math.Abs(c - b)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                        if (System.Math.Abs(a - b) > System.Math.Abs(a - c) && System.Math.Abs(System.Math.Abs(a - b) - System.Math.Abs(a - c)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        else if (System.Math.Abs(a - c) > System.Math.Abs(a - b) && System.Math.Abs(System.Math.Abs(a - c) - System.Math.Abs(a - b)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                    }
                }
                else if (Numeric.Equals(a, b) && Numeric.Equals(b, c) && !Numeric.Equals(d, e) && !Numeric.Equals(d, f) && !Numeric.Equals(e, f))
                {
                    // Vertical arrangement: all x values match, so the same role tests run on the
                    // y values d, e and f, in the same order as the x case.
                    if (!Numeric.Equals(System.Math.Abs(d - e), System.Math.Abs(d - f)) && !Numeric.Equals(System.Math.Abs(e - d), System.Math.Abs(e - f)) && !Numeric.Equals(System.Math.Abs(f - d), System.Math.Abs(f - e)))
                    {
                        if (System.Math.Abs(d - f) > System.Math.Abs(d - e) && System.Math.Abs(System.Math.Abs(d - f) - System.Math.Abs(d - e)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                        if (System.Math.Abs(d - e) > System.Math.Abs(d - f) && System.Math.Abs(System.Math.Abs(d - e) - System.Math.Abs(d - f)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        if (System.Math.Abs(e - f) > System.Math.Abs(e - d) && System.Math.Abs(System.Math.Abs(e - f) - System.Math.Abs(e - d)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(f - e) > System.Math.Abs(f - d) && System.Math.Abs(System.Math.Abs(f - e) - System.Math.Abs(f - d)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(e - d) > System.Math.Abs(e - f) && System.Math.Abs(System.Math.Abs(e - d) - System.Math.Abs(e - f)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(f - d) > System.Math.Abs(f - e) && System.Math.Abs(System.Math.Abs(f - d) - System.Math.Abs(f - e)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                    }
                    else if (Numeric.Equals(System.Math.Abs(d - e), System.Math.Abs(d - f)) || Numeric.Equals(System.Math.Abs(e - d), System.Math.Abs(e - f)) || Numeric.Equals(System.Math.Abs(f - d), System.Math.Abs(f - e)))
                    {
                        // Same equidistant handling as the x case: centers 2 and 3 first, then at
                        // most one assignment for center 1.
                        if (System.Math.Abs(e - f) > System.Math.Abs(e - d) && System.Math.Abs(System.Math.Abs(e - f) - System.Math.Abs(e - d)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(f - e) > System.Math.Abs(f - d) && System.Math.Abs(System.Math.Abs(f - e) - System.Math.Abs(f - d)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(e - d) > System.Math.Abs(e - f) && System.Math.Abs(System.Math.Abs(e - d) - System.Math.Abs(e - f)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(f - d) > System.Math.Abs(f - e) && System.Math.Abs(System.Math.Abs(f - d) - System.Math.Abs(f - e)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                        if (System.Math.Abs(d - e) > System.Math.Abs(d - f) && System.Math.Abs(System.Math.Abs(d - e) - System.Math.Abs(d - f)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        else if (System.Math.Abs(d - f) > System.Math.Abs(d - e) && System.Math.Abs(System.Math.Abs(d - f) - System.Math.Abs(d - e)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Topic682 with the roles swapped: for each point taken as center, the farther of
        /// the other two becomes the focus and the nearer one the vertex, under the same tolerance
        /// and arrangement rules. For x values 0, 2 and 4 the result is center 3 with focus 1 and
        /// vertex 2, then center 1 with focus 3 and vertex 2.
        /// </summary>
        private static void Topic680(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            ThreePointStr sys = new ThreePointStr(probIn);

            Double o = 0.0001;
            if (sys.point1.Str != sys.point2.Str && sys.point1.Str != sys.point3.Str && sys.point2.Str != sys.point3.Str)
            {
                Double a = Convert.ToDouble(new ExprStr(sys.point1.X.str).toDecimalStr());
                Double b = Convert.ToDouble(new ExprStr(sys.point2.X.str).toDecimalStr());
                Double c = Convert.ToDouble(new ExprStr(sys.point3.X.str).toDecimalStr());
                Double d = Convert.ToDouble(new ExprStr(sys.point1.Y.str).toDecimalStr());
                Double e = Convert.ToDouble(new ExprStr(sys.point2.Y.str).toDecimalStr());
                Double f = Convert.ToDouble(new ExprStr(sys.point3.Y.str).toDecimalStr());
                if (!Numeric.Equals(a, b) && !Numeric.Equals(a, c) && !Numeric.Equals(b, c))
                {
                    //Different Case 1
                    if (!Numeric.Equals(System.Math.Abs(a - b), System.Math.Abs(a - c)) && !Numeric.Equals(System.Math.Abs(b - a), System.Math.Abs(b - c)) && !Numeric.Equals(System.Math.Abs(c - a), System.Math.Abs(c - b)))
                    {
                        //Same Case 1
                        if (System.Math.Abs(a - c) < System.Math.Abs(a - b) && System.Math.Abs(System.Math.Abs(a - c) - System.Math.Abs(a - b)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                        if (System.Math.Abs(a - b) < System.Math.Abs(a - c) && System.Math.Abs(System.Math.Abs(a - b) - System.Math.Abs(a - c)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        if (System.Math.Abs(b - c) < System.Math.Abs(b - a) && System.Math.Abs(System.Math.Abs(b - c) - System.Math.Abs(b - a)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(c - b) < System.Math.Abs(c - a) && System.Math.Abs(System.Math.Abs(c - b) - System.Math.Abs(c - a)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(b - a) < System.Math.Abs(b - c) && System.Math.Abs(System.Math.Abs(b - a) - System.Math.Abs(b - c)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(c - a) < System.Math.Abs(c - b) && System.Math.Abs(System.Math.Abs(c - a) - System.Math.Abs(c - b)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                    }
                    //Different Case 2
                    else if (Numeric.Equals(System.Math.Abs(a - b), System.Math.Abs(a - c)) || Numeric.Equals(System.Math.Abs(b - a), System.Math.Abs(b - c)) || Numeric.Equals(System.Math.Abs(c - a), System.Math.Abs(c - b)))
                    {
                        //Same Case 2
                        if (System.Math.Abs(b - c) < System.Math.Abs(b - a) && System.Math.Abs(System.Math.Abs(b - c) - System.Math.Abs(b - a)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(c - b) < System.Math.Abs(c - a) && System.Math.Abs(System.Math.Abs(c - b) - System.Math.Abs(c - a)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s6);
                        }
                        if (System.Math.Abs(b - a) < System.Math.Abs(b - c) && System.Math.Abs(System.Math.Abs(b - a) - System.Math.Abs(b - c)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(c - a) < System.Math.Abs(c - b) && System.Math.Abs(System.Math.Abs(c - a) - System.Math.Abs(c - b)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(a - b) < System.Math.Abs(a - c) && System.Math.Abs(System.Math.Abs(a - b) - System.Math.Abs(a - c)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        else if (System.Math.Abs(a - c) < System.Math.Abs(a - b) && System.Math.Abs(System.Math.Abs(a - c) - System.Math.Abs(a - b)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                    }
                }
                else if (Numeric.Equals(a, b) && Numeric.Equals(b, c) && !Numeric.Equals(d, e) && !Numeric.Equals(d, f) && !Numeric.Equals(e, f))
                {
                    //Different Case 1
                    if (!Numeric.Equals(System.Math.Abs(d - e), System.Math.Abs(d - f)) && !Numeric.Equals(System.Math.Abs(e - d), System.Math.Abs(e - f)) && !Numeric.Equals(System.Math.Abs(f - d), System.Math.Abs(f - e)))
                    {
                        //Same Case 1
                        if (System.Math.Abs(d - f) < System.Math.Abs(d - e) && System.Math.Abs(System.Math.Abs(d - f) - System.Math.Abs(d - e)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                        if (System.Math.Abs(d - e) < System.Math.Abs(d - f) && System.Math.Abs(System.Math.Abs(d - e) - System.Math.Abs(d - f)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        if (System.Math.Abs(e - f) < System.Math.Abs(e - d) && System.Math.Abs(System.Math.Abs(e - f) - System.Math.Abs(e - d)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(f - e) < System.Math.Abs(f - d) && System.Math.Abs(System.Math.Abs(f - e) - System.Math.Abs(f - d)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(e - d) < System.Math.Abs(e - f) && System.Math.Abs(System.Math.Abs(e - d) - System.Math.Abs(e - f)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(f - d) < System.Math.Abs(f - e) && System.Math.Abs(System.Math.Abs(f - d) - System.Math.Abs(f - e)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s6);
                        }
                    }
                    //Different Case 2
                    else if (Numeric.Equals(System.Math.Abs(d - e), System.Math.Abs(d - f)) || Numeric.Equals(System.Math.Abs(e - d), System.Math.Abs(e - f)) || Numeric.Equals(System.Math.Abs(f - d), System.Math.Abs(f - e)))
                    {
                        //Same Case 2
                        if (System.Math.Abs(e - f) < System.Math.Abs(e - d) && System.Math.Abs(System.Math.Abs(e - f) - System.Math.Abs(e - d)) > o)
                        {
                            Subject s5 = new Subject(sid);
                            s5.userScreen = UpdateCenterFocusVertex(s5.userScreen, textOverride, sys, 2, 1, 3);
                            outIdent.Add(s5);
                        }
                        if (System.Math.Abs(f - e) < System.Math.Abs(f - d) && System.Math.Abs(System.Math.Abs(f - e) - System.Math.Abs(f - d)) > o)
                        {
                            Subject s6 = new Subject(sid);
                            s6.userScreen = UpdateCenterFocusVertex(s6.userScreen, textOverride, sys, 3, 1, 2);
                            outIdent.Add(s6);
                        }
                        if (System.Math.Abs(e - d) < System.Math.Abs(e - f) && System.Math.Abs(System.Math.Abs(e - d) - System.Math.Abs(e - f)) > o)
                        {
                            Subject s4 = new Subject(sid);
                            s4.userScreen = UpdateCenterFocusVertex(s4.userScreen, textOverride, sys, 2, 3, 1);
                            outIdent.Add(s4);
                        }
                        if (System.Math.Abs(f - d) < System.Math.Abs(f - e) && System.Math.Abs(System.Math.Abs(f - d) - System.Math.Abs(f - e)) > o)
                        {
                            Subject s3 = new Subject(sid);
                            s3.userScreen = UpdateCenterFocusVertex(s3.userScreen, textOverride, sys, 3, 2, 1);
                            outIdent.Add(s3);
                        }
                        if (System.Math.Abs(d - e) < System.Math.Abs(d - f) && System.Math.Abs(System.Math.Abs(d - e) - System.Math.Abs(d - f)) > o)
                        {
                            Subject s2 = new Subject(sid);
                            s2.userScreen = UpdateCenterFocusVertex(s2.userScreen, textOverride, sys, 1, 3, 2);
                            outIdent.Add(s2);
                        }
                        else if (System.Math.Abs(d - f) < System.Math.Abs(d - e) && System.Math.Abs(System.Math.Abs(d - f) - System.Math.Abs(d - e)) > o)
                        {
                            Subject s1 = new Subject(sid);
                            s1.userScreen = UpdateCenterFocusVertex(s1.userScreen, textOverride, sys, 1, 2, 3);
                            outIdent.Add(s1);
                        }
                    }
                }
            }
        }

        private static void Topic771(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            // Reads four 3D points and fills @POINT1 to @POINT4 with their cleaned text in a
            // single Subject.
            Four3dPointsStr sys = new Four3dPointsStr(probIn);
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@POINT1", sys.p1Str.cleanForCustomTopics()).Replace("@POINT2", sys.p2Str.cleanForCustomTopics()).Replace("@POINT3", sys.p3Str.cleanForCustomTopics()).Replace("@POINT4", sys.p4Str.cleanForCustomTopics());
            outIdent.Add(s);
        }

        private static void Topic681(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            Boolean hasFunc = false;
            string fooRet = "";
            foreach (EquationStr equat in eqSys.getAllEq())
            {
                // Each item is tested by parsing it with "=1" appended, so a bare expression is
                // read in equation form. The last item that tests as a function evaluation fills
                // @FUNC; without one no Subject is added.
                if (new EquationStr(equat.str + "=1").isFuncEval)
                {
                    hasFunc = true;
                    fooRet = equat.cleanForCustomTopics();
                }
            }
            if (hasFunc)
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace("@FUNC", fooRet);
                outIdent.Add(s);
            }
        }

        private static void Topic698(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string line = "";

            // The last item that is an equation, linear and not a function becomes @LINE; if none
            // qualifies, line stays empty.
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (eq.isEquation && eq.IsLinear && !eq.isFunction())
                {
                    line = eq.cleanForCustomTopics();
                }
            }

            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            
            // "*`" is replaced before the lone backtick so a product such as "2*`" shows as "2π"
            // rather than "2*π"; the result then passes through AlgStr.changeToInputFormat.
            s.userScreen = s.userScreen.Replace("@LINE", AlgStr.changeToInputFormat(line.Replace("*`", "π").Replace("`", "π")));
            outIdent.Add(s);
        }

        private static void Topic1074_1120_1121_1122(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string line = "";

            // Any non-function item qualifies here, linear or not, and the last one wins.
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (!eq.isFunction())
                {
                    line = eq.cleanForCustomTopics();
                }
            }

            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            
            s.userScreen = s.userScreen.Replace("@LINE", AlgStr.changeToInputFormat(line.Replace("*`", "π").Replace("`", "π")));
            outIdent.Add(s);
        }

        private static void Topic713(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            // The raw input is used as the number: "3" fills @NUM with "3" and @DIM with "3x3".
            s.userScreen = s.userScreen.Replace("@NUM", probIn).Replace("@DIM", probIn + "x" + probIn);
            outIdent.Add(s);
        }

        private static void Topic712(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            // Fills only @DIM, writing the raw input as a square size such as "4x4".
            s.userScreen = s.userScreen.Replace("@DIM", probIn + "x" + probIn);
            outIdent.Add(s);
        }

        private static void Topic718(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            // The input is cut wherever "<z>," appears and the first two pieces are parsed, so at
            // least one such separator is needed.
            string[] splitStr = probIn.Replace("<z>,", "<z>?").Split('?');
            EquationStr eq1 = new EquationStr(splitStr[0]), eq2 = new EquationStr(splitStr[1]);
            string varEq = "";
            // The first piece that does not mention "table" and whose first variable on either
            // side is x fills @EQ; the first piece is preferred, and if neither qualifies @EQ
            // becomes empty.
            if (!eq1.str.Contains("table") && (eq1.RightSide.getVarNoConstants(0) == "x" || eq1.LeftSide.getVarNoConstants(0) == "x"))
            {
                varEq = eq1.cleanForCustomTopics();
            }
            else if (!eq2.str.Contains("table") && (eq2.RightSide.getVarNoConstants(0) == "x" || eq2.LeftSide.getVarNoConstants(0) == "x"))
            {
                varEq = eq2.cleanForCustomTopics();
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@EQ", varEq);
            outIdent.Add(s);
        }

        private static void Topic717(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            string[] splitStr = probIn.Replace("<z>,", "<z>?").Split('?');
            EquationStr eq1 = new EquationStr(splitStr[0]), eq2 = new EquationStr(splitStr[1]);
            string varEq = "";
            if (!eq1.str.Contains("table") && (eq1.RightSide.getVarNoConstants(0) == "x" || eq1.LeftSide.getVarNoConstants(0) == "x"))
            {
                varEq = eq1.cleanForCustomTopics();
            }
            else if (!eq2.str.Contains("table") && (eq2.RightSide.getVarNoConstants(0) == "x" || eq2.LeftSide.getVarNoConstants(0) == "x"))
            {
                varEq = eq2.cleanForCustomTopics();
            }
            // For an equation without "!", the side that is not the bare x is kept: "x=3" and
            // "3=x" both give "P(3)" in @PROBABILITY.
            EquationStr argsEq = new EquationStr(varEq);
            if (argsEq.isEquation && !varEq.Contains("!"))
            {
                varEq = (argsEq.RightSide.cleanForCustomTopics() == "x") ? argsEq.LeftSide.cleanForCustomTopics() : argsEq.RightSide.cleanForCustomTopics();
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", "P(" + varEq + ")");
            outIdent.Add(s);
        }

        private static void Topic299(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            // The last item whose first variable on either side is x, or any inequality containing
            // x, is wrapped whole as P(...), both sides included.
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (eq.RightSide.getVarNoConstants(0) == "x" || eq.LeftSide.getVarNoConstants(0) == "x" || (eq.IsInequality && eq.hasVariable("x")))
                {
                    var = eq.cleanForCustomTopics();
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", ("P(" + var + ")"));
            outIdent.Add(s);
        }

        private static void Topic735(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // Reads the last item containing "given" with a numeric right side.
                if (eq.str.Contains("given") && eq.RightSide.IsNumeric())
                {
                    // The left side P(A given B) is stripped of "P(" and of every ")", then split
                    // at "given"; parentheses inside event names are removed as well.
                    string prob = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[0];
                    string condProb = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[1];

                    // The two parts are reversed, so P(A given B) yields @PROBABILITY of P(B|A).
                    var = "P(" + condProb + "|" + prob + ")";
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", var);
            outIdent.Add(s);
        }

        private static void Topic734(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            // @EVENT1 comes from the variable FunctionStr reads from the whole input.
            s.userScreen = s.userScreen.Replace("@EVENT1", new FunctionStr(probIn).Var);
            outIdent.Add(s);
        }

        private static void Topic733(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            string event1 = "";
            string event2 = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // For the last item containing "and" with a numeric right side, P(A and B) is
                // split into A and B, which fill @EVENT1 and @EVENT2, and @PROBABILITY becomes
                // P(A∪B). Without such an item all three tokens are replaced with empty text.
                if (eq.str.Contains("and") && eq.RightSide.IsNumeric())
                {
                    event1 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("and", "|").Split('|')[0];
                    event2 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("and", "|").Split('|')[1];

                    var = "P(" + event1 + "∪" + event2 + ")";
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            outIdent.Add(s);
        }

        private static void Topic741(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string eventsVar = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // Every item mentioning neither "given" nor "and" contributes the variable
                // FunctionStr reads from it to a comma list.
                if (!eq.str.Contains("given") && !eq.str.Contains("and"))
                {
                    eventsVar += new FunctionStr(eq.str).Var + ",";
                }
            }
            // With the trailing comma trimmed, two or more collected names are required; a single
            // name leaves index 1 out of range. Names A and B build P(A∩B).
            eventsVar = eventsVar.TrimEnd(',');
            string event1 = eventsVar.Split(',')[0];
            string event2 = eventsVar.Split(',')[1];

            string var = "P(" + event1 + "∩" + event2 + ")";
            Subject s1 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s1.userScreen = textOverride;
            s1.userScreen = s1.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            outIdent.Add(s1);
        }

        private static void Topic732(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string eventsVar = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (!eq.str.Contains("given") && !eq.str.Contains("and"))
                {
                    eventsVar += new FunctionStr(eq.str).Var + ",";
                }
            }
            eventsVar = eventsVar.TrimEnd(',');
            string event1 = eventsVar.Split(',')[0];
            string event2 = eventsVar.Split(',')[1];

            // Two Subjects cover both conditional orders: P(A|B) with @EVENT1 A and @EVENT2 B,
            // then P(B|A) with the events swapped.
            string var = "P(" + event1 + "|" + event2 + ")";
            string var2 = "P(" + event2 + "|" + event1 + ")";
            Subject s1 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s1.userScreen = textOverride;
            s1.userScreen = s1.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);

            Subject s2 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s2.userScreen = textOverride;
            s2.userScreen = s2.userScreen.Replace("@PROBABILITY", var2).Replace("@EVENT1", event2).Replace("@EVENT2", event1);

            outIdent.Add(s1);
            outIdent.Add(s2);
        }

        private static void Topic738(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string eventsVar = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (!eq.str.Contains("given") && !eq.str.Contains("and"))
                {
                    eventsVar += new FunctionStr(eq.str).Var + ",";
                }
            }
            eventsVar = eventsVar.TrimEnd(',');
            string event1 = eventsVar.Split(',')[0];
            string event2 = eventsVar.Split(',')[1];

            // A single Subject receives both conditional orders, P(A|B) in @PROBABILITY1 and
            // P(B|A) in @PROBABILITY2.
            string var = "P(" + event1 + "|" + event2 + ")";
            string var2 = "P(" + event2 + "|" + event1 + ")";
            Subject s1 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s1.userScreen = textOverride;
            s1.userScreen = s1.userScreen.Replace("@PROBABILITY1", var).Replace("@PROBABILITY2", var2);
            outIdent.Add(s1);
        }

        private static void Topic731(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string eventsVar = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (!eq.str.Contains("given") && !eq.str.Contains("and"))
                {
                    eventsVar += new FunctionStr(eq.str).Var + ",";
                }
            }
            // The trailing comma is kept here, so with exactly one collected name the second reads
            // as empty text instead of failing the index.
            string event1 = eventsVar.Split(',')[0];
            string event2 = eventsVar.Split(',')[1];

            // Two Subjects carry the intersection in both orders, P(A∩B) and P(B∩A), with the
            // events swapped in the second.
            string var = "P(" + event1 + "∩" + event2 + ")";
            string var2 = "P(" + event2 + "∩" + event1 + ")";
            Subject s1 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s1.userScreen = textOverride;
            s1.userScreen = s1.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            
            Subject s2 = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s2.userScreen = textOverride;
            s2.userScreen = s2.userScreen.Replace("@PROBABILITY", var2).Replace("@EVENT1", event2).Replace("@EVENT2", event1);
            outIdent.Add(s1);
            outIdent.Add(s2);
        }

        private static void Topic740(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            string event1 = "";
            string event2 = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // For the last item containing "or" with a numeric right side, P(A or B) is split
                // into A and B, and @PROBABILITY is filled with P(A∩B).
                if (eq.str.Contains("or") && eq.RightSide.IsNumeric())
                {
                    event1 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("or", "|").Split('|')[0];
                    event2 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("or", "|").Split('|')[1];

                    var = "P(" + event1 + "∩" + event2 + ")";
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            outIdent.Add(s);
        }

        private static void Topic739(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            string event1 = "";
            string event2 = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // From P(A given B) with a numeric right side, A and B fill @EVENT1 and @EVENT2 in
                // that order and @PROBABILITY becomes P(A∩B).
                if (eq.str.Contains("given") && eq.RightSide.IsNumeric())
                {
                    event1 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[0];
                    event2 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[1];

                    var = "P(" + event1 + "∩" + event2 + ")";
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            outIdent.Add(s);
        }

        private static void Topic730(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string var = "";
            string event1 = "";
            string event2 = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (eq.str.Contains("given") && eq.RightSide.IsNumeric())
                {
                    // The events are read in reverse order here: P(A given B) gives @EVENT1 B,
                    // @EVENT2 A and P(B∩A).
                    event2 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[0];
                    event1 = eq.LeftSide.cleanForCustomTopics().Replace("P(", "").Replace(")", "").Replace("given", "|").Split('|')[1];
                    
                    var = "P(" + event1 + "∩" + event2 + ")";
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", var).Replace("@EVENT1", event1).Replace("@EVENT2", event2);
            outIdent.Add(s);
        }

        private static void Topic715(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string varEq = "";
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                // The last item whose first variable on either side is x is wrapped whole as
                // P(...); with no such item @PROBABILITY becomes "P()".
                if (eq.RightSide.getVarNoConstants(0) == "x" || eq.LeftSide.getVarNoConstants(0) == "x")
                {
                    varEq = eq.cleanForCustomTopics();
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@PROBABILITY", ("P(" + varEq + ")"));
            outIdent.Add(s);
        }

        private static void Topic756(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            LineSegmentStr sys = new LineSegmentStr(probIn);
            // Both endpoints fill @POINT1 and @POINT2 in input order, backticks shown as π;
            // endpoints with identical text add nothing.
            if (sys.P1Str.Str != sys.P2Str.Str)
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace("@POINT1", sys.P1Str.cleanForCustomTopics().Replace("`", "π")).Replace("@POINT2", sys.P2Str.cleanForCustomTopics().Replace("`", "π"));
                outIdent.Add(s);
            }
        }

        private static void Topic755(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            LineSegmentStr sys = new LineSegmentStr(probIn);
            // One Subject with the endpoints in input order, skipped when both endpoints have the
            // same text.
            if (sys.P1Str.Str != sys.P2Str.Str)
            {
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                s.userScreen = s.userScreen.Replace("@POINT1", sys.P1Str.cleanForCustomTopics().Replace("`", "π")).Replace("@POINT2", sys.P2Str.cleanForCustomTopics().Replace("`", "π"));
                outIdent.Add(s);
            }
        }

        private static void Topic659_664(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            LineSegmentStr sys = new LineSegmentStr(probIn);
            // Two Subjects, the second with the endpoints swapped, so both directions of the
            // segment are offered; identical endpoints add nothing.
            if (sys.P1Str.Str != sys.P2Str.Str)
            {
                Subject s1 = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s1.userScreen = textOverride;
                s1.userScreen = s1.userScreen.Replace("@POINT1", sys.P1Str.cleanForCustomTopics().Replace("`", "π")).Replace("@POINT2", sys.P2Str.cleanForCustomTopics().Replace("`", "π"));

                Subject s2 = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s2.userScreen = textOverride;
                s2.userScreen = s2.userScreen.Replace("@POINT1", sys.P2Str.cleanForCustomTopics().Replace("`", "π")).Replace("@POINT2", sys.P1Str.cleanForCustomTopics().Replace("`", "π"));
                outIdent.Add(s1);
                outIdent.Add(s2);
            }
        }

        

        private static void Topic591_594_589_598_701(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            NumberSetSystemStr sys = new NumberSetSystemStr(probIn);
            // Every ordered pair of sets with different names gives one Subject, so sets A, B and
            // C give six: AB, AC, BA, BC, CA, CB.
            foreach (NumberSetStr set1 in sys.sets)
            {
                foreach (NumberSetStr set2 in sys.sets)
                {
                    if (set1.name != set2.name)
                    {
                        Subject s = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                        s.userScreen = s.userScreen.Replace("@SET1", set1.name);
                        s.userScreen = s.userScreen.Replace("@SET2", set2.name);
                        outIdent.Add(s);
                    }
                }
            }
        }

        private static void Topic599(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            RelationSystemsStr sys = new RelationSystemsStr(probIn);
            Collection<string> vars = new Collection<string>();
            foreach (string relVar in sys.uniqueVariables())
            {
                vars.Add(relVar);
            }

            // Ordered pairs of distinct positions in the variable list: n variables give n(n-1)
            // Subjects with @FUNC1 and @FUNC2 filled.
            for (int i = 0; i < vars.Count; i++)
            {
                for (int j = 0; j < vars.Count; j++)
                {
                    if (i != j)
                    {
                        Subject s = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                        s.userScreen = s.userScreen.Replace("@FUNC1", vars[i]);
                        s.userScreen = s.userScreen.Replace("@FUNC2", vars[j]);
                        outIdent.Add(s);
                    }
                }
            }
        }

        private static void Topic590(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            NumberSetSystemStr sys = new NumberSetSystemStr(probIn);
            Dictionary<string, bool> foundDict = new Dictionary<string, bool>();
            foreach (var set1 in sys.sets)
            {
                foreach (var set2 in sys.sets)
                {
                    // Unordered pairs: once a pair is emitted, both name orders are recorded, so
                    // the reversed pair is skipped later. Sets A, B and C give three Subjects: AB,
                    // AC and BC.
                    if (set1.name != set2.name && !foundDict.ContainsKey(set1.name + set2.name))
                    {
                        Subject s = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                        s.userScreen = s.userScreen.Replace("@SET1", set1.name);
                        s.userScreen = s.userScreen.Replace("@SET2", set2.name);
                        if (!foundDict.ContainsKey(set1.name + set2.name))
                        {
                            foundDict.Add(set1.name + set2.name, true);
                        }
                        if (!foundDict.ContainsKey(set2.name + set1.name))
                        {
                            foundDict.Add(set2.name + set1.name, true);
                        }
                        outIdent.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Subjects for the triangle's unknown parts, each built from the string id sys.ids
        /// holds for that part, not from sid. Angles are listed when the triangle lacks exactly one
        /// defined angle or has a side defined, sides only when a side is defined, and neither when
        /// exactly one angle and one side are defined.
        /// </summary>
        public static Collection<Subject> Topic386PreTranslate(string probIn, int sid)
        {
            Collection<Subject> outIdent = new Collection<Subject>();
            TriangleStr sys = new TriangleStr(probIn);
            if (sys.hasOneAngleDefined != true || sys.hasSideDefined)
            {
                if (sys.hasOneAngleDefined != true || sys.hasOneSideDefined != true)
                {
                    foreach (string angName in sys.angleName.Keys)
                    {
                        // A part whose stored value converts to empty text is treated as unknown
                        // and gets a Subject.
                        if (Convert.ToString(sys.angles[angName]) == "")
                        {
                            Subject s = new Subject(Convert.ToString(sys.ids[angName]));
                            outIdent.Add(s);
                        }
                    }
                }
            }
            if (sys.hasSideDefined)
            {
                if (sys.hasOneAngleDefined != true || sys.hasOneSideDefined != true)
                {
                    foreach (string sideName in sys.lengths.Keys)
                    {
                        if (Convert.ToString(sys.lengths[sideName]) == "")
                        {
                            Subject s = new Subject(Convert.ToString(sys.ids[sideName]));
                            outIdent.Add(s);
                        }
                    }
                }
            }

            return outIdent;
        }

        /// <summary>
        /// Same selection as Topic386PreTranslate, appending to the shared collection; textOverride
        /// is not applied to these Subjects.
        /// </summary>
        private static void Topic386(string probIn, Collection<Subject> outIdent, String textOverride)
        {
            TriangleStr sys = new TriangleStr(probIn);
            if (sys.hasOneAngleDefined != true || sys.hasSideDefined)
            {
                if (sys.hasOneAngleDefined != true || sys.hasOneSideDefined != true)
                {
                    foreach (string angName in sys.angleName.Keys)
                    {
                        if (Convert.ToString(sys.angles[angName]) == "")
                        {
                            Subject s = new Subject(Convert.ToString(sys.ids[angName]));
                            outIdent.Add(s);
                        }
                    }
                }
            }
            if (sys.hasSideDefined)
            {
                if (sys.hasOneAngleDefined != true || sys.hasOneSideDefined != true)
                {
                    foreach (string sideName in sys.lengths.Keys)
                    {
                        if (Convert.ToString(sys.lengths[sideName]) == "")
                        {
                            Subject s = new Subject(Convert.ToString(sys.ids[sideName]));
                            outIdent.Add(s);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With at least two known sides, each angle whose value is not "90" gets a Subject whose
        /// id is stored in sys.ids under the angle name with "2" appended.
        /// </summary>
        public static Collection<Subject> Topic1155PreTranslate(string probIn, int sid)
        {
            Collection<Subject> outIdent = new Collection<Subject>();
            TriangleStr sys = new TriangleStr(probIn);
            if (sys.knownSideCount() >= 2)
            {
                foreach (string angName in sys.angleName.Keys)
                {
                    if (Convert.ToString(sys.angles[angName]) != "90")
                    {
                        Subject s = new Subject(Convert.ToString(sys.ids[angName + "2"]));
                        outIdent.Add(s);
                    }
                }
            }

            return outIdent;
        }

        private static void Topic1155(string probIn, Collection<Subject> outIdent, String textOverride)
        {
            TriangleStr sys = new TriangleStr(probIn);
            if (sys.knownSideCount() >= 2)
            {
                foreach (string angName in sys.angleName.Keys)
                {
                    if (Convert.ToString(sys.angles[angName]) != "90")
                    {
                        Subject s = new Subject(Convert.ToString(sys.ids[angName + "2"]));
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride.Replace("@TRIANGLE_VALUE", angName);
                        outIdent.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Segment names are treated as letter pairs: after a name is used its reverse is recorded,
        /// so "AB" and "BA" yield one Subject, whichever comes first. Names need at least two
        /// characters, and only the first two are reversed.
        /// </summary>
        private static void Topic488(GeomData geomData, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Collection<string> addedSegments = new Collection<string>();
            foreach (string segmentName in geomData.segments.Keys)
            {
                if (!addedSegments.Contains(segmentName))
                {
                    addedSegments.Add(segmentName);
                    addedSegments.Add(segmentName.Substring(1, 1) + segmentName.Substring(0, 1));

                    Subject s = new Subject(sid);
                    if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                    
                    s.userScreen = s.userScreen.Replace("@SEGMENT", segmentName);
                    outIdent.Add(s);
                }
            }
        }

        /// <summary>
        /// One-character angle names are used as they are; longer names have their first three
        /// characters reversed and recorded, so "ABC" and "CBA" give one Subject. A longer name
        /// therefore needs at least three characters.
        /// </summary>
        private static void Topic487(GeomData geomData, int sid, Collection<Subject> outIdent, String textOverride)
        {
            Collection<string> addedAngles = new Collection<string>();
            foreach (string angleName in geomData.angles.Keys)
            {
                if (!addedAngles.Contains(angleName))
                {
                    addedAngles.Add(angleName);

                    if (angleName.Length > 1)
                    {
                        addedAngles.Add(angleName.Substring(2, 1) + angleName.Substring(1, 1) + angleName.Substring(0, 1));
                    }

                    Subject s = new Subject(sid);
                    if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                    
                    s.userScreen = s.userScreen.Replace("@ANGLE", angleName);
                    outIdent.Add(s);
                }
            }
        }

        /// <summary>
        /// Offers one Subject per variable the equation could be solved for, adding subscripted
        /// forms taken from inputFormat.
        /// </summary>
        private static void Topic1_3_5_52(string probIn, string inputFormat, int sid, Collection<Subject> outIdent, String textOverride = "")
        {
            // mu, alpha and sigma become "?" and the <Z>/<z> markers are removed before the
            // candidate variables are listed.
            string neededVarCheck = probIn.Replace("<Z>", "").Replace("<z>", "").Replace("mu", "?").Replace("alpha", "?").Replace("sigma", "?");

            // Candidates are x, y, t, z and T; the one forming the whole left side is dropped, so
            // "y=3x+t" leaves x, t, z and T. foreach keeps walking the original array, so
            // reassigning vars inside it is allowed.
            string[] vars = new string[] { "x", "y", "t", "z", "T" };
            string equatLeft = new EquationStr(probIn).LeftSide.cleanForCustomTopics();
            foreach (string singleVar in vars)
            {
                if (equatLeft == singleVar) //Remove any var we see being solved for
                {
                    List<string> tempVars = new List<string>(vars);
                    tempVars.Remove(singleVar);
                    vars = tempVars.ToArray();
                }
            }


            Collection<string> orderedVars = (new PolyStr(neededVarCheck)).VarListNoConstantsA(vars);

            List<string> foundVarsMatchInQ = new List<string>();

            //do a foreach on the orderedVars collection so that we know the varName exists
            foreach (string varNameRaw in orderedVars)
            {
                // Only the first character of each listed name is used; duplicates are tracked by
                // that letter, by letter plus digit, or by the raw name, depending on the branch.
                String varName = varNameRaw.Length > 1 ? varNameRaw.Substring(0, 1) : varNameRaw;
                Subject s = new Subject(sid);
                if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                

                String varNameUpdated = varName;


                if (varName == "T" && probIn.Contains("<Z>T"))
                    varNameUpdated = "θ";

                // When inputFormat writes the letter with a subscript bracket, a plain Subject is
                // added only if the letter also appears without a bracket after it.
                if (inputFormat.Contains(varName + "「"))
                {
                    if (Regex.IsMatch(inputFormat, varName + "(?!「)") && varNameUpdated != "U" && !foundVarsMatchInQ.Contains(varName))
                    {
                        s = new Subject(sid);
                        if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                        s.userScreen = s.userScreen.Replace("@VAR", varNameUpdated);
                        outIdent.Add(s);
                        foundVarsMatchInQ.Add(varName);
                    }
                    for (int i = 0; i <= 9; i++)
                    {
                        // Each bracketed digit 0 to 9 adds its own Subject, with "「+" read as "「";
                        // for "t「0」" and "t「+1」" the choices are t₀ and t₁.
                        if (inputFormat.Replace("「+", "「").Contains(varName + "「" + i + "」"))
                        {
                            s = new Subject(sid);
                            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
                            switch (i)
                            {
                                case 0:
                                    varNameUpdated = varName + "₀";
                                    break;
                                case 1:
                                    varNameUpdated = varName + "₁";
                                    break;
                                case 2:
                                    varNameUpdated = varName + "₂";
                                    break;
                                case 3:
                                    varNameUpdated = varName + "₃";
                                    break;
                                case 4:
                                    varNameUpdated = varName + "₄";
                                    break;
                                case 5:
                                    varNameUpdated = varName + "₅";
                                    break;
                                case 6:
                                    varNameUpdated = varName + "₆";
                                    break;
                                case 7:
                                    varNameUpdated = varName + "₇";
                                    break;
                                case 8:
                                    varNameUpdated = varName + "₈";
                                    break;
                                case 9:
                                    varNameUpdated = varName + "₉";
                                    break;
                            }
                            // The key such as "t1" stops the same subscripted variable being added
                            // twice when several raw names share a first letter.
                            if (varNameUpdated != "U" && !foundVarsMatchInQ.Contains(varName + i))
                            {
                                s.userScreen = s.userScreen.Replace("@VAR", varNameUpdated);
                                outIdent.Add(s);
                                foundVarsMatchInQ.Add(varName + i);
                            }
                        }
                    }
                }
                else if (varName.Length == 1 && varNameUpdated != "U" && !foundVarsMatchInQ.Contains(varNameRaw))
                {
                    // Without subscript brackets the letter itself fills @VAR, with a T written as
                    // <Z>T shown as θ.
                    s.userScreen = s.userScreen.Replace("@VAR", varNameUpdated);
                    outIdent.Add(s);
                    foundVarsMatchInQ.Add(varNameRaw);
                }
            }
        }

        private static void Topic1060(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            // @EQ is the first item when it has exactly one variable and its right side has none;
            // otherwise the second item is used, so a single-item system must pass that test.
            string eq = eqSys.get_equation(0).variableCount == 1 && !eqSys.get_equation(0).RightSide.hasVariableNoConst ? eqSys.get_equation(0).cleanForCustomTopics() : eqSys.get_equation(1).cleanForCustomTopics();
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@EQ", eq);
            outIdent.Add(s);
        }

        private static void Topic721_722(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string eq = "";
            foreach (EquationStr equat in eqSys.getAllEq())
            {
                // The last item whose cleaned text contains "x=" contributes its right side, one
                // containing "=x" its left side; "x=4" and "4=x" both give "4". No match leaves
                // @EQ empty.
                if (equat.cleanForCustomTopics().Contains("x="))
                {
                    eq = equat.RightSide.cleanForCustomTopics();
                }
                else if (equat.cleanForCustomTopics().Contains("=x"))
                {
                    eq = equat.LeftSide.cleanForCustomTopics();
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            s.userScreen = s.userScreen.Replace("@EQ", eq);
            outIdent.Add(s);
        }

        /// <summary>
        /// center, focus and vertex are 1-based positions into sys.points; non-empty template text
        /// replaces userScreen first, then each point's cleaned text fills its token.
        /// </summary>
        private static string UpdateCenterFocusVertex(string userScreen, string textOverride, ThreePointStr sys, int center, int focus, int vertex)
        {
            if (!String.IsNullOrEmpty(textOverride)) userScreen = textOverride;
            userScreen = userScreen.Replace("@CENTER", sys.points[center - 1].cleanForCustomTopics());
            userScreen = userScreen.Replace("@FOCUS", sys.points[focus - 1].cleanForCustomTopics());
            userScreen = userScreen.Replace("@VERTEX", sys.points[vertex - 1].cleanForCustomTopics());
            return userScreen;
        }

        /// <summary>
        /// Lists derivatives in the form "da/db" for every ordered pair of distinct variables. Only
        /// one derivative of y is kept, the last one enumerated, and it is placed first; the rest
        /// follow in enumeration order. For variables x and y the result is "dy/dx", then "dx/dy".
        /// </summary>
        public static ArrayList GetImplicitChoices(string probIn)
        {
            string y = "";
            ArrayList x = new ArrayList();
            ArrayList keys = new ArrayList();
            foreach (string varStr in new PolyStr(probIn).VarListNoConstantsA())
            {
                // The variable list is recomputed from a new PolyStr for the inner loop once per
                // outer variable.
                foreach (string varStr2 in new PolyStr(probIn).VarListNoConstantsA())
                {
                    if (varStr != varStr2)
                    {
                        if (varStr == "y")
                        {
                            y = "d" + varStr + "/d" + varStr2;
                        }
                        else
                        {
                            x.Add("d" + varStr + "/d" + varStr2);
                        }
                    }
                }
            }
            if (y != "")
            {
                keys.Add(y);
            }
            foreach (string s in x)
            {
                keys.Add(s);
            }

            return keys;
        }

        private static void Topic1131_1132(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string x, y;
            // If the first item is an equation, the second item supplies the values; otherwise the
            // first does.
            if (eqSys.get_equation(0).hasEqual)
            {
                if (eqSys.get_equation(1).IsInequality)
                {
                    // An inequality contributes its solution set's left and right bounds, anything
                    // else a point's coordinates; '+' signs are removed before the values fill @X
                    // and @Y.
                    SolutionSet soln = new SolutionSet(eqSys.get_equation(1).str);
                    x = soln.leftBound.Replace("+", ""); y = soln.rightBound.Replace("+", "");
                }
                else
                {
                    PointStr p = new PointStr(eqSys.get_equation(1).str);
                    x = p.X.str.Replace("+", ""); y = p.Y.str.Replace("+", "");
                }
            }
            else
            {
                if (eqSys.get_equation(0).IsInequality)
                {
                    SolutionSet soln = new SolutionSet(eqSys.get_equation(0).str);
                    x = soln.leftBound.Replace("+", ""); y = soln.rightBound.Replace("+", "");
                }
                else
                {
                    PointStr p = new PointStr(eqSys.get_equation(0).str);
                    x = p.X.str.Replace("+", ""); y = p.Y.str.Replace("+", "");
                }
            }
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            x = x.Replace("`", "π"); 
            y = y.Replace("`", "π");
            s.userScreen = s.userScreen.Replace("@X", x).Replace("@Y", y);
            outIdent.Add(s);
        }

        private static void Topic1163(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationSystemStr eqSys = new EquationSystemStr(probIn);
            string ident = "";
            EquationStr eq = null;
            // Searches from the last item backwards for the first one that is not a function.
            for (int i = eqSys.getAllEq().Count - 1; i >= 0; i--)
            {
                EquationStr temp = eqSys.get_equation(i);
                if (!temp.isFunction())
                {
                    eq = temp;
                    break;
                }
            }
            if (eq == null)
            {
                // When every item is a function, the second item is used instead.
                eq = eqSys.get_equation(1);
            }
            if (eq.isEquation)
            {
                ident = eq.cleanForCustomTopics();
            }
            else
            {
                // A non-equation is read as a point and shown as the vertical line through its x
                // coordinate, so the point (3,5) gives "x=3".
                PointStr p = new PointStr(eq.str);
                ident = "x=" + new ExprStr(p.X.str).cleanForCustomTopics();
            }

            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;
            
			ident = ident.Replace("`", "π");
            s.userScreen = s.userScreen.Replace("@LINEPOINT", ident);
            outIdent.Add(s);
        }

        private static void Topic1189_1190(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            EquationPointStr eqP = new EquationPointStr(probIn);
            Subject s = new Subject(sid);
            if (!String.IsNullOrEmpty(textOverride)) s.userScreen = textOverride;

            // The input holds one equation and one point, whose cleaned text fills @LINE and
            // @POINT.
            s.userScreen = s.userScreen.Replace("@LINE", eqP.Eq.cleanForCustomTopics()).Replace("@POINT", eqP.Point.cleanForCustomTopics());
            outIdent.Add(s);
        }

        private static void Topic1196(string probIn, int sid, Collection<Subject> outIdent, String textOverride)
        {
            string varString = "";
            Subject s = new Subject(sid);
            // The last point containing a variable gives its first variable.
            foreach (PointStr p in new PointListStr(probIn).GetAllPoints)
            {
                if (new ExprStr(p.Str).hasVariableNoConst)
                {
                    varString = new ExprStr(p.Str).getVarNoConstants(0);
                }
            }
            if (varString == "")
            {
                // If no point has a variable, the right side of the first equation supplies it;
                // the value fills the "@Var" token of the text new Subject(sid) provides.
                varString = new EquationSystemStr(probIn).get_equation(0).RightSide.getVarNoConstants(0);
            }
            s.userScreen = s.userScreen.Replace("@Var", varString);
            outIdent.Add(s);
        }
    }
}
