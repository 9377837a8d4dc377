using System;


namespace Solver
{
    /// <summary>
    /// Does chi distribution problems
    /// </summary>
    class ChiDist
    {
        public Input.ProblemInfo _probInfo;
        public string _str = "";
        //The main distribution parameters, up for grabs as necessary.
        public float mean;
        public float sigma;
        public Solver.Equations.MultiIneqStr range;
        public string q;
        public float x;
        public string n = "";
        public string p = "";

        /// <summary>
        /// Pulls in a fairly complicated string of the form : x=<Z>...<z>, u=μ, p=p, s=s,n=n
        /// And parses this out so that operations can be done.
        /// I prefer to use x because my parser doesn't like typing mu, so to show
        /// the mean type u=mu.
        /// </summary>
        /// <param name="str"></param>
        public ChiDist(string str, Input.ProblemInfo probInfo)
        {
            //Initialize
            _str = str;
            _probInfo = probInfo;

            //Create a new system of equations to break our big string into parts for each equation.
            EquationSystemStr eqs = new EquationSystemStr(str);
            // Branch order matters: an equation is tested for u, s, z, x, n, p and then q, and the
            // first variable found decides its role.
            foreach (Solver.Equations.EquationStr eq in eqs.getAllEq())
            {
                //Add each equation to the object
                if (eq.hasVariable("u"))
                    mean = float.Parse(eq.RightSide.str);
                else if (eq.hasVariable("s"))
                    sigma = float.Parse(eq.RightSide.str);
                else if (eq.hasVariable("z"))
                    range = new Solver.Equations.MultiIneqStr(eq.str);
                else if (eq.hasVariable("x"))
                    range = new Solver.Equations.MultiIneqStr(eq.str);
                else if (eq.hasVariable("n"))
                    n = eq.RightSide.str;
                else if (eq.hasVariable("p"))
                {
                    p = eq.RightSide.str;
                    // q is set to 1-p; for p=0.3, q is about 0.7 as a float string. A later q=
                    // equation overwrites it.
                    q = Convert.ToString(1.0f - float.Parse(p));
                }
                else if (eq.hasVariable("q"))
                    q = eq.RightSide.str;
            }
        }

        /// <summary>
        /// Evaluates normal distribution for a given x-value.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public float prob(float x)
        {
            // Normal density: exp(-(x-mean)^2/(2 sigma^2)) / sqrt(2 pi sigma^2). With mean 0 and
            // sigma 1, prob(0) is about 0.3989.
            return Convert.ToSingle((Math.Exp(-Math.Pow((x - mean), 2) / (2.0 * Math.Pow(sigma, 2))) / (Math.Sqrt(Math.Pow(sigma, 2) * 2.0 * Math.PI))));
        }

        //Solves a binomial problem as a chi problem.

        public StepHolder approxBinomial()
        {
            StepHolder ret = new StepHolder();
            ret.add("u=np", "First, find the mean of the binomial distribution.");
            ret.startPoly = "u=";
            string WorkString = "(" + n + ")(" + p + ")";
            ret.add(WorkString, "Fill in the known values.");
            StepHolder TemporaryResult = new Core.PolyOper(WorkString, _probInfo).simplify(false);
            TemporaryResult.CreateMoreSteps("Simplify the expression.");
            // Parsing needs the simplified last step to be a plain number; a fraction or radical
            // would make float.Parse throw.
            mean = float.Parse(TemporaryResult.last);
            ret.merge(TemporaryResult);
            ret.add("s=~(npq)~", "Next, find the standard deviation of the binomial distribution.");
            ret.startPoly = "s=";
            WorkString = "~((" + n + ")(" + p + ")(" + q + "))~";
            ret.add(WorkString, "Fill in the known values.");
            TemporaryResult = new Core.PolyOper(WorkString, _probInfo).simplify(false);
            TemporaryResult.CreateMoreSteps("Simplify the expression.");
            sigma = float.Parse(TemporaryResult.last);
            ret.merge(TemporaryResult);
            // The z-score steps are computed but not merged into the returned steps.
            TemporaryResult = zScore("");
            string FinishedZ = TemporaryResult.last;
            return ret;
        }

