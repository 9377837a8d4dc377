/*
 * Produces worked solutions for simple interest, discrete and continuous future value, and present
 * value. The quantities come from a FinanceStr parsed once in the constructor. simpleInterest and
 * presentValue solve their formula symbolically for the first quantity with an empty value. They
 * then substitute every given value, and either simplify the result or report that information is
 * missing. Last, they swap each symbol back to the user's label. futureValue and
 * futureValueContinuous skip solving and put the given values straight into their formulas.
 */
using System.Linq;

namespace Solver
{
    class FinanceOper
    {
        private readonly FinanceStr cFinStr;
        /// <summary>
        /// A default ProblemInfo is used for every solve and simplify call made in this class.
        /// </summary>
        private readonly Input.ProblemInfo probInfo = new Input.ProblemInfo();

        public FinanceOper(string intStr)
        {
            cFinStr = new FinanceStr(intStr);
        }

        public StepHolder simpleInterest()
        {
            StepHolder resultStep = new StepHolder();
            string st1 = null;
            string st2 = null;
            // When any of the three is negative, the method returns a single explanation step and
            // builds no formula.
            if (new ExprStr(cFinStr.principal.val).isNegative || new ExprStr(cFinStr.rate.val).isNegative || new ExprStr(cFinStr.time.val).isNegative)
            {
                resultStep.add("Invalid principal, rate, or time", "The principal, the rate, and the time cannot be negative.");
                return resultStep;
            }

            st1 = "Simple interest is calculated on the original principal only.  Accumulated interest from prior periods is not used in calculations for the following periods.";
            // With the default symbols this reads "i=p*r*t".
            st2 = cFinStr.interest.useVar + "=" + cFinStr.principal.useVar + "*" + cFinStr.rate.useVar + "*" + cFinStr.time.useVar;

            resultStep.add(st2, st1);

            string solveFor = "";
            // Checked in the order interest, principal, time, rate, and the first empty value is
            // solved for. If every value is given, solveFor stays empty.
            if (cFinStr.interest.val == "")
            { solveFor = cFinStr.interest.useVar; }
            else if (cFinStr.principal.val == "")
            { solveFor = cFinStr.principal.useVar; }
            else if (cFinStr.time.val == "")
            { solveFor = cFinStr.time.useVar; }
            else if (cFinStr.rate.val == "")
            { solveFor = cFinStr.rate.useVar; }

            StepHolder solveStep = new Equations.EquationOperCore(st2, probInfo, solveFor).Solve();
            solveStep.CreateMoreSteps("Solve the equation for #" + solveFor + "#.");
            resultStep.merge(solveStep);

            Equations.EquationStr cleaned = new Equations.EquationStr(resultStep.last);
            // Only quantities that were given are substituted. For p=1000, r=0.05 and t=2, solving
            // for i gives i=1000*0.05*2, which simplifies to 100.
            foreach (ValueVar val in cFinStr.list)
            {
                if (val.val != "")
                {
                    cleaned = new Equations.EquationStr(cleaned.Substitute(val.useVar, val.val, false));
                }
            }

            // A variable left on the right side means at least two quantities were missing.
            if (cleaned.RightSide.hasVariable())
            {
                resultStep.add("Not enough information.", "There isn't enough given information to complete the problem.");
            }
            else
            {
                resultStep.add(cleaned.str, "Substitute the known values into the formula.");
                StepHolder simp = new Equations.EquationOperCore(cleaned.str, probInfo, solveFor, false, false, false, false, false, false).Simplify(false, false);
                resultStep.merge(simp);
            }

            // Runs after simplification, so every step shown uses the user's labels, such as "P",
            // in place of the internal symbols.
            foreach (ValueVar val in cFinStr.list)
            {
                if (val.val != "")
                {
                    resultStep.replaceVarWithValue(val.useVar, val.var);
                }
            }
            return resultStep;
        }


        public StepHolder futureValue()
        {
            StepHolder resultStep = new StepHolder();
            string st1 = null;
            string st2 = null;

            st1 = "The future value of an investment can be calculated using the current value, a rate of interest, and the length of time of the investment.";
            // A caret pair marks the exponent, as ValueStr.power reads it, so "^t^" puts t in the
            // exponent. The left side uses the label, not the symbol.
            st2 = cFinStr.futureValue.var + "=" + cFinStr.principal.useVar + "(1+" + cFinStr.rate.useVar + ")^" + cFinStr.time.useVar + "^";
            resultStep.add(st2, st1);
            // The rate value is appended after "1". The rate text's own sign decides the operator,
            // and a '+' is inserted when it has none.
            st2 = cFinStr.principal.val + "*(1" + (cFinStr.rate.val.StartsWith("-") || cFinStr.rate.val.StartsWith("+") ? "" : "+") + cFinStr.rate.val + ")^" + cFinStr.time.val + "^";
            string fv = new PolyStr(st2).toDecimalStr();

            resultStep.startPoly = "F=";
            resultStep.add(fv, "Simplify the result.");

            return resultStep;
        }

