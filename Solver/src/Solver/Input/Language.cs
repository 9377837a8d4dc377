/*
 * Translates solver text into the languages in translatedLanguages through a shared
 * English-to-translation table, Variables.GTranslationData, which Initialize fills once from
 * embedded text resources. Each piece of text is first turned into a template in which the
 * variable parts (math, '@' tokens, non-English pieces) are replaced by placeholders X0, X1 and so
 * on. The template is looked up, and the saved parts are written back into the translated
 * template. Steps go through StepIntoTemplate and ExplIntoTemplate, and topic screens go through
 * userScreenTranslationFormat. Lookups depend on Initialize having run first, which the
 * constructor does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using Solver.General;
using System.Collections.ObjectModel;


namespace Solver.Input
{
    class Language
    {
        /// <summary>
        /// Language codes to load and to report on; each one needs an embedded resource named
        /// Solver.Data.Translations.&lt;code&gt;.txt.
        /// </summary>
        static private List<string> translatedLanguages = new List<string>() { "es", "pt", "ar" };

        /// <summary>
        /// Result of userScreenTranslationFormat: userScreen is the template with placeholders, and
        /// tokens maps each placeholder to the '@' token it replaced, with the '@' included.
        /// </summary>
        public struct UserScreenStruct
        {
            public string userScreen;
            public Dictionary<string, string> tokens;
        }
        /// <summary>
        /// Result of the step and explanation template builders; formattedString stays null when
        /// the input is empty, and xVals maps placeholders to the text they stand for.
        /// </summary>
        private struct TranslationStruct
        {
            public string formattedString;
            public Dictionary<string, string> xVals;
        }

        public Language()
        {
            Initialize();
        }
        /// <summary>
        /// Loads only while the table is empty, so later constructions do not reload it. Each
        /// resource line is English;;translation: ';;' is rewritten to '!' and the line is split
        /// there. Lines without a separator are skipped, and when an English key repeats, the first
        /// translation seen for a language is kept.
        /// </summary>
        internal static void Initialize()
        {
            if (Variables.GTranslationData.Count == 0)
            {
                for(int i = 0; i < translatedLanguages.Count; i++)
                {
                    Stream _FileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.Translations." + translatedLanguages[i] + ".txt");
                    StreamReader _FileReader = new StreamReader(_FileStream);

                    // One line is read before Peek is tested, so the loop ends when no characters
                    // remain.
                    do
                    {
                        string line = _FileReader.ReadLine().Replace(";;", "!");
                        if(!String.IsNullOrEmpty(line) && line.Contains("!"))
                        {
                            string english = line.Split('!')[0];
                            string translated = line.Split('!')[1];
                            if (!Variables.GTranslationData.ContainsKey(english))
                            {
                                Dictionary<string, string> newDict = new Dictionary<string, string>();
                                newDict.Add(translatedLanguages[i], translated);
                                Variables.GTranslationData.Add(english, newDict);
                            }
                            else if (!Variables.GTranslationData[english].ContainsKey(translatedLanguages[i]))
                            {
                                Variables.GTranslationData[english].Add(translatedLanguages[i], translated);
                            }
                        }
                    } while (_FileReader.Peek() >= 0);
                    _FileReader.Close();
                    _FileStream.Close();
                }
            }
        }

        /// <summary>
        /// Returns the example unchanged when it has no entry or no translation into that language.
        /// </summary>
        public string TranslateExample(string example, string language)
        {
            string nExample = example;
            if (Variables.GTranslationData.ContainsKey(example) && Variables.GTranslationData[example].ContainsKey(language))
            {
                nExample = Variables.GTranslationData[example][language];
            }
            return nExample;
        }

        /// <summary>
        /// Builds a new collection in input order. Subjects with the ids checked below are first
        /// expanded by CustomizeTopics into several subjects, each of which is translated. Every
        /// other subject has its userScreen overwritten in place and is added itself.
        /// </summary>
        public Collection<Subject> TranslateUserChoiceList(string input, Collection<Subject> coll, string language)
        {
            Collection<Subject> retColl = new Collection<Subject>();

            foreach (var s in coll)
            {
                if (s.id == 278)
                {
                    var t278List = CustomizeTopics.Topic278PreTranslate(input, s.id);
                    foreach(var ss in t278List)
                    {
                        ss.userScreen = TranslateTopic(ss, language);
                        retColl.Add(ss);
                    }
                }
                else if (s.id == 284 || s.id == 375)
                {
                    var t284Or375List = CustomizeTopics.Topic284_375PreTranslate(s.id);
                    foreach(var ss in t284Or375List)
                    {
                        ss.userScreen = TranslateTopic(ss, language);
                        retColl.Add(ss);
                    }
                }
                else if (s.id == 386)
                {
                    var t386List = CustomizeTopics.Topic386PreTranslate(input, s.id);
                    foreach(var ss in t386List)
                    {
                        ss.userScreen = TranslateTopic(ss, language);
                        retColl.Add(ss);
                    }
                }
                else if (s.id == 1155)
                {
                    var t1155List = CustomizeTopics.Topic1155PreTranslate(input, s.id);
                    foreach(var ss in t1155List)
                    {
                        ss.userScreen = TranslateTopic(ss, language);
                        retColl.Add(ss);
                    }
                }
                else
                {
                    s.userScreen = TranslateTopic(s, language);
                    retColl.Add(s);
                }
            }
            return retColl;
        }
        public string TranslateTopic(Subject s, string language)
        {
            string nTopic = s.userScreen;
            UserScreenStruct uss = userScreenTranslationFormat(s.userScreen);

            if (Variables.GTranslationData.ContainsKey(uss.userScreen) && Variables.GTranslationData[uss.userScreen].ContainsKey(language))
            {
                nTopic = Variables.GTranslationData[uss.userScreen][language];
            }
            foreach (KeyValuePair<string, string> pair in uss.tokens)
            {
                nTopic = nTopic.Replace(pair.Key, pair.Value);
            }
            return nTopic;
        }
        public UserScreenStruct userScreenTranslationFormat(string userScreen)
        {
            UserScreenStruct ret = new UserScreenStruct();
            ret.tokens = new Dictionary<string, string>();
            ret.userScreen = "";

            string sord = "";
            string word = "";
            bool start = false;
            int count = 0;
            // Outside a token, each character is copied. '@' opens a token, and a space or comma
            // closes it, writing the placeholder followed by that separator; a token that reaches
            // the last character is closed without one. "Solve @x, @y now" gives "Solve X0, X1
            // now" with X0="@x" and X1="@y".
            for(int i = 0; i < userScreen.Length; i++)
            {
                char c = userScreen[i];
                if(!start && c != '@')
                {
                    sord += c;
                    continue;
                }
                else if (c == '@')
                {
                    start = true;
                    // A second '@' inside a token restarts word, so the earlier partial token gets
                    // no placeholder.
                    word = c.ToString();
                    continue;
                }
                else
                {
                    if(start)
                    {
                        if( c == ' ' || c == ',')
                        {
                            sord += "X" + count + c;
                            ret.tokens.Add("X" + count, word);
                            count++;
                            start = false;
                        }
                        else
                        {
                            word += c;
                        }
                        if(i == userScreen.Length -1)
                        {
                            sord += "X" + count;
                            ret.tokens.Add("X" + count, word);
                            count++;
                            start = false;
                        }
                    }
                }
            }

            ret.userScreen = sord;

            return ret;
        }


        /// <summary>
        /// Translates a formatted (X1, X2, ..) string to the given language
        /// </summary>
        public string TranslateFormattedString(string formattedString, string language, bool testing = false)
        {
            // A blank translation counts as missing, so the English template is returned instead.
            Dictionary<string, string> langTrans;
            string retStr;
            if(Variables.GTranslationData.TryGetValue(formattedString, out langTrans) && 
               langTrans.TryGetValue(language, out retStr) && 
               !String.IsNullOrWhiteSpace(retStr))
            {
                return retStr;
            }

            return formattedString;
        }


        /// <summary>
        /// Reports translation gaps for one template: one line per language whose entry is missing
        /// or blank, or a single "All" line when the template has no entry at all. Empty templates
        /// and the line of '=' characters are not reported.
        /// </summary>
        public List<String> TranslateFormattedStringTest(string formattedString)
        {
            Dictionary<string, string> langTrans;
            List<String> retStrList = new List<String>();
            if(Variables.GTranslationData.TryGetValue(formattedString, out langTrans))
            {
                foreach(var language in translatedLanguages)
                {
                    string retStr;
                    if(!langTrans.TryGetValue(language, out retStr) || String.IsNullOrWhiteSpace(retStr))
                    {
                        retStrList.Add("Language: " + language + "   Explanation: " + formattedString);
                    }
                }
            }
            // TryGetValue sets langTrans to null when the key is missing, which is what marks the
            // template as absent for every language.
            if(langTrans == null
               && !String.IsNullOrEmpty(formattedString)
               && formattedString != "========================================")
            {
                retStrList.Add("Language: All  Explanation: " + formattedString);
            }
            return retStrList;
        }
        /// <summary>
        /// Rewrites each step's explanation and text in place when their templates have a
        /// translation; a step with no match keeps its English text. The same StepHolder is
        /// returned.
        /// </summary>
        public StepHolder Translate(StepHolder localsteps, string language)
        {
            for (int i = 0; i < localsteps.stepCount; i++)
            {// i = step
                ProbStep step = localsteps.get_probStep(i);
                string formattedStep;
                string translatedStep;
                if (step.getExpl() != "")
                {
                    // The values are written back wrapped in '#', so the translated explanation
                    // keeps its math markers.
                    TranslationStruct expl = ExplIntoTemplate(step.getExpl());
                    if (Variables.GTranslationData.ContainsKey(expl.formattedString) && Variables.GTranslationData[expl.formattedString].ContainsKey(language))
                    {
                        formattedStep = Variables.GTranslationData[expl.formattedString][language];
                        // Longer placeholders are replaced first: with X1 and X12 both present,
                        // replacing X1 first would turn X12 into the value of X1 followed by "2".
                        foreach (KeyValuePair<string, string> pair in expl.xVals.OrderByDescending(p => p.Key.Length))
                        {
                            formattedStep = formattedStep.Replace(pair.Key, "#" + pair.Value + "#");
                        }
                        localsteps.setExplanations(formattedStep, i);
                    }
                }
                TranslationStruct stepText = StepIntoTemplate(step.stepText);
                // formattedString is null for an empty step, and the null check keeps that null
                // out of Dictionary.ContainsKey, which rejects null keys.
                if (stepText.formattedString != null && Variables.GTranslationData.ContainsKey(stepText.formattedString) && Variables.GTranslationData[stepText.formattedString].ContainsKey(language))
                {
                    translatedStep = Variables.GTranslationData[stepText.formattedString][language];//get string from TranslationData
                    foreach (KeyValuePair<string, string> pair in stepText.xVals.OrderByDescending(p => p.Key.Length))
                    {
                        translatedStep = translatedStep.Replace(pair.Key, pair.Value);
                    }
                    localsteps.set_stepTextUnformat(i, translatedStep);
                }
            }
            return localsteps;
            
        }

        //step processing
        private TranslationStruct StepIntoTemplate(string step)
        {
            // Builds the lookup key for a step by keeping English words and replacing every other
            // piece with a numbered placeholder.
            TranslationStruct trans = new TranslationStruct();
            Dictionary<string, string> xVals = new Dictionary<string, string>();

            if (step != "")
            {
                // Words in this list, and the single letter "a", are kept as text even when the
                // tests below would not keep them.
                List<string> enWhiteList = new List<string>()
                {
                    "as" , "at", "be", "by", "do", "go", "id", "if", "in",
                    "is", "it", "me", "my", "no", "of", "on", "or", "so",
                    "to", "up", "us", "we",
                    "As" , "At", "Be", "By", "Do", "Go", "Id", "If", "In",
                    "Is", "It", "Me", "My", "No", "Of", "On", "Or", "So",
                    "To", "Up", "Us", "We",
                };
                string formatted = "";
                int xCount = 0;

                // The array and the regex must list the same sequences: the regex decides where
                // pieces break, and the array recovers which sequence ended a piece.
                string[] delimiters = {" ", "<N>", "<n>", "<C><I>-8355712<i>", "<C><I>-16572022<i>","<c>"};
                string regexDelimiters = @"(?<=\s+|<N>|<n>|<C><I>-8355712<i>|<C><I>-16572022<i>|<c>)";

                // The split uses only a lookbehind, so it breaks just after each delimiter and
                // every piece keeps its delimiter at its end; "x = 5 is the answer" gives "x ", "=
                // ", "5 ", "is ", "the ", "answer".
                string[] wordgroups = Regex.Split(step, regexDelimiters); // split by whitespace, <N>, color1, color2
                //wordgroups = words divided on certain delimiters
                //word = "word<N>"
                foreach (string wordgroup in wordgroups)
                {//iterate through words
                    // getDelimiter returns the first listed delimiter the piece contains, and
                    // Replace removes every copy of it from the word.
                    string delimiter = getDelimiter(wordgroup, delimiters); // '' or item in delimiters 
                    string word = delimiter == "" ? wordgroup : wordgroup.Replace(delimiter,"");

                    //only translate English words
                    if(Regex.IsMatch(word, "([a-zA-Z][a-z]+)|:") && !Regex.IsMatch(word, @"[\^\=\<\>\+\*\÷0-9]+|sin\(|cos\(|tan\(|sec\(|csc\(|cot\(|log\(|ln\(") || enWhiteList.Contains(word) ||
                        wordgroup.Trim() == "a")
                    {
                        // A word is kept when it holds a letter followed by a lowercase letter, or
                        // a colon, and has no digit, operator or function call. In the example,
                        // "x" (a single letter), "=" and "5" become X0, X1 and X2, and the
                        // template is "X0 X1 X2 is the answer".
                        formatted += word + delimiter;
                    }
                    else if(word == "")
                    {
                        // A piece that is only a delimiter keeps the delimiter and uses no
                        // placeholder number.
                        formatted += delimiter;
                    }
                    else 
                    {
                        xVals.Add("X" + xCount, word);
                        formatted += "X" + xCount + delimiter;
                        xCount++;
                    }

                }
                trans.formattedString = formatted;
                trans.xVals = xVals;
            }
            return trans;
        }

        private TranslationStruct ExplIntoTemplate(string expl)
        {
            // Builds the lookup key for an explanation. '#' opens and closes a math section and
            // '$' opens and closes a chunk; text outside both is copied, and each closed math
            // section becomes one or more placeholders.
            TranslationStruct trans = new TranslationStruct();
            Dictionary<string, string> xVals = new Dictionary<string, string>();
            
            if(expl != "")
            {

                //'#' is the start/end delimiter for a math section 
                string formatted = "";
                bool isMath = false;
                bool isChunk = false;
                // The opening markup and the closing "<c>" both become '#', so text shown with
                // that markup is handled as a math section.
                expl = expl.Replace("<C><I>-16572022<i>", "#").Replace("<c>", "#");
            
                int xCount = 0;
                String wordOrRaw = ""; //depending on if we are in a math block, is determined if we are adding to the whole or just the 'word'
                foreach (char symbol in expl.ToCharArray()) //iterates through letter by letter
                {

                    //Delimiter cases

                    if (symbol == '#')
                    {                      
                        // A '#' inside a chunk is ignored; otherwise it flips isMath, and the
                        // closing '#' emits the collected section.
                        if (!isChunk)
                        {
                            isMath = !isMath;
                            if(!isMath)
                            {
                                // Once function names and the listed markup are stripped, a
                                // section that still holds a run of three letters is split by
                                // replaceMathInStep, so its words stay in the template. Any other
                                // section becomes a single placeholder: "Divide by #2x# to get #x
                                // = 3#" gives "Divide by X0 to get X1" with X0="2x" and X1="x =
                                // 3".
                                if (Regex.IsMatch(removeNonWords(wordOrRaw), @"[a-zA-Z][a-z][a-z]+"))
                                {
                                    KeyValuePair<string, int> mathCas = replaceMathInStep(wordOrRaw, xCount, xVals);
                                    formatted += mathCas.Key;
                                    xCount = mathCas.Value;
                                }
                                else
                                {
                                    formatted += "X" + xCount;
                                    xVals.Add("X" + xCount, wordOrRaw);
                                    xCount++;
                                }
                                wordOrRaw = "";
                            }
                        }
                    }else if(symbol == '$')
                    {
                        // Inside math, '$' is ordinary math text. Outside math, the opening '$'
                        // writes a placeholder and uses up its number without recording a value in
                        // xVals, and every character up to the closing '$' is left out of the
                        // template.
                        if(!isMath)
                        {
                            if(isChunk)
                            {
                                isChunk = !isChunk;
                            }
                            else
                            {
                                formatted += "X" + xCount;
                                xCount++;
                                isChunk = !isChunk;
                            }
                        }
                        else
                        {
                            wordOrRaw += symbol;
                        }
                    }
                    else if (!isMath && !isChunk)
                    {
                        formatted += symbol;
                    }
                    else if(isMath)
                    {
                        wordOrRaw += symbol;
                    }
                }
                // Text after a '#' that is never closed is not added to the template or to xVals.
                trans.formattedString = formatted;
                trans.xVals = xVals;  
            }
            return  trans;
        }
        /// <summary>
        /// Removes each listed function name and markup string so the three-letter test in
        /// ExplIntoTemplate does not take them for English words. Longer names such as "arcsin"
        /// come before "sin"; otherwise "arc" would be left behind and would pass that test.
        /// </summary>
        private String removeNonWords(String text)
        {
            string ret = text;
            string[] stripList = {"arcsin", "sin", "asi", "sih", "arccos", "cos", "aco", "coh", "arctan", "tan", "ata", "tah", "arcsec", "sec", "ase", "seh",
                                  "arccsc", "csc", "acs", "csh", "arccot", "cot", "act", "cth", "loga", "loge", "log", "fogmode", "<A>integral", "<A>sum", "<A>bar", "<A>+integral", "<A>+sum", "<A>+bar", "determinant(", "determinant<M>", "<U>over","<Z>sigma<z>"};
            foreach (string word in stripList)
            {
                ret = ret.Replace(word, "");
            }
            return ret;
        }
        /// <summary>
        /// The first listed delimiter found wins, so a piece containing a space is treated as
        /// ending in a space even if it also holds other markup.
        /// </summary>
        private String getDelimiter(String text, string[] delimiters)
        {
            foreach (String delim in delimiters)
            {
                if (text.Contains(delim))
                {
                    return delim;
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the same split and English-word test as StepIntoTemplate, without the short-word
        /// list. Numbering continues from count, each math piece is recorded in xVals under its
        /// placeholder, and the next unused number is returned with the template.
        /// </summary>
        private KeyValuePair<string, int> replaceMathInStep(string input, int count, Dictionary<string, string> xVals)
        {
            // With input "2x plus 3" and count 4, the template is "X4 plus X5" with X4="2x" and
            // X5="3", and 6 is returned as the next number.
            string formatted = "";
            string[] delimiters = {" ", "<N>", "<n>", "<C><I>-8355712<i>", "<C><I>-16572022<i>", "<c>"};
            string regexDelimiters = @"(?<=\s+|<N>|<n>|<C><I>-8355712<i>|<C><I>-16572022<i>|<c>)";

            String[] chars1 = Regex.Split(input, regexDelimiters);
            foreach (String symbol in chars1)
            {
                string delimiter = getDelimiter(symbol, delimiters);
                string word = delimiter == "" ? symbol : symbol.Replace(delimiter, ""); // symbol -= delim
                if(Regex.IsMatch(word, "([a-zA-Z][a-z]+)|:") && !Regex.IsMatch(word, @"[\^\=\<\>\+\*\÷0-9]+|sin\(|cos\(|tan\(|sec\(|csc\(|cot\(|log\(|ln\(") ) // only English words
                {
                    formatted += word + delimiter;
                }
                else if(word == "")
                {
                    formatted += delimiter;
                }
                else
                {
                    // Dictionary.Add throws on an existing key, so count must start past every
                    // number already used for this explanation.
                    xVals.Add("X" + count, word);
                    formatted += "X" + count + delimiter; // Replace word
                    count++;
                }
                
            }
            return new KeyValuePair<string,int>(formatted, count);
        }
    }
}