        /// <summary>
        /// Performs zScore with local variables, x, mean, and sigma.
        /// </summary>
        /// <returns></returns>
        public StepHolder zScore(string xin, string meanIn, string sigmaIn)
        {
            StepHolder ret = new StepHolder();
            //Use local variables.
            if (xin == "")
                xin = Convert.ToString(x);
            if (meanIn == "")
                meanIn = Convert.ToString(mean);
            if (sigmaIn == "")
                sigmaIn = Convert.ToString(sigma);

            //Insert zScore derivation.
            ret.startPoly = "z=";
            ret.add("(x-u)/s", "The zscore converts a non-standard to a standard distribution in order to find the probability of an event.");
            StepHolder inline = new StepHolder();
            inline.add("(" + xin + "-(" + meanIn + "))/(" + sigmaIn + ")", "Fill in the known values.");
            ret.merge(inline);
            StepHolder inSimp = null;

            inSimp = new Core.PolyOper(inline.last, _probInfo).simplify(false);
            inSimp.CreateMoreSteps("Simplify.");
            ret.merge(inSimp);
            return ret;
        }

        //default variations.
        public StepHolder zScore()
        {
            return zScore("");
        }

        public StepHolder zScore(string xin)
        {
            return zScore(xin, "");
        }

        public StepHolder zScore(string xin, string meanIn)
        {
            return zScore(xin, meanIn, "");
        }

        /// <summary>
        /// Finds the probability of a certain range.
        /// </summary>
        /// <returns></returns>
        public StepHolder findArea()
        {
            //Derivation

            StepHolder ret = new StepHolder();
            ret.startPoly = "P(" + range.str + ")=";
            ret.add("P(" + range.RightSide.str + ")-P(" + range.LeftSide.str + ")",
                "The probability of the value falling between the range is the probability of the larger number minus the probability of the smaller number.");
            // Both bounds must parse as floats; each area is the partial sum from 0 up to that
            // bound, not a full cumulative probability.
            ret.add(Convert.ToString(area(float.Parse(range.RightSide.str), mean, sigma)) + "-" + Convert.ToString(area(float.Parse(range.LeftSide.str), mean, sigma)),
                "Find the cumulative probability (area under the curve) for each point.  This is normally done with a look up table in your book, or the values are given in the problem.");
            ret.add(Convert.ToString(float.Parse(Convert.ToString(area(float.Parse(range.RightSide.str), mean, sigma))) - float.Parse(Convert.ToString(area(float.Parse(range.LeftSide.str), mean, sigma)))),
                "Simplify the result.");
            return ret;
        }
        // Riemann Sun, adds up all the points to find the cumulative probability up to a certain area.
        public double area(float x, float mean, float sigma)
        {
            //Incorporates Riemann Sums. Simple calculus that computer says is correct but the book uses a look up table.
            StepHolder ret = new StepHolder();
            double area = 0;
            // Sums the standard normal density from 0 up to the z value in steps of 0.001. prob is
            // evaluated at the x value matching i and scaled by sigma to give the z-space density.
            // A negative z gives the negated area between z and 0.
            if (x < mean)
                return -this.area(2 * mean - x, mean, sigma);
            for (float i = 0; i <= (x - mean) / sigma; i += Convert.ToSingle(.001))
            {
                // For z == 0 the loop body adds nothing, so the area is 0.
                if (i >= (x - mean) / sigma)
                {
                    break;
                }
                else
                    area = area + (prob(this.mean + i * this.sigma) * this.sigma * .001);
            }
            return area;
        }

        public StepHolder errorMean()
        {
            //shows stuff with error mean
            StepHolder ret = new StepHolder();
            string WorkString = "";
            ret.startPoly = "s「u」=";
            ret.add("s/~(n)~", "To find the standard error of the mean, divide the standard deviation by the square root of the number of samples.");
            WorkString = sigma + "/~(" + n + ")~";
            ret.add(WorkString, "Fill in the known values.");
            StepHolder inSimp = new Core.PolyOper(WorkString, _probInfo).simplify(false);
            inSimp.add(new PolyStr(inSimp.last).toDecimalStr(), "Divide.");
            inSimp.CreateMoreSteps("Simplify the result.");
            ret.merge(inSimp);
            return ret;
        }

        public StepHolder probErrorMean()
        {
            StepHolder ret = new StepHolder();
            // The errorMean steps are discarded; this method always returns an empty StepHolder.
            errorMean();
            return ret;
        }
    }
}
