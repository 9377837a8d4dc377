/*
 * Solves one-variable quadratic equations and inequalities and records each move as explained
 * steps in a StepHolder. It offers three routes: completing the square, a quadratic formula that
 * works on the parsed node tree (QuadraticEquation), and an older quadratic formula that works on
 * equation strings (QuadraticEquation2). Every route reads and rewrites the shared CEqTxt
 * inherited from EquationOperCore, so each helper sees the equation left by the step before it,
 * and the order of steps matters. AbcQuadratic, Discriminant and NatureOfRoots run
 * QuadraticEquation with fixed flag sets; NatureOfRoots then reads the discriminant from the last
 * step.
 */
using System;
using System.Collections;
using System.Linq;
using Solver;
using Solver.Core;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver.Equations
{
    /// <summary>
    /// some methods related to polynomial equations
    /// </summary>
    internal class QuadraticEquationOper : EquationOperCore
    {
        /// <summary>
        /// Both constructors pass everything to EquationOperCore, which holds the equation text
        /// (CEqTxt), the problem info and the variable to solve for.
        /// </summary>
        public QuadraticEquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor) : base(eqToSolve, pInfo, varToSolveFor) { }
        public QuadraticEquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, string origEq) : base(eqToSolve, pInfo, varToSolveFor, origEq) { }

        //finds the roots of a quadratic equation through completing the square
        public StepHolder SolveByCompleteTheSquare(bool dontTakeRoot)
        {
            var retVal = new StepHolder();
            // Set on the inherited state before the simplification helpers below run, so they work
            // with it turned on.
            ForceArrange = true;
            // The simplification helpers go into their own holder so that they show as one merged
            // step under a single heading.
            var simof = new StepHolder();
            simof.merge(SimplifyLeftSide(false, true, false, false));
            simof.merge(SimplifyRightSide(true, false, false,false,false));
            simof.merge(SwapSides());
            simof.merge(MoveToRightSide());
            simof.merge(MoveToLeftSide());
            retVal.merge(simof, "Simplify the equation into a proper form to complete the square.");
            // Reads the left side after simplification and takes its first term as the leading
            // term.
            var multiof = new PolyStr(CEqTxt.LeftSide.str);
            // The leading term's coefficient is the term without the variable, for example "2"
            // from 2x^2.
            string first = new CompoundExprStr(multiof.getExpr(0).str).getExprExceptVar(Var).str;
            // Dividing by the leading coefficient makes the squared term's coefficient 1, which
            // the (b/2)^2 step needs; for example 2x^2+8x=10 becomes x^2+4x=5. The left side is
            // read again below because this step changes CEqTxt.
            retVal.merge(DivideEachTerm(new CompoundExprStr(first)), "Divide each term in the equation by #" + first + "#.");
            // Completing the square is only tried when the equation is quadratic in Var and the
            // left side has more than one term; anything else gets a single "cannot solve" step.
            if (CEqTxt.IsQuadratic(Var) && CEqTxt.LeftSide.numberOfTerms > 1)
            {
                multiof = new PolyStr(CEqTxt.LeftSide.str);
                // Builds half of b as text, with any decimal b turned into a fraction first; for
                // b=4 this gives "(4)/2".
                string topSec = "(" + new ExprStr(multiof.get_b(Var)).convertDecFrac().str + ")/2";

                // Simplifies half of b, so "(4)/2" becomes "2"; an empty result means nothing
                // could be simplified, and the unsimplified text is used instead.
                string second = new PolyOper(topSec, ProbInfo).simplify(false).last;
                if (second == "")
                {
                    second = topSec;
                }

                // Squares half of b in the solver's string notation, where ^...^ holds the
                // exponent: "(2)^2^".
                string plusSec = "(" + second + ")^2^";

                retVal.add("(b/2)^2^=" + plusSec
                    , "To create a trinomial square on the left side of the equation, find a value that is equal to the square of half of #b#, the coefficient of #" + Var + "#."
                    , "", "");
                // Adds the square to both sides, for example x^2+4x+(2)^2^=5+(2)^2^.
                var plus = CEqTxt.LeftSide.str + "+" + plusSec + CEqTxt.Equal 
                    + CEqTxt.RightSide.str + "+" + plusSec;
                retVal.add(plus, "Add the term to each side of the equation.", "", "");
                // Simplifies with a separate EquationOperCore. CEqTxt takes the simplified
                // equation, or the unsimplified sum when simplification returned nothing, so the
                // right side read below is always set.
                var sim1 = new EquationOperCore(plus, ProbInfo, Var, false, false, false, false, false, false).Simplify(true,false);
                if (sim1.last != "")
                    CEqTxt = new EquationStr(sim1.last);
                else
                    CEqTxt = new EquationStr(plus);
                retVal.merge(sim1, "Simplify the equation.");

                // addplus gives half of b its sign, so b/2=2 builds (x+2) and b/2=-3 builds (x-3).
                string left = "(" + Var + new MonomialStr(second).addplus() + ")";
                // Pairs the binomial square with the simplified right side, for example
                // (x+2)^2^=9.
                plus = left + "^2^=" + CEqTxt.RightSide.str;
                retVal.add(plus, "Factor the perfect trinomial square into #" + left + "^2^#.", "", "");
                retVal.setLastAsCompleteSquareStep();

                if (!dontTakeRoot)
                {
                    // Solving the squared form is left to the general equation solver, which takes
                    // the square root and isolates Var.
                    var sim2 = new EquationOperCore(plus, ProbInfo, Var, "").Solve();
                    retVal.merge(sim2, "Solve the equation for #" + Var + "#.");
                }
            }
            else
            {
                retVal.add("Cannot solve by completing the square."
                    , "This equation cannot be solved by completing the square.", "", "");
            }
            // Set on both paths, the cannot-solve path included.
            retVal.noGraphOverride = true;
            return retVal;
        }
        /// <summary>
        /// Completes the square and goes on to solve for the variable.
        /// </summary>
        public StepHolder SolveByCompleteTheSquare()
        {
            return SolveByCompleteTheSquare(false);
        }
        /// <summary>
        /// Uses showAbc false, dis false, setEqualToZero true and divideEachTerm true, which runs
        /// the full quadratic formula.
        /// </summary>
        public StepHolder QuadraticEquation(bool initialProb)
        {
            return QuadraticEquation(initialProb, false);
        }
        public StepHolder QuadraticEquation(bool initialProb, bool showAbc)
        {
            return QuadraticEquation(initialProb, showAbc, false, true, true);
        }

        /// <summary>
        /// Node-based solver. It moves all terms left, clears fractions and collects a, b and c
        /// from the terms of the parsed left side. The flags choose what it returns: showAbc with
        /// setEqualToZero returns only the standard form and a, b, c; setEqualToZero false does the
        /// same without "=0"; dis returns the discriminant; otherwise it applies the formula and
        /// gives both roots. When the squared coefficient is zero it tries higher-order roots or
        /// returns the steps with a heading.
        /// </summary>
        public StepHolder QuadraticEquation(bool initialProb, bool showAbc, bool dis, bool setEqualToZero, bool divideEachTerm)
        {
            var retVal = new StepHolder();
            //solve the quadratic using the quadratic formula.
            StepHolder stepcollectionoper = new StepHolder();
            // A plain expression is treated as an expression equal to zero, so the helpers below
            // always receive an equation or an inequality.
            if (!CEqTxt.isEquation && !CEqTxt.IsInequality) {
                CEqTxt = new EquationStr(CEqTxt.str + "=0");
            }

            // Simplify, move everything left and simplify the left side again, in this order; the
            // result has the form polynomial (relation) 0, which the coefficient collection below
            // depends on.
            stepcollectionoper.merge(Simplify(true));

            stepcollectionoper.merge(SetEqualToZero());

            stepcollectionoper.merge(SimplifyLeftSide(true, true));

            retVal.merge(stepcollectionoper, "Move all terms to the left side of the equation and simplify.");

            // Multiply by a common denominator to get rid of fractions
            var left = SolverParser.MakeNode(CEqTxt.LeftSide.str);

            // The denominator is cleared only when the a, b, c values are not requested, so those
            // values come from the equation as it stands.
            if (!showAbc)
            {
                // Takes the least common denominator of all the additive terms of the left side
                // and simplifies it.
                var lcd = (Node.GetNiceCommonDenominator(left.EnumerateOver<Addition>()) as Fraction).Denominator.Simplify();
                var lcdIsOne = lcd.Equals(RationalNumber.One);
                var lcdFraction = lcd as Fraction;
                if (lcdFraction != null)
                {
                    // A common denominator that simplifies to the fraction 1/1 also counts as one,
                    // so no needless multiply step is added.
                    lcdIsOne = lcdIsOne || lcdFraction.Numerator.Equals(RationalNumber.One) && lcdFraction.Denominator.Equals(RationalNumber.One);
                }
                if (!lcdIsOne)
                {
                    // Multiplies the whole left side by the denominator and rearranges it; for
                    // example x^2/2+x/3-1 with denominator 6 becomes 3x^2+2x-6.
                    left = new Multiplication(lcd, left, true).Simplify();
                    left = left.ForceArrange();
                    stepcollectionoper.endPoly = CEqTxt.Equal + "0";
                    var multiplied = left.ToStepHolder();
                    multiplied.CreateMoreSteps(new Explanation("Multiply through by the least common denominator {0}, then simplify.", lcd));
                    retVal.merge(multiplied);
                }
            }
            // When any step was recorded, CEqTxt is rebuilt from the last left side with the same
            // relation and a zero right side.
            if (retVal.last != "")
                CEqTxt = new EquationStr(retVal.last + CEqTxt.Equal + "0");

            // Keeps the equation string from before the formula is applied; FindSolutionSet needs
            // it for inequalities.
            var equalSide = CEqTxt.str;
            Node a = 0;
            Node b = 0;
            Node c = 0;

            var variable = new Variable(Var);

            // Puts each additive term into a coefficient by its degree in Var. Degree 2 adds the
            // factor left after taking out Var^2 to a, degree 1 adds the factor left after taking
            // out Var to b, and every other term adds itself to c. For example 3x^2+2x-6 gives
            // a=3, b=2, c=-6.
            foreach (var factor in left.EnumerateOver<Addition>()) {
                if (factor.GetPolynomialDegree(variable).Value == 2) { a = new Addition(a, factor.FactorOut(new Exponentiation(variable, 2)).RightChild).Simplify(); } else if (factor.GetPolynomialDegree(variable).Value == 1) { b = new Addition(b, factor.FactorOut(variable).RightChild).Simplify(); } else { c = new Addition(c, factor).Simplify(); }
            }

            

            // A nonzero squared coefficient takes the quadratic branch, and every path inside it
            // returns.
            if (!a.Equals(RationalNumber.Zero))
            {
                var aVar = new Variable("a");
                var bVar = new Variable("b");
                var cVar = new Variable("c");
                // Checked before the setEqualToZero test below, so showAbc with setEqualToZero
                // shows the form with "=0", and setEqualToZero false shows it without "=0"
                // whatever showAbc is.
                if (showAbc && setEqualToZero)
                {
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Once the quadratic is in standard form, the values of {0}, {1}, and {2} can be found.", aVar, bVar, cVar),
                        new Explanation("{0}", new Equality(Node.Make("a" + Var + "^2+b" + Var + "+c"), 0))
                    });
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Use the standard form of the equation to find {0}, {1}, and {2} for this quadratic.", aVar, bVar, cVar),
                        new Explanation("{0}, {1}, {2}", new Equality(aVar, a), new Equality(bVar, b), new Equality(cVar, c))
                    });
                    return retVal;
                }
                if (!setEqualToZero)
                {
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Once the quadratic is in standard form, the values of {0}, {1}, and {2} can be found.", aVar, bVar, cVar),
                        new Explanation("{0}", Node.Make("a" + Var + "^2+b" + Var + "+c"))
                    });
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Use the standard form of the equation to find {0}, {1}, and {2} for this quadratic.", aVar, bVar, cVar),
                        new Explanation("{0}, {1}, {2}", new Equality(aVar, a), new Equality(bVar, b), new Equality(cVar, c))
                    });
                    return retVal;
                }
                // In discriminant mode the last step is the evaluated b^2-4ac; NatureOfRoots
                // parses that value.
                if (dis)
                {
                    retVal.Add(new ProbStep
                    {
                        new Explanation("The discriminant of a quadratic is the expression inside the radical of the quadratic formula."),
                        new Explanation("{0}", new Addition(new Exponentiation(bVar, 2), new Multiplication(4, new Multiplication(aVar, cVar, true), true).Negate()))
                    });
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Substitute in the values of {0}, {1}, and {2}.", aVar, bVar, cVar),
                        new Explanation("{0}", new Addition(new Exponentiation(b, 2), new Multiplication(4, new Multiplication(a, c, true), true).Negate()))
                    });

                    // For a=1, b=2, c=-15 this evaluates 2^2-4*1*(-15) to 64.
                    var discriminant = new Addition(new Exponentiation(b, 2), new Multiplication(4, new Multiplication(a, c, true), true).Negate()).Simplify().ToStepHolder();
                    discriminant.CreateMoreSteps(new Explanation("Evaluate the result to find the discriminant."));
                    retVal.merge(discriminant);
                    return retVal;
                }
                else
                {
                    // The first step shows the formula with the letters a, b and c; the next one
                    // shows it with the collected values put in.
                    retVal.Add(new ProbStep
                    {
                        new Explanation("Use the quadratic formula to find the solutions."),
                        new Explanation("{0}",
                            new Fraction(
                                new PlusMinus(
                                    bVar.Negate(),
                                    new Radical(
                                        2,
                                        new Addition(new Exponentiation(bVar, 2), new Multiplication(4, new Multiplication(aVar, cVar, MultiplicationType.Implied), MultiplicationType.Implied).Negate()))),
                                new Multiplication(2, aVar, true)))
                    });

                    // Sets the text shown before each of the following steps to "Var" plus the
                    // relation, so they read like x=....
                    retVal.startPoly = Var + CEqTxt.Equal;

                    // The formula with the collected values; for a=1, b=2, c=-15 this is (-2 ±
                    // sqrt(4+60))/(2*1).
                    var resultInExactFormWithRadical =
                        new Fraction(
                            new PlusMinus(
                                b.Negate(),
                                new Radical(
                                    2, 
                                    new Addition(new Exponentiation(b, 2), new Multiplication(4, new Multiplication(a, c, MultiplicationType.Dot), MultiplicationType.Dot).Negate()))),
                            new Multiplication(2, a, true));

                    retVal.Add(new ProbStep
                    {
                        new Explanation("Substitute the values {0}, {1}, and {2} into the quadratic formula and solve for {3}.", new Equality(aVar, a), new Equality(bVar, b), new Equality(cVar, c), new Variable(Var)),
                        new Explanation("{0}", resultInExactFormWithRadical)
                    });

                    // CEqTxt is rebuilt from the last simplified step so that the checks below can
                    // look at its right side.
                    var simplified = resultInExactFormWithRadical.Simplify();
                    retVal.merge(simplified.ToStepHolder(), "Simplify.");
                    CEqTxt = new EquationStr(retVal.last);
                    // quadraticForm keeps the exact form only when the simplified result still has
                    // a radical or an imaginary part; otherwise it stays null and no approximation
                    // is shown below.
                    if (simplified.Any<Node>(x => x is Radical || x is Imaginary))
                    {
                        retVal.quadraticForm = retVal.last;
                    }

                    var proofs = new StepHolder();
                    // Makes the plus and minus versions of the simplified result and simplifies
                    // each, so (-2 ± 8)/2 gives 3 and -5.
                    var solutionFirst = simplified.ApplyCompletely<PlusMinus>(x => x.changePlusMinusAddition(), true, false).Simplify();
                    var solutionSecond = simplified.ApplyCompletely<PlusMinus>(x => x.changePlusMinusSubtraction(), true, false).Simplify();

                    // Both versions are wrapped as proof steps; they are only shown in the
                    // non-initial branch, when the subject test below allows it.
                    var proof1 = solutionFirst.ToStepHolder();
                    proof1.CreateMoreSteps(new Explanation("Simplify the expression to solve for the {0} portion of the {1}.", OperatorLiteral.Plus, OperatorLiteral.PlusMinus));
                    proofs.merge(proof1);

                    var proof2 = solutionSecond.ToStepHolder();
                    proof2.CreateMoreSteps(new Explanation("Simplify the expression to solve for the {0} portion of the {1}.", OperatorLiteral.Minus, OperatorLiteral.PlusMinus));
                    proofs.merge(proof2);

                    // For an initial problem the final step is added only when the right side has
                    // no variable. A right side with a radical gets exact and approximate forms
                    // only when quadraticForm was set; any other right side gets the combined
                    // answer.
                    if (initialProb)
                    {
                        retVal.startPoly = "";
                        if (!CEqTxt.RightSide.hasVariable())
                        {
                            if (CEqTxt.RightSide.hasRadical)
                            {
                                if (retVal.quadraticForm != null)
                                {
                                    var approx = new ProbStep();
                                    approx.Add(new Explanation("The result can be shown in both exact and approximate form."));
                                    approx.Add(new Explanation("{0}", retVal.quadraticForm));
                                    // Both solutions are approximated from the node values and
                                    // shown after the APPROX marker.
                                    approx.Add(new Explanation("{0}", (Var + "APPROX" + solutionFirst.MakeDoubleApproximation() + "," + solutionSecond.MakeDoubleApproximation())));
                                    retVal.Add(approx);
                                    // The approximation is added to quadraticForm inside
                                    // <N>...<n>, after the exact form.
                                    retVal.quadraticForm += "<N>" + Var + "APPROX" + solutionFirst.MakeDoubleApproximation() + "," + solutionSecond.MakeDoubleApproximation() + "<n>";
                                }
                            }
                            else
                            {
                                retVal.Add(new ProbStep
                                {
                                    new Explanation("The final answer is the combination of both solutions."),
                                    solutionFirst.Equals(solutionSecond)
                                        ? new Explanation("{0} Double roots", new Equality(new Variable(Var), solutionFirst))
                                        : new Explanation("{0}", new Equality(new Variable(Var), new ExpressionListLiteral(solutionFirst, ",", solutionSecond)))
                                    }
                                    );
                            }
                        }
                    }

                    else
                    {
                        // The proof steps are added unless the subject's solve method is "solve"
                        // or its id is one of the three listed.
                        if (ProbInfo.subject.solveMethod != "solve" && ProbInfo.subject.id != 41 &&
                            ProbInfo.subject.id != 1100 && ProbInfo.subject.id != 30)
                        {
                            retVal.merge(proofs);
                        }

                        retVal.startPoly = "";
                        var answers = new ArrayList();
                        // An equation gets the combined answer directly. For an inequality the two
                        // roots, without leading plus signs, are passed to FindSolutionSet with
                        // the pre-formula equation so it can build the solution set.
                        if (CEqTxt.Equal == "=")
                        {
                            retVal.Add(new ProbStep
                            {
                                new Explanation("The final answer is the combination of both solutions."),
                                solutionFirst.Equals(solutionSecond)
                                    ? new Explanation("{0} Double roots", new Equality(new Variable(Var), solutionFirst))
                                    : new Explanation("{0}", new Equality(new Variable(Var), new ExpressionListLiteral(solutionFirst, ",", solutionSecond)))
                                }
                                );
                            retVal.solveMethod = "QuadraticFormula";
                        }
                        else
                        {
                            answers.Add(solutionFirst.ToSolverFormat().TrimStart('+'));
                            answers.Add(solutionSecond.ToSolverFormat().TrimStart('+'));
                            retVal.merge(FindSolutionSet(CEqTxt.Equal, answers, null, null, null, equalSide));
                        }
                        // CEqTxt holds the final answer so callers read the solved state.
                        CEqTxt = new EquationStr(retVal.last);
                    }

                    retVal.problemComplete = true;


                    retVal.noGraphOverride = true;
                    return retVal;
                }
            } else
            {
                // Reached when a is zero. Both sides are checked for Var in a denominator; when
                // neither has it, the steps gathered so far are dropped.
                if (!CEqTxt.RightSide.hasVarInDenom(Var) & !CEqTxt.LeftSide.hasVarInDenom(Var))
                {
                    retVal.Clear();
                    // Above second order, the higher-degree root finder is tried, and its steps
                    // are returned only if it produced a result; otherwise control falls through
                    // to the return below.
                    if (CEqTxt.order > 2)
                    {
                        var cde = FindHighOrderRoots();
                        if (cde.last != "")
                        {
                            retVal.merge(cde);
                            retVal.problemComplete = true;
                            return retVal;
                        }
                    }
                    else
                    {
                        retVal = new StepHolder();
                    }
                }
            }

            // Only the zero-a path gets here; outside an initial problem the collected steps are
            // wrapped under a formula heading.
            if (!initialProb)
            {
                retVal.CreateMoreSteps("Use the quadratic formula to find the solutions to the equation.");
            }
            return retVal;
        }

        /// <summary>
        /// String-based quadratic formula that builds and simplifies the -b part, the radical and
        /// 2a one at a time, then builds both roots and an exact form with radicals. Before that it
        /// handles a variable in a denominator, moves all terms left, can divide by -1 or by a
        /// leading fraction, and sends linear equations to the general solver. Its flags work like
        /// those of QuadraticEquation.
        /// </summary>
        public StepHolder QuadraticEquation2(bool initialProb, bool showAbc,
            bool dis, bool setEqualToZero, bool divideEachTerm)
        {
            var retVal = new StepHolder();
            //solve the quadratic using the quadratic formula.
            var simpLeftCompVarInExpScientNotat = new StepHolder();
            var stepcollectionoper2 = new StepHolder();
            // The formula in the solver's string notation: a backslash marks the plus-minus and
            // tildes enclose the radical, as in the parts built below.
            string quadFormSolveVarFrac = Var + CEqTxt.Equal + 
                "(-b\\~b^2^-4ac~)/2a";
            // A plain expression is treated as an expression equal to zero.
            if (!CEqTxt.isEquation && !CEqTxt.IsInequality) {
                CEqTxt = new EquationStr(CEqTxt.str + "=0");
            }
            if (CEqTxt.HasVarInDenom())
            {
                // When the right side has Var in a denominator, the sides are swapped with the
                // relation flipped so that only the left side needs combining.
                if (CEqTxt.RightSide.hasVarInDenom())
                {
                    CEqTxt = new EquationStr(CEqTxt.RightSide.str + CEqTxt.FlipEqual() + CEqTxt.LeftSide);
                    simpLeftCompVarInExpScientNotat.add(CEqTxt.str
                        , "Switch sides to get #" + CEqTxt + "#.", "", "");
                }
                // Combines the left side into one fraction. While it runs, endPoly shows the right
                // side after each step; endPoly is then cleared so later steps don't show it.
                StepHolder combine = new CompoundPolyOper(CEqTxt.LeftSide.str
                    , ProbInfo).combineToSingle();
                simpLeftCompVarInExpScientNotat.endPoly = "=" + CEqTxt.RightSide.str;
                simpLeftCompVarInExpScientNotat.merge(combine
                    , "Combine the left side of the equation #" + CEqTxt.str + "#.");
                CEqTxt = new EquationStr(combine.lastOrOriginal(CEqTxt.LeftSide.str) +
                    "=" + CEqTxt.RightSide.str);
                simpLeftCompVarInExpScientNotat.endPoly = "";
                simpLeftCompVarInExpScientNotat.merge(checkForVarInDenom());
            }
            // Stops early with only the simplification steps when the equation is already solved,
            // when the previous step finished the problem, or when Var appears in an exponent.
            if (CEqTxt.get_equationComplete(Var) || 
                simpLeftCompVarInExpScientNotat.problemComplete || 
                CEqTxt.hasVarInExp())
            {
                retVal.merge(simpLeftCompVarInExpScientNotat);
                return retVal;
            }
            if (CEqTxt.RightSide.isCompound)
            {
                simpLeftCompVarInExpScientNotat.merge(SimplifyRightSide(true, false,false,false, false));
                simpLeftCompVarInExpScientNotat.merge(SimplifyRightSide(false, false, false, false, false));
            }
            if (CEqTxt.LeftSide.isCompound)
            {
                simpLeftCompVarInExpScientNotat.merge(SimplifyLeftSide(false, false, true, false));
            }
            simpLeftCompVarInExpScientNotat.merge(SetEqualToZero());

            var didSwitchSides = false;
            // Sets the flag when any left-side term is negative and of degree 2 in Var.
            foreach (var expr in CEqTxt.LeftSide.getExprAll())
            {
                if (new PolyStr(expr.str).FindDegreeLagrange(Var, 3) == 2 && expr.isNegative)
                    didSwitchSides = true;
            }

            // When the left side is a single non-compound side equal to zero with a negative
            // squared term, and both showAbc and divideEachTerm are set, every term is divided by
            // -1 so that a is positive.
            if ((!CEqTxt.LeftSide.isCompound && CEqTxt.RightSide.isZero()) && didSwitchSides && showAbc && divideEachTerm)
            {
                simpLeftCompVarInExpScientNotat.merge(DivideEachTerm(new CompoundExprStr("-1"), "", false, false, false, false));
            }

            // Also divides by -1 when the first left-side term is negative, as long as
            // divideEachTerm is set.
            if (!CEqTxt.LeftSide.isCompound && CEqTxt.RightSide.isZero() &&
                (CEqTxt.LeftSide.getExpr(0).isNegative && divideEachTerm))
            {
                simpLeftCompVarInExpScientNotat.merge(DivideEachTerm(new CompoundExprStr("-1"), "", false, false, false, false));

            }
            // An expression that is still not an equation, function or inequality and has one
            // variable gets a step that adds "=0".
            if (!CEqTxt.isEquation && !CEqTxt.isFunction() &&
                !CEqTxt.IsInequality && CEqTxt.variableCount == 1)
            {
                simpLeftCompVarInExpScientNotat.add(CEqTxt + "=0", "", "", "");
            }

            retVal.merge(simpLeftCompVarInExpScientNotat, "Simplify the quadratic and set the right side equal to #0#.");
            if (retVal.last != "")
                CEqTxt = new EquationStr(retVal.last);


            // Keeps the zero-form equation for FindSolutionSet when the relation is an inequality.
            var toSolve = CEqTxt.str;

            // A degree of 1 means the equation is linear, so it is passed to the general solver
            // and no formula is used.
            if (CEqTxt.FindDegreeLagrange(Var, 2) == 1) // not quadratic
            {
                var eqOp = new EquationOperCore(toSolve, ProbInfo, Var, "");
                retVal.merge(eqOp.Solve());
                return retVal;
            }

            if (CEqTxt.IsQuadratic(Var) || CEqTxt.order == 2)
            {
                // A fractional leading term is divided out of every term so that the coefficients
                // come out whole.
                if (CEqTxt.LeftSide.getExpr(0).IsFraction && divideEachTerm)
                {
                    retVal.merge(DivideEachTerm(new CompoundExprStr(CEqTxt.LeftSide.getExpr(0).str).getExprExceptVar(Var), "", false, false, false, false));
                }


                string a = "";
                string b = "";
                string c = "";
                string divParts = "";
                ExprStr aNode;
                ExprStr bNode;
                ExprStr cNode;
                foreach (var expr in CEqTxt.LeftSide.getExprAll())
                {
                    EquationStr term;
                    // For a term with a radical, only the tilde-separated pieces that hold Var are
                    // kept, joined by '*', so the degree is measured from the variable parts
                    // alone.
                    if (expr.hasRadical)
                    {
                        divParts = "";
                        foreach (var str in expr.str.Split('~'))
                        {
                            if (str.Contains(Var))
                                divParts += str + "*";
                        }
                        term = new EquationStr(divParts.TrimEnd('*'));
                    } else
                    {
                        term = new EquationStr(expr.str);
                    }
                    
                    // The coefficient with its sign in front; like terms are joined as text, so 3x
                    // and 2x give b "+3+2".
                    string noVarStr = expr.getExprExceptVar(Var).addplus();

                    // A term is put into a, b or c by its order in Var or by the degree found with
                    // FindDegreeLagrange; any term that is neither degree 2 nor degree 1 goes to
                    // c.
                    if (term.get_order(Var) == 2 || 
                        new PolyStr(term.str).FindDegreeLagrange(Var, 2) == 2)
                        a += noVarStr;
                    else if (term.get_order(Var) == 1 || 
                        new PolyStr(term.str).FindDegreeLagrange(Var, 1) == 1)
                        b += noVarStr;
                    else
                        c += noVarStr;
                }
                a = a.TrimEnd('+');
                // A coefficient with no terms becomes "0", so x^2-9 gives b=0.
                if (a == "")
                    a = "0";

                b = b.TrimEnd('+');
                if (b == "")
                    b = "0";

                c = c.TrimEnd('+');
                if (c == "")
                    c = "0";

                aNode = new ExprStr(a);
                bNode = new ExprStr(b);
                cNode = new ExprStr(c);

                // Same output choices as the node version: the form with "=0", the form without
                // "=0", or the discriminant; each returns early.
                if (showAbc && setEqualToZero)
                {
                    retVal.add("a" + Var + "^2^+b" + Var + "+c=0", "Once the quadratic is in standard form, the values of #a#, #b#, and #c# can be found.", "", "");
                    retVal.add("a=" + aNode.str + ", b=" + bNode.str + ", c=" + cNode.str, "Use the standard form of the equation to find #a#, #b#, and #c# for this quadratic.", "", "");
                    return retVal;

                }
                if (!setEqualToZero)
                {
                    retVal.add("a" + Var + "^2^+b" + Var + "+c", "Once the quadratic is in standard form, the values of #a#, #b#, and #c# can be found.", "", "");
                    retVal.add("a=" + aNode.str + ", b=" + bNode.str + ", c=" + cNode.str, "Use the standard form of the equation to find #a#, #b#, and #c# for this quadratic.", "", "");
                    return retVal;

                }
                else
                {
                    if (dis)
                    {
                        retVal.add("b^2^-4ac", "The discriminant of a quadratic is the expression inside the radical of the quadratic formula.", "", "");
                        retVal.add("((" + bNode.str + ")^2^-4(" + aNode.str + ")(" + cNode.str + "))"
                            , "Substitute in the values of #a#, #b#, and #c#.", "", "");
                        // The substituted discriminant text is simplified to a number and added as
                        // the last step.
                        retVal.merge(new PolyOper(retVal.last, ProbInfo).simplify(false)
                            , "Evaluate the result to find the discriminant.");
                        return retVal;
                    }

                    retVal.add(quadFormSolveVarFrac, "Use the quadratic formula to find the solutions.", "", "");
                    
                    // The extra form of the formula also states the standard form it applies to.
                    retVal.addAltStepToLast(Var + CEqTxt.Equal +
                        "(-b\\~b^2^-4ac~)/2a where a" + Var + "^2^+b" + Var + "+c=0");

                    string pt1 = "Substitute the values #a=" + aNode.str + "#, #b=" + bNode.str + "#, and #c=" + cNode.str +
                        "# into the quadratic formula and solve for #" + Var + "#.";

                    string part1, part2, part3;
                    // A negative, fractional or radical b is wrapped as -(b) so that the sign
                    // applies to all of it; any other b is negated directly after its leading plus
                    // is removed.
                    if (bNode.isNegative || bNode.IsFraction || bNode.hasRadical)
                    {
                        part1 = "-(" + bNode.str + ")";
                        // The radical with index 2 around b^2-4ac, written in the solver's
                        // ~;index;...~ form.
                        part2 = "~;2;((" + bNode.str + ")^2^-4(" + aNode.str + ")(" + cNode.str + "))~";
                        part3 = "(2(" + aNode.str + "))";
                    }
                    else
                    {
                        
                        part1 = "-" + bNode.replaceFrontPlus();
                        part2 = "~;2;((" + bNode.str + ")^2^-4(" + aNode.str + ")(" + cNode.str + "))~";
                        part3 = "(2(" + aNode.str + "))";
                    }
                    // startPoly and endPoly frame each sub-simplification so every step shows the
                    // whole formula. While the -b part simplifies, the text before it is "x=(" and
                    // the text after it is the radical and the denominator.
                    retVal.startPoly = Var + CEqTxt.Equal + "(";
                    retVal.add(part1 + "\\" + part2 + ")/" + part3, pt1, "", "");
                    retVal.endPoly = "\\" + part2 + ")/" + part3;
                    var p1Op = new PolyOper(part1, ProbInfo);
                    var tempParen = p1Op.simplify(false);
                    tempParen.CreateMoreSteps("Simplify the numerator portion of the quadratic formula.");
                    retVal.merge(tempParen);
                    // Keeps the original part when simplification returned nothing. The same is
                    // done for the radical and the denominator.
                    string p1 = tempParen.last == "" ? part1 : tempParen.last;
                    // The simplified -b part joins the prefix, so the radical's steps show it
                    // before the plus-minus.
                    retVal.startPoly = retVal.startPoly + p1 + "\\";
                    retVal.endPoly = ")/" + part3;

                    var p2Op = new PolyOper(part2, ProbInfo);
                    var tempRadical = p2Op.simplify(false);
                    tempRadical.CreateMoreSteps("Simplify the section inside the radical.");
                    retVal.merge(tempRadical);
                    // The simplified discriminant is also added as its own step.
                    retVal.add(tempRadical.last, "Simplify the discriminant.", "", "");
                    string p2 = tempRadical.last == "" ? part2 : tempRadical.last;
                    retVal.startPoly = retVal.startPoly + p2 + ")/(";
                    retVal.endPoly = ")";
                    var p3Op = new PolyOper(part3, ProbInfo);
                    var tempParen2 = p3Op.simplify(false);
                    tempParen2.CreateMoreSteps("Simplify the denominator of the quadratic formula.");
                    retVal.merge(tempParen2);

                    retVal.add(tempParen2.last, "Simplify the denominator.", "", "");
                    string p3;
                    // The simplified denominator is put in parentheses so that it divides the
                    // whole numerator.
                    if (tempParen2.last != "")
                        p3 = "(" + tempParen2.last + ")";
                    else
                        p3 = part3;
                    retVal.endPoly = "";
                    retVal.startPoly = "";
                    string quadForm = "";
                    // Lists the -b part, the coefficient in front of the radical (1 when there is
                    // none) and the denominator, then finds their GCF. If the -b part is -2, the
                    // radical comes out as 2 times the square root of 3 and the denominator is 2,
                    // the GCF is 2.
                    string polyListSimpQuadForm = p1 + "," +
                        (new CompoundFactorStr(p2).frontTerm.str == ""
                        ? "1"
                        : new CompoundFactorStr(p2).frontTerm.str) + "," + p3;
                    string polyListGcfQuadForm = new PolyListOper(polyListSimpQuadForm
                        , ProbInfo).findGCFForPolyList().last;
                    string tempRes1;
                    string tempRes2;
                    string tempRes3;
                    // With a GCF of 1 the three parts are only cleaned; otherwise each one is
                    // divided by the GCF. In the example this gives -1, root 3 and 1.
                    if (new ExprStr(polyListGcfQuadForm).isOne())
                    {
                        tempRes1 = new PolyOper(p1, ProbInfo).clean(false).lastOrOriginal(p1);
                        tempRes2 = new PolyOper(p2, ProbInfo).clean(false).lastOrOriginal(p2);
                        tempRes3 = new PolyOper(p3, ProbInfo).clean(false).lastOrOriginal(p3);
                    }
                    else
                    {
                        tempRes1 = new PolyOper(p1 + "/" + polyListGcfQuadForm, ProbInfo).simplify(false).lastOrOriginal(p1 + "/" + polyListGcfQuadForm);
                        tempRes2 = new PolyOper(p2 + "/" + polyListGcfQuadForm, ProbInfo).simplify(false).lastOrOriginal(p2 + "/" + polyListGcfQuadForm);
                        tempRes3 = new PolyOper(p3 + "/" + polyListGcfQuadForm, ProbInfo).simplify(false).lastOrOriginal(p3 + "/" + polyListGcfQuadForm);
                    }
                    // Builds the exact form, leaving out a zero -b part or a zero radical; when
                    // both are zero quadForm stays empty, and the two roots are shown separately
                    // below.
                    quadForm = new ExprStr(tempRes1).isZero() ? "" : tempRes1;
                    quadForm += new ExprStr(tempRes2).isZero() ? "" : "\\" + tempRes2;
                    string tempQuadForm = "(" + p1 + "\\" + p2 + ")/" + p3;


                    var expr3 = new ExprStr(tempRes3);

                    // A negative denominator is made positive and the numerator is negated to
                    // match; the denominator is written only when it isn't 1.
                    if (expr3.isNegative)
                    {
                        tempRes3 = expr3.absNoSign();
                        p1 = new PolyOper("-(" + p1 + ")", ProbInfo).simplify(false).last;
                        tempRes1 = new PolyOper("-(" + tempRes1 + ")", ProbInfo).simplify(false).last;
                        p3 = p3.Replace("-", "+");
                        quadForm = new ExprStr(tempRes1).isZero() ? "" : tempRes1;
                        quadForm += new ExprStr(tempRes2).isZero() ? "" : "\\" + tempRes2;
                        if (!new ExprStr(tempRes3).isOne())
                            quadForm = "(" + quadForm + ")/" + tempRes3;
                    }
                    else
                    {
                        quadForm = (new ExprStr(tempRes3).isOne() ? quadForm : "(" + quadForm + ")/" + tempRes3.TrimStart('+'));
                    }
                    // Folds the sign pairs left by joining strings, so "x++2" becomes "x+2" and
                    // "x-+2" becomes "x-2".
                    quadForm = quadForm.Replace("++", "+").Replace("-+", "-");

                    // The plus root: the plus-minus becomes "+" between the simplified -b part and
                    // the radical.
                    string n1 = "(" + p1 + "+" + p2 + ")/" + p3;
                    n1 = n1.Replace("++", "+");
                    n1 = n1.Replace("-+", "-");
                    var r1 = new StepReplacer(true, false);
                    // The replacer takes parts of the expression out as variables listed in
                    // r1.used; after simplification each one is put back into the steps with its
                    // value.
                    var n11 = r1.replaceOutEq(new EquationStr(n1));
                    
                    retVal.startPoly = Var + CEqTxt.Equal;

                    var plusPortionEstimate = new PolyOper(n11, ProbInfo);
                    var plusPortionResult = plusPortionEstimate.simplify(false);

                    // When simplification records no steps, a single step with the simplified
                    // result is added, so .last below always holds a root.
                    if (!plusPortionResult.Any())
                    {
                        plusPortionResult.Add(new ProbStep
                        {
                            new Explanation("Simplify the expression."),
                            new Explanation("{0}", plusPortionEstimate.getSimplified())
                        });
                    }

                    foreach (var replacement in r1.used)
                    {
                        plusPortionResult.replaceVarWithValue(replacement, r1.get_val(replacement));
                    }

                    // Outside an initial problem, each root's steps are grouped under their own
                    // heading.
                    if (!initialProb)
                    {
                        plusPortionResult.CreateMoreSteps(new Explanation("Simplify the expression to solve for the {0} portion of the {1}.", OperatorLiteral.Plus, OperatorLiteral.PlusMinus));
                    }
                    

                    // The minus root uses the same replacer, so the same parts are taken out and
                    // put back.
                    n1 = "(" + p1 + "-" + p2 + ")/" + p3;
                    n1 = n1.Replace("-+", "-");
                    n1 = n1.Replace("++", "+");
                    var simp2 = new PolyOper(r1.replaceOutEq(new EquationStr(n1)), ProbInfo);
                    var minusPortionResult = simp2.simplify(false);
                    if (!minusPortionResult.Any())
                    {
                        minusPortionResult.Add(new ProbStep
                        {
                            new Explanation("Simplify the expression."),
                            new Explanation("{0}", simp2.getSimplified())
                        });
                    }
                    foreach (var replacement in r1.used)
                    {
                        minusPortionResult.replaceVarWithValue(replacement, r1.get_val(replacement));
                    }

                    if (!initialProb)
                    {
                        minusPortionResult.CreateMoreSteps(new Explanation("Simplify the expression to solve for the {0} portion of the {1}.", OperatorLiteral.Minus, OperatorLiteral.PlusMinus));
                    }
                    

                    // With no exact form, the plus and minus results are shown as separate steps;
                    // otherwise a single step gives the exact form.
                    if (quadForm == "")
                    {
                        retVal.Add(new ProbStep
                                    {
                                        new Explanation("Solve the plus portion of {0}, {1}.", OperatorLiteral.PlusMinus, n1),
                                        new Explanation("{0}", plusPortionResult.last)
                                    });
                        retVal.Add(new ProbStep
                                    {
                                        new Explanation("Solve the minus portion of {0}, {1}.", OperatorLiteral.PlusMinus, n1),
                                        new Explanation("{0}", minusPortionResult.last)
                                    });
                    }
                    else
                    {
                        retVal.add(quadForm, "Simplify #" + tempQuadForm + "#.", "", "");
                    }
                    
                    retVal.startPoly = "";
                    var answers = new ArrayList();

                    if (CEqTxt.Equal == "=")
                    {
                        // The roots are the right sides of the last plus and minus steps; equal
                        // text is reported once as a double root.
                        var root1 = new EquationStr(plusPortionResult.last).RightSide.str;
                        var root2 = new EquationStr(minusPortionResult.last).RightSide.str;

                        string soln;
                        if (root1 == root2)
                        {
                            soln = Var + CEqTxt.Equal + root1 + " Double roots.";
                        }
                        else
                        {
                            soln = Var + CEqTxt.Equal + root1 + "," + root2;
                        }

                        retVal.add(soln,
                        "The final answer is the combination of both solutions.", "", "");
                        retVal.solveMethod = "QuadraticFormula";
                    }
                    else
                    {
                        // For an inequality the roots, without leading plus signs, go to
                        // FindSolutionSet with the zero-form equation.
                        answers.Add(new EquationStr(plusPortionResult.last).RightSide.replaceFrontPlus());
                        answers.Add(new EquationStr(minusPortionResult.last).RightSide.replaceFrontPlus());
                        retVal.merge(FindSolutionSet(CEqTxt.Equal, answers, null, null, null, toSolve));
                    }

                    CEqTxt = new EquationStr(retVal.last);
                    // quadraticForm is set only when the radical part still has a radical or an
                    // imaginary unit, so rational roots don't get an exact-form entry.
                    if (quadForm != "")
                    {
                        if (new ExprStr(p2).hasRadical || new ExprStr(p2).hasImag())
                        {
                            retVal.quadraticForm = Var + CEqTxt.Equal + quadForm;
                        }
                    }

                    if (initialProb && CEqTxt.get_equationComplete(Var)&&
                        !CEqTxt.RightSide.hasVariable() && CEqTxt.RightSide.hasRadical)
                    {
                        // Each comma-separated root is turned into a decimal, parsed as a double
                        // and rounded to 12 places; Double.Parse throws if the decimal text is not
                        // a number.
                        string approx = CEqTxt.RightSide.str.Split(',').Aggregate("",
                            (current, sol) => current + (Math.Round(Double.Parse(new ExprStr(sol).toDecimalStr()),12) + ","));
                        approx = approx.TrimEnd(',');
                        retVal.AddToLastStep(new Explanation("{0}", Var + "APPROX" + approx));
                        // As in the node version, the approximation is added to quadraticForm
                        // inside <N>...<n>.
                        if (retVal.quadraticForm != null)
                            retVal.quadraticForm += "<N>" + Var + "APPROX" + approx + "<n>";
                    }
                    retVal.problemComplete = true;
                    retVal.noGraphOverride = true;
                    return retVal;
                }

            }
            else
            {
                // Reached when the equation is not quadratic; the higher-order path works as in
                // QuadraticEquation.
                if (!CEqTxt.RightSide.hasVarInDenom(Var) & !CEqTxt.LeftSide.hasVarInDenom(Var))
                {
                    retVal.Clear();
                    if (CEqTxt.order > 2)
                    {
                        var cde = FindHighOrderRoots();
                        if (cde.last != "")
                        {
                            retVal.merge(cde);
                            retVal.problemComplete = true;
                            return retVal;
                        }
                    }
                    else
                    {
                        stepcollectionoper2 = new StepHolder();
                    }
                }
            }

            if (!initialProb)
            {
                stepcollectionoper2.CreateMoreSteps("Use the quadratic formula to find the solutions to the equation.");
            }
            // This branch returns stepcollectionoper2, not retVal.
            return stepcollectionoper2;
        }
        /// <summary>
        /// showAbc true with setEqualToZero false takes the branch that shows the standard form
        /// without "=0" and the a, b, c values. The common denominator is not cleared first.
        /// </summary>
        public StepHolder AbcQuadratic(bool OriginIsPoly)
        {
            var sol = new StepHolder();
            sol.merge(QuadraticEquation(  true, true, false, false, false));
            return sol;
        }
        /// <summary>
        /// dis true stops after the discriminant. showAbc is false, so the fractions are cleared
        /// first and the discriminant is that of the cleared equation.
        /// </summary>
        public StepHolder Discriminant()
        {
            var sol = new StepHolder();
            sol.merge(QuadraticEquation(  true, false, true, true, true));
            return sol;
        }
        /// <summary>
        /// Runs the discriminant steps and reads the last step as a number. If it doesn't parse,
        /// for example because it is a fraction or an expression, only the discriminant steps are
        /// returned.
        /// </summary>
        public StepHolder NatureOfRoots()
        {
            var sol = new StepHolder();
            sol.merge(QuadraticEquation(  true, false, true, true, true));
            double disc;
            if (!Double.TryParse(sol.last, out disc))
                return sol;
            var desc = new ProbStep();
            // This literal node is what the explanations below print where they name the
            // discriminant.
            var literalNode = SolverParser.MakeNode("<Z>TRI<z>");
            desc.Add(Explanation.MakeWordExplanation("The nature of the roots of the quadratic can fall into one of three categories depending on the value of the discriminant ({0}):", literalNode));
            desc.Add(Explanation.MakeBlankExplanation());
            desc.Add(Explanation.MakeWordExplanation("{0} means there are {1} distinct real roots.", new ExpressionListLiteral(literalNode, ">", RationalNumber.Zero), RationalNumber.Two));
            desc.Add(Explanation.MakeWordExplanation("{0} means there are {1} equal real roots, or {2} distinct real root.", new ExpressionListLiteral(literalNode, "=", RationalNumber.Zero), RationalNumber.Two, RationalNumber.One));
            desc.Add(Explanation.MakeWordExplanation("{0} means there are no real roots, but {1} complex roots.", new ExpressionListLiteral(literalNode, "<", RationalNumber.Zero), RationalNumber.Two));
            desc.Add(Explanation.MakeBlankExplanation());
            // A positive value gives two real roots, a negative one gives two complex roots, and
            // any other value (exactly zero) gives one repeated real root.
            if (disc > 0)
            {
                desc.Add(Explanation.MakeWordExplanation("Since the discriminant is greater than {0}, there are two real roots.", RationalNumber.Zero));
                desc.Add(Explanation.MakeMathExplanation("Two Real Roots"));
                sol.Add(desc);
            }
            else
                if (disc < 0)
                {
                    desc.Add(Explanation.MakeWordExplanation("Since the discriminant is less than {0} there are no real roots. Instead, there are two complex roots.", RationalNumber.Zero));
                    desc.Add(Explanation.MakeMathExplanation("Two Complex Roots"));
                    sol.Add(desc);
                }
                else
                {
                    desc.Add(Explanation.MakeWordExplanation("Since the discriminant is equal to {0}, there are two equal roots, or one distinct real root.", RationalNumber.Zero));
                    desc.Add(Explanation.MakeMathExplanation("One Real Root"));
                    sol.Add(desc);
                }

            return sol;
        }
    }
}
