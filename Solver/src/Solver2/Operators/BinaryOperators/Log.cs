/*
 * Represents a logarithm in the expression tree, with the base as the left child and the argument
 * as the right child, and supplies the rules for rewriting it. The constructor decides whether the
 * base must be printed and marks the node Undefined when the argument approximates to zero or a
 * negative number. SimplifyStep wraps SimplifyStepInternal, which tries exact or numeric
 * evaluation first, then an optional change to base ten, then a fixed chain of expansion rules,
 * then cancellation with a matching exponentiation, and finally the generic binary-operation
 * simplification. Every rule returns an error node when it does not apply, so callers test Error
 * and move on to the next rule. LogExpand runs a fixed pipeline of these rules over a parsed
 * solver-format string to build step-by-step output. Most renderers print ln when the base is e
 * and hidden, and otherwise log with the base shown only when ShowBase is set.
 */
using Solver;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver2.Parser;
using Solver2._0;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Solver2.Operators.BinaryOperators
{
    /// <summary>
    /// Left child is the logN base, right child is the argument.
    /// </summary>
    internal class Log : BinaryOperation
    {
        /// <summary>
        /// Level above this for associativity
        /// </summary>
        internal readonly bool BaseParen, ArgumentParen, ShowBase;

        internal Node Base { get { return LeftChild; } }

        internal Node Argument { get { return RightChild; } }

        /// <summary>
        /// The showBase flag is only a request: FixSyntax forces it to true for any base other than
        /// 10 or e. The Undefined checks use a double approximation of the argument, so an argument
        /// that simplifies numerically to zero or below is caught at construction time.
        /// </summary>
        internal Log(Node baseNode, Node argument, bool showBase = false, Node stepParent = null, Explanation explanation = null)
            : base(baseNode, argument, stepParent, explanation)
        {
            // Example: a base of 2 with showBase false ends up with ShowBase true, while base 10
            // or e keeps whatever the caller passed.
            FixSyntax(baseNode, argument, ref showBase);
            ShowBase = showBase;
            //check if we are taking the log of 0
            if (Argument.MakeDoubleApproximation() == (double)0)
            {
                // CheckIfUndefined reads this Status. The wording of the explanation depends only
                // on whether the base prints as e.
                Status = StatusEnum.Undefined;
                if (Base.ToString() != "e")
                {
                    UndefinedExplanation = new Explanation("The logarithm of zero is undefined.");
                }
                else
                {
                    UndefinedExplanation = new Explanation("The natural logarithm of zero is undefined.");
                }
            }
            // A negative approximation such as -3 gets the same Undefined status with a
            // negative-number explanation; a value cannot pass both this check and the zero check.
            if (Argument.MakeDoubleApproximation() < (double)0)
            {
                Status = StatusEnum.Undefined;
                if (Base.ToString() != "e")
                {
                    UndefinedExplanation = new Explanation("The logarithm of a negative number is undefined.");
                }
                else 
                {
                    UndefinedExplanation = new Explanation("The natural logarithm of a negative number is undefined.");
                }
            }
        }

        /// <summary>
        /// Bases 10 and e are the only ones with a base-free notation (log and ln), so every other
        /// base must be printed to keep the output unambiguous.
        /// </summary>
        private static void FixSyntax(Node baseNode, Node argument, ref bool showBase)
        {
            if (!baseNode.Equals(new RationalNumber(10)) && !baseNode.Equals(Constant.E))
            {
                showBase = true;
            }
        }

        /// <summary>
        /// Combines the type, the base-class hash and both paren flags, the same data Equals
        /// compares, so logs that are equal also hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return MakeHash(typeof(Log), base.GetHashCode(), BaseParen, ArgumentParen);
        }

        /// <summary>
        /// The base-class comparison must succeed first; after that only the two paren flags are
        /// compared, and ShowBase plays no part in equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            Log asLog = obj as Log;
            if (asLog != null && ArgumentParen.Equals(asLog.ArgumentParen) && BaseParen.Equals(asLog.BaseParen))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These paren overrides let the generic binary-operation code decide whether to bracket
        /// each child.
        /// </summary>
        internal override bool GetLeftChildParen()
        {
            return BaseParen;
        }

        internal override bool GetRightChildParen()
        {
            return ArgumentParen;
        }

        /// <summary>
        /// Always returns an error Log, so any caller asking for this retraction has to check
        /// Error.
        /// </summary>
        internal override BinaryOperation GetRetractionFixLeft()
        {
            return MakeError(new Explanation("Logarithm with a fixed left operand does not have a retraction."));
        }

        /// <summary>
        /// Wraps this log as the exponent of its own base, b^(log[b](x)), the form that undoes the
        /// logarithm and gives back x.
        /// </summary>
        internal override BinaryOperation GetRetractionFixRight()
        {
            return new Exponentiation(LeftChild, this);
        }

        internal override Node Clone()
        {
            // Children are cloned, this node becomes the step parent, and the failed-attempts set
            // is copied into a new HashSet so the clone skips options that already failed here,
            // while failures the clone records later are not added to this node's set.
            return new Log(LeftChild.Clone(), RightChild.Clone(), ShowBase, this, Explanation) { failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts) };
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // Builds a fresh log with default flags. FixSyntax still forces the base to be shown
            // for any base other than 10 or e.
            return new Log(lhn, rhn);
        }

        /// <summary>
        /// The numeric path is tried before the exact rules, so an argument with decimal digits is
        /// computed as a number rather than matched to powers. The exact rules are log_b(b) = 1,
        /// log_b(1) = 0 and a shared power base.
        /// </summary>
        internal override Node Evaluate(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            // basen is the argument as a rational. The numeric branch runs only when it has
            // decimal digits, e.g. log[2](2.5); integer or fractional arguments fall through to
            // the exact rules below.
            RationalNumber basen = Argument as RationalNumber;
            //if the argument is a number with decimal digits,
            if (basen != null && basen.DecimalDigits > 0)
            {
                //if the base is a number, evaluate numerically
                if (Base is RationalNumber)
                {
                    return EvaluateRationals();
                } else
                {
                    Constant baseAsConstant = Base as Constant;
                    //if the base is a constant, convert the constant to a number, and then evaluate numerically.
                    if (baseAsConstant!=null)
                    {
                        // Apply swaps the constant base for its rational approximation, e.g.
                        // ln(2.5) becomes a log with a numeric base, and EvaluateRationals then
                        // computes it. A base that is neither rational nor constant falls through.
                        return ((Log)Apply(baseAsConstant, (Constant x) => x.MakeRationalNumber())).EvaluateRationals();
                    }
                }
            }
            //handle basics after trying to compute a finite value
            Node simple = base.Evaluate(so);
            // A null result means the generic evaluation did not apply, so the log-specific rules
            // below are tried.
            if (simple!=null)
            {
                return simple;
            }
            // Any log whose argument equals its base is 1, e.g. log[7](7) or ln(e); the second
            // explanation is used only for e.
            if (Argument.Equals(Base))
    
            {
                RationalNumber toReturn = RationalNumber.One;
                if (!Argument.Equals(Constant.E))
                {
                    toReturn.SkipIntermediateSteps(this, new Explanation("Logarithm base {0} of {1} is {2}.", Base, Argument, toReturn));
                }
                else
                {
                    toReturn.SkipIntermediateSteps(this, new Explanation("The natural logarithm of {0} is {1}.", Argument, toReturn));
                }
                return toReturn;
            }
            // Any log of 1 is 0, whatever the base.
            if (Argument.Equals(RationalNumber.One))
            {
                RationalNumber toReturn = RationalNumber.Zero;
                if (!Argument.Equals(new RationalNumber(10)) && !Argument.Equals(Constant.E) && Base.ToString() != "e")
                {
                    toReturn.SkipIntermediateSteps(this, new Explanation("Logarithm base {0} of {1} is {2}.", Base, Argument, toReturn));
                }
                else
                {
                    toReturn.SkipIntermediateSteps(this, new Explanation("The natural logarithm of {0} is {1}.", Argument, toReturn));
                }
                return toReturn;

            }
            // Both operands are rewritten as powers, and an error from either one is returned as
            // is. The rule below needs both to end up with the same power base.
            Exponentiation baseasexp = Base.WriteAsExponentiationForLogCalc();
            if (baseasexp.Error)
            {
                return baseasexp;
            }
            Exponentiation argasexp = Argument.WriteAsExponentiationForLogCalc();
            if (argasexp.Error)
            {
                return argasexp;
            }
            // With a shared base, log equals the argument exponent over the base exponent. If 4 is
            // written as 2^2 and 8 as 2^3, log[4](8) gives the fraction 3/2.
            if (baseasexp.Base.Equals(argasexp.Base))
            {
                // In detail mode a chain of equalities is built, each one naming the previous as
                // its step parent: set the log to x, switch to exponential form, rewrite with
                // equal bases, equate the exponents, then solve for x.
                if (so.ShowLogDetail)
                {
                    Variable x = new Variable("x"), y = new Variable("y"), b = new Variable("b");
                    Node eq1 = new Equality(this, x, null, new Explanation("Rewrite as an equation."));
                    Node eq2 = new Equality(new Exponentiation(Base, x), Argument, eq1, new Explanation("Rewrite {0} in exponential form using the definition of a logarithm. If {1} and {2} are positive real numbers and {3} does not equal {4}, then {5} is equivalent to {6}.", eq1, x, b, b, 1, new Equality(new Log(b, x), y), new Equality(new Exponentiation(b, y), x)));
                    Node eq3 = null;
                    // When the base exponent is 1 the base is already the common base, so the
                    // power-of-a-power step is skipped and the exponents are equated directly.
                    if (!baseasexp.Exponent.Equals(RationalNumber.One))
                    {
                        Node eq = new Equality(new Exponentiation(baseasexp, x), argasexp, eq2, new Explanation("Create expressions in the equation that all have equal bases."));
                        Node eq4 = new Equality(new Exponentiation(baseasexp.Base, new Multiplication(baseasexp.Exponent, x)), argasexp, eq, new Explanation("Rewrite {0} as {1}.", new Exponentiation(baseasexp, x), new Exponentiation(baseasexp.Base, new Multiplication(baseasexp.Exponent, x))));
                        eq3 = new Equality(new Multiplication(baseasexp.Exponent, x), argasexp.Exponent, eq4, new Explanation("Since the bases are the same, then two expressions are only equal if the exponents are also equal."));
                    }
                    else
                    {
                        Node eq5 = new Equality(new Exponentiation(Base, x), argasexp, eq2, new Explanation("Create equivalent expressions in the equation that all have equal bases."));
                        eq3 = new Equality(x, argasexp.Exponent, eq5, new Explanation("Since the bases are the same, the two expressions are only equal if the exponents are also equal."));
                    }
                    // The answer is computed the same way as in the plain path: the fraction is
                    // simplified step by step until no step applies, then normalised by
                    // SortAndEliminateNegatives if it is still a fraction.
                    Node dex = new Fraction(argasexp.Exponent, baseasexp.Exponent).ApplyCompletely((Fraction frac) => frac.SimplifyStep());
                    Fraction d = dex as Fraction;
                    if (d != null)
                    {
                        dex = d.SortAndEliminateNegatives(so);
                    }

                    Node eqd = new Equality(x, dex, eq3, new Explanation("Solve for {0}.", x));
                    // The answer is re-rooted under the final equation, and MakeMoreDetail hangs
                    // the whole derivation beneath this log, so the steps read from the log down
                    // to the value.
                    dex = dex.SkipIntermediateSteps(eqd, new Explanation("The variable {0} is equal to {1}.", x,dex));
                    return dex.MakeMoreDetail(this, new Explanation("Logarithm base {0} of {1} is {2}.", Base, Argument, dex));

                }
                // Without detail, the same simplified fraction is attached to this log as a single
                // step.
                Node dex2 = new Fraction(argasexp.Exponent, baseasexp.Exponent).ApplyCompletely((Fraction x) => x.SimplifyStep());
                Fraction d2 = dex2 as Fraction;
                if (d2!=null)
                {
                    dex2 = d2.SortAndEliminateNegatives(so);
                }
                dex2 = dex2.SkipIntermediateSteps(this, new Explanation("Logarithm base {0} of {1} is {2}.", Base, Argument, dex2));
                return dex2;
            }
            // Operands with no shared power base end in an error, which makes SimplifyStepInternal
            // try its other rules.
            return Node.MakeError(new Explanation("Could not evaluate {0}", this));
        }

        /// <summary>
        /// Expands log_b(p*q) into log_b(p) + log_b(q). Each factor is passed through
        /// InsertBinOpAndInverseRight with its own log, FactorBaseLeft regroups the product, and
        /// ApplySectionRight then cancels the outer log against the resulting exponentiation, which
        /// leaves the sum.
        /// </summary>
        internal Addition DistributeBaseLeft()
        {
            Multiplication rightMult = RightChild as Multiplication;
            if (rightMult == null)
            {
                return Addition.MakeError(new Explanation("Log only distributes left over multiplication."));
            }
            // A leading negative on the first factor would create the log of a negative number.
            // Negating both factors keeps the product unchanged, e.g. (-2)*x becomes 2*(-x), but a
            // bare -1 factor is refused.
            if (rightMult.LeftChild.HasLeadingNegative())
            {
                if (rightMult.LeftChild.Equals(RationalNumber.NegativeOne))
                {
                    return Addition.MakeError(new Explanation("Don't rewrite as 2 logs where one is undefined."));
                } else
                {
                    rightMult = (Multiplication)rightMult.ReplaceLeft(rightMult.LeftChild.Negate());
                    rightMult = (Multiplication)rightMult.ReplaceRight(rightMult.RightChild.Negate());
                }
            }
            Log leftLog = new Log(LeftChild, rightMult.LeftChild);
            rightMult = (Multiplication)rightMult.ReplaceLeft(rightMult.LeftChild.InsertBinOpAndInverseRight(leftLog));
            Log rightLog = new Log(LeftChild, rightMult.RightChild);
            rightMult = (Multiplication)rightMult.ReplaceRight(rightMult.RightChild.InsertBinOpAndInverseRight(rightLog));
            // ApplySectionRight refuses bases other than e, pi, variables and positive rationals
            // other than 1; its error is converted into an Addition error here.
            Node replaced = ((Log)ReplaceRight(rightMult.FactorBaseLeft())).ApplySectionRight();
            if (replaced.Error)
            {
                return Addition.MakeError(replaced.Explanation);
            }
            replaced = replaced.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, replaced));
            // The cast assumes the cancelled form is a sum, which is what splitting a product
            // produces.
            return (Addition)replaced;
        }

        /// <summary>
        /// Same technique as DistributeBaseLeft for a quotient, expanding log_b(p/q) into a
        /// difference of logs, but without the leading-negative handling.
        /// </summary>
        internal Addition DistributeBaseLeftFraction()
        {
            Fraction rightFrac = RightChild as Fraction;
            if (rightFrac == null)
            {
                return Addition.MakeError(new Explanation("Log only distributes left over division."));
            }
            Log leftLog = new Log(LeftChild, rightFrac.LeftChild);
            rightFrac = (Fraction)rightFrac.ReplaceLeft(rightFrac.LeftChild.InsertBinOpAndInverseRight(leftLog));
            Log rightLog = new Log(LeftChild, rightFrac.RightChild);
            rightFrac = (Fraction)rightFrac.ReplaceRight(rightFrac.RightChild.InsertBinOpAndInverseRight(rightLog));
            Node replaced = ((Log)ReplaceRight(rightFrac.FactorBaseLeft())).ApplySectionRight();
            replaced = replaced.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, replaced));
            return (Addition)replaced;
        }
       
        /// <summary>
        /// Moves the exponent of the argument in front: log[2](x^3) becomes 3*log[2](x). Only the
        /// shape of the argument is checked; the base is not.
        /// </summary>
        internal Multiplication PullExponentOutOfLog()
        {
            Exponentiation argExp = Argument as Exponentiation;
            if (argExp == null)
            {
                return Multiplication.MakeError(new Explanation("log[b](c^a) => a*log[b]c only with exponents"));
            }
            Multiplication toReturn = new Multiplication(argExp.Exponent, new Log(Base, argExp.Base));
            return (Multiplication)toReturn.SkipIntermediateSteps(this, new Explanation("Expand {0} by moving {1} outside the logarithm.", this, toReturn.LeftChild));
        }

        /// <summary>
        /// Cancels log_b(b^y) to y, e.g. log[2](2^5) gives 5. The base must be e, pi, a variable or
        /// a positive rational other than 1, so log[1](1^5) and log[-2]((-2)^3) are rejected.
        /// </summary>
        internal Node ApplySectionRight()
        {
            RationalNumber lCrat = LeftChild as RationalNumber;
            if (!LeftChild.Equals(Constant.E) && !LeftChild.Equals(Constant.Pi) && !(LeftChild is Variable))
            {
                if (lCrat==null || !lCrat.IsPositive() ||lCrat.Equals(RationalNumber.One))
                {
                    return Node.MakeError(new Explanation("Cancelling log and exp is currently defined for these bases: variables, e, Pi, positive numbers besides 1."));
                }
            }
            Exponentiation expRight = RightChild as Exponentiation;
            if (expRight == null)
            {
                return Node.MakeError(new Explanation("The right inverse of logarithm is exponentiation"));
            }
            if (!LeftChild.Equals(expRight.Base))
            {
                return Node.MakeError(new Explanation("Log and exponentiation cancel only when they have the same base"));
            }
            Node replacement = expRight.Exponent;
            return replacement.SkipIntermediateSteps(this, new Explanation("When the base of a logarithm and the base of the exponent are the same, the result is the exponent of argument."));
        }

        /// <summary>
        /// The error log has variable children named "error" and carries the explanation, so
        /// callers can test Error and read why the rule failed.
        /// </summary>
        internal static Log MakeError(Explanation expl)
        {
            return new Log(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        }

        /// <summary>
        /// Computes the value with Math.Log(argument, base) in double precision and converts it to
        /// decimal, e.g. log[2](8) gives 3. The base must be positive and not 1 and the argument
        /// positive, because Math.Log returns NaN for those inputs.
        /// </summary>
        internal override RationalNumber EvaluateRationals()
        {
            RationalNumber leftRational = LeftChild as RationalNumber;
            RationalNumber rightRational = RightChild as RationalNumber;
            if (leftRational == null)
            {
                return RationalNumber.MakeError(new Explanation("Log.EvaluateRationals cannot evaluate with LeftChild {0}.", LeftChild));
            }
            if (rightRational == null)
            {
                return RationalNumber.MakeError(new Explanation("Log.EvaluateRationals cannot evaluate with RightChild {0}.", RightChild));
            }
            if (leftRational.IsNonPositive() || leftRational.Equals(RationalNumber.One))
            {
                return RationalNumber.MakeError(new Explanation("Log.EvaluateRationals currently only supports positive bases not equal to one."));
            }
            if (rightRational.IsNonPositive())
            {
                return RationalNumber.MakeError(new Explanation("Log.EvaluateRationals currently only supports positive indices."));
            }
            RationalNumber calculated = new RationalNumber((decimal)Math.Log((double)rightRational.Value, (double)leftRational.Value));
            Explanation finalExplanation = new Explanation("Log base {0} of {1} is {2}.", leftRational, rightRational, calculated);
            return (RationalNumber)calculated.SkipIntermediateSteps(this, finalExplanation);
        }

        /// <summary>
        /// Rewrites log_b(b^y) as y*log_b(b) and simplifies the result straight away. Evaluate's
        /// log_b(b) = 1 rule is the one that can reduce the product to y.
        /// </summary>
        internal Node CancelWithExponentiation()
        {
            Exponentiation rightExp = RightChild as Exponentiation;
            if (rightExp == null)
            {
                return Node.MakeError(new Explanation("Right node is not exponentiation."));
            }
            if (!rightExp.Base.Equals(Base))
            {
                return Node.MakeError(new Explanation("Bases do not match."));
            }
            Node replacement = new Multiplication(rightExp.Exponent, new Log(Base, rightExp.Base))
                .SkipIntermediateSteps(this, new Explanation("Use logarithm rules to move {0} out of the exponent.", rightExp.Exponent))
                .Simplify(null, 0);
            return replacement;
        }

        /// <summary>
        /// The return convention is inverted: an Undefined log is returned when the log is
        /// undefined, and an error means it is defined. The argument is simplified repeatedly and
        /// the log rebuilt through Apply, so the constructor re-runs its zero and negative checks,
        /// e.g. log(2-2) becomes log(0).
        /// </summary>
        internal Log CheckIfUndefined()
        {
            if (Status == StatusEnum.Undefined)
            {
                return this;
            }
            SimplifyOptions so = new SimplifyOptions();
            Log replacement = (Log)Apply(Argument, x => x.SimplifyRepeatedly(so));
            if (replacement.Status == StatusEnum.Undefined)
            {
                return replacement;
            }
            return MakeError(new Explanation("Logarithm is defined."));
        }

        /// <summary>
        /// Yields no matches, so pattern matching never binds a log node.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            yield break;
        }

        /// <summary>
        /// Always returns an error; numeric values come from EvaluateRationals instead.
        /// </summary>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            return RationalNumber.MakeError(new Explanation("Not implemented"));
        }

        /// <summary>
        /// Examples: ln(x) for base e, log(x) for base 10, log[2](x) for a base that is shown.
        /// </summary>
        public override string ToString()
        {
            string name = Base.Equals(Constant.E) && !ShowBase ? "ln" : "log";
            string showBase = ShowBase ? "[" + Base + "]" : "";
            string toReturn = name + showBase + "(" + Argument + ")";
            return toReturn;
        }

        /// <summary>
        /// A shown base becomes an AsciiMath subscript, e.g. log_(2)(x).
        /// </summary>
        public override string ToAsciiMath()
        {
            string name = Base.Equals(Constant.E) && !ShowBase ? "ln" : "log";
            string showBase = ShowBase ? "_(" + Base.ToAsciiMath() + ")" : "";
            string toReturn = name + showBase + "(" + Argument.ToAsciiMath() + ")";
            return toReturn;
        }

        /// <summary>
        /// A shown base gives prose such as "log base 2 of x". Without it the result is "ln x" or
        /// "log x", and with ArgumentParen set it is "ln(x)" with no space.
        /// </summary>
        public override string ToSeoText(SeoTextOptions options)
        {
            string argString = Argument.ToSeoText(options);
            if (ShowBase)
            {
                string baseString = Base.ToSeoText(options);
                if (BaseParen)
                {
                    baseString = "(" + baseString + ")";
                }
                if (ArgumentParen)
                {
                    argString = "(" + argString + ")";
                }
                return "log base " + baseString + " of " + argString;
            }
            string name = Base.Equals(Constant.E) && !ShowBase ? "ln" : "log";
            if (ArgumentParen)
            {
                argString = "(" + argString + ")";
            }
            else
            {
                argString = " " + argString;

            }
            return name + argString;
        }

        /// <summary>
        /// The halves are public so the name with its base subscript and the bracketed argument can
        /// also be emitted separately, e.g. \log_{2} followed by \left(x\right).
        /// </summary>
        public override string ToLatex()
        {
            string first = ToLatexFirstHalf(), remaining = ToLatexSecondHalf();
            return first + remaining;
        }

        public string ToLatexFirstHalf()
        {
            string name = Base.Equals(Constant.E) && !ShowBase ? @"\ln" : @"\log";
            string showBase = ShowBase ? "_{" + Base.ToLatex() + "}" : "";
            return name + showBase;
        }

        public string ToLatexSecondHalf()
        {
            return "\\left(" + Argument.ToLatex() + @"\right)";
        }

        /// <summary>
        /// Indents by depth spaces and wraps the operator and the fenced argument in one mrow.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string outerspace = new string(' ', depth);
            string op = GetMathMLOperationString(ci);
            string arg = GetMathMLArgStr(ci);
            string toReturn = outerspace + "<mrow>" + op + "<mfenced>\n" + arg + "</mfenced></mrow>\n";
            return toReturn;
        }

        /// <summary>
        /// A shown base becomes an msub with the name as the main element and the base as the
        /// subscript.
        /// </summary>
        internal string GetMathMLOperationString(CultureInfo ci)
        {
            string ln = Base.Equals(Constant.E) && !ShowBase ? "ln" : "log";

            if (!ShowBase)
            {
                return "<mi>" + ln + "</mi>";
            }
            return "<msub><mi>" + ln + "</mi>" + Base.ToMathML(ci, 0) + "</msub>";
        }

        internal string GetMathMLArgStr(CultureInfo ci)
        {
            return Argument.ToMathML(ci, 0);
        }

        /// <summary>
        /// In solver format only base 10 is left out, so ln is written as log with an explicit e
        /// base. The base has its leading plus removed and is wrapped in corner brackets between
        /// the name and the argument.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            string op = @"log";
            string baseS = Base.Equals(new RationalNumber(10)) ? "" : "「" + RemoveLeadingPlus(Base.ToSolverFormat()) + "」";
            return @"+@" + op + baseS + "(" + Argument.ToSolverFormat() + ")&";
        }

        /// <summary>
        /// When one factor of a product argument is a power of the log's base, the product is split
        /// and that factor's log is cancelled, e.g. log[2](2^3*x) becomes 3*log[2](2) + log[2](x)
        /// before further simplification. Otherwise the product is only split when the argument
        /// contains no variable.
        /// </summary>
        internal Addition DistributeBaseLeftIfNumericArgOrExponentialFactor()
        {
            Multiplication argTimes = Argument as Multiplication;
            if (argTimes != null)
            {
                Exponentiation leftExp = argTimes.LeftChild as Exponentiation;
                if (leftExp!=null && leftExp.Base.Equals(Base))
                {
                    //try to simplify result if possible
                    Addition ret = DistributeBaseLeft();
                    Log retLeft = ret.LeftChild as Log;
                    if (retLeft!=null)
                    {
                        // Only the log built from the exponential factor is cancelled; the other
                        // term is left for later steps.
                        ret = (Addition)ret.Apply(retLeft,l => l.CancelWithExponentiation());
                    }
                    return ret;
                }
                Exponentiation rightExp = argTimes.RightChild as Exponentiation;
                if (rightExp!=null && rightExp.Base.Equals(Base))
                {
                    //try to simplify result if possible
                    Addition ret = DistributeBaseLeft();
                    Log retRight = ret.RightChild as Log;
                    if (retRight!=null)
                    {
                        ret = (Addition)ret.Apply(retRight,l => l.CancelWithExponentiation());
                    }
                    return ret;
                }
            }
            // Any variable anywhere in the argument blocks distribution, so symbolic logs are not
            // expanded by this route.
            if (Argument.Any((Node x)=>x is Variable))
            {
                return Addition.MakeError(new Explanation("Argument is not numeric."));
            }
            return DistributeBaseLeft();
        }

        /// <summary>
        /// The order matters: products are split, then quotients, then radicals become
        /// exponentiations so PullExponentOutOfLog can act on them, then exponents are pulled out
        /// and the remaining logs evaluated. Clean runs with DontCombineLog so the expansion is not
        /// undone. Input that does not parse to a log gives an empty StepHolder.
        /// </summary>
        public static StepHolder LogExpand(string solverFormatString)
        {
            Log target = SolverParser.MakeNode(solverFormatString) as Log;
            if (target != null)
            {
                Node n1 = target.ApplyCompletely((Log x) => x.DistributeBaseLeft());
                Node n2 = n1.ApplyCompletely((Log x) => x.DistributeBaseLeftFraction());
                Node n3 = n2.ApplyCompletely((Radical x) => x.RadicalToExponentiation());
                Node n4 = n3.ApplyCompletely((Log x) => x.PullExponentOutOfLog());
                Node n5 = n4.ApplyCompletely((Log x) => x.Evaluate());
                Node clean = n5.Clean(new SimplifyOptions() { DontCombineLog = true });
                Node replaceevaluations = DifficultyMap.MakeMoreDetail(clean);
                return replaceevaluations.ToStepHolder(false);
            }
            return new StepHolder();
        }

        /// <summary>
        /// Pulls the exponent out only when the argument has no variable, so a power of a variable
        /// stays inside the log on this path.
        /// </summary>
        internal Multiplication PullExponentOutOfLogIfNumericArg()
        {
            if (Argument.Any((Node x)=>x is Variable))
            {
                return Multiplication.MakeError(new Explanation("Argument is not numeric."));
            }
            return PullExponentOutOfLog();
        }

        /// <summary>
        /// Replaces an integer argument with its prime factorization, e.g. log(12) with factors 2,
        /// 2 and 3. A prime argument factors to itself, which is detected by equality and returned
        /// as an error.
        /// </summary>
        internal Log FactorIntegerArg()
        {
            RationalNumber argument = Argument as RationalNumber;
            if (argument == null || !argument.IsInteger())
            {
                return MakeError(new Explanation("Argument is not an integer."));
            }
            Node factorization = argument.PrimeFactorization();
            if  (factorization.Equals(argument))
            {
                return MakeError(new Explanation("Argument is prime."));
            }
            Node r = Apply(argument, x => factorization);
            r = r.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, r));
            return (Log)r;
        }

        /// <summary>
        /// Same factoring as FactorIntegerArg, followed at once by an attempt to split the factored
        /// product or pull out its exponent.
        /// </summary>
        internal Node FactorAndDistributeIntegerArg()
        {
            RationalNumber argument = Argument as RationalNumber;
            if (argument == null || !argument.IsInteger())
            {
                return Addition.MakeError(new Explanation("Argument is not an integer."));
            }
            Node factorization = argument.PrimeFactorization();
            if (factorization.Equals(argument))
            {
                return Addition.MakeError(new Explanation("Argument is prime."));
            }
            Node r = Apply(argument, x => factorization);
            r = r.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, r));
            //factorization for sure contains brackets which is actually the point of this function, try to distribute
            Log rlog = (Log)r;
            // If neither splitting nor exponent pulling applies, the error from
            // PullExponentOutOfLogIfNumericArg is returned, and SimplifyStepInternal then tries
            // FactorIntegerArg on the original log.
            r = rlog.DistributeBaseLeftIfNumericArgOrExponentialFactor();
            if (!r.Error)
            {
                return r;
            }
            return rlog.PullExponentOutOfLogIfNumericArg();
        }

        /// <summary>
        /// Change of base to 10: log[a](x) becomes log(x)/log(a), e.g. log[2](8) becomes
        /// log(8)/log(2). A rational base other than 10 or a variable base passes the guard; base
        /// 10 and constant bases such as e return an error.
        /// </summary>
        internal Node RewriteAsBaseTen()
        {
            RationalNumber br = Base as RationalNumber;
            Variable bv = Base as Variable;
            if (br == null || br.Equals(new RationalNumber(10)))
            {
                //change base only works with a variable base or with a rational base of not ten
                if (bv == null)
                {
                    return Addition.MakeError(new Explanation("Argument must be a number and must not be ten."));
                }
            }
            Log left = new Log(new Variable("a"), new Variable("x"));
            Fraction right = new Fraction(
                new Log(new Variable("b"), new Variable("x")),
                new Log(new Variable("b"), new Variable("a")));
            // The general change-of-base equation is recorded as a step; the numbers 0 and 1 fill
            // placeholders {3} and {4} in the explanation.
            Equality cob = new Equality(left, right, this, new Explanation("The change of base rule can be used if {0} and {1} are greater than {3} and not equal to {4}, and {2} is greater than {3}.", new Variable("a"), new Variable("b"), new Variable("x"), 0, 1));
            // The substituted fraction names the rule equation as its step parent, so the
            // explanation chain goes rule, then substitution, then this log.
            Fraction replacement = new Fraction(new Log((Node)10, Argument), new Log((Node)10, Base), false, false, cob, new Explanation("Substitute in values for the variables in the change of base formula, using {0}.", new Equality(new Variable("b"), new RationalNumber(10))));
            return replacement.MakeMoreDetail(this, new Explanation("Rewrite {0} using the change of base formula.", this));
        }

        /// <summary>
        /// Change of base to e: log[a](x) becomes ln(x)/ln(a). A rational base such as 2 or a
        /// variable base passes the guard; a constant base such as e or pi returns an error.
        /// </summary>
        internal Node RewriteAsLn()
        {
            RationalNumber br = Base as RationalNumber;
            Variable bv = Base as Variable;
            if (br == null || br.Equals(Constant.E))
            {
                //change base only works with a variable base or with a rational base of not e
                if (bv == null)
                {
                    return Addition.MakeError(new Explanation("Argument must be a number and must not be e."));
                }
            }
            Log left = new Log(new Variable("a"), new Variable("x"));
            Fraction right = new Fraction(
                new Log(new Variable("b"), new Variable("x")),
                new Log(new Variable("b"), new Variable("a")));
            Equality cob = new Equality(left, right, this, new Explanation("The change of base rule can be used if {0} and {1} are greater than 0 and not equal to 1, and {2} is greater than 0.", new Variable("a"), new Variable("b"), new Variable("x")));
            Fraction replacement = new Fraction(new Log(Constant.E, Argument), new Log(Constant.E, Base), false, false, cob, new Explanation("Substitute in values for the variables in the change of base formula, using {0}.", new Equality(new Variable("b"), Constant.E)));
            return replacement.MakeMoreDetail(this, new Explanation("Rewrite {0} using the change of base formula.", this));
        }
        /// <summary>
        /// A fraction argument in the field of fractions becomes a multiplication. Otherwise the
        /// only case handled is a denominator that is a power of the log's base, which is rewritten
        /// as a power with the exponent moved, and every other fraction is refused.
        /// </summary>
        internal Log RewriteFractionalArg()
        {
            Fraction fracArg = Argument as Fraction;
            if (fracArg == null)
            {
                return MakeError(new Explanation("Argument is not in field of fractions."));
            }
            if (fracArg.IsInFieldOfFractions())
            {
                return (Log)Apply(fracArg, x => x.ToMultiplication());
            }
            else //argument could be a^n/a^m
            {
                Exponentiation denExp = fracArg.Denominator as Exponentiation;
                if (denExp != null && denExp.Base.Equals(Base))
                {
                    // A numerator of 1 leaves only the reciprocal of the base power, which is
                    // rewritten as a single exponentiation.
                    if (fracArg.Numerator.Equals(RationalNumber.One))
                    {
                        return (Log)Apply(fracArg, x => x.WriteAsReciprocalToNegOne().AssociateRightFromExponentiation());
                    }
                    // For a general numerator, the quotient becomes a product and its right
                    // factor, the former denominator, is reassociated from its exponentiation.
                    Multiplication fracArgAsMult = fracArg.ToMultiplication();
                    Exponentiation rightExp = fracArgAsMult.RightChild as Exponentiation;
                    fracArgAsMult = (Multiplication)fracArgAsMult.Apply(rightExp, x => x.AssociateRightFromExponentiation());
                    return (Log)Apply(Argument, x=>fracArgAsMult);
                }
            }
            return MakeError(new Explanation("Should not rewrite fractional arg as multiplication: {0}", this));
        }

        /// <summary>
        /// Splitting a log goes through Expand and the Distribute methods above, not through this
        /// generic hook.
        /// </summary>
        internal override Node DistributeLeftOrRight()
        {
            return Node.MakeError(new Explanation("Log does not distribute (yet)."));
        }

        /// <summary>
        /// log[b](p*q) expands to log[b](p) + log[b](q); anything else stays as it is.
        /// </summary>
        internal override Node Expand()
        {
            // An error from DistributeBaseLeft is swallowed and the log returned unchanged, so
            // callers never get an error from Expand.
            var ans = DistributeBaseLeft();
            return ans.Error ? this : ans;
        }

        /// <summary>
        /// Returning an error tells the generic simplifier that no identity-removal step exists for
        /// logs.
        /// </summary>
        internal override Node ApplyLeftOrRightIdentity()
        {
            return Node.MakeError(new Explanation("Log has no identity."));
        }

        /// <summary>
        /// Failures are remembered per options object. When the internal step returns an error or
        /// this node unchanged, the options go into failedSimplifyAttempts, and any later call with
        /// equal options returns an error at once instead of repeating the search.
        /// </summary>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError((Explanation)"Not attempting simplification because it failed previously.");
            }
            Node toReturn = SimplifyStepInternal(so);
            if (toReturn.Error || toReturn == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return toReturn;
        }

        /// <summary>
        /// The rules run in a fixed order and the first one that does not return an error wins.
        /// Returning this means nothing applied, which SimplifyStep records as a failure.
        /// </summary>
        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            Node evaluated = Evaluate(so);
            if (!evaluated.Error)
            {
                return evaluated;
            }
            // ForceBaseTen puts the change of base ahead of every expansion rule.
            if (so.ForceBaseTen)
            {
                Node baseTen = RewriteAsBaseTen();
                if (!baseTen.Error)
                {
                    return baseTen;
                }
            }
            // With CombineNumericLogs off, numeric logs are expanded. Factor-and-distribute runs
            // before plain factoring, so a composite integer argument is split into a sum where
            // possible and left merely factored only as a fallback.
            if (!so.CombineNumericLogs)
            {
                Node factoredAndDistributed = FactorAndDistributeIntegerArg();
                if (!factoredAndDistributed.Error)
                {
                    return factoredAndDistributed;
                }
                Node basedistributed = DistributeBaseLeftIfNumericArgOrExponentialFactor();
                if (!basedistributed.Error)
                {
                    return basedistributed;
                }
                Node bring = PullExponentOutOfLogIfNumericArg();
                if (!bring.Error)
                {
                    return bring;
                }
                Node factof = FactorIntegerArg();
                if (!factof.Error)
                {
                    return factof;
                }
                Node logconvert = RewriteFractionalArg();
                if (!logconvert.Error)
                {
                 return logconvert;
                }
            }
            // Cancellation is tried whatever the options, because a log of a power of its own base
            // always reduces.
            Node result = CancelWithExponentiation();
            if (!result.Error)
            {
                return result;
            }
            // The generic fallback uses its own options, CombineUnlikeTerms with NoExpand, rather
            // than the caller's, and its result counts only if it differs from this node.
            Node basicResult = base.SimplifyStep(new SimplifyOptions() { CombineUnlikeTerms = true, NoExpand = true });
            if (!basicResult.Error && basicResult != this)
            {
                return basicResult;
            }
            return this;
        }

        /// <summary>
        /// Cancellation comes before the generic basic step so a log of a power of its base is
        /// reduced here. The base call is given null options, not the caller's.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            //wouldn't want 112^(log[12](x)) to devolve into 112^x
            Node result = CancelWithExponentiation();
            if (!result.Error)
            {
                return result;
            }
            return base.BasicSimplifyStep(null);
        }
    }
}
