/*
 * Builds step-by-step solutions for a single limit parsed into a LimitStr. The Evaluate methods
 * pass the limit's canonical text to Solver2.Node. InfiniteApproach, RationalizeNumerator and
 * TakeLimitOfEachTerm work their steps out here instead, and create new LimitOper instances on
 * rebuilt "+LIMITvar:approach,exprENDLIMIT" text for any sub-limits. IndeterminateForm calls
 * EvaluateLimit on the numerator and on the denominator separately. SimplifyInside replaces the
 * stored limit, so every call made after it acts on the simplified expression.
 */
namespace Solver.Calculus
{
    using System;

    using Solver.Core;
    using Solver.Trigonometry;

    internal class LimitOper : OperBase
    {
        #region Fields

        /// <summary>
        /// Not readonly because SimplifyInside swaps in the simplified limit.
        /// </summary>
        private LimitStr _cLimitTxt;

        private readonly Solver.Input.ProblemInfo _probInfo;

        #endregion

        #region Constructors and Destructors

        public LimitOper(string ins, Solver.Input.ProblemInfo pInfo)
        {
            this._probInfo = pInfo;
            this._cLimitTxt = new LimitStr(ins);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Substitutes the approached value for the limit variable through the base class's
        /// evaluate, then simplifies the substituted expression if one was produced. An empty
        /// result is returned without the simplify step.
        /// </summary>
        public StepHolder SubAndEvaluate(CompoundPolyStr inPoly)
        {
            var f = new StepHolder();
            f.merge(this.evaluate(inPoly.str, this._cLimitTxt.Var, this._cLimitTxt.Approaches));
            if (f.last != string.Empty)
            {
                var l = new CompoundPolyStr(f.last);
                f.merge(new PolyOper(l.str, this._probInfo).simplify());
            }

            return f;
        }

        public bool IndeterminateForm()
        {
            // An expression with no division and no fraction is never treated as indeterminate
            // here.
            if (!this._cLimitTxt.Poly.hasDivision() && !this._cLimitTxt.Poly.hasFraction)
            {
                return false;
            }

            // The numerator and the denominator are each wrapped as a separate limit with the same
            // variable and approach, and are evaluated one after the other.
            var LimitStep = new LimitOper(
                "+LIMIT" + this._cLimitTxt.Var + ":" + this._cLimitTxt.Approaches + "," + this._cLimitTxt.Poly.getNumerator
                + "ENDLIMIT", 
                this._probInfo).EvaluateLimit();
            string resultA = LimitStep.last;
            var LimitStep2 = new LimitOper(
                "+LIMIT" + this._cLimitTxt.Var + ":" + this._cLimitTxt.Approaches + ","
                + this._cLimitTxt.Poly.getDenominator + "ENDLIMIT", 
                this._probInfo).EvaluateLimit();
            string resultB = LimitStep2.last;
            var numeratorPoly = new PolyStr(resultA);
            var denominatorPoly = new PolyStr(resultB);
            // The result is indeterminate when both limits are zero, when both contain INFINITY,
            // when the numerator contains INFINITY over a zero denominator, or when either
            // sub-evaluation flagged its own indeterminate form. The test is on the text, so a
            // signed infinity also counts.
            if ((numeratorPoly.IsZero() && denominatorPoly.IsZero())
                || (numeratorPoly.str.Contains("INFINITY") && denominatorPoly.str.Contains("INFINITY"))
                || numeratorPoly.str.Contains("INFINITY") && denominatorPoly.IsZero() || LimitStep.indeterminateForm
                || LimitStep2.indeterminateForm)
            {
                return true;
            }


            return false;
        }

        public StepHolder EvaluateLimitSqueeze(bool orig = false)
        {
             return global::Solver2.Node.SolverLimitSqueeze(this._cLimitTxt.str);
        }

        public StepHolder EvaluateLimit(bool orig = false)
        {
             return global::Solver2.Node.SolverLimitEvaluate(this._cLimitTxt.str);
        }

        /// <summary>
        /// Handles only a limit whose expression is one fraction term; anything else returns an
        /// empty StepHolder. A fraction without trig, log or radicals is divided through by the
        /// variable raised to the larger of the numerator and denominator orders. The limit is then
        /// taken term by term, first on the top and then on the bottom.
        /// </summary>
        public StepHolder InfiniteApproach()
        {
            var st = new StepHolder();
            this.CheckLimitIndeterminate(this._cLimitTxt.Poly);
            if (this._cLimitTxt.Poly.numberOfTerms == 1)
            {
                CompoundExprStr Ex2 = this._cLimitTxt.Poly.getExpr(0);
                if (Ex2.IsFraction)
                {
                    // Multiplying out first puts the numerator and denominator into the factor
                    // form read below. If nothing changed, the original expression is kept.
                    StepHolder next =
                        new CompoundExprOper(Ex2.str, this._probInfo).MultiplyOutExpr();
                    if (next.last != string.Empty)
                    {
                        Ex2 = new CompoundExprStr(next.last);
                    }


                    // A radical in the numerator is rationalized first, then this method runs
                    // again on the rationalized result, only when that result has no radical
                    // numerator.
                    if (Ex2.numerator.hasRadical)
                    {
                        // RationalizeNumerator reads the stored limit rather than Ex2, so it
                        // starts again from the limit's own expression and multiplies it out
                        // itself.
                        StepHolder rationalized = this.RationalizeNumerator();
                        st.merge(rationalized);
                        if (rationalized.last != string.Empty && !new CompoundExprStr(rationalized.last).numerator.hasRadical)
                        {
                            st.merge(
                                new LimitOper(
                                    "+LIMIT" + this._cLimitTxt.Var + ":" + this._cLimitTxt.Approaches + "," + rationalized.last
                                    + "ENDLIMIT", 
                                    this._probInfo).InfiniteApproach());
                        }
                    }
                    else if (!Ex2.hasTrig & !Ex2.hasLog & !Ex2.hasRadical)
                    {
                        // Check to see if they have the same power
                        float N = float.Parse(Ex2.numerator.getFactor(0).insideParen.get_order(this._cLimitTxt.Var));
                        // Both orders come from the parenthesized polynomial of the first factor
                        // in each part and are parsed as floats. For (3x^2+1)/(x^2+5) both orders
                        // are 2.
                        float D = float.Parse(Ex2.denominator.getFactor(0).insideParen.get_order(this._cLimitTxt.Var));
                        var Npoly = new CompoundPolyStr(Ex2.numerator.getFactor(0).insideParen.str);
                        var Dpoly = new CompoundPolyStr(Ex2.denominator.getFactor(0).insideParen.str);

                        CompoundExprStr CommonTerm;
                        string StepB;

                        // The common divisor is the variable raised to the higher order, and D is
                        // used when the orders are equal. For (3x^2+1)/(x^2+5) the divisor is x^2,
                        // and every term above and below is divided by it. If no comparison holds,
                        // as when an order parses to NaN, an exception is thrown.
                        if (N > D)
                        {
                            CommonTerm = new CompoundExprStr(this._cLimitTxt.Var + "^" + N + "^");
                            StepB = "(" + Npoly.divideEachTerm(CommonTerm) + ")/(" + Dpoly.divideEachTerm(CommonTerm) + ")";
                        }
                        else if (D > N)
                        {
                            CommonTerm = new CompoundExprStr(this._cLimitTxt.Var + "^" + D + "^");
                            StepB = "(" + Npoly.divideEachTerm(CommonTerm) + ")/(" + Dpoly.divideEachTerm(CommonTerm) + ")";
                        }
                        else if (Math.Abs(N - D) < 0.00001)
                        {
                            CommonTerm = new CompoundExprStr(this._cLimitTxt.Var + "^" + D + "^");
                            StepB = "(" + Npoly.divideEachTerm(CommonTerm) + ")/(" + Dpoly.divideEachTerm(CommonTerm) + ")";
                        }
                        else
                        {
                            throw new Exception("Error InfiniteApproach");
                        }

                        st.add(
                            StepB, 
                            "Divide each term in the expression by #" + CommonTerm.str + "#.", 
                            string.Empty, 
                            string.Empty, 
                            false, 
                            false, 
                            false, 
                            false, 
                            string.Empty);

                        // After each merge the fraction is reparsed from st.last, because every
                        // merge changes the latest text. The framing strings carry the part that
                        // is not being worked on: first the denominator after the numerator, then
                        // the finished numerator before the denominator.
                        var B = new CompoundExprStr(st.last);
                        st.startPoly = "(";
                        st.endPoly = ")/" + B.denominator.str;
                        st.merge(this.TakeLimitOfEachTerm(B.numerator.getFactor(0).insideParen));

                        B = new CompoundExprStr(st.last);
                        st.merge(new PolyOper(B.numerator.getFactor(0).insideParen.str, this._probInfo).simplify());

                        B = new CompoundExprStr(st.last);
                        st.startPoly = B.numerator.str + "/(";
                        st.endPoly = ")";
                        st.merge(this.TakeLimitOfEachTerm(B.denominator.getFactor(0).insideParen));

                        B = new CompoundExprStr(st.last);
                        st.merge(new PolyOper(B.denominator.getFactor(0).insideParen.str, this._probInfo).simplify());
                    }
                }
            }

            return st;
        }

        public StepHolder CheckLimitIndeterminate(CompoundPolyStr poly)
        {
            var st = new StepHolder();

            return st;
        }

        /// <summary>
        /// Walks the terms in order and simplifies each one. Any term whose variable appears only
        /// in its denominator is replaced by +0, as happens when the variable grows without bound,
        /// so 5/x^2 becomes +0 while 3 is kept. The framing holds the handled terms before the
        /// current term and the remaining terms after it. CreateMoreSteps then groups all the steps
        /// under one heading.
        /// </summary>
        public StepHolder TakeLimitOfEachTerm(PolyStr inPoly)
        {
            var st = new StepHolder();

            string startPoly = string.Empty;
            foreach (ExprStr term in inPoly.getExprAll())
            {
                ExprStr term2 = term;

                st.startPoly = startPoly;
                st.endPoly = inPoly.getRemainingExpr(term);

                StepHolder st2 = new PolyOper(term.str, this._probInfo).simplify();
                st.merge(st2);

                if (st2.last != string.Empty)
                {
                    term2 = new ExprStr(st2.last);
                }

                // Two steps are recorded for such a term: first its numerator over I, then +0.
                if (!term2.numerator.hasVariable(this._cLimitTxt.Var) & term2.denominator.hasVariable(this._cLimitTxt.Var))
                {
                    st.add(
                        term2.numerator.str + "/I", 
                        "The limit of #" + term2.str + "# as #" + this._cLimitTxt.Var + "# approaches #"
                        + this._cLimitTxt.Approaches + "# is #0#.", 
                        string.Empty, 
                        string.Empty, 
                        false, 
                        false, 
                        false, 
                        false, 
                        string.Empty);

                    st.add(
                        "+0", 
                        "The limit of #" + term2.str + "# as #" + this._cLimitTxt.Var + "# approaches #"
                        + this._cLimitTxt.Approaches + "# is #0#.", 
                        string.Empty, 
                        string.Empty, 
                        false, 
                        false, 
                        false, 
                        false, 
                        string.Empty);

                    // startPoly collects the text of the handled terms, with +0 for each replaced
                    // term, to frame the next term.
                    startPoly += "+0";
                }
                else
                {
                    startPoly += term2.str;
                }
            }

            st.CreateMoreSteps(
                "Take the limit of each individual term as #" + this._cLimitTxt.Var + "# approaches #"
                + this._cLimitTxt.Approaches + "#.");

            return st;
        }

        /// <summary>
        /// Works only on a single-term expression that has trig or a radical numerator and whose
        /// first numerator factor is a two-term polynomial inside its parentheses. Otherwise it
        /// returns an empty StepHolder, which InfiniteApproach checks through last.
        /// </summary>
        public StepHolder RationalizeNumerator()
        {
            var st = new StepHolder();

            if (this._cLimitTxt.Poly.numberOfTerms == 1)
            {
                CompoundExprStr Ex2 = this._cLimitTxt.Poly.getExpr(0);
                StepHolder next =
                    new CompoundExprOper(Ex2.str, this._probInfo).MultiplyOutExpr();
                if (next.last != string.Empty)
                {
                    Ex2 = new CompoundExprStr(next.last);
                }


                if (Ex2.hasTrig || Ex2.numerator.hasRadical)
                {
                    // If there is a trig function factor inside the numerator that has a binomial then rationalize it
                    var nPoly = new CompoundPolyStr(Ex2.numerator.getFactor(0).insideParen.str);

                    // create the binomial
                    if (nPoly.numberOfTerms == 2)
                    {
                        // The conjugate keeps the first term and flips the sign of the second, so
                        // a numerator a-3 gives a+3.
                        string binomial = string.Empty;
                        binomial += nPoly.getExpr(0).str;
                        if (nPoly.getExpr(1).isNegative)
                        {
                            binomial = binomial + "+" + nPoly.getExpr(1).absNoSign();
                        }
                        else
                        {
                            binomial = binomial + "-" + nPoly.getExpr(1).absNoSign();
                        }

                        // multiple out the expression with (x+5)/(x+5)
                        string StepA = Ex2.str + "*(" + binomial + ")/(" + binomial + ")";
                        st.add(
                            StepA, 
                            "Rationalize the numerator.", 
                            string.Empty, 
                            string.Empty, 
                            false, 
                            false, 
                            false, 
                            false, 
                            string.Empty);

                        // multiply out the top and bottom
                        string StepB = Ex2.numerator.str + "(" + binomial + ")/" + Ex2.denominator.str + "(" + binomial
                                       + ")";
                        // The product is multiplied out, simplified with DontMultiply set, and
                        // multiplied out again. Each time, Ex2 is reparsed from st.last so that
                        // the next stage sees the latest form. The result is finally evaluated at
                        // the approached value through SubAndEvaluate.
                        StepHolder cST = new CompoundExprOper(StepB, this._probInfo).MultiplyOutExpr(true);
                        st.merge(cST);
                        if (st.last != string.Empty)
                        {
                            Ex2 = new CompoundExprStr(st.last);
                        }

                        st.merge(
                            new PolyOper(Ex2.str, this._probInfo) { DontMultiply = true, NoDoubleTriple = false }.simplify());

                        if (st.last != string.Empty)
                        {
                            Ex2 = new CompoundExprStr(st.last);
                        }

                        cST = new CompoundExprOper(Ex2.str, this._probInfo).MultiplyOutExpr();
                        st.merge(cST);
                        if (st.last != string.Empty)
                        {
                            Ex2 = new CompoundExprStr(st.last);
                        }


                        if (st.last != string.Empty)
                        {
                            Ex2 = new CompoundExprStr(st.last);
                        }


                        st.merge(this.SubAndEvaluate(new CompoundPolyStr(Ex2.str)));
                    }
                }
            }

            return st;
        }

        /// <summary>
        /// Simplifies the limit's expression with LIMITvar:approachENDLIMIT set as the framing. If
        /// there is a result, it is reparsed as the new stored limit, which later calls on this
        /// instance then use.
        /// </summary>
        public StepHolder SimplifyInside()
        {
            var st = new StepHolder();
            st.startPoly = this._cLimitTxt.LimitTxt;
            st.endPoly = this._cLimitTxt.EndLimitTxt;
            st.merge(new PolyOper(this._cLimitTxt.Poly.str, this._probInfo).simplify());
            if (st.last != string.Empty)
            {
                this._cLimitTxt = new LimitStr(st.last);
            }

            return st;
        }
        /// <summary>
        /// The L'Hospital and one-sided evaluations work like EvaluateLimit: they pass the
        /// canonical "LIMITvar:approach,exprENDLIMIT" text to Solver2.Node and return its steps
        /// unchanged.
        /// </summary>
        public StepHolder EvaluateLimitLHospital()
        {
            return global::Solver2.Node.SolverLimitLHospital(this._cLimitTxt.str);
        }
        public StepHolder EvaluateLimitLeftSide()
        {
            return global::Solver2.Node.SolverLimitLeftSide(this._cLimitTxt.str);
        }

        public StepHolder EvaluateLimitRightSide()
        {
            return global::Solver2.Node.SolverLimitRightSide(this._cLimitTxt.str);
        }

        #endregion
    }
}
