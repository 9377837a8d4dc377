/*
 * Represents one explanation step as a composite format string whose {n} placeholders are filled
 * by math objects, nested explanations or text. It renders that step as plain text, HTML with
 * MathML, LaTeX, SEO text or the solver format. The constructor turns strings and numbers into
 * math objects, and MakeFromSolver rebuilds an explanation from a '#'-delimited string, calling
 * MakeHashString first when no '#' is present. Each renderer formats the objects in order and
 * hands them to string.Format, so placeholder indexes must stay below the object count.
 * EnumerateComponents splits the description into text and single-object pieces for CountWords.
 * The translation helpers swap placeholders for X0, X1 tokens so one shared Language instance can
 * translate the surrounding words.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Solver.General;
using Solver.Input;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators;
using Solver2.Parser;

namespace Solver.Solver2.Explanations
{
    /// <summary>
    /// Description and objects are set once in the constructor; only Type (set by factory object
    /// initializers) and _solverFormat (set by MakeFromSolver) are assigned afterwards, and both
    /// only during creation.
    /// </summary>
    public class Explanation : ExplanationLine, ISeoable
    {
        /// <summary>
        /// Process-wide switch; while it is true, every constructor call walks the stack to record
        /// its caller, which adds that cost to each explanation built.
        /// </summary>
        public static bool GetCallingMethod = false;
        /// <summary>
        /// Holds the declaring type and method name of whatever invoked the constructor. Through a
        /// factory such as MakeMathExplanation or the implicit string conversion, that factory is
        /// recorded and not its caller. Empty when GetCallingMethod was false.
        /// </summary>
        public readonly string CallingMethod = "";
        private readonly string _description;
        private readonly List<object> _objects;
        private ExplanationType Type;
        /// <summary>
        /// Matches one newline plus any spaces or tabs around it ([^\S\n] is whitespace other than
        /// newline), so ToSolverFormat can turn a line break and its indentation into one marker.
        /// </summary>
        private Regex _newlineAndSurroundingWhitespaceRegex = new Regex(@"[^\S\n]*\n[^\S\n]*");
        /// <summary>
        /// Set only by MakeFromSolver to its exact input string, which ToSolverFormat then returns
        /// unchanged.
        /// </summary>
        private string _solverFormat;
        /// <summary>
        /// Created lazily on first use and shared by every instance.
        /// </summary>
        private static Language _translator;
        // A word may open or close a parenthesis, as in "The GCF (Greatest Common Factor) is".
        private static string wordRegexString = @"(\(?[A-Za-z](('?[a-z])*|-([Aa]xis|[Ii]ntercept|[Hh]and))\)?[:,\.]?)|(and/or)";
        /// <summary>
        /// Matches a run of one or more words, each set apart by whitespace or a
        /// &lt;N&gt;/&lt;n&gt; marker, with a separator required at both ends. MakeHashString pads
        /// its input with spaces so runs at the edges still match. Anything that is not a word,
        /// such as 2x+3, ends the run.
        /// </summary>
        private static Regex textRegex = new Regex(@"(\s|<[Nn]>)((\s|<[Nn]>)*"+wordRegexString+@"(\s|<[Nn]>)*)+(\s|<[Nn]>)");

        public Explanation(string description, params object[] objects)
        {
            _description = description;
            if(GetCallingMethod)
            {
                // Frame 1 is the method that invoked this constructor.
                var frame = new StackFrame(1, true);
                var method = frame.GetMethod();
                CallingMethod = method.DeclaringType.Name + "." + method.Name;
            }
            // Copying the params array into a list lets the loop below replace elements in place.
            _objects = objects.ToList();
            // This is for the case in which we want to add integer explanations at the end of a solving process. We pass in ints but then we need to convert them to rational numbers before we go any further.   Nov 2015
            for (int i = 0; i < _objects.Count; i++)
            {
                var str = _objects[i] as string;
                if(str != null)
                {
                    // A raw string passed as an object becomes a math string, so it renders as
                    // math and not as plain words.
                    _objects[i] = new SolverMathString(str);
                }
                else if (_objects[i] is decimal)
                {
                    _objects[i] = new RationalNumber((decimal)_objects[i]);
                }
                else if (_objects[i] is int)
                {
                    _objects[i] = new RationalNumber((decimal)(int)_objects[i]);
                }
                else if (_objects[i] is double)
                {
                    // Convert.ToDecimal throws OverflowException for double or float values
                    // outside decimal's range.
                    _objects[i] = new RationalNumber(System.Convert.ToDecimal(_objects[i]));
                }
                else if (_objects[i] is float)
                {
                    _objects[i] = new RationalNumber(System.Convert.ToDecimal(_objects[i]));
                }
            }
            // The factories' object initializers run after this line, so they override Unknown.
            Type = ExplanationType.Unknown;
        }

        public string description
        {
            get { return _description; }
        }

        public List<object> objects
        {
            get { return _objects; }
        }

        public static Explanation MakeMathExplanation(string description, params object[] objects)
        {
            // The type matters in ToHTML, where only Word explanations center their MathML.
            return new Explanation(description, objects) {Type = ExplanationType.Math};
        }

        public static Explanation MakeWordExplanation(string description, params object[] objects)
        {
            return new Explanation(description, objects) {Type = ExplanationType.Word};
        }

        /// <summary>
        /// Returns this when it is already a word explanation. Otherwise it returns a new one with
        /// the same description and objects but no cached solver format.
        /// </summary>
        public Explanation MakeWordExplanation()
        {
            if (Type == ExplanationType.Word)
            {
                return this;
            }
            return MakeWordExplanation(_description, _objects.ToArray());
        }

        public static Explanation MakeBlankExplanation()
        {
            return new Explanation("", new object[] {}) {Type = ExplanationType.Blank};
        }

        public ExplanationType GetExplanationType()
        {
            return Type;
        }

        public static implicit operator Explanation(string s)
        {
            // The whole string becomes the format with no objects, so literal braces in it must be
            // doubled for the later string.Format calls.
            return new Explanation(s, new object[] {});
        }

        public override bool Equals(object obj)
        {
            var exp = obj as Explanation;
            if (exp == null)
            {
                return false;
            }
            // Type is ignored, so a word explanation and a math explanation with the same text are
            // equal.
            return ToSolverFormat().Equals(exp.ToSolverFormat()); // The only data explanations have is the string with filled-in values
        }

        public override int GetHashCode()
        {
            return ToSolverFormat().GetHashCode(); // A good hash code is whatever function gives you the same result as Equals says should be equal
        }

        //This function will try to discern the format string and the object strings and combine them into an Explanation
        public static Explanation MakeFromSolver(string explanation, bool alreadyDelimited = false)
        {
            var origExp = explanation;
            if (!alreadyDelimited)//the SQL generated explanation won't be delimited, so we need this bit
            {
                // Only text with no '#' at all is delimited automatically; a string that already
                // has any '#' is split as it stands.
                if (explanation.All(x => x != '#'))
                {
                    explanation = MakeHashString(explanation);
                }
            }
            var strings = new List<object>();
            var strStep = 0;
            var placeholderIndex = 0;
            var format = "";
            // The split pieces alternate between text and math. "Simplify #2x+3#" splits into
            // "Simplify ", "2x+3" and "", which gives the format "Simplify {0}" with one math
            // object.
            foreach (var portion in explanation.Split(new[] {'#'}))
            {
                if (strStep == 0)
                {
                    format += portion; // this part goes directly into the Format String
                    strStep = 1;
                }
                else
                {
                    strings.Add(new SolverMathString(portion));// Make sure to handle escape Characters in the HTML and XML conversions
                    format += "{"+placeholderIndex+"}";
                    placeholderIndex++;
                    strStep = 0;
                }
            }
            // Keeping the original string lets ToSolverFormat return the input exactly instead of
            // rebuilding it.
            return new Explanation(format, strings.ToArray()) { _solverFormat = origExp };
        }

        //This function will deal with the bubble delimiter symbol: #
        //A text written with hash symbols denoting where bubbles should go will be converted to fit.
        //The goal is to take a string where each math bubbles is surrounded by # signs and make it so that hash symbols only appear between text and bubbles.
        public static string MakeHashString(string step)
        {
            //Puts hash string symbols around everything that is not surrounded with them.
            //Problem: does not put the hash symbols around the spaces surrounding the thing we want to put hash symbols around
            //So the spaces are getting hashed: This leads to #thing # being produced instead of #thing#
            MatchEvaluator hashSingleStringIfNotAlreadyInHashString = match =>
            {
                var str = match.Value; //string that matches this wordRegexString
                str = str.Replace("<N>", "#<N>#");
                str = str.Replace("<n>", "#<n>#");
                str = "#" + str + "#"; //This is where we put the hash symbols necessary to make the algorithm run while indicating exactly 1 thing is between them
                return str.Replace("##", ""); //We will strip them off at the end of the algorithm.
            };
            //Because period doesn't have a terminating space
            var hadPeriod = false;
            // A single trailing period is set aside and added back at the end, so it stays outside
            // any math bubble: "Simplify 2x+3." becomes "Simplify #2x+3#.". An ellipsis is left in
            // place.
            if (step.EndsWith(".") && !step.EndsWith("..."))
            {
                step = step.Substring(0, step.Length - 1);
                hadPeriod = true;
            }
            step = " " + step + " "; // prepending "space" and appending "space" means there will always be space surrounding each word.
            // Trace for "Simplify 2x+3": the padded " Simplify 2x+3 " yields the match " Simplify
            // ". The evaluator makes that "# Simplify #", so the whole string becomes "# Simplify
            // #2x+3 ". The end-point fixes below then produce "Simplify #2x+3#".
            var answer = textRegex.Replace(step, hashSingleStringIfNotAlreadyInHashString); //replace all the text strings that match the wordRegexString with the result of hashSingleStringIfNotAlreadyInHashString
            //simply fix the problem on the end points
            if (answer.StartsWith("#"))
            {
                // A leading word run leaves a '#' plus the padding space; dropping both makes the
                // result start with text.
                answer = answer.Substring(1);
                if (answer.StartsWith(" "))
                {
                    answer = answer.Substring(1);
                }
            }
            else
            {
                if (answer.StartsWith(" "))
                {
                    answer = answer.Substring(1);
                }
                // Here the string starts with math, so a '#' opens its bubble. " 2x+3 is
                // simplified " ends as "#2x+3# is simplified", which MakeFromSolver reads as "{0}
                // is simplified".
                answer = "#" + answer;
            }
            if (answer.EndsWith("#"))
            {
                // This mirrors the start: a trailing word run loses its '#' and padding space,
                // while trailing math gets a closing '#'.
                answer = answer.Substring(0, answer.Length - 1);
                if (answer.EndsWith(" "))
                {
                    answer = answer.Substring(0, answer.Length - 1);
                }
            }
            else
            {
                if (answer.EndsWith(" "))
                {
                    answer = answer.Substring(0, answer.Length - 1);
                }
                answer += "#";
            }
            if (hadPeriod)
            {
                answer += ".";
            }
            return answer;
        }

        public override string ToString()
        {
            var objs = _objects.Select(x => x.ToString()).ToArray();
            // Each object's own ToString fills its placeholder, with no translation or markup.
            return string.Format(_description, objs);
        }

        public override string ToHTML(CultureInfo ci, bool skipGlossarize = false)
        {
            // A null culture is treated as invariant, which takes the English path for glossary
            // handling below.
            ci = ci ?? CultureInfo.InvariantCulture;
            var objs = new List<string>();
            foreach (var obj in _objects)
            {
                var mathMLablethingy = obj as IMathMLable;
                var expl = obj as Explanation;
                if (obj != null)
                {
                    if (mathMLablethingy != null)
                    {
                        var centerMath = this.Type == ExplanationType.Word;
                        // MathML is centered only inside word explanations.
                        objs.Add(Node.WrapMathML(mathMLablethingy, ci, centerMath));
                    }
                    else if (expl != null)
                    {
                        // Nested explanations pass skipGlossarize down, so their text follows the
                        // same glossary setting.
                        objs.Add(expl.ToHTML(ci, skipGlossarize));
                    }
                    else
                    {
                        // HTML has no plain-text fallback, unlike ToSolverFormat: a non-null
                        // object that is neither MathML-renderable nor an explanation throws.
                        throw new ArgumentException("Unknown object type in Explanation: " + obj.ToString());
                    }
                }
            }
            var description = _description;
            // The invariant culture's two-letter name is "iv", so it needs its own check to stay
            // untranslated.
            if (ci.TwoLetterISOLanguageName != "en" && !ci.Equals(CultureInfo.InvariantCulture))
            {
                // Translation works on the format string with its placeholders, so the MathML
                // built above is inserted afterwards unchanged.
                description = TranslateDescription(ci.TwoLetterISOLanguageName);
            }
            if (!skipGlossarize) //do not do glossarization on math bubbles
            {
                //if english or invariant
                if (ci.TwoLetterISOLanguageName == "en" || ci.Equals(CultureInfo.InvariantCulture))
                {
                    // The glossary is applied only to English or invariant text, never to
                    // translated descriptions.
                    description = Glossary.GlossarizeExplanation(description,ci);
                }
            }

            return string.Format(description, objs.ToArray());
        }

        public override string ToSolverFormat()
        {
            if (_solverFormat != null)
            {
                return _solverFormat;
            }
            var objs = new List<string>();
            foreach (var obj in _objects)
            {
                var solverable = obj as ISolverable;
                var expl = obj as Explanation;
                if (solverable != null)
                {
                    objs.Add(solverable.ToSolverFormat());
                }
                else if (expl != null)
                {
                    objs.Add(expl.ToSolverFormat());
                }
                else if (obj != null)
                {
                    // Objects that are neither solverable nor explanations fall back to ToString;
                    // nulls are skipped.
                    objs.Add(obj.ToString());
                }
            }
            // The first line break becomes <N> and every later one becomes <n><N>. "A\n  B\nC"
            // becomes "A<N>B<n><N>C", and then gets a closing <n> because something changed.
            var description = _newlineAndSurroundingWhitespaceRegex.Replace(_description, "<N>", 1);
            description = _newlineAndSurroundingWhitespaceRegex.Replace(description, "<n><N>");
            if (description != _description)
            {
                description += "<n>";
            }
            return string.Format(description, objs.ToArray());
        }

        public string ToLatex()
        {
            var objs = new List<string>();
            foreach (var obj in _objects)
            {
                var latexable = obj as ILatexable;
                var expl = obj as Explanation;
                if (latexable != null)
                {
                    // When the LaTeX output contains "error", the object's ToString is shown
                    // inside the same color wrapper instead.
                    if (latexable.ToLatex().Contains("error"))
                    {
                        objs.Add("$\\color{#16387C}{" + latexable + "}$");
                        continue;
                    }
                    objs.Add("$\\color{#16387C}{" + (latexable.ToLatex() + "}$"));
                }
                else if (expl != null)
                {
                    objs.Add(expl.ToLatex());
                }
                else if (obj != null)
                {
                    // Null objects are skipped, but any other unsupported type throws.
                    throw new ArgumentException("Unknown object type in Explanation: " + obj.ToString());
                }
            }
            return string.Format(_description, objs.ToArray());
        }

        public string ToSeoText(SeoTextOptions options = null)
        {
            // Missing options fall back to defaults, and the same options object is passed to
            // every nested object.
            options = options ?? new SeoTextOptions();

            var objs = new List<string>();
            foreach (var obj in _objects)
            {
                var seo = obj as ISeoable;
                if (seo != null)
                {
                    objs.Add(seo.ToSeoText(options));
                }
                else if (obj != null)
                {
                    // Objects without SEO support use their ToString.
                    objs.Add(obj.ToString());
                }
            }
            return string.Format(_description, objs.ToArray());
        }

        public int CountWords()
        {
            var sum = 0;
            // Only text pieces are counted, never objects, and a space-separated token counts when
            // it contains a letter. "Add {0} to both sides." gives "Add " (1) and " to both
            // sides." (3), so 4 words.
            sum = EnumerateComponents().OfType<ExplanationTextComponent>().Select(textComp => textComp.Text).Sum(
                text => text.Split(' ').Count(s => s.Any(c => char.IsLetter(c))));
            return sum;
        }

        internal static Explanation MakeCommaSeparatedExplanation(string conjunction, IEnumerable<object> objectEnumerable)
        {
            // Null or empty input yields an explanation with an empty description and no objects.
            if (objectEnumerable == null || !objectEnumerable.Any())
            {
                return new Explanation("");
            }

            var objects = objectEnumerable.ToArray();
            var explanationBuilder = new StringBuilder();
            for (var i = 0; i < objects.Length; i++)
            {
                if (i != 0)
                {
                    // The conjunction goes only before the last item: two objects with "and" give
                    // "{0} and {1}", and three give "{0}, {1}, and {2}". A null conjunction gives
                    // "{0}, {1}, {2}".
                    if (i == objects.Length - 1 &&
                        conjunction != null)
                    {
                        if (objects.Length == 2)
                        {
                            explanationBuilder.Append(" " + conjunction + " ");
                        }
                        else
                        {
                            explanationBuilder.Append(", " + conjunction + " ");
                        }
                    }
                    else
                    {
                        explanationBuilder.Append(", ");
                    }
                }
                explanationBuilder.Append("{" + i + "}");
            }
            // The objects pass through the constructor again, so strings and numbers in the
            // sequence are converted like any others.
            return new Explanation(explanationBuilder.ToString(), objects);
        }

        internal Explanation AppendToEndOfExplanation(Explanation newEnd)
        {
            var description = newEnd.description;
            for (var i = newEnd.objects.Count - 1; i >= 0; i--)
            {
                // Indexes are shifted upward one at a time starting from the highest, so an
                // already shifted index is never shifted again.
                description = description.Replace("{" + i + "}", "{" + (i + _objects.Count) + "}");
            }
            // Trailing periods of this description are trimmed, the new end is attached directly,
            // and this explanation's type is kept. "Add {0}." plus " then {0}" gives "Add {0} then
            // {1}" with both objects in order.
            return new Explanation(_description.TrimEnd('.') + description, _objects.ToArray().Concat(newEnd.objects.ToArray()).ToArray()) { Type = Type };
        }

        //Makes a new expl with the old descript, but ReplaceVarWithValue is applied to all of its objects
        internal Explanation ReplaceVarWithValue(string variable, string value)
        {
            // An "Always True" statement with the value "All Real Numbers" becomes that phrase
            // directly instead of going through substitution.
            if (variable == "Always True" && _description == "Always True" && value == "All Real Numbers")
            {
                return new Explanation("All Real Numbers");
            }
            Node varNode;
            // When either variable or value yields a null node, Node objects below take the
            // text-replacement path instead of node substitution.
            SolverParser.TryMakeNode(variable, out varNode);
            Node valNode;
            SolverParser.TryMakeNode(value, out valNode);
            var objs = new object[_objects.Count];
            for (var i = 0; i < _objects.Count; i++)
            {
                var explanation = _objects[i] as Explanation;
                if (explanation != null)
                {
                    // Nested explanations are handled recursively, keeping their own descriptions.
                    objs[i] = explanation.ReplaceVarWithValue(variable, value);
                    continue;
                }
                var node = _objects[i] as Node;
                if (node != null)
                {
                    if (varNode != null && valNode != null)
                    {
                        // When both sides parsed, the replacement is done structurally on the node
                        // tree.
                        objs[i] = node.Substitute(varNode, valNode);
                        continue;
                    }
                    var asSolverFormatUndecorated = node.ToSolverFormatUndecorated();
                    var withReplacmentsUnescaped = StepHolder.replaceVar(asSolverFormatUndecorated, variable, value);
                    // The text is reparsed only if replacement changed it; otherwise the original
                    // node instance is kept.
                    objs[i] = withReplacmentsUnescaped.Equals(asSolverFormatUndecorated) ? node : SolverParser.MakeNode(withReplacmentsUnescaped);
                    continue;
                }

                // If we get here, we know we have some unparsed text, which we need to parse, but also we need to be extremely cautious when performing var-replacement, since some unparsed text may contain variables or values with syntax characters that would break the text parsing (e.g. `x<-<-4`, `(2x=y+9extra parens here))`, etc.) So we replace the syntax characters first.
                var unparsedText = _objects[i].ToString();
                // The masked tokens are put back right after replaceVar, so they pass through the
                // replacement unchanged.
                unparsedText = unparsedText.Replace("ITAL", "~~~").Replace("gray", ";;;").Replace("<c>", "???");

                var textWithReplacements = StepHolder.replaceVar(unparsedText, variable, value);
                textWithReplacements = textWithReplacements.Replace("~~~", "ITAL").Replace(";;;", "gray").Replace("???", "<c>");

                // The two captured groups of the SubscriptFix pattern are rewritten inside 「 and 」
                // brackets.
                var replacedVariables = Variables.SubscriptFix.Replace(textWithReplacements, "「$1$2」");
                // The original object is kept when the result equals the compared text; otherwise
                // the result is wrapped as a new math string.
                objs[i] = replacedVariables.Equals(unparsedText) ? _objects[i] : new SolverMathString(replacedVariables);
            }
            // ReSharper disable once CoVariantArrayConversion
            return new Explanation(_description, objs);
        }

        /// <summary>
        /// Lazily walks the description, yielding the text between placeholders and, for each
        /// placeholder, an explanation over one object. Format errors surface only while
        /// enumerating. "Add {1:F2} now" yields "Add ", an explanation "{0:F2}" over the second
        /// object, and " now".
        /// </summary>
        internal IEnumerable<ExplanationComponent> EnumerateComponents()
        {
            var lastIndex = 0;
            for (var i = 0; i < _description.Length; i++)
            {
                var c = _description[i];
                switch (c)
                {
                    case '{':
                        // Escaped left brace
                        if (_description[i + 1] == '{')
                        {
                            // A doubled brace stays in the text piece; ExplanationTextComponent
                            // collapses it later.
                            i++;
                        }
                        else
                        {
                            if (i > lastIndex)
                            {
                                yield return new ExplanationTextComponent(_description.Substring(lastIndex, i - lastIndex));
                            }
                            var objectDescriptionBuilder = new StringBuilder();
                            objectDescriptionBuilder.Append("{");
                            i++;
                            while (i < _description.Length)
                            {
                                var currentChar = _description[i];
                                objectDescriptionBuilder.Append(currentChar);
                                if (currentChar == '}')
                                {
                                    var followingChar = i+1 < _description.Length ? _description[i + 1] : '\0';
                                    // Escaped right brace
                                    if (followingChar != '}')
                                    {
                                        break;
                                    }
                                    // A "}}" inside a format item is kept as an escaped brace and
                                    // does not end the item.
                                    objectDescriptionBuilder.Append(followingChar);
                                    i++;
                                }
                                i++;
                            }
                            var objDescription = objectDescriptionBuilder.ToString();
                            // Because our regex requires a leading '{', if we can't find one then that's bad.
                            // Similarly for the trailing '}'
                            if (objDescription[0] != '{' || objDescription[objDescription.Length-1] != '}')
                            {
                                throw new FormatException("Format item does not start and end with curly brace: " + objDescription);
                            }
                            // Start after '{' and search for digits until we find the match length
                            var matchEnd = 1;
                            // The digits right after '{' select the object; whatever follows, such
                            // as an alignment or format spec, is kept.
                            while (char.IsDigit(objDescription[matchEnd]))
                            {
                                matchEnd++;
                            }
                            var matchLength = Convert.ToInt32(objDescription.Substring(1, matchEnd-1));
                            var obj = _objects[matchLength];
                            // Renumbering the placeholder to {0} lets the wrapper format its
                            // single object while keeping any format spec.
                            yield return new ExplanationObjectComponent(new Explanation("{0"+objDescription.Substring(matchEnd), obj));

                            // + 1 is to skip past the right curly brace
                            lastIndex = i + 1;
                        }
                        break;
                    case '}':
                        if (_description[i+1] == '}')
                        {
                            i++;
                        }
                        else
                        {
                            // A lone right brace outside a format item is rejected, as
                            // string.Format itself would reject it.
                            throw new FormatException(string.Format("Unescaped right brace at position {0}: {1}", i + 1, _description));
                        }
                        break;
                }
            }
            // Any text after the last placeholder becomes a final text piece.
            if (lastIndex < _description.Length)
            {
                yield return new ExplanationTextComponent(_description.Substring(lastIndex));
            }
        }

        private string TranslateDescription(string language, bool testing = false)
        {
            _translator = _translator ?? new Language();
            var xs = new string[_objects.Count];
            for (var i = 0; i < xs.Length; i++)
            {
                xs[i] = "X" + i;
            }
            // Each placeholder becomes a plain token, so "Add {0} to {1}" reaches the translator
            // as "Add X0 to X1".
            var progressStep = string.Format(_description, xs);

            progressStep = _translator.TranslateFormattedString(progressStep, language, testing);

            // Restoring runs from the highest index down, so X10 becomes {10} before the X1
            // replacement could match its first two characters.
            for (var i = xs.Length; i >= 0; i--)
            {
                progressStep = progressStep.Replace("X" + i, "{" + i + "}");
            }
            return progressStep;
        }

        public List<string> TranslateDescriptionTest()
        {
            _translator = _translator ?? new Language();
            var xs = new string[_objects.Count];
            for (var i = 0; i < xs.Length; i++)
            {
                xs[i] = "X" + i;
            }
            var progressStep = string.Format(_description, xs);

            // Uses the same X-token form as TranslateDescription but returns the translator's test
            // output instead of a rebuilt format.
            return _translator.TranslateFormattedStringTest(progressStep);
        }

        public string GetTranslationFormat()
        {
            _translator = _translator ?? new Language();
            var xs = new string[_objects.Count];
            for (var i = 0; i < xs.Length; i++)
            {
                xs[i] = "X" + i;
            }
            // Returns the X-token form that TranslateDescription sends to the translator.
            return string.Format(_description, xs);
        }

        public string GetNoObjectsFormat()
        {
            _translator = _translator ?? new Language();
            var xs = new string[_objects.Count];
            for (var i = 0; i < xs.Length; i++)
            {
                xs[i] = "";
            }
            // Every placeholder is filled with an empty string, leaving only the words of the
            // description.
            return string.Format(_description, xs);
        }

        public string GetReplacedValuesForTranslations()
        {
            var allObjs = "";
            foreach (var obj in _objects)
            {
                // Each object is rendered alone through ToLatex, so it gets the same color wrapper
                // and error fallback.
                var expl = new Explanation("{0}", obj).ToLatex();
                allObjs += allObjs == "" ? expl : ";;" + expl;
            }
            // The result always starts with ";;": two objects give ";;A;;B", and none gives ";;".
            return ";;" + allObjs;
        }

        public List<string> GetWordLiterals()
        {
            // Collects distinct word literals in first-seen order, comparing their string forms.
            var values = new List<string>();
            foreach (var obj in _objects)
            {
                var node = obj as Node;
                if (node != null)
                {
                    foreach (var val in node.Enumerate<WordLiteral>())
                    {
                        if (!values.Contains(val.ToString()))
                        {
                            values.Add(val.ToString());
                        }
                    }
                }
                else
                {
                    var mathS = obj as SolverMathString;
                    if (mathS != null)
                    {
                        // Math strings are parsed into nodes first; objects of any other type add
                        // nothing.
                        foreach (var val in (mathS.ToNode()).Enumerate<WordLiteral>())
                        {
                            if (!values.Contains(val.ToString()))
                            {
                                values.Add(val.ToString());
                            }
                        }
                    }
                }
            }
            return values;
        }

        internal bool Any<T>(Node.TypeToBool<T> func = null) where T : Node
        {
            if (func == null)
            {
                // With no predicate, every node is accepted.
                func = x => true;
            }
            // Only Node objects are checked; math strings and nested explanations are not.
            return _objects.OfType<Node>().Any(node => node.Any(func));
        }
    }

    /// <summary>
    /// Base type for the pieces that EnumerateComponents yields.
    /// </summary>
    internal abstract class ExplanationComponent
    {
        protected ExplanationComponent() { }
    }

    internal class ExplanationTextComponent : ExplanationComponent
    {
        internal readonly string Text;

        internal ExplanationTextComponent(string text)
        {
            // Doubled braces from the format string are collapsed to single braces, so Text holds
            // the literal words.
            Text = text.Replace("{{", "{").Replace("}}", "}");
        }

        public override string ToString() { return Text; }
    }

    internal class ExplanationObjectComponent : ExplanationComponent
    {
        /// <summary>
        /// An explanation whose format refers only to {0}, keeping any format spec from the
        /// original placeholder.
        /// </summary>
        internal readonly Explanation Component;

        internal ExplanationObjectComponent(Explanation component)
        {
            Component = component;
        }
        public override string ToString() { return Component.ToString(); }
        internal string ToSolverFormat() {return Component.ToSolverFormat();}
    }

    /// <summary>
    /// Shared base for renderable explanation lines; Checkmarked is a public flag with no logic of
    /// its own here.
    /// </summary>
    public abstract class ExplanationLine
    {
        public bool Checkmarked;

        public abstract string ToHTML(CultureInfo ci, bool skipGlossarize = false);

        public virtual string ToSolverFormat()
        {
            // The default solver format is empty; Explanation overrides it.
            return "";
        }
    }
}
