/*
 * Carries out step-by-step work on one radical term, which it parses from text and keeps in
 * cRadTxt. Simplify runs removePerfectRoot, which picks a case from the radicand and in the
 * general case calls findRootTerm; that method gets the coefficient's root from simpleRoot and
 * splits each variable power between outside and inside. Results are strings with radicals as
 * ~;index;radicand~ and powers as ^exp^, gathered in step holders whose last entry is the current
 * result. removePerfectRoot overwrites cRadTxt with that result, so later calls act on the reduced
 * term.
 */
using System;
using System.Collections;
using System.Linq;
using Solver.Calculus;
using Solver.Core;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using global::Solver2.Factors;
using global::Solver2.Operators.BinaryOperators;
using global::Solver2.Parser;

namespace Solver
{
    class RadicalTermOper : IOperations
    {
        /// <summary>
        /// The term being worked on. removePerfectRoot replaces it with each new result, so
        /// repeated calls see the reduced form.
        /// </summary>
        public RadicalTermStr cRadTxt;
        /// <summary>
        /// _varInRoot stops simpleRoot from turning a negative square radicand into an i term.
        /// _deci sends removePerfectRoot to its decimal-root branch. _forceReduce makes simpleRoot
        /// write the root as a fractional exponent instead of searching for a perfect-power factor.
        /// </summary>
        public Boolean _varInRoot,  _deci,  _forceReduce;
        readonly Solver.Input.ProblemInfo probInfo;
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            StepHolder newStep = new StepHolder();

            return newStep;
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        public StepHolder factor()
        {
            StepHolder newStep = new StepHolder();

            return newStep;
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }

