/*
 * Turns the current expression in cPolyTxt into explained steps. The operations here are
 * completing the square, column subtraction, addition and multiplication of two rationals,
 * front-end estimation, and term-by-term limit evaluation. Every operation returns a StepHolder of
 * steps with their explanations. findSq, estimate and evaluateEachExpr also replace cPolyTxt with
 * their latest step when they produced one. The three long-arithmetic methods parse cPolyTxt into
 * a node tree and check its shape. They then drive a stepper object until it reports done,
 * recording each grid either directly or in a second holder that is condensed under one summary
 * step. drawAddSub and drawMult build the marked-up text layout of a column problem from digit
 * lists.
 */
namespace Solver.Core
{
    using System;
    using System.Collections;
    internal partial class SimplePolyOper : IOperations
    {
        /// <summary>
        /// Completes the square for a two-term quadratic, optionally followed by a constant. It
        /// simplifies first, sets the constant aside and makes the leading term positive. It then
        /// borrows the complete-the-square steps of the quadratic solver and rebuilds c and the
        /// factored form from the last borrowed step. getFactoredVersion chooses between two
        /// endings: stopping at the trinomial with c added, or carrying on to the factored square
        /// plus a combined constant.
        /// </summary>
        public StepHolder findSq(bool getFactoredVersion)
        {
            // holder first receives the simplification steps, so its last step is the arranged
            // expression whenever simplify changed anything.
            StepHolder holder = new StepHolder();
            PolyOper oper = new PolyOper(this.cPolyTxt.str, this.probInfo);
            // ForceArrange is set before simplify so that its result is the one cPolyTxt is
            // replaced with. The first two terms of that result are then read by position below.
            oper.ForceArrange = true;
            holder.merge(oper.simplify(false), null, null, false);
            // An empty last step means simplify produced nothing, so cPolyTxt is kept as it was.
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            // Both powers below are measured in the variable found in the first term. For 3x^2+6x,
            // firstPower is 2 and secondPower is 1.
            string varNoConstants = this.cPolyTxt.getExpr(0).getVarNoConstants(0);
            double firstPower = this.cPolyTxt.getExpr(0).numerator.getPower(varNoConstants).toDecimal();
            double secondPower = this.cPolyTxt.getExpr(1).numerator.getPower(varNoConstants).toDecimal();
            // binomial is a separate copy in descending order. It falls back to the unchanged text
            // when descendingOrder yields no step.
            PolyStr binomial = new PolyStr(new SimplePolyOper(this.cPolyTxt.str, this.probInfo).descendingOrder().lastOrOriginal(this.cPolyTxt.str));
            // "+0" stands for no constant. Later comparisons against "+0" choose the explanation
            // wording, and the value also enters the final constant arithmetic.
            string constantTerm = "+0";
            bool paren = false;
            // After descending order the constant of a trinomial is the third term. It is set
            // aside in constantTerm so that only the two variable terms go through completing the square.
            if (binomial.numberOfTerms == 3)
            {
                constantTerm = binomial.getExpr(2).str;
                binomial = new PolyStr(binomial.getExpr(0).str + binomial.getExpr(1).str);
            }
            // A negative leading term makes every term negated, so completing the square always
            // runs on a positive leading coefficient. For example, -x^2+4x becomes x^2-4x. paren
            // records the flip so the output is wrapped as -(…) and c gets its sign back.
            if (binomial.getExpr(0).isNegative)
            {
                string negatedTerms = "";
                foreach (ExprStr term in binomial.getExprAll())
                {
                    negatedTerms = negatedTerms + new PolyOper("-(" + term.str + ")", this.probInfo).simplify(false).last;
                }
                binomial = new PolyStr(negatedTerms);
                paren = true;
            }
            // Completing the square needs exactly two non-compound terms, both in the same
            // variable, with powers 2 and 1 in either order. The powers are taken from the
            // simplified cPolyTxt, not from the sign-flipped binomial, so the sign does not affect
            // this test.
            if ((((binomial.numberOfTerms == 2) && !binomial.IsCompound) && binomial.HasVarInEveryExpr(varNoConstants)) && (((firstPower == 2.0) && (secondPower == 1.0)) || ((firstPower == 1.0) && (secondPower == 2.0))))
            {
                // The step writes 0 = binomial + c. The quadratic solver below receives the same
                // equation without the c.
                holder.add("0=" + binomial.str + "+c", (constantTerm != "+0") ? ("Set the binomial equal to #0#, then set aside the constant value #" + constantTerm + "# and replace it with #c#. Find a value for #c# that completes the square.") : "Set the binomial equal to #0#. Find a value for #c# by completing the square.");
                StepHolder squareSteps = new Solver.Equations.QuadraticEquationOper("0=" + binomial.str, this.probInfo, this.cPolyTxt.getVar(0)).SolveByCompleteTheSquare();
                // Only the solver's steps up to and including the first one flagged as the
                // completing step are copied. The remaining solving steps are dropped, so holder's
                // last step is the completed square.
                for (int i = 0; i < squareSteps.stepCount; i++)
                {
                    holder.TryAdd(squareSteps.get_probStep(i));
                    if (squareSteps.get_compelteSquareStep(i))
                    {
                        break;
                    }
                }
                // The binomial is reordered again after any negation, so get_a reads the
                // coefficient of the highest-power term.
                binomial = new PolyStr(new SimplePolyOper(binomial.str, this.probInfo).descendingOrder().lastOrOriginal(binomial.str));
                string leadingCoefficient = binomial.get_a(varNoConstants);
                // c is the leading coefficient times the right side of the last copied step, with
                // an extra factor of -1 in the negated case. If a is 2 and that right side is 4, c
                // is 8.
                string cValue = paren ? new PolyOper("-1*" + leadingCoefficient + "*" + holder.rightSide(), this.probInfo).simplify(false).last : new PolyOper(leadingCoefficient + "*" + holder.rightSide(), this.probInfo).simplify(false).last;
                string outputString = "";
                // input is the binomial followed by c with a sign. It is used only by the
                // non-factored ending.
                string input = binomial.str + new ExprStr(cValue).addplus();
                ExprStr outerCoefficient = new ExprStr(leadingCoefficient);
                // In the negated case the trinomial is built in its positive form, using c without
                // the -1 factor, and wrapped as -(…). The outer coefficient then carries the minus
                // sign instead.
                if (paren)
                {
                    input = "-(" + binomial.str + new ExprStr(new PolyOper(leadingCoefficient + "*" + holder.rightSide(), this.probInfo).simplify(false).last).addplus() + ")";
                    outerCoefficient = new ExprStr(new PolyOper("-1*" + leadingCoefficient, this.probInfo).simplify(false).last);
                }
                else
                {
                    outerCoefficient = new ExprStr(leadingCoefficient);
                }
                // A coefficient of 1 adds no prefix and -1 adds only a minus sign, so neither is
                // written as a number in front of the left side.
                string coefficientPrefix = outerCoefficient.isOne() ? "" : (outerCoefficient.isNegOne() ? "-" : outerCoefficient.str);
                // The prefixed left side of the last copied step is factored. When factor yields
                // no step, the unfactored text is used.
                outputString = new PolyOper(coefficientPrefix + holder.leftside(), this.probInfo).factor(false).lastOrOriginal(coefficientPrefix + holder.leftside());
                if (getFactoredVersion)
                {
                    holder.add(outputString + "-(" + cValue + ")=0", "Move the new constant to the left side of the equation.");
                    holder.add(outputString + "-(" + cValue + ")+(" + constantTerm + ")=0", "Add the original constant to the new constant.");
                    // The final constant is the original constant minus c, simplified. With
                    // constant +3 and c 8, this appends 3-(8), which simplifies to -5, after the
                    // factored square.
                    string output = outputString + new PolyOper(constantTerm + "-(" + cValue + ")", this.probInfo).simplify(false).last;
                    holder.add(output, "Complete the square in the expression #" + this.cPolyTxt.str + "#.");
                    return holder;
                }
                // Without the factored version, the method stops after stating c and showing the
                // trinomial with c added.
                holder.add("c=" + cValue, "The value of #c# that creates a perfect square trinomial is #" + cValue + "#.");
                holder.add(input, "Add in the value of #c# to create the perfect square trinomial.");
                return holder;
            }
            // Reached when any part of the shape test fails. The simplification steps added at the
            // start stay in holder ahead of this message.
            holder.add("Cannot complete " + this.cPolyTxt.str + " to perfect square.", "In order to complete a binomial to a perfect square, both terms must have the same variable. One term must have its variable to the power of #2# and the other term must have its variable to the power of #1#. For example, #2x^2^+5x#, #x^2^+4x#, and #3x^2^-9x#.");
            return holder;
        }

