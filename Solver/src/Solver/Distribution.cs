/*
 * Reads a small system of equations that describes a probability problem and turns it into worked
 * solution steps, each with an explanation. The constructor sorts the equations by the variable
 * each contains and stores the values in public fields, which every method reads, so it must run
 * first. The mean, variance, standard-deviation and standard-error methods build a StepHolder from
 * the general formula and the formula with the values filled in, then append the steps PolyOper
 * produces while simplifying it. findProbabilityOfBinomialDistribution re-parses the stored text
 * and works out q if it is missing. If isPossibleToFindProbabilityOfX accepts the bound on x, it
 * sums single-value binomial probabilities from NormalDist over the interval that the sign of x
 * gives.
 */
using System;
using Solver.Equations;
using Solver.Core;
using Solver.Input;

namespace Solver 
{
    /// <summary>
    /// Holds one problem's parsed values. mean and sigma are parsed to float, while n, p and q stay
    /// strings so they can be spliced straight into expression text.
    /// </summary>
    class Distribution
    {
        public float mean;
        public float sigma;
        /// <summary>
        /// Set from an equation holding z or x, so when both appear the later equation wins.
        /// </summary>
        public MultiIneqStr range;
        public ProblemInfo _probInfo;
        public string _str="";
        /// <summary>
        /// Stays null unless a p or q equation is read.
        /// </summary>
        public string q;
        public string n="";
        public string p="";

