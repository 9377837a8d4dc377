/*
 * Turns a short list of probability equations for two events into worked, explained solution
 * steps. The constructor takes the equation that mentions "given", "and" or "or" as the
 * conditional value. It then records each remaining equation's event name and value: the first
 * becomes v1 and a later one becomes v2. Most public methods write the textbook rule as a step,
 * substitute the stored values into a string expression, and merge the steps from
 * PolyOper.simplify into the StepHolder they return. Two check methods build on other builders:
 * determineIfDependentOrIndependentEvents reuses probOfEventGivenAnotherEvent, and
 * probOfBothNotMutuallyExclusiveEvents reuses determineIfMutuallyExclusiveEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.LiteralNodes;
using Variable = global::Solver2.Factors.Variable;
using SolverParser = global::Solver2.Parser.SolverParser;
using Fraction = global::Solver2.Operators.BinaryOperators.Fraction;
using Multiplication = global::Solver2.Operators.BinaryOperators.Multiplication;

namespace Solver
{
    /// <summary>
    /// Holds the parsed state that the step builders read: the event names v1 and v2, their values
    /// in eqs, and the conditional equation. The constructor must have been given input with the
    /// pieces a builder needs before that builder is called.
    /// </summary>
    class ProbabilityFunc
    {
        /// <summary>
        /// Passed unchanged to every PolyOper the builders create.
        /// </summary>
        public ProblemInfo _probInfo;
        public string v2;

        /// <summary>
        /// Full parsed equations for the first and second events. Only conditional reads them,
        /// through RightSide; the other builders take values from eqs.
        /// </summary>
        public FunctionStr f1;
        public FunctionStr f2;
        /// <summary>
        /// Holds the equation whose text contains "given", "and" or "or". Its left side, with '+'
        /// removed, picks a branch by matching spaceless forms such as P(AgivenB) or P(AandB), and
        /// its right side is the value substituted. It stays null when no such equation is present,
        /// so every branch that reads it needs one in the input.
        /// </summary>
        public EquationStr conditionalProb;
        /// <summary>
        /// Starts as the full input, then has the conditional equation cut out, leaving only the
        /// plain event equations for the second parsing pass.
        /// </summary>
        public string _str = "";

        public CompoundPolyStr biStr = new CompoundPolyStr();
        /// <summary>
        /// Maps each event name to the right-hand side string of its equation. A value may begin
        /// with '+', which is why several builders strip or adjust a leading plus before using it.
        /// </summary>
        public Dictionary<string, string> eqs = new Dictionary<string, string>();

        /// <summary>
        /// Stays empty until the constructor sees its first event equation; that emptiness is how
        /// the constructor tells the first equation from later ones.
        /// </summary>
        public string v1 = "";

        public ProbabilityFunc(string str, ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;

            // Every equation containing one of the three keywords is taken as conditionalProb and
            // removed from _str; if several match, the last one wins. Trimming commas from both
            // ends keeps _str a usable list when the removed equation was first or last.
            foreach (EquationStr e in new EquationSystemStr(_str).getAllEq())
                if (e.str.Contains("given") || e.str.Contains("and") || e.str.Contains("or"))
                {
                    conditionalProb = new EquationStr(e.str);
                    _str = _str.Replace(e.str, "").TrimStart(',').TrimEnd(',');
                }

            EquationSystemStr theEQs = new EquationSystemStr(_str);
            foreach (EquationStr e in theEQs.getAllEq())
            {
                FunctionStr f = new FunctionStr(e.str);
                // Dictionary.Add throws on a repeated key, so each event name may appear in only
                // one plain equation.
                eqs.Add(f.Var, f.RightSide.str);
                // The first equation fixes v1 and f1; every later one overwrites v2 and f2. With
                // three or more equations, v2 is the last event while eqs still holds all of them.
                if (v1 == "")
                {
                    v1 = f.Var;
                    f1 = new FunctionStr(e.str);
                }
                else
                {
                    v2 = f.Var;
                    f2 = new FunctionStr(e.str);
                }
            }
        }

        /// <summary>
        /// Writes the general addition rule, fills in eqs[v1]+eqs[v2], and appends the
        /// simplification steps. For example, stored values 0.2 and 0.5 give the expression
        /// 0.2+0.5, which simplifies to 0.7. The flag argument is not read by the body.
        /// </summary>
        public StepHolder addition(bool mut)
        {
            StepHolder toReturn = new StepHolder();

            string addition = "P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")";
            toReturn.add(addition, "Use the addition rule of probabilities to find the probability of A or B occurring.");

            // startPoly is assigned just before each merge throughout this class, and
            // determineIfMutuallyExclusiveEvents clears it right after one, so each value belongs
            // with the merge that follows it.
            toReturn.startPoly = "P(" + v1 + "<Z>U<z>" + v2 + ")=";
            addition = eqs[v1] + "+" + eqs[v2];
            toReturn.add(addition, "Fill in the known values.");

            toReturn.merge(new PolyOper(addition, _probInfo).simplify(false));
            return toReturn;
        }

        /// <summary>
        /// Follows the same sequence as addition but uses the product rule and '*'. For example,
        /// 0.2 and 0.5 give 0.2*0.5 to simplify.
        /// </summary>
        public StepHolder multiplication(bool dep)
        {
            StepHolder toReturn = new StepHolder();

            string multiplication = "P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v1 + ")*P(" + v2 + ")";
            toReturn.add(multiplication, "Use the multiplication rule of probabilities to find the probability of A and B occurring.");

            toReturn.startPoly = "P(" + v1 + "<Z>X<z>" + v2 + ")=";
            multiplication = eqs[v1] + "*" + eqs[v2];
            toReturn.add(multiplication, "Fill in the known values.");

            toReturn.merge(new PolyOper(multiplication, _probInfo).simplify(false));
            return toReturn;
        }

        /// <summary>
        /// Reads the values from f1 and f2 rather than from eqs and builds (a*b)/(a). With
        /// P(v1)=0.4 and P(v2)=0.5 this is (0.4*0.5)/(0.4), which equals 0.5, the value of P(v2).
        /// </summary>
        public StepHolder conditional(bool dep)
        {
            StepHolder toReturn = new StepHolder();

            string condio = null;

            toReturn.startPoly = "P(" + v2 + "|" + v1 + ")=";
            condio = "P(" + v1 + ")*P(" + v2 + ")/P(" + v1 + ")";
            toReturn.add(condio, "The conditional probability is the probability of both events occurring divided by the probability of the first event occurring.");


            condio = "(" + f1.RightSide.str + "*" + f2.RightSide.str + ")/(" + f1.RightSide.str + ")";
            toReturn.add(condio, "Fill in the known values.");

            // The simplification is gathered in its own holder so that CreateMoreSteps can label
            // it before it joins toReturn.
            StepHolder temp = new StepHolder();
            temp.merge(new PolyOper(condio, _probInfo).simplify(false));
            temp.CreateMoreSteps("Simplify the expression.");
            toReturn.merge(temp);

            return toReturn;
        }

        public StepHolder probOfBothEvents(bool independentEvents)
        {
            StepHolder toReturn = new StepHolder();

            // For independent events the joint probability is the plain product of the two stored
            // values; no conditional value is read.
            if (independentEvents)
            {
                string multiplication = "P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v2 + "<Z>X<z>" + v1 + ")=P(" + v1 + ")*P(" + v2 + ")";
                toReturn.add(multiplication, "When #" + v1 + "# and #" + v2 + "# are independent events, the probability of #" + v1 + "# and #" + v2 + "# occurring is #" + multiplication + "#, which is called the multiplication rule for independent events #" + v1 + "# and #" + v2 + "#.");

                toReturn.startPoly = "P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v2 + "<Z>X<z>" + v1 + ")=";
                multiplication = eqs[v1] + "*" + eqs[v2];
                toReturn.add(multiplication, "Fill in the known values.");

                toReturn.merge(new PolyOper(multiplication, _probInfo).simplify(false));
            }
            else
            {
                string conditionalEquation = "";
                // The left side is compared with '+' removed, and it must match the exact
                // spaceless form P(<v1>given<v2>) or its mirror. If neither form matches, no step
                // is added and an empty holder is returned.
                if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v1 + "given" + v2 + ")")
                {
                    // A given P(v1|v2) pairs with P(v2), so the joint probability is written with
                    // v2 first. For example, P(v2)=0.5 and P(v1|v2)=0.3 give 0.5*0.3.
                    conditionalEquation = "P(" + v2 + "<Z>X<z>" + v1 + ")=P(" + v2 + ")*P(" + v1 + "|" + v2 + ")";
                    toReturn.add(conditionalEquation, "When #" + v2 + "# and #" + v1 + "# are dependent events, the probability of #" + v2 + "# and #" + v1 + "# occurring is #" + conditionalEquation + "#, which is called the multiplication rule for dependent events #" + v2 + "# and #" + v1 + "#.");

                    toReturn.startPoly = "P(" + v2 + "<Z>X<z>" + v1 + ")=";
                    conditionalEquation = eqs[v2] + "*" + conditionalProb.RightSide.replaceFrontPlus();
                    toReturn.add(conditionalEquation, "Fill in the known values.");

                    toReturn.merge(new PolyOper(conditionalEquation, _probInfo).simplify(false));
                }
                else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v2 + "given" + v1 + ")")
                {
                    conditionalEquation = "P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v1 + ")*P(" + v2 + "|" + v1 + ")";
                    toReturn.add(conditionalEquation, "When #" + v1 + "# and #" + v2 + "# are dependent events, the probability of #" + v1 + "# and #" + v2 + "# occurring is #" + conditionalEquation + "#, which is called the multiplication rule for dependent events #" + v1 + "# and #" + v2 + "#.");

                    toReturn.startPoly = "P(" + v1 + "<Z>X<z>" + v2 + ")=";
                    conditionalEquation = eqs[v1] + "*" + conditionalProb.RightSide.replaceFrontPlus();
                    toReturn.add(conditionalEquation, "Fill in the known values.");
                    
                    toReturn.merge(new PolyOper(conditionalEquation, _probInfo).simplify(false));
                }
            }

            return toReturn;
        }

        public StepHolder probOfEitherEvents(bool MutuallyExclusive)
        {
            StepHolder toReturn = new StepHolder();

            // For mutually exclusive events the result is just the sum of the two stored values;
            // conditionalProb is not read.
            if (MutuallyExclusive)
            {
                string addition = "P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v2 + "<Z>U<z>" + v1 + ")=P(" + v1 + ")+P(" + v2 + ")";
                toReturn.add(addition, "When #" + v1 + "# and #" + v2 + "# are mutually exclusive events, the probability of #" + v1 + "# or #" + v2 + "# occurring is #" + addition + "#, which is called the addition rule for mutually exclusive events #" + v1 + "# and #" + v2 + "#.");

                toReturn.startPoly = "P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v2 + "<Z>U<z>" + v1 + ")=";
                // addplus is applied to the second value, while the first is used as stored. For
                // example, 0.2 and 0.5 lead to the sum 0.2+0.5.
                addition = eqs[v1] + new ExprStr(eqs[v2]).addplus();
                toReturn.add(addition, "Fill in the known values.");

                toReturn.merge(new PolyOper(addition, _probInfo).simplify(false));
            }
            else
            {
                string conditionalEquation = "";
                // This branch needs a given joint probability written as P(<v1>and<v2>) or its
                // mirror. The joint value is wrapped in parentheses so that a compound value is
                // subtracted as a whole. For example, 0.5, 0.4 and a joint 0.2 give 0.5+0.4-(0.2),
                // which is 0.7. When neither form matches, the holder is returned empty.
                if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v1 + "and" + v2 + ")")
                {
                    conditionalEquation = "P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")-P(" + v1 + "<Z>X<z>" + v2 + ")";
                    toReturn.add(conditionalEquation, "When #" + v1 + "# and #" + v2 + "# are not mutually exclusive events, the probability of #" + v1 + "# or #" + v2 + "# occurring is #" + conditionalEquation + "#, which is called the addition rule for not mutually exclusive events #" + v1 + "# and #" + v2 + "#.");

                    toReturn.startPoly = "P(" + v1 + "<Z>U<z>" + v2 + ")=";
                    conditionalEquation = eqs[v1] + new ExprStr(eqs[v2]).addplus() + "-(" + conditionalProb.RightSide.replaceFrontPlus() + ")";
                    toReturn.add(conditionalEquation, "Fill in the known values.");

                    toReturn.merge(new PolyOper(conditionalEquation, _probInfo).simplify(false));
                }
                else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v2 + "and" + v1 + ")")
                {
                    conditionalEquation = "P(" + v2 + "<Z>U<z>" + v1 + ")=P(" + v2 + ")+P(" + v1 + ")-P(" + v2 + "<Z>X<z>" + v1 + ")";
                    toReturn.add(conditionalEquation, "When #" + v2 + "# and #" + v1 + "# are not mutually exclusive events, the probability of #" + v2 + "# or #" + v1 + "# occurring is #" + conditionalEquation + "#, which is called the addition rule for not mutually exclusive events #" + v2 + "# and #" + v1 + "#.");

                    toReturn.startPoly = "P(" + v2 + "<Z>U<z>" + v1 + ")=";
                    conditionalEquation = eqs[v2] + new ExprStr(eqs[v1]).addplus() + "-(" + conditionalProb.RightSide.replaceFrontPlus() + ")";
                    toReturn.add(conditionalEquation, "Fill in the known values.");
                    
                    toReturn.merge(new PolyOper(conditionalEquation, _probInfo).simplify(false));
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Works on v1 alone; v2 and conditionalProb are not read, and the explanation text always
        /// names the event A.
        /// </summary>
        public StepHolder probOfComplementEvents()
        {
            StepHolder toReturn = new StepHolder();

            toReturn.add("P(A)+P(A')=1", "#A# represents any event, and #A'# is the complement of that event. Combined, the mutually exclusive events #A# and #A'# represent every possible outcome in the sample space, so the sum of their two probabilities adds to #1#. In this case, #P(A)+P(A')=1#.");
            toReturn.add("P(A')=1-P(A)", "The probability of the complement event #A'# is #P(A')#, which is equal to #1-P(A)#.");
            // A leading '+' is trimmed so the value sits inside 1-(...). For example, +0.3 becomes
            // 1-(0.3), which simplifies to 0.7.
            toReturn.add("P(A')=1-(" + eqs[v1].TrimStart('+') + ")", "Substitute the value of #P(A)# into #P(A')=1-P(A)# to get #P(A')=1-" + eqs[v1].TrimStart('+') + "#.");

            toReturn.startPoly = "P(A')=";
            toReturn.merge(new PolyOper("1-(" + eqs[v1].TrimStart('+') + ")", _probInfo).simplify(false));

            return toReturn;
        }

        public StepHolder probOfEventGivenAnotherEvent(bool dependentEvents)
        {
            StepHolder toReturn = new StepHolder();

            if (dependentEvents)
            {
                // Bayes' formula is built twice. tempS is a marked-up string whose left side only
                // supplies startPoly, and temp is a node tree shown in the explanation step. The
                // local f1 is the function symbol P and hides the field f1 inside this block.
                global::Solver2.Node temp = null;
                string tempS = "";
                var g1 = SolverParser.MakeNode(v1);
                var g2 = SolverParser.MakeNode(v2);
                var f1 = new Variable("P");

                string solution = "";

                // When the given is P(v2|v1), Bayes' rule is solved for
                // P(v1|v2)=P(v2|v1)*P(v1)/P(v2). With P(v2|v1)=0.6, P(v1)=0.5 and P(v2)=0.4, the
                // solution string is P(v1|v2)=((0.6)*(0.5))/(0.4), which equals 0.75.
                if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v2 + "given" + v1 + ")")
                {
                    tempS = "P(" + v1 + "|" + v2 + ")=<F>P(" + v2 + "|" + v1 + ")*P(" + v1 + ")/P(" + v2 + ")<f>";
                    temp = new Equality(
                        new FunctionLiteral(f1, new ExpressionListLiteral(g1, "|", g2)),
                        new Fraction(
                            new Multiplication(
                                new FunctionLiteral(f1, new ExpressionListLiteral(g2, "|", g1)),
                                new FunctionLiteral(f1, g1),
                                true, true
                            ),
                            new FunctionLiteral(f1, g2), 
                            false, false
                        )
                    );

                    solution = "P(" + v1 + "|" + v2 + ")=((" + conditionalProb.RightSide.replaceFrontPlus() + ")*(" + eqs[v1] + "))/(" + eqs[v2] + ")";
                }
                else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v1 + "given" + v2 + ")")
                {
                    tempS = "P(" + v2 + "|" + v1 + ")=<F>P(" + v1 + "|" + v2 + ")*P(" + v2 + ")/P(" + v1 + ")<f>";
                    temp = new Equality(
                        new FunctionLiteral(f1, new ExpressionListLiteral(g2, "|", g1)),
                        new Fraction(new Multiplication(
                            new FunctionLiteral(f1, new ExpressionListLiteral(g1, "|", g2)),
                            new FunctionLiteral(f1, g2), true, true
                        ),
                            new FunctionLiteral(f1, g1), false, false
                        )
                    );
                    solution = "P(" + v2 + "|" + v1 + ")=((" + conditionalProb.RightSide.replaceFrontPlus() + ")*(" + eqs[v2] + "))/(" + eqs[v1] + ")";
                }

                // temp stays null when the given left side matches neither form, so in that case
                // the Bayes explanation step is left out.
                if (temp != null)
                {
                    ProbStep bayesStep = new ProbStep();
                    bayesStep.Add(new Explanation("Using the Bayes' rule, {0}.", temp));
                    bayesStep.Add(new Explanation("{0}", temp));
                    toReturn.Add(bayesStep);
                }


                // The explanation shows the given equation with "given" replaced by "|", so it
                // reads in conditional notation.
                toReturn.add(solution, "Substitute the given values #P(" + v1 + ")=" + eqs[v1] + "#, #P(" + v2 + ")=" + eqs[v2] + "#, and #" + conditionalProb.str.Replace("given", "|") + "# in Bayes' rule to get #" + solution + "#.");


                // Only the right side of the solution is simplified. temp2.last, read right after
                // the merge, is the simplified result that the label quotes.
                StepHolder temp2 = new StepHolder();
                temp2.merge(new PolyOper(new EquationStr(solution).RightSide.str, _probInfo).simplify(false));
                temp2.CreateMoreSteps("Simplify #" + solution + "# to get #" + temp2.last + "#.");


                toReturn.startPoly = new EquationStr(tempS).LeftSide.str + "=";
                toReturn.merge(temp2);
            }
            else
            {
                // No arithmetic is done here. The step states P(v1|v2)=P(v1) and P(v2|v1)=P(v2),
                // then chains each equality to its stored value, parsed with
                // SolverParser.MakeNode.
                ProbStep temp = new ProbStep();
                var leftItem = new FunctionLiteral(new Variable("P"),
                            new ExpressionListLiteral(SolverParser.MakeNode(v1), "|", SolverParser.MakeNode(v2)));
                var rightItem = new FunctionLiteral(new Variable("P"),
                            new ExpressionListLiteral(SolverParser.MakeNode(v2), "|", SolverParser.MakeNode(v1)));
                temp.Add(new Explanation("Two events are independent events when the occurrence of one does not affect the probability of the other. In this case, {0} and {1}.", new Equality(leftItem, new FunctionLiteral(new Variable("P"), SolverParser.MakeNode(v1))), new Equality(rightItem, new FunctionLiteral(new Variable("P"), SolverParser.MakeNode(v2)))));
                temp.Add(new Explanation("{0}", new Equality(new Equality(leftItem, new FunctionLiteral(new Variable("P"), SolverParser.MakeNode(v1))),SolverParser.MakeNode(eqs[v1]))));
                temp.Add(new Explanation("{0}", new Equality(new Equality(rightItem, new FunctionLiteral(new Variable("P"), SolverParser.MakeNode(v2))),SolverParser.MakeNode(eqs[v2]))));

                toReturn.Add(temp);
            }

            return toReturn;
        }

        /// <summary>
        /// Decides independence in two stages. First it checks that the given conditional equals
        /// the matching unconditional probability. If it does, it checks that Bayes' rule returns
        /// the other unconditional probability for the reverse conditional.
        /// </summary>
        public StepHolder determineIfDependentOrIndependentEvents()
        {
            StepHolder toReturn = new StepHolder();

            // The Bayes steps are computed up front but merged only in the two branches where the
            // given value matches. In those branches temp.last then holds the reverse conditional
            // that Bayes' rule produced.
            StepHolder temp = new StepHolder();
            temp.merge(probOfEventGivenAnotherEvent(true));

            var g1 = new FunctionLiteral(new Variable("P"), new ExpressionListLiteral(SolverParser.MakeNode(v1), "|", SolverParser.MakeNode(v2)));
            var g2 = new FunctionLiteral(new Variable("P"), new ExpressionListLiteral(SolverParser.MakeNode(v2), "|", SolverParser.MakeNode(v1)));

            ProbStep s = new ProbStep();
            // The general statement uses the literal placeholders A and B, not v1 and v2.
            s.Add(new Explanation("Two events are independent events when the occurrence of one does not affect the probability of the other. {0} and {1}.", new Equality(g1, new FunctionLiteral(new Variable("P"), new Variable("A"))), new Equality(g2, new FunctionLiteral(new Variable("P"), new Variable("B")))));
            s.Add(new Explanation("{0}", new Equality(g1, new FunctionLiteral(new Variable("P"), new Variable("A")))));
            s.Add(new Explanation("{0}", new Equality(g2, new FunctionLiteral(new Variable("P"), new Variable("B")))));

            toReturn.Add(s);

            // Values are compared after toDecimal conversion, not as strings. For example,
            // P(v1)=0.5, P(v2)=0.4 and a given P(v1|v2)=0.5 pass this test. Bayes then gives
            // 0.5*0.4/0.5=0.4 for P(v2|v1), which equals P(v2), so the events are reported
            // independent.
            if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v1 + "given" + v2 + ")" && new ExprStr(eqs[v1]).toDecimal() == conditionalProb.RightSide.toDecimal())
            {
                toReturn.add("P(" + v1 + "|" + v2 + ")=P(" + v1 + ")=" + eqs[v1], "#P(" + v1 + "|" + v2 + ")# should equal to #P(" + v1 + ")# because the occurrence of #" + v2 + "# should not effect the probability of #" + v1 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v1 + "|" + v2 + ")=P(" + v1 + ")=" + eqs[v1] + "#.");

                temp.CreateMoreSteps("Find #P(" + v2 + "|" + v1 + ")# using Bayes's rule.");
                toReturn.merge(temp);

                if (new EquationStr(temp.last).RightSide.toDecimal() == new ExprStr(eqs[v2]).toDecimal())
                {
                    toReturn.add("P(" + v2 + "|" + v1 + ")=P(" + v2 + ")=" + eqs[v2], "#P(" + v2 + "|" + v1 + ")# should equal to #P(" + v2 + ")# because the occurrence of #" + v1 + "# should not effect the probability of #" + v2 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v2 + "|" + v1 + ")=P(" + v2 + ")=" + eqs[v2] + "#.");

                    toReturn.add(v1 + " and " + v2 + " are independent events", "#P(" + v1 + "|" + v2 + ")=P(" + v1 + ")# and #P(" + v2 + "|" + v1 + ")=P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are independent events.");
                }
                else
                {
                    // The mismatch line is written with '$' where the matching case has '=', the
                    // same form used by the other dependent and not-mutually-exclusive
                    // conclusions.
                    toReturn.add(temp.last + "$P(" + v2 + ")", "#P(" + v2 + "|" + v1 + ")# should equal to #P(" + v2 + ")# because the occurrence of #" + v1 + "# should not effect the probability of #" + v2 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v2 + "|" + v1 + ")$P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are dependent events.");
                }
            }
            else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v2 + "given" + v1 + ")" && new ExprStr(eqs[v2]).toDecimal() == conditionalProb.RightSide.toDecimal())
            {
                toReturn.add("P(" + v2 + "|" + v1 + ")=P(" + v2 + ")=" + eqs[v2], "#P(" + v2 + "|" + v1 + ")# should equal to #P(" + v2 + ")# because the occurrence of #" + v1 + "# should not effect the probability of #" + v2 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v2 + "|" + v1 + ")=P(" + v2 + ")=" + eqs[v2] + "#.");

                temp.CreateMoreSteps("Find #P(" + v1 + "|" + v2 + ")# using Bayes's rule.");
                toReturn.merge(temp);

                if (new EquationStr(temp.last).RightSide.toDecimal() == new ExprStr(eqs[v1]).toDecimal())
                {
                    toReturn.add("P(" + v1 + "|" + v2 + ")=P(" + v1 + ")=" + eqs[v1], "#P(" + v1 + "|" + v2 + ")# should equal to #P(" + v1 + ")# because the occurrence of #" + v2 + "# should not effect the probability of #" + v1 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v1 + "|" + v2 + ")=P(" + v1 + ")=" + eqs[v1] + "#.");

                    toReturn.add(v1 + " and " + v2 + " are independent events", "#P(" + v1 + "|" + v2 + ")=P(" + v1 + ")# and #P(" + v2 + "|" + v1 + ")=P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are independent events.");
                }
                else
                {
                    toReturn.add(temp.last + "$P(" + v1 + ")", "#P(" + v1 + "|" + v2 + ")# should equal to #P(" + v1 + ")# because the occurrence of #" + v2 + "# should not effect the probability of #" + v1 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v1 + "|" + v2 + ")$P(" + v1 + ")#, which means that #" + v1 + "# and #" + v2 + "# are dependent events.");
                }
            }
            else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v1 + "given" + v2 + ")")
            {
                toReturn.add(v1 + " and " + v2 + " are dependent events", "#P(" + v1 + "|" + v2 + ")# should equal to #P(" + v1 + ")# because the occurrence of #" + v2 + "# should not effect the probability of #" + v1 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v1 + "|" + v2 + ")$P(" + v1 + ")#, which means that #" + v1 + "# and #" + v2 + "# are dependent events.");
            }
            else if (conditionalProb.LeftSide.str.Replace("+", "") == "P(" + v2 + "given" + v1 + ")")
            {
                toReturn.add(v1 + " and " + v2 + " are dependent events", "#P(" + v2 + "|" + v1 + ")# should equal to #P(" + v2 + ")# because the occurrence of #" + v1 + "# should not effect the probability of #" + v2 + "# for independent events #" + v1 + "# and #" + v2 + "#. In this case, #P(" + v2 + "|" + v1 + ")$P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are dependent events.");
            }

            return toReturn;
        }

        /// <summary>
        /// Here conditionalProb's right side is read as the given P(v1 or v2). The events are
        /// reported mutually exclusive when P(v1)+P(v2) simplifies to that value. For example, 0.3
        /// and 0.4 sum to 0.7, so a given 0.7 gives mutually exclusive and a given 0.6 does not.
        /// </summary>
        public StepHolder determineIfMutuallyExclusiveEvents()
        {
            StepHolder toReturn = new StepHolder();

            toReturn.add("P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ") for mutually exclusive events", "#" + v1 + "# and #" + v2 + "# are mutually exclusive events if they cannot occur at the same time. For example, tossing a coin once results in either head or tail, but not both. The probability of their joint occurrence is zero #P(" + v1 + "<Z>X<z>" + v2 + ")=0# and it is not possible for #" + v1 + "# and #" + v2 + "# to be independent because #P(" + v1 + "|" + v2 + ")=P(" + v2 + "|" + v1 + ")=0# for mutually exclusive #" + v1 + "# and #" + v2 + "#.");


            StepHolder temp2 = new StepHolder();
            temp2.merge(new PolyOper(eqs[v1] + new ExprStr(eqs[v2]).addplus(), _probInfo).simplify(false));
            temp2.CreateMoreSteps("Find #P(" + v1 + ")+P(" + v2 + ")#. If #P(" + v1 + ")+P(" + v2 + ")=P(" + v1 + "<Z>U<z>" + v2 + ")#, #" + v1 + "# and #" + v2 + "# are mutually exclusive events.");

            toReturn.startPoly = "P(" + v1 + ")+P(" + v2 + ")=";
            toReturn.merge(temp2);
            toReturn.startPoly = "";
            // The last simplified step is parsed as an equation, and its right side is compared
            // with the given value through toDecimal.
            if (new EquationStr(temp2.last).RightSide.toDecimal() == conditionalProb.RightSide.toDecimal())
            {
                toReturn.add(v1 + " and " + v2 + " are mutually exclusive events", "#P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are mutually exclusive events.");
            }
            else
            {
                toReturn.add(v1 + " and " + v2 + " are not mutually exclusive events", "#P(" + v1 + "<Z>U<z>" + v2 + ")$P(" + v1 + ")+P(" + v2 + ")#, which means that #" + v1 + "# and #" + v2 + "# are not mutually exclusive events.");
            }

            return toReturn;
        }

        /// <summary>
        /// Reports the joint probability of two events, but only after the mutual-exclusion check
        /// has concluded that they are not mutually exclusive.
        /// </summary>
        public StepHolder probOfBothNotMutuallyExclusiveEvents()
        {
            StepHolder toReturn = new StepHolder();

            StepHolder temp = new StepHolder();
            temp.merge(determineIfMutuallyExclusiveEvents(), "Determine if #" + v1 + "# and #" + v2 + "# are not mutually exclusive events.");

            toReturn.merge(temp);

            // Branches on the word "not" in the last step carried over from
            // determineIfMutuallyExclusiveEvents, whose not-mutually-exclusive conclusion contains
            // that word. Changing that wording changes which branch runs here.
            if (temp.last.Contains("not"))
            {
                // The joint probability comes from rearranging the addition rule: P(v1 and
                // v2)=P(v1)+P(v2)-P(v1 or v2). For example, 0.5, 0.4 and a given 0.7 give
                // 0.5+0.4-(0.7), which is 0.2.
                toReturn.add("P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")-P(" + v1 + "<Z>U<z>" + v2 + ")", "The addition rule for not mutually exclusive events #" + v1 + "# and #" + v2 + "# is #P(" + v1 + "<Z>U<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")-P(" + v1 + "<Z>X<z>" + v2 + ")#, which means that #P(" + v1 + "<Z>X<z>" + v2 + ")=P(" + v1 + ")+P(" + v2 + ")-P(" + v1 + "<Z>U<z>" + v2 + ")#.");

                // The displayed line trims '+' from the second value. The expression actually
                // simplified below instead uses addplus and a parenthesised given value.
                toReturn.add("P(" + v1 + "<Z>X<z>" + v2 + ")=" + eqs[v1] + "+" + eqs[v2].TrimStart('+') + "-" + conditionalProb.RightSide.replaceFrontPlus(), "Substitute the values for #P(" + v1 + ")#, #P(" + v2  +")#, and #P(" + v1 + "<Z>U<z>" + v2 + ")# to get #P(" + v1 + "<Z>X<z>" + v2 + ")=" + eqs[v1] + "+" + eqs[v2].TrimStart('+') + "-" + conditionalProb.RightSide.replaceFrontPlus() + "#.");

                StepHolder temp2 = new StepHolder();
                temp2.merge(new PolyOper(eqs[v1] + new ExprStr(eqs[v2]).addplus() + "-(" + conditionalProb.RightSide.replaceFrontPlus() + ")", _probInfo).simplify(false));
                temp2.CreateMoreSteps("Simplify the right side #" + eqs[v1] + "+" + eqs[v2].TrimStart('+') + "-" + conditionalProb.RightSide.replaceFrontPlus() + "# to get #" + temp2.last + "#.");

                toReturn.startPoly = "P(" + v1 + "<Z>X<z>" + v2 + ")=";
                toReturn.merge(temp2);
            }
            else
            {
                // Mutually exclusive events have no joint occurrence, so a single "Not possible"
                // line ends the steps.
                toReturn.add("Not possible", "Since #" + v1 + "# and #" + v2 + "# are mutually exclusive events, it is not possible for the two events to occur at the same time and therefore not possible to find #P(" + v1 + "<Z>X<z>" + v2 + ")#.");
            }

            return toReturn;
        }
    }
}
