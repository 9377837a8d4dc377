/*
 * Runs operations on a list of polynomials, held as a PolyListStr, and returns each result as a
 * StepHolder of worked steps with explanations. simplify and clean rebuild the stored list from
 * their per-entry results, so methods that call one of them first go on to work on the rewritten
 * entries. The two-entry methods simplify entries 0 and 1 and order them by degree in the first
 * variable before substituting or dividing. The LCM and GCF methods split terms into numeric,
 * single-variable and compound-factor parts and find each part with a helper whose answer is its
 * last step. They then write the parts together as one answer. Lists pass between helpers as
 * comma-joined text, powers appear as name^power^ records, and explanation texts wrap expressions
 * in # pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.BasicMath;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2.Factors;
using Solver2.Parser;

namespace Solver
{
    /// <summary>
    /// Operations workhorse
    /// </summary>
    internal class PolyListOper
    {
        /// <summary>
        /// Current list of entries. simplify and clean replace it with the reparsed text of their
        /// final step, so findGCM, findLCMUsingGCF, findGCFForPolyList and
        /// PrimeFactorizationWithVariables read the rewritten entries, and so does any later call
        /// on the same instance.
        /// </summary>
        private PolyListStr cPolyListStr;
        /// <summary>
        /// Problem settings passed unchanged to every PolyOper, SimplePolyOper, CompoundExprOper
        /// and EquationOperCore created here, so nested operations run under the same problem.
        /// </summary>
        private readonly ProblemInfo cProbInfo;

        /// <summary>
        /// initStr is the whole list as one string; simplify and clean rebuild the list from
        /// comma-joined results, so entries are separated by commas.
        /// </summary>
        internal PolyListOper(string initStr, ProblemInfo probInfo)
        {
            cPolyListStr = new PolyListStr(initStr);
            cProbInfo = probInfo;
        }

        /// <summary>
        /// Simplifies each entry separately and collects every entry's steps in one holder, then
        /// reparses the stored list from the final step. Before each merge, startPoly holds the
        /// results already produced and endPoly the entries still to come, so each entry's steps
        /// sit among its neighbours. For 2x+x,3+4,y, entry 0 is merged with startPoly empty and
        /// endPoly ,3+4,y; if it becomes 3x, entry 1 is merged with startPoly 3x, and endPoly ,y.
        /// </summary>
        internal StepHolder simplify()
        {
        	StepHolder stepholder = new StepHolder();
        	
            string last = "";
            for (int j = 0; j < cPolyListStr.polyList.Count; j++)
            {
                // The entries after j are rebuilt from the stored, not yet simplified, strings;
                // for the last entry this text is empty and endPoly becomes empty rather than a
                // lone comma.
                string endList = "";
                for (int k = j + 1; k < cPolyListStr.polyList.Count; k++)
                {
                    endList = endList + cPolyListStr.polyList[k].str + ",";
                }
                endList = endList.TrimEnd(',');
                stepholder.startPoly = last;
                stepholder.endPoly = endList != "" ? "," + endList : "";
                var simpTest = new PolyOper(cPolyListStr.polyList[j].str, cProbInfo);
                StepHolder smallerList = simpTest.simplify(false);
                // lastOrOriginal is given the entry as a fallback, so an entry with no
                // simplification step joins the running prefix as written; the trailing comma
                // separates it from the next entry.
                last = last + smallerList.lastOrOriginal(cPolyListStr.polyList[j].str) + ",";
            	// Collapses a doubled comma so the prefix keeps one separator between entries.
            	last = last.Replace(",,", ",");
                stepholder.merge(smallerList);
            }
            // An empty final step means no entry produced a step, and the stored list is kept.
            // Otherwise the final step was merged with all earlier results as its startPoly, so
            // its text is read as the whole new list; outer commas are trimmed before reparsing.
            if(stepholder.last != "")
            {
            	cPolyListStr = new PolyListStr(stepholder.last.Trim(','));
            }
            
			return stepholder;
        }
        
        /// <summary>
        /// Same walk as simplify, but each entry goes through PolyOper.clean. The framing with
        /// startPoly and endPoly, the running prefix of results and the reparse of the stored list
        /// work the same way.
        /// </summary>
        internal StepHolder clean()
        {
        	StepHolder stepholder = new StepHolder();
        	
            string last = "";
            for (int j = 0; j < cPolyListStr.polyList.Count; j++)
            {
                string endList = "";
                for (int k = j + 1; k < cPolyListStr.polyList.Count; k++)
                {
                    endList = endList + cPolyListStr.polyList[k].str + ",";
                }
                endList = endList.TrimEnd(',');
                stepholder.startPoly = last;
                stepholder.endPoly = endList != "" ? "," + endList : "";
                var simpTest = new PolyOper(cPolyListStr.polyList[j].str, cProbInfo);
                // This call is the only step that differs from simplify; results are collected and
                // framed identically.
                StepHolder smallerList = simpTest.clean(false);
                last = last + smallerList.lastOrOriginal(cPolyListStr.polyList[j].str) + ",";
            	last = last.Replace(",,", ",");
                stepholder.merge(smallerList);
            }
            if(stepholder.last != "")
            {
            	cPolyListStr = new PolyListStr(stepholder.last.Trim(','));
            }
            
			return stepholder;
        }

        /// <summary>
        /// Applies the factor theorem to the first two entries. It solves divisor = 0, substitutes
        /// the root into the other polynomial and reports a factor when the simplified value parses
        /// as zero. Entries 0 and 1 are read directly, so the list needs at least two entries.
        /// </summary>
        internal StepHolder determineIfFactor()
        {
            StepHolder stepholder = new StepHolder();
            PolyStr poly1 = cPolyListStr.polyList[0];
            PolyStr poly2 = cPolyListStr.polyList[1];
            // Both entries are simplified before their orders are compared; lastOrOriginal keeps
            // an entry as given when simplify records no step.
            poly1 =
                new PolyStr(new PolyOper(poly1.str, cProbInfo).simplify(false).lastOrOriginal(poly1.str));
            poly2 =
                new PolyStr(new PolyOper(poly2.str, cProbInfo).simplify(false).lastOrOriginal(poly2.str));
            // The first variable of entry 0 is used for the order comparison, the equation and the
            // substitution.
            string varname = poly1.getVar(0);
            // Convert.ToInt16 parses the order strings, so a text such as +3 becomes 3, and a text
            // that is not an integer throws FormatException. When entry 0 has the lower order the
            // entries are swapped, leaving poly1 as the dividend and poly2 as the candidate
            // factor. For x-2,x^3-8 the orders 1 and 3 cause a swap, so poly2 is x-2.
            if (Convert.ToInt16(poly1.get_order(varname)) < Convert.ToInt16(poly2.get_order(varname)))
            {
                poly1 = cPolyListStr.polyList[1];
                poly2 = cPolyListStr.polyList[0];
            }
            string val1 = poly1.str;
            // The candidate factor is set equal to zero and solved for varname; for x-2 the
            // equation is x-2=0, whose last solution step would be x=2.
            string rootEqual = poly2.str + "=0";
            var equationOper = new EquationOperCore(rootEqual, cProbInfo, varname, rootEqual);
            StepHolder holderTemp = equationOper.Solve();
            stepholder.add(poly2 + "=0", "If #" + poly2 + "# is a factor of the polynomial, then it must be a root of the polynomial.  To determine if the factor is a root, first find the value of #" + varname + "# when the factor #" + poly2 + "# is equal to #0#.", "", "", false, false, false, false, "");
            stepholder.add(holderTemp.last, "Solve the equation for #" + varname + "#.", "", "", false, false, false, false, "");
            // rightSide reads the value from the solved equation, so with x=2 the value 2 replaces
            // x in poly1. For x^3-8 the substituted text simplifies to 0, and the factor branch
            // below is taken.
            string testRoot = poly1.Substitute(varname, holderTemp.rightSide(), false);
            StepHolder testRootReplaced =
                new PolyOper(testRoot, cProbInfo).simplify(false);
            stepholder.add(testRoot, "Replace #" + varname + "# with #" + holderTemp.rightSide() + "# in #" + poly1 + "# to find if it is a root of the polynomial.");
            stepholder.merge(testRootReplaced);
            // A simplified substitution that is not a plain number, such as a fraction or an
            // expression that still has a variable, is treated as not equal to zero.
            double rootValue;
            if (double.TryParse(testRootReplaced.last, out rootValue) && rootValue == 0)
            {
                stepholder.add(poly2 + " is a factor of " + val1, "Since #" + holderTemp.last + "# is a root of the polynomial, #" + poly2 + "# is a factor of the polynomial.", "", "", false, false, false, false, "");
            }
            else
            {
                stepholder.add(poly2 + " is not factor of " + val1, "Since #" + holderTemp.last + "# is not a root of the polynomial, #" + poly2 + "# is not a factor of the polynomial.", "", "", false, false, false, false, "");
            }
            return stepholder;
        }

        /// <summary>
        /// Divides the higher-order of the first two entries by the other and lets
        /// CompoundExprOper.polyDivRemainder produce the remainder steps. Simplification and
        /// ordering follow determineIfFactor.
        /// </summary>
        internal StepHolder find_remainder()
        {
            StepHolder holder = new StepHolder();
            PolyStr poly1 = cPolyListStr.polyList[0];
            PolyStr poly2 = cPolyListStr.polyList[1];
            poly1 =
                new PolyStr(new PolyOper(poly1.str, cProbInfo).simplify(false).lastOrOriginal(poly1.str));
            poly2 =
                new PolyStr(new PolyOper(poly2.str, cProbInfo).simplify(false).lastOrOriginal(poly2.str));
            string varname = poly1.getVar(0);
            if (Convert.ToInt16(poly1.get_order(varname)) < Convert.ToInt16(poly2.get_order(varname)))
            {
                poly1 = cPolyListStr.polyList[1];
                poly2 = cPolyListStr.polyList[0];
            }
            // Each side is put in parentheses so multi-term polynomials divide as wholes; x^2+1
            // and x+1 give (x^2+1)/(x+1).
            string exprToDivide = "(" + poly1.str + ")/(" + poly2.str + ")";
            holder.add(exprToDivide, "Divide the higher order polynomial by the other polynomial in order to find the remainder.", "", "", false, false, false, false, "");
            var expOper = new CompoundExprOper(exprToDivide, cProbInfo);
            holder.merge(expOper.polyDivRemainder());

            return holder;
        }

        /// <summary>
        /// Tests whether the lower-order of the first two entries is a factor of the other, using
        /// synthetic division and reading the remainder from the division result. The verdict is
        /// the last step added. findPolynomialContainingFactor searches that step's text, so its
        /// wording matters.
        /// </summary>
        internal StepHolder determineIfFactorUsingSyntheticDivision()
        {
            StepHolder holder = new StepHolder();
            PolyStr poly1 = cPolyListStr.polyList[0];
            PolyStr poly2 = cPolyListStr.polyList[1];
            poly1 =
                new PolyStr(new PolyOper(poly1.str, cProbInfo).simplify(false).lastOrOriginal(poly1.str));
            poly2 =
                new PolyStr(new PolyOper(poly2.str, cProbInfo).simplify(false).lastOrOriginal(poly2.str));
            string varname = poly1.getVar(0);
            if (Convert.ToInt16(poly1.get_order(varname)) < Convert.ToInt16(poly2.get_order(varname)))
            {
                poly1 = cPolyListStr.polyList[1];
                poly2 = cPolyListStr.polyList[0];
            }
            // Synthetic division is only run for a linear divisor; any other divisor ends the
            // method with one message step. findPolynomialContainingFactor matches this exact
            // sentence to stop early.
            if (poly2.IsLinear == false)
            {
                holder.add("This problem cannot be solved using synthetic division.", "Synthetic division can only be used when dividing by a linear factor.", "", "", false, false, false, false, "");
                return holder;
            }
            string exprToDivide = "(" + poly1 + ")/(" + poly2 + ")";
            var expOper = new CompoundExprOper(exprToDivide, cProbInfo);
            var divHolder = new StepHolder();
            divHolder.merge(expOper.synDiv());
            // The division steps get one explanation, which also states the zero-remainder rule,
            // before they join the main holder.
            divHolder.CreateMoreSteps("Divide #" + exprToDivide + "# using synthetic division and check if the remainder is equal to #0#. If the remainder is equal to #0#, it means that #" + poly2.str + "# is a factor for #" + poly1.str + "#. If the remainder is not equal to #0#, it means that #" + poly2.str + "# is not a factor for #" + poly1.str + "#.");
            holder.merge(divHolder);

            // The last division step is parsed as a sum of terms, and the numerator of a fraction
            // term is taken as the remainder. With no fraction term the remainder stays 0; with
            // several fraction terms, the last one read wins. A result such as x-1+2/(x+1) gives
            // numerator 2.
            CompoundPolyStr remainderPoly = new CompoundPolyStr(divHolder.last);

            string remainder = "0";
            foreach (var rem in remainderPoly.getExprAll())
            {
                if (rem.IsFraction)
                {
                    remainder = new FractionStr(rem.str).numerator.str;
                }
            }

            // The remainder is compared with the text 0. The non-factor verdict contains the words
            // not a factor, which findPolynomialContainingFactor searches for.
            if (remainder != "0")
            {
                holder.add(poly2.str + "# is not a factor for #" + poly1.str, "The remainder from dividing #" + exprToDivide + "# is #" + remainder + "#, which is not equal to #0#. The remainder is not equal to #0# means that #" + poly2.str + "# is not a factor for #" + poly1.str + "#.", "", "", false, false, false, false, "");
            }
            else
            {
                holder.add(poly2.str + "# is a factor for #" + poly1.str, "The remainder from dividing #" + exprToDivide + "# is #" + remainder + "#, which means that #" + poly2.str + "# is a factor for #" + poly1.str + "#.", "", "", false, false, false, false, "");
            }

            return holder;
        }

        /// <summary>
        /// Factors the higher-order of the first two entries when the other, linear, entry divides
        /// it evenly. After the synthetic-division test succeeds, it lists the possible roots of
        /// the current quotient. It tries (x-r) and (x+r) for each root r and keeps the first
        /// divisor that leaves no fraction. This repeats on the new quotient until the quotient is
        /// linear or no candidate divides it. The factors found are concatenated into one product
        /// string.
        /// </summary>
        internal StepHolder findPolynomialContainingFactor()
        {
            StepHolder holder = new StepHolder();
            holder.merge(determineIfFactorUsingSyntheticDivision());

            PolyStr poly1 = cPolyListStr.polyList[0];
            PolyStr poly2 = cPolyListStr.polyList[1];
            string remainingFactors = "";

            // Returns the test's own steps when the divisor is not a factor or not linear; both
            // cases are recognised from the text of the last step.
            if (holder.last.Contains("not a factor") || holder.last.Contains("This problem cannot be solved using synthetic division."))
            {
                return holder;
            }
            poly1 =
                new PolyStr(new PolyOper(poly1.str, cProbInfo).simplify(false).lastOrOriginal(poly1.str));
            poly2 =
                new PolyStr(new PolyOper(poly2.str, cProbInfo).simplify(false).lastOrOriginal(poly2.str));
            string varname = poly1.getVar(0);
            if (Convert.ToInt16(poly1.get_order(varname)) < Convert.ToInt16(poly2.get_order(varname)))
            {
                poly1 = cPolyListStr.polyList[1];
                poly2 = cPolyListStr.polyList[0];
            }

            // The tested divisor becomes the first factor of the answer.
            remainingFactors = remainingFactors + "(" + poly2.str + ")";

            // The step two from the end is the one before the verdict, which is the final
            // synthetic-division result. Factoring continues on that quotient; for x^3-7x+6
            // divided by x-2 it would be x^2+2x-3.
            poly1 = new PolyStr(holder.get_stepTextUnformat(holder.stepCount - 2));
            bool loopUntilOneOrder = false;
            while (loopUntilOneOrder == false)
            {
                bool factorWorks = false;
                // get_order returns the order as signed text, so a linear quotient is detected by
                // the string +1. In that case factorWorks stays false, and the block after the
                // search appends the linear quotient as the last factor and ends the loop.
                if (poly1.get_order(poly1.getVar(0)) == "+1")
                {
                    loopUntilOneOrder = true;
                }
                else
                {
                    var possibleFactorsOper = new SimplePolyOper(poly1.str, cProbInfo);
                    StepHolder possibleFactors = new StepHolder();
                    // allZeros gives the candidate roots as the comma-separated text of its last
                    // step; its steps join the explanation before any candidate is tried.
                    possibleFactors.merge(possibleFactorsOper.allZeros());
                    possibleFactors.CreateMoreSteps("Find all the possible roots for #" + poly1.str + "#.");
                    holder.merge(possibleFactors);
                    string[] tempPossibleFactors = possibleFactors.last.Split(',');
                    string factorVar = poly1.getVar(0);
                    // Each candidate root is tried twice: even j builds (x-r) and odd j builds
                    // (x+r), using entry j/2. With candidates 1,3 the order is (x-1), (x+1),
                    // (x-3), (x+3). Backslashes are removed from a candidate before it is placed
                    // in the factor.
                    for (int j = 0; j < tempPossibleFactors.Length * 2; j++)
                    {
                        int index = j / 2;
                        string possibleFactor = "";
                        if (j % 2 == 0)
                        {
                            possibleFactor = "(" + factorVar + "-" + tempPossibleFactors[index].Replace("\\", "") + ")";
                        }
                        else
                        {
                            possibleFactor = "(" + factorVar + "+" + tempPossibleFactors[index].Replace("\\", "") + ")";
                        }
                        // An empty root string would give "(x+)" or "(x-)", which do not parse as
                        // factors; those collapse to "(x)", so a zero root tests division by the variable.
                        if (possibleFactor == "(" + factorVar + "+)" || possibleFactor == "(" + factorVar + "-)")
                        {
                            possibleFactor = "(" + factorVar + ")";
                        }
                        string newPolyToDivide = "+(" +
                                             poly1.str +
                                             ")/" + possibleFactor;
                        // Division is only attempted while the quotient still has a variable.
                        if (poly1.hasVariable())
                        {
                            StepHolder divAndNewPoly = new CompoundExprOper(newPolyToDivide, cProbInfo).synDiv();
                            // A quotient with no fraction term means the candidate divided evenly.
                            // Its steps are added, the factor is appended, the quotient becomes
                            // poly1, and the break restarts the search on it. For x^2+2x-3, if
                            // (x-1) divides evenly, the quotient x+3 is linear and becomes the
                            // last factor.
                            if (!divAndNewPoly.toPolyStr().hasFraction)
                            {
                                holder.add(newPolyToDivide, "Setup the next division to determine if #" + possibleFactor + "# is a factor of the polynomial #" + poly1.str + "#.", "", "", false, false, false, false, "");
                                divAndNewPoly.CreateMoreSteps("Divide the expression using synthetic division to determine if it is a factor of the polynomial. Since it #" + possibleFactor + "# divides evenly into #" + poly1.str + "#, #" + possibleFactor + "# is a factor of the polynomial and there is a remaining polynomial of #" + divAndNewPoly.last + "#.");
                                holder.merge(divAndNewPoly);
                                remainingFactors += possibleFactor;
                                poly1 = new PolyStr(divAndNewPoly.last);
                                factorWorks = true;
                                break;
                            }
                        }
                    }
                }
                // Reached when no candidate divides the quotient and also when the quotient is
                // already linear. The quotient itself is appended as the final factor, and
                // clearing poly1 together with the flag ends the loop.
                if (!factorWorks)
                {
                    remainingFactors = remainingFactors + "(" + poly1.str + ")";
                    holder.add("(" + poly1.str + ")", "The final factor is the only factor left over from the synthetic division.", "", "", false, false, false, false, "");
                    poly1 = new PolyStr("");
                    loopUntilOneOrder = true;
                }
            }
            // Continuing the example, the answer would be (x-2)(x-1)(x+3): the tested divisor,
            // then each factor found by synthetic division, then the leftover quotient.
            holder.add(remainingFactors, "The factored polynomial is #" + remainingFactors + "#.", "", "", false, false, false, false, "");
            return holder;
        }

        /// <summary>
        /// Compares the first term of each of the first two entries and adds one step stating &gt;,
        /// &lt; or =. Two fractions with different denominators are rewritten over their least
        /// common denominator and their numerators compared. Fractions with equal denominators
        /// compare numerators directly, and any other pair compares decimal values. With more than
        /// two entries no step is added.
        /// </summary>
        internal StepHolder compareExpression()
        {
            StepHolder holder = new StepHolder();
            ExprStr exp1 = cPolyListStr.polyList[0].getExpr(0);
            ExprStr exp2 = cPolyListStr.polyList[1].getExpr(0);

            // The two terms joined as a sum, with sign pairs collapsed, are the input for the LCD
            // search; 1/2 and -1/3 give 1/2-1/3.
            string symbol = exp1.ToString() + "+" + exp2.ToString();
            symbol = symbol.Replace("+-", "-").Replace("++", "+");
            if (cPolyListStr.polyList.Count == 2)
            {
                if (exp1.IsFraction && exp2.IsFraction)
                {
                    // Denominators are compared as text after a leading plus is removed, so +2 and
                    // 2 count as equal.
                    if (exp1.denominator.replaceFrontPlus() != exp2.denominator.replaceFrontPlus())
                    {

                        StepHolder holder1 = new StepHolder();
                        holder1.merge(new SimplePolyOper(symbol, cProbInfo).getLCD());
                        holder1.CreateMoreSteps("When comparing two fractions, the denominator of the first fraction must be equal to the denominator of the second fraction. In this case, the two denominators are different, which make #" + exp1 + "# and #" + exp2 + "# unlike fractions. The first step is finding the least common denominator (LCD) for both fractions #" + exp1 + "#, #" + exp2 + "#.");
                        // The LCD is read from the last step of getLCD. Dividing it by each
                        // denominator gives a multiplier, shown as multiplier/multiplier, a form
                        // of 1. For 1/2 and 2/3 the LCD 6 gives 3/3 and 2/2.
                        string lcd = holder1.last;
                        string tmp1 = lcd + "/" + exp1.denominator.str;
                        tmp1 = new PolyOper(tmp1, cProbInfo).getSimplified();
                        string newExpr1 = tmp1 + "/" + tmp1;
                        string tmp2 = lcd + "/" + exp2.denominator.str;
                        tmp2 = new PolyOper(tmp2, cProbInfo).getSimplified();
                        string newExpr2 = tmp2 + "/" + tmp2;
                        holder.merge(holder1);
                        holder.add(exp1.str + "*" + newExpr1 + "," + exp2 + "*" + newExpr2, "The denominators can be made equal by finding the least common denominator (LCD), which is #" + lcd + "# in this case.  Next, multiply each fraction by a factor of #1# that will create the LCD in each of the fractions.");

                        // Numerator and denominator are each multiplied by the multiplier and
                        // simplified; in the example this gives 3/(6) and 4/(6).
                        string newNum1 =
                            new PolyOper(exp1.numerator.str + "*" + new FractionStr(newExpr1).numerator.str,
                                        cProbInfo).simplify(false).last;
                        string newDeno1 =
                            new PolyOper(exp1.denominator.str + "*" + new FractionStr(newExpr1).denominator.str,
                                        cProbInfo).simplify(false).last;
                        string newFrac1 = newNum1 + "/(" + newDeno1 + ")";

                        string newNum2 =
                            new PolyOper(exp2.numerator.str + "*" + new FractionStr(newExpr2).numerator.str,
                                        cProbInfo).simplify(false).last;
                        string newDeno2 =
                            new PolyOper(exp2.denominator.str + "*" + new FractionStr(newExpr2).denominator.str,
                                        cProbInfo).simplify(false).last;
                        string newFrac2 = newNum2 + "/(" + newDeno2 + ")";

                        holder.add(newFrac1 + "," + newFrac2, "Multiply both fractions to get #" + newFrac1 + "# and #" + newFrac2 + "#.");

                        double newNumStr1Int = Convert.ToDouble(new ExprStr(new FractionStr(newFrac1).numerator.str).toDecimalStr());
                        double newNumStr2Int = Convert.ToDouble(new ExprStr(new FractionStr(newFrac2).numerator.str).toDecimalStr());
                        if (newNumStr1Int > newNumStr2Int)
                        {
                            holder.add(exp1.str + ">" + exp2.str, "The numerator of the first fraction #" + new FractionStr(newFrac1).numerator.str + "# is greater than the numerator of the second fraction #" + new FractionStr(newFrac2).numerator.str + "#, which means that the first fraction #" + newFrac1 + "# is greater than the second fraction #" + newFrac2 + "# and that #" + exp1.str + "# is greater than #" + exp2.str + "#.");
                        }
                        else if (newNumStr1Int < newNumStr2Int)
                        {
                            holder.add(exp1.str + "<" + exp2.str, "The numerator of the first fraction #" + new FractionStr(newFrac1).numerator.str + "# is less than the numerator of the second fraction #" + new FractionStr(newFrac2).numerator.str + "#, which means that the first fraction #" + newFrac1 + "# is less than the second fraction #" + newFrac2 + "# and that #" + exp1.str + "# is less than  #" + exp2.str + "#.");
                        }
                        else
                        {
                            holder.add(exp1.str + "=" + exp2.str, "The numerator of the first fraction #" + new FractionStr(newFrac1).numerator.str + "# is equal to the numerator of the second fraction #" + new FractionStr(newFrac2).numerator.str + "#, which means that the first fraction #" + newFrac1 + "# is equal to the second fraction #" + newFrac2 + "# and that #" + exp1.str + "# is equal to #" + exp2.str + "#.");
                        }
                    }
                    else
                    {
                        // With like denominators the numerators decide; 3/7 against 5/7 compares 3
                        // and 5 and gives 3/7<5/7.
                        double newNumStr1Int = Convert.ToDouble(exp1.numerator.toDecimalStr());
                        double newNumStr2Int = Convert.ToDouble(exp2.numerator.toDecimalStr());
                        if (newNumStr1Int > newNumStr2Int)
                        {
                            holder.add(exp1.str + ">" + exp2.str, "When comparing two fractions with equal denominators (like fractions) , the fraction with the greater numerator is the greater fraction. The numerator of the first fraction #" + exp1.numerator.str + "# is greater than the numerator of the second fraction #" + exp2.numerator.str + "#, which means that the first fraction #" + exp1.str + "# is greater than the second fraction #" + exp2.str + "#.");
                        }
                        else if (newNumStr1Int < newNumStr2Int)
                        {
                            holder.add(exp1.str + "<" + exp2.str, "When comparing two fractions with equal denominators (like fractions) , the fraction with the greater numerator is the greater fraction. The numerator of the first fraction #" + exp1.numerator.str + "# is less than the numerator of the second fraction #" + exp2.numerator.str + "#, which means that the first fraction #" + exp1.str + "# is less than the second fraction #" + exp2.str + "#.");
                        }
                        else
                        {
                            holder.add(exp1.str + "=" + exp2.str, "When comparing two fractions with equal denominators (like fractions) , the fraction with the greater numerator is the greater fraction. The numerator of the first fraction #" + exp1.numerator.str + "# is equal to the numerator of the second fraction #" + exp2.numerator.str + "#, which means that the first fraction #" + exp1.str + "# is equal to the second fraction #" + exp2.str + "#.");
                        }
                    }
                }
                else
                {
                    // Pairs that are not both fractions are compared by their decimal strings
                    // converted to double; 1/2 against 0.4 compares 0.5 with 0.4 and states >.
                    string decimal1 = exp1.toDecimalStr();
                    string decimal2 = exp2.toDecimalStr();
                    double decimal1Int = Convert.ToDouble(decimal1);
                    double decimal2Int = Convert.ToDouble(decimal2);
                    if (decimal1Int > decimal2Int)
                    {
                        holder.add(exp1.str + ">" + exp2.str, "Simplifying then comparing both terms #" + exp1.str + "# and #" + exp2.str + "#, #" + decimal1 + "# is greater than #" + decimal2 + "#, which means that the first term is greater than the second term.");
                    }
                    else if (decimal1Int < decimal2Int)
                    {
                        holder.add(exp1.str + "<" + exp2.str, "Simplifying then comparing both terms #" + exp1.str + "# and #" + exp2.str + "#, #" + decimal1 + "# is less than #" + decimal2 + "#, which means that the first term is less than the second term.");
                    }
                    else
                    {
                        holder.add(exp1.str + "=" + exp2.str, "Simplifying then comparing both terms #" + exp1.str + "# and #" + exp2.str + "#, #" + decimal1 + "# is equal to #" + decimal2 + "#, which means that the first term is equal to the second term.");
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Concatenates the items with no separator, so (x) and (x+1) give (x)(x+1); an empty
        /// collection gives the empty string.
        /// </summary>
        internal string PrintCollection(Collection<String> c)
        {
            return c.Aggregate("", (current, fact) => current + fact);
        }

        /// <summary>
        /// Joins the items with * and reduces them to one value. With more than one item, it asks
        /// findLCM for the comma-joined list. If that yields nothing, or there is only one item, it
        /// simplifies the product instead. A result with several terms is put in parentheses so it
        /// can be written beside other factors. An empty collection returns the empty string
        /// without calling either operator.
        /// </summary>
        internal string PrintCollectionMultiply(Collection<String> c)
        {
            // Aggregate puts * before every item, so the leading one is trimmed; a and b become
            // a*b.
            string toReturn = c.Aggregate("", (current, s) => current + "*" + s);
            toReturn = toReturn.TrimStart('*');
            string tempRetString = "";
            if (toReturn != "")
            {
                if (c.Count > 1)
                {
                    tempRetString = new PolyOper(toReturn.Replace("*", ","), cProbInfo).findLCM().last;
                }
                if (tempRetString != "")
                {
                    toReturn = tempRetString;
                }
                else
                {
                    var x = new PolyOper(toReturn, cProbInfo);
                    toReturn = x.simplify(false).lastOrOriginal(toReturn);
                }

                var compPolyRet = new CompoundPolyStr(toReturn);
                if(compPolyRet.getExprAll().Count>1)
                {
                    toReturn = "(" + toReturn + ")";
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Finds the LCM of a list whose entries have several terms or compound factors. Each entry
        /// is factored and split into its leading monomial and its parenthesised factors.
        /// Coefficients, variable powers and compound factors go into three comma lists, each gets
        /// its own LCM, and the three results are written side by side as the answer. The
        /// explanation presents this as four numbered steps.
        /// </summary>
        internal StepHolder LCMPolyNew()
        {
        	
            StepHolder holder = new StepHolder();
            string inputVars = "";
            string inputFactors = "";
            string listOfBaseFactors = "";
            bool isFraction = false;

            string inputList = "";

            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                // Factoring runs again on the factored form, shown as combining similar factors;
                // an entry with no factoring step keeps its own text through lastOrOriginal below.
                StepHolder polyFactored = new PolyOper(poly.str, cProbInfo, false, false, false, true).factor(false);
                
                if (polyFactored.last != "")
                {
                    polyFactored.merge(new PolyOper(polyFactored.last, cProbInfo, false, false, false, true).factor(false), "Combine the similar factors.");
                }
                 

                holder.merge(polyFactored, "Factor #" + poly.str + "# to get #" + polyFactored.last + "#.");
                
                CompoundFactorStr compFactorPoly = new CompoundFactorStr(polyFactored.lastOrOriginal(poly.str));
                // An entry that is only a leading term but has several terms is wrapped as one
                // parenthesised factor, so it is handled as a compound factor. A leading minus
                // stays inside the parentheses; otherwise a plus is written in front.
                if (compFactorPoly.frontTermOnly() && new PolyStr(compFactorPoly.str).numberOfTerms > 1)
                {
                	compFactorPoly = compFactorPoly.oper == "-" ? new CompoundFactorStr("(" + compFactorPoly.str + ")") : new CompoundFactorStr("(+" + compFactorPoly.replaceFrontPlus() + ")");
                }
                inputFactors += compFactorPoly.str + ",";

                // The numeric value of the leading term feeds the numeric LCM; one fractional
                // value sends the whole numeric list through findFractionsLCM.
                string val = new PolyStr(compFactorPoly.frontTerm.str).getExpr(0).valueStr();
                if (new ExprStr(val).IsFraction)
                {
                    isFraction = true;
                }
                inputList += val + ",";
                
                if (compFactorPoly.frontTermOnly() && new PolyStr(compFactorPoly.str).numberOfTerms > 1)
                {
                	compFactorPoly = compFactorPoly.oper == "-" ? new CompoundFactorStr("(" + compFactorPoly.str + ")") : new CompoundFactorStr("(+" + compFactorPoly.str + ")");
                }
                
                
                // Each variable of the leading term is recorded with its power between ^ marks, so
                // 3x^2 adds x^2^; VarFactorization reads this format.
                foreach (string tempVar in new ExprStr(compFactorPoly.frontTerm.str).numerator.VarListNoConstantsA())
                {
                    inputVars = inputVars + tempVar + "^" + compFactorPoly.frontTerm.numerator.getPower(tempVar).insideParen.str + "^,";
                }
                // Every parenthesised factor is collected, repeats included, for
                // CompoundFactorization to merge.
                foreach (FactorStr tempFactor in compFactorPoly.getFactors())
                {
                    listOfBaseFactors = listOfBaseFactors + tempFactor.str + ",";
                }
            }
            inputFactors = inputFactors.TrimEnd(',');

            // Step framing is switched off while the LCM steps are added and switched back on
            // before returning.
            holder.IgnoreMergeStartEndPoly = true;

            // Each numbered explanation names its list when the list is not empty; the trailing
            // comma is trimmed for display only.
            Explanation numStep = inputList == "" ? new Explanation("1. Find the LCM for the numeric part.") : new Explanation("1. Find the LCM for the numeric part {0}.",inputList.TrimEnd(','));
            Explanation varStep = inputVars == "" ? new Explanation("2. Find the LCM for the variable part.") : new Explanation("2. Find the LCM for the variable part {0}.",inputVars.TrimEnd(','));
            Explanation factorStep = listOfBaseFactors == "" ? new Explanation("3. Find the LCM for the compound variable part.") : new Explanation("3. Find the LCM for the compound variable part {0}.",listOfBaseFactors.TrimEnd(','));
            
            ProbStep lcmSteps = new ProbStep();
            lcmSteps.Add(new Explanation("Since {0} contain both numbers and variables, there are four steps to find the LCM. Find LCM for the numeric, variable, and compound variable parts. Then, multiply them all together.",inputFactors));
            lcmSteps.Add(new Explanation("Steps to find the LCM for {0} are:",inputFactors));
            lcmSteps.Add(numStep);
            lcmSteps.Add(varStep);
            lcmSteps.Add(factorStep);
            lcmSteps.Add(new Explanation("4. Multiply each LCM together."));
            holder.Add(lcmSteps);
            
            string numLCM = "";
            
            if (inputList != "")
            {
                if (isFraction)
                {
                    // A fractional coefficient anywhere sends the numeric list through
                    // findFractionsLCM; otherwise findLCM works on the coefficients directly.
                    holder.merge(findFractionsLCM(inputList));
                    numLCM = holder.last;
                }
                else
                {
                    holder.merge(new SimplePolyOper(inputList.TrimEnd(','), cProbInfo).findLCM());
                    // A result of Not prime from findLCM is treated as no numeric part.
                    numLCM = holder.last == "Not prime" ? "" : holder.last;
                }
            }
            string varLCM = "";
            if (inputVars != "")
            {
                // The variable part and the compound part each take the last step of their helper
                // as their LCM.
                holder.merge(VarFactorization(inputVars.TrimEnd(',')));
                varLCM = holder.last;
            }
            string factorLCM = "";
            if (listOfBaseFactors != "")
            {
                holder.merge(CompoundFactorization(listOfBaseFactors.TrimEnd(',')));
                factorLCM = holder.last;
            }
            string retString;
            
            // A fractional numeric LCM is written as (num)/(den) and joined with an explicit *,
            // keeping the variable part out of the denominator.
            if(new ExprStr(numLCM).IsFraction)
            {
            	numLCM =  "(" + new ExprStr(numLCM).numerator.replaceFrontPlus() + ")/(" + new ExprStr(numLCM).denominator.replaceFrontPlus() + ")";
            	retString = numLCM + "*" + varLCM.TrimStart('+') + factorLCM;
            	
            	
            }
            else
            {
            	// A numeric LCM of 1 is dropped when there is a variable or compound part, so no
            	// 1x appears; when both parts are empty it stays as the answer. With numLCM 6,
            	// varLCM +x^2 and factorLCM (x+1)^1^ the answer is 6x^2(x+1)^1^.
            	if(new ExprStr(numLCM).isOne() && !(varLCM == "" && factorLCM == ""))
                {
                    retString = varLCM.TrimStart('+') + factorLCM;
                }
                else
                {
                    retString = numLCM + varLCM.TrimStart('+') + factorLCM;
                }
            }
            
            holder.add(retString, "The LCM for #" + cPolyListStr.str + "# is the numeric part #" + numLCM + "# multiplied by the variable part #" + varLCM.TrimStart('+') + "# multiplied by the compound variable part #" + factorLCM + "#.");
            holder.IgnoreMergeStartEndPoly = false;
            return holder;
        }

        /// <summary>
        /// Builds an LCM by collecting unique factors across the factored entries. Each entry's
        /// leading term and each of its factors is checked against the factors kept so far. A new
        /// factor that an existing one divides replaces it, one that divides an existing factor is
        /// skipped, and one unrelated to all is added. Divisibility is tested by simplifying both
        /// quotients and checking for a remaining fraction. Every decision adds a step showing the
        /// running product.
        /// </summary>
        internal StepHolder LCMPoly()
        {
            StepHolder holder = new StepHolder();
            var listOfNumericalFactors = new Collection<string>();
            var listOfBaseFactors = new Collection<string>();
            StepHolder tempHolder = new StepHolder();
            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                tempHolder = new StepHolder();

                StepHolder polyFactored = new PolyOper(poly.str, cProbInfo).factor(false);
                holder.merge(polyFactored, "Factor #" + poly.str + "# to get #" + polyFactored.last + "#.");
                CompoundFactorStr compFactorPoly = new CompoundFactorStr(polyFactored.lastOrOriginal(poly.str));
                if (compFactorPoly.frontTerm.str != "")
                {
                    // A leading term already kept in either list, written with or without a
                    // leading plus, is not added again.
                    if (!listOfBaseFactors.Contains("(" + compFactorPoly.frontTerm.str + ")") && !listOfBaseFactors.Contains("(+" + compFactorPoly.frontTerm + ")") && !listOfNumericalFactors.Contains("(" + compFactorPoly.frontTerm.str + ")") && !listOfNumericalFactors.Contains("(+" + compFactorPoly.frontTerm + ")"))
                    {
                        bool beenAdded = false;
                        // For a kept x and a new x^2, x/(x^2) still has a fraction while x^2/(x)
                        // does not, so x^2 replaces x. For a kept x^2 and a new x, x^2/(x) has no
                        // fraction, and the new x is skipped. Setting i to the count ends the loop
                        // after the first decision.
                        for (int i = 0; i < listOfBaseFactors.Count; i++)
                        {
                            var testMulCurTerm =
                                new PolyOper(listOfBaseFactors.ElementAt(i) + "/(" + compFactorPoly.frontTerm.str + ")", cProbInfo);
                            var testMulNewTerm =
                                new PolyOper(compFactorPoly.frontTerm.str + "/(" + listOfBaseFactors.ElementAt(i) + ")", cProbInfo);
                            if (new PolyStr(testMulCurTerm.simplify(false).last).hasFraction)
                            {
                                if (!new PolyStr(testMulNewTerm.simplify(false).last).hasFraction)
                                {
                                    listOfBaseFactors.Remove(listOfBaseFactors.ElementAt(i));
                                    listOfBaseFactors.Add("(" + compFactorPoly.frontTerm.str + ")");
                                    tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + compFactorPoly.frontTerm.str + "# contains a value already added to the final LCM #" + listOfBaseFactors.ElementAt(i) + "#. Replace the already added value with #" + compFactorPoly.frontTerm.str + "#.");
                                    i = listOfBaseFactors.Count;
                                    beenAdded = true;
                                }
                            }
                            else
                            {
                                tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + compFactorPoly.frontTerm.str + "# is a factor of a value already added to the final LCM. Do not add it.");
                                i = listOfBaseFactors.Count;
                                beenAdded = true;
                            }
                        }
                        if (!beenAdded)
                        {
                            // A leading term with several expressions goes to
                            // listOfNumericalFactors, a single one to listOfBaseFactors. The two
                            // lists print differently: the first is concatenated, the second is
                            // multiplied and reduced by PrintCollectionMultiply.
                            var compPolyTest = new CompoundPolyStr(compFactorPoly.frontTerm.str);
                            if (compPolyTest.getExprAll().Count > 1)
                            {
                                listOfNumericalFactors.Add("(" + compFactorPoly.frontTerm.str + ")");
                            }
                            else
                            {
                                listOfBaseFactors.Add("(" + compFactorPoly.frontTerm.str + ")");
                            }                            
                            tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "If the factor #" + compFactorPoly.frontTerm.str + "# hasn't already been added to the final LCM, add it.");
                        }
                    }
                    else
                    {
                        tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + compFactorPoly.frontTerm.str + "# has already been added to the final LCM. Do not add it again.");
                    }
                }
                // The entry's parenthesised factors go through the same keep, replace or skip
                // test, here only against listOfNumericalFactors, and a new one is added there.
                foreach (FactorStr tempFactor in compFactorPoly.getFactors())
                {
                    if (!listOfBaseFactors.Contains(tempFactor.str) && !listOfNumericalFactors.Contains(tempFactor.str))
                    {
                        bool beenAdded = false;
                        for (int i = 0; i < listOfNumericalFactors.Count; i++)
                        {
                            var testMulCurFact =
                                new PolyOper(listOfNumericalFactors.ElementAt(i) + "/(" + tempFactor.str + ")", cProbInfo);
                            var testMulNewFact =
                                new PolyOper(tempFactor.str + "/(" + listOfNumericalFactors.ElementAt(i) + ")", cProbInfo);
                            if (new PolyStr(testMulCurFact.simplify(false).last).hasFraction)
                            {
                                if (!new PolyStr(testMulNewFact.simplify(false).last).hasFraction)
                                {
                                    listOfNumericalFactors.Remove(listOfNumericalFactors.ElementAt(i));
                                    listOfNumericalFactors.Add(tempFactor.str);
                                    tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + tempFactor.str + "# contains a value already added to the final LCM #" + listOfNumericalFactors.ElementAt(i) + "#. Replace the already added value with #" + tempFactor.str + "#.");
                                    i = listOfNumericalFactors.Count;
                                    beenAdded = true;
                                }
                            }
                            else
                            {
                                tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + tempFactor.str + "# is a factor of a value already added to the final LCM. Do not add it.");
                                i = listOfNumericalFactors.Count;
                                beenAdded = true;
                            }
                        }
                        if (!beenAdded)
                        {
                            listOfNumericalFactors.Add(tempFactor.str);
                            tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "If the factor #" + tempFactor.str + "# hasn't already been added to the final LCM, add it.");
                        }
                    }
                    else
                    {
                        tempHolder.add(PrintCollectionMultiply(listOfBaseFactors) + PrintCollection(listOfNumericalFactors), "The factor #" + tempFactor.str + "# has already been added to the final LCM. Do not add it again.");
                    }
                }
                // The per-entry steps are merged with the prefix LCM: and the prefix is cleared
                // again so later merges do not carry it.
                holder.startPoly = "LCM: ";
                holder.merge(tempHolder, "Add the unique factors from #" + polyFactored.lastOrOriginal(poly.str) + "# to the final LCM.");
                holder.startPoly = "";
            }
            // The answer is the last running product, taken from the steps of the final entry.
            holder.add(tempHolder.last, "The LCM of #" + tempHolder.last + "# is found once the unique factors of each polynomial are added.");
            return holder;
        }

        /// <summary>
        /// Finds the LCM of a list after cleaning each entry. One entry is its own answer; an entry
        /// with several expressions or a compound form sends the whole list to LCMPolyNew. For
        /// monomials only, the coefficient LCM and the variable LCM are found separately and
        /// written together. 4x^2,6x^3 gives the lists 4,6 and x^2^,x^3^, and, if findLCM returns
        /// 12, an answer of 12 followed by the simplified x*x*x.
        /// </summary>
        internal StepHolder PrimeFactorizationWithVariables()
        {
            StepHolder holder = new StepHolder();
            string listOfVariables = "";
            string listNumbers = "";
            bool isFraction = false;
            // clean also replaces the stored list, so everything below reads the cleaned entries.
            StepHolder simp = clean();
            holder.merge(simp, "Simplify each term to get #" + simp.last + "#.");
            bool hasComplexPoly = false;
            if (cPolyListStr.polyList.Count == 1)
            {
                holder.add(cPolyListStr.polyList[0].str, "The LCD of one expression is the expression itself.");
                return holder;
            }
            foreach (PolyStr polyTemp in cPolyListStr.polyList)
            {
                if (polyTemp.getExprAll().Count() > 1 || polyTemp.IsCompound)
                {
                    hasComplexPoly = true;
                }
            }
            if (hasComplexPoly)
            {
                // The holder returned is LCMPolyNew's own, so the cleaning steps merged above are
                // not part of this result.
                return LCMPolyNew();
            }
            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                // Coefficients are collected for the numeric LCM; any fractional coefficient
                // switches to findFractionsLCM.
                string val = new PolyStr(poly.str).getExpr(0).valueStr();
                if (new ExprStr(val).IsFraction)
                {
                    isFraction = true;
                }
                listNumbers = listNumbers + val + ",";
                // Variables are recorded as name^power^ for VarFactorization, one record per
                // variable per entry.
                foreach (string tempVar in new ExprStr(poly.str).numerator.VarListNoConstantsA())
                {
                    listOfVariables = listOfVariables + tempVar + "^" + poly.getExpr(0).numerator.getPower(tempVar).insideParen.str + "^,";
                }
            }
            listNumbers = listNumbers.TrimEnd(',');
            listOfVariables = listOfVariables.TrimEnd(',');

            ProbStep numberStep = new ProbStep();
            numberStep.Add(new Explanation("Since {0} contain both numbers and variables, there are two steps to find the LCM. Find LCM for the numeric part then find LCM for the variable part.",cPolyListStr.str));
            numberStep.Add(new Explanation("Steps to find the LCM for {0} are:",cPolyListStr.str));
            numberStep.Add(new Explanation("1. Find the LCM for the numeric part {0}.",listNumbers));

            // The variable step is listed only when some entry has a variable.
            if(listOfVariables != "")
            {
                numberStep.Add(new Explanation("2. Find the LCM for the variable part {0}.",listOfVariables));
            }

            holder.Add(numberStep);
            string numberLCM;
            if (isFraction)
            {
                holder.merge(findFractionsLCM(listNumbers));
                numberLCM = holder.last;
            }
            else
            {
                holder.merge(new SimplePolyOper(listNumbers.TrimEnd(','), cProbInfo).findLCM());
                numberLCM = holder.last;
            }
            string varLCM = "";
            if (listOfVariables != "")
            {
                holder.merge(VarFactorization(listOfVariables.TrimEnd(',')));
                varLCM = holder.last;
            }
            string retString;
            // Assembly follows LCMPolyNew without a compound part. A fractional LCM is written
            // (num)/(den)*vars, a numeric 1 is dropped when there are variables, and otherwise the
            // number and the variables are written side by side.
            if (new ExprStr(numberLCM).IsFraction)
            {
                numberLCM = "(" + new ExprStr(numberLCM).numerator.replaceFrontPlus() + ")/(" + new ExprStr(numberLCM).denominator.replaceFrontPlus() + ")";
                retString = numberLCM + "*" + varLCM.TrimStart('+');
            }
            else if (new ExprStr(numberLCM).isOne() && varLCM != "")
            {
                retString = varLCM;
            }
            else
            {
                retString = numberLCM + varLCM.TrimStart('+');
            }
            holder.add(retString, "The LCM for #" + cPolyListStr.str + "# is the numeric part #" + numberLCM + "# multiplied by the variable part #" + varLCM.TrimStart('+') + "#.");
            return holder;
        }

        /// <summary>
        /// Finds the LCM of single-variable powers given as name^power^ records. Each record is
        /// expanded to repeated multiplication, such as x^3^ to x*x*x, and explained. For each
        /// variable the longest expansion is kept, and the kept expansions are multiplied and
        /// simplified. For x^2^,y^1^,x^3^ the kept text goes x*x, then x*x,y, then x*x*x,y, giving
        /// x*x*x*y before simplifying.
        /// </summary>
        internal StepHolder VarFactorization(string listOfVariables)
        {
            var holder = new StepHolder();
            string[] vars = listOfVariables.Split(',');
            string shortenedVars = "";

            for (int j = 0; j < vars.Length; j++)
            {
                string varTerm = new ExprStr(vars[j]).getVarNoConstants(0);
                string defaultRet = "";
                int iteratorLoop = 0;
                string iteratorVal;
                int i;
                // The loop runs while i is below the power. A power of 2 gives two copies, a
                // non-integer power p gives the smallest integer above p copies, and a power of 0
                // gives none, worded as 0 times.
                for (i = 0; i < new ExprStr(vars[j]).numerator.getPower(varTerm).toDecimal(); i++)
                {
                    defaultRet = defaultRet + varTerm + "*";
                    iteratorLoop++;
                }
                // Counts one to five are spelled out for the explanation; larger counts are
                // written as a number.
                switch (iteratorLoop)
                {
                    case 1:
                        iteratorVal = "once";
                        break;
                    case 2:
                        iteratorVal = "twice";
                        break;
                    case 3:
                        iteratorVal = "three times";
                        break;
                    case 4:
                        iteratorVal = "four times";
                        break;
                    case 5:
                        iteratorVal = "five times";
                        break;
                    default:
                        iteratorVal = iteratorLoop + " times";
                        break;
                }
                defaultRet = defaultRet.TrimEnd('*');
                ProbStep factorStep = new ProbStep();
                if (iteratorLoop == 1)
                {
                    factorStep.Add(new Explanation("The factors for {0} is {1} itself.",vars[j], defaultRet));
                    factorStep.Add(new Explanation("{0}",vars[j] + "=" + defaultRet));
                    factorStep.Add(new Explanation("{0} occurs " + iteratorVal,varTerm));
                    holder.Add(factorStep);
                }
                else
                {
                    factorStep.Add(new Explanation("The factors for {0} are {1}, which is {2} multiplied by each other " +
                                         iteratorVal + ".",vars[j],defaultRet,varTerm));
                    factorStep.Add(new Explanation("{0}",vars[j] + "=" + defaultRet));
                    factorStep.Add(new Explanation("{0} occurs " + iteratorVal,varTerm));
                    holder.Add(factorStep);
                }
                // The first time a variable appears, its expansion is stored. Later, the stored
                // expansion containing it is replaced when the new one has more occurrences of the
                // name. The counts come from Regex.Matches, which treats the name as a pattern.
                if (!shortenedVars.Contains(varTerm))
                {
                    shortenedVars = shortenedVars + defaultRet + ",";
                }
                else
                {
                    if ((shortenedVars.Contains(varTerm)) &&
                        (Regex.Matches(defaultRet, varTerm).Count > Regex.Matches(shortenedVars, varTerm).Count))
                    {
                        foreach (string tempString in shortenedVars.Split(','))
                        {
                            if (tempString.Contains(varTerm))
                            {
                                shortenedVars = shortenedVars.Replace(tempString, defaultRet);
                            }
                        }
                    }
                }
            }
            // Commas between kept expansions become *, and the trailing separator is trimmed
            // before the product is simplified into the answer.
            shortenedVars = shortenedVars.Replace(",", "*");
            string retString = "";
            retString = shortenedVars.TrimEnd('*');
            holder.add(retString, "The LCM of #" + listOfVariables + "# is the result of multiplying all prime factors the greatest number of times they occur in either term.");
            StepHolder holderTemp = new StepHolder();
            holderTemp.merge(new PolyOper(retString.TrimEnd('*'), cProbInfo).simplify(false));
            holderTemp.CreateMoreSteps("Simplify #" + retString.TrimEnd('*') + "#.");
            holder.merge(holderTemp);
            return holder;
        }

        /// <summary>
        /// Finds the LCM of compound factors given as (poly)^power^ records. Equivalent polynomials
        /// are merged under the first form seen, keeping the highest power, and each record is
        /// explained as a repeated product. The answer writes each kept factor as (poly)^count^ in
        /// one string, so (x+1)^2^,(x+1)^1^,(x-3)^1^ gives (x+1)^2^(x-3)^1^.
        /// </summary>
        internal StepHolder CompoundFactorization(string listOfFacts)
        {
            StepHolder holder = new StepHolder();
            string[] facts = listOfFacts.Split(',');
            Dictionary<string, double> factsAndCount = new Dictionary<string, double>();
            foreach (string fact in facts)
            {
                FactorStr tempFact = new FactorStr(fact);
                // The text inside the parentheses, with a leading plus removed, is the key, and
                // the power is the count.
                string factPlusOrMinus = tempFact.insideParen.replaceFrontPlus();
                double factCount = tempFact.power.toDecimal();

                bool like = false;
                PolyStr tempPoly = new PolyStr(factPlusOrMinus);
                string likeString = "";
                // Equivalence is tested with get_isEquivalentTo against every stored key rather
                // than by text; if several keys match, the last one is updated.
                foreach (KeyValuePair<string, double> test in factsAndCount)
                {
                    if(tempPoly.get_isEquivalentTo(new PolyStr(test.Key)))
                    {
                        like = true;
                        likeString = test.Key;
                    }
                }
                if (!like)
                {
                    factsAndCount.Add(factPlusOrMinus, factCount);
                }
                else
                {
                    if (like)
                    {
                        if (factsAndCount[likeString] < factCount)
                        {
                            factsAndCount[likeString] = factCount;
                        }
                    }
                }

                string curFact = "";
                int iteratorLoop = 0;
                // The explanation repeats the factor count times, so a power of 2 shows
                // (x+1)*(x+1); because the loop bound is the count, a fractional power rounds up.
                for (int k = 0; k < factCount; k++)
                {
                    curFact = curFact + "(" + factPlusOrMinus + ")*";
                    iteratorLoop++;
                }
                string iteratorVal;
                switch (iteratorLoop)
                {
                    case 1:
                        iteratorVal = "once";
                        break;
                    case 2:
                        iteratorVal = "twice";
                        break;
                    case 3:
                        iteratorVal = "three times";
                        break;
                    case 4:
                        iteratorVal = "four times";
                        break;
                    case 5:
                        iteratorVal = "five times";
                        break;
                    default:
                        iteratorVal = iteratorLoop + " times";
                        break;
                }
                curFact = curFact.TrimEnd('*');
                holder.IgnoreMergeStartEndPoly = true;
                ProbStep factorStep = new ProbStep();
                if (iteratorLoop == 1)
                {
                    factorStep.Add(new Explanation("The factor for ({0}) is {1} itself.",SolverParser.MakeNode(factPlusOrMinus), SolverParser.MakeNode(curFact)));
                    factorStep.Add(new Explanation("{0}", new Solver2.Operators.BinaryOperators.Equality(new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(factPlusOrMinus)),SolverParser.MakeNode(curFact))));
                    factorStep.Add(new Explanation("{0} Occurs " + iteratorVal, new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(factPlusOrMinus))));
                    holder.Add(factorStep);
                }
                else
                {
                    factorStep.Add(new Explanation("The factors for ({0}) are {1}, which is ({0}) multiplied by itself " +
                    					 iteratorVal + ".", SolverParser.MakeNode(factPlusOrMinus), SolverParser.MakeNode(curFact)));
                    factorStep.Add(new Explanation("{0}", new Solver2.Operators.BinaryOperators.Equality(new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(factPlusOrMinus)),SolverParser.MakeNode(curFact))));
                    factorStep.Add(new Explanation("{0} Occurs " + iteratorVal, new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(factPlusOrMinus))));
                    holder.Add(factorStep);
                }
            }

            string listFacts = "";
            foreach (KeyValuePair<string, double> test in factsAndCount)
            {
                // Each count is a double written with its default text, so a power of 2 appears as
                // ^2^ in the answer.
                listFacts += "(" + test.Key + ")^" + test.Value + "^";
            }

            holder.add(listFacts, "The LCM of #" + listOfFacts + "# is the result of multiplying all factors the greatest number of times they occur in either term.");
            return holder;
        }
        
        
        /// <summary>
        /// Finds the LCM of a list of numbers, some of them fractions, with whole numbers treated
        /// as n/1. When all denominators are equal, the answer is the LCM of the numerators over
        /// that denominator, simplified. Otherwise the denominators' LCM is found, each fraction is
        /// scaled to it, and the LCM of the new numerators is divided by the denominators' LCM and
        /// simplified. For 1/2,1/3 the denominators give 6 and the fractions become 3/6 and 2/6.
        /// The numerators 3 and 2 give 6, so the answer is 6/6 simplified.
        /// </summary>
        internal StepHolder findFractionsLCM(string listOfFractions)
        {
            StepHolder holder = new StepHolder();
            string listOfCorrectFractions = "";
            string listOfCorrectNumerator = "";
            string listOfCorrectDenominator = "";
            string simpleTemp = "";
            foreach (string fraction in listOfFractions.Split(','))
            {
                if (new ExprStr(fraction).IsFraction)
                {
                    listOfCorrectFractions = listOfCorrectFractions + fraction + ",";
                    listOfCorrectNumerator = listOfCorrectNumerator + new ExprStr(fraction).numerator.toDecimalStr() + ",";
                    listOfCorrectDenominator = listOfCorrectDenominator + new ExprStr(fraction).denominator.toDecimalStr() + ",";
                }
                else
                {
                    listOfCorrectFractions = listOfCorrectFractions + fraction + "/1,";
                    listOfCorrectNumerator = listOfCorrectNumerator + fraction + ",";
                    listOfCorrectDenominator += "1,";
                }
            }
            listOfCorrectFractions = listOfCorrectFractions.TrimEnd(',');
            listOfCorrectNumerator = listOfCorrectNumerator.TrimEnd(',');
            listOfCorrectDenominator = listOfCorrectDenominator.TrimEnd(',');
            // The nodes below show the general rule with the letters a, b, c and d for display;
            // they take no part in the calculation.
            WordLiteral ton = new WordLiteral("LCM");
            Variable aVar = new Variable("a");
            Variable bVar = new Variable("b");
            Variable cVar = new Variable("c");
            Variable dVar = new Variable("d");
            ProbStep introStep = new ProbStep();
            introStep.Add(new Explanation("To find the LCM for a list of fractions, check if denominators are similar or not."));
            introStep.Add(new Explanation("Fractions with the same denominator:"));
            introStep.Add(new Explanation("1: {0}",         
							new Solver2.Operators.BinaryOperators.Equality(
                       			new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												new global::Solver2.Operators.BinaryOperators.Fraction(aVar,bVar),",",
												new global::Solver2.Operators.BinaryOperators.Fraction(cVar,bVar),null))),
											new global::Solver2.Operators.BinaryOperators.Fraction(
												new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(aVar,",",cVar,null))),bVar)
											)));
            introStep.Add(new Explanation("Fractions with different denominators such as, {0}:",new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												new global::Solver2.Operators.BinaryOperators.Fraction(aVar,bVar),",",
												new global::Solver2.Operators.BinaryOperators.Fraction(cVar,dVar),null)))));
            introStep.Add(new Explanation("1: Find the LCM of {0} and {1}","b",new Solver2.Operators.BinaryOperators.Equality(dVar,
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												bVar,",",dVar,null))))));
            introStep.Add(new Explanation("2: Multiply the numerator and denominator of the first fraction {0} by {1}","a/b",new global::Solver2.Operators.BinaryOperators.Fraction(
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												bVar,",",dVar,null))),bVar)));
            introStep.Add(new Explanation("3: Multiply the numerator and denominator of the second fraction {0} by {1}","c/d",new global::Solver2.Operators.BinaryOperators.Fraction(
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												bVar,",",dVar,null))),dVar)));
            introStep.Add(new Explanation("4: After making the denominators for all the fractions similar, in this case, only two fractions, find the LCM of the new numerators"));
            introStep.Add(new Explanation("5: The LCM will be the {0}",new global::Solver2.Operators.BinaryOperators.Fraction(
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.WordLiteral("numerators"),
                       						global::Solver2.Operators.BinaryOperators.MultiplicationType.Implied, true, false, true),
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												bVar,",",dVar,null))))));
            holder.Add(introStep);
            
            bool sameDenominators = true;
            string[] tempFractions = listOfCorrectFractions.Split(',');
            // Each denominator is compared numerically with the one before it; one mismatch
            // selects the scaling branch.
            for (int j = 0; j < tempFractions.Length; j++)
            {
                if (j != 0 && (new ExprStr(tempFractions[j]).denominator.toDecimal() != new ExprStr(tempFractions[j - 1]).denominator.toDecimal()))
                {
                    sameDenominators = false;
                }
            }

            if (sameDenominators)
            {
                // The shared denominator is read from the first fraction.
                string tempDenominator = new ExprStr(tempFractions[0]).denominator.replaceFrontPlus();
                
                ProbStep sameDenominatorStep = new ProbStep();
                sameDenominatorStep.Add(new Explanation("Since {0} are all fractions with the same denominator, {1}.",listOfCorrectFractions,
                       							new Solver2.Operators.BinaryOperators.Equality(
                       							new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(listOfCorrectFractions))),
                       							new global::Solver2.Operators.BinaryOperators.Fraction(
                       								new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(listOfCorrectNumerator)))
													,SolverParser.MakeNode(tempDenominator)))
								));
                sameDenominatorStep.Add(new Explanation("{0}",new Solver2.Operators.BinaryOperators.Equality(
                       							new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(listOfCorrectFractions))),
                       							new global::Solver2.Operators.BinaryOperators.Fraction(
                       								new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(listOfCorrectNumerator)))
													,SolverParser.MakeNode(tempDenominator)))
								));
                holder.Add(sameDenominatorStep);
				
                StepHolder tempCalcHolder = new StepHolder();
                // With 1/4,3/4 the numerators 1 and 3 have LCM 3, giving 3/4 before
                // simplification.
                tempCalcHolder.merge(new SimplePolyOper(listOfCorrectNumerator, cProbInfo).findLCM());
                tempCalcHolder.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the LCM for {0}.",listOfCorrectNumerator, 
                       										 new Solver2.Operators.BinaryOperators.Equality(
                       											new global::Solver2.Operators.BinaryOperators.Multiplication(ton,new Solver2.LiteralNodes.ParenthesesLiteral(SolverParser.MakeNode(listOfCorrectNumerator))),
                       											SolverParser.MakeNode(tempCalcHolder.last)))
				);
                holder.merge(tempCalcHolder);
                holder.add(tempCalcHolder.last + "/" + tempDenominator, "The LCM for #" + listOfCorrectFractions + "# is the LCM of the numerator over the similar denominator.");
                StepHolder simpleSimpHolder = new StepHolder();
                simpleSimpHolder.merge(new PolyOper(tempCalcHolder.last + "/" + tempDenominator, cProbInfo).simplify(false));
                simpleSimpHolder.CreateMoreSteps("Simplify #" + tempCalcHolder.last + "/" + tempDenominator + "# to get #" + simpleSimpHolder.last + "#.");
                holder.merge(simpleSimpHolder);
            }
            else
            {
                StepHolder calcHolder = new StepHolder();
                calcHolder.merge(new SimplePolyOper(listOfCorrectDenominator, cProbInfo).findLCM());
                calcHolder.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the LCM for the denominators of {0}.",listOfFractions));

                holder.merge(calcHolder);

                StepHolder tempSimpHolder = new StepHolder();
                string simplifyStr = "";
                for (int j = 0; j < tempFractions.Length; j++)
                {
                    // The multiplier is the denominators' LCM divided by this denominator,
                    // simplified; for 1/2 with LCM 6 it is 3, and the fraction is shown as
                    // (1*3)/(2*3).
                    simpleTemp = calcHolder.last + "/" + new ExprStr(tempFractions[j]).denominator.replaceFrontPlus();
                    tempSimpHolder.merge(new PolyOper(simpleTemp, cProbInfo).simplify(false));
                    simpleTemp = tempSimpHolder.lastOrOriginal(simpleTemp);
                    string newFrac =
                        "(" + new ExprStr(tempFractions[j]).numerator.toDecimalStr() + "*" + simpleTemp + ")/(" +
                        new ExprStr(tempFractions[j]).denominator.replaceFrontPlus() + "*" + simpleTemp + ")";
                    string compNum = new ExprStr(tempFractions[j]).numerator.replaceFrontPlus() + "*" + simpleTemp.TrimStart(',');
                    string compDen = new ExprStr(tempFractions[j]).denominator.replaceFrontPlus() + "*" + simpleTemp.TrimStart(',');

                    tempSimpHolder.add(newFrac, "Multiply the numerator and denominator of #" + tempFractions[j] + "# by #" + simpleTemp + "# to get #" + newFrac + "#.");
                    // endPoly keeps the denominator product beside the numerator while the
                    // numerator is simplified. startPoly then keeps the simplified numerator in
                    // front while the denominator is simplified, so the last step holds the whole
                    // new fraction, here 3/6.
                    tempSimpHolder.endPoly = "/(" + new ExprStr(tempFractions[j]).denominator.replaceFrontPlus() + "*" + simpleTemp + ")";
                    tempSimpHolder.merge(new PolyOper(compNum, cProbInfo).simplify(false));
                    tempSimpHolder.endPoly = "";
                    tempSimpHolder.startPoly = new ExprStr(tempSimpHolder.last).numerator.replaceFrontPlus() + "/";
                    tempSimpHolder.merge(new PolyOper(compDen, cProbInfo).simplify(false));
                    tempSimpHolder.startPoly = "";
                    simplifyStr = simplifyStr + tempSimpHolder.last + ",";
                }
                simplifyStr = simplifyStr.TrimEnd(',');

                tempSimpHolder.add(simplifyStr, "The new list with the same denominator is #" + simplifyStr + "#.");

                string listNums = "";
                // Numerators of the rescaled fractions, now over one denominator, feed the second
                // findLCM.
                foreach (String frac in simplifyStr.Split(','))
                {
                    listNums = listNums + new ExprStr(frac).numerator.replaceFrontPlus() + ",";
                }
                listNums = listNums.TrimEnd(',');
                holder.merge(tempSimpHolder,
                             "Multiply each number by #n/n#, where #n# is a number that makes the denominator #" +
                             calcHolder.last + "#.");
                
                StepHolder tempCalcHolder = new StepHolder();
                tempCalcHolder.merge(new SimplePolyOper(listNums, cProbInfo).findLCM());
                tempCalcHolder.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the LCM for {0}.",listNums));
                holder.merge(tempCalcHolder);

                // The answer is the numerators' LCM over the denominators' LCM, simplified; in the
                // example, 6 and 6 give 6/6.
                string simplifiedString = tempCalcHolder.last + "/" + calcHolder.last;
                StepHolder simpleHolder = new StepHolder();
                simpleHolder.add(simplifiedString, "Divide the LCM of #" + listNums + "# by the LCM of #" + listOfCorrectDenominator + "#.");
                simpleHolder.merge(new PolyOper(simplifiedString, cProbInfo).simplify(false));
                holder.merge(simpleHolder,
                             "The answer can be found by taking the LCM of #" + listNums + "# and dividing by the LCM of #" + listOfCorrectDenominator + "#.");
            }

            return holder;
        }
        
        /// <summary>
        /// Simplifies the list, then multiplies all entries and simplifies the product as the
        /// answer; 2,x gives (2)*(x). Because simplify rewrites the stored list, the product uses
        /// the simplified entries.
        /// </summary>
        internal StepHolder findGCM()
        {
            StepHolder holder = new StepHolder();
            StepHolder simp = new StepHolder();
            simp.merge(simplify());
            simp.CreateMoreSteps("Simplify each term to get #" + simp.last + "#.");
            holder.merge(simp);
            string newInput = "";
            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                // Each entry is put in parentheses so multi-term entries multiply as wholes.
                newInput = newInput + "(" + poly.str + ")" + "*";
            }
            newInput = newInput.TrimEnd('*');
            holder.add("GCM = " + newInput, "To find the Greatest Common Multiple, multiply all values together.");
            StepHolder calculateValue = new StepHolder();
            calculateValue.merge(new PolyOper(newInput, cProbInfo).simplify(false));
            calculateValue.CreateMoreSteps("Multiple the values to get #" + calculateValue.last + "#.");
            holder.merge(calculateValue);
            return holder;
        }
        
        /// <summary>
        /// Finds the LCM of fractions as the LCM of the numerators divided by the GCF of the
        /// denominators. The list is simplified first. Numerators become a comma list for findLCM.
        /// Denominators are joined with + so factorGCF can pull their common factor out as the
        /// leading term of one polynomial. An entry with no denominator counts as 1.
        /// </summary>
        internal StepHolder findLCMUsingGCF()
        {
            StepHolder holder = new StepHolder();
            StepHolder simp = new StepHolder();
            simp.merge(simplify());
            simp.CreateMoreSteps("Simplify each term to get #" + simp.last + "#.");
            holder.merge(simp);
            string listNumerators = "";
            string listDenominators = "";
            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                var compPolyStr = new CompoundExprStr(poly.str);
                listNumerators = listNumerators + compPolyStr.numerator.str + ",";
                // Denominators are collected as a sum, so 1/4,3/6 gives 4+6, with a leading +
                // added below.
                listDenominators += compPolyStr.denominator.str == "" ? "1+" : compPolyStr.denominator.str + "+";
            }

            listNumerators = listNumerators.TrimEnd(',');
            // A + before a negative denominator is collapsed, so 4 and -6 give +4-6.
            listDenominators = "+" + listDenominators.TrimEnd('+').Replace("+-", "-");

			WordLiteral ton = new WordLiteral("LCM");
			WordLiteral tong = new WordLiteral("GCF");
			Variable aVar = new Variable("a");
			Variable bVar = new Variable("b");
			Variable cVar = new Variable("c");
			Variable dVar = new Variable("d");


            ProbStep introStep = new ProbStep();
            introStep.Add(new Explanation("To find the LCM for a list of fractions such as {0} using GCF:",
            			new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												new global::Solver2.Operators.BinaryOperators.Fraction(aVar,bVar),",",
												new global::Solver2.Operators.BinaryOperators.Fraction(cVar,bVar),null)))));
            introStep.Add(new Explanation("1. Find the LCM of {0} and {1}.","a","c"));
            introStep.Add(new Explanation("2. Find the LCM of {0} and {1}.","b","d"));
            introStep.Add(new Explanation("3. {0}.",new Solver2.Operators.BinaryOperators.Equality(
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(
												new global::Solver2.Operators.BinaryOperators.Fraction(aVar,bVar),",",
												new global::Solver2.Operators.BinaryOperators.Fraction(cVar,bVar),null))),
											new global::Solver2.Operators.BinaryOperators.Fraction(
												new global::Solver2.Operators.BinaryOperators.Multiplication(ton,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(aVar,",",cVar,null))),
                       					new global::Solver2.Operators.BinaryOperators.Multiplication(tong,
                       					new Solver2.LiteralNodes.ParenthesesLiteral(
											new Solver2.LiteralNodes.ExpressionListLiteral(bVar,",",dVar,null))))))
            );
            holder.Add(introStep);


            StepHolder calcHolder = new StepHolder();

            calcHolder.merge(new SimplePolyOper(listNumerators, cProbInfo).findLCM());
            calcHolder.CreateMoreSteps("Calculate the LCM of the numerators #" + listNumerators + "# to get #" + calcHolder.last + "#.");
            holder.merge(calcHolder);


            StepHolder calcHolder2 = new StepHolder();
            calcHolder2.merge(new SimplePolyOper(listDenominators, cProbInfo).factorGCF(false, false));

            StepHolder finalHolder = new StepHolder();
            // An empty factorGCF result is read as no common factor. A GCF(...)=1 step is added,
            // with + rewritten as commas and each minus kept on its number, so +4-6 is shown as
            // GCF(4,-6)=1, and the numerators' LCM is divided by 1.
            if(calcHolder2.last == "")
            {
                calcHolder2.add("GCF(" + listDenominators.TrimStart('+').Replace("+", ",").Replace("-", ",-") + ")=1", "Find the GCF of the denominators #" + listDenominators.TrimStart('+').Replace("+", ",") + "# to get #1#.");
                finalHolder.merge(new PolyOper("(" + calcHolder.last + ")/(1)", cProbInfo).simplify(false));
            }
            else
            {
                // Otherwise the GCF is the leading term of the factored sum, for example 2 for 4+6
                // when factorGCF writes it as 2(2+3).
                var compPolyStr = new CompoundFactorStr(calcHolder2.last);
                string gcfVal = compPolyStr.frontTerm.str;
                calcHolder2.CreateMoreSteps("Calculate the GCF of the denominators #" + listDenominators.TrimStart('+').Replace("+", ",") + "# to get #" + gcfVal + "#.");
                // The division is built and simplified as a Solver2 node; lastOrOriginal(1) uses 1
                // when findLCM recorded no step.
                var dividedExpNode = SolverParser.MakeNode("(" + calcHolder.lastOrOriginal("1") + ")/(" + gcfVal + ")").Simplify();

                finalHolder.merge(dividedExpNode.ToStepHolder(false));
                // When simplifying the node records no steps, one Divide step showing the node is
                // added, so the final step still shows the result.
                if(finalHolder.Count == 0)
                    {
                        ProbStep divideStep = new ProbStep();
                        divideStep.Add(Solver2.Explanations.Explanation.MakeWordExplanation("Divide"));
                        divideStep.Add(new Explanation("{0}",dividedExpNode));
                        finalHolder.Add(divideStep);
                    }

            }

            holder.merge(calcHolder2);
            finalHolder.CreateMoreSteps("Simplify the result to get #" + finalHolder.last + "#.");
            holder.merge(finalHolder);
            return holder;
        }

        /// <summary>
        /// Lists the factors of each number with NumberOper.GetFactors and returns, as the last
        /// step, the factors common to all of them, comma-separated. The wording is the only factor
        /// is removed from each list, and a list containing No is shown in the explanation as it
        /// stands.
        /// </summary>
        internal StepHolder buildingGCFNumSteps(string listOfNumbers)
        {
            StepHolder holder = new StepHolder();
            string facts = "";
            ProbStep factorStep;
            factorStep = new ProbStep();
            factorStep.Add(new Explanation("List all the factors for {0} to find the common factors.",listOfNumbers));
            
            string[] tempNumList = listOfNumbers.Split(',');
            for (int j = 0; j < tempNumList.Length; j++)
            {
                StepHolder tempHolder = new StepHolder();
                tempHolder.merge(new NumberOper(tempNumList[j]).GetFactors());
                tempHolder.CreateMoreSteps("The factors for #" + tempNumList[j] + "# are #" + tempHolder.last + "#.");
                holder.merge(tempHolder);
                // Factor lists are joined with ? because each list already uses commas.
                facts = facts + tempHolder.last + "?";
                if (tempHolder.last.Contains("No"))
                {
                    factorStep.Add(new Explanation("{0}: " + tempHolder.last,tempNumList[j]));
                }
                else
                {
                    factorStep.Add(new Explanation("{0}: {1}", tempNumList[j], tempHolder.last.Replace(" is the only factor", "")));
                }
            }

            facts = facts.TrimEnd('?').Replace(" is the only factor", "");
            string[] reformedFacts = facts.Split('?');

            string curFacts = "";
            int startVal = 0;
            for (int j = 0; j < reformedFacts.Length; j++)
            {
                int curMin = 5000;
                if ((reformedFacts[j].Count(c => c == ',') < curMin) && (reformedFacts[j].Split(',')[0] != "0"))
                {
                    curMin = reformedFacts[j].Count(c => c == ',');
                    startVal = j;
                }
            }

            // Each candidate from the chosen list is counted across every list and kept when the
            // count equals the number of lists. If GetFactors gives 1,2,3,4,6,12 and 1,2,3,6,9,18,
            // the candidates 1, 2, 3 and 6 are each found once per list and kept. Whichever list
            // supplies the candidates, 4 or 9 is found in only one list and dropped.
            foreach (string singleFact in reformedFacts[startVal].Split(','))
            {
                var tempNumber = new ExprStr(singleFact);
                // Candidates holding a variable are skipped.
                if (!tempNumber.hasVariableNoConst)
                {
                    double tempDouble = new ExprStr(singleFact).toDecimal();
                    int numOfTimes = 0;
                    for (int j = 0; j < reformedFacts.Length; j++)
                    {
                        foreach (string insideFact in reformedFacts[j].Split(','))
                        {
                            if (insideFact != "No factors" && singleFact != "No factors")
                            {
                                double compDouble = new ExprStr(insideFact).toDecimal();
                                // A listed factor whose value is 0 counts as a match for any
                                // candidate, as does an equal value.
                                if (compDouble == 0 || compDouble == tempDouble)
                                {
                                    numOfTimes++;
                                }
                            }
                        }
                    }
                    if (numOfTimes == reformedFacts.Length)
                    {
                        curFacts = curFacts + singleFact + ",";
                    }
                }
            }
            curFacts = curFacts.TrimEnd(',');
            holder.Add(factorStep);
            holder.add(curFacts, "The common factors for #" + listOfNumbers + "# are #" + curFacts + "#.");
            return holder;
        }

        /// <summary>
        /// Finds the common variable factor of monomials. Each name^power^ record is expanded into
        /// a product such as x*x and explained. Then each variable in the expansions that occurs in
        /// the text of every stored entry contributes its smallest power across the entries, and an
        /// empty result becomes 1. For stored entries x^2y,x^3 and records x^2^,y^1^,x^3^, x occurs
        /// in both; if getPower reads 2 and 3, the answer is x*x, while y occurs only in the first
        /// entry and is left out.
        /// </summary>
        internal StepHolder buildingGCFVarSteps(string listOfVariables)
        {
            StepHolder holder = new StepHolder();
            string[] vars = listOfVariables.Split(',');
            string overallVars = "";
            string indentifier;
            var factorStep = new ProbStep();
            factorStep.Add(new Explanation("List all the factors for {0} to find the common factors.",listOfVariables));
            for (int j = 0; j < vars.Length; j++)
            {
                string varTerm = new ExprStr(vars[j]).getVarNoConstants(0);
                string fullPart = varTerm + "^" + new ExprStr(vars[j]).numerator.getPower(varTerm).insideParen.str + "^";
                string defaultRet = "";
                for (int i = 0; i < new ExprStr(vars[j]).numerator.getPower(varTerm).insideParen.toDecimal(); i++)
                {
                    defaultRet = defaultRet + varTerm + "*";
                }
                defaultRet = defaultRet.TrimEnd('*');
                overallVars = overallVars + defaultRet + "*";
                indentifier = "";
                if (defaultRet.IndexOf("*") > 0)
                {
                    indentifier = "The factors for #" + fullPart + "# are #" + defaultRet + "#.";
                }
                else
                {
                    indentifier = "The factor for #" + fullPart + "# is #" + defaultRet + "# itself.";
                }
                holder.add(defaultRet, indentifier);
                factorStep.Add(new Explanation("{0}",fullPart+"="+defaultRet));
            }
            overallVars = overallVars.TrimEnd('*');
            string retStr = "";

            string[] test = overallVars.Split('*');
            foreach (string testStr in test)
            {
                bool appears = true;
                // Presence is tested on the text of the stored entries, not on the records passed
                // in.
                foreach (PolyStr tempPoly in cPolyListStr.polyList)
                {
                    if (!tempPoly.str.Contains(testStr))
                    {
                        appears = false;
                    }
                }
                if (appears)
                {
                    // A variable already in the result is skipped, so repeated copies in the
                    // expansions add it only once.
                    if (!retStr.Contains(testStr))
                    {
                        // smallest starts at 1000, so any entry's power below that replaces it;
                        // the power is read from the first expression of each entry.
                        double smallest = 1000;
                        foreach (PolyStr tempPoly in cPolyListStr.polyList)
                        {
                            if (tempPoly.getExpr(0).numerator.getPower(testStr).insideParen.toDecimal() < smallest)
                            {
                                smallest = tempPoly.getExpr(0).numerator.getPower(testStr).insideParen.toDecimal();
                            }
                        }
                        for (int iLoop = 0; iLoop < smallest; iLoop++)
                        {
                            retStr = retStr + testStr + "*";
                        }
                    }
                }
            }

            retStr = retStr.TrimEnd('*');
            if (retStr == "")
            {
                retStr = "1";
            }
            holder.Add(factorStep);
            // The wording is singular or plural depending on whether the result contains a *.
            if (retStr.IndexOf("*") > 0)
            {
                indentifier = "The common factors for the variables #" + listOfVariables + "# are #" + retStr + "#.";
            }
            else
            {
                indentifier = "The common factor for the variables #" + listOfVariables + "# is #" + retStr + "#.";
            }
            holder.add(retStr, indentifier);
            return holder;
        }
 
        /// <summary>
        /// Parses each entry into a Solver2 node and returns GetNiceCommonDivisor of the non-zero
        /// ones. Zero entries are left out because zero is a multiple of every value and does not
        /// change a common divisor.
        /// </summary>
        internal global::Solver2.Node findGCFForListQuick()
        {
			List<global::Solver2.Node> inputList = new List<global::Solver2.Node>();

			foreach (PolyStr poly in cPolyListStr.polyList) 
			{
				global::Solver2.Node resultNode = SolverParser.MakeNode(poly.str);
				if (!resultNode.Equals(global::Solver2.Factors.RationalNumber.Zero))
				{
					inputList.Add(resultNode);
				}
			}

			return global::Solver2.Node.GetNiceCommonDivisor(inputList);
        }

        /// <summary>
        /// Finds the GCF of the list; findGCFForListQuick gives the answer, and the steps explain
        /// it. The list is simplified first. When every entry is a single-term monomial with no
        /// variable in an exponent, radical, absolute value or denominator, the numeric and
        /// variable parts are explained separately and multiplied. Otherwise the whole list goes to
        /// PolyOper.findGCF, whose steps take the place of that explanation.
        /// </summary>
        internal StepHolder findGCFForPolyList()
        {
            StepHolder holder = new StepHolder();
            StepHolder simp = simplify();
            holder.merge(simp, "Simplify each term to get #" + simp.last + "#.");
            string result = findGCFForListQuick().ToSolverFormat();
            ExprStr resultExp = new ExprStr(result);
			// The answer is split into its numeric value and its variable part; 6x^2 would give 6
			// and x^2.
			string valStr = resultExp.valueStr();
			string expStr = resultExp.frontTermNoCoefficient;
            string listOfBaseFactors = "";
			string listOfVariableNumerals = "";
			string listOfPolyStrs = "";
			bool allMonomials = true;
            foreach (PolyStr poly in cPolyListStr.polyList)
            {
                // One entry outside the monomial form is enough to send the list to
                // PolyOper.findGCF; the remaining monomials are still collected but not used in
                // that case.
                if (poly.numberOfTerms > 1 || poly.hasVarInExp()
                     || poly.hasVarInRadical() || poly.hasVarInABS()
                     || poly.hasVarInDenom())
                {
					allMonomials = false;
                }
                else
                {
					listOfPolyStrs += poly.str + ",";
                    string val = new PolyStr(poly.str).getExpr(0).valueStr();
                    listOfVariableNumerals = listOfVariableNumerals + val + ",";
                    foreach(string var in poly.VarListNoConstantsA())
                    {
                        listOfBaseFactors = listOfBaseFactors + var + "^" + poly.getExpr(0).numerator.getPower(var).insideParen.str + "^,";
                    }
                }
            }
            if(allMonomials)
			{
				listOfVariableNumerals = listOfVariableNumerals.TrimEnd(',');
				listOfBaseFactors = listOfBaseFactors.TrimEnd(',');
				var listOfPolyStrsOnly = listOfPolyStrs.TrimEnd(',');

				// The introductory steps are added only when some monomial has a variable.
				if (listOfBaseFactors != "") 
				{
					ProbStep introStep = new ProbStep();
					introStep.Add(new Explanation("Since {0} contain both numbers and variables, there are two steps to find the GCF (HCF). Find GCF for the numeric part then find GCF for the variable part.",listOfPolyStrsOnly));
					introStep.Add(new Explanation("Steps to find the GCF for {0}:",listOfPolyStrsOnly));
					introStep.Add(new Explanation("1. Find the GCF for the numerical part {0}",listOfVariableNumerals));
					introStep.Add(new Explanation("2. Find the GCF for the variable part {0}",listOfBaseFactors));
					introStep.Add(new Explanation("3. Multiply the values together"));
					holder.Add(introStep);
				}

				holder.add(listOfVariableNumerals, "Find the common factors for the numerical part:");
				StepHolder numStepHolder = new StepHolder();
				numStepHolder.merge(buildingGCFNumSteps(listOfVariableNumerals));
				// With variables and a non-empty variable GCF, both parts are explained and then
				// multiplied. With variables but no common variable, only the numeric GCF is
				// reported. With no variables at all, the numeric GCF is the answer.
				if (listOfBaseFactors != "") 
				{
					if (expStr != "")
					{
						holder.merge(numStepHolder);
						ProbStep numericalStep = new ProbStep();
						numericalStep.Add(new Explanation("The GCF for the numerical part is {0}.",valStr));
						numericalStep.Add(new Explanation("{0}",new Solver2.Operators.BinaryOperators.Equality(
                       			new Solver2.LiteralNodes.WordLiteral("GCF",
													new Solver2.LiteralNodes.WordLiteral("Numerical")),
													SolverParser.MakeNode(valStr))));
						holder.Add(numericalStep);
						holder.add(listOfBaseFactors, "Next, find the common factors for the variable part:");
						StepHolder varStepHolder = new StepHolder();
						varStepHolder.merge(buildingGCFVarSteps(listOfBaseFactors));
						holder.merge(varStepHolder);
						ProbStep variableStep = new ProbStep();
						variableStep.Add(new Explanation("The GCF for the variable part is {0}.",expStr));
						variableStep.Add(new Explanation("{0}",new Solver2.Operators.BinaryOperators.Equality(
                       			new Solver2.LiteralNodes.WordLiteral("GCF",
													new Solver2.LiteralNodes.WordLiteral("Variable")),
													SolverParser.MakeNode(expStr))));
						holder.Add(variableStep);
						holder.add(result, "Multiply the GCF of the numerical part #" + valStr + "# and the GCF of the variable part #" + expStr + "# to get #" + result + "#.");
					}
					else
					{
						holder.merge(numStepHolder);
						ProbStep resultStep = new ProbStep();
						resultStep.Add(new Explanation("The numbers do not contain any common variable factos. The GCF (HCF) of the numerical factors {0} is {1}.",numStepHolder.last,result));
						resultStep.Add(new Explanation("{0}",result));
						holder.Add(resultStep);
					}
				}
				else
				{
					holder.merge(numStepHolder);
					ProbStep resultStep = new ProbStep();
					resultStep.Add(new Explanation("The GCF (HCF) of the numerical factors {0} is {1}.",numStepHolder.last,result));
					resultStep.Add(new Explanation("{0}",result));
					holder.Add(resultStep);
				}
			}
			else
			{
				holder.merge(new PolyOper(cPolyListStr.str,cProbInfo).findGCF());
			}
			return holder;
        }
        
    }
}