        public Distribution(string str, ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
            EquationSystemStr mainEqSystem = new EquationSystemStr(str);

            // The tests run in a fixed order and each equation goes only to the first that
            // matches, so an equation holding both u and s sets mean only. A later equation for
            // the same letter overwrites an earlier one.
            foreach (EquationStr eqTemp in mainEqSystem.getAllEq())
            {
                if (eqTemp.hasVariable("u"))
                    mean = float.Parse(eqTemp.RightSide.str);
                else if (eqTemp.hasVariable("s"))
                    sigma = float.Parse(eqTemp.RightSide.str);
                else if (eqTemp.hasVariable("z"))
                    range = new MultiIneqStr(eqTemp.str);
                else if (eqTemp.hasVariable("x"))
                    range = new MultiIneqStr(eqTemp.str);
                else if(eqTemp.hasVariable("n"))
                    n = eqTemp.RightSide.str;
                else if (eqTemp.hasVariable("p"))
                {
                    p = eqTemp.RightSide.str;
                    // Derives q as the complement of p, so p=0.25 gives q "0.75". A q equation
                    // read later still replaces it.
                    q = Convert.ToString(1-float.Parse(p));
                }
                else if (eqTemp.hasVariable("q"))
                    q = eqTemp.RightSide.str;
                
            }
           
        }
        /// <summary>
        /// Builds the standard error of the mean as sigma over n wrapped in the ~( )~ markup. With
        /// sigma=4 and n=16 the filled-in text is "4/~(16)~".
        /// </summary>
        public StepHolder errorMean()
        {
            string filledIn = null;
            StepHolder steps = new StepHolder();
            steps.startPoly = "s「u」=";
            steps.add("s/~(n)~", "To find the standard error the mean, divide the standard deviation by the number of samples using the Central Limit Theorem.");
            filledIn = sigma + "/~(" + n + ")~";
            steps.add(filledIn, "Fill in the known values.");
            // Simplifies the filled-in text, then adds its decimal form as a final "Divide." step
            // before the whole chain is appended after the two formula steps.
            StepHolder simplified = new PolyOper(filledIn, _probInfo).simplify(false);
            simplified.add(new PolyStr(simplified.last).toDecimalStr(), "Divide.");
            simplified.CreateMoreSteps("Simplify the result.");
            steps.merge(simplified);
            return steps;
        }
        /// <summary>
        /// With n=10 and p=0.3 the filled-in text is "10*0.3", which PolyOper simplifies to 3.
        /// </summary>
        public StepHolder binomialMean()
        {
            StepHolder steps = new StepHolder();
            steps.startPoly = "<Z>mu<z>=";
            steps.add("n*p", "The mean of a binomial distribution is number of trials multiplied by the probability.");
            steps.add(n+"*"+p, "Fill in the known values.");
            StepHolder simplified = new PolyOper(n + "*" + p, _probInfo).simplify(false);
            simplified.CreateMoreSteps("Evaluate the result.");
            steps.merge(simplified);
            return steps;
        }
        public StepHolder binomialVariance(bool isStdDev)
        {
            StepHolder steps = new StepHolder();
            steps.startPoly = "<Z>sigma<z>^2^=";
            steps.add("n*p*(1-p)", "The mean of a binomial distribution is number of trials multiplied by the probability.");
            // With n=10 and p=0.4 this gives "10*0.4*(1-0.4)".
            string filledIn = n + "*" + p + "*(1-" + p+")";
            // A p written with a leading plus, such as "+0.4", would otherwise leave "(1-+0.4)".
            // Only the (1-p) part has a minus before p, so only it changes.
            filledIn = filledIn.Replace("-+", "-");
            steps.add(filledIn, "Fill in the known values.");
            StepHolder simplified = new PolyOper(filledIn, _probInfo).simplify(false);
            simplified.CreateMoreSteps("Evaluate the result.");
            steps.merge(simplified);
            return steps;
        }
        public StepHolder binomialStdDev()
        {
             StepHolder steps = new StepHolder();
            steps.startPoly = "<Z>sigma<z>=";
            steps.add("~(n*p*(1-p))~", "The mean of a binomial distribution is number of trials multiplied by the probability.");
            // Same filled-in product as the variance, wrapped whole, e.g. "~(10*0.4*(1-0.4))~".
            string filledIn = "~(" + n + "*" + p + "*(1-" + p + "))~";
            filledIn = filledIn.Replace("-+", "-");
            steps.add(filledIn, "Fill in the known values.");
            StepHolder simplified = new PolyOper(filledIn, _probInfo).simplify(false);
            simplified.CreateMoreSteps("Evaluate the result.");
            steps.merge(simplified);
            return steps;
        }
        /// <summary>
        /// Returns the steps for the probability that the number of successes meets the condition
        /// on x, given n and p. Interval conditions are expanded into a sum of single-value
        /// probabilities, each solved separately.
        /// </summary>
        public StepHolder findProbabilityOfBinomialDistribution()
        {
            StepHolder steps = new StepHolder();
            // Each starts as an empty equation, so a letter with no equation in the input leaves
            // its str empty, which the q check below detects.
            EquationStr x_eq=new EquationStr(""), n_eq = new EquationStr(""), p_eq = new EquationStr(""), q_eq = new EquationStr("");
            foreach (EquationStr eqTemp in new EquationSystemStr(_str).getAllEq())
            {
                // Matches on the first non-constant variable of either side, in upper or lower
                // case. The first letter that matches in the order n, x, p, q wins, and a later
                // equation for the same letter replaces an earlier one.
                if (eqTemp.RightSide.getVarNoConstants(0) == "n" || eqTemp.LeftSide.getVarNoConstants(0) == "n" || eqTemp.RightSide.getVarNoConstants(0) == "N" || eqTemp.LeftSide.getVarNoConstants(0) == "N")
                    n_eq = eqTemp;
                else if (eqTemp.RightSide.getVarNoConstants(0) == "x" || eqTemp.LeftSide.getVarNoConstants(0) == "x" || eqTemp.RightSide.getVarNoConstants(0) == "X" || eqTemp.LeftSide.getVarNoConstants(0) == "X")
                    x_eq = eqTemp;
                else if (eqTemp.RightSide.getVarNoConstants(0) == "p" || eqTemp.LeftSide.getVarNoConstants(0) == "p" || eqTemp.RightSide.getVarNoConstants(0) == "P" || eqTemp.LeftSide.getVarNoConstants(0) == "P")
                    p_eq = eqTemp;
                else if (eqTemp.RightSide.getVarNoConstants(0) == "q" || eqTemp.LeftSide.getVarNoConstants(0) == "q" || eqTemp.RightSide.getVarNoConstants(0) == "Q" || eqTemp.LeftSide.getVarNoConstants(0) == "Q")
                    q_eq = eqTemp;
            }
            if (q_eq.str == "")
            {
                StepHolder temp = new StepHolder();
                // Works out q by simplifying the text "1-p", e.g. p=0.3 gives 1-0.3 and then 0.7.
                // q_eq is then rebuilt from that result, and these steps come before the summation
                // steps.
                temp.merge(new PolyOper("1-" + p_eq.RightSide.str, _probInfo).simplify(false));
                temp.CreateMoreSteps("#q# the probability of failure is the complement of #p#, which is the probability of success. #q=1-p=1-"+p_eq.RightSide.replaceFrontPlus()+"="+temp.last+"#.");
                q_eq = new EquationStr("q="+temp.last);

                steps.merge(temp);
            }
            // When this check fails, no probabilities are computed and the only step added is the
            // "Not possible" message.
            if (isPossibleToFindProbabilityOfX(x_eq, n_eq))
            {
                string force_binomial = "";
                string total_s = "";
                string four_forces = "";
                string real_one = "";
                StepHolder stepstemp = new StepHolder();
                // The sign of x picks the range of terms. For "<" with bound k the terms run from
                // 0 to k-1, so x<3 gives P(x=0)+P(x=1)+P(x=2).
                if (x_eq.EqualType == "<")
                {
                    for (int i = 0; i < Convert.ToInt16(x_eq.RightSide.str); i++)
                    {
                        four_forces = four_forces + "P(x=" + Convert.ToString(i) + ")+";
                    }
                    // Drops the trailing plus left by the loop.
                    four_forces = four_forces.TrimEnd(new[] { '+' });
                    real_one = "When the value of the number of success #x# is given as an interval, then the probability of #x# is the sum of the probabilities of all possible #x# values between #0# and #n#. In this case, #p(" + x_eq + ")=" + four_forces + "#.";
                    steps.add("p("+x_eq+")="+four_forces,real_one);
                    for (int i = 0; i < Convert.ToInt16(x_eq.RightSide.str); i++)
                    {
                        stepstemp = new StepHolder();
                        // Builds a fresh system for one exact count, such as "x=1,n=5,p=0.3" when
                        // the equations read that way, so NormalDist solves that single term.
                        force_binomial = "x=" + Convert.ToString(i) + "," + n_eq.str + "," + p_eq.str;
                        stepstemp.merge(new NormalDist(force_binomial, _probInfo).eventProbBinomial());
                        stepstemp.CreateMoreSteps("Find the probability of #p(" + Convert.ToString(i) + ")#.");
                        // stepstemp is cleared on each pass, so only this term's steps are merged,
                        // and stepstemp.last holds this term's result for the sum.
                        steps.merge(stepstemp);
                        total_s = total_s + stepstemp.last + "+";
                    }
                }
                else if (x_eq.EqualType == ">")
                {
                    // For ">" the terms run from k+1 up to n, so with n=5, x>3 gives
                    // P(x=4)+P(x=5).
                    for (int i = Convert.ToInt16(x_eq.RightSide.str)+1; i <= Convert.ToInt16(n_eq.RightSide.str); i++)
                    {
                        four_forces = four_forces + "P(x=" + Convert.ToString(i) + ")+";
                    }
                    four_forces = four_forces.TrimEnd(new[] { '+' });
                    real_one = "When the value of the number of success #x# is given as an interval, then the probability of #x# is the sum of the probabilities of all possible #x# values between #0# and #n#. In this case, #p(" + x_eq + ")=" + four_forces + "#.";
                    steps.add("p(" + x_eq + ")=" + four_forces, real_one);
                    for (int i = Convert.ToInt16(x_eq.RightSide.str)+1; i <= Convert.ToInt16(n_eq.RightSide.str); i++)
                    {
                        stepstemp = new StepHolder();
                        force_binomial = "x=" + Convert.ToString(i) + "," + n_eq.str + "," + p_eq.str;
                        stepstemp.merge (new NormalDist(force_binomial, _probInfo).eventProbBinomial());
                        stepstemp.CreateMoreSteps("Find the probability of #P(" + Convert.ToString(i) + ")#.");
                        steps.merge(stepstemp);
                        total_s = total_s + stepstemp.last + "+";
                    }
                }
                else if (x_eq.EqualType == "<=")
                {
                    // For "<=" the terms run from 0 through k inclusive.
                    for (int i = 0; i <= Convert.ToInt16(x_eq.RightSide.str); i++)
                    {
                        four_forces = four_forces + "P(x=" + Convert.ToString(i) + ")+";
                    }
                    four_forces = four_forces.TrimEnd(new[] { '+' });
                    real_one = "When the value of the number of success #x# is given as an interval, then the probability of #x# is the sum of the probabilities of all possible #x# values between #0# and #n#. In this case, #p(" + x_eq + ")=" + four_forces + "#.";
                    steps.add("p(" + x_eq + ")=" + four_forces, real_one);
                    for (int i = 0; i <= Convert.ToInt16(x_eq.RightSide.str); i++)
                    {
                        stepstemp = new StepHolder();
                        force_binomial = "x=" + Convert.ToString(i) + "," + n_eq.str + "," + p_eq.str;
                        stepstemp.merge(new NormalDist(force_binomial, _probInfo).eventProbBinomial());
                        stepstemp.CreateMoreSteps("Find the probability of #P(" + Convert.ToString(i) + ")#.");
                        steps.merge(stepstemp);
                        total_s = total_s + stepstemp.last + "+";
                    }
                }
                else if (x_eq.EqualType == ">=")
                {
                    // For ">=" the terms run from k through n inclusive.
                    for (int i = Convert.ToInt16(x_eq.RightSide.str); i <= Convert.ToInt16(n_eq.RightSide.str); i++)
                    {
                        four_forces = four_forces + "P(x=" + Convert.ToString(i) + ")+";
                    }
                    four_forces = four_forces.TrimEnd(new[] { '+' });
                    real_one = "When the value of the number of success #x# is given as an interval, then the probability of #x# is the sum of the probabilities of all possible #x# values between #0# and #n#. In this case, #p(" + x_eq + ")=" + four_forces + "#.";
                    steps.add("p(" + x_eq + ")=" + four_forces, real_one);
                    for (int i = Convert.ToInt16(x_eq.RightSide.str); i <= Convert.ToInt16(n_eq.RightSide.str); i++)
                    {
                        stepstemp = new StepHolder();
                        force_binomial = "x=" + Convert.ToString(i) + "," + n_eq.str + "," + p_eq.str;
                        stepstemp.merge(new NormalDist(force_binomial, _probInfo).eventProbBinomial());
                        stepstemp.CreateMoreSteps("Find the probability of #P(" + Convert.ToString(i) + ")#.");
                        steps.merge(stepstemp);
                        total_s = total_s + stepstemp.last + "+";
                    }
                }
                else
                {
                    // Any other sign passes the whole source text to NormalDist as one event.
                    // four_forces and total_s stay empty in this branch.
                    steps.merge(new NormalDist(_str, _probInfo).eventProbBinomial());
                }
                total_s = total_s.TrimEnd(new[] { '+' });
                StepHolder steps2 = new StepHolder();
                // Simplifies the joined term results, e.g. "0.1+0.2+0.3", into one value that
                // closes the explanation.
                steps2.merge(new PolyOper(total_s, _probInfo).simplify(false));
                steps2.CreateMoreSteps("The probability #P("+x_eq+")# is the sum of the probabilities of all possible #x# values between #0# and #n#. #P(" + x_eq + ")="+four_forces+"="+total_s+"=" + steps2.last + " #.");
                // The label is set only while the final sum is merged, then cleared, so the term
                // steps above keep no prefix.
                steps.startPoly = "p(" + x_eq + ")=";
                steps.merge(steps2);
                steps.startPoly = "";


            }
            else
            {
                // Reached whenever isPossibleToFindProbabilityOfX returns false.
                steps.add("Not possible","The number of successes #"+x_eq.str+"# is greater than the number of fixed trials #"+n_eq.str+"#, which is not possible.");

            }

            return steps;
        }
        /// <summary>
        /// Decides from the sign and the integer bounds whether the interval of success counts, or
        /// the single count of an equality, lies inside 0..n. Any other sign returns false. Both
        /// right sides must parse as Int16, or Convert throws.
        /// </summary>
        public bool isPossibleToFindProbabilityOfX(EquationStr x_eq,EquationStr n_eq)
        {
            // One flag per sign. Only the flag whose sign equals x_eq.EqualType can become true.
            bool greaterFits = false;
            bool greaterOrEqualFits = false;
            bool lessFits = false;
            bool lessOrEqualFits = false;
            bool equalFits = false;
            // Accepts x > k for k from -1 up to n-1. With n=5, x>4 leaves the single term P(x=5).
            if (x_eq.EqualType == ">" && Convert.ToInt16(x_eq.RightSide.str) < Convert.ToInt16(n_eq.RightSide.str) && Convert.ToInt16(x_eq.RightSide.str) >= -1)
                greaterFits = true;
            // Accepts x >= k only for 0 <= k <= n; with n=5 and x>=5 that is the one-term sum
            // P(x=5).
            if (x_eq.EqualType == ">=" && Convert.ToInt16(x_eq.RightSide.str) <= Convert.ToInt16(n_eq.RightSide.str) && Convert.ToInt16(x_eq.RightSide.str) >= 0)
                greaterOrEqualFits = true;
            // Accepts x < k for k from 1 up to n+1. With k=1 the range 0..k-1 holds only P(x=0).
            if (x_eq.EqualType == "<" && Convert.ToInt16(x_eq.RightSide.str) < Convert.ToInt16(n_eq.RightSide.str) + 2 && Convert.ToInt16(x_eq.RightSide.str)>0)
                lessFits = true;
            // Accepts x <= k only for 0 <= k <= n, so the summed range 0..k holds at least one
            // term; with n=4 and x<=2 the sum is P(0)+P(1)+P(2).
            if (x_eq.EqualType == "<=" && Convert.ToInt16(x_eq.RightSide.str) <= Convert.ToInt16(n_eq.RightSide.str) && Convert.ToInt16(x_eq.RightSide.str) >= 0)
                lessOrEqualFits = true;
            // Accepts x = k only for 0 <= k <= n; that single value is found on its own.
            if (x_eq.EqualType == "=" && Convert.ToInt16(x_eq.RightSide.str) <= Convert.ToInt16(n_eq.RightSide.str) && Convert.ToInt16(x_eq.RightSide.str) >= 0)
                equalFits = true;

            // Returns true as soon as the flag for the given sign is set. Any sign that matches
            // none of the five leaves every flag false.
            if (greaterFits || greaterOrEqualFits || lessFits || lessOrEqualFits || equalFits)
                return true;
            return false;
        }
    }
}