        public StepHolder futureValueContinuous()
        {
            StepHolder resultStep = new StepHolder();
            string st1 = null;
            string st2 = null;

            st1 = "The future value of an investment can be calculated using the current value, a rate of interest, and the length of time of the investment.  This formula computes the interest in continuous time.";
            st2 = cFinStr.futureValue.var + "=" + cFinStr.principal.useVar + "*e^(" + cFinStr.rate.useVar + "*" + cFinStr.time.useVar + ")^";
            resultStep.add(st2, st1);
            // For 1000, 0.05 and 2 this is "1000*e^(0.05*2)^", which simplifies to about 1105.17.
            st2 = cFinStr.principal.val + "*e^(" + cFinStr.rate.val + "*" + cFinStr.time.val + ")^";
            resultStep.startPoly = "F=";
            resultStep.add(st2, "Insert the known values into the formula.");


            string fv = new PolyStr(st2).toDecimalStr();


            resultStep.add(fv, "Simplify the result.");
            return resultStep;
        }


        /// <summary>
        ///  Present value is the value on a given date of a future payment or series of future payments, discounted to reflect the time value of money and other factors such as investment risk. 
        /// </summary>
        /// <returns> </returns>

        public StepHolder presentValue()
        {
            StepHolder resultStep = new StepHolder();
            string st1 = null;
            string st2 = null;
            st1 = "Present value is the value on a given date of a future payment or series of future payments, discounted to reflect the time value of money and other factors such as investment risk.";
            // With the defaults: "p=f/(+1+r)^t^". For f=1100, r=0.1 and t=1, solving for p gives
            // 1100/1.1 = 1000.
            st2 = cFinStr.presentValue.useVar + "=" + cFinStr.futureValue.useVar + "/(+1+" + cFinStr.rate.useVar + ")^" + cFinStr.time.useVar + "^";
            resultStep.add(st2, st1);

            string solveFor = "";
            // Keeps the label of the unknown. The unknown has an empty value, so the loop over
            // list below never restores its label.
            string solveForVar = ""; // To recover those with fv
            if (cFinStr.presentValue.val == "")
            {
                solveFor = cFinStr.presentValue.useVar;
                solveForVar = cFinStr.presentValue.var;
            }
            else if (cFinStr.futureValue.val == "")
            {
                solveFor = cFinStr.futureValue.useVar;
                solveForVar = cFinStr.futureValue.var;
            }
            else if (cFinStr.time.val == "")
            {
                solveFor = cFinStr.time.useVar;
                solveForVar = cFinStr.time.var;
            }
            else if (cFinStr.rate.val == "")
            {
                solveFor = cFinStr.rate.useVar;
                solveForVar = cFinStr.rate.var;
            }

            StepHolder solveStep = new Equations.EquationOperCore(st2, probInfo, solveFor).Solve();
            solveStep.CreateMoreSteps("Solve the equation for #" + solveFor + "#.");
            resultStep.merge(solveStep);

            Equations.EquationStr cleaned = new Equations.EquationStr(resultStep.last);
            foreach (ValueVar val in cFinStr.list)
            {
                if (val.val != "")
                {
                    cleaned = new Equations.EquationStr(cleaned.Substitute(val.useVar, val.val, false));
                }
            }

            if (cleaned.RightSide.hasVariable())
            {
                resultStep.add("Not enough information.", "There isn't enough given information to complete the problem.");
            }
            else
            {
                resultStep.add(cleaned.str, "Substitute the values into the formula.");
                StepHolder simp = new Equations.EquationOperCore(cleaned.str, probInfo, solveFor, false, false, false, false, false, false).Simplify(false, false);
                resultStep.merge(simp);
            }
            foreach (ValueVar val in cFinStr.list)
            {
                if (val.val != "")
                {
                    resultStep.replaceVarWithValue(val.useVar, val.var);
                }
            }
            // Restores the unknown's label separately, so the symbol being solved for is also
            // shown as the user's label.
            resultStep.replaceVarWithValue(solveFor, solveForVar);

            return resultStep;
        }

        public StepHolder rateOfReturn()
        {
            StepHolder resultStep = new StepHolder();
            return resultStep;
        }
    }
}
