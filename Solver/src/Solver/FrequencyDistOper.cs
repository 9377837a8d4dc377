using System;
using System.Collections.ObjectModel;

namespace Solver
{
    class FrequencyDistOper
    {
        /// <summary>
        /// Parser for the table text; every method reads limits, classes and frequencies from it,
        /// and orderTable may reorder it in place, so the steps read it after that call.
        /// </summary>
        private readonly FrequencyDistStr cFrequencyDistTxt;
        private readonly Input.ProblemInfo probInfo = new Input.ProblemInfo();

        /// <summary>
        /// The table text is parsed once here, and every method works on that same parsed table.
        /// </summary>
        public FrequencyDistOper(string str, Input.ProblemInfo probInfo)
        {
            cFrequencyDistTxt = new FrequencyDistStr(str);
            this.probInfo = probInfo;
        }

        /// <summary>
        /// Builds the steps that append "Lower Limits" and "Upper Limits" columns; midpoints,
        /// classWidth and boundaries merge these steps and read its last table.
        /// </summary>
        public StepHolder limits()
        {
            // Reordering happens before the limits are read, so the columns line up with the
            // sorted classes shown in the first step.
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> lowerLimits = cFrequencyDistTxt.lowerLimits();
            Collection<double> upperLimits = cFrequencyDistTxt.upperLimits();
            string firstClassesTable = cFrequencyDistTxt.originalTable();
            string txt3 = "";
            string txt4 = "";

            // Assumes the lower and upper collections have the same count; a shorter upper list
            // would throw here.
            for (int z = 0; z < lowerLimits.Count; z++)
            {
                txt3 += lowerLimits[z] + ",";
                txt4 += upperLimits[z] + ",";
            }
            txt3 = txt3.TrimEnd(',');
            txt4 = txt4.TrimEnd(',');

            // A table string ends with "<z>" and columns are separated by ":" as "Name,v1,v2".
            // Turning the terminator into ":" and adding a new "<z>" appends a column, e.g.
            // "...:Lower Limits,5,10:Upper Limits,9,14<z>".
            string nextTable3 = firstClassesTable.Replace("<z>", ":") + "Lower Limits," + txt3 + ":Upper Limits,"
                + txt4 + "<z>";

            //Display the two columns
            sh.add(nextTable3, "The lower limit for every class is the smallest value in that class. On the other hand," +
                " the upper limit for every class is the greatest value in that class.");
            return sh;
        }

        /// <summary>
        /// Midpoint of each class is (lower + upper) / 2, e.g. (5+9)/2 = 7. Produces an
        /// unsimplified table, a simplified one, and then the original table with only the Midpoint
        /// column added.
        /// </summary>
        public StepHolder midpoints()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> lowerLimits = cFrequencyDistTxt.lowerLimits();
            Collection<double> upperLimits = cFrequencyDistTxt.upperLimits();
            string firstClassesTable = cFrequencyDistTxt.originalTable();


            //Get upper and lower limits as separate columns
            StepHolder limits = new StepHolder();
            // limits() calls orderTable again; the table is already ordered, so no second reorder
            // step is expected from it.
            limits.merge(this.limits());
            sh.merge(limits, "Find the lower and upper limits for each class. The lower limit for every class is the " +
            "smallest value in that class. On the other hand, the upper limit for every class is the greatest value in that class.");

            //second step: find midpoint equations for each group = lower limit + upper limit/2
            string txt3NotSimplified = "";
            string txt3 = "";

            for (int z = 0; z < lowerLimits.Count; z++)
            {

                //(5+9)/2
                string txt5 = "(" + lowerLimits[z] + "+" + upperLimits[z] + ")/2";
                txt3NotSimplified += txt5 + ",";

                //use simplifier to simplify the midpoint
                ExprStr result0 = new Core.PolyOper(txt5, probInfo).simplify(false).toExprStr();
                txt3 += result0.toDecimal() + ",";
            }

            txt3NotSimplified = txt3NotSimplified.TrimEnd(',');
            txt3 = txt3.TrimEnd(',');

