/*
 * Reads a discrete probability table, optionally paired with a condition on x, and produces
 * explained solution steps for its expectation, variance, standard deviation, interval
 * probabilities and z-score. The constructor splits the table into the parallel lists data and
 * prob and keeps the condition in eq. Most public methods first run distTableTwoProperties and
 * continue only if the last step lacks the phrase "table does not satisfy". variance and stddev
 * reuse discrete_ev(false) for the mean. distTableZScore and distTableZScoreSign build on
 * discrete_ev and stddev in turn.
 */
using System;
using System.Collections.Generic;
using Solver.Core;
using System.Collections;
using Solver.Equations;
using Solver.Input;
using Solver2.Parser;
using Solver2;
using Solver2.Operators;
using Solver2.Factors;

namespace Solver
{
    class StatDist
    {
        public Hashtable table = new Hashtable();
        /// <summary>
        /// data holds the x values and prob their probabilities, as strings, index for index; the
        /// constructor adds them in pairs, so both lists always have the same length.
        /// </summary>
        public ArrayList data = new ArrayList();
        public ArrayList prob = new ArrayList();
        public string _str;
        /// <summary>
        /// The condition on x, such as x&lt;2, is set only when the constructor finds one; the
        /// interval, validity and z-score methods read it and need it set.
        /// </summary>
        public EquationStr eq;
        public ProblemInfo _probInfo;
        public StatDist(string str, ProblemInfo probInfo)
        {
            // A "<z>," marker separates the table from a condition, and replacing it with '?' lets
            // Split cut there. When a non-empty second part exists, eq becomes the part that lacks
            // "table" and has x as its leading variable, trying the first part before the second.
            // The part containing "table" then replaces str.
            string[] check = str.Replace("<z>,", "<z>?").Split('?');
            if (check.Length > 1 && check[1] != "")
            {
                EquationStr eq1 = new EquationStr(check[0]);
                EquationStr eq2 = new EquationStr(check[1]);
                bool found = false;

                if (!eq1.str.Contains("table"))
                {
                    if (eq1.RightSide.getVarNoConstants(0) == "x" || eq1.LeftSide.getVarNoConstants(0) == "x")
                    {
                        this.eq = new EquationStr(eq1.str);
                        found = true;
                    }
                }
                if (!found && !eq2.str.Contains("table"))
                {
                    if (eq2.RightSide.getVarNoConstants(0) == "x" || eq2.LeftSide.getVarNoConstants(0) == "x")
                    {
                        this.eq = new EquationStr(eq2.str);
                    }
                }
                if (eq1.str.Contains("table"))
                    str = eq1.str;
                else if (eq2.str.Contains("table"))
                    str = eq2.str;


            }
            // After the markers are stripped, the text must have the form values:probabilities, as
            // in "x,0,1,2:P(x),0.2,0.5,0.3". Without a ':' the xvalsall[1] lookup throws, and
            // probs needs at least as many entries as xvals.
            _str = str.Replace("<Z>", "").Replace("<z>", "").Replace("table,", "").TrimStart(',');
            string[] xvalsall = _str.Split(":".ToCharArray());
            string[] xvals = xvalsall[0].Split(',');
            string[] probs = xvalsall[1].Split(',');
            for (int i = 0; i <= xvals.Length - 1; i++)
            {
                // Entries containing x are skipped as labels, so in that example index 0 (x and
                // P(x)) is dropped and data becomes 0,1,2 with probabilities 0.2,0.5,0.3.
                if (xvals[i].IndexOf("x") < 0)
                {
                    data.Add(xvals[i]);
                    prob.Add(probs[i]);
                }
            }
            _probInfo = probInfo;
        }
        /// <summary>
        /// With showTableProperties the table is checked first and the result gets an Expectation=
        /// prefix. Without it the check and prefix are skipped, which is how variance and stddev
        /// call it as an inner step.
        /// </summary>
        public StepHolder discrete_ev(bool showTableProperties)
        {
            StepHolder sh = new StepHolder();
            if (showTableProperties)
            {
                StepHolder distTableProp = new StepHolder();
                distTableProp.merge(distTableTwoProperties());
                distTableProp.CreateMoreSteps("Prove that the given table satisfies the two properties needed for a probability distribution.");
                sh.merge(distTableProp);
                if (!distTableProp.last.Contains("table does not satisfy"))
                {
                    string cp = "";
                    for (int i = 0; i <= data.Count - 1; i++)
                    {
                        // Builds the sum term by term with a leading '+', left for PolyOper to
                        // simplify; for the example table this is +0*0.2+1*0.5+2*0.3, which gives
                        // 1.1.
                        cp = cp + "+" + Convert.ToString(data[i]) + "*" + Convert.ToString(prob[i]);
                    }

                    sh.startPoly = "Expectation=";
                    sh.add(cp, "The expectation mean of a distribution is the value expected if trials of the distribution could continue indefinitely.  This is equal to each value multiplied by its discrete probability.");
                    StepHolder cp2 = new StepHolder();
                    cp2 = new PolyOper(cp, _probInfo).simplify(false);
                    sh.merge(cp2, "Simplify the expression.");
                }
                else
                {
                    sh.add("Can't find the expectation mean", "The table does not satisfy the two properties of a probability distribution, which means that the expectation mean can't be found using the given table.");
                }
            }
            else
            {
                string cp = "";
                for (int i = 0; i <= data.Count - 1; i++)
                {
                    cp = cp + "+" + Convert.ToString(data[i]) + "*" + Convert.ToString(prob[i]);
                }
                sh.add(cp, "The expectation mean of a distribution is the value expected if trials of the distribution could continue indefinitely.  This is equal to each value multiplied by its discrete probability.");
                sh.merge(new PolyOper(cp, _probInfo).simplify(false));//Simplification
            }
            return sh;
        }
        public StepHolder variance()
        {
            
            StepHolder sh = new StepHolder();
            StepHolder distTableProp = new StepHolder();
            distTableProp.merge(distTableTwoProperties());
            distTableProp.CreateMoreSteps("Prove that the given table satisfies the two properties needed for a probability distribution.");
            sh.merge(distTableProp);
            if (!distTableProp.last.Contains("table does not satisfy"))
            {
                string s;
                sh.startPoly = "u=";
                StepHolder sh2 = discrete_ev(false);
                sh.merge(sh2);
                // The mean is read back from the right side of the expectation steps, so it is the
                // same value the reader sees simplified.
                string mean = sh2.rightSide();
                // Cleared so the formula line, which carries its own s^2^= prefix, is not shown
                // after u=.
                sh.startPoly = "";
                s = "s^2^=<A>sum,,,(x-u)^2^*P(x)<a>";
                sh.add(s, "The variance of a distribution is a measure of the dispersion and is equal to the square of the standard deviation.");
                s = "";
                for (int i = 0; i <= data.Count - 1; i++)
                {
                    // Each term is (x-(mean))^2*P(x); with mean 1.1 the example table gives
                    // 0.242+0.005+0.243, a variance of 0.49.
                    s = s + "+(" + Convert.ToString(data[i]) + "-(" + mean + "))^2^*" + Convert.ToString(prob[i]);
                }
                sh.add(s, "Fill in the known values.");
                sh2 = new PolyOper(s, _probInfo).simplify(false);
                sh2.CreateMoreSteps("Simplify the expression.");
                sh.merge(sh2);

            }
            else
            {
                sh.add("Can't find the variance", "The table does not satisfy the two properties of a probability distribution, which means that the variance can't be found using the given table.");
            }

            return sh;
        }
        public StepHolder stddev()
        {
            
            StepHolder sh = new StepHolder();
            StepHolder distTableProp = new StepHolder();
            distTableProp.merge(distTableTwoProperties());
            distTableProp.CreateMoreSteps("Prove that the given table satisfies the two properties needed for a probability distribution.");
            sh.merge(distTableProp);

            if (!sh.last.Contains("table does not satisfy"))
            {
                string s;
                StepHolder sh2 = discrete_ev(false);
                sh.merge(sh2);

                string mean = sh2.rightSide();

                s = "s=~;2;<A>sum,,,(x-u)^2^*P(x)<a>~";
                sh.add(s, "The standard deviation of a distribution is a measure of the dispersion and is equal to the square root of the variation.");

                // The same sum as in variance wrapped in the square-root markup, so the example
                // table gives sqrt(0.49) = 0.7.
                s = "~;2;(";
                for (int i = 0; i <= data.Count - 1; i++)
                {
                    s = s + "+(" + Convert.ToString(data[i]) + "-(" + mean + "))^2^*" + Convert.ToString(prob[i]);
                }
                s = s + ")~";
                sh.add(s, "Fill in the known values.");
                sh2 = new PolyOper(s, _probInfo).simplify(false);
                sh2.CreateMoreSteps("Simplify the expression.");
                sh.merge(sh2);
            }
            else
            {
                sh.add("Can't find the standard deviation", "The table does not satisfy the two properties of a probability distribution, which means that the standard deviation can't be found using the given table.");
            }
            return sh;
        }
        /// <summary>
        /// Builds an introductory step stating both properties, then checks every probability
        /// against property 1. Only if all of them pass does it test property 2, that their sum is
        /// 1.
        /// </summary>
        public StepHolder distTableTwoProperties()
        {
            StepHolder sh = new StepHolder();
            // These nodes and an ellipsis form property 2 as P(x0)+P(x1)+P(x2)+...+P(xn)=1 in the
            // introduction.
            Node x0 = SolverParser.MakeNode("P(x「0」)");
            Node x1 = SolverParser.MakeNode("P(x「1」)");
            Node x2 = SolverParser.MakeNode("P(x「2」)");
            Node xn = SolverParser.MakeNode("P(x「n」)");
            ProbStep introStep = new ProbStep();
            introStep.Add(new Solver.Solver2.Explanations.Explanation("A discrete random variable {0} takes a set of separate values (such as {1}, {2}, {3}...). Its probability distribution assigns a probability {4} to each possible value {0}. For each {0}, the probability {4} falls between {1} and {2} inclusive and the sum of the probabilities for all the possible {0} values equals to {2}.", "x", 0, 1, 2, "P(x)"));
            introStep.Add(new Solver.Solver2.Explanations.Explanation("1. For each {0}, {1}.", "x", "0<=P(x)<=1"));
            introStep.Add(new Solver.Solver2.Explanations.Explanation("2. {0}.", new Solver.Solver2.Operators.BinaryOperators.Equality(global::Solver2.Operators.BinaryOperators.Addition.MakeFromList(new List<Node> { x0, x1, x2, new Solver.Solver2.LiteralNodes.EllipsisLiteral(null, null), xn }), RationalNumber.One, null, null)));
            sh.Add(introStep);
            bool ispos = true;
            string xx = "";
            for (int i = 0; i <= prob.Count - 1; i++)
            {
                string nn = Convert.ToString(prob[i]);
                // xx gathers every probability joined by '+', e.g. 0.2+0.5+0.3 once the trailing
                // '+' is trimmed, and is the sum checked for property 2.
                xx = xx + nn + "+";

                // Each probability is compared as a decimal through ExprStr, so fractions such as
                // 1/4 are accepted. A failing entry clears ispos, but the loop goes on, so every
                // entry gets its own step.
                if (Convert.ToDouble(new ExprStr(nn).toDecimalStr())<=1)
                {
                    if (Convert.ToDouble(new ExprStr(nn).toDecimalStr()) >= 0)
                    {
                        sh.add(nn + " is between #0# and #1# inclusive", "#" + nn + "# is between #0# and #1# inclusive, which meets the first property of the probability distribution.");
                    }
                    else {
                        sh.add(nn + " is not greater than or equal to 0", "#" + nn + "# is not greater than or equal to #0#, which doesn't meet the first property of the probability distribution.");
                        ispos = false;
                    } 
                }
                else
                {
                    sh.add(nn + " is not less than or equal to 1", "#" + nn + "# is not less than or equal to #1#, which doesn't meet the first property of the probability distribution.");
                    ispos = false;
                }
            }
            xx = xx.TrimEnd('+');
            if (ispos)
            {
                sh.add("0<=P(x)<=1 for all x values", "For each #x#, the probability #P(x)# falls between #0# and #1# inclusive, which meets the first property of the probability distribution.");
                sh.add(xx, "Find the sum of the probabilities for all the possible #x# values.");
                StepHolder sumSteps = new StepHolder();
                sumSteps.merge(new PolyOper(xx, _probInfo).simplify(false));
                sumSteps.CreateMoreSteps("The sum of the probabilities for all the possible #x# values is #" + xx + "=" + sumSteps.last + "#.");
                sh.merge(sumSteps);
                // The sum is accepted only if it parses to a RationalNumber equal to one after
                // trailing zeros are trimmed. So 1.0 passes, while 0.9 or a sum left as a
                // non-numeric expression fails.
                Node n = SolverParser.MakeNode(sumSteps.last);
                if (n is RationalNumber && ((RationalNumber)n).TrimTrialingZeros().Equals(RationalNumber.One))
                {
                    ProbStep resultStep = new ProbStep();
                    resultStep.Add(Solver.Solver2.Explanations.Explanation.MakeWordExplanation("For each {0}, the probability of {1} falls between {2} and {3} inclusive. In addition, the sum of the probabilities for all the possible {0} equals {3}, which means that the table satisfies the two properties of a probability distribution.", "x", "P(x)", 0, 1));
                    resultStep.Add(new Solver.Solver2.Explanations.Explanation("The table satisfies the two properties of a probability distribution:"));
                    resultStep.Add(new Solver.Solver2.Explanations.Explanation("Property 1: {0} for all {1} values", "0<=P(x)<=1", "x"));
                    resultStep.Add(new Solver.Solver2.Explanations.Explanation("Property 2: {0}", xx + "=" + sumSteps.last));
                    sh.Add(resultStep);
                }
                else
                {
                    // Both failure branches end with a step whose text contains "table does not
                    // satisfy", which is what the calling methods search the last step for.
                    sh.add(xx + "=" + sumSteps.last + "$1", "The sum of the probabilities for all the possible #x# values is not equal to #1#, which does not meet the second property of the probability distribution.", "", "", false, false, false, false, "", 1, null);
                    sh.add("The table does not satisfy the two properties of a probability distribution", "For each #x#, the probability #P(x)# falls between #0# and #1# inclusive. However, the sum of the probabilities for all the possible #x# values is not equal to #1#, which means that the table does not satisfy the two properties of a probability distribution.");
                }
            }
            else
            {
                sh.add("The table does not satisfy the two properties of a probability distribution", "The probability #P(x)# does not fall between #0# and #1# inclusive for all #x# values, which does not meet the first property of the probability distribution.");
            }
            return sh;
        }
        public StepHolder distTableFindProbabilityOverInterval()
        {
            StepHolder sh = new StepHolder();
            StepHolder distTableProp = new StepHolder();
            distTableProp.merge(distTableTwoProperties());
            distTableProp.CreateMoreSteps("Prove that the given table satisfies the two properties needed for a probability distribution.");
            sh.merge(distTableProp);
            if (!sh.last.Contains("table does not satisfy"))
            {
                // Dictionary.Add throws on a repeated x value, so each x must appear once in the
                // table.
                Dictionary<string, string> xvalProbPairs = new Dictionary<string, string>();
                for (int i = 0; i < data.Count; i++)
                {
                    xvalProbPairs.Add(Convert.ToString(data[i]), Convert.ToString(prob[i]));
                }
                // A bound on the left, as in 2<x, is moved to the right with the relation flipped
                // (x>2), so the bound is the right side.
                if (eq.RightSide.replaceFrontPlus() == "x")
                    eq = new EquationStr(eq.RightSide.str + eq.FlipEqual() + eq.LeftSide.str);
                string x = eq.RightSide.str;
                string val="";
                string equation = "";
                
                // A negative bound is rejected before any lookup; otherwise the relation in eq
                // decides which table keys are summed.
                if (!new ExprStr(x).isNegative)
                {
                    if (isXValid(x))
                    {
                        // A plain equation is answered by a direct lookup and leaves equation
                        // empty, so the summing block below is skipped. A relation containing '!'
                        // instead sums every key that differs from x.
                        if (eq.isEquation&&!eq.str.Contains("!"))
                        {
                            val=xvalProbPairs[x];
                            sh.add("P("+x+")="+val, "Using the given table, the probability when #"+eq.str+"# is #"+val+"#.");
                        }
                        else if (eq.isEquation && eq.str.Contains("!"))
                        {
                            foreach (string ks in xvalProbPairs.Keys)
                                if (new ExprStr(ks).toDecimal() > new ExprStr(x).toDecimal() | new ExprStr(ks).toDecimal() < new ExprStr(x).toDecimal())
                                {
                                    val = val + Convert.ToString(xvalProbPairs[ks]) + "+";
                                    equation = equation + "P(" + ks + ")+";
                                }
                        }
                        else if (eq.str.Contains("<") && !eq.str.Contains("="))
                        {

                            // The strict branches exclude '=' because "<=" and ">=" also contain
                            // '<' or '>', which sends those to the inclusive branches. Keys and
                            // bound are compared as decimals through ExprStr, so a key like 1/2
                            // compares by value.
                            foreach (string ks in xvalProbPairs.Keys)
                                if (new ExprStr(ks).toDecimal() < new ExprStr(x).toDecimal())
                                {
                                    val = val + Convert.ToString(xvalProbPairs[ks]) + "+";
                                    equation = equation + "P(" + ks + ")+";
                                }
                        }
                        else if (eq.str.Contains(">") && !eq.str.Contains("="))
                        {
                            foreach (string ks in xvalProbPairs.Keys)
                                if (new ExprStr(ks).toDecimal() > new ExprStr(x).toDecimal())
                                {

                                    val = val + Convert.ToString(xvalProbPairs[ks]) + "+";
                                    equation = equation + "P(" + ks + ")+";
                                }
                        }
                        else if (eq.str.Contains("<") && eq.str.Contains("="))
                        {

                            foreach (string ks in xvalProbPairs.Keys)
                                if (new ExprStr(ks).toDecimal() <= new ExprStr(x).toDecimal())
                                {
                                    val = val + Convert.ToString(xvalProbPairs[ks]) + "+";
                                    equation = equation + "P(" + ks + ")+";
                                }
                        }
                        else if (eq.str.Contains(">") && eq.str.Contains("="))
                        {
                            foreach (string ks in xvalProbPairs.Keys)
                                if (new ExprStr(ks).toDecimal() >= new ExprStr(x).toDecimal())
                                {
                                    val = val + Convert.ToString(xvalProbPairs[ks]) + "+";
                                    equation = equation + "P(" + ks + ")+";
                                }
                        }
                        // equation stays empty when no key satisfies the relation, and then no
                        // probability step is added. For x<2 on the example table it covers P(0)
                        // and P(1) with val 0.2+0.5, which sums to 0.7.
                        if (equation != "")
                        {

                            val = val.TrimEnd('+');
                            equation = equation.TrimEnd('+');
                            sh.add("P(" + eq.str + ")=" + equation + "=" + val, "Using the given table, the probability when #" + eq.str + "# is #" + equation + "#, which is #" + val + "#.");
                            StepHolder sumSteps = new StepHolder();
                            PolyOper pp = new PolyOper(val, _probInfo);
                            sumSteps.merge(pp.simplify(false));
                            // When simplifying val yields no steps, a single step is built by hand
                            // from getSimplified so the sum is still shown.
                            if (sumSteps.Count == 0)
                            {
                                string newPolStr = pp.getSimplified();
                                ProbStep addStep = new ProbStep();
                                addStep.Add(Solver.Solver2.Explanations.Explanation.MakeWordExplanation("Add {0} to get {1}.", val, newPolStr));
                                addStep.Add(new Solver.Solver2.Explanations.Explanation("{0}", newPolStr));
                                sumSteps.Add(addStep);
                            }
                            else
                                sumSteps.CreateMoreSteps("Adding #" + val + "# to get #" + sumSteps.last + "#.");
                            sh.startPoly = "P(" + eq.str + ")=";
                            sh.merge(sumSteps);
                            }
                    }
                    else
                    {
                        sh.add("x is invalid", "#x# has values that are not in the probability distribution table, which means that #" + eq.str + "# can't be found using the given table.");
                    }
                }
                else
                {
                    sh.add("x is invalid", "#x# can not be less than zero.");
                }
            }
            else
            {
                sh.add("Can't find " + eq.str, "The table does not satisfy the two properties of a probability distribution, which means that #" + eq.str + "# can't be found using the given table.");
            }

            return sh;

        }
        /// <summary>
        /// Checks the bound against the table's numeric range under the relation in eq; data must
        /// be non-empty because data[0] seeds min and max. min and max are kept as strings, so the
        /// x == min and x == max tests compare text, not value.
        /// </summary>
        internal bool isXValid(string x)
        {
            string min = Convert.ToString(data[0]);
            string max = Convert.ToString(data[0]);
            bool isValidX = false;
            // find the minimum value of x in the distribution
            for (int i = 0; i < data.Count; i++)
            {
                if(Convert.ToDouble(data[i])<Convert.ToDouble(min))
                {
                    min=Convert.ToString(data[i]);
                }
            }
            // find the maximum value of x in the distribution
            for (int i = 0; i < data.Count; i++)
            {
                if(Convert.ToDouble(data[i])>Convert.ToDouble(max))
                {
                    max=Convert.ToString(data[i]);
                }
            }
            if (eq.str.Contains("=") && !eq.str.Contains("<") && !eq.str.Contains(">"))
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (Convert.ToDouble(data[i]) == Convert.ToDouble(x))
                    {
                        isValidX = true;
                    }
                }

            }
            else if (!eq.str.Contains("=") && eq.str.Contains("<") && !eq.str.Contains(">"))
            {
                // For a strict < the bound must lie above the smallest value and at most one past
                // the largest. With values 0, 1, 2: x<0 is rejected, x<3 accepted and x<4
                // rejected.
                if (x == min || Convert.ToDouble(x) < Convert.ToDouble(min) || Convert.ToDouble(x) > Convert.ToDouble(max) + 1)
                {
                    isValidX = false;
                }
                else
                {
                    isValidX = true;
                }
            }
            else if (!eq.str.Contains("=") && !eq.str.Contains("<") && eq.str.Contains(">"))
            {

                // The mirror case for a strict >: with values 0, 1, 2, x>2 is rejected, x>-1
                // accepted and x>-2 rejected.
                if (x == max || Convert.ToDouble(x) > Convert.ToDouble(max) || Convert.ToDouble(x) < Convert.ToDouble(min) - 1)
                {
                    isValidX = false;
                }
                else
                {
                    isValidX = true;
                }
            }
            else if (eq.str.Contains("=") && eq.str.Contains("<") && !eq.str.Contains(">"))
            {

                // Inclusive relations only require the bound to lie between min and max.
                if (Convert.ToDouble(x) < Convert.ToDouble(min) || Convert.ToDouble(x) > Convert.ToDouble(max))
                {
                    isValidX = false;
                }
                else
                {
                    isValidX = true;
                }
            }
            else if (eq.str.Contains("=") && !eq.str.Contains("<") && eq.str.Contains(">"))
            {

                if (Convert.ToDouble(x) > Convert.ToDouble(max) || Convert.ToDouble(x) < Convert.ToDouble(min))
                {
                    isValidX = false;
                }
                else
                {
                    isValidX = true;
                }
            }
            // Any relation containing '=' also needs the bound to appear in data.
            // ArrayList.Contains compares the strings, so 2.0 does not match a stored 2.
            if(eq.str.Contains("=")&&!data.Contains(x))
            {
                isValidX=false;
            }
            if (isValidX)
                return true;
            return false;
        }
        /// <summary>
        /// Runs discrete_ev(true) and stddev, each with its own table check, and reads the mean and
        /// standard deviation from the right sides of their last steps. The bound x comes from the
        /// right side of eq. For x=2 on the example table, z=(2-1.1)/0.7, about 1.29.
        /// </summary>
        public StepHolder distTableZScore()
        {
            StepHolder sh = new StepHolder();
            StepHolder ev = new StepHolder();
            StepHolder sdev = new StepHolder();
            ev.merge(discrete_ev(true));
            sdev.merge(this.stddev());
            ev.CreateMoreSteps("Find the mean of the distribution");
            string mean = new EquationStr(ev.last).RightSide.replaceFrontPlus();
            sdev.CreateMoreSteps("find the standard deviation of the distribution");
            string sd = new EquationStr(sdev.last).RightSide.replaceFrontPlus();
            string x = this.eq.RightSide.replaceFrontPlus();
            sh.merge(ev);
            sh.merge(sdev);
            sh.add("z=(x-<Z>mu<z>)/(<Z>sigma<z>)", "The #z# score for a value #x# of a random variable is the number of standard deviations that #x# falls from the mean #<Z>mu<z>#. It is calculated as #z=(x-<Z>mu<z>)/(<Z>sigma<z>)#.");
            string zscore = "(" + x + "-" + mean + ")/" + sd;
            sh.add("z=" + zscore, "Substitute the values of #<Z>mu<z>)=" + mean + ", #<Z>sigma<z>=" + sd + ", and #" + this.eq.str + "# into #z=(x-<Z>mu<z>)/(<Z>sigma<z>)# to get #z=" + zscore + "#.");
            sh.startPoly = "z=";
            sh.merge(new PolyOper(zscore, _probInfo).simplify(false));
            return sh;
        }
        /// <summary>
        /// Computes only the mean here; it is passed, with the condition in eq, to a NormalDist
        /// built from the string +u=mean,condition, whose zScoreSign supplies the remaining steps.
        /// </summary>
        public StepHolder distTableZScoreSign()
        {
            StepHolder sh2 = new StepHolder();
            StepHolder sh = new StepHolder();
            sh.merge(discrete_ev(true));
            sh.CreateMoreSteps("Find the mean of the distribution");
            string ev = new EquationStr(sh.last).RightSide.replaceFrontPlus();
            sh2.merge(sh);
            string x = this.eq.RightSide.replaceFrontPlus();
            //make NormalDist
            sh2.merge(new NormalDist("+u=" + ev + "," + this.eq.str, _probInfo).zScoreSign(x, ev));
            return sh2;

        }
    }
}
