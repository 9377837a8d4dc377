/*
 * Holds the parameters of a normal distribution, or of a binomial one approximated by a normal
 * curve, and turns them into explained solution steps. The constructor reads them from a set of
 * equations. approxBinomial overwrites mean and sigma from n, p and q, so it must run before any
 * z-score or area work that depends on them. zScore, findArea and errorMean read the same fields,
 * pass expression strings to PolyOper for simplification, and merge the resulting steps into their
 * own.
 */
using System;
using Solver.Core;
using Solver.Equations;
using Solver.Input;

namespace Solver
{
    class ProbDist
    {
        public ProblemInfo _probInfo;
        public string _str="";
        public float mean;
        public float sigma;
        /// <summary>
        /// n, p and q stay strings so they can be spliced unchanged into the step expressions; only
        /// p is parsed, to derive q.
        /// </summary>
        public string n = "";
        public string p = "";
        public string q;
        public ProbDist(string str, ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
            EquationSystemStr fwe = new EquationSystemStr(str);
            // Each equation goes to the first test it passes, in the order u, s, z, x, n, p, q, so
            // any equation mentioning u is taken as the mean. Both z and x inequalities become
            // range, and when several equations hit the same field the last one wins.
            foreach (EquationStr eq in fwe.getAllEq())
                if (eq.hasVariable("u"))
                    mean = float.Parse(eq.RightSide.str);
                else if (eq.hasVariable("s"))
                    sigma = float.Parse(eq.RightSide.str);
                else if (eq.hasVariable("z"))
                    range = new MultiIneqStr(eq.str);
                else if (eq.hasVariable("x"))
                    range = new MultiIneqStr(eq.str);
                else if (eq.hasVariable("n"))
                    n = eq.RightSide.str;
                else if (eq.hasVariable("p"))
                {
                    p = eq.RightSide.str;
                    // q is derived as 1-p, so p=0.3 gives q of 0.7. A q equation later in the
                    // input overwrites this value; one earlier in the input is overwritten by it.
                    q = Convert.ToString(1 - float.Parse(p));
                }
                else if (eq.hasVariable("q"))
                    q = eq.RightSide.str;
        }
        /// <summary>
        /// Stays null unless a z or x inequality was given; findArea reads both of its sides.
        /// </summary>
        public MultiIneqStr range;
        public double prob(float x)
        {


            // Normal density exp(-(x-mean)^2/(2 sigma^2)) / sqrt(2 pi sigma^2); at x = mean with
            // sigma 1 this is about 0.3989.
            return Math.Exp(-Math.Pow(x - mean, 2) / (2 * Math.Pow(sigma, 2))) / Math.Sqrt(Math.Pow(sigma, 2) * 2 * Math.PI);

        }
        public StepHolder approxBinomial()
        {
            StepHolder sh = new StepHolder();
            sh.add("u=np", "First, find the mean of the binomial distribution.");
            sh.startPoly = "u=";
            string nxp = "(" + n + ")(" + p + ")";
            sh.add(nxp, "Fill in the known values.");
            StepHolder shnxp = new PolyOper(nxp, _probInfo).simplify(false);
            shnxp.CreateMoreSteps("Simplify the expression.");
            // float.Parse throws unless the last simplified step is a plain number; with n=100 and
            // p=0.5 the mean becomes 50.
            mean = float.Parse(shnxp.last);
            sh.merge(shnxp);


            sh.add("s=~(npq)~", "Next, find the standard deviation of the binomial distribution.");
            sh.startPoly = "s=";
            // Same numbers: npq = 25 inside the root, so sigma becomes 5.
            nxp = "~((" + n + ")(" + p + ")(" + q + "))~";
            sh.add(nxp, "Fill in the known values.");
            shnxp = new PolyOper(nxp, _probInfo).simplify(false);
            shnxp.CreateMoreSteps("Simplify the expression.");
            sigma = float.Parse(shnxp.last);
            sh.merge(shnxp);
            StepHolder sh2 = zScore("", "", "");
            string s = sh2.last;
            return sh;
        }

