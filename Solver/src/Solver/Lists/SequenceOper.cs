/*
 * Builds step-by-step explanations for number sequences: classifying a list as arithmetic or
 * geometric, writing its nth-term formula, and evaluating a chosen term, the sum of the first n
 * terms, the next term or an infinite geometric sum. IdentifySequence is the hub: it compares
 * consecutive differences and ratios of the list's items and records the outcome in IsArith,
 * IsGeom and the stored ratio, which the term and sum methods call first and then read. When the
 * list is two equations giving terms at known positions, separate derivations solve for the common
 * ratio or difference and then the first term. A formula in n is handled by evaluating it at n =
 * 1, 2, 3 and running a second instance on those terms.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

using Solver.Solver2.Explanations;
using Solver.Equations;
using Solver.Input;
using Solver.Core;

namespace Solver.Lists
{
    class SequenceOper : ListOper
    {
        /// <summary>
        /// Common ratio, written only by IdentifySequence when the geometric test passes; the sum
        /// methods read it only after IsGeom has been set.
        /// </summary>
        ExprStr _r = new ExprStr();

        public SequenceOper(string ins, ProblemInfo pInfo) : base(ins, pInfo) { }

        /// <summary>
        /// Substitutes 1, 2 and 3 into a one-variable formula and simplifies each, joining the
        /// results with commas, so 2n+1 yields the terms 3, 5 and 7. Returns an empty string when
        /// there is no variable or more than one non-constant variable, which both callers treat as
        /// nothing to do.
        /// </summary>
        private string GetSeq()
        {
            String sq = "";
            String str = ListTxt.Str;
            if (new PolyStr(str).hasVariable())
            {
                PolyStr p = new PolyStr(str);
                
                if (p.VarListNoConstantsA().Count == 1)
                {
                    for (int i = 1; i <= 3; i++)
                    {
                        p = new PolyStr(str);
                        sq = sq + new PolyOper(p.Substitute(p.getVar(0), Convert.ToString(i), false), ProbInfo).simplify(false).last + ",";
                    }
                    sq = sq.TrimEnd(',');
                    return sq;
                }
            }
            return "";
        }

        /// <summary>
        /// A new instance built on the three generated terms finds the nth term, and the original
        /// formula is passed as a ready equation so substitution uses it instead of a derived one.
        /// Returns an empty StepHolder when GetSeq finds nothing.
        /// </summary>
        public StepHolder FindTheNthTermGiven(int n)
        {
            StepHolder sh = new StepHolder();
            String sq = GetSeq();
            if (sq != "")
            {
                sh.merge(new SequenceOper(sq, ProbInfo).FindTheNthTerm(n, "a「n」=" + ListTxt.Str));
            }
            return sh;
        }

        /// <summary>
        /// The new instance classifies the three generated terms itself, so a formula whose first
        /// three terms are neither arithmetic nor geometric yields the cannot-find-the-sum step.
        /// </summary>
        public StepHolder FindTheSumNGiven(int n)
        {
            StepHolder sh = new StepHolder();
            String sq = GetSeq();
            if (sq != "")
            {
                sh.merge(new SequenceOper(sq, ProbInfo).FindTheSumN(n, "a「n」=" + ListTxt.Str));
            }
            return sh;
        }

        /// <summary>
        /// An empty noIdentify means the formula comes from the last identification step, whose
        /// steps are kept; otherwise noIdentify is the formula and the identification steps are
        /// dropped.
        /// </summary>
        public StepHolder FindTheNthTerm(int n, String noIdentify)
        {
            StepHolder sh = new StepHolder();
            EquationStr eq;
            // Runs in both cases because it sets IsArith, IsGeom and the ratio as side effects.
            StepHolder identify = IdentifySequence();
            if (noIdentify == "")
            {
                sh.merge(identify);
                eq = new EquationStr(sh.last);
            }
            else
            {
                eq = new EquationStr(noIdentify);
            }

            // Only identification can set problemComplete, so with a supplied formula substitution
            // always runs; for an unclassifiable list nothing more is added.
            if (!sh.problemComplete)
            {
                // Substituting n also reaches the subscript, and the two replacements drop
                // parentheses placed right inside the subscript brackets; for 3,7,11 and n=5 the
                // simplification ends at 19.
                String equat = eq.Substitute("n", Convert.ToString(n), false).Replace("「(", "「").Replace(")」", "」");
                sh.add(equat, "Substitute in the value of #n# to find the #n#th term.");
                eq = new EquationStr(sh.last);
                sh.startPoly = eq.LeftSide.str + eq.Equal;
                sh.merge(new PolyOper(eq.RightSide.str, ProbInfo).simplify(false));
            }
            return sh;
        }

        public StepHolder FindTheNthTerm(int n)
        {
            return FindTheNthTerm(n, "");
        }

        /// <summary>
        /// Arithmetic lists use n/2*(a1 + an) and geometric lists a1*(r^n - 1)/(r - 1); anything
        /// else gets one step saying the sum cannot be found. noidentify is forwarded only in the
        /// arithmetic branch.
        /// </summary>
        public StepHolder FindTheSumN(int n, String noidentify)
        {
            StepHolder sh2 = new StepHolder();
            StepHolder identify = new StepHolder();
            identify.merge(IdentifySequence());

            if (!identify.problemComplete)
            {
                String eqn;
                // fracOrInt ends true only when some item has a fraction and no item without a
                // fraction has a decimal, since a decimal item sets it false and stops the scan.
                // When false, an all-integer list included, a decimal form of the sum is appended.
                bool fracOrInt = false;
                foreach (ExprStr exS in ListTxt.ItemsExprStr)
                {
                    if (exS.hasFraction)
                    {
                        fracOrInt = true;
                    }
                    else
                    {
                        if (exS.hasDecimal())
                        {
                            fracOrInt = false;
                            break;
                        }
                    }
                }

                // For 2,4,6 and n=3 the nth-term steps give 6 as the third term, and 3/2*(2+6)
                // simplifies to 12.
                if (IsArith)
                {
                    eqn = "S「n」=n/2*(a「1」PLUSa「n」)";
                    sh2.add(eqn, "This is the formula to find the sum of the first #n# terms of the sequence.  To evaluate it, the values of the first and #n#th terms must be found.");
                    // In this branch the identification steps arrive through FindTheNthTerm, and
                    // the right side of its last step supplies the last term.
                    sh2.merge(FindTheNthTerm(n, noidentify));
                    EquationStr temp = new EquationStr(sh2.last);
                    String addPlus = temp.RightSide.addplus();
                    eqn = "S「" + n + "」=" + n + "/2*(" + ListTxt.ItemsExprStr[0].str + addPlus + ")";
                    sh2.add(eqn, "Replace the variables with the known values to find #S「" + n + "」#.");
                    sh2.startPoly = "S「" + n + "」=";
                    StepHolder tempSH = new PolyOper(n + "/2*(" + ListTxt.ItemsExprStr[0].str + addPlus + ")", ProbInfo).simplify(false);
                    sh2.merge(tempSH);
                    if (!fracOrInt)
                    {
                        sh2.add(tempSH.toDecimal().ToString(), "Convert the fraction to a decimal.");
                    }
                }
                else if (IsGeom)
                {
                    sh2.merge(identify);

                    eqn = "S「n」=a「1」(r^n^-1)/(r-1)";
                    sh2.add(eqn, "This is the formula to find the sum of the first #n# terms of the geometric sequence.  To evaluate it, find the values of #r# and #a「1」#.");
                    // For 1,2,4 and n=3 the ratio is 2 and 1*((2)^3^-1)/(2-1) simplifies to 7. A
                    // ratio of 1 never reaches here, because a constant list passes the difference
                    // test first and is classified arithmetic.
                    eqn = "S「" + n + "」=" + ListTxt.ItemsExprStr[0].str + "*((" + _r.str + ")^" + n + "^-1)/(" + _r.str + "-1)";
                    sh2.add(eqn, "Replace the variables with the known values to find #S「" + n + "」#.");
                    sh2.startPoly = "S「" + n + "」=";
                    StepHolder tempSH = new PolyOper(ListTxt.ItemsExprStr[0].str + "*((" + _r.str + ")^" + n + "^-1)/(" + _r.str + "-1)", ProbInfo).simplify(false);
                    sh2.merge(tempSH);
                    if (!fracOrInt)
                    {
                        sh2.add(tempSH.toDecimal().ToString(), "Convert the fraction to a decimal.");
                    }
                }
            }
            else
            {
                sh2.Add(new ProbStep { new Explanation("The sequence is not a geometric or arithmetic sequence because there is no common difference or common ratio between each term. Since it is not geometric or arithmetic, the sum cannot be found."), new Explanation("Cannot find the sum") });
            }

            return sh2;
        }

        /// <summary>
        /// Both flags are set only to true, by IdentifySequence, and are never cleared in this
        /// class.
        /// </summary>
        public bool IsGeom { get; set; }

        public bool IsArith { get; set; }

        public StepHolder FindTheSumN(int n)
        {
            return FindTheSumN(n, "");
        }

        /// <summary>
        /// IdentifySequence(true) stops right after classification, enough here because only IsGeom
        /// and the ratio are needed. For 8,4,2 the ratio is 1/2 and 8/(1-1/2) simplifies to 16.
        /// </summary>
        public StepHolder FindSumInfiniteSeries()
        {
            StepHolder sh = new StepHolder();
            sh.merge(IdentifySequence(true));

            if (IsGeom)
            {
                // Only a ratio strictly between -1 and 1 gives a sum; a ratio of exactly 1 or -1
                // also lands in the No Solution branch.
                if (_r.toDecimal() < 1 && _r.toDecimal() > -1)
                {
                    sh.add("S「INFINITY」=a/(1-r)", "The sum of a series #S「n」# is calculated using the formula #S「n」=a(1-r^n^)/(1-r)#. For the sum of an infinite geometric series #S「INFINITY」#, as #n# approaches #INFINITY#, #(1-r^n^)# approaches #1#. Thus, #a(1-r^n^)/(1-r)# approaches #a/(1-r)#.");
                    PolyOper po = new PolyOper(ListTxt.ItemsExprStr[0] + "/(1-" + _r + ")", ProbInfo);
                    sh.startPoly = "S「INFINITY」=";
                    sh.add(ListTxt.ItemsExprStr[0] + "/(1-" + _r + ")", "The values #a=" + ListTxt.ItemsExprStr[0] + "# and #r=" + _r + "# can be put in the equation #S「INFINITY」# to get #S「INFINITY」=" + ListTxt.ItemsExprStr[0] + "/(1-(" + _r + "))#.");
                    sh.merge(po.simplify(false), "Simplify the equation to find #S「INFINITY」#.");
                }
                else
                {
                    sh.add("No Solution", "The series given has a value of #r# such that #r>1# or #r<-1#. Therefore, the infinite sum cannot be calculated.");
                }
            }
            else
            {
                sh.add("No Solution", "The series given is not geometric. Therefore, the infinite sum cannot be calculated.");
            }

            return sh;
        }

        public StepHolder IdentifySequence()
        {
            return IdentifySequence(false);
        }

        /// <summary>
        /// Two equations trigger both derivations and a combined report. Otherwise consecutive
        /// differences and ratios are compared, the arithmetic test winning when both pass, and
        /// justRValue returns right after the classification step. An unclassifiable list sets
        /// problemComplete, which the term and sum methods test to stop.
        /// </summary>
        public StepHolder IdentifySequence(bool justRValue)
        {
            StepHolder sh = new StepHolder();

            EquationSystemStr p = new EquationSystemStr(ListTxt.Str);
            // Two equations such as a^5^=48 and a^3^=12 give terms at known positions instead of a
            // list, so there is nothing to compare.
            if (p.equationcount == 2 && p.hasEqual)
            {
                sh.add("Geometric Sequence", "Identifing the geometric sequence. Find the common ratio, the first term, and the formula for the nth term.");
                sh.merge(geometricSequenceFirstTermAndRatio());
                String geo = sh.last;

                sh.add("Arithmetic Sequence", "Identifing the arithmetic sequence. Finding the common difference, the first term, and the formula for the nth term.");
                sh.merge(arithmeticSequenceFirstTermAndDifference());
                String ari = sh.last;

                sh.add("Geometric Sequence: " + geo + "<N>Arithmetic Sequence: " + ari + "<n>", "The geometric sequence is #" + geo + "# and the arithmetic sequence is #" + ari + "#.");
                return sh;
            }

            // dif[k] is term k+1 minus term k and rat[k] is term k+1 over term k, each simplified;
            // for 3,7,11 dif is 4,4 while the ratios differ.
            Collection<ExprStr> dif = new Collection<ExprStr>();
            Collection<ExprStr> rat = new Collection<ExprStr>();
            sh.merge(Simplify());
            bool checkArith = true;
            bool checkGeom = true;
            for (int i = 1; i <= ListTxt.ItemsExprStr.Count - 1; i++)
            {
                String str;
                if (ListTxt.ItemsExprStr[i].isNegative)
                {
                    str = ListTxt.ItemsExprStr[i].str + "-(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                }
                else
                {
                    str = ListTxt.ItemsExprStr[i].addplus() + "-(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                }
                dif.Add(new ExprStr(new PolyOper(str, ProbInfo).getSimplified()));

                String ratio = ListTxt.ItemsExprStr[i].str + "/(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                rat.Add(new ExprStr(new PolyOper(ratio, ProbInfo).getSimplified()));
            }

            // Neighbouring entries are compared as decimal strings. With only two terms this loop
            // never runs, so both tests pass and any two terms count as arithmetic.
            for (int i = 1; i <= dif.Count - 1; i++)
            {
                String ex1 = new ExprStr(dif[i].replaceFrontPlus()).toDecimalStr();
                String ex2 = new ExprStr(dif[i - 1].replaceFrontPlus()).toDecimalStr();
                if (ex1 != ex2)
                {
                    checkArith = false;
                }

                String ex3 = new ExprStr(rat[i].replaceFrontPlus()).toDecimalStr();
                String ex4 = new ExprStr(rat[i - 1].replaceFrontPlus()).toDecimalStr();
                if (ex3 != ex4)
                {
                    checkGeom = false;
                }
            }

            String eqMain;
            // Arithmetic is tested first, so a constant list such as 5,5,5, with d=0 and every
            // ratio 1, is reported as arithmetic.
            if (checkArith)
            {
                IsArith = true;
                sh.add("Arithmetic Sequence: d=" + dif[0].str, "This is an arithmetic sequence since there is a common difference between each term.  In this case, adding #" + dif[0].str + "# to the previous term in the sequence gives the next term.  In other words, #a「n」=a「1」PLUSd(n-1)#." );
                if (justRValue) return sh;
                eqMain = "a「n」=a「1」PLUSd(n-1)";
                sh.add(eqMain, "This is the formula of an arithmetic sequence.");
                // For 3,7,11 this reads a「n」=3+(4)(n-1), which the merged simplification reduces
                // to 4n-1.
                eqMain = "a「n」=" + ListTxt.ItemsExprStr[0].str + "+(" + dif[0].str + ")(n-1)";
                sh.add(eqMain, "Substitute in the values of #a「1」=" + ListTxt.ItemsExprStr[0].str + "# and #d=" + dif[0].str + "#.");
                sh.startPoly = "a「n」=";
                sh.merge(new PolyOper(ListTxt.ItemsExprStr[0].str + "+(" + dif[0].addplus() + ")(n-1)", ProbInfo).simplify(false));
            }
            else if (checkGeom)
            {
                IsGeom = true;
                sh.add("Geometric Sequence: r=" + rat[0].str, "This is a geometric sequence since there is a common ratio between each term.  In this case, multiplying the previous term in the sequence by #" + rat[0].str + "# gives the next term.  In other words, #a「n」=a「1」*r^(n-1)^#.");
                // Stored before the early return so FindSumInfiniteSeries can use it.
                _r = rat[0];
                if (justRValue) return sh;
                eqMain = "a「n」=a「1」r^(n-1)^";
                sh.add(eqMain, "This is the form of a geometric sequence.");
                eqMain = "a「n」=(" + ListTxt.ItemsExprStr[0].str + ")*(" + rat[0].str + ")^(n-1)^";
                sh.add(eqMain, "Substitute in the values of #a「1」=" + ListTxt.ItemsExprStr[0].str + "# and #r=" + rat[0].str + "#.");
                sh.startPoly = "a「n」=";
                sh.merge(new PolyOper("(" + ListTxt.ItemsExprStr[0].str + ")*(" + rat[0].str + ")^(n-1)^", ProbInfo).simplify(false));
            }
            else
            {
                sh.problemComplete = true;
                sh.add("Not a Geometric or Arithmetic Sequence", "The sequence is not geometric or arithmetic because there is no common difference or common ratio between each term.");
            }

            return sh;
        }

        /// <summary>
        /// Repeats IdentifySequence's difference or ratio test without producing steps; only the
        /// strings arithmetic and geometric are recognised, any other type returns false, and
        /// Simplify's steps are discarded.
        /// </summary>
        public bool checkSequenceType(String type)
        {
            Collection<ExprStr> dif = new Collection<ExprStr>();
            Collection<ExprStr> rat = new Collection<ExprStr>();
            Simplify();
            for (int i = 1; i <= ListTxt.ItemsExprStr.Count - 1; i++)
            {
                String str;
                if (ListTxt.ItemsExprStr[i].isNegative)
                {
                    str = ListTxt.ItemsExprStr[i].str + "-(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                }
                else
                {
                    str = ListTxt.ItemsExprStr[i].addplus() + "-(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                }
                dif.Add(new ExprStr(new PolyOper(str, ProbInfo).simplify(false).last));

                String ratio = ListTxt.ItemsExprStr[i].str + "/(" + ListTxt.ItemsExprStr[i - 1].str + ")";
                rat.Add(new ExprStr(new PolyOper(ratio, ProbInfo).simplify(false).last));
            }

            if (type == "arithmetic")
            {
                for (int i = 1; i <= dif.Count - 1; i++)
                {
                    String ex1 = new ExprStr(dif[i].replaceFrontPlus()).toDecimalStr();
                    String ex2 = new ExprStr(dif[i - 1].replaceFrontPlus()).toDecimalStr();
                    if (ex1 != ex2)
                    {
                        return false;
                    }
                }
                return true;
            }

            if (type == "geometric")
            {
                for (int i = 1; i <= dif.Count - 1; i++)
                {
                    String ex3 = new ExprStr(rat[i].replaceFrontPlus()).toDecimalStr();
                    String ex4 = new ExprStr(rat[i - 1].replaceFrontPlus()).toDecimalStr();
                    if (ex3 != ex4)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a^5^=48 and a^3^=12 the gap is 2, 48=(12)*(r)^2^ is solved for r, and 12=a(r)^2^
        /// then gives the first term 3.
        /// </summary>
        public StepHolder geometricSequenceFirstTermAndRatio()
        {
            StepHolder sh = new StepHolder();

            EquationSystemStr eqS = new EquationSystemStr(ListTxt.Str);

            Collection<String> LtxtExp = new Collection<String>();
            Collection<String> LtxtNotExp = new Collection<String>();
            Collection<String> RtxtNotExp = new Collection<String>();

            foreach (EquationStr eq in eqS.getAllEq())
            {
                // A position is the left side with carets and the letter a removed, so a^5^ gives
                // 5 and a bare a gives 1.
                String forEQ1 = eq.LeftSide.replaceFrontPlus().Replace("^", "").Replace("a", "").TrimStart('+');
                if (forEQ1 == "")
                {
                    LtxtExp.Add("1");
                }
                else
                {
                    LtxtExp.Add(forEQ1);
                }
                // Display name: a^5^ becomes a「5」 and a bare a becomes a「1」.
                String forEQ2 = Regex.Replace(eq.LeftSide.str.Replace("^+", "^"), @"\^([0-9]+)\^", "「$1」").TrimStart('+');

                if (forEQ2.TrimStart('+') == "a")
                {
                    LtxtNotExp.Add(forEQ2 + "「1」");
                }
                else
                {
                    LtxtNotExp.Add(forEQ2);
                }

                RtxtNotExp.Add(eq.RightSide.str);

            }

            String LEQ1 = new PolyStr(LtxtExp[0]).toDecimalStr();
            String LEQ2 = new PolyStr(LtxtExp[1]).toDecimalStr();
            double LPlaceEQ1 = Convert.ToDouble(LEQ1);
            double LPlaceEQ2 = Convert.ToDouble(LEQ2);

            double LPlaceDif = 0;
            // The first equation must hold the later or equal position; otherwise the else branch
            // swaps the equations in ListTxt.Str and recurses, leaving ListTxt.Str in the swapped
            // order.
            if (LPlaceEQ1 >= LPlaceEQ2)
            {
                LPlaceDif = LPlaceEQ1 - LPlaceEQ2;
                sh.add(LPlaceDif + " places apart", "There are #" + LEQ1 + "-" + LEQ2 + "=" + LPlaceDif + "# places between #" + LtxtNotExp[0].Replace("^", "").Replace("+", "") + "# and #" + LtxtNotExp[1].Replace("^", "").Replace("+", "") + "#.");


                sh.add(LtxtNotExp[0] + "=(" + LtxtNotExp[1] + ")*(r)^placeApart^", "Using the definition of a geometric sequence, #" + LtxtNotExp[0] + "=(" + LtxtNotExp[1] + ")*(r)^placeApart^#.");

                String eqtoRun = RtxtNotExp[0] + "=(" + RtxtNotExp[1] + ")*(r)^" + LPlaceDif + "^";
                sh.add(eqtoRun, "Substitute #" + RtxtNotExp[0] + "# instead of #" + LtxtNotExp[0] + "#, #" + RtxtNotExp[1] + "# instead of #" + LtxtNotExp[1] + "#, and #" + LPlaceDif + "# instead of #placeApart# to get #" + eqtoRun + "#.# r# is the common ratio for the geometric sequence.");

                StepHolder sh2 = new StepHolder();
                sh2.merge(new EquationOperCore(eqtoRun, ProbInfo, "r", eqtoRun).Solve());
                sh2.CreateMoreSteps("Solve the equation #" + eqtoRun + "# for #r# to find the common ratio.");
                sh.merge(sh2);

                // The solver's last step is split on commas; roots containing i are skipped as
                // complex, and when several real roots remain the last one listed is used, so
                // between 2 and -2 whichever comes later wins.
                String[] complexCheck = sh2.last.Replace("+", "").Replace("r=", "").Split(',');
                String ratio = "";
                for (int i = 0; i < complexCheck.Length; i++)
                {
                    if (!complexCheck[i].Contains("i"))
                    {
                        ratio = complexCheck[i];
                    }
                }

                // A term at position p lies p-1 steps after the first term, so a「3」 equals a*r^2^.
                double LPlaceDif2 = LPlaceEQ2 - 1;

                // No real root, or an equation holding for every r, means no single ratio fits the
                // two terms.
                if (ratio == "" || sh2.alwaysTrue)
                {
                    sh.add("Not Geometric Sequence", "This can not be a geometric sequence becuase there is no valid #r# for these terms.");
                }
                else
                {
                    String eqtoRun2 = RtxtNotExp[1] + "=a(" + ratio + ")^" + LPlaceDif2 + "^";
                    sh.add(eqtoRun2, "Since #" + LtxtNotExp[1] + "=a*r^ (Distance from a to "+LtxtNotExp[1]+")^#, substitute #" + RtxtNotExp[1] + "# instead of #" + LtxtNotExp[1] + "# and #" + ratio + "# instead of #r#. solving for #a# will give the first value in the geometric sequence.");

                    StepHolder sh3 = new StepHolder();
                    sh3.merge(new EquationOperCore(eqtoRun2, ProbInfo, "a", eqtoRun2).Solve());
                    sh3.CreateMoreSteps("Solve the equation #" + eqtoRun2 + "# for #a# to find the common ratio.");
                    sh.merge(sh3);

                    String[] findStartFromSolver = sh3.last.TrimStart('+').Replace("a=", "").Split(',');
                    String startHere = "";
                    for (int i = 0; i < findStartFromSolver.Length; i++)
                    {
                        if (!findStartFromSolver[i].Contains("i"))
                        {
                            startHere = findStartFromSolver[i].Replace("+", "");
                        }
                    }

                    sh.Add(new ProbStep { new Explanation("The common ratio {0} is {1} and the first term in the sequence {2} is {3}", "r", ratio, "a「1」", startHere), new Explanation("{0}", "r=" + ratio), new Explanation("{0}", "a「1」=" + startHere) });

                    sh.Add(new ProbStep { new Explanation("The form of a geometric sequence is {0}.", "a「n」=(" + startHere + ")*" + ratio + "^(n-1)^"), new Explanation("{0}", "a「n」=(" + startHere + ")*(" + ratio + ")^(n-1)^") });
                }
            }
            else
            {
                EquationSystemStr eqS2 = new EquationSystemStr(ListTxt.Str);
                Collection<String> reverseOrder = new Collection<String>();

                foreach (EquationStr eq in eqS2.getAllEq())
                {
                    reverseOrder.Add(eq.str);
                }

                ListTxt.Str = reverseOrder[1] + "," + reverseOrder[0];
                sh.merge(geometricSequenceFirstTermAndRatio());
            }
            return sh;
        }

        /// <summary>
        /// A list without equals signs is checked with checkSequenceType and answered with
        /// IdentifySequence's steps or a not-arithmetic step. For two position equations, a^7^=20
        /// and a^3^=8 give a gap of 4, 20=(8)+4*d gives d=3, and 8=a+2*3 gives a=2.
        /// </summary>
        public StepHolder arithmeticSequenceFirstTermAndDifference()
        {
            StepHolder sh = new StepHolder();

            EquationSystemStr eqS = new EquationSystemStr(ListTxt.Str);
            if (!eqS.hasAnyEqual())
            {
                if (checkSequenceType("arithmetic"))
                {
                    return IdentifySequence();
                }
                else
                {
                    sh.add("Not Arithmetic Sequence", "#" + ListTxt.Str + "# is not an arithmetic sequence.");
                    return sh;
                }
            }

            Collection<String> LtxtExp = new Collection<String>();
            Collection<String> LtxtNotExp = new Collection<String>();
            Collection<String> RtxtNotExp = new Collection<String>();

            foreach (EquationStr eq in eqS.getAllEq())
            {
                String forEQ1 = eq.LeftSide.replaceFrontPlus().Replace("^", "").Replace("a", "").TrimStart('+');
                if (forEQ1 == "")
                {
                    LtxtExp.Add("1");
                }
                else
                {
                    LtxtExp.Add(forEQ1);
                }
                String forEQ2 = Regex.Replace(eq.LeftSide.str.Replace("^+", "^"), @"\^([0-9]+)\^", "「$1」").TrimStart('+');

                if (forEQ2.TrimStart('+') == "a")
                {
                    LtxtNotExp.Add(forEQ2 + "「1」");
                }
                else
                {
                    LtxtNotExp.Add(forEQ2);
                }

                RtxtNotExp.Add(eq.RightSide.str);

            }

            String LEQ1 = new PolyStr(LtxtExp[0]).toDecimalStr();
            String LEQ2 = new PolyStr(LtxtExp[1]).toDecimalStr();
            double LPlaceEQ1 = Convert.ToDouble(LEQ1);
            double LPlaceEQ2 = Convert.ToDouble(LEQ2);

            double LPlaceDif = 0;
            // Same ordering rule as the geometric case, with the swap and recursion in the else
            // branch.
            if (LPlaceEQ1 >= LPlaceEQ2)
            {
                LPlaceDif = LPlaceEQ1 - LPlaceEQ2;
                sh.add(LPlaceDif + " places apart", "There are #" + LEQ1 + "-" + LEQ2 + "=" + LPlaceDif + "# places between #" + LtxtNotExp[0] + "# and #" + LtxtNotExp[1] + "#.");

                sh.add(LtxtNotExp[0] + "=(" + LtxtNotExp[1] + ")+placeApart*d", " Use the definition of an arithmetic sequence, #" + LtxtNotExp[0] + "=(" + LtxtNotExp[1] + ")+(placeApart)d# to find the common difference #d#.");

                String eqtoRun = RtxtNotExp[0] + "=(" + RtxtNotExp[1] + ")+" + LPlaceDif + "*d";
                sh.add(eqtoRun, "Substitute #" + RtxtNotExp[0] + "# instead of #" + LtxtNotExp[0] + "#, #" + RtxtNotExp[1] + "# instead of #" + LtxtNotExp[1] + "#, and #" + LPlaceDif + "# instead of #placeApart# to get #" + eqtoRun + "#. #d# is the common difference for the arithmetic sequence.");

                StepHolder sh2 = new StepHolder();
                sh2.merge(new EquationOperCore(eqtoRun, ProbInfo, "d", eqtoRun).Solve());
                sh2.CreateMoreSteps("Solve the equation #" + eqtoRun + "# for #d# to find the common difference.");
                sh.merge(sh2);

                String difference = "";
                // Unlike the ratio, the difference is taken from the solver's last step as a
                // whole, after dropping plus signs and the d= prefix.
                if (!sh2.noSolution)
                {
                    difference = sh2.last.Replace("+", "").Replace("d=", "");

                    // The earlier term at position p equals a+(p-1)*d; the d in that string is
                    // then replaced by the solved difference before solving for a.
                    double rem = LPlaceEQ2 - 1;
                    String eqtoRun2 = RtxtNotExp[1] + "=a+" + (rem) + "*d";
                    sh.add(eqtoRun2.Replace("d", difference), "Since #" + RtxtNotExp[1] + "=a+(Distance from a to " + LtxtNotExp[1] + ")*d#, substitute in #" + RtxtNotExp[1] + "# for #" + LtxtNotExp[1] + "# and #" + difference + "# for #d#. Solving for #a# will give the first value in the arithmetic sequence.");

                    StepHolder sh3 = new StepHolder();
                    sh3.merge(new EquationOperCore(eqtoRun2.Replace("d", difference), ProbInfo, "a", eqtoRun2.Replace("d", difference)).Solve());
                    sh3.CreateMoreSteps("Solve the equation #" + eqtoRun2.Replace("d", difference) + "# for #a# to find the common difference.");
                    sh.merge(sh3);

                    String startHere = sh3.last.Replace("a=", "");

                    sh.Add(new ProbStep { new Explanation("The common difference {0} is {1} and the first term in the sequence {2} is {3}", "d", difference, "a「1」", startHere), new Explanation("{0}", "d=" + difference), new Explanation("{0}", "a「1」=" + startHere) });

                    sh.Add(new ProbStep { new Explanation("Once all the values are calculated, the formula is {0}", "a「n」=(" + startHere + ")+(n-1)*(" + difference + ")#."), new Explanation("{0}", "a「n」=(" + startHere + ")+(n-1)*(" + difference + ")") });
                }
                else
                {
                    sh.Add(new ProbStep { new Explanation("This can not be a arithmetic sequence becuase there is no valid {0} for these terms.", difference), new Explanation("Not Arithmetic Sequence") });
                }
            }
            else
            {
                EquationSystemStr eqS2 = new EquationSystemStr(ListTxt.Str);
                Collection<String> reverseOrder = new Collection<String>();

                foreach (EquationStr eq in eqS2.getAllEq())
                {
                    reverseOrder.Add(eq.str);
                }

                ListTxt.Str = reverseOrder[1] + "," + reverseOrder[0];

                sh.merge(arithmeticSequenceFirstTermAndDifference());
            }
            return sh;
        }

        /// <summary>
        /// The next term is term k+1 for k comma-separated items, so 2,5,8 leads to the 4th term,
        /// 11.
        /// </summary>
        public StepHolder findTheNextTerm()
        {
            StepHolder sh = new StepHolder();
            String[] itemsOfSequence = ListTxt.Str.Split(',');
            sh.merge(FindTheNthTerm(itemsOfSequence.Length+1, ""));
            return sh;
        }
    }
}