        /// <summary>
        /// Shows a-b as a column subtraction of two non-negative rationals with a not smaller than
        /// b. Any other shape throws ArgumentException before a single step is recorded.
        /// </summary>
        public StepHolder longSub(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder gridSteps = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            // A subtraction a-b is read as an Addition node. Negating its right child recovers b.
            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Addition addition;
            global::Solver2.Operators.BinaryOperators.Multiplication multiplication;

            if ((addition = node as global::Solver2.Operators.BinaryOperators.Addition) != null)
            {
                left = addition.LeftChild as global::Solver2.Factors.RationalNumber;
                right = addition.RightChild.Negate() as global::Solver2.Factors.RationalNumber;

                // When negating the right child does not give a rational, a right child of the
                // form -1 times 0 is still accepted as subtracting 0.
                if (right == null)
                {
                    if ((multiplication = addition.RightChild as global::Solver2.Operators.BinaryOperators.Multiplication) != null &&
                        multiplication.LeftChild.Equals(global::Solver2.Factors.RationalNumber.NegativeOne) &&
                        multiplication.RightChild.Equals(global::Solver2.Factors.RationalNumber.Zero))
                    {
                        right = new global::Solver2.Factors.RationalNumber(0);
                    }
                }
            }

            // The checks run in order: shape, then signs, then size. 3-5 passes the first two
            // checks and fails on the size check.
            if (left == null || right == null)
            {
                throw new ArgumentException("Expected subtraction of two rationals.");
            }
            else if (left.IsNegative() || right.IsNegative())
            {
                throw new ArgumentException("Long subtraction cannot handle negative numbers.");
            }
            else if (left.CompareTo(right) < 0)
            {
                throw new ArgumentException("Long subtraction cannot subtract a larger number from a smaller number.");
            }

            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("Set up the subtraction problem in long subtraction format.");
            // sub keeps the state of the column subtraction. GetGrid, PerformStep and GetAnswer
            // are read from it in that order.
            var sub = new Solver2.LongSubtraction(left, right);

            // When condensing, the grid steps collect in gridSteps and are nested under a single
            // summary step by CreateMoreSteps. Otherwise they go straight into holder, and gridSteps
            // stays empty when it is merged.
            if (condense)
            {
                gridSteps.Add(new ProbStep { exp, sub.GetGrid() });
            }
            else
            {
                holder.Add(new ProbStep { exp, sub.GetGrid() });
            }

            while (!sub.IsDone())
            {
                // Each PerformStep advances the subtraction by one step. It returns the new grid
                // and hands back its explanation through exp, which replaces the setup
                // explanation.
                var grid = sub.PerformStep(out exp);
                if (condense)
                {
                    gridSteps.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            // The explanation passed here is the summary under which the collected grid steps are
            // nested.
            gridSteps.CreateMoreSteps(new Solver2.Explanations.Explanation("Subtract using long subtraction."));

            holder.merge(gridSteps);

            // The answer step is added after the grid steps in both modes, so it is never nested
            // under the summary.
            var result = sub.GetAnswer(out exp);
            holder.Add(new ProbStep { exp, result });

            return holder;
        }

        /// <summary>
        /// Shows a+b as a column addition of two non-negative rationals. It short-circuits when
        /// either addend is zero and otherwise mirrors the structure of longSub.
        /// </summary>
        public StepHolder longAddition(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder gridSteps = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Addition addition;

            if ((addition = node as global::Solver2.Operators.BinaryOperators.Addition) != null)
            {
                left = addition.LeftChild as global::Solver2.Factors.RationalNumber;
                // Unlike longSub, the right child is taken as is, without negating it.
                right = addition.RightChild as global::Solver2.Factors.RationalNumber;
            }

            if (left == null || right == null)
            {
                throw new ArgumentException("Expected addition of two rationals.");
            }
            else if (left.IsNegative() || right.IsNegative())
            {
                throw new ArgumentException("Long addition cannot handle negative numbers.");
            }

            // A zero addend yields a single identity step and returns before any grid is built.
            // For 0+7, the explanation reads "The sum of 0 and 7 is 7" and the shown result is 7.
            if (left.IsZero())
            {
                holder.Add(new ProbStep {
                    new Solver2.Explanations.Explanation("The sum of {0} and {1} is {2} because {3} is the additive identity.", left, right, right, 0),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Factors.RationalNumber(right.Value)) });
                return holder;
            }
            else if (right.IsZero())
            {
                holder.Add(new ProbStep {
                    new Solver2.Explanations.Explanation("The sum of {0} and {1} is {2} because {3} is the additive identity.", left, right, left, 0),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Factors.RationalNumber(left.Value)) });
                return holder;
            }

            // The larger number always goes first, which matches the "larger on top" wording. For
            // 25+348 this builds LongAddition(348, 25).
            var add = left.CompareTo(right) >= 0 ? new Solver2.LongAddition(left, right) : new Solver2.LongAddition(right, left);
            // The decimal-alignment sentence is added only when at least one addend is not an
            // integer.
            var align = (left.IsInteger() && right.IsInteger()) ? "" : " Align the decimal points in each addend.";
            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("Set up the addition in long addition format, placing the larger number on top of the smaller number." + align);

            if (condense)
            {
                gridSteps.Add(new ProbStep { exp, add.GetGrid() });
            }
            else
            {
                holder.Add(new ProbStep { exp, add.GetGrid() });
            }

            // Add the columns
            while (!add.IsDone())
            {
                // Each SumColumn call adds one column, including its carry, and returns the grid
                // after that column.
                var grid = add.SumColumn(out exp);
                if (condense)
                {
                    gridSteps.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            gridSteps.CreateMoreSteps(new Solver2.Explanations.Explanation("Add using long addition."));

            holder.merge(gridSteps);

            // Write the answer
            var result = add.GetAnswer(out exp);
            // The answer step follows the grid steps whether or not they were condensed.
            holder.Add(new ProbStep { exp, result });

            return holder;
        }

        /// <summary>
        /// Shows the product of two rationals by long multiplication. Signs are pulled out first,
        /// so the stepper works on positive numbers, and the sign is restored in a final step.
        /// </summary>
        public StepHolder LongMult(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder gridSteps = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Multiplication mult;

            // Only a Multiplication node whose two children are both rationals is accepted.
            if ((mult = node as global::Solver2.Operators.BinaryOperators.Multiplication) != null)
            {
                left = mult.LeftChild as global::Solver2.Factors.RationalNumber;
                right = mult.RightChild as global::Solver2.Factors.RationalNumber;
            }

            if (left == null || right == null)
            {
                throw new ArgumentException("Rational multiplier and multiplicand expected.");
            }

            // A zero factor returns a fresh holder with one step and skips both the sign handling
            // and the grid.
            if (left.IsZero() || right.IsZero())
            {
                var zeroProduct = new StepHolder();
                zeroProduct.Add(new ProbStep {
                    new Solver2.Explanations.Explanation("Multiplying any number by {0} is {0}.", global::Solver2.Factors.RationalNumber.Zero),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Factors.RationalNumber(0)) });
                return zeroProduct;
            }

            // After these branches both factors are positive, because zero was excluded above.
            // negativeResult records whether the product must be negated at the end. For -12*3,
            // left becomes 12, a "Factor out -1" step shows -1*(12*3), and negativeResult is true.
            bool negativeResult = false;
            if (left.IsNegative() && right.IsPositive())
            {
                negativeResult = true;
                left = left.NegateRational();
                var factor = new ProbStep {
                    new Solver2.Explanations.Explanation("Factor out a {0}.", global::Solver2.Factors.RationalNumber.NegativeOne),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Operators.BinaryOperators.Multiplication(-1,
                        new global::Solver2.Operators.BinaryOperators.Multiplication(left, right))) };
                // Sign steps go through the same condense choice as the grid steps, so in
                // condensed mode they are nested under the summary too.
                if (condense)
                {
                    gridSteps.Add(factor);
                }
                else
                {
                    holder.Add(factor);
                }
            }
            else if (left.IsPositive() && right.IsNegative())
            {
                negativeResult = true;
                right = right.NegateRational();
                var factor = new ProbStep {
                    new Solver2.Explanations.Explanation("Factor out a {0}.", global::Solver2.Factors.RationalNumber.NegativeOne),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Operators.BinaryOperators.Multiplication(-1,
                        new global::Solver2.Operators.BinaryOperators.Multiplication(left, right))) };
                if (condense)
                {
                    gridSteps.Add(factor);
                }
                else
                {
                    holder.Add(factor);
                }
            }
            else if (left.IsNegative() && right.IsNegative())
            {
                // Two negative factors cancel, so negativeResult stays false and only an
                // explanatory step is added.
                left = left.NegateRational();
                right = right.NegateRational();
                var factor = new ProbStep {
                    new Solver2.Explanations.Explanation("The result of multiplying two negative numbers is a positive number."),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Operators.BinaryOperators.Multiplication(left, right)) };
                if (condense)
                {
                    gridSteps.Add(factor);
                }
                else
                {
                    holder.Add(factor);
                }
            }