        /// <summary>
        /// The only simplification applied is removing perfect roots, which also updates cRadTxt.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder newStep = new StepHolder();
            newStep.merge(removePerfectRoot());
            return newStep;
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        /// <summary>
        /// The variable is not used, so this gives the same steps as simplify.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            StepHolder newStep = new StepHolder();
            newStep.merge(simplify());
            return newStep;
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }

        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder newStep = new StepHolder();
            return newStep;
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }

        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder newStep = new StepHolder();
            return newStep;
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        /// <summary>
        /// Builds a long-hand square root of the parenthesised radicand, adding a ProbStep with an
        /// explanation and a grid snapshot after each LongSqrt action. It splits the radicand into
        /// digit pairs and takes a first digit, then repeats bring-down, double, choose and
        /// subtract until IsDone. With a leading group of 5 the first digit is 2 and the remainder
        /// 1. Bringing down 29 gives 129, the doubled answer is 4, the digit is 3 since 43·3 = 129,
        /// the remainder is 0 and the answer is 23.
        /// </summary>
        public StepHolder longRoot()
        {
            // Only a non-negative rational parsed from the parenthesised radicand is accepted;
            // anything else throws ArgumentException before any step is made.
            RationalNumber n = SolverParser.MakeNode(this.cRadTxt.insideRadicalParen) as RationalNumber;
            if (n == null || !n.IsNonNegative())
            {
                throw new ArgumentException("Non-negative rational number expected.");
            }
            LongSqrt longSqrt = new LongSqrt(n);
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep;
            if (longSqrt.SeparateDigits())
            {
                probStep = new ProbStep();
                probStep.Add(new Explanation("Split the radicand into pairs of digits."));
                probStep.Add(longSqrt.Grid);
                stepHolder.Add(probStep);
            }
            RationalNumber firstDigits = longSqrt.GetFirstDigitsOfRadicand();
            // The first answer digit is the floor of the square root of the leading group: 5 gives
            // 2, whose square 4 leaves 1.
            RationalNumber firstRoot = new RationalNumber((decimal)Math.Floor(Math.Sqrt((double)firstDigits.Value)), 0, false, null, null);
            longSqrt.PutAnsDigit(firstRoot);
            RationalNumber firstSquare = new RationalNumber(firstRoot.Value * firstRoot.Value, 0, false, null, null);
            probStep = new ProbStep();
            probStep.Add(new Explanation("Determine the largest integer whose square is less than or equal to {0}.", new object[]
            {
                firstDigits
            }));
            probStep.Add(longSqrt.Grid);
            stepHolder.Add(probStep);
            longSqrt.PutSubtract(firstSquare);
            probStep = new ProbStep();
            probStep.Add(new Explanation("Square the value above the line and place it under the term like in a long division problem."));
            probStep.Add(longSqrt.Grid);
            stepHolder.Add(probStep);
            RationalNumber remainder = new RationalNumber(firstDigits.Value - firstSquare.Value, 0, false, null, null);
            longSqrt.PutSubtractAns(remainder);
            probStep = new ProbStep();
            probStep.Add(new Explanation("Subtract {0} from {1} to get {2}.", new object[]
            {
                firstSquare,
                firstDigits,
                remainder
            }));
            probStep.Add(longSqrt.Grid);
            stepHolder.Add(probStep);
            while (!longSqrt.IsDone())
            {
                longSqrt.BringDownDigits();
                Explanation explanation = new Explanation("Bring down the next two digits of the radicand.");
                if (longSqrt.IsPullingDownZeros())
                {
                    explanation = new Explanation("Bring down the next two digits of the radicand. Since there are no more significant digits, insert {0}{0}.", new object[]
                    {
                        RationalNumber.Zero
                    });
                }
                stepHolder.Add(new ProbStep
                {
                    explanation,
                    longSqrt.Grid
                });
                remainder = longSqrt.GetRemiander();
                RationalNumber answer = longSqrt.GetAnswer();
                // The answer so far is doubled to form the trial divisor, written as the tens part
                // of (doubled·10 + n).
                RationalNumber doubled = new RationalNumber(2m * answer.Value, 0, false, null, null);
                longSqrt.DoubleNstep(doubled);
                probStep = new ProbStep();
                probStep.Add(new Explanation("Double the number above the radicand ({0}) and write it down followed by a blank space ({1}), inside parentheses. Then, multiply it by {1}.", new object[]
                {
                    new Solver.Solver2.Operators.BinaryOperators.Equality(new Multiplication(RationalNumber.Two, answer, true, true, false, false, null, null), doubled, null, null),
                    new Variable("n", null, null, null)
                }));
                probStep.Add(longSqrt.Grid);
                stepHolder.Add(probStep);
                int digit;
                // Counts down from 9 to the largest digit d with (10·doubled + d)·d not above the
                // remainder. With doubled 4 and remainder 129 that is d = 3. For any non-negative
                // remainder the loop ends by d = 0, where the product is 0.
                for (digit = 9; (doubled.Value * 10m + digit) * (decimal)digit > remainder.Value; digit--)
                {
                }
                RationalNumber product = new RationalNumber((doubled.Value * 10m + digit) * (decimal)digit, 0, false, null, null);
                longSqrt.PutAnsDigit(digit);
                longSqrt.SubN(digit);
                probStep = new ProbStep();
                probStep.Add(new Explanation("Find the largest integer value that could replace the {0} and be placed in the next position above the radical so when the two numbers are multiplied it is less than the current remainder of {1}. In this case {2} works because {3}, which is less than {1}.", new object[]
                {
                    new Variable("n", null, null, null),
                    remainder,
                    new RationalNumber(digit, 0, false, null, null),
                    new Solver.Solver2.Operators.BinaryOperators.Equality(new Multiplication(new RationalNumber(doubled.Value * 10m + digit, 0, false, null, null), digit, true, true, false, false, null, null), product, null, null)
                }));
                probStep.Add(longSqrt.Grid);
                stepHolder.Add(probStep);
                longSqrt.PutSubtract(product);
                probStep = new ProbStep();
                probStep.Add(new Explanation("Multiply the last digit above the radical ({0}) by the number inside the parentheses ({1}) and insert the product under the last term.", new object[]
                {
                    new RationalNumber(digit, 0, false, null, null), product
                }));
                probStep.Add(longSqrt.Grid);
                stepHolder.Add(probStep);
                // The product never exceeds the remainder, so this subtraction leaves a
                // non-negative value.
                RationalNumber newRemainder = new RationalNumber(remainder.Value - product.Value, 0, false, null, null);
                longSqrt.PutSubtractAns(newRemainder);
                probStep = new ProbStep();
                probStep.Add(new Explanation("Subtract {0} from {1} to get {2}.", new object[]
                {
                    product,
                    remainder,
                    newRemainder
                }));
                probStep.Add(longSqrt.Grid);
                stepHolder.Add(probStep);
                remainder = newRemainder;
            }
            // The decimal point is placed from the count of digit pairs to the left of the
            // radicand's decimal point.
            RationalNumber nDecimal = longSqrt.LeftPairs();
            longSqrt.Grid = longSqrt.Grid.Put(-1, 0, new SymbolCell("."));
            RationalNumber finalAnswer = longSqrt.GetAnswer();
            probStep = new ProbStep();
            probStep.Add(new Explanation("Since there are {0} pair of numbers to the left of the decimal place in {1}, the decimal of the answer is put {0} place from the left side of the answer.", new object[]
            {
                nDecimal,
                longSqrt.Radicand
            }));
            probStep.Add(new Explanation("{0}", new object[]
            {
                finalAnswer
            }));
            stepHolder.Add(probStep);
            return stepHolder;
        }

        /// <summary>
        /// Chooses one case from the parsed radicand. A zero front term gives +0. Index 0 marks the
        /// problem complete as undefined. A bare 1 gives +1. A decimal coefficient, or _deci, takes
        /// a numeric root. Any other radicand goes through findRootTerm to pull perfect powers out.
        /// The last result, if any, becomes the new cRadTxt.
        /// </summary>
        public StepHolder removePerfectRoot()
        {
            StepHolder stepHolder2 = new StepHolder();
            FactoringStepHolder stepHolder = new FactoringStepHolder();
            string temp = "";
            CompoundFactorStr ss = new CompoundFactorStr();
            string factors = "";
            string factorOut = "";
            string insideRadOpenParen = "";
            string insideRadCloseParen = "";
            ss = new CompoundFactorStr(this.cRadTxt.insideRadicalParen);
            insideRadOpenParen = this.cRadTxt.insideRadicalOpenParen;
            insideRadCloseParen = this.cRadTxt.insideRadicalCloseParen;
            if (ss.frontTerm.isZero)
            {
                stepHolder2.add("+0", "Any root of #0# is #0#.");
            }
            else if (cRadTxt.index == 0)
            {
                stepHolder2.add("Undefined", "The #0th# root of an expression is undefined.");
                stepHolder2.problemComplete = true;
            }
            else if (ss.str != "" && ss.frontTerm.isOne && ss.FactorCount == 0 && new PolyStr(ss.str).numberOfTerms == 1)
            {
                if (!new ExprStr(cRadTxt.beforeRadical).isOne() && cRadTxt.beforeRadical != "")
                {
                    stepHolder2.startPoly = cRadTxt.beforeRadical + "*";
                }
                stepHolder2.add("+1", "Any root of #1# is #1#.");
            }
            else if ((ss.frontTerm.valu.isDecimal() || _deci) & !ss.frontTerm.valu.isOne)
            {
                if (cRadTxt.beforeRadical != "")
                {
                    stepHolder2.endPoly = "*" + cRadTxt.beforeRadical;
                }
                // When variables or other factors share the radicand, only the coefficient is
                // rooted here. The rest is rebuilt as a radical in endPoly, followed by the text
                // after the radical.
                if (ss.FactorCount > 0 || ss.frontTerm.vars != "")
                {
                    stepHolder2.startPoly = "";
                    stepHolder2.endPoly = stepHolder2.endPoly + "~;" + cRadTxt.index + ";" + insideRadOpenParen + ss.frontTerm.vars + ss.getRemainingFactors(0) + insideRadCloseParen + "~" + cRadTxt.afterRadical;
                }
                float y = ss.frontTerm.valu.ToSingle();
                bool neg = false;
                // For square and cube roots a negative coefficient is rooted by its absolute
                // value; the sign is restored below.
                if ((cRadTxt.index == 2.0 || cRadTxt.index == 3.0) & y < 0)
                {
                    neg = true;
                    y = System.Math.Abs(y);
                }
                // 1.0/index turns the index into an exponent: coefficient 2.25 under index 2 gives
                // "2.25^0.5^", which PolyOper then simplifies.
                temp = y + "^" + 1.0 / cRadTxt.index + "^";
                // Tests the unchanged coefficient, so a negative square radicand still gets i
                // appended after y was made positive.
                if (cRadTxt.index == 2.0 && ss.frontTerm.valu.ToDouble() < 0)
                {
                    temp += "i";
                }
                StepHolder num2 = new PolyOper(temp, probInfo).simplify(false);
                // A cube root of a negative number keeps its minus outside: the simplified root is
                // prefixed with "-".
                if (cRadTxt.index == 3.0 & neg)
                {
                    stepHolder2.add("-" + num2.last, "Calculate the root of #" + ss.frontTerm.str + "#.  In this case, the root is #" + temp + "#.");
                }
                else
                {
                    stepHolder2.add(num2.last, "Calculate the root of #" + ss.frontTerm.str + "#.  In this case, the root is #" + temp + "#.");
                }
            }
            else
            {
                // The radical is first framed as beforeRadical~;index;( … )~afterRadical, with the
                // remaining factors placed after the front term, before findRootTerm extracts
                // perfect powers.
                stepHolder2.startPoly = cRadTxt.beforeRadical + "~;" + cRadTxt.index + ";" + insideRadOpenParen;
                stepHolder2.endPoly = insideRadCloseParen + "~" + cRadTxt.afterRadical;
                stepHolder.endPoly = ss.getRemainingFactors(0);
                stepHolder.merge(findRootTerm(ss.frontTerm, cRadTxt.index, false));
                // A step is added only if findRootTerm produced something and the extracted root
                // is not +1, since a root of 1 removes nothing.
                if (stepHolder.last != "" | stepHolder.outTerm != "")
                {
                    if (stepHolder.outTerm != "+1")
                    {
                        stepHolder2.endPoly = cRadTxt.afterRadical;
                        // A coefficient other than one multiplies the result. A bare minus becomes
                        // "-1*" so the product stays well formed.
                        stepHolder2.startPoly = cRadTxt.beforeRadical != "" && !new ExprStr(cRadTxt.beforeRadical).isOne() ? (cRadTxt.beforeRadical + "*").Replace("-*", "-1*") : "";
                        // What stays under the radical is the front term's leftover plus the
                        // remaining factors; a leftover of one is dropped.
                        if (!new ExprStr(stepHolder.insidefactor).isOne() && ss.getRemainingFactors(0) + factorOut != "")
                        {
                            factors = stepHolder.insidefactor + ss.getRemainingFactors(0) + factorOut;
                        }
                        else if (new ExprStr(stepHolder.insidefactor).isOne() && ss.getRemainingFactors(0) + factorOut != "")
                        {
                            factors = ss.getRemainingFactors(0) + factorOut;
                        }
                        else if (!new ExprStr(stepHolder.insidefactor).isOne())
                        {
                            factors = stepHolder.insidefactor;
                        }
                        // With nothing left inside, the result is the extracted root alone.
                        // Otherwise it is the root followed by a radical of the leftover: √12
                        // gives root 2 with 3 left, so the radical is rebuilt as root 2 followed
                        // by ~;2;…3~.
                        if (factors == "1" || factors == "")
                        {
                            temp = new ExprStr(stepHolder.outTerm).addplus();
                        }
                        else if (factors != "")
                        {
                            temp = stepHolder.outTerm + "~;" + cRadTxt.index + ";" + insideRadOpenParen + factors + insideRadCloseParen + "~";
                        }
                        stepHolder2.add(temp, "Take the " + cRadTxt.indexName + " root of #" + ss.frontTerm.str + "# and remove the factor of #" + stepHolder.outTerm + "# from under the radical.");
                    }
                }
            }
            // An empty result leaves cRadTxt unchanged.
            if (stepHolder2.last != "")
            {
                cRadTxt = new RadicalTermStr(stepHolder2.last);
            }
            // A result holding a product, such as a coefficient times a radical, is simplified
            // once more as a polynomial. The framing text is cleared first, and cRadTxt is
            // replaced again.
            if (stepHolder2.last.Contains("*"))
            {
                stepHolder2.startPoly = "";
                stepHolder2.endPoly = "";
                stepHolder2.merge(new PolyOper(stepHolder2.last, probInfo).simplify(false));
                cRadTxt = new RadicalTermStr(stepHolder2.last);
            }
            return stepHolder2;
        }

        /// <summary>
        /// Splits a monomial under a root into an outside and an inside part. The numeric
        /// coefficient goes through simpleRoot, and each variable power is split by whole division
        /// by the index. The holder returns the extracted root in outTerm, the leftover in
        /// insidefactor and a step written outside*inside. An empty or fractional term returns an
        /// empty holder.
        /// </summary>
        public FactoringStepHolder findRootTerm(MonomialStr term, double index, bool resultOnly)
        {
            FactoringStepHolder stepHolder = new FactoringStepHolder();
            PowStr p = null;
            string outTerm = "";
            string inTerm = "";
            FactoringStepHolder stepHolder2 = new FactoringStepHolder();
            string r = "";
            StepHolder newStep = new StepHolder();
            if (term.str != "" & !new ExprStr(term.str).IsFraction)
            {
                if (term.isZero)
                {
                    stepHolder.add("+0", "Any root of #0# is #0#.");
                    r = "+0";
                }
                else if (term.isOne)
                {
                    stepHolder.add("+1", "Any root of #1# is #1#.");
                    stepHolder.outTerm = "+1";
                }
                else {
                    // A coefficient with an exponent has its number replaced by the placeholder N.
                    // The root is taken of that form, and N is then put back in the steps and in
                    // outTerm.
                    if (term.valu.hasExp())
                    {
                        stepHolder2 = findRootTerm(new MonomialStr(term.valu.str.Replace(term.valu.numOnly(), "N")), cRadTxt.index, true);
                        stepHolder2.replaceVarWithValue("N", term.valu.numOnly());
                        stepHolder2.outTerm = stepHolder2.outTerm.Replace("N", term.valu.numOnly());
                    }
                    else
                    {
                        stepHolder2 = simpleRoot(term.valu.ToDouble(), cRadTxt.index);
                    }
                    // simpleRoot's last step is either one value, taken wholly as the outside part
                    // with 1 inside, or perfectPower*rest split at '*'. "4*3" gives outside 4 and
                    // inside 3, while its outTerm, the root 2, goes to r.
                    if (stepHolder2.last != "" & stepHolder2.last.IndexOf("*") <= 0)
                    {
                        outTerm = stepHolder2.last;
                        inTerm = "1";
                        r = stepHolder2.outTerm;
                        stepHolder.endPoly = term.vars;
                        stepHolder.merge(stepHolder2);
                    }
                    else if (stepHolder2.last != "")
                    {
                        string[] arrTerms = stepHolder2.last.Split("*".ToCharArray());
                        inTerm = arrTerms[1];
                        outTerm = arrTerms[0];
                        if (!new ExprStr(inTerm).isOne())
                        {
                            stepHolder.endPoly = term.vars;
                            stepHolder.merge(stepHolder2);
                        }
                        r = stepHolder2.outTerm;
                    }
                    else if (!term.valu.hasExp())
                    {
                        inTerm = Convert.ToString(term.valu.ToSingle());
                    }
                    else
                    {
                        inTerm = term.valu.str;
                    }
                    stepHolder.endPoly = "";
                    // Only variables not inside an exponent are split; their power is read from
                    // the term.
                    foreach (string v in term.varList())
                    {
                        if (term.hasVariableNotInExp(v))
                        {
                            p = new PowStr(term.getPower(v, 1).insideParen.str);
                            if (p.hasVariable())
                            {
                                // A symbolic power is divided by the index as a polynomial. A
                                // quotient without a fraction is appended to both outTerm and r.
                                PolyOper todo = new PolyOper(p.str + "/" + index, this.probInfo);
                                newStep = todo.simplify(false);
                                if (newStep.toPolyStr().hasFraction)
                                {
                                    outTerm = outTerm + v + "^" + p.str + "^";
                                    r = r + v + "^" + p.str + "^";
                                }
                                else if (newStep.last != "")
                                {
                                    outTerm = outTerm + v + "^" + newStep.last + "^";
                                    r = r + v + "^" + newStep.last + "^";
                                }
                            }
                            else
                            {
                                // A numeric power is split as p = q·index + rest, where q is the
                                // part of p/index before the decimal point. For x^5 under a square
                                // root q = 2 and rest 1: x^4 joins outTerm, x^2 joins r and x^1
                                // stays inside.
                                string powOut = new ExprStr(p.str + "/(" + index + ")").toDecimalStr();
                                powOut = powOut.Split(".".ToCharArray())[0];
                                string newPow = new PolyOper(p.str + "-(" + powOut + ")(" + index + ")", this.probInfo).simplify(false).last;
                                // When q is below one the whole power stays inside. An inside part
                                // of 1 or -1 becomes empty or a bare minus, so the variable is not
                                // written after a unit coefficient.
                                if (Convert.ToDouble(powOut) < 1)
                                {
                                    if (inTerm == "1")
                                    {
                                        inTerm = "";
                                    }
                                    if (inTerm == "-1")
                                    {
                                        inTerm = "-";
                                    }
                                    inTerm = inTerm + v + "^" + p.str + "^";
                                }
                                else
                                {
                                    // A zero remainder power adds nothing inside, and a zero
                                    // quotient adds nothing outside.
                                    if (newPow != "+0")
                                    {
                                        if (inTerm == "1")
                                        {
                                            inTerm = "";
                                        }
                                        inTerm = inTerm + v + "^" + newPow + "^";
                                    }
                                    if (powOut != "+0")
                                    {
                                        outTerm = outTerm + v + "^" + new PolyOper("(" + powOut.Split(".".ToCharArray())[0] + ")*" + index, this.probInfo).simplify(false).last + "^";
                                        r = r + v + "^" + powOut.Split(".".ToCharArray())[0] + "^";
                                    }
                                }
                            }
                        }
                    }
                    // The step shows what comes out times what stays, or just the outside part
                    // when 1 remains.
                    if (outTerm != "")
                    {
                        if (inTerm != "1")
                        {
                            stepHolder.add(outTerm + "*" + inTerm, "Find all the perfect root terms within the radical.");
                        }
                        else
                        {
                            stepHolder.add(outTerm, "Find all the perfect root terms within the radical.");
                        }
                    }
                    // outTerm holds the root of the extracted part (2x^2 for 12x^5 under a square
                    // root), while the step holds the perfect power itself.
                    stepHolder.outTerm = r;
                    stepHolder.insidefactor = new ExprStr(inTerm).addplus();
                }
            }
            return stepHolder;
        }

        /// <summary>
        /// Roots a number for the given index. For a non-whole index or with _forceReduce, it
        /// writes val^(1/index) and simplifies that. Otherwise it looks for the largest integer
        /// from 2 up whose index-th power divides val. The factorisation is returned as the step
        /// and that integer as outTerm. The step text takes its index name from cRadTxt, not from
        /// the index argument.
        /// </summary>
        public FactoringStepHolder simpleRoot(double val, double index)
        {
            FactoringStepHolder fh = new FactoringStepHolder();
            double denomCopy = 0;
            string outStr = "";
            string ydecStr = null;
            string insideRad = null;

            if (val == 0)
            {
                outStr = "0";
                fh.add(outStr, "Any root of #0# is #0#.");
            }
            else if (new ValueStr(index).isDecimal() | _forceReduce)
            {
                outStr = val + "^(1/" + index + ")";
                ydecStr = "The index of the radical expression can be represented as a fractional exponent.";
                fh.add(outStr, ydecStr);
                // Only a negative square radicand with _varInRoot unset becomes imaginary. Its
                // absolute value is rooted and i appended, so -4 gives "4^0.5^i".
                bool imaginary = index == 2 && val < 0 && !_varInRoot;
                if (imaginary)
                {
                    val = System.Math.Abs((double)val);
                }
                outStr = val + "^" + 1 / index + "^";
                if (imaginary)
                {
                    outStr += "i";
                }
                ydecStr = "Divide #1# by " + index + " to get " + outStr + ".";
                fh.add(outStr, ydecStr);
                StepHolder res = new PolyOper(outStr, probInfo).simplify(false);
                fh.outTerm = res.last;
                fh.merge(res);
            }
            else {

                denomCopy = val;
                int x2;
                // The search starts at |val|^(1/index) rounded to the nearest integer; a start
                // above the true root is harmless because its quotient is not whole. For 12 it
                // tries 3 (12/9 not whole), then 2 (12/4 = 3), giving step 4*3 and outTerm 2.
                // Since the search stops at 2, a radicand with no such factor, such as 7, adds no
                // step.
                for (x2 = Convert.ToInt32(System.Math.Pow(System.Math.Abs((double)val), 1 / index)); x2 >= 2; x2 += -1)
                {
                    double denomVal = denomCopy / System.Math.Pow(x2, index);
                    if (denomVal == Convert.ToInt64(denomVal))
                    {
                        // For a negative square radicand the i comes out with the root. For -18,
                        // the value 3 gives step 9i^2^*2 and outTerm 3i.
                        if (val < 0 && !_varInRoot && index == 2)
                        {
                            insideRad = x2 + "i";
                            outStr = Convert.ToString(System.Math.Pow(x2, index)) + "i^2^*" + Convert.ToString(System.Math.Abs(denomVal));
                        }
                        else if (val < 0 && index == 3)
                        {
                            insideRad = "-" + x2;
                            if (System.Math.Abs(denomVal) != 1)
                            {
                                outStr = "-" + Convert.ToString(System.Math.Pow(x2, index)) + "*" + Convert.ToString(System.Math.Abs(denomVal));
                            }
                            else {
                                outStr =  "-" + x2;
                            }
                        }
                        else {
                            insideRad = Convert.ToString(x2);
                            outStr = Convert.ToString(System.Math.Pow(x2, index)) + "*" + Convert.ToString(denomVal);
                        }
                        // outTerm is the root that leaves the radical, while the step shows the
                        // perfect power times the remainder.
                        fh.outTerm = new ExprStr(insideRad).addplus();
                        fh.add(new ExprStr(outStr).addplus(), "Factor the number within the radical into the perfect #" + cRadTxt.indexName + "# root portion and remainder.");
                        return fh;
                    }
                }
                // A negative square radicand with no square factor, such as -7, yields only i: the
                // step reads i^2^*7 and outTerm is i.
                if (val < 0 && index == 2 && !_varInRoot)
                {
                    outStr = "i^2^*" + System.Math.Abs((double)val);
                    ProbStep a;

                    {
                        a = new ProbStep();
                        a.Add(Explanation.MakeWordExplanation("The square root of {0}1 is {1}", OperatorLiteral.Minus, new Variable("i",null,null,null)));
                        a.Add(new Explanation(outStr));
                    }

                    fh.Add(a);
                    fh.outTerm = "i";
                }
            }
            return fh;
        }

        /// <summary>
        /// Parses the input text into the working term and stores the flags that steer
        /// removePerfectRoot and simpleRoot.
        /// </summary>
        public RadicalTermOper(string instr, Solver.Input.ProblemInfo pInfo, bool varInRoot, bool deci, bool forceReduce)
        {
            cRadTxt = new RadicalTermStr(instr);
            _varInRoot = varInRoot;
            probInfo = pInfo;
            _deci = deci;
            _forceReduce = forceReduce;
        } //end sub
    }
}
