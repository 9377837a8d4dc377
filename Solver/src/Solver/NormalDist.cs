/*
 * Parses a problem string into normal, binomial and sampling quantities, then turns them into
 * worked solution steps for z-scores, tail probabilities, hypothesis tests, confidence intervals,
 * margins of error and sample sizes. The constructor fills the public fields and every step method
 * reads them. Some methods (approxBinomial, marginOfError and those that call alpha) overwrite
 * mean, sigma or a, so the order of calls changes later results. Step methods chain by merging one
 * StepHolder into another and reading its last or rightSide value as the input to the next
 * calculation. Probabilities come from area, a 0.001-step sum of the standard normal density.
 * Critical values come from probToZscore's table lookup or from InvStudentTDistribution, which
 * rests on the Gamma, LnGamma and incomplete beta routines further down.
 */
using System;
using System.Collections;
using System.Linq;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.LiteralNodes;
using global::Solver2;
using Solver.Core;
using global::Solver2.Factors;
using global::Solver2.Operators.BinaryOperators;
using global::Solver2.Parser;

namespace Solver
{
    /// <summary>
    /// Keeps its inputs in public mutable fields shared by all step methods. The special-function
    /// routines (Gamma through StudentTDistribution) read only their arguments and the class
    /// constants; inside them, parameters named a, b, x, p or df hide the fields of the same name.
    /// </summary>
    class NormalDist
    {

        /// <summary>
        /// Serves as a convergence tolerance for series terms and Newton steps. It is also the
        /// cut-off below which a complement 1 − r is replaced by 0.9999999999999994 instead of
        /// being computed.
        /// </summary>
        public const float MachineEpsilon = 5E-16f;
        /// <summary>
        /// Overflow and underflow limits. The code compares logs against Math.Log of these values
        /// to choose between direct arithmetic, a log-space form, or returning 0.
        /// InvNormalDistribution and InvStudentTDistribution return ±MaxRealNumber in place of an
        /// infinity.
        /// </summary>
        public const double MaxRealNumber = 1.0E+300;
        public const double MinRealNumber = 1.0E-300;
        /// <summary>
        /// Holds the text as passed in, before the constructor strips markers; alpha, p_hat and the
        /// hypothesis methods parse it again.
        /// </summary>
        public ProblemInfo _probInfo;
        public string _str = "";
        /// <summary>
        /// n, p, q, a and uxb hold numbers as strings and start empty. Methods parse them with
        /// int.Parse or float.Parse when needed, so the t-based and sample-size methods need n to
        /// be a whole number.
        /// </summary>
        public string n = "";
        public string p = "";
        public string q = "";
        /// <summary>
        /// mean and sigma default to 0. A sigma of 0 makes zScore skip its (x − µ)/σ branch and
        /// makes findArea explain the degenerate case instead.
        /// </summary>
        public float mean;
        public float sigma;
        /// <summary>
        /// Set only by an x or a z equation. clt, findArea and zscoreNonstd read its parts
        /// directly, so they need one of those equations in the input.
        /// </summary>
        public MultiIneqStr range;
        /// <summary>
        /// sxb and xb have no initializer and start as null, unlike the other string fields.
        /// zScoreMean tests sxb with IsNullOrWhiteSpace, and confidenceLevel tests xb against null.
        /// </summary>
        public string sxb;
        public string uxb = "";
        /// <summary>
        /// Significance level. When it comes from an α equation the constructor folds it to at most
        /// 0.5. alpha() and marginOfError overwrite it later.
        /// </summary>
        public string a = "";
        public float x;
        public string xb;
        /// <summary>
        /// Margin of error, read as a decimal; sampleSize is its only reader.
        /// </summary>
        public double E;
        /// <summary>
        /// Parsed from the raw right side rather than the decimal string; tValueConf rounds it to
        /// an int with Convert.ToInt32.
        /// </summary>
        public float df;
        /// <summary>
        /// The claim about the mean. Its operator (meanEq.Equal) chooses one- or two-tailed
        /// handling in pvalue, criticalT, claimMean and tValue.
        /// </summary>
        public EquationStr meanEq = new EquationStr("");

        public NormalDist(string str, ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
            // Every "<C>" marker is removed and "++" is collapsed to "+" before the text is split
            // into equations. _str keeps the unaltered text.
            str = str.Replace("<C>", "").Replace("++", "+");
            EquationSystemStr equationSystemStr = new EquationSystemStr(str);
            // Each equation goes to one branch only: the else-if chain stops at the first tested
            // variable it finds, so its order decides the branch when an equation mentions several
            // tested names. A later equation of the same kind overwrites an earlier one.
            foreach (EquationStr equationStr in equationSystemStr.getAllEq())
            {
                // The four spellings of µ of x̄, and then of σ of x̄, are tested before plain x̄,
                // x, µ and σ. An equation naming µ of x̄ stores its right side in uxb and also
                // becomes meanEq.
                if (equationStr.hasVariable("μ「x̄」") || equationStr.hasVariable("μ「+x̄」") || equationStr.hasVariable("μ[x̄]") || equationStr.hasVariable("μ[+x̄]"))
                {
                    // uxb keeps the right side's raw text, while most numeric fields use the
                    // decimal string.
                    uxb = equationStr.RightSide.str;
                    meanEq = new EquationStr(equationStr.str);
                }
                else if (equationStr.hasVariable("σ「x̄」") || equationStr.hasVariable("σ「+x̄」") || equationStr.hasVariable("σ[x̄]") || equationStr.hasVariable("σ[+x̄]"))
                {
                    sxb = equationStr.RightSide.str;
                }
                else if (equationStr.hasVariable("x̄"))
                {
                    xb = equationStr.RightSide.str;
                }
                else if (equationStr.hasVariable("x"))
                {
                    // For an equation or inequality on x, both x and range come from the same
                    // text. A right side that float.Parse cannot read throws here.
                    x = float.Parse(equationStr.RightSide.toDecimalStr());
                    range = new MultiIneqStr(equationStr.str);
                }
                else if (equationStr.hasVariable("μ"))
                {
                    // A plain µ equation also replaces meanEq, so whichever of the two µ kinds
                    // appears last sets the claim.
                    mean = float.Parse(equationStr.RightSide.toDecimalStr());
                    meanEq = new EquationStr(equationStr.str);
                }
                else if (equationStr.hasVariable("s") || equationStr.hasVariable("σ"))
                {
                    // Either s or σ fills sigma.
                    sigma = float.Parse(equationStr.RightSide.toDecimalStr());
                }
                else if (equationStr.hasVariable("z"))
                {
                    // A z inequality sets only range and leaves x at 0, so clt and findArea take
                    // their bounds from range.
                    range = new MultiIneqStr(equationStr.str);
                }
                else if (equationStr.hasVariable("n"))
                {
                    n = equationStr.RightSide.toDecimalStr();
                }
                else if (equationStr.hasVariable("a") || equationStr.hasVariable("α"))
                {
                    a = equationStr.RightSide.toDecimalStr();
                    // A value above 0.5 is replaced by its complement, so 0.95 becomes about 0.05.
                    // The subtraction is done in float arithmetic before it is turned back into a
                    // string.
                    if (Convert.ToSingle(a) > 0.5)
                    {
                        a = Convert.ToString(1f - Convert.ToSingle(a));
                    }
                }
                else if (equationStr.hasVariable("v") || equationStr.hasVariable("df"))
                {
                    // float.Parse runs on the raw right side, so df must already be a plain
                    // number.
                    df = float.Parse(equationStr.RightSide.str);
                }
                else if (equationStr.hasVariable("E"))
                {
                    E = equationStr.RightSide.toDecimal();
                }
                else if (equationStr.hasVariable("p"))
                {
                    p = equationStr.RightSide.str;
                    // Given p, q is set to 1 − p in float, so p = 0.3 gives about 0.7. The q
                    // branch below does the reverse.
                    q = Convert.ToString(1f - float.Parse(p));
                }
                else if (!equationStr.hasVariable("q"))
                {
                    // Equations naming none of the tested variables, not even q, are skipped.
                    continue;
                }
                else
                {
                    q = equationStr.RightSide.str;
                    p = Convert.ToString(1f - float.Parse(q));
                }
            }
        }

        public StepHolder eventProbBinomial()
        {
            // Builds nCx · p^x · (1−p)^(n−x). The combination steps come from
            // Probability.combination, and their last value is substituted into the formula string
            // before PolyOper simplifies it.
            StepHolder stepHolder = new StepHolder();
            string combinationText = "「" + n + "」C「" + x + "」";
            stepHolder.add("p(x)=「" + n + "」C「" + x + "」*p^x^*q^(n-x)^", "Use the formula for the probability of a binomial distribution to solve the problem.", "", "", false, false, false, false, "", 1, null);
            StepHolder stepHolder1 = (new Probability(combinationText, _probInfo)).combination(new CompoundExprStr(combinationText));
            stepHolder1.CreateMoreSteps(string.Concat("Find the value of #「", n, "」C「", x, "」#."));
            stepHolder.merge(stepHolder1);
            // stepHolder1.last is the evaluated combination. The remaining factors use p and 1−p
            // rather than the q field, so n=5, x=2, p=0.3 gives "10*(0.3)^2^*(1-0.3)^(5-2)^".
            string filledFormula = string.Concat(new string[] { stepHolder1.last, "*(", p, ")^", x.ToString(), "^*(1-", p, ")^(", n, "-", x.ToString(), ")^" });
            stepHolder.add(filledFormula, "Fill the known values into the equation.", "", "", false, false, false, false, "", 1, null);
            // PolyOper evaluates the filled formula; for the example above that is 10·0.09·0.343 =
            // 0.3087.
            StepHolder stepHolder2 = (new Solver.Core.PolyOper(filledFormula, _probInfo)).simplify(false);
            stepHolder2.CreateMoreSteps("Simplify the result.");
            stepHolder.merge(stepHolder2);
            return stepHolder;
        }

        public StepHolder clt()
        {
            string probability;
            StepHolder stepHolder = new StepHolder();
            // An empty Equal2 means a one-sided range. The z-score of its centre value comes from
            // zScoreMean, which uses that value as the sample mean, and rightSide reads it back.
            if (range.Equal2 == "")
            {
                stepHolder.merge(zScoreMean(range.Center.str));
                string z = stepHolder.rightSide();
                // Without '>' the probability is the area left of z, summed from −10; with '>' it
                // is 1 minus that area. z = 1 gives about 0.8413 for '<' and about 0.1587 for '>'.
                if (range.Equal1.IndexOf(">") < 0)
                {
                    probability = Convert.ToString(area(float.Parse(z), -10f));
                }
                else
                {
                    probability = Convert.ToString(1f - area(float.Parse(z), -10f));
                }
                stepHolder.add(probability, "Find the probability value for the range.", "", "", false, false, false, false, "", 1, null);
            }
            else
            {
                // Each bound becomes a z-score through zScoreMean, using the bound as the sample
                // mean.
                stepHolder.merge(zScoreMean(range.LeftSide.str));
                string lowerZ = stepHolder.last;
                stepHolder.merge(zScoreMean(range.RightSide.str));
                string upperZ = stepHolder.last;
                // Two bounds give P(z1 < Z < z2) as the area to z2 minus the area to z1. z1 is
                // read before the second merge and z2 after it, since both come from lowerZ.
                string rangeProbability = Convert.ToString(area(float.Parse(upperZ), -10f) - area(float.Parse(lowerZ), -10f));
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("Find the probability value for the range by subtracting the first z-score from the second z-score.", new object[0]));
                probStep.Add(new Explanation("{0}", new object[] { rangeProbability }));
                stepHolder.Add(probStep);
            }
            return stepHolder;
        }

        /// <summary>
        /// Normal density at x using the mean and sigma fields: exp(−(x−µ)²/(2σ²))/√(2πσ²). With
        /// sigma 0 the double arithmetic gives NaN rather than throwing.
        /// </summary>
        public float prob(float x)
        {
            return Convert.ToSingle(Math.Exp(-Math.Pow(x - mean, 2) / (2 * Math.Pow(sigma, 2))) / Math.Sqrt(Math.Pow(sigma, 2) * 2 * Math.PI));
        }

        public float probz(float z)
        {
            // Standard normal density, the function that area sums. For example probz(0) ≈ 0.3989
            // and probz(1) ≈ 0.2420.
            return Convert.ToSingle(Math.Exp(-Math.Pow(z, 2) / 2) / Math.Sqrt(Math.PI * 2));
        }