            // LongMultiplication receives the factors with their signs already removed.
            var long_mult = new Solver2.LongMultiplication(left, right);

            Solver2.Explanations.Explanation exp;
            while (!long_mult.IsDone())
            {
                var grid = long_mult.PerformStep(out exp);
                if (condense)
                {
                    gridSteps.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            // The summary explanation labels the nested group when condensing. It covers any sign
            // step as well as the grid steps.
            gridSteps.CreateMoreSteps(new Solver2.Explanations.Explanation("Multiply using long multiplication."));

            holder.merge(gridSteps);

            var result = long_mult.GetAnswer(out exp);

            {
                // The unsigned product is always shown first, outside any condensed group.
                holder.Add(new ProbStep { exp, new Solver2.Explanations.Explanation("{0}", result) });
            }

            // The negation step comes last. For -12*3, the steps show 36 first and then -36.
            if (negativeResult)
            {
                var neg_result = result.NegateRational();
                holder.Add(new ProbStep {
                    new Solver2.Explanations.Explanation("Multiply {0} by {1} to get {2}.", result, global::Solver2.Factors.RationalNumber.NegativeOne, neg_result),
                    new Solver2.Explanations.Explanation("{0}", neg_result) });
            }

            return holder;
        }

        /// <summary>
        /// This builds the marked-up text for a column addition or subtraction. carry, topDigits and bottomDigits
        /// hold one entry per column, with index 0 as the rightmost column, which is why every row
        /// is built by prepending. decimalInt is the column index whose digit gets a decimal point
        /// on its left. resChar is the result digit currently being written, also counted from the
        /// right.
        /// </summary>
        public string drawAddSub(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row)
        {
            // d accumulates the whole drawing. Rows are delimited by <N> and <n> markers.
            var d = "";

            // dCount is the column counter used in turn by the carry row, the top row and the
            // padding loop, and it is reset to 0 between them.
            int dCount = 0;

            if (isSub)
            {
                // In subtraction each borrow cell is prepended. An empty cell becomes a wrapped
                // space. Single-character cells are wrapped in <Q> and 「」, while longer cells get
                // only the 「」 brackets.
                foreach (string str in carry)
                {
                    if (str == "")
                    {
                        // An empty cell in the last carry position moves dCount to the final
                        // column of topDigits. The counter is reset to 0 after the loop, so this affects
                        // only the highlight comparisons that follow within the loop.
                        if (dCount == (carry.Count - 1))
                        {
                            dCount = topDigits.Count - 1;
                        }
                        d = "<Q> <q>" + d;
                    }
                    else if ((resChar + 1) == dCount)
                    {
                        if (str.Length == 1)
                        {
                            // The "<B>2<b>" prefix is added only while d holds no <B> yet. Within
                            // this branch it is therefore prepended at most once.
                            if (d.IndexOf("<B>") >= 0)
                            {
                                d = "<Q>「<C>" + str + "<c>」<q>" + d;
                            }
                            else
                            {
                                d = "<B>2<b><Q>「<C>" + str + "<c>」<q>" + d;
                            }
                        }
                        else
                        {
                            if (d.IndexOf("<B>") >= 0)
                            {
                                d = "「<C>" + str + "<c>」" + d;
                            }
                            else
                            {
                                d = "<B>2<b>「<C>" + str + "<c>」" + d;
                            }
                        }
                    }
                    else if (str.Length == 1)
                    {
                        d = "<B>2<b><Q>「" + str + "」<q>" + d;
                    }
                    else
                    {
                        if (d.IndexOf("<B>") >= 0)
                        {
                            d = "「" + str + "」" + d;
                        }
                        else
                        {
                            d = "<B>2<b>「" + str + "」" + d;
                        }
                    }
                    dCount++;
                }
                dCount = 0;
            }
            else
            {
                // Addition carries are written as plain characters, with a space for an empty
                // cell. Only the carry at resChar+1 is wrapped in <C>.
                foreach (string str in carry)
                {
                    if (str == "")
                    {
                        if (dCount == (carry.Count - 1))
                        {
                            dCount = topDigits.Count - 1;
                        }
                        d = " " + d;
                    }
                    else if ((resChar + 1) == dCount)
                    {
                        d = "<C>" + str + "<c>" + d;
                    }
                    else
                    {
                        d = str + d;
                    }
                    dCount++;
                }
                dCount = 0;
            }
            // The subtraction carry row opens a <Q> that stays open until the end of the drawing.
            // The addition carry row ends with a space instead.
            if (isSub)
            {
                d = d + "<Q><N>";
            }
            else
            {
                d = d + "<N> ";
            }

            string rowText = "";
            foreach (string topDigit in topDigits)
            {
                // topDigits is indexed by the same counter as carry, so carry must have at least as many
                // entries as topDigits. When xout is set, a top digit with a non-empty carry or borrow
                // above it is crossed out with <X>.
                if (Convert.ToString(carry[dCount]) != "")
                {
                    if (xout)
                    {
                        rowText = "<X>" + Convert.ToString(topDigits[dCount]) + "<x>" + rowText;
                    }
                    else
                    {
                        rowText = Convert.ToString(topDigits[dCount]) + rowText;
                    }
                }
                else
                {
                    rowText = Convert.ToString(topDigits[dCount]) + rowText;
                }
                // The point goes to the left of the digit in column decimalInt. Top digits
                // ["5","2","1"] with decimalInt 1 give "1.25", and a decimalInt outside the column
                // range adds no point.
                if (dCount == decimalInt)
                {
                    rowText = "." + rowText;
                }
                dCount++;
            }
            if (isSub)
            {
                // Subtraction rows get one leading space. The result row matches it below by
                // adding one to length.
                rowText = " " + rowText;
            }
            // bottomDigitCount counts the digits that are actually filled in the bottom number. It sets how
            // many spaces follow the operator sign so that the shorter number is right-aligned
            // under topDigits.
            int bottomDigitCount = 0;
            foreach (string digit in bottomDigits)
            {
                if (digit != "")
                {
                    bottomDigitCount++;
                }
            }
            d = d + rowText + "<n>";
            if (resultArray == null)
            {
                resultArray = new ArrayList();
                resultArray.Add(res);
            }
            int count = 0;
            d = d + "<N><U>";
            if (isSub)
            {
                d = d + "-";
            }
            else
            {
                // The operator sign opens the underlined bottom row. It is followed by padding
                // that right-aligns the bottom number under the top number.
                d = d + "PLUS";
            }
            if (count == 0)
            {
                // With 4 top columns and 2 filled bottom digits, two spaces follow the sign.
                for (dCount = 1; dCount <= (topDigits.Count - bottomDigitCount); dCount++)
                {
                    d = d + " ";
                }
            }
            string resultText = res;
            int length = resultText.Length;
            res = "";
            // The result is walked from its last character, so resultText.Length-1-i counts
            // columns from the right, the same way as resChar and decimalInt. For res "125" with
            // resChar 0, the "5" is highlighted.
            for (int i = resultText.Length - 1; i >= 0; i--)
            {
                if ((resultText.Length - 1 - i) == resChar)
                {
                    res = "<C><I>-16572022<i>" + resultText[i] + "<c>" + res;
                }
                else
                {
                    res = resultText[i] + res;
                }
                if ((resultText.Length - 1 - i) == decimalInt)
                {
                    res = "." + res;
                }
            }
            if (isSub)
            {
                // length is raised together with the added space so that the padding below does
                // not shift the result to the right.
                length++;
                res = " " + res;
            }
            resultText = res;
            // An empty result is drawn as one space, so the result row still has content.
            if (resultText == "")
            {
                resultText = " ";
            }
            rowText = "";
            int bottomColumn = 0;
            // The bottom number is built right to left like the top row. noDecimalPoint suppresses
            // the point in this row only.
            foreach (string digit in bottomDigits)
            {
                rowText = digit + rowText;
                if (bottomColumn == decimalInt)
                {
                    if (!noDecimalPoint)
                    {
                        rowText = "." + rowText;
                    }
                }
                bottomColumn++;
            }
            if (count == 0)
            {
                // The loop adds one space more than the width difference, which accounts for the
                // column taken by the operator sign. With 4 top columns and a 3-character result,
                // it adds 2 spaces.
                for (int i = 0; i <= (topDigits.Count - length); i++)
                {
                    resultText = " " + resultText;
                }
            }
            else
            {
                for (int i = 1; i <= ((topDigits.Count - length) - row); i++)
                {
                    resultText = " " + resultText;
                }
            }
            if (count == 0)
            {
                d = d + rowText + "<u><n><N>" + resultText + "<n>";
            }
            else
            {
                string rowPadding = "";
                for (int i = 1; i <= row; i++)
                {
                    rowPadding = rowPadding + " ";
                }
                d = d + "<u><n><N>" + resultText + rowPadding + "<n>";
                d = d.Replace("<N><U><u><n>", "");
            }
            // Every "V" in the assembled text becomes a space, so a V in any cell is drawn as
            // blank.
            d = d.Replace("V", " ");

            count++;
            // Addition wraps the whole drawing in <Q>…<q>. Subtraction already opened <Q> after
            // its carry row, so only the closing tag is appended.
            if (isSub == false)
            {
                d = "<Q>" + d + "<q>";
            }
            else
            {
                d = d + "<q>";
            }


            return d;
        }
        /// <summary>
        /// These overloads fill the trailing parameters with defaults: not a subtraction, no result
        /// list, decimal point shown, and row 0.
        /// </summary>
        public string drawAddSub(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt)
        {
            return this.drawAddSub(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, false, null, false, 0);
        }
        public string drawAddSub(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub)
        {
            return this.drawAddSub(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, null, false, 0);
        }
        public string drawAddSub(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray)
        {
            return this.drawAddSub(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, resultArray, false, 0);
        }
        public string drawAddSub(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint)
        {
            return this.drawAddSub(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, 0);
        }

        /// <summary>
        /// This draws a multiplication with a carry row, the two factors, one row per partial
        /// product in resultArray, and the final answer. Unlike drawAddSub, the rows are read left
        /// to right in list order. A null resultArray is treated as an empty list.
        /// </summary>
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row, string answer)
        {
            string drawing = "";
            string rowText = "";
            string cell = null;
            // The carry row is read left to right by index, the reverse of drawAddSub's column
            // order.
            for (int i = 0; i <= (carry.Count - 1); i++)
            {
                cell = Convert.ToString(carry[i]);
                if (cell == "")
                {
                    rowText = rowText + " ";
                    // A column of topDigits that holds "." gets an extra space in the carry row, so the
                    // carries stay over their digits past the decimal point.
                    if (((i < topDigits.Count) && (Convert.ToString(topDigits[i]) == ".")) && (Convert.ToString(topDigits[i]) != ""))
                    {
                        rowText = rowText + " ";
                    }
                }
                else
                {
                    rowText = rowText + cell;
                    if (((i < topDigits.Count) && (Convert.ToString(topDigits[i]) == ".")) && (Convert.ToString(topDigits[i]) != ""))
                    {
                        rowText = rowText + " ";
                    }
                }
            }
            // Removing "<b><B>" joins neighbouring bold runs into a single run.
            rowText = rowText.Replace("<b><B>", "");
            drawing = drawing + "<Q>" + rowText + "<N> ";
            rowText = "";
            for (int j = 0; j <= (topDigits.Count - 1); j++)
            {
                cell = Convert.ToString(topDigits[j]);
                if (cell == "")
                {
                    rowText = rowText + " ";
                }
                else
                {
                    rowText = rowText + cell;
                }
            }
            // The "x" sign starts the underlined row that holds the multiplier.
            drawing = drawing + rowText + "<n><N><U>x";
            rowText = "";
            for (int k = 0; k <= (bottomDigits.Count - 1); k++)
            {
                cell = Convert.ToString(bottomDigits[k]);
                if (cell == "")
                {
                    rowText = rowText + " ";
                }
                else
                {
                    rowText = rowText + cell;
                }
            }
            drawing = drawing + rowText + "<u><n>";
            if (resultArray == null)
            {
                resultArray = new ArrayList();
            }
            int partialIndex = 0;
            foreach (string partialProduct in resultArray)
            {
                string productRow = "";
                // When an answer is given, the last partial-product row is underlined to separate
                // it from the answer line.
                if ((answer != "") && (partialIndex == (resultArray.Count - 1)))
                {
                    productRow = productRow + "<N><U>";
                }
                else
                {
                    productRow = productRow + "<N>";
                }
                // Each partial-product row starts with a bold "." when cPolyTxt has a decimal and
                // with a space otherwise, so both cases take up one column.
                if (cPolyTxt.hasDecimal())
                {
                    productRow = productRow + "<B>.<b>";
                }
                else
                {
                    productRow = productRow + " ";
                }
                string padding = "";
                // Partial product number partialIndex is right-aligned to topDigits and then shifted partialIndex places
                // to the left, with trailing spaces standing in for the zeros of the place value.
                for (int m = 1; m <= ((topDigits.Count - partialProduct.Length) - partialIndex); m++)
                {
                    padding = padding + " ";
                }
                productRow = productRow + padding;
                if (partialProduct != "")
                {
                    productRow = productRow + partialProduct;
                }
                padding = "";
                for (int n = 1; n <= partialIndex; n++)
                {
                    padding = padding + " ";
                }
                if (padding != "")
                {
                    if (partialProduct == "")
                    {
                        productRow = productRow + padding;
                    }
                    else
                    {
                        productRow = productRow + padding;
                    }
                }
                if ((answer != "") && (partialIndex == (resultArray.Count - 1)))
                {
                    drawing = drawing + productRow + "<u><n>";
                }
                else
                {
                    drawing = drawing + productRow + "<n>";
                }
                partialIndex++;
            }
            string answerPadding = "";
            // The answer is right-aligned to the width of the top number, plus one extra space
            // that matches the leading column of the product rows.
            for (int i = 1; i <= (topDigits.Count - answer.Length); i++)
            {
                answerPadding = answerPadding + " ";
            }
            answerPadding = answerPadding + " ";
            rowText = "";
            drawing = drawing.Replace("<b><B>", "");
            // rowText is empty at this point, so the result is the drawing, the answer line and
            // the closing <q>.
            return (drawing + "<N>" + answerPadding + answer + "<n>" + rowText + "<q>");
        }

