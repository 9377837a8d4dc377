/*
 * Turns a free-text math problem into a list of WordInfo tokens, separating plain words from runs
 * of math text. The constructors normalise spacing. The first instance built while
 * Variables.GUnits is empty also loads unit, variable and formula tables from an embedded resource
 * into the shared Variables dictionaries. breakdownWords then rewrites the stored text in place
 * with spelling and notation fixes, rejoins tokens that were split inside brackets, classifies
 * each token and merges adjacent math tokens. It reads flags from _pname, so that must be set, and
 * it adds to wordCount and problemCount without resetting them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Solver.General;

namespace Solver
{
    public class ProblemBreakdown
    {
        /// <summary>
        /// Working copy of the problem text: init stores a normalised copy and breakdownWords keeps
        /// rewriting it, so after a call it holds the rewritten text rather than the input.
        /// </summary>
        internal string probin = "";
        public bool checkProblems;
        public ProductName _pname;
        /// <summary>
        /// Both counters are only incremented, by breakdownWords, and are never reset, so calling
        /// it twice adds to the earlier totals.
        /// </summary>
        public int wordCount;
        public int problemCount;
        public bool hasWords;

        public ProblemBreakdown(string prob, ProductName pname)
        {
            init(prob, false);
            _pname = pname;
        }

        public ProblemBreakdown(string prob, bool _checkProblems, ProductName pname)
        {
            init(prob, _checkProblems);
            _pname = pname;
        }

        private void init(string prob, bool _checkProblems)
        {
            // Each Replace pass collapses non-overlapping pairs, so two spaces become one but
            // three become two; the next line then strips spaces on either side of a line break.
            probin = prob.Replace("  ", " ");
            probin = probin.Replace(" " + Environment.NewLine, Environment.NewLine).Replace(Environment.NewLine + " ", Environment.NewLine);
            checkProblems = _checkProblems;
            // The tables live in static Variables collections shared by every instance, so the
            // resource is parsed only while GUnits is still empty; if parsing stops after any unit
            // was added, later instances will not reload.
            if (Variables.GUnits.Count == 0)
            {
                var inputStream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.FormulaData.txt"));

                // The loop reads a line before checking Peek, so the resource must hold at least
                // one line; lines with fewer than three semicolon-separated fields are skipped.
                do
                {
                    var line = inputStream.ReadLine();
                    var parts = Regex.Split(line, ";");

                    if (parts.Length > 2)
                    {
                        // A units line maps its canonical name to itself and each comma-separated
                        // alias in the third field to that name, so a lookup by either spelling
                        // lands on the canonical one.
                        if (parts[0] == "units")
                        {
                            Variables.GUnits.Add(parts[1], parts[1]);
                            var param = parts[2].Split(',');
                            foreach (var var in param)
                            {
                                Variables.GUnits.Add(var, parts[1]);
                            }
                        }
                        // A variable line stores the second field under the key of the third, and
                        // maps each unit listed in the fourth field to that third field.
                        if (parts[0] == "variable")
                        {
                            Variables.GVariables.Add(parts[2], parts[1]);
                            var param = parts[3].Split(',');
                            foreach (var var in param)
                            {
                                Variables.GUnitsToVariable.Add(var, parts[2]);
                            }
                        }
                        // Each comma-separated item of the second field has the form
                        // left=right:target. For the item v=d/t:t, GFormula["t"]["v"] becomes
                        // "d/t" and GOrigFormula maps "v=d/t" to the line's third field. Only the
                        // text between the first and second '=' is kept as the right side.
                        if (parts[0] == "formula")
                        {
                            var param = parts[1].Split(',');
                            foreach (var var in param)
                            {
                                var varparts = var.Split(':');
                                var left = varparts[0].Split('=')[0];
                                var right = varparts[0].Split('=')[1];
                                var to = varparts[1];
                                Variables.GOrigFormula.Add(varparts[0], parts[2]);
                                if (Variables.GFormula.ContainsKey(to))
                                {
                                    // Inner dictionaries are Dictionary<string,string>, so a
                                    // second item with the same left side for the same target
                                    // throws on Add.
                                    Variables.GFormula[to].Add(left, right);
                                }
                                else
                                {
                                    var dict = new Dictionary<string,string>();
                                    dict.Add(left, right);
                                    Variables.GFormula.Add(to, dict);
                                }
                            }
                            // The line's third field is the value stored for every item above, so
                            // it links those items to this name entry.
                            Variables.GOrigFormulaName.Add(parts[2], parts[3]);
                        }
                    }
                } while (inputStream.Peek() >= 0);
            }
        }

        /// <summary>
        /// Edit-distance style table with an early exit once any cell exceeds maxDist. The table has
        /// one more row and column than the string lengths, so every character takes part.
        /// </summary>
        public static int LevenDist(String s, String t, int maxDist)
        {
            // Rows follow s and columns follow t; the first row and column hold the cost of
            // building a prefix from nothing, e.g. matrix[3,0] = 3.
            int n = s.Length + 1; int m = t.Length + 1;
            int[,] matrix = new int[n, m];

            for (int i = 0; i < n; i++) { matrix[i, 0] = i; }
            for (int j = 0; j < m; j++) { matrix[0, j] = j; }
            // Fills the table column by column. For s = "cat", t = "cut", maxDist = 2, no mismatch
            // cell rises above 2 and the final cell matrix[3,3] is 1, the single substitution.
            for (int i = 1; i < m; i++)
            {
                for (int j = 1; j < n; j++)
                {
                    // Matching characters copy the diagonal and are not compared with maxDist;
                    // only mismatch cells can trigger the early return.
                    if (s[j - 1] == t[i - 1])
                    {
                        matrix[j, i] = matrix[j - 1, i - 1];
                    }
                    else
                    {
                        int above = matrix[j - 1, i] + 1;
                        int left = matrix[j, i - 1] + 1;
                        int diag = matrix[j - 1, i - 1] + 1;
                        int min = above;

                        if (min > left)
                        {
                            min = left;
                        }
                        // Keeps the smallest of deletion, insertion or substitution, each costing
                        // one.
                        if (min > diag)
                        {
                            matrix[j, i] = diag;
                        }
                        else
                        {
                            matrix[j, i] = min;
                        }

                        // The value returned here is the first cell that crossed the limit, so the
                        // caller gets some number above maxDist rather than the full distance.
                        if (matrix[j, i] > maxDist)
                        {
                            return matrix[j, i];
                        }
                    }
                }
            }
            return matrix[n - 1, m - 1];
        }

        public Collection<WordInfo> breakdownWords()
        {
            var tmpwords = new Collection<WordInfo>();
            var words = new Collection<WordInfo>();

            // str collects the re-spaced text from the first pass; pCount and qCount track round
            // and square bracket depth across words.
            var str = "";
            var pCount = 0;
            var qCount = 0;

            //correct lists
            if (probin.Contains(",") && probin.Contains("_"))
            {
                // Removes a comma and any spaces before an underscore, so "a, _b" becomes "a_b";
                // this runs only when the text holds both characters.
                probin = Regex.Replace(probin, ", *_", "_");
            }
            // Pads every "and" that no letter touches, such as the one in "3and5", so it splits as
            // its own token; words such as "hand" or "candy" stay whole.
            probin = Regex.Replace(probin, "(?<![A-Za-z])and(?![A-Za-z])", " and ").Replace("  ", " ");
            // Each intercept spelling matches only with a trailing space, so a form at the very
            // end of the text is left as it is; the hyphenated result also lets the operator check
            // below treat it as a plain word.
            probin = probin.Replace("y intercept ", "y-intercept ");
            probin = probin.Replace("yintercept ", "y-intercept ");
            probin = probin.Replace("yint ", "y-intercept ");
            probin = probin.Replace("y-int ", "y-intercept ");
            probin = probin.Replace("y int ", "y-intercept ");

            probin = probin.Replace("x intercept ", "x-intercept ");
            probin = probin.Replace("xintercept ", "x-intercept ");
            probin = probin.Replace("xint ", "x-intercept ");
            probin = probin.Replace("x-int ", "x-intercept ");
            probin = probin.Replace("x int ", "x-intercept ");

            // IndexOf > 0 skips a match at position 0, so "3x10^5" becomes "3*10^5" while text
            // starting with "x10^" is untouched.
            if (probin.IndexOf("x10^") > 0)
            {
                probin = probin.Replace("x10^", "*10^");
            }

            // Rewrites a numeric base into bracket form: "log2 8" and "log2(8)" both become
            // "log[2](8)". The step is skipped when any '[' exists, so already converted text is
            // not changed again.
            if (probin.IndexOf("log") >= 0 && !probin.Contains("["))
            {
                probin = Regex.Replace(probin, "log([0-9]+) ([0-9a-z\\^\\+\\-]+)", "log[$1]($2)");
                probin = Regex.Replace(probin, "log([0-9]+)\\(([0-9a-z\\^\\+\\-]+)\\)", "log[$1]($2)");
            }

            if (probin.Contains("log") && probin.Contains("base"))
            {
                // "log base 2 of 8" becomes "log[2](8)".
                probin = Regex.Replace(probin, "log base ([0-9]+) of ([0-9a-z\\^\\+\\-]+)", "log[$1]($2)");
            }

            // Puts a comma between adjacent coordinate pairs, but only when the text already
            // contains a comma.
            if (probin.IndexOf(")(") > 0 || probin.IndexOf(") (") > 0)
            {
                if (probin.IndexOf(",") > 0)
                {
                    probin = probin.Replace(") (", ")(");
                    // Each Replace joins only non-overlapping pairs, so "(1,2)(3,4)(5,6)" becomes
                    // "(1,2),(3,4)(5,6)" on the first pass and the second pass separates the last
                    // two; repeating the pass handles longer chains.
                    probin = Regex.Replace(probin, "\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)", "($1,$2),($3,$4)");
                    probin = Regex.Replace(probin, "\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)", "($1,$2),($3,$4)");
                    probin = Regex.Replace(probin, "\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)\\(([0-9\\.\\/]+)\\,([0-9\\.\\/]+)\\)", "($1,$2),($3,$4)");
                }
            }

            if (_pname.isStatistics)
            {
                probin = probin.Replace("|", " given ");
            }
            // Only trailing question marks go; any inside the text remain.
            probin = probin.TrimEnd('?');
            if (probin.IndexOf("/") >= 0 & probin.IndexOf(" ") >= 0)
            {
                // Glues a whole number to the fraction after it, "2 1/2" to "2MIXED1/2", so the
                // space split below keeps it as one token; the marker turns back into a space in
                // the final loop.
                probin = Regex.Replace(probin, "([0-9]+) ([0-9]+)\\/([0-9]+)", "$1MIXED$2/$3");
            }
            WordInfo prev = null;
            var trimStart = new[] { ' ' };
            var trimEnd = new[] { ' ' };
            // While a round or square bracket is open, words are appended without a space, so
            // "f(x, y) = 2" becomes "f(x,y) = 2"; an unclosed bracket joins all remaining words.
            foreach (var word in probin.Split(" ".ToCharArray()))
            {
                foreach (var c in word)
                {
                    if (c == char.Parse("("))
                    {
                        pCount++;
                    }
                    else if (c == char.Parse(")"))
                    {
                        pCount--;
                    }
                    else if (c == char.Parse("["))
                    {
                        qCount++;
                    }
                    else if (c == char.Parse("]"))
                    {
                        qCount--;
                    }
                }
                if (pCount > 0 | qCount > 0)
                {
                    str += word;
                }
                else
                {
                    str = str + word + " ";
                }
            }
            // Removes the trailing space the loop leaves; repeated inner spaces would still yield
            // empty tokens, which count as math below because their length is at most two.
            str = str.TrimStart(trimStart).TrimEnd(trimEnd);
            prev = null;

            foreach (var word in str.Split(" ".ToCharArray()))
            {
                var isProblem = false;
                var isUnit = false;
                // Tokens of two characters or fewer count as math unless they are one of the
                // listed short English words, so "x" and "2y" qualify while "of" does not.
                if (word.Length <= 2 && word != "of" && word != "is" && word != "to" && word != "if" && word != "at"
                    && word != "in" && word != "A" && word != "a" && word != "go" && word != "an" && word != "or"
                    && word != "on" && word != "in" && word != "by")
                {
                    isProblem = true;
                }
                else
                {
                    // Longer tokens still count as math if they are a trig or root name or contain
                    // '~'.
                    if (word == "sin" || word == "cos" || word == "tan" || word == "cot" || word == "sec" || word == "csc"
                          || word == "sqrt" || word == "sqr" || word.Contains("~"))
                    {
                        isProblem = true;
                    }
                }

                // Any digit, bracket, operator, or one of ` | = % , marks the token as math; the
                // operator rule is waived for intercept words so "y-intercept" stays a plain word.
                foreach (var c in word)
                {
                    if (!isProblem)
                    {
                        if (c >= '0' & c <= '9')
                        {
                            isProblem = true;
                        }
                        else if (c == '(' || c == ')' || c == '[' || c == ']' || c == '{' || c == '}')
                        {
                            isProblem = true;
                        }
                        else if (c == '^' || c == '+' || c == '-' || c == '/' || c == '*')
                        {
                            if (!word.Contains("y-int") && !word.Contains("x-int") && !word.Contains("slope-int"))
                            {
                                isProblem = true;
                            }
                        }
                        else if (c == '`' || c == '|' || c == '=' || c == '%')
                        {
                            isProblem = true;
                        }
                        else if (c == ',')
                        {
                            isProblem = true;
                        }
                    }
                }

                bool added = false;

                // Consecutive math tokens merge into the previous entry, e.g. "x", "+", "2" become
                // "x+2". There is no merge for chemistry products, when a number would follow a
                // number ("3 4" stays two entries), or when both sides contain '='.
                if (prev != null)
                {
                    if (prev.isProblem && isProblem && !_pname.isChemistry)
                    {
                        if (!(prev.endsWithNumber() && Regex.IsMatch(word, "^[0-9]")) && !(prev.text.Contains("=") && word.Contains("=")))
                        {
                            // A coordinate pair is joined with a comma so that lists of points
                            // stay separated.
                            if (word.StartsWith("(") && word.EndsWith(")") && word.Contains(","))
                            {
                                prev.text = prev.text + "," + word;
                            }
                            else
                            {
                                prev.text = prev.text + word;
                            }
                            // This runs once per merged token, so problemCount counts math tokens
                            // rather than the entries that result.
                            problemCount++;
                            words[words.Count - 1] = prev;
                            added = true;
                        }
                    }
                    else if (prev.isProblem && isUnit)
                    {
                        prev.text = prev.text + " " + word;

                        prev.isUnit = true;
                        words[words.Count - 1] = prev;
                        added = true;
                    }
                }

                if (!added)
                {
                    var wordos = new WordInfo();

                    if (isProblem || isUnit)
                    {
                        problemCount++;
                        wordos.text = word;
                        wordos.isProblem = isProblem;
                        wordos.isUnit = isUnit;

                        // A single lowercase letter such as "x" is flagged as a variable; merged
                        // entries never get this flag, because the check runs only when a new
                        // entry is created.
                        if (wordos.text.Length == 1 && Regex.IsMatch(wordos.text, "[a-z]"))
                        {
                            wordos.isVar = true;
                        }
                    }
                    else
                    {
                        wordCount++;
                        wordos.text = word;
                        wordos.isWord = true;
                    }
                    words.Add(wordos);
                    prev = wordos;
                }
            }

            if (wordCount > 0)
            {
                hasWords = true;
            }
            // Final cleanup of each entry: the mixed-number marker turns back into a space, and
            // math entries lose trailing '?' and ',' and have ",," collapsed unless they contain a
            // square bracket.
            for (int w = 0; w < words.Count; w++)
            {
                WordInfo key = words[w];
                key.text = key.text.Replace("MIXED", " ");

                if (key.isProblem)
                {
                    key.text = key.text.TrimEnd('?');
                    key.text = key.text.TrimEnd(',');


                    if (!key.text.Contains("["))
                    {
                        key.text = key.text.Replace(",,", ",");
                    }
                }
                words[w] = key;
            }

            return words;
        }
    }
}
