/*
 * Runs set problems on a parsed number set: power set, cardinality, duplicate removal, building a
 * quadratic from its roots, ordering by variable count and sorting elements into the common number
 * sets. Each operation returns a StepHolder of explained steps. power_set and set_cardinality
 * first merge DeleteDuplicates, which replaces cNumberSetStr when duplicates exist, so later work
 * sees the reduced set. findQuadraticEqUsingSolutionSet solves equation elements for x and
 * recurses on a new instance built from the roots, while sortListByNumberOfVar empties the held
 * list as it runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Equations;
using Solver.Core;
using Solver.Input;
using Solver2;
using Variable = Solver2.Factors.Variable;
using Solver;
using static Solver2.Parser.SolverParser;

namespace Solver
{
    class NumberSetOper
    {
        /// <summary>
        /// Mutable: replaced by DeleteDuplicates and drained by sortListByNumberOfVar.
        /// </summary>
        NumberSetStr cNumberSetStr;
        readonly Solver.Input.ProblemInfo cProbInfo;

        internal NumberSetOper(string initStr, Solver.Input.ProblemInfo probInfo)
        {
            cNumberSetStr = new NumberSetStr(initStr);
            cProbInfo = probInfo;
        }
        /// <summary>
        /// Determine power set of a set
        /// </summary>
        /// <returns></returns>
        internal StepHolder power_set()
        {
            var sh = new StepHolder();
            sh.merge(DeleteDuplicates());
            var answer = cNumberSetStr.powerSet;
            ProbStep step = new ProbStep();
            // {1} is the element count minus one, taken after deduplication, e.g. a 3-element set
            // gives "2 elements".
            step.Add(new Explanation("The power set of a set {0} is the set of all subsets of {0}. The first subset will be set {0} itself. Next, find all subsets that contain one less element (in this case {1} elements). Continue with this process until finding all subsets including the empty set.", new Variable("S"), cNumberSetStr.list.Count - 1));
            step.Add(new Explanation("{0}", new Equality(new WordLiteral("Power Set"), new SetLiteral(MakeNode(answer)))));
            sh.Add(step);
            return sh;
        }

        /// <summary>
        /// Determine cardinality of a set
        /// </summary>
        /// <returns></returns>
        internal StepHolder set_cardinality()
        {
            var sh = new StepHolder();
            sh.merge(DeleteDuplicates());
            // Counts the deduplicated set, e.g. {1,2,2} gives 2.
            sh.add(cNumberSetStr.list.Count.ToString(), "The cardinality of a set is the number of members in the set.");
            return sh;
        }

        /// <summary>
        /// Keeps the first occurrence of each element, comparing every element with those already
        /// kept through isEquivalentTo, so order is preserved. A step is added and the set replaced
        /// only when at least one duplicate was found; otherwise the holder is empty.
        /// </summary>
        internal StepHolder DeleteDuplicates()
        {
            var sh = new StepHolder();
            Collection<ExprStr> list = new Collection<ExprStr>();
            bool duplicates = false;
            for (int i = 0; i < cNumberSetStr.list.Count; i++)
            {
                bool exists = false;
                for (int j = 0; j < list.Count; j++)
                {
                    if (cNumberSetStr.list[i].isEquivalentTo(list[j]))
                    {
                        exists = true;
                        duplicates = true;
                    }
                }
                if (!exists)
                    list.Add(cNumberSetStr.list[i]);

            }
            string solstr = "";
            for (int i = 0; i < list.Count; i++)
            {
                solstr += list[i] + ",";
            }
            solstr = solstr.TrimEnd(',');

            string solve = "";
            // Keeps the set's name when it has one, e.g. name A with kept elements 1,2 gives
            // "A=<Z>SET,1,2<z>".
            if (cNumberSetStr.name == "")
                solve = "<Z>SET," + solstr + "<z>";
            else
                solve = cNumberSetStr.name + "=<Z>SET," + solstr + "<z>";
            if (duplicates)
            {
                sh.add(solve, "#" + cNumberSetStr + "# is the same as #" + solve + "# after removing the duplicate elements.");
                // Replaced after the step is added, so power_set and set_cardinality work on the
                // reduced set.
                cNumberSetStr = new NumberSetStr(solve);
            }
            return sh;
        }

        /// <summary>
        /// Find the quadratic equation which has the solution set.
        /// </summary>
        /// <returns></returns>
        internal StepHolder findQuadraticEqUsingSolutionSet()
        {
            StepHolder sh = new StepHolder();
            string input = "";
            bool equals = false;
            //change the equation to only showing the rootof the equation
            for (int i = 0; i < cNumberSetStr.list.Count; i++)
            {
                // Each equation element is solved for x, and its right side is used as a root.
                // Other elements are appended as roots directly.
                if (cNumberSetStr.list[i].isEquation)
                {
                    StepHolder tempSH = new StepHolder();
                    // Solves the element for x and merges the steps; the root is the right side of
                    // what lastOrOriginal returns, given the element's own right side.
                    tempSH.merge(new EquationOper(cNumberSetStr.list[i].str, cProbInfo,"x").Solve());
                    sh.merge(tempSH);
                    input += new EquationStr(sh.lastOrOriginal(new EquationStr(cNumberSetStr.list[i].str).RightSide.str)).RightSide.str + ",";
                    equals = true;
                }
                else
                {
                    input += cNumberSetStr.list[i] + ",";
                }
            }
            // Recurses on the collected roots in parentheses; the new instance's steps follow the
            // solving steps.
            if (equals)
            {
                input = "(" + input.TrimEnd(',') + ")";
                sh.merge(new NumberSetOper(input, cProbInfo).findQuadraticEqUsingSolutionSet());
                return sh;
            }
            //a parenthesis in a complex number would mean that the string has MIXED
            if (!cNumberSetStr.str.Contains("MIXED"))
            {
                //for now, assume that there are only two solutions to the solution set
                //if there is a list of the same number, make sure that it is accounted for.
                ExprStr sln1;
                ExprStr sln2;
                string answer = "";
                // Only the first two elements are used. Equal values, after removing a leading
                // plus, give a double root. A single element is also a double root.
                if (cNumberSetStr.list.Count == 1 || cNumberSetStr.list[0].replaceFrontPlus() == cNumberSetStr.list[1].replaceFrontPlus())
                {
                    sln1 = cNumberSetStr.list[0];
                    sln2 = cNumberSetStr.list[0];
                    answer = "#x=" + sln1.str + "# is a double root for the quadratic equation,";
                }
                else
                {
                    sln1 = cNumberSetStr.list[0];
                    sln2 = cNumberSetStr.list[1];
                    answer = "#x=" + sln1.str + "# and #x=" + sln2.str + "# are the two real distinct solutions for the quadratic equation,";
                }

                string factor1 = "";
                string factor2 = "";
                //convert these to factors

                if (sln1.isNegative)
                    factor1 = "(x+" + sln1.str.TrimStart('-') + ")";
                else
                    factor1 = "(x-" + sln1.replaceFrontPlus() + ")";

                if (sln2.isNegative)
                    factor2 = "(x+" + sln2.str.TrimStart('-') + ")";
                else
                    factor2 = "(x-" + sln2.replaceFrontPlus() + ")";

                string quadratic = factor1 + factor2 + "=0";
                sh.add(quadratic, answer + " which means that #" + factor1 + "# and #" + factor2 + "# are the factors of the quadratic equation.");
                //solve for standard quadratic form
                sh.endPoly = "=0";
                // ForceDivideOut goes to simplify, and leftside() reads the result, e.g.
                // (x-2)(x+5) becomes y=x^2+3x-10.
                sh.merge(new PolyOper(new EquationStr(quadratic).LeftSide.str, cProbInfo) { ForceDivideOut = true }.simplify(false));
                string Standard = "y=" + sh.leftside();
                sh.endPoly = "";
                sh.add(Standard, "The standard quadratic equation using the given set of solutions #" + cNumberSetStr.str + "# is #" + Standard + "#.");
                sh.graphInput = Standard;
            }
            else
                sh.add("No solution", "The system does not currently support mixed numbers for this topic.");

            return sh;
        }

        /// <summary>
        /// Repeatedly takes the first element with strictly the most variables, appends it and
        /// removes it until the list is empty, returning the picks joined by commas. Counts [1,2,2]
        /// give order second, third, first. The set must be non-empty, since list[0] is read first,
        /// and it is empty afterward.
        /// </summary>
        internal string sortListByNumberOfVar()
        {
            Collection<string> tempList = new Collection<string>();//take the old list and sort them by the number of variables.
            do
            {
                string sln = "";
                int maxVar = cNumberSetStr.list[0].variableCount;
                int maxIndex = 0;
                bool stillGreater = false;
                for (int i = 0; i < cNumberSetStr.list.Count; i++)
                {
                    if (cNumberSetStr.list[i].variableCount > maxVar)
                    {
                        maxVar = cNumberSetStr.list[i].variableCount;
                        sln = cNumberSetStr.list[i].str;
                        maxIndex = i;
                        stillGreater = true;
                    }
                    else
                        if (stillGreater == false)
                        {
                            maxVar = cNumberSetStr.list[0].variableCount;
                            sln = cNumberSetStr.list[0].str;
                            maxIndex = 0;
                        }
                }
                tempList.Add(sln);
                cNumberSetStr.list.RemoveAt(maxIndex);
            } while (cNumberSetStr.list.Count > 0);
            string tempStr = "";
            for (int j = 0; j < tempList.Count; j++)
            {
                tempStr += tempList[j] + ",";
            }
            tempStr = tempStr.TrimEnd(',');
            return tempStr;
        }

        //monster of function that will pull apart a math expression and figure out what
        //sets of numbers its a part of.

        public StepHolder DetermineSet()
        {
            // Each element is simplified with a fresh PolyOper and a default ProblemInfo; when
            // that returns null or an empty last result the raw element is tested instead. The
            // tests use the simplified form, but the lists record the element's original text.
            StepHolder sh = new StepHolder();
            List<string> nat = new List<string>();
            List<string> w = new List<string>();
            List<string> I = new List<string>();
            List<string> r = new List<string>();
            List<string> irr = new List<string>();
            List<string> real = new List<string>();
            List<string> imag = new List<string>();

            // The ints convert to Node, giving the reference sets shown in the first step.
            var natBase = new List<Node> { 1, 2, 3, 4, 5, new EllipsisLiteral() };
            var IBase = new List<Node> { new EllipsisLiteral(), -3, -2, -1, 0, 1, 2, 3, new EllipsisLiteral() };

            ProbStep q = new ProbStep();
            q.Add(new Explanation("There are six common sets of numbers."));
            q.Add(new Explanation("Natural (Counting) Numbers: {0}", new SetLiteral(natBase)));
            q.Add(new Explanation("Whole Numbers: Natural Numbers and {0}", "<Z>SET,0<z>"));
            q.Add(new Explanation("Integers: {0}", new SetLiteral(IBase)));
            q.Add(new Explanation("Rational Numbers: Integers, Fractions, and Terminating or Repeating Decimals"));
            q.Add(new Explanation("Irrational Numbers: Non Terminating or Non Repeating Decimals"));
            q.Add(new Explanation("Real Numbers: Rational Numbers and Irrational Numbers"));
            sh.Add(q);
            foreach (Solver.ExprStr sol in cNumberSetStr.list)
            {
                var tempSH = (new Solver.Core.PolyOper(sol.str, new Solver.Input.ProblemInfo())).simplify(false);
                ExprStr tempExpr = null;
                if (tempSH == null || tempSH.last == "")
                    tempExpr = sol;
                else
                    tempExpr = new ExprStr(tempSH.last);
                string solStr = sol.ToString();
                //if the polyoper cannot simplify it, just return the original

                if (tempExpr.hasImag())
                {
                    imag.Add(solStr);
                }
                else
                {
                    real.Add(solStr);
                    if (tempExpr.hasRadical || tempExpr.hasPI || tempExpr.hasE())
                    {
                        irr.Add(solStr);
                    }
                    else if (tempExpr.hasFraction || tempExpr.hasDecimal() || tempExpr.hasDivision())
                    {
                        r.Add(solStr);
                    }
                    else if (tempExpr.toDecimal() < 0)
                    {
                        I.Add(solStr);
                        r.Add(solStr);
                    }
                    else if (tempExpr.isZero())
                    {
                        w.Add(solStr);
                        I.Add(solStr);
                        r.Add(solStr);
                    }
                    else
                    {
                        nat.Add(solStr);
                        w.Add(solStr);
                        I.Add(solStr);
                        r.Add(solStr);
                    }
                }
            }
            // Each category line is shown even when empty, as its label alone.
            Explanation natexpl;
            if (nat.Count == 0) natexpl = new Explanation("Natural (Counting) Numbers:");
            else natexpl = new Explanation("Natural (Counting) Numbers: {0}", MakeNode(string.Join(",", nat)));

            Explanation wexpl;
            if (w.Count == 0) wexpl = new Explanation("Whole Numbers:");
            else wexpl = new Explanation("Whole Numbers: {0}", MakeNode(string.Join(",", w)));

            Explanation Iexpl;
            if (I.Count == 0) Iexpl = new Explanation("Integers:");
            else Iexpl = new Explanation("Integers: {0}", MakeNode(string.Join(",", I)));

            Explanation rexpl;
            if (r.Count == 0) rexpl = new Explanation("Rational Numbers:");
            else rexpl = new Explanation("Rational Numbers: {0}", MakeNode(string.Join(",", r)));

            Explanation irrexpl;
            if (irr.Count == 0) irrexpl = new Explanation("Irrational Numbers:");
            else irrexpl = new Explanation("Irrational Numbers: {0}", MakeNode(string.Join(",", irr)));

            Explanation realexpl;
            if (real.Count == 0) realexpl = new Explanation("Real Numbers:");
            else realexpl = new Explanation("Real Numbers: {0}", MakeNode(string.Join(",", real)));


            q = new ProbStep();
            q.Add(Explanation.MakeWordExplanation("Determine which sets the numbers fit into."));
            q.Add(natexpl);
            q.Add(wexpl);
            q.Add(Iexpl);
            q.Add(rexpl);
            q.Add(irrexpl);
            q.Add(realexpl);
            // The imaginary line is added only when at least one element is imaginary.
            if (imag.Count != 0)
            {
                Explanation imgexpl;
                if (imag.Count == 0) imgexpl = new Explanation("Imaginary:");
                else imgexpl = new Explanation("Imaginary: {0}", MakeNode(string.Join(",", imag)));
                q.Add(imgexpl);
            }
            sh.Add(q);
            return sh;
        }
    }
}
