/*
 * Factors polynomials and reports their degree and greatest common factor, recording each step
 * with its explanation in a StepHolder. There are three ways to factor: into two linear trinomials
 * in two variables, with the rational roots theorem, and as a difference of squares. Every public
 * method reads the current polynomial in cPolyTxt, and factorRRT also replaces it with its result.
 * An empty StepHolder means the method did not apply. getGCF folds getGCFofTwo over the terms pair
 * by pair; getGCFofTwo gets the numeric part from getGCFSimple, which uses the Euclidean
 * getGCFval, and the shared variable part from the smaller exponents.
 */
using System;
using System.Collections;
using System.Linq;
using Solver.Equations;
using Solver.Solver2.Explanations;
using Solver.Input;
using Solver.Equations.Systems;
using Solver.Solver2.Operators.UnaryOperators;
namespace Solver.Core
{
    partial class SimplePolyOper: IOperations
    {
        //Factors polynomials into trinomials of this form: (A*x + B*y + C)*(D*x + E*y + F)
        public StepHolder factorIntoTrinomial()
        {
            // The holder stays empty when the polynomial does not fit the six-term, two-variable
            // shape, so callers read an empty result as "not this form".
            StepHolder steps = new StepHolder();
            // Expanding (Ax+By+C)(Dx+Ey+F) gives exactly six monomials. Below, term 0 is read as
            // AD, term 1 as AE+BD, term 3 as BE, and terms 2 and 4 as the right sides of the
            // linear system, so the terms must come in the order of the expansion shown below.
            if (cPolyTxt.numberOfTerms == 6 && cPolyTxt.varList().Count == 2)
            {
                string firstVar = "";
                string secondVar = "";
                string str;
                // Whichever variable getVar returns first plays the role of x in the template, and
                // that decides which coefficients are A, D and B, E.
                firstVar = cPolyTxt.getVar(0);
                secondVar = cPolyTxt.getVar(1);

                ProbStep psBegin=new ProbStep();
                psBegin.Add(new Explanation("The polynomial {0} can be factored into two trinomials of this form.",cPolyTxt.str));
                psBegin.Add(new Explanation("{0}", "(A" + firstVar + "+B" + secondVar + "+C)(D" + firstVar + "+E" + secondVar + "+F)=(AD)" + firstVar + "^2^+(AE+BD)" + firstVar + secondVar +
                    "+(AF+CD)" + firstVar + "+(BE)" + secondVar + "^2^+(BF+CE)" + secondVar + "+(CF)"));

                // Builds a line such as "AD=<term 0>,AE+BD=<term 1>,…" by pairing each term's id
                // with its product of coefficients. Id 0 resets the string so the list starts
                // fresh.
                str = "";
                foreach (ExprStr eS in cPolyTxt.getExprAll())
                {
                    if (eS.id == 0)
                        str = "AD=";
                    else if (eS.id == 1)
                        str += ",AE+BD=";
                    else if (eS.id == 2)
                        str += ",AF+CD=";
                    else if (eS.id == 3)
                        str += ",BE=";
                    else if (eS.id == 4)
                        str += ",BF+CE=";
                    else if (eS.id == 5)
                        str += ",CF=";

                    str += eS.valueStr();
                }
                psBegin.Add(new Explanation("{0}",str));
                steps.Add(psBegin);
                
                // Gets candidate "a,b" factor pairs for the x² coefficient (AD) and the y²
                // coefficient (BE). The order of the pairs returned by twoFactors decides which
                // solution is found first.
                ArrayList ar = twoFactors(cPolyTxt.getExpr(0).valueStr());
                ArrayList ar2 = twoFactors(cPolyTxt.getExpr(3).valueStr());

                //A and D
                string valA = "";
                string valD = "";
                //B and E
                string valB = "";
                string valE = "";

                //values found from the system of equations
                string valF = "";
                string valC = "";

                bool found = false;

                string exprAE;

                exprAE = cPolyTxt.getExpr(1).valueStr();

                // Brute-force search: the first (A,D) and (B,E) pair whose cross term A*E+B*D
                // equals the xy coefficient wins. Example: AD=2, BE=1, xy coefficient 3 gives A=2,
                // D=1 with B=1, E=1, since 2*1+1*1=3.
                foreach (string s in ar)
                {
                    valA = s.Split(new char[] { ',' })[0];
                    valD = s.Split(new char[] { ',' })[1];
                    foreach (string d in ar2)
                    {
                        valB = d.Split(new char[] { ',' })[0];
                        valE = d.Split(new char[] { ',' })[1];
                        
                        // All four candidates and the target are parsed as doubles and compared
                        // exactly.
                        if (Double.Parse(exprAE) == (Double.Parse(valA) * Double.Parse(valE) + Double.Parse(valB) * Double.Parse(valD)))
                        {
                            found = true;//found values
                            break;
                        }
                    }
                    // Leaves both loops so that valA to valE keep the matching values. Without
                    // this, later iterations of the outer loop would overwrite A and D.
                    if (found) break;
                }
                

                if (!found)
                {
                    // A fresh holder is returned, so the introductory step already built in steps
                    // is dropped.
                    return new StepHolder();//can't be factored

                }

                //add the found coefficient values
                StepHolder sh = steps;

                ProbStep ps = new ProbStep();
                ps.Add(new Explanation("Find values of {0}, {1}, {2}, {3} such that {4}, {5} and {6}.",
                    "A", "D", "B", "E", "A*D=" + cPolyTxt.getExpr(0).valueStr(), "B*E=" + cPolyTxt.getExpr(3).valueStr(), "AE+BD=" + cPolyTxt.getExpr(1).valueStr()));

                ps.Add(new Explanation("{0}", "A=" + valA));
                ps.Add(new Explanation("{0}", "D=" + valD));
                ps.Add(new Explanation("{0}", "B=" + valB));
                ps.Add(new Explanation("{0}", "E=" + valE));
                sh.Add(ps);

                ps = new ProbStep();
                ps.Add(new Explanation("Solve the system of equations to find the remaining unknown coefficients."));
                ps.Add(new Explanation("{0}", "AF+CD=" + cPolyTxt.getExpr(2).valueStr()));
                ps.Add(new Explanation("{0}", "BF+CE=" + cPolyTxt.getExpr(4).valueStr()));
                sh.Add(ps);

                ps = new ProbStep();
                ps.Add(new Explanation("Replace the values of the known coefficients in the system of equations."));
                ps.Add(new Explanation("{0}", valA + "*F+C*" + valD + "=" + cPolyTxt.getExpr(2).valueStr()));
                ps.Add(new Explanation("{0}", valB + "*F+C*" + valE + "=" + cPolyTxt.getExpr(4).valueStr()));
                sh.Add(ps);

                // With A, B, D, E known, the x and y equations become linear in C and F. Letters
                // are replaced by "value*" or "*value", so with A=2, D=1, "AF+CD=" becomes
                // "2*F+C*1=".
                str = "AF+CD=" + cPolyTxt.getExpr(2).valueStr() + ",BF+CE=" + cPolyTxt.getExpr(4).valueStr();
                str = str.Replace("A", valA + "*").Replace("D", "*" + valD).Replace("B", valB + "*").Replace("E", "*" + valE);
                // The system is solved by substitution. If it is always true or has no solution
                // there are no unique C and F, and the method gives up with an empty holder.
                StepHolder systemSteps = new EquationSystemOper(str, probInfo).SolveSubstitution(false);
                if (systemSteps.alwaysTrue || systemSteps.noSolution)
                {
                    steps = new StepHolder();
                    return steps;
                }
                systemSteps.CreateMoreSteps("Solve the system of equations.");
                steps.merge(systemSteps);

                // The last step of the system solution is parsed back into equations, and the
                // solved ones have the left sides "+F" and "+C". If one is not found, its value
                // stays an empty string.
                EquationSystemStr eqSystem = new EquationSystemStr(systemSteps.last);
                foreach (EquationStr eq in eqSystem.getAllEq())
                {
                    if (eq.LeftSide.str == "+F")
                        valF = eq.RightSide.str;
                    else if (eq.LeftSide.str == "+C")
                        valC = eq.RightSide.str;
                }

                // Puts the six coefficients into the template letter by letter, A through F, then
                // tidies up the text.
                str = "(A" + firstVar + "+B" + secondVar + "+C)(D" + firstVar + "+E" + secondVar + "+F)";
                str = str.Replace("A", valA);
                str = str.Replace("B", valB);
                str = str.Replace("C", valC);
                str = str.Replace("D", valD);
                str = str.Replace("E", valE);
                str = str.Replace("F", valF);
                // Joins doubled signs, for example "+-3" becomes "-3", so a negative coefficient
                // does not show as "+-".
                str = str.Replace("+-", "-").Replace("-+", "-");
                // Drops unit coefficients in front of a variable, so "(1x+1y+2)" becomes
                // "(x+y+2)". Only the "+1", "-1" and "(1" prefixes followed by a variable are
                // handled.
                str = str.Replace("+1" + firstVar, "+" + firstVar);
                str = str.Replace("-1" + firstVar, "-" + firstVar);
                str = str.Replace("+1" + secondVar, "+" + secondVar);
                str = str.Replace("-1" + secondVar, "-" + secondVar);
                str = str.Replace("(1" + firstVar, "(" + firstVar);
                str = str.Replace("(1" + secondVar, "(" + secondVar);
                steps.@add(str, "Replace the values for the coefficients in the formula #(A" + firstVar + "+B" + secondVar + "+C)(D" + firstVar + "+E" + secondVar + "+F)#.");
                // Marks the factoring as final and records the method that produced it.
                steps.problemComplete = true;
                steps.factorMethod = "intotrinomial";
            }
            return steps;
        }
        //factor the polynomial using the rational roots theorem
        public StepHolder factorRRT(bool orig)
        {
            StepHolder steps = new StepHolder();
            // Applies only when the first variable's order is above 2, there is exactly one
            // non-constant variable, and that variable appears in more than one term. Quadratics
            // are handled elsewhere.
            if (Double.Parse(cPolyTxt.get_order(cPolyTxt.getVar(0))) > 2
                && cPolyTxt.VarListNoConstantsA().Count==1
                && cPolyTxt.hasVariableInMultipleTerms(cPolyTxt.getVar(0)))
            {
                // Root finding runs on a separate operator built from the current text, so this
                // instance's state changes only when the result is accepted below.
                SimplePolyOper spoOper = 
                        new SimplePolyOper(cPolyTxt.str, probInfo);
                StepHolder spoSteps = spoOper.findRealRootsRRT(true);
                // findRealRootsRRT signals failure with a last step that contains "No ". Any other
                // result is taken as a successful factorization.
                if (spoSteps.last.IndexOf("No ") < 0)
                {
                    spoSteps.CreateMoreSteps("Factor the polynomial using the rational roots theorem.");
                    spoSteps.CreateMoreSteps("Factor the polynomial using the rational roots theorem.");

                    steps.merge(spoSteps);
                    steps.factorMethod = "rrt";
                    // Later operations on this instance work on the factored polynomial.
                    this.cPolyTxt = steps.toPolyStr();
                }
            }
            return steps;
        }
        public StepHolder factorGCFforVar()
        {
            // Always returns an empty holder, so callers see this method as never applying.
            return new StepHolder();
        }
        public StepHolder factorIntoDiffOfSquares()
        {
            StepHolder steps = new StepHolder();
            bool ignore = false;
            if ((cPolyTxt.numberOfTerms >= 3) || (cPolyTxt.numberOfTerms <= 5))
                {
                //two variables
                if (cPolyTxt.varListNotInExp().Count == 2)
                    {
                        string firstVar="";
                        string secondVar="";
                        // Every variable outside an exponent must have an order divisible by 2. A
                        // single failing variable sets ignore and cancels the method. Qualifying
                        // variables fill firstVar and then secondVar in list order.
                        foreach (string s in cPolyTxt.varListNotInExp())
                        {
                            if (!cPolyTxt.checkOrderDivisibleBy(s, "2"))
                            {
                                ignore = true;
                            }
                            else
                            {
                                if (firstVar == "")
                                {
                                    firstVar = s;
                                }
                                else
                                {
                                    secondVar = s;
                                }
                            }
                        }
                        if (!ignore)
                        {
                            string firstVarTerms = "";
                            string secondVarTerms = "";
                            string constantTerm = "";
                            int firstVarCount = 0;
                            int secondVarCount = 0;
                            // Splits the terms into three parts. Terms with firstVar go to the
                            // first part, even if they also contain secondVar. Terms with only
                            // secondVar go to the second part. All other terms count as the
                            // constant, and a later constant term replaces an earlier one.
                            foreach (ExprStr eT in cPolyTxt.getExprAll())
                            {
                                if (eT.hasVariable(firstVar))
                                {
                                    firstVarTerms = firstVarTerms + eT.str;
                                    firstVarCount = firstVarCount + 1;
                                }
                                else if (eT.hasVariable(secondVar))
                                {
                                    secondVarTerms = secondVarTerms + eT.str;
                                    secondVarCount = secondVarCount + 1;
                                }
                                else
                                {
                                    constantTerm = eT.str;
                                }
                            }

                            // Groups the firstVar terms with the constant as one candidate square,
                            // set against the secondVar terms. This requires a secondVar count
                            // other than 0 or 2, and both parts must either both have or both lack
                            // variables in exponents (the negated XOR). The mirrored attempt below
                            // can add to the same holder.
                            if (secondVarCount != 2 && secondVarCount != 0
                                && !(new PolyStr(firstVarTerms).hasVarInExp() ^ new PolyStr(constantTerm).hasVarInExp()))
                            {
                                steps.merge(tryIntoFact(firstVarTerms + constantTerm, secondVarTerms));
                            }
                            if (firstVarCount != 2 && firstVarCount != 0
                                && !(new PolyStr(secondVarTerms).hasVarInExp() ^ new PolyStr(constantTerm).hasVarInExp()))
                            {
                                steps.merge(tryIntoFact(secondVarTerms + constantTerm, firstVarTerms));
                            }
                            // The factor method is set only if at least one grouping produced
                            // steps.
                            if (steps.stepCount > 0)
                                steps.factorMethod = "intodifferenceofsquares";
                        }
                    }
            }
            return steps;
        }
        StepHolder tryIntoFact(string g1, string g2)
        {
            StepHolder steps = new StepHolder();
            // A single term cannot factor into a perfect square, so g1 must have at least two
            // terms.
            if (new PolyStr(g1).numberOfTerms > 1)
            {
               PolyOper oper = new PolyOper(g1, probInfo);
               StepHolder workSteps= oper.factor(false);
               // An empty last step means factoring g1 produced nothing usable.
               if (workSteps.last != "")
                {
                    CompoundFactorStr comStr = new CompoundFactorStr(workSteps.last);
                    // Continues only when g1 factors into one factor raised to a squared power,
                    // that is, a perfect square such as (x+1)^2.
                    if (comStr.FactorCount == 1 && comStr.getFactor(0).power.isSquared())
                    {
                        // g2 is set as the end part so the merged factoring steps of g1 are shown
                        // with the rest of the polynomial after them.
                        steps.endPoly = g2;
                        steps.merge(workSteps);
                        // The base of the square is replaced with the placeholder u, so the whole
                        // expression can be factored as a simpler polynomial in u, for example
                        // u^2-y^2.
                        PolyOper fOp = new PolyOper(steps.last.Replace(comStr.getFactor(0).factorOnly, "u"), probInfo);
                        StepHolder factorSteps = fOp.factor(false);
                        // Only a result with exactly two factors, the sum and difference pair, is
                        // accepted. Otherwise the steps keep only the perfect-square stage.
                        if (factorSteps.last != ""
                            && new CompoundFactorStr(factorSteps.last).FactorCount == 2)
                        {
                            // Puts the original base back in place of u, then clears the start and
                            // end parts so the final steps show the complete expression.
                            factorSteps.replaceVarWithValue("u", comStr.getFactor(0).factorOnly);
                            steps.endPoly = "";
                            steps.startPoly = "";
                            steps.merge(factorSteps);
                        }
                    }
                }
            }
            return steps;
        }
        //return all combinations of 2 factors of a number
        private ArrayList twoFactors(string v)
        {
            System.Collections.ArrayList arr = new ArrayList();
            string temp = "";
            bool isNegative = false;
            // Whether the value is negative is read through ExprStr. For a negative value, temp
            // holds its absolute value and the signs are placed in the pairs instead.
            ExprStr eStr_exp = new ExprStr(v);
            if (eStr_exp.isNegative)
            {
                temp = System.Convert.ToString(Math.Abs(Double.Parse(v)));
                isNegative = true;
            }
            else
            {
                temp = v;
            }
            temp = temp.Replace("+", "");
            if (isNegative)
            //if variable is negative
            {
                // The ±1 pairs come first. For a negative value the two factors have opposite
                // signs, and for a positive value they have the same sign.
                arr.Add(temp + ",-1");
                arr.Add("-1," + temp);
                arr.Add("-" + temp + ",1");
                arr.Add("1,-" + temp);
            }
            else
            {
                arr.Add(temp + ",1");
                arr.Add("1," + temp);
                arr.Add("-" + temp + ",-1");
                arr.Add("-1,-" + temp);
            }
            // Tries each divisor from 2 up to num, skipping num itself. For "6" the list is "6,1",
            // "1,6", "-6,-1", "-1,-6", then "3,2", "-3,-2" from ii=2 and "2,3", "-2,-3" from ii=3.
            // For negative values the same pair can appear twice. When num is below 2 the loop
            // does not run.
            double num = Double.Parse(temp);
            for (int ii = 2; ii <= num; ii++)
            {
                // ii divides num when the quotient equals its Int32 conversion.
                if ((num / ii) == System.Convert.ToInt32((num / ii)) && num != ii)
                {
                    if (isNegative)
                    {
                        arr.Add((num / ii) + ",-" + ii);
                        arr.Add("-" + (num / ii) + "," + ii);
                        arr.Add("-" + ii + "," + (num / ii));
                        arr.Add(ii + ",-" + (num / ii));
                    }
                    else
                    {
                        arr.Add((num / ii) + "," + ii);
                        arr.Add("-" + (num / ii) + ",-" + ii);
                    }
                }
            }
            return arr;
        }