        /// <summary>
        /// Reports the tail area beyond the test statistic: the left tail for a "&lt;" claim, the
        /// right tail for a "&gt;" claim, and both tails otherwise.
        /// </summary>
        public StepHolder pvalue()
        {
            StepHolder stepHolder = new StepHolder();
            // An empty argument makes zScoreMean use the xb field as the sample mean.
            stepHolder.merge(zScoreMean(""));
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("The p-value is the probability of obtaining a test statistic at least as extreme as the one that was actually observed, assuming that the null hypothesis is true.", new object[0]));
            // For a two-sided claim the tail below −|z| is doubled, so z = 1.96 and z = −1.96 both
            // give about 0.05. stepHolder.last must parse as a float.
            probStep.Add(new Explanation("{0}", new object[] { meanEq.Equal.Contains("<") ? area(float.Parse(stepHolder.last), -10f) : (meanEq.Equal.Contains(">") ? 1f - area(float.Parse(stepHolder.last), -10f) : 2f * area(-Math.Abs(float.Parse(stepHolder.last)), -10f)) }));
            stepHolder.Add(probStep);
            return stepHolder;
        }

        /// <summary>
        /// Critical t with n - 1 degrees of freedom. A "&lt;" or "&gt;" in meanEq uses the full a
        /// (one tail); any other operator uses a/2 (two tails). A "&gt;" claim shows the positive
        /// right-tail value; otherwise the value is shown as returned, negative for a below 0.5.
        /// n must parse as an int.
        /// </summary>
        public StepHolder criticalT()
        {
            double tValue;
            string tText;
            StepHolder stepHolder = new StepHolder();
            if (meanEq.Equal.Contains("<"))
            {
                tValue = findTvalue(float.Parse(a), int.Parse(n) - 1);
                tText = tValue.ToString();
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("Find the t-value using a t-distribution table. To prove the mean is less than {0}, use the one tailed test.", new object[] { meanEq.RightSide.str }));
                probStep.Add(new Explanation("{0}", new object[] { tText }));
                stepHolder.Add(probStep);
            }
            else if (!meanEq.Equal.Contains(">"))
            {
                // Halving a spreads the level over both tails. For example a = 0.05 with n = 10
                // looks up the 0.025 quantile with 9 degrees of freedom.
                tValue = findTvalue(float.Parse(a) / 2f, int.Parse(n) - 1);
                string twoTailText = tValue.ToString();
                ProbStep probStep1 = new ProbStep();
                probStep1.Add(new Explanation("Find the t-value using a t-distribution table. To prove the mean is equal to {0}, use the two tailed test.", new object[] { meanEq.RightSide.str }));
                probStep1.Add(new Explanation("{0}", new object[] { twoTailText }));
                stepHolder.Add(probStep1);
            }
            else
            {
                tValue = Math.Abs(findTvalue(float.Parse(a), int.Parse(n) - 1));
                string rightTailText = tValue.ToString();
                ProbStep probStep2 = new ProbStep();
                probStep2.Add(new Explanation("Find the t-value using a t-distribution table. To prove the mean is greater than {0}, use the one tailed test.", new object[] { meanEq.RightSide.str }));
                probStep2.Add(new Explanation("{0}", new object[] { rightTailText }));
                stepHolder.Add(probStep2);
            }
            return stepHolder;
        }

        public StepHolder claimMean()
        {
            StepHolder stepHolder = new StepHolder();
            // A '<' or '>' anywhere in the operator, including '<=' and '>=', selects the
            // one-tailed test. Any other operator goes to claimMeanTwo.
            if (meanEq.Equal.IndexOf(">") >= 0 | meanEq.Equal.IndexOf("<") >= 0)
            {
                // The test statistic is zScoreMean's z-score of xb, read back as a double.
                stepHolder.merge(zScoreMean(""));
                double statistic = double.Parse(stepHolder.rightSide());
                string scoreLetter = "z";
                double critical = 0;
                // Fewer than 30 samples use the t quantile with n − 1 degrees of freedom, and 30
                // or more use the table lookup. Both give a negative lower-tail value for a < 0.5;
                // only a '<' claim keeps that sign.
                if (int.Parse(n) < 30)
                {
                    scoreLetter = "t";
                    critical = InvStudentTDistribution(int.Parse(n) - 1, float.Parse(a));
                    // A claim without "<" is tested against the right-tail critical value, so the
                    // sign is dropped.
                    if (meanEq.Equal.IndexOf("<") < 0)
                    {
                        critical = Math.Abs(critical);
                    }
                    ProbStep probStep = new ProbStep();
                    probStep.Add(new Explanation("The critical value represents the t-score that provides a significance level of {0}. Since {1}, use the t-distribution with {2} degrees of freedom.", new object[] { string.Concat("α=", a), "n<30", string.Concat("n-1=", Convert.ToString(int.Parse(n) - 1)) }));
                    probStep.Add(new Explanation("{0}", new object[] { string.Concat("z=", critical) }));
                    stepHolder.Add(probStep);
                }
                else
                {
                    critical = probToZscore(float.Parse(a));
                    if (meanEq.Equal.IndexOf("<") < 0)
                    {
                        critical = Math.Abs(critical);
                    }
                    ProbStep probStep1 = new ProbStep();
                    probStep1.Add(new Explanation("The critical value represents the z-score that provides a significance level of {0}. Since {1}, use the normal distribution.", new object[] { string.Concat("α=", a), "n>=30" }));
                    probStep1.Add(new Explanation("{0}", new object[] { string.Concat("z=", critical) }));
                    stepHolder.Add(probStep1);
                }
                // A right-tailed claim is supported when the statistic reaches the positive
                // critical value, and a left-tailed claim when the statistic is at or below the
                // negative one. For '>' with n = 40 and a = 0.025, critical =
                // |probToZscore(0.025)| = 1.96, so a statistic of 2.1 is supported.
                if (meanEq.Equal.IndexOf("<") < 0)
                {
                    if (statistic >= critical)
                    {
                        ProbStep probStep2 = new ProbStep();
                        probStep2.Add(new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is greater than the critical value, there is sufficient evidence to support the hypothesis {0}."), new object[] { meanEq.str }));
                        probStep2.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                        stepHolder.Add(probStep2);
                    }
                    else
                    {
                        ProbStep probStep3 = new ProbStep();
                        probStep3.Add(new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is less than the critical value, there is not sufficient evidence to support the hypothesis {0}."), new object[] { meanEq.str }));
                        probStep3.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                        stepHolder.Add(probStep3);
                    }
                }
                else if (statistic <= critical)
                {
                    ProbStep probStep4 = new ProbStep();
                    probStep4.Add(new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is less than the critical value, there is sufficient evidence to support the hypothesis {0}."), new object[] { meanEq.str }));
                    probStep4.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                    stepHolder.Add(probStep4);
                }
                else
                {
                    ProbStep probStep5 = new ProbStep();
                    probStep5.Add(new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is greater than the critical value, there is not sufficient evidence to support the hypothesis {0}."), new object[] { meanEq.str }));
                    probStep5.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                    stepHolder.Add(probStep5);
                }
            }
            else
            {
                stepHolder.merge(claimMeanTwo());
            }
            return stepHolder;
        }

        public StepHolder claimMeanTwo()
        {
            StepHolder stepHolder = new StepHolder();
            // Handles claims whose operator has neither '<' nor '>'; the sign of the statistic
            // decides which tail it is compared with.
            stepHolder.merge(zScoreMean(""));
            float statistic = float.Parse(stepHolder.rightSide());
            // Shows a/2 as the one-tail level, so a = 0.05 gives 0.025.
            stepHolder.add(string.Concat("α「Two Tail」=α/2=", float.Parse(a) / 2), "Since the claim is for an exact value of the mean, use the two tailed test.", "", "", false, false, false, false, "", 1, null);
            string scoreLetter = "z";
            double critical = 0;
            // 30 or more samples use the table at a/2; fewer use the t quantile at a/2 with n − 1
            // degrees of freedom. This is the same split as in claimMean.
            if (int.Parse(n) >= 30)
            {
                critical = probToZscore(float.Parse(a) / 2f);
                // The lower-tail critical value is negative; for a positive statistic its absolute
                // value is used so that both sit on the same side. With statistic 2.3, a = 0.05
                // and n = 40, −1.96 becomes 1.96, and 2.3 ≥ 1.96 selects the supported text.
                if (statistic > 0)
                {
                    critical = Math.Abs(critical);
                }
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("The critical value represents the z-score that provides a significance level of {0}, since {1} use the normal distribution.", new object[] { string.Concat("α=", a), "n>30", string.Concat("n-1=", Convert.ToString(int.Parse(n) - 1)) }));
                probStep.Add(new Explanation("{0}", new object[] { string.Concat("z=", critical) }));
                stepHolder.Add(probStep);
            }
            else
            {
                scoreLetter = "t";
                critical = InvStudentTDistribution(int.Parse(n) - 1, double.Parse(a) / 2);
                if (statistic > 0)
                {
                    critical = Math.Abs(critical);
                }
                ProbStep probStep1 = new ProbStep();
                probStep1.Add(new Explanation("The critical value represents the z-score that provides a significance level of {0}, since {1} use the t-distribution with {2} degrees of freedom.", new object[] { string.Concat("α=", a), "n<30", string.Concat("n-1=", Convert.ToString(int.Parse(n) - 1)) }));
                probStep1.Add(new Explanation("{0}", new object[] { string.Concat("z=", critical) }));
                stepHolder.Add(probStep1);
            }
            // Both texts are built once and reused by whichever of the four outcomes applies.
            Explanation notSupported = new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is greater than the critical value, there is not sufficient evidence to support the hypothesis."), new object[0]);
            Explanation supported = new Explanation(string.Concat("Since the ", scoreLetter, "-score of the test statistic is less than the critical value, there is sufficient evidence to support the hypothesis."), new object[0]);
            // A statistic at or below 0 is compared with the negative critical value, and a
            // positive one with its absolute value. supported (sufficient evidence) is chosen
            // when the statistic lies beyond the critical value on its own side.
            if (statistic <= 0)
            {
                if (statistic >= critical)
                {
                    ProbStep probStep2 = new ProbStep();
                    probStep2.Add(notSupported);
                    probStep2.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                    stepHolder.Add(probStep2);
                }
                else
                {
                    ProbStep probStep3 = new ProbStep();
                    probStep3.Add(supported);
                    probStep3.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                    stepHolder.Add(probStep3);
                }
            }
            else if (statistic >= critical)
            {
                ProbStep probStep4 = new ProbStep();
                probStep4.Add(supported);
                probStep4.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                stepHolder.Add(probStep4);
            }
            else
            {
                ProbStep probStep5 = new ProbStep();
                probStep5.Add(notSupported);
                probStep5.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                stepHolder.Add(probStep5);
            }
            return stepHolder;
        }

        public double tDistributionPDF(int df, float t)
        {
            // Student t density with df degrees of freedom: Γ((df+1)/2) / (√(dfπ)·Γ(df/2)) · (1 +
            // t²/df)^(−(df+1)/2). The int is cast to float before halving, so odd df keeps its
            // half. For df = 1 and t = 0 this is Γ(1)/(√π·Γ(½)), about 0.318.
            double gammaHalfDfPlusOne = Gamma((float)(df + 1) / 2);
            double sqrtDfPi = Math.Sqrt(df * Math.PI);
            double gammaHalfDf = Gamma((float)df / 2);
            double kernelBase = 1 + Math.Pow(t, 2) / df;
            return gammaHalfDfPlusOne / (sqrtDfPi * gammaHalfDf) * Math.Pow(kernelBase, -(double)(df + 1) / 2);
        }

        //
        // Summary:
        //     Inverse of Normal distribution function
        //
        // Parameters:
        //   y0:
        //     Argument between 0 and 1.
        public double InvNormalDistribution(double y0)
        {
            // Returns the value whose lower-tail standard normal probability is y0. y0 ≤ 0 gives
            // −MaxRealNumber and y0 ≥ 1 gives MaxRealNumber. Inside (0, 1) one of three rational
            // approximations applies: a central one, or one of two tail forms chosen by the size
            // of √(−2 ln y).
            double result = 0.0;
            double expMinus2 = 0.0;
            double sqrt2Pi = 0.0;
            double y = 0.0;
            double tInverse = 0.0;
            double squareOrCorrection = 0.0;
            double leadingTerm = 0.0;
            long negate = 0L;
            double centralNum = 0.0;
            double centralDen = 0.0;
            double nearTailNum = 0.0;
            double nearTailDen = 0.0;
            double farTailNum = 0.0;
            double farTailDen = 0.0;
            // expMinus2 is the boundary between the regions: y above it and at most 1 − expMinus2
            // takes the central branch. sqrt2Pi rescales the central result.
            expMinus2 = 0.1353352832366127;
            sqrt2Pi = 2.5066282746310007;
            if (y0 <= 0.0)
            {
                return -MaxRealNumber;
            }

            if (y0 >= 1.0)
            {
                return MaxRealNumber;
            }

            // negate set means the result is negated at the end. It is cleared when the argument is
            // folded from the upper tail, which always sends the folded value to the tail branch.
            negate = Convert.ToInt64(1.0);
            y = y0;
            // Folding the upper tail onto the lower one lets the tail formulas see only small y.
            // For example y0 = 0.975 becomes y = 0.025, well under expMinus2, and its result is
            // left positive.
            if (y > 1.0 - expMinus2)
            {
                y = 1.0 - y;
                negate = Convert.ToInt64(0.0);
            }

            // Central region: a ratio of polynomials in (y - 0.5)², evaluated by Horner's rule and
            // scaled by sqrt2Pi. The sign comes from (y - 0.5) itself, so this branch returns before
            // the tail sign step.
            if (y > expMinus2)
            {
                // For y0 = 0.5, y becomes 0 here and the result is exactly 0.
                y -= 0.5;
                squareOrCorrection = y * y;
                centralNum = -59.96335010141079;
                centralNum = 98.00107541859997 + squareOrCorrection * centralNum;
                centralNum = -56.67628574690703 + squareOrCorrection * centralNum;
                centralNum = 13.931260938727968 + squareOrCorrection * centralNum;
                centralNum = -1.2391658386738125 + squareOrCorrection * centralNum;
                centralDen = 1.0;
                centralDen = 1.9544885833814176 + squareOrCorrection * centralDen;
                centralDen = 4.676279128988815 + squareOrCorrection * centralDen;
                centralDen = 86.36024213908905 + squareOrCorrection * centralDen;
                centralDen = -225.46268785411937 + squareOrCorrection * centralDen;
                centralDen = 200.26021238006066 + squareOrCorrection * centralDen;
                centralDen = -82.03722561683334 + squareOrCorrection * centralDen;
                centralDen = 15.90562251262117 + squareOrCorrection * centralDen;
                centralDen = -1.1833162112133 + squareOrCorrection * centralDen;
                result = y + y * squareOrCorrection * centralNum / centralDen;
                result *= sqrt2Pi;
                return result;
            }

            // In the tails, result first holds √(−2 ln y); y = 0.025 gives about 2.716.
            // leadingTerm subtracts ln(result)/result from it, and a rational function of tInverse
            // = 1/result supplies the correction subtracted later.
            result = Math.Sqrt(-(2.0 * Math.Log(y)));
            leadingTerm = result - Math.Log(result) / result;
            tInverse = 1.0 / result;
            // √(−2 ln y) below 8, which means y above e^−32, uses the near-tail coefficients;
            // larger values use the far-tail set.
            if (result < 8.0)
            {
                nearTailNum = 4.0554489230596245;
                nearTailNum = 31.525109459989388 + tInverse * nearTailNum;
                nearTailNum = 57.16281922464213 + tInverse * nearTailNum;
                nearTailNum = 44.08050738932008 + tInverse * nearTailNum;
                nearTailNum = 14.684956192885803 + tInverse * nearTailNum;
                nearTailNum = 2.1866330685079025 + tInverse * nearTailNum;
                nearTailNum = -0.1402560791713545 + tInverse * nearTailNum;
                nearTailNum = -0.03504246268278482 + tInverse * nearTailNum;
                nearTailNum = -0.0008574567851546854 + tInverse * nearTailNum;
                nearTailDen = 1.0;
                nearTailDen = 15.779988325646675 + tInverse * nearTailDen;
                nearTailDen = 45.39076351288792 + tInverse * nearTailDen;
                nearTailDen = 41.3172038254672 + tInverse * nearTailDen;
                nearTailDen = 15.04253856929075 + tInverse * nearTailDen;
                nearTailDen = 2.504649462083094 + tInverse * nearTailDen;
                nearTailDen = -0.1421829228547878 + tInverse * nearTailDen;
                nearTailDen = -0.038080640769157834 + tInverse * nearTailDen;
                nearTailDen = -0.0009332594808954575 + tInverse * nearTailDen;
                squareOrCorrection = tInverse * nearTailNum / nearTailDen;
            }
            else
            {
                farTailNum = 3.2377489177694603;
                farTailNum = 6.915228890689842 + tInverse * farTailNum;
                farTailNum = 3.9388102529247444 + tInverse * farTailNum;
                farTailNum = 1.3330346081580755 + tInverse * farTailNum;
                farTailNum = 0.2014853895491791 + tInverse * farTailNum;
                farTailNum = 0.012371663481782003 + tInverse * farTailNum;
                farTailNum = 0.00030158155350823543 + tInverse * farTailNum;
                farTailNum = 2.658069746867375E-06 + tInverse * farTailNum;
                farTailNum = 6.239745391849833E-09 + tInverse * farTailNum;
                farTailDen = 1.0;
                farTailDen = 6.02427039364742 + tInverse * farTailDen;
                farTailDen = 3.6798356385616087 + tInverse * farTailDen;
                farTailDen = 1.3770209948908132 + tInverse * farTailDen;
                farTailDen = 0.21623699359449666 + tInverse * farTailDen;
                farTailDen = 0.01342040060885432 + tInverse * farTailDen;
                farTailDen = 0.00032801446468212774 + tInverse * farTailDen;
                farTailDen = 2.8924786474538064E-06 + tInverse * farTailDen;
                farTailDen = 6.790194080099813E-09 + tInverse * farTailDen;
                squareOrCorrection = tInverse * farTailNum / farTailDen;
            }

            // Without the fold, negate is still set and the small-y value comes out negative; y0 =
            // 0.025 gives about −1.96.
            result = leadingTerm - squareOrCorrection;
            if (negate != 0.0)
            {
                result = -result;
            }

            return result;
        }

        public double InvIncompleteBeta(double a, double b, double y)
        {
            // Finds x with IncompleteBeta(a, b, x) = y. A loop driven by state makes a start
            // guess, then runs a bracketing search that narrows [x0, x1] with matching values [yl,
            // yh], then one Newton phase that uses the beta density as the derivative. The
            // constants name the states, and a failed Newton phase returns to bracketing.
            const long StateStart = 0L;
            const long StateHalveInit = 1L;
            const long StateHalve = 2L;
            const long StateNewtonInit = 3L;
            const long StateNewton = 4L;
            const long StateNewtonFailed = 5L;
            const long StateHalveFailed = 6L;
            // aa, bb and target describe the problem actually being solved. When flipped is 1 they
            // hold b, a and 1 − y, and the answer is complemented after the loop.
            double aa = 0.0;
            double bb = 0.0;
            double target = 0.0;
            double delta = 0.0;
            double yp = 0.0;
            double result = 0.0;
            double x0 = 0.0;
            double x1 = 1.0;
            double lgm = 0.0;
            double dev = 0.0;
            double step = 0.0;
            double threshold = 0.0;
            double yl = 0.0;
            double yh = 1.0;
            double xt = 0.0;
            long iterations = 0L;
            long flipped = 0L;
            long direction = 0L;
            long newtonDone = 0L;
            double sign = 0.0;
            long state = StateStart;
            // A y of exactly 0 or 1 returns the matching end point without iterating.
            if (y == 0.0)
            {
                return 0.0;
            }

            if (y == 1.0)
            {
                return 1.0;
            }

            while (true)
            {
                if (state == StateStart)
                {
                    // If either parameter is at most 1, the search starts at the mean a/(a+b) and
                    // brackets with threshold 1e-6. Otherwise a guess built from the normal
                    // quantile is used with threshold 1e-4.
                    if (a <= 1.0 | b <= 1.0)
                    {
                        threshold = 1E-06;
                        flipped = 0L;
                        aa = a;
                        bb = b;
                        target = y;
                        result = aa / (aa + bb);
                        yp = IncompleteBeta(aa, bb, result);
                        state = StateHalveInit;
                    }
                    else
                    {
                        threshold = 0.0001;
                        // dev = −InvNormalDistribution(y) is positive for y < 0.5. Above 0.5 the
                        // problem is flipped onto its lower tail and dev changes sign with it.
                        dev = -InvNormalDistribution(y);
                        if (y > 0.5)
                        {
                            flipped = 1L;
                            aa = b;
                            bb = a;
                            target = 1.0 - y;
                            dev = -dev;
                        }
                        else
                        {
                            flipped = 0L;
                            aa = a;
                            bb = b;
                            target = y;
                        }

                        // lgm, result and delta are scratch values here. With h = 2/(1/(2aa−1) +
                        // 1/(2bb−1)) held in result, delta becomes twice the expression below, and
                        // the guess is aa/(aa + bb·e^delta).
                        lgm = (dev * dev - 3.0) / 6.0;
                        result = 2.0 / (1.0 / (2.0 * aa - 1.0) + 1.0 / (2.0 * bb - 1.0));
                        delta = dev * Math.Sqrt(result + lgm) / result - (1.0 / (2.0 * bb - 1.0) - 1.0 / (2.0 * aa - 1.0)) * (lgm + 0.8333333333333334 - 2.0 / (3.0 * result));
                        delta = 2.0 * delta;
                        // A delta below ln(MinRealNumber) ends the search at once with result 0,
                        // which is complemented after the loop if flipped.
                        if (delta < Math.Log(MinRealNumber))
                        {
                            result = 0.0;
                            break;
                        }

                        result = aa / (aa + bb * Math.Exp(delta));
                        yp = IncompleteBeta(aa, bb, result);
                        // dev now holds the relative error of the guess. Within 20% the Newton
                        // phase starts directly; otherwise bracketing runs first.
                        dev = (yp - target) / target;
                        if (Math.Abs(dev) < 0.2)
                        {
                            state = StateNewtonInit;
                        }
                        else
                        {
                            state = StateHalveInit;
                        }
                    }
                }
                else if (state == StateHalveInit)
                {
                    // direction counts consecutive moves the same way: positive while x0 rises,
                    // negative while x1 falls. step is the fraction of [x0, x1] at which the next
                    // trial point is placed.
                    direction = 0L;
                    step = 0.5;
                    iterations = 0L;
                    state = StateHalve;
                }
                else if (state == StateHalve)
                {
                    // At most 100 bracketing iterations (0 to 99). Iteration 0 reuses result and
                    // yp from the previous state instead of picking a new point.
                    if (iterations <= 99)
                    {
                        if (iterations != 0)
                        {
                            // A trial point of exactly 1 is pulled just below 1. A point of 0 is
                            // retried at the midpoint, and if that is still 0 the loop ends with
                            // 0.
                            result = x0 + step * (x1 - x0);
                            if (result == 1.0)
                            {
                                result = 0.9999999999999994;
                            }

                            if (result == 0.0)
                            {
                                step = 0.5;
                                result = x0 + step * (x1 - x0);
                                if (result == 0.0)
                                {
                                    break;
                                }
                            }

                            yp = IncompleteBeta(aa, bb, result);
                            // Bracketing hands over to Newton when the relative width
                            // (x1−x0)/(x1+x0) or the relative error of yp falls below threshold.
                            dev = (x1 - x0) / (x1 + x0);
                            if (Math.Abs(dev) < threshold)
                            {
                                state = StateNewtonInit;
                                continue;
                            }

                            dev = (yp - target) / target;
                            if (Math.Abs(dev) < threshold)
                            {
                                state = StateNewtonInit;
                                continue;
                            }
                        }

                        // yp below target means the answer lies above result, so result becomes
                        // the lower end x0.
                        if (yp < target)
                        {
                            x0 = result;
                            yl = yp;
                            // A reversal resets step to 0.5. The first two upward moves
                            // interpolate with (target − yp)/(yh − yl), the third and fourth move
                            // step halfway to 1, and later ones use 1 − (1 − step)², which turns
                            // 0.5 into 0.75.
                            if (direction < 0)
                            {
                                direction = 0L;
                                step = 0.5;
                            }
                            else if (direction > 3)
                            {
                                step = 1.0 - (1.0 - step) * (1.0 - step);
                            }
                            else if (direction > 1)
                            {
                                step = 0.5 * step + 0.5;
                            }
                            else
                            {
                                step = (target - yp) / (yh - yl);
                            }

                            direction++;
                            // Once x0 passes 0.75 the problem swaps to its complement, or back
                            // again. result is mirrored to 1 − result, the bracket resets to [0,
                            // 1] and bracketing restarts.
                            if (x0 > 0.75)
                            {
                                if (flipped == 1)
                                {
                                    flipped = 0L;
                                    aa = a;
                                    bb = b;
                                    target = y;
                                }
                                else
                                {
                                    flipped = 1L;
                                    aa = b;
                                    bb = a;
                                    target = 1.0 - y;
                                }

                                result = 1.0 - result;
                                yp = IncompleteBeta(aa, bb, result);
                                x0 = 0.0;
                                yl = 0.0;
                                x1 = 1.0;
                                yh = 1.0;
                                state = StateHalveInit;
                                continue;
                            }
                        }
                        else
                        {
                            // yp at or above target makes result the upper end x1. In flipped mode
                            // an upper end below MachineEpsilon ends the search with 0, which the
                            // final step turns into 0.9999999999999994.
                            x1 = result;
                            if (flipped == 1 & x1 < MachineEpsilon)
                            {
                                result = 0.0;
                                break;
                            }

                            yh = yp;
                            // This mirrors the rising case. A reversal resets step to 0.5 and the
                            // first two moves interpolate with (yp − target)/(yh − yl). The third
                            // and fourth halve step, and later ones square it, turning 0.5 into
                            // 0.25.
                            if (direction > 0)
                            {
                                direction = 0L;
                                step = 0.5;
                            }
                            else if (direction < -3)
                            {
                                step *= step;
                            }
                            else if (direction < -1)
                            {
                                step = 0.5 * step;
                            }
                            else
                            {
                                step = (yp - target) / (yh - yl);
                            }

                            direction--;
                        }

                        iterations++;
                        state = StateHalve;
                    }
                    else
                    {
                        // After 100 iterations without convergence, bracketing gives up.
                        state = StateHalveFailed;
                    }
                }
                else if (state == StateHalveFailed)
                {
                    // A lower end at 1 returns just below 1, and a non-positive result returns 0.
                    // Otherwise the current result goes to Newton for refinement.
                    if (x0 >= 1.0)
                    {
                        result = 0.9999999999999994;
                        break;
                    }

                    if (result <= 0.0)
                    {
                        result = 0.0;
                        break;
                    }

                    state = StateNewtonInit;
                }
                else
                {
                    if (state == StateNewtonInit)
                    {
                        // Newton runs at most once per call. A second arrival here, after a later
                        // bracketing convergence, ends the search with the current result.
                        if (newtonDone != 0)
                        {
                            break;
                        }

                        newtonDone = 1L;
                        // lgm = ln Γ(aa+bb) − ln Γ(aa) − ln Γ(bb), the log of the factor that
                        // turns x^(aa−1)(1−x)^(bb−1) into the beta density. The sign outputs are
                        // discarded.
                        lgm = LnGamma(aa + bb, ref sign) - LnGamma(aa, ref sign) - LnGamma(bb, ref sign);
                        iterations = 0L;
                        state = StateNewton;
                    }

                    if (state == StateNewton)
                    {
                        // At most eight Newton steps (0 to 7); the first reuses yp instead of
                        // evaluating it again.
                        if (iterations <= 7)
                        {
                            if (iterations != 0)
                            {
                                yp = IncompleteBeta(aa, bb, result);
                            }

                            // A value outside [yl, yh] snaps back to the matching bracket end;
                            // otherwise the bracket tightens around result.
                            if (yp < yl)
                            {
                                result = x0;
                                yp = yl;
                            }
                            else if (yp > yh)
                            {
                                result = x1;
                                yp = yh;
                            }
                            else if (yp < target)
                            {
                                x0 = result;
                                yl = yp;
                            }
                            else
                            {
                                x1 = result;
                                yh = yp;
                            }

                            // Newton needs ln(result) and ln(1 − result), so an end point of
                            // exactly 0 or 1 counts as failure.
                            if (result == 1.0 | result == 0.0)
                            {
                                state = StateNewtonFailed;
                            }
                            else
                            {
                                // delta is the log of the density at result. A density too small
                                // to represent ends the search with the current result; one too
                                // large to exponentiate counts as failure.
                                delta = (aa - 1.0) * Math.Log(result) + (bb - 1.0) * Math.Log(1.0 - result) + lgm;
                                if (delta < Math.Log(MinRealNumber))
                                {
                                    break;
                                }

                                if (delta > Math.Log(MaxRealNumber))
                                {
                                    state = StateNewtonFailed;
                                }
                                else
                                {
                                    delta = Math.Exp(delta);
                                    // The Newton step is (yp − target) divided by the density, and
                                    // xt is the new candidate.
                                    delta = (yp - target) / delta;
                                    xt = result - delta;
                                    // A candidate at or beyond a bracket end is replaced by a
                                    // point partway from result toward that end. yp is reused to
                                    // hold result's relative position in the bracket, which scales
                                    // that move. If the point still reaches 0 or 1, Newton fails.
                                    if (xt <= x0)
                                    {
                                        yp = (result - x0) / (x1 - x0);
                                        xt = x0 + 0.5 * yp * (result - x0);
                                        if (xt <= 0.0)
                                        {
                                            state = StateNewtonFailed;
                                            continue;
                                        }
                                    }

                                    if (xt >= x1)
                                    {
                                        yp = (x1 - result) / (x1 - x0);
                                        xt = x1 - 0.5 * yp * (x1 - result);
                                        if (xt >= 1.0)
                                        {
                                            state = StateNewtonFailed;
                                            continue;
                                        }
                                    }

                                    result = xt;
                                    // Converged once the step is tiny relative to result.
                                    if (Math.Abs(delta / result) < 6.40000002321596E-14)
                                    {
                                        break;
                                    }

                                    iterations++;
                                    state = StateNewton;
                                }
                            }
                        }
                        else
                        {
                            state = StateNewtonFailed;
                        }
                    }
                    else if (state == StateNewtonFailed)
                    {
                        // After a Newton failure, bracketing resumes with a much tighter
                        // threshold. Because newtonDone is set, its next hand-over ends the loop.
                        threshold = 1.280000004643192E-13;
                        state = StateHalveInit;
                    }
                }
            }

            // Undoes the flip: result becomes 1 − result, except that values at or below
            // MachineEpsilon map to 0.9999999999999994 instead of 1.
            if (flipped != 0)
            {
                if (result <= MachineEpsilon)
                {
                    result = 0.9999999999999994;
                }
                else
                {
                    result = 1.0 - result;
                }
            }

            return result;
        }

        public double Power(double Base, double Exponent)
        {
            // Wrapper over Math.Pow used by the gamma and beta routines.
            return Math.Pow(Base, Exponent);
        }

        /// <summary>
        /// Gamma function for real x. For |x| ≤ 33 the argument is moved into [2, 3) with Γ(x+1) =
        /// xΓ(x), collecting the factors in product, and a ratio of polynomials is applied. Larger
        /// magnitudes use GammaStirF. Example: Gamma(5) multiplies 4·3·2 while stepping x down to 2
        /// and returns 24.
        /// </summary>
        public double Gamma(double x)
        {
            double floorAbsX = 0;
            double numerator = 0;
            double absX = 0;
            double denominatorOrMagnitude = 0;
            double product = 0;
            double sign = 0;
            // sign stays 1 except in the large negative branch.
            sign = 1;
            absX = Math.Abs(x);
            if (absX <= 33)
            {
                product = 1;
                // Arguments of 3 or more step down to [2, 3), multiplying product by each new x.
                // For 4.5 this gives product 3.5·2.5 = 8.75 and x = 2.5.
                while (x >= 3)
                {
                    x--;
                    product *= x;
                }
                // A negative x climbs one unit at a time, dividing product by each value, until it
                // is no longer negative.
                for (; x < 0; x++)
                {
                    // An argument within 1e-9 of zero during the shift uses a first-order form
                    // product/((1 + cx)x) instead of continuing. At exactly 0 this is a division by
                    // zero and gives an infinity.
                    if (x > -1.00E-09)
                    {
                        return product / ((1 + 0.5772156649015329 * x) * x);
                    }
                    product = product / x;
                }
                // Values below 2 are divided up to [2, 3) in the same way. For 0.5, product
                // becomes 1/0.5/1.5 ≈ 1.333 and x becomes 2.5; an x below 1e-9 returns the
                // first-order form instead.
                for (; x < 2; x++)
                {
                    if (x < 1E-09)
                    {
                        return product / ((1 + 0.5772156649015329 * x) * x);
                    }
                    product = product / x;
                }
                // Integer arguments land exactly on 2 and return the collected product. Other
                // values subtract 2 and apply a ratio of polynomials, by Horner's rule, to x in
                // (0, 1).
                if (x == 2)
                {
                    return product;
                }
                x -= 2;
                numerator = 0.00016011952247675185;
                numerator = 0.0011913514700658638 + x * numerator;
                numerator = 0.010421379756176158 + x * numerator;
                numerator = 0.04763678004571372 + x * numerator;
                numerator = 0.20744822764843598 + x * numerator;
                numerator = 0.4942148268014971 + x * numerator;
                numerator = 1 + x * numerator;
                denominatorOrMagnitude = -2.3158187332412014E-05;
                denominatorOrMagnitude = 0.0005396055804933034 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = -0.004456419138517973 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = 0.011813978522206043 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = 0.035823639860549865 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = -0.23459179571824335 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = 0.0714304917030273 + x * denominatorOrMagnitude;
                denominatorOrMagnitude = 1 + x * denominatorOrMagnitude;
                return product * numerator / denominatorOrMagnitude;
            }
            else
            {
                // Beyond 33 in size, a positive x goes straight to GammaStirF. A negative x uses
                // π/(|x·sin(π·frac)|·GammaStirF(|x|)), with frac folded to at most 0.5 in size and
                // sign −1 when floor(|x|), taken before the fold, is even.
                if (x < 0)
                {
                    floorAbsX = Math.Floor(absX);
                    if (Convert.ToInt64(Math.Round(floorAbsX)) % 2 == 0)
                    {
                        sign = -1;
                    }
                    denominatorOrMagnitude = absX - floorAbsX;
                    if (denominatorOrMagnitude > 0.5)
                    {
                        floorAbsX += 1;
                        denominatorOrMagnitude = absX - floorAbsX;
                    }
                    denominatorOrMagnitude = absX * Math.Sin(Math.PI * denominatorOrMagnitude);
                    denominatorOrMagnitude = Math.Abs(denominatorOrMagnitude);
                    denominatorOrMagnitude = Math.PI / (denominatorOrMagnitude * GammaStirF(absX));
                }
                else
                {
                    denominatorOrMagnitude = GammaStirF(x);
                }
                return sign * denominatorOrMagnitude;
            }
        }

        public double InvStudentTDistribution(long k, double p)
        {
            // Returns the t whose lower-tail probability with k degrees of freedom is p, negative
            // for p < 0.5. For p between 0.25 and 0.75, the incomplete beta with parameters (½,
            // k/2) is inverted at |1 − 2p| and converted with t = √(k·z/(1 − z)). p = 0.5 returns
            // 0 directly.
            double x = 0;
            double degrees = 0;
            double betaQuantile = 0;
            long sign = 0;
            degrees = k;
            if (p > 0.25 & p < 0.75)
            {
                if (p == 0.5)
                {
                    return 0;
                }
                // For p = 0.4, |1 − 0.8| = 0.2 is inverted and the resulting t is negated because
                // p < 0.5.
                x = 1 - 2 * p;
                x = InvIncompleteBeta(0.5, 0.5 * degrees, Math.Abs(x));
                x = Math.Sqrt(degrees * x / (1 - x));
                if (p < 0.5)
                {
                    x = -x;
                }
                return x;
            }
            else
            {
                // In the tails, p is folded to the lower tail and sign holds it: -1 for
                // the lower tail, +1 for the upper. The inverse incomplete beta with parameters
                // (k/2, ½) is taken at 2p.
                sign = Convert.ToInt64(-1);
                if (p >= 0.5)
                {
                    p = 1 - p;
                    sign = Convert.ToInt64(1);
                }
                betaQuantile = InvIncompleteBeta(0.5 * degrees, 0.5, 2 * p);
                // If betaQuantile is so small that k/betaQuantile would pass MaxRealNumber, ±MaxRealNumber is
                // returned instead.
                if (MaxRealNumber * betaQuantile < degrees)
                {
                    return sign * MaxRealNumber;
                }
                // t = √(k/z − k) with z = betaQuantile, carrying the sign of the tail p came from.
                x = Math.Sqrt(degrees / betaQuantile - degrees);
                return sign * x;
            }
        }

        public double LnGamma(double x, ref double SgnGam)
        {
            double numerator = 0;
            double num1 = 0;
            double correction = 0;
            double num3 = 0;
            double negX = 0;
            double shifted = 0;
            double lnGammaNegX = 0;
            double product = 0;
            double lnPi = 0;
            double lnSqrt2Pi = 0;
            double ignoredSign = 0;
            // SgnGam is reset on every call and reports the sign of Γ(x); the return value is
            // ln|Γ(x)|.
            SgnGam = 1;
            lnPi = 1.1447298858494002;
            lnSqrt2Pi = 0.9189385332046728;
            // Large negative x uses ln π − ln(|x|·sin(π·frac)) − ln Γ(|x|) with frac folded into
            // [0, 0.5]. The recursive call takes the series branch because |x| > 34.
            if (x < -34)
            {
                negX = -x;
                lnGammaNegX = LnGamma(negX, ref ignoredSign);
                num3 = Math.Floor(negX);
                // The sign is −1 when floor(|x|) is even, as in Gamma.
                if (Convert.ToInt64(Math.Round(num3)) % 2 == 0)
                {
                    SgnGam = -1;
                }
                else
                {
                    SgnGam = 1;
                }
                product = negX - num3;
                if (product > 0.5)
                {
                    num3 += 1;
                    product = num3 - negX;
                }
                product = negX * Math.Sin(Math.PI * product);
                return lnPi - Math.Log(product) - lnGammaNegX;
            }
            if (x < 13)
            {
                product = 1;
                num3 = 0;
                shifted = x;
                // The argument is moved into [2, 3), with the product of the skipped factors in
                // product. A negative product means Γ(x) is negative.
                while (shifted >= 3)
                {
                    num3 -= 1;
                    shifted = x + num3;
                    product *= shifted;
                }
                while (shifted < 2)
                {
                    product = product / shifted;
                    num3 += 1;
                    shifted = x + num3;
                }
                if (product < 0)
                {
                    SgnGam = -1;
                    product = -product;
                }
                else
                {
                    SgnGam = 1;
                }
                // Integer arguments stop exactly at 2; x = 5 collects 4·3·2 and returns ln 24.
                // Other values move x to shifted − 2 in (0, 1) and add a ratio of two polynomials
                // to ln product.
                if (shifted == 2)
                {
                    return Math.Log(product);
                }
                num3 -= 2;
                x = x + num3;
                numerator = -1378.2515256912086;
                numerator = -38801.631513463784 + x * numerator;
                numerator = -331612.9927388712 + x * numerator;
                numerator = -1162370.974927623 + x * numerator;
                numerator = -1721737.0082083966 + x * numerator;
                numerator = -853555.6642457654 + x * numerator;
                num1 = 1;
                num1 = -351.81570143652345 + x * num1;
                num1 = -17064.210665188115 + x * num1;
                num1 = -220528.59055385445 + x * num1;
                num1 = -1139334.4436798252 + x * num1;
                num1 = -2532523.0717758294 + x * num1;
                num1 = -2018891.4143353277 + x * num1;
                num3 = x * numerator / num1;
                return Math.Log(product) + num3;
            }
            else
            {
                // From 13 upward the form (x − ½)ln x − x + lnSqrt2Pi is used, plus a correction
                // in 1/x². The correction is dropped above 1e8 and cut to three terms from 1000
                // on.
                num1 = (x - 0.5) * Math.Log(x) - x + lnSqrt2Pi;
                if (x > 100000000)
                {
                    return num1;
                }
                num3 = 1 / (x * x);
                if (x >= 1000)
                {
                    num1 += ((0.0007936507936507938 * num3 - 0.002777777777777778) * num3 + 0.08333333333333333) / x;
                }
                else
                {
                    correction = 0.0008116141674705084;
                    correction = -0.0005950619042843014 + num3 * correction;
                    correction = 0.0007936503404577169 + num3 * correction;
                    correction = -0.002777777777300997 + num3 * correction;
                    correction = 0.0833333333333332 + num3 * correction;
                    num1 += correction / x;
                }
                return num1;
            }
        }

        private double GammaStirF(double X)
        {
            double pow = 0;
            double num = 0;
            double series = 0;
            // Γ(X) as 2.5066282746310007 · X^(X−½)/e^X · num, where num = 1 + (1/X)·series. That
            // constant is the same value named sqrt2Pi in InvNormalDistribution. Gamma is the only
            // caller, and only for |x| > 33.
            num = 1 / X;
            series = 0.0007873113957930937;
            series = -0.00022954996161337813 + num * series;
            series = -0.0026813261780578124 + num * series;
            series = 0.0034722222160545866 + num * series;
            series = 0.08333333333334822 + num * series;
            num = 1 + num * series;
            pow = Math.Exp(X);
            // Above 143.01608 the power is formed as two halves X^(X/2 − ¼), with e^X divided into
            // one of them before they are multiplied, which keeps the intermediate values smaller.
            if (X > 143.01608)
            {
                double halfPower = Power(X, 0.5 * X - 0.25);
                pow = halfPower * (halfPower / pow);
            }
            else
            {
                pow = Power(X, X - 0.5) / pow;
            }
            return 2.5066282746310007 * pow * num;
        }

        private double IncompleteBetaFE(double a, double b, double x, double big, double biginv)
        {
            double term = 0;
            double numer = 0;
            double numerPrev = 0;
            double numerPrev2 = 0;
            double denom = 0;
            double denomPrev = 0;
            double denomPrev2 = 0;
            double oddNum1 = 0;
            double oddNum2 = 0;
            double oddDen1 = 0;
            double oddDen2 = 0;
            double evenNum1 = 0;
            double evenNum2 = 0;
            double evenDen1 = 0;
            double evenDen2 = 0;
            double convergent = 0;
            double relChange = 0;
            double answer = 0;
            double threshold = 0;
            long passes = 0;
            // Evaluates the continued fraction by the three-term recurrence numer = numerPrev +
            // numerPrev2·term, and the same for denom. Each pass applies one negative odd term and
            // one positive even term; their coefficient counters advance at the end of the pass.
            oddNum1 = a;
            oddNum2 = a + b;
            oddDen1 = a;
            oddDen2 = a + 1;
            evenNum1 = 1;
            evenNum2 = b - 1;
            evenDen1 = oddDen2;
            evenDen2 = a + 2;
            numerPrev2 = 0;
            denomPrev2 = 1;
            numerPrev = 1;
            denomPrev = 1;
            answer = 1;
            convergent = 1;
            passes = Convert.ToInt64(0);
            threshold = 1.5000000054412406E-15;
            do
            {
                // On the first pass term = −x·a·(a+b)/(a·(a+1)) = −x(a+b)/(a+1). The even term
                // that follows is x·1·(b−1)/((a+1)(a+2)).
                term = -(x * oddNum1 * oddNum2 / (oddDen1 * oddDen2));
                numer = numerPrev + numerPrev2 * term;
                denom = denomPrev + denomPrev2 * term;
                numerPrev2 = numerPrev;
                numerPrev = numer;
                denomPrev2 = denomPrev;
                denomPrev = denom;
                term = x * evenNum1 * evenNum2 / (evenDen1 * evenDen2);
                numer = numerPrev + numerPrev2 * term;
                denom = denomPrev + denomPrev2 * term;
                numerPrev2 = numerPrev;
                numerPrev = numer;
                denomPrev2 = denomPrev;
                denomPrev = denom;
                // A zero denominator keeps the previous convergent, and a zero convergent forces
                // relChange = 1 so the loop continues.
                if (denom != 0)
                {
                    convergent = numer / denom;
                }
                if (convergent != 0)
                {
                    relChange = Math.Abs((answer - convergent) / convergent);
                    answer = convergent;
                }
                else
                {
                    relChange = 1;
                }
                // Stops when successive convergents differ by less than threshold relative to the
                // new one, or after 300 passes. Either way the latest nonzero convergent is
                // returned.
                if (relChange < threshold)
                {
                    break;
                }
                oddNum1 += 1;
                oddNum2 += 1;
                oddDen1 += 2;
                oddDen2 += 2;
                evenNum1 += 1;
                evenNum2 -= 1;
                evenDen1 += 2;
                evenDen2 += 2;
                // Scaling both previous numerators and denominators by the same factor leaves
                // their ratio unchanged while keeping the recurrence within double range.
                if (Math.Abs(denom) + Math.Abs(numer) > big)
                {
                    numerPrev2 *= biginv;
                    numerPrev *= biginv;
                    denomPrev2 *= biginv;
                    denomPrev *= biginv;
                }
                if (Math.Abs(denom) < biginv || Math.Abs(numer) < biginv)
                {
                    numerPrev2 *= big;
                    numerPrev *= big;
                    denomPrev2 *= big;
                    denomPrev *= big;
                }
                passes += 1;
            }
            while (passes != 300);
            return answer;
        }

        private double IncompleteBetaFE2(double a, double b, double x, double big, double biginv)
        {
            double term = 0;
            double numer = 0;
            double numerPrev = 0;
            double numerPrev2 = 0;
            double denom = 0;
            double denomPrev = 0;
            double denomPrev2 = 0;
            double oddNum1 = 0;
            double oddNum2 = 0;
            double oddDen1 = 0;
            double oddDen2 = 0;
            double evenNum1 = 0;
            double evenNum2 = 0;
            double evenDen1 = 0;
            double evenDen2 = 0;
            double convergent = 0;
            double relChange = 0;
            double answer = 0;
            double z = 0;
            double threshold = 0;
            long passes = 0;
            oddNum1 = a;
            oddNum2 = b - 1;
            oddDen1 = a;
            oddDen2 = a + 1;
            evenNum1 = 1;
            evenNum2 = a + b;
            evenDen1 = a + 1;
            evenDen2 = a + 2;
            numerPrev2 = 0;
            denomPrev2 = 1;
            numerPrev = 1;
            denomPrev = 1;
            // Uses the same recurrence as IncompleteBetaFE but in z = x/(1 − x). The b − 1 factor
            // sits in the odd terms and falls, and a + b sits in the even terms and rises.
            // IncompleteBeta divides the result by 1 − x.
            z = x / (1 - x);
            answer = 1;
            convergent = 1;
            passes = Convert.ToInt64(0);
            threshold = 1.5000000054412406E-15;
            do
            {
                // On the first pass term = −z·a·(b−1)/(a(a+1)), followed by
                // z·1·(a+b)/((a+1)(a+2)).
                term = -(z * oddNum1 * oddNum2 / (oddDen1 * oddDen2));
                numer = numerPrev + numerPrev2 * term;
                denom = denomPrev + denomPrev2 * term;
                numerPrev2 = numerPrev;
                numerPrev = numer;
                denomPrev2 = denomPrev;
                denomPrev = denom;
                term = z * evenNum1 * evenNum2 / (evenDen1 * evenDen2);
                numer = numerPrev + numerPrev2 * term;
                denom = denomPrev + denomPrev2 * term;
                numerPrev2 = numerPrev;
                numerPrev = numer;
                denomPrev2 = denomPrev;
                denomPrev = denom;
                if (denom != 0)
                {
                    convergent = numer / denom;
                }
                if (convergent != 0)
                {
                    relChange = Math.Abs((answer - convergent) / convergent);
                    answer = convergent;
                }
                else
                {
                    relChange = 1;
                }
                if (relChange < threshold)
                {
                    break;
                }
                oddNum1 += 1;
                oddNum2 -= 1;
                oddDen1 += 2;
                oddDen2 += 2;
                evenNum1 += 1;
                evenNum2 += 1;
                evenDen1 += 2;
                evenDen2 += 2;
                if (Math.Abs(denom) + Math.Abs(numer) > big)
                {
                    numerPrev2 *= biginv;
                    numerPrev *= biginv;
                    denomPrev2 *= biginv;
                    denomPrev *= biginv;
                }
                if (Math.Abs(denom) < biginv || Math.Abs(numer) < biginv)
                {
                    numerPrev2 *= big;
                    numerPrev *= big;
                    denomPrev2 *= big;
                    denomPrev *= big;
                }
                passes += 1;
            }
            while (passes != 300);
            return answer;
        }

        private double IncompleteBetaPS(double a, double b, double x, double MAXGAM)
        {
            double sum = 0;
            double productOrFactor = 0;
            double ratioOrLogPower = 0;
            double term = 0;
            double firstTerm = 0;
            double index = 0;
            double tolerance = 0;
            double invA = 0;
            double ignoredSign = 0;
            // Power series: 1/a plus terms (1−b)(2−b)…(k−b)·x^k/(k!·(a+k)), then scaled by
            // x^a·Γ(a+b)/(Γ(a)Γ(b)). firstTerm is the k = 1 term and is added after the loop
            // together with 1/a.
            invA = 1 / a;
            ratioOrLogPower = (1 - b) * x;
            term = ratioOrLogPower / (a + 1);
            firstTerm = term;
            productOrFactor = ratioOrLogPower;
            index = 2;
            sum = 0;
            // The first term is tested before the loop, so a zero first term (b = 1) skips the
            // loop entirely.
            tolerance = MachineEpsilon * invA;
            // When b is a positive integer, the factor (index - b) reaches zero and the series ends
            // exactly there.
            while (Math.Abs(term) > tolerance)
            {
                ratioOrLogPower = (index - b) * x / index;
                productOrFactor *= ratioOrLogPower;
                term = productOrFactor / (a + index);
                sum += term;
                index += 1;
            }
            sum += firstTerm;
            sum += invA;
            ratioOrLogPower = a * Math.Log(x);
            // Γ values are used directly when a + b is below MAXGAM and a·ln x is within ln
            // MaxRealNumber. Otherwise the same product is formed in logs and gives 0 below ln
            // MinRealNumber.
            if (a + b < MAXGAM & Math.Abs(ratioOrLogPower) < Math.Log(MaxRealNumber))
            {
                productOrFactor = Gamma(a + b) / (Gamma(a) * Gamma(b));
                sum = sum * productOrFactor * Power(x, a);
            }
            else
            {
                productOrFactor = LnGamma(a + b, ref ignoredSign) - LnGamma(a, ref ignoredSign) - LnGamma(b, ref ignoredSign) + ratioOrLogPower + Math.Log(sum);
                if (productOrFactor < Math.Log(MinRealNumber))
                {
                    sum = 0;
                }
                else
                {
                    sum = Math.Exp(productOrFactor);
                }
            }
            return sum;
        }

        //
        // Summary:
        //     Incomplete beta integral
        //
        // Remarks:
        //     Returns incomplete beta integral of the arguments, evaluated from zero to x.
        //
        // Parameters:
        //   x:
        //     Argument, between 0 and 1
        public double IncompleteBeta(double a, double b, double x)
        {
            // Returns 0 at x = 0 and 1 at x = 1. Otherwise it uses the power series when b·x ≤ 1
            // and x ≤ 0.95. Failing that, it swaps to the complement when x lies past a/(a+b) and
            // multiplies a continued fraction by x^a(1−x)^b·Γ(a+b)/(a·Γ(a)Γ(b)), complementing the
            // result if swapped.
            double result = 0;
            double num1 = 0;
            double complementX = 0;
            double complementOrFraction = 0;
            double num4 = 0;
            long swapped = 0;
            double big = 0;
            double biginv = 0;
            double maxGam = 0;
            double minLog = 0;
            double maxLog = 0;
            // big and biginv go to the continued fractions. maxGam goes to
            // IncompleteBetaPS as MAXGAM and also caps a+b for the direct Gamma products below.
            big = 4503599627370496;
            biginv = 2.2204460492503131E-16;
            maxGam = 171.6243769563027;
            minLog = Math.Log(MinRealNumber);
            maxLog = Math.Log(MaxRealNumber);
            if (x == 0)
            {
                result = 0;
                return result;
            }
            else if (x == 1)
            {
                result = 1;
                return result;
            }

            swapped = Convert.ToInt64(0);
            // For IncompleteBeta(1, 1, 0.3) the series is just 1/a = 1 and the factor
            // Γ(2)/(Γ(1)Γ(1)) = 1, so the result is 0.3^1 = 0.3.
            if (b * x <= 1 & x <= 0.95)
            {
                result = IncompleteBetaPS(a, b, x, maxGam);
                return result;
            }

            complementOrFraction = 1 - x;
            // For x beyond the mean a/(a+b), the symmetry I_x(a, b) = 1 - I_(1-x)(b, a) is used: a
            // and b swap, x becomes 1 - x, and swapped marks that the result must be complemented. In
            // both branches complementX ends up as 1 - x of the problem actually solved.
            if (x > a / (a + b))
            {
                swapped = Convert.ToInt64(1);
                num1 = a;
                a = b;
                b = num1;
                complementX = x;
                x = complementOrFraction;
            }
            else
            {
                complementX = complementOrFraction;
            }

            // After a swap the series condition is tested again on the new b and x. Its result is
            // complemented, with values at or below MachineEpsilon mapped to 0.99999999999999944.
            if (swapped == 1 & b * x <= 1 & x <= 0.95)
            {
                num1 = IncompleteBetaPS(a, b, x, maxGam);
                if (num1 <= MachineEpsilon)
                {
                    result = 0.99999999999999944;
                }
                else
                {
                    result = 1 - num1;
                }
                return result;
            }

            // When a + b > 2, num4 < 0 means x < (a − 1)/(a + b − 2). That side uses
            // IncompleteBetaFE; the other uses IncompleteBetaFE2 divided by 1 − x.
            num4 = x * (a + b - 2) - (a - 1);
            if (num4 < 0)
            {
                complementOrFraction = IncompleteBetaFE(a, b, x, big, biginv);
            }
            else
            {
                complementOrFraction = IncompleteBetaFE2(a, b, x, big, biginv) / complementX;
            }

            num4 = a * Math.Log(x);
            num1 = b * Math.Log(complementX);
            // The prefactor x^a (1-x)^b Γ(a+b)/(a Γ(a) Γ(b)) is multiplied out directly when a+b
            // is below the maxGam limit and both logs are within the log of 1e300. Otherwise the
            // same product is formed in logs.
            if (a + b < maxGam & Math.Abs(num4) < maxLog & Math.Abs(num1) < maxLog)
            {
                num1 = Power(complementX, b);
                num1 *= Power(x, a);
                num1 /= a;
                num1 *= complementOrFraction;
                num1 *= Gamma(a + b) / (Gamma(a) * Gamma(b));
                if (swapped == 1)
                {
                    if (num1 <= MachineEpsilon)
                    {
                        result = 0.99999999999999944;
                    }
                    else
                    {
                        result = 1 - num1;
                    }
                }
                else
                {
                    result = num1;
                }
                return result;
            }

            // Log-space form of the same product; below minLog it gives 0, and the result is then
            // complemented if swapped.
            double ignoredSign = 0;
            num4 = num4 + num1 + LnGamma(a + b, ref ignoredSign) - LnGamma(a, ref ignoredSign) - LnGamma(b, ref ignoredSign);
            num4 += Math.Log(complementOrFraction / a);
            if (num4 < minLog)
            {
                num1 = 0;
            }
            else
            {
                num1 = Math.Exp(num4);
            }

            if (swapped == 1)
            {
                if (num1 <= MachineEpsilon)
                {
                    num1 = 0.99999999999999944;
                }
                else
                {
                    num1 = 1 - num1;
                }
            }
            result = num1;
            return result;
        }

        public double StudentTDistribution(long k, double t)
        {
            double absT = 0;
            double degrees = 0;
            double tRatio = 0;
            double seriesSum = 0;
            double seriesTerm = 0;
            double centralProb = 0;
            double tOverSqrtK = 0;
            long index = 0;
            // Returns the lower-tail probability P(T ≤ t) with k degrees of freedom; t = 0 gives
            // 0.5 without any computation.
            if (t == 0)
            {
                return 0.5;
            }

            // Below −2 the tail comes from the incomplete beta as 0.5·I(k/(k+t²); k/2, ½). For k =
            // 1 and t = −3 that is 0.5·I(0.1; 0.5, 0.5).
            if (t < -2)
            {
                degrees = k;
                tRatio = degrees / (degrees + t * t);
                return 0.5 * IncompleteBeta(0.5 * degrees, 0.5, tRatio);
            }

            if (t < 0)
            {
                absT = -t;
            }
            else
            {
                absT = t;
            }

            degrees = k;
            tRatio = 1 + absT * absT / degrees;
            // Otherwise a finite series is summed. Odd k starts from atan(|t|/√k), even k from the
            // series alone. Terms stop at index k-2 or when they fall below MachineEpsilon
            // relative to the sum. centralProb is P(|T| ≤ |t|), which is given the sign of t and mapped
            // to 0.5 + 0.5·centralProb.
            if (k % 2 != 0)
            {
                tOverSqrtK = absT / Math.Sqrt(degrees);
                centralProb = Math.Atan(tOverSqrtK);
                // For k = 1 there is no series, so centralProb = atan(|t|)·2/π. t = 1 gives 0.5,
                // and the result is 0.75.
                if (k > 1)
                {
                    seriesSum = 1;
                    seriesTerm = 1;
                    index = Convert.ToInt64(3);
                    while (index <= k - 2 & seriesTerm / seriesSum > MachineEpsilon)
                    {
                        // index is a long, but tRatio is a double, so this division is done in
                        // floating point.
                        seriesTerm *= (index - 1) / (tRatio * index);
                        seriesSum += seriesTerm;
                        index = Convert.ToInt64(index + 2);
                    }
                    centralProb += seriesSum * tOverSqrtK / tRatio;
                }
                centralProb = centralProb * 2 / Math.PI;
            }
            else
            {
                seriesSum = 1;
                seriesTerm = 1;
                index = Convert.ToInt64(2);
                while (index <= k - 2 & seriesTerm / seriesSum > MachineEpsilon)
                {
                    seriesTerm *= (index - 1) / (tRatio * index);
                    seriesSum += seriesTerm;
                    index = Convert.ToInt64(index + 2);
                }
                // For k = 2 the loop does not run and the series stays 1. With t = 1, centralProb
                // = 1/√(1.5·2) ≈ 0.577 and the result is about 0.789.
                centralProb = seriesSum * absT / Math.Sqrt(tRatio * degrees);
            }
            if (t < 0)
            {
                centralProb = -centralProb;
            }
            return 0.5 + 0.5 * centralProb;
        }

        public double findTvalue(float prob, int df)
        {
            // Passes prob as the lower-tail p with df widened to long, so callers get negative
            // values for prob < 0.5.
            return InvStudentTDistribution(df, prob);
        }

        public int gamma(int n)
        {
            // Computes (n − 1)! as an int by multiplying n − 1 down to 2, so gamma(5) = 4·3·2 =
            // 24. When n − 1 is below 3 the loop does not run and n − 1 itself is returned (0 for
            // n = 1). From n = 14 the product exceeds int range and wraps in an unchecked context.
            int product = n - 1;
            for (int i = product - 1; i >= 2; i--)
            {
                product *= i;
            }
            return product;
        }

        public StepHolder tValueConf()
        {
            // Uses the full a as the lower-tail probability, with df rounded to an int, so the
            // shown value is negative when a < 0.5.
            double tValue = findTvalue(float.Parse(a), Convert.ToInt32(df));
            string tText = tValue.ToString();
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Find the t-value for the given confidence level and degrees of freedom. This is normally done using a table of t-values.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { tText }));
            stepHolder.Add(probStep);
            return stepHolder;
        }

        public StepHolder tValue()
        {
            StepHolder stepHolder = new StepHolder();
            // A zero population mean in uxb makes tScore use the mean and sigma fields; otherwise
            // uxb and sxb are passed in. uxb must parse as a float.
            if (float.Parse(uxb) == 0)
            {
                stepHolder.merge(tScore("", ""));
            }
            else
            {
                stepHolder.merge(tScore(uxb, sxb));
            }
            // The statistic is the last value of the tScore steps; it is compared with the table
            // value computed next.
            float statistic = float.Parse(stepHolder.last);
            // The critical value comes from the z table at the full a. It keeps the lower-tail
            // sign for a "<" claim and is made positive otherwise.
            double critical = probToZscore(float.Parse(a));
            if (meanEq.Equal.IndexOf("<") < 0)
            {
                critical = Math.Abs(critical);
            }
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("The critical value represents the z-score that provides a significance level of {0}.", new object[] { a }));
            probStep.Add(new Explanation("{0}", new object[] { string.Concat("z=", critical) }));
            stepHolder.Add(probStep);
            // This is the same decision rule as claimMean. Without '<', a statistic at or above
            // the positive critical value is supported; with '<', one at or below the negative
            // value is.
            if (meanEq.Equal.IndexOf("<") < 0)
            {
                if (statistic >= critical)
                {
                    ProbStep probStep1 = new ProbStep();
                    probStep1.Add(new Explanation("Since the z-score of the test statistic is greater than the critical value, there is sufficient evidence to support the hypothesis {0}.", new object[] { meanEq.str }));
                    probStep1.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                    stepHolder.Add(probStep1);
                }
                else
                {
                    ProbStep probStep2 = new ProbStep();
                    probStep2.Add(new Explanation("Since the z-score of the test statistic is less than the critical value, there is not sufficient evidence to support the hypothesis {0}.", new object[] { meanEq.str }));
                    probStep2.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                    stepHolder.Add(probStep2);
                }
            }
            else if (statistic <= critical)
            {
                ProbStep probStep3 = new ProbStep();
                probStep3.Add(new Explanation("Since the z-score of the test statistic is less than the critical value, there is sufficient evidence to support the hypothesis {0}.", new object[] { meanEq.str }));
                probStep3.Add(new Explanation("{0}", new object[] { string.Concat(statistic, "<", critical) }));
                stepHolder.Add(probStep3);
            }
            else
            {
                ProbStep probStep4 = new ProbStep();
                probStep4.Add(new Explanation("Since the z-score of the test statistic is greater than the critical value, there is not sufficient evidence to support the hypothesis {0}.", new object[] { meanEq.str }));
                probStep4.Add(new Explanation("{0}", new object[] { string.Concat(statistic, ">", critical) }));
                stepHolder.Add(probStep4);
            }
            return stepHolder;
        }

        public StepHolder approxBinomial()
        {
            // Normal approximation to a binomial. µ = np and σ = √(npq) are computed through
            // PolyOper and stored in the mean and sigma fields, and zScore then uses the x field
            // with them. The fields stay changed for later calls. For n = 100 and p = q = 0.5,
            // mean is 50 and sigma 5, so x = 60 gives z = 2.
            StepHolder stepHolder = new StepHolder();
            StepHolder stepHolder1 = new StepHolder();
            stepHolder1.add("µ=np", "The mean of the binomial distribution can be found using the formula.", "", "", false, false, false, false, "", 1, null);
            string meanFormula = "(" + n + ")(" + p + ")";
            stepHolder1.add(meanFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            stepHolder1.merge((new PolyOper(meanFormula, _probInfo)).simplify(false), "Simplify the expression.");
            // mean is parsed from the simplified result, so it must be set before zScore runs
            // below; a non-numeric result makes float.Parse throw.
            mean = float.Parse(stepHolder1.last);
            stepHolder.merge(stepHolder1, "Find the mean of the binomial distribution.");
            StepHolder stepHolder2 = new StepHolder();
            stepHolder2.add("σ=~(npq)~", "The standard deviation of the binomial distribution can be found using the formula.", "", "", false, false, false, false, "", 1, null);
            string sigmaFormula = "~((" + n + ")(" + p + ")(" + q + "))~";
            stepHolder2.add(sigmaFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            stepHolder2.merge((new PolyOper(sigmaFormula, _probInfo)).simplify(false), "Simplify the expression.");
            sigma = float.Parse(stepHolder2.last);
            stepHolder.merge(stepHolder2, "Find the standard deviation of the binomial distribution.");
            StepHolder stepHolder3 = zScore("");
            stepHolder3.CreateMoreSteps(new Explanation("Use the calculated values to find the z-score.", new object[0]));
            stepHolder.merge(stepHolder3);
            return stepHolder;
        }

        public StepHolder zProp()
        {
            // Proportion test: p̂ = x/n as a decimal, then z = (p̂ − p)/√(pq/n). For x = 45, n =
            // 100 and p = q = 0.5, p̂ = 0.45 and z = −0.05/0.05 = −1.
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Find the mean of the binomial distribution using the formula.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { new Equality(new Variable("z", null, null, null), new Fraction(new Addition(new Variable("p", new WordLiteral("sample", null, null, null), null, null), new Variable("p", null, null, null), true, false, false, null, null).Negate(), new Radical((Node)2, new Fraction(new Multiplication((Node)new Variable("p", null, null, null), (Node)new Variable("q", null, null, null), true, true, false, false, (Node)null, (Explanation)null), new Variable("n", null, null, null), false, false, null, null), (bool?)null, null, null), false, false, null, null), null, null) }));
            stepHolder.Add(probStep);
            StepHolder stepHolder2 = new StepHolder();
            stepHolder2.add("x/n", "The population proportion is the number of true results (#x#) divided by the total samples (#n#).", "", "", false, false, false, false, "", 1, null);
            stepHolder2.add(string.Concat(x, "/(", n, ")"), "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            stepHolder2.add((new PolyStr(string.Concat(x, "/(", n, ")"))).toDecimalStr(), "Simplify the expression.", "", "", false, false, false, false, "", 1, null);
            stepHolder.merge(stepHolder2, "Find the population proportion.");
            // At this point rightSide() is p̂, the value just merged from stepHolder2.
            stepHolder.add(string.Concat(new string[] { "(", stepHolder.rightSide(), "-(", p, "))/~((", p, "*", q, ")/(", n, "))~" }), "Fill in the known values to find #z#.", "", "", false, false, false, false, "", 1, null);
            stepHolder.merge((new PolyOper(stepHolder.rightSide(), _probInfo)).simplify(false), "Simplify the expression.");
            return stepHolder;
        }

        public StepHolder createTable(float prob = -1f, float zscore = -1f)
        {
            double centerZ;
            float heading;
            StepHolder stepHolder = new StepHolder();
            string grid = "<Z>GRID,11,6,";
            // The table centres on the z value for prob, rounded to 2 places. The default prob of
            // −1 makes InvNormalDistribution return −MaxRealNumber, which leaves no data rows.
            centerZ = Math.Round(InvNormalDistribution(prob), 2);
            grid = string.Concat(grid, "z,");
            // The header row holds 'z' and then the column offsets from 0 to 0.09, added in float
            // steps of 0.01.
            for (heading = 0; heading <= 0.09f; heading += 0.01f)
            {
                grid = string.Concat(grid, heading, ",");
            }
            float firstRow = 0;
            float lastRow = 0;
            // Data rows cover centerZ ± 0.2, rounded to one decimal and stepped by 0.1, never
            // starting below 0. prob 0.8413 centres at 1.00 and gives rows from 0.8 to 1.2.
            firstRow = Convert.ToSingle(Math.Round(centerZ - 0.2, 1));
            lastRow = Convert.ToSingle(Math.Round(centerZ + 0.2, 1));
            if (firstRow < 0)
            {
                firstRow = 0;
            }
            for (heading = firstRow; heading <= lastRow; heading += 0.1f)
            {
                grid = string.Concat(grid, heading, ",");
                for (float i = 0; i <= 0.09f; i += 0.01f)
                {
                    // Each cell is the area from 0 to row + column, rounded to 4 places with
                    // leading zeros trimmed. So 0.3413 is written as ".3413", and a zero area
                    // becomes an empty cell.
                    grid = string.Concat(grid, Convert.ToString(Math.Round(area(heading + i, 0), 4)).TrimStart(new char[] { '0' }), ",");
                }
            }
            // The grid is closed with the "<z>" marker that matches the opening "<Z>".
            grid = string.Concat(grid, "<z>");
            stepHolder.add(grid, "Show the table.", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public StepHolder findZscore(float prob)
        {
            // InvNormalDistribution inverts the lower-tail probability, so after rounding to two
            // places prob 0.975 gives z = 1.96 and 0.025 gives −1.96.
            double z = Math.Round(InvNormalDistribution(prob), 2);
            string zText = string.Concat("z=", z);
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("To find the z-score for the standard normal distribution that corresponds to the given probability, look up the values in a standard table and find the closest match.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { zText }));
            stepHolder.Add(probStep);
            return stepHolder;
        }

        public double probToZscore(double prob)
        {
            // Looks prob up in zScoreList instead of computing it. Values below 0.5 are searched
            // as given and the result is negated. Others are folded to 1 − prob first, so 0.975 is
            // searched as 0.025 and returns +1.96.
            Hashtable hashtables = zScoreList();
            int sign = 1;
            if (prob < 0.5)
            {
                sign = -1;
            }
            else
            {
                prob = 1 - prob;
            }
            // Rows are visited in the Hashtable's key order, which need not be the order they were
            // added, and the first row with a hit returns. Within a row, entry i stands for key +
            // (9 − i)/100.
            foreach (string key in hashtables.Keys)
            {
                string[] value = (string[])hashtables[key];
                for (int i = 8; i >= 0; i--)
                {
                    float entry = float.Parse(value[i]);
                    float nextEntry = float.Parse(value[i + 1]);
                    // An entry equal to prob at 4 decimals returns its own value. For example
                    // 0.025 matches index 3 of row "1.9", giving 1.9 + 6/100 = 1.96, negated when
                    // prob was not folded.
                    if (Math.Round(entry, 4) == Math.Round(prob, 4))
                    {
                        return Math.Round(float.Parse(key) + (double)(9 - i) / 100, 2) * sign;
                    }
                    if (Math.Round(nextEntry, 4) == Math.Round(prob, 4))
                    {
                        return Math.Round(float.Parse(key) + (double)(9 - (i + 1)) / 100, 2) * sign;
                    }
                    // A prob strictly between two neighbours in the same row takes the nearer one,
                    // and the lower index on a tie.
                    if (prob > entry & prob < nextEntry)
                    {
                        if (Math.Abs(prob - entry) <= Math.Abs(prob - nextEntry))
                        {
                            return Math.Round(float.Parse(key) + (double)(9 - i) / 100, 2) * sign;
                        }
                        return Math.Round(float.Parse(key) + (double)(9 - (i + 1)) / 100, 2) * sign;
                    }
                }
            }
            // −1 is returned without the sign when no entry matches or brackets prob, for example
            // a folded prob below 0.0002.
            return -1;
        }

        /// <summary>
        /// Probability for a z interval. For a double inequality, the area from 0 to each |bound|
        /// is taken and given that bound's sign, then the two are subtracted; for -1&lt;z&lt;2 that
        /// is 0.4772 - (-0.3413) = 0.8185. A leftArea inequality is solved for its variable and read
        /// as a left or right tail.
        /// </summary>
        public StepHolder probZscore(string interval)
        {
            StepHolder stepHolder = new StepHolder();
            MultiIneqStr multiIneqStr = new MultiIneqStr(interval);
            StepHolder stepHolder1 = new StepHolder();
            if (multiIneqStr.Equal2 != "")
            {
                // Each area is measured from 0 to |bound|; the sign goes back in when the
                // difference string is built below.
                float leftArea = area(Math.Abs(float.Parse(multiIneqStr.LeftSide.str)), 0f);
                float rightArea = area(Math.Abs(float.Parse(multiIneqStr.RightSide.str)), 0f);
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("Find the value in a look up table of the probability of a z-score of less than {0}.", new object[] { leftArea }));
                probStep.Add(new Explanation("{0} has an area under the curve {1}", new object[] { string.Concat("z=", multiIneqStr.LeftSide.str), leftArea }));
                stepHolder.Add(probStep);
                ProbStep probStep1 = new ProbStep();
                probStep1.Add(new Explanation("Find the value in a look up table of the probability of a z-score of less than {0}.", new object[] { rightArea }));
                probStep1.Add(new Explanation("{0} has an area under the curve {1}", new object[] { string.Concat("z=", multiIneqStr.RightSide.str), rightArea }));
                stepHolder.Add(probStep1);
                string difference = null;
                // isNegative on each side decides whether its area carries a minus sign. For
                // 0.5<z<1.5 the string is "0.4332-(0.1915)", which PolyOper simplifies to about
                // 0.2417.
                if (multiIneqStr.RightSide.isNegative)
                {
                    difference = string.Concat("-", rightArea);
                }
                else
                {
                    difference = Convert.ToString(rightArea);
                }
                if (multiIneqStr.LeftSide.isNegative)
                {
                    difference = string.Concat(new object[] { difference, "-(-", leftArea, ")" });
                }
                else
                {
                    difference = string.Concat(new object[] { difference, "-(", leftArea, ")" });
                }
                ProbStep probStep2 = new ProbStep();
                probStep2.Add(new Explanation("To find the area between the two z-scores, subtract the smaller z-score value from the larger one. For any negative z-score, change the sign of the result to negative.", new object[0]));
                probStep2.Add(new Explanation("{0}", new object[] { difference }));
                stepHolder.Add(probStep2);
                stepHolder1.merge((new Solver.Core.PolyOper(difference, _probInfo)).simplify(false));
                stepHolder1.CreateMoreSteps(new Explanation("Find the area between the two z-scores.", new object[0]));
                stepHolder.merge(stepHolder1);
            }
            else
            {
                // For a single inequality the solving steps are shown, but the area uses the right
                // side of the inequality as written. "z<1.5" gives the area to 1.5, about 0.9332;
                // an operator with neither '<' nor '>' adds no probability step.
                EquationStr equationStr = new EquationStr(interval);
                StepHolder stepHolder5 = new StepHolder();
                stepHolder5.merge((new EquationOperCore(equationStr.str, _probInfo, equationStr.getVar(0))).Solve());
                stepHolder.merge(stepHolder5);
                float cumulativeArea = area(float.Parse(equationStr.RightSide.str), -10f);
                if (equationStr.EqualType.IndexOf("<") >= 0)
                {
                    ProbStep probStep3 = new ProbStep();
                    probStep3.Add(new Explanation("The area under the normal curve for {0}, equals the probability of the z-score range ({1}) occurring.", new object[] { equationStr.str, stepHolder.last }));
                    probStep3.Add(new Explanation("{0}", new object[] { cumulativeArea.ToString() }));
                    stepHolder.Add(probStep3);
                }
                else if (equationStr.EqualType.IndexOf(">") >= 0)
                {
                    ProbStep probStep4 = new ProbStep();
                    probStep4.Add(new Explanation("The area under the normal curve for {0}, equals the probability of the z-score range ({1}) occuring. In this problem, subtract the result from {2} to find the probability of a z-score greater than {0}.", new object[] { equationStr.str, stepHolder.last, 1 }));
                    probStep4.Add(new Explanation("{0}", new object[] { string.Concat("1-", cumulativeArea) }));
                    stepHolder.Add(probStep4);
                    // For '>' the complement is also simplified through PolyOper, so 1 − 0.9332
                    // gives 0.0668.
                    stepHolder1.merge((new Solver.Core.PolyOper(string.Concat("1-", cumulativeArea), _probInfo)).simplify(false));
                    stepHolder.merge(stepHolder1, "Find the area under the normal curve.");
                }
            }
            return stepHolder;
        }

        public double zScoreToProb(float zscore)
        {
            // Passes its argument straight to InvNormalDistribution, so it returns the value whose
            // lower-tail probability is zscore; arguments outside (0, 1) give ±MaxRealNumber.
            return InvNormalDistribution(zscore);
        }

        public StepHolder zScoreProbability(float z)
        {
            StepHolder stepHolder = new StepHolder();
            // Area from 0 to z, so a negative z gives 0 because area's loop never runs.
            stepHolder.add(Convert.ToString(area(z, 0)), " DFD ", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public Hashtable zScoreList()
        {
            // Builds a new table on every call: 35 rows keyed "0.0" to "3.4", each split into ten
            // number strings. Entries never decrease with index within a row, and probToZscore
            // reads entry i of row k as k + (9 − i)/100.
            Hashtable hashtables = new Hashtable();
            hashtables.Add("3.4", "0.0002,0.0003,0.0003,0.0003,0.0003,0.0003,0.0003,0.0003,0.0003,0.0003".Split(new char[] { ',' }));
            hashtables.Add("3.3", "0.0003,0.0004,0.0004,0.0004,0.0004,0.0004,0.0004,0.0005,0.0005,0.0005".Split(new char[] { ',' }));
            hashtables.Add("3.2", "0.0005,0.0005,0.0005,0.0006,0.0006,0.0006,0.0006,0.0006,0.0007,0.0007".Split(new char[] { ',' }));
            hashtables.Add("3.1", "0.0007,0.0007,0.0008,0.0008,0.0008,0.0008,0.0009,0.0009,0.0009,0.0010".Split(new char[] { ',' }));
            hashtables.Add("3.0", "0.0010,0.0010,0.0011,0.0011,0.0011,0.0012,0.0012,0.0013,0.0013,0.0013".Split(new char[] { ',' }));
            hashtables.Add("2.9", "0.0014,0.0014,0.0015,0.0015,0.0016,0.0016,0.0017,0.0018,0.0018,0.0019".Split(new char[] { ',' }));
            hashtables.Add("2.8", "0.0019,0.0020,0.0021,0.0021,0.0022,0.0023,0.0023,0.0024,0.0025,0.0026".Split(new char[] { ',' }));
            hashtables.Add("2.7", "0.0026,0.0027,0.0028,0.0029,0.0030,0.0031,0.0032,0.0033,0.0034,0.0035".Split(new char[] { ',' }));
            hashtables.Add("2.6", "0.0036,0.0037,0.0038,0.0039,0.0040,0.0041,0.0043,0.0044,0.0045,0.0047".Split(new char[] { ',' }));
            hashtables.Add("2.5", "0.0048,0.0049,0.0051,0.0052,0.0054,0.0055,0.0057,0.0059,0.0060,0.0062".Split(new char[] { ',' }));
            hashtables.Add("2.4", "0.0064,0.0066,0.0068,0.0069,0.0071,0.0073,0.0075,0.0078,0.0080,0.0082".Split(new char[] { ',' }));
            hashtables.Add("2.3", "0.0084,0.0087,0.0089,0.0091,0.0094,0.0096,0.0099,0.0102,0.0104,0.0107".Split(new char[] { ',' }));
            hashtables.Add("2.2", "0.0110,0.0113,0.0116,0.0119,0.0122,0.0125,0.0129,0.0132,0.0136,0.0139".Split(new char[] { ',' }));
            hashtables.Add("2.1", "0.0143,0.0146,0.0150,0.0154,0.0158,0.0162,0.0166,0.0170,0.0174,0.0179".Split(new char[] { ',' }));
            hashtables.Add("2.0", "0.0183,0.0188,0.0192,0.0197,0.0202,0.0207,0.0212,0.0217,0.0222,0.0228".Split(new char[] { ',' }));
            hashtables.Add("1.9", "0.0233,0.0239,0.0244,0.0250,0.0256,0.0262,0.0268,0.0274,0.0281,0.0287".Split(new char[] { ',' }));
            hashtables.Add("1.8", "0.0294,0.0301,0.0307,0.0314,0.0322,0.0329,0.0336,0.0344,0.0351,0.0359".Split(new char[] { ',' }));
            hashtables.Add("1.7", "0.0367,0.0375,0.0384,0.0392,0.0401,0.0409,0.0418,0.0427,0.0436,0.0446".Split(new char[] { ',' }));
            hashtables.Add("1.6", "0.0455,0.0465,0.0475,0.0485,0.0495,0.0505,0.0516,0.0526,0.0537,0.0548".Split(new char[] { ',' }));
            hashtables.Add("1.5", "0.0559,0.0571,0.0582,0.0594,0.0606,0.0618,0.0630,0.0643,0.0655,0.0668".Split(new char[] { ',' }));
            hashtables.Add("1.4", "0.0681,0.0694,0.0708,0.0721,0.0735,0.0749,0.0764,0.0778,0.0793,0.0808".Split(new char[] { ',' }));
            hashtables.Add("1.3", "0.0823,0.0838,0.0853,0.0869,0.0885,0.0901,0.0918,0.0934,0.0951,0.0968".Split(new char[] { ',' }));
            hashtables.Add("1.2", "0.0985,0.1003,0.1020,0.1038,0.1056,0.1075,0.1093,0.1112,0.1131,0.1151".Split(new char[] { ',' }));
            hashtables.Add("1.1", "0.1170,0.1190,0.1210,0.1230,0.1251,0.1271,0.1292,0.1314,0.1335,0.1357".Split(new char[] { ',' }));
            hashtables.Add("1.0", "0.1379,0.1401,0.1423,0.1446,0.1469,0.1492,0.1515,0.1539,0.1562,0.1587".Split(new char[] { ',' }));
            hashtables.Add("0.9", "0.1611,0.1635,0.1660,0.1685,0.1711,0.1736,0.1762,0.1788,0.1814,0.1841".Split(new char[] { ',' }));
            hashtables.Add("0.8", "0.1867,0.1894,0.1922,0.1949,0.1977,0.2005,0.2033,0.2061,0.2090,0.2119".Split(new char[] { ',' }));
            hashtables.Add("0.7", "0.2148,0.2177,0.2206,0.2236,0.2266,0.2296,0.2327,0.2358,0.2389,0.2420".Split(new char[] { ',' }));
            hashtables.Add("0.6", "0.2451,0.2483,0.2514,0.2546,0.2578,0.2611,0.2643,0.2676,0.2709,0.2743".Split(new char[] { ',' }));
            hashtables.Add("0.5", "0.2776,0.2810,0.2843,0.2877,0.2912,0.2946,0.2981,0.3015,0.3050,0.3085".Split(new char[] { ',' }));
            hashtables.Add("0.4", "0.3121,0.3156,0.3192,0.3228,0.3264,0.3300,0.3336,0.3372,0.3409,0.3446".Split(new char[] { ',' }));
            hashtables.Add("0.3", "0.3483,0.3520,0.3557,0.3594,0.3632,0.3669,0.3707,0.3745,0.3783,0.3821".Split(new char[] { ',' }));
            hashtables.Add("0.2", "0.3829,0.3897,0.3936,0.3974,0.4013,0.4052,0.4090,0.4129,0.4168,0.4207".Split(new char[] { ',' }));
            hashtables.Add("0.1", "0.4247,0.4286,0.4325,0.4364,0.4404,0.4443,0.4483,0.4522,0.4562,0.4602".Split(new char[] { ',' }));
            hashtables.Add("0.0", "0.4641,0.4681,0.4721,0.4761,0.4801,0.4840,0.4880,0.4920,0.4960,0.5000".Split(new char[] { ',' }));
            return hashtables;
        }

        /// <summary>
        /// Probability for a range on x. Each bound goes through zScore, and the resulting z values
        /// go to probZscore as an inequality string. Each z is read from z right after its
        /// merge.
        /// </summary>
        public StepHolder zscoreNonstd()
        {
            StepHolder stepHolder = new StepHolder();
            if (range.Equal2 == "")
            {
                stepHolder.merge(zScore(range.Center.str));
                string z = stepHolder.last;
                // A range "x<75" whose z comes out as 1.5 becomes "z<1.5" here.
                stepHolder.merge(probZscore(string.Concat("z", range.Equal1, z)));
            }
            else
            {
                stepHolder.merge(zScore(range.LeftSide.str));
                string lowerZ = stepHolder.last;
                stepHolder.merge(zScore(range.RightSide.str));
                string upperZ = stepHolder.last;
                stepHolder.merge(probZscore(string.Concat(new string[] { lowerZ, range.Equal1, "z", range.Equal2, upperZ })));
            }
            return stepHolder;
        }

        //
        // Summary:
        //     Z-score with mean
        //
        // Parameters:
        //   xin:
        //     input of x.
        public StepHolder zScore(string xin = "")
        {
            StepHolder stepHolder = new StepHolder();
            // An empty xin means the x field, formatted as text.
            if (xin == "")
            {
                xin = Convert.ToString(x);
            }
            // xin and the formatted float fields are never empty here, so this branch runs exactly
            // when sigma is non-zero. With xin 85, mean 70 and sigma 10 the filled string is
            // "(85-(70))/10", which simplifies to 1.5.
            if (xin != "" && Convert.ToString(mean) != "" && Convert.ToString(sigma) != "" && !sigma.Equals(0f))
            {
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("The z-score for a value {0} of a random variable is the number of standard deviations that {0} falls from the mean {1}.", new object[] { new Variable("x", null, null, null), new Variable("µ", null, null, null) }));
                probStep.Add(new Explanation("{0}", new object[] { new Equality(new WordLiteral("z-score", null, null, null), new WordLiteral("number of standard deviations from the mean", null, null, null), null, null) }));
                stepHolder.Add(probStep);
                StepHolder stepHolder2 = new StepHolder();
                ProbStep probStep1 = new ProbStep();
                probStep1.Add(new Explanation("The z-score converts a non-standard distribution to a standard distribution in order to find the probability of an event.", new object[0]));
                probStep1.Add(new Explanation("{0}", new object[] { "(x-µ)/σ" }));
                stepHolder.Add(probStep1);
                stepHolder2.add(string.Concat(new object[] { "(", xin, "-(", mean, "))/", sigma }), "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
                stepHolder2.merge((new PolyOper(string.Concat(new object[] { "(", xin, "-(", mean, "))/", sigma }), _probInfo)).simplify(false), "Simplify the expression.");
                stepHolder2.CreateMoreSteps(new Explanation("Find the z-score.", new object[0]));
                stepHolder.merge(stepHolder2);
            }
            else if (xb != "" && sxb != "" && uxb != "")
            {
                stepHolder.merge(zScoreMean(""));
            }
            return stepHolder;
        }

        public StepHolder tScore(string meanIn = "", string sigmaIn = "")
        {
            StepHolder stepHolder = new StepHolder();
            // Empty meanIn or sigmaIn fall back to the mean and sigma fields.
            if (meanIn == "")
            {
                meanIn = Convert.ToString(mean);
            }
            if (sigmaIn == "")
            {
                sigmaIn = Convert.ToString(sigma);
            }
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("If a distribution is essentially normal, but there are not enough samples to approximate the normal distribution, use the t-distribution.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { "t=(x̄-µ)/((σ)/~n~)" }));
            stepHolder.Add(probStep);
            StepHolder stepHolder2 = new StepHolder();
            // √n is embedded as a computed number. With xb 52, mean 50, sigma 4 and n 16 the
            // string is "(52-(50))/(4/(4))", which simplifies to 2.
            stepHolder2.add(string.Concat(new object[] { "(", xb, "-(", meanIn, "))/(", sigmaIn, "/(", Math.Sqrt(float.Parse(n)), "))" }), "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            // PolyOper simplifies the last added string, which is the filled formula.
            stepHolder2.merge((new PolyOper(stepHolder2.last, _probInfo)).simplify(false), "Simplify the expression.");
            stepHolder2.CreateMoreSteps(new Explanation("Find the t-score.", new object[0]));
            stepHolder.merge(stepHolder2);
            stepHolder.merge(stepHolder2);
            return stepHolder;
        }

        public StepHolder findArea()
        {
            StepHolder stepHolder = new StepHolder();
            // A sigma of 0 gets a text saying all probability sits at the mean; otherwise the
            // z-scores of the range go to probZscore.
            if (sigma != 0)
            {
                // A non-empty right side means a two-bound range: each bound's z is read with
                // rightSide() and joined as "lowerZ<z<upperZ". With mean 70, sigma 10 and 60<x<85
                // that is "-1<z<1.5".
                if (range.RightSide.str != "")
                {
                    stepHolder.add("P(" + range.RightSide.str + ")-P(" + range.LeftSide.str + ")", "The probability that the value falls inside the range is the probability of the larger value occurring minus the probability of the smaller value occuring.", "", "", false, false, false, false, "", 1, null);
                    stepHolder.merge(zScore(range.LeftSide.str));
                    string lowerZ = stepHolder.rightSide();
                    stepHolder.merge(zScore(range.RightSide.str));
                    string upperZ = stepHolder.rightSide();
                    stepHolder.merge(probZscore(lowerZ + "<z<" + upperZ));
                }
                else if (!range.Equal1.Contains(">"))
                {
                    stepHolder.merge(zScore(range.Center.str));
                    string z = stepHolder.last;
                    stepHolder.merge(probZscore("z<" + z));
                }
                else
                {
                    stepHolder.merge(zScore(range.Center.str));
                    string z = stepHolder.last;
                    stepHolder.merge(probZscore("z>" + z));
                }
            }
            else
            {
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation(string.Concat("P(", mean, ")=100%"), new object[0]));
                probStep.Add(new Explanation("P(x)=0 when x${0}", new object[] { mean }));
                probStep.Add(new Explanation("The standard deviation is zero when the numbers in the data set are all equal. In this case, #P({0}", new object[] { string.Concat(mean, ")=100%# and #P(x)=0# when #x${1}#"), string.Concat(mean, ".") }));
                stepHolder.Add(probStep);
            }
            return stepHolder;
        }

        public float area()
        {
            // Sums prob(i)·0.001 for i = 0, 0.001, … while i stays below (x − mean)/sigma, with
            // prob applying the mean and sigma fields to i. It returns 0 when x ≤ mean.
            float single = 0;
            for (float i = 0; i <= (x - mean) / sigma; i += 0.001f)
            {
                if (i >= (x - mean) / sigma)
                {
                    break;
                }
                single += Convert.ToSingle(prob(i) * 0.001);
            }
            return single;
        }

        public float area(float z, float z1 = -10f)
        {
            // Left Riemann sum of the standard normal density from z1 up to z in steps of 0.001,
            // in float. With the default z1 = −10 it gives the cumulative probability, such as
            // about 0.5 for z = 0 and 0.8413 for z = 1; with z1 = 0 it gives the area from the
            // mean. z ≤ z1 returns 0, and the cost grows with z − z1 (about 11,000 terms for z =
            // 1).
            float single = 0;
            for (float i = z1; i <= z; i += 0.001f)
            {
                if (i >= z)
                {
                    break;
                }
                single += Convert.ToSingle(probz(i) * 0.001);
            }
            return single;
        }

        public StepHolder zScoreMean(string xbIn = "")
        {
            StepHolder stepHolder = new StepHolder();
            // An empty xbIn means the xb field. The z-score of a sample mean divides by σ/√n, and
            // σ comes from sxb when it has text, otherwise from sigma.
            if (xbIn == "")
            {
                xbIn = xb;
            }
            Variable variable = new Variable("σ", null, null, null);
            decimal sigmaShown = Convert.ToDecimal(sigma);
            if (!string.IsNullOrWhiteSpace(sxb))
            {
                variable = new Variable("σ", new Variable("x̄", null, null, null), null, null);
                sigmaShown = Convert.ToDecimal(sxb);
            }
            StepHolder stepHolder1 = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("The z-score converts a non-standard distribution to a standard distribution in order to find the probability of an event. For the z-score of the distribution of means, the standard deviation is divided by the square root of the sample size.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { new Fraction(new Addition(new Variable("x̄", null, null, null), new Variable("µ", new Variable("x̄", null, null, null), null, null).Negate(), true, false, false, null, null), new Fraction(variable, new Radical((Node)2, new Variable("n", null, null, null), (bool?)null, null, null), false, false, null, null), false, false, null, null) }));
            stepHolder.Add(probStep);
            probStep = new ProbStep();
            probStep.Add(new Explanation("Fill in the known values.", new object[0]));
            // The displayed fraction is built as nodes from the same values that are simplified as
            // a string below.
            probStep.Add(new Explanation("{0}", new object[] { new Fraction(new Addition(SolverParser.MakeNode(xbIn), SolverParser.MakeNode(uxb).Negate(), true, false, false, null, null), new Fraction((Node)sigmaShown, new Radical((Node)2, SolverParser.MakeNode(n), (bool?)null, null, null), false, false, null, null), false, false, null, null) }));
            stepHolder.Add(probStep);
            // n must parse as a float. With xb 52, uxb 50, σ 6 and n 36 the string is
            // "(52-(50))/(6/6)", which simplifies to 2.
            string sqrtN = Convert.ToString(Math.Sqrt(float.Parse(n)));
            stepHolder1.merge((new PolyOper(string.Concat(new object[] { "(", xbIn, "-(", uxb, "))/(", sigmaShown, "/", sqrtN, ")" }), _probInfo)).simplify(false), "Simplify the expression.");
            stepHolder1.CreateMoreSteps(new Explanation("Find the z-score.", new object[0]));
            stepHolder.merge(stepHolder1);
            return stepHolder;
        }

        public StepHolder errorMean()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.add("σ「µ」=σ/~(n)~", "To find the standard error of the mean, divide the standard deviation by the square root of the number of samples.", "", "", false, false, false, false, "", 1, null);
            // Standard error σ/√n, with any '+' removed from n before it goes under the root.
            // sigma 12 and n 36 give 2.
            string filledFormula = string.Concat(new object[] { sigma, "/(~", n.Replace("+", ""), "~)" });
            stepHolder.add(filledFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            stepHolder.add((new PolyOper(filledFormula, _probInfo)).simplify(false).toDecimal().ToString(), "Simplify the expression.", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        private StepHolder alpha()
        {
            // Reads _str again and sets a from each non-equation value. A percentage c gives 1 −
            // c/100 (95% gives about 0.05), and a bare decimal d gives 1 − d (0.9 gives about
            // 0.1). Each match overwrites a, so the last one wins; equations and expressions
            // without a decimal are skipped.
            StepHolder stepHolder = new StepHolder();
            foreach (EquationStr allEq in (new EquationSystemStr(_str)).getAllEq())
            {
                if (!allEq.isEquation && allEq.hasPercent)
                {
                    a = Convert.ToString(1f - (float)(new ExprStr(allEq.str.Replace("%", ""))).toDecimal() / 100f);
                    string complementFormula = string.Concat("1-(", allEq.str.Replace("%", ""), "/100)");
                    stepHolder.add(string.Concat("α=", a), string.Concat(new string[] { "#α=", complementFormula, "#, which means that #α=", a, "#." }), "", "", false, false, false, false, "", 1, null);
                }
                else if (allEq.isEquation || !allEq.hasDecimal())
                {
                    continue;
                }
                else
                {
                    a = Convert.ToString(1f - (float)(new ExprStr(allEq.str)).toDecimal());
                    string complementFormula = string.Concat("1-", allEq.str);
                    stepHolder.add(string.Concat("α=", a), string.Concat(new string[] { "#α=", complementFormula, "#, which means that #α=", a, "#." }), "", "", false, false, false, false, "", 1, null);
                }
            }
            return stepHolder;
        }

        private StepHolder p_hat()
        {
            // Treats each percentage expression in _str as p̂ = value/100, and the last one wins.
            // With none, no step is added and the initial "0" is never shown.
            StepHolder stepHolder = new StepHolder();
            string str = "0";
            foreach (EquationStr allEq in (new EquationSystemStr(_str)).getAllEq())
            {
                if (!allEq.isEquation && allEq.hasPercent)
                {
                    str = Convert.ToString(((new ExprStr(allEq.str.Replace("%", ""))).toDecimal() / 100));
                    stepHolder.add(str, string.Concat("Find the #p^#, which is proportion in the given sample. In this case, #p^=", str, "#."), "", "", false, false, false, false, "", 1, null);
                }
            }
            return stepHolder;
        }

        private StepHolder q_hat()
        {
            StepHolder stepHolder = new StepHolder();
            // Runs p_hat again and uses its last value, so q̂ = 1 − p̂; 40% gives 0.6.
            string qHat = Convert.ToString(1 - (new ExprStr(p_hat().last)).toDecimal());
            stepHolder.add(qHat, string.Concat("#q^# is the opposite of #p^#. #q^=1-p^=", qHat, "#."), "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public StepHolder marginOfError()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(alpha());
            // a is reset from the merged α step before it is halved below.
            a = stepHolder.rightSide();
            stepHolder.merge(p_hat());
            string pHat = stepHolder.last;
            stepHolder.merge(q_hat());
            string qHat = stepHolder.last;
            StepHolder stepHolder1 = new StepHolder();
            stepHolder1.add("σ=~(p^*q^/n)~", "Find the standard error using the formula.", "", "", false, false, false, false, "", 1, null);
            string filledFormula = string.Concat(new string[] { "~((", pHat, "*", qHat, ")/", n, ")~" });
            stepHolder1.add(filledFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            // sigma is computed directly from p̂, q̂ and n rather than from the displayed string,
            // and it stays changed afterwards. p̂ 0.4, q̂ 0.6 and n 100 give √0.0024 ≈ 0.049.
            sigma = (float)Math.Sqrt((new ExprStr(pHat)).toDecimal() * (new ExprStr(qHat)).toDecimal() / (new ExprStr(n)).toDecimal());
            stepHolder1.add(Convert.ToString(sigma), "Simplify the expression.", "", "", false, false, false, false, "", 1, null);
            stepHolder.merge(stepHolder1, "Find the standard error.");
            // More than 30 samples use the table at a/2; otherwise the t quantile at a/2 with n −
            // 1 degrees of freedom is used, and the absolute value is kept. a = 0.05 with n = 100
            // gives 1.96, so E ≈ 1.96·0.049 ≈ 0.096.
            string zText = (int.Parse(n) > 30 ? Convert.ToString(probToZscore(float.Parse(a) / 2f)) : Convert.ToString(findTvalue(float.Parse(a) / 2, int.Parse(n) - 1)));
            zText = Convert.ToString(Math.Abs(float.Parse(zText)));
            stepHolder.add(zText, "Use the table to find #z「α」#.", "", "", false, false, false, false, "", 1, null);
            StepHolder stepHolder2 = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Find the margin of error by finding the product of the z-score and the standard error.", new object[0]));
            probStep.Add(new Explanation("{0}", new object[] { "E=z「α/2」*σ" }));
            stepHolder.Add(probStep);
            filledFormula = string.Concat(new object[] { zText, "*", sigma });
            stepHolder2.add(filledFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            stepHolder2.add(Convert.ToString(float.Parse(zText) * sigma), "Simplify the expression.", "", "", false, false, false, false, "", 1, null);
            stepHolder.merge(stepHolder2, "Find the margin of error.");
            return stepHolder;
        }

        public StepHolder maximumError()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(alpha());
            string criticalText;
            // More than 30 samples use the z table at a/2; 30 or fewer use the t quantile at a/2
            // with n − 1 degrees of freedom.
            if (int.Parse(n) > 30)
            {
                stepHolder.add("(z「α/2」σ)/~n~", "The formula provides the maximum error within a #1-α# confidence level.", "", "", false, false, false, false, "", 1, null);
                criticalText = Convert.ToString(probToZscore(float.Parse(a) / 2f));
            }
            else
            {
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("The formula provides the maximum error within a {0} confidence level. Since there are less than {1} samples, use the t-distribution.", new object[] { "1-a", 30 }));
                probStep.Add(new Explanation("{0}", new object[] { "(t「(α/2」)σ)/~n~" }));
                stepHolder.Add(probStep);
                criticalText = Convert.ToString(findTvalue(float.Parse(a) / 2, int.Parse(n) - 1));
            }
            // E = |critical|·σ/√n, evaluated by PolyStr, with n's text passed through
            // replaceFrontPlus. a 0.05, σ 10 and n 100 give 1.96·10/√100 = 1.96.
            string filledFormula = string.Concat(new object[] { Math.Abs(float.Parse(criticalText)), "*", sigma, "/~", (new ExprStr(n)).replaceFrontPlus(), "~" });
            stepHolder.add(filledFormula, "Fill in the known values.", "", "", false, false, false, false, "", 1, null);
            string errorText = (new PolyStr(filledFormula)).toDecimalStr();
            stepHolder.add(errorText, "Simplify the result.", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public StepHolder confidenceLevel()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(alpha());
            // maximumError runs alpha() itself, and its last value is the margin E used for both
            // ends of the interval.
            stepHolder.merge(maximumError());
            string maxError = stepHolder.last;
            stepHolder.add("x̄-E<µ<x̄+E", "The confidence level is the range of values for the real mean based on the estimated mean and a degree of confidence.", "", "", false, false, false, false, "", 1, null);
            // xb, when set, is the centre; otherwise the x field is. xb 50 and E 1.96 give about
            // 48.04<µ<51.96.
            if (xb != null)
            {
                stepHolder.add(string.Concat(new string[] { xb, "-", maxError, "<µ<", xb, "+", maxError }), "Insert the known values into the interval.", "", "", false, false, false, false, "", 1, null);
                stepHolder.add(string.Concat(new object[] { Convert.ToString(float.Parse(xb) - float.Parse(maxError)), "<µ<", Convert.ToString(float.Parse(xb) + float.Parse(maxError)) }), "Simplify the result. The actual mean with a #1-α# confidence level is within this interval.", "", "", false, false, false, false, "", 1, null);
            }
            else
            {
                stepHolder.add(string.Concat(new string[] { Convert.ToString(x), "-", maxError, "<µ<", Convert.ToString(x), "+", maxError }), "Insert the known values into the interval.", "", "", false, false, false, false, "", 1, null);
                stepHolder.add(string.Concat(new object[] { Convert.ToString(x - float.Parse(maxError)), "<µ<", Convert.ToString(x + float.Parse(maxError)) }), "Simplify the result. The actual mean with a #1-α# confidence level is within this interval.", "", "", false, false, false, false, "", 1, null);
            }
            return stepHolder;
        }

        public StepHolder sampleSize()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(alpha());
            // The table value at a/2 is used whatever n is, and only its absolute value enters the
            // formula.
            string zText = Convert.ToString(probToZscore(float.Parse(a) / 2f));
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Use the formula involving both maxmium error {0} and sample size {1}.", new object[] { new Variable("E", null, null, null), new Variable("n", null, null, null) }));
            probStep.Add(new Explanation("{0}", new object[] { new Equality(new Variable("E", null, null, null), new Fraction(new Multiplication((Node)new Variable("z", new Fraction(new Variable("α", null, null, null), (Node)2, false, false, null, null), null, null), (Node)new Variable("σ", null, null, null), true, true, false, false, (Node)null, (Explanation)null), new Radical((Node)2, new Variable("n", null, null, null), (bool?)null, null, null), false, false, null, null), null, null) }));
            stepHolder.Add(probStep);
            probStep = new ProbStep();
            probStep.Add(new Explanation("Set up the formula to solve for {0} by rearranging the formula for the maximum error {1}.", new object[] { new Variable("n", null, null, null), new Variable("E", null, null, null) }));
            probStep.Add(new Explanation("{0}", new object[] { new Exponentiation(new Fraction(new Multiplication((Node)new Variable("z", new Fraction(new Variable("α", null, null, null), (Node)2, false, false, null, null), null, null), (Node)new Variable("σ", null, null, null), true, true, false, false, (Node)null, (Explanation)null), new Variable("E", null, null, null), false, false, null, null), (Node)2, false, false, null, null) }));
            stepHolder.Add(probStep);
            object[] formulaParts = new object[] { "[(", null, null, null, null, null, null };
            formulaParts[1] = Math.Abs(float.Parse(zText));
            formulaParts[2] = "*";
            formulaParts[3] = sigma;
            formulaParts[4] = ")/";
            formulaParts[5] = E;
            formulaParts[6] = "]^2^";
            // Fills [(z·σ)/E]², so z 1.96, σ 10 and E 2 give 9.8² = 96.04.
            string filledFormula = string.Concat(formulaParts);
            stepHolder.add(filledFormula, "Insert the known values into the interval.", "", "", false, false, false, false, "", 1, null);
            stepHolder.merge((new PolyOper(filledFormula, _probInfo)).simplify(false), "Simplify the expression.");
            // The result is rounded up to the next whole number, so 96.04 becomes 97.
            stepHolder.add(Convert.ToString(Math.Ceiling(float.Parse(stepHolder.last))), "Round the result up to find the minimum sample size #n# that is required to reach the desired confidence level.", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public StepHolder zScoreSign(string xin, string meanIn)
        {
            StepHolder stepHolder = new StepHolder();
            if (xin == "")
            {
                xin = Convert.ToString(x);
            }
            if (meanIn == "")
            {
                meanIn = Convert.ToString(mean);
            }
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Positive z-score occur when the value of {0} falls above the mean {1}. Negative z-score occur when the value of {2} falls below the mean {3}. When the value of {4} falls at the mean {5}, the z-score is {6}", new object[] { "x", "<Z>mu<z>", "x", "<Z>mu<z>", "x", "<Z>mu<z>", "0" }));
            probStep.Add(new Explanation("Positive when {0}", new object[] { "x><Z>mu<z>" }));
            probStep.Add(new Explanation("Negative when {0}", new object[] { "x<<Z>mu<z>" }));
            probStep.Add(new Explanation("Zero when {0}", new object[] { "x=<Z>mu<z>" }));
            stepHolder.Add(probStep);
            // The sign is decided by the x and mean fields; xin and meanIn appear only in the
            // text. Equality is the case where both x ≤ mean and x ≥ mean hold.
            if (x <= mean)
            {
                if (x >= mean)
                {
                    probStep = new ProbStep();
                    probStep.Add(new Explanation("The value {0} at the mean {1}, which makes the z-score {2}.", new object[] { string.Concat("x=", xin), string.Concat("µ=", meanIn), 0 }));
                    probStep.Add(new Explanation("{0}", new object[] { "z=0" }));
                    stepHolder.Add(probStep);
                }
                else
                {
                    probStep = new ProbStep();
                    probStep.Add(new Explanation("The value {0} falls below the mean {1}, which makes the z-score negative.", new object[] { string.Concat("x=", xin), string.Concat("µ=", meanIn) }));
                    probStep.Add(new Explanation("Negative", new object[0]));
                    stepHolder.Add(probStep);
                }
            }
            else
            {
                probStep = new ProbStep();
                probStep.Add(new Explanation("The value {0} falls above the mean {1}, which makes the z-score positive.", new object[] { string.Concat("x=", xin), string.Concat("µ=", meanIn) }));
                probStep.Add(new Explanation("Positive", new object[0]));
                stepHolder.Add(probStep);
            }
            return stepHolder;
        }

        public StepHolder zScorePercentageOfXvaluesBelowGivenX(bool percentOnly, bool probOnly)
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(zScore(""));
            // The z value is the last step's right side with any leading '+' removed. Its
            // cumulative area from −10 is the probability below x; z = 1 gives about 0.8413, shown
            // as about 84.13%.
            string z = (new EquationStr(stepHolder.last)).RightSide.replaceFrontPlus();
            float probBelow = area(float.Parse(z), -10f);
            string xText = Convert.ToString(x);
            string percentText = Convert.ToString(probBelow * 100) + "%";
            // percentOnly alone shows the percentage, probOnly alone shows the probability, and
            // both show both. With neither set, only the z-score steps are returned.
            if (percentOnly && !probOnly)
            {
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("The cumulative probability for the z-score {0} is {1}, which is the probability below {2}. In this case, the percentage of {3} values below {2} is {4}.", new object[] { z, Convert.ToString(probBelow), xText, new Variable("x", null, null, null), percentText }));
                probStep.Add(new Explanation("{0}", new object[] { percentText }));
                stepHolder.Add(probStep);
            }
            else if (probOnly && !percentOnly)
            {
                ProbStep probStep1 = new ProbStep();
                probStep1.Add(new Explanation("The cumulative probability for the z-score {0} is {1}, which is the probability below {2}.", new object[] { z, Convert.ToString(probBelow), xText }));
                probStep1.Add(new Explanation("{0}", new object[] { Convert.ToString(probBelow) }));
                stepHolder.Add(probStep1);
            }
            else if (probOnly && percentOnly)
            {
                ProbStep probStep2 = new ProbStep();
                probStep2.Add(new Explanation("The cumulative probability for the z-score {0} is {1}, which is the probability below {2}. In this case, the percentage of {3} values below {4} is  {5}.", new object[] { z, Convert.ToString(probBelow), xText, "x", xText, percentText }));
                probStep2.Add(new Explanation("{0}", new object[] { Convert.ToString(probBelow) }));
                probStep2.Add(new Explanation("{0}", new object[] { percentText }));
                stepHolder.Add(probStep2);
            }
            return stepHolder;
        }

        public StepHolder zScorePercentageOfXvaluesAboveGivenX(bool percentOnly, bool probOnly)
        {
            StepHolder stepHolder = new StepHolder();
            // Runs the 'below' method in probability-only mode, so its last value is that
            // probability, and reports 1 minus it; 0.8413 gives 0.1587, or 15.87%. The flags work
            // as in the 'below' method.
            stepHolder.merge(zScorePercentageOfXvaluesBelowGivenX(false, true));
            string xText = Convert.ToString(x);
            string probBelow = stepHolder.last;
            double probAbove = 1 - Convert.ToDouble(probBelow);
            string percent = Convert.ToString(probAbove * 100) + "%";
            if (percentOnly && !probOnly)
            {
                stepHolder.add(percent, "Subtract #" + probBelow + "# from #1# to get #1-" + probBelow + "=" + Convert.ToString(probAbove) + "# which is the right tail probability above #" + xText + "#. In this case, the percentage of #x# values above #" + xText + "# is #" + percent + "#.", "", "", false, false, false, false, "", 1, null);
            }
            else if (probOnly && !percentOnly)
            {
                stepHolder.add(Convert.ToString(probAbove), "Subtract #" + probBelow + "# from #1# to get #1-" + probBelow + "=" + Convert.ToString(probAbove) + "# which is the right tail probability above #" + xText + "#.", "", "", false, false, false, false, "", 1, null);
            }
            else if (probOnly && percentOnly)
            {
                ProbStep probStep = new ProbStep();
                probStep.Add(new Explanation("Subtract {0} from {1} to get {2} which is the right tail probability above {3}. In this case, the percentage of {4} values above {5} is {6}.", new object[] { probBelow, "1", "1-" + probBelow + "=" + Convert.ToString(probAbove), xText, "x", xText, percent }));
                probStep.Add(new Explanation("{0}", new object[] { Convert.ToString(probAbove) }));
                probStep.Add(new Explanation("{0}", new object[] { percent }));
                stepHolder.Add(probStep);
            }
            return stepHolder;
        }



        public StepHolder stdDevRange(string level)
        {
            StepHolder stepHolder = new StepHolder();
            // level·σ is simplified first, and its result, with any leading '+' trimmed, gives
            // mean − product and product + mean. With level 2, mean 100 and sigma 15 the product
            // is 30 and the range is [70,130].
            StepHolder product = (new Solver.Core.PolyOper(level + "*" + sigma, _probInfo)).simplify(false);
            stepHolder.add(level + "*" + sigma + "=" + product.last, "The #" + level + "# standard deviation is #" + level + "*σ=" + level + "*" + sigma + "=" + product.last + "#.", "", "", false, false, false, false, "", 1, null);
            StepHolder leftBound = (new Solver.Core.PolyOper(Convert.ToString(mean) + "-" + product.last.TrimStart(new char[] { '+' }), _probInfo)).simplify(false);
            stepHolder.add("Left bound is : " + leftBound.last, "The left bound of the #" + level + "# standard deviation range is #" + Convert.ToString(mean) + "-" + product.last.TrimStart(new char[] { '+' }) + "=" + leftBound.last + "#.", "", "", false, false, false, false, "", 1, null);
            StepHolder rightBound = (new Solver.Core.PolyOper(product.last + "+" + Convert.ToString(mean), _probInfo)).simplify(false);
            stepHolder.add("Right bound is : " + rightBound.last, "The right bound of the #" + level + "# standard deviation range is #" + Convert.ToString(mean) + "+" + product.last.TrimStart(new char[] { '+' }) + "=" + rightBound.last + "#.", "", "", false, false, false, false, "", 1, null);
            stepHolder.add("[" + leftBound.last + "," + rightBound.last + "]", "The #" + level + "# standard deviation range is #[" + leftBound.last + "," + rightBound.last + "]#.", "", "", false, false, false, false, "", 1, null);
            return stepHolder;
        }

        public StepHolder setAltHyp()
        {
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("The null hypothesis must always include the concept of equality, which means that it must include the logical operators equal, less or equal , or greater or equal. On the other hand, the alternative hypothesis must always express the logical opposite of the operator used for the null hypothesis, which means it should always include not equal, greater than, or less than.", new object[0]));
            probStep.Add(new Explanation("Null hypothesis:", new object[0]));
            probStep.Add(new Explanation("It must always include equal operator, less than operator, or greater or equal operator.", new object[0]));
            probStep.Add(new Explanation("Alternative hypothesis:", new object[0]));
            probStep.Add(new Explanation("If the null expresses equal operator, the alternative expresses not equal operator.", new object[0]));
            probStep.Add(new Explanation("If the null expresses less or equal , the alternative expresses greater than.", new object[0]));
            probStep.Add(new Explanation("If the null expresses greater or equal, the alternative expresses less than.", new object[0]));
            stepHolder.Add(probStep);
            string altHyp = "";
            // _str is read as the null hypothesis, and its operator characters decide the
            // alternative; '$' stands for not equal, as in testTailGivenAltHyp.
            EquationStr equationStr = new EquationStr(_str);
            string nullHyp = string.Concat(new object[] { "H「0」", equationStr.EqualType, equationStr.RightSide.str });
            // '=' alone gives "H「a」$value", '=' with '<' gives '>', and '=' with '>' but no '<'
            // reaches the last branch and gives '<'. Everything else, such as a plain '<' or a mix
            // of '<' and '>', is reported as not a null hypothesis. "µ>=50" gives "H「a」<50".
            if (_str.Contains("=") && !_str.Contains("<") && !_str.Contains(">"))
            {
                altHyp = string.Concat(new object[] { "H「a」$", new EquationStr(_str).RightSide.str });
            }
            else if (_str.Contains("=") && _str.Contains("<") && !_str.Contains(">"))
            {
                altHyp = string.Concat(new object[] { "H「a」>", new EquationStr(_str).RightSide.str });
            }
            else if (!_str.Contains("=") || _str.Contains("<") || !_str.Contains(">"))
            {
                stepHolder.add(string.Concat(new object[] { nullHyp, " can not be the null hypothesis" }), string.Concat(new string[] { "The null hypothesis must always include the concept of equality, which means that it must include the logical operators equal, less than or equal, or greater than or equal. In this case, #", nullHyp, "# doesn't contain the concept of equality and #", nullHyp, "# can not represent the null hypothesis." }), "", "", false, false, false, false, "", 1, null);
            }
            else
            {
                object[] altParts = new object[] { "H「a」<", null };
                altParts[1] = new EquationStr(_str).RightSide.str;
                altHyp = string.Concat(altParts);
            }
            // Only a valid alternative adds this final step; a rejected string has already added
            // the 'can not' step, which testTailGivenNullHyp checks for.
            if (altHyp != "")
            {
                stepHolder.add(altHyp, string.Concat(new string[] { "The alternative hypothesis #H「a」# or #H「1」# must always express the logical opposite of the operator used for the null hypothesis #H「0」#. In this case, the logical opposite of #", nullHyp, "# is #", altHyp, "#." }), "", "", false, false, false, false, "", 1, null);
            }
            return stepHolder;
        }

        public StepHolder setNullHyp()
        {
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("The null hypothesis must always include the concept of equality, which means that it must include the logical operators equal, less than or equal, or greater than or equal. On the other hand, the alternative hypothesis must always express the logical opposite of the operator used for the null hypothesis, which means it should always include the operator not equal, greater than, or less than.", new object[0]));
            probStep.Add(new Explanation("Null hypothesis:", new object[0]));
            probStep.Add(new Explanation("It must always include equal, less than or equal, or greater than or equal.", new object[0]));
            probStep.Add(new Explanation("Alternative hypothesis:", new object[0]));
            probStep.Add(new Explanation("If the null expresses equal, the alternative expresses not equal.", new object[0]));
            probStep.Add(new Explanation("If the null expresses less than or equal, the alternative expresses greater than.", new object[0]));
            probStep.Add(new Explanation("If the null expresses greater than or equal, the alternative expresses less than.", new object[0]));
            stepHolder.Add(probStep);
            string nullHyp = "";
            EquationStr equationStr = new EquationStr(_str);
            string altHyp = "";
            string altLabel = "";
            // Any 'a' anywhere in _str, not only in a label, selects the H「a」 label; otherwise
            // H「1」 is used.
            if (_str.Contains("a"))
            {
                altHyp = string.Concat(new object[] { "H「a」", equationStr.EqualType, equationStr.RightSide.str });
                altLabel = "H「a」";
            }
            else
            {
                altHyp = string.Concat(new object[] { "H「1」", equationStr.EqualType, equationStr.RightSide.str });
                altLabel = "H「1」";
            }
            // '$' without '<' or '>' gives 'H「0」=', '<' without '=' or '>' gives '>=', and '>'
            // without '=' or '<' gives '<='. All other strings are rejected as alternatives.
            // "µ<50" gives "H「0」>=50".
            if (_str.Contains("$") && !_str.Contains("<") && !_str.Contains(">"))
            {
                nullHyp = string.Concat(new object[] { "H「0」=", equationStr.RightSide.str });
            }
            else if (!_str.Contains("=") && _str.Contains("<") && !_str.Contains(">"))
            {
                nullHyp = string.Concat(new object[] { "H「0」>=", new EquationStr(_str).RightSide.str });
            }
            else if (_str.Contains("=") || _str.Contains("<") || !_str.Contains(">"))
            {
                stepHolder.add(string.Concat(new object[] { altHyp, " can not be an alternative hypothesis" }), string.Concat(new string[] { "The alternative hypothesis must always express the logical opposite of the operator used for the null hypothesis #H「0」#, which means it should always include $, >, or <. In this case, #", altHyp, "# contains a concept of equality, which makes it impossible to express the opposite of a null hypothesis, which also must contain a concept of equality. #", altHyp, "# can not represent the alternative hypothesis." }), "", "", false, false, false, false, "", 1, null);
            }
            else
            {
                object[] nullParts = new object[] { "H「0」<=", null };
                nullParts[1] = new EquationStr(_str).RightSide.str;
                nullHyp = string.Concat(nullParts);
            }
            if (nullHyp != "")
            {
                stepHolder.add(nullHyp, string.Concat(new string[] { "The null hypothesis #H「0」# must always include the concept of equality, which means that it must include the logical operators equal, less than or equal, or greater than or equal. The null hypothesis is the logical opposite of the alternative hypothesis too. In this case, the null hypothesis of the given alternative hypothesis #", altLabel, "# is #", nullHyp, "#." }), "", "", false, false, false, false, "", 1, null);
            }
            return stepHolder;
        }

        public StepHolder testTailGivenAltHyp()
        {
            return testTailGivenAltHyp(_str);
        }

        public StepHolder testTailGivenAltHyp(string altHyp)
        {
            StepHolder stepHolder = new StepHolder();
            ProbStep probStep = new ProbStep();
            probStep.Add(new Explanation("Depending on the alternative hypothesis operator, greater than operator will be a right tailed test, less than operator is a left tailed test, and not equal operator is a two tailed test.", new object[0]));
            probStep.Add(new Explanation("Alternative hypothesis has the greater than operator, right tailed test.", new object[0]));
            probStep.Add(new Explanation("Alternative hypothesis has the less than operator, left tailed test.", new object[0]));
            probStep.Add(new Explanation("Alternative hypothesis has the not equal operator, two tailed (left and right) test.", new object[0]));
            stepHolder.Add(probStep);
            EquationStr equationStr = new EquationStr(altHyp);
            string labelledAltHyp = "";
            // The label is H「1」 unless the string contains an 'a' anywhere.
            if (!altHyp.Contains("a"))
            {
                labelledAltHyp = string.Concat(new object[] { "H「1」", equationStr.EqualType, equationStr.RightSide.str });
            }
            else
            {
                labelledAltHyp = string.Concat(new object[] { "H「a」", equationStr.EqualType, equationStr.RightSide.str });
            }
            // Only the exact operators '>', '<' and '$' name a test. Any other EqualType, such as
            // '>=' or '=', gets the rejection step, with the labelled hypothesis parsed into a
            // node.
            if (equationStr.EqualType == ">")
            {
                probStep = new ProbStep();
                probStep.Add(Explanation.MakeWordExplanation("The alternative hypothesis operator is greater than which gives a right tailed test.", new object[0]));
                probStep.Add(new Explanation("Right tailed test", new object[0]));
                stepHolder.Add(probStep);
            }
            else if (equationStr.EqualType == "<")
            {
                probStep = new ProbStep();
                probStep.Add(Explanation.MakeWordExplanation("The alternative hypothesis operator is less than which is a left tailed test.", new object[0]));
                probStep.Add(new Explanation("Left tailed test", new object[0]));
                stepHolder.Add(probStep);
            }
            else if (equationStr.EqualType != "$")
            {
                Node qNode = SolverParser.MakeNode(labelledAltHyp);
                probStep = new ProbStep();
                probStep.Add(Explanation.MakeWordExplanation("The alternative hypothesis must always express the logical opposite of the operator used for the null hypothesis {0}, which means it should always include not equal sign, greater than, or less than. In this case, {1} contains a concept of equality, which makes it impossible to express the opposite of a null hypothesis, which also must contain a concept of equality.", new object[] { new Variable("H", (Node)0, null, null), qNode }));
                probStep.Add(new Explanation("{0} can not be an alternative hypothesis", new object[] { qNode }));
                stepHolder.Add(probStep);
            }
            else
            {
                probStep = new ProbStep();
                probStep.Add(Explanation.MakeWordExplanation("The alternative hypothesis operator is not equal which gives a two tailed test.", new object[0]));
                probStep.Add(new Explanation("Two tailed test", new object[0]));
                stepHolder.Add(probStep);
            }
            return stepHolder;
        }

        public StepHolder testTailGivenNullHyp()
        {
            StepHolder stepHolder = new StepHolder();
            stepHolder.merge(setAltHyp(), "Find #H「a」# (the alternative hypothesis) for the given null hypothesis #H「0」#.");
            // setAltHyp's last value is either the alternative, such as "H「a」>50", or a rejection
            // containing 'can not'. Only the alternative is passed on, and its 'a' selects the
            // H「a」 label.
            if (!stepHolder.last.Contains("can not"))
            {
                stepHolder.merge(testTailGivenAltHyp(stepHolder.last));
            }
            return stepHolder;
        }

        public StepHolder testStatZ()
        {
            StepHolder stepHolder = new StepHolder();
            // The test statistic is zScoreMean's z-score of xb against uxb.
            stepHolder.merge(zScoreMean(""));
            return stepHolder;
        }



    }
}
