/*
 * Computes the average rate of change of a function between two points that arrive together in one
 * input string. The constructor parses that text into an equation and a list of points through
 * FunctionMultiPointStr and keeps the problem information. RateOfChange first confirms that each
 * point lies on the graph. It then builds an interval from the two x values and passes the
 * equation plus the interval to EquationIntervalOper, merging the steps it returns. The method
 * reads points[0] and points[1], so the parsed text must supply at least two points.
 */
namespace Solver.Functions
{
    using Solver.Equations;
    using Solver.Equations.Other;
    using Solver.Input;

    internal class FunctionMultiPointOper
    {
        /// <summary>
        /// The _c func point text
        /// </summary>
        private readonly FunctionMultiPointStr _cFuncPointTxt;

        /// <summary>
        /// The _probInfo
        /// </summary>
        private readonly ProblemInfo _probInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionMultiPointOper"/> class.
        /// </summary>
        /// <param name="intxt">All of the input text.</param>
        /// <param name="pInfo">The problem information.</param>
        public FunctionMultiPointOper(string intxt, ProblemInfo pInfo)
        {
            this._cFuncPointTxt = new FunctionMultiPointStr(intxt);
            this._probInfo = pInfo;
        }

        /// <summary>
        /// The RateOfChange
        /// </summary>
        /// <returns>The <see cref="StepHolder"/></returns>
        public StepHolder RateOfChange()
        {
            var outStep = new StepHolder();
            // The left side is replaced with "y=" so that both the point checks and
            // EquationIntervalOper receive the same y= form; a right side of "x^2" gives "y=x^2".
            this._cFuncPointTxt.equation.str = "y=" + this._cFuncPointTxt.equation.RightSide.str;
            // The second check is nested inside the first, so when both points are off the graph
            // only the first point is reported.
            if (new EquationIntervalStr().IsValidPoint(this._cFuncPointTxt.equation.str, this._cFuncPointTxt.points[0].Str))
            {
                if (new EquationIntervalStr().IsValidPoint(this._cFuncPointTxt.equation.str, this._cFuncPointTxt.points[1].Str))
                {
                    var a = this._cFuncPointTxt.points[0].X.str;
                    var b = this._cFuncPointTxt.points[1].X.str;
                    var s = string.Concat("(", a, ",", b, ")");
                    // If IsValidInterval rejects the ordering, the endpoints are swapped: points
                    // (3,9) and (1,1) give "(3,1)", then "(1,3)"; the swapped string is used
                    // without a second check.
                    if (!new EquationIntervalStr().IsValidInterval(s))
                    {
                        s = string.Concat("(", b, ",", a, ")");
                    }

                    // The argument joins the equation and the interval with a comma, such as
                    // "y=x^2,(1,3)".
                    outStep.merge(new EquationIntervalOper(this._cFuncPointTxt.equation.str + "," + s, this._probInfo).AlgebraicAvgRateOfChange());
                }
                else
                {
                    outStep.add("Point " + this._cFuncPointTxt.points[1].Str + " does not fall on the graph", "The second point #" + this._cFuncPointTxt.points[1].Str + "# does not fall on the graph. The points must be on the graph to be able to calculate the average rate of change between them.");
                }
            }
            else
            {
                outStep.add("Point " + this._cFuncPointTxt.points[0].Str + " does not fall on the graph", "The first point #" + this._cFuncPointTxt.points[0].Str + "# does not fall on the graph. The points must be on the graph to be able to calculate the average rate of change between them.");
            }

            return outStep;
        }
    }
}
