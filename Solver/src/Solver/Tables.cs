/*
 * Builds step-by-step worked solutions for a two-column data table: the linear correlation
 * coefficient, the least-squares regression line, and a search for a function rule of the form
 * y=ax+b, y=ax^2+b or y=ax^3+b. The constructor parses the input into a DataTable kept in data,
 * and every method reads its sums, count n, columns xs and ys, and labels from it. Each method
 * fills a StepHolder and sets startPoly before each add or merge, so each displayed step gets the
 * right left-hand prefix. Intermediate numbers are read back with rightSide() and fed into later
 * steps. Expressions use the solver's markup: <A>sum,,,…<a> for sums, ^…^ for exponents and ~…~
 * for roots.
 */
using System;

namespace Solver
{
    class Tables
    {
        /// <summary>
        /// Problem settings handed on to every sub-solver this class creates (equation systems,
        /// PolyOper, NormalDist, EquationOperCore).
        /// </summary>
        public Solver.Input.ProblemInfo _probInfo;
        /// <summary>
        /// Parsed table that all step-building methods read from; it is set once in the
        /// constructor.
        /// </summary>
        public DataTable data;
        /// <summary>
        /// Raw input text as received, before the table markers are stripped.
        /// </summary>
        public string _str = "";

        public Tables(string str, Solver.Input.ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
            // The "<Z>table," and "<z>" markers are removed before the text is split as an
            // equation system; the loop below starts at index 1 and joins the remaining equations
            // with commas.
            EquationSystemStr sys = new EquationSystemStr(str.Replace("<Z>table,", "").Replace("<z>", ""));
            string eqPart = "";
            for (int i = 1; i <= sys.getAllEq().Count - 1; i++)
            {
                Equations.EquationStr eq = sys.get_equation(i);
                eqPart += eq.str + ",";
            }
            eqPart = eqPart.TrimEnd(',');
            // The DataTable is built from the original str, markers included, not from the
            // stripped text.
            data = new DataTable(str, _probInfo);
        }
        /// <summary>
        /// Shows the correlation formula, then each of the five sums as merged sub-steps, then the
        /// formula with numbers filled in, then the value. Each sum is read back by parsing the
        /// right side of the holder's last step. The DataTable sum methods must therefore finish
        /// with a plain number, or float.Parse throws a FormatException.
        /// </summary>
        public StepHolder linearCorrelation()
        {
            StepHolder sh = new StepHolder();
            sh.startPoly = "r=";
            string eq1 = "(n(<A>sum,,,xy<a>)-(<A>sum,,,x<a>)(<A>sum,,,y<a>))/(~(n(<A>sum,,,x^2^<a>)-(<A>sum,,,x<a>)^2^)~*~(n(<A>sum,,,y^2^<a>)-(<A>sum,,,y<a>)^2^)~)";
            sh.add(eq1, "The linear correlation coefficient measures the relationship between the paired values in a sample.");
            sh.startPoly = "<A>sum,,,x<a>=";
            sh.merge(data.sumxs());
            float sumxs = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,y<a>=";
            sh.merge(data.sumys());
            float sumys = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,xy<a>=";
            sh.merge(data.sumxys());
            float sumxys = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,x^2^<a>=";
            sh.merge(data.sumxsq());
            float sumxsq = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,y^2^<a>=";
            sh.merge(data.sumysq());
            float sumysq = float.Parse(sh.rightSide());
            sh.startPoly = "r=";
            string n = Convert.ToString(data.n);
            // The substituted expression is for display only; the numeric result on the next line
            // is computed from the same parsed floats. Example with points (1,2),(2,4),(3,6): n=3,
            // Σx=6, Σy=12, Σxy=28, Σx²=14, Σy²=56, so r=(84−72)/(√(42−36)·√(168−144))=12/√144=1.
            string eq2 = "(" + n + "(" + sumxys + ")-(" + sumxs + ")(" + sumys + "))/(~(" + n + "(" + sumxsq + ")-(" + sumxs + ")^2^)~*~(" + n + "(" + sumysq + ")-(" + sumys + ")^2^)~)";
            sh.add(eq2, "Fill in the computed values.");
            // Double arithmetic is used, so when every x (or every y) is equal, a zero radicand
            // gives NaN or Infinity rather than an exception, and that text becomes the final
            // step.
            double res = (data.n * sumxys - sumxs * sumys) / (Math.Sqrt(data.n * sumxsq - Math.Pow(sumxs, 2)) * Math.Sqrt(data.n * sumysq - Math.Pow(sumys, 2)));
            sh.add(Convert.ToString(res), "Simplify the expression.");
            return sh;
        }
        /// <summary>
        /// Appends a critical t value after the full correlation steps. The lookup uses half of the
        /// given a and n−2 degrees of freedom.
        /// </summary>
        public StepHolder linearCorrelation_a(float a)
        {
            StepHolder sh = new StepHolder();
            sh.merge(this.linearCorrelation());
            string res = sh.rightSide();
            var normal = new NormalDist("", _probInfo);
            // For example, a=0.05 and n=10 call findTvalue(0.025, 8). Math.Abs makes the shown
            // critical value positive whatever the sign of the lookup result.
            double colVal = Math.Abs(normal.findTvalue(a / 2, data.n - 2));
            sh.add("t=" + colVal, "Find the critical value for a confidence level of #" + data.a + "# and #" + (data.n - 2) + "# degrees of freedom.");
            return sh;
        }
        /// <summary>
        /// Shows the slope and intercept formulas, computes the sums as sub-steps, then substitutes
        /// and evaluates m and b before writing y=mx+b. Example with (1,3),(2,5),(3,7): n=3, Σx=6,
        /// Σy=15, Σxy=34, Σx²=14, so m=(102−90)/(42−36)=2, b=(210−204)/6=1, giving y=2x+1.
        /// </summary>
        public StepHolder linearRegression()
        {
            StepHolder sh = new StepHolder();
            sh.startPoly = "m=";
            String m = "(n(<A>sum,,,xy<a>)-(<A>sum,,,x<a>)(<A>sum,,,y<a>))/(n(<A>sum,,,x^2^<a>)-(<A>sum,,,x<a>)^2^)";
            sh.add(m, "The slope of the best fit regression line can be found using the formula #m=" + m + "#.");
            sh.startPoly = "b=";
            string b = "((<A>sum,,,y<a>)(<A>sum,,,x^2^<a>)-(<A>sum,,,x<a>)(<A>sum,,,xy<a>))/(n(<A>sum,,,x^2^<a>)-(<A>sum,,,x<a>)^2^)";
            sh.add(b, "The y-intercept of the best fit regression line can be found using the formula #b=" + b + "#.");

            sh.startPoly = "<A>sum,,,x<a>=";
            sh.merge(data.sumxs());
            float sumxs = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,y<a>=";
            sh.merge(data.sumys());
            float sumys = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,xy<a>=";
            sh.merge(data.sumxys());
            float sumxys = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,x^2^<a>=";
            sh.merge(data.sumxsq());
            float sumxsq = float.Parse(sh.rightSide());
            sh.startPoly = "<A>sum,,,y^2^<a>=";
            sh.merge(data.sumysq());
            float sumysq = float.Parse(sh.rightSide());
            sh.startPoly = "m=";
            string n = Convert.ToString(data.n);
            m = "(" + n + "(" + sumxys + ")-(" + sumxs + ")(" + sumys + "))/(" + n + "(" + sumxsq + ")-(" + sumxs + ")^2^)";
            sh.add(m, "Fill in the computed values.");
            // m changes from formula text to the numeric slope string here, and that string is
            // what the final y=mx+b line shows.
            m = Convert.ToString((data.n * sumxys - sumxs * sumys) / (data.n * sumxsq - Math.Pow(sumxs, 2)));
            sh.add(m, "Simplify the expression.");
            sh.startPoly = "b=";
            b = "((" + sumys + ")(" + sumxsq + ")-(" + sumxs + ")(" + sumxys + "))/(" + n + "(" + sumxsq + ")-(" + sumxs + ")^2^)";
            sh.add(b, "Fill in the computed values.");
            // The intercept uses the same denominator n·Σx²−(Σx)² as the slope.
            b = Convert.ToString((sumys * sumxsq - sumxs * sumxys) / (data.n * sumxsq - Math.Pow(sumxs, 2)));
            sh.add(b, "Simplify the expression.");
            // The prefix is cleared so the final equation is not shown after "b=".
            sh.startPoly = "";
            sh.add("y=" + m + "x+" + b + "", "Fill in the values of slope (#m#) and y-intercept (#b#) into the slope y-intercept formula.");
            return sh;
        }
        /// <summary>
        /// Tries the forms ax+b, then ax^2+b, then ax^3+b, and moves to each later form only when
        /// the one before fails. For each form, two equations are built from table rows 0 and 1 and
        /// solved by substitution for a and b. Every row is then evaluated and compared with the
        /// table's y. At least two rows are needed. The comparison is between strings after
        /// replaceFrontPlus, not between numeric values.
        /// </summary>
        public StepHolder tableFunctionRule()
        {
            StepHolder sh = new StepHolder();
            string eq = "", x = "", y = "";
            // A flag turns false at the first row that does not match; later rows are then skipped
            // by the loop's if, so the explanation stops at the first failure.
            bool isLinear = true, isQuad = true, isCube = true;
            string res = null;
            StepHolder multi = new StepHolder();
            // Column labels with a leading plus removed, used only in the explanation text.
            string newX = new Equations.EquationStr(data.xLabel).replaceFrontPlus();
            string newY = new Equations.EquationStr(data.yLabel).replaceFrontPlus();
            sh.add("y=ax+b", "To find if the table follows a function rule, check  to see if the values follow the linear form #y=ax+b#.");
            ProbStep step = new ProbStep();
            step.Add(new Solver2.Explanations.Explanation("Build a set of {0} equations from the table such that {1}", new object[] { 2, "" + newY + "=a" + newX + "+b" }));
            step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[0] + "=a(" + data.xs[0] + ")+b" }));
            step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[1] + "=a(" + data.xs[1] + ")+b" }));
            sh.Add(step);
            // A comma-separated pair of equations in the form EquationSystemOper is given here.
            // Rows 0 and 1 fix a and b; the other rows only verify them.
            eq = "" + data.ys[0] + "=a(" + data.xs[0] + ")+b," + data.ys[1] + "=a(" + data.xs[1] + ")+b";
            sh.merge(new Equations.Systems.EquationSystemOper(eq, _probInfo).SolveSubstitution(false), "Calculate the values of #a# and #b#.");
            // The solver's last step holds both solutions joined by a marker containing 'N'.
            // Splitting on 'N' and stripping "<", "<n" and ">" recovers the two equations. Their
            // order is not fixed, so the first equation's left side decides which right side is a
            // (stored in x) and which is b (stored in y). x and y hold the coefficients, not
            // coordinates.
            if (new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).LeftSide.removeFrontOper() == "a")
            {
                x = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                y = new Equations.EquationStr(sh.last.Split('N')[1].Replace("<n", "").Replace(">", "")).RightSide.str;
            }
            else
            {
                y = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                x = new Equations.EquationStr(sh.last.Split('N')[1].Replace("<n", "").Replace(">", "")).RightSide.str;
            }
            sh.add(new Equations.EquationOperCore("y=(" + x + ")x+(" + y + ")", _probInfo, "y").Solve().last, "Plug in #a# and #b# into #" + data.yLabel + "=ax+b#.");
            StepHolder linSh = new StepHolder();
            for (int i = 0; i < data.xs.Count; i++)
            {
                if (isLinear)
                {
                    // Example: with a=2, b=1 and row x=3, "(2)*(3)+1" simplifies to 7, which is
                    // then compared with that row's y.
                    multi.merge(new Core.PolyOper("(" + x + ")*(" + data.xs[i] + ")+" + y + "", _probInfo).simplify(false), "Calculate the value of #y# such that #y=ax+b# when #a=" + x + "#, #b=" + y + "#, and #x=" + data.xs[i] + "#.");
                    linSh.startPoly = "y=";
                    linSh.merge(multi);
                    linSh.startPoly = "";
                    if (new ExprStr((string)data.ys[i]).replaceFrontPlus() != new ExprStr(multi.last).replaceFrontPlus())
                    {
                        isLinear = false;
                        // '$' is used as the not-equal sign in the step text, as in the "#y$…#"
                        // wording of the summary lines.
                        linSh.add(multi.last + "$" + Convert.ToString(data.ys[i]), "If the table has a linear function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check does not pass, since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#. The function rule can't be linear.");
                    }
                    else
                    {
                        linSh.add(multi.last + "=" + data.ys[i] + "", "If the table has a linear function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check passes since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#.");
                    }
                }
                // multi is reset every iteration so one row's evaluation steps never carry over
                // into the next row's merge.
                multi = new StepHolder();
            }
            if (!isLinear)
                linSh.add("The function is not linear", "Since #y$" + data.yLabel + "# for the corresponding #x# values, the function is not linear.");
            else
                linSh.add("The function is linear", "Since #y=" + data.yLabel + "# for the corresponding #x# values, the function is linear.");
            // CreateMoreSteps groups the per-row checks of linSh under one heading before they are
            // merged into the main holder.
            linSh.CreateMoreSteps("Calculate the value of #y# using each #x# value in the table and compare this value to the given #" + data.yLabel + "# value in the table.");
            sh.merge(linSh);
            if (isLinear)
            {
                // The rule is solved again to produce the displayed equation of y.
                res = new Equations.EquationOperCore("y=(" + x + ")x+(" + y + ")", _probInfo, "y").Solve().last;
                sh.add(res, "Since all #y=" + data.yLabel + "#, the function is linear and follows the form #" + res + "#.");
            }
            else
            {
                // Reached only when the linear check failed; it repeats the same pattern with x
                // squared. Example: rows (1,3) and (2,9) give 3=a+b and 9=4a+b, so a=2 and b=1; a
                // row x=3 then must have y=2·9+1=19.
                sh.add("y=ax^2^+b", "To find if the table follows a function rule, check whether the function rule could follow the form #y=ax^2^+b#.");
                step = new ProbStep();
                step.Add(new Solver2.Explanations.Explanation("Build a set of {0} equations from the table such that {1}", new object[] { 2, "" + newY + "=a(" + newX + "^2^)+b" }));
                step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[0] + "=a(" + data.xs[0] + "^2^)+b" }));
                step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[1] + "=a(" + data.xs[1] + "^2^)+b" }));
                sh.Add(step);
                eq = "" + data.ys[0] + "=a(" + data.xs[0] + "^2^)+b," + data.ys[1] + "=a(" + data.xs[1] + "^2^)+b";
                sh.merge(new Equations.Systems.EquationSystemOper(eq, _probInfo).SolveSubstitution(false), "Calculate the values of #a# and #b#.");
                if (new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).LeftSide.removeFrontOper() == "a")
                {
                    x = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                    // Here b is taken from the text after the first letter 'b' in the last step,
                    // with "=" and "<n>" removed, rather than by parsing the second equation.
                    y = sh.last.Split('b')[1].Replace("=", "").Replace("<n>", "");
                }
                else
                {
                    y = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                    x = new Equations.EquationStr(sh.last.Split('N')[1].Replace("<n", "").Replace(">", "")).RightSide.str;
                }
                StepHolder quadSh = new StepHolder();
                for (int i = 0; i < data.xs.Count; i++)
                {
                    if (isQuad)
                    {
                        multi.merge(new Core.PolyOper("(" + x + ")*(" + data.xs[i] + "^2^)+" + y + "", _probInfo).simplify(false), "Calculate the value of #y# such that #y=ax^2^+b# when #a=" + x + "#, #b=" + y + "#, and #x=" + data.xs[i] + "#.");
                        quadSh.startPoly = "y=";
                        quadSh.merge(multi);
                        quadSh.startPoly = "";
                        if (new ExprStr((string)data.ys[i]).replaceFrontPlus() != new ExprStr(multi.last).replaceFrontPlus())
                        {
                            isQuad = false;
                            quadSh.add(multi.last + "$" + Convert.ToString(data.ys[i]), "If the table has a quadratic function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check does not pass, since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#. The function rule can't be quadratic.");
                        }
                        else
                        {
                            quadSh.add(multi.last + "=" + data.ys[i] + "", "If the table has a quadratic function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check passes since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#.");
                        }
                    }
                    multi = new StepHolder();
                }
                if (!isQuad)
                    quadSh.add("The function is not quadratic", "Since #y$" + data.yLabel + "# for the corresponding #x# values, the function is not quadratic.");
                else
                    quadSh.add("The function is quadratic", "Since #y=" + data.yLabel + "# for the corresponding #x# values, the function is quadratic.");
                quadSh.CreateMoreSteps("Calculate the value of #y# using each #x# value in the table and compare this value to the given #" + data.yLabel + "# value in the table.");
                sh.merge(quadSh);
                if (isQuad)
                {
                    // The quadratic rule is shown through Simplify(false), not Solve().
                    res = new Equations.EquationOperCore("y=(" + x + ")x^2^+(" + y + ")", _probInfo, "y").Simplify(false).last;
                    sh.add(res, "Since all #y=" + data.yLabel + "#, the function is quadratic and follows the form #" + res + "#.");
                }
                else
                {
                    // Reached only when both the linear and the quadratic checks failed; same
                    // pattern with x cubed.
                    sh.add("y=ax^3^+b", "To find if the table follows a function rule, check whether the function rule could follow the form #y=ax^3^+b#.");
                    step = new ProbStep();
                    step.Add(new Solver2.Explanations.Explanation("Build a set of {0} equations from the table such that {1}", new object[] { 2, "" + newY + "=a(" + newX + "^3^)+b" }));
                    step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[0] + "=a(" + data.xs[0] + "^3^)+b" }));
                    step.Add(new Solver2.Explanations.Explanation("{0}", new object[] { "" + data.ys[1] + "=a(" + data.xs[1] + "^3^)+b" }));
                    sh.Add(step);
                    eq = "" + data.ys[0] + "=a(" + data.xs[0] + "^3^)+b," + data.ys[1] + "=a(" + data.xs[1] + "^3^)+b";
                    sh.merge(new Equations.Systems.EquationSystemOper(eq, _probInfo).SolveSubstitution(false), "Calculate the values of #a# and #b#.");
                    if (new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).LeftSide.removeFrontOper() == "a")
                    {
                        x = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                        y = new Equations.EquationStr(sh.last.Split('N')[1].Replace("<n", "").Replace(">", "")).RightSide.str;
                    }
                    else
                    {
                        y = new Equations.EquationStr(sh.last.Split('N')[0].Replace("<", "")).RightSide.str;
                        x = new Equations.EquationStr(sh.last.Split('N')[1].Replace("<n", "").Replace(">", "")).RightSide.str;
                    }
                    StepHolder cubeSh = new StepHolder();
                    for (int i = 0; i < data.xs.Count; i++)
                    {
                        if (isCube)
                        {
                            multi.merge(new Core.PolyOper("(" + x + ")*(" + data.xs[i] + "^3^)+" + y + "", _probInfo).simplify(false), "Calculate the value of #y# such that #y=ax^3^+b# when #a=" + x + "#, #b=" + y + "#, and #x=" + data.xs[i] + "#.");
                            cubeSh.startPoly = "y=";
                            cubeSh.merge(multi);
                            cubeSh.startPoly = "";
                            if (new ExprStr((string)data.ys[i]).replaceFrontPlus() != new ExprStr(multi.last).replaceFrontPlus())
                            {
                                isCube = false;
                                cubeSh.add(multi.last + "$" + Convert.ToString(data.ys[i]), "If the table has a cubic function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check does not pass, since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#. The function rule can't be cubic.");
                            }
                            else
                            {
                                cubeSh.add(multi.last + "=" + data.ys[i] + "", "If the table has a cubic function rule, #y=" + data.yLabel + "# for the corresponding #x# value, #x=" + data.xs[i] + "#. This check passes since #y=" + multi.last + "# and #" + data.yLabel + "=" + data.ys[i] + "#.");
                            }
                        }
                        multi = new StepHolder();
                    }
                    if (!isCube)
                        cubeSh.add("The function is not cubic", "Since #y$" + data.yLabel + "# for the corresponding #x# values, The function is not cubic.");
                    else
                        cubeSh.add("The function is cubic", "Since #y=" + data.yLabel + "# for the corresponding #x# values, The function is cubic.");
                    cubeSh.CreateMoreSteps("Calculate the value of #y# using each #x# value in the table and compare this value to the given #" + data.yLabel + "# value in the table.");
                    sh.merge(cubeSh);
                    if (isCube)
                    {
                        res = new Equations.EquationOperCore("y=(" + x + ")x^3^+(" + y + ")", _probInfo, "y").Simplify(false).last;
                        sh.add(res, "Since all #y=" + data.yLabel + "#, the function is cubic and follows the form #" + res + "#.");
                    }
                    else
                    {
                        // Final outcome when no row set fits any of the three forms; no rule is
                        // returned in this case.
                        sh.add("The table does not have a function rule that is linear, quadratic, or cubic.", "There are no values for #a# and #b# in the equations #y=ax+b#, #y=ax^2^+b#, and #y=ax^3^+b# that work for every pair of #" + newX + "# and #" + newY + "#.");
                    }
                }
            }
            return sh;
        }
    }
}
