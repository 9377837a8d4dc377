/*
 * Turns a single rational expression into step-by-step worked solutions: partial fraction
 * decomposition, multiplying out or factoring the numerator and denominator, a staged
 * simplification pipeline, and small reductions such as cross-reducing product pieces. Nearly
 * every method reads and then reassigns the shared cExprTxt, so a later call sees the expression
 * left by an earlier one, and call order changes results. Steps are collected in StepHolder
 * objects. Setting startPoly and endPoly before a merge wraps each merged step in surrounding
 * text, so a step worked out on just the numerator or denominator is displayed as the whole
 * expression.
 */
using System;
using System.Collections;
using Solver.Core;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Solver2.Explanations;

namespace Solver
{
    internal partial class CompoundExprOper : CompoundRadicalPolyOper, IOperations
    {
        /// <summary>
        /// Builds the full decomposition trace. It factors, divides first when the numerator's
        /// order is not lower, writes a template with unknown coefficients, multiplies through by
        /// the denominator, equates coefficients power by power, solves that system by
        /// substitution, and substitutes the solved values back into the template. It returns early
        /// when the denominator is already linear or when factoring leaves several terms or a
        /// radical. When no coefficient equations result, an empty holder replaces all the
        /// collected steps.
        /// </summary>
        public StepHolder partialFractions()
        {
            StepHolder partialFractionsSteps = new StepHolder();
            string varToUse = "";
            string newExolder = "";
            // letsToUse holds the current unknown as one uppercase letter computed from A plus an
            // offset, giving A, B, C and so on.
            string letsToUse = "";
            // The offset used for the next letter; after the template is built it is also the
            // upper bound for the letter loops and the number of coefficient equations tried.
            int numVarsCreated = 0;
            string newExpression = "";
            string newExpressionOrig = "";

            // A fraction whose denominator is already linear needs no split, so the expression is
            // shown unchanged and nothing else runs.
            if ((cExprTxt.IsFraction && cExprTxt.denominator.IsLinear))
            {
                partialFractionsSteps.Add(new ProbStep
                {
                    new Explanation("The denominator is already split into linear factors."),
                    new Explanation("{0}", cExprTxt.str)
                });
                return partialFractionsSteps;
            }

            // Factoring runs first so the denominator's factors are available for the template.
            partialFractionsSteps.merge(factor(), "Factor the fraction.");

            // A sum of several terms, or any radical, is outside what the template below handles,
            // so the factoring steps alone are returned.
            if ((partialFractionsSteps.toPolyStr().numberOfTerms > 1 || cExprTxt.hasRadical))
            {
                return partialFractionsSteps;
            }

            if ((cExprTxt.IsFraction))
            {
                // Unless exactly one non-constant variable exists, varToUse stays empty, and every
                // order lookup, template term and coefficient match below then uses an empty
                // variable name.
                if ((cExprTxt.VarListNoConstantsA().Count == 1))
                {
                    varToUse = cExprTxt.getVar(0);
                }
                // Orders come back as strings. Each side is simplified first, falling back to its
                // original text when simplify produces no step, so the order is read from the
                // collected form.
                string numVar = new CompoundFactorStr(new Core.PolyOper(cExprTxt.numerator.str, probInfo).simplify(false).lastOrOriginal(cExprTxt.numerator.str)).get_order(varToUse);
                string denVar = new CompoundFactorStr(new Core.PolyOper(cExprTxt.denominator.str, probInfo).simplify(false).lastOrOriginal(cExprTxt.denominator.str)).get_order(varToUse);
                // For example, x^3 over x^2-1 has orders 3 and 2, so division runs. Over the same
                // denominator, x+1 has order 1, below 2, so it goes to the factoring branch.
                if ((double.Parse(numVar) >= double.Parse(denVar)))
                {
                    // When the numerator's order is not lower, polynomial division runs first;
                    // only the remainder fraction is split, and the polynomial part is put back in
                    // front afterwards.
                    partialFractionsSteps.merge(polyDiv());
                    // An empty last step means division added nothing, and the general template
                    // setup below runs on cExprTxt as it stands.
                    if (partialFractionsSteps.last != "")
                    {
                        PolyStr quotient = new PolyStr(partialFractionsSteps.last);
                        // A quotient of a single term has no separate polynomial part, so control
                        // also falls through to the template setup.
                        if (quotient.numberOfTerms > 1)
                        {
                            string remainder = "";
                            string polynomialPart = "";
                            foreach (ExprStr quotientTerm in quotient.getExprAll())
                            {
                                // The quotient term whose id is the last index is taken as the
                                // remainder fraction, and all earlier terms are concatenated as
                                // the polynomial part. For x^3/(x^2-1), dividing gives x plus
                                // x/(x^2-1): the fraction is the remainder and x is the polynomial
                                // part.
                                if ((quotientTerm.id == quotient.numberOfTerms - 1))
                                {
                                    remainder = quotientTerm.str;
                                }
                                else
                                {
                                    polynomialPart = polynomialPart + quotientTerm.str;
                                }
                            }
                            partialFractionsSteps.merge(new CompoundExprOper(remainder, probInfo).partialFractions());
                            partialFractionsSteps.add(polynomialPart + partialFractionsSteps.last, "Combine the result of the division with the partial fraction expansion to find the final result.");
                            return partialFractionsSteps;
                        }
                    }
                }
                else
                {
                    // Numerator and denominator are factored separately so that getFactors below
                    // sees the denominator's factors. cExprTxt is rebuilt from the final merged
                    // step so the template is based on the fully factored form.
                    partialFractionsSteps.merge(factorNumDen(true), "Complete the factoring.");
                    if (partialFractionsSteps.last != "")
                    {
                        cExprTxt = new CompoundExprStr(partialFractionsSteps.last);
                    }
                }
                // Running maximum of a factor's order minus one across all factors processed so
                // far. It is never reset per factor and feeds only the explanation text.
                int higgestDenPower = 0;
                Explanation to = new Explanation("");
                // Set when a factor needs a numerator term containing the variable, which happens
                // when its order is two or more. It picks which explanation is shown for that
                // factor.
                bool isSimpSoMultiXneeded = false;
                numVarsCreated = 0;
                // A leading monomial such as x^2 in x^2(x+1) is not among getFactors, so each of
                // its powers first gets its own fraction with a single letter as numerator.
                if ((!cExprTxt.denominator.frontTerm.isOne))
                {
                    MonomialStr denomFront = new MonomialStr(new Core.PolyOper(cExprTxt.denominator.frontTerm.str, probInfo).simplify(false).lastOrOriginal(cExprTxt.denominator.frontTerm.str));
                    string frontVar = denomFront.getVar(0);
                    // Counts down from the front term's power. For x^2 this appends +A/x^+2^ and
                    // then +B/x^+1^, using two letters.
                    for (int frontPower = int.Parse(denomFront.getPower(frontVar, 1).str); frontPower >= 1; frontPower--)
                    {
                        letsToUse = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + numVarsCreated));
                        newExpression = newExpression + "+" + letsToUse;
                        newExolder = newExolder + "+" + letsToUse;
                        numVarsCreated++;
                        newExpression = newExpression + "/" + frontVar + "^+" + frontPower + "^";
                    }
                }
                // A factor raised to power p contributes p fractions, one for each power from p
                // down to 1.
                foreach (FactorStr denomFactor in cExprTxt.denominator.getFactors())
                {
                    // For a factor at power 2 this runs twice: first the fraction over factorOnly
                    // raised to 2, then the fraction over factorOnly alone.
                    for (int factorPower = int.Parse(denomFactor.power.str); factorPower >= 1; factorPower--)
                    {
                        isSimpSoMultiXneeded = false;
                        newExpression = newExpression + "+(";
                        // A factor of order k gets a numerator with k unknowns, one per variable
                        // power from k-1 down to 0. For x^2+1 that numerator is +Ax+B.
                        int factorOrder = int.Parse(denomFactor.insideParen.get_order(varToUse));
                        if ((factorOrder - 1 > higgestDenPower))
                        {
                            higgestDenPower = factorOrder - 1;
                        }
                        for (int termPower = factorOrder; termPower >= 1; termPower--)
                        {
                            letsToUse = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + numVarsCreated));
                            // The letter E is never handed out here: when the next letter would be
                            // E, the counter moves past it. Loops that later walk 0 to
                            // numVarsCreated-1 still visit E's index. The front-term loop above
                            // does not skip E.
                            if ((letsToUse == "E"))
                            {
                                numVarsCreated++;
                                letsToUse = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + numVarsCreated));
                            }
                            // termPower - 1 is the variable's exponent in this numerator term. A
                            // value of 0 gives a bare letter, 1 gives the letter times the
                            // variable, and higher values use the ^+n^ power form.
                            if ((termPower - 1 == 0))
                            {
                                newExpression = newExpression + "+" + letsToUse;
                                newExolder = newExolder + "+" + letsToUse;
                            }
                            else if ((termPower - 1 == 1))
                            {
                                isSimpSoMultiXneeded = true;
                                newExpression = newExpression + "+" + letsToUse + varToUse;
                                newExolder = newExolder + "+" + letsToUse + varToUse;
                            }
                            else
                            {
                                isSimpSoMultiXneeded = true;
                                newExpression = newExpression + "+" + letsToUse + varToUse + "^+" + Convert.ToString(termPower - 1) + "^";
                                newExolder = newExolder + "+" + letsToUse + varToUse + "^+" + Convert.ToString(termPower - 1) + "^";
                            }
                            numVarsCreated++;
                        }
                        // Power 1 omits the exponent, so the denominator reads as the plain
                        // factor.
                        if ((factorPower != 1))
                        {
                            newExpression = newExpression + ")/" + denomFactor.factorOnly + "^+" + factorPower + "^";
                        }
                        else
                        {
                            newExpression = newExpression + ")/" + denomFactor.factorOnly;
                        }
                        if (isSimpSoMultiXneeded)
                        {
                            // The count shown is higgestDenPower + 1, which is the largest factor
                            // order seen so far, not necessarily this factor's order.
                            to = new Explanation("For each factor in the denominator, create a new fraction using the factor as the denominator, and an unknown value as the numerator. Since the factor is " + AlgStr.addNumberSuffix(higgestDenPower + 1) + " order, {0} terms are required in the numerator. The number of terms required in the numerator is always equal to the order of the factor in the denominator.", higgestDenPower + 1);
                        }
                        else
                        {
                            to = new Explanation("For each factor in the denominator, create a new fraction using the factor as the denominator, and an unknown value as the numerator. Since the factor in the denominator is linear, put a single variable in its place ({0}).", letsToUse);
                        }
                        // One explanation step is added per generated fraction group, each showing
                        // the template built so far.
                        partialFractionsSteps.Add(new ProbStep {to, new Explanation("{0}", newExpression)});
                    }
                }
                // The finished template is kept unchanged for substituting the solved coefficients
                // at the end and for restating it just before that.
                newExpressionOrig = newExpression;
                string newProb = null;
                CompoundPolyStr newprobP = new CompoundPolyStr(newExpression);
                // Builds numerator times denominator over denominator on the left, and on the
                // right each template fraction's numerator times the original denominator over its
                // own denominator, so cancelling leaves polynomials. A front term other than one
                // puts the denominator in parentheses so it is multiplied as a whole.
                if ((cExprTxt.denominator.frontTerm.isOne))
                {
                    newProb = cExprTxt.numerator.str + cExprTxt.denominator.str + "/" + cExprTxt.denominator.str + "=";
                }
                else
                {
                    newProb = cExprTxt.numerator.str + "(" + cExprTxt.denominator.str + ")/" + "(" + cExprTxt.denominator.str + ")=";
                }
                string otherB = cExprTxt.denominator.str;
                foreach (CompoundExprStr fraction in newprobP.getExprAll())
                {
                    if ((cExprTxt.denominator.frontTerm.isOne))
                    {
                        newProb = newProb + "" + fraction.numerator.str + otherB + "/" + fraction.denominator.str;
                    }
                    else
                    {
                        newProb = newProb + "" + fraction.numerator.str + "(" + otherB + ")/" + fraction.denominator.str;
                    }
                }
                partialFractionsSteps.add(newProb, "Multiply each fraction in the equation by the denominator of the original expression.  In this case, the denominator is #" + cExprTxt.denominator.str + "#.");
                EquationStr newProbeq = new EquationStr(newProb);
                string crossoutLine = "";
                StepHolder termSteps = null;
                string reducedLine = "";
                // Each term is simplified on its own. A term with a recorded crossout adds its
                // crossout display to one line and its reduced result to the other; a term that
                // does not reduce is copied unchanged into both lines.
                foreach (CompoundExprStr term in newProbeq.LeftSide.getExprAll())
                {
                    termSteps = new CompoundExprOper(term.str, probInfo).simplify();
                    if ((termSteps.saveCrossoutStep != ""))
                    {
                        crossoutLine = crossoutLine + termSteps.saveCrossoutStep;
                        reducedLine = reducedLine + termSteps.last;
                    }
                    else
                    {
                        crossoutLine = crossoutLine + term.str;
                        reducedLine = reducedLine + term.str;
                    }
                }
                crossoutLine = crossoutLine + "=";
                reducedLine = reducedLine + "=";
                // The right side gets the same handling, after = has been appended to both lines.
                foreach (CompoundExprStr term in newProbeq.RightSide.getExprAll())
                {
                    termSteps = new CompoundExprOper(term.str, probInfo).simplify();
                    if ((termSteps.saveCrossoutStep != ""))
                    {
                        crossoutLine = crossoutLine + termSteps.saveCrossoutStep;
                        reducedLine = reducedLine + termSteps.last;
                    }
                    else
                    {
                        crossoutLine = crossoutLine + term.str;
                        reducedLine = reducedLine + term.str;
                    }
                }
                partialFractionsSteps.add(crossoutLine, "Cancel all common factors from each expression.");
                partialFractionsSteps.add(reducedLine, "Reduce each expression by removing all common factors.");
                // The reduced line is parsed again so each side can be expanded separately.
                newProbeq = new EquationStr(reducedLine);
                // ForceArrange is set on both sides so the expanded results are arranged before
                // the coefficients are read by power below.
                StepHolder leftSteps = new PolyOper(newProbeq.LeftSide.str, probInfo) { ForceArrange = true }.simplify(false);
                StepHolder rightSteps = new PolyOper(newProbeq.RightSide.str, probInfo) { ForceArrange = true }.simplify(false);
                // After expansion a product can come out with the variable ahead of the letter, as
                // xA or x^+3^A. These are rewritten as Ax and Ax^+3^ for every letter index used.
                // Only powers 2 through 10 are covered, so a term with a higher power keeps its
                // original order.
                for (int letterIndex = 0; letterIndex < numVarsCreated; letterIndex++)
                {
                    letsToUse = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + letterIndex));
                    leftSteps.replaceVarWithValue(varToUse + letsToUse, letsToUse + varToUse);
                    for (int power = 2; power <= 10; power++)
                    {
                        leftSteps.replaceVarWithValue(varToUse + "^+" + Convert.ToString(power) + "^" + letsToUse, letsToUse + varToUse + "^+" + Convert.ToString(power) + "^");
                    }
                }
                for (int letterIndex = 0; letterIndex < numVarsCreated; letterIndex++)
                {
                    letsToUse = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("A")) + letterIndex));
                    rightSteps.replaceVarWithValue(varToUse + letsToUse, letsToUse + varToUse);
                    for (int power = 2; power <= 10; power++)
                    {
                        rightSteps.replaceVarWithValue(varToUse + "^+" + Convert.ToString(power) + "^" + letsToUse, letsToUse + varToUse + "^+" + Convert.ToString(power) + "^");
                    }
                }
                // When left-side simplification produced no step, the reduced left side is used as
                // it is.
                string simplifiedLeft = "";
                if ((leftSteps.last != ""))
                {
                    simplifiedLeft = leftSteps.last;
                }
                else
                {
                    simplifiedLeft = newProbeq.LeftSide.str;
                }
                // endPoly appends the reduced right side to each left-side step. startPoly then
                // prefixes the simplified left side to each right-side step, so every merged step
                // shows a full equation. endPoly is cleared in between so the right side is not
                // repeated.
                partialFractionsSteps.endPoly = "=" + newProbeq.RightSide.str;
                partialFractionsSteps.merge(leftSteps);
                partialFractionsSteps.startPoly = simplifiedLeft + "=";
                partialFractionsSteps.endPoly = "";
                partialFractionsSteps.merge(rightSteps);
                partialFractionsSteps.CreateMoreSteps(new Explanation("Multiply out each of the expressions on the right side of the equation."));
                // The last step, if there is one, is the expanded equation from which coefficients
                // are collected; otherwise newProbeq keeps the reduced line.
                if ((partialFractionsSteps.last != ""))
                {
                    newProbeq = new EquationStr(partialFractionsSteps.last);
                }
                string system = "";
                ProbStep pss = new ProbStep {new Explanation("Setup the system of equations to find the coefficients of the partial fractions.")};
                // startPoly is cleared so later steps are not prefixed with the left side.
                partialFractionsSteps.startPoly = "";
                // One equation is tried for each power of the variable from numVarsCreated-1 down
                // to 0. For left 3x+5 and right Ax+2A+Bx+B with two letters, power 1 gives an
                // equation equivalent to 3=A+B and power 0 gives one equivalent to 5=2A+B.
                for (int power = numVarsCreated - 1; power >= 0; power--)
                {
                    string equation = "";
                    foreach (CompoundExprStr leftTerm in newProbeq.LeftSide.getExprAll())
                    {
                        ExprStr leftExpr = new ExprStr(leftTerm.str);
                        if (float.Parse(leftExpr.numerator.getPower(varToUse, 1).str) == power)
                        {
                            // Only the last matching left term is kept, because equation is
                            // overwritten rather than added to; right-side matches are added
                            // together.
                            equation = leftTerm.getExprExceptVar(varToUse).addplus();
                        }
                    }
                    // A power missing from the left side still produces an equation, with 0 on its
                    // left, so the right-side coefficients for that power must sum to zero.
                    if ((equation == ""))
                    {
                        equation = "+0";
                    }
                    equation = equation + "=";
                    foreach (CompoundExprStr rightTerm in newProbeq.RightSide.getExprAll())
                    {
                        ExprStr rightExpr = new ExprStr(rightTerm.str);
                        if (float.Parse(rightExpr.numerator.getPower(varToUse, 1).str) == power)
                        {
                            equation = equation + rightTerm.getExprExceptVar(varToUse).addplus();
                        }
                    }
                    string powerText = null;
                    if ((power == 0))
                    {
                        to = new Explanation("Create an equation for the partial fraction variables by equating the coefficients of the terms not containing {0}. For the equation to be equal, the equivalent coefficients on each side of the equation must be equal.", varToUse);
                    }
                    else
                    {
                        if ((power == 1))
                        {
                            powerText = varToUse;
                        }
                        else
                        {
                            powerText = varToUse + "^" + Convert.ToString(power) + "^";
                        }
                        to = new Explanation("Create an equation for the partial fraction variables by equating the coefficients of {0} from each side of the equation. For the equation to be equal, the equivalent coefficients on each side of the equation must be equal.", powerText);
                    }
                    // An equation still ending in = had no right-side term with this power, and it
                    // is dropped rather than added to the system.
                    if ((!equation.EndsWith("=")))
                    {
                        partialFractionsSteps.Add(new ProbStep {to, new Explanation("{0}", equation)});
                        // Equations are joined with commas into the single string that
                        // EquationSystemOper parses.
                        system += (system == "" ? equation : "," + equation);
                        pss.Add(new Explanation("{0}", equation));
                    }
                }
                partialFractionsSteps.Add(pss);
                EquationSystemOper systemOper = new EquationSystemOper(system, probInfo);
                // With no usable equations, an empty holder is returned, dropping every step
                // collected so far.
                if ((system == ""))
                {
                    return new StepHolder();
                }
                // The last solved step is read as a system of equations, each left side naming a
                // letter and each right side giving its value.
                StepHolder systemSteps = systemOper.SolveSubstitution(false);
                systemSteps.CreateMoreSteps("Solve the system of equations.");
                partialFractionsSteps.merge(systemSteps);
                EquationSystemStr solvedSystem = new EquationSystemStr(systemSteps.last);
                CompoundPolyStr newExp = new CompoundPolyStr(newExpressionOrig);
                foreach (EquationStr es in solvedSystem.getAllEq())
                {
                    // removeFrontOper strips the leading sign from the letter so it matches the
                    // template's letters. Each solved value replaces its letter across the whole
                    // template.
                    newExp = new CompoundPolyStr(newExp.Substitute(es.LeftSide.removeFrontOper(), es.RightSide.str, false));
                }
                StepHolder substitutedSteps = new CompoundPolyOper(newExp.str, probInfo).simplifyExpressions(false, false);
                newExolder = "";
                // Fractions whose coefficient solved to zero are left out of the final expression;
                // for example, if B is 0, the B fraction disappears.
                foreach (CompoundExprStr cf in new CompoundPolyStr(substitutedSteps.lastOrOriginal(newExp.str)).getExprAll())
                {
                    if ((!cf.isZero()))
                    {
                        newExolder = newExolder + cf.str;
                    }
                }
                substitutedSteps.add(newExolder, "Remove the zero from the expression.");
                // The template is restated just before the substitution steps so the reader sees
                // which letters are being replaced.
                partialFractionsSteps.add(newExpressionOrig, "The original partial fraction expression contains the variables from the system of equations.");
                substitutedSteps.CreateMoreSteps("Replace each of the partial fraction coefficients with the actual values.");
                partialFractionsSteps.merge(substitutedSteps);
            }
            return partialFractionsSteps;
        }

        /// <summary>
        /// Repeatedly multiplies out the numerator one pass at a time. It stops when the numerator
        /// is a single factor at power one with a front term of one, or when a pass merges nothing.
        /// More than ten passes throws, which bounds the loop if the expression keeps changing.
        /// </summary>
        public StepHolder multiplyOutNumer()
        {
            StepHolder multHold = new StepHolder();
            // The single & evaluates both checks even when the first fails. A numerator with no
            // factors, or an expression that is not a fraction, is left alone.
            if (cExprTxt.numerator.FactorCount > 0 & cExprTxt.IsFraction)
            {
                if ((cExprTxt.numerator.FactorCount >= 2 || cExprTxt.numerator.getFactor(0).power.isNotOne || !cExprTxt.numerator.frontTerm.isOne))
                {
                    int tempNum = 0;
                    do
                    {
                        // cExprTxt is rebuilt from the latest step at the start of each pass, so
                        // the stop check and the next multiplyOutNumerOnce see the current form.
                        if ((multHold.last != ""))
                        {
                            cExprTxt = new CompoundExprStr(multHold.last);
                        }
                        if ((cExprTxt.numerator.FactorCount < 2 && !cExprTxt.numerator.getFactor(0).power.isNotOne && cExprTxt.numerator.frontTerm.isOne))
                        {
                            break;
                        }
                        tempNum++;
                        if ((tempNum > 10))
                        {
                            throw new Exception();
                        }
                    } while ((multHold.merge(multiplyOutNumerOnce())));
                }
            }
            return multHold;
        }

        /// <summary>
        /// Does one multiplication pass on the numerator. A numerator with fewer than two factors,
        /// or with a front term other than one, is simplified whole with DivideIt set, and the
        /// result is wrapped as (…)/denominator. Otherwise the first two factors are multiplied
        /// only when the numerator has no radical factor and either contains a radical or the
        /// expression has an imaginary part; the remaining factors are kept after the parentheses.
        /// In any other case the holder comes back empty.
        /// </summary>
        public StepHolder multiplyOutNumerOnce()
        {
            StepHolder multHold = new StepHolder();
            if ((cExprTxt.numerator.FactorCount < 2 || !cExprTxt.numerator.frontTerm.isOne))
            {
                multHold.startPoly = "(";
                multHold.endPoly = ")/" + cExprTxt.denominator.str;
                multHold.merge(new PolyOper(cExprTxt.numerator.str, probInfo) { DontMultiply = _noMultiply, ForceToSingle = _forceToSingle, DivideIt = true }.simplify(false));
            }
            else
            {
                if (!cExprTxt.numerator.hasRadicalFactor() && (cExprTxt.numerator.hasRadical | cExprTxt.hasImag()))
                {
                    multHold.startPoly = "(";
                    multHold.endPoly = ")" + cExprTxt.numerator.getRemainingFactors(2) + "/" + cExprTxt.denominator.str;
                    multHold.merge((new PolyOper(cExprTxt.numerator.getFactor(0).str + cExprTxt.numerator.getFactor(1).str, probInfo, _noMultiply, _forceToSingle, false, false, false, false, false, false, true, false, false, false, false).simplify(false)));
                }
            }
            return multHold;
        }

        /// <summary>
        /// Multiplies out the numerator, then the denominator, unless numOnly or denOnly limits it
        /// to one side. Each side is simplified through PolyOper while startPoly and endPoly hold
        /// the other side, so each step displays the whole fraction.
        /// </summary>
        public StepHolder MultiplyOutExpr(bool numOnly = false, bool denOnly = false)
        {
            StepHolder multHold = new StepHolder();
            if ((cExprTxt.IsFraction))
            {
                if ((!denOnly))
                {
                    // removeMultiFraction runs first; the numerator and denominator strings used
                    // for wrapping below come from cExprTxt after that call.
                    multHold.merge(removeMultiFraction());
                    multHold.startPoly = "+(";
                    multHold.endPoly = ")/" + cExprTxt.denominator.str;
                    // && binds tighter than ||, so this is true for more than one factor, for a
                    // front term other than one with at least one factor, or for a first factor
                    // whose power is not one.
                    if (cExprTxt.numerator.FactorCount > 1 || (!cExprTxt.numerator.frontTerm.isOne && cExprTxt.numerator.FactorCount >= 1 || cExprTxt.numerator.getFactor(0).power.isNotOne))
                    {
                        multHold.merge(new PolyOper(cExprTxt.numerator.str, probInfo).simplify(false));
                        if ((multHold.last != ""))
                        {
                            // Refreshing cExprTxt here makes the denominator pass prefix the
                            // multiplied-out numerator rather than the original.
                            cExprTxt = new CompoundExprStr(multHold.last);
                        }
                    }
                }
                if ((!numOnly))
                {
                    multHold.startPoly = cExprTxt.numerator.str + "/(";
                    multHold.endPoly = ")";
                    // A denominator that is already a single factor with a front term of one is
                    // factored instead of multiplied out.
                    if ((cExprTxt.denominator.FactorCount > 1 || !cExprTxt.denominator.frontTerm.isOne && cExprTxt.denominator.FactorCount >= 1))
                    {
                        multHold.merge(new PolyOper(cExprTxt.denominator.str, probInfo).simplify(false));
                    }
                    else
                    {
                        multHold.merge(new PolyOper(cExprTxt.denominator.str, probInfo).factor(false));
                    }
                }
            }
            // cExprTxt ends as the last step, so callers continue from the multiplied-out form.
            if ((multHold.last != ""))
            {
                cExprTxt = new CompoundExprStr(multHold.last);
            }
            return multHold;
        }

        /// <summary>
        /// Factors the numerator and then the denominator of cExprTxt, updating cExprTxt after
        /// each. The numerator factoring is kept only if it reduces the fraction or if multiplying
        /// out would not change it; otherwise it is discarded and the original expression restored.
        /// When the factored denominator is negative, the -1 is moved in front of the fraction.
        /// </summary>
        private StepHolder factorNumDen(bool fromFactor)
        {
            StepHolder factorSteps = new StepHolder();
            StepHolder temp = new StepHolder();
            if ((cExprTxt.IsFraction))
            {
                // The original denominator follows every numerator step, so each step shows as a
                // full fraction.
                factorSteps.endPoly = "/" + cExprTxt.denominator.str;
            }
            // Saved so the numerator factoring can be rolled back by the restore below.
            string numOrigUse = cExprTxt.str;
            temp = new StepHolder();
            if ((cExprTxt.numerator.FactorCount > 0))
            {
                temp = new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction).factor();
                if (temp.last != "")
                {
                    // The CompoundFactorOper result is factored again with PolyOper, and both sets
                    // of steps are grouped under one "Factor the numerator" step.
                    StepHolder tTemp = new PolyOper(temp.last, probInfo).factor(false);
                    temp.merge(tTemp);
                    temp.CreateMoreSteps("Factor the numerator.");
                    // The prefix keeps a * or ÷ operator of the expression in front. When the
                    // factored numerator has no sign of its own and the operator is neither of
                    // those, + is supplied so the result is a signed term.
                    if (temp.last[0] == char.Parse("-") || temp.last[0] == char.Parse("+"))
                    {
                        if ((cExprTxt.oper == "*") || (cExprTxt.oper == "÷"))
                        {
                            factorSteps.startPoly = cExprTxt.oper;
                        }
                        else
                        {
                            factorSteps.startPoly = "";
                        }
                    }
                    else if ((cExprTxt.oper != "*") && (cExprTxt.oper != "÷"))
                    {
                        factorSteps.startPoly = "+";
                    }
                }
                if ((temp.last != ""))
                {
                    // Avoids a doubled * when the factored text already begins with one.
                    if ((temp.last[0] == '*' && factorSteps.startPoly == "*"))
                    {
                        factorSteps.startPoly = "";
                    }
                    // A multi-term numerator is wrapped in parentheses so the following
                    // /denominator applies to all of it.
                    if (temp.toPolyStr().numberOfTerms > 1)
                    {
                        factorSteps.startPoly = factorSteps.startPoly + "(";
                        factorSteps.endPoly = ")" + factorSteps.endPoly;
                    }
                    factorSteps.merge(temp);
                    cExprTxt = new CompoundExprStr(factorSteps.last);
                    // If the merged result now parses as several terms, it is no longer a single
                    // fraction, and the denominator is not handled.
                    if ((cExprTxt.numberOfTerms > 1))
                    {
                        return factorSteps;
                    }
                    // A separate operator tries to reduce the factored fraction. Prefix and suffix
                    // are cleared because the reduce steps already hold the whole expression.
                    StepHolder remDivSteps = new CompoundExprOper(factorSteps.last, probInfo).reduce();
                    if (remDivSteps.last != "")
                    {
                        factorSteps.startPoly = "";
                        factorSteps.endPoly = "";
                        factorSteps.merge(remDivSteps);
                        cExprTxt = new CompoundExprStr(factorSteps.last);
                    }
                    else if ((new CompoundExprOper(factorSteps.last, probInfo).checkMultiplyOut().last != ""))
                    {
                        // When no reduction was found and multiplying out would still change the
                        // result, the factoring is discarded: the steps, temp and cExprTxt all
                        // return to their state before factoring.
                        factorSteps = new StepHolder();
                        temp = new StepHolder();
                        cExprTxt = new CompoundExprStr(numOrigUse);
                    }
                }
            }

            if ((factorSteps.last != ""))
            {
                cExprTxt = new CompoundExprStr(factorSteps.last);
            }
            if ((cExprTxt.IsFraction))
            {
                // Denominator steps are prefixed with the operator and the unsigned numerator
                // followed by /, so each shows the whole fraction.
                factorSteps.startPoly = cExprTxt.oper + cExprTxt.numerator.removeFrontOper() + "/";
                factorSteps.endPoly = "";
                if ((cExprTxt.denominator.FactorCount > 0))
                {
                    // Under the partial_fractions solve method PolyOper.factor is used for the
                    // denominator; otherwise CompoundFactorOper is used, including when no subject
                    // is set.
                    if ((probInfo.subject == null || probInfo.subject.solveMethod != "partial_fractions"))
                    {
                        temp = new CompoundFactorOper(cExprTxt.denominator.addplus(), probInfo, cExprTxt.IsFraction).factor();
                    }
                    else
                    {
                        temp = new PolyOper(cExprTxt.denominator.addplus(), probInfo).factor(false);
                    }
                    temp.CreateMoreSteps("Factor the denominator.");
                    // A negative factored denominator is merged inside parentheses. A separate
                    // step then flips the sign of the whole fraction and drops the denominator's
                    // sign: a positive expression becomes - and a negative one becomes +.
                    if ((new ExprStr(temp.last).isNegative))
                    {
                        factorSteps.startPoly += "(";
                        factorSteps.endPoly += ")";
                        factorSteps.merge(temp);
                        factorSteps.startPoly = "";
                        factorSteps.endPoly = "";
                        CompoundFactorStr temp2 = new CompoundFactorStr(temp.last);
                        string temp3 = null;
                        if (cExprTxt.isNegative)
                        {
                            temp3 = "+";
                        }
                        else
                        {
                            temp3 = "-";
                        }
                        // For an expression joined by *, the * stays in front of the new sign.
                        if (cExprTxt.oper != "*")
                        {
                            temp3 = temp3 + cExprTxt.numerator.removeFrontOper() + "/" + temp2.removeFrontOper();
                        }
                        else
                        {
                            temp3 = cExprTxt.oper + temp3 + cExprTxt.numerator.removeFrontOper() + "/" + temp2.removeFrontOper();
                        }
                        string def = "Pull the #-1# that was factored from the denominator and move it to the front of the fraction.";
                        factorSteps.add(temp3, def);
                    }
                    else
                    {
                        // The sign is stripped from the factored denominator before merging, so
                        // the text after / does not start with an operator.
                        temp.removeFrontOper();
                        factorSteps.merge(temp);
                    }
                }
                if ((factorSteps.last != ""))
                {
                    cExprTxt = new CompoundExprStr(factorSteps.last);
                }
            }
            return factorSteps;
        }

        /// <summary>
        /// Runs only for expressions with both a division sign and a variable: ÷ becomes /, and
        /// each MIXED…ENDMIXED token is wrapped in parentheses. Traced on MIXED…ENDMIXED: the first
        /// replace gives MIXED…ENDMIXED); the second turns both MIXED occurrences into (MIXED,
        /// giving (MIXED…END(MIXED); the third restores END(MIXED to ENDMIXED, giving
        /// (MIXED…ENDMIXED).
        /// </summary>
        private StepHolder removeDivision()
        {
            StepHolder remDivSteps = new StepHolder();
            string temp = null;
            if ((cExprTxt.hasDivision() & cExprTxt.hasVariable()))
            {
                temp = cExprTxt.str.Replace("÷", "/").Replace("ENDMIXED", "ENDMIXED)").Replace("MIXED", "(MIXED").Replace("END(MIXED", "ENDMIXED");
                remDivSteps.add(temp, "Divide the expression.");
                cExprTxt = new CompoundExprStr(remDivSteps.last);
            }
            return remDivSteps;
        }

        /// <summary>
        /// Returns null, not an empty holder, when the text has no 0 character or neither zero case
        /// applies. The Contains check is a quick text test before the parsed front terms are
        /// inspected. The denominator is checked first, so 0/0 reports division by zero, and a zero
        /// numerator gives +0 only when no trig substitution variables are present.
        /// </summary>
        private StepHolder checkZeroFactor()
        {
            StepHolder zeroSteps = null;
            if (cExprTxt.str.Contains("0"))
            {
                if (cExprTxt.denominator.frontTerm.isZero)
                {
                    zeroSteps = new StepHolder();
                    zeroSteps.add("Division by 0", "The problem cannot be solved because the expression #" + cExprTxt.str + "# has a #0# in the denominator.  Division by #0# is undefined.");
                }
                else if ((cExprTxt.numerator.frontTerm.isZero) && !(cExprTxt.hasTrigSubVars()))
                {
                    zeroSteps = new StepHolder();
                    zeroSteps.add("+0", "Any expression with a factor of #0# in the numerator is equal to #0#.");
                }
            }
            return zeroSteps;
        }

        private StepHolder removeOuterParen()
        {
            StepHolder outParenSteps = new StepHolder();
            if (cExprTxt.hasOuterParen())
            {
                cExprTxt.numerator.getFactor(0);
            }
            return outParenSteps;
        }

        /// <summary>
        /// Runs the simplification stages in a fixed order on cExprTxt. After several stages it
        /// returns as soon as the expression has become more than one term or problemComplete is
        /// set, leaving the later stages for single-term input. Near the end it swaps parts out for
        /// placeholder variables through sVarSteps, and the exits after that point swap them back
        /// and reset cExprTxt.
        /// </summary>
        private StepHolder simplifyExpr()
        {
            StepHolder simpExprSteps = new StepHolder();
            // sVarSteps is shared by the trig substitution in the middle and the whole-expression
            // substitution near the end. Its used list drives every restore loop.
            StepReplacer sVarSteps = new StepReplacer();
            string outSVP = null;

            if ((cExprTxt.IsFraction))
            {
                simpExprSteps.merge(removeMultiFraction());
            }
            simpExprSteps.merge(removeParenFront());
            if ((cExprTxt.hasExp))
            {
                simpExprSteps.merge(simplifyExponents());
            }
            if ((cExprTxt.numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            simpExprSteps.merge(removeDivision());
            simpExprSteps.merge(reorderFactor());
            if ((cExprTxt.IsFraction))
            {
                simpExprSteps.merge(removeMultiFraction());
            }
            if ((cExprTxt.numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            if ((simpExprSteps.problemComplete))
            {
                return simpExprSteps;
            }
            simpExprSteps.merge(removeParenFront());
            if ((cExprTxt.hasRadical))
            {
                simpExprSteps.merge(checkRootCombine());
            }
            // Trig parts of a fraction are replaced by placeholder variables so PolyOper can
            // simplify it as a polynomial. Each placeholder is then put back into all of that
            // result's steps before merging.
            if ((cExprTxt.hasTrig && cExprTxt.IsFraction))
            {
                sVarSteps.noTrigSubVars = true;
                StepHolder tTrg = new PolyOper(sVarSteps.replaceOutExpr(cExprTxt), probInfo).simplify(false);
                foreach (string tTrg2 in sVarSteps.used)
                {
                    tTrg.replaceVarWithValue(tTrg2, sVarSteps.get_val(tTrg2));
                }
                simpExprSteps.merge(tTrg);
                if ((tTrg.last != ""))
                {
                    cExprTxt = new CompoundExprStr(tTrg.last);
                }
                if ((cExprTxt.numberOfTerms > 1))
                {
                    return simpExprSteps;
                }
            }

            // simplifyInside and the zero check run before any multiplying out, and multiplying
            // out runs only when _multiplyIt is set.
            simpExprSteps.merge(simplifyInside());

            simpExprSteps.merge(checkZeroFactor());
            if ((_multiplyIt))
            {
                simpExprSteps.merge(MultiplyOutExpr(false, false));
            }
            if ((cExprTxt.numerator.FactorCount > 1))
            {
                simpExprSteps.merge(removeMultiFraction());
            }
            if ((cExprTxt.numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            if ((simpExprSteps.problemComplete))
            {
                return simpExprSteps;
            }
            simpExprSteps.merge(removeNegativeExponent());
            simpExprSteps.merge(removeMultiParen());
            if ((cExprTxt.IsFraction))
            {
                simpExprSteps.merge(removeMultiFraction());
            }
            if ((simpExprSteps.problemComplete))
            {
                return simpExprSteps;
            }
            simpExprSteps.merge(simplifyInside());
            if ((simpExprSteps.problemComplete))
            {
                return simpExprSteps;
            }

            simpExprSteps.merge(removeParenFront());

            // When _noMultiply is set, reduction, rationalizing and exponent expansion at this
            // point are skipped. Otherwise cExprTxt is resynced from the last step afterwards,
            // falling back to its own text.
            if (!_noMultiply)
            {
                simpExprSteps.merge(reduce());
                simpExprSteps.merge(rationalize());
                simpExprSteps.merge(rationalizeImag());
                cExprTxt = new CompoundExprStr(simpExprSteps.lastOrOriginal(cExprTxt.str));
                if ((simpExprSteps.toCompoundPolyStr().numberOfTerms > 1))
                {
                    return simpExprSteps;
                }
                if (cExprTxt.hasExp)
                {
                    if ((!cExprTxt.IsFraction))
                    {
                        simpExprSteps.merge(expandExp());
                    }
                    else
                    {
                        simpExprSteps.merge(expandExp());
                    }
                }
            }
            if ((simpExprSteps.toCompoundPolyStr().numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            simpExprSteps.merge(removeMultiParen());
            simpExprSteps.merge(simplifyInside());
            simpExprSteps.merge(removeParenFront());
            if ((simpExprSteps.toCompoundPolyStr().numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            if ((cExprTxt.IsFraction && !_noReduce))
            {
                simpExprSteps.merge(reduce());
                simpExprSteps.merge(complexReduce());
            }
            if (cExprTxt.hasExp)
            {
                simpExprSteps.merge(simpleExpandExp());
            }
            if ((simpExprSteps.toCompoundPolyStr().numberOfTerms > 1))
            {
                return simpExprSteps;
            }
            // BExprOrig is the text before placeholder substitution. Each restoring exit below
            // falls back to it when no step was produced.
            string BExprOrig = null;
            BExprOrig = cExprTxt.str;
            // replaceOutExpr turns parts of the expression into placeholder variables, and the
            // restoring exits below replace them with their values in all steps.
            outSVP = sVarSteps.replaceOutExpr(cExprTxt);
            cExprTxt = new CompoundExprStr(outSVP);
            simpExprSteps.merge(checkZeroFactor());
            simpExprSteps.merge(removeParenFront());
            // An expression that is no longer compound after substitution gets no further stages,
            // so the placeholders are restored and the method returns here.
            if ((!cExprTxt.IsCompound))
            {
                foreach (string use in sVarSteps.used)
                {
                    simpExprSteps.replaceVarWithValue(use, sVarSteps.get_val(use));
                }
                if ((simpExprSteps.last != ""))
                {
                    cExprTxt = new CompoundExprStr(simpExprSteps.last);
                }
                else
                {
                    cExprTxt = new CompoundExprStr(BExprOrig);
                }
                return simpExprSteps;
            }
            if ((cExprTxt.IsFraction && !_noReduce))
            {
                simpExprSteps.merge(reduce());
                simpExprSteps.merge(complexReduce());
            }
            if ((simpExprSteps.problemComplete))
            {
                foreach (string use2 in sVarSteps.used)
                {
                    simpExprSteps.replaceVarWithValue(use2, sVarSteps.get_val(use2));
                }
                if ((simpExprSteps.last != ""))
                {
                    cExprTxt = new CompoundExprStr(simpExprSteps.last);
                }
                else
                {
                    cExprTxt = new CompoundExprStr(BExprOrig);
                }
                return simpExprSteps;
            }
            // Non-fractions get exponent expansion and polynomial multiplication; fractions get
            // only exponent expansion. multiplyPoly and multiplyPolyValue can each end the
            // problem.
            if (!_noMultiply)
            {
                if ((!cExprTxt.IsFraction))
                {
                    if (cExprTxt.hasExp)
                    {
                        simpExprSteps.merge(expandExp());
                    }
                    simpExprSteps.merge(multiplyPoly());
                    if ((simpExprSteps.problemComplete))
                    {
                        return simpExprSteps;
                    }
                    simpExprSteps.merge(multiplyPolyValue());
                    if ((simpExprSteps.problemComplete))
                    {
                        return simpExprSteps;
                    }
                }
                else
                {
                    if ((cExprTxt.hasExp))
                    {
                        simpExprSteps.merge(expandExp());
                    }
                }
            }
            if ((simpExprSteps.problemComplete))
            {
                return simpExprSteps;
            }
            // Final pass: drop stacked operators, restore the placeholders, resync cExprTxt, then
            // recheck for zero and clean root powers on the restored form.
            simpExprSteps.merge(removeMultipleOperators());
            foreach (string use3 in sVarSteps.used)
            {
                simpExprSteps.replaceVarWithValue(use3, sVarSteps.get_val(use3));
            }
            if ((simpExprSteps.last != ""))
            {
                cExprTxt = new CompoundExprStr(simpExprSteps.last);
            }
            else
            {
                cExprTxt = new CompoundExprStr(BExprOrig);
            }
            simpExprSteps.merge(checkZeroFactor());
            simpExprSteps.merge(cleanAnyRootPowers());
            return simpExprSteps;
        }

        /// <summary>
        /// Cross-reduces products. When a fraction contains * and one side has at most one factor,
        /// each numerator piece is paired with each denominator piece and the pair is simplified on
        /// its own.
        /// </summary>
        public StepHolder complexReduce()
        {
            StepHolder compRedSteps = new StepHolder();
            // IndexOf("*") > 0 needs a * after the first character; a * only at the start does not
            // qualify.
            if (cExprTxt.IsFraction &&
                (cExprTxt.numerator.FactorCount <= 1 || cExprTxt.denominator.FactorCount <= 1)
                && (cExprTxt.str.IndexOf("*") > 0))
            {
                ArrayList nArray = new ArrayList();
                ArrayList dArray = new ArrayList();
                string abNum = "";
                string abDen = "";
                string comRedRe = "";
                // getExpressions splits a side into product pieces; an empty list for either side
                // means no pairs are tried.
                nArray = getExpressions(cExprTxt.numerator);
                dArray = getExpressions(cExprTxt.denominator);

                // The loop bounds read Count on every pass, and pieces produced by a reduction are
                // appended to the lists, so the loops also reach those new pieces.
                for (int i = 0; i <= nArray.Count - 1; i++)
                {
                    for (int j = 0; j <= dArray.Count - 1; j++)
                    {
                        string txt = Convert.ToString(nArray[i]) + "/" + Convert.ToString(dArray[j]);
                        // The pair is skipped when it equals the whole expression, so the whole
                        // fraction is not simplified again as a pair.
                        if (txt != cExprTxt.str)
                        {
                            StepHolder su = new PolyOper(txt, probInfo).simplify(false);
                            if ((su.last != ""))
                            {
                                ExprStr se = new ExprStr(su.last);
                                // The reduced pair's numerator is appended unless it is 1, and its
                                // denominator only when the result is still a fraction.
                                if (!se.numerator.isOne)
                                {
                                    nArray.Add(se.numerator.str);
                                }
                                if (se.IsFraction)
                                {
                                    dArray.Add(se.denominator.str);
                                }
                                // The rebuilt expression joins every piece except positions i and
                                // j, which still remain in the lists. For numerator pieces 2 and x
                                // over 4 and y, if 2/4 simplifies to 1/2, then 2 is appended to
                                // the denominator list and the rebuilt text is x/(y*2).
                                abNum = "";
                                abDen = "";
                                for (int k = 0; k <= nArray.Count - 1; k++)
                                {
                                    if (k != i)
                                    {
                                        abNum = abNum + Convert.ToString(nArray[k]) + "*";
                                    }
                                }
                                abNum = abNum.TrimEnd("*".ToCharArray());

                                for (int k = 0; k <= dArray.Count - 1; k++)
                                {
                                    if (k != j)
                                    {
                                        abDen = abDen + Convert.ToString(dArray[k]) + "*";
                                    }
                                }
                                abDen = abDen.TrimEnd("*".ToCharArray());
                                if (abNum != "")
                                {
                                    if (abNum.IndexOf("*") >= 0)
                                    {
                                        comRedRe = "(" + abNum + ")";
                                    }
                                    else
                                    {
                                        comRedRe = abNum;
                                    }
                                }
                                else
                                {
                                    // With every numerator piece left out, +1 becomes the
                                    // numerator.
                                    comRedRe = "+1";
                                }
                                if (abDen != "")
                                {
                                    if (abDen.IndexOf("*") >= 0)
                                    {
                                        comRedRe = comRedRe + "/(" + abDen + ")";
                                    }
                                    else
                                    {
                                        comRedRe = comRedRe + "/" + abDen;
                                    }
                                }
                                // Each successful pair adds one step, explained by the last
                                // explanation text from the pair's own simplification.
                                compRedSteps.add(comRedRe, su.get_explText(su.stepCount - 1));
                            }
                        }
                    }
                }
            }
            return compRedSteps;
        }

        /// <summary>
        /// A side with exactly one factor is split into its terms only when the term count is one
        /// more than the * count, meaning every term is joined by *; a single factor that fails
        /// this gives an empty list. Any other factor count returns the whole side as one piece.
        /// </summary>
        public ArrayList getExpressions(CompoundFactorStr cf)
        {
            ArrayList temp = new ArrayList();
            if (cf.FactorCount == 1)
            {
                PolyStr fs = cf.getFactor(0).insideParen;
                if ((fs.numberOfTerms == fs.charCount("*") + 1))
                {
                    foreach (ExprStr cx in fs.getExprAll())
                    {
                        temp.Add(cx.removeMultDot().str);
                    }
                }
            }
            else
            {
                temp.Add(cf.str);
            }

            return temp;
        }

        /// <summary>
        /// Cleans root powers in the numerator, then in the denominator. While the numerator runs,
        /// /denominator follows each step. The denominator steps are prefixed with the cleaned
        /// numerator, or with the original numerator if nothing changed.
        /// </summary>
        public StepHolder cleanAnyRootPowers()
        {
            StepHolder cleanSteps = new StepHolder();
            StepHolder numerTemp = null;
            StepHolder denomTemp = null;
            numerTemp = cleanAnyRootPowersOnce(cExprTxt.numerator);
            if (cExprTxt.IsFraction)
            {
                cleanSteps.endPoly = cleanSteps.endPoly + "/" + cExprTxt.denominator.str;
            }
            cleanSteps.merge(numerTemp);
            if ((cExprTxt.IsFraction))
            {
                cleanSteps.endPoly = "";
                if (numerTemp.last != "")
                {
                    cleanSteps.startPoly = numerTemp.last + "/";
                }
                else
                {
                    cleanSteps.startPoly = cExprTxt.numerator.str + "/";
                }
                denomTemp = cleanAnyRootPowersOnce(cExprTxt.denominator);
                cleanSteps.merge(denomTemp);
            }
            return cleanSteps;
        }

        /// <summary>
        /// Combines similar roots by repeated passes of combineMultipleSimilarRootsOnce. It works
        /// first on the numerator, when that has several factors including a radical one, then on
        /// the denominator of any fraction. Each loop stops when a pass merges nothing or after ten
        /// passes, and cExprTxt is refreshed from the last step at the start of each pass.
        /// </summary>
        private StepHolder combineMultipleSimilarRoots()
        {
            StepHolder combRtSteps = new StepHolder();
            if ((cExprTxt.numerator.FactorCount > 1 && cExprTxt.numerator.hasRadicalFactor()))
            {
                if (cExprTxt.IsFraction)
                {
                    combRtSteps.endPoly = "/" + cExprTxt.denominator.str;
                }
                int c = 0;
                do
                {
                    if ((combRtSteps.last != ""))
                    {
                        cExprTxt = new CompoundExprStr(combRtSteps.last);
                    }
                    c++;
                } while (combRtSteps.merge(combineMultipleSimilarRootsOnce(cExprTxt.numerator)) && c < 10);
            }
            if ((cExprTxt.IsFraction))
            {
                combRtSteps.endPoly = "";
                // The denominator passes are prefixed with the numerator as it stands after the
                // numerator passes.
                combRtSteps.startPoly = cExprTxt.numerator.str + "/";
                int c = 0;
                do
                {
                    if ((combRtSteps.last != ""))
                    {
                        cExprTxt = new CompoundExprStr(combRtSteps.last);
                    }
                    c++;
                } while (combRtSteps.merge(combineMultipleSimilarRootsOnce(cExprTxt.denominator)) && c < 10);
            }
            return combRtSteps;
        }
    }
}