        /// <summary>
        /// An empty meanIn or sigmaIn falls back to the stored field, which the shorter overloads
        /// rely on. With xin 60, mean 50 and sigma 5 the filled-in step is (60-(50))/(5), which
        /// simplifies to 2.
        /// </summary>
        public StepHolder zScore(string xin, string meanIn, string sigmaIn)
        {
            StepHolder sh = new StepHolder();
            if (meanIn == "")
                meanIn = Convert.ToString(mean);
            if (sigmaIn == "")
                sigmaIn = Convert.ToString(sigma);
            sh.startPoly = "z=";
            sh.add("(x-u)/s", "The z-score converts a non-standard distribution to a standard distribution in order to find the probability of an event.");
            StepHolder shnxp = new StepHolder();
            shnxp.add("(" + xin + "-(" + meanIn + "))/(" + sigmaIn + ")", "Fill in the known values.");
            sh.merge(shnxp);
            StepHolder stepSimplified = null;
                       stepSimplified = new PolyOper(shnxp.last, _probInfo).simplify(false);
            stepSimplified.CreateMoreSteps("Simplify.");
            sh.merge(stepSimplified);
            return sh;
        }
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
        public StepHolder findArea()
        {
            StepHolder sh = new StepHolder();

            sh.startPoly = "P(" + range.str + ")=";
            sh.add("P(" + range.RightSide.str + ")-P(" + range.LeftSide.str + ")", "The probability of the value falling between the range is the probability of the larger number minus the probability of the smaller number.");
            // area measures from the mean, so the difference of the two signed areas is the
            // probability between the bounds. For 40<x<60 with mean 50 and sigma 5 this is about
            // 0.477 minus -0.477, roughly 0.954.
            string a = Convert.ToString(area(float.Parse(range.RightSide.str), mean, sigma));
            string b = Convert.ToString(area(float.Parse(range.LeftSide.str), mean, sigma));
            sh.add(a + "-" + b, "Find the cumulative probability (area under the curve) for each point.  This information is normally provided in the problem or in a lookup table.");
            sh.add(Convert.ToString(float.Parse(a) - float.Parse(b)), "result");
            return sh;
        }
        /// <summary>
        /// Sums density strips of width 0.001 from 0 up to the standardized bound (x-mean)/sigma. A
        /// bound below the mean gives a negative area.
        /// </summary>
        public double area(float x, float mean, float sigma)
        {
            StepHolder sh = new StepHolder();
            double area = 0;
            // The loop stops at the first strip starting at or past |z|, making a left-endpoint
            // sum; for |z| = 1 that is about 1000 strips and roughly 0.341.
            for (float i = 0; i <= Math.Abs((x - mean) / sigma); i += Convert.ToSingle(.001))
            {
                if (i >= Math.Abs((x - mean) / sigma))
                {


                    break;
                }
                // The standard normal density is evaluated at the standardized i, not at x.
                area += Math.Exp(-i * i / 2) / Math.Sqrt(2 * Math.PI) * .001;
            }
            return (x - mean) / sigma < 0 ? -area : area;
        }
        public StepHolder errorMean()
        {
            StepHolder sh = new StepHolder();
            string s;

            sh.startPoly = "s「u」=";
            sh.add("s/~(n)~", "To find the standard error the mean, divide the standard deviation by the number of samples using the Central Limit Theorem.");
            // With sigma 10 and n 25 this is 10/~(25)~, which simplifies to 2.
            s = Convert.ToString(sigma) + "/~(" + Convert.ToString(n) + ")~";
            sh.add(s, "Fill in the known values.");

            StepHolder sh2 = new PolyOper(s, _probInfo).simplify(false);
            // Added after simplification so the last step shows the error in decimal form.
            sh2.add(new PolyStr(sh2.last).toDecimalStr(), "Divide.");
            sh2.CreateMoreSteps("Simplify the result.");
            sh.merge(sh2);



            return sh;
        }
        public StepHolder probErrorMean()
        {
            StepHolder sh = new StepHolder();
            StepHolder sh2 = errorMean();

            return sh;
        }

    }
}