        //including steps
        private StepHolder removeMultipleOper()
        {
            StepHolder sh = new StepHolder();
            string rightSide = "";
            string lastPoly = "";
            string endPolyT = "";
            bool addSteps = false;
            // Rebuilds the polynomial term by term in lastPoly. Fraction terms whose numerator
            // carries its own operator get their signs merged, and all other terms are copied
            // unchanged.
            foreach (ExprStr eT in cPolyTxt.getExprAll())
            {
                if (eT.IsFraction && eT.numerator.oper != "")
                {
                    // When exactly one of the term and its numerator is negative, the merged sign
                    // is minus, and a leading "*" operator is kept in front of it.
                    if (eT.isNegative ^ eT.numerator.isNegative)
                    {
                        if (eT.oper == "*")
                        {
                            rightSide = "*-" + eT.numerator.removeFrontOper() + "/" + eT.denominator.str;
                        }
                        else
                        {
                            rightSide = "-" + eT.numerator.removeFrontOper() + "/" + eT.denominator.str;
                        }
                        endPolyT = "Remove the consecutive operators from the expression #" + eT.str + "#.";
                        // Each rewrite is recorded with the text rebuilt so far as the start part
                        // and the term's remaining expression as the end part, so the step shows
                        // in context.
                        sh.startPoly = lastPoly;
                        sh.endPoly = cPolyTxt.getRemainingExpr(eT);
                        sh.@add(rightSide, endPolyT);
                        lastPoly = lastPoly + rightSide;
                        addSteps = true;
                    }
                    else if (eT.isNegative && eT.numerator.isNegative)
                    {
                        rightSide = "+"+ eT.numerator.removeFrontOper() + "/" + eT.denominator.str;
                        endPolyT = "Remove the consecutive operators from the expression #" + eT.str + "#.";
                        sh.startPoly = lastPoly;
                        sh.endPoly = cPolyTxt.getRemainingExpr(eT);
                        sh.@add(rightSide, endPolyT);
                        lastPoly = lastPoly + rightSide;
                        addSteps = true;
                    }
                    else
                    {
                        lastPoly = lastPoly + eT.str;
                    }
                }
                else
                {
                    lastPoly = lastPoly + eT.str;
                }
            }
            // If anything was rewritten, a final step with the whole rebuilt expression is added,
            // with the start and end parts cleared first.
            if (addSteps)
            {
                sh.startPoly = "";
                sh.endPoly = "";
                sh.@add(lastPoly, "Remove all consecutive operators from the expression.");
            }
            return sh;
        }

