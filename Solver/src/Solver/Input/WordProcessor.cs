/*
 * Splits a line of user input into word tokens and math tokens. Process lowercases the line, turns
 * underscores into spaces, applies the regex rewrites loaded from combine_space_patterns.txt, and
 * splits on spaces. Each token found in the dictionary becomes a word; the rest go to
 * BreakdownWordAndProb, which keeps a token whole or cuts it into a dictionary word and a math
 * part. WordProcessorData holds the shared regex list and the dictionary indexed by first letter,
 * and the static constructor loads both before any method runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solver.Input
{
    internal static class WordProcessor
    {
        /// <summary>
        /// Each table loads only if it is still null, so data already assigned to WordProcessorData
        /// is kept.
        /// </summary>
        static WordProcessor()
        {
            if (WordProcessorData.Rxs == null)
                WordProcessorData.Rxs = WordProcessorData.LoadCombineSpaces();
            if (WordProcessorData.Dictionary == null)
                WordProcessorData.Dictionary = WordProcessorData.LoadDictionary();
        }

        public static List<InputToken> Process(string line)
        {
            List<InputToken> result = new List<InputToken>();

            line = line.ToLower();
            line = line.Replace("_", " ");

            line = ModifyProblem(line);

            string[] lines = line.Split(' ');

            foreach (string w in lines)
            {
                if (w != "")
                {
                    // Trailing dots are stripped before commas, so 'x,.' becomes 'x', but 'x.,'
                    // keeps 'x.'.
                    string n = w.TrimEnd('.').TrimEnd(',');
                    if (n != "")
                    {
                        if (WordProcessorData.WordExists(n))
                        {
                            // Only this path sets InDictionary; words found by splitting leave it
                            // unset.
                            result.Add(new InputToken { IsWord = true, Token = n, InDictionary = true });
                        }
                        else
                        {
                            result.AddRange(BreakdownWordAndProb(n));
                        }
                    }
                }
            }

            return result;
        }           // Process()

        /// <summary>
        /// Runs only for tokens that contain both a math character and three letters in a row, so w
        /// has at least three characters. The prefix grows by one character per pass. A word prefix
        /// followed by math is recorded and the loop continues, so the longest such prefix wins. A
        /// math prefix followed by a word ends the search at once. For example, if 'are' and 'area'
        /// are both words, 'area2x' records 'are'/'a2x' and then 'area'/'2x'.
        /// </summary>
        private static IEnumerable<InputToken> SplitWordProblem(string w)
        {
            List<InputToken> ret = new List<InputToken>();
            string first = w.Substring(0, 2);
            string next = "";

            string newWord = "";
            string newProb = "";
            var left = false;

            for (int cnt = 2; cnt < Enumerable.Count(w); cnt++)
            {
                first = first + w[cnt];
                // On the last pass next is empty, which is why the else branch tests it before
                // calling WordExists, since that indexes the first character.
                next = w.Substring(cnt + 1);

                if (WordProcessorData.WordExists(first))
                {
                    if (WordProcessorData.ProbForm.IsMatch(next))
                    {
                        left = true;
                        newWord = first;
                        newProb = next;
                    }
                }
                else if (next != "" && WordProcessorData.WordExists(next) && WordProcessorData.ProbForm.IsMatch(first))
                {
                    left = false;
                    newWord = next;
                    newProb = first;
                    break;
                }
            }

            // If no split is found, the whole token is kept as one math token.
            if (newWord != "" && newProb != "")
            {
                // left means the word came first in the token, so the token order follows the
                // text.
                if (left)
                {
                    ret.Add(new InputToken { IsWord = true, Token = newWord });
                    ret.Add(new InputToken { IsProblem = true, Token = newProb });
                }
                else
                {
                    ret.Add(new InputToken { IsProblem = true, Token = newProb });
                    ret.Add(new InputToken { IsWord = true, Token = newWord });
                }
            }
            else
            {
                ret.Add(new InputToken { IsProblem = true, Token = w });
            }

            return ret;
        }

        private static IEnumerable<InputToken> CheckSingleChar(string w)
        {
            var retVals = new List<InputToken>();

            // Reached only for tokens with no math character and no three-letter run. Only 'a'
            // counts as a word, so 'x' or 'ab' become math tokens.
            if (w == "a")
            {
                retVals.Add(new InputToken { IsWord = true, Token = w });
            }
            else
            {
                retVals.Add(new InputToken { IsProblem = true, Token = w });
            }

            return retVals;
        }

        /// <summary>
        /// ProbForm detects any digit, operator or bracket, and WordForm detects three lowercase
        /// letters in a row. Together they pick one of four handlers.
        /// </summary>
        private static IEnumerable<InputToken> BreakdownWordAndProb(string w)
        {
            List<InputToken> ret = new List<InputToken>();
            bool hasProb = WordProcessorData.ProbForm.IsMatch(w);
            bool hasWord = WordProcessorData.WordForm.IsMatch(w);

            if (hasProb && hasWord)
            {
                ret.AddRange(SplitWordProblem(w));
            }
            else if (hasProb)
            {
                ret.Add(new InputToken { IsProblem = true, Token = w });
            }
            else if (hasWord)
            {
                ret.AddRange(CheckTwoWordsCombined(w));
            }
            else
            {
                ret.AddRange(CheckSingleChar(w));
            }

            return ret;
        }

        /// <summary>
        /// Takes the first cut where a prefix of at least three letters and the remainder are both
        /// dictionary words, e.g. 'andthe' into 'and' and 'the'. With no such cut, the whole token
        /// is still returned as a word. The empty remainder on the final pass is never looked up,
        /// because the full token already failed the dictionary check in Process.
        /// </summary>
        private static IEnumerable<InputToken> CheckTwoWordsCombined(string w)
        {
            List<InputToken> ret = new List<InputToken>();
            string first = w.Substring(0, 2);
            string next = "";
            bool found = false;

            for (int cnt = 2; cnt < Enumerable.Count(w); cnt++)
            {
                first = first + w[cnt];
                next = w.Substring(cnt + 1);

                if (WordProcessorData.WordExists(first) && WordProcessorData.WordExists(next))
                {
                    ret.Add(new InputToken { IsWord = true, Token = first });
                    ret.Add(new InputToken { IsWord = true, Token = next });
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                ret.Add(new InputToken { IsWord = true, Token = w });
            }

            return ret;
        }

        /// <summary>
        /// Applies each rewrite in file order, repeating it until the text stops changing or it has
        /// run 11 times. Later rewrites see the output of earlier ones.
        /// </summary>
        private static string ModifyProblem(string probIn)
        {
            string probOut = probIn;
            foreach (InputRegex x in WordProcessorData.Rxs)
            {
                string prob;
                int count = 0;
                do
                {
                    prob = probOut;
                    probOut = x.Regex.Replace(probOut, x.Replacement);
                    count++;
                } while (prob != probOut && count <= 10);
            }

            return probOut;
        }
    }

    internal static class WordProcessorData
    {
        public static Collection<InputRegex> Rxs;
        public static Dictionary<char, List<string>> Dictionary;
        /// <summary>
        /// Three consecutive lowercase letters mark a token as containing a word.
        /// </summary>
        public static Regex WordForm = new Regex("[a-z][a-z][a-z]+");
        /// <summary>
        /// Any digit or one of + - * / = ( ) { } | ^ &lt; &gt; marks a token as containing math.
        /// </summary>
        public static Regex ProbForm = new Regex(@"[0-9\+\-\*\/\=\(\)\{\}\|\^\<\>]");

        public static bool WordExists(string w)
        {
            // Words are grouped by first character, so w must be non-empty.
            return Dictionary.ContainsKey(w[0]) && Dictionary[w[0]].Contains(w);
        }

        public static Collection<InputRegex> LoadCombineSpaces()
        {
            Collection<InputRegex> regs = new Collection<InputRegex>();

            // The path is resolved against the current working directory.
            System.IO.StreamReader file = System.IO.File.OpenText(@"..\..\combine_space_patterns.txt");

            Dictionary<string, string> vars = new Dictionary<string, string>();
            while (file.Peek() >= 0)
            {
                string line = file.ReadLine();
                if (line.StartsWith("//") || line == "")
                {
                    continue;
                }
                // 'var NAME=VALUE' defines a text macro, split at the first '=' only. Earlier
                // macros are expanded inside the value, and a repeated name makes Dictionary.Add
                // throw.
                if (line.StartsWith("var"))
                {
                    foreach (string key in vars.Keys)
                    {
                        line = line.Replace(key, vars[key]);
                    }
                    string[] kv = line.Replace("var ", "").Split("=".ToCharArray(), 2);
                    vars.Add(kv[0], kv[1]);
                    continue;
                }
                if (line.StartsWith("assign"))
                {
                    continue;
                }
                foreach (string key in vars.Keys)
                {
                    line = line.Replace(key, vars[key]);
                }
                // Pattern lines hold a regex and its replacement separated by ';;;', and macros
                // are expanded in both parts.
                string[] split = Regex.Split(line, ";;;");
                regs.Add(new InputRegex() { Regex = new Regex(split[0]), Replacement = split[1] });
            }

            return regs;
        } //LoadCombineSpaces

        /// <summary>
        /// Reads dictionary.txt relative to the working directory and keeps the text before the
        /// first comma on each line as a word. Lines where that text is empty are skipped, and
        /// words are grouped into lists keyed by their first character for WordExists.
        /// </summary>
        public static Dictionary<char, List<string>> LoadDictionary()
        {
            Dictionary<char, List<string>> dict = new Dictionary<char, List<string>>();

            System.IO.StreamReader file = System.IO.File.OpenText(@"..\..\dictionary.txt");

            while (file.Peek() >= 0)
            {
                string line = file.ReadLine();
                string[] split = line.Split(",".ToCharArray());
                string line1 = split[0];

                if (line1 != "")
                {
                    if (!dict.ContainsKey(line1[0]))
                        dict.Add(line1[0], new List<string>());
                    dict[line1[0]].Add(line1);
                }
            }

            return dict;
        }
    }
}
