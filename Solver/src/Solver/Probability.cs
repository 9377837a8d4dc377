/*
 * Turns permutation (nPr) and combination (nCr) expressions, and fractions built from them, into
 * lists of worked steps, each a result string with an explanation. solve is the entry point: it
 * splits a fraction into numerator and denominator and solves each with a new Probability, or
 * passes the expression to combination or permutation. Those read n and r through the Variables
 * regexes, check signs and whether r exceeds n, and then write the factorial formula and cancel
 * the larger factorial into a falling product. combination then calls simplify to cancel that
 * product against the smaller factorial factor by factor, using myReplace to edit star-delimited
 * factor lists. The final arithmetic is left to PolyOper.simplify.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Solver;
using Solver.Input;
using Solver.Core;
using Solver.General;

namespace Solver
{
    class Probability
    {
        public ProblemInfo _probInfo;
        public string _str = "";
        public CompoundPolyStr biStr = new CompoundPolyStr();

        public Probability(string str, ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
            biStr = new CompoundPolyStr(_str);
        }

        /// <summary>
        /// Runs the full permutation with findFactorials false, so the product is also multiplied
        /// out, and copies its steps into a fresh holder.
        /// </summary>
        public StepHolder permutation(CompoundExprStr ex)
        {
            StepHolder fin = new StepHolder();
            fin.merge(permutation(ex, false));
            return fin;
        }

        /// <summary>
        /// Reads n and r from groups 1 and 2 of the Variables.Permutation match, with any leading
        /// '+' removed. The 「」 marks wrap the numbers in the first step's text. Each outcome is
        /// reported as a step rather than an exception: r larger than n ends with the step "0", and
        /// a negative n or r adds an "Invalid" step. With findFactorials true the falling product
        /// is left as raw factors.
        /// </summary>
        public StepHolder permutation(CompoundExprStr ex, bool findFactorials)
        {
            StepHolder fin = new StepHolder();
            Match par = Variables.Permutation.Match(ex.str);
            string first = par.Groups[1].ToString().TrimStart('+');
            string second = par.Groups[2].ToString().TrimStart('+');
            if (Convert.ToDouble(first) >= 0 && Convert.ToDouble(second) >= 0)
            {
                string a = "「" + first + "」";
                string b = "「" + second + "」";
                string thisStr = a + "P" + b + "=「n」P「r」=(n!)/((n-r)!)";
                fin.add(thisStr, "Find the number of possible ordered permutations when #r# items are selected from #n# available items.");
                // Checked before any factorial work, so for example 3P5 ends with the step "0" and
                // returns early.
                if (float.Parse(second) > float.Parse(first))
                {
                    fin.add("0", "Since #r>n#, it is impossible to select #" + second + "# items from a total of only #" + first + "# possible items.");
                    return fin;
                }
                // c is n-r, the exponent of the factorial that cancels. The product runs n down to
                // n-r+1. Example: 5P2 gives 5*4. For r = 0 the loop is empty and foRefine is set
                // to "1".
                string c = Convert.ToString(Int32.Parse(first) - Int32.Parse(second));
                thisStr = first + "!/((" + first + "-" + second + ")!)";
                fin.add(thisStr, "Fill in the known values.");
                string foRefine = "";
                for (int ii = Int32.Parse(first); ii >= Int32.Parse(c) + 1; ii--)
                {
                    foRefine += ii + "*";
                }
                // Drops the trailing star the loop leaves: 5P2 builds "5*4*", which becomes "5*4".
                foRefine = foRefine.TrimEnd("*".ToCharArray());
                if (foRefine == "")
                {
                    foRefine = "1";
                }
                fin.add(foRefine, "Cancel out the common factorial factors.");
                // Only when raw factors are not wanted is the product passed to PolyOper to be
                // multiplied out.
                if (!findFactorials)
                {
                    PolyOper finalPoly = new PolyOper(foRefine, _probInfo);
                    fin.merge(finalPoly.simplify());
                }
            }
            else if (Convert.ToDouble(second) < 0 && Convert.ToDouble(first) >= 0)
            {
                fin.add("Invalid r value", "The number of objects chosen #r# cannot be a negative number.");
            }
            else if (Convert.ToDouble(first) < 0 && Convert.ToDouble(second) >= 0)
            {
                fin.add("Invalid n value", "The total number of objects #n# cannot be a negative number.");
            }
            else
            {
                fin.add("Invalid n and r values", "The total number of objects #n# and the number of objects chosen #r# cannot be negative numbers.");
            }
            return fin;
        }

        /// <summary>
        /// Dispatches on the shape of _str. Fractions are tested first, then combinations, then
        /// permutations; if none apply, the returned holder has no steps.
        /// </summary>
        public StepHolder solve()
        {
            StepHolder fin = new StepHolder();
            CompoundExprStr ex = new CompoundExprStr(_str);
            if (ex.IsFraction)
            {
                // Strips one outer pair of parentheses from the numerator through
                // CompoundFactorOper, keeping the numerator text as the fallback, then solves that
                // part recursively; the denominator gets the same treatment below.
                string a = new CompoundFactorOper(ex.getNumerator, _probInfo, true).removeExtraParenOnce(true).lastOrOriginal(ex.getNumerator);
                StepHolder temp = new Probability(a, _probInfo).solve();
                fin.merge(temp, "Evaluate the numerator.");
                string b = new CompoundFactorOper(ex.getDenominator, _probInfo, true).removeExtraParenOnce(true).lastOrOriginal(ex.getDenominator);
                StepHolder temp2 = new Probability(b, _probInfo).solve();
                fin.merge(temp2, "Evaluate the denominator.");
                // Joins each side's result into "(num)/(den)", taken by lastOrOriginal with the
                // unsolved side text as its argument. For example, results 20 and 2 give
                // "(20)/(2)", which is then simplified.
                string c = "(" + temp.lastOrOriginal(a) + ")/(" + temp2.lastOrOriginal(b) + ")";
                PolyOper temp3 = new PolyOper(c, _probInfo);
                fin.add(c, "Compose the fraction.");
                fin.merge(temp3.simplify(), "Simplify.");
            }
            else if (ex.hasCombination())
            {
                fin.merge(combination(ex));
            }
            else if (ex.hasPermutation())
            {
                // The permutation is solved here only when the expression, with its 「」 marks
                // removed, has exactly one variable; otherwise no steps are added.
                if (!ex.IsFraction && new ExprStr(ex.str.Replace("「", "").Replace("」", "")).variableCount == 1)
                {
                    fin.merge(permutation(ex));
                }
                else if (ex.IsFraction && ex.variableCount == 1)
                {
                    fin.startPoly = "(";
                    fin.endPoly = ")/" + ex.denominator.str;
                    fin.merge(permutation(new CompoundExprStr(ex.numerator.str.Replace("+", "").Replace("^", "")), true));
                    // The new prefix is the last step with every "/" and every copy of the
                    // denominator text deleted, and the denominator's permutation is merged inside
                    // "(prefix)/(" and ")".
                    fin.startPoly = "(" + fin.last.Replace("/", "").Replace(ex.denominator.str, "") + ")/(";
                    fin.endPoly = ")";
                    fin.merge(permutation(new CompoundExprStr(ex.denominator.str.Replace("+", "").Replace("^", "").Replace("(", "").Replace(")", "")), true));
                    fin.startPoly = "";
                    fin.endPoly = "";
                    // Both sides were merged with findFactorials true, so their raw products reach
                    // reduceFactorialsFromFraction before the final simplify.
                    fin.merge(new CompoundExprOper(fin.last, _probInfo).reduceFactorialsFromFraction());
                    fin.merge(new PolyOper(fin.last, _probInfo).simplify());
                }
            }
            return fin;
        }

        /// <summary>
        /// Uses the same parsing, sign checks and r&gt;n check as permutation, but with
        /// Variables.Combination. When n and r are nonzero and different, it cancels the larger of
        /// r! and (n-r)! against n!, leaving a falling product over the smaller factorial, whose
        /// factors are written from its top down to 2.
        /// </summary>
        public StepHolder combination(CompoundExprStr ex)
        {
            StepHolder fin = new StepHolder();
            Match par = Variables.Combination.Match(ex.str);
            string first = par.Groups[1].ToString().TrimStart('+');
            string second = par.Groups[2].ToString().TrimStart('+');
            if (Convert.ToDouble(first) >= 0 && Convert.ToDouble(second) >= 0)
            {
                string a = "「" + first + "」";
                string b = "「" + second + "」";
                string thisStr = a + "C" + b + "=「n」C「r」=(n!)/(r!(n-r)!)";
                fin.add(thisStr, "Find the number of possible unordered combinations when #r# items are selected from #n# available items.");
                if (float.Parse(second) > float.Parse(first))
                {
                    fin.add( "0", "Since #r>n#, it is impossible to select #"+second+"# items from a total of only #"+first+"# possible items.");
                    return fin;
                }
                thisStr = first + "!/(" + second + "!(" + first + "-" + second + ")!)";
                fin.add(thisStr, "Fill in the known values.");
                string nFactFig = "";
                string rFact = "";
                // Compares the texts after stripping '+'; a zero n, a zero r, or n equal to r goes
                // to the branches below, which write whole factorials and let PolyOper evaluate
                // them.
                if (first.TrimStart('+') != "0" && second.TrimStart('+') != "0" && first.TrimStart('+') != second.TrimStart('+'))
                {
                    string c = Convert.ToString(float.Parse(first) - float.Parse(second));
                    // Example 5C4: c is 1 and r >= c, so the numerator is "5" and the denominator
                    // loop, running from 1 down to 2, adds nothing.
                    if (double.Parse(second) >= double.Parse(c))
                    {
                        for (int i = Int32.Parse(first); i >= Int32.Parse(second) + 1; i--)
                        {
                            nFactFig += i + "*";
                        }
                        for (int i = Int32.Parse(c); i >= 2; i--)
                        {
                            rFact += i + "*";
                        }
                    }
                    else if (double.Parse(c) > double.Parse(second))
                    {
                        for (int i = Int32.Parse(first); i >= Int32.Parse(c) + 1; i--)
                        {
                            nFactFig += i + "*";
                        }
                        for (int i = Int32.Parse(second); i >= 2; i--)
                        {
                            rFact += i + "*";
                        }
                    } 
                    nFactFig = nFactFig.TrimEnd("*".ToCharArray());
                    rFact = rFact.TrimEnd("*".ToCharArray());
                    // An empty rFact means the smaller factorial is 1!, so the falling product
                    // alone is the answer and no further simplify step is added.
                    if (rFact != "")
                    {
                        fin.add("(" + nFactFig + ")/(" + rFact + ")", "Cancel out the common factorial factors.");
                        fin.merge(simplify(nFactFig, rFact));
                    }
                    else
                    {
                        fin.add(nFactFig, "Cancel out the common factorial factors.");
                    }
                }
                else if (first.TrimStart('+') == "0")
                {
                    nFactFig = "1";
                    rFact = "(" + second + "!(-" + second + ")!)";
                    fin.add("(" + nFactFig + ")/(" + rFact + ")", "Cancel out the common factorial factors.");
                    fin.merge(new PolyOper("(" + nFactFig + ")/(" + rFact + ")", _probInfo).simplify());
                }
                else if (second.TrimStart('+') == "0")
                {
                    nFactFig = first + "!";
                    rFact = first + "!";
                    fin.add("(" + nFactFig + ")/(" + rFact + ")", "Cancel out the common factorial factors.");
                    fin.merge(new PolyOper("(" + nFactFig + ")/(" + rFact + ")", _probInfo).simplify());
                }
                else if (first.TrimStart('+') == second.TrimStart('+'))
                {
                    nFactFig = first + "!";
                    rFact = second + "!";
                    fin.add("(" + nFactFig + ")/(" + rFact + ")", "Cancel out the common factorial factors.");
                    fin.merge(new PolyOper("(" + nFactFig + ")/(" + rFact + ")", _probInfo).simplify());
                }
            }
            else if (Convert.ToDouble(second) < 0 && Convert.ToDouble(first) >= 0)
            {
                fin.add("Invalid r value", "The number of objects chosen #r# cannot be a negative number.");
            }
            else if (Convert.ToDouble(first) < 0 && Convert.ToDouble(second) >= 0)
            {
                fin.add("Invalid n value", "The total number of objects #n# cannot be a negative number.");
            }
            else
            {
                fin.add("Invalid n and r values", "The total number of objects #n# and the number of objects chosen #r# cannot be negative numbers.");
            }
            return fin;
        }

        /// <summary>
        /// Replaces the first occurrence of pat in inp with repl. The check passes only when at
        /// least one character follows the match, so two stays empty when the match ends the
        /// string. Example: ("*5*4*", "*4*", "*2*") finds pos1 = 2, keeps "*5", and returns
        /// "*5*2*".
        /// </summary>
        public string myReplace(string inp, string pat, string repl, int count)
        {
            int pos1 = inp.IndexOf(pat);
            string one = inp.Substring(0, pos1);
            string two = "";
            if (pos1 - 1 + pat.Length + inp.Length - 1 - pos1 - pat.Length < inp.Length && inp.Length - 1 - pos1 - pat.Length >= 0) // safety check
            {
                two = inp.Substring(pos1 + pat.Length);
            }
            return one + repl + two;
        }

        /// <summary>
        /// Cancels the star-separated numerator factors num against the denominator factors den.
        /// Padding both with '*' lets each factor be matched as "*k*" without matching part of a
        /// longer number. Each pass tries each denominator factor j against each numerator factor
        /// k. The first pair whose quotient comes back from PolyOper without a "/" replaces k with
        /// that quotient and removes j, and the pass then restarts on the edited strings. The loop
        /// ends after a pass that leaves numStr unchanged.
        /// </summary>
        public StepHolder simplify(string num, string den)
        {
            StepHolder fin = new StepHolder();
            string numStr = "*" + num + "*";
            string denStr = "*" + den + "*";
            string temp = null;
            do
            {
                temp = numStr;
                foreach(string j in denStr.Split("*".ToCharArray()))
                {
                    foreach(string k in numStr.Split("*".ToCharArray()))
                    {
                        // Splitting the padded strings yields empty pieces at the ends, which are
                        // skipped.
                        if (j != "" & k != "") //safety
                        {
                            StepHolder temp1 = new PolyOper(k + "/" + j, _probInfo).simplify();
                            if (temp1.last != "" & temp1.last.IndexOf("/") < 0)
                            {
                                // A quotient of +1 means k and j were equal, so k is removed and
                                // the surrounding stars collapse to one.
                                if (temp1.last == "+1")
                                {
                                    numStr = myReplace(numStr, "*" + k + "*", "*", 1);
                                }
                                else
                                {
                                    numStr = myReplace(numStr, "*" + k + "*", "*" + temp1.last.Replace("+", "") + "*", 1);
                                }
                                if (denStr == temp1.last.Replace("+", ""))
                                {
                                    denStr = "";
                                    break;
                                }
                                else
                                {
                                    denStr = myReplace(denStr, "*" + j + "*", "*", 1);
                                    break;
                                }
                            }
                        }
                    }
                    // Leaves the pass once numStr has changed, so the next pass splits the updated
                    // strings instead of the old ones.
                    if (temp != numStr)
                    {
                        break;
                    }
                }
            }
            while (temp != numStr); 
            // Trace for "5*4" over "2": if PolyOper reduces 4/2 to 2, numStr becomes "*5*2*" and
            // denStr becomes "*". The next pass finds no factors in the denominator, so the step
            // is "5*2" with no denominator.
            numStr = numStr.TrimEnd("*".ToCharArray()).TrimStart("*".ToCharArray());
            denStr = denStr.TrimEnd("*".ToCharArray()).TrimStart("*".ToCharArray());
            string step_fin = null;
            if (denStr != "")
            {
                step_fin = "(" + numStr + ")/(" + denStr + ")";
            }
            else
            {
                step_fin = numStr;
            }
            fin.add(step_fin, "Cancel out the remaining common factors.");
            // The last step, whether a fraction or a plain product, goes to PolyOper for the
            // arithmetic.
            fin.merge(new PolyOper(fin.last, _probInfo).simplify());
            return fin;
        }
    }
}
