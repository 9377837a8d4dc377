/*
 * Builds step-by-step explanations for descriptive statistics on a comma-separated data list:
 * grouped and ungrouped frequency tables, range, class width, means, skew, variance, standard
 * deviation, median, mode, quartiles and summaries, plus domain, range, a function test and the
 * inverse for lists of ordered pairs. The constructor strips set markup and any left-hand side so
 * that ListTxt holds only the list, and every method reads the data through ListTxt. Each public
 * method returns a StepHolder, and composite methods such as Skew, InterquartileRange and
 * FiveNumberSummary read their inputs from the last result of simpler ones. Arrange replaces
 * ListTxt with the sorted list, so calls made after it on the same instance see ascending data.
 * The quartile methods build new instances on sublists so they can reuse Median.
 */
using Solver.Core;
using Solver.Equations;
using System;
using System.Collections;
using System.Collections.Generic;
using Solver.Points;
using System.Linq;
using System.Collections.ObjectModel;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.UnaryOperators;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using System.Globalization;

namespace Solver.Lists
{
    /// <summary>
    /// Provides list operations that are specific for data.
    /// </summary>
    class DataListOper : ListOper
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataListOper"/> class.
        /// </summary>
        /// <param name="str">The string to parse.</param>
        /// <param name="probInfo">The problem info.</param>
        public DataListOper(string str, Input.ProblemInfo probInfo)
            : base(str, probInfo)
        {
            // Only the text after the first '=' is kept, so "A=[1,2,3]" leaves "[1,2,3]". Any text
            // after a second '=' is dropped, because only element 1 of the split is taken.
            if (str.Contains("="))
                str = str.Split(new char[] { '=' })[1];

            // Removes the set wrapper and the brackets so ListStr receives a bare comma list;
            // "<Z>SET,1,2,3<z>" becomes "1,2,3". The replacements match exactly, so "<Z>SET," must
            // be upper case and followed by a comma, and "<z>" must be lower case.
            ListTxt = new ListStr(str.Replace("<Z>SET,", "").Replace("<z>", "").Replace("[", "").Replace("]", ""), true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the grouped freq dist table.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder CreateGroupedFreqDistTable()
        {
            // Passing -1 makes the overload estimate the class count with NumOfClasses and show
            // the Sturges' rule steps. Passing false builds the whole table instead of stopping
            // after the class width.
            return CreateGroupedFreqDistTable(false, -1);
        }

        /// <summary>
        /// Creates the grouped freq dist table.
        /// </summary>
        /// <param name="classWidthOnly">if set to <c>true</c> [class width only].</param>
        /// <param name="n">The n.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder CreateGroupedFreqDistTable(bool classWidthOnly, int n = -1)
        {
            StepHolder sh = new StepHolder();
            // A caller-supplied n overrides the estimate. A count of 0, which NumOfClasses returns
            // for five or fewer distinct values, sends control to the ungrouped item and frequency
            // table in the else branch. Example: 20 items with 10 distinct values give
            // 1+3.322*log10(20)≈5.32, which rounds to 5 classes.
            int numOfClasses = n != -1 ? n : NumOfClasses();

            if (numOfClasses != 0)
            {
                // The Sturges' rule steps appear only when this method estimated the count itself,
                // not when the caller supplied n.
                if (n == -1)
                {
                    // The displayed estimate uses the count including duplicates, the same count
                    // that NumOfClasses uses.
                    string startPoint = "1+3.322@log[10]("+ListTxt.CountDataIncludingDuplicates()+")&=" + Convert.ToString(1.0 + 3.322 * Math.Log10(ListTxt.CountDataIncludingDuplicates()));
                    // The startPoint step shows both the formula and its unrounded value. The
                    // following step shows the rounded count that is actually used.
                    sh.add(startPoint, "The number of classes can be estimated using the rounded output of Sturge's rule, #N=1+3.322@log[10](n)&#, where #N# is the number of classes and #n# is the number of items in the data set.", "", "");
                    sh.add(numOfClasses.ToString(CultureInfo.InvariantCulture), "Select #" + numOfClasses + "# classes for this example.", "", "");
                }

                // Both max and min are seeded from values[0], so the list must hold at least one
                // item. A single pass over the list then finds both extremes.
                Collection<double> values = ListTxt.ItemsDouble;
                double max = values[0];
                double min = values[0];
                foreach (double v in values)
                {
                    if (v > max)
                        max = v;

                    if (v < min)
                        min = v;
                }

                double range = max - min;
                // Example: data 2,5,9,14 gives max 14, min 2 and a range of 14-2=12.
                sh.add(range.ToString(), "Find the data range by subtracting the minimum data value from the maximum data value. In this case, the data range is #" + max + "-" + min + "=" + range + "#.", "", "");

                // This is double division, so any fraction is kept: a range of 12 over 5 classes
                // gives a width of 2.4.
                double classWidth = range / numOfClasses;
                double rndClassWidth = classWidth;
                sh.add(classWidth.ToString(), "Find the class width by dividing the data range by the desired number of groups. In this case, #" + range + "/" + numOfClasses + "=" + classWidth + "#.", "", "");

                // The width is formatted with the invariant culture before the check, so the
                // current culture's decimal separator has no effect on the test. When ExprStr
                // reports a decimal part, the width is rounded up, so 2.4 becomes 3. Otherwise one
                // is added, so a range of 10 over 5 classes gives 2 and then 3.
                if (new ExprStr(rndClassWidth.ToString(CultureInfo.InvariantCulture)).hasDecimal())
                {
                    rndClassWidth = Math.Ceiling(classWidth);
                    sh.add(rndClassWidth.ToString(), "Round #" + classWidth + "# up to the nearest whole number. This will be the size of each group.", "", "");
                }
                else
                {
                    rndClassWidth = classWidth + 1;
                    sh.add(rndClassWidth.ToString(), "Add one to #" + classWidth + "# to get the size of each group.", "", "");
                }

                // ClassWidth calls this method with classWidthOnly set, and gets back only the
                // range and width steps.
                if (classWidthOnly) return sh;   

                // Two forms of each limit are built. lowerLimit and upperLimit hold the numbers,
                // while lowerClasses and upperClasses hold the same limits written as sums such as
                // "2+3". rowHeader collects the "lower-upper" labels that form the Class row and
                // later serve as dictionary keys for counting. Each upper limit is one less than
                // the next lower limit, so min 2 with width 3 gives the classes 2-4, 5-7 and 8-10.
                string lowerLimit = "";
                string lowerClasses = min + ",";
                string lowerSum = "";
                double classLower = min;
                string upperLimit = "";
                string upperClasses = Convert.ToString(min + (rndClassWidth - 1)) + ",";
                string upperSum = "";
                double classUpper = min + rndClassWidth - 1;
                string rowHeader = "";

                for (int i = 0; i < numOfClasses; i++)
                {
                    // The first class keeps its starting limits, min and min+width-1. Each later
                    // class adds the rounded width to both limits and records the sum it used.
                    if (i != 0)
                    {
                        lowerSum = classLower + "+" + rndClassWidth;
                        upperSum = classUpper + "+" + rndClassWidth;
                        classLower = classLower + rndClassWidth;
                        classUpper = classUpper + rndClassWidth;
                    }
                    if (i != 0 && i != numOfClasses)
                    {
                        // From the second class on, the sum expressions used to reach each limit
                        // are appended.
                        lowerClasses = lowerClasses + lowerSum + ",";
                        upperClasses = upperClasses + upperSum + ",";
                    }

                    lowerLimit = lowerLimit + classLower + ",";
                    upperLimit = upperLimit + classUpper + ",";

                    // Each label has the form "lower-upper". A negative lower limit makes the
                    // label start with '-', which is why findFrequenciesDictionary looks for the
                    // separator from index 1.
                    rowHeader = rowHeader + classLower + "-" + classUpper + ",";
                }

                #region Trimming
                // Every list above was built with a trailing comma, and that comma is removed
                // here.
                lowerLimit = lowerLimit.TrimEnd(',');
                lowerClasses = lowerClasses.TrimEnd(',');
                upperLimit = upperLimit.TrimEnd(',');
                upperClasses = upperClasses.TrimEnd(',');
                rowHeader = rowHeader.TrimEnd(',');
                #endregion

                // zeros holds numOfClasses-1 commas, which is one empty cell per class. This keeps
                // the ClassBoundaries and Frequency rows as long as the Class row before they are
                // filled in; 5 classes give ",,,,".
                string zeros = "";
                for (int i = 1; i < numOfClasses; i++)
                    zeros += ",";

                // The first table shows only the class labels. The three later steps reuse the
                // same layout and fill in the boundaries, then the tallies, then the counts. min,
                // the class count and the width are cast to decimal to build the RationalNumber
                // operands of the explanation.
                sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("Start with {0} and create {1} groups of size {2}.", 
                        new global::Solver2.Factors.RationalNumber((decimal)min),
                        new global::Solver2.Factors.RationalNumber((decimal)numOfClasses),
                        new global::Solver2.Factors.RationalNumber((decimal)rndClassWidth)),

                    new Solver2.Explanations.Explanation("{0}", "<Z>table,Class," + rowHeader + ":ClassBoundaries," + zeros + ":Frequency," + zeros + "<z>")
                });

                // Each key is a class label from rowHeader. Each value is an array of [lower
                // boundary, upper boundary, count].
                Dictionary<string, double[]> frequencies = findFrequenciesDictionary(values, rowHeader);

                var lowerBoundary = "";
                var upperBoundary = "";
                var freq = "";
                // lowerBoundary collects boundary labels such as "1.5-4.5", upperBoundary collects
                // the counts from item.Value[2], and freq collects the tally marks. Each string
                // gets a comma only before its second and later entries.
                foreach (var item in frequencies)
                {
                    lowerBoundary += (lowerBoundary == "" ? item.Value[0] + "-" + item.Value[1] : ("," + item.Value[0] + "-" + item.Value[1]));
                    upperBoundary += (upperBoundary == "" ? item.Value[2].ToString() : ("," + item.Value[2]));

                    freq += freq == "" ? "" : ",";
                    // The count is stored as a double and is cast to int for TallyLiteral, which
                    // renders it in solver format for the tally row.
                    freq += new TallyLiteral((int)item.Value[2], null, null).ToSolverFormat();
                }

                // The 0.5 shown here is the same offset that findFrequenciesDictionary applies, so
                // class 2-4 has the boundaries 1.5-4.5.
                sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("Determine the class boundaries by subtracting {0} from the lower class limit and by adding {0} to the upper class limit.", "0.5"),
                    new Solver2.Explanations.Explanation("{0}", "<Z>table,Class," + rowHeader + ":ClassBoundaries," + lowerBoundary + ":Frequency," + zeros + "<z>")
                });

                sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("Draw a tally mark next to each class for each value that is contained within that class."),
                    new Solver2.Explanations.Explanation("{0}", "<Z>table,Class," + rowHeader + ":ClassBoundaries,"+lowerBoundary+":Frequency," + freq + "<z>")
                });

                // This last table shows numeric counts in place of tally marks. RelativeFrequency
                // passes the last result of this holder on to FrequencyDistOper.
                sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("Count the tally marks to determine the frequency of each class."),
                    new Solver2.Explanations.Explanation("{0}", "<Z>table,Class," + rowHeader + ":ClassBoundaries,"+lowerBoundary+":Frequency," + upperBoundary + "<z>"),
                });
            }
            else
            {
                // Ungrouped fallback. Each distinct value, keyed by its invariant-culture text,
                // gets one '|' for each occurrence, found by scanning the whole list again, so the
                // work grows with the square of the item count. SortedDictionary orders the keys
                // as strings, so "10" comes before "9".
                SortedDictionary<string, Collection<string>> dict = new SortedDictionary<string, Collection<string>>();
                Collection<double> col = ListTxt.ItemsDouble;
                foreach (double d in col)
                {
                    if (!dict.ContainsKey(d.ToString(CultureInfo.InvariantCulture)))
                    {
                        dict.Add(d.ToString(CultureInfo.InvariantCulture), new Collection<string>());

                        foreach (double dupl in col)
                        {
                            // Values are compared as exact doubles, so values that differ only in
                            // their last bits count as separate items.
                            if (d == dupl)
                                dict[d.ToString(CultureInfo.InvariantCulture)].Add("|");
                        }
                    }
                }

                string headers = "";
                string times = "";
                foreach (string c in dict.Keys)
                {
                    headers += c + ",";
                    // Only the number of marks is used, so the '|' strings act as counters.
                    times += dict[c].Count + ",";
                }

                headers = headers.TrimEnd(',');
                times = times.TrimEnd(',');

                // The table has an Item row of distinct values and a Frequency row of counts, in
                // the same order.
                string frequencyTable = "<Z>table,Item," + headers + ":Frequency," + times + "<z>";
                // When the class count was estimated, the distinct-value count quoted here is the
                // number that made NumOfClasses return 0 (five or fewer).
                sh.add(frequencyTable, "Since the number of items in the data (#" + ListTxt.CountDataNoDuplicates() + "#) is too small to be arranged in a set of classes, it is easier to list the items with their related frequencies.", "", "");
            }

            return sh;
        }

        /// <summary>
        /// Finds the frequencies.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="classesSaparatedByComma">The classes saparated by comma.</param>
        /// <returns>StepHolder.</returns>
        StepHolder findFrequencies(Collection<double> values, string classesSaparatedByComma)
        {
            // Builds a walkthrough of the tally, one value at a time. Classes are parsed from
            // "lower-upper" labels, each value is checked against every class in order, and after
            // every hit the whole tally row is rendered again into a table step. The final
            // frequencies come from counting '|' characters in the last tally row.
            StepHolder sh = new StepHolder();

            Collection<double> lowerBoundaries = new Collection<double>();
            Collection<double> upperBoundaries = new Collection<double>();
            Dictionary<string, TallyLiteral> tallies = new Dictionary<string, TallyLiteral>();

            foreach (string c in classesSaparatedByComma.Split(','))
            {
                // Each limit is read from the text before and after the first '-', so the labels
                // are expected as two non-negative numbers such as "2-4".
                lowerBoundaries.Add(new ExprStr(c.Split('-')[0]).toDecimal());
                upperBoundaries.Add(new ExprStr(c.Split('-')[1]).toDecimal());
                // Dictionary.Add throws ArgumentException on a duplicate key, so each class label
                // must be unique.
                tallies.Add(c, new TallyLiteral(0, null, null));
            }

            StepHolder values_sh = new StepHolder();
            // place counts tally hits rather than positions in the list, and it advances once for
            // each class a value falls into.
            int place = 1;
            string tallyTable = "";
            string tally = "";
            foreach (double value in values)
            {
                for (int i = 0; i < lowerBoundaries.Count; i++)
                {
                    // Both limits are inclusive. A value is tallied in every class whose range
                    // contains it, and a value outside all classes gets no tally and no step.
                    if (value >= lowerBoundaries[i] && value <= upperBoundaries[i])
                    {
                        string keyForTallies = classesSaparatedByComma.Split(',')[i];
                        tallies[keyForTallies] = tallies[keyForTallies].AddOne(null);

                        values_sh.add("The " + place + "th value " + value + " is within the class range " + keyForTallies,
                            "#" + value + "# is within the class #" + keyForTallies + "#, which means that we can add a frequency tally #|# next to the class #" + keyForTallies + "#.", "", "");

                        tally = "";
                        int c = 0;
                        // Tallies are written in the dictionary's enumeration order, with a comma
                        // between each pair and none after the last. They are placed under the
                        // header order taken from classesSaparatedByComma.
                        foreach (TallyLiteral t in tallies.Values)
                        {
                            c++;
                            if (c == tallies.Count)
                                tally += t.ToSolverFormat();
                            else
                                tally = tally + t.ToSolverFormat() + ",";
                        }

                        tallyTable = "<Z>table,Class," + classesSaparatedByComma + ":Tally," + tally + "<z>";
                        values_sh.add(tallyTable, "Add a tally next to class #" + keyForTallies + "#.", "", "");
                        place++;
                    }
                }
            }

            // tallyTable still holds the last table rendered, and it is repeated as the closing
            // step. If no value fell into any class, it is an empty string.
            values_sh.add(tallyTable, "When all the data is processed, the frequency tally table will be set.", "", "");

            // The per-value steps are merged under one summary step, so the detailed walkthrough
            // sits beneath a single heading.
            sh.merge(values_sh, "Draw a tally next to each class for each value that is contained with in the class range.");

            // The frequency of a class is the number of '|' characters in its tally's solver text.
            // For each comma-separated entry, the number of pieces after splitting on '|' minus
            // one equals that count. An empty tally string gives a single 0.
            string freqStr =tally.Split(',').Aggregate("",(current,t)=> current + Convert.ToString(t.Split('|').Length - 1) + ",");
            
            freqStr = freqStr.TrimEnd(',');
            
            string frequencyTable = "<Z>table,Class," + classesSaparatedByComma + ":Frequency," + freqStr + "<z>";
            // The displayed sum turns the comma list into a '+' expression, so "2,3,1" over six
            // values reads "2+3+1=6".
            sh.add(frequencyTable, "Count the frequency tallies for each class to find the frequencies. The sum of frequencies (tallies) should equal to the number of data. In this case, #" + freqStr.Replace(",", "+") + "=" + values.Count + "#, which is the number of given data.", "", "");
            return sh;
        }

        /// <summary>
        /// Finds the frequencies dictionary.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="classesSaparatedByComma">The classes saparated by comma.</param>
        /// <returns>Dictionary&lt;System.String, System.Double[]&gt;.</returns>
        Dictionary<string, double[]> findFrequenciesDictionary(Collection<double> values, string classesSaparatedByComma)
        {
            // Each label "lower-upper" becomes the array [lower-0.5, upper+0.5, 0], so class 2-4
            // covers 1.5 to 4.5. The search for '-' starts at index 1 so that a leading minus sign
            // is not taken as the separator: "-3-1" splits into -3 and 1, and "-5--3" into -5 and
            // -3. A duplicate label makes Add throw.
            Dictionary<string, double[]> dict = new Dictionary<string, double[]>();
            foreach (string c in classesSaparatedByComma.Split(','))
            {
                int sep = c.IndexOf('-', 1);
                dict.Add(c, new double[] { new ExprStr(c.Substring(0, sep)).toDecimal() - 0.5, new ExprStr(c.Substring(sep + 1)).toDecimal() + 0.5, 0 });
            }

            foreach (double value in values)
            {
                foreach (var item in dict)
                {
                    // Counting uses the widened boundaries and includes both ends, so a value
                    // exactly on a shared boundary such as 4.5 is counted in both neighbouring
                    // classes. item.Value is the array stored in the dictionary, so incrementing
                    // its third slot updates the count in place.
                    if (value >= item.Value[0] && value <= item.Value[1])
                    {
                        item.Value[2]++;
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Nums the of classes.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int NumOfClasses()
        {
            // The threshold uses the number of distinct values, while the estimate uses all items
            // including repeats. Five or fewer distinct values give 0, which
            // CreateGroupedFreqDistTable treats as too few to group. Example: 12 items with 8
            // distinct values give 1+3.322*log10(12)≈4.59, which rounds to 5.
            int numOfData = ListTxt.CountDataNoDuplicates();
            int withDupl = ListTxt.CountDataIncludingDuplicates();

            double d;
            if (numOfData <= 5)
                d = 0;
            else
                d = 1.0 + 3.322 * Math.Log10(withDupl);
            // Math.Round defaults to banker's rounding, so an exact .5 goes to the even integer
            // before Convert.ToInt32 turns it into an int.
            return Convert.ToInt32(Math.Round(d));
        }

        /// <summary>
        /// Ranges this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Range()
        {
            StepHolder sh = new StepHolder();

            // This is the same min and max scan as in CreateGroupedFreqDistTable, and values[0]
            // seeds both, so the list must not be empty. The step result uses invariant
            // formatting, while the numbers in the explanation use the current culture.
            Collection<double> values = ListTxt.ItemsDouble;
            double max = values[0];
            double min = values[0];
            foreach (double v in values)
            {
                if (v > max)
                    max = v;

                if (v < min)
                    min = v;
            }

            double range = max - min;
            sh.add(range.ToString(CultureInfo.InvariantCulture), "Subtract the minimum data value from the maximum data value to find the data range. In this case, the data range is #"+max+"-"+min+"="+range+"#.", "", "");

            return sh;
        }

        /// <summary>
        /// Relatives the frequency.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder RelativeFrequency()
        {
            // The parameterless form shows relative frequencies as fractions or decimals rather
            // than percentages.
            return RelativeFrequency(false);
        }

        /// <summary>
        /// Relatives the frequency.
        /// </summary>
        /// <param name="showPercentage">if set to <c>true</c> [show percentage].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder RelativeFrequency(bool showPercentage)
        {
            StepHolder sh = new StepHolder();

            // The table is built with an estimated class count, so data with five or fewer
            // distinct values produce the ungrouped item table instead of classes.
            sh.merge(CreateGroupedFreqDistTable());
            // The last result of the table steps, with any surrounding '#' removed, is the
            // "<Z>table,...<z>" string that FrequencyDistOper parses. The two classes therefore
            // share that table layout.
            FrequencyDistOper fdo = new FrequencyDistOper(sh.last.TrimStart('#').TrimEnd('#'), ProbInfo);
            sh.merge(fdo.relativeFrequency(showPercentage));

            return sh;
        }

        public StepHolder PercentageFrequency()
        {
            StepHolder sh = new StepHolder();
            // This follows the same path as RelativeFrequency with showPercentage set, so the
            // percentages are produced by FrequencyDistOper.
            sh.merge(RelativeFrequency(true));
            return sh;
        }

        public StepHolder ClassWidth()
        {
            StepHolder sh = new StepHolder();

            // Builds the formula (Maximum - Minimum)/Classes = Range/Classes as node trees, for
            // display only. The numbers come from CreateGroupedFreqDistTable(true), which stops
            // after the step with the rounded width.
            global::Solver2.Operators.BinaryOperators.Fraction f = new global::Solver2.Operators.BinaryOperators.Fraction(new global::Solver2.Operators.BinaryOperators.Addition(new WordLiteral("Maximum Data Value"), new WordLiteral("Minimum Data Value").Negate()),
                                                     new WordLiteral("Number of Classes"));
            global::Solver2.Node n = new global::Solver2.Operators.BinaryOperators.Fraction(new WordLiteral("Range of Data"), new WordLiteral("Number of Classes"));
            global::Solver2.Node n3 = new Equality(f, n);

            sh.add(new ProbStep()
            {
                new Solver2.Explanations.Explanation("The class width can be found by finding the difference of the maximum data value and the minimum data value (range of data) divided by the number of classes."),
                new Solver2.Explanations.Explanation("{0}", n3)
            });

            // The estimated class count is used here, so data with too few distinct values produce
            // the ungrouped item table rather than a width.
            sh.merge(CreateGroupedFreqDistTable(true));

            return sh;
        }

        /// <summary>
        /// Returns the mean of the set of data.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Mean()
        {
            StepHolder sh = new StepHolder();

            // The simplification steps from the base class come first. ListTxt.Str is then written
            // as a sum over the count: "1,-2,3" becomes "1+-2+3", then "(1-2+3)/3" after the sign
            // replacements.
            sh.merge(Simplify());
            string s = "(" + ListTxt.Str.Replace(",", "+").Replace("+-", "-").Replace("++", "+") + ")/" + ListTxt.ItemsExprStr.Count;
            sh.add(s, "The mean of a set of numbers is the sum divided by the number of terms.", "", "");

            // The exact simplification steps are shown first. toDecimalStr then gives the decimal
            // quotient as a separate "Divide." step.
            sh.merge(new PolyOper(s, ProbInfo).simplify(false));
            s = new PolyStr(s).toDecimalStr();
            sh.add(s, "Divide.", "", "");

            // The rounding precision follows the item with the fewest decimal places, plus one.
            // The 10000 is appended so that Min has a value even when the list is empty. Example:
            // if the items count 1, 2 and 0 places, the mean is rounded to 0+1=1 place.
            int mostPrecise = ListTxt.ItemsExprStr.Select(expr => expr.countDecimalPlaces).Concat(new[] { 10000 }).Min();
            mostPrecise++;
            s = new ExprStr(s).roundToSpecificDecimalPlace(mostPrecise);
            // When ExprStr finds no decimal part, ".0" is appended, so a mean of 4 is shown as
            // 4.0.
            if (!new ExprStr(s).hasDecimal())
                s += ".0";
            sh.add(s, "The mean should be rounded to one more decimal place than the original data. If the original data were mixed, round to one decimal place more than the least precise.", "", "");

            return sh;
        }

        /// <summary>
        /// Returns the geometric mean of the set of data.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder GeomMean()
        {
            StepHolder sh = new StepHolder();

            // Any negative item ends the method with a single message step. Zero items are not
            // excluded.
            if (!ListTxt.HasNegativeNumber())
            {
                sh.merge(Simplify());
                string s = ListTxt.Str.Replace(",", "*");
                // Items are joined with '*' and wrapped as "~;n;(...)~", where n is the number of
                // '*' plus one, which is the item count. The items "2,8" give "~;2;(2*8)~".
                sh.add("~;" + Convert.ToString(1 + new ExprStr(s).charCount("*")) + ";(" + s + ")~", "The geometric mean of a set of numbers is the #nth# root of the product of each terms, where #n# is the number of terms in the set.", "", "");//item count
                sh.merge(new PolyOper(sh.last, ProbInfo).simplify(false));

                //for the case of nth roots where there is no exact answer
                ExprStr es = sh.toExprStr();
                // es is built from the whole holder after simplification. An approximation step is
                // added only when a radical remains, but the rounding below always starts from the
                // decimal form.
                if (es.hasRadical)
                {
                    sh.add(es.toDecimalStr(), "Approximate the result.", "", "");
                }

                // This is the same precision rule as in Mean: the fewest decimal places among the
                // items, plus one.
                int mostPrecise = ListTxt.ItemsExprStr.Select(expr => expr.countDecimalPlaces).Concat(new[] { 10000 }).Min();
                mostPrecise++;
                string s2 = new ExprStr(es.toDecimalStr()).roundToSpecificDecimalPlace(mostPrecise);
                if (!new ExprStr(s2).hasDecimal())
                    s2 += ".0";
                sh.add(s2, "The geometric mean should be rounded to one more decimal place than the original data. If the original data were mixed, round to one decimal place more than the least precise.", "", "");
            }
            else
            {
                sh.add("Cannot find the geometric mean", "It is impossible to calculate the geometric mean with negative numbers.", "", "");
            }

            return sh;
        }

        /// <summary>
        /// Finds the rms.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder RmsMean()
        {
            StepHolder sh = new StepHolder();

            sh.merge(Simplify());
            // Each item becomes "+(x)^+2^", the sum is divided by the item count written with
            // ".0", and the whole is wrapped in "~;2;(...)~". The items 3 and 4 give
            // "~;2;((+(3)^+2^+(4)^+2^)/2.0)~", the square root of (9+16)/2=12.5.
            string s = ListTxt.ItemsExprStr.Aggregate("~;2;((", (current, s2) => current + "+(" + s2.str + ")^+2^");
            s += ")/" + ListTxt.ItemsExprStr.Count + ".0)~";
            sh.add(new ProbStep()
            {
                new Solver2.Explanations.Explanation("The quadratic mean (rms) of a set of numbers is the sum divided by the number of terms."),
                new Solver2.Explanations.Explanation("{0}", s)
            });
            StepHolder temp_sh = new PolyOper(s, ProbInfo).simplify(false);
            // The simplification steps are grouped under one "Simplify the result." step before
            // merging.
            temp_sh.CreateMoreSteps("Simplify the result.");
            sh.merge(temp_sh);

            return sh;
        }

        /// <summary>
        /// Skews this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Skew()
        {
            // startPoly is set before each merge to label the merged steps: "<Z>mu<z>=" for the
            // mean and "Median=" for the median. It is then cleared so that the verdict step
            // carries no label.
            StepHolder sh = new StepHolder() { startPoly = "<Z>mu<z>=" };
            StepHolder mean_sh = Mean();
            sh.merge(mean_sh);
            string mean = mean_sh.last;

            sh.startPoly = "Median=";
            // Median(true) calls Arrange, which leaves ListTxt sorted for any later call on this
            // instance.
            StepHolder median_sh = Median(true);
            sh.merge(median_sh);
            string median = median_sh.last;
            sh.startPoly = "";

            // Both last results are parsed with Double.Parse in the current culture, so they must
            // be plain decimal text. Example: 1,2,9 gives a mean of 4.0 and a median of 2, so the
            // set is reported as positively skewed.
            if (Double.Parse(mean) > Double.Parse(median))
            {
                sh.add("Positively Skewed", "Since the mean is greater than the median, the data set is positively skewed.", "", "");
            }
            else if (Double.Parse(median) > Double.Parse(mean))
            {
                sh.add("Negatively Skewed", "Since the median is greater than the mean, the data set is negatively skewed.", "", "");
            }
            else
            {
                sh.add("Symmetric", "Since the mean is equal to the median, the data set is symmetric.", "", "");
            }

            return sh;
        }

        /// <summary>
        /// Variances this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Variance()
        {
            StepHolder sh = new StepHolder() { startPoly = "<U>over,x<u>=" };
            StepHolder mean_sh = Mean();
            // avg is the rounded mean with every '+' removed before it is placed into each squared
            // difference.
            string avg = mean_sh.last.Replace("+", "");
            sh.merge(mean_sh);
            sh.startPoly = "";

            // This display formula uses n-1, the sample variance. The expression built below
            // follows it.
            string line = "s^2^=<A>sum,i=1,n,([x「i」-x「avg」]^+2^)/(n-1)<a>";
            sh.add(line, "Setup the formula for variance.  The variance of a set of values is a measure of the spread of its values.", "", "");

            // Each item becomes "+[x-avg]^+2^". Items 2 and 4 with mean 3.0 give
            // "+[2-3.0]^+2^+[4-3.0]^+2^", which the next line divides by "(2-1)".
            string squaredSenteces = ListTxt.Str.Split(',').Aggregate("",(current,se)=> current + "+[" + se + "-" + avg + "]^+2^");

            sh.startPoly = "s=";
            line = "(" + squaredSenteces + ")/(" + ListTxt.Str.Split(',').Length + "-1)";
            sh.add(line, "Setup the formula for variance for this set of numbers.", "", "");

            // mean_sh is reused to hold the simplification steps of the variance expression.
            mean_sh = new PolyOper(line, ProbInfo).simplify(false);
            mean_sh.CreateMoreSteps("Simplify the result.");
            sh.merge(mean_sh);

            sh.startPoly = "s^2^APPROX";
            // The simplified result is converted to decimal, parsed in the current culture and
            // rounded to 4 places, so 2.666… is shown as 2.6667.
            sh.add(Convert.ToString(Math.Round(double.Parse(new ExprStr(mean_sh.last).toDecimalStr()), 4)), "Approximate the result.", "", "");
            return sh;
        }

        /// <summary>
        /// Medians the specified arrange.
        /// </summary>
        /// <param name="arrange">if set to <c>true</c> [arrange].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder Median(bool arrange)
        {
            StepHolder sh = new StepHolder();
            string s = "";
            // With arrange set, the sorting step is shown and Arrange replaces ListTxt with the
            // sorted list. ArrangeArray sorts on its own either way, so the middle items always
            // come from sorted order. The list needs at least one item.
            if (arrange)
            {
                sh.merge(Arrange());
            }

            ArrayList sorted = ArrangeArray();
            if (sorted.Count % 2 == 0)
            {
                // For an even count, integer division gives the upper middle index. With 6 items,
                // i = 3, and the median averages sorted[2] and sorted[3].
                int i = Convert.ToInt32(Math.Floor(Convert.ToDouble((sorted.Count) / 2)));
                // The upper middle item is wrapped in parentheses so that a negative value keeps
                // its sign. The middle items -1 and 3 give "(-1+(3))/2".
                s = "(" + Convert.ToString(sorted[i - 1]) + "+(" + Convert.ToString(sorted[i]) + "))/2";
                sh.add(s, "The median is the middle term in the arranged data set. In the case of an even number of terms, the median is the average of the two middle terms.", "", "");

                sh.merge(new PolyOper(s, ProbInfo).simplify(false));
                // The simplified form, such as 5/2, is the last result. It is then converted to a
                // decimal, 2.5, as a separate step.
                s = new ExprStr(sh.last).toDecimalStr();
                sh.add(s, "Convert the median #" + sh.last + "# to decimal.", "", "");
            }
            else
            {
                // For an odd count, integer division gives the middle index: 5 items give i=2, the
                // third item. That item's text is returned unchanged.
                int i = Convert.ToInt32(Math.Floor(Convert.ToDouble((sorted.Count) / 2)));
                s = Convert.ToString(sorted[i]);
                sh.add(s, "The median is the middle term in the arranged data set.", "", "");
            }

            return sh;
        }

        /// <summary>
        /// Modes this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Mode()
        {
            StepHolder sh = new StepHolder();

            // The list is simplified before counting, and the counts are keyed by the text from
            // replaceFrontPlus. Values are compared by that text, not numerically.
            sh.merge(Simplify());

            // occurences maps each value's text to its count. The first sighting stores 1, and
            // later sightings read the stored count back and increment it.
            Hashtable occurences = new Hashtable();
            int max = 0;
            string modes = "";
            foreach (ExprStr s in ListTxt.ItemsExprStr)
            {
                if (occurences[s.replaceFrontPlus()] == null)
                {
                    occurences[s.replaceFrontPlus()] = 1;
                }
                else
                {
                    occurences[s.replaceFrontPlus()] = Convert.ToInt32(occurences[s.replaceFrontPlus()]) + 1;
                }
                // max tracks the highest count during the same pass, so no second scan is needed
                // to find it.
                if (Convert.ToInt32(occurences[s.replaceFrontPlus()]) > max)
                {
                    max = Convert.ToInt32(occurences[s.replaceFrontPlus()]);
                }
            }

            // Every value whose count equals max is a mode. Hashtable key order is unspecified, so
            // tied modes are listed in no fixed order.
            foreach (string s in occurences.Keys)
            {
                if (Convert.ToInt32(occurences[s]) == max)
                {
                    modes += s + ",";
                }
            }
            modes = modes.TrimEnd(',');

            // "No mode" is reported only when every item occurs exactly once: 1,2,3 has three
            // modes of count 1 and three items. If all values tie at a higher count, as in
            // 1,1,2,2, both are listed as modes.
            if (modes.Split(',').Length == ListTxt.ItemsExprStr.Count && max == 1)
            {
                sh.add("No mode", "The mode is the element that occurs most in the data set.  In this case, all elements occur only once, so there is no mode.", "", "");
            }
            else
            {
                sh.add(modes, "The mode is the element that occurs most in the data set.  In this case, #" + modes + "# occurs #" + max + "# times.", "", "");
            }
            return sh;
        }

        /// <summary>
        /// Standards the dev.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder StandardDev()
        {
            StepHolder sh = new StepHolder();
            StepHolder temp_sh = new StepHolder();
            string formula = null;

            // The mean steps are grouped under "Find the mean." and labelled with the x-bar
            // prefix. avg drops every '+' before it goes into the squared terms.
            sh.startPoly = "<U>over,x<u>=";
            temp_sh.merge(Mean());
            temp_sh.CreateMoreSteps("Find the mean.");
            string avg = temp_sh.last.Replace("+", "");
            
            sh.merge(temp_sh);
            sh.startPoly = "";

            StepHolder values_sh = new StepHolder();
            string valuesStr = "";

            foreach (string s in ListTxt.Str.Split(','))
            {
                // Each item is simplified on its own. When simplification yields an empty last
                // result, a direct decimal conversion step is shown instead. valuesStr collects
                // the decimal forms only for the summary step.
                if (new PolyOper(s, ProbInfo).simplify(false).last == "")
                    values_sh.add(new ExprStr(s).toDecimalStr(), "Convert #" + s + "# to a decimal value.", "", "");
                else
                    values_sh.merge(new PolyOper(s, ProbInfo).simplify(false));

                valuesStr += new ExprStr(s).toDecimalStr() + ",";
            }

            values_sh.add(valuesStr.TrimEnd(','), "The simplified values are #" + valuesStr.TrimEnd(',') + "#.", "", "");
            sh.merge(values_sh, "Simplify each value in the list.");

            // This display formula shows the sample standard deviation with n-1. The expression
            // built below follows it.
            formula = "<Z>sigma<z>=<A>sum,i=1,n,~(([x「i」-x「avg」]^+2^)/(n-1))~<a>";
            sh.add(formula, "Setup the formula for standard deviation.  The standard deviation of a set of values is a measure of the spread of its values.", "", "");

            string stra = "";
            // The terms use ItemsDouble, so each value appears in default double formatting, as in
            // "+[2-3.0]^+2^".
            foreach (double u in ListTxt.ItemsDouble)
            {
                stra = stra + "+[" + u + "-" + avg + "]^+2^";
            }

            sh.startPoly = "<Z>sigma<z>=";
            // This is the square root of the sum of squared differences over (n-1). For 2 and 4
            // with mean 3.0 that is sqrt(2/1)≈1.414.
            formula = "+~;2;((" + stra + ")/(" + ListTxt.Str.Split(',').Length + "-1))~";
            sh.add(formula, "Setup the formula for standard deviation for this set of numbers.", "", "");

            temp_sh = new PolyOper(formula, ProbInfo).simplify(false);
            temp_sh.CreateMoreSteps("Simplify the result.");
            sh.merge(temp_sh);
            sh.startPoly = "";

            //find most precise decimal place
            int mostPrecise = 10000;
            // This uses the same precision rule as Mean, written as a loop: the fewest decimal
            // places among the items, plus one. 10000 remains only when the list is empty.
            foreach (ExprStr expr in ListTxt.ItemsExprStr)
            {
                int temp = expr.countDecimalPlaces;
                if (temp < mostPrecise)
                    mostPrecise = temp;
            }

            mostPrecise++;
            // The simplified result is converted to decimal and rounded. ".0" is appended when
            // ExprStr finds no decimal part.
            string s2 = new ExprStr(new ExprStr(temp_sh.last).toDecimalStr()).roundToSpecificDecimalPlace(mostPrecise);
            if (!new ExprStr(s2).hasDecimal())
                s2 += ".0";

            sh.add(s2, "The standard deviation should be rounded to one more decimal place than the original data. If the original data were mixed, round to one decimal place more than the least precise.", "", "");

            return sh;
        }

        /// <summary>
        /// Arranges the array.
        /// </summary>
        /// <returns>ArrayList.</returns>
        public ArrayList ArrangeArray()
        {
            // Each item gets a double sort key. Mixed numbers go through MixedNumber, items with
            // an absolute value are simplified first, and all others use toDecimal.
            ArrayList sorted = new ArrayList();

            Dictionary<int, double> sortKeys = new Dictionary<int, double>();
            Dictionary<int, string> texts = new Dictionary<int, string>();
            int i = 0;
            foreach (ExprStr s in ListTxt.ItemsExprStr)
            {
                double d;
                if (s.isMixedNumber())
                    d = new MixedNumber(s.str, ProbInfo).toDecimal();
                else if (s.hasABS)
                    d = new ExprStr(new PolyOper(s.str, ProbInfo).simplify(false).last).toDecimal();
                else
                    d = s.toDecimal();

                // The keys are indexed by original position, so the item texts can be returned in
                // sorted order.
                sortKeys.Add(i, d);
                texts.Add(i, s.str);
                i++;
            }

            // OrderBy is a stable sort, so equal values keep their input order. The list returned
            // holds the original item texts, not the numeric keys.
            foreach (KeyValuePair<int, double> kvp in sortKeys.OrderBy(kvp => kvp.Value))
            {
                sorted.Add(texts[kvp.Key]);
            }

            return sorted;
        }

        /// <summary>
        /// Order expression in a expression from small to large.
        /// </summary>
        /// <returns></returns>
        public StepHolder Arrange()
        {
            StepHolder sh = new StepHolder();

            string s = "";

            // The sorted texts are joined with commas, with no leading comma before the first.
            foreach (object item in ArrangeArray())
            {
                s = s + (s == "" ? item : "," + item);
            }

            sh.add(s, "Arrange the terms in ascending order.", "", "");

            // ListTxt is replaced with the sorted list, so every later call on this instance sees
            // ascending data. Minimum, Maximum and the quartile methods read this joined text back
            // from the step's result.
            ListTxt = new ListStr(s, true);
            return sh;
        }

        /// <summary>
        /// Finds the domain and range when relationOnly is set to false. Determine whether the given relation is a function when relationOnly is set to true.
        /// </summary>
        /// <param name="relationOnly">if set to <c>true</c> [relation only].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder DomainRange(bool relationOnly)
        {
            StepHolder sh = new StepHolder();

            string domain = "";
            string range = "";
            // domainH and rangeH count each x and y text, so that each value enters the domain and
            // range strings once, in first-seen order. functionH maps each x text to the y of the
            // last pair with that x.
            Hashtable domainH = new Hashtable();
            Hashtable rangeH = new Hashtable();
            Hashtable functionH = new Hashtable();
            bool isFunction = false;
            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("");

            foreach (ExprStr es in ListTxt.ItemsExprStr)
            {
                PointStr ps = new PointStr(es.str);
                // Setting the counts to 0 here makes the first increment in the next loop yield 1,
                // which marks a first appearance.
                domainH[ps.X.str] = 0;
                rangeH[ps.Y.str] = 0;
                functionH[ps.X.str] = ps.Y.str;
            }

            foreach (ExprStr es in ListTxt.ItemsExprStr)
            {
                PointStr ps = new PointStr(es.str);

                // A pair whose y text differs from the y stored for its x means that one x has two
                // outputs. The flag is then set and the explanation names both y values; the
                // branch below reports "not a function" when the flag is set. With (1,2),(1,3),
                // the stored y for 1 is 3, so the pair (1,2) is flagged. Values are compared as
                // text.
                if (Convert.ToString(functionH[ps.X.str]) != ps.Y.str)
                {
                    isFunction = true;
                    exp = new Solver2.Explanations.Explanation("Since {0} produces {1} and {2}, the relation {3} is not a function.",
                       "x=" + ps.X.str, "y=" + ps.Y.str, "y=" + Convert.ToString(functionH[ps.X.str]), global::Solver2.Parser.SolverParser.MakeNode(ListTxt.SolverFormatStr));
                }

                // The count is incremented after the check, and the value is appended only when
                // its count reaches 1.
                domainH[ps.X.str] = Convert.ToInt32(domainH[ps.X.str]) + 1;
                if (Convert.ToInt32(domainH[ps.X.str]) == 1)
                    domain = domain + ps.X.str + ",";

                rangeH[ps.Y.str] = Convert.ToInt32(rangeH[ps.Y.str]) + 1;
                if (Convert.ToInt32(rangeH[ps.Y.str]) == 1)
                    range = range + ps.Y.str + ",";
            }

            domain = domain.TrimEnd(',');
            range = range.TrimEnd(',');

            if (relationOnly)
            {
                if (!isFunction)
                {
                    sh.add(new ProbStep() { 
                        new Solver2.Explanations.Explanation("Since there is one value of {0} for every value of {1} in {2}, this relation is a function.", "y", "x", global::Solver2.Parser.SolverParser.MakeNode(ListTxt.SolverFormatStr)),
                        new Solver2.Explanations.Explanation("The relation is a function.")
                    });
                }
                else
                {
                    sh.add(new ProbStep() { 
                        exp,
                        new Solver2.Explanations.Explanation("The relation is not a function.")
                    });
                }
            }
            else
            {
                // The domain and range are shown as sets in the order each value first appeared.
                sh.add(new ProbStep() { 
                    new Solver2.Explanations.Explanation("The domain is the set of all the values of {0}. The range is the set of all the values of {1}.", "x", "y"),
                    new Solver2.Explanations.Explanation("Domain:{0}", "<Z>SET," + domain + "<z>"),
                    new Solver2.Explanations.Explanation("Range:{0}", "<Z>SET," + range + "<z>")
                });
            }

            return sh;
        }

        public StepHolder Inverse()
        {
            StepHolder sh = new StepHolder();

            StepHolder temp_sh = new StepHolder();
            // The function test runs first, and its last result is searched for the phrase "is not
            // a function", so that wording in DomainRange controls which branch runs here.
            temp_sh.merge(DomainRange(true));
            sh.merge(temp_sh);

            if (!temp_sh.last.Contains("is not a function"))
            {
                string inverse = "";
                string toGraph = null;

                // toGraph lists the original pairs and then the swapped ones, all separated by
                // '_'. The pairs (1,2),(3,4) give "(1,2)_(3,4)_(2,1)_(4,3)".
                toGraph = ListTxt.Str.Replace("),(", ")_(");
                toGraph = toGraph + "_";

                foreach (ExprStr es in ListTxt.ItemsExprStr)
                {
                    PointStr ps = new PointStr(es.str);
                    // The inverse swaps x and y in each pair and keeps the input order.
                    inverse = inverse + "(" + ps.Y.str + "," + ps.X.str + "),";
                    toGraph = toGraph + "(" + ps.Y.str + "," + ps.X.str + ")_";
                }
                inverse = inverse.TrimEnd(',');
                toGraph = toGraph.TrimEnd('_');

                sh.add(inverse, "Use the definition of the inverse of a function to find the inverse of the set.  The inverse is found by swapping the values of #x# and #y# in each ordered pair.", "", "");
                sh.graphInput = toGraph;
            }
            else
            {
                // This message is used whenever the phrase check above finds the relation is not a
                // function.
                sh.add("No inverse can be found", "The relation #" + ListTxt.Str + "# is not a function, so there is no inverse can be found.", "", "");
            }

            return sh;
        }

        /// <summary>
        /// Finds the minimum. (Sort the numbers if parameter "arrange" is true)
        /// </summary>
        /// <param name="arrange">if set to <c>true</c> set will be arranged.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder Minimum(bool arrange)
        {
            StepHolder sh = new StepHolder();
            // Arrange always runs, so ListTxt is sorted even when arrange is false. The flag only
            // decides whether its steps are shown.
            StepHolder temp = Arrange();
            string s = temp.last;
            if (arrange)
                sh.merge(temp, "Arrange the set of data in ascending order.");

            // The first comma-separated entry of the sorted text is the minimum.
            string minString = s.Split(',')[0];
            sh.add(minString, "The minimum value is the smallest value in the arranged data set.", "", "");

            return sh;
        }

        /// <summary>
        /// Finds the maximum. (Sort the numbers if parameter "arrange" is true)
        /// </summary>
        /// <param name="arrange">if set to <c>true</c> set will be arranged.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder Maximum(bool arrange)
        {
            StepHolder sh = new StepHolder();
            // As in Minimum, Arrange always runs and sorts ListTxt. The flag only decides whether
            // its steps are shown.
            StepHolder temp = Arrange();
            string s = temp.last;
            if (arrange)
                sh.merge(temp, "Arrange the set of data in ascending order.");

            string[] split = s.Split(',');
            // The last comma-separated entry of the sorted text is the maximum.
            string maxString = split[split.Length - 1];
            sh.add(maxString, "The maximum value is the largest value in the arranged data set.", "", "");

            return sh;
        }

        /// <summary>
        /// Finds the mid range number in a set of numbers.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder MidRange()
        {
            StepHolder sh = new StepHolder();

            // The formula step comes first. The maximum and minimum steps are collected in maxSh
            // and minSh only for their results, and are not merged into sh.
            sh.add(new ProbStep() { 
                new Solver2.Explanations.Explanation("The mid-range or mid-extreme of a set of statistical data values is the average of the maximum and minimum values."),
                new Solver2.Explanations.Explanation("{0}", new Solver2.Operators.BinaryOperators.Equality(new WordLiteral("Mid-Range"), new global::Solver2.Operators.BinaryOperators.Fraction(new global::Solver2.Operators.BinaryOperators.Addition(new WordLiteral("Maximum"), new WordLiteral("Minimum")), 2))),
            });

            StepHolder maxSh = new StepHolder();
            maxSh.merge(Maximum(true));
            maxSh.CreateMoreSteps("Find the maximum value in the data set. In this case, the maximum value is #" + maxSh.last + "#.");

            StepHolder minSh = new StepHolder();
            minSh.merge(Minimum(true));
            minSh.CreateMoreSteps("Find the minimum value in the data set. In this case, the minimum value is #" + minSh.last + "#.");

            sh.add(new ProbStep() { 
                new Solver2.Explanations.Explanation("Substitute the values of maximum ({0}) and minimum ({1}) into the equation.", maxSh.last, minSh.last),
                new Solver2.Explanations.Explanation("{0}", new Solver2.Operators.BinaryOperators.Equality(new WordLiteral("Mid-Range"),
                                                                                                           new global::Solver2.Operators.BinaryOperators.Fraction(
                                                                                                               new global::Solver2.Operators.BinaryOperators.Addition(
                                                                                                                                global::Solver2.Parser.SolverParser.MakeNode(maxSh.last),
                                                                                                                                global::Solver2.Parser.SolverParser.MakeNode(minSh.last.TrimStart(new char[]{'+'}))),
                                                                                                               2)
                                                                                                           ))
            });

            // startPoly labels the simplification steps. The minimum is wrapped in parentheses so
            // that a negative minimum keeps its sign: max 7 and min -3 give "(7+(-3))/2".
            sh.startPoly = "Mid-Range=";

            sh.merge(new PolyOper("(" + maxSh.last + "+(" + minSh.last + "))/2", ProbInfo).simplify(false));

            // The last result is read as an equation, and its right side is converted to decimal
            // for the final step.
            string s = new EquationStr(sh.last).RightSide.str;
            string s2 = new ExprStr(s).toDecimalStr();
            sh.add(s2, "Convert #" + s + "# to decimal to get #" + s2 + "#.", "", "");

            return sh;
        }

        /// <summary>
        /// Finds the lower or first quartile.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder LowerOrFirstQuartile()
        {
            return LowerOrFirstQuartile(false);
        }

        /// <summary>
        /// Finds the lower or first quartile.
        /// </summary>
        /// <param name="lowerSetAndFirstQuartileOnly">if set to <c>true</c> [lower set and first quartile only].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder LowerOrFirstQuartile(bool lowerSetAndFirstQuartileOnly)
        {
            StepHolder sh = new StepHolder();
            StepHolder arrangeSh = new StepHolder();

            // Arrange sorts ListTxt, and its text s is used both for the median of the whole set
            // and for the split into halves.
            arrangeSh.merge(Arrange(), "Arrange the set of data in ascending order.");
            string s = arrangeSh.last;
            string[] arrangeProb = s.Split(',');

            // The median of the whole set is computed on a new DataListOper built from the sorted
            // text.
            StepHolder medianSh = new DataListOper(s, ProbInfo).Median(true);
            medianSh.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the median of {0}.", s));
            string lowerSet = "";

            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("");

            // With an even count, the lower half is the first n/2 items. With an odd count, it is
            // the first (n-1)/2 items, leaving out the median. Both 6 and 7 items give items 0 to
            // 2, and with 7 items item 3 is the median.
            if (arrangeProb.Length % 2 == 0)
            {
                exp = new Solver2.Explanations.Explanation("There are {0} observations, so the median is the mean of the two middle numbers of the arranged set of data. Splitting the observations either side of the median gives two groups of observations. The median of the lower half of data is the lower or first quartile. The median of the upper half of data is the upper or third quartile.", arrangeProb.Length);
                //even
                for (int i = 0; i < arrangeProb.Length / 2; i++)
                    lowerSet += arrangeProb[i] + ",";
            }
            else
            {
                exp = new Solver2.Explanations.Explanation("There are {0} observations, so the median is the middle number of the arranged set of data. Splitting the observations either side of the median gives two groups of observations. The median of the lower half of data is the lower or first quartile. The median of the upper half of data is the upper or third quartile.", arrangeProb.Length);
                //odd
                for (int i = 0; i < (arrangeProb.Length - 1) / 2; i++)
                    lowerSet += arrangeProb[i] + ",";
            }
            lowerSet = lowerSet.TrimEnd(',');

            // With the flag set, only the lower half and its median are returned, so the last
            // result is the first quartile; FiveNumberSummary uses this form. Otherwise the
            // explanation, the sorting, the full median and the lower half are all shown. The data
            // needs at least two items so that the lower half is not empty.
            if (lowerSetAndFirstQuartileOnly)
            {
                sh.add(lowerSet, "The lower half of data is the set below the median.", "", "");

                StepHolder firstQuartileSh = new DataListOper(lowerSet, ProbInfo).Median(true);
                firstQuartileSh.CreateMoreSteps("The median for the lower half of data #" + lowerSet + "# is the lower or first quartile. In this case, the first quartile is #" + firstQuartileSh.last + "#.");
                sh.merge(firstQuartileSh);
            }
            else
            {
                sh.add(new ProbStep() { 
                    exp,
                    new Solver2.Explanations.Explanation("The median of the lower half of data is the lower or first quartile"),
                    new Solver2.Explanations.Explanation("The median of the upper half of data is the upper or third quartile")
                });

                sh.merge(arrangeSh);
                // The full median is shown before the lower half so the split point is visible
                // first.
                sh.merge(medianSh);
                sh.add(lowerSet, "The lower half of data is the set below the median.", "", "");

                StepHolder temp = new DataListOper(lowerSet, ProbInfo).Median(true);
                temp.CreateMoreSteps(new Solver2.Explanations.Explanation("The median for the lower half of data {0} is the lower or first quartile. In this case, the first quartile is {1}.", lowerSet, temp.last));
                sh.merge(temp);
            }

            return sh;
        }

        /// <summary>
        /// Finds the upper or third quartile.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder UpperOrThirdQuartile()
        {
            StepHolder sh = new StepHolder();
            // The parameterless form shows the whole explanation rather than only the upper half.
            sh.merge(UpperOrThirdQuartile(false));
            return sh;
        }

        /// <summary>
        /// Finds the upper or third quartile.
        /// </summary>
        /// <param name="upperSetAndThirdQuartileOnly">if set to <c>true</c> [upper set and third quartile only].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder UpperOrThirdQuartile(bool upperSetAndThirdQuartileOnly)
        {
            StepHolder sh = new StepHolder();

            StepHolder arrangeSh = new StepHolder();

            arrangeSh.merge(Arrange(), "Arrange the set of data in ascending order.");
            string s = arrangeSh.last;
            string[] arrangeProb = s.Split(',');
            StepHolder medianSh = new StepHolder();
            medianSh.merge(new DataListOper(s, ProbInfo).Median(true));
            medianSh.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the median of {0}.", s));
            string upperSet = "";

            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("");

            // With an even count, the upper half is items n/2 to n-1. With an odd count, the
            // median at (n-1)/2 is skipped and the rest are taken, so 7 items give items 4 to 6.
            if (arrangeProb.Length % 2 == 0)
            {
                exp = new Solver2.Explanations.Explanation("There are {0} observations, so the median is the mean of the two middle numbers of the arranged set of data. Splitting the observations either side of the median gives two groups of observations. The median of the lower half of data is the lower or first quartile. The median of the upper half of data is the upper or third quartile.", arrangeProb.Length);
                //even
                for (int i = arrangeProb.Length / 2; i < (arrangeProb.Length); i++)
                    upperSet += arrangeProb[i] + ",";
            }
            else
            {
                exp = new Solver2.Explanations.Explanation("There are {0} observations, so the median is the middle number of the arranged set of data. Splitting the observations either side of the median gives two groups of observations. The median of the lower half of data is the lower or first quartile. The median of the upper half of data is the upper or third quartile.", arrangeProb.Length);
                //odd
                for (int i = ((arrangeProb.Length - 1) / 2) + 1; i < arrangeProb.Length; i++)
                    upperSet += arrangeProb[i] + ",";
            }
            upperSet = upperSet.TrimEnd(',');    

            // With the flag set, only the upper half and its median are returned, so the last
            // result is the third quartile. The full form adds the explanation, the sorting and
            // the full median first.
            if (upperSetAndThirdQuartileOnly)
            {
                sh.add(upperSet, "The upper half of data is the set above the median.", "", "");

                StepHolder thirdQuartileSh = new StepHolder();
                thirdQuartileSh = new DataListOper(upperSet, ProbInfo).Median(true);
                thirdQuartileSh.CreateMoreSteps("The median for the upper half of data #" + upperSet + "# is the upper or third quartile. In this case, the third quartile is #" + thirdQuartileSh.last + "#.");
                sh.merge(thirdQuartileSh);
            }
            else
            {
                sh.add(new ProbStep() { 
                    exp,
                    new Solver2.Explanations.Explanation("The median of the lower half of data is the lower or first quartile"),
                    new Solver2.Explanations.Explanation("The median of the upper half of data is the upper or third quartile")
                });
                sh.merge(arrangeSh);
                sh.merge(medianSh);
                sh.add(upperSet, "The upper half of data is the set above the median.", "", "");
                StepHolder temp = new StepHolder();
                temp = new DataListOper(upperSet, ProbInfo).Median(true);
                temp.CreateMoreSteps(new Solver2.Explanations.Explanation("The median for the upper half of data {0} is the upper or third quartile. In this case, the third quartile is {1}.", upperSet, temp.last));
                sh.merge(temp);
            }


            return sh;
        }

        /// <summary>
        /// Finds the interquartile range which is the third quartile subtract the first (lower) quartile.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder InterquartileRange()
        {
            StepHolder sh = new StepHolder();

            // LowerOrFirstQuartile() runs in full, leaves ListTxt sorted, and its last result is
            // Q1.
            sh.merge(LowerOrFirstQuartile());
            string qOne = sh.last;

            // UpperOrThirdQuartile(true) adds only the upper half and its median, and its last
            // result is Q3.
            sh.merge(UpperOrThirdQuartile(true));
            string qThree = sh.last;

            // Q1 is wrapped in parentheses so that a negative quartile keeps its sign: Q3 8 and Q1
            // -2 give "8-(-2)".
            string s = qThree + "-(" + qOne + ")";
            sh.add(s, "The interquartile range is the difference between the first quartile #" + qOne + "# and the third quartile #" + qThree + "#. In this case, the difference between the first quartile #" + qOne + "# and the third quartile #" + qThree + "# is #" + s + "#.", "", "");

            StepHolder temp = new StepHolder();
            temp.merge(new PolyOper(s, ProbInfo).simplify(false));
            temp.CreateMoreSteps(new Solver2.Explanations.Explanation("Simplify {0} to get {1}.", s, temp.last));
            sh.merge(temp);

            return sh;
        }

        public StepHolder Midhinge()
        {
            var sh = new StepHolder();

            // Q1 and Q3 are obtained the same way as in InterquartileRange, and both are taken
            // from the last result after each merge.
            sh.merge(LowerOrFirstQuartile());
            var qOne = sh.last;
            sh.merge(UpperOrThirdQuartile(true));
            var qThree = sh.last;
            sh.add(new ProbStep()
            {
                new Solver2.Explanations.Explanation("The midhinge is the average of the first and third quartiles."),
                new Solver2.Explanations.Explanation("{0}", new Equality(new WordLiteral("Midhinge"), new global::Solver2.Operators.BinaryOperators.Fraction(new global::Solver2.Operators.BinaryOperators.Addition(new global::Solver2.Factors.Variable("Q", 1), new global::Solver2.Factors.Variable("Q", 3)), 2))),
            });

            sh.add(new ProbStep()
            {
                new Solver2.Explanations.Explanation("Substitute the values for the first quartile {0} and the third quartile {1} into the formula.", qOne, qThree),
                new Solver2.Explanations.Explanation("{0}", new Equality(new WordLiteral("Midhinge"), new global::Solver2.Operators.BinaryOperators.Fraction(new global::Solver2.Operators.BinaryOperators.Addition(global::Solver2.Parser.SolverParser.MakeNode(qOne), global::Solver2.Parser.SolverParser.MakeNode(qThree)), 2)))
            });

            StepHolder temp = new StepHolder();
            // The average is simplified in exact form, and its steps are grouped under one summary
            // step.
            temp.merge(new PolyOper("(" + qOne + "+" + qThree + ")/2", ProbInfo).simplify(false));
            temp.CreateMoreSteps(new Solver2.Explanations.Explanation("Simplify {0} to find the midhinge.", "(" + qOne + "+" + qThree + ")/2"));
            sh.merge(temp);

            var midhinge = temp.last;

            var exprStr = new ExprStr(midhinge);

            // An extra step with the exact and approximate values is added only when the
            // simplified midhinge is a fraction or contains a radical or log. Otherwise the
            // simplification steps end the method.
            if (exprStr.IsFraction || exprStr.hasRadical || exprStr.hasLog)
                {
                var decimalValue = new ExprStr(midhinge).toDecimalStr();

                sh.startPoly = "";

                sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("The midhinge is the average of the first and third quartiles. In this case, the midhinge is {0}, which is approximately {1}.", midhinge, decimalValue),
                    new Solver2.Explanations.Explanation("Exact midhinge: {0} ", midhinge),
                    new Solver2.Explanations.Explanation("Approximate midhinge: {0}", decimalValue),
                });
            }

            return sh;
        }

        /// <summary>
        /// Finds the five number summary which includes minimum, first quartile, median, third quartile and the maximum.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder FiveNumberSummary()
        {
            StepHolder sh = new StepHolder();

            StepHolder minSh = new StepHolder();
            StepHolder firstSh = new StepHolder();
            StepHolder medSh = new StepHolder();
            StepHolder thirdSh = new StepHolder();
            StepHolder maxSh = new StepHolder();

            sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("The five-number summary is a descriptive statistic that provides information about a set of observations. It consists of the following statistics:"),
                    new Solver2.Explanations.Explanation("1. Minimum (Min) - the smallest observation"),
                    new Solver2.Explanations.Explanation("2. Maximum (Max) - the largest observation"),
                    new Solver2.Explanations.Explanation("3. Median ({0}) - the middle term", "M"),
                    new Solver2.Explanations.Explanation("4. First Quartile ({0}) - the middle term of values below the median", "Q「1」"),
                    new Solver2.Explanations.Explanation("5. Third Quartile ({0}) - the middle term of values above the median", "Q「3」")
                });

            // All five statistics are computed before any are merged. Minimum(false) runs Arrange
            // first, so ListTxt is already sorted when the quartile, median and maximum calls run.
            minSh = Minimum(false);
            firstSh = LowerOrFirstQuartile(true);
            medSh = Median(false);
            thirdSh = UpperOrThirdQuartile(true);
            maxSh = Maximum(false);

            // Arrange runs again on data that is already sorted, and its sorting step leads the
            // shown steps.
            sh.merge(Arrange());
            sh.merge(minSh, "Find the minimum.");
            sh.merge(maxSh, "Find the maximum.");
            sh.merge(medSh, "Find the median.");
            sh.merge(firstSh, "Find the first quartile by finding the median of the set of values to the left of the median.");
            sh.merge(thirdSh, "Find the third quartile by finding the median of the set of values to the right of the median.");
            // Each value in the summary is the last result of its own holder.
            sh.add(new ProbStep()
                {
                    new Solver2.Explanations.Explanation("The five most important sample values are sample minimum, sample maximum, median, lower quartile, and upper quartile."),
                    new Solver2.Explanations.Explanation("{0}", "Min=" + minSh.last),
                    new Solver2.Explanations.Explanation("{0}", "Max=" + maxSh.last),
                    new Solver2.Explanations.Explanation("{0}", "M=" + medSh.last),
                    new Solver2.Explanations.Explanation("{0}", "Q「1」=" + firstSh.last),
                    new Solver2.Explanations.Explanation("{0}", "Q「3」=" + thirdSh.last)
                });

            return sh;
        }
        #endregion
    }
}