        /// <summary>
        /// Exposes the noTerms field for reading and writing.
        /// </summary>
        public bool dontSimplifyTerms
        {
            get { return noTerms; }
            set { noTerms = value; }
        }

        public StepHolder identifyDegree()
        {
            // Without the flag, the result step shows the bare degree number rather than a "Degree
            // = n" equality.
            return identifyDegree(false);
        }
        
        public StepHolder identifyDegree(bool maxNumberOfRoots)
        {
            StepHolder sh = new StepHolder();
            double pDoub_exp;
            StepHolder termDegreeSteps = new StepHolder();
            double degree = 0.0;
            // The simplified form is merged first, and the branches below read cPolyTxt after
            // simplify() has run.
            sh.merge(simplify(), "Simplify.");

            // Handles polynomials with at most one variable, so each term's degree is just its
            // exponent.
            if (cPolyTxt.isPolynomial && cPolyTxt.variableCount <= 1)
            {
                foreach (ExprStr eStr_op in cPolyTxt.getExprAll())
                {
                    pDoub_exp = 0.0;
                    // A term's degree is the sum of its variables' exponents, each read as the
                    // leading number inside the power's parentheses, so 3x^2 gives 2.
                    foreach (string v_o in eStr_op.numerator.VarListNoConstantsA())
                        pDoub_exp = pDoub_exp + eStr_op.numerator.getPower(v_o, 1).insideParen.getExpr(0).numerator.valu.ToDouble();
                    // degree starts at 0, so the degree of a constant-only polynomial is reported as
                    // 0.
                    if (pDoub_exp > degree)
                        degree = pDoub_exp;
                    string s = System.Convert.ToString(pDoub_exp);
                    termDegreeSteps.@add(s, "The degree is the sum of the exponents of each " +
                        "variable in the expression.  In this case, the degree of " +
                        "#" + eStr_op + "# is #" + s + "#.");
                }
                // After the per-term degree steps, the first term is presented as the term with
                // the largest exponent.
                termDegreeSteps.@add(cPolyTxt.getExpr(0).str, "Identify the term with the largest exponent on the variable.");
                termDegreeSteps.CreateMoreSteps("Identify the term with the largest exponent on the variable.");
                sh.merge(termDegreeSteps);
                // With maxNumberOfRoots set, the degree is shown as an equality node "Degree = n".
                // Otherwise the plain number is shown.
                if (maxNumberOfRoots)
                {
                    ProbStep ps = new ProbStep();
                    ps.Add(new Explanation("The degree of the polynomial is the largest exponent on the variable."));
                    ps.Add(new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(new Solver.Solver2.LiteralNodes.WordLiteral("Degree"), degree)));
                    sh.Add(ps);
                } else
                {
                    ProbStep ps = new ProbStep();
                    ps.Add(new Explanation("The degree of the polynomial is the largest exponent on the variable."));
                    ps.Add(new Explanation("{0}", degree));
                    sh.Add(ps);
                }
            }
            else if (cPolyTxt.isPolynomial && cPolyTxt.variableCount > 1)
            {
                // With several variables, each term's exponents are added, so 3x^2y^3 gives 5. All
                // "term->degree" lines are appended to one step.
                degree = 0.0;
                sh.@add("", "Identify the exponents on the variables in each" +
                    " term, and add them together to find the degree of each term.");
                foreach (ExprStr eStr_op in cPolyTxt.getExprAll())
                {
                    pDoub_exp = 0.0;
                    foreach (string v_o in eStr_op.numerator.VarListNoConstantsA())
                        pDoub_exp = pDoub_exp + eStr_op.numerator.getPower(v_o, 1).insideParen.getExpr(0).numerator.valu.ToDouble();
                    if (pDoub_exp > degree)
                        degree = pDoub_exp;
                    sh.AddToLastStep(new Explanation("{0}",eStr_op.str +"->"+ pDoub_exp));
                }
                if (maxNumberOfRoots)
                {
                    ProbStep ps = new ProbStep();
                    ps.Add(new Explanation("The largest exponent is the degree of the polynomial."));
                    ps.Add(new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(new Solver.Solver2.LiteralNodes.WordLiteral("Degree"), degree)));
                    sh.Add(ps);
                } else
                {
                    ProbStep ps = new ProbStep();
                    ps.Add(new Explanation("The largest exponent is the degree of the polynomial."));
                    ps.Add(new Explanation("{0}", degree));
                    sh.Add(ps);
                }

            }
            else
            {
                sh.@add("Not a polynomial.", "The degree cannot be determined because the function is not a polynomial.  A polynomial is an expression that is constructed from one or more variables and constants, using only the operations of addition, subtraction, multiplication, and constant positive whole number exponents.");
            }
            return sh;
        }
        
        public StepHolder variableDegree(string var)
        {
            StepHolder sh = new StepHolder();
            // Simplified with simplifyPolyOper(false) before the terms are scanned.
            sh.merge(simplifyPolyOper(false));
            double degree = 0.0;
            if (cPolyTxt.isPolynomial)
            {
                foreach (ExprStr eStr_op in cPolyTxt.getExprAll())
                {
                    double termDeg = 0.0;
                    // Only exponents of the named variable count, matched by exact string. For
                    // x^2y+xy^3 and var "y" the degree is 3. If the variable is absent, the degree
                    // stays 0.
                    foreach (string v_o in eStr_op.numerator.VarListNoConstantsA())
                    {
                        if (v_o == var) termDeg = termDeg + eStr_op.numerator.getPower(v_o, 1).insideParen.getExpr(0).numerator.valu.ToDouble();
                    }
                    if (termDeg > degree)
                        degree = termDeg;
                }
                string s = System.Convert.ToString(degree);
                sh.@add(s, "The degree is the sum of the exponents of the specified variable in the expression.  In this case, the degree of #" + var + "# is #" + s + "#.");
            }
            else
            {
                sh.@add("Not a polynomial function.", "The degree cannot be determined because the function is not a polynomial.  A polynomial is an expression that is constructed from one or more variables and constants, using only the operations of addition, subtraction, multiplication, and constant positive whole number exponents.");

            }
            return sh;
        }
        //similar to the function getGCFofTwo(MonomialStr expr1, MonomialStr expr2),
        //but looks at all expressions that need to have a gcf
        public StepHolder getGCF(PolyStr inPoly, bool valOnly, string varAndVal)
        {
            // With fewer than two terms no GCF is computed and the holder stays empty.
            ExprStr[] eStr_polys = inPoly.getExprAll();
            StepHolder sh = new StepHolder();
            ExprStr eStr_gcf = null;

            if (eStr_polys.Length > 1)
            {
                MonomialStr m_numerator = new MonomialStr("+1");
                MonomialStr m_denominator = new MonomialStr("+1");

                // Folds pairwise: the GCF of the first two numerators, then that result with each
                // later numerator. Denominators join the fold only when fractions occur, and
                // otherwise stay "+1".
                m_numerator = getGCFofTwo(eStr_polys[0].numerator, eStr_polys[1].numerator);
                if (eStr_polys[0].IsFraction || eStr_polys[1].IsFraction)
                {
                    m_denominator = getGCFofTwo(eStr_polys[0].denominator, eStr_polys[1].denominator);
                }

                for (int ii = 2; ii <= eStr_polys.Length - 1; ii++)
                {
                    m_numerator = getGCFofTwo(m_numerator, eStr_polys[ii].numerator);
                    if (m_denominator.isFraction() || eStr_polys[ii].IsFraction)
                    {
                        m_denominator = getGCFofTwo(m_denominator, eStr_polys[ii].denominator);
                    }
                }

                // When a variable is named, the GCF keeps the numeric coefficient and only that
                // variable with its power, and a denominator part is added only if the denominator
                // has that variable.
                if (varAndVal != "")
                {
                    string strDenominator = m_denominator.valu.str;
                    if (m_denominator.hasVariable(varAndVal))
                    {
                        strDenominator = strDenominator + varAndVal + m_numerator.getPowerWithCarets(varAndVal);
                    }
                    if (strDenominator != "")
                    {
                        strDenominator = "/" + strDenominator;
                    }

                    eStr_gcf = new ExprStr(m_numerator.valu.str + varAndVal + m_numerator.getPowerWithCarets(varAndVal) + strDenominator);
                }
                else if (valOnly)
                {
                    // valOnly keeps just the numeric parts of the numerator and denominator GCFs.
                    eStr_gcf = new ExprStr(m_numerator.valu.str + "/" + m_denominator.valu.str);
                }
                else
                {
                    eStr_gcf = new ExprStr(m_numerator.str + "/" + m_denominator.str);
                }

                // A trivial "+1/+1" is collapsed to "+1". Every other result has its fraction
                // cleaned.
                if (eStr_gcf.str == "+1/+1")
                {
                    eStr_gcf.str = "+1";
                }
                else
                {
                    eStr_gcf.cleanFraction();
                }

                // Trivial results ("+", "+/+", "+1") add no step, so an empty holder means no
                // common factor worth pulling out.
                if (eStr_gcf.str != "+" && eStr_gcf.str != "+/+" && eStr_gcf.str != "+1")
                {
                    sh.@add(eStr_gcf.str, "Find the greatest common factor.");
                }
            }
            return sh;
        }

       
        public StepHolder getGCF(PolyStr inPoly)
        {
            // The overloads fill in defaults: valOnly false, no named variable, and cPolyTxt as
            // the polynomial when none is given.
            return getGCF(inPoly, false);
        }
        public StepHolder getGCF(PolyStr inPoly, bool valOnly)
        {
            return getGCF(inPoly, valOnly, "");
        }
        public StepHolder getGCF(bool valOnly)
        {
            return getGCF(cPolyTxt, valOnly, "");
        }
        public StepHolder getGCF()
        {
            return getGCF(false);
        }
        //getting gcf for same variable raised to different powers, like z^2+2z. 
        //This function is necessary when the integers on an epxression are the same, so that getGCF
        //would remove one of the two raised expression as the gcf.
        //example, 6q+3t+9q^2+3s^2
        //q^2+q, 2q^3+6q^2+4q -- could result from this expression
        //gcf is stored as ^q^ for example -16^q^
        public StepHolder getGCFVarInPowerForVal()
        {
            // Needs at least two terms, since term 1 is read directly. The power-aware GCF of the
            // first two values is folded with each later term's value.
            string gcfStr = getGCFVarInPowerForValofTwo(cPolyTxt.getExpr(0).numerator.valu,
                         cPolyTxt.getExpr(1).numerator.valu).str;
            for (int i = 2; i <= cPolyTxt.getExprAll().Length - 1; i++)
            {

                // The string result of each pair is wrapped back into a ValueStr so it can be
                // compared with the next term.
                gcfStr = getGCFVarInPowerForValofTwo(new ValueStr(gcfStr),
                    cPolyTxt.getExpr(i).numerator.valu).str;
            }

            // The combined string is passed to factorGCF as its third argument.
            return factorGCF(false, false, gcfStr, false, false, "");
        }

        //look at the values, if equal then find the gcf of the 
        //powers where the variables are same and raised
        //example 0^(z^2+2q^3)+2^(k^2+k)
        //do 2 terms at a time
        public MonomialStr getGCFVarInPowerForValofTwo(ValueStr v1, ValueStr v2)
        {
            string newPower = "";
            MonomialStr newPow = new MonomialStr();
            // Bases are compared by absolute numeric value. Different bases share no power and
            // give an empty monomial.
            if (Math.Abs(Double.Parse(v1.numOnly())) == Math.Abs(Double.Parse(v2.numOnly())))
            {
                foreach (ExprStr newpoly1 in v1.power().insideParen.getExprAll())
                {
                    foreach (ExprStr newpoly2 in v2.power().insideParen.getExprAll())
                    {
                        // For each pair of exponent terms with the same variable part, a term is
                        // appended using the smaller coefficient, except that when the second term
                        // has coefficient one and a variable, only its variable part is appended.
                        // Example: exponent terms 3q and 2q give "2q".
                        if (newpoly1.numerator.vars == newpoly2.numerator.vars)
                        {
                            if (newpoly1.numerator.valu.ToDouble() > newpoly2.numerator.valu.ToDouble())
                            {
                                if (newpoly2.numerator.vars != "" && newpoly2.numerator.valu.isOne)
                                {
                                    newPower += newpoly2.numerator.vars;
                                }
                                else
                                {
                                    newPower += newpoly2.numerator.valu + "" + newpoly2.numerator.vars;
                                }
                            }
                            else
                            {
                                if (newpoly2.numerator.vars != "" && newpoly2.numerator.valu.isOne)
                                {
                                    newPower += newpoly2.numerator.vars;
                                }
                                else
                                {
                                    newPower += newpoly1.numerator.valu + "" + newpoly2.numerator.vars;
                                }
                            }
                        }
                    }
                }
            }
            // The result has the form base^power^ with carets around the power, or an empty
            // monomial when no exponent terms matched.
            if (newPower != "")
                newPow = new MonomialStr(v1.numOnly() + "^" + newPower + "^");
            else
                newPow = new MonomialStr("");
            return newPow;

        }

        //find the greatest common factor for one monomial to another
        //called by function getGCF to determine gcf of a polynomial
        private MonomialStr getGCFofTwo(MonomialStr expr1, MonomialStr expr2)
        {
            string gcf = "";
            string v = "";
            string gcfpow = null;
            // The numeric part comes from getGCFSimple applied to the two coefficient values
            // alone.
            gcf = getGCFSimple(expr1.valu.ToTermStr(), expr2.valu.ToTermStr()).ToString();
            foreach (string vv in expr1.varList())
            {
                // Only variables present in both monomials outside an exponent can be part of the
                // GCF.
                if ((expr1.hasVariableNotInExp(vv) && expr2.hasVariableNotInExp(vv)))
                {
                    PowStr pow1 = new PowStr();
                    PowStr pow2 = new PowStr();
                    pow1 = expr1.getPower(vv, 1);
                    pow2 = expr2.getPower(vv, 1);
                    gcfpow = "";
                    foreach (ExprStr eStr1 in pow1.insideParen.getExprAll())
                    {
                        foreach (ExprStr eStr2 in pow2.insideParen.getExprAll())
                        {
                            // The exponents' terms are matched by variable part and the smaller
                            // coefficient is kept, so x^3 and x^2 give a power of 2.
                            if (eStr1.numerator.vars == eStr2.numerator.vars)
                            {
                                if (eStr1.numerator.valu.ToDouble() > eStr2.numerator.valu.ToDouble())
                                {
                                    if (eStr2.numerator.vars != "" && eStr2.numerator.valu.isOne)
                                    {
                                        gcfpow += eStr2.numerator.vars;
                                    }
                                    else
                                    {
                                        gcfpow += eStr2.numerator.valu + "" + eStr2.numerator.vars;
                                    }
                                }
                                else
                                {
                                    if (eStr2.numerator.vars != "" && eStr2.numerator.valu.isOne)
                                    {
                                        gcfpow += eStr2.numerator.vars;
                                    }
                                    else
                                    {
                                        gcfpow += eStr1.numerator.valu + "" + eStr2.numerator.vars;
                                    }
                                }
                            }
                        }
                    }

                    // A power that itself contains an exponent is wrapped in parentheses before
                    // the caret delimiters are added.
                    if (new ExprStr(gcfpow).hasExp)
                        v += vv + "^(" + new ExprStr(gcfpow).addplus() + ")^";
                    else
                        v += vv + "^" + new ExprStr(gcfpow).addplus() + "^";
                }
            }
            // A numeric GCF of 1 is dropped when there is a variable part, so 3x and 5x give "x"
            // rather than "1x".
            if (gcf == "1" && v != "")
                gcf = "";
            return new MonomialStr(new MonomialStr(gcf + v).addplus());
        }

        //get the gcf of two values
        //called by getGCFSimple
        private double getGCFval(double val1, double val2)
        {
            // Recursive Euclid on absolute values: (12,18) goes to (18,12), then to (12,6), then
            // to (6,0), which returns 6. A zero second value returns the first as it is, so (-4,0)
            // gives -4.
            if (val2 == 0)
                return val1;
            else
            {
                double returnDocs = getGCFval(Math.Abs(val2), Math.Abs(val1) % Math.Abs(val2));
                // The result is negated only when both inputs are negative, so (-12,-18) gives -6.
                if (val1 < 0 && val2 < 0)
                    returnDocs = -1 * returnDocs;
                return returnDocs;
            }
        } // getGCFval

        //simply gets the gcf of two monomials
        //does not handle fractions
        private MonomialStr getGCFSimple(MonomialStr term1, MonomialStr expr2)
        {
            string gcf = "";
            string v = "";
            var vList = expr2.varList();
            System.Collections.ArrayList vList2 = new System.Collections.ArrayList();
            // The numeric GCF is computed only for plain non-decimal values without a power and
            // neither is a backslash. Otherwise the result is an empty monomial.
            if ((!term1.valu.power().isNotOne) && (!expr2.valu.power().isNotOne) 
                && !term1.valu.isDecimal() && !expr2.valu.isDecimal()
                && term1.str != @"\" && expr2.str != @"\")
            {
                gcf = System.Convert.ToString(getGCFval(term1.valu.ToDouble(), expr2.valu.ToDouble()));
                //get the gcf of the 2 vars
                foreach (string var in term1.varList())
                {
                    if (expr2.hasVariable(var)) vList2.Add(var);
                }
                //this needs to be sorted in order for the answer to look correct
                //
                //do a string sort it's the easiest
                vList2.Sort();

                //can't think of a better way to do this than concatenate
                //this gcf can have multiple variables
                foreach (string s in vList2)
                {
                    v += s;
                }

            }
            return new MonomialStr(gcf + v);
        }
    }
}
