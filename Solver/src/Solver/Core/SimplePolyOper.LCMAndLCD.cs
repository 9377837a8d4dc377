/*
 * Builds step-by-step explanations, as StepHolder objects, for finding the LCM of a
 * comma-separated list and the LCD of a set of fractions on the current polynomial cPolyTxt, along
 * with vector length, term reordering, a cubic-factoring check and a perfect-square check. findLCM
 * chooses a path from flags on cPolyTxt. It factors each term, starts over if factoring changed
 * anything, and otherwise narrates prime factorizations and takes the LCM from getLCD applied to
 * the reciprocals of the numbers. getLCD folds the denominators two at a time: buildingLCDSteps
 * narrates each pair, and getLCDofTwo computes the same pair result silently so it can be carried
 * forward. Both of them use the multiple-search in buildingLCDSimpleSteps or getLCDSimple for the
 * numeric part. findLCM, vector_length, ascendingOrder and descendingOrder reassign the shared
 * cPolyTxt field, so later calls on the same instance see the rewritten text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Solver;
using Solver.BasicMath;
using Solver.Input;
using Solver.Equations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2.Parser;
using Node = Solver2.Node;
using Addition = Solver2.Operators.BinaryOperators.Addition;

namespace Solver.Core
{
    internal partial class SimplePolyOper : IOperations
    {
        /****************************************************************************
         * Find The Least Common Multiple
         * *************************************************************************/
        public StepHolder findLCM()
        {
            // Collects every step of the LCM explanation; each branch below merges its work into
            // it, and it is returned at the end.
            StepHolder exprSteps = new StepHolder();

            // Terms with variables go to prime factorization with variables, and lists of
            // fractions go to the fraction LCM routine; only plain number lists reach the long
            // branch below.
            if (cPolyTxt.hasVariableNoConst)
            {
                exprSteps.merge(new PolyListOper(cPolyTxt.str, probInfo).PrimeFactorizationWithVariables());
            }
            else if (cPolyTxt.hasFraction && !cPolyTxt.hasVariableNoConst)
            {
                exprSteps.merge(new PolyListOper(cPolyTxt.str, probInfo).findFractionsLCM(cPolyTxt.str));
            }
            else
            {
                StepHolder fLcd = getLCD(cPolyTxt);

                // tempList holds the terms already processed (possibly factored), each followed by
                // a comma, and is used as the display prefix around the term being factored.
                string tempList = "";
                // idx is the position of the current term, so the terms after it can be collected
                // as the display suffix.
                int idx = 0;
                string tempList2 = null;

                /*Begin code to build a list of LCMs for each set of two in the polynomial. See LCM function for more details.*/
                foreach (string s in cPolyTxt.str.Split(','))
                {
                    // A zero anywhere in the list makes the LCM zero, so the method stops here
                    // with that single step.
                    if (s == "+0" || s == "0")
                    {
                        exprSteps.add("0", "The LCM of #" + cPolyTxt.str + "# is #0#.");
                        return exprSteps;
                    }
                    else
                    {
                        PolyStr subTempProb = new PolyStr(s);
                        StepHolder subLastStep = new StepHolder();
                        string LCDterm = s;

                        //You may have noticed, but we need all other values in the list
                        // to compare with, so make a list of all indexes after current index.
                        tempList2 = "";
                        // tempList2 gathers the terms after the current one, each preceded by a
                        // comma; for "4,6,8" at idx 0 it becomes ",6,8".
                        string[] allTerms = cPolyTxt.str.Split(',');
                        for (int k = idx + 1; k <= allTerms.Length - 1; k++)
                        {
                            tempList2 = tempList2 + "," + allTerms[k];
                        }
                        tempList2 = tempList2.TrimEnd(',');

                        // factor() leaves last empty when the term needs no rewriting, so a
                        // non-empty last marks a term that was changed.
                        subLastStep = new PolyOper(LCDterm, probInfo).factor();
                        if (subLastStep.last != "")
                        {
                            // The processed terms and the remaining terms wrap the factored term,
                            // so the step is shown inside the whole list.
                            exprSteps.startPoly = tempList;
                            exprSteps.endPoly = tempList2;
                            exprSteps.merge(subLastStep);
                            // The factored result is factored once more and merged; its final text
                            // replaces the term in tempList.
                            subLastStep.merge(new PolyOper(subLastStep.last, probInfo).factor());
                            exprSteps.merge(subLastStep);
                            LCDterm = subLastStep.last;
                        }
                        tempList = tempList + LCDterm + ",";
                        idx++;
                    }
                }

                //Are we already evaluated?
                if (exprSteps.last != "")
                {
                    // cPolyTxt is overwritten here, so the recursive call and any later call on
                    // this instance work on the rewritten list.
                    cPolyTxt = exprSteps.toPolyStr();
                    exprSteps.startPoly = "";
                    exprSteps.endPoly = "";
                    exprSteps.merge(new PolyOper(cPolyTxt.str, probInfo).findLCM());
                }
                else
                {
                    String polyEndParameter = "";
                    bool isNegative = false;
                    // Turns the comma list into a sum, so "4,-6" becomes "4+-6" and then "4-6",
                    // and the terms can be read back one by one.
                    PolyStr myPoly = new PolyStr(cPolyTxt.str.Replace(",", "+").Replace("+-", "-").Replace("++", "+"));
                    foreach (ExprStr term in myPoly.getExprAll())
                    {
                        // Builds a sum of reciprocals such as "+1/4+1/6", so the LCD of those
                        // fractions equals the LCM of the original numbers.
                        polyEndParameter = polyEndParameter + "+1/" + term.removeFrontOper();
                    }
                    StepHolder fLCD = getLCD(new PolyStr(polyEndParameter));
                    exprSteps.IgnoreMergeStartEndPoly = true;
                    string[] values = cPolyTxt.str.Split(',');

                    // This opening step lists the general method before the per-number
                    // factorizations are shown.
                    ProbStep tempStep = new ProbStep();
                    tempStep.Add(new Explanation("LCM (The least common multiple) of two or more non-zero whole numbers is the smallest whole number that is divisible by each of those numbers. In other words, LCM is the smallest number that all of the numbers divide into evenly."));
                    tempStep.Add(new Explanation("Steps to find the LCM for {0} are:", cPolyTxt.str));
                    tempStep.Add(new Explanation("1. List the prime factors of each number."));
                    tempStep.Add(new Explanation("2. Multiply each factor the greatest number of times it occurs in either number."));
                    exprSteps.Add(tempStep);
                    //Get the prime factors of each number and build more frontal explanation steps.
                    for(int i = 0;i<values.Length;i++)
                    {
                        ProbStep tempSubStep = new ProbStep();
                        // A single negative input is enough to make the final LCM negative (see
                        // the sign handling after the loop).
                        if (new ExprStr(values[i]).isNegative)
                        {
                            isNegative = true;
                        }

                        NumberOper n = new NumberOper(values[i]);
                        StepHolder primeExplanation = new StepHolder();
                        primeExplanation.merge(n.PrimeFactorization());

                        //Now we evaluate how many times the factors occur and build step explanation
                        string [] strSp = primeExplanation.last.Split('*');
                        for(int j = 0;j<strSp.Length;j++)
                        {
                            // Counting starts only where a factor differs from the one before it,
                            // and total counts matches later in the array. For ["2","2","3"], j=0
                            // gives "2" twice, j=1 is skipped, and j=2 gives "3" once.
                            if (j == 0 || strSp[j] != strSp[j-1])
                            {
                                int total = 1;
                                for (int k = j + 1; k < strSp.Length; k++)
                                {
                                    if (strSp[j] == strSp[k])
                                    {
                                        total++;
                                    }
                                }

                                // Counts from 1 to 5 are written as words; larger counts read, for
                                // example, "7 times".
                                string occur = "";
                                if (total == 1)
                                {
                                    occur = "once";
                                }
                                else if (total == 2)
                                {
                                    occur = "twice";
                                }
                                else if (total == 3)
                                {
                                    occur = "three times";
                                }
                                else if (total == 4)
                                {
                                    occur = "four times";
                                }
                                else if (total == 5)
                                {
                                    occur = "five times";
                                }
                                else
                                {
                                    occur = total + " times";
                                }
                                tempSubStep.Add(new Explanation("{0}: Occurs " + occur, strSp[j]));
                            }
                        }
                        primeExplanation.IgnoreMergeStartEndPoly = true;
                        // PrimeFactorization reports numbers without prime factors with the text
                        // "Not prime" and marks primes with " is a prime number"; that suffix is
                        // removed for display.
                        if (primeExplanation.last.Contains("Not prime"))
                        {
                            primeExplanation.CreateMoreSteps("#" + values[i] + "# is not a prime number, and has no prime factors.");
                        }
                        else
                        {
                            primeExplanation.CreateMoreSteps("The prime factors for #" + values[i] + "# is #" + primeExplanation.last.Replace(" is a prime number", "") + "#.");
                        }

                        //Avoid displaying values in "?=" format
                        if (!primeExplanation.last.Contains("prime"))
                        {
                            exprSteps.startPoly = values[i] + "=";
                        }
                        StepHolder tempSubStepHolder = new StepHolder();
                        tempSubStepHolder.merge(primeExplanation);
                        exprSteps.merge(tempSubStepHolder);
                        exprSteps.startPoly = "";
                        exprSteps.endPoly = "";
                        // The occurrence step is added only when its text has no "prime" wording,
                        // which keeps the counting lines out for primes and non-prime results.
                        if(strSp.Length != 0 && !tempSubStep.OutputExplanation.Contains("prime") && !tempSubStep.OutputStep.Contains("prime"))
                        {
                            exprSteps.Add(tempSubStep);
                        }
                        exprSteps.startPoly = "";
                        exprSteps.endPoly = "";
                    }

                    //Evaluate LCM.
                    string final = new NumberOper(fLCD.last).PrimeFactorization().lastOrOriginal(fLCD.last).Replace(" is a prime number", "");
                    // A negative input makes the LCM negative, except when there is no prime
                    // factor at all, in which case it becomes 1.
                    if (isNegative == true)
                    {
                        if (final.ToLower() == "not prime")
                        {
                            final = "1";
                        }
                        else
                        {
                            final = "-" + final;
                        }
                    }
                    // After the wording is removed, an empty string means no number had a prime
                    // factor, and the LCM is reported as 1.
                    final = final.Replace(" is a prime number", "");
                    final = final.Replace("Not prime", "");
                    if (final != "")
                    {
                        exprSteps.add(final, "The LCM of #" + cPolyTxt.str + "# is the result of multiplying all prime factors the greatest number of times they occur in either number. In this case, the prime factors are #" + final + "#.");
                    }
                    else
                    {
                        exprSteps.add("1", "The LCM of #" + cPolyTxt.str + "# is the result of multiplying all prime factors the greatest number of times they occur in either number. In this case, no number has a prime factor so the LCM is #1#.");
                    }

                    //Display evaluated answer if result is not already numeric. For example, LCM(6,4)=2*2*3=12
                    if (final.Contains("*"))
                    {
                        StepHolder tempLast = new StepHolder();
                        tempLast.IgnoreMergeStartEndPoly = true;
                        tempLast.merge(new PolyOper(final, probInfo).simplify());

                        exprSteps.IgnoreMergeStartEndPoly = false;
                        tempLast.CreateMoreSteps(new Explanation("The LCM of {0} is {1}.", cPolyTxt.str, new Equality(SolverParser.MakeNode(final), SolverParser.MakeNode(tempLast.last))));
                        exprSteps.merge(tempLast);
                    }
                }
            }
            return exprSteps;
        }
        /**************************************************************************
         * Build Least Common Denominator By Building Steps related to term operations.
         * ***********************************************************************/
        internal StepHolder buildingLCDSteps(MonomialStr term1, MonomialStr term2)
        {
            // Narrates the LCM of two monomials. For each variable, term1's exponent is compared
            // with term2's and the larger is kept. Variables found only in term2 are added, and
            // the numeric part is narrated through buildingLCDSimpleSteps. The final line has the
            // same text that getLCDofTwo returns for this pair.
            StepHolder exprSteps = new StepHolder();
            Collection<String> varList1 = new Collection<String>();
            Collection<String> varList2 = new Collection<String>();
            String tempExpParen1 = "";
            String nStr = "";
            Boolean added = false;
            PowStr power1 = new PowStr();
            PowStr power2 = new PowStr();
            String tempPower2 = "";
            Hashtable hTable = new Hashtable();
            

            // The introduction appears only when a variable is involved; pure numbers go straight
            // to the numeric steps.
            if (term1.hasVariable() || term2.hasVariable())
            {
                //Add building steps so somebody knows what's going on.
                ProbStep tempStep = new ProbStep();
                tempStep.Add(new Explanation("For each instance of a variable included in the terms, compare the power of the variable in term one with the power of the variable in term two. Return the variable with the larger exponent."));
                tempStep.Add(new Explanation("First Term: {0}", term1.str));
                tempStep.Add(new Explanation("Second Term: {0}", term2.str));
                exprSteps.Add(tempStep);
            }

            varList1 = term1.varList();
            varList2 = term2.varList();
            foreach (String vr in varList1)
            {
                // An exponent is held as a polynomial (insideParen), so exponents like "2n+1" are
                // compared term by term.
                power1 = term1.getPower(vr, 1);
                power2 = term2.getPower(vr, 1);
                nStr = "";
                // checkedList marks which of term2's exponent terms found a partner, so the
                // leftover ones can be added afterwards; it is keyed by term text, so two
                // identical exponent terms share one entry.
                Dictionary<String, Boolean> checkedList = new Dictionary<String, Boolean>();
                Collection<ExprStr> powTwoList = power2.insideParen.getExprAlla();
                foreach (ExprStr pw2Expr in powTwoList)
                {
                    checkedList[pw2Expr.str] = false;
                }
                foreach (ExprStr pw1Expr in power1.insideParen.getExprAll())
                {
                    foreach (ExprStr pw2Expr in powTwoList)
                    {
                        // Exponent terms are paired only when their variable parts match. For
                        // x^2n+1^ against x^3n^, "2n" and "3n" pair up and 3n is kept, while the
                        // unmatched "+1" from term1 is added on its own.
                        if (pw1Expr.numerator.vars == pw2Expr.numerator.vars)
                        {
                            if (pw1Expr.numerator.valu.ToDouble() > (pw2Expr.numerator.valu.ToDouble()))
                            {
                                nStr = nStr + pw1Expr.numerator.valu + pw2Expr.numerator.vars;
                                exprSteps.add(vr + "^" + power1 + "^", "For variable #" + vr + "#, #" + vr + "^" + power1 + "^# has a greater power than #" + vr + "^" + power2 + "^# so keep #" + vr + "^" + power1 + "^#.");
                            }
                            else if (pw1Expr.numerator.valu.ToDouble() < (pw2Expr.numerator.valu.ToDouble()))
                            {
                                nStr = nStr + pw2Expr.numerator.valu + pw2Expr.numerator.vars;
                                exprSteps.add(vr + "^" + power2 + "^", "For variable #" + vr + "#, #" + vr + "^" + power2 + "^# has a greater power than #" + vr + "^" + power1 + "^# so keep #" + vr + "^" + power2 + "^#.");
                            }
                            else
                            {
                                // On equal powers the coefficient is the same either way; term1's
                                // power is the one named in the explanation.
                                nStr = nStr + pw1Expr.numerator.valu + pw2Expr.numerator.vars;
                                exprSteps.add(vr + "^" + power1 + "^", "For variable #" + vr + "#, #" + vr + "^" + power1 + "^# and #" + vr + "^" + power2 + "^# have the same power so keep #" + vr + "^" + power1 + "^#.");
                            }
                            checkedList[pw2Expr.str] = true;
                            added = true;
                        }
                    }
                    // An exponent term of term1 with no partner in term2 is kept unchanged; added
                    // is then reset for the next term.
                    if (!added)
                    {
                        nStr += pw1Expr.str;
                    }
                    added = false;
                }
                foreach (ExprStr pw2Expr in powTwoList)
                {
                    if (!checkedList[pw2Expr.str])
                    {
                        nStr += pw2Expr.str;
                    }
                }
                // When several exponent terms were gathered, they are simplified into one
                // expression before being written as the power.
                if (new PolyStr(nStr).numberOfTerms > 1)
                {
                    nStr = new PolyOper(nStr, probInfo).simplify().last;
                }
                // Powers use the "^...^" notation found throughout this file, so x with exponent 3
                // is written "x^3^".
                tempExpParen1 = tempExpParen1 + vr + "^" + nStr + "^";
                // hTable records which variables came from term1, so the next loop adds only
                // variables that appear only in term2.
                hTable[vr] = true;
            }
            foreach (String vr in varList2)
            {
                if (!Convert.ToBoolean(hTable[vr]))
                {
                    tempPower2 = "";
                    foreach (ExprStr a in term2.getPower(vr, 1).insideParen.getExprAll())
                    {
                        tempPower2 += a.str;
                    }

                    // An empty exponent text writes the bare variable instead of an empty power.
                    if (tempPower2 == "")
                    {
                        exprSteps.add(vr, "Variable: #" + vr + "#");
                        tempExpParen1 = tempExpParen1 + vr;
                    }
                    else
                    {
                        exprSteps.add(vr + "^" + tempPower2 + "^", "Variable: #" + vr + "#");
                        tempExpParen1 = tempExpParen1 + vr + "^" + tempPower2 + "^";
                    }
                }
            }

            // The numeric part is narrated from both whole terms written as a signed sum;
            // buildingLCDSimpleSteps reads only their numeric values.
            exprSteps.merge(buildingLCDSimpleSteps(new PolyStr(term1.addplus() + term2.addplus())));
            String term3;
            // When either coefficient is 1, the other coefficient is already the numeric LCM, so
            // the multiple-search is skipped.
            if (term1.valu.isOne)
            {
                term3 = term2.valu.str;
            }
            else if (term2.valu.isOne)
            {
                term3 = term1.valu.str;
            }
            else
            {
                term3 = getLCDSimple(new PolyStr(term1.valu.addplus() + term2.valu.addplus()));
            }
            // A numeric LCM of 1 is left out when there is a variable part, so 1 and x^2^ give
            // "x^2^" rather than "1x^2^".
            if (new MonomialStr(term3).isOne && tempExpParen1 != "")
            {
                exprSteps.add(tempExpParen1, "Multiply all saved numbers and variables and their powers together:");

                return exprSteps;
            }
            else
            {
                exprSteps.add(term3 + tempExpParen1, "Multiply all saved numbers and variables and their powers together:");
                return exprSteps;
            }
            
        }
        /***************************************************************************
         * Evaluate polynomial to get LCD.
         **************************************************************************/
        private StepHolder getLCD(PolyStr poly)
        {
            // Finds the LCD as the LCM of all denominators, folded left to right: LCD(a,b,c) =
            // LCM(LCM(a,b),c). With denominators 4, 6 and 10, the pair gives 12 and then 60.
            StepHolder exprSteps = new StepHolder();
            ExprStr[] temp1 = poly.getExprAll();
            List<String> arr2 = new List<String>();

            if (temp1.Length > 1)
            {
                String startStr = "";
                String startStr2 = "";
                for (int j = 0; j < temp1.Length; j++)
                {
                    // A term without a denominator counts as having denominator 1.
                    if (temp1[j].denominator.str == "")
                    {
                        arr2.Add("1");
                    }
                    else
                    {
                        arr2.Add(temp1[j].denominator.str);
                    }
                    startStr = startStr + arr2[j] + ",";
                    startStr2 = startStr2 + temp1[j].str + ",";
                }
                startStr = startStr.TrimEnd(',');
                startStr2 = startStr2.TrimEnd(',');
                exprSteps.add("LCM(" + startStr + ")", "To find the LCD of a set of numbers (#" + startStr2 + "#), find the LCM of the denominators.");
                // With at least two terms, arr2[0] and arr2[1] both exist; the first pair is
                // narrated and its result is computed separately below.
                exprSteps.merge(buildingLCDSteps(new MonomialStr(arr2[0]), new MonomialStr(arr2[1])), "Calculate the LCM of first two denominators in the list, #" + arr2[0] + "# and #" + arr2[1] + "#.");
                // fLCD carries the running LCM from pair to pair; getLCDofTwo gives the same value
                // that buildingLCDSteps narrates, without building steps.
                MonomialStr fLCD = getLCDofTwo(new MonomialStr(arr2[0]), new MonomialStr(arr2[1]));

                for (int j = 2; j <= temp1.Length - 1; j++)
                {
                    String tempStr = "Calculate the LCM of the previously calculated LCM, #" + fLCD.str + "#, and the next denominator in the list, #" + arr2[j] + "#.";
                    // The last fold adds a note that its result is the LCD.
                    if (j == temp1.Length - 1)
                    {
                        tempStr += " Since this is the last denominator in the list, the result is the LCD.";
                    }
                    exprSteps.merge(buildingLCDSteps(fLCD, new MonomialStr(arr2[j])), tempStr);
                    fLCD = getLCDofTwo(fLCD, new MonomialStr(arr2[j]));
                }
            }
            else if (temp1.Length == 1)
            {
                // A single term's own denominator is the LCD; an empty polynomial falls through
                // both branches and returns no steps.
                exprSteps.add(new FractionStr(poly.str).denominator.str, "Since this is the only denominator in the list, the result is the LCD: #" + new FractionStr(poly.str).denominator.str + "#.");
            }
            return exprSteps;
        }
        /******************************************************************************
         * Return the steps for the least common denominator. Overload of previous function.
         *****************************************************************************/
        public StepHolder getLCD()
        {
            // Works on the shared cPolyTxt field.
            return getLCD(cPolyTxt);
        }

        /*****************************************************************************
         * Build Least Common Multiple of two terms.
         * **************************************************************************/
        private MonomialStr getLCDofTwo(MonomialStr term1, MonomialStr term2)
        {
            // Computes the same pair LCM as buildingLCDSteps, without explanations, as a
            // MonomialStr ready for the next fold in getLCD.
            Collection<String> varList1 = new Collection<String>();
            Collection<String> varList2 = new Collection<String>();
            String tempExpParen1 = "";
            String nStr = "";
            Boolean added = false;
            PowStr power1 = new PowStr();
            PowStr power2 = new PowStr();
            Collection<ExprStr> powTwoList;
            Collection<ExprStr> powAll2 = new Collection<ExprStr>();
            String tempPower2 = "";
            Hashtable hTable = new Hashtable();

            varList1 = term1.varList();
            varList2 = term2.varList();
            foreach (String vr in varList1)
            {
                power1 = term1.getPower(vr, 1);
                power2 = term2.getPower(vr, 1);
                nStr = "";
                // Matched exponent terms are removed from powTwoList, so that whatever is left can
                // be added later.
                powTwoList = power2.insideParen.getExprAlla();
                // powAll2 is a copy used for iterating, because removing items from the Collection
                // being enumerated would make the foreach throw an InvalidOperationException.
                powAll2 = new Collection<ExprStr>();
                foreach (ExprStr pw2Expr in powTwoList)
                {
                    powAll2.Add(pw2Expr);
                }
                foreach (ExprStr pw1Expr in power1.insideParen.getExprAll())
                {
                    foreach (ExprStr pw2Expr in powAll2)
                    {
                        if (pw1Expr.numerator.vars == pw2Expr.numerator.vars)
                        {
                            // Ties go to the else branch and take term2's value, which is equal to
                            // term1's.
                            if (pw1Expr.numerator.valu.ToDouble() > (pw2Expr.numerator.valu.ToDouble()))
                            {
                                nStr = nStr + pw1Expr.numerator.valu + pw2Expr.numerator.vars;
                            }
                            else
                            {
                                nStr = nStr + pw2Expr.numerator.valu + pw2Expr.numerator.vars;
                            }
                            powTwoList.Remove(pw2Expr);
                            added = true;
                        }
                    }
                    if (!added)
                    {
                        nStr += pw1Expr.str;
                    }
                    added = false;
                }
                // Exponent terms of term2 that never found a partner are added to the power
                // unchanged.
                foreach (ExprStr pw2Expr in powTwoList)
                {
                    nStr += pw2Expr.str;
                }
                if (new PolyStr(nStr).numberOfTerms > 1)
                {
                    nStr = new PolyOper(nStr, probInfo).simplify().last;
                }
                tempExpParen1 = tempExpParen1 + vr + "^" + nStr + "^";
                hTable[vr] = true;
            }
            foreach (String vr in varList2)
            {
                // Only variables missing from term1 are added here, with term2's power or bare
                // when that power text is empty.
                if (!Convert.ToBoolean(hTable[vr]))
                {
                    tempPower2 = "";
                    foreach (ExprStr a in term2.getPower(vr, 1).insideParen.getExprAll())
                    {
                        tempPower2 += a.str;
                    }

                    if (tempPower2 == "")
                    {
                        tempExpParen1 = tempExpParen1 + vr;
                    }
                    else
                    {
                        tempExpParen1 = tempExpParen1 + vr + "^" + tempPower2 + "^";
                    }
                }
            }

            String term3;
            // Same choice of numeric part as in buildingLCDSteps: a coefficient of 1 defers to the
            // other one, otherwise the multiple-search is used.
            if (term1.valu.isOne)
            {
                term3 = term2.valu.str;
            }
            else if (term2.valu.isOne)
            {
                term3 = term1.valu.str;
            }
            else
            {
                term3 = getLCDSimple(new PolyStr(term1.valu.addplus() + term2.valu.addplus()));
            }
            // The 1 is dropped when there is a variable part, so the returned monomial has no
            // leading "1".
            if (new MonomialStr(term3).isOne && tempExpParen1 != "")
            {
                return new MonomialStr(tempExpParen1);
            }
            else
            {
                return new MonomialStr(term3 + tempExpParen1);
            }
        }
        /******************************************************************************************
         * Build Small least common denominator
         * Builds steps
         * For find least common denominator.
         * ***************************************************************************************/
        private StepHolder buildingLCDSimpleSteps(PolyStr numberList)
        {
            // Searches multiples of the largest numeric value, up to the product of all values,
            // for the first one that every value divides. For 4 and 6, the largest is 6 and the
            // product is 24; 6 fails (6/4=1.5) and 12 passes.
            StepHolder exprSteps = new StepHolder();
            double product = 0;
            Collection<ExprStr> numbers = new Collection<ExprStr>();
            double largest = 0;
            Boolean multf = false;
            numbers = numberList.getExprAlla();
            // product starts at 1 so the loop multiplies in every numeric value.
            product = 1;
            String termGetter = "";

            foreach (ExprStr s in numbers)
            {
                termGetter = termGetter + s.numerator.valu.str + "*";
                if (s.numerator.valu.ToDouble() > largest)
                {
                    largest = s.numerator.valu.ToDouble();
                }
                product *= s.numerator.valu.ToDouble();
            }
            termGetter = termGetter.TrimEnd('*');

            ProbStep tempStep = new ProbStep();
            tempStep.Add(new Explanation("Find the values of the numerical part of each term. Select the largest one, which in this case is {0}. Multiply them together to get the current total. In this case, the current total is {1}.", largest, product));
            tempStep.Add(new Explanation("{0}", new Equality(new WordLiteral("Current Total"), (Node)product)));
            exprSteps.Add(tempStep);

            // Steps through largest, 2*largest, and so on; the product always qualifies when the
            // values are positive whole numbers, so it bounds the search.
            for (double i = Convert.ToInt64(largest); i <= Convert.ToInt64(product); i += Convert.ToInt64(largest))
            {
                multf = true;
                foreach (ExprStr es in numbers)
                {

                    // A value divides the total when the quotient rounded to a whole number equals
                    // the exact quotient.
                    if (Convert.ToInt64(i / es.numerator.valu.ToDouble()) != (i / es.numerator.valu.ToDouble()))
                    {
                        multf = false;
                    }
                }
                if (multf)
                {
                    // The first total that passes is the numeric LCD, and the steps end here.
                    exprSteps.add(i.ToString(), "Check each value in the numerical part of each term against the current total. Since the current total is evenly divisible, return it. That is the least common denominator of the numerical part of the fraction.");
                    return exprSteps;
                }
                else
                {
                    tempStep = new ProbStep();
                    tempStep.Add(new Explanation("Check each value in the numerical part of each term against the current total. Since the current total is not evenly divisible, add the largest value to it and test again. If the current total becomes greater than the product of each numerical term, there is no LCD."));
                    // Each failed check shows the next total as an equality, for example "Current
                    // Total = 6 + 6 = 12".
                    tempStep.Add(new Explanation("{0}", new Equality(new WordLiteral("Current Total"), new Equality(new Addition((Node)i, (Node)largest, true, false, false), (Node)(i + largest)))));
                    exprSteps.Add(tempStep);
                }
            }
            // If no multiple passes, the steps end without a result line.
            return exprSteps;
        }
        /*****************************************************************************************************
         * Find Least common denominator of Numbers only.
         * **************************************************************************************************/
        private String getLCDSimple(PolyStr numberList)
        {
            // Runs the same multiple-search as buildingLCDSimpleSteps and returns only the number
            // as text, for example "12" for 4 and 6.
            double product = 0;
            Collection<ExprStr> numbers = new Collection<ExprStr>();
            double largest = 0;
            Boolean multf = false;
            numbers = numberList.getExprAlla();
            product = 1;
            foreach (ExprStr s in numbers)
            {
                if (s.numerator.valu.ToDouble() > largest)
                {
                    largest = s.numerator.valu.ToDouble();
                }
                product *= s.numerator.valu.ToDouble();
            }
            // The loop uses a long counter; the bounds come from rounding the double largest and
            // product.
            for (long i = Convert.ToInt64(largest); i <= Convert.ToInt64(product); i += Convert.ToInt64(largest))
            {
                multf = true;
                foreach (ExprStr es in numbers)
                {

                    if (Convert.ToInt64(i / es.numerator.valu.ToDouble()) != (i / es.numerator.valu.ToDouble()))
                    {
                        multf = false;
                    }
                }
                if (multf)
                {
                    return (i).ToString();
                }
            }
            // An empty string means no multiple up to the product passed.
            return "";
        }

        /********************************************************************************************
         * Evaluate the length of a vector
         * *******************************************************************************************/
        internal StepHolder vector_length()
        {
            StepHolder exprSteps = new StepHolder();
            String val1 = "";
            String val2 = "";

            // For an equation such as "v=3i+4j", only the right side is kept, and cPolyTxt is
            // overwritten with it.
            if (cPolyTxt.hasEqual)
            {
                EquationStr t = new EquationStr(cPolyTxt.str);
                cPolyTxt = new PolyStr(t.RightSide.str);
            }
            // The i and j components are taken from the terms that contain those variables; a
            // missing component leaves its value empty.
            foreach (ExprStr es in cPolyTxt.getExprAll())
            {
                if (es.hasVariable("i"))
                {
                    val1 = es.getExprExceptVar("i");
                }
                else if (es.hasVariable("j"))
                {
                    val2 = es.getExprExceptVar("j");
                }
            }
            // "~;2;(...)~" is the square-root notation used in this file, so 3i+4j becomes
            // ~;2;((3)^2^+(4)^2^)~, which simplifies to 5.
            String lStr = "~;2;((" + val1 + ")^2^+(" + val2 + ")^2^)~";
            // The "l=" prefix shows the formula step as an assignment to the length.
            exprSteps.startPoly = "l=";
            exprSteps.add(lStr, "The length of the vector is the square root of the quantity of the #i# coordinate squared plus the #j# coordinate squared.");

            var steps = new StepHolder();
            steps.merge(new PolyOper(lStr, probInfo).simplify());
            steps.CreateMoreSteps("Evaluate the square root.");
            exprSteps.merge(steps);

            return exprSteps;
        }


        /*************************************************************
         * Resort Polynomial into numerical order from left to right.
         * from lowest order to highest order
         * ***********************************************************/
        public StepHolder ascendingOrder()
        {
            StepHolder exprSteps = new StepHolder();
            // Simplifying first combines like terms; cPolyTxt is then replaced by the simplified
            // text, or kept as it was if there was nothing to simplify.
            exprSteps.merge(new PolyOper(cPolyTxt.str, probInfo).simplify());
            cPolyTxt = new PolyStr(exprSteps.lastOrOriginal(cPolyTxt.str));

            CompoundPolyStr cPolyStr = new CompoundPolyStr(new SimplePolyOper(cPolyTxt.str, probInfo).ArrangePoly().lastOrOriginal(cPolyTxt.str));
            String tempStr = "";
            // Each term is put in front of the text so far, which reverses the order from
            // ArrangePoly; "x^2^+2x+1" would become "1+2x+x^2^".
            foreach (CompoundExprStr ce in cPolyStr.getExprAll())
            {
                tempStr = ce + "+" + tempStr;
            }
            // Prepending leaves a trailing "+" to trim, and a negative term joined with "+" is
            // rewritten from "+-" to "-".
            tempStr = tempStr.Replace("+-", "-").TrimEnd('+');
            String des = "Reorder the polynomial #" + cPolyTxt.str + "# alphabetically from left to right, starting with the lowest order term.";
            exprSteps.add(tempStr, des);
            return exprSteps;
        }


        public StepHolder descendingOrder()
        {
            // Simplifies and stores the result in cPolyTxt, then arranges it with
            // ArrangePoly(true).
            StepHolder exprSteps = new StepHolder();
            exprSteps.merge(new PolyOper(cPolyTxt.str, probInfo).simplify());
            cPolyTxt = new PolyStr(exprSteps.lastOrOriginal(cPolyTxt.str));
            exprSteps.merge(ArrangePoly(true));

            return exprSteps;
        }

        public StepHolder checkFactorCubics()
        {
            // Tries to write a four-term polynomial whose first and last terms are perfect cubes
            // as (a+b)^3^ or (a-b)^3^; it returns no steps unless the expansion matches.
            StepHolder expressSteps = new StepHolder();
            if (cPolyTxt.numberOfTerms == 4 && cPolyTxt.getExpr(0).isPerfectRoot(3) && cPolyTxt.getExpr(3).isPerfectRoot(3))
            {
                String pw3 = (new PolyOper("~;3;" + cPolyTxt.getExpr(0).str + "~", probInfo).simplify().last).TrimStart('+');
                // The last term's sign is removed before its cube root is taken, and the sign then
                // chooses + or - in the binomial. For x^3^+3x^2^+3x+1 this gives "(x+1)^3^".
                String pw3_2 = (new PolyOper("~;3;" + cPolyTxt.getExpr(3).str.TrimStart('-') + "~", probInfo).simplify().last).TrimStart('+');
                String t1 = "";
                if (!cPolyTxt.getExpr(3).str.Contains("-"))
                {
                    t1 = "(" + pw3 + "+" + pw3_2 + ")^3^";
                }
                else
                {
                    t1 = "(" + pw3 + "-" + pw3_2 + ")^3^";
                }
                PolyOper p1 = new PolyOper(t1, probInfo);
                PolyStr p2 = new PolyStr(p1.simplify().last);
                int matchingTerms = 0;
                // Compares every original term with every expanded term, with leading signs
                // normalized by addplus; all four must find a match, so an expansion with any
                // different term is rejected.
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (cPolyTxt.getExpr(i).addplus() == p2.getExpr(j).addplus())
                        {
                            matchingTerms++;
                        }
                    }
                }
                if (matchingTerms == 4)
                {
                    expressSteps.add(t1, "The factor of #" + cPolyTxt.str + "# is #" + t1 + "#.");
                }
            }
            return expressSteps;
        }

        public StepHolder determineIfPerfectSquare()
        {
            StepHolder exprSteps = new StepHolder();
            //this condition handles case where there's only on term
            // for example 4x^2^ is perfect number because it has even square x^2^
            // means the term is squared
            ProbStep tempPstep;
            // A single term is a perfect square exactly when it has an exact square root.
            if (cPolyTxt.numberOfTerms == 1)
            {
                if (cPolyTxt.getExpr(0).isPerfectRoot(2))
                {
                    tempPstep = new ProbStep();
                    tempPstep.Add(new Explanation("There is only one term in the given polynomial and it is squared, which means that the polynomial is a perfect square."));
                    tempPstep.Add(new Explanation("The polynomial is a perfect square."));
                    exprSteps.Add(tempPstep);
                }
                else
                {
                    tempPstep = new ProbStep();
                    tempPstep.Add(new Explanation("There is only one term in the given polynomial and it does not have an even power (not squared), which means that the polynomial is not a perfect square."));
                    tempPstep.Add(new Explanation("The polynomial is not a perfect square."));
                    exprSteps.Add(tempPstep);
                }
            }

            //this condition handles case where there's exactly three terms involved
            // for example 4x^2^ + 4x + 1 since 4x^2^ is perfect square, 1 can be
            // written as 1^2^, and 4x is 2(2x)(1). we expand this with help of completing in square to
            // arrive at perfect square equation
            else if (cPolyTxt.numberOfTerms == 3)
            {
                StepHolder miniSteps = new StepHolder();
                exprSteps.Add(new ProbStep(new Explanation("A trinomial can be a perfect square if it satisfies the following:"),
                                           new Explanation("The first term is a perfect square."),
                                           new Explanation("The third term is a perfect square."),
                                           new Explanation("The middle term is either {0} or {1} times the product of the square root of the first term and the square root of the third term.", 2, -2),
                                           new Explanation("{0}", "(a-b)^2^=a^2^-2ab+b^2^")));

                // The trinomial is simplified before testing, and the simplify steps are shown
                // with their own heading.
                miniSteps.merge(this.simplify());
                miniSteps.CreateMoreSteps("Simplify the polynomial #" + cPolyTxt.str + "#.");
                exprSteps.merge(miniSteps);

                Collection<String> eachTerm = new Collection<String>();
                foreach (ExprStr es in cPolyTxt.getExprAll())
                {
                    eachTerm.Add(es.str);
                }
                StepHolder serCoe = new StepHolder();
                // Factoring is the actual test: the polynomial counts as a perfect square when the
                // factored form has power 2, such as (2x+1)^2^.
                serCoe.merge(new PolyOper(cPolyTxt.str, probInfo).factor(true));

                if (new FactorStr(serCoe.last).power.replaceFrontPlus() == "2")
                {
                    StepHolder sqr1 = new StepHolder();
                    // The square roots of the first and third terms serve as a and b in the
                    // explanation only; they do not decide the result.
                    sqr1.merge(new PolyOper("~;2;(" + eachTerm[0] + ")~", probInfo).simplify());
                    sqr1.CreateMoreSteps("Find #a#, which is the square root of the first term #" + eachTerm[0] + "#. The square root of the first term is #~;2;(" + eachTerm[0] + ")~=" + sqr1.last + "#, so the first term is a perfect square.");
                    exprSteps.merge(sqr1);

                    StepHolder sqr2 = new StepHolder();
                    sqr2.merge(new PolyOper("~;2;(" + eachTerm[2] + ")~", probInfo).simplify());
                    sqr2.CreateMoreSteps("Find #b#, which is the square root of the third term #" + eachTerm[2] + "#. The square root of the third term is #~;2;(" + eachTerm[2] + ")~=" + sqr2.last + "#, so the third term is a perfect square.");
                    exprSteps.merge(sqr2);

                    // The sign of the middle term decides whether the explanation says -2 or 2
                    // times a*b.
                    if (new CompoundExprStr(eachTerm[1]).isNegative)
                    {
                        exprSteps.add("The polynomial is a perfect square. " + serCoe.last, "The first term #" + eachTerm[0] + "# is a perfect square. The third term #" + eachTerm[2] + "# is a perfect square. The middle term #" + eachTerm[1] + "# is #-2# times the product of the square root of the first term #" + sqr1.last + "# and the square root of the third term #" + sqr2.last + "#.");
                    }
                    else
                    {
                        exprSteps.add("The polynomial is a perfect square. " + serCoe.last, "The first term #" + eachTerm[0] + "# is a perfect square. The third term #" + eachTerm[2] + "# is a perfect square. The middle term #" + eachTerm[1] + "# is #2# times the product of the square root of the first term #" + sqr1.last + "# and the square root of the third term #" + sqr2.last + "#.");
                    }
                }
                else
                {
                    exprSteps.Add(new ProbStep(new Explanation("The polynomial does not satisfy all qualifiers for being a perfect square."),
                                               new Explanation("The polynomial is not a perfect square")));
                }
            }
            else
            {
                // Any number of terms other than one or three is reported as not a perfect square,
                // after the same list of trinomial criteria.
                exprSteps.Add(new ProbStep(new Explanation("A trinomial can be a perfect square if it satisfies the following:"),
                                           new Explanation("The first term is a perfect square."),
                                           new Explanation("The third term is a perfect square."),
                                           new Explanation("The middle term is either {0} or {1} times the product of the square root of the first term and the square root of the third term.", 2, -2),
                                           new Explanation("{0}", "(a-b)^2^=a^2^-2ab+b^2^")));
                exprSteps.Add(new ProbStep(new Explanation("The polynomial does not satisfy all qualifiers for being a perfect square."),
                                           new Explanation("The polynomial is not a perfect square")));
            }
            return exprSteps;
        }
    }
}
