/*
 * Keeps bigram and unigram counts of string labels, keying each bigram by a Context made of the
 * preceding label, a layout and a spacing, and turns those counts into transition probabilities
 * for a Viterbi search over a list of INeighborFormatItem candidates. Counts come from a text file
 * or an embedded resource, from token sequences through Add and AddFromFile, and from synthetic
 * insertions in EstimateOtherCharacters and ApplySpacing. Every method that changes counts clears
 * the two probability caches. The GetProbFor overloads rebuild those caches lazily under a lock,
 * and Viterbi combines them with each item's own emission dictionary to yield successively
 * lower-scoring label sequences. ApplyContextInfo instead runs a graph node's Viterbi, adds
 * missing exponent and subscript end markers, and keeps the first result the parser accepts.
 */
using Ocr.Graph;
using Ocr.RegEx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ocr
{
    /// <summary>
    /// Counts are smoothed. Once a label is known, every context dictionary and the single-count
    /// list hold an entry for it, starting at InitialCount. Because of this, probability building
    /// and ToCSV can index any known label in any context without a missing-key check.
    /// </summary>
    public class NeighborTable
    {
        /// <summary>
        /// Starting count for every new label in every context and in the single counts, so unseen
        /// pairs keep a nonzero probability; a pair counted once through AddPair therefore ends at
        /// 2, not 1.
        /// </summary>
        private const int InitialCount = 1;

        /// <summary>
        /// Every label seen as a preceding label, a follower or a single; CalcProbsTableAndList and
        /// ToCSV index each context's dictionary by every member of this set.
        /// </summary>
        private HashSet<string> labels;
        /// <summary>
        /// Maps a context to the count of each label that followed it; within each context the key
        /// set matches labels, which AddLabel, AddContext and the constructor's fill step maintain.
        /// </summary>
        private Dictionary<Context, Dictionary<string, int>> pairCountsTable;
        /// <summary>
        /// Unigram count per label, keyed by every member of labels and also used as the total for
        /// unknown-label fallbacks.
        /// </summary>
        private Dictionary<string, int> singleCountsList;
        //Cache for probabilities:
        private Dictionary<Context, Dictionary<string, double>> pairProbsTable;
        /// <summary>
        /// Both caches are null whenever counts have changed since they were last built; the
        /// GetProbFor overloads rebuild them on demand through CalcProbsTableAndList.
        /// </summary>
        private Dictionary<string, double> singleProbsList;

        /// <summary>
        /// Counts equal to this are left out of WriteToFile output, which works because the
        /// constructor refills absent entries for known labels with InitialCount; the two constants
        /// have to stay equal for a save and reload to return the same counts.
        /// </summary>
        private const int DefaultCount = 1;

		/// <summary>
		/// Upper bound on the number of Viterbi results ApplyContextInfo examines before it settles
		/// for the first one it saw.
		/// </summary>
		public const int MaxViterbiIterations = 10;

        //Debugging:
        public string[] ViterbiDebugLabels;
        /// <summary>
        /// The ViterbiDebug arrays are filled only when Viterbi runs with debug set. They hold one
        /// slot per input column and are replaced on each alternative yielded. Skipped columns keep
        /// a null label and zero probabilities.
        /// </summary>
        public double[] ViterbiDebugTransitionProbabilities;
        public double[] ViterbiDebugEmissionProbabilities;

        /// <summary>
        /// One candidate label in one trellis column. The four lists run in parallel: item k holds
        /// the k-th path score ending here, the predecessor entry, the index into that
        /// predecessor's Scores, and how many columns were skipped between the two.
        /// </summary>
        private class TrellisEntry
        {
            public string Label;
            /// <summary>
            /// Natural log of the item's probability for Label, added once to every score this
            /// entry records.
            /// </summary>
            public double EmissionProbLog;
            public List<double> Scores;
            public List<TrellisEntry> BackRefs;
            public List<int> BackRefIndexes;
            /// <summary>
            /// In column 0 the single score uses a null back reference and -1 indexes, which is
            /// what ends backtracking.
            /// </summary>
            public List<int> SkipCounts;
        }

        /// <summary>
        /// Loads the counts shipped as the embedded resource Ocr.NeighborTable.txt;
        /// GetManifestResourceStream returns null for an unknown name, and the StreamReader
        /// constructor then throws.
        /// </summary>
        public NeighborTable() : this(new StreamReader(GetResource("Ocr.NeighborTable.txt")))
        {
        }

        private static Stream GetResource(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        /// <summary>
        /// Reads a table in the UTF-8 format WriteToFile produces.
        /// </summary>
        public NeighborTable(string fileName) : this(new StreamReader(fileName, Encoding.UTF8))
        {
        }

        /// <summary>
        /// A line that splits into five or more fields on commas and colons is a pair count, and a
        /// line with exactly two fields is a single count; any other line is ignored. The first
        /// field of a pair line becomes the context's preceding label and the second the follower
        /// counted under it, which matches the order WriteToFile writes them. For a repeated line
        /// the later value replaces the earlier one.
        /// </summary>
        public NeighborTable(StreamReader file)
        {
            labels = new HashSet<string>();
            pairCountsTable = new Dictionary<Context, Dictionary<string, int>>();
            pairProbsTable = null;
            singleCountsList = new Dictionary<string, int>();
            singleProbsList = null;

            String line;
            while ((line = file.ReadLine()) != null)
            {
                string[] tokens = line.Split(',', ':');
                if (tokens.Length >= 5)
                {
                    string current = Unescape(tokens[0]);
                    string prev = Unescape(tokens[1]);
                    // Enum.Parse accepts the numeric form that WriteToFile stores as well as the
                    // member names.
                    Context.Layout layout = (Context.Layout)Enum.Parse(Context.Layout.Unknown.GetType(), tokens[2]);
                    Context.Spacing spacing = (Context.Spacing)Enum.Parse(Context.Spacing.Unknown.GetType(), tokens[3]);
                    int value = int.Parse(tokens[4]);

                    labels.Add(current);
                    labels.Add(prev);
                    Context context = new Context(current, layout, spacing);
                    if (!pairCountsTable.ContainsKey(context))
                        pairCountsTable.Add(context, new Dictionary<string, int>());
                    // The pair is first created at InitialCount when missing, and the read value
                    // then overwrites it in both cases.
                    if (!pairCountsTable[context].ContainsKey(prev))
                        pairCountsTable[context].Add(prev, InitialCount);
                    pairCountsTable[context][prev] = value;
                }
                if (tokens.Length == 2)
                {
                    string single = Unescape(tokens[0]);
                    int value = int.Parse(tokens[1]);

                    labels.Add(single);
                    if (!singleCountsList.ContainsKey(single))
                        singleCountsList.Add(single, InitialCount);
                    singleCountsList[single] = value;
                }
            }
            // The reader is closed here, including one the caller passed in.
            file.Close();

            // Restores the smoothing invariant. Entries dropped on writing, and labels seen only
            // in other contexts, get InitialCount in every context and in the single counts.
            foreach (string label in labels)
            {
                foreach (Dictionary<string, int> d in pairCountsTable.Values)
                    if (!d.ContainsKey(label))
                        d.Add(label, InitialCount);
                if (!singleCountsList.ContainsKey(label))
                    singleCountsList[label] = InitialCount;
            }
        }

        /// <summary>
        /// Writes pair lines as prev,follower,layout,spacing:count and single lines as label:count,
        /// with both enums as integers, so the StreamReader constructor can read the file back.
        /// Entries equal to DefaultCount are skipped, and that constructor refills missing entries
        /// of known labels with InitialCount.
        /// </summary>
        public void WriteToFile(string path)
        {
            using (StreamWriter file = new StreamWriter(path, false, Encoding.UTF8))
            {
                foreach (KeyValuePair<Context, Dictionary<string, int>> preceding in pairCountsTable)
                {
                    foreach (KeyValuePair<string, int> following in preceding.Value)
                        if (following.Value != DefaultCount) //Compression
                            file.WriteLine(Escape(preceding.Key.prev) + ',' + Escape(following.Key) + ','
                                + Convert.ToInt32(preceding.Key.layout) + ','
                                + Convert.ToInt32(preceding.Key.spacing) + ':'
                                + following.Value);
                }
                foreach (KeyValuePair<string, int> single in singleCountsList)
                    if (single.Value != DefaultCount) //Compression
                        file.WriteLine(Escape(single.Key) + ":" + single.Value);
            }
        }

        /// <summary>
        /// Replaces commas and colons inside a label with words, so they cannot split a line when
        /// it is read back.
        /// </summary>
        private string Escape(string s)
        {
            s = s.Replace(",", "comma");
            s = s.Replace(":", "colon");
            return s;
        }

        /// <summary>
        /// Only a whole field equal to one of the two words turns back into its separator
        /// character.
        /// </summary>
        private string Unescape(string s)
        {
            if (s == "comma")
                return ",";
            else if (s == "colon")
                return ":";
            else
                return s;
        }

        /// <summary>
        /// Treats each line as a token sequence split on the separator and counts it through Add.
        /// Consecutive separators yield empty tokens, which are counted as the label "" like any
        /// other.
        /// </summary>
        public void AddFromFile(string path, char separator = ' ')
        {
            InvalidateProbabilities();
            using (StreamReader file = new StreamReader(path, Encoding.UTF8))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    string[] tokens = line.Split(separator);
                    Add(tokens.ToList());
                }
            }
        }

        /// <summary>
        /// Adds synthetic counts for patterns the corpus may lack. These cover operands joined by
        /// commas, semicolons, "and" and "or"; expression terminators; matrix markers; an "o"
        /// inside exponents; a copy of the statistics of "u" for "v"; and curly and square brackets
        /// modelled on round ones. Most amounts scale with the total single count, so the effect
        /// stays proportional to the loaded corpus.
        /// </summary>
        public void EstimateOtherCharacters()
        {
            InvalidateProbabilities();
            List<string> digits = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "endFrac", "endExp", "x", "y", "z", ")" };
            List<string> ops = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "startFrac", "-", "x", "y", "z", "(" };

            // The total includes the smoothing counts of every label, so it is never zero once any
            // label exists.
            int corpusWordCount = singleCountsList.Sum(x => x.Value);
            // 0.5% of the total is shared evenly among the listed items. The loop compares against
            // a double, so each item gets the quotient rounded up: a total of 32000 gives 160 and
            // 10 rounds per item, and a total of 3300 gives 16.5 and 2 rounds.
            double insertionCount = corpusWordCount * .005;

            // Each round counts digit followed by comma or semicolon, plus the letter chains digit
            // a n d and digit o r. The next loop supplies what follows the comma, the semicolon, d
            // and r.
            foreach (string digit in digits)
            {
                for (int i = 0; i < insertionCount / digits.Count; i++)
                {
                    AddSingle(",");
                    AddSingle(";");
                    AddPair(digit, Context.Layout.Unknown, Context.Spacing.Unknown, ",");
                    AddPair(digit, Context.Layout.Unknown, Context.Spacing.Unknown, ";");
                    AddSingle("a");
                    AddSingle("n");
                    AddSingle("d");
                    AddPair(digit, Context.Layout.Unknown, Context.Spacing.Unknown, "a");
                    AddPair("a", Context.Layout.Unknown, Context.Spacing.Unknown, "n");
                    AddPair("n", Context.Layout.Unknown, Context.Spacing.Unknown, "d");
                    AddSingle("o");
                    AddSingle("r");
                    AddPair(digit, Context.Layout.Unknown, Context.Spacing.Unknown, "o");
                    AddPair("o", Context.Layout.Unknown, Context.Spacing.Unknown, "r");
                }
            }

            // Comma, semicolon, d and r are made likely to be followed by a digit, an opening
            // fraction or bracket, a minus sign or one of x, y and z.
            foreach (string op in ops)
            {
                for (int i = 0; i < insertionCount / ops.Count; i++)
                {
                    AddPair(",", Context.Layout.Unknown, Context.Spacing.Unknown, op);
                    AddPair(";", Context.Layout.Unknown, Context.Spacing.Unknown, op);
                    AddPair("d", Context.Layout.Unknown, Context.Spacing.Unknown, op);
                    AddPair("r", Context.Layout.Unknown, Context.Spacing.Unknown, op);
                }
            }

            // Makes ?, ; and . likely to be followed by endExpression, each count 0.1% of the
            // total.
            double mathTerminatorCount = corpusWordCount * .001;
            for (int i = 0; i < mathTerminatorCount; i++)
            {
                AddSingle("?");
                AddPair("?", Context.Layout.Unknown, Context.Spacing.Unknown, "endExpression");
                AddPair(";", Context.Layout.Unknown, Context.Spacing.Unknown, "endExpression");
                AddPair(".", Context.Layout.Unknown, Context.Spacing.Unknown, "endExpression");
            }

            // Matrix starts and delimiters are followed by a minus sign or a digit, and digits are
            // followed by the row, element or matrix end markers, each share being 0.1% of the
            // total spread over its list.
            List<string> leftMarkers = new List<string> { "-", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            List<string> rightMarkers = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            double matrixElementCount = corpusWordCount * .001;
            foreach (string leftMarker in leftMarkers)
                for (int i = 0; i < matrixElementCount / leftMarkers.Count; i++)
                {
                    AddPair("startMatrix", Context.Layout.Unknown, Context.Spacing.Unknown, leftMarker);
                    AddPair("delimRow", Context.Layout.Unknown, Context.Spacing.Unknown, leftMarker);
                    AddPair("delimElement", Context.Layout.Unknown, Context.Spacing.Unknown, leftMarker);
                }
            foreach (string rightMarker in rightMarkers)
                for (int i = 0; i < matrixElementCount / rightMarkers.Count; i++)
                {
                    AddPair(rightMarker, Context.Layout.Unknown, Context.Spacing.Unknown, "endMatrix");
                    AddPair(rightMarker, Context.Layout.Unknown, Context.Spacing.Unknown, "delimRow");
                    AddPair(rightMarker, Context.Layout.Unknown, Context.Spacing.Unknown, "delimElement");
                }

            // Counts the sequence startExp o endExp at 0.1% of the total.
            double expCount = corpusWordCount * .001;
            for (int i = 0; i < expCount; i++)
            {
                AddSingle("o");
                AddPair("startExp", Context.Layout.Unknown, Context.Spacing.Unknown, "o");
                AddPair("o", Context.Layout.Unknown, Context.Spacing.Unknown, "endExp");
            }

            // Only when no "v" label exists yet. Every context gains "v" as a follower as often as
            // it has "u", except contexts preceded by "u", which gain twice their u-after-u count.
            // Because every known label is in every context, the else branch reaches every other
            // context once "u" is known.
            if (!labels.Contains("v"))
            {
                foreach (KeyValuePair<Context, Dictionary<string, int>> c in pairCountsTable)
                {
                    Context context = c.Key;
                    Dictionary<string, int> followers = c.Value;
                    if (context.prev == "u")
                        for (int i = followers["u"] * 2; i > 0; i--)
                            AddPair(context.prev, context.layout, context.spacing, "v");
                    else if (followers.ContainsKey("u"))
                        for (int i = followers["u"]; i > 0; i--)
                            AddPair(context.prev, context.layout, context.spacing, "v");
                }

                // Then "v" gets, as a preceding label in the same layout and spacing, the counts
                // that follow "u", with a matching single count. The contexts are copied into a
                // list first because AddPair("v", ...) can add a new context to pairCountsTable
                // during the loop.
                foreach (KeyValuePair<Context, Dictionary<string, int>> c in pairCountsTable.Where(kvp => kvp.Key.prev == "u").ToList())
                {
                    Context context = c.Key;
                    Dictionary<string, int> followers = c.Value;
                    foreach (string label in followers.Keys)
                        if (label != "v")
                            for (int i = followers[label]; i > 0; i--)
                            {
                                AddSingle("v");
                                AddPair("v", context.layout, context.spacing, label);
                            }
                }
            }


            //Collect new pairings and single entries for brackets
            List<Tuple<Context, string, decimal>> newPairs = new List<Tuple<Context, string, decimal>>();
            List<Tuple<string, int>> newSingles = new List<Tuple<string, int>>();
            // New counts are gathered first and applied afterwards, since AddPair would change the
            // dictionaries being enumerated and can add contexts.
            foreach (KeyValuePair<Context, Dictionary<string, int>> c in pairCountsTable)
            {
                Context context = c.Key;
                foreach (KeyValuePair<string, int> f in c.Value)
                {
                    string current = f.Key;
                    decimal count = f.Value;

                    // Around round brackets, the matching curly and square contexts copy part of
                    // each count. Pairs involving a round bracket get a tenth, and pairs made only
                    // of curly and square brackets, including the same kind twice, get a
                    // hundredth.
                    if (context.prev == "(" || context.prev == ")")
                    {
                        //Add connection between brackets e.g. "(" -> "[" and ")" -> "]"
                        string previous2 = context.prev == "(" ? "{" : "}";
                        string previous3 = context.prev == "(" ? "[" : "]";
                        Context context2 = new Context(previous2, context.layout, context.spacing);
                        Context context3 = new Context(previous3, context.layout, context.spacing);


                        if (current == "(")
                        {
                            newPairs.Add(Tuple.Create(context, "{", .1m * count));
                            newPairs.Add(Tuple.Create(context, "[", .1m * count));
                            newPairs.Add(Tuple.Create(context2, "(", .1m * count));
                            newPairs.Add(Tuple.Create(context2, "{", .01m * count));
                            newPairs.Add(Tuple.Create(context2, "[", .01m * count));
                            newPairs.Add(Tuple.Create(context3, "(", .1m * count));
                            newPairs.Add(Tuple.Create(context3, "{", .01m * count));
                            newPairs.Add(Tuple.Create(context3, "[", .01m * count));
                        }
                        else if (current == ")")
                        {
                            newPairs.Add(Tuple.Create(context, "}", .1m * count));
                            newPairs.Add(Tuple.Create(context, "]", .1m * count));
                            newPairs.Add(Tuple.Create(context2, ")", .1m * count));
                            newPairs.Add(Tuple.Create(context2, "}", .01m * count));
                            newPairs.Add(Tuple.Create(context2, "]", .01m * count));
                            newPairs.Add(Tuple.Create(context3, ")", .1m * count));
                            newPairs.Add(Tuple.Create(context3, "}", .01m * count));
                            newPairs.Add(Tuple.Create(context3, "]", .01m * count));
                        }
                        else
                        {
                            // Any other follower of a round bracket is copied to the curly and
                            // square contexts at a tenth.
                            newPairs.Add(Tuple.Create(context2, current, .1m * count));
                            newPairs.Add(Tuple.Create(context3, current, .1m * count));
                        }
                    }
                    else
                    {
                        // In other contexts, a following round bracket also counts a tenth as
                        // curly and as square.
                        if (current == "(")
                        {
                            //Single "(" likely to be "{" or "["
                            newPairs.Add(Tuple.Create(context, "{", .1m * count));
                            newPairs.Add(Tuple.Create(context, "[", .1m * count));
                        }
                        else if (current == ")")
                        {
                            //Single ")" likely to be "}" or "]"
                            newPairs.Add(Tuple.Create(context, "}", .1m * count));
                            newPairs.Add(Tuple.Create(context, "]", .1m * count));
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, int> c in singleCountsList)
            {
                if (c.Key == "(")
                {
                    //Single "(" likely to be "{" or "["
                    newSingles.Add(Tuple.Create("{", 0));
                    newSingles.Add(Tuple.Create("[", 0));
                }
                else if (c.Key == ")")
                {
                    //Single ")" likely to be "}" or "]"
                    newSingles.Add(Tuple.Create("}", 0));
                    newSingles.Add(Tuple.Create("]", 0));
                }
            }

            //Add new pairings and single entries for brackets
            foreach (Tuple<Context, string, decimal> t in newPairs)
            {
                Context context = t.Item1;
                string current = t.Item2;
                // The decimal weight is truncated, so a count of 25 at 0.1 adds 2 and any count
                // below 10 at 0.1 adds nothing. Smoothing counts of 1 therefore never spread.
                for (int count = (int)t.Item3; count > 0; count--)
                    AddPair(context.prev, context.layout, context.spacing, current);
            }
            foreach (Tuple<string, int> t in newSingles)
            {
                string current = t.Item1;
                for (int count = t.Item2; count > 0; count--)
                    AddSingle(current);
            }
        }

        /// <summary>
        /// Splits every context of Unknown spacing into a Small and a Big context with the same
        /// preceding label and layout. Any existing Small and Big contexts are replaced, and the
        /// Unknown context stays as it is. Each count's share comes from spacingDictionary, keyed
        /// by the label types from GetBestStringType and 1 for small or 2 for big.
        /// </summary>
        public void ApplySpacing(Dictionary<Tuple<string, string, int>, int> spacingDictionary)
        {
            InvalidateProbabilities();
            // Iterates a snapshot because contexts are removed and added inside the loop.
            foreach (Context c in pairCountsTable.Keys.ToList())
                if (c.spacing == Context.Spacing.Unknown)
                {
                    Dictionary<string, decimal> follow1Counts = new Dictionary<string, decimal>();
                    Dictionary<string, decimal> follow2Counts = new Dictionary<string, decimal>();
                    foreach (KeyValuePair<string, int> kvp in pairCountsTable[c])
                    {
                        decimal count = kvp.Value;
                        string prev = c.prev;
                        string curr = kvp.Key;

                        //Apply spacing distribution from corpus
                        string prevType = NeighborTable.GetBestStringType(prev);
                        string currType = NeighborTable.GetBestStringType(curr);
                        decimal small = 0.5m;
                        decimal big = 0.5m;
                        // If either label has type other, the count is split evenly. A missing
                        // dictionary entry counts as 1, so an absent type pair also splits evenly;
                        // stored counts of 3 small and 1 big give shares 0.75 and 0.25.
                        if (prevType != "other" && currType != "other")
                        {
                            int small_count = 1, big_count = 1;
                            if (spacingDictionary.ContainsKey(Tuple.Create(prevType, currType, 1)))
                                small_count = spacingDictionary[Tuple.Create(prevType, currType, 1)];
                            if (spacingDictionary.ContainsKey(Tuple.Create(prevType, currType, 2)))
                                big_count = spacingDictionary[Tuple.Create(prevType, currType, 2)];
                            small = (decimal)small_count / (small_count + big_count);
                            big = (decimal)big_count / (small_count + big_count);
                        }
                        follow1Counts.Add(curr, count * small);
                        follow2Counts.Add(curr, count * big);
                    }
                    //Remove existing states with known spacing
                    Context c1 = new Context(c.prev, c.layout, Context.Spacing.Small);
                    // Small or Big contexts already present for this preceding label are
                    // discarded, not merged.
                    Context c2 = new Context(c.prev, c.layout, Context.Spacing.Big);
                    if (pairCountsTable.ContainsKey(c1))
                        pairCountsTable.Remove(c1);
                    if (pairCountsTable.ContainsKey(c2))
                        pairCountsTable.Remove(c2);

                    //Insert states with spacing
                    decimal mul = 1m / follow1Counts.Min(x => x.Value);
                    // Each split is rescaled so its smallest entry becomes 1 before rounding,
                    // which keeps the smoothing floor. Shares 0.25 and 2.25 give a multiplier of 4
                    // and counts 1 and 9. Math.Round on decimal rounds halves to even.
                    Dictionary<string, int> pairs1 = new Dictionary<string, int>();
                    foreach (KeyValuePair<string, decimal> kvp in follow1Counts)
                        pairs1.Add(kvp.Key, (int)Math.Round(kvp.Value * mul));
                    mul = 1m / follow2Counts.Min(x => x.Value);
                    Dictionary<string, int> pairs2 = new Dictionary<string, int>();
                    foreach (KeyValuePair<string, decimal> kvp in follow2Counts)
                        pairs2.Add(kvp.Key, (int)Math.Round(kvp.Value * mul));
                    pairCountsTable.Add(c1, pairs1);
                    pairCountsTable.Add(c2, pairs2);
                }

        }

        /// <summary>
        /// Classifies the gap between two items as 1 for small, 2 for big, or 0 when spacing does
        /// not apply. Both indexes first move outward past markers that have no label or a
        /// spacing-transparent label, so the measured neighbours are the nearest items that count.
        /// </summary>
        public static int GetSpacingId(List<INeighborFormatItem> nfiList, int prevIndex, int currIndex)
        {
            // Requires 0 <= prevIndex < currIndex < Count.
            if (0 > prevIndex || prevIndex >= currIndex || currIndex >= nfiList.Count) //Bad indexes
                return 0;
            while (prevIndex >= 0 && nfiList[prevIndex] is Marker && (((Marker)nfiList[prevIndex]).Label == null
                || Marker.TransparentSpacingMarkers.Contains(((Marker)nfiList[prevIndex]).Label)))
                prevIndex--;
            while (currIndex < nfiList.Count && nfiList[currIndex] is Marker && (((Marker)nfiList[currIndex]).Label == null
                || Marker.TransparentSpacingMarkers.Contains(((Marker)nfiList[currIndex]).Label)))
                currIndex++;
            // Skipping markers can run off either end of the list.
            if (prevIndex < 0 || currIndex >= nfiList.Count) //Out of range
                return 0;
            Box prevBox = nfiList[prevIndex] as Box;
            Marker prevMark = nfiList[prevIndex] as Marker;
            Box currBox = nfiList[currIndex] as Box;
            Marker currMark = nfiList[currIndex] as Marker;
            // At least one side has to be a box, since the height below is taken from boxes only.
            if (prevBox == null && currBox == null) //Both are markers
                return 0;
            if ((prevMark != null && !prevMark.XPos.HasValue) || (currMark != null && !currMark.XPos.HasValue)) //Undefined XPos
                return 0;

            string prevLabel = prevMark?.Label;
            string currLabel = currMark?.Label;
            // Gaps after a start marker, next to a delimiter and before an end marker are not
            // measured.
            if (Marker.StartMarkers.Contains(prevLabel)) //End of side
                return 0;
            if (Marker.DelimMarkers.Contains(prevLabel) || Marker.DelimMarkers.Contains(currLabel)) //Line-delimited
                return 0;
            if (Marker.EndMarkers.Contains(currLabel)) //End of side
                return 0;
            // A marker contributes its XPos in place of a box edge; the gap is the later item's
            // left edge minus the earlier item's right edge.
            int? horizontalSep = (currBox != null ? currBox.Left : currMark.XPos) - (prevBox != null ? prevBox.Right : prevMark.XPos);
            // This is the sum of both heights, not their mean; when one side is a marker, the
            // box's height counts twice.
            int averageHeight =
                0 +
                (prevBox != null ? prevBox.Height() : currBox.Height()) +
                (currBox != null ? currBox.Height() : prevBox.Height());
            
            // The cut-off is an eighth of that sum, with integer division. Heights 20 and 12 give
            // 32 and a cut-off of 4, so a gap of 3 is small and a gap of 4 is big.
            if (horizontalSep < averageHeight / 8)
                return 1;
            else
                return 2;
        }

        /// <summary>
        /// Maps a label to the class ApplySpacing uses as a key: digit, letter (case-insensitive,
        /// including π and θ), oper, bracket, the marker string itself, or other. The checks run in
        /// that order, so the first matching class wins.
        /// </summary>
        public static string GetBestStringType(string s)
        {
            List<string> digits = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            List<string> letters = new List<string> { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "π", "θ" };
            List<string> ops = new List<string> { "+", "-", "centerDot", "times", "/", "÷" };
            List<string> brackets = new List<string> { "(", ")", "{", "}", "[", "]" };
            if (digits.Contains(s))
                return "digit";
            else if (letters.Contains(s.ToLower()))
                return "letter";
            else if (ops.Contains(s))
                return "oper";
            else if (brackets.Contains(s))
                return "bracket";
            else if (Marker.MarkerStrings.Contains(s))
                return s;
            else
                return "other";
        }

        /// <summary>
        /// Counts a token sequence: one single count per token and one pair per pair of
        /// neighbouring tokens, all under Unknown layout and spacing. For ["1", "+", "2"] it adds a
        /// single for each token and the pairs 1 then + and + then 2. A null or empty list changes
        /// nothing, not even the caches.
        /// </summary>
        public void Add(List<string> tokenList)
        {
            if (tokenList == null || tokenList.Count == 0)
                return;
            InvalidateProbabilities();

            AddSingle(tokenList[0]);
            for (int i = 1; i < tokenList.Count; i++)
            {
                AddSingle(tokenList[i]);
                AddPair(tokenList[i - 1], Context.Layout.Unknown, Context.Spacing.Unknown, tokenList[i]);
            }
        }

        /// <summary>
        /// Finds the likelihood for a (contextual) observation. If a context is not found then defaults to the general probability.
        /// </summary>
        public double GetProbFor(string prev, Context.Layout layout, Context.Spacing spacing, string curr)
        {
            // A bar as preceding label is averaged over its two readings. A bar as follower sums
            // the two follower probabilities, since both readings are outcomes of the same
            // context.
            if (prev == "|")
                return (GetProbFor("left|", layout, spacing, curr) + GetProbFor("right|", layout, spacing, curr)) / 2d;
            else if (curr == "|")
                return GetProbFor(prev, layout, spacing, "left|") + GetProbFor(prev, layout, spacing, "right|");
            // The follower word gets a fixed probability whatever the table holds, and word as
            // preceding label is looked up as startExpression.
            if (curr == "word")
                return 0.0029;
            if (prev == "word")
                prev = "startExpression";
            //Ignore word order issues
            lock(this) //Lock to allow multithreading
            {
                // Builds both caches if a count changed since the last lookup; the lock makes
                // concurrent GetProbFor calls wait while they are rebuilt.
                if (pairProbsTable == null)
                    CalcProbsTableAndList();
                Context context = new Context(prev, layout, spacing);
                Dictionary<string, double> continuationList;
                pairProbsTable.TryGetValue(context, out continuationList);
                double probability;
                // A context never counted, or a follower absent from it, falls back to the label's
                // unigram probability.
                if (continuationList != null && continuationList.TryGetValue(curr, out probability))
                    return probability;
                else //Context not found
                    return GetProbFor(curr);
            }
        }

        /// <summary>
        /// Finds the general likelihood for an observation, no context OR word order.
        /// </summary>
        public double GetProbFor(string single)
        {
            // Same bar rule as the pair overload: the two readings are summed.
            if (single == "|")
                return GetProbFor("left|") + GetProbFor("right|");
            //Ignore word order issues
            lock (this) //Lock to allow multithreading
            {
                if (singleProbsList == null)
                    CalcProbsTableAndList();
                // An unknown label is treated as if it had one count added to the total, so a
                // total of 999 gives 0.001.
                if (singleProbsList.ContainsKey(single))
                    return singleProbsList[single];
                else
                    return 1d / (1 + singleCountsList.Sum(x => x.Value));
            }
        }

        /// <summary>
        /// Runs the graph node's Viterbi with the given machine, or with one that accepts
        /// everything, and walks its results in order. Each result gets missing end markers added
        /// and is checked with the neighbor format parser. The first parsable one is returned;
        /// otherwise the first result is returned, or null when there is none. pi.ViterbiAttempts
        /// records how many results were examined, capped at MaxViterbiIterations.
        /// </summary>
        public List<INeighborFormatItem> ApplyContextInfo(Node startingNode, PageImage pi, Machine machine = null)
        {
            if (machine == null)
                machine = new AcceptAllMachine();
            var viterbiResults = startingNode.Viterbi(pi, machine, true, true);
            pi.ViterbiAttempts = 0;
            List<INeighborFormatItem> result = null;

            foreach (var sequenceLabelsPair in viterbiResults)
            {
                List<INeighborFormatItem> startSequence = sequenceLabelsPair.Item1;
				pi.ViterbiAttempts++;

                // AddInEndExponents modifies the sequence in place and returns the same list.
                List<INeighborFormatItem> sequence = AddInEndExponents(startSequence);
                bool parsable = Parser.NeighborFormatParser.IsParsable(sequence.Select(x => x.GetLabel()));
                // A result is logged when it is the first one or parsable, provided the page has a
                // log.
                if (result == null || parsable)
                {
                    if (pi.Log != null)
                        pi.Log.Log("Viterbi result", new IOcrDrawable[0]).Info.Add(string.Join(" ", sequence.Select(x => x.GetLabel())));
                    if (result == null)
                        result = sequence;
                    if (parsable)
                        return sequence;
                }
                if(pi.ViterbiAttempts>=MaxViterbiIterations)
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Inserts endExp and endSubscript markers where a group closes while exponents or
        /// subscripts are still open, then returns the same list it modified. A stack holds one
        /// level per open group, and each level holds its open startExp and startSubscript items.
        /// For [startExpression, x, startExp, 2, endExpression] the result gains endExp right
        /// before endExpression.
        /// </summary>
        private List<INeighborFormatItem> AddInEndExponents(List<INeighborFormatItem> startSequence)
        {
            Stack<Stack<INeighborFormatItem>> peekStack = new Stack<Stack<INeighborFormatItem>>();
            peekStack.Push(new Stack<INeighborFormatItem>());
            for (int i = 0; i < startSequence.Count; i++)
            {
                string label = startSequence[i].GetLabel();
                switch (label)
                {
                    //Start new level
                    case "startExpression":
                    case "startFrac":
                    case "startRad":
                    case "startLowerLimit":
                    case "startSystem":
                        peekStack.Push(new Stack<INeighborFormatItem>());
                        break;
                    //Add indexes to current level
                    case "startExp":
                    case "startSubscript":
                        peekStack.Peek().Push(startSequence[i]);
                        break;
                    //Add "end" marker at index
                    case "endExpression":
                    case "endFrac":
                    case "endRad":
                    case "endUpperLimit":
                    case "endSystem":
                        // Open items close innermost first. Each new marker is inserted at i,
                        // which shifts the closing marker right, and i++ keeps the loop on that
                        // closing marker.
                        while (peekStack.Peek().Any())
                        {
                            INeighborFormatItem n = peekStack.Peek().Pop();
                            if (n.GetLabel().Equals("startExp"))
                            {
                                Marker m = new Marker("endExp");
                                startSequence.Insert(i, m);
                                i++;
                            }
                            else if (n.GetLabel().Equals("startSubscript"))
                            {
                                Marker m = new Marker("endSubscript");
                                startSequence.Insert(i, m);
                                i++;
                            }
                        }
                        // The closed group's level is dropped.
                        peekStack.Pop();
                        break;
                    //Check and reset back on same level
                    case "delimFrac":
                    case "delimRad":
                    case "delimLimit":
                        // A delimiter closes open exponents and subscripts as an end marker does,
                        // then starts a fresh level for the next part of the same group.
                        while (peekStack.Peek().Any())
                        {
                            INeighborFormatItem n = peekStack.Peek().Pop();
                            if (n.GetLabel().Equals("startExp"))
                            {
                                Marker m = new Marker("endExp");
                                startSequence.Insert(i, m);
                                i++;
                            }
                            else if (n.GetLabel().Equals("startSubscript"))
                            {
                                Marker m = new Marker("endSubscript");
                                startSequence.Insert(i, m);
                                i++;
                            }
                        }
                        peekStack.Pop();
                        peekStack.Push(new Stack<INeighborFormatItem>());
                        break;
                    //Remove
                    case "endExp":
                    case "endSubscript":
                        // An explicit end removes the most recently opened item on this level,
                        // whichever kind it is.
                        if (peekStack.Peek().Any())
                        {
                            peekStack.Peek().Pop();
                        }
                        break;
                }
            }

            return startSequence;
        }

        /// <summary>
        /// Takes a neighbor format list and returns the most likely sequence of contexts given the observations.
        /// </summary>
        public IEnumerable<Tuple<string[], double>> Viterbi(List<INeighborFormatItem> neighborFormat, bool debug = false)
        {
            // Empty input, or an empty label at either end, yields nothing; the empty label marks
            // a column that paths may skip. Column 0 being unskippable also stops the backward
            // skip loop below before it reaches index -1.
            if (!neighborFormat.Any() || neighborFormat[0].GetProbabilityDictionary().ContainsKey("") ||
                neighborFormat[neighborFormat.Count - 1].GetProbabilityDictionary().ContainsKey(""))
                yield break; //Require spacing elements at every end

            // The trellis persists across passes, and each pass adds at most one score to each
            // entry it visits.
            var trellis = new HashSet<TrellisEntry>[neighborFormat.Count];
            // Whether each column may be skipped, and the log emission probability of skipping it.
            var trellisSkippables = new bool[neighborFormat.Count];
            var trellisSkipScores = new double[neighborFormat.Count];
            // Null on the first pass. Afterwards it holds the entries of the last yielded path,
            // one per column, with null for skipped columns.
            TrellisEntry[] previousTraversal = null;

            // Pass 0 builds every column. Each later pass extends only the entries on the previous
            // path with their next best unused predecessor. Pass k then yields the k-th best score
            // in the last column, and the loop ends only when the last column has k or fewer
            // scores.
            for(int alternateIndex = 0;;alternateIndex++)
            {
                for (int col = 0; col < neighborFormat.Count; col++)
                {
                    INeighborFormatItem nfi = neighborFormat[col];

                    //Make sure not empty
                    if (nfi is Box && nfi.GetProbabilityDictionary().Count == 0)
                    {
                        // A box with no candidates falls back to its BestString with probability
                        // 1; this changes the item's own dictionary.
                        nfi.GetProbabilityDictionary().Add(((Box)nfi).BestString, 1);
                    }

                    if (previousTraversal == null)
                        trellis[col] = new HashSet<TrellisEntry>();

                    // For each item in column
                    HashSet<TrellisEntry> currColumn = new HashSet<TrellisEntry>();
                    if (previousTraversal == null) //Use emission probability from nfi
                    {
                        // A bar candidate is split into left| and right|, which share its emission
                        // probability.
                        List<string> probKeys = nfi.GetProbabilityDictionary().Keys.ToList();
                        if (probKeys.Contains("|"))
                        {
                            probKeys.Remove("|");
                            probKeys.Add("left|");
                            probKeys.Add("right|");
                        }
                        foreach (string s in probKeys)
                        {
                            double currLogProb = Math.Log(EstimateEmissionProbability(s, nfi));
                            // The empty label adds no entry; it only marks the column as skippable
                            // at its own emission cost.
                            if (s == "")
                            {
                                trellisSkippables[col] = true;
                                trellisSkipScores[col] = currLogProb;
                            }
                            else if (col > 0)
                            {
                                TrellisEntry te = new TrellisEntry
                                {
                                    Label = s,
                                    EmissionProbLog = currLogProb,
                                    Scores = new List<double>(),
                                    BackRefs = new List<TrellisEntry>(),
                                    BackRefIndexes = new List<int>(),
                                    SkipCounts = new List<int>()
                                };
                                trellis[col].Add(te);
                                currColumn.Add(te);
                            }
                            else
                            {
                                // Column 0 entries start with their emission score and a null back
                                // reference, and they are never extended.
                                TrellisEntry te0 = new TrellisEntry
                                {
                                    Label = s,
                                    EmissionProbLog = currLogProb,
                                    Scores = new List<double> { currLogProb },
                                    BackRefs = new List<TrellisEntry> { null },
                                    BackRefIndexes = new List<int> { -1 },
                                    SkipCounts = new List<int> { -1 }
                                };
                                trellis[col].Add(te0);
                            }
                        }
                    }
                    else if (col > 0 && previousTraversal[col] != null) //Use recorded context
                        currColumn.Add(previousTraversal[col]);

                    // Find max(previousVariables * transitionProbabilities) from all states and previous states that aren't ignored
                    foreach (TrellisEntry cte in currColumn)
                    {
                        string curr = cte.Label;
                        // For the current entry, every predecessor column is tried: the adjacent
                        // one, and columns further back while all columns in between are
                        // skippable.
                        double maxLogProb = Double.MinValue;
                        TrellisEntry maxBackRef = null;
                        int maxPrevIndex = -1;
                        int maxI = -1;
                        double skipsScore = 0;
                        // i counts skipped columns, so i = 1 needs col - 1 to be skippable and
                        // reads col - 2. The loop stops at the latest when i reaches col, since
                        // column 0 is never skippable.
                        for (int i = 0; i == 0 || trellisSkippables[col - i]; i++)
                        {
                            int prevCol = col - i - 1;
                            foreach (TrellisEntry prevTe in trellis[prevCol])
                            {
                                Context.Spacing prevSpacing = Context.Spacing.Unknown;
                                // The geometry between the two items picks the Small, Big or
                                // Unknown context for the transition.
                                int spacingId = NeighborTable.GetSpacingId(neighborFormat, prevCol, col);
                                if (spacingId == 1)
                                    prevSpacing = Context.Spacing.Small;
                                if (spacingId == 2)
                                    prevSpacing = Context.Spacing.Big;
                                for (int p = 0; p < prevTe.Scores.Count; p++) // For each variable of prev
                                {
                                    // A predecessor score this entry has already used for an
                                    // earlier score is passed over, so each pass records a
                                    // different path.
                                    bool usedBefore = false;
                                    for (int lp = 0; lp < cte.Scores.Count; lp++) //Check if this is already used
                                    {
                                        if (cte.BackRefs[lp] == prevTe && cte.BackRefIndexes[lp] == p)
                                        {
                                            usedBefore = true;
                                            break;
                                        }
                                    }
                                    if (!usedBefore)
                                    {
                                        string prev = prevTe.Label;
                                        double currTransitionLogProb = Math.Log(GetProbFor(prev, Context.Layout.Unknown, prevSpacing, curr));
                                        // skipsScore holds the summed skip log probabilities of
                                        // the columns jumped over so far.
                                        double pairProb = prevTe.Scores[p] + currTransitionLogProb + skipsScore; //Pair probability
                                        if (i > 0) // Skipping at least one element
                                        {
                                            // When columns are skipped, the path also pays the log
                                            // of one minus the predecessor's summed transition
                                            // probability to every skippable marker.
                                            double totalSkipProb = 1;
                                            foreach (string ss in Marker.SkippableMarkers)
                                                totalSkipProb -= GetProbFor(prev, Context.Layout.Unknown, prevSpacing, ss);
                                            pairProb += Math.Log(totalSkipProb); // Skip probability
                                        }

                                        if (pairProb > maxLogProb)
                                        {
                                            maxLogProb = pairProb;
                                            maxBackRef = prevTe;
                                            maxPrevIndex = p;
                                            maxI = i;
                                        }
                                    }
                                }
                            }
                            // Added after this column is tried, so only paths that reach further
                            // back pay for skipping it.
                            skipsScore += trellisSkipScores[prevCol];
                        }
                        // An entry with no unused predecessor path records no score in this pass.
                        if (maxLogProb > Double.MinValue)
                        {
                            cte.Scores.Add(maxLogProb + cte.EmissionProbLog);
                            cte.BackRefs.Add(maxBackRef);
                            cte.BackRefIndexes.Add(maxPrevIndex);
                            cte.SkipCounts.Add(maxI);
                        }
                    }
                }
                // Find max(previousVariables) for last trellisColumn, add to list
                List<Tuple<double, TrellisEntry, int>> kList = new List<Tuple<double, TrellisEntry, int>>();
                foreach (TrellisEntry te in trellis[trellis.Length - 1])
                {
                    for(int l = 0; l< te.Scores.Count;l++)
                        kList.Add(Tuple.Create(te.Scores[l], te, l));
                }
                // Sorts every score of the last column in descending order, and index
                // alternateIndex selects this pass's result.
                kList.Sort(new Comparison<Tuple<double, TrellisEntry, int>>((x, y) => { return x.Item1 > y.Item1 ? -1 : (x.Item1 == y.Item1 ? 0 : 1); }));
                List<string> traversal = new List<string>();
                List<TrellisEntry> traversalList = new List<TrellisEntry>();
                if (kList.Count > alternateIndex)
                {
                    //Backtrack to the first column
                    double maxKProb = kList[alternateIndex].Item1;
                    TrellisEntry backRef = kList[alternateIndex].Item2;
                    int backRefIndex = kList[alternateIndex].Item3;
                    // Backtracking follows the parallel lists, putting labels into traversal and
                    // entries into traversalList. traversalList also gets a null for each skipped
                    // column, so it stays aligned with the input columns for the next pass.
                    while (backRef != null)
                    {
                        traversal.Insert(0, backRef.Label);
                        traversalList.Insert(0, backRef);
                        TrellisEntry currBackRef = backRef.BackRefs[backRefIndex];
                        int currBackRefIndex = backRef.BackRefIndexes[backRefIndex];
                        //Skips count
                        for (int i = 0; i < backRef.SkipCounts[backRefIndex]; i++)
                            traversalList.Insert(0, null);
                        backRef = currBackRef;
                        backRefIndex = currBackRefIndex;
                    }

                    if (debug)
                    {
                        this.ViterbiDebugLabels = new string[traversalList.Count];
                        this.ViterbiDebugTransitionProbabilities = new double[traversalList.Count];
                        this.ViterbiDebugEmissionProbabilities = new double[traversalList.Count];
                        // Each debug transition value is the factor between the scores of
                        // consecutive kept entries after removing the emission. same counts the
                        // skipped columns in between so the previous kept entry can be found.
                        double logViterbiDebugLastScore = traversalList[0].EmissionProbLog;
                        int same = 0;
                        for (int i = 0; i < traversalList.Count; i++)
                        {
                            if (traversalList[i] == null)
                                same++;
                            else
                            {
                                this.ViterbiDebugLabels[i] = traversalList[i].Label;
                                double transProb = 1;
                                if (i > 0)
                                    for (int j = 0; j < traversalList[i].BackRefs.Count; j++)
                                        if (traversalList[i].BackRefs[j] == traversalList[i - (1 + same)])
                                        {
                                            transProb = Math.Exp(traversalList[i].Scores[j] - traversalList[i].EmissionProbLog - logViterbiDebugLastScore);
                                            logViterbiDebugLastScore = traversalList[i].Scores[j];
                                            break;
                                        }
                                this.ViterbiDebugTransitionProbabilities[i] = transProb;
                                this.ViterbiDebugEmissionProbabilities[i] = Math.Exp(traversalList[i].EmissionProbLog);
                                same = 0;
                            }
                        }
                    }

                    //Add end markers for exponents and subscripts
                    Stack<Stack<string>> peekStack = new Stack<Stack<string>>();
                    // Same end-marker insertion as AddInEndExponents, applied to labels;
                    // traversalList is untouched, so it stays column-aligned.
                    peekStack.Push(new Stack<string>());
                    for (int i = 0; i < traversal.Count; i++)
                    {
                        string label = traversal[i];
                        switch (label)
                        {
                            //Start new level
                            case "startExpression":
                            case "startFrac":
                            case "startRad":
                            case "startLowerLimit":
                            case "startSystem":
                                peekStack.Push(new Stack<string>());
                                break;
                            //Add indexes to current level
                            case "startExp":
                            case "startSubscript":
                                peekStack.Peek().Push(traversal[i]);
                                break;
                            //Add "end" marker at index
                            case "endExpression":
                            case "endFrac":
                            case "endRad":
                            case "endUpperLimit":
                            case "endSystem":
                                while(peekStack.Peek().Any())
                                {
                                    string s = peekStack.Peek().Pop();
                                    if (s == "startExp")
                                    {
                                        traversal.Insert(i, "endExp");
                                        i++;
                                    }
                                    else if (s == "startSubscript")
                                    {
                                        traversal.Insert(i, "endSubscript");
                                        i++;
                                    }
                                }
                                peekStack.Pop();
                                break;
                            //Check and reset back on same level
                            case "delimFrac":
                            case "delimRad":
                            case "delimLimit":
                                while (peekStack.Peek().Any())
                                {
                                    string s = peekStack.Peek().Pop();
                                    if (s == "startExp")
                                    {
                                        traversal.Insert(i, "endExp");
                                        i++;
                                    }
                                    else if (s == "startSubscript")
                                    {
                                        traversal.Insert(i, "endSubscript");
                                        i++;
                                    }
                                }
                                peekStack.Pop();
                                peekStack.Push(new Stack<string>());
                                break;
                            //Remove
                            case "endExp":
                            case "endSubscript":
                                if (peekStack.Peek().Any())
                                {
                                    peekStack.Peek().Pop();
                                }
                                break;
                        }

                    }

                    for (int i = 0; i < traversal.Count; )
                    {
                        if (traversal[i] == "")
                            traversal.RemoveAt(i);
                        else
                            i++;
                    }

                    // Both bar readings are reported as |.
                    for(int i = 0; i < traversal.Count; i++)
                        if (traversal[i] == "left|" || traversal[i] == "right|")
                            traversal[i] = "|";

                    // The score is the natural-log path score, emissions included.
                    yield return Tuple.Create(traversal.ToArray(), maxKProb);
                    // Stored after the yield, so it takes effect only when the caller asks for the
                    // next alternative.
                    previousTraversal = traversalList.ToArray();
                }
                else
                    yield break;
            }
        }

        /// <summary>
        /// Produces a grid with one header cell per label, then one row for each existing context
        /// under Unknown layout and each spacing, listing its count for every label in header
        /// order.
        /// </summary>
        public string ToCSV()
        {
            StringBuilder b = new StringBuilder();

            var labelsList = labels.ToList();
            foreach (string s in labelsList)
            {
                b.Append(",\"" + s + "\"");
            }
            b.Append(Environment.NewLine);

            List<Context.Layout> layouts = new List<Context.Layout>
            {
                Context.Layout.Unknown
            };
            List<Context.Spacing> spacings = new List<Context.Spacing>
            {
                Context.Spacing.Big,
                Context.Spacing.Small,
                Context.Spacing.Unknown
            };
            foreach (string s in labelsList)
                foreach(Context.Layout l in layouts)
                    foreach (Context.Spacing sp in spacings)
                    {
                        Context c = new Context(s, l, sp);
                        if (pairCountsTable.ContainsKey(c))
                        {
                            b.Append("\"" + c + "\"");
                            foreach (string f in labelsList)
                            {
                                // Indexes every label in every context, which the smoothing
                                // invariant guarantees.
                                b.Append("," + pairCountsTable[c][f]);
                            }
                            b.Append(Environment.NewLine);
                        }
                    }

            return b.ToString();
        }

        /// <summary>
        /// Equality and hashing cover all three fields, so the struct can key dictionaries; prev
        /// has to be non-null for hashing.
        /// </summary>
        public struct Context : IEquatable<Context>
        {
            public enum Layout { Unknown }
            /// <summary>
            /// The numeric values (Big 0, Small 1, Unknown 2) are what WriteToFile stores, so
            /// reordering members changes the meaning of saved tables.
            /// </summary>
            public enum Spacing { Big, Small, Unknown }

            public readonly string prev;
            public readonly Layout layout;
            public readonly Spacing spacing;

            public Context(string prev, Layout layout, Spacing spacing)
            {
                this.prev = prev;
                this.layout = layout;
                this.spacing = spacing;
            }

            public override int GetHashCode()
            {
                return (prev.GetHashCode() + (int)layout + (int)spacing);
            }

            public bool Equals(Context c)
            {
                return (prev == c.prev && layout == c.layout && spacing == c.spacing);
            }

            public override string ToString()
            {
                return prev + " " + layout + " " + spacing;
            }

            /// <summary>
            /// Returns every layout and spacing combination for one preceding label, which is three
            /// contexts with the enums as declared.
            /// </summary>
            public static List<Context> GetAllContexts(string prevString)
            {
                List<Context> l = new List<Context>();
                foreach (Context.Layout ly in Enum.GetValues(typeof(Context.Layout)).Cast<Context.Layout>())
                    foreach (Context.Spacing sp in Enum.GetValues(typeof(Context.Spacing)).Cast<Context.Spacing>())
                        l.Add(new Context(prevString, ly, sp));
                return l;
            }
        }

        /// <summary>
        /// Increments one pair count. The context is created first with every label at
        /// InitialCount, and curr is registered as a label if needed, so a pair never counted
        /// before ends at 2. Null arguments throw.
        /// </summary>
        private void AddPair(string prev, Context.Layout layout, Context.Spacing spacing, string curr)
        {
            if (prev == null || curr == null)
                throw new NullReferenceException();
            InvalidateProbabilities();

            Context context = new Context(prev, layout, spacing);
            if (!pairCountsTable.ContainsKey(context))
                AddContext(context);
            // AddContext runs first, so a new curr added afterwards is also placed in the new
            // context.
            if (!labels.Contains(curr))
                AddLabel(curr);

            pairCountsTable[context][curr] += 1;
        }

        /// <summary>
        /// Increments one single count; a new label starts at InitialCount and so ends at 2.
        /// </summary>
        private void AddSingle(string single)
        {
            if (single == null)
                throw new NullReferenceException();
            InvalidateProbabilities();

            if (!labels.Contains(single))
                AddLabel(single);

            singleCountsList[single] += 1;
        }

        /// <summary>
        /// Introduces a label at InitialCount in every existing context and in the single counts,
        /// keeping all key sets aligned with labels.
        /// </summary>
        private void AddLabel(string label)
        {
            if (!labels.Contains(label))
            {
                InvalidateProbabilities();
                foreach (Context c in pairCountsTable.Keys)
                    pairCountsTable[c].Add(label, InitialCount);
                singleCountsList.Add(label, InitialCount);
                labels.Add(label);
            }
        }


        /// <summary>
        /// Creates a context with every known label at InitialCount; its preceding label is
        /// registered first, so it belongs to that set.
        /// </summary>
        private void AddContext(Context context)
        {

            InvalidateProbabilities();
            if (!labels.Contains(context.prev))
                AddLabel(context.prev);

            Dictionary<string, int> newPreceding = new Dictionary<string, int>();
            foreach (string l in labels)
                newPreceding.Add(l, InitialCount);
            pairCountsTable.Add(context, newPreceding);
        }

        /// <summary>
        /// Turns counts into relative frequencies. Within each context every follower's count is
        /// divided by the context total, so counts 1, 1 and 2 give 0.25, 0.25 and 0.5. Singles are
        /// divided by the total single count.
        /// </summary>
        private void CalcProbsTableAndList()
        {
            pairProbsTable = new Dictionary<Context, Dictionary<string, double>>();
            foreach (Context c in pairCountsTable.Keys)
            {
                pairProbsTable.Add(c, new Dictionary<string, double>());
                decimal totalCount = 0;
                foreach (string l in labels)
                    totalCount += pairCountsTable[c][l];
                foreach (string followerLabel in labels)
                    pairProbsTable[c][followerLabel] = (double)(pairCountsTable[c][followerLabel] / totalCount);
            }

            singleProbsList = new Dictionary<string, double>();
            long totalSingleCount = 0;
            foreach (string l in labels)
                totalSingleCount += singleCountsList[l];
            foreach (string l in labels)
                singleProbsList[l] = (double)singleCountsList[l] / totalSingleCount;
        }

        /// <summary>
        /// Called by every method that changes counts, so a later lookup rebuilds both caches.
        /// </summary>
        private void InvalidateProbabilities()
        {
            pairProbsTable = null;
            singleProbsList = null;
        }

        /// <summary>
        /// Both bar readings take the item's probability for |. A label the item does not list gets
        /// 0, which becomes negative infinity after Math.Log.
        /// </summary>
        private double EstimateEmissionProbability(string label, INeighborFormatItem nfi)
        {
            if (label == "left|" || label == "right|")
                label = "|";

            if (nfi.GetProbabilityDictionary().ContainsKey(label))
                return nfi.GetProbabilityDictionary()[label];
            else
                return 0;
        }
    }
}