        /// <summary>
        /// These overloads pass an empty answer. The last product row is then not underlined, and
        /// the answer line holds only padding.
        /// </summary>
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt)
        {
            return this.drawMult(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, false, null, false, 0, "");
        }
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub)
        {
            return this.drawMult(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, null, false, 0, "");
        }
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray)
        {
            return this.drawMult(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, resultArray, false, 0, "");
        }
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint)
        {
            return this.drawMult(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, 0, "");
        }
        public string drawMult(ArrayList topDigits, ArrayList bottomDigits, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row)
        {
            return this.drawMult(topDigits, bottomDigits, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, row, "");
        }
        /// <summary>
        /// Copies the steps of simplify into a new holder.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            StepHolder h = new StepHolder();
            h.merge(this.simplify());
            return h;
        }
        /// <summary>
        /// The explicit interface member forwards to the public method.
        /// </summary>
        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return this.simplifyForLimit(var);
        }
        /// <summary>
        /// Rounds each term of a numeric expression by front-end estimation, records one step per
        /// term and then simplifies the rounded expression. Expressions with a fraction or a
        /// variable skip the rounding and are only simplified.
        /// </summary>
        public StepHolder estimate()
        {
            StepHolder holder = new StepHolder();
            string outPoly = "";
            string rounded;
            string original = this.cPolyTxt.str;
            if (!(this.cPolyTxt.hasFraction || this.cPolyTxt.hasVariable()))
            {
                int widestPlace = 0;
                foreach (ExprStr term in this.cPolyTxt.getExprAll())
                {
                    double test;
                    string oper = term.oper;
                    // A term joined by * or / carries its operator in front, and that operator is
                    // removed before the number is parsed.
                    if (((oper == "*") || (oper == "/")))
                    {
                        test = System.Convert.ToDouble(term.removeFrontOper());
                    }
                    else
                    {
                        test = System.Convert.ToDouble(term.str);
                    }
                    if ((test >= 1) || (test <= -1))
                    {
                        // x is 10 to the power of the digit count of the rounded absolute value
                        // minus one: 47 gives 10, and 347 gives 100.
                        double x = Math.Pow(10.0, System.Convert.ToString(Math.Abs(Math.Round(test))).Length - 1);
                        // widestPlace keeps the widest place value seen so far as a string length: 1 for
                        // units, 2 for tens. Later small terms use it to decide whether to drop
                        // their decimals.
                        if (System.Convert.ToString(x).Length > widestPlace)
                        {
                            widestPlace = System.Convert.ToString(x).Length;
                        }
                        // Terms beyond ±100 round to half of their leading place, so 347 becomes
                        // round(6.94)*100/2 = 350. Smaller terms round to their leading place, so
                        // 47 becomes 50.
                        if ((test > 100.0) || (test < -100.0))
                        {
                            rounded = System.Convert.ToString((Math.Round((2.0 * test) / x, System.MidpointRounding.AwayFromZero) * x) / 2.0);
                        }
                        else
                        {
                            rounded = System.Convert.ToString(Math.Round(test / x, System.MidpointRounding.AwayFromZero) * x);
                        }
                    }
                    else
                    {
                        // For terms below 1 in size, decimals counts the leading zeros after the
                        // point plus one, so the first nonzero decimal is kept. 0.037 has one
                        // leading zero, so decimals is 2 and the term rounds to 0.04.
                        int decimals = 1;
                        for (int i = 0; i < term.countDecimalPlaces; i++)
                        {
                            if (term.getDecimalPortion.ToCharArray()[i] != '0')
                            {
                                break;
                            }
                            decimals++;
                        }
                        // After a term with two or more digits, a small term that is added or
                        // subtracted rounds to a whole number instead. In 47+0.3, the 0.3 rounds
                        // to 0.
                        if ((widestPlace > 1) && ((oper == "+") || (oper == "-")))
                        {
                            rounded = System.Convert.ToString(Math.Round(test, 0, System.MidpointRounding.AwayFromZero));
                        }
                        else
                        {
                            rounded = System.Convert.ToString(Math.Round(test, decimals, System.MidpointRounding.AwayFromZero));
                        }
                    }
                    // A "-" term whose rounded value is already negative is written as that number
                    // alone, which avoids a doubled sign.
                    if (oper == "-" && Convert.ToDouble(rounded) < 0.0)
                    {
                        outPoly += Convert.ToString(Convert.ToDouble(rounded));
                    }
                    else
                    {
                        outPoly += oper + rounded;
                    }
                    // Each step shows the rounded prefix followed by the terms not yet processed.
                    holder.add(outPoly + this.cPolyTxt.getRemainingExpr(term), "Round #" + term.str + "# to #" + rounded + "#.");
                }
            }
            // cPolyTxt is replaced with the rounded expression, so the simplify below works on the
            // rounded values.
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            holder.merge(this.simplify());
            // Leading plus signs are trimmed from the simplified value. For 47+0.3 the final step
            // reads 47+0.3APPROX50.
            holder.add(original + "APPROX" + holder.last.TrimStart(new char[] { '+' }), "The approximate value of #" + original + "# found by front end estimation.");
            return holder;
        }
        /// <summary>
        /// Evaluates the limit of each term separately through ExprOper and builds the running
        /// result from the evaluated terms. A term whose evaluation yields no step is kept as
        /// written.
        /// </summary>
        public StepHolder evaluateEachExpr(string lim, string var)
        {
            StepHolder holder = new StepHolder();
            StepHolder p = null;
            string evaluated = "";
            foreach (ExprStr term in this.cPolyTxt.getExprAll())
            {
                ExprOper oper = new ExprOper(term.str, this.probInfo);
                p = oper.evaluateLimit(lim, var);
                // startPoly and endPoly are updated on every term, before any merge. They hold the
                // text already evaluated and the terms that follow this one.
                holder.startPoly = evaluated;
                holder.endPoly = this.cPolyTxt.getRemainingExpr(term);
                if (p.last != "")
                {
                    holder.merge(p, null, null, false);
                    evaluated = evaluated + p.last;
                }
                else
                {
                    evaluated = evaluated + term.str;
                }
            }
            // cPolyTxt becomes the last merged step only when at least one term produced a step.
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            return holder;
        }
    }
}