            string nextTable2BeforeSimplification = limits.last.Replace("<z>", ":") + "Midpoint," + txt3NotSimplified + "<z>";
            string nextTable2 = limits.last.Replace("<z>", ":") + "Midpoint," + txt3 + "<z>";
            // The last step is built on the original table, not the limits table, so later readers
            // of the "Midpoint" column see only classes, frequencies and midpoints.
            string nextTable3 = firstClassesTable.Replace("<z>", ":") + "Midpoint," + txt3 + "<z>";

            //Display next table with midpoint equations, simplify
            sh.add(nextTable2BeforeSimplification, "The class midpoint is the lower class limit plus the upper class limit divided by #2#.");
            sh.add(nextTable2, "Simplify all the midpoint column.");

            //Display next table with midpoint solutions
            sh.add(nextTable3, "Add the midpoints column to the original table.");

            return sh;
        }

        /// <summary>
        /// Class width is the difference between the first two lower limits, e.g. lower limits 10
        /// and 20 give w = 20-10 = 10. Only those two classes are used; the rest are taken to share
        /// that width.
        /// </summary>
        public StepHolder classWidth()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> lowerLimits = cFrequencyDistTxt.lowerLimits();
            string firstClassesTable = cFrequencyDistTxt.originalTable();

            //Get upper and lower limits as separate columns again
            StepHolder limits = new StepHolder();
            limits.merge(this.limits());
            sh.merge(limits, "Find the lower and upper limits for each class. The lower limit for every class is the " +
            "smallest value in that class. On the other hand, the upper limit for every class is the greatest value in that class.");

            // With fewer than two classes, dif stays empty and ans stays 0, so the steps show "w="
            // and a width of 0.
            string dif = "";
            double ans = 0;

            //ensure that there is another lower limit to start subtraction
            if (lowerLimits.Count >= 2)
            {
                //ensure no negative value is calculated
                if (lowerLimits[1] > lowerLimits[0])
                {
                    dif = lowerLimits[1] + "-" + lowerLimits[0];
                    ans = lowerLimits[1] - lowerLimits[0];
                }
                else
                {
                    dif = lowerLimits[0] + "-" + lowerLimits[1];
                    ans = lowerLimits[0] - lowerLimits[1];
                }

            }

            //Display width equation and show steps for substraction
            sh.add("w=" + dif, "The class width is the difference between the upper or lower class limits of consecutive classes." +
                " All classes should have the same class width. In this case, class width equals to the difference between the lower " +
                "limits of the first two classes.");
            sh.add(ans + "", "Simplify to find that the class width is #" + ans + "#.");

