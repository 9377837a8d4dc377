namespace Solver.Functions.Others {
    #region Using Directives

    using Solver.Calculus;
    using Solver.General;
    using Solver.Input;

    #endregion

    /// <summary>
    /// The function interval oper.
    /// </summary>
    internal class FunctionIntervalOper {
        #region Fields

        /// <summary>
        /// The _c func int txt.
        /// </summary>
        private readonly FunctionIntervalStr _cFuncIntTxt;

        private readonly ProblemInfo _probInfo;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionIntervalOper"/> class.
        /// </summary>
        /// <param name="prob">
        /// The prob.
        /// </param>
        /// <param name="problemInfo"></param>
        public FunctionIntervalOper(string prob, ProblemInfo problemInfo) {
            this._cFuncIntTxt = new FunctionIntervalStr(prob);
            this._probInfo = problemInfo;
        }

        #region Public Methods

        /// <summary>
        /// The area under the curve.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder AreaUnderTheCurve() {
            StepHolder steps = new StepHolder();

            // The interval bounds become the limits of the definite integral, for example [0,2]
            // with f(x)=x gives the integral from 0 to 2 of x dx.
            string leftBnd = this._cFuncIntTxt.Interval.leftBound;
            string rightBnd = this._cFuncIntTxt.Interval.rightBound;

            // The integral is encoded as "<A>integral,lower,upper,body,variable<a>", the form read
            // by IntegralOper.
            string integral = "+<A>+integral," + leftBnd + "," + rightBnd + "," + this._cFuncIntTxt.Function.RightSide.str + "," + this._cFuncIntTxt.Function.Var + "<a>";
            steps.add(integral, "Use the definite integral to find the area under the curve.");
            steps.merge(new IntegralOper(integral, this._probInfo, false).Evaluate(), "Evaluate the definite integral.");

            return steps;
        }

        #endregion
    }
}
