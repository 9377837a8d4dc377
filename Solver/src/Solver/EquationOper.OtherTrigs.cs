/*
 * Works out the unit-circle right triangle behind an equation of the form trig(x) = value and
 * turns it into explanation steps. OtherTrigs reads the left side as one trig term and the right
 * side as a number or fraction, and rejects values outside the function's range. It places the
 * numerator and denominator on two of opp, adj and hyp, signed by the quadrant, and finds the
 * third side with the Pythagorean theorem. The three side strings then feed either the requested
 * functions in getOnlyFunc, with an optional evaluation of funcToEvaluate, or
 * TrigTermOper.OtherTrigVals for every remaining function. The two short overloads call the full
 * method with empty function lists.
 */
using System;
using System.Linq;
using Solver;
using Solver.Core;
using Solver.Equations;
using Solver2;
using Solver2.Operators.UnaryOperators;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Explanations;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver
{
    /// <summary>
    /// This is part of the equation operator class dealing with trig functions.
    /// </summary>
    partial class EquationOper : Solver.Equations.EquationOperCore
    {
        /// <summary>
        /// Solves for all the other trig functions that aren't given or aren't functions given in the equation (getOnlyFunc)
        /// </summary>
        /// <param name="quad"> The quadrant of the triangle.</param>
        /// <param name="getOnlyFunc"> Which function should be found. </param>
        /// <param name="funcToEvaluate">The function that should be solved for. For example, sin(x) or x if func is not given.</param>
        /// <param name="showInitialTrig"> Should the step by step equation for sin(x),cos(x),tan(x) be given.
        /// </param>
        public StepHolder OtherTrigs(string quad, string getOnlyFunc, string funcToEvaluate, bool showInitialTrig = false)
        {
            // Every step of the solution is collected into this one holder, and it is returned on
            // every path, including the early no-solution returns.
            StepHolder steps = new StepHolder();
            // The steps from RemoveOppAngle are merged first, so they come before everything else.
            // CEqTxt is read only after this call.
            steps.merge(RemoveOppAngle());
            

            // Roman quadrant names become digits so the later checks compare only against "1" to
            // "4". Any other text is left as it is. The tan and cot branches then treat it like
            // quadrant 1, and the Pythagorean branches do not negate.
            if (quad == "I") quad = "1";
            if (quad == "II") quad = "2";
            if (quad == "III") quad = "3";
            if (quad == "IV") quad = "4";
            
            // The whole derivation needs exactly one term on each side. If either side has more,
            // nothing is added and only the RemoveOppAngle steps come back.
            if (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.RightSide.numberOfTerms == 1) { //must have only one trig term

                // The left side is parsed as a trig term. Its type decides which two triangle
                // sides are known, and its inside is the angle used in all later definitions.
                TrigTermStr trigStr = new TrigTermStr(CEqTxt.LeftSide.str);
                string opp = "", adj = "", hyp = "", radical = "", rightSide = "", sign = "";
                Node trigFunc = null; Fraction baseFormula = null;

                // x is the node form of the angle, reused inside each Sin/Cos/Tan/Cot/Sec/Csc node
                // built for display.
                Node x = SolverParser.MakeNode(trigStr.inside.str);
                // val is the decimal value of the right side. It is used only for the range checks
                // and, for csc and sec, to choose the sign of the non-hypotenuse side.
                double val = (new ExprStr(CEqTxt.RightSide.str)).toDecimal();

                // For a fraction, sign takes what removeFrontOper returns for the numerator and
                // rightSide takes the denominator. A plain number gets "1" as its denominator, so
                // 0.5 is handled as 0.5/1.
                if (CEqTxt.RightSide.hasFraction)
                {
                    sign = CEqTxt.RightSide.getExpr(0).numerator.removeFrontOper();
                    rightSide = CEqTxt.RightSide.getExpr(0).denominator.replaceFrontPlus();
                }
                else
                {
                    sign = CEqTxt.RightSide.getExpr(0).numerator.removeFrontOper();
                    rightSide = "1";
                }

                // Each branch fills in the two known sides from the ratio's definition and leaves
                // the third as "", which later selects the Pythagorean branch. If the left side
                // matches none of the six types, all three sides stay "".
                if (trigStr.isSin())
                {
                    // Sine and cosine lie in [-1, 1], so for example sin(x) = 3/2 (val 1.5) ends
                    // with a single No Solution step.
                    if (Math.Abs(val) > 1)
                    {
                        steps.add("No Solution", "The value of #" + trigStr.type + "# can never be greater than #1#.",
                            "", "", false, false, false, false, "", 1);
                        return steps;
                    }
                   
                    // sin = opp/hyp, so the numerator is opp and the denominator hyp; adj stays ""
                    // and is found below.
                    opp = sign; hyp = rightSide;
                    trigFunc = new Sin(x, true); baseFormula = new Fraction(new WordLiteral("opp"), new WordLiteral("hyp"));
                }
                else if (trigStr.isCos())
                {
                    if (Math.Abs(val) > 1)
                    {
                        steps.add("No Solution", "The value of #" + trigStr.type + "# can never be greater than #1#.",
                            "", "", false, false, false, false, "", 1);
                        return steps;
                    }
                    adj = sign; hyp = rightSide;
                    trigFunc = new Cos(x, true); baseFormula = new Fraction(new WordLiteral("adj"), new WordLiteral("hyp"));
                }
                else if (trigStr.isTan())
                {
                    // tan = opp/adj, and hyp stays "". The quadrant signs both legs: with sign "3"
                    // and rightSide "4", quadrant 3 gives opp "-3" and adj "-4", and quadrant 2
                    // gives opp "3" and adj "-4".
                    trigFunc = new Tan(x, true); baseFormula = new Fraction(new WordLiteral("opp"), new WordLiteral("adj"));
                    if (quad == "3") { opp = "-" + sign; adj = "-" + rightSide; }
                    else if (quad == "2") { opp = sign; adj = "-" + rightSide; }
                    else if (quad == "4") { opp = "-" + sign; adj = rightSide; }
                    else { opp = sign; adj = rightSide; }
                }
                else if (trigStr.isCot())
                {
                    // cot = adj/opp, so the roles are swapped from tan: the denominator becomes
                    // opp and the numerator adj, with the same quadrant signs.
                    trigFunc = new Cot(x, true); baseFormula = new Fraction(new WordLiteral("adj"), new WordLiteral("opp"));
                    if (quad == "3") { opp = "-" + rightSide; adj = "-" + sign; }
                    else if (quad == "2") { opp = rightSide; adj = "-" + sign; }
                    else if (quad == "4") { opp = "-" + rightSide; adj = sign; }
                    else { opp = rightSide; adj = sign; }
                }
                else if (trigStr.isCsc())
                {
                    // Cosecant and secant are reciprocals of sine and cosine, so any |val| below 1
                    // has no solution. For example, csc(x) = 1/2 is rejected.
                    if (Math.Abs(val) < 1)
                    {
                        steps.add("No Solution", "The value of #" + trigStr.type + "# can never be less than #1#.",
                            "", "", false, false, false, false, "", 1);
                        return steps;
                    }
                    trigFunc = new Csc(x, true); baseFormula = new Fraction(new WordLiteral("hyp"), new WordLiteral("opp"));
                    // csc = hyp/opp, so the numerator gives hyp and the denominator gives opp. opp
                    // takes its sign from val rather than from the quadrant, since hyp stays
                    // unsigned.
                    opp = val < 0 ? "-" + rightSide : rightSide; hyp = sign;
                }
                else if (trigStr.isSec())
                {
                    if (Math.Abs(val) < 1)
                    {
                        steps.add("No Solution", "The value of #" + trigStr.type + "# can never be less than #1#.",
                            "", "", false, false, false, false, "", 1);
                        return steps;
                    }
                    trigFunc = new Sec(x, true); baseFormula = new Fraction(new WordLiteral("hyp"), new WordLiteral("adj"));
                    // sec = hyp/adj; adj takes a minus sign exactly when val is negative, and opp
                    // is left "" for the Pythagorean step.
                    adj = val < 0 ? "-" + rightSide : rightSide; hyp = sign;
                }
                

                // Without the initial trig steps, the definition of the given function is shown
                // here. With them, it is shown later inside the "Find the value" group.
                if (!showInitialTrig)
                {
                    steps.Add(new ProbStep
                    {
                        new Explanation("Use the definition of " + trigStr.typeName + 
                            " to find the known sides of the unit circle right triangle. The quadrant determines the sign on each of the values."),
                        new Explanation("{0}", new Equality(trigFunc, baseFormula))
                    });
                }

                StepReplacer f = new StepReplacer();
                StepHolder otherStep = null;

                // Exactly one of the sides should still be "" at this point. hyp is tested first,
                // then opp, then adj. In each branch the missing side is replaced by its
                // simplified value, so all three are filled afterwards.
                if (hyp == "") //hyp value;
                {
                    // radical holds the string form of the sum. It is the value still held if no
                    // ratio is built in the getOnlyFunc loop.
                    radical = "(" + opp + ")^2^+(" + adj + ")^2^";
                    // startPoly is set to "hyp=" only while these hypotenuse steps are added and
                    // is cleared afterwards, so the next group starts without it.
                    steps.startPoly = "hyp=";

                    // tot is the symbolic formula sqrt(opp^2+adj^2), shown for explanation.
                    // totalAns is the same shape with the numeric side strings parsed in. For opp
                    // "-3" and adj "-4", it simplifies to 5.
                    Node tot = new Radical(2, new Addition(
                        new Exponentiation(new WordLiteral("opp"), 2, false), new Exponentiation(new WordLiteral("adj"), 2, false), true));
                    Node totalAns = new Radical(2, new Addition(
                        new Exponentiation(SolverParser.MakeNode(opp), 2, true), 
                        new Exponentiation(SolverParser.MakeNode(adj), 2, true), true));
                    // The hypotenuse is never negated, because it is a length and stays positive
                    // in every quadrant.
                    Node simpl = totalAns.Simplify();

                    steps.Add(new ProbStep
                    {
                        new Explanation("Find the hypotenuse of the unit circle triangle. Since the opposite and adjacent"
                            + " sides are known, use the Pythagorean theorem to find the remaining side."),
                        new Explanation("{0}", new Equality(new WordLiteral("hyp"), tot))
                    });
                    steps.Add(new ProbStep
                    {
                        new Explanation("Replace the known values in the equation."),
                        new Explanation("{0}", new Equality(new WordLiteral("hyp"), totalAns))
                    });
                   
                    StepHolder step = simpl.ToStepHolder();
                    // hyp now holds the simplified solver string, which the ratio strings and
                    // OtherTrigVals read below.
                    steps.merge(step, "Simplify inside the radical."); hyp = simpl.ToSolverFormat();
                    steps.startPoly = "";
                }
                else if (opp == "") //opp value;
                {
                    // opp is found from sqrt(hyp^2 - adj^2), with the adjacent square negated
                    // inside the Addition so that it subtracts.
                    radical = "(" + hyp + ")^2^-(" + adj + ")^2^";
                 
                    steps.startPoly = "opp=";

                    Node tot = new Radical(2, new Addition(
                        new Exponentiation(new WordLiteral("hyp"), 2, false), new Exponentiation(new WordLiteral("adj"), 2, false).Negate(), true));
                    Node totalAns = new Radical(2, new Addition(
                        new Exponentiation(SolverParser.MakeNode(hyp), 2, true), 
                        new Exponentiation(SolverParser.MakeNode(adj), 2, true).Negate(), true));

                    // Quadrants 3 and 4 lie below the x-axis, where the opposite side is negative.
                    // Both the displayed formula and the value are negated before simplifying, so
                    // the simplified opp carries the sign. For example, cos(x) = 3/5 in quadrant 4
                    // gives opp = -4.
                    if (quad == "3" || quad == "4")
                    {
                        tot = tot.Negate(); totalAns = totalAns.Negate();
                    }
                    
                    Node simpl = totalAns.Simplify();

                    steps.Add(new ProbStep
                    {
                        new Explanation("Find the opposite side of the unit circle triangle. Since the adjacent"
                            + " side and hypotenuse are known, use the Pythagorean theorem to find the remaining side."),
                        new Explanation("{0}", new Equality(new WordLiteral("opp"), tot))
                    });
                    steps.Add(new ProbStep
                    {
                        new Explanation("Replace the known values in the equation."),
                        new Explanation("{0}", new Equality(new WordLiteral("opp"), totalAns))
                    });
                   
                    StepHolder step = simpl.ToStepHolder();
                    steps.merge(step, "Simplify inside the radical."); opp = simpl.ToSolverFormat();
                    steps.startPoly = "";
                }
                else if (adj == "") //adj value;
                {
                    // adj is found from sqrt(hyp^2 - opp^2). This branch is reached for sin, and
                    // for csc, where both hyp and opp are set.
                    radical = "(" + hyp + ")^2^-(" + opp + ")^2^";
                  
                    steps.startPoly = "adj=";

                    Node tot = new Radical(2, new Addition(
                        new Exponentiation(new WordLiteral("hyp"), 2, false), new Exponentiation(new WordLiteral("opp"), 2, false).Negate(), true));
                    Node totalAns = new Radical(2, new Addition(
                        new Exponentiation(SolverParser.MakeNode(hyp), 2, true), 
                        new Exponentiation(SolverParser.MakeNode(opp), 2, true).Negate(), true));

                    // Quadrants 2 and 3 lie left of the y-axis, so the adjacent side is negated
                    // there. For example, sin(x) = 3/5 in quadrant 2 gives adj = -4.
                    if (quad == "2" || quad == "3")
                    {
                        tot = tot.Negate(); totalAns = totalAns.Negate();
                    }
                    
                    Node simpl = totalAns.Simplify();

                    steps.Add(new ProbStep
                    {
                        new Explanation("Find the adjacent side of the unit circle triangle. Since the hypotenuse"
                            + " and opposite sides are known, use the Pythagorean theorem to find the remaining side."),
                        new Explanation("{0}", new Equality(new WordLiteral("adj"), tot))
                    });
                    steps.Add(new ProbStep
                    {
                        new Explanation("Replace the known values in the equation."),
                        new Explanation("{0}", new Equality(new WordLiteral("adj"), totalAns))
                    });
                   
                    StepHolder step = simpl.ToStepHolder();
                    steps.merge(step, "Simplify inside the radical."); adj = simpl.ToSolverFormat();
                    steps.startPoly = "";
                }

                // The initial-trig group runs after the sides are known. It shows the definition,
                // substitutes the equation and simplifies its right side in a separate holder,
                // which is merged under one heading.
                if (showInitialTrig)
                {
                    StepHolder tempSteps = new StepHolder();
                    tempSteps.startPoly = trigFunc.ToSolverFormat();
                    tempSteps.Add(new ProbStep {
                        new Explanation("Use the definition of " + trigStr.typeName + " to find the value of {0}.", trigStr.str),
                        new Explanation("{0}", baseFormula)
                    });
                    tempSteps.add(CEqTxt.str, "Substitute in the known values.");
                    // From here on the prefix is the original left side and equal sign, so the
                    // simplified right side is shown as part of the equation.
                    tempSteps.startPoly = CEqTxt.LeftSide + CEqTxt.Equal;
                    tempSteps.merge(new PolyOper(CEqTxt.RightSide.str,ProbInfo).simplify());
                    // CEqTxt is replaced by the equation from the last simplified step. trigStr, x
                    // and val were read earlier and keep the old values, but the OtherTrigVals
                    // call below reads this new right side.
                    CEqTxt = new Solver.Equations.EquationStr(tempSteps.last);

                    steps.merge(tempSteps, "Find the value of " + trigStr.typeName + ".");
                }

                // getOnlyFunc is a comma-separated list of functions to find. When it is empty,
                // control goes to the else branch, which passes adj, opp, hyp and the current
                // right side to TrigTermOper.OtherTrigVals.
                if (getOnlyFunc != "")
                {
                    string[] arr = getOnlyFunc.Split(',');

                    foreach (string var in arr)
                    {
                        // Each listed name is parsed separately. The matching branch shows that
                        // function's definition and sets radical to its ratio of the known side
                        // strings, for example "(opp)/(hyp)" for sine.
                        TrigTermStr tempTrig = new TrigTermStr(var);

                        if (tempTrig.isSin())
                        {//sin=opp/hyp
                            trigFunc = new Sin(x, true); baseFormula = new Fraction(new WordLiteral("opp"), new WordLiteral("hyp"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of sine to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + opp + ")/(" + hyp + ")";
                        }
                        else if (tempTrig.isCos())
                        {//cos=adj/hyp
                            trigFunc = new Cos(x, true); baseFormula = new Fraction(new WordLiteral("adj"), new WordLiteral("hyp"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of cosine to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + adj + ")/(" + hyp + ")";
                        }
                        else if (tempTrig.isTan())
                        {//tan=opp/adj
                            trigFunc = new Tan(x, true); baseFormula = new Fraction(new WordLiteral("opp"), new WordLiteral("adj"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of tangent to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + opp + ")/(" + adj + ")";
                        }
                        else if (tempTrig.isCot())
                        {//cot=adj/opp
                            trigFunc = new Cot(x, true); baseFormula = new Fraction(new WordLiteral("adj"), new WordLiteral("opp"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of cotangent to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + adj + ")/(" + opp + ")";
                        }
                        else if (tempTrig.isSec())
                        {//sec=hyp/adj
                            trigFunc = new Sec(x, true); baseFormula = new Fraction(new WordLiteral("hyp"), new WordLiteral("adj"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of secant to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + hyp + ")/(" + adj + ")";
                        }
                        else if (tempTrig.isCsc())
                        {//csc=hyp/opp
                            trigFunc = new Csc(x, true); baseFormula = new Fraction(new WordLiteral("hyp"), new WordLiteral("opp"));
                            steps.Add(new ProbStep
                            {
                                new Explanation("Use the definition of cosecant to find the value of {0}.", trigFunc),
                                new Explanation("{0}", new Equality(trigFunc, baseFormula))
                            });
                            radical = "(" + hyp + ")/(" + opp + ")";
                        }

                        // The ratio is substituted and simplified by PolyOper, and the
                        // simplification is grouped under "Simplify the right side." radical is
                        // not cleared between names, so it still holds the previous value if a
                        // name matches no branch.
                        if (radical != "")
                        {
                            steps.startPoly = trigFunc.ToSolverFormat() + "=";
                            steps.add(radical, "Substitute in the known values.");
                            otherStep = new PolyOper(radical,ProbInfo).simplify();
                            otherStep.CreateMoreSteps("Simplify the right side.");
                            steps.merge(otherStep);
                        }

                        // The evaluation of funcToEvaluate below runs once for each name in the
                        // list.
                        steps.startPoly = "";
                        TrigTermStr temp = new TrigTermStr(funcToEvaluate);
                        // temp2 is the first variable of the inside with constants removed. The
                        // test below goes ahead only when the inside is a single term that is not
                        // just that bare variable, so "sin(x)" is skipped while a nested inside
                        // such as a trig term is expanded.
                        string temp2 = (temp.inside.getVarNoConstants(0)); //if the inside is trig and is 1 term (ex: sin(sin+1))

                        if (temp.inside.numberOfTerms == 1 && temp.inside.replaceFrontPlus() != temp2)
                        {
                            //find the value that will go inside the function sin(find value to put here);

                            StepHolder insideStepHolder = new StepHolder();
                            // The whole funcToEvaluate expression is simplified with
                            // NoDoubleTriple set to false. An empty last result means it could not
                            // be expanded.
                            insideStepHolder.merge(new PolyOper(temp.str,ProbInfo){ NoDoubleTriple = false }.simplify());

                            if (insideStepHolder.last == "")
                            {
                                steps.add("Can't find " + temp.str, "Can't expand and find #" +
                                    temp.str + "#.", "", "", false, false, false, false, "", 1);
                                // The failure is recorded as its own step and the loop goes on to
                                // the next name, so one failure does not stop the others.
                                continue; //can't be solved so the expression will be printed
                            }


                            insideStepHolder.CreateMoreSteps("Expand #" + temp.str + "# to #" + insideStepHolder.last + "#.");
                            steps.merge(insideStepHolder);

                            // Trig terms in this string format are written as "@name(...)&".
                            // Replacing "&@" with "&*@" makes the product of two adjacent trig
                            // terms explicit before the expansion is parsed as an equation.
                            EquationStr statement = new EquationStr(steps.last.Replace("&@", "&*@"));
                            string right = statement.RightSide.str;

                            // Each function found on the expanded right side is replaced by its
                            // side ratio, with the argument taken from the original equation. The
                            // checks are separate ifs, so several substitutions can apply one
                            // after another to the same right string.
                            if (statement.RightSide.hasSin)
                            {
                                string result0 = "@sin(" + trigStr.inside + ")&";
                                string result = "(" + opp + ")/(" + hyp + ")";

                                steps.add(result0 + "=" + result, "Use the definition of #sin# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");

                                // evaluateTrigPoly substitutes the definition into the current
                                // right string, and the result becomes the input for the next
                                // check.
                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0+ "=" + result));
                            }

                            if (statement.RightSide.hasCos)
                            {
                                string result0 = "@cos(" + trigStr.inside + ")&";
                                string result = "(" + adj + ")/(" + hyp + ")";
                                steps.add(result0 + "=" + result, "Use the definition of #cos# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");

                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0 + "=" + result));
                            }

                            // tan uses opp/adj, so this substitution reads both legs and not the
                            // hypotenuse.
                            if (statement.RightSide.hasTan)
                            {
                                string result0 = "@tan(" + trigStr.inside + ")&";
                                string result = "(" + opp + ")/(" + adj + ")";
                                steps.add(result0 + "=" + result, "Use the definition of #tan# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");
                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0 + "=" + result));
                            }
                            if (statement.RightSide.hasCot)
                            {
                                string result0 = "@cot(" + trigStr.inside + ")&";
                                string result = "(" + adj + ")/(" + opp + ")";
                                steps.add(result0 + "=" + result, "Use the definition of #cot# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");
                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0 + "=" + result));
                            }

                            // sec and csc use hyp over one leg, matching the ratios built in the
                            // getOnlyFunc loop.
                            if (statement.RightSide.hasSec)
                            {
                                string result0 = "@sec(" + trigStr.inside + ")&";
                                string result = "(" + hyp + ")/(" + adj + ")";
                                steps.add(result0 + "=" + result, "Use the definition of #sec# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");

                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0 + "=" + result));
                            }
                            // Entered when the right side has csc.
                            if (statement.RightSide.hasCsc)
                            {
                                string result0 = "@csc(" + trigStr.inside + ")&";
                                string result = "(" + hyp + ")/(" + opp + ")";
                                steps.add(result0 + "=" + result, "Use the definition of #csc# to find the value of #" + result0 + "#. In " +
                                    "this case, #" + result0 + "=" + result + "#.");

                                right = new TrigPolyOper(ProbInfo).evaluateTrigPoly(right, new EquationStr(result0 + "=" + result));
                            }

                            // replaceStepHolder collects the evaluation steps of the substituted
                            // expression.
                            StepHolder replaceStepHolder = new StepHolder();
                            // A backslash in the substituted string is evaluated twice, once with
                            // every backslash as "-" and once as "+". This gives two candidate
                            // values.
                            if (right.Contains("\\"))
                            {
                                replaceStepHolder.merge(new PolyOper(right.Replace("\\", "-"),ProbInfo).simplify());
                                // val1 must be read before the second merge, because that merge
                                // replaces last with the "+" result.
                                string val1 = replaceStepHolder.last;
                                replaceStepHolder.merge(new PolyOper(right.Replace("\\", "+"), ProbInfo).simplify());
                                string val2 = replaceStepHolder.last;

                                steps.startPoly = funcToEvaluate + "=";
                                steps.add(right, "Substitute the values into #" + insideStepHolder.last + "# to get #" + right + "#.");
                                // Both candidates are listed together as "val1,val2" before they
                                // are filtered for real values.
                                steps.add(val1 + "," + val2, "Evaluate #" + right + "# to find #" + funcToEvaluate + "#.");

                                // A candidate containing "i" is treated as non-real. If both
                                // contain it, the result is no real solutions. If only one does, a
                                // further step names the other as the real solution. If neither
                                // does, the listed pair stands.
                                if (val1.Contains("i") && val2.Contains("i"))
                                {
                                    steps.startPoly = "";
                                    steps.add("No real solutions", "There is no real solution for #" + funcToEvaluate + "#.");
                                }
                                else if (val1.Contains("i"))
                                {
                                    steps.add(val2, "Substitute the values into #" + insideStepHolder.last + "# to get #" + right + "# and then evaluate. The real solution is #" + val2 + "#.");
                                }
                                else if (val2.Contains("i"))
                                {
                                    steps.add(val1, "Substitute the values into #" + insideStepHolder.last + "# to get #" + right + "# and then evaluate. The real solution is #" + val1 + "#.");
                                }
                            }
                            else
                            {
                                // Without a backslash there is a single value: it is simplified
                                // once, grouped under an "Evaluate" heading and merged after the
                                // substitution step.
                                replaceStepHolder.merge(new PolyOper(right,ProbInfo).simplify());

                                steps.startPoly = funcToEvaluate + "=";
                                steps.add(right, "Substitute the values into #" + insideStepHolder.last + "# to get #" + right + "#.");

                                replaceStepHolder.CreateMoreSteps("Evaluate #" + right + "# to find #" + funcToEvaluate + "#.");

                                steps.merge(replaceStepHolder);
                                steps.startPoly = "";

                                // An "i" in the final simplified value is reported as no real
                                // solution, and the simplified value stays in the steps above it.
                                if (replaceStepHolder.last.Contains("i"))
                                {
                                    steps.add("No real solutions", "There is no real solution for #" + funcToEvaluate + "#.");
                                }
                            }
                        }
                    }
                }
                else
                {
                    //do all trig vals that isn't given
                    steps.merge(new TrigTermOper(trigStr.str,ProbInfo).OtherTrigVals(adj, opp, hyp, CEqTxt.RightSide.str));
                }
            }
            // When either side has more than one term, only the merged RemoveOppAngle steps are
            // returned.
            return steps;
        }

        /// <summary>
        /// Solves for all the other trig functions that aren't given in the equation.
        /// </summary>
        /// <param name="quad"> The quadrant of the triangle.</param>
        public StepHolder OtherTrigs(string quad)
        {
            // Passing empty getOnlyFunc and funcToEvaluate sends the full method to OtherTrigVals,
            // so every function that was not given is computed, without the initial trig steps.
            return OtherTrigs(quad, "", "", false);
        }

        /// <summary>
        /// Solves for all the other trig functions that aren't given in the equation.
        /// </summary>
        /// <param name="quad"> The quadrant of the triangle.</param>
        /// <param name="showInitialTrig"> Should the initial step by step of calculating sin(x), cos(x), tan(x) be shown?</param>
        public StepHolder OtherTrigs(string quad, bool showInitialTrig)
        {
            // Same as the single-argument overload, except that the caller chooses whether the
            // initial "Find the value" group is shown and whether CEqTxt is replaced by its
            // simplified form before OtherTrigVals runs.
            return OtherTrigs(quad, "", "", showInitialTrig);
        }
    }
}
