/*
 * Models the limit of an expression as one variable approaches a target, optionally from the left
 * or the right, and turns it into a step-by-step solution. The node prints itself in solver
 * markup, LaTeX, plain text, AsciiMath, SEO text and MathML, and its SimplifyStep hands off to
 * EvaluateAllLimitsStep. Each rule method returns one of three things: a rewritten node carrying
 * an Explanation and a difficulty, this unchanged when the rule does not apply, or a node whose
 * Error flag is set. ApplyLimitManipulationAxioms, PreSolveManipulation and ApplyReplacementAxioms
 * try rules in a fixed order and stop at the first that yields a different node without error.
 * Sub-limit results evaluated by CheckForDefined are memoised in a dictionary that Clone,
 * ReplaceSidedness and MakeDoesNotExist pass on by reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Solver.Solver2.Explanations;
using Solver.Solver2.Factors;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;
using Solver2._0;
using Solver2._0.Operators.UnaryOperators;

namespace Solver.Solver2.Operators.UnaryOperators
{
    /// <summary>
    /// Arg is the expression under the limit sign, while FromLimit, ToLimit and Side fix the
    /// variable, the target and the direction. These fields are readonly, so rules build new Limit
    /// nodes through ReplaceArg, Apply or the constructor whenever one of them must differ.
    /// </summary>
    internal class Limit : UnaryOperation
    {
        #region public enums

        /// <summary>
        /// Direction of approach. TwoSided is the constructor default. LeftSided and RightSided
        /// choose which side is sampled in the numeric and sign checks, and they print as ^{-} and
        /// ^{+} superscripts on the target.
        /// </summary>
        public enum Sidedness
        {
            TwoSided,
            LeftSided,
            RightSided
        }

        #endregion

        #region public members

        /// <summary>
        /// Variable of the limit. Dependence checks throughout compare subterms to it with Equals,
        /// so a term counts as constant only if no node inside it equals this variable.
        /// </summary>
        public readonly Variable FromLimit;
        /// <summary>
        /// Target point. It may be a number, an Infinity node or a general expression. Rules that
        /// need a concrete value either test for RationalNumber or Infinity, or reduce the target
        /// with MakeDoubleApproximation.
        /// </summary>
        public readonly Node ToLimit;
        /// <summary>
        /// Fixed at construction. ReplaceSidedness builds a new limit when another direction is
        /// needed, for example to split a two-sided limit into its halves.
        /// </summary>
        public readonly Sidedness Side;

        #endregion

        #region private fields

        /// <summary>
        /// Half-width of the window sampled around a rational target in SqueezeTheoremAxiom. For a
        /// target of 2, the bounding functions are evaluated at 2.000001 and 1.999999.
        /// </summary>
        private readonly RationalNumber _squeezeTheoremEpsilon = new RationalNumber(0.000001m);
        /// <summary>
        /// Value put in for the variable by SqueezeTheoremAxiom when the target is Infinity. It is
        /// 10000 for positive infinity and -10000 for negative infinity, and it is used for all
        /// three sample points.
        /// </summary>
        private readonly RationalNumber _squeezeTheoremBigNumber = new RationalNumber(10000);

        /// <summary>
        /// Cache of limit solutions. Required when we use x->x+0.0001 to evaluate limits 
        /// </summary>
        private Dictionary<Limit, Node> _evaluatedLimitsCache = new Dictionary<Limit, Node>();

        #endregion

        #region constructors

        /// <summary>
        /// Stores the three limit parts. When any node within Arg already has Undefined status, the
        /// whole limit is marked Undefined with its own explanation, so the limit carries the
        /// undefined status of its argument up the tree.
        /// </summary>
        public Limit(Node arg, Variable fromLimit, Node toLimit, Sidedness side = Sidedness.TwoSided, Node stepParent = null, Explanation explanation = null)
            : base(arg, stepParent, explanation)
        {
            FromLimit = fromLimit;
            ToLimit = toLimit;
            Side = side;

            if (Arg.Any<Node>(x => x.Status == StatusEnum.Undefined))
            {
                Status = StatusEnum.Undefined;
                UndefinedExplanation = new Explanation("Since the function is undefined, its limit is undefined.");
            }
        }

        #endregion

        #region methods

        #region logging and simplification

        /// <summary>
        /// Builds the solver's own markup from "+LIMIT", the variable, ":", the target, ",", the
        /// argument and "ENDLIMIT". The leading plus is stripped from each part, and one-sided
        /// targets get a ^{+}^ or ^{-}^ suffix. A variable printing as x, a target printing as 0
        /// and RightSided give +LIMITx:0^{+}^, then the comma, the argument and ENDLIMIT. A limit
        /// with DoesNotExist status prints only that text.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            if (Status == StatusEnum.DoesNotExist)
                return "Does not exist";
            string toLimitString;
            if (Side == Sidedness.RightSided)
                toLimitString = RemoveLeadingPlus(ToLimit.ToSolverFormat()) + "^{+}^";
            else if (Side == Sidedness.LeftSided)
                toLimitString = RemoveLeadingPlus(ToLimit.ToSolverFormat()) + "^{-}^";
            else
                toLimitString = RemoveLeadingPlus(ToLimit.ToSolverFormat());

            return "+LIMIT" + RemoveLeadingPlus(FromLimit.ToSolverFormat()) + ":" +
                   toLimitString + "," + RemoveLeadingPlus(Arg.ToSolverFormat()) + "ENDLIMIT";
        }

        /// <summary>
        /// Renders \lim\limits_{x \to a} f with the side appended to the target as a superscript,
        /// so a left-sided limit has the subscript x \to a^{-}. A DoesNotExist limit renders as
        /// \text instead of a limit.
        /// </summary>
        public override string ToLatex()
        {
            if (Status == StatusEnum.DoesNotExist)
                return "\\text{Does not exist}";
            string toLimitString;
            if (Side == Sidedness.RightSided)
                toLimitString = ToLimit.ToLatex() + "^{+}";
            else if (Side == Sidedness.LeftSided)
                toLimitString = ToLimit.ToLatex() + "^{-}";
            else
                toLimitString = ToLimit.ToLatex();

            return "\\lim\\limits_{" + FromLimit.ToLatex() + " \\to " + toLimitString + "} " + Arg.ToLatex() + "";
        }

        /// <summary>
        /// Simplifying a limit means evaluating it, so the work is delegated to
        /// EvaluateAllLimitsStep.
        /// </summary>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            return EvaluateAllLimitsStep();
        }

        /// <summary>
        /// Plain text in the form lim[x:a^{+},f]. For TwoSided the suffix stays empty because
        /// sideString starts empty and only the one-sided cases overwrite it.
        /// </summary>
        public override string ToString()
        {
            if (Status == StatusEnum.DoesNotExist)
                return "Does not exist";
            var sideString = "";
            switch (Side)
            {
                case Sidedness.LeftSided:
                    sideString = "^{-}";
                    break;
                case Sidedness.RightSided:
                    sideString = "^{+}";
                    break;
            }
            return "lim[" + FromLimit + ":" + ToLimit + sideString + "," + Arg + "]";
        }

        /// <summary>
        /// AsciiMath form \lim_(x-&gt;a^(+))(f). The argument is always put in parentheses, and the
        /// side suffix is empty for TwoSided.
        /// </summary>
        public override string ToAsciiMath()
        {
            if (Status == StatusEnum.DoesNotExist)
                return "text{Does not exist}";
            var sideString = "";
            switch (Side)
            {
                case Sidedness.LeftSided:
                    sideString = "^(-)";
                    break;
                case Sidedness.RightSided:
                    sideString = "^(+)";
                    break;
            }
            return ("\\lim_(" + FromLimit.ToAsciiMath() + "->" + ToLimit.ToAsciiMath() + "" + sideString + ")(" +
                    Arg.ToAsciiMath() + ")");
        }

        /// <summary>
        /// Readable phrase such as "limit as x approaches 0 from the left of f". For TwoSided the
        /// side text is empty, so the phrase reads "approaches 0 of f" with a single space between
        /// the parts.
        /// </summary>
        public override string ToSeoText(SeoTextOptions options)
        {
            var sideString = "";
            switch (Side)
            {
                case Sidedness.LeftSided:
                    sideString = "from the left ";
                    break;
                case Sidedness.RightSided:
                    sideString = "from the right ";
                    break;
            }
            return "limit as " + FromLimit.ToSeoText(options) + " approaches " + ToLimit.ToSeoText(options) + " " +
                   sideString + "of " + Arg.ToSeoText(options);
        }

        /// <summary>
        /// MathML layout: an mrow holds an munder. The base of the munder is the lim operator, and
        /// the under-script is the nested row made of the variable, the arrow U+2192 and the
        /// target. The invisible function application character U+2061 follows, then the argument
        /// in its own mrow. Each indentation string is one space deeper than the previous, starting
        /// from depth.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var indentationString = new string(' ', depth);
            var indentationString1 = new string(' ', depth + 1);
            var indentationString2 = new string(' ', depth + 2);
            var indentationString3 = new string(' ', depth + 3);
            var indentationString4 = new string(' ', depth + 4);

            var sb = new StringBuilder();
            // DoesNotExist short-circuits to a single mtext element at the caller's indentation,
            // before anything is appended.
            if (Status == StatusEnum.DoesNotExist)
            {
                return indentationString + "<mtext>Does not exist</mtext>\n";
            }
            sb.Append(indentationString + "<mrow>\n");
            sb.Append(indentationString1 + "<munder>\n");
            sb.Append(indentationString2 + "<mo>lim</mo>\n");
            // The under part is the editor's: a row holding the row "x → (a)", as MathMLParser reads it.
            sb.Append(indentationString2 + "<mrow>\n");
            sb.Append(indentationString3 + "<mrow>\n");
            sb.Append(FromLimit.ToMathML(ci, 4));
            sb.Append(indentationString4 + "<mo>&#x2192;</mo>\n");
            sb.Append(indentationString4 + "<mrow>\n" + ToLimit.ToMathML(ci, 4) + indentationString4 + "</mrow>\n");
            sb.Append(indentationString3 + "</mrow>\n");
            sb.Append(indentationString2 + "</mrow>\n");
            sb.Append(indentationString1 + "</munder>\n");
            sb.Append(indentationString1 + "<mo>&#8289;</mo>\n");
            sb.Append(indentationString1 + "<mrow>\n");
            sb.Append(Arg.ToMathML(ci, 2));
            sb.Append(indentationString1 + "</mrow>\n");
            sb.Append(indentationString + "</mrow>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Matching compares the argument and also the variable and target parts, so a pattern
        /// limit matches only a limit with corresponding FromLimit and ToLimit.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            return MatchArgAndParts(source, mo, x => ((Limit)x).FromLimit, x => ((Limit)x).ToLimit);
        }

        /// <summary>
        /// Builds a new Limit over the same Arg, FromLimit and ToLimit node references. It then
        /// restores what the constructor does not set: Status, step links through
        /// SkipIntermediateSteps, MoreDetail and the shared evaluation cache. Status has to be
        /// copied because the constructor only ever sets Undefined.
        /// </summary>
        internal override Node Clone()
        {
            var retVal = new Limit(Arg, FromLimit, ToLimit, Side);
            retVal.Status = Status;

            // Passes Arg's explanation and difficulty to SkipIntermediateSteps, and also Arg's
            // step parent when there is one, linking the clone to the steps that produced its
            // argument.
            retVal = (Limit) retVal.SkipIntermediateSteps(this, Arg.Explanation, Arg.Difficulty);
            if (Arg.StepParent != null)
                retVal = (Limit) retVal.SkipIntermediateSteps(Arg.StepParent);
            retVal.MoreDetail = MoreDetail;
            // The cache is shared by reference, so results cached through the clone are visible to
            // the original and the reverse.
            retVal._evaluatedLimitsCache = _evaluatedLimitsCache;
            return retVal;
        }

        #endregion

        #region matching

        #region equals and hash code

        /// <summary>
        /// Two limits are equal only when variable, argument, status, side and target all match.
        /// Because status takes part, a copy marked DoesNotExist never equals the same limit with
        /// Defined status, which also keeps their cache entries apart.
        /// </summary>
        public override bool Equals(object obj)
        {
            var limit = obj as Limit;
            if (limit != null && limit.FromLimit.Equals(FromLimit) && limit.Arg.Equals(Arg) &&
                limit.Status.Equals(Status) && limit.Side.Equals(Side) && limit.ToLimit.Equals(ToLimit))
                return true;
            return false;
        }

        /// <summary>
        /// Hashes the same five fields that Equals compares. The evaluation cache keyed by Limit
        /// relies on this pair for its lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return MakeHash(FromLimit, ToLimit, Arg, Status, Side);
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns this when the side already matches. Otherwise it returns a new limit with the
        /// requested side that keeps Status and shares the evaluation cache.
        /// EvaluateLimitNumerically uses it to split a two-sided limit into its left and right
        /// halves.
        /// </summary>
        public Limit ReplaceSidedness(Sidedness newSide)
        {
            if (Side == newSide)
                return this;
            return new Limit(Arg, FromLimit, ToLimit, newSide) {Status = Status, _evaluatedLimitsCache = _evaluatedLimitsCache};
        }

        /// <summary>
        /// Used when a rule rewrites only the argument. The copy keeps variable, target and side,
        /// but it takes its Status from the constructor and gets its own empty evaluation cache.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Limit(newArg, FromLimit, ToLimit, Side);
        }

        #region limit axioms

        /// <summary>
        /// Error result for rules whose return type is Limit. Every part is a Variable named error
        /// and the Error flag is set, so callers test Error instead of reading the parts.
        /// </summary>
        internal static Limit MakeError(Explanation expl)
        {
            return new Limit(new Variable("error"), new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        }

        /// <summary>
        /// Clones the limit, which keeps argument, parts and cache, and then sets DoesNotExist
        /// status. From then on ToSolverFormatUndecorated, ToLatex, ToString, ToAsciiMath and
        /// ToMathMLUndecorated print "Does not exist". The given explanation is attached with
        /// MediumLimit difficulty.
        /// </summary>
        internal Limit MakeDoesNotExist(Explanation expl)
        {
            var ret = (Limit) Clone();
            ret.Status = StatusEnum.DoesNotExist;
            return (Limit) ret.SkipIntermediateSteps(this, expl, DifficultyMap.MediumLimit);
        }

        /// <summary>
        /// Constant rule. If the variable occurs anywhere in Arg, the rule is refused with an
        /// error; otherwise the answer is Arg itself. For lim x→3 of 5 the result is 5, while lim
        /// x→3 of 5x is refused.
        /// </summary>
        internal Node LimitConstantRuleStep()
        {
            if (Arg.Any<Node>(x => x.Equals(FromLimit)))
                return Node.MakeError(new Explanation("The function {0} is not constant with respect to {1}.", Arg, FromLimit));
            return Arg.SkipIntermediateSteps(this,
                new Explanation("Evaluate the limit of {0} which is constant as {1} approaches {2}.", Arg, FromLimit, ToLimit), DifficultyMap.MediumLimit);
        }

        /// <summary>
        /// Pulls a leading minus out in front of the limit through the FactorOut override below, so
        /// lim(-f) becomes -1 times lim(f). Arguments without a leading negative come back as this.
        /// </summary>
        internal Node FactorNegative()
        {
            if (Arg.HasLeadingNegative())
                return FactorOut(RationalNumber.NegativeOne);
            return this;
        }

        /// <summary>
        /// Direct substitution for the two simplest arguments: |x| becomes |a| and x becomes a,
        /// built from clones of ToLimit. For lim x→-2 of |x| the result is |-2|. Any other
        /// argument, such as x+1, is refused with an error.
        /// </summary>
        internal Node BaseReplaceAxiom()
        {
            var absoluteValueExp = Arg as AbsoluteValue;
            if (absoluteValueExp != null && absoluteValueExp.Arg.Equals(FromLimit))
            {
                var ans = new AbsoluteValue(ToLimit.Clone(), ToLimit.StepParent);
                return ans.SkipIntermediateSteps(this,
                    new Explanation("Evaluate the limit of {0} by plugging in {1} for {2}.", Arg, ToLimit, FromLimit), DifficultyMap.MediumLimit);
            }
            if (!Arg.Equals(FromLimit))
                return MakeError(new Explanation("Cannot replace {0} with {1}.", Arg, FromLimit));
            return ToLimit.Clone().SkipIntermediateSteps(this,
                new Explanation("Evaluate the limit of {0} by plugging in {1} for {2}.", Arg, ToLimit, FromLimit), DifficultyMap.MediumLimit);
        }

        /// <summary>
        /// Sum rule, lim(f+g) = lim f + lim g. The argument is split into its addends, and a single
        /// addend is refused. Every addend's limit must evaluate to a finite, Defined value,
        /// because the split holds only when each piece has a limit. For x + 1/x at 0, the split is
        /// kept only if lim 1/x evaluates to a finite value.
        /// </summary>
        internal Addition SumRuleAxiom()
        {
            var terms = Arg.EnumerateOver<Addition>().ToList();
            if (terms.Count() == 1)
                return Addition.MakeError(new Explanation("Cannot apply the sum rule to {0}.", Arg));
            var limTerms = terms.Select(x => ReplaceArg(x, false)).Cast<Limit>().ToList();
            if (!CheckForDefined(limTerms))
                return Addition.MakeError(new Explanation("Cannot apply the sum rule to these terms."));
            // Each new limit has any leading minus moved outside it, so the limit of x - y yields
            // a term like -1 times lim y rather than lim(-y).
            var newTerm = Addition.MakeFromList(limTerms.Select(x => x.FactorNegative()).ToList());
            return ((Addition) newTerm.SkipIntermediateSteps(this,
                new Explanation("Split the limit using the Sum of Limits Rule on the limit as {0} approaches {1}.", FromLimit, ToLimit),
                DifficultyMap.MediumLimit));
        }

        /// <summary>
        /// Moves a factor out of the limit. Arg.FactorOut splits the argument into the factor (left
        /// child) and the remainder (right child), and the result is the factor times the limit of
        /// the remainder. Factoring out the variable itself is refused; that check compares against
        /// a node made from FromLimit's text. Any error from Arg.FactorOut becomes an error here.
        /// </summary>
        internal override Multiplication FactorOut(Node factor)
        {
            if (factor.Equals(Make(FromLimit.ToString())))
                return Multiplication.MakeError(new Explanation("Cannot factor out {0}, the limit depends on it.", FromLimit));
            var newTerm = Arg.FactorOut(factor);
            if (newTerm.Error)
                return Multiplication.MakeError(new Explanation("Cannot factor out {0} from {1}.", factor, Arg));
            var ret = new Multiplication(newTerm.LeftChild, ReplaceArg(newTerm.RightChild, false), true, true, false, false);
            ret.SkipIntermediateSteps(this, Explanation, Difficulty);
            return ret;
        }

        /// <summary>
        /// Constant multiple rule, lim(c·f) = c·lim f, where c gathers every factor free of the
        /// variable. For fractions, constant factors are taken from numerator and denominator
        /// separately, leaving -1 in place; other arguments use the factors of the product. The
        /// rule is refused when the remaining limit is not finite and Defined. For example,
        /// 3x/(2(x+1)) can become (3/2) times lim x/(x+1), depending on how FactorOut and
        /// SeparateFractions arrange the pieces.
        /// </summary>
        internal Multiplication ConstantMultiplicationRuleStep()
        {
            if (!Any<Variable>(x => x.Equals(FromLimit)))
                return Multiplication.MakeError(new Explanation("Cannot apply constant multiple rule to {0}.", Arg));
            Multiplication factoredVersion = null;
            var frac = Arg as Fraction;
            if (frac != null)
            {
                var numConstantList =
                    Multiplication.MakeProduct(
                        frac.Numerator.EnumerateOver<Multiplication>()
                            .Where(x => !x.Any<Node>(y => y.Equals(FromLimit)) && !x.Equals(RationalNumber.NegativeOne))
                            .ToList());
                var denomConstantList =
                    Multiplication.MakeProduct(
                        frac.Denominator.EnumerateOver<Multiplication>()
                            .Where(x => !x.Any<Node>(y => y.Equals(FromLimit)) && !x.Equals(RationalNumber.NegativeOne))
                            .ToList());
                // Products equal to 1 on both sides mean no constant factor exists.
                // factoredVersion then stays null, and the null check further down returns an
                // error.
                if (!numConstantList.Equals(RationalNumber.One) || !denomConstantList.Equals(RationalNumber.One))
                {
                    // Factors the constants out of numerator and denominator, then splits the
                    // fraction into a product: a constant fraction as the left child and the
                    // variable part as the right child.
                    factoredVersion = ((Fraction) frac.Apply(frac.Numerator, x => x.FactorOut(numConstantList))
                        .Apply(frac.Denominator, x => x.FactorOut(denomConstantList))).SeparateFractions(true);
                    // Either half may be a fraction over 1, such as 3/1. ApplyRightIdentity
                    // reduces it, and the change is kept only if it succeeded.
                    var leftFrac = factoredVersion.LeftChild as Fraction;
                    if (leftFrac != null)
                    {
                        var newFrac = leftFrac.ApplyRightIdentity();
                        if(!newFrac.Error)
                            factoredVersion = (Multiplication) factoredVersion.Apply(leftFrac, x => newFrac);
                    }
                    var rightFrac = factoredVersion.RightChild as Fraction;
                    if (rightFrac != null)
                    {
                        var newFrac = rightFrac.ApplyRightIdentity();
                        if (!newFrac.Error)
                            factoredVersion = (Multiplication) factoredVersion.Apply(rightFrac, x => newFrac);
                    }
                }
            }
            else
            {
                // Non-fraction case: every factor with no occurrence of the variable is constant.
                // If there are none, there is nothing to move out and the rule is refused.
                var termsWithoutLimitFactor =
                    Arg.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(FromLimit))).ToList();
                if (termsWithoutLimitFactor.Count == 0)
                    return Multiplication.MakeError(new Explanation("Cannot apply constant multiple rule to {0}.",
                        Arg));
                factoredVersion = Arg.FactorOut(Multiplication.MakeProduct(termsWithoutLimitFactor));
            }

            if(factoredVersion == null)
                return Multiplication.MakeError(new Explanation("Cannot apply constant multiple rule to {0}.", Arg));
            
            // The remaining limit must evaluate to a finite, Defined value before the constant is
            // moved out. CheckForDefined uses the shared cache for this.
            var newRight = (Limit) ReplaceArg(factoredVersion.RightChild, false);
            if (!CheckForDefined(newRight))
                return Multiplication.MakeError(new Explanation("Cannot apply the constant multiplication rule to this term."));
            var ret =
                new Multiplication(factoredVersion.LeftChild,
                    ReplaceArg(factoredVersion.RightChild, false), true, true, false, false);
            ret.SkipIntermediateSteps(this,
                new Explanation("Move the term {0} outside of the limit because it is constant with respect to {1}.", ret.LeftChild, FromLimit), DifficultyMap.SimpleLimit
                );
            return ret;
        }

        /// <summary>
        /// Product rule, lim(f·g) = lim f · lim g, applied to all factors at once. Like the sum
        /// rule, it is refused for a single factor or when any factor's limit is not finite and
        /// Defined, because a product of limits holds only when each limit exists.
        /// </summary>
        internal Multiplication ProductRuleAxiom()
        {
            var terms = Arg.EnumerateOver<Multiplication>().ToList();
            if (terms.Count() == 1)
                return Multiplication.MakeError(new Explanation("Cannot apply the product rule to {0}.", Arg));
            var limTerms = terms.Select(x => ReplaceArg(x, false)).ToList();
            var limLimTerms = limTerms.Select(x => (Limit) x).ToList();
            var realLimTerms = limTerms.Cast<Node>().ToList();
            if (!CheckForDefined(limLimTerms))
                return Multiplication.MakeError(new Explanation("Cannot apply the product rule to this term."));
            var product = Multiplication.MakeFromList(realLimTerms);
            return ((Multiplication) product.SkipIntermediateSteps(this,
                new Explanation("Split the limit using the Product of Limits Rule on the limit as {0} approaches {1}.", FromLimit, ToLimit),
                DifficultyMap.MediumLimit));
        }

        /// <summary>
        /// Power rule, lim f^n = (lim f)^n. It is refused when the argument is not a power, when
        /// the exponent is literally 1, when the exponent depends on the variable (as in x^x, which
        /// LogTrickStep handles) or when the base's limit is not finite and Defined. For lim x→2 of
        /// (x+1)^3 the result is (lim x→2 of x+1)^3.
        /// </summary>
        internal Exponentiation PowerRuleAxiom()
        {
            var exp = Arg as Exponentiation;
            if (exp == null || exp.Exponent.Equals(RationalNumber.One))
                return Exponentiation.MakeError(new Explanation("Cannot apply the power rule to {0}.", Arg));
            var n = exp.Exponent;
            if (n.Any<Variable>(x => x.Equals(FromLimit)))
                return Exponentiation.MakeError(new Explanation("Cannot apply the power rule to {0}", Arg));
            if (!CheckForDefined((Limit) ReplaceArg(exp.Base, false)))
                return Exponentiation.MakeError(new Explanation("Cannot apply the power rule to this term."));
            var ret = new Exponentiation(ReplaceArg(exp.Base, false), n, true, false);
            ret.SkipIntermediateSteps(this,
                new Explanation("Move the exponent {0} from {1} outside the limit using the Limits Power Rule.", n, Arg), DifficultyMap.SimpleLimit);
            return ret;
        }

        /// <summary>
        /// Quotient rule, lim f/g = lim f / lim g. A literal zero denominator is refused up front.
        /// The numerator's limit must be finite and Defined, and the denominator's limit must also
        /// be nonzero (canBeZero false). So (x^2-1)/(x-1) at 1 is refused because the denominator's
        /// limit is 0, which leaves it to rules such as TryFactorAndCancel.
        /// </summary>
        internal Fraction DivisionRuleAxiom()
        {
            var frac = Arg as Fraction;
            if (frac == null || frac.Denominator.Equals(RationalNumber.Zero))
                return Fraction.MakeError(new Explanation("Cannot apply the division rule to {0}.", Arg));
            var limNumer = (Limit) ReplaceArg(frac.Numerator, false);
            var limDenom = (Limit) ReplaceArg(frac.Denominator, false);
            if (!CheckForDefined(limNumer) || !CheckForDefined(limDenom, false))
                return Fraction.MakeError(new Explanation("Cannot apply the division rule to this term."));

            var newFrac = new Fraction(ReplaceArg(frac.Numerator, false), ReplaceArg(frac.Denominator, false), true, true);
            return ((Fraction) newFrac.SkipIntermediateSteps(this,
                new Explanation("Split the limit using the Limits Quotient Rule on the limit as {0} approaches {1}.", FromLimit, ToLimit),
                DifficultyMap.MediumLimit));
        }


        /// <summary>
        /// Handles c/(k·x^n) as x→0, with constants c and k and a positive integer n. For even n,
        /// x^n is positive on both sides, so the sign of c/k decides. For odd n, a left-sided limit
        /// takes the opposite sign, a right-sided limit the same sign, and a two-sided limit does
        /// not exist. For -3/x^3 from the left, c/k = -3, so positive is false; negativeInf is also
        /// false, the two are equal, and the result is positive infinity.
        /// </summary>
        internal Node PowerInDenominatorAtZeroAxiom()
        {
            if (!ToLimit.Equals(RationalNumber.Zero))
                return Node.MakeError(new Explanation("Variable is not approaching zero."));
            var fraction = Arg as Fraction;
            if (fraction == null)
                return Node.MakeError(new Explanation("Argument is not fraction."));
            var numer = fraction.Numerator;
            if(numer.Any<Variable>())
                return Node.MakeError(new Explanation("Numerator is not constant."));
            Node coeff;
            Node denom;
            // Only the top-level split of a product denominator is used: the left child is taken
            // as k and the right child as the power of x. A left child that contains a variable is
            // refused by the next check.
            if (fraction.Denominator is Multiplication)
            {
                var mult = ((Multiplication) fraction.Denominator);
                coeff = mult.LeftChild;
                denom = mult.RightChild;
            }
            else
            {
                coeff = RationalNumber.One;
                denom = fraction.Denominator;
            }
            if (coeff.Any<Variable>())
                return Node.MakeError(new Explanation("Coefficient of denominator is not constant."));
            // InsertExponentiationRightIdentity turns a plain x into x^1, so 1/x is treated as
            // power 1.
            var denomExp = (denom as Exponentiation) ?? denom.InsertExponentiationRightIdentity();
            if (!denomExp.Base.Equals(FromLimit))
                return Node.MakeError(new Explanation("Denominator is not a monomial in {0}.", FromLimit));
            var power = denomExp.Exponent as RationalNumber;
            if (power == null)
                return Node.MakeError(new Explanation("Denominator is not a monomial in {0}.", FromLimit));
            if (!power.IsInteger() || !power.IsPositive())
                return Node.MakeError(new Explanation("Power of {0} is not a positive integer.", FromLimit));
            
            // Numerator and coefficient are simplified before the zero test, so forms that reduce
            // to 0 are caught. Their double approximations are used only for the sign of c/k.
            numer = numer.Simplify();
            var numDouble = numer.MakeDoubleApproximation();
            coeff = coeff.Simplify();
            var coeffDouble = coeff.MakeDoubleApproximation();
            if(numer.Equals(RationalNumber.Zero) || coeff.Equals(RationalNumber.Zero))
                return Node.MakeError(new Explanation("Zero coefficient."));
            // positive is the sign of c/k. negativeInf is the flag compared against it below; it
            // is true for even powers and for right-sided odd powers.
            var positive = numDouble/coeffDouble > 0;
            bool negativeInf;
            if (power.IsEven())
                negativeInf = true;
            else if (Side == Sidedness.LeftSided)
                negativeInf = false;
            else if (Side == Sidedness.RightSided)
                negativeInf = true;
            else
                return MakeDoesNotExist(new Explanation("Since the function approaches {0} from the left but {1} from the right, the limit does not exist.",
                    positive ? new Infinity(false) : new Infinity(true), positive ? new Infinity(true) : new Infinity(false)));

            var sidednessString = Side == Sidedness.LeftSided ? "from the left"
                : Side == Sidedness.RightSided ? "from the right"
                : "";
            // Equal flags mean the quotient is positive near 0 on the chosen side. So 5/x^2 gives
            // +∞, 5/x from the right gives +∞, and 5/x from the left gives -∞.
            if (negativeInf == positive)
                return new Infinity(true, this, new Explanation("Since the numerator is a constant and the denominator approaches 0 when {0} approaches {1} " + sidednessString + ", " +
                    "the fraction {2} approaches infinity.",
                    FromLimit, ToLimit, Arg));
            return new Infinity(false, this, new Explanation("Since the numerator is a constant and the denominator approaches 0 when {0} approaches {1} " + sidednessString + ", " +
                "the fraction {2} approaches negative infinity.",
                FromLimit, ToLimit, Arg));
        }

        /// <summary>
        /// Limit of a logarithm whose argument tends to 0. The argument is sampled 0.001 to the
        /// left, to the right or on both sides, according to Side. If any sample is not positive,
        /// the logarithm is undefined there and the limit does not exist; otherwise the answer is
        /// negative infinity. For ln(x) at 0 from the right, the sample at 0.001 is positive,
        /// giving -∞. Two-sided, the left sample at -0.001 means the limit does not exist.
        /// </summary>
        internal Node LogOfZeroAxiom()
        {
            var log = Arg as Log;
            if (log != null)
            {
                var argExp = ReplaceArg(log.Argument, false);
                // The argument's limit is fully evaluated and must equal exactly 0. Any other
                // value refuses the rule.
                if (!argExp.EvaluateAllLimitsAndSimplify().Equals(RationalNumber.Zero))
                    return Node.MakeError(new Explanation("Cannot apply log of zero axiom."));
                //test to see if defined before or after the limit.
                var defined = true;
                if (Side == Sidedness.TwoSided || Side == Sidedness.LeftSided)
                {
                    // The target is reduced to a double, shifted by 0.001 and converted to
                    // decimal. The resulting RationalNumber replaces every occurrence of the
                    // variable in the argument.
                    var val = new RationalNumber((decimal) (ToLimit.Simplify().MakeDoubleApproximation() - .001));
                    var s = argExp.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                            .Simplify().MakeDoubleApproximation();
                    defined = defined && s > 0;
                }
                if (Side == Sidedness.TwoSided || Side == Sidedness.RightSided)
                {
                    var val = new RationalNumber((decimal) (ToLimit.Simplify().MakeDoubleApproximation() + .001));
                    var s = argExp.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                            .Simplify().MakeDoubleApproximation();
                    defined = defined && s > 0;
                }
                if (!defined)
                    return
                        MakeDoesNotExist(new Explanation(
                            "Since {0} is defined only for {1} greater than {2}, the limit at {2} does not exist.", Arg,
                            FromLimit, ToLimit));
                // Reaching this point means every sampled side gave a positive argument, so the
                // logarithm falls without bound.
                return new Infinity(false, this,
                    new Explanation("As {0} approaches {1} from the right, {2} decreases without bound.", FromLimit,
                        ToLimit, Arg));
            }
            return Node.MakeError(new Explanation("Cannot apply log of zero axiom."));
        }

        /// <summary>
        /// If the limit is of the form r(x)/t(x) where t(c)=0 but r(c) is not zero, the limit is infinite or does not exist.
        /// Does not apply when the variable approaches infinity.
        /// </summary>
        internal Node DenominatorApproachingZeroAxiom()
        {
            // Infinite targets are excluded up front, since the rule evaluates the denominator's
            // derivative at the target and samples just beside it.
            if (ToLimit.Any<Infinity>())
                return Node.MakeError(new Explanation("This axiom does not apply when the variable approaches infinity."));
            var frac = Arg as Fraction;
            if(frac == null)
                return Node.MakeError(new Explanation("Argument of limit is not a fraction."));
            // The denominator's limit must be exactly 0 and the numerator's must not be 0, because
            // 0/0 needs other rules.
            if (!ReplaceArg(frac.Denominator, false).EvaluateAllLimitsAndSimplify().Equals(RationalNumber.Zero))
                return Node.MakeError(new Explanation("Denominator does not approach zero."));
            var numerLimit = ReplaceArg(frac.Numerator, false).EvaluateAllLimitsAndSimplify();
            if(numerLimit.Equals(RationalNumber.Zero))
                return Node.MakeError(new Explanation("Zero divided by zero is an indeterminate form."));
            // From here on, only the sign of the numerator's limit matters.
            var numerIsPositive = numerLimit.MakeDoubleApproximation() > 0;
            bool denomGreaterThanZero;
            // The sign of the denominator near the target is read from its derivative at the
            // target. A positive derivative means the denominator is negative just left of the
            // target and positive just right; a negative derivative means the reverse. A failed
            // differentiation is treated like a zero derivative, which falls back to sampling.
            var denomDeriv = frac.Denominator.Differentiate(FromLimit);
            double denomDerivAtZero;
            if (denomDeriv.Error)
                denomDerivAtZero = 0;
            else
                denomDerivAtZero = denomDeriv.ApplyCompletelyWhen<Variable>(x => ToLimit, x => x.Equals(FromLimit))
                .MakeDoubleApproximation();
            // For 1/(x-2) at 2, two-sided, the derivative is 1. The limit then does not exist,
            // with -∞ on the left and +∞ on the right when the numerator is positive.
            if (denomDerivAtZero > 0)
            {
                if (Side == Sidedness.LeftSided)
                    denomGreaterThanZero = false;
                else if (Side == Sidedness.RightSided)
                    denomGreaterThanZero = true;
                else
                    return MakeDoesNotExist(new Explanation("Since the function approaches {0} from the left but {1} from the right, the limit does not exist.",
                        !numerIsPositive ? new Infinity(true) : new Infinity(false),
                        !numerIsPositive ? new Infinity(false) : new Infinity(true)));
            }
            else if (denomDerivAtZero < 0)
            {
                if (Side == Sidedness.LeftSided)
                    denomGreaterThanZero = true;
                else if (Side == Sidedness.RightSided)
                    denomGreaterThanZero = false;
                else
                    return MakeDoesNotExist(new Explanation("Since the function approaches {0} from the left but {1} from the right, the limit does not exist.",
                        numerIsPositive ? new Infinity(true) : new Infinity(false),
                        numerIsPositive ? new Infinity(false) : new Infinity(true)));
            }
            else
            {
                // Zero derivative: the denominator itself is sampled 0.001 from the target on the
                // relevant side or sides. For 1/x^2 at 0, the derivative 2x is 0 there, and x^2 at
                // ±0.001 is positive on both sides, so the result is +∞.
                if (Side == Sidedness.LeftSided)
                {
                    // The lambda casts a double to Node, so the sample point replaces every
                    // occurrence of the variable before simplification.
                    var newDenom = frac.Denominator.ApplyCompletelyWhen<Variable>(x => (Node) (ToLimit.MakeDoubleApproximation() - .001), x=>x.Equals(FromLimit))
                    .SkipIntermediateSteps(StepParent)
                    .Simplify().MakeDoubleApproximation();
                    denomGreaterThanZero = newDenom.CompareTo(0) > 0;
                }
                else if (Side == Sidedness.RightSided)
                {
                    var newDenom = frac.Denominator.ApplyCompletelyWhen<Variable>(x => (Node) (ToLimit.MakeDoubleApproximation() + .001), x => x.Equals(FromLimit))
                    .SkipIntermediateSteps(StepParent)
                    .Simplify().MakeDoubleApproximation();
                    denomGreaterThanZero = newDenom.CompareTo(0) > 0;
                }
                else
                {
                    var newDenomRight = frac.Denominator.ApplyCompletelyWhen<Variable>(x => (Node) (ToLimit.MakeDoubleApproximation() + .001), x => x.Equals(FromLimit))
                    .SkipIntermediateSteps(StepParent)
                    .Simplify().MakeDoubleApproximation();
                    var rightDenomGreaterThanZero = newDenomRight.CompareTo(0) > 0;
                    var newDenomLeft = frac.Denominator.ApplyCompletelyWhen<Variable>(x => (Node) (ToLimit.MakeDoubleApproximation() - .001), x => x.Equals(FromLimit))
                    .SkipIntermediateSteps(StepParent)
                    .Simplify().MakeDoubleApproximation();
                    var leftDenomGreaterThanZero = newDenomLeft.CompareTo(0) > 0;
                    // The same sign on both sides gives a single answer. Differing signs mean the
                    // one-sided infinities differ; each is positive exactly when the numerator and
                    // that side's denominator share a sign.
                    if (rightDenomGreaterThanZero && leftDenomGreaterThanZero)
                        denomGreaterThanZero = true;
                    else if (!rightDenomGreaterThanZero && !leftDenomGreaterThanZero)
                        denomGreaterThanZero = false;
                    else
                        return MakeDoesNotExist(new Explanation("Since the function approaches {0} from the left but {1} from the right, the limit does not exist.",
                            new Infinity((leftDenomGreaterThanZero && numerIsPositive) || (!leftDenomGreaterThanZero && !numerIsPositive)),
                            new Infinity((rightDenomGreaterThanZero && numerIsPositive) || (!rightDenomGreaterThanZero && !numerIsPositive))));
                }
            }

            // sideString only adds wording to the explanation. The four sign cases below pick +∞
            // when the signs of numerator and denominator agree and -∞ otherwise.
            var sideString = "";
            if (Side == Sidedness.LeftSided)
                sideString = " to the left";
            else if (Side == Sidedness.RightSided)
                sideString = " to the right";
            else if (Side == Sidedness.TwoSided)
                sideString = " on both sides";
            if (numerIsPositive && denomGreaterThanZero)         
                return new Infinity(true, this,
                    new Explanation("Since the numerator is positive and the denominator {0} approaches zero and is greater than zero for {1} near {2}" + sideString + ", the function increases without bound.", frac.Denominator, FromLimit, ToLimit));
            if (numerIsPositive && !denomGreaterThanZero)
                return new Infinity(false, this,
                    new Explanation("Since the numerator is positive and the denominator {0} approaches zero and is less than zero for {1} near {2}" + sideString + ", the function decreases without bound.", frac.Denominator, FromLimit, ToLimit));
            if (!numerIsPositive && denomGreaterThanZero)
                return new Infinity(false, this,
                    new Explanation("Since the numerator is negative and the denominator {0} approaches zero and is greater than zero for {1} near {2}" + sideString + ", the function decreases without bound.", frac.Denominator, FromLimit, ToLimit));
            if (!numerIsPositive && !denomGreaterThanZero)
                return new Infinity(true, this,
                    new Explanation("Since the numerator is negative and the denominator {0} approaches zero and is less than zero for {1} near {2}" + sideString + ", the function increases without bound.", frac.Denominator, FromLimit, ToLimit));
            return this;
        }

        /// <summary>
        /// If the limit is of the form r(x)/t(x) where r(c) is a rational number and t(c) is infinity then the limit is zero.
        /// </summary>
        internal Node DenominatorApproachingInfinityAxiom()
        {
            var argAsFrac = Arg as Fraction;
            if(argAsFrac == null)
                return Node.MakeError(new Explanation("Argument is not fraction."));
            // Apply(Arg, ...) builds a copy of this limit whose argument is only the numerator, or
            // only the denominator. Each part's limit is therefore evaluated with the same
            // variable, target and side. The rule fires only when the numerator ends as a
            // RationalNumber and the denominator as Infinity of either sign: lim x→∞ of 5/x gives
            // 0. Otherwise this is returned.
            if (Apply(Arg, x => argAsFrac.Numerator).EvaluateAllLimitsAndSimplify() is RationalNumber &&
                Apply(Arg, x => argAsFrac.Denominator).EvaluateAllLimitsAndSimplify() is Infinity)
                return new RationalNumber(0, 0, false, this,
                    new Explanation("Since its numerator approaches a real number while its denominator is unbounded, the fraction {0} approaches 0.", Arg));
            return this;
        }

        /// <summary>
        /// Fraction whose denominator tends to a nonzero rational and whose numerator tends to an
        /// infinity. The result is an infinity whose sign is the product of the two signs. For
        /// x^2/(-2) at ∞, the numerator gives +∞ and the denominator -2, so the answer is -∞. A
        /// zero or non-rational denominator limit returns this; a numerator that does not tend to
        /// an infinity gives an error.
        /// </summary>
        internal Node NumeratorApproachingInfinityAxiom()
        {
            var argAsFrac = Arg as Fraction;
            if (argAsFrac == null)
                return Node.MakeError(new Explanation("Argument is not fraction."));
            var denomLimit = Apply(Arg, x => argAsFrac.Denominator);
            denomLimit = denomLimit.EvaluateAllLimitsAndSimplify();

            if(denomLimit is RationalNumber && !((RationalNumber)denomLimit).IsZero())
            {
                var denomIsPositive = ((RationalNumber)denomLimit).IsPositive();
                var numer = Apply(Arg, x => argAsFrac.Numerator);
                numer = numer.EvaluateAllLimitsAndSimplify();
                if(!(numer is Infinity))
                    return Node.MakeError(new Explanation("Numerator does not approach infinity."));
                var numerIsPositive = numer.IsPositive();
                if((denomIsPositive && numerIsPositive) || ((!denomIsPositive && !numerIsPositive)))
                    return new Infinity(true, this,
                        new Explanation("Since its numerator is unbounded while its denominator approaches a constant number, the fraction {0} approaches infinity.",
                        Arg));
                return new Infinity(false, this,
                    new Explanation("Since its numerator is unbounded while its denominator approaches a constant number, the fraction {0} approaches negative infinity.",
                    Arg));
            }
            return this;
        }

        /// <summary>
        /// Limit of a polynomial at ±∞. The argument is expanded, must have nonzero degree, and is
        /// put in sorted form before its leading rational coefficient is read; GetLeadingRational
        /// finding none defaults it to 1. At +∞ the coefficient's sign decides. At -∞, even degrees
        /// keep that sign and odd degrees flip it. For -2x^3+x at -∞ the degree 3 is odd and the
        /// coefficient negative, giving +∞. Non-infinite targets, non-polynomials and constants
        /// return this.
        /// </summary>
        internal Node PolynomialAtInfinityAxiom()
        {
            if (!(ToLimit is Infinity))
                return this;
            var positive = ToLimit.IsPositive();
            var lim = this;
            if (lim.Arg.IsPolynomialIn(lim.FromLimit))
            {
                lim = (Limit)lim.Apply(lim.Arg, x => x.ExpandCompletely());
                if (!lim.Arg.GetPolynomialDegree(lim.FromLimit).IsZero()) 
                {
                    lim = (Limit)lim.Apply(lim.Arg, x => x.GetSortedForm(true, true));

                    // A coefficient that is neither positive nor negative matches none of the
                    // branches below and falls through to return this.
                    var leadingCoefficient = lim.Arg.GetLeadingRational() ?? RationalNumber.One;
                    var degree = lim.Arg.GetPolynomialDegree(lim.FromLimit);
                    if (positive)
                    {
                        if (leadingCoefficient.IsPositive())
                            return new Infinity(true, lim, new Explanation("The limit at infinity of a polynomial whose leading coefficient is positive is infinity."));
                        if(leadingCoefficient.IsNegative())
                            return new Infinity(false, lim, new Explanation("The limit at infinity of a polynomial whose leading coefficient is negative is negative infinity."));
                    }
                    else
                    {
                        if (degree.IsEven())
                        {
                            if (leadingCoefficient.IsPositive())
                                return new Infinity(true, lim, new Explanation("The limit at negative infinity of a polynomial of even degree whose leading coefficient is positive is infinity."));
                            if (leadingCoefficient.IsNegative())
                                return new Infinity(false, lim, new Explanation("The limit at negative infinity of a polynomial of even degree whose leading coefficient is negative is negative infinity."));
                        }
                        else
                        {
                            if (leadingCoefficient.IsPositive())
                                return new Infinity(false, lim, new Explanation("The limit at negative infinity of a polynomial of odd degree whose leading coefficient is positive is negative infinity."));
                            if (leadingCoefficient.IsNegative())
                                return new Infinity(true, lim, new Explanation("The limit at negative infinity of a polynomial of odd degree whose leading coefficient is negative is infinity."));
                        }
                    }
                }
            }
            return this;
        }
        
        /// <summary>
        /// Limit at ±∞ of a fraction whose numerator and denominator are each either a polynomial
        /// or a root with rational index over a polynomial. The denominator's degree d is found,
        /// with a root counting as radicand degree over index (sqrt(x^4+1) gives 4/2 = 2). Both
        /// parts are then divided by x^d. A divisor for a root part is written as a root of
        /// x^(d·index) with that part's index. A degree of 0 returns the expanded limit.
        /// </summary>
        internal Limit DivideByPowerOfXTrick()
        {
            if (!(ToLimit is Infinity))
                return this;
            var positive = ToLimit.IsPositive();
            var frac = Arg as Fraction;
            if (frac == null)
                return MakeError(new Explanation("Argument is not a fraction."));
            var lim = this;
            lim = (Limit)lim.Apply(frac.Numerator, x => x.ExpandCompletely());
            lim = (Limit)lim.Apply(frac.Denominator, x => x.ExpandCompletely());

            // tempLim keeps the expanded form. Its numerator and denominator are the subtrees
            // replaced later, and it is returned as it is when the denominator's degree is 0.
            var tempLim = lim;
            frac = (Fraction)lim.Arg;
            Node numerPoly = null;
            if (frac.Numerator.IsPolynomialIn(FromLimit))
                numerPoly = frac.Numerator;
            var numerRad = frac.Numerator as Radical;
            Node numerRadicand = null;
            if (numerRad != null && numerRad.Index is RationalNumber &&
                numerRad.Radicand.IsPolynomialIn(FromLimit))
                numerRadicand = numerRad.Radicand;
            if (numerPoly == null && numerRadicand == null)
                return MakeError(new Explanation("Numerator is not of the required form."));
            Node denomPoly = null;
            if (frac.Denominator.IsPolynomialIn(FromLimit))
                denomPoly = frac.Denominator;
            var denomRad = frac.Denominator as Radical;
            Node denomRadicand = null;
            if (denomRad != null && denomRad.Index is RationalNumber &&
                denomRad.Radicand.IsPolynomialIn(FromLimit))
                denomRadicand = denomRad.Radicand;
            if (denomPoly == null && denomRadicand == null)
                return MakeError(new Explanation("Denominator is not of the required form."));

            RationalNumber degree;
            // When the denominator reads as both a polynomial and a root form, the polynomial
            // reading is used.
            if (denomPoly != null)
                degree = (RationalNumber) denomPoly.GetPolynomialDegree(FromLimit);
            else if (denomRadicand != null)
                degree =
                    (RationalNumber)
                    new Fraction(denomRadicand.GetPolynomialDegree(FromLimit), denomRad.Index, false, false).EvaluateRationals();
            else
                return MakeError(new Explanation("Unexpected error."));

            if (degree.IsZero())
                return tempLim;

            // Divisor for the numerator, always of the denominator's degree d. A plain numerator
            // gets x or x^d. A root numerator with index k gets the k-th root of x^(d·k). So
            // (3x^2+1)/sqrt(x^4+1) has numerator divisor x^2 and denominator divisor sqrt(x^4).
            Node numDenom;
            if (numerRad == null)
            {
                if (degree.IsOne())
                {
                    numDenom = FromLimit;
                }
                else
                {
                    numDenom = new Exponentiation(FromLimit, degree, false, false);
                }
            }
            else
            {
                var numRadIndex = (RationalNumber)numerRad.Index;
                var numRadDegree = new Multiplication(degree, numRadIndex, true, true, false, false).EvaluateRationals();
                var newRadNum = new Radical(numRadIndex, (new Exponentiation(FromLimit, numRadDegree, false, false)));
                // Even roots are never negative, so at -∞ the divisor is negated. With d = 1 and
                // index 2, -sqrt(x^2) equals x for negative x.
                if (numRadIndex.IsEven() && !positive)
                    numDenom = newRadNum.Negate();
                else
                    numDenom = newRadNum;
            }

            Node radDenom;
            if (denomRad == null)
            {
                if(degree.IsOne())
                {
                    radDenom = FromLimit;
                }
                else
                {
                    radDenom = new Exponentiation(FromLimit, degree, false, false);
                }
            }
            else
            {
                var denomRadIndex = (RationalNumber)denomRad.Index;
                var denomRadDegree = new Multiplication(degree, denomRadIndex, true, true, false, false).EvaluateRationals();
                var newDenomRadNum = new Radical(denomRadIndex, (new Exponentiation(FromLimit, denomRadDegree, false, false)));
                if (denomRadIndex.IsEven() && !positive)
                    radDenom = newDenomRadNum.Negate();
                else
                    radDenom = newDenomRadNum;
            }

            // The numerator over its divisor is normalised by MoveNegativeOneOutStep, FactorLeft
            // and DistributeDenominator. DistributeDenominator spreads the divisor over the terms
            // of a sum, giving forms like 3x^2/x^2 + 1/x^2 that later rules can reduce term by
            // term.
            Node newNumer = new Fraction(((Fraction)tempLim.Arg).Numerator,
                numDenom, false, false);
            newNumer = newNumer.ApplyRecursively<Fraction>(x => x.MoveNegativeOneOutStep(), true);
            newNumer = newNumer.ApplyCompletely<Fraction>(x => x.FactorLeft(), true);
            newNumer = newNumer.ApplyCompletely<Fraction>(x => x.DistributeDenominator(), true);
            Node newDenom = new Fraction(((Fraction)tempLim.Arg).Denominator,
                radDenom, false, false);
            newDenom = newDenom.ApplyRecursively<Fraction>(x => x.MoveNegativeOneOutStep(), true);
            newDenom = newDenom.ApplyCompletely<Fraction>(x => x.FactorLeft(), true);
            newDenom = newDenom.ApplyCompletely<Fraction>(x => x.DistributeDenominator(), true);

            // Replacement targets are located through tempLim's children, which are the nodes that
            // the current lim still contains after expansion.
            lim = (Limit)lim.Apply(((Fraction)tempLim.Arg).Numerator, x => newNumer);
            lim = (Limit)lim.Apply(((Fraction)tempLim.Arg).Denominator, x => newDenom);

            Node div;
            // The explanation shows one divisor when numerator and denominator use the same
            // divisor. When their forms differ, it shows an equality such as x^2 = sqrt(x^4).
            if (numDenom.Equals(radDenom))
                div = numDenom;
            else
                div = new Equality(numDenom, radDenom);

            return
                (Limit)
                lim.SkipIntermediateSteps(tempLim,
                    new Explanation(
                        "Divide the numerator and denominator by the highest power of {0} in the denominator, which is {1}.",
                        FromLimit, div), DifficultyMap.MediumLimit);
        }

        /// <summary>
        /// Moves the limit inside a continuous outer function: a trig function, an absolute value,
        /// a root, a logarithm, or an exponential with a constant base. In each case the inner
        /// limit must evaluate to a finite, Defined value. Roots with an even index and logarithms
        /// also check the sign. They give DoesNotExist when the inner limit is negative, or when it
        /// is zero and the inside is not positive on a sampled side. Any other argument returns
        /// this.
        /// </summary>
        internal Node ContinuousFunctionAxiom()
        {
            var trigExp = Arg as Trig;
            if (trigExp != null)
            {
                var argLim = (Limit)ReplaceArg(trigExp.Arg, false);
                if (!CheckForDefined(argLim) )
                    return Node.MakeError(new Explanation("Limit of argument is not defined."));
                // The trig function applied to the inner limit is built once to test for an
                // undefined value, then built again for the result.
                if(Trig.MakeTrig(trigExp.Type, argLim, trigExp.UseRadians)
                    .CheckIfUndefined().Status == StatusEnum.Undefined)
                    return Node.MakeError(new Explanation("Trig function is undefined at limit of argument."));
                return Trig.MakeTrig(trigExp.Type, argLim, trigExp.UseRadians)
                    .SkipIntermediateSteps(this,
                        new Explanation(
                            "Move the limit inside the trig function because {0} is continuous.", trigExp.TypeName()));
            }
            var absExp = Arg as AbsoluteValue;
            if (absExp != null)
            {
                var argLim = (Limit)ReplaceArg(absExp.Arg, false);
                if (!CheckForDefined(argLim))
                    return Node.MakeError(new Explanation("Limit of argument is not defined."));
                return new AbsoluteValue(argLim, this,
                    new Explanation("Move the limit inside the absolute value signs."));
            }
            var radExp = Arg as Radical;
            if (radExp != null)
            {
                // The root index and, below, the log base must not depend on the variable, since
                // only the radicand or the log argument is moved under the limit.
                if(radExp.Index.Contains(FromLimit))
                    return Node.MakeError(new Explanation("Radical index contains limit variable."));
                var argLim = (Limit)ReplaceArg(radExp.Radicand, false);
                // The inner limit is evaluated here before CheckForDefined, which evaluates the
                // same limit again unless the shared cache already holds it.
                var evalLim = argLim.EvaluateAllLimitsAndSimplify();
                if (!CheckForDefined(argLim))
                    return Node.MakeError(new Explanation("Limit of argument is not defined."));
                // Even index: a negative inner limit has no real root. A zero inner limit is
                // accepted only if the radicand sampled 0.001 away on each relevant side is
                // positive. So sqrt(x) at 0 two-sided fails at -0.001, while right-sided it passes
                // and becomes sqrt(lim x).
                if(radExp.Index is RationalNumber && ((RationalNumber)radExp.Index).IsEven())
                {
                    if (evalLim is RationalNumber && evalLim.MakeDoubleApproximation() < 0)
                        return MakeDoesNotExist(new Explanation("The value under the radical approaches {0}, and {1} does not exist.",
                            evalLim, new Radical(radExp.Index, evalLim)));
                    if(evalLim is RationalNumber && ((RationalNumber)evalLim).IsZero())
                    {
                        var defined = true;
                        if (Side == Sidedness.TwoSided || Side == Sidedness.LeftSided)
                        {
                            var val = new RationalNumber((decimal)(ToLimit.Simplify().MakeDoubleApproximation() - .001));
                            var s = argLim.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                                    .Simplify().MakeDoubleApproximation();
                            defined = defined && s > 0;
                        }
                        if (Side == Sidedness.TwoSided || Side == Sidedness.RightSided)
                        {
                            var val = new RationalNumber((decimal)(ToLimit.Simplify().MakeDoubleApproximation() + .001));
                            var s = argLim.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                                    .Simplify().MakeDoubleApproximation();
                            defined = defined && s > 0;
                        }                        
                        if (!defined)
                            return
                                MakeDoesNotExist(new Explanation(
                                    "Since {0} is negative near {1}, and the radical is not defined for negative values, "+
                                    "the limit does not exist.", radExp.Radicand, ToLimit));
                    }
                }
                return new Radical(radExp.Index, argLim, radExp.ShowIndex, this,
                    new Explanation("Move the limit under the radical sign."));
            }
            var logExp = Arg as Log;
            if (logExp != null)
            {
                if(logExp.Base.Contains(FromLimit))
                    return Node.MakeError(new Explanation("Log base contains limit variable."));
                var argLim = (Limit) ReplaceArg(logExp.Argument, false);
                var evalLim = argLim.EvaluateAllLimitsAndSimplify();
                if(!CheckForDefined(argLim))
                    return  Node.MakeError(new Explanation("Limit of argument is not defined."));
                if (evalLim is RationalNumber && evalLim.MakeDoubleApproximation() < 0)
                    return MakeDoesNotExist(new Explanation("The argument of the logarithm approaches {0}, and {1} does not exist.",
                        evalLim, new Log(logExp.Base,evalLim)));
                // Zero argument limit: sides are sampled the same way as for roots. When the
                // argument is positive on the sampled sides, the limit is still moved inside the
                // logarithm rather than reported as infinite.
                if(evalLim is RationalNumber && ((RationalNumber)evalLim).IsZero())
                {
                    var defined = true;
                    if (Side == Sidedness.TwoSided || Side == Sidedness.LeftSided)
                    {
                        var val = new RationalNumber((decimal)(ToLimit.Simplify().MakeDoubleApproximation() - .001));
                        var s = argLim.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                                .Simplify().MakeDoubleApproximation();
                        defined = defined && s > 0;
                    }
                    if (Side == Sidedness.TwoSided || Side == Sidedness.RightSided)
                    {
                        var val = new RationalNumber((decimal)(ToLimit.Simplify().MakeDoubleApproximation() + .001));
                        var s = argLim.Arg.ApplyCompletelyWhen<Variable>(x => val, x => x.Equals(FromLimit))
                                .Simplify().MakeDoubleApproximation();
                        defined = defined && s > 0;
                    }                        
                    if (!defined)
                        return
                            MakeDoesNotExist(new Explanation(
                                "Since {0} is negative near {1}, and the logarithm is not defined for negative values, " +
                                "the limit does not exist.", logExp.Argument, ToLimit));
                }
                return new Log(logExp.Base, argLim, logExp.ShowBase, this,
                    new Explanation("Move the limit inside the logarithm."));
            }
            // Exponential with constant base: b^f becomes b^(lim f). A base that depends on the
            // variable, as in x^x, is refused.
            var epxExp = Arg as Exponentiation;
            if (epxExp != null)
            {
                if(epxExp.Base.Any<Variable>(v=>v.Equals(FromLimit)))
                    return Node.MakeError(new Explanation("Base of exponential function is not constant."));
                var expLim = (Limit)ReplaceArg(epxExp.Exponent, false);
                if(!CheckForDefined(expLim))
                    return Node.MakeError(new Explanation("Limit of power is not defined."));
                return new Exponentiation(epxExp.Base, expLim, false, false, this,
                    new Explanation("Move the limit into the exponent."));
            }
            return this;
        }

        /// <summary>
        /// Limit at ±∞: every fraction c/x^n, with c free of the variable and n a positive integer,
        /// is replaced by 0, one explanation step each. Matches are collected first and replaced
        /// afterwards, so the tree is not rewritten during enumeration. 3 + 2/x + 1/x^2 becomes 3 +
        /// 0 + 0 in two steps.
        /// </summary>
        internal Limit ZeroFractionsAtInfinityAxiom()
        {
            if (!(ToLimit is Infinity))
                return MakeError(new Explanation("Not a limit at infinity."));
            var ans = this;
            var fracs = new List<Fraction>();
            foreach (var frac in Arg.Enumerate<Fraction>(includeLimitParts: true))
            {
                var numerOK = !frac.Numerator.Any<Variable>(x => x.Equals(FromLimit));
                // A bare x counts as x^1 through InsertExponentiationRightIdentity.
                var exp = frac.Denominator as Exponentiation ?? frac.Denominator.InsertExponentiationRightIdentity();
                var denomOK = exp.Base.Equals(FromLimit) && exp.Exponent is RationalNumber && ((RationalNumber)exp.Exponent).IsInteger() && ((RationalNumber)exp.Exponent).IsPositive();
                if(numerOK && denomOK)
                    fracs.Add(frac);
            }
            foreach (var frac in fracs)
            {
                ans = (Limit)ans.Apply(frac, x => new RationalNumber(0)).SkipIntermediateSteps(ans,
                        new Explanation("As {0} approaches {1}, the fraction {2} approaches {3}.", FromLimit, ToLimit, frac, RationalNumber.Zero));
            }
            return ans;
        }

        #endregion

        #region convenience methods

        /// <summary>
        /// Wrapper call that ensures that the node can be made into a double.
        /// Either forces double approximation or calls Simplify first.
        /// </summary>
        internal static RationalNumber ForceMakeRationalNumber(Node n, SimplifyOptions so)
        {
            // Makes three attempts in turn. First an exact conversion, then a decimal built from
            // the double approximation, then Simplify followed by an exact conversion. A double
            // that is NaN, infinite or beyond decimal's range makes the decimal cast throw
            // OverflowException; that exception is swallowed so the last attempt still runs.
            // ThreadAbortException is rethrown.
            var ration = n.MakeRationalNumber(so);
            if(!ration.Error)
                return ration;
            try
            {
                ration = new RationalNumber((decimal) n.MakeDoubleApproximation());
                if (!ration.Error)
                    return ration;
            }
            catch (System.Threading.ThreadAbortException e)
            {
                throw (e);
            }
            catch (System.OverflowException)
            {
            }
            return n.Simplify(so).MakeRationalNumber(so);
        }
        
        /// <summary>
        /// Squeeze theorem with bounding functions minFunction and maxFunction. Each bound is
        /// sampled at two points and the argument at one. The answer is the bounds' shared limit
        /// when two things hold: the argument's value lies between the smallest lower sample and
        /// the largest upper sample, and both bounds have the same limit. For a rational target t
        /// the samples are t±0.000001, and the argument is tried at t itself. For an infinite
        /// target all three samples use ±10000.
        /// </summary>
        internal Node SqueezeTheoremAxiom(Node minFunction, Node maxFunction)
        {
            RationalNumber replaceLower;
            RationalNumber replaceUpper;
            RationalNumber replaceArg;
            var infTo = ToLimit as Infinity;
            var so = new SimplifyOptions() {ForceRadians = true};
            if(infTo != null)
            {
                if(infTo.IsPositive())
                {
                    replaceUpper = _squeezeTheoremBigNumber;
                    replaceLower = _squeezeTheoremBigNumber;
                    replaceArg = _squeezeTheoremBigNumber;
                }
                else
                {
                    replaceUpper = _squeezeTheoremBigNumber.NegateRational();
                    replaceLower = _squeezeTheoremBigNumber.NegateRational();
                    replaceArg = _squeezeTheoremBigNumber.NegateRational();
                }
            }
            else
            {
                // A target that is neither Infinity nor a RationalNumber node is refused.
                var target = ToLimit as RationalNumber;
                if (target == null)
                    return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
                replaceUpper = new Addition(target, _squeezeTheoremEpsilon).EvaluateRationals();
                replaceLower = new Addition(target, _squeezeTheoremEpsilon.Negate()).EvaluateRationals();
                replaceArg = target;
            }

            RationalNumber lowerLow;
            RationalNumber lowerHigh;
            RationalNumber upperLow;
            RationalNumber upperHigh;
            
            var lowerLowN = minFunction.ApplyCompletelyWhen<Variable>(x => replaceLower, x => x.Equals(FromLimit));
            lowerLow = ForceMakeRationalNumber(lowerLowN, so);
            var lowerHighN = minFunction.ApplyCompletelyWhen<Variable>(x => replaceUpper, x => x.Equals(FromLimit));
            lowerHigh = ForceMakeRationalNumber(lowerHighN, so);
            // If both lower samples failed, the rule is refused. If only one failed, the other
            // sample is used for both points.
            if (lowerLow.Error && lowerHigh.Error)
                return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
            if(lowerLow.Error)
                lowerLow = lowerHigh;
            if(lowerHigh.Error)
                lowerHigh = lowerLow;
            // lowerLow ends as the smaller of the two lower samples.
            if(lowerLow.CompareTo(lowerHigh) < 0)
            {
                lowerLow = lowerLow;
            }
            else
            {
                lowerLow = lowerHigh;
            }

            var upperLowN = maxFunction.ApplyCompletelyWhen<Variable>(x => replaceLower, x => x.Equals(FromLimit));
            upperLow = ForceMakeRationalNumber(upperLowN, so);
            var upperHighN = maxFunction.ApplyCompletelyWhen<Variable>(x => replaceUpper, x => x.Equals(FromLimit));
            upperHigh = ForceMakeRationalNumber(upperHighN, so);
            if (upperLow.Error && upperHigh.Error)
                return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
            if(upperLow.Error)
                upperLow = upperHigh;
            if(upperHigh.Error)
                upperHigh = upperLow;

            // upperHigh ends as the larger of the two upper samples.
            if(upperLow.CompareTo(upperHigh) > 0)
            {
                upperHigh = upperLow;
            }
            else
            {
                upperLow = upperHigh;
            }
            
            // The argument is evaluated with the variable replaced by replaceArg: the target
            // itself for rational targets and ±10000 for infinite ones.
            var argLimN = Arg.ApplyCompletelyWhen<Variable>(x => replaceArg, x => x.Equals(FromLimit));
            RationalNumber argLim;
            // Defined status means plugging in the point itself gives a usable value. Otherwise
            // the argument is sampled just above the point and then just below it.
            if (argLimN.Status == StatusEnum.Defined)
            {
                argLim = ForceMakeRationalNumber(argLimN, so);
                if (argLim.Error)
                    return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
            }
            else
            {
                argLimN = Arg.ApplyCompletelyWhen<Variable>(x => replaceUpper, x => x.Equals(FromLimit));
                argLim = ForceMakeRationalNumber(argLimN, so);
                if (argLim.Error)
                {
                    argLimN = Arg.ApplyCompletelyWhen<Variable>(x => replaceLower, x => x.Equals(FromLimit));
                    argLim = ForceMakeRationalNumber(argLimN, so);
                    if (argLim.Error)
                        return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
                }
            }

            // The numeric test checks a single sample of the argument; the bounds' limits are then
            // evaluated symbolically. For x^2·sin(1/x) at 0 with bounds -x^2 and x^2, the bounds
            // give about ±10^-12 at the sample points. The argument, sampled at 0.000001 when
            // substitution at 0 is not Defined, lies between them, and both bounds have limit 0.
            if (lowerLow.Value <= argLim.Value && argLim.Value <= upperHigh.Value)
            {
                var finite = new Limit(maxFunction, FromLimit, ToLimit);
                var infLow = new Limit(minFunction, FromLimit, ToLimit);
                var finiteAns = finite.EvaluateAllLimitsAndSimplify();
                var infLowAns = infLow.EvaluateAllLimitsAndSimplify();
                // Equal limits, or two infinities of the same sign, count as a match.
                if (finiteAns.Equals(infLowAns) || (finiteAns is Infinity && infLowAns is Infinity && finiteAns.IsPositive() == infLowAns.IsPositive()))
                {
                    Equality eq;
                    // The explanation shows lim min = lim max = answer. It collapses to lim min =
                    // answer when the two bound limits are equal.
                    if (!infLow.Equals(finite))
                    {
                        eq = new Equality(
                            new Equality(infLow, finite),
                            finiteAns);
                    }
                    else
                        eq = new Equality(infLow, finiteAns);

                    var ans = finiteAns.Clone().SkipIntermediateSteps(this,
                        new Explanation("Since {0}≤{1}≤{2} and {3}, apply the squeeze theorem.",
                            minFunction, Arg, maxFunction, eq));
                    ans.IntegrationMethod = "squeeze";
                    return ans;
                }
            }
            return Node.MakeError(new Explanation("Cannot apply SqueezeTheorem"));
        }

        /// <summary>
        /// Limits at 0 of sin(u)/u or u/sin(u), where the sine's argument equals the other part and
        /// is the variable times a coefficient, such as sin(3x)/(3x). The value comes from
        /// LHospitalRuleStep followed by full evaluation. It is then wrapped as more detail under a
        /// one-line explanation that states the result. Any other shape returns an error.
        /// </summary>
        internal Node SineRatioAtZeroAxiom()
        {
            Node ans = null;
            var frac = Arg as Fraction;
            if(ToLimit.Equals(RationalNumber.Zero) && frac!= null)
            {
                if(frac.Numerator is Sin)
                {
                    var sinArg = (((Sin) frac.Numerator).Arg);
                    if (sinArg.Equals(frac.Denominator) &&
                        sinArg.GetPolyWithoutCoefficient().Equals(FromLimit))
                    {
                        ans = LHospitalRuleStep();
                        ans = ans.EvaluateAllLimitsAndSimplify();
                    }
                }
                else if(frac.Denominator is Sin)
                {
                    var sinArg = (((Sin) frac.Denominator).Arg);
                    if (sinArg.Equals(frac.Numerator) &&
                        sinArg.GetPolyWithoutCoefficient().Equals(FromLimit))
                    {
                        ans = LHospitalRuleStep();
                        ans = ans.EvaluateAllLimitsAndSimplify();
                    }
                }
            }
            if (ans != null)
            {
                ans = ans.MakeMoreDetail(this, new Explanation("The limit of {0} as {1} approaches {2} is {3}.",
                    Arg,
                    FromLimit, ToLimit, ans));
                return ans;
            }
            return Node.MakeError(new Explanation("Sine ratio at zero axiom does not apply."));
        }

        /// <summary>
        /// expects a fraction of sin(x)/sin(y) and returns something that can be split into sin[x]/x * y/sin[y] * x/y
        /// </summary>
        internal Limit SineOverSineAxiom()
        {
            var frac = Arg as Fraction;
            if (frac != null)
            {
                var numSin = frac.Numerator as Sin;
                var denomSin = frac.Denominator as Sin;
                if (numSin != null && denomSin != null)
                {
                    var numerArg = numSin.Arg;
                    var denomArg = denomSin.Arg;
                    var lim = this;
                    // With numerator sin(a) and denominator sin(b), both are first multiplied by
                    // b, giving (sin(a)·b)/(sin(b)·b).
                    var numerMultiplied = (Limit)lim.Apply(((Fraction)lim.Arg).Numerator, x => new Multiplication(x, denomArg, false, true, false, false));
                    lim = (Limit)((Limit) numerMultiplied.Apply(((Fraction)numerMultiplied.Arg).Denominator, x => new Multiplication(x, denomArg, false, true, false, false)))
                        .SkipIntermediateSteps(lim, new Explanation("Multiply the numerator and denominator by {0}.", denomArg),
                                            DifficultyMap.SimpleLimit);

                    // Next the numerator is multiplied by a, and a is put in front of sin(b)
                    // inside the denominator, giving ((sin(a)·b)·a)/((a·sin(b))·b). The value is
                    // unchanged because numerator and denominator gained the same factors a and b.
                    var numerMultipliedAgain = (Limit)lim.Apply(((Fraction)lim.Arg).Numerator, x => new Multiplication(x, numerArg, false, true, false, false));
                    lim = (Limit) ((Limit)
                    numerMultipliedAgain.Apply(((Multiplication) ((Fraction)numerMultipliedAgain.Arg).Denominator).LeftChild, 
                    x => new Multiplication(numerArg, x, false, true, false, false))).SkipIntermediateSteps(lim, new Explanation("Multiply the numerator and denominator by {0}.", numerArg),
                                            DifficultyMap.SimpleLimit);
                    
                    // SeparateFractions is applied to the whole fraction and then to the left
                    // fraction of the resulting product, leaving a product of separate fractions.
                    // SineRatioStep passes the result to ProductRuleAxiom.
                    var separated = (Limit)lim.Apply((Fraction)lim.Arg, x => x.SeparateFractions(false));
                    lim = (Limit) ((Limit) separated.Apply((Fraction) ((Multiplication) separated.Arg).LeftChild, x => x.SeparateFractions(false)))
                        .SkipIntermediateSteps(lim, new Explanation("Separate fractions."));

                    return lim;

                }
            }
            return MakeError(new Explanation("Argument is not sine divided by sine."));
        }

        /// <summary>
        /// Limit of f^g where both base and exponent depend on the variable, such as x^x. The power
        /// is rewritten as e raised to ln(f^g), and the exponent is pulled out of the logarithm, so
        /// x^x becomes e raised to x times ln x, up to the order of factors. The result is shown as
        /// a more-detailed MediumLimit step. Powers whose base or exponent is free of the variable
        /// are refused.
        /// </summary>
        internal Limit LogTrickStep()
        {
            var exp = Arg as Exponentiation;
            if (exp == null)
                return MakeError(new Explanation("Limit of argument is not an exponentiation."));
            if (!exp.Base.Any<Variable>(x => x.Equals(FromLimit)) || !exp.Exponent.Any<Variable>(x => x.Equals(FromLimit)))
                return MakeError(new Explanation("Cannot apply log trick to {0}.", Arg));
            var newArg = (Exponentiation)exp.InsertBinOpAndInverseRight(new Log(Constant.E, Arg));
            newArg = (Exponentiation) newArg.Apply(newArg.Exponent, x => ((Log) x).PullExponentOutOfLog());
            if(newArg.Error)
                return MakeError(new Explanation("Cannot apply log trick to {0}.", Arg));
            return (Limit)((Limit) Apply(Arg, x => newArg))
                .MakeMoreDetail(this, new Explanation("Use the properties of logarithms to simplify the limit."),
                    DifficultyMap.MediumLimit, true);
        }

        /// <summary>
        /// If a^x with a>1 and positive as x->inf then +/-inf . If a=1 then 1.
        /// If a^x with 0&lt;a&lt;1 and positive as x->inf then 0. If a=0 then 0.
        /// As x->-inf reverse signs
        /// </summary>
        internal Node ExponentApproachingInfinityAxiom()
        {
            // Only the exponent's limit matters, not ToLimit. So 2^(1/x) as x→0 from the right
            // qualifies if lim 1/x evaluates to +∞, while 2^x as x→3 does not. The base must be
            // free of the variable.
            var exp = Arg as Exponentiation;
            if (exp == null)
                return MakeError(new Explanation("Limit argument is not exponentiation."));
            if(exp.Base.Any<Variable>(x=>x.Equals(FromLimit)))
                return MakeError(new Explanation("Base of exponent is not constant."));
            var power = ReplaceArg(exp.Exponent, false).EvaluateAllLimitsAndSimplify() as Infinity;
            if (power == null)
                return MakeError(new Explanation("Exponent does not approach infinity."));
            var powerIsPositive = power.IsPositive();
            Node ans;
            // The base is classified by its double value: above 1, exactly 1, between 0 and 1,
            // exactly 0, or otherwise, which gives DoesNotExist. For 2^x as x→-∞ the exponent
            // tends to -∞ and the base exceeds 1, so the result is 0.
            var baseDouble = exp.Base.MakeDoubleApproximation();
            if (baseDouble > 1)
            {
                if (powerIsPositive)
                    ans = new Infinity(true, this,
                        new Explanation("Since the exponent {0} approaches {1}, the quantity {2} approaches {3}.",
                            exp.Exponent, Constant.PositiveInfinity, exp, Constant.PositiveInfinity));
                else
                    ans = new RationalNumber(0, 0, false, this,
                        new Explanation("Since the exponent {0} approaches {1}, the quantity {2} approaches {3}.",
                            exp.Exponent, Constant.NegativeInfinity, exp, RationalNumber.Zero));
            }
            else if (baseDouble == 1)
            {
                ans = new RationalNumber(1, 0, false, this,
                    new Explanation("Raising {0} to any power yields {1}.", exp.Base, RationalNumber.One));
            }
            else if (baseDouble > 0)
            {
                if (powerIsPositive)
                    ans = new RationalNumber(0, 0, false, this,
                        new Explanation("Since the exponent {0} approaches {1}, the quantity {2} approaches {3}.",
                            exp.Exponent, Constant.PositiveInfinity, exp, RationalNumber.Zero));
                else
                    ans = new Infinity(true, this,
                        new Explanation("Since the exponent {0} approaches {1}, the quantity {2} approaches {3}.",
                            exp.Exponent, Constant.NegativeInfinity, exp, Constant.PositiveInfinity));
            }
            else if (baseDouble == 0)
            {
                ans = new RationalNumber(0, 0, false, this,
                    new Explanation("Raising {0} to any power yields {1}.", exp.Base, RationalNumber.Zero));
            }
            else
            {
                ans = MakeDoesNotExist(new Explanation("{0} is not defined as {1} approaches {2}.",
                    exp, FromLimit, ToLimit));
            }
            return ans;
        }

        /// <summary>
        /// Every limit must pass, and All returns true for an empty list.
        /// </summary>
        internal bool CheckForDefined(List<Limit> limitNodes, bool canBeZero = true)
        {
            return limitNodes.All(innerLimit => CheckForDefined(innerLimit, canBeZero));
        }

        /// <summary>
        /// Evaluates a sub-limit at most once per distinct Limit key by using the cache, then
        /// reports whether the result is a finite value. Keys compare through the Equals and
        /// GetHashCode overrides, so equal limits share an entry. With canBeZero false, an exact 0
        /// is also rejected; DivisionRuleAxiom uses this for the denominator.
        /// </summary>
        internal bool CheckForDefined(Limit limitNode, bool canBeZero = true)
        {
            Node lim;
            // TryGetValue leaves lim null on a miss. The limit is then evaluated and stored.
            _evaluatedLimitsCache.TryGetValue(limitNode, out lim);
            if (lim == null)
            {
                lim = limitNode.EvaluateAllLimitsAndSimplify();
                _evaluatedLimitsCache[limitNode] = lim;
            }
            // A limit counts as defined only if it is a finite value in Defined status with no
            // Limit node left inside. An infinite result, an undefined result or a sub-limit that
            // could not be resolved all block the rule that asked.
            if(lim is Infinity || lim.Status != StatusEnum.Defined || lim.Any<Limit>())
                return false;
            if (!canBeZero && lim.Equals(RationalNumber.Zero))
                return false;
            return true;
        }

        /// <summary>
        /// Factor and cancel for a fraction argument. A sum in the numerator, and likewise one in
        /// the denominator, is replaced by FindFactoredForm when that succeeds; ReduceAndApplyId
        /// then cancels common factors. The rewritten limit is returned only if that reduction gave
        /// a different node without error. Factoring that leads to no cancellation is discarded,
        /// and this is returned. For (x^2-1)/(x-1), the numerator factors to (x-1)(x+1) and
        /// cancelling leaves x+1.
        /// </summary>
        internal Node TryFactorAndCancel()
        {
            var frac = Arg as Fraction;
            if (frac != null)
            {
                var lim = this;
                var asAdd = frac.Numerator as Addition;
                if (asAdd != null)
                {
                    var ans = lim.Apply(asAdd, x=>x.FindFactoredForm());
                    if (!ans.Error)
                        lim = (Limit) ans;
                }
                asAdd = frac.Denominator as Addition;
                if (asAdd != null)
                {
                    var ans = lim.Apply(asAdd, x => x.FindFactoredForm());
                    if (!ans.Error)
                        lim = (Limit)ans;
                }
                frac = lim.Arg as Fraction;
                // A numerator of exactly 1 skips reduction.
                if (!frac.Numerator.Equals(RationalNumber.One))
                {
                    var temp = (Limit) lim.Apply(frac, x => x.ReduceAndApplyId(true));
                    if (!temp.Error && !ReferenceEquals(temp, lim))
                        return temp;
                }
                return this;
            }
            return Node.MakeError(new Explanation("TryFactorAndCancel only works on Fractions"));

        }

        /// <summary>
        /// Runs the limit rules in a fixed order, each applied to every Limit node in the current
        /// tree, and returns as soon as one stage yields a different object without error.
        /// Splitting rules come before continuity, and the infinity and zero-denominator rules come
        /// after. The stop test is by reference, so it depends on each rule returning the very same
        /// object when it does not apply, which is why non-matching rules return this. When nothing
        /// changes, this is returned.
        /// </summary>
        internal Node ApplyLimitManipulationAxioms()
        {
            Node ans = this;
            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.DivisionRuleAxiom(), 
                new Explanation("Replace continuous functions."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            // Inside each limit's argument, multiplications are reduced by their identity or
            // annihilator before the constant multiple rule looks for constant factors.
            ans = ans.ApplyCompletely<Limit>(lim => lim.Apply(lim.Arg, arg => arg.ApplyCompletely<Multiplication>(mult => mult.ApplyIdentityOrAnnihilator(), true)), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.ConstantMultiplicationRuleStep(), new Explanation("Remove constants from limits."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.SumRuleAxiom(), new Explanation("Split limits using sum rule."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.ProductRuleAxiom(), new Explanation("Split the limits using product rule."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.PowerRuleAxiom(), new Explanation("Use the power rule for limits."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.DivisionRuleAxiom(), new Explanation("Use the quotient rule for limits."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.ContinuousFunctionAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.FunctionsAtInfinity(), new Explanation("The limit is infinite since the limit of the inner term is infinite."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.PolynomialAtInfinityAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;
            
            ans = ans.ApplyCompletely<Limit>(x => x.PowerInDenominatorAtZeroAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x=>x.FractionAtInfinityStep(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.LogOfZeroAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.DenominatorApproachingZeroAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.ExponentApproachingInfinityAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.DenominatorApproachingInfinityAxiom(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletely<Limit>(x => x.ConstantMultipleOfInfinity(), true);
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;
            
            // These three rewrites, for complex fractions, negative exponents and fractional
            // exponents, run back to back and are checked once together, so a change from any of
            // them counts.
            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(lim => lim.Apply(lim.Arg, arg => arg.ApplyCompletely<Fraction>(x => x.MultiplyNumeratorByReciprocalOfDenominator(), true)), new Explanation("Simplify complex fractions."));
            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(lim => lim.Apply(lim.Arg, arg => arg.ApplyCompletely<Exponentiation>(x => x.NegativeExponentToPositiveExponent(), true)), new Explanation("Convert negative exponents to fractions."));
            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(lim => lim.Apply(lim.Arg, arg => arg.ApplyCompletely<Exponentiation>(x => x.ToRadical(), true)), new Explanation("Convert fractional exponents to radicals."));


            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            return this;
        }

        /// <summary>
        /// Algebraic rewrites tried before the limit rules, in order. First |p/q| is split, then
        /// trig product and ratio identities are applied, fractions are combined over a common
        /// denominator, common factors are cancelled, and finally the fraction is rationalised. The
        /// first rewrite that changes the tree without error is returned; otherwise this.
        /// </summary>
        internal Node PreSolveManipulation()
        {
            Node ans = this;
            if (Arg is AbsoluteValue && ((AbsoluteValue) Arg).Arg is Fraction)
            {
                ans = ReplaceArg(((AbsoluteValue)Arg).SplitAbsoluteFraction(), false);
                if (!ReferenceEquals(ans, this) && !ans.Error)
                    return ans;
            }
            ans = ans.ApplyCompletelyPutInMoreDetail<Multiplication>(x => x.TrigProductToTrigRatio(), new Explanation("Apply trigonometric identities."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Fraction>(x => x.TrigRatioToTrig(), new Explanation("Apply trigonometric identities."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.TryCombineFractions(),
                new Explanation("Combine fractions using a common denominator."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.TryFactorAndCancel(),
                new Explanation("Factor and cancel the common factors."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            ans = ans.ApplyCompletelyPutInMoreDetail<Limit>(x => x.RationalizeLimit(),
                new Explanation("Rationalize the limit and cancel the common factors."));
            if (!ReferenceEquals(ans, this) && !ans.Error)
                return ans;

            return this;
        }

        /// <summary>
        /// Substitution rules: first the constant rule, then direct substitution for x and |x|,
        /// each applied to every Limit node in the tree.
        /// </summary>
        internal Node ApplyReplacementAxioms()
        {
            var ans = this;
            return ans.ApplyCompletely<Limit>(x => x.LimitConstantRuleStep(), true)
                .ApplyCompletely<Limit>(x => x.BaseReplaceAxiom(), true);
        }

        /// <summary>
        /// Combines a sum of fractions that share one denominator into a single fraction, ignoring
        /// a leading minus on each term, then simplifies it and wraps it back in the limit. A
        /// single term, a term that is not a fraction, or differing denominators are refused. For
        /// example, 1/(x-1) - x/(x-1) is combined over x-1.
        /// </summary>
        internal Node TryCombineFractions()
        {
            var terms = Arg.EnumerateOver<Addition>().ToList();
            if (terms.Count() == 1)
                return Addition.MakeError(new Explanation("Cannot combine {0} with addition.", Arg));
            Node firstDenom = null;
            foreach (var term in terms)
            {
                var frac = term.AsTypeIgnoreNegative<Fraction>();
                if (frac == null)
                    return Fraction.MakeError(new Explanation("Cannot combine non-fraction."));
                if (firstDenom == null)
                    firstDenom = frac.Denominator;
                else
                {
                    if(!firstDenom.Equals(frac.Denominator))
                        return Fraction.MakeError(new Explanation("Different Denominators."));
                    firstDenom = frac.Denominator;
                }
            }
            var newAdd = Addition.MakeFromList(terms);
            var ans = ((Addition)newAdd).CombineFractions();
            if (ReferenceEquals(ans, Arg) || ans.Error)
            {
                return Addition.MakeError(new Explanation("Cannot combine {0} with addition.", Arg));
            }
            return ReplaceArg(ans.Simplify(), false);
        }

        /// <summary>
        /// Numeric evaluation. A one-sided limit goes straight to the table method. A two-sided
        /// limit evaluates the left and then the right limit, returning the first error. Equal
        /// answers give that value, and unequal ones give DoesNotExist. The right-sided step is
        /// linked after the left result, so the explanation reads left, then right, then the
        /// conclusion.
        /// </summary>
        internal Node EvaluateLimitNumerically()
        {
            if (IsOneSided())
                return EvaluateOneSidedLimitNumerically();
            var lhs = ReplaceSidedness(Sidedness.LeftSided)
                .SkipIntermediateSteps(this, new Explanation("Consider the left sided limit."));
            var limLeft = ((Limit) lhs).EvaluateOneSidedLimitNumerically();
            if (limLeft.Error)
                return limLeft;
            var leftAns = limLeft;
            var rhs = ReplaceSidedness(Sidedness.RightSided).SkipIntermediateSteps(limLeft,
                new Explanation("Consider the right sided limit."));
            var limRight = ((Limit) rhs).EvaluateOneSidedLimitNumerically();
            if (limRight.Error)
                return limRight;
            var rightAns = limRight;
            Node finalAns;
            if (leftAns.Equals(rightAns))
            {
                finalAns = limRight.SkipIntermediateSteps(rightAns,
                    new Explanation("Since the left sided and right sided limits are both {0}, the limit is {1}.",
                        rightAns, rightAns));
            }
            else
            {
                var doesNotExist = MakeDoesNotExist(new Explanation("Since the left sided and right sided limits are not equal, the limit does not exist."));
                finalAns = doesNotExist.SkipIntermediateSteps(limRight, doesNotExist.Explanation);
            }
            return finalAns;
        }

        /// <summary>
        /// Estimates a one-sided limit from a table of samples. The first sample is 0.1 from the
        /// target on the chosen side, and the offset shrinks tenfold each round for at most 10
        /// rounds. Each value is rounded to 3 decimals, and the search stops when two consecutive
        /// rounded values agree. For x^2 at 1 from the right, the rounded values are 1.210, 1.020,
        /// 1.002, 1.000 and 1.000, so five samples give 1. A sample that cannot be made rational
        /// fails the whole evaluation.
        /// </summary>
        internal Node EvaluateOneSidedLimitNumerically()
        {
            if (Side != Sidedness.LeftSided && Side != Sidedness.RightSided)
                return Node.MakeError(new Explanation("Limit is not one sided."));

            var so = new SimplifyOptions {ForceRadians = true};
            // The target must reduce to a rational, evaluated with ForceRadians set in the
            // options.
            var valRational = ToLimit.MakeRationalNumber(so);
            if (valRational.Error)
                return Node.MakeError(new Explanation("Cannot evaluate value to approach."));
            var val = valRational.MakeDoubleApproximation();

            var delta = Side == Sidedness.LeftSided ? -0.1 : 0.1;
            var values = new List<Tuple<string, string>>();
            var i = 0;
            decimal? lastRound = null;
            var found = false;
            while (i < 10)
            {
                var current = val + delta;

                var sample = Arg.ApplyCompletelyWhen<Variable>(x => new RationalNumber((decimal) current), x => x.Equals(FromLimit))
                    .Simplify(so).MakeRationalNumber(so);
                if (sample.Error)
                    return Node.MakeError(new Explanation("Could not evaluate argument of limit."));

                var sampleDouble = sample.MakeDoubleApproximation();
                var roundOut = decimal.Round((decimal) sampleDouble, 3);
                values.Add(new Tuple<string, string>(current.ToString(), sampleDouble.ToString()));
                // i >= 2 requires at least three samples, so two early values that happen to round
                // alike do not end the search.
                if (i >= 2 && roundOut == lastRound)
                {
                    found = true;
                    break;
                }
                lastRound = roundOut;
                delta = delta*.1;

                i++;
            }
            if (!found)
                return Node.MakeError(new Explanation("Unable to numerically find limit."));

            var sidedString = Side == Sidedness.LeftSided ? "left" : "right";

            // The first row holds the variable and the argument as headers, parsed back from
            // solver format. Each following row holds a sample point and its value as their
            // default double text.
            var tableRows = new Node[values.Count + 1, 2];
            tableRows[0, 0] = SolverParser.MakeNode(FromLimit.ToSolverFormat());
            tableRows[0, 1] = SolverParser.MakeNode(Arg.ToSolverFormat());
            for (var j = 0; j < values.Count; j++)
            {
                tableRows[j + 1, 0] = SolverParser.MakeNode(values[j].Item1);
                tableRows[j + 1, 1] = SolverParser.MakeNode(values[j].Item2);
            }
            var lit = new TableLiteral(tableRows, this,
                new Explanation(
                    "Make a table to show the behavior of the function {0} as {1} approaches {2} from the " + sidedString + ".",
                    Arg, FromLimit, ToLimit));
            // Trailing zeros are trimmed by rounding to fewer places. So 1.000 becomes 1.00, then
            // 1.0, then 1, while 0.250 stops at 0.25.
            var c = 3;
            var roundedAns = decimal.Round(lastRound.Value, c);
            while (roundedAns.ToString().EndsWith("0") && c > 0)
                roundedAns = decimal.Round(roundedAns, --c);
            var rational = new RationalNumber(roundedAns);
            var ans = new RationalNumber(roundedAns, 0, false, lit,
                new Explanation(
                    "As the {0} values approach {1}, the function values approach {2}. Thus, the limit of {3} as {0} approaches {1} from the " +
                    sidedString + " is {2}.", FromLimit, ToLimit, rational, Arg));

            return ans;
        }

        internal bool IsOneSided()
        {
            return Side == Sidedness.LeftSided || Side == Sidedness.RightSided;
        }

        /// <summary>
        /// L'Hospital's rule. The argument must be a fraction with no absolute value that depends
        /// on the variable. The limits of numerator and denominator are evaluated and shown as
        /// steps, and the rule applies only to 0/0 or to two infinities of any signs. The limit is
        /// then restated as the limit of the quotient of derivatives, and both Differentiation
        /// nodes are carried out. The result is refused if a derivative remains unevaluated, any
        /// node is in error, or the new denominator is literally 0. For sin(x)/x at 0 this gives
        /// lim cos(x)/1.
        /// </summary>
        internal Limit LHospitalRuleStep()
        {
            var fraction = Arg as Fraction;
            if (fraction == null)
                return MakeError(new Explanation("Cannot apply L'Hospital's Rule to {0}.", Arg));
            if (((Node)fraction).Any<AbsoluteValue>(abs => abs.Any<Variable>(v => v.Equals(FromLimit))))
                return MakeError(new Explanation("Cannot apply L'Hospital's Rule to {0}.", Arg));

            var replacedNumer = ReplaceArg(fraction.Numerator, false);
            var replacedDenom = ReplaceArg(fraction.Denominator, false);
            var undiffEq = new Fraction(replacedNumer, replacedDenom, false, false, this,
                new Explanation("Take the limit of the numerator and the limit of the denominator."));

            undiffEq = (Fraction) undiffEq.Apply(undiffEq.Numerator, x => x.EvaluateAllLimitsAndSimplify())
                .MakeMoreDetail(undiffEq, new Explanation("Evaluate the limit of the numerator."));
            undiffEq = (Fraction) undiffEq.Apply(undiffEq.Denominator, x => x.EvaluateAllLimitsAndSimplify()).MakeMoreDetail(undiffEq,
                new Explanation("Evaluate the limit of the denominator."));
            undiffEq = (Fraction) undiffEq.MakeMoreDetail(this,
                new Explanation("Evaluate the limit of the numerator and the limit of the denominator."),
                DifficultyMap.MediumLimit, true);

            // && binds tighter than ||, so the test reads (0 and 0) or (infinite and infinite).
            if (!(undiffEq.Numerator.Equals(RationalNumber.Zero) && undiffEq.Denominator.Equals(RationalNumber.Zero)
                || (undiffEq.Numerator is Infinity && undiffEq.Denominator is Infinity)))
                return MakeError(new Explanation("Cannot apply L'Hospital's Rule to {0}", Arg));

            var diffEq = new Equality(this, ReplaceArg(new Fraction(
                    new Differentiation(fraction.Numerator, FromLimit),
                    new Differentiation(fraction.Denominator, FromLimit), false, false), false), undiffEq,
                new Explanation(
                    "Since {0} is of indeterminate form, apply L'Hospital's Rule. L'Hospital's Rule states that the limit of a quotient of functions is equal to the limit of the quotient of their derivatives.",
                    undiffEq));
            var diffRight = (Limit) diffEq.RightChild.SkipIntermediateSteps(diffEq);

            var num = (Differentiation)((Fraction) diffRight.Arg).Numerator;
            var denom = (Differentiation)((Fraction) diffRight.Arg).Denominator;
            // DoDifferentiation replaces each Differentiation node with the computed derivative.
            diffRight = (Limit) diffRight.Apply(num, x => Node.DoDifferentiation(x, null));
            diffRight = (Limit) diffRight.Apply(denom, x => Node.DoDifferentiation(x, null));
            diffRight = (Limit)
                        diffRight.MakeMoreDetail(diffEq, new Explanation("Find the derivative of the numerator and denominator."));

            var ans = diffRight.Arg as Fraction;
            if (ans == null || ans.Any<Differentiation>() || (ans.Any<Node>(x=>x.Error) || ans.Denominator.Equals(RationalNumber.Zero)))
                return MakeError(new Explanation("Cannot apply L'Hospital's Rule to {0}.", Arg));

            return diffRight;
        }

        /// <summary>
        /// Rationalisation for a fraction that contains a root, when the limits of numerator and
        /// denominator are each 0 or infinite. A root in the denominator is rationalised first,
        /// then one in the numerator. Each attempt counts only if factor-and-cancel then changes
        /// the limit. For (sqrt(x+4)-2)/x at 0, the numerator is rationalised and the common factor
        /// x can then cancel.
        /// </summary>
        internal Node RationalizeLimit()
        {
            var frac = Arg as Fraction;
            if (frac == null)
            {
                return MakeError(new Explanation("Cannot rationalize a non-fraction."));
            }
            if (!Arg.Any<Radical>())
            {
                return MakeError(new Explanation("Cannot rationalize because there are no radicals."));
            }
            var numerLimit = ReplaceArg(frac.Numerator, false).EvaluateAllLimitsAndSimplify();
            if (!numerLimit.Equals(RationalNumber.Zero) && !(numerLimit is Infinity))
                return MakeError(new Explanation("Not an indeterminate form."));
            var denomLimit = ReplaceArg(frac.Denominator, false).EvaluateAllLimitsAndSimplify();
            if (!denomLimit.Equals(RationalNumber.Zero) && !(denomLimit is Infinity))
                return MakeError(new Explanation("Not an indeterminate form."));

            Node temp;
            Node lim;
            if (frac.Denominator.Any<Radical>())
            {
                var rationalize = frac.RationalizeDenominator();
                temp = ReplaceArg(rationalize, false);
                lim = temp.ApplyCompletelyPutInMoreDetail<Limit>(x => x.TryFactorAndCancel(),
                    new Explanation("Factor and cancel the common factors."));
                if (!ReferenceEquals(temp, lim))
                    return lim;
            }
            if (frac.Numerator.Any<Radical>())
            {
                var rationalize = frac.RationalizeNumerator();
                temp = ReplaceArg(rationalize, false);
                lim = temp.ApplyCompletelyPutInMoreDetail<Limit>(x => x.TryFactorAndCancel(),
                    new Explanation("Factor and cancel the common factors."));
                if (!ReferenceEquals(temp, lim))
                    return lim;
            }
            return MakeError(new Explanation("Rationalization limit failed."));
        }

        /// <summary>
        /// Fraction at infinity: the degrees of numerator and denominator are measured as in
        /// DivideByPowerOfXTrick. A denominator of degree 0 or an unsupported shape returns this,
        /// and a numerator of degree 0 goes to DenominatorApproachingInfinityAxiom. Otherwise both
        /// parts are divided by the denominator's power of x and simplified. When the numerator's
        /// degree is higher, vanishing fractions are set to 0 and NumeratorApproachingInfinityAxiom
        /// is tried. For x^3/(x+1) at ∞ the degrees are 3 and 1, so dividing by x leads towards
        /// x^2/(1+0) and then +∞.
        /// </summary>
        internal Node FractionAtInfinityStep()
        {
            if(!(Arg is Fraction))
                return this;
            RationalNumber denomDeg;
            if (((Fraction)Arg).Denominator.IsPolynomialIn(FromLimit))
                denomDeg = ((Fraction)Arg).Denominator.GetPolynomialDegree(FromLimit);
            else if (((Fraction) Arg).Denominator is Radical &&
                     ((Radical) ((Fraction) Arg).Denominator).Radicand.IsPolynomialIn(FromLimit))
            {
                var deg = ((Radical) ((Fraction) Arg).Denominator).Radicand.GetPolynomialDegree(FromLimit);
                var ind = ((Radical) ((Fraction) Arg).Denominator).Index as RationalNumber;
                if(ind == null)
                    return Node.MakeError(new Explanation("Index of radical is not a rational number."));
                denomDeg = (RationalNumber)new Fraction(deg, ind, false, false).EvaluateRationals();
            }
            else
                return this;
            if (denomDeg.IsZero())
                return this;
            RationalNumber numerDeg;
            if (((Fraction)Arg).Numerator.IsPolynomialIn(FromLimit))
                numerDeg = ((Fraction)Arg).Numerator.GetPolynomialDegree(FromLimit);
            else if (((Fraction) Arg).Numerator is Radical &&
                     ((Radical) ((Fraction) Arg).Numerator).Radicand.IsPolynomialIn(FromLimit))
            {
                var deg = ((Radical) ((Fraction) Arg).Numerator).Radicand.GetPolynomialDegree(FromLimit);
                var ind = ((Radical) ((Fraction) Arg).Numerator).Index as RationalNumber;
                if (ind == null)
                    return Node.MakeError(new Explanation("Index of radical is not a rational number."));
                numerDeg = (RationalNumber)new Fraction(deg, ind, false, false).EvaluateRationals();
            }
            else return this;
            if (numerDeg.IsZero())
                return DenominatorApproachingInfinityAxiom();
            var divided = DivideByPowerOfXTrick();
            // A limit whose target is not Infinity comes back from DivideByPowerOfXTrick as this
            // and is returned unchanged. Errors are passed back as well.
            if (ReferenceEquals(divided, this) || divided.Error) 
                return divided;
            var sumsDivded = (Limit) divided;
            if (sumsDivded.Arg is Fraction)
            {
                // When a part is a root, possibly negated, only its radicand is simplified;
                // otherwise the whole part is.
                var rad = ((Fraction)sumsDivded.Arg).Numerator.AsTypeIgnoreNegative<Radical>();
                if(rad != null)
                    sumsDivded = (Limit) sumsDivded.Apply(rad.Radicand, x=>x.Simplify());
                else
                    sumsDivded = (Limit) sumsDivded.Apply(((Fraction) sumsDivded.Arg).Numerator, x => x.Simplify());

                rad = ((Fraction)sumsDivded.Arg).Denominator.AsTypeIgnoreNegative<Radical>();
                if (rad != null)
                    sumsDivded = (Limit)sumsDivded.Apply(rad.Radicand, x => x.Simplify());
                else
                    sumsDivded = (Limit)sumsDivded.Apply(((Fraction)sumsDivded.Arg).Denominator, x => x.Simplify());
            }
            if (numerDeg.CompareTo(denomDeg) > 0)
            {
                var ans = sumsDivded.ZeroFractionsAtInfinityAxiom();
                if (!ans.Error)
                    sumsDivded = ans;
                return sumsDivded.NumeratorApproachingInfinityAxiom();
            }
            return sumsDivded;
        }

        /// <summary>
        /// Lazily yields the nodes in the argument, without looking into nested limit parts, that
        /// contain the variable and whose GetMaxRange over it is a finite interval. For instance,
        /// sin(1/x) qualifies if its range comes back as [-1, 1].
        /// </summary>
        internal IEnumerable<Node> GetNodesWithFiniteRange()
        {
            foreach (var node in Arg.Enumerate<Node>(includeLimitParts:false))
            {
                var inter = node.GetMaxRange(FromLimit);
                if (inter != null && inter.IsFinite() && node.Any<Variable>(x=>x.Equals(FromLimit)))
                    yield return node;
            }
        }

        /// <summary>
        /// Squeeze attempts. The first result from the SqueezeTheorem match dictionary is taken
        /// first; failing that, a finite-ranged subterm is bounded. Returns this if neither works.
        /// </summary>
        internal Node TrySqueezeTheorem()
        {
            var ans =
                global::Solver2.MatchDictionary.MatchDictionary.SqueezeTheorem.ApplyAll(this)
                    .FirstOrDefault();
            if (ans != null && !ans.Error)
                return ans;
            ans = TrySqueezeTheoremOnFiniteRangedFunction();
            if (!ans.Error)
            {
                ans.LimitMethod = "squeeze";
                return ans;
            }
            return this;
        }

        /// <summary>
        /// Builds two bounding functions by replacing the first finite-ranged subterm with its
        /// range minimum and with its range maximum; x^2·sin(1/x) gives x^2·(-1) and x^2·1. Which
        /// of the two is lower depends on the sign of the surrounding expression, so
        /// SqueezeTheoremAxiom is tried in both orders. The second result is returned whether or
        /// not it is an error.
        /// </summary>
        internal Node TrySqueezeTheoremOnFiniteRangedFunction()
        {
            var node = GetNodesWithFiniteRange().FirstOrDefault();
            if (node != null)
            {
                var inter = node.GetMaxRange(FromLimit);
                var min = Arg.Apply(node, x => new RationalNumber((decimal) inter.MinValue));
                var max = Arg.Apply(node, x => new RationalNumber((decimal) inter.MaxValue));
                var ans = SqueezeTheoremAxiom(min,max);
                if (!ans.Error)
                {
                    ans.LimitMethod = "squeeze";
                    return ans;
                }
                ans = SqueezeTheoremAxiom(max,min);
                ans.LimitMethod = "squeeze";
                return ans;
            }
            return Node.MakeError(new Explanation("Cannot apply TrySqueezeTheorem"));
        }

        /// <summary>
        /// Sine ratios at 0. Identical sines cancel. sin(a)/sin(b) is rewritten by
        /// SineOverSineAxiom and split with the product rule. A single sine over or under another
        /// term goes to SineRatioAtZeroAxiom. Other shapes and other targets return this.
        /// </summary>
        internal Node SineRatioStep()
        {
             if (ToLimit.Equals(RationalNumber.Zero))
            {
                var frac = Arg as Fraction;
                if (frac != null)
                {
                    if (frac.Numerator is Sin && frac.Denominator is Sin)
                    {
                        if (frac.Numerator.Equals(frac.Denominator))
                        {
                            return Apply(frac, x => x.Cancel());
                        }
                        var temp = SineOverSineAxiom();
                        if (ReferenceEquals(temp, this) || temp.Error)
                            return temp;
                        return temp.ProductRuleAxiom();
                    }
                    if ((frac.Numerator is Sin || frac.Denominator is Sin))
                    {
                        return SineRatioAtZeroAxiom();
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Outer functions whose inner limit is infinite. For log, +∞ gives +∞ and -∞ gives
        /// DoesNotExist. An absolute value gives +∞ either way. For a root, +∞ gives +∞, while -∞
        /// gives -∞ for an odd rational index and DoesNotExist otherwise, so the cube root of -x at
        /// ∞ tends to -∞. A finite inner limit is an error, and other outer functions return this.
        /// Results are chained onto the evaluated inner limit as their step parent.
        /// </summary>
        internal Node FunctionsAtInfinity()
        {
            var logArg = Arg as Log;
            if (logArg != null)
            {
                var evaluatedArg = ReplaceArg(logArg.Argument, false).EvaluateAllLimitsAndSimplify();
                if (!(evaluatedArg is Infinity))
                    return MakeError(new Explanation("Cannot apply this method on non-infinite terms."));
                if(!evaluatedArg.IsPositive())
                    return MakeDoesNotExist(new Explanation("Since log is defined only for {0} greater than 0, the limit at {1} does not exist.",  FromLimit, ToLimit));
                return new Infinity(true, evaluatedArg,
                    new Explanation("As log approaches infinity, the value goes to {0}.", evaluatedArg));
            }
            var absArg = Arg as AbsoluteValue;
            if (absArg != null)
            {
                var evaluatedArg = ReplaceArg(absArg.Arg, false).EvaluateAllLimitsAndSimplify();
                if (!(evaluatedArg is Infinity))
                    return MakeError(new Explanation("Cannot apply this method on non-infinte terms."));
                return new Infinity(true, evaluatedArg,
                    new Explanation("As {0} approaches {1}, the value goes to {2}.", FromLimit, ToLimit, evaluatedArg));
            }
            var radArg = Arg as Radical;
            if (radArg != null)
            {
                var evaluatedArg = ReplaceArg(radArg.Radicand, false).EvaluateAllLimitsAndSimplify();
                if (!(evaluatedArg is Infinity))
                    return MakeError(new Explanation("Cannot apply this method on non-infinite terms."));
                if(!evaluatedArg.IsPositive())
                {
                    var ind = radArg.Index as RationalNumber;
                    if (ind != null && ind.IsOdd())
                        return new Infinity(false, evaluatedArg,
                            new Explanation("As {0} approaches {1} for an odd root, the value goes to {2}.", FromLimit,
                                ToLimit, evaluatedArg));
                    return MakeDoesNotExist(
                        new Explanation("The root of a negative value is defined only for radicals with odd indexes."));
                }
                return new Infinity(true, evaluatedArg,
                    new Explanation("As {0} approaches {1} for radicals, the value goes to {2}.", FromLimit,
                        ToLimit, evaluatedArg));
            }
            return this;
        }

        /// <summary>
        /// c·f where one factor is free of the variable; the left factor is checked first. The
        /// constant's sign comes from its double value, and 0 is refused, as is NaN, which fails
        /// both comparisons. When the limit of the other factor is infinite, the result is an
        /// infinity whose sign is the product of the two signs, so -3·x at ∞ gives -∞. A finite
        /// limit of the other factor returns this.
        /// </summary>
        internal Node ConstantMultipleOfInfinity()
        {
            var mult = Arg as Multiplication;
            if (mult == null)
            {
                return MakeError(new Explanation("Limit argument is not multiplication."));
            }
            Node constVal;
            Node infVal;
            
            if (!mult.LeftChild.Any<Variable>(x => x.Equals(FromLimit)))
            {
                constVal = mult.LeftChild;
                infVal = mult.RightChild;
            }
            else if (!mult.RightChild.Any<Variable>(x => x.Equals(FromLimit)))
            {
                constVal = mult.RightChild;
                infVal = mult.LeftChild;
            }
            else
            {
                return MakeError(new Explanation("Neither factor is constant with respect to {0}.", FromLimit));
            }
            var constDouble = constVal.MakeDoubleApproximation();
            bool positiveConstant;
            if (constDouble > 0)
                positiveConstant = true;
            else if (constDouble < 0)
                positiveConstant = false;
            else
                return MakeError(new Explanation("Constant factor is not a positive or negative number."));
            // The limit without the constant is attached as an intermediate step before it is
            // evaluated, so the explanation shows it.
            var inf = ReplaceArg(infVal, false).SkipIntermediateSteps(this,
                new Explanation("Consider the limit with the constant multiple {0} removed.", constVal)).EvaluateAllLimitsAndSimplify();

            if (inf is Infinity)
            {
                if (inf.IsPositive())
                {
                    if (positiveConstant)
                        inf = new Infinity(true, inf,
                            new Explanation(
                                "Since the function {0} approaches {1}, the positive constant {2} times the function also approaches {3}.",
                                infVal,
                                Constant.PositiveInfinity, constVal, Constant.PositiveInfinity));
                    else
                        inf = new Infinity(false, inf,
                            new Explanation(
                                "Since the function {0} approaches {1}, the negative constant {2} times the function approaches {3}.",
                                infVal,
                                Constant.PositiveInfinity, constVal, Constant.NegativeInfinity));
                }
                else
                {
                    if (positiveConstant)
                        inf = new Infinity(false, inf,
                            new Explanation(
                                "Since the function {0} approaches {1}, the positive constant {2} times the function also approaches {3}.",
                                infVal,
                                Constant.NegativeInfinity, constVal, Constant.NegativeInfinity));
                    else
                        inf = new Infinity(true, inf,
                            new Explanation(
                                "Since the function {0} approaches {1}, the negative constant {2} times the function approaches {3}.",
                                infVal,
                                Constant.NegativeInfinity, constVal, Constant.PositiveInfinity));
                }
                return inf.MakeMoreDetail(this, inf.Explanation, DifficultyMap.MediumLimit, true);
            }
            return this;
        }
        #endregion

        #endregion
    }
}
