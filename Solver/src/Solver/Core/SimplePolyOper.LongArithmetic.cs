namespace Solver.Core
{
    using System;
    using System.Collections;
    internal partial class SimplePolyOper : IOperations
    {
        public StepHolder findSq(bool getFactoredVersion)
        {
            StepHolder holder = new StepHolder();
            PolyOper oper = new PolyOper(this.cPolyTxt.str, this.probInfo);
            oper.ForceArrange = true;
            holder.merge(oper.simplify(false), null, null, false);
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            string varNoConstants = this.cPolyTxt.getExpr(0).getVarNoConstants(0);
            double num = this.cPolyTxt.getExpr(0).numerator.getPower(varNoConstants).toDecimal();
            double num2 = this.cPolyTxt.getExpr(1).numerator.getPower(varNoConstants).toDecimal();
            SimplePolyOper oper3 = new SimplePolyOper(this.cPolyTxt.str, this.probInfo);
            PolyStr str2 = new PolyStr(oper3.descendingOrder().lastOrOriginal(this.cPolyTxt.str));
            // "+0" means the input had no constant term. Later steps compare against this exact
            // string to choose the wording, so a constant that simplifies to "+0" is treated the
            // same as having none.
            string str3 = "+0";
            bool paren = false;
            // After descending order the constant of a trinomial is the third term. It is set
            // aside in str3 so that only the two variable terms go through completing the square.
            if (str2.numberOfTerms == 3)
            {
                str3 = str2.getExpr(2).str;
                str2 = new PolyStr(str2.getExpr(0).str + str2.getExpr(1).str);
            }
            // A negative leading term is negated term by term so that the square is completed on a
            // positive leading coefficient. The paren flag records this so that the -1 can be put
            // back around the result and into c.
            if (str2.getExpr(0).isNegative)
            {
                string str4 = "";
                foreach (ExprStr str5 in str2.getExprAll())
                {
                    str4 = str4 + new PolyOper("-(" + str5.str + ")", this.probInfo).simplify(false).last;
                }
                str2 = new PolyStr(str4);
                paren = true;
            }
            // Completing the square needs exactly two non-compound terms, both in the same
            // variable, with powers 2 and 1 in either order. The powers are taken from the
            // simplified cPolyTxt, not from the sign-flipped str2, so the sign does not affect
            // this test.
            if ((((str2.numberOfTerms == 2) && !str2.IsCompound) && str2.HasVarInEveryExpr(varNoConstants)) && (((num == 2.0) && (num2 == 1.0)) || ((num == 1.0) && (num2 == 2.0))))
            {
                holder.add("0=" + str2.str + "+c", (str3 != "+0") ? ("Set the binomial equal to #0#, then set aside the constant value #" + str3 + "# and replace it with #c#. Find a value for #c# that completes the square.") : "Set the binomial equal to #0#. Find a value for #c# by completing the square.");
                StepHolder holder2 = new Solver.Equations.QuadraticEquationOper("0=" + str2.str, this.probInfo, this.cPolyTxt.getVar(0)).SolveByCompleteTheSquare();
                // Only the solver's steps up to and including the one flagged as completing the
                // square are copied. Its later steps, which go on to solve for the variable, would
                // not belong in this explanation.
                for (int i = 0; i < holder2.stepCount; i++)
                {
                    holder.TryAdd(holder2.get_probStep(i));
                    if (holder2.get_compelteSquareStep(i))
                    {
                        break;
                    }
                }
                str2 = new PolyStr(new SimplePolyOper(str2.str, this.probInfo).descendingOrder().lastOrOriginal(str2.str));
                string str6 = str2.get_a(varNoConstants);
                // The value from the last completed-square step is multiplied by the leading
                // coefficient a, because the quadratic solver works on the binomial as a whole
                // while c must fit the original coefficients. When the terms were negated earlier,
                // the extra -1 brings c back to the sign of the original expression.
                string str7 = paren ? new PolyOper("-1*" + str6 + "*" + holder.rightSide(), this.probInfo).simplify(false).last : new PolyOper(str6 + "*" + holder.rightSide(), this.probInfo).simplify(false).last;
                string outputString = "";
                string input = str2.str + new ExprStr(str7).addplus();
                ExprStr str9 = new ExprStr(str6);
                if (paren)
                {
                    input = "-(" + str2.str + new ExprStr(new PolyOper(str6 + "*" + holder.rightSide(), this.probInfo).simplify(false).last).addplus() + ")";
                    str9 = new ExprStr(new PolyOper("-1*" + str6, this.probInfo).simplify(false).last);
                }
                else
                {
                    str9 = new ExprStr(str6);
                }
                // A coefficient of 1 is dropped and -1 is reduced to a leading minus, so the
                // factored form reads 3(x+2)^2, (x+2)^2 or -(x+2)^2, never 1(x+2)^2.
                string str11 = str9.isOne() ? "" : (str9.isNegOne() ? "-" : str9.str);
                outputString = new PolyOper(str11 + holder.leftside(), this.probInfo).factor(false).lastOrOriginal(str11 + holder.leftside());
                // The factored version ends as "square plus combined constant". Otherwise the
                // method stops at the trinomial with c added in, and the set-aside constant is not
                // put back.
                if (getFactoredVersion)
                {
                    holder.add(outputString + "-(" + str7 + ")=0", "Move the new constant to the left side of the equation.");
                    holder.add(outputString + "-(" + str7 + ")+(" + str3 + ")=0", "Add the original constant to the new constant.");
                    string output = outputString + new PolyOper(str3 + "-(" + str7 + ")", this.probInfo).simplify(false).last;
                    holder.add(output, "Complete the square in the expression #" + this.cPolyTxt.str + "#.");
                    return holder;
                }
                holder.add("c=" + str7, "The value of #c# that creates a perfect square trinomial is #" + str7 + "#.");
                holder.add(input, "Add in the value of #c# to create the perfect square trinomial.");
                return holder;
            }
            // This point is reached whenever the shape test fails, including after the input has
            // already been simplified and possibly reassigned to cPolyTxt.
            holder.add("Cannot complete " + this.cPolyTxt.str + " to perfect square.", "In order to complete a binomial to a perfect square, both terms must have the same variable. One term must have its variable to the power of #2# and the other term must have its variable to the power of #1#. For example, #2x^2^+5x#, #x^2^+4x#, and #3x^2^-9x#.");
            return holder;
        }

        public StepHolder longSub(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder holder2 = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Addition addition;
            global::Solver2.Operators.BinaryOperators.Multiplication multiplication;

            if ((addition = node as global::Solver2.Operators.BinaryOperators.Addition) != null)
            {
                left = addition.LeftChild as global::Solver2.Factors.RationalNumber;
                // The parser represents a-b as an Addition whose right child is the negated
                // subtrahend. Negating that child again recovers b as a rational.
                right = addition.RightChild.Negate() as global::Solver2.Factors.RationalNumber;

                if (right == null)
                {
                    // A subtrahend of zero can come back in the form -1*0 instead of a rational.
                    // That exact shape is mapped to zero so that a-0 is still accepted.
                    if ((multiplication = addition.RightChild as global::Solver2.Operators.BinaryOperators.Multiplication) != null &&
                        multiplication.LeftChild.Equals(global::Solver2.Factors.RationalNumber.NegativeOne) &&
                        multiplication.RightChild.Equals(global::Solver2.Factors.RationalNumber.Zero))
                    {
                        right = new global::Solver2.Factors.RationalNumber(0);
                    }
                }
            }

            // The checks run in order: the input must have exactly the two-rational form, both
            // numbers must be non-negative, and the minuend must be at least the subtrahend. So
            // every grid drawn here starts with the larger number on top.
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
            var sub = new Solver2.LongSubtraction(left, right);

            // When condensing, the grid steps collect in holder2 and are nested under a single
            // summary step by CreateMoreSteps. Otherwise they go straight into holder, and holder2
            // stays empty when it is merged.
            if (condense)
            {
                holder2.Add(new ProbStep { exp, sub.GetGrid() });
            }
            else
            {
                holder.Add(new ProbStep { exp, sub.GetGrid() });
            }

            while (!sub.IsDone())
            {
                var grid = sub.PerformStep(out exp);
                if (condense)
                {
                    holder2.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            holder2.CreateMoreSteps(new Solver2.Explanations.Explanation("Subtract using long subtraction."));

            holder.merge(holder2);

            // The answer is added after the merge, so it is always a top-level step whether or not
            // the work was condensed.
            var result = sub.GetAnswer(out exp);
            holder.Add(new ProbStep { exp, result });

            return holder;
        }

        public StepHolder longAddition(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder holder2 = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Addition addition;

            if ((addition = node as global::Solver2.Operators.BinaryOperators.Addition) != null)
            {
                left = addition.LeftChild as global::Solver2.Factors.RationalNumber;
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

            // Adding zero is answered with the identity property and no grid, so LongAddition is
            // never built with a zero addend.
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

            // The larger addend is always passed first, so the grid places it on top regardless of
            // the order in the input.
            var add = left.CompareTo(right) >= 0 ? new Solver2.LongAddition(left, right) : new Solver2.LongAddition(right, left);
            // The sentence about decimal alignment is added only when at least one addend is not
            // an integer.
            var align = (left.IsInteger() && right.IsInteger()) ? "" : " Align the decimal points in each addend.";
            Solver2.Explanations.Explanation exp = new Solver2.Explanations.Explanation("Set up the addition in long addition format, placing the larger number on top of the smaller number." + align);

            if (condense)
            {
                holder2.Add(new ProbStep { exp, add.GetGrid() });
            }
            else
            {
                holder.Add(new ProbStep { exp, add.GetGrid() });
            }

            // Add the columns
            while (!add.IsDone())
            {
                var grid = add.SumColumn(out exp);
                if (condense)
                {
                    holder2.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            holder2.CreateMoreSteps(new Solver2.Explanations.Explanation("Add using long addition."));

            holder.merge(holder2);

            // Write the answer
            var result = add.GetAnswer(out exp);
            holder.Add(new ProbStep { exp, result });

            return holder;
        }

        public StepHolder LongMult(bool condense)
        {
            StepHolder holder = new StepHolder();
            StepHolder holder2 = new StepHolder();

            global::Solver2.Factors.RationalNumber left = null;
            global::Solver2.Factors.RationalNumber right = null;

            var node = global::Solver2.Parser.SolverParser.MakeNode(this.cPolyTxt.str);
            global::Solver2.Operators.BinaryOperators.Multiplication mult;

            if ((mult = node as global::Solver2.Operators.BinaryOperators.Multiplication) != null)
            {
                left = mult.LeftChild as global::Solver2.Factors.RationalNumber;
                right = mult.RightChild as global::Solver2.Factors.RationalNumber;
            }

            if (left == null || right == null)
            {
                throw new ArgumentException("Rational multiplier and multiplicand expected.");
            }

            // Multiplying by zero returns early in its own holder. No grid is drawn and no sign
            // handling runs.
            if (left.IsZero() || right.IsZero())
            {
                var holder3 = new StepHolder();
                holder3.Add(new ProbStep {
                    new Solver2.Explanations.Explanation("Multiplying any number by {0} is {0}.", global::Solver2.Factors.RationalNumber.Zero),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Factors.RationalNumber(0)) });
                return holder3;
            }

            // Only the magnitudes reach LongMultiplication. When exactly one factor is negative,
            // the -1 is factored out as a visible step and applied again after the answer.
            bool negativeResult = false;
            if (left.IsNegative() && right.IsPositive())
            {
                negativeResult = true;
                left = left.NegateRational();
                var factor = new ProbStep {
                    new Solver2.Explanations.Explanation("Factor out a {0}.", global::Solver2.Factors.RationalNumber.NegativeOne),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Operators.BinaryOperators.Multiplication(-1,
                        new global::Solver2.Operators.BinaryOperators.Multiplication(left, right))) };
                if (condense)
                {
                    holder2.Add(factor);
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
                    holder2.Add(factor);
                }
                else
                {
                    holder.Add(factor);
                }
            }
            else if (left.IsNegative() && right.IsNegative())
            {
                left = left.NegateRational();
                right = right.NegateRational();
                var factor = new ProbStep {
                    new Solver2.Explanations.Explanation("The result of multiplying two negative numbers is a positive number."),
                    new Solver2.Explanations.Explanation("{0}", new global::Solver2.Operators.BinaryOperators.Multiplication(left, right)) };
                if (condense)
                {
                    holder2.Add(factor);
                }
                else
                {
                    holder.Add(factor);
                }
            }

            var long_mult = new Solver2.LongMultiplication(left, right);

            Solver2.Explanations.Explanation exp;
            while (!long_mult.IsDone())
            {
                var grid = long_mult.PerformStep(out exp);
                if (condense)
                {
                    holder2.Add(new ProbStep { exp, grid });
                }
                else
                {
                    holder.Add(new ProbStep { exp, grid });
                }
            }

            holder2.CreateMoreSteps(new Solver2.Explanations.Explanation("Multiply using long multiplication."));

            holder.merge(holder2);

            var result = long_mult.GetAnswer(out exp);

            {
                holder.Add(new ProbStep { exp, new Solver2.Explanations.Explanation("{0}", result) });
            }

            // The sign step comes after the unsigned answer. For example, -12*3 shows 36 first,
            // then "Multiply 36 by -1 to get -36."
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
        /// This builds the marked-up text for a column addition or subtraction. carry, l1 and l2
        /// hold one entry per column, with index 0 as the rightmost column, which is why every row
        /// is built by prepending. decimalInt is the column index whose digit gets a decimal point
        /// on its left. resChar is the result digit currently being written, also counted from the
        /// right.
        /// </summary>
        public string drawAddSub(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row)
        {
            var d = "";

            int dCount = 0;

            if (isSub)
            {
                // For subtraction each carry cell holds a borrow. A one-character borrow gets its
                // own <Q> box, and a longer one is written inline.
                foreach (string str in carry)
                {
                    if (str == "")
                    {
                        // An empty cell in the last carry position moves dCount to the final
                        // column of l1. The counter is reset to 0 after the loop, so this affects
                        // only the highlight comparisons that follow within the loop.
                        if (dCount == (carry.Count - 1))
                        {
                            dCount = l1.Count - 1;
                        }
                        d = "<Q> <q>" + d;
                    }
                    else if ((resChar + 1) == dCount)
                    {
                        if (str.Length == 1)
                        {
                            // The "<B>2<b>" prefix is emitted only once per carry row. Later cells
                            // check whether it is already present.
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
                foreach (string str in carry)
                {
                    if (str == "")
                    {
                        if (dCount == (carry.Count - 1))
                        {
                            dCount = l1.Count - 1;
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
            if (isSub)
            {
                d = d + "<Q><N>";
            }
            else
            {
                d = d + "<N> ";
            }

            string str3 = "";
            foreach (string str4 in l1)
            {
                // l1 is indexed by the same counter as carry, so carry must have at least as many
                // entries as l1. When xout is set, a top digit with a non-empty carry or borrow
                // above it is crossed out with <X>.
                if (Convert.ToString(carry[dCount]) != "")
                {
                    if (xout)
                    {
                        str3 = "<X>" + Convert.ToString(l1[dCount]) + "<x>" + str3;
                    }
                    else
                    {
                        str3 = Convert.ToString(l1[dCount]) + str3;
                    }
                }
                else
                {
                    str3 = Convert.ToString(l1[dCount]) + str3;
                }
                if (dCount == decimalInt)
                {
                    str3 = "." + str3;
                }
                dCount++;
            }
            if (isSub)
            {
                str3 = " " + str3;
            }
            // num2 counts the digits that are actually filled in the bottom number. It sets how
            // many spaces follow the operator sign so that the shorter number is right-aligned
            // under l1.
            int num2 = 0;
            foreach (string digit in l2)
            {
                if (digit != "")
                {
                    num2++;
                }
            }
            d = d + str3 + "<n>";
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
                d = d + "PLUS";
            }
            if (count == 0)
            {
                for (dCount = 1; dCount <= (l1.Count - num2); dCount++)
                {
                    d = d + " ";
                }
            }
            string txt2 = res;
            int length = txt2.Length;
            res = "";
            // The result digit at position resChar from the right is highlighted. The decimal
            // point is inserted with the same right-to-left index as in the operand rows.
            for (int i = txt2.Length - 1; i >= 0; i--)
            {
                if ((txt2.Length - 1 - i) == resChar)
                {
                    res = "<C><I>-16572022<i>" + txt2[i] + "<c>" + res;
                }
                else
                {
                    res = txt2[i] + res;
                }
                if ((txt2.Length - 1 - i) == decimalInt)
                {
                    res = "." + res;
                }
            }
            // Subtraction rows carry one extra leading column for the borrow boxes, so the result
            // gets a matching space and its length is counted one higher for padding.
            if (isSub)
            {
                length++;
                res = " " + res;
            }
            txt2 = res;
            if (txt2 == "")
            {
                txt2 = " ";
            }
            str3 = "";
            int num5 = 0;
            foreach (string digit in l2)
            {
                str3 = digit + str3;
                if (num5 == decimalInt)
                {
                    if (!noDecimalPoint)
                    {
                        str3 = "." + str3;
                    }
                }
                num5++;
            }
            if (count == 0)
            {
                for (int i = 0; i <= (l1.Count - length); i++)
                {
                    txt2 = " " + txt2;
                }
            }
            else
            {
                for (int i = 1; i <= ((l1.Count - length) - row); i++)
                {
                    txt2 = " " + txt2;
                }
            }
            if (count == 0)
            {
                d = d + str3 + "<u><n><N>" + txt2 + "<n>";
            }
            else
            {
                string str6 = "";
                for (int i = 1; i <= row; i++)
                {
                    str6 = str6 + " ";
                }
                d = d + "<u><n><N>" + txt2 + str6 + "<n>";
                d = d.Replace("<N><U><u><n>", "");
            }
            // A "V" anywhere in the assembled text is a placeholder that is shown as a blank.
            d = d.Replace("V", " ");

            count++;
            // For addition the whole drawing is wrapped in <Q>...<q>. For subtraction the boxes
            // opened in the borrow row are followed only by the closing <q> here.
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
        /// The shorter overloads default to addition, no separate partial results, a decimal point
        /// allowed, and row 0.
        /// </summary>
        public string drawAddSub(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt)
        {
            return this.drawAddSub(l1, l2, carry, res, xout, resChar, decimalInt, false, null, false, 0);
        }
        public string drawAddSub(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub)
        {
            return this.drawAddSub(l1, l2, carry, res, xout, resChar, decimalInt, isSub, null, false, 0);
        }
        public string drawAddSub(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray)
        {
            return this.drawAddSub(l1, l2, carry, res, xout, resChar, decimalInt, isSub, resultArray, false, 0);
        }
        public string drawAddSub(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint)
        {
            return this.drawAddSub(l1, l2, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, 0);
        }

        /// <summary>
        /// This draws a multiplication with a carry row, the two factors, one row per partial
        /// product in resultArray, and the final answer. Unlike drawAddSub, the rows are read left
        /// to right in list order. A null resultArray is treated as an empty list.
        /// </summary>
        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row, string answer)
        {
            string str = "";
            string str2 = "";
            string txt = null;
            for (int i = 0; i <= (carry.Count - 1); i++)
            {
                txt = Convert.ToString(carry[i]);
                if (txt == "")
                {
                    str2 = str2 + " ";
                    // A column of l1 that holds "." gets an extra space in the carry row, so the
                    // carries stay over their digits past the decimal point.
                    if (((i < l1.Count) && (Convert.ToString(l1[i]) == ".")) && (Convert.ToString(l1[i]) != ""))
                    {
                        str2 = str2 + " ";
                    }
                }
                else
                {
                    str2 = str2 + txt;
                    if (((i < l1.Count) && (Convert.ToString(l1[i]) == ".")) && (Convert.ToString(l1[i]) != ""))
                    {
                        str2 = str2 + " ";
                    }
                }
            }
            str2 = str2.Replace("<b><B>", "");
            str = str + "<Q>" + str2 + "<N> ";
            str2 = "";
            for (int j = 0; j <= (l1.Count - 1); j++)
            {
                txt = Convert.ToString(l1[j]);
                if (txt == "")
                {
                    str2 = str2 + " ";
                }
                else
                {
                    str2 = str2 + txt;
                }
            }
            str = str + str2 + "<n><N><U>x";
            str2 = "";
            for (int k = 0; k <= (l2.Count - 1); k++)
            {
                txt = Convert.ToString(l2[k]);
                if (txt == "")
                {
                    str2 = str2 + " ";
                }
                else
                {
                    str2 = str2 + txt;
                }
            }
            str = str + str2 + "<u><n>";
            if (resultArray == null)
            {
                resultArray = new ArrayList();
            }
            int num5 = 0;
            foreach (string txt2 in resultArray)
            {
                string str3 = "";
                // When an answer is given, the last partial product is underlined to separate it
                // from the sum below it.
                if ((answer != "") && (num5 == (resultArray.Count - 1)))
                {
                    str3 = str3 + "<N><U>";
                }
                else
                {
                    str3 = str3 + "<N>";
                }
                // When the problem contains a decimal, every partial-product row starts with a
                // hidden "." mark instead of a space so that the columns line up with decimal
                // rows.
                if (cPolyTxt.hasDecimal())
                {
                    str3 = str3 + "<B>.<b>";
                }
                else
                {
                    str3 = str3 + " ";
                }
                string str4 = "";
                // Partial product number num5 is right-aligned to l1 and then shifted num5 places
                // to the left, with trailing spaces standing in for the zeros of the place value.
                for (int m = 1; m <= ((l1.Count - txt2.Length) - num5); m++)
                {
                    str4 = str4 + " ";
                }
                str3 = str3 + str4;
                if (txt2 != "")
                {
                    str3 = str3 + txt2;
                }
                str4 = "";
                for (int n = 1; n <= num5; n++)
                {
                    str4 = str4 + " ";
                }
                if (str4 != "")
                {
                    if (txt2 == "")
                    {
                        str3 = str3 + str4;
                    }
                    else
                    {
                        str3 = str3 + str4;
                    }
                }
                if ((answer != "") && (num5 == (resultArray.Count - 1)))
                {
                    str = str + str3 + "<u><n>";
                }
                else
                {
                    str = str + str3 + "<n>";
                }
                num5++;
            }
            string str6 = "";
            for (int i = 1; i <= (l1.Count - answer.Length); i++)
            {
                str6 = str6 + " ";
            }
            str6 = str6 + " ";
            str2 = "";
            // Adjacent <b><B> pairs are removed so that neighbouring bold runs join into one.
            str = str.Replace("<b><B>", "");
            return (str + "<N>" + str6 + answer + "<n>" + str2 + "<q>");
        }

        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt)
        {
            return this.drawMult(l1, l2, carry, res, xout, resChar, decimalInt, false, null, false, 0, "");
        }
        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub)
        {
            return this.drawMult(l1, l2, carry, res, xout, resChar, decimalInt, isSub, null, false, 0, "");
        }
        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray)
        {
            return this.drawMult(l1, l2, carry, res, xout, resChar, decimalInt, isSub, resultArray, false, 0, "");
        }
        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint)
        {
            return this.drawMult(l1, l2, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, 0, "");
        }
        public string drawMult(ArrayList l1, ArrayList l2, ArrayList carry, string res, bool xout, int resChar, int decimalInt, bool isSub, ArrayList resultArray, bool noDecimalPoint, int row)
        {
            return this.drawMult(l1, l2, carry, res, xout, resChar, decimalInt, isSub, resultArray, noDecimalPoint, row, "");
        }
        /// <summary>
        /// The var argument is not used. The limit form is simply the general simplification.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            StepHolder h = new StepHolder();
            h.merge(this.simplify());
            return h;
        }
        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return this.simplifyForLimit(var);
        }
        /// <summary>
        /// Front-end estimation applies only to pure numeric expressions with no fractions or
        /// variables. Each term is rounded in turn, and after each rounding a step shows the
        /// rounded prefix followed by the untouched remaining terms.
        /// </summary>
        public StepHolder estimate()
        {
            StepHolder holder = new StepHolder();
            string outPoly = "";
            string str2;
            string original = this.cPolyTxt.str;
            if (!(this.cPolyTxt.hasFraction || this.cPolyTxt.hasVariable()))
            {
                int num = 0;
                foreach (ExprStr str3 in this.cPolyTxt.getExprAll())
                {
                    double test;
                    string oper = str3.oper;
                    if (((oper == "*") || (oper == "/")))
                    {
                        test = System.Convert.ToDouble(str3.removeFrontOper());
                    }
                    else
                    {
                        test = System.Convert.ToDouble(str3.str);
                    }
                    if ((test >= 1) || (test <= -1))
                    {
                        // x is the place value of the term's leading digit. For example, 347 has
                        // three digits, so x=100, and 47 gives x=10.
                        double x = Math.Pow(10.0, System.Convert.ToDouble(System.Convert.ToString(Math.Abs(Math.Round(test))).Length - 1));
                        // num keeps the widest place value seen so far as a string length: 1 for
                        // units, 2 for tens. Later small terms use it to decide whether to drop
                        // their decimals.
                        if (System.Convert.ToString(x).Length > num)
                        {
                            num = System.Convert.ToString(x).Length;
                        }
                        // Terms past 100 round to the nearest half of their leading place, so 347
                        // becomes round(6.94)*100/2 = 350. Smaller terms round to the leading
                        // place, so 47 becomes 50. Midpoints round away from zero.
                        if ((test > 100.0) || (test < -100.0))
                        {
                            str2 = System.Convert.ToString(Convert.ToDouble((Math.Round((2.0 * test) / x, System.MidpointRounding.AwayFromZero) * x) / 2.0));
                        }
                        else
                        {
                            str2 = System.Convert.ToString(Convert.ToDouble(Math.Round(test / x, System.MidpointRounding.AwayFromZero) * x));
                        }
                    }
                    else
                    {
                        // For a term with magnitude below 1, decimals is one more than its count
                        // of leading zeros after the point. So 0.034 rounds at 2 places to 0.03,
                        // which keeps its first significant digit.
                        int decimals = 1;
                        for (int i = 0; i < str3.countDecimalPlaces; i++)
                        {
                            if (str3.getDecimalPortion.ToCharArray()[i] != '0')
                            {
                                break;
                            }
                            decimals++;
                        }
                        // Once an earlier term reached the tens place, a small added or subtracted
                        // term rounds to a whole number. For example, 23+0.4 becomes 20+0. This is
                        // skipped for * and /, where rounding a factor to 0 would change the
                        // result.
                        if ((num > 1) && ((oper == "+") || (oper == "-")))
                        {
                            str2 = System.Convert.ToString(Convert.ToDouble(Math.Round(test, 0, System.MidpointRounding.AwayFromZero)));
                        }
                        else
                        {
                            str2 = System.Convert.ToString(Convert.ToDouble(Math.Round(test, decimals, System.MidpointRounding.AwayFromZero)));
                        }
                    }
                    // A subtracted term that rounds to a negative value is written with its own
                    // sign, so the expression does not get a double "--".
                    if (oper == "-" && Convert.ToDouble(str2) < 0.0)
                    {
                        outPoly += Convert.ToString(Convert.ToDouble(str2));
                    }
                    else
                    {
                        outPoly += oper + str2;
                    }
                    holder.add(outPoly + this.cPolyTxt.getRemainingExpr(str3), "Round #" + str3.str + "# to #" + str2 + "#.");
                }
            }
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            holder.merge(this.simplify());
            // Any leading "+" left from simplifying is trimmed before the approximation is shown.
            holder.add(original + "APPROX" + holder.last.TrimStart(new char[] { '+' }), "The approximate value of #" + original + "# found by front end estimation.");
            return holder;
        }
        /// <summary>
        /// Each term's limit is evaluated separately. startPoly and endPoly are set before each
        /// merge, so the term's steps are shown between the terms already evaluated and those still
        /// remaining.
        /// </summary>
        public StepHolder evaluateEachExpr(string lim, string var)
        {
            StepHolder holder = new StepHolder();
            StepHolder p = null;
            string str = "";
            foreach (ExprStr str2 in this.cPolyTxt.getExprAll())
            {
                ExprOper oper = new ExprOper(str2.str, this.probInfo);
                p = oper.evaluateLimit(lim, var);
                holder.startPoly = str;
                holder.endPoly = this.cPolyTxt.getRemainingExpr(str2);
                // A term whose evaluation produces no steps is carried over unchanged so that the
                // running prefix stays complete.
                if (p.last != "")
                {
                    holder.merge(p, null, null, false);
                    str = str + p.last;
                }
                else
                {
                    str = str + str2.str;
                }
            }
            // cPolyTxt is replaced only when some term produced steps, so an expression with
            // nothing to evaluate is left as it was.
            if (holder.last != "")
            {
                this.cPolyTxt = holder.toPolyStr();
            }
            return holder;
        }
    }
}