            return sh;
        }

        /// <summary>
        /// Range is the largest upper limit minus the smallest lower limit, e.g. classes 5-9 to
        /// 25-29 give 29-5 = 24. An empty table throws on the first element.
        /// </summary>
        public StepHolder dataRange()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            //Get upper and lower limits as separate columns
            Collection<double> lowerLimits = cFrequencyDistTxt.lowerLimits();
            Collection<double> upperLimits = cFrequencyDistTxt.upperLimits();

            //Find lowest value in lower limits
            double minVal = lowerLimits[0];
            double maxVal = upperLimits[0];
            for (int i = 0; i < lowerLimits.Count; i++)
            {
                if (lowerLimits[i] < minVal)
                {
                    minVal = lowerLimits[i];
                }
            }

            //Find highest value in upper limits
            for (int c = 0; c < upperLimits.Count; c++)
            {
                if (upperLimits[c] > maxVal)
                {
                    maxVal = upperLimits[c];
                }
            }

            //Subtract smallest value from largest to get range
            double rangeVal = maxVal - minVal;

            //Show step for calculating range
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("The range of data is the highest class limit minus the lowest class limit."),
                new Solver2.Explanations.Explanation("{0}",
                new Solver2.Operators.BinaryOperators.Equality(
                    new Solver2.LiteralNodes.WordLiteral("Range"),
                    new global::Solver2.Operators.BinaryOperators.Addition(maxVal, new global::Solver2.Factors.RationalNumber(Convert.ToDecimal(minVal)).Negate())))
            });
            //Simplify and show final answer for range
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Simplify the right side of {0} to get {1}.",
                new Solver2.Operators.BinaryOperators.Equality(
                    new Solver2.LiteralNodes.WordLiteral("Range"),
                    new global::Solver2.Operators.BinaryOperators.Addition(maxVal, new global::Solver2.Factors.RationalNumber(Convert.ToDecimal(minVal)).Negate())),
                new Solver2.Operators.BinaryOperators.Equality(
                    new Solver2.LiteralNodes.WordLiteral("Range"),
                    rangeVal)),
                new Solver2.Explanations.Explanation("{0}", rangeVal.ToString())
            });

            return sh;
        }

        /// <summary>
        /// Mean of grouped data is the sum of f*M divided by the sum of f, e.g. f = 2,3 with M =
        /// 7,12 gives (14+36)/5 = 10.
        /// </summary>
        public StepHolder mean()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies (ƒ) in an ascending order (lowest number to highest), which is the most common.");

            //Find midpoints and extract midpoints
            StepHolder suggestion1 = new StepHolder();
            // midpoints() already includes its own reorder and limits steps; they are collected
            // here, and only its final table is shown as one step.
            suggestion1.merge(this.midpoints());

            //copy old classes with f column, add an f*m column
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Find the midpoint ({0}) for each class.", "M"),
                new Solver2.Explanations.Explanation("{0}", suggestion1.last)
            });

            //notice: after merging, suggestion1.last is full format ending with z.
            Collection<double> midPoints = new FrequencyDistStr(suggestion1.last).getColumn("Midpoint");
            Collection<double> f = cFrequencyDistTxt.frequency();

            string fXM = "";
            string txt5 = "";
            string eachStep = "";
            string freqSteps = "";
            double total = 0;
            double n = 0;

            //find multiplication of f*m for each group
            for (int i = 0; i < f.Count; i++)
            {
                fXM += f[i] + "*" + midPoints[i] + ",";
                txt5 += Convert.ToString(f[i] * midPoints[i]) + ",";
                total += f[i] * midPoints[i];
                eachStep += Convert.ToString(f[i] * midPoints[i]) + "+";
                n += f[i];
                freqSteps += f[i] + "+";
            }

            fXM = fXM.TrimEnd(',');
            txt5 = txt5.TrimEnd(',');
            eachStep = eachStep.TrimEnd('+');
            freqSteps = freqSteps.TrimEnd('+');

            string nextTable = suggestion1.last.Replace("<z>", ":") + "f*M," + fXM + "<z>";
            
            //fill in steps for f*m column with multiplication steps
            sh.add(nextTable, "Multiply the frequency of each class by the class midpoint.");
            //fille in steps for f*m column with final solutions
            nextTable = suggestion1.last.Replace("<z>", ":") + "f*M," + txt5 + "<z>";
            sh.add(nextTable, "Simplify the #f*M# column.");

            //sum all f*m values (find total)
            sh.add(eachStep + "=" + total, "Add the values in the #f*M# column. In this case, #" + eachStep + "=" + total + "#.");

            //sum all f values (find n)
            sh.add("n=" + freqSteps + "=" + n, "Add the values in the frequency column. In this case, #"
            + freqSteps + "=" + n + "#.");


            sh.add("<Z>mu<z>=(<A>sum,,<a>f*M)/(<A>sum,,<a>f)", "The mean (<Z>mu<z>) is the sum of #f*M# divided by #n#, which is the sum of frequencies.");

            sh.add("<Z>mu<z>=" + total + "/" + n, "The mean is the sum of the product of the midpoints and frequencies divided by the total of frequencies. In this case, #<Z>mu<z>=" + total + "/" + n + "#.");

            //simplified to find mean
            sh.add(Convert.ToString(total / n), "Simplify the right side of #<Z>mu<z>=" + total + "/" + n + "# to get #<Z>mu<z>=" + Convert.ToString(total / n) + "#.");

            return sh;
        }

        /// <summary>
        /// Boundaries close the gap between classes by moving each limit half the gap outward, e.g.
        /// upper limit 19 and next lower limit 20 give gap 1, so class 10-19 has boundaries 9.5 and
        /// 19.5.
        /// </summary>
        public StepHolder boundaries()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> lowerLimits = cFrequencyDistTxt.lowerLimits();
            Collection<double> upperLimits = cFrequencyDistTxt.upperLimits();

            //Find gap
            double gap = 0;
            string eqGap = "";
            //eg of what txt should look like: second lower limit-first upper limit
            if (lowerLimits[1] > upperLimits[0])
            {
                gap = lowerLimits[1] - upperLimits[0];
                eqGap = lowerLimits[1] + "-" + upperLimits[0];
            }
            else
            {
                gap = upperLimits[0] - lowerLimits[1];
                eqGap = upperLimits[0] + "-" + lowerLimits[1];
            }

            //Find LCB (lower class boundary) equations: lowerlimit-(gap/2)
            string lowerClassBoundaciesEq = "";
            //Find UCB (upper class boundary) equations: upperlimit+(gap/2)
            string upperClassBoundariesEq = "";
            //Find LCB (lower class boundary) solutions
            string lowerClassBoundaciesSol = "";
            //Find UCB (upper class boundary) solutions
            string upperClassBoundariesSol = "";

            // Every class uses the same half gap on both sides, so adjacent boundaries meet, e.g.
            // 19.5 is both the upper boundary of one class and the lower boundary of the next.
            for (int g = 0; g < lowerLimits.Count; g++)
            {
                lowerClassBoundaciesEq += lowerLimits[g] + "-" + Convert.ToString(gap / 2) + ",";
                upperClassBoundariesEq += upperLimits[g] + "+" + Convert.ToString(gap / 2) + ",";
                lowerClassBoundaciesSol += Convert.ToString(lowerLimits[g] - (gap / 2)) + ",";
                upperClassBoundariesSol += Convert.ToString(upperLimits[g] + (gap / 2)) + ",";
            }

            lowerClassBoundaciesEq = lowerClassBoundaciesEq.TrimEnd(',');
            upperClassBoundariesEq = upperClassBoundariesEq.TrimEnd(',');
            lowerClassBoundaciesSol = lowerClassBoundaciesSol.TrimEnd(',');
            upperClassBoundariesSol = upperClassBoundariesSol.TrimEnd(',');

            string firstClassesTable = cFrequencyDistTxt.originalTable();

            //Get upper and lower limits as separate columns
            StepHolder suggestionHolder1 = new StepHolder();
            suggestionHolder1.merge(this.limits());
            sh.merge(suggestionHolder1, "Find the lower and upper limits for each class. The lower limit for every class is the " +
            "smallest value in that class. On the other hand, the upper limit for every class is the greatest value in that class.");

            //Create tables with class boundary steps
            string nextTable2 = suggestionHolder1.last.Replace(":Upper Limits,", ":Lower Boundaries," + lowerClassBoundaciesEq + ":Upper Limits,").Replace("<z>", ":") + "Upper Boundaries,"
                + upperClassBoundariesEq + "<z>";
            string nextTable3 = suggestionHolder1.last.Replace(":Upper Limits,", ":Lower Boundaries," + lowerClassBoundaciesSol + ":Upper Limits,").Replace("<z>", ":") + "Upper Boundaries,"
                + upperClassBoundariesSol + "<z>";

            //create step showing values of class boundaries
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Class boundaries are the numbers used to separate classes. The size of the gap between classes is the difference between the upper class limit of one class and the lower class limit of the next class. In this case, {0}.", new Solver2.Operators.BinaryOperators.Equality(new Solver2.LiteralNodes.WordLiteral("gap"), new Solver2.Operators.BinaryOperators.Equality(global::Solver2.Node.Make(eqGap), gap))),
                new Solver2.Explanations.Explanation("{0}", new Solver2.Operators.BinaryOperators.Equality(new Solver2.LiteralNodes.WordLiteral("gap"), new global::Solver2.Factors.RationalNumber(Convert.ToDecimal(gap))))
            });
            //show steps for subtraction and addition to find boundaries
            sh.add(nextTable2, "The lower boundary of each class is calculated by subtracting half of the gap value #" 
                + gap + "/2=" + Convert.ToString(gap/2) + "# from the class lower limit. "
                +"On the other hand, the upper boundary of each class is calculated by adding half of the gap "
                +"value #" + gap + "/2=" + Convert.ToString(gap/2) + "# to the class upper limit.");
            //simplified upper and lower boundaries
            sh.add(nextTable3, "Simplify the lower and upper boundaries columns.");

            // The final table adds only the boundary columns to the original table and drops the
            // limits.
            nextTable3 = firstClassesTable.Replace("<z>", ":Lower Boundaries," + lowerClassBoundaciesSol + ":Upper Boundaries,"
                + upperClassBoundariesSol + "<z>");

            //add boundaries to original table
            sh.add(nextTable3, "Add the lower and upper class boundaries columns to the original table.");

            return sh;
        }

        /// <summary>
        /// Cumulative frequency of a row is the sum of its own frequency and all earlier ones, e.g.
        /// f = 3,5,2 gives "3","3+5","3+5+2" and then 3,8,10.
        /// </summary>
        public StepHolder cumulativeFrequency()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            //Used to create new tables
            string firstClassesTable = cFrequencyDistTxt.originalTable();

            Collection<double> f = cFrequencyDistTxt.frequency();

            string newEntries = "";
            string eachStep = "";
            for (int n = 0; n < f.Count; n++)
            {
                double lineEach = 0;
                // The inner loop walks every row and keeps only s <= n, which makes it quadratic
                // in the number of classes. Each cell's sum text is closed with a comma after its
                // trailing "+" is trimmed.
                for (int s = 0; s < f.Count; s++)
                {
                    if (s <= n)
                    {
                        newEntries += f[s] + "+";
                        lineEach += f[s];
                    }
                }

                newEntries = newEntries.TrimEnd('+') + ",";
                eachStep += lineEach + ",";
            }

            newEntries = newEntries.TrimEnd(',');
            eachStep = eachStep.TrimEnd(',');

            //add new column on table showing cumulative frequency equations, and show it on the table
            string nextTable = firstClassesTable.Replace("<z>", ":Cumulative-Frequency," + newEntries + "<z>");
            sh.add(nextTable, "The cumulative frequency of a data class is the number of data elements in that class and all the previous classes.");

            //take out + marks and add cumulative frequency solutions to table, and show them on the table
            nextTable = firstClassesTable.Replace("<z>", ":Cumulative-Frequency," + eachStep + "<z>");
            sh.add(nextTable, "Simplify the cumulative frequency column.");

            return sh;
        }

        public StepHolder relativeFrequency()
        {
            return relativeFrequency(false);
        }

        /// <summary>
        /// Relative frequency is f/n; with showPercentage, each value is also multiplied by 100,
        /// e.g. f = 2 with n = 10 gives 0.2 and then 20%.
        /// </summary>
        public StepHolder relativeFrequency(bool showPercentage)
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            sh.add("f「i」=f/n", "The relative frequency of a data class is the percentage of data elements in that class. The relative frequency can "
              + "be calculated using the formula #f「i」=f/n#, where #f# is the absolute frequency and #n# is the sum of all frequencies.");

            Collection<double> f = cFrequencyDistTxt.frequency();
            string sumSteps = "";
            double sumOfFrequencies = 0;
            string newEquations = "";
            string newSolutions = "";
            string newPercent = "";
            string newPercentSolutions = "";

            // n has to be complete before the loop below, because every cell divides by it. A zero
            // total makes each value NaN.
            for (int i = 0; i < f.Count; i++)
            {
                sumOfFrequencies += f[i];
            }

            for (int i = 0; i < f.Count; i++)
            {
                sumSteps += f[i] + "+";
                newEquations += f[i] + "/" + sumOfFrequencies + ",";
                newSolutions += Convert.ToString(f[i] / sumOfFrequencies) + ",";
                newPercent += Convert.ToString(f[i] / sumOfFrequencies) + "*100%,";
                newPercentSolutions += Convert.ToString(f[i] / sumOfFrequencies * 100) + "%,";
            }

            sumSteps = sumSteps.TrimEnd('+');
            newEquations = newEquations.TrimEnd(',');
            newSolutions = newSolutions.TrimEnd(',');
            newPercent = newPercent.TrimEnd(',');
            newPercentSolutions = newPercentSolutions.TrimEnd(',');

            //show steps for finding n, or total
            sh.add("n=" + sumOfFrequencies, "#n# is the sum of all frequencies. In this case, #n=" + sumSteps + "=" +
                sumOfFrequencies + "#.");

            string firstClassesTable = cFrequencyDistTxt.originalTable();

            //add a new column with relative frequencies to the table, with calculations needed
            string nextTable = firstClassesTable.Replace("<z>", "") + ":f「i」," + newEquations + "<z>";
            sh.add(nextTable, "The relative frequency can be calculated using the formula #f「i」=f/n#.");

            //simpify the added column above
            nextTable = firstClassesTable.Replace("<z>", "") + ":f「i」," + newSolutions + "<z>";
            sh.add(nextTable, "Simplify the relative frequency column.");

            if (showPercentage)
            {
                //multiply every relative frequency by 100; add a new column called percent to the table with those steps included
                string nextTable2 = nextTable.Replace("<z>", "") + ":Percent," + newPercent + "<z>";
                sh.add(nextTable2, "Multiply every relative frequency by #100# to get the percentage frequency.");

                //simplify the percent column above
                nextTable2 = nextTable.Replace("<z>", "") + ":Percent," + newPercentSolutions + "<z>";
                sh.add(nextTable2, "Simplify the Percentage column.");
            }

            return sh;
        }

        /// <summary>
        /// The median position is the median of the integers 1 to total, e.g. total 10 gives 5.5.
        /// The median class is the first class whose running frequency reaches that position, e.g.
        /// f = 3,5,2 reaches 8 at the second class.
        /// </summary>
        public StepHolder medianClassInterval()
        {
            StepHolder sh = new StepHolder();

            //ensure that the classes are in ascending order
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> f = cFrequencyDistTxt.frequency();

            double total = 0;
            //show steps when adding frequencies together
            string allStepsEachEq = "";

            //find sum of all frequencies
            for (int s = 0; s < f.Count; s++)
            {
                total += f[s];
                allStepsEachEq += f[s] + "+";
            }

            allStepsEachEq = allStepsEachEq.TrimEnd('+');

            sh.add(allStepsEachEq + "=" + total, "Add up all of the frequencies.");

            //create sequence of consecutive integers from 1 to the sum of frequencies
            string numSeq = "";
            // This builds a list with one entry per unit of frequency, so its length grows with
            // the total. A fractional total stops at its integer part, and a total below 1 leaves
            // the list empty.
            for (int r = 1; r <= total; r++)
            {
                numSeq += r + ",";
            }
            
            numSeq = numSeq.TrimEnd(',');

            //find m
            StepHolder m = new StepHolder();
            m.merge(new Lists.DataListOper(numSeq, probInfo).Median(true));

            //show median of all frequencies as a whole
            sh.merge(m, "Find the median of the integers from #1# to #" + total + "#.");

            // The median value is read from the text of the last step that Median produced.
            double m2 = new ExprStr(m.last).toDecimal();

            //now we want to add each term and keep track of when we have reached the median
            double s2 = 0;
            string adding = "";
            int index = 0;
            for (int v = 0; v < f.Count; v++)
            {
                s2 += f[v];
                adding += f[v] + "+";

                //stop at the class where the running sum reaches the median
                if (s2 >= m2)
                {
                    index = v;
                    break;
                }
            }

            //get rid of + sign 
            adding = adding.TrimEnd('+');

            //use index returned to find the corresponding class interval
            string x = cFrequencyDistTxt.classes()[index];

            //display step showing answer
            sh.add("Median Class: " + x, "Starting with #0#, add the frequencies in the table starting with the first row until you reach " +
                " #" + m2 + "#. The median class interval is the corresponding class where the median value falls.");

            return sh;
        }

        public StepHolder variance()
        {
            return standardDeviation(true);
        }

        public StepHolder standardDeviation()
        {
            return standardDeviation(false);
        }

        /// <summary>
        /// Sample variance is (sum of f*M^2 - n*mu^2)/(n-1), and the standard deviation is its
        /// square root. For example, f = 1,1 with M = 2,4 gives (4+16-2*9)/1 = 2, and sqrt 2 ≈
        /// 1.414.
        /// </summary>
        public StepHolder standardDeviation(bool varianceOnly)
        {
            StepHolder sh = new StepHolder();

            //mise-en-place
            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            string correctTable = "";
            //first we need to find M^2 column which requires midpoint squared

            StepHolder sM = new StepHolder();
            sM.merge(this.midpoints());
            sh.merge(sM, "Find the midpoint (#M#) for each group.");

            // Midpoints are read from sh.last, which at this point is the final table from
            // midpoints(): the original table plus the Midpoint column.
            Collection<double> midpointsColumn = new FrequencyDistStr(sh.last).getColumn("Midpoint");
            string mSpeparate = "";
            double midpointIndividual = 0;
            string x2Sol = "";


            for (int i = 0; i < midpointsColumn.Count; i++)
            {

                mSpeparate += midpointsColumn[i] + "^2^,";
                midpointIndividual = midpointsColumn[i] * midpointsColumn[i];
                x2Sol += midpointIndividual + ",";
            }

            mSpeparate = mSpeparate.TrimEnd(',');
            x2Sol = x2Sol.TrimEnd(',');

            //ex. 35-0=35 => x^2 => 35*35=1225
            //instead of computing too many steps, we will multiply each separately, but solutions will be provided using those computations

            correctTable = sM.last.Replace("<z>", "") + ":M^2^," + mSpeparate + "<z>";

            sh.add(correctTable, "Calculate the square of each group midpoint (#M^2^#).");
            //clear instead of using new variables
            correctTable = sM.last.Replace("<z>", "") + ":M^2^," + x2Sol + "<z>";

            sh.add(correctTable, "Simplify the #M^2^# column.");
            //we need to find sum of f and f*x^2
            //then use the formula to get variance and then square root it to get standard deviation

            FrequencyDistStr nextShouldWorkSM = new FrequencyDistStr(correctTable);

            //we want x^2 from this since we will need f*x^2
            Collection<double> newX2Column = nextShouldWorkSM.getColumn("M^2^");

            Collection<double> frequencies = cFrequencyDistTxt.frequency();
            string fXM2 = "";
            double ans = 0;
            string eachM2Ans = "";
            double n2 = 0;
            string toAdd = "";
            // Here n holds the sum of f*M^2 and n2 holds the sum of the frequencies; the formula
            // below depends on that pairing.
            double n = 0;
            string ansAdd = "";

            for (int i = 0; i < frequencies.Count; i++)
            {
                fXM2 += frequencies[i] + "*" + newX2Column[i] + ",";
                ans = frequencies[i] * newX2Column[i];
                eachM2Ans += ans + ",";

                //sum up all frequencies to get n
                n2 += frequencies[i];
                toAdd += frequencies[i] + ",";

                //sum up f*x^2
                n += ans;
                ansAdd += ans + "+";
            }

            //fXM2 is a string that has steps to use for table while eachM2Ans contains solutions
            fXM2 = fXM2.TrimEnd(',');
            eachM2Ans = eachM2Ans.TrimEnd(',');
            toAdd = toAdd.TrimEnd(',');
            ansAdd = ansAdd.TrimEnd('+');

            correctTable = correctTable.Replace("<z>", "") + ":f*M^2^," + fXM2 + "<z>";

            //show steps on how to get f*x^2 equations
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Multiply each midpoint squared by its frequency ({0}).", "f"),
                new Solver2.Explanations.Explanation("{0}", correctTable)
            });
            
            
            //we now remove steps in an extra column to only show solutions
            correctTable = correctTable.Replace(":f*M^2^,", "?").Split('?')[0] + ":Frequency*M^2^,"
                + eachM2Ans + "<z>";

            //show steps on how to get f*x^2 solutions
            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Simplify the {0} column.", "f*M^2^"),
                new Solver2.Explanations.Explanation("{0}", correctTable)
            });

            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Find the sum of all frequencies. In this case, the sum of all frequencies is {0}."
                    , "n=" + toAdd + "=" + n2),
                new Solver2.Explanations.Explanation("{0}", "<A>sum,,<a>f=n=" + n2)
            });

            sh.Add(new ProbStep
            {
                new Solver2.Explanations.Explanation("Find the sum of {0} column. In this case, {1}.", "f*M^2^", ansAdd + "=" + n),
                new Solver2.Explanations.Explanation("{0}", "+<A>+sum,,<a>f*M^2^=" + n)
            });

            StepHolder second = new StepHolder();
            // mean() runs the midpoint steps again and adds them under its own step; its last step
            // text is parsed as the mean.
            second.merge(this.mean());
            sh.merge(second, "Find the mean (#<Z>mu<z>#).");

            //change x to M to match with examples
            string meansEquation = "S^2^=(<A>sum,,<a>f*M^2^-n(<Z>mu<z>)^2^)/(n-1)";

            sh.add(meansEquation, "The equation for the standard deviation is #" + meansEquation + "#.");

            //compute steps until variance is found
            double meanVariance = (n - (n2 * ((new ExprStr(second.last).toDecimal()) * (new ExprStr(second.last).toDecimal())))) / (n2 - 1);

            //show the flow until finding the variance
            string finalResults = "S^2^=(" + n + "-" + n2 + "(" + second.last + ")^2^)/(" + n2 + "-1)";

            sh.add(finalResults, "Substitute the calculated values into #" + meansEquation + "# to get #" + finalResults + "#.");

            sh.add(meanVariance.ToString(), "Simplify the right side of #" + finalResults + "# to get the variance #S^2^=" + meanVariance + "#.");

            //if the user wants a standard deviation, use the variance above and find the std deviation while maintaining the corresponding steps
            if (!varianceOnly)
            {
                //to find square root of number
                double meanVarianceCopy = Math.Sqrt(meanVariance);

                sh.add(meanVarianceCopy.ToString(), "The standard deviation is the square root of the variance #" + meanVariance + "#."
                + " In this case, the standard deviation is #" + meanVarianceCopy + "#.");
            }


            return sh;

        }

        /// <summary>
        /// The comparison is a strict &gt;, so when frequencies tie, the first class with the
        /// highest frequency in ascending order is the one reported. An empty table throws on the
        /// first element.
        /// </summary>
        public StepHolder modalClass()
        {
            StepHolder sh = new StepHolder();

            if (cFrequencyDistTxt.orderTable()) sh.add(cFrequencyDistTxt.originalTable(), "Reorder the classes with their related frequencies in an ascending order (lowest number to highest), which is the most common.");

            Collection<double> frequency = cFrequencyDistTxt.frequency();
            Collection<string> labels = cFrequencyDistTxt.classes();
            
            string modalClass = labels[0];
            double maxFreq = frequency[0];
            
            for (int i = 0; i < frequency.Count; i++)
            {
                if (frequency[i] > maxFreq)
                {
                    maxFreq =  frequency[i];
                    modalClass = labels[i];
                }
            }

            sh.add(modalClass, "The modal class (mode class) is the class with the highest frequency. In this case, the highest frequency is #" +
                maxFreq + "#, which is the frequency for class #" + modalClass + "#."  );

            return sh;
        }

    }
}
