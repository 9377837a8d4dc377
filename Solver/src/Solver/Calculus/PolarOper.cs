/*
 * Identifies the kind of polar curve a polar equation describes. Identify first solves the
 * equation for r, or for r^2 by renaming it n, and then reads the right side term by term into a
 * trig coefficient, a θ multiplier and a constant. From these it chooses limacon, cardioid, rose
 * or circle explanations. When the curve is valid it also sets graphInput to the equation with θ
 * written as T.
 */
namespace Solver.Calculus
{
    using Solver.Core;
    using Solver.Equations;

    using global::Solver2.Factors;
    using global::Solver2.Operators.BinaryOperators;

    using Fraction = global::Solver2.Operators.BinaryOperators.Fraction;

    internal class PolarOper
    {
        #region Fields

        public EquationStr CEqTxt;
        public Solver.Input.ProblemInfo ProbInfo = new Solver.Input.ProblemInfo();
        #endregion

        #region Constructors and Destructors

        public PolarOper(string ins, Solver.Input.ProblemInfo pInfo)
        {
            this.CEqTxt = new EquationStr(ins);
            this.ProbInfo = pInfo;
        }

        #endregion

        #region Public Methods and Operators

        public StepHolder Identify()
        {
            var st = new StepHolder();
            // StepReplacer takes parts of the equation out before solving. The loop after the
            // solve restores each one with replaceVarWithValue.
            var sr = new StepReplacer(false, useLowerCase: true);
            string replaced;
            if (this.CEqTxt.str.Contains("r^+2^"))
            {
                // r^+2^ is renamed n so that the solver isolates it as one variable, and n is
                // written back as r^+2^ in every step afterwards.
                string rEq = this.CEqTxt.str.Replace("r^+2^", "n");
                replaced = sr.replaceOutEq(new EquationStr(rEq));
                st.merge(new EquationOperCore(replaced, this.ProbInfo, "n").Solve());
                st.replaceVarWithValue("n", "r^+2^");
            }
            else
            {
                replaced = sr.replaceOutEq(this.CEqTxt);
                st.merge(new EquationOperCore(replaced, this.ProbInfo, "r").Solve());
            }

            foreach (string v in sr.used)
            {
                st.replaceVarWithValue(v, sr.get_val(v));
            }

            if (st.last != string.Empty)
            {
                this.CEqTxt = new EquationStr(st.last);
            }

            // Classification runs only once the equation has been solved for r.
            if (this.CEqTxt.get_equationComplete("r"))
            {
                string sNum = string.Empty;
                string sCos = string.Empty;
                string sN = string.Empty;
                var tTerm = new TrigTermStr();
                bool multipleTrigs = false;

                CompoundPolyStr rPoly = new CompoundPolyStr(this.CEqTxt.RightSide.str);
                // Each right-side term fills one slot: the first trig term's coefficient goes to
                // sCos, the multiplier of a non-trig θ term goes to sN, and a constant goes to
                // sNum. A second trig term, or a trig coefficient that holds a variable, sets
                // multipleTrigs, and then no curve is reported.
                foreach (CompoundExprStr e in rPoly.getExprAll())
                {
                    if (e.hasTrig)
                    {
                        if (sCos != string.Empty)
                        {
                            multipleTrigs = true;
                        }
                        else
                        {
                            tTerm = new TrigTermStr(e.str);
                            if (tTerm.frontTerm().hasVariable())
                            {
                                multipleTrigs = true;
                            }
                            else
                            {
                                sCos = tTerm.frontTerm().str;
                            }
                        }
                    }
                    else if (e.hasVariable('θ'.ToString()))
                    {
                        // A non-trig term in θ sets sN. A later trig argument overwrites it, and
                        // such an equation then reads as a rose or circle.
                        sN = e.getExprExceptVar('θ'.ToString()).str;
                    }
                    else if (!e.hasVariable())
                    {
                        sNum = e.str;
                    }
                }

                if (tTerm.str != string.Empty)
                {
                    // For a one-term trig argument, the part apart from θ replaces sN unless it
                    // holds another variable. An argument with several terms sets multipleTrigs.
                    if (tTerm.inside.numberOfTerms == 1)
                    {
                        ExprStr e = new ExprStr(tTerm.inside.getExpr(0).getExprExceptVar('θ'.ToString()).str);
                        if (e.hasVariable())
                        {
                            multipleTrigs = true;
                        }
                        else
                        {
                            sN = e.str;
                        }
                    }
                    else
                    {
                        multipleTrigs = true;
                    }
                }

                var stepHolder = new ProbStep();
                if (!multipleTrigs)
                {
                    // A coefficient that is only a sign means 1, so "-" becomes "-1".
                    if (sCos == "+")
                    {
                        sCos = "+1";
                    }
                    else if (sCos == "-")
                    {
                        sCos = "-1";
                    }

                    if (sNum == "+")
                    {
                        // A bare "+" constant means a constant of +1.
                        sNum = "+1";
                    }
                    else if (sNum == "-")
                    {
                        sNum = "-1";
                    }

                    bool good = true;

                    // Limacon
                    if (sCos != string.Empty)
                    {
                        if (sNum != string.Empty)
                        {
                            if (sNum != sCos)
                            {
                                stepHolder.Add(
                                    new Solver2.Explanations.Explanation(
                                        "A limacon is a curve with the equation {0}, where {1}, {2}.",
                                        "r=a+bsin(θ)",
                                        "a$0",
                                        "b$0"));
                                stepHolder.Add(new Solver2.Explanations.Explanation("Limacon:"));
                                stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "a=" + sNum));
                                stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "b=" + sCos));
                            }
                            else
                            {
                                stepHolder.Add(
                                    new Solver2.Explanations.Explanation(
                                        "A cardioid is a special type of limacon where {0}. A limacon is a curve with the equation {1}, where {2}, {3}.",
                                        "a=b",
                                        "r=a+bsin(θ)",
                                        "a$0",
                                        "b$0"));
                                stepHolder.Add(new Solver2.Explanations.Explanation("Cardioid:"));
                                stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "a=" + sNum));
                                stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "b=" + sCos));
                            }
                        }
                        else if (sN != string.Empty)
                        {
                            stepHolder.Add(new Solver2.Explanations.Explanation(string.Empty));
                            stepHolder.Add(new Solver2.Explanations.Explanation("Rose:"));
                            stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "a=" + sCos));
                            stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "n=" + sN));
                        }
                        else
                        {
                            stepHolder.Add(
                                new Solver2.Explanations.Explanation(
                                    "A circle is a curve with the equation {0} or {1}, where {2} is the diameter. If it is sine based, the circle is symmetric about {3} radians and if its cosine based, its symmetric about {4} radians.", 
                                    "r=asin(θ)", 
                                    "r=acos(θ)", 
                                    "r",
                                    new Fraction(Constant.Pi, 2,false), 0));
                            stepHolder.Add(new Solver2.Explanations.Explanation("Circle:"));
                            stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "a=" + sCos));
                        }
                    }
                    else if (sN == string.Empty)
                    {
                        // make sure the radius is greater than 0
                        if (new ExprStr(sNum).toDecimal() > 0)
                        {
                            stepHolder.Add(
                                new Solver2.Explanations.Explanation(
                                    "The equation is that of a circle centered at the origin, so {0} and {1} where {2} is the radius.",
                                    "x=0",
                                    "y=0",
                                    "r"));
                            stepHolder.Add(new Solver2.Explanations.Explanation("Circle:"));
                            stepHolder.Add(new Solver2.Explanations.Explanation("{0}", "c=" + sNum));
                        }
                        else
                        {
                            stepHolder.Add(
                                new Solver2.Explanations.Explanation(
                                    "The radius of a circle can not be less than {0}.", 
                                    0));
                            stepHolder.Add(new Solver2.Explanations.Explanation("Not a valid circle"));
                            good = false;
                        }
                    }
                    // The ProbStep is added even when it is empty or invalid. Only a valid result
                    // sets graphInput, with θ replaced by T and every @ and & removed.
                    st.Add(stepHolder);

                    if (good)
                    {
                        st.graphInput =
                            this.CEqTxt.str.Replace('θ'.ToString(), "T").Replace("@", string.Empty).Replace("&", string.Empty);

                    }
                }

            }

            return st;
        }

        #endregion
    }
}
