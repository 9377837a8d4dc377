namespace Solver.Functions {
    #region Using Directives

    using System.Collections.ObjectModel;

    using Solver.Equations;
    using Solver.Functions.FunctionAndEquation;
    using Solver.General;
    using Solver.Input;
    using Solver.Points;

    #endregion

    /// <summary>
    /// The function interval str.
    /// </summary>
    internal class FunctionIntervalStr {
        #region Fields

        /// <summary>
        /// The c function.
        /// </summary>
        internal FunctionStr Function;

        /// <summary>
        /// The c interval.
        /// </summary>
        internal IntervalStr Interval;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionIntervalStr"/> class.
        /// </summary>
        internal FunctionIntervalStr() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionIntervalStr"/> class.
        /// </summary>
        /// <param name="prob">
        /// The prob.
        /// </param>
        internal FunctionIntervalStr(string prob) {
            // Handle multiple equations
            EquationSystemStr eqStr = new EquationSystemStr(prob);
            // Each equation in the problem is sorted by kind; when several set the same field, the
            // last one in the list wins.
            Collection<EquationStr> lst = eqStr.getAllEq();

            foreach (EquationStr c in lst) {
                if (c.IsInterval) {
                    this.Interval = new IntervalStr(c.str);
                }
                else if (c.isFunction()) {
                    this.Function = new FunctionStr(c.str);
                }
                else if (c.IsInequality) {
                    // An inequality is solved first so its solution can be stored in the same
                    // interval form as an explicit interval.
                    SolutionSet soln = new SolutionSet(c.str);
                    this.Interval = new IntervalStr(soln.GetIntervalNotation());
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionIntervalStr"/> class.
        /// </summary>
        /// <param name="eq">
        /// The eq.
        /// </param>
        /// <param name="intv">
        /// The intv.
        /// </param>
        internal FunctionIntervalStr(string eq, string intv) {
            this.Function = new FunctionStr(eq);
            this.Interval = new IntervalStr(intv);
        }

        #endregion

        /// <summary>
        /// The is valid interval.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValidInterval() {
            // Throws if no interval was parsed from the problem, because Interval is only set by
            // the constructors.
            return this.IsValidInterval(this.Interval.str);
        }

        /// <summary>
        /// The is valid interval.
        /// </summary>
        /// <param name="interval">
        /// The interval.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValidInterval(string interval) {
            // This overload replaces the stored Interval, so later calls without arguments use
            // this interval.
            this.Interval = new IntervalStr(interval);
            double left = new ExprStr(this.Interval.leftBound).toDecimal();
            double right = new ExprStr(this.Interval.rightBound).toDecimal();

            // Equal bounds count as invalid, so a single point such as [2,2] is rejected.
            return right > left;
        }

        /// <summary>
        /// The is valid point.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValidPoint() {
            return this.IsValidPoint(this.Function.str, this.Interval.str);
        }

        /// <summary>
        /// The is valid point.
        /// </summary>
        /// <param name="eq">
        /// The eq.
        /// </param>
        /// <param name="point">
        /// The point.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValidPoint(string eq, string point) {
            PointStr tmpPnt = new PointStr(point);
            double x = tmpPnt.X.toDecimal();
            double y = tmpPnt.Y.toDecimal();
            ProblemInfo pInfo = new ProblemInfo();

            // The equation is solved for y first, so an implicit form like 2y=4x is turned into
            // y=2x before substitution.
            EquationOper sol = new EquationOper(eq, pInfo, "y");
            string subbed = sol.Solve().lastOrOriginal(eq);
            // The x value is wrapped as "f(x)=right side" and evaluated, giving the y that the
            // equation predicts at that x.
            double rightY =
                new ExprStr(
                    new FunctionAndEquationOper("f(" + x + ")=" + new EquationStr(subbed).RightSide.str, pInfo).
                        Evaluate().last).toDecimal();

            // Numeric.Equals is used instead of == so that evaluated decimals are compared with
            // that helper's tolerance.
            return Numeric.Equals(y, rightY);
        }
    }
}
