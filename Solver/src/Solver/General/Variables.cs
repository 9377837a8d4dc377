/*
 * Holds the solver's process-wide static state: lookup tables keyed by strings or integer ids,
 * precompiled regular expressions for recognising notation in input text, character sets, and a
 * few global flags. Every member except Ascii and GIsSolved is initialised when the class is first
 * used. Ascii starts null and GIsSolved starts false. The class adds no locking, so every caller
 * reads and writes the same dictionaries and flags.
 */
namespace Solver.General
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Text;
    using System.Text.RegularExpressions;
    using Solver.Input;

    public static class Variables
    {
        public static string[] Ascii;
        public static FprintForSolver GFprintForSolver = new FprintForSolver();
        /// <summary>
        /// Unlike the public tables, GProbInfo is internal and is visible only inside this
        /// assembly.
        /// </summary>
        internal static ProblemInfo GProbInfo = new ProblemInfo();
        public static Collection<string> GKeywords = new Collection<string>();
        public static Dictionary<string, string[]> GWordProb = new Dictionary<string, string[]>();
        public static Dictionary<string, Dictionary<string, Collection<Subject>>> GChapterData = new Dictionary<string, Dictionary<string, Collection<Subject>>>();
        public static Dictionary<string, Dictionary<string, string>> GChapterLookup = new Dictionary<string, Dictionary<string, string>>();
        public static Dictionary<int, Collection<string>> GExample = new Dictionary<int, Collection<string>>();
        public static Dictionary<int, Collection<string>> GExampleLatex = new Dictionary<int, Collection<string>>();
        public static Dictionary<int, string> GExampleTitle = new Dictionary<int, string>();
        public static Dictionary<int, Collection<string>> AsciiGExample = new Dictionary<int, Collection<string>>();
        public static Dictionary<int, string> AsciiGExampleTitle = new Dictionary<int, string>();
        public static Dictionary<int, Collection<string>> MathMLGExample = new Dictionary<int, Collection<string>>();
        public static Dictionary<int, string> MathMLGExampleTitle = new Dictionary<int, string>();
        public static Dictionary<string, int> GTrigVerify = new Dictionary<string, int>();
        public static Dictionary<string, string> GConic = new Dictionary<string, string>();
        public static Dictionary<string, string> GGcr = new Dictionary<string, string>();
        public static Dictionary<string, string[]> GDynamicHelpData = new Dictionary<string, string[]>();
        public static Dictionary<string, Dictionary<string, string>> GTranslationData = new Dictionary<string, Dictionary<string, string>>();
        public static Dictionary<string, string> GUnits = new Dictionary<string, string>();
        public static Dictionary<string, string> GVariables = new Dictionary<string, string>();
        public static Dictionary<string, string> GUnitsToVariable = new Dictionary<string, string>();
        public static Dictionary<string, Dictionary<string, string>> GFormula = new Dictionary<string, Dictionary<string, string>>();
        public static Dictionary<string, string> GOrigFormula = new Dictionary<string, string>();
        public static Dictionary<string, string> GOrigFormulaName = new Dictionary<string, string>();
        /// <summary>
        /// Matches "{3}/{4}" with the numerator in group 1 and the denominator in group 2; the
        /// lookbehind refuses a match when a digit sits directly before the opening brace, as in
        /// "2{3}/{4}".
        /// </summary>
        public static Regex GSimpleFracRegex = new Regex(@"(?<![0-9])\{([0-9]+)\}\/\{([0-9]+)\}");
        public static Regex Rxn = new Regex("[0-9]");
        public static Regex Rxv = new Regex("[a-df-hj-uwz]");
        /// <summary>
        /// Only the leading digits are captured: "12abc" gives group 1 "12", and "abc12" does not
        /// match.
        /// </summary>
        public static Regex NumberNoSuffix = new Regex(@"^([0-9]+)");
        /// <summary>
        /// Matches text that starts with a single letter followed by "=", optionally preceded by
        /// "+", such as "x=5" or "+y=2".
        /// </summary>
        public static Regex EqIsSolved = new Regex(@"^\+?[a-zA-Z]\=");
        public static Regex ThousandsSeparatorCheck = new Regex(@"[0-9]\,[0-9][0-9][0-9]");
        /// <summary>
        /// The three digits after the comma are captured, so replacing a match with group 1 turns
        /// "1,234" into "1234".
        /// </summary>
        public static Regex ThousandsSeparatorReplace = new Regex(@"\,([0-9][0-9][0-9])");
        public static Regex RemoveCommaInFuncTag = new Regex(@"\<[O]\>[a-z]\,");
        /// <summary>
        /// Each coordinate may contain only digits, "/", "." and "-": "(1/2,-3)" matches, while
        /// "(x,2)" or "(1, 2)" does not.
        /// </summary>
        public static Regex Point = new Regex(@"\([0-9\/\.\-]+\,[0-9\/\.\-]+\)");
        public static Regex SimpleFracRemoveParen = new Regex(@"\((\d+)\)\/\(([0-9]+)\)");
        public static Regex Function = new Regex(@"[fgh]\([0-9]+\)\=");
        /// <summary>
        /// Group 1 is the function letter, group 2 any apostrophes and group 3 the signed argument
        /// letter; the (?!\1) lookahead rejects an argument equal to the function letter, so "f(x)"
        /// matches and "f(f)" does not.
        /// </summary>
        public static Regex FunctionDeclaration = new Regex(@"^\+?(\b[a-zA-Z])('*)\(([\+\-]?(?!\1)[a-zA-Z])\)");
        /// <summary>
        /// Same shape with an integer argument: "f(-3)" gives groups "f", "" and "-3".
        /// </summary>
        public static Regex FunctionEvaluate = new Regex(@"^\+?(\b[a-zA-Z])('*)\(([\+\-]?[0-9]+)\)");

        // The below should take any letter, not just f(x).
        public static Regex FunctionStart = new Regex(@"^\+?(\b[a-zA-Z])('*)\(([\+\-]?(?!\1).)*\)");
        /// <summary>
        /// These forms require a leading ",", "&lt;N&gt;" or "&lt;w&gt;" instead of the start of
        /// the text, which shifts every group one place to the right compared with the anchored
        /// versions.
        /// </summary>
        public static Regex FunctionDeclaration2 = new Regex(@"(\,|<N>|<w>)\+?(\b[a-zA-Z])('*)\(([\+\-]?(?!\1)[a-zA-Z])\)");
        public static Regex FunctionEvaluate2 = new Regex(@"(\,|<N>|<w>)\+?(\b[a-zA-Z])('*)\(([\+\-]?[0-9]+)\)");
        /// <summary>
        /// "'+" needs at least one apostrophe, so "f'(x)" matches and "f(x)" does not;
        /// PrimeFunctionStart is the unanchored form of this pattern.
        /// </summary>
        public static Regex PrimeFunctionDeclaration = new Regex(@"^\+?(\b[a-zA-Z])('+)\(([\+\-]?(?!\1).)*\)");
        public static Regex PrimeFunctionStart = new Regex(@"(\b[a-zA-Z])('+)\(([\+\-]?(?!\1).)*\)");
        /// <summary>
        /// The whole text must be one call, and no argument character may be "(": "f(2x)" matches,
        /// while "f(g(x))" does not.
        /// </summary>
        public static Regex FGHFunctionEval = new Regex(@"^\+?(\b[fgh])\(([\+\-]?(?!\1)[^\(])*\)$");
        public static Regex FGHQSPLZFunctionEval = new Regex(@"^\+?(\b[fghqsplz])\(([\+\-]?(?!\1)[^\(])*\)$");
        /// <summary>
        /// YThenFunction matches a leading "y=f(x)=" and FunctionThenY matches "f(x)=y="; in both,
        /// group 1 holds "f(x)", group 2 the name and group 3 the argument.
        /// </summary>
        public static Regex YThenFunction = new Regex(@"^y=(\+?(\b[a-zA-Z])\(([\+\-]?(?!\2)[a-zA-Z])\))=");
        public static Regex FunctionThenY = new Regex(@"^(\+?(\b[a-zA-Z])\(([\+\-]?(?!\2)[a-zA-Z])\))=y=");
        public static Regex PFunction = new Regex(@"\+?(\bP)\(([\+\-]?(?!\1)[a-zA-Z]+)\)");
        public static Regex XofTFunction = new Regex(@"\+?(\bx)\(([\+\-]?t)\)");
        public static Regex YofTFunction = new Regex(@"\+?(\by)\(([\+\-]?t)\)");
        public static Regex FofXFunction = new Regex(@"\+?(\bf)\(([\+\-]?x)\)");
        public static Regex XFunction = new Regex(@"\+?(\b[a-zA-Z])\(([\+\-]?x)\)");
        /// <summary>
        /// Group 1 holds the number before either a degree sign or "^o", and the "^o" form may
        /// carry one more "^".
        /// </summary>
        public static Regex Degrees = new Regex("([0-9]+)(°|\\^o\\^?)");

        /// <summary>
        /// The lookahead stops "15''" from counting as minutes, so that text is matched only by
        /// Seconds.
        /// </summary>
        public static Regex Minutes = new Regex(@"([0-9]+)'{1}(?!')");
        public static Regex Seconds = new Regex(@"([0-9]+)'{2}");
        /// <summary>
        /// The operands sit inside 「」 brackets, as in 「5」P「2」, which gives groups "5" and "2"; a
        /// lowercase letter directly before the first bracket prevents the match.
        /// </summary>
        public static Regex Permutation = new Regex(@"(?<![a-z])「(\+?[0-9]+)」P「(\+?[0-9]+)」");
        public static Regex Combination = new Regex(@"(?<![a-z])「(\+?[0-9]+)」C「(\+?[0-9]+)」");
        public static Regex SubscriptFix = new Regex(@"「(\w)+」「(\w)+」");
        public static Regex EndingNewLine = new Regex(@"<N><n>$");
        public static Regex PiecewiseFix = new Regex(@"(<w>)([^,<])");
        /// <summary>
        /// Matches a trailing comma followed by two or more dots, such as the ",..." at the end of
        /// "1,2,3,...".
        /// </summary>
        public static Regex EllipsisFix = new Regex(@",\+?\.{2,}$");
        public static Regex PointStart = new Regex(@"^\+?[A-Za-z]\(");

        public static Regex Kg = new Regex(@"[0-9]+[km]*g");
        public static Regex MixedNumber = new Regex(@"(MIXED.+)\,(.+ENDMIXED)");
        /// <summary>
        /// "2(1)/(3)" gives the whole part 2, numerator 1 and denominator 3;
        /// MixedNumberFromTopicText reads "2¹/₃", with a superscript numerator and a subscript
        /// denominator.
        /// </summary>
        public static Regex MixedNumberCustomizeTopics = new Regex(@"([0-9]+)\(([0-9]+)\)\/\(([0-9]+)\)");
        public static Regex MixedNumberFromTopicText = new Regex(@"([0-9]+)([⁰¹²³⁴⁵⁶⁷⁸⁹]+)\/([₀₁₂₃₄₅₆₇₈₉]+)");
        /// <summary>
        /// Matches two letters joined by "o", each optionally followed by one parenthesised letter,
        /// such as "fog" or "f(x)og(x)".
        /// </summary>
        public static Regex IsComposition = new Regex(@"([A-Za-z])(\([A-za-z]\))?o([A-Za-z])(\([A-za-z]\))?");
        /// <summary>
        /// Alternatives are tried from left to right at each position, so searching "sinh(x)"
        /// returns the match "sin".
        /// </summary>
        public static Regex Func = new Regex("sin|cos|abs|sec|csc|cot|log|tan|sqr|logtn|sinh|cosh|tanh|asi|aco|ata|ase|acs|act");

        public static Regex TrigFunc = new Regex("sin|cos|sec|csc|cot|tan|sinh|cosh|tanh|asi|aco|ata|ase|acs|act");
        public static char[] Numbers = "0123456789".ToCharArray();
        public static char[] Alphabet = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        /// <summary>
        /// Unlike Alphabet, AlphaVars leaves out e, i and j.
        /// </summary>
        public static char[] AlphaVars = "abcdfghklmnopqrstuvwxyz".ToCharArray();
        public static bool GDevMode = false;
        public static bool GIsSyvilin = true;
        public static bool GIsSolved;
        public static int GRoundVar = 12;
    }
}
