/*
 * Solves algebra equations and inequalities step by step. It rewrites the current equation text
 * held in CEqTxt and records each rewrite, with its explanation, in a StepHolder that is returned
 * to the caller. Its methods move terms between sides, divide or multiply through, simplify one
 * side at a time with PolyOper or CompoundPolyOper, factor, take roots or logarithms, and check
 * candidate solutions by substituting them back. Before a one-side change is merged, startPoly or
 * endPoly is set to the untouched part of the equation, and it is cleared afterwards. CEqTxt is
 * shared mutable state: most methods rebuild it from the last step when that step is non-empty, so
 * each call sees the equation the previous call left, and the order of calls decides the result.
 * Sub-equations, such as one factor set to zero, are handed to new EquationOperCore or
 * EquationOper instances, and their steps are merged back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.General;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;

namespace Solver.Equations
{
    /// <summary>
    /// Every method reads CEqTxt without a null check, so it has to hold an equation before any
    /// method is called. The flag fields below keep their values between calls and shape later
    /// steps.
    /// </summary>
    internal abstract class EquationOperBase
    {
        /// <summary>
        /// Passed to every PolyOper, CompoundPolyOper and EquationOperCore built here.
        /// SimplifyRightSide can set its forceDegrees and forceRadians values, and those settings
        /// then stay for every later call on this instance.
        /// </summary>
        protected Solver.Input.ProblemInfo ProbInfo = new Solver.Input.ProblemInfo();
        /// <summary>
        /// The equation being worked on. Methods that change it replace it with a new EquationStr
        /// built from their last step text. An empty step text leaves it as it was.
        /// </summary>
        internal EquationStr CEqTxt;
        /// <summary>
        /// Passed as the fourth constructor argument of the EquationOperCore instances that
        /// RationalSolution creates to solve the equations it derives.
        /// </summary>
        public bool Isolate;
        /// <summary>
        /// Persists between calls. Simplify(bool, bool, bool) and MoveAllVariablesToLeft(bool,
        /// bool) overwrite it, and the side simplifications and MoveAllVariablesToLeft read it
        /// later.
        /// </summary>
        public bool ForceArrange;
        /// <summary>
        /// The variable being solved for. It decides which terms count as variable terms when
        /// moving sides, appears in explanation text, and is replaced by candidate values as plain
        /// text during validation.
        /// </summary>
        public string Var { get; set; }
        /// <summary>
        /// When set, RationalSolution substitutes its candidate solutions into this equation. When
        /// it is null or empty, RationalSolution uses CEqTxt as it stands on entry.
        /// </summary>
        public string OrigEquation { get; set; }
        public bool NoValidate { get; set; }
        public bool NoTrigPeriod { get; set; }
        /// <summary>
        /// When true, SolveByTakingRoot and SolveByFactoring attach "(Multiplicity of n)" to each
        /// root. For a factor, n is the factor's power, for example 3 for (x+5)^3.
        /// </summary>
        public bool Multiplicity { get; set; }
        public bool NoMinimizeTrig { get; set; }
        public bool OnlyOneTrig { get; set; }
        /// <summary>
        /// When true, SetupEquationRational adds no steps.
        /// </summary>
        public bool NoRational { get; set; }
        /// <summary>
        /// When true, SetupEquationRational adds no steps. It is also handed to the right-side
        /// simplification in DivideEachTerm and to PolyOper in MoveToRightSide and MoveToLeftSide.
        /// </summary>
        public bool DivideIt { get; set; }
        /// <summary>
        /// SimplifyRightSide copies isRadians and isDegrees into ProbInfo only when exactly one of
        /// the two is true. When both are equal, ProbInfo keeps its own settings.
        /// </summary>
        public bool isRadians { get; set; }
        public bool isDegrees { get; set; }

        /// <summary>
        /// Rebuilds a sum from a list of term nodes; SetEqualToZero uses it for what is still on
        /// the right side. An empty list gives zero, so the right side ends as 0 once every term
        /// has moved.
        /// </summary>
        public Node remainingNodes(List<Node> terms)
        {
            if (terms.Count == 0)
            {
                return RationalNumber.Zero;
            }
            if (terms.Count == 1)
            {
                return terms[0];
            }
            // Terms fold from the left: [a, b, c] becomes Addition(Addition(a, b), c).
            Node acc = terms[0];
            return terms.Skip(1).Aggregate(acc, (current1, term) => new Addition(current1, term));
        }

        /// <summary>
        /// Moves the right side's terms to the left one at a time, one step per term, until the
        /// right side is 0, then optionally simplifies. divideIt is passed to Simplify, and
        /// noSimplify skips Simplify. Nothing happens when the equation is always true or its right
        /// side text is empty.
        /// </summary>
        public StepHolder SetEqualToZero (bool divideIt, bool noSimplify)
        {
            StepHolder stp = new StepHolder();

            // & does not short-circuit, so RightSide.str is read even when AlwaysTrue() is true.
            if (! CEqTxt.AlwaysTrue() & CEqTxt.RightSide.str != "")
            {
                Node leftTree = SolverParser.MakeNode(CEqTxt.LeftSide.str);
                Node rightTree = SolverParser.MakeNode(CEqTxt.RightSide.str);
                // The terms are taken once from the original right side. rightTree is rebuilt from
                // the unmoved tail of this list on each pass.
                List<Node> terms = rightTree.EnumerateOver<Addition>().ToList();
                // A right side that is already zero needs no moves, so no steps are added and
                // CEqTxt is left unchanged.
                if (!rightTree.Equals(RationalNumber.Zero))
                {
                    // Trace for x=3+y with terms [3, y]. Pass 1 gives left x+(-3) and right y.
                    // Pass 2 gives left x+(-3)+(-y) and right 0, because remainingNodes of an
                    // empty list returns zero. Each pass shows the whole equation at that point.
                    for (int x = 0; x < terms.Count; x++)
                    {
                        Node term = terms[x];
                        // The left tree is wrapped in a new Addition each time, so the left side
                        // grows by one negated term per pass and keeps the earlier moves.
                        leftTree = new Addition(leftTree, term.Negate());
                        rightTree = remainingNodes(terms.Skip(x + 1).ToList());
                        // A term with a leading minus is moved by adding. The explanation then
                        // shows it without the minus through term.Negate(), so -5 reads as "adding
                        // 5".
                        string plusMinus = term.HasLeadingNegative() ? "adding it to" : "subtracting it from";
                        var negated = term.HasLeadingNegative() ? term.Negate() : term;
                        stp.Add(new ProbStep(
                            new Explanation("Move {0} to the left side of the equation by " + plusMinus + " both sides. The " +
                                    "goal is to have all terms on the left side equal to {1}.", new object[] { negated, 0 }),
                            new Explanation("{0}", SolverParser.MakeNode(leftTree.ToSolverFormat() + CEqTxt.Equal + rightTree.ToSolverFormat()))));
                    }

                    // The last step text holds the fully moved equation. CEqTxt must be rebuilt
                    // from it before Simplify runs, because Simplify reads CEqTxt.
                    if (stp.last != "") { CEqTxt = new EquationStr(stp.last); }
                    // Groups the per-term steps under one heading; the simplification steps are
                    // appended outside that group.
                    stp.CreateMoreSteps(new Explanation("Move all the expressions to the left side of the equation."));
                    if (!noSimplify)
                    {
                        stp.merge(Simplify(divideIt, false, ForceArrange));
                    }
                }
            }

            return stp;
        }

        /// <summary>
        /// The short overloads default divideIt to true and noSimplify to false, so
        /// SetEqualToZero() both moves and simplifies.
        /// </summary>
        public StepHolder SetEqualToZero ()
        {
            return SetEqualToZero(true);
        }

        public StepHolder SetEqualToZero (bool divideIt)
        {
            return SetEqualToZero(divideIt, false);
        }

        /// <summary>
        /// Turns a solution text into its decimal form. FindSolutionSet parses the result to sort
        /// the critical values and to key them.
        /// </summary>
        public string ConvertIneqSolutionToDecimal (string instr)
        {
            ExprStr exprStr = new ExprStr(instr);
            return exprStr.toDecimalStr();
        }

        /// <summary>
        /// Used when the equation has no variable left; tmpLeft and tmpRight are the two sides
        /// already reduced to text. The step always ends the problem. The equation shown in the
        /// explanation comes from CEqTxt, not from the two arguments.
        /// </summary>
        public StepHolder CheckEqual (string tmpLeft, string tmpRight)
        {
            StepHolder st = new StepHolder();
            Node csLeft = SolverParser.MakeNode(CEqTxt.LeftSide.str);
            Node csRight = SolverParser.MakeNode(CEqTxt.RightSide.str);
            // If either side is "Undefined", the result is No Solution. Otherwise both sides are
            // evaluated to decimals and rounded to 2 places. So 0.333 and 0.3333, both 0.33, give
            // Always True, while 0.33 and 0.34 give No Solution.
            if (tmpLeft == "Undefined" || tmpRight == "Undefined")
            {
                st.Add(new ProbStep(
                    Explanation.MakeWordExplanation("Since part of the equation is undefined, there are no solutions."),
                    new Explanation("No Solution")));
            }
            else if (!Numeric.Equals(Math.Round(new ExprStr(tmpLeft).toDecimal(), 2), Math.Round(new ExprStr(tmpRight).toDecimal(), 2))) 
            {
                st.Add(new ProbStep(
                    Explanation.MakeWordExplanation("Since {0}, there are no solutions.", new ExpressionListLiteral(csLeft, "≠", csRight, null)),
                    new Explanation("No Solution")));
            }
            else 
            {
                st.Add(new ProbStep(
                    Explanation.MakeWordExplanation("Since {0}, the equation will always be true.", new Equality(csLeft, csRight)), 
                    new Explanation("Always True")));
            }
            st.problemComplete = true;
            return st;
        }

        /// <summary>
        /// Rearranges a single-expression left side with ForceArrange on; a compound left side is
        /// left alone. endPoly holds the sign and the right side while the left side's steps are
        /// merged.
        /// </summary>
        public StepHolder ArrangeLeft ()
        {
            StepHolder stp = new StepHolder();
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            if (! CEqTxt.LeftSide.isCompound)
            {
                StepHolder tmpStp = new PolyOper(CEqTxt.LeftSide.str, ProbInfo) {ForceArrange = true}.simplify(false);
                if (tmpStp.last != "")
                {
                    CEqTxt = new EquationStr(tmpStp.last + CEqTxt.Equal + CEqTxt.RightSide.str);
                    stp.merge(tmpStp);
                }
            }

            return stp;
        }

        /// <summary>
        /// Multiplying by m is done as dividing by 1/m. MultiplyEachTerm("3") passes "1/3", which
        /// DivideEachTerm treats as a fraction and words as a multiplication.
        /// </summary>
        public StepHolder MultiplyEachTerm (string multiplyBy)
        {
            CompoundExprStr divExpr = new CompoundExprStr("1/" + multiplyBy);
            return DivideEachTerm(divExpr);
        }

        /// <summary>
        /// Divides both sides by divExpr, flips an inequality sign for a negative divisor, then
        /// simplifies both sides and wraps the steps in two levels of headings. explIn replaces the
        /// closing period of the explanation. noSimp keeps products unexpanded, eachExpr is passed
        /// to each side's divideEachTerm, and forceToSingle is passed to both side simplifications.
        /// </summary>
        public StepHolder DivideEachTerm (CompoundExprStr divExpr, string explIn, bool noSimp,
                                          bool divideIt, bool eachExpr, bool forceToSingle)
        {
            StepHolder stp = new StepHolder();
            string step;
            EquationStr origEq = new EquationStr(CEqTxt.str);

            // Dividing by 1 changes nothing and dividing by 0 is not allowed. In both cases an
            // empty holder is returned and CEqTxt is left as it was.
            if (! divExpr.isOne() && ! divExpr.isZero())
            {
                string tmpEq = CEqTxt.LeftSide.divideEachTerm(divExpr, eachExpr);
                // divNum is computed only for a divisor without a variable. Otherwise it stays 0,
                // and only isNegative can flag a negative divisor.
                double divNum = 0;
                if (! divExpr.hasVariable())
                {
                    divNum = divExpr.toDecimal();
                }

                // Example: dividing 2x<6 by -2 builds the new equation with CEqTxt.FlipEqual() in
                // place of the current sign, so the inequality reverses direction.
                if (divNum < 0 || divExpr.isNegative)
                {
                    tmpEq += CEqTxt.FlipEqual();
                }
                else
                {
                    tmpEq += CEqTxt.Equal;
                }

                tmpEq += CEqTxt.RightSide.divideEachTerm(divExpr, eachExpr);
                // Fractions and -1 are worded as multiplication by divExpr.invert(false); other
                // divisors are worded as division. The equation named in the text is CEqTxt as it
                // was before the division.
                if (divExpr.IsFraction || divExpr.isNegOne())
                {
                    step = "Multiply each term in #" + CEqTxt.str + "# by #" + divExpr.invert(false) + "#";
                }
                else
                {
                    step = "Divide each term in #" + CEqTxt.str + "# by #" + divExpr.str + "#";
                }
                // temp keeps the wording without its suffix. It becomes the heading further down
                // when the divisor is -1.
                string temp = step;
                if (explIn != "")
                {
                    step += explIn;
                }
                else
                {
                    step += ".";
                }
                if (divExpr.isNegative & CEqTxt.IsInequality)
                {
                    step += "  When multiplying or dividing both sides of an inequality by a negative value, " +
                            "flip the direction of the inequality sign.";
                }
                // CEqTxt must hold the divided equation at this point, because the side
                // simplifications below read it.
                stp.@add (tmpEq, step);
                CEqTxt = new EquationStr(tmpEq);

                StepHolder leftSimp = new StepHolder();
                StepHolder rightSimp;

                // With a decimal divisor and a single term on the original left side, the left
                // side is simplified once and described as cancelling the divisor. endPoly frames
                // that step with the right side and is cleared right after.
                if (divExpr.hasDecimal() & origEq.LeftSide.numberOfTerms == 1)
                {
                    leftSimp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
                    string lsstr = new PolyOper(new EquationStr(tmpEq).LeftSide.str, ProbInfo).simplify(false).last;
                    leftSimp.@add(lsstr, "Cancel the common factor of #" + divExpr.str + "#.");
                    leftSimp.endPoly = "";
                    CEqTxt = new EquationStr(leftSimp.last);
                }
                else if (noSimp)
                {
                    leftSimp = SimplifyLeftSide(true, false, false, forceToSingle);
                }
                else
                {
                    leftSimp = SimplifyLeftSide(false, !forceToSingle, false, forceToSingle);
                }

                // The right side uses the DivideIt field, not the divideIt parameter. noSimp also
                // sets its noMultiply argument.
                if (noSimp)
                {
                    rightSimp = SimplifyRightSide(DivideIt, forceToSingle, true);
                }
                else
                {
                    rightSimp = SimplifyRightSide(DivideIt, forceToSingle);
                }

                // "cancelling the common factors" is used when the original left side had a
                // fraction, or when the divisor is not a fraction and its numerator's front term
                // is not -1. Otherwise the text says "multiplying out".
                if (origEq.LeftSide.hasFraction | (! divExpr.IsFraction && ! divExpr.numerator.frontTerm.isNegOne)) 
                {
                    step = "Simplify the left side of the " + CEqTxt.EquationType() + " by cancelling the common factors.";
                }
                else 
                {
                    step = "Simplify the left side of the " + CEqTxt.EquationType() + " by multiplying out all the terms.";
                }
                // The left side's heading is set here, before its steps are merged further down.
                leftSimp.CreateMoreSteps(step);

                // A division by zero found while simplifying the left side ends the problem at
                // this point, and the right side's steps are not merged.
                if (leftSimp.divideByZero)
                {
                    stp.merge(leftSimp);
                    if (stp.last != "")
                    {
                        CEqTxt = new EquationStr(stp.last);
                    }
                    stp.problemComplete = true;
                    return stp;
                }

                if (origEq.RightSide.hasFraction || (! divExpr.IsFraction && ! divExpr.numerator.frontTerm.isNegOne)) 
                {
                    step = "Simplify the right side of the " + CEqTxt.EquationType() + " by simplifying each term.";
                }
                else 
                {
                    step = "Simplify the right side of the " + CEqTxt.EquationType() + " by multiplying out all the terms.";
                }

                stp.merge(leftSimp, "Simplify the left side of the equation.");
                stp.merge(rightSimp, "Simplify the right side of the equation.");

                // Only -1 can match here, because 1 was excluded at the start. The earlier step
                // text then becomes the heading.
                if (divExpr.isOne() || divExpr.isNegOne()) 
                {
                    stp.CreateMoreSteps(temp);
                }
                else if (! divExpr.IsFraction) 
                {
                    stp.CreateMoreSteps("Divide each term by #" + divExpr.str + "# and simplify.");
                }
                else 
                {
                    stp.CreateMoreSteps("Multiply each term by #" + divExpr.invert(false) + "# and simplify.");
                }

                // A second, outer heading names the original equation and the divisor and appends
                // explIn. The result is a division group inside an "eliminate the fractions"
                // group.
                if (stp.last != "")
                {
                    CEqTxt = new EquationStr(stp.last);
                    if (divExpr.IsFraction)
                    {
                        step = "Multiply each term in #" + origEq.str + "# by #" + divExpr.invert(false) +
                               "# to eliminate the fractions";
                    }
                    else
                    {
                        step = "Divide each term in #" + origEq.str + "# by #" + divExpr.str + "# to eliminate the fractions";
                    }
                    if (explIn != "")
                    {
                        step += explIn;
                    }
                    else
                    {
                        step += ".";
                    }
                    stp.CreateMoreSteps(step);
                }
            }

            return stp;
        }

        /// <summary>
        /// The shorter overloads fill in defaults in order: explIn "", noSimp false, divideIt
        /// false, eachExpr false, forceToSingle false.
        /// </summary>
        public StepHolder DivideEachTerm (CompoundExprStr divExpr)
        {
            return DivideEachTerm(divExpr, "");
        }

        public StepHolder DivideEachTerm (CompoundExprStr divExpr, string explIn)
        {
            return DivideEachTerm(divExpr, explIn, false);
        }

        public StepHolder DivideEachTerm (CompoundExprStr divExpr, string explIn, bool noSimp)
        {
            return DivideEachTerm(divExpr, explIn, noSimp, false);
        }

        public StepHolder DivideEachTerm (CompoundExprStr divExpr, string explIn, bool noSimp, bool divideIt)
        {
            return DivideEachTerm(divExpr, explIn, noSimp, divideIt, false);
        }

        public StepHolder DivideEachTerm (CompoundExprStr divExpr, string explIn, bool noSimp, bool divideIt, bool eachExpr)
        {
            return DivideEachTerm(divExpr, explIn, noSimp, divideIt, eachExpr, false);
        }

        /// <summary>
        /// Simplifies only the left side through PolyOper, with CombineNumericLogs on. The tenth
        /// constructor argument is true when the left side contains Var and expandIt is false. The
        /// right side is kept in endPoly, and CEqTxt is rebuilt only when steps were produced.
        /// </summary>
        protected StepHolder SimplifyLeftSide (bool dontMultiply, bool divideIt, bool expandIt, bool forceToSingle, bool noDoubleTriple)
        {
            StepHolder stp = new StepHolder();
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            StepHolder tmpStp = new PolyOper(CEqTxt.LeftSide.str, ProbInfo, dontMultiply, forceToSingle, true, false, divideIt, false, false,
                                   CEqTxt.LeftSide.hasVariable(Var) && ! expandIt, noDoubleTriple, false, ForceArrange, false, false) {CombineNumericLogs = true}.simplify(false);
            if (tmpStp.last != "")
            {
                CEqTxt = new EquationStr(tmpStp.last + CEqTxt.Equal + CEqTxt.RightSide.str);
                stp.merge(tmpStp);
            }

            return stp;
        }

        /// <summary>
        /// Defaults: expandIt false, forceToSingle false and, through the four-argument overload,
        /// noDoubleTriple true.
        /// </summary>
        public StepHolder SimplifyLeftSide (bool dontMultiply, bool divideIt)
        {
            return SimplifyLeftSide(dontMultiply, divideIt, false, false);
        }

        protected StepHolder SimplifyLeftSide (bool dontMultiply, bool divideIt, bool expandIt)
        {
            return SimplifyLeftSide(dontMultiply, divideIt, expandIt, false);
        }

        protected StepHolder SimplifyLeftSide (bool dontMultiply, bool divideIt, bool expandIt, bool forceToSingle)
        {
            return SimplifyLeftSide(dontMultiply, divideIt, expandIt, forceToSingle, true);
        }

        /// <summary>
        /// Simplifies only the right side, with startPoly holding the left side and the sign. An
        /// "Undefined" result ends the problem with one explaining step. When the first pass
        /// produces steps, its result is simplified a second time and both passes are merged.
        /// </summary>
        public StepHolder SimplifyRightSide(bool divideIt = false, bool forceNoDivide = false, bool noMultiply = false, bool forceArrange = false, bool noExpand = false)
        {
            StepHolder stp = new StepHolder();
            stp.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;

            // A right side that is empty or contains "()" is returned untouched, with no steps.
            if (CEqTxt.RightSide.str.Contains("()") || CEqTxt.RightSide.str == "")
            {
                return stp;
            }
               
            StepHolder tmpStp;


            // ^ is true only when exactly one flag is set. For example, isDegrees true and
            // isRadians false sets forceDegrees true and forceRadians false. The change is made on
            // ProbInfo, so it lasts for later calls.
            if (isRadians ^ isDegrees)//isDegrees and isRadians should both be false or both be true. Switch if one is true
            {
                ProbInfo.forceDegrees = isDegrees;
                ProbInfo.forceRadians = isRadians;
            }

            // The tenth argument is true when the right side contains Var or noExpand is set.
            tmpStp = new PolyOper(CEqTxt.RightSide.str, ProbInfo, noMultiply, forceNoDivide, false, false, divideIt, false,
                                  false, CEqTxt.RightSide.hasVariable(Var) ||
                                  noExpand, true, false, forceArrange, false, false).simplify(false);

			// The Undefined check runs before merging, so the holder carries only the Undefined
			// step, with problemComplete set.
			if (tmpStp.last == "Undefined")
			{
				stp.problemComplete = true;
				stp.add ("Undefined", "The equation cannot be solved because it is undefined.");
				return stp;
			}

			// If the first pass gives no steps, no second pass is made.
			if(tmpStp.last != "") 
			{
				stp.merge(tmpStp);
				CEqTxt = new EquationStr(CEqTxt.LeftSide.str + CEqTxt.Equal + tmpStp.last);
				// The second pass works on the first pass's result, and its steps are merged even
				// when empty. CEqTxt changes again only when that pass produced a result.
				tmpStp = new PolyOper(tmpStp.last, ProbInfo, noMultiply, forceNoDivide, false, false, divideIt, false, 
				                      false, CEqTxt.RightSide.hasVariable(Var) || noExpand, true,
				                      false, forceArrange, false, false).simplify(false);

				stp.merge(tmpStp);

				if(tmpStp.last != "")
				{
					CEqTxt = new EquationStr(CEqTxt.LeftSide.str + CEqTxt.Equal + tmpStp.last);
				}
			}

            return stp;
        }

        /// <summary>
        /// Simplifies the left side expression by expression through
        /// CompoundPolyOper.simplifyExpressions, keeping the right side in endPoly. The two bool
        /// parameters are not passed on.
        /// </summary>
        protected StepHolder SimplifyExprLeftSide (bool dontMultiply, bool divideIt)
        {
            StepHolder stp = new StepHolder();
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            StepHolder tmpStp = new CompoundPolyOper(CEqTxt.LeftSide.str, ProbInfo).simplifyExpressions(false, false);
            if(tmpStp.last != "") 
            {
                CEqTxt = new EquationStr(tmpStp.last + CEqTxt.Equal + CEqTxt.RightSide.str);
                stp.merge(tmpStp);
            }

            return stp;
        }

        public StepHolder SimplifyExprRightSide (bool divideIt)
        {
            return SimplifyExprRightSide(divideIt, false);
        }

        public StepHolder SimplifyExprRightSide (bool divideIt, bool forceNoDivide)
        {
            return SimplifyExprRightSide(divideIt, forceNoDivide, false);
        }

        /// <summary>
        /// Same as SimplifyExprLeftSide but for the right side, with the left side and sign in
        /// startPoly. The bool parameters are not passed on.
        /// </summary>
        public StepHolder SimplifyExprRightSide (bool divideIt, bool forceNoDivide, bool noMultiply)
        {
            StepHolder stp = new StepHolder();
            stp.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
            StepHolder tmpStp = new CompoundPolyOper(CEqTxt.RightSide.str, ProbInfo).simplifyExpressions(false, false);
            if(tmpStp.last != "") 
            {
                CEqTxt = new EquationStr(CEqTxt.LeftSide.str + CEqTxt.Equal + tmpStp.last);
                stp.merge(tmpStp);
            }

            return stp;
        }

        /// <summary>
        /// Factors each expression on the left side with CompoundPolyOper.factorExpr, keeping the
        /// right side in endPoly. dontMultiply goes to both the constructor and factorExpr.
        /// </summary>
        protected StepHolder FactorEachLeftSide (bool dontMultiply)
        {
            StepHolder stp = new StepHolder();
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            StepHolder tmpStp = new CompoundPolyOper(CEqTxt.LeftSide.str, ProbInfo, dontMultiply, false, false, false, false, false, false, false, false,
                                       false, false).factorExpr(dontMultiply);

            if(tmpStp.last != "") 
            {
                CEqTxt = new EquationStr(tmpStp.last + CEqTxt.Equal + CEqTxt.RightSide.str);
                stp.merge(tmpStp);
            }

            return stp;
        }

        protected StepHolder FactorEachLeftSide ()
        {
            return FactorEachLeftSide(false);
        }

        /// <summary>
        /// Factors each right-side expression, always calling factorExpr(true), with the left side
        /// and sign kept in startPoly.
        /// </summary>
        protected StepHolder FactorEachRightSide ()
        {
            StepHolder stp = new StepHolder();
            stp.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
            StepHolder tmpStp = new CompoundPolyOper(CEqTxt.RightSide.str, ProbInfo).factorExpr(true);

            if(tmpStp.last != "") 
            {
                CEqTxt = new EquationStr(CEqTxt.LeftSide.str + CEqTxt.Equal + tmpStp.last);
                stp.merge(tmpStp);
            }

            return stp;
        }

        /// <summary>
        /// Sets ForceArrange for this call and for every later call on the instance that reads it.
        /// </summary>
        public StepHolder Simplify (bool divideOut, bool expand, bool forceArrange)
        {
            ForceArrange = forceArrange;
            return Simplify(divideOut, expand);
        }

        /// <summary>
        /// Simplifies the right side first and then the left, each under its own heading. divideOut
        /// goes to both sides; expand goes only to the left side.
        /// </summary>
        public StepHolder Simplify(bool divideOut = false, bool expand = false)
        {
            StepHolder st = new StepHolder();
            StepHolder stRight = new StepHolder();

            stRight.merge(SimplifyRightSide(divideOut, false, false, ForceArrange, false));
            st.merge(stRight, "Simplify the right side.");
            // A right side that simplifies to Undefined sets problemComplete in SimplifyRightSide,
            // and the left side is then not simplified.
            if (st.problemComplete) { return st; }

            StepHolder stLeft = new StepHolder();
            stLeft.merge(SimplifyLeftSide(false, divideOut, expand, ForceArrange)); 
            st.merge(stLeft, "Simplify the left side.");

            // CEqTxt is rebuilt from the combined result, even though each side method has already
            // updated it.
            if (st.last != "")
            {
                CEqTxt = new EquationStr(st.last);
            }

            return st;
        }

        public StepHolder Simplify (bool divideOut)
        {
            return Simplify(divideOut, false);
        }

        /// <summary>
        /// Defaults: simplify the right side afterwards, and start with the first pass.
        /// </summary>
        protected StepHolder MoveToRightSide ()
        {
            return MoveToRightSide(false, true);
        }

        /// <summary>
        /// Moves every left-side term without Var to the right, one step per move, then simplifies
        /// the right side unless noSimplify is set. Terms joined by "*" are handled as a pair. A
        /// constant coefficient in front of the variable part is divided out instead of moved, and
        /// only on a pass where firstLoop is false.
        /// </summary>
        protected StepHolder MoveToRightSide (bool noSimplify, bool firstLoop = true)
        {
            string newnumstr = "";
            string newdenomstr = "";
            StepHolder stp = new StepHolder();
            string newstr = "";
            bool skipOne = false;

            // The count is read before the loop. The pair cases skip the next expression by
            // incrementing x.
            int theCount = CEqTxt.LeftSide.getExprAll().Count;
            for(int x = 0; x < theCount; x++) 
            {
                CompoundExprStr expr = CEqTxt.LeftSide.getExprAll(x);
                // Terms with Var stay on the left and are collected in order in newnumstr.
                if(expr.hasVariable(Var)) 
                {
                    newnumstr += expr.ToString();
                }
                else if(CEqTxt.LeftSide.get_nextOper(expr) == "*" && newnumstr == "" && ! new CompoundPolyStr(CEqTxt.LeftSide.getRemainingExpr(expr.id + 1)).
                                 hasVariable(Var))
                {
                    // This case needs three things: a constant times the next expression, nothing
                    // with Var collected yet, and no Var in the left terms after that next
                    // expression. On the first pass the pair is kept and skipOne is set. On a
                    // later pass the whole equation is divided by the constant.
                    if( ! firstLoop) 
                    {
                        string tmpCEqTxt = CEqTxt.LeftSide.getRemainingExpr(expr.id + 1) == "" ? "" : new CompoundPolyStr(CEqTxt.LeftSide.getRemainingExpr(expr.id + 1)).divideEachTerm(expr);
                        // The new left side is the next expression without its multiplication dot,
                        // plus the later left terms each divided by expr. The right side gets the
                        // terms moved so far and the old right side. step2 then shows the right
                        // side divided by expr.
                        CEqTxt = new EquationStr(CEqTxt.LeftSide.getExpr(expr.id + 1).removeMultDot() + tmpCEqTxt + CEqTxt.Equal + newdenomstr + CEqTxt.RightSide.str);
                        string step2 = CEqTxt.LeftSide.str + CEqTxt.Equal + CEqTxt.RightSide.divideEachTerm(expr);

                        stp.@add (step2, "Divide each expression in the equation by #" + expr.str + "#.");
                        CEqTxt = new EquationStr(stp.last);

                        // The divided equation is handed to a fresh EquationOper, whose
                        // MoveToRightSide() runs as a first pass and moves the remaining
                        // constants. This call then returns at once.
                        stp.merge(new EquationOper(CEqTxt.str, ProbInfo, Var).MoveToRightSide());
                        return stp;
                    }

                    // On the first pass the coefficient and its factor stay on the left together,
                    // and skipOne asks for the second pass after the loop.
                    newnumstr += expr.ToString() + CEqTxt.LeftSide.getExpr(expr.id + 1);
                    x++;
                    skipOne = true;
                }
                else if(CEqTxt.LeftSide.get_nextOper(expr) == "*" && CEqTxt.LeftSide.getExpr(expr.id + 1).hasVariable(Var))
                {
                    // A constant times an expression that contains Var also stays on the left as a
                    // pair.
                    newnumstr += expr.ToString() + CEqTxt.LeftSide.getExpr(expr.id + 1).str;
                    x++;
                }
                else 
                {
                    string opstr = "";
                    string explaination = "";
                    // A product of constants is moved as one unit. The sign of expr decides its
                    // sign on the right, and the explanation names the whole product.
                    if(CEqTxt.LeftSide.get_nextOper(expr) == "*")
                    {
                        // Moving changes the sign. A term written with "-" arrives on the right
                        // with "+", and any other non-zero term arrives with "-". A zero term adds
                        // nothing.
                        if(expr.oper == "-")
                        {
                            newdenomstr = newdenomstr + "+" + expr.absNoSign() + CEqTxt.LeftSide.getExpr(expr.id + 1);
                            opstr = "by adding #" + expr.absNoSign() + CEqTxt.LeftSide.getExpr(expr.id + 1) + "# to both sides";
                        }
                        else if(! expr.isZero())
                        {
                            newdenomstr = newdenomstr + "-" + expr.absNoSign() + CEqTxt.LeftSide.getExpr(expr.id + 1);
                            opstr = "by subtracting #" + expr.absNoSign() + CEqTxt.LeftSide.getExpr(expr.id + 1) + "# from both sides";
                        }

                        // The shown left side is the kept variable terms followed by the left
                        // terms after the pair. An empty left side is written as "+0".
                        var tmp = newnumstr + CEqTxt.LeftSide.getRemainingExpr(expr.id + 1);
                        if(tmp == "")
                        {
                            tmp = "+0";
                        }
                        // If nothing has been moved yet, for example because the term was zero,
                        // the method returns the steps made so far without simplifying.
                        if(newdenomstr == "")
                        {
                            return stp;
                        }
                        else
                        {
                            newstr = tmp + CEqTxt.Equal + newdenomstr;
                        }

                        // The old right side is appended after the moved terms unless it is zero.
                        // A right side starting with the backslash marker is appended as its raw
                        // text instead of through addplus.
                        if(CEqTxt.RightSide.addplus() != "+0")
                        {
                            newstr += CEqTxt.RightSide.str.StartsWith("\\") ? CEqTxt.RightSide.str : CEqTxt.RightSide.addplus();
                        }

                        explaination = "Since #" + expr.str + CEqTxt.LeftSide.getExpr(expr.id + 1) + "# does not contain the variable to solve for, move it to the right " + 
                            "side of the " + CEqTxt.EquationType() + " " + opstr + ".";
                        x++;
                    }
                    else
                    {
                        // Single-term case, with the same sign rule. Example for left +x+2-3 and
                        // right +5: moving the 2 gives +x-3=-2+5, then moving the -3 gives
                        // +x=-2+3+5, each as its own step.
                        if(expr.oper == "-")
                        {
                            newdenomstr += "+" + expr.absNoSign();
                            opstr = "by adding #" + expr.absNoSign() + "# to both sides";
                        }
                        else if(! expr.isZero())
                        {
                            newdenomstr += "-" + expr.absNoSign();
                            opstr = "by subtracting #" + expr.absNoSign() + "# from both sides";
                        }

                        var tmp = newnumstr + CEqTxt.LeftSide.getRemainingExpr(expr);
                        if(tmp == "")
                        {
                            tmp = "+0";
                        }
                        if(newdenomstr == "")
                        {
                            return stp;
                        }
                        else
                        {
                            newstr = tmp + CEqTxt.Equal + newdenomstr;
                        }

                        if(CEqTxt.RightSide.addplus() != "+0")
                        {
                            newstr += CEqTxt.RightSide.str.StartsWith("\\") ? CEqTxt.RightSide.str : CEqTxt.RightSide.addplus();
                        }

                        explaination = "Since #" + expr.str + "# does not contain the variable to solve for, move it to the right " + 
                            "side of the " + CEqTxt.EquationType() + " " + opstr + ".";
                    }

                    // newdenomstr keeps every term moved so far, so each step shows the equation
                    // with all moves up to this term.
                    stp.@add (newstr, explaination);
                }
            }

            // When there is more than one step, the steps are grouped under one heading before the
            // simplification steps are added.
            if(stp.stepCount > 1)
            {
                stp.CreateMoreSteps("Move all terms not containing #" + Var + "# to the right side of the " + CEqTxt.EquationType() + ".");
            }

            if(newstr != "") 
            {
                // A deferred coefficient is divided out now by a fresh EquationOper working on the
                // moved equation, with firstLoop false. newstr then becomes that result, or stays
                // as it was if no steps came back.
                if(skipOne) 
                {
                    stp.merge(new EquationOper(newstr, ProbInfo, Var).MoveToRightSide(false, false));
                    newstr = stp.lastOrOriginal(newstr);
                }

                // The right side of the moved equation is simplified with the DivideIt field and
                // NoDoubleTriple off, while startPoly holds the left side and sign.
                if( ! noSimplify)
                {
                    EquationStr tmpEq = new EquationStr(newstr);
                    stp.startPoly = tmpEq.LeftSide.str + CEqTxt.Equal;
                    StepHolder tmpStp = new Solver.Core.PolyOper(tmpEq.RightSide.str, ProbInfo) { DivideIt = DivideIt, NoDoubleTriple = false}.simplify(false);

                    // A single simplification step is merged as it is; several are grouped under a
                    // heading first.
                    if(tmpStp.stepCount > 1)
                    {
                        tmpStp.CreateMoreSteps("Simplify the right side of the " + CEqTxt.EquationType() + ".");
                    }

                    stp.merge(tmpStp);
                }

                // CEqTxt is taken from the last step. By now that is the moved equation,
                // simplified unless noSimplify is set.
                CEqTxt = new EquationStr(stp.last);
                if(stp.stepCount > 1)
                {
                    stp.CreateMoreSteps("Move all terms not containing #" + Var + "# to the right side of the " + CEqTxt.EquationType() + ".");
                }
            }
            else if(newstr == "" & skipOne)
            {
                // Nothing was moved, but a coefficient pair was deferred, so the second pass runs
                // on this instance with the equation unchanged.
                stp.merge(MoveToRightSide(false, false));
            }

            return stp;
        }

        protected StepHolder MoveToLeftSide ()
        {
            return MoveToLeftSide(false);
        }

        /// <summary>
        /// Moves every right-side term containing Var to the left, one step per move, then
        /// simplifies the left side unless noSimplify is set. Terms without Var stay on the right
        /// and are collected in newdenomstr, with "*" pairs kept together.
        /// </summary>
        protected StepHolder MoveToLeftSide (bool noSimplify)
        {
            string newnumstr = "";
            string newdenomstr = "";
            StepHolder stp = new StepHolder();
            string newstr = "";

            int theCount = (CEqTxt.RightSide.getExprAll()).Count;
            for(int x = 0; x < theCount; x++) 
            {
                CompoundExprStr expr = CEqTxt.RightSide.getExprAll(x);
                // A term written with "-" arrives on the left with "+", and any other term arrives
                // with "-". newnumstr keeps every term moved so far.
                if(expr.hasVariable(Var)) 
                {
                    string opstr;
                    if(expr.oper == "-")
                    {
                        newnumstr = newnumstr + "+" + expr.absNoSign();
                        opstr = "by adding #" + expr.absNoSign() + "# to both sides";
                    }
                    else 
                    {
                        newnumstr = newnumstr + "-" + expr.absNoSign();
                        opstr = "by subtracting #" + expr.absNoSign() + "# from both sides";
                    }


                    string tmp1;
                    // A left side of "+0" is replaced by the moved terms instead of being kept in
                    // front of them.
                    if(CEqTxt.LeftSide.str == "+0")
                    {
                        tmp1 = newnumstr;
                    }
                    else 
                    {
                        tmp1 = CEqTxt.LeftSide.addplus() + newnumstr;
                    }

                    // The shown right side is the constants kept so far plus the right terms after
                    // expr. An empty side on either end becomes "+0". Example: 2=x+3 gives +2-x=+3
                    // after x is moved.
                    string tmp2 = newdenomstr + CEqTxt.RightSide.getRemainingExpr(expr);
                    if(tmp1 == "")
                    {
                        tmp1 = "+0";
                    }

                    if(tmp2 == "")
                    {
                        tmp2 = "+0";
                    }

                    newstr = tmp1 + CEqTxt.Equal + tmp2;
                    stp.@add(newstr, "Since #" + expr.str + "# contains the variable to solve for, move it to the " + "left side of the " + CEqTxt.EquationType() + 
                             " " + opstr + ".");
                }
                else 
                {
                    // This case needs a constant times a next expression that has Var, nothing
                    // moved yet, and no Var in the right terms after it. The equation is divided
                    // by the constant, the variable part moves left, the left side is cleaned, and
                    // a fresh EquationOper finishes the moves. This call then returns.
                    if(CEqTxt.RightSide.get_nextOper(expr) == "*" && newnumstr == "" && CEqTxt.RightSide.getExpr(expr.id + 1).hasVariable(Var) && ! new CompoundPolyStr(CEqTxt.RightSide.getRemainingExpr(expr.id + 1)).
                                             hasVariable(Var))
                    {
                        string remainingsubstr = CEqTxt.RightSide.getRemainingExpr(expr.id + 1) == "" ? "" : new CompoundPolyStr(CEqTxt.RightSide.getRemainingExpr(expr.id + 1)).divideEachTerm
                                                                                                                (new CompoundExprStr(expr.removeFrontOper()));
                        newnumstr = CEqTxt.RightSide.getExpr(expr.id + 1).removeMultDot().str;
                        string tmpCEqTxt = CEqTxt.LeftSide.isZero() ? "" : CEqTxt.LeftSide.divideEachTerm(expr);
                        // The variable part is moved with the opposite sign of expr's operator. A
                        // zero left side puts nothing in front of it.
                        CEqTxt = new EquationStr(tmpCEqTxt + (expr.oper == "-" ? "+" : "-") + newnumstr + CEqTxt.Equal + newdenomstr + remainingsubstr);
                        string tmpstr = CEqTxt.LeftSide.str + CEqTxt.Equal + CEqTxt.RightSide.divideEachTerm(expr);
                        stp.@add (tmpstr, "Divide each expression in the equation by #" + expr.str + "#, then move #" + newnumstr + "# to the left " + "side of the equation.");
                        CEqTxt = new EquationStr(stp.last);
                        stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
                        // endPoly keeps the right side while the left side is cleaned, and it is
                        // cleared afterwards. CEqTxt falls back to the current text if clean
                        // produced nothing.
                        stp.merge(new Solver.Core.PolyOper(CEqTxt.LeftSide.str, ProbInfo).clean(false));
                        stp.endPoly = "";
                        CEqTxt = new EquationStr(stp.lastOrOriginal(CEqTxt.str));

                        stp.merge(new EquationOper(CEqTxt.str, ProbInfo, Var).MoveToLeftSide());
                        return stp;
                    }

                    // A constant product stays on the right as one unit, and x++ skips its second
                    // part.
                    if(CEqTxt.RightSide.get_nextOper(expr) == "*")
                    {
                        newdenomstr = newdenomstr + expr.str + CEqTxt.RightSide.getExpr(expr.id + 1).str;
                        x++;
                    }
                    else 
                    {
                        newdenomstr += expr.str;
                    }
                }
            }

            if(stp.stepCount > 1)
            {
                stp.CreateMoreSteps("Move all terms containing #" + Var + "# to the left side of the " + CEqTxt.EquationType() + ".");
            }

            // The left side is simplified with the DivideIt field and NoDoubleTriple off, while
            // endPoly holds the sign and the moved equation's right side.
            if(newstr != "") 
            {
                if( ! noSimplify)
                {
                    EquationStr tmpEq = new EquationStr(newstr);
                    stp.endPoly = CEqTxt.Equal + tmpEq.RightSide.str;
                    StepHolder tmpStp = new PolyOper(tmpEq.LeftSide.str, ProbInfo) { DivideIt = DivideIt, NoDoubleTriple = false }.simplify(false);
                    if(tmpStp.stepCount > 1)
                    {
                        tmpStp.CreateMoreSteps("Simplify the left side of the " + CEqTxt.EquationType() + ".");
                    }

                    stp.merge(tmpStp);
                }

                CEqTxt = new EquationStr(stp.last);

                if(stp.stepCount > 1)
                {
                    stp.CreateMoreSteps("Move all terms containing #" + Var + "# to the left side of the " + CEqTxt.EquationType() + ".");
                }
            }

            return stp;
        }

        public StepHolder MoveSides ()
        {
            return MoveSides(false);
        }

        /// <summary>
        /// Unless noSimplify is set, both sides are simplified first with divideIt true. Then
        /// constants move right, variable terms move left, and constants move right again. Unless
        /// noSimplify is set, both sides are simplified once more at the end. Each move reads the
        /// CEqTxt left by the one before it.
        /// </summary>
        public StepHolder MoveSides (bool noSimplify)
        {
            StepHolder stp = new StepHolder();

            if(! noSimplify) 
            {
                stp.merge(SimplifyLeftSide(false, true, false, false));
                stp.merge(SimplifyRightSide(true, false, false, false, false));
            }

            stp.merge(MoveToRightSide(noSimplify, true));
            stp.merge(MoveToLeftSide(noSimplify));
            // The second move to the right works on the equation as MoveToLeftSide left it, so any
            // constants on the left after that step are moved as well.
            stp.merge(MoveToRightSide(noSimplify, true));

            if( ! noSimplify) 
            {
                stp.merge(SimplifyLeftSide(false, true, false, false));
                stp.merge(SimplifyRightSide(true, false, false, false, false));
            }

            return stp;
        }

        /// <summary>
        /// Moves every right-side term that has any variable, not only Var, to the left, one step
        /// per move. Unless noSimp is set, a full Simplify runs first. Unlike MoveToLeftSide, it
        /// gives "*" pairs no special handling and joins the old left side without addplus.
        /// </summary>
        public StepHolder MoveAllVariablesToLeft(bool noSimp) 
        {
            string newnumstr = "";
            string newdenomstr = "";
            StepHolder stp = new StepHolder();
            string newstr = "";

            // The Simplify call here passes ForceArrange on, so a value set earlier on the
            // instance still applies.
            if ( !noSimp )
            {
                stp.merge(Simplify(false, false, ForceArrange));
            }

            foreach (CompoundExprStr expr in CEqTxt.RightSide.getExprAll()) 
            {
                if(expr.hasVariable()) 
                {
                    if(expr.oper == "-")
                    {
                        newnumstr = newnumstr + "+" + expr.absNoSign();
                    }
                    else 
                    {
                        newnumstr = newnumstr + "-" + expr.absNoSign();
                    }

                    string tmpnstr;
                    // Same sign rule and "+0" handling as MoveToLeftSide: "-" terms arrive with
                    // "+", other terms with "-", and an empty side becomes "+0".
                    if(CEqTxt.LeftSide.str == "+0")
                    {
                        tmpnstr = newnumstr;
                    }
                    else 
                    {
                        tmpnstr = CEqTxt.LeftSide.str + newnumstr;
                    }

                    string tmpdstr = newdenomstr + CEqTxt.RightSide.getRemainingExpr(expr);
                    if(tmpnstr == "")
                    {
                        tmpnstr = "+0";
                    }

                    if(tmpdstr == "")
                    {
                        tmpdstr = "+0";
                    }

                    newstr = tmpnstr + CEqTxt.Equal + tmpdstr;
                    string exp = "Move #" + expr.str + "# to the left side of the " + CEqTxt.EquationType() + " because it contains a variable.";
                    stp.@add (newstr, exp);
                }
                else
                {
                    newdenomstr = newdenomstr + expr.str;
                }
            }

            string allstr = "Move all terms containing variables to the left side of the " + CEqTxt.EquationType() + ".";
            // The heading is applied twice. The first time it wraps the moves alone; after the
            // left side is simplified, it wraps everything in the holder.
            stp.CreateMoreSteps(allstr);
            if(newstr != "") 
            {
                EquationStr tmpEq = new EquationStr(newstr);
                stp.endPoly = CEqTxt.Equal + tmpEq.RightSide.str;
                if ( !noSimp )
                {
                    // Only the left side is simplified, with ForceArrange set and NoDoubleTriple
                    // off. endPoly holds the sign and the right side of the moved equation.
                    stp.merge(new PolyOper(tmpEq.LeftSide.ToString(), ProbInfo) { ForceArrange = ForceArrange, NoDoubleTriple = false }.simplify(false));
                }
                CEqTxt = new EquationStr(stp.last);
                stp.CreateMoreSteps(allstr);
            }

            return stp;
        }

        public StepHolder MoveAllVariablesToLeft ()
        {
            return MoveAllVariablesToLeft(false);
        }

        public StepHolder MoveAllVariablesToLeft(bool noSimp, bool forceArrange) 
        {
            ForceArrange = forceArrange;
            return MoveAllVariablesToLeft(noSimp);
        }

        /// <summary>
        /// Moves every left-side term without any variable to the right. Unless noSimp is set, it
        /// then simplifies the right side, and afterwards the left side with forceArrange. Like
        /// MoveAllVariablesToLeft, it gives "*" pairs no special handling.
        /// </summary>
        public StepHolder MoveAllElseToRight(bool noSimp, bool forceArrange) 
        {
            string newnumstr = "";
            string newdenomstr = "";
            StepHolder stp = new StepHolder();
            string newstr = "";

            foreach (CompoundExprStr expr in CEqTxt.LeftSide.getExprAll()) 
            {
                if(expr.hasVariable()) 
                {
                    newnumstr += expr.ToString();
                }
                else 
                {
                    // A "-" term arrives on the right with "+", and any other non-zero term with
                    // "-". A zero term adds nothing; if it is the first constant met, the method
                    // returns the steps gathered so far.
                    if(expr.oper == "-")
                    {
                        newdenomstr = newdenomstr + "+" + expr.absNoSign();
                    }
                    else if(! expr.isZero())
                    {
                        newdenomstr = newdenomstr + "-" + expr.absNoSign();
                    }

			        // The shown left side is the variable terms kept so far plus the left terms
			        // after expr, so each step shows all moves up to this term. An empty left side
			        // is written as "+0".
			        var tmp = newnumstr + CEqTxt.LeftSide.getRemainingExpr(expr);
                    if(tmp == "")
                    {
                        tmp = "+0";
                    }
                    if(newdenomstr == "")
                    {
                        return stp;
                    }
                    else
                    {
                        newstr = tmp + CEqTxt.Equal + newdenomstr;
                    }

                    // The old right side follows the moved terms unless it is zero.
                    if(CEqTxt.RightSide.addplus() != "+0")
                    {
                        newstr += CEqTxt.RightSide.addplus();
                    }

                    string exp = "Move #" + expr.str + "# to the right side of the " + CEqTxt.EquationType() + " because it does not contain a variable.";
                    stp.@add (newstr, exp);
                }
            }

            string allstr = "Move all terms not containing a variable to the right side of the " + CEqTxt.EquationType() + ".";
            stp.CreateMoreSteps(allstr);
            if(newstr != "") 
            {
                EquationStr tmpEq = new EquationStr(newstr);
                if ( !noSimp )
                {
                    stp.startPoly = tmpEq.LeftSide.str + CEqTxt.Equal;
                    // The right side is simplified first. tmpEq is then rebuilt from that result,
                    // so the left side is simplified with the simplified right side kept.
                    StepHolder tmpStp = new PolyOper(tmpEq.RightSide.str, ProbInfo).simplify(false);
                    stp.merge(tmpStp);
                    tmpEq = new EquationStr(stp.lastOrOriginal(newstr));
                    stp.startPoly = "";
                    stp.endPoly = CEqTxt.Equal + tmpEq.RightSide.str;
                    tmpStp = new PolyOper(tmpEq.LeftSide.str, ProbInfo) { ForceArrange = forceArrange }.simplify(false);
                    stp.merge(tmpStp);
                }
                CEqTxt = new EquationStr(stp.last);
                stp.CreateMoreSteps(allstr);
            }

            return stp;
        }

        public StepHolder MoveAllElseToRight()
        {
            return MoveAllElseToRight(false);
        }

        public StepHolder MoveAllElseToRight(bool noSimp)
        {
            return MoveAllElseToRight(noSimp, false);
        }

        /// <summary>
        /// Rewrites decimal exponents as fractional ones through PolyOper.convertDecExpoToFracExpo,
        /// one side at a time. A side with a variable in an exponent is skipped. While one side is
        /// converted, the other is kept in endPoly or startPoly.
        /// </summary>
        public StepHolder RewriteWithFractionalExponents ()
        {
            StepHolder stp = new StepHolder();
            if(! CEqTxt.LeftSide.hasVarInExp())
            {
                stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
                stp.merge(new PolyOper(CEqTxt.LeftSide.str, ProbInfo).convertDecExpoToFracExpo());
                CEqTxt = new EquationStr(stp.lastOrOriginal(CEqTxt.str));
            }

            if(! CEqTxt.RightSide.hasVarInExp())
            {
                // endPoly from the left-side pass is cleared, so the right-side steps are framed
                // only by the left side and the sign.
                stp.startPoly = CEqTxt.LeftSide + CEqTxt.Equal;
                stp.endPoly = "";
                stp.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).convertDecExpoToFracExpo());
                CEqTxt = new EquationStr(stp.lastOrOriginal(CEqTxt.str));
            }

            return stp;
        }

        /// <summary>
        /// Solves an equation whose variable is in an exponent by taking the baseIdent logarithm of
        /// both sides. A single left term is first scaled down to a bare power. The power's base
        /// and exponent are then read, the log form is written, the exponent is brought in front of
        /// the log, and both sides are expanded. Finally the result is solved with
        /// EquationOperCore, with StepReplacer swapping parts of it for keys that are put back
        /// afterwards.
        /// </summary>
        public StepHolder TakeLogBothSides(String baseIdent)
        {
            StepHolder stp = new StepHolder();
            String afterStep;
            String baseStr, leftTermStr, rightTermStr, tmpltStr;

            // A single left term is divided down first, so that only the power remains on the left
            // before logs are taken.
            if(CEqTxt.LeftSide.numberOfTerms == 1)
            {
                CompoundExprStr yz = CEqTxt.LeftSide.getExpr(0);
                // A negative term is multiplied through by -1; for an inequality, DivideEachTerm
                // flips the sign.
                if(CEqTxt.LeftSide.getExpr(0).isNegative)
                {
                    stp.merge(DivideEachTerm(new CompoundExprStr("-1")));
                }
                else if(!yz.numerator.frontTerm.valu.isOne & !yz.numerator.frontTerm.valu.hasVarInExp())
                {
                    // The numerator coefficient has no variable in its exponent. If the
                    // denominator coefficient is also not one, the whole non-Var part of the term
                    // is divided out; otherwise only the numerator coefficient is. Example:
                    // 3*2^x=12 divides by 3.
                    if (!yz.denominator.frontTerm.valu.isOne & !yz.numerator.frontTerm.valu.hasVarInExp())
                    {
                        stp.merge(DivideEachTerm(yz.getExprExceptVar(Var)));
                    }
                    else
                    {
                        stp.merge(DivideEachTerm(new CompoundExprStr(yz.numerator.frontTerm.valu.str)));
                    }
                }
                else if(!yz.denominator.frontTerm.valu.isOne & !yz.denominator.frontTerm.valu.hasVarInExp())
                {
                    // A denominator coefficient on its own is removed by multiplying through by
                    // it, done as a division by 1/denominator.
                    stp.merge(DivideEachTerm(new CompoundExprStr("1/" + yz.denominator.frontTerm.valu.absNoSign())));
                }
            }

            // CEqTxt must hold the scaled equation before the base and exponent are read below.
            if(stp.last != "")
            {
                CEqTxt = new EquationStr(stp.last);
            }

            // The base is used without its sign and is wrapped in the OPENBASE and CLOSEBASE
            // characters for the log text.
            baseIdent = new MonomialStr(baseIdent).absNoSign();
            baseStr = ProbChr.OPENBASE + baseIdent + ProbChr.CLOSEBASE;
            leftTermStr = "";
            rightTermStr = "";
            String newExp;
            // & and | here do not short-circuit. This branch is taken when the left side is
            // compound and either has several terms, or has a single term with no variable in any
            // exponent, or its first factor has a variable inside. The first factor's inside then
            // becomes the base, and its simplified power becomes the exponent.
            if(CEqTxt.LeftSide.isCompound &&
                (CEqTxt.LeftSide.numberOfTerms != 1  | 
                (CEqTxt.LeftSide.numberOfTerms == 1 && !CEqTxt.LeftSide.getExpr(0).hasVarInExp()) | 
                (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.LeftSide.getExpr(0).numerator.getFactor(0).insideParen.hasVariableNoConst)))
            {
                var fctr = new FactorStr(CEqTxt.LeftSide.getExpr(0).numerator.getFactor(0).str);
                leftTermStr = fctr.insideParen.str;
                // If the exponent does not simplify, its unsimplified text is used.
                rightTermStr = new PolyOper(fctr.power.insideParen.str, Variables.GProbInfo).simplify(false).lastOrOriginal(fctr.power.insideParen.str);
                if(rightTermStr == "")
                {
                    rightTermStr = fctr.power.insideParen.str;
                }
            }
            else
            {
                // Otherwise the term is read as an ExprStr, and the first match is used: a
                // numerator value with an exponent, then a constant with an exponent, then the
                // first factor.
                var u = new ExprStr(CEqTxt.LeftSide.getExpr(0).str);
                if(u.numerator.valu.hasExp())
                {
                    var t = u.numerator.valu;
                    leftTermStr = t.numOnly();
                    rightTermStr = new PolyOper(t.power().insideParen.str, Variables.GProbInfo).simplify(false).last;
                    if(rightTermStr == "")
                    {
                        rightTermStr = t.power().insideParen.str;
                    }
                }
                else if(u.numerator.constant.hasExp)
                {
                    leftTermStr = u.numerator.constant.str;
                    rightTermStr = new PolyOper(u.numerator.getPower(u.numerator.constant.str).insideParen.str, Variables.GProbInfo).simplify(false).last;
                    if(rightTermStr == "")
                    {
                        rightTermStr = u.numerator.getPower(u.numerator.constant.str).insideParen.str;
                    }
                }
                else
                {
                    var fctr2 = new FactorStr(CEqTxt.LeftSide.getExpr(0).numerator.getFactor(0).str);
                    leftTermStr = fctr2.insideParen.str;
                    rightTermStr = new PolyOper(fctr2.power.insideParen.str, Variables.GProbInfo).simplify(false).lastOrOriginal(fctr2.power.insideParen.str);
                    if(rightTermStr == "")
                    {
                        rightTermStr = fctr2.power.insideParen.str;
                    }
                }
            }

            // Without both a base and an exponent, the log step is not written, and only the
            // scaling steps are returned.
            if(leftTermStr == "" | rightTermStr == "")
            {
                return stp;
            }

            // The log step wraps each whole side, so the two sides stay equal.
            tmpltStr = "+@log" + baseStr + "(" + CEqTxt.LeftSide.str + ")&" + CEqTxt.Equal + "+@log" + baseStr + "(" + CEqTxt.RightSide.str + ")&";
            if(baseIdent == "e")
            {
                afterStep = "Take the natural logarithm of both sides of the equation to remove the variable from the exponent.";
            }
            else
            {
                afterStep = "Take the base " + baseIdent + " logarithm of both sides of the equation to remove the variable from the exponent.";
            }
            stp.@add(tmpltStr, afterStep);
            CEqTxt = new EquationStr(tmpltStr);
            stp.startPoly = "";
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            // The exponent is bracketed when it has more than one term or is a fraction, so that
            // it multiplies the whole log. An exponent x+1 is written (x+1) before the log of the
            // base, while a bare x is written without brackets.
            if(new PolyStr(rightTermStr).numberOfTerms > 1 || new ExprStr(rightTermStr).IsFraction)
            {
                newExp = "(" + rightTermStr + ")@log" + baseStr + "(" + leftTermStr + ")&";
            }
            else
            {
                newExp = rightTermStr + "@log" + baseStr + "(" + leftTermStr + ")&";
            }
            stp.@add(newExp, "Use logarithm rules to move #" + Var + "# out of the exponent.");
            stp.startPoly = "";
            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;

            StepHolder tmpStp;
            // A left side that parses as a single Log node is expanded with Log.LogExpand.
            // Anything else goes through LogPolyOper.expand.
            if (SolverParser.MakeNode(newExp) is Log)
            {
                tmpStp = Log.LogExpand(newExp);
            }
            else
            {
                tmpStp = new LogPolyOper(newExp, ProbInfo).expand();
            }

            // The left-side expansion is merged only when it ends in at most one term.
            if(new PolyStr(tmpStp.last).numberOfTerms <= 1)
            {
                stp.merge(tmpStp, "Simplify the left side of the equation.");
            }

            CEqTxt = new EquationStr(stp.last);
            stp.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
            stp.endPoly = "";


            // The right side is expanded the same way, with the left side and sign in startPoly.
            if (SolverParser.MakeNode(CEqTxt.RightSide.str) is Log)
            {
                tmpStp = Log.LogExpand((CEqTxt.RightSide.str));
            }
            else
            {
                tmpStp = new LogPolyOper(CEqTxt.RightSide.str, ProbInfo).expand();
            }

            // For an undefined expansion, startPoly is cleared before merging, so that step is not
            // framed by the left side.
            if(tmpStp.undefined)
            {
                stp.startPoly = "";
            }

            stp.merge(tmpStp, "Simplify the right side of the equation.");


            CEqTxt = new EquationStr(stp.last);
            // An undefined logarithm ends the problem with No Solution.
            if(stp.undefined)
            {
                stp.startPoly = "";
                stp.problemComplete = true;
                stp.add("No Solution", "Since the logarithm is undefined, there is no solution.");
                return stp;
            }

            stp.startPoly = "";
            stp.endPoly = "";
            StepReplacer repl = new StepReplacer();
            string eq;

            string lkup = "";

            // StepReplacer swaps parts of the equation for keys listed in repl.used. If the
            // swapped equation no longer shows Var, the solve targets the last key whose stored
            // value contains Var; otherwise it targets Var itself.
            eq = repl.replaceOutEq(CEqTxt);
            if(!new EquationStr(eq).hasVariable(Var))
            {
                foreach(string key in repl.used)
                {
                    if(new ExprStr(repl.get_val(key)).hasVariable(Var))
                    {
                        lkup = key;
                    }
                }
            }
            else
            {
                lkup = Var;
            }

            var tmpstp = new StepHolder();
            // The replaced equation is solved by a new EquationOperCore. Each key is then swapped
            // back for its value in every merged step.
            tmpstp.merge(new EquationOperCore(eq, ProbInfo, lkup).Solve());
            tmpstp.CreateMoreSteps("Solve for #" + Var + "#.");
            stp.merge(tmpstp);
            foreach(string key in repl.used)
            {
                stp.replaceVarWithValue(key, repl.get_val(key));
            }
            CEqTxt = new EquationStr(stp.last);
            // The problem is complete only when the final equation counts as solved for Var.
            if(CEqTxt.get_equationComplete(Var))
            {
                stp.problemComplete = true;
            }

            return stp;
        }

        /// <summary>
        /// Checks each comma-separated value on the right side of CEqTxt by substituting it into
        /// orig and solving again. Valid values are kept and reported as Var=values, with a note
        /// naming the rejected ones. If no value is valid, No Solution is added.
        /// </summary>
        public StepHolder ValidateSolutionsEq(string orig)
        {
            StepHolder stp = new StepHolder();
            StepHolder tmpsteps = new StepHolder();
            string validSolutions = "";
            string invalidSolutions = "";
            EquationStr orgEq = new EquationStr(orig);
            // Nothing is checked, and the holder comes back empty, in any of these cases: orig is
            // already solved, the sign is not "=", the text contains "no real", "no solution",
            // "No" or "Always", the right side still has a non-imaginary variable, or orig has a
            // log in an exponent. | evaluates every test.
            if(orgEq.get_equationComplete(CEqTxt.LeftSide.getVar(0)) | CEqTxt.Equal != "=" | CEqTxt.str.Contains("no real") | 
                CEqTxt.str.Contains("no solution") | CEqTxt.str.Contains("No") | CEqTxt.str.Contains("Always") | 
                CEqTxt.RightSide.hasVariableNoImag() | orgEq.hasLogInExp())
            {
            }
            else
            {
                // The right side is read as a comma-separated list of candidates, such as 2,-3.
                string[] tmpSolutions = CEqTxt.RightSide.str.Split(',');
                foreach(string Cand in tmpSolutions)
                {
                    // Each candidate is turned into decimal text, and that text, in parentheses,
                    // replaces every occurrence of the Var text in orig.
                    string valStr = new CompoundExprStr(Cand).toDecimalStr();
                    EquationOperCore valEq = new EquationOperCore(orig.Replace(Var, "(" + valStr + ")"), ProbInfo, Var, false, false, false, false, false, false);
                    // With Var in a log base, an imaginary or negative candidate is rejected
                    // without solving.
                    if(orgEq.HasVarInLogBase(Var) && (new ExprStr(Cand).hasImag() || new ExprStr(Cand).toDecimal() < 0))
                    {
                        invalidSolutions = invalidSolutions + Cand + ",";
                    }
                    else
                    {
                        // A complete SolveCheck result that is always true makes the candidate
                        // valid. A complete result of any other kind makes it invalid, apart from
                        // the "No " case below. A result that is not complete makes it valid.
                        tmpsteps = valEq.SolveCheck();
                        if(tmpsteps.problemComplete)
                        {
                            if(tmpsteps.alwaysTrue)
                            {
                                validSolutions = validSolutions + Cand + ",";
                            }
                            else if(tmpsteps.last.Contains("No ") && tmpsteps.stepCount > 2)
                            {
                                // For a "No" result with more than two steps, the step before last
                                // is checked again if it is a single non-compound numeric
                                // fraction. Each "/" becomes ".0/", so 1/3 turns into 1.0/3, and
                                // the statement is solved again. A result of Always or True then
                                // makes the candidate valid.
                                PolyStr p = new PolyStr(tmpsteps.get_stepTextUnformat(tmpsteps.stepCount - 2));
                                if(p.hasFraction && !p.hasVariable() && !p.IsCompound)
                                {
                                    tmpsteps = new EquationOperCore(p.str.Replace("/", ".0/"), ProbInfo, Var).Solve(false, false, false, false, false, false);
                                    if(tmpsteps.problemComplete)
                                    {
                                        if(tmpsteps.last.Contains("Always") || tmpsteps.last == "True")
                                        {
                                            validSolutions = validSolutions + Cand + ",";
                                        }
                                        else
                                        {
                                            invalidSolutions = invalidSolutions + Cand + ",";
                                        }
                                    }
                                }
                                else
                                {
                                    invalidSolutions = invalidSolutions + Cand + ",";
                                }
                            }
                            else
                            {
                                invalidSolutions = invalidSolutions + Cand + ",";
                            }
                        }
                        else
                        {
                            validSolutions = validSolutions + Cand + ",";
                        }
                    }
                }

                // The report is written only when at least one candidate is valid. A comma in the
                // invalid list selects the plural wording.
                if(validSolutions != "")
                {
                    validSolutions = validSolutions.TrimEnd(',');
                    invalidSolutions = invalidSolutions.TrimEnd(',');
                    if(CEqTxt.Equal == "=")
                    {
                        string w = "Verify each of the solutions by substituting them back into the original equation #" + orig + "# and solving. In this " + "case, ";
                        if(invalidSolutions.Contains(","))
                        {
                            w = w + "the solutions (#" + invalidSolutions + "#) were proven to be invalid " + "by substituting them back into the original equation.";
                        }
                        else if(invalidSolutions != "")
                        {
                            w = w + "the solution (#" + invalidSolutions + "#) was proven to be invalid " + "during this process.";
                        }
                        else
                        {
                            w += "all solutions were found to be valid.";
                        }

                        stp.@add (Var + CEqTxt.Equal + validSolutions, w);
                        CEqTxt = new EquationStr(stp.last);
                        stp.problemComplete = true;
                    }
                }
                else
                {
                    // When no candidate is valid, the result is No Solution.
                    stp.@add("No Solution", "Verify each of the first set of solutions by substituting them into the original equation and " + "solving.  In this case, none of the solutions are valid.");
                }
            }

            return stp;
        }

        /// <summary>
        /// Solves a single-term power equation by taking a root. A fraction on the left is cleared
        /// and a negative sign removed first. A lone power factor with coefficient one is rooted,
        /// and for an even power it is split into a positive and a negative case. A power of Var
        /// with coefficient one takes a separate path that also reports multiplicity.
        /// </summary>
        protected StepHolder SolveByTakingRoot ()
        {
            StepHolder stp = new StepHolder();
            string step;
            CompoundExprStr denEl = CEqTxt.LeftSide.getExpr(0);

            // A fractional left term is cleared by multiplying through by its denominator, done as
            // a division by 1/denominator.
            if(denEl.IsFraction)
            {
                var power = new CompoundExprStr("1/" + denEl.denominator.str);
                stp.merge(DivideEachTerm(power));
                if(stp.last != "")
                {
                    CEqTxt = new EquationStr(stp.last);
                }
            }

            denEl = CEqTxt.LeftSide.getExpr(0);
            // After multiplying by -1, the equation is checked for "all real numbers" or "no
            // solution"; either one ends the problem.
            if(CEqTxt.LeftSide.getExpr(0).isNegative)
            {
                StepHolder tmpstp = DivideEachTerm(new CompoundExprStr("-1"));
                tmpstp.CreateMoreSteps("Multiply each term in the equation by #-1#.");
                stp.merge(tmpstp);
                CEqTxt = new EquationStr(stp.last);
                stp.merge(new EquationOperShortcuts().CheckForAllRealNumbersOrNoSolution(CEqTxt));
                if(stp.allRealNumbers || stp.noSolution)
                {
                    stp.problemComplete = true;
                    return stp;
                }

                denEl = CEqTxt.LeftSide.getExpr(0);
            }


            FactorStr fctr;
            string unfolvedPrt;

            // & does not short-circuit. This case covers a numerator with one factor and a front
            // coefficient of one, such as (x-2)^2.
            if(denEl.numerator.FactorCount == 1 & denEl.numerator.frontTerm.isOne)
            {
                fctr = denEl.numerator.getFactor(0);
                ExprStr exStrExpo = new ExprStr(fctr.power.insideParen.str);
                // The exponent is turned upside down for the root. For a whole-number power 2,
                // whose denominator text is empty, the text is "+/2", which the Replace turns into
                // "+1/2".
                String powStr = exStrExpo.oper + exStrExpo.denominator.str + "/" + exStrExpo.numerator.removeFrontOper();
                powStr = powStr.Replace("+/", "+1/");
                // With a fractional exponent, the right side is written raised to the turned-over
                // power; otherwise a root of the right side is written.
                if(fctr.hasFracExp())
                {
                    unfolvedPrt = fctr.factorOnly + "^" + fctr.power.str + "*" + powStr + "^";
                    step = "+(" + CEqTxt.RightSide.str + ")^" + powStr + "^";
                }
                else
                {
                    unfolvedPrt = fctr.factorOnly + "^" + fctr.power.str + "*" + powStr + "^";
                    step = "+~;" + (fctr.power.removeFrontOper()) + ";(" + CEqTxt.RightSide.str + ")~";
                }

                // int.Parse accepts a leading sign, so "+2" parses as 2, but the power text must
                // be an integer here. An even power puts the backslash marker in front of the
                // step, and DoPlusMinusSolution later splits it into a + case and a - case.
                if(int.Parse(fctr.power.str) % 2 == 0)
                {
                    step = "\\" + (step.TrimStart("+".ToCharArray()));
                }

                string tmpStr = unfolvedPrt + CEqTxt.Equal + step;
                string str;
                // The root is called "square" for 2 and "cube" for 3; any other power gets the
                // number plus "th", such as "4th".
                if(fctr.power.str == "+2" || fctr.power.str == "2")
                {
                    str = "square";
                }
                else if(fctr.power.str == "+3" || fctr.power.str == "3")
                {
                    str = "cube";
                }
                else
                {
                    str = fctr.power.replaceFrontPlus() + "th";
                }

                stp.Add (
                    new ProbStep(
                        new Explanation("Take the " + str + " root of each side of the " + CEqTxt.EquationType() + " to setup the solution for {0}", new Variable(Var)),
                        new Explanation("{0}", tmpStr)));

                // This step removes the power from the factor and leaves only its bracketed inside
                // on the left. endPoly keeps the sign and the root on the right.
                string strStartPoly = "+" + fctr.getOpenParenType() + fctr.insideParen.str + fctr.getCloseParenType();
                stp.endPoly = CEqTxt.Equal + step;
                stp.@add(strStartPoly, "Remove the perfect root factor #" + strStartPoly + "# under the radical to solve for #" + Var + "#.");
                stp.endPoly = "";
                EquationStr tmpEq = new EquationStr(stp.last);
                // A root of zero is written as +0 in a step of its own.
                if(tmpEq.RightSide.isZero())
                {
                    strStartPoly = tmpEq.LeftSide.str + tmpEq.Equal + "+0";
                    stp.@add(strStartPoly, "#\\0# is equal to " + "#0#.");
                }

                CEqTxt = new EquationStr(stp.last);

                // Even powers go through DoPlusMinusSolution; odd powers are solved directly.
                if(int.Parse(fctr.power.str) % 2 == 0)
                {
                    stp.merge(DoPlusMinusSolution());
                }
                else 
                {
                    stp.merge(new EquationOperCore(stp.last, ProbInfo, Var, "").Solve());
                }
            }
            else if(denEl.numerator.frontTerm.getPower(Var, 1).isNotOne && denEl.numerator.frontTerm.valu.isOne)
            {
                // Second case: a power of Var with coefficient one, such as x^4. The term is
                // simplified first, with endPoly "=0" framing those steps; endPoly is cleared
                // afterwards.
                stp.endPoly = "=0";
                stp.merge(new PolyOper(denEl.str, ProbInfo).simplify(false));
                stp.endPoly = "";
                denEl = new CompoundExprStr(stp.lastOrOriginal(denEl.str));

                {
                    PowStr pwr = denEl.numerator.frontTerm.getPower(Var, 1);
                    // Roots are taken only for a power that is a single term, not fractional and
                    // not negative.
                    if(pwr.isNotOne && ! pwr.insideParen.IsCompound && ! denEl.numerator.frontTerm.hasFracExp() && ! pwr.insideParen.getExpr(0).isNegative)
                    {
                        stp.startPoly = Var + CEqTxt.Equal;
                        // The right side takes one of three forms. If it is a single term with an
                        // exponent and the equation has a variable, it is raised to 1/power. An
                        // even power gets the backslash marker and a root, and any other power
                        // gets a plain root. Example: x^4=16 is even, so two roots follow, while
                        // x^3=8 gives one.
                        if(CEqTxt.RightSide.numberOfTerms == 1 & CEqTxt.RightSide.hasExponent() & CEqTxt.hasVariable())
                        {
                            step = "+(" + CEqTxt.RightSide.str + ")^1/" + pwr.removeFrontOper() + "^";
                        }
                        else if(System.Math.Abs(double.Parse(pwr.insideParen.str) % 2) < 0.00001)
                        {
                            // The remainder test against 0.00001 treats a parsed power such as 4
                            // or 4.0 as even.
                            step = "\\~;" + pwr.insideParen.replaceFrontPlus() + ";(" + CEqTxt.RightSide.str + ")~";
                        }
                        else
                        {
                            step = "+~;" + pwr.insideParen.replaceFrontPlus() + ";(" + CEqTxt.RightSide.str + ")~";
                        }

                        string str;
                        if(pwr.str == "+2" | pwr.str == "2")
                        {
                            str = "square";
                        }
                        else if(pwr.str == "+3" | pwr.str == "3")
                        {
                            str = "cube";
                        }
                        else
                        {
                            str = pwr.replaceFrontPlus() + "th";
                        }

                        stp.SingleExplanation = "Solve for #" + Var + "# by taking the " + str + " root of both sides of the " + CEqTxt.EquationType() + ".";
                        stp.Add(
                            new ProbStep(
                                new Explanation("Take the " + str + " root of both sides of the " + CEqTxt.EquationType() + 
                                                " to eliminate the exponent on the left side."),
                                new Explanation("{0}", stp.startPoly + step)));
                        if(stp.last != "")
                        {
                            CEqTxt = new EquationStr(stp.last);
                        }

                        stp.startPoly = "";
                        // A zero right side is written as +0 and replaces the root form in step,
                        // so x^3=0 continues as a plain solve.
                        if(CEqTxt.RightSide.isZero())
                        {
                            step = CEqTxt.LeftSide.str + CEqTxt.Equal + "+0";
                            stp.@add(step, "#\\0# is equal to #0#.");
                        }

                        // The backslash marker in step means an even root, which needs both the +
                        // and the - solutions.
                        if(step.Contains("\\"))
                        {
                            StepHolder tmpStp = new StepHolder();
                            tmpStp.merge(DoPlusMinusSolution());
                            tmpStp.CreateMoreSteps("The complete solution is the result of both the positive and negative portions of the solution.");
                            stp.merge(tmpStp);
                        }
                        else
                        {
                            stp.merge(new EquationOperCore(stp.last, ProbInfo, Var, "").Solve());
                        }

                        if(stp.last != "")
                        {
                            CEqTxt = new EquationStr(stp.last);
                            ProbStep multiplicityStep = new ProbStep();
                            multiplicityStep.Add(Explanation.MakeWordExplanation("Solve the equations for {0}. The multiplicity of a root is the number of times the root " +
                                "appears. For example, a factor of {1} would have a root at {2} with multiplicity of {3}.", new object[] {Var, "(x+5)^3^", "x=-5", "3"}));
                            // With several roots, each one gets multiplicity 1. A single root gets
                            // the power, so x^3=0 reports x=0 with multiplicity 3.
                            if(Multiplicity)
                            {
                                string[] roots = stp.rightSide().Split(',');
                                if(roots.Length > 1)
                                {
                                    foreach (string root in roots)
                                    {
                                        multiplicityStep.Add(new Explanation("{0} (Multiplicity of {1})", new object[] {stp.leftside() + "=" + root, 1}));
                                    }
                                }
                                else
                                {
                                    multiplicityStep.Add(new Explanation("{0} (Multiplicity of {1})", new object[] {stp.last, pwr.replaceFrontPlus()}));
                                }

                                stp.Add(multiplicityStep);
                            }
                        }

                        stp.problemComplete = true;
                    }
                    else if(pwr.isNotOne & pwr.isCompound & ! pwr.hasVariable() & pwr.insideParen.numberOfTerms == 1)
                    {
                        // For a power that is compound, free of variables and a single term, as in
                        // x^(2/3)=4, both sides are raised to the value from Invert() and the
                        // result is solved.
                        string newSectr = pwr.insideParen.getExpr(0).Invert();
                        step = Var + CEqTxt.Equal + "(" + CEqTxt.RightSide.str + ")^" + newSectr + "^";
                        stp.@add(step, "Raise both sides of the " + CEqTxt.EquationType() + " to the #" + newSectr + "# power to eliminate the exponent on " +
                                 "the left side.");
                        stp.merge(new EquationOperCore(step, ProbInfo, Var, "").Solve());
                    }
                }
            }

            if(stp.last != "")
            {
                CEqTxt = new EquationStr(stp.last);
            }

            return stp;
        }

        /// <summary>
        /// Solves an equation with fractions. After simplifying and factoring, it equates
        /// numerators over a shared denominator, solves A/B=C as a ratio, or multiplies through by
        /// the LCD. It then checks the solutions against the original equation. Radicals or
        /// absolute values skip the solving branches, and the check runs only if steps exist.
        /// </summary>
        public StepHolder RationalSolution ()
        {
            StepHolder stp = new StepHolder();
            EquationStr origEq = string.IsNullOrEmpty(OrigEquation) ? new EquationStr(CEqTxt.str) : new EquationStr(OrigEquation);
            if(CEqTxt.LeftSide.hasFraction || CEqTxt.RightSide.hasFraction)
            {
                stp.merge(Simplify(false, false), "Simplify both sides of the equation.");
                stp.merge(FactorEachExpr());
                // fractionTotal counts the fractional expressions on both sides together.
                int fractionTotal = CEqTxt.RightSide.fractionCount + CEqTxt.LeftSide.fractionCount;
                if( ! CEqTxt.hasRadical && ! CEqTxt.hasABS)
                {
                    // Solving starts only with at least two fractions, or with one fraction that
                    // sits on the left. | evaluates both tests.
                    if(fractionTotal > 1 | (fractionTotal == 1 && CEqTxt.LeftSide.hasFraction))
                    {
                        int leftDenF = CEqTxt.LeftSide.getExpr(0).denominator.FactorCount;
                        int rightDenF = CEqTxt.RightSide.getExpr(0).denominator.FactorCount;
                        // Only the first expression's denominator factor count is read on each
                        // side. This branch needs one simple fraction and one term on each side.
                        if(leftDenF <= 1 && rightDenF <= 1 && CEqTxt.RightSide.fractionCount == CEqTxt.LeftSide.fractionCount && fractionTotal == 2 && 
                            CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.RightSide.numberOfTerms == 1)
                        {
                            CompoundExprStr leftOneExpr = CEqTxt.LeftSide.getExpr(0);
                            CompoundExprStr rightOneExpr = CEqTxt.RightSide.getExpr(0);
                            // Equal denominators mean the numerators must be equal. Their brackets
                            // are removed, and the original numerator is used when removeParen
                            // gives nothing.
                            if(leftOneExpr.denominator.isEquivalent(rightOneExpr.denominator))
                            {
                                string leftSolve = new CompoundPolyOper(leftOneExpr.numerator.str, ProbInfo).removeParen().last;
                                string rightSolve = new CompoundPolyOper(rightOneExpr.numerator.str, ProbInfo).removeParen().last;
                                if(leftSolve == "")
                                {
                                    leftSolve = leftOneExpr.numerator.str;
                                }

                                if(rightSolve == "")
                                {
                                    rightSolve = rightOneExpr.numerator.str;
                                }

                                string tmpCEqTxt = leftSolve + CEqTxt.Equal + rightSolve;
                                stp.@add (tmpCEqTxt, "Since the expression on each side of the equation has the same denominator, the numerators must " +
                                         "be equal.");
                                stp.merge(new EquationOperCore(tmpCEqTxt, ProbInfo, Var, Isolate).Solve());
                                CEqTxt = new EquationStr(stp.last);
                            }
                            else
                            {
                                // Unequal denominators are first rewritten over a common one by
                                // SetupEquationRational, and then the numerators are equated.
                                stp.merge(SetupEquationRational(), "Set up the rational expression with the same denominator over the entire equation.");
                                CEqTxt = new EquationStr(stp.last);
                                leftOneExpr = CEqTxt.LeftSide.getExpr(0);
                                rightOneExpr = CEqTxt.RightSide.getExpr(0);
                                string leftSolve = new CompoundPolyOper(leftOneExpr.numerator.str, ProbInfo).removeParen().last;
                                string rightSolve = new CompoundPolyOper(rightOneExpr.numerator.str, ProbInfo).removeParen().last;
                                if(leftSolve == "")
                                {
                                    leftSolve = leftOneExpr.numerator.str;
                                }

                                if(rightSolve == "")
                                {
                                    rightSolve = rightOneExpr.numerator.str;
                                }

                                string tmpCEqTxt = leftSolve + CEqTxt.Equal + rightSolve;
                                stp.@add (tmpCEqTxt, "Since the expression on each side of the equation has the same denominator, the numerators must be equal.");
                                stp.merge(new EquationOperCore(tmpCEqTxt, ProbInfo, Var, Isolate).Solve());
                                CEqTxt = new EquationStr(stp.last);
                            }
                        }
                        else if(fractionTotal == 1 && CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.LeftSide.hasFraction && ! CEqTxt.RightSide.hasVariable(Var) && 
                            ! CEqTxt.RightSide.isZero())
                        {
                            // One fraction on a single-term left side, with a right side that is
                            // non-zero and free of Var.
                            CompoundExprStr leftOneExpr = CEqTxt.LeftSide.getExpr(0);
                            CompoundExprStr rightOneExpr = CEqTxt.RightSide.getExpr(0);
                            if( ! leftOneExpr.hasVariable(Var))
                            {
                                string tmpCEqTxt;
                                // A/B=C is rewritten with A/(C) on the left and B on the right.
                                // When C is 1, it becomes A=B.
                                if (rightOneExpr.isOne())
                                    tmpCEqTxt = leftOneExpr.numerator.str + CEqTxt.Equal + leftOneExpr.denominator.str;
                                else
                                    tmpCEqTxt = leftOneExpr.numerator.str + "/(" + CEqTxt.RightSide.str + ")" + CEqTxt.Equal + leftOneExpr.denominator.str;
                                stp.@add (tmpCEqTxt, "Since the variable is in the denominator on the left side of the equation, this can be solved as a " +
                                         "ratio.  For example, #A/B=C# is equivalent to #A/C=B#.");
                                stp.merge(new EquationOperCore(tmpCEqTxt, ProbInfo, Var, Isolate).Solve());
                                CEqTxt = new EquationStr(stp.last);
                            }
                        }
                        else if(fractionTotal >= 1)
                        {
                            // If this simplification changed the equation, the method starts over
                            // on the new equation and returns that result.
                            stp.merge(Simplify(false, false), "Simplify both sides of the equation.");
                            if(stp.last != "" && stp.last != CEqTxt.str)
                            {
                                stp.merge(RationalSolution());
                                return stp;
                            }

                            // All terms are gathered into one expression, so getLCD finds a single
                            // LCD for every term.
                            string totEqStr = CEqTxt.LeftSide.str + CEqTxt.RightSide.addplus();
                            StepHolder stpLCD = new CompoundPolyOper(totEqStr, ProbInfo).getLCD();
                            stpLCD.removeFrontOper();
                            stp.merge(stpLCD, "Find the LCD of the terms in the equation.");
                            stp.startPoly = "";
                            if(stpLCD.last != "")
                            {
                                // Multiplying by the LCD is done as a division by 1/LCD, with
                                // eachExpr on so that every expression is multiplied.
                                stp.merge(DivideEachTerm(new CompoundExprStr("1/" + stpLCD.last), " in order to remove all the denominators from " + 
                                                         "the equation.", false, false, true));
                                CEqTxt = new EquationStr(stp.last);
                            }

                            stp.merge(new EquationOperCore(CEqTxt.str, ProbInfo, Var, "").Solve(), "Solve the equation.");
                            CEqTxt = new EquationStr(stp.last);
                        }
                    }
                }

                // Solutions are checked only when steps exist and the result is neither No
                // Solution nor always true.
                if(stp.last != "" && ! stp.noSolution && ! stp.alwaysTrue)
                {
                    string validStrSol = "";
                    bool isRadical = false;
                    if( ! CEqTxt.IsInequality) 
                    {
                        string[] validA = stp.rightSide().Split(',');
                        foreach (string valx in validA) 
                        {
                            if(valx != "")
                            {
                                // Checking stops early if a solution has a variable, or if it has
                                // a radical while the original equation has a decimal, "^+2" or a
                                // variable in a denominator. All current solutions are then kept
                                // as they are.
                                if(new PolyStr(valx).hasVariable() || ((origEq.hasDecimal() || origEq.str.Contains("^+2") || origEq.HasVarInDenom()) 
                                    && new ExprStr(valx).hasRadical))
                                {
                                    isRadical = true;
                                    break;
                                }
                                // Each solution replaces Var on both original sides. It is kept
                                // only when the substituted equation solves as always true.
                                EquationOperCore tmpEq = new EquationOperCore(origEq.LeftSide.Substitute(Var, valx) + CEqTxt.Equal + origEq.RightSide.Substitute(Var, valx), ProbInfo, Var, false, false, false, false, false, false);
                                if(tmpEq.Solve().alwaysTrue)
                                {
                                    validStrSol = validStrSol + valx + ",";
                                }
                            }
                        }

                        validStrSol = isRadical ? stp.rightSide() : validStrSol.TrimEnd(',');
                    }


                    if(validStrSol != "")
                    {
                        stp.@add (Var + "=" + validStrSol, "Check that all solutions found are valid and are part of the domain by substituting them " + 
                                 "into the original " +
                                 "equation.");
                    }
                    else
                    {
                        stp.@add("No Solution", "Check that all solutions found are valid and are part of the domain by substituting them " + 
                                 "into the original equation. In this case, none of the solutions are valid.");
                    }

                    stp.graphInput = "";
                }
            }

            return stp;
        }

        /// <summary>
        /// Rewrites every term over the LCD of all terms, so both sides share one denominator. Each
        /// term is multiplied by factor/factor, where factor is the LCD divided by the term's
        /// denominator, and the numerators are then multiplied out step by step. Returns an empty
        /// holder when a guard fails or a numerator has a negative exponent.
        /// </summary>
        public StepHolder SetupEquationRational ()
        {
            string newstr = "";
            int termTot = CEqTxt.LeftSide.numberOfTerms + CEqTxt.RightSide.numberOfTerms;
            // The left terms, an "=" marker and the right terms get ids 0 to termTot. That fills
            // termTot+1 slots, so the arrays have one to spare.
            string[] top = new string[termTot + 2];
            string[] full = new string[termTot + 2];
            bool[] hasFrac = new bool[termTot + 2];
            string[] factors = new string[termTot + 2];
            StepHolder stp = new StepHolder();
            StepHolder tmpstp = new StepHolder();
            // Runs only when the equation has a variable, NoRational and DivideIt are both off,
            // there is more than one term in all, and some side has a fraction.
            if(CEqTxt.hasVariable() & ! NoRational && ! DivideIt && (termTot > 1 & (CEqTxt.LeftSide.hasFraction || CEqTxt.RightSide.hasFraction)))
            {
                // The two sides are joined into one sum, with "++" and "+-" collapsed, so that
                // getLCD sees every term; cf is that LCD.
                CompoundFactorStr cf = new CompoundFactorStr(new CompoundPolyOper((CEqTxt.LeftSide.str + "+" + CEqTxt.RightSide.str).Replace("++", "+")
                                                                      .Replace("+-", "-"), ProbInfo).getLCD().last);
                string op = cf.getFactor(0).getOpenParenType();
                string cp = cf.getFactor(0).getCloseParenType();
                ArrayList exprs = new ArrayList();
                foreach(CompoundExprStr ex in CEqTxt.LeftSide.getExprAll())
                {
                    ex.id = exprs.Count;
                    exprs.Add(ex);
                }


                // The "=" marker takes an id between the two sides, so the loops below can write
                // the equation in order.
                CompoundExprStr eqSign = new CompoundExprStr("="){id = exprs.Count};
                exprs.Add (eqSign);
                foreach(CompoundExprStr ex in CEqTxt.RightSide.getExprAll())
                {
                    ex.id = exprs.Count;
                    exprs.Add (ex);
                }

                foreach (CompoundExprStr ex in exprs) 
                {
                    if(ex.str != "=")
                    {
                        // A numerator with a negative exponent stops the setup. An empty holder is
                        // returned and CEqTxt is unchanged.
                        if(ex.numerator.hasNegExp())
                        {
                            tmpstp = new StepHolder();
                            return tmpstp;
                        }
                        else
                        {
                            if(ex.denominator.str != "")
                            {
                                // The factor is the LCD divided by this term's denominator,
                                // reduced. The markup tokens are stripped, and the result is
                                // wrapped in brackets if it has none. Example: an LCD of 2x and a
                                // denominator of x give a factor of 2.
                                string factor = new PolyStr(new CompoundExprOper("+" + cf.replaceFrontPlus() + "/" + ex.denominator.str, ProbInfo, true).reduce().last
                                                .Replace("<C>", "").Replace("<c>", "").Replace("<X>", "").Replace("<x>", "")).replaceFrontPlus();
                                if(!new ExprStr(factor).hasParen)
                                {
                                    factor = "(" + factor + ")";
                                }
                                factors[ex.id] = factor;
                                top[ex.id] = factor;
                            }
                            else
                            {
                                // A term without a denominator is multiplied by the whole LCD.
                                top[ex.id] = cf.str;
                            }
                        }

                        full[ex.id] = ex.str;
                        // A factor of 1 leaves the term unchanged. Any other factor appends
                        // *factor/factor and marks the term for the multiply-out steps.
                        if(top[ex.id] != "+1" & top[ex.id] != "1" & top[ex.id] != "" & top[ex.id] != "(1)")
                        {
                            full[ex.id] += "*" + top[ex.id] + "/" + top[ex.id];
                            hasFrac[ex.id] = true;
                            // A bracketed factor is written directly after the numerator; any
                            // other factor is joined with "*".
                            if((top[ex.id])[0] == '(' || (top[ex.id])[0] == '[')
                            {
                                top[ex.id] = ex.numerator.removeFrontOper() + top[ex.id];
                            }
                            else
                            {
                                top[ex.id] = ex.numerator.removeFrontOper() + "*" + top[ex.id];
                            }
                        }
                        else
                        {
                            hasFrac[ex.id] = false;
                            top[ex.id] = ex.numerator.removeFrontOper();
                        }

                        newstr += full[ex.id];
                    }
                    else 
                    {
                        full[ex.id] = ex.str;
                        newstr += "=";
                    }
                }

                string step1 = 
                    "Multiply each term by a factor of #1# that will equate all the denominators.  In this case, all terms need a denominator of #" 
                    + cf.str + "#.";
                foreach (CompoundExprStr ex in exprs) 
                {
                    // Only terms whose factor is not "(1)" are named in the explanation. Terms
                    // without a denominator have no entry in factors and are skipped.
                    if(factors[ex.id] != "(1)" & factors[ex.id] != null)
                    {
                        step1 = step1 + " The #" + ex.str + "# expression needs to be multiplied by #" + factors[ex.id] + "/" + factors[ex.id] + 
                            "# to make the denominator #" + cf.str + "#.";
                    }
                }

                stp.@add (newstr, step1);
                string newstr2 = "";
                foreach (CompoundExprStr ex in exprs) 
                {
                    // For each term, startPoly holds the rewritten terms before it, and endPoly
                    // holds the LCD denominator plus every later term. Each numerator step is
                    // therefore shown inside the whole equation.
                    stp.endPoly = cf.getFactor(0).getCloseParenType() + "/" + cf.str;
                    stp.startPoly = newstr2 + ex.oper + cf.getFactor(0).getOpenParenType();
                    foreach (CompoundExprStr ex2 in exprs) 
                    {
                        if(ex2.id > ex.id)
                        {
                            stp.endPoly += full[ex2.id];
                        }
                    }

                    if(hasFrac[ex.id])
                    {
                        stp.Add(
                            new ProbStep(
                                new Explanation("Multiply the expression by a factor of {0} to create the least common "+
                                "denominator (LCD) of {1}.", new object[] {1, cf.str}),
                                new Explanation("{0}", top[ex.id])));
                        // The numerator times its factor is simplified with DontMultiply on. Its
                        // result, or the unsimplified product if there is none, is placed over the
                        // LCD.
                        StepHolder tmpStepHolder = new PolyOper(top[ex.id], ProbInfo) {DontMultiply = true}.simplify(false);
                        tmpStepHolder.CreateMoreSteps("Simplify.");                        
                        tmpStepHolder.startPoly = ex.numerator.frontTerm.str;
                        stp.merge(tmpStepHolder);
                        if (tmpStepHolder.last != "")
                        {
                            newstr2 += ex.oper + op + tmpStepHolder.last + cp + "/" + cf.str;
                        }
                        else
                        {
                            newstr2 = newstr2 + ex.oper + top[ex.id] + "/" + cf.str;
                        }
                    }
                    else 
                    {
                        newstr2 += ex.str;
                    }
                }
            }

            // The holder returned is tmpstp, which receives the steps only here. An empty stp
            // leaves it empty and CEqTxt unchanged.
            if(stp.last != "")
            {
                CEqTxt = new EquationStr(stp.last);
                tmpstp.merge(stp);
            }

            return tmpstp;
        }

        /// <summary>
        /// Sorts the terms containing Var into trig or log-factor terms, terms with Var in a
        /// denominator, and other Var terms in an exponent or plain. If trig terms appear with
        /// either of the other kinds, or there are more than two trig terms, everything is moved
        /// left and the roots are found numerically. That ends the problem.
        /// </summary>
        public StepHolder CheckSolveable ()
        {
            StepHolder stp = new StepHolder();
            int TrigCount = 0;
            int DenomCount = 0;
            int LogCount = 0;
            Collection<string> types = new Collection<string>();
            foreach (CompoundExprStr ex in CEqTxt.LeftSide.getExprAll()) 
            {
                if(ex.hasVarInLogFactor(Var) || ex.hasVarInTrig(Var))
                {
                    // On the left, trig terms count once per distinct TrigTermStr type. On the
                    // right, every trig term counts.
                    if( ! types.Contains(new TrigTermStr(ex.str).type))
                    {
                        TrigCount++;
                        types.Add (new TrigTermStr(ex.str).type);
                    }
                }
                else if(ex.hasVarInDenom(Var))
                {
                    DenomCount++;
                }
                else if(ex.hasVarInExp(Var))
                {
                    LogCount++;
                }
                else if(ex.numerator.hasVariable(Var))
                {
                    LogCount++;
                }
            }
            
            foreach (CompoundExprStr ex in CEqTxt.RightSide.getExprAll()) 
            {
                if(ex.hasVarInLogFactor(Var) || ex.hasVarInTrig(Var))
                {
                    TrigCount++;
                }
                else if(ex.hasVarInDenom(Var))
                {
                    DenomCount++;
                }
                else if(ex.hasVarInExp(Var))
                {
                    LogCount++;
                }
                else if(ex.numerator.hasVariable(Var))
                {
                    LogCount++;
                }
            }

            // Example: sin(x)=x has one trig term on the left and one plain Var term on the right,
            // so it is solved numerically.
            if(TrigCount > 0 && DenomCount > 0 || (TrigCount > 0 && LogCount > 0 || TrigCount > 2))
            {
                stp.merge(MoveToLeftSide());
                stp.merge(FindRootsNumerically());
                stp.problemComplete = true;
            }

            return stp;
        }

        /// <summary>
        /// Builds the solution set of a polynomial inequality from its critical values. The values
        /// are sorted and the number line is cut into intervals between them. Each interval is
        /// tested just left of its upper end, and those with the wanted sign are joined with " or
        /// ". For inclusive inequalities, endpoints that make orig undefined are then dropped, and
        /// several pieces are merged into one set.
        /// </summary>
        protected StepHolder FindSolutionSet (string equalIn, ArrayList solutions, ArrayList domain, ArrayList squared, CompoundExprStr leftExpr, string orig)
        {
            StepHolder sh = new StepHolder();
            Hashtable hashtable = new Hashtable();
            ArrayList arraylist = new ArrayList();
            string stepExp = null;
            string totalSolution = "";
            ProbStep stp = new ProbStep();
            stp.Add(
                equalIn.Contains("<")
                    ? new Explanation("To find the solution set that makes the expression less than {0}, break the set into " +
                        "real number intervals based on the values found earlier.", new object[] {0})
                    : new Explanation("To find the solution set that makes the expression greater than {0}, break the set into " +
                        "real number intervals based on the values found earlier.", new object[] { 0 }));

            ProbStep stp2 = new ProbStep();
            if(domain == null)
            {
                domain = new ArrayList();
            }

            // Values that still contain a variable are skipped. A value may hold several numbers
            // separated by " and " or by commas.
            foreach (string sol in solutions) 
            {
                if(! new ExprStr(sol).hasVariable())
                {
                    if(sol.Contains(" and ")) 
                    {
                        var split = Regex.Split(sol, " and ");
                        foreach (string st in split) 
                        {
                            var solution = ConvertIneqSolutionToDecimal(st);
                            // Keys are the decimal value as text, and values are the display form.
                            // In the split branches a repeated key makes Hashtable.Add throw; only
                            // the single-value branch checks first.
                            hashtable.Add (Convert.ToString(double.Parse(solution)), new ExprStr(st).replaceFrontPlus());
                        }
                    }
                    else if(sol.Contains(",")) 
                    {
                        var split = Regex.Split(sol, ",");
                        foreach (string st in split) 
                        {
                            var solution = ConvertIneqSolutionToDecimal(st);
                            hashtable.Add (Convert.ToString(double.Parse(solution)), new ExprStr(st).replaceFrontPlus());
                        }
                    }
                    else if(sol != "")
                    {
                        var solution = ConvertIneqSolutionToDecimal(sol);
                        if(hashtable[Convert.ToString(double.Parse(solution))] == null)
                        {
                            hashtable.Add (Convert.ToString(double.Parse(solution)), new ExprStr(sol).replaceFrontPlus());
                        }
                    }
                }
            }

            // With no real critical value there is no sign change to use, so No Solution is
            // reported and the problem ends.
            if(hashtable.Count == 0)
            {
                sh.add ("No Solution", "Since the solution to the quadratic is imaginary, there are no solutions to the inequality.");
                sh.problemComplete = true;
                return sh;
            }

            // Sorting goes through doubles, so "10" comes after "9", which string order would not
            // give.
            ArrayList preOrdered = new ArrayList();
            foreach (string key in hashtable.Keys) 
            {
                preOrdered.Add (Double.Parse(key));
            }

            preOrdered.Sort();
            foreach (double Key in preOrdered) 
            {
                arraylist.Add (Convert.ToString(Key));
            }

            // Any "=" in equalIn makes every interval inclusive in the displayed list.
            string equal = equalIn.Contains("=") ? "<=" : "<";
            int index = 0;
            string solutionText = "";
            // The infinite ends are added as keys, so the interval text can look them up like the
            // real values.
            hashtable.Add ("-Infinity", "-Infinity");
            hashtable.Add ("Infinity", "Infinity");
            if( arraylist.Count > 0 ) 
            {
                // index runs from 0 to Count inclusive, so n values give n+1 intervals. Example:
                // the values 1 and 3 give -Infinity..1, 1..3 and 3..Infinity.
                while(index <= arraylist.Count) 
                {
                    string upperEnd;
                    string lowerEnd;
                    if(index == 0)
                    {
                        lowerEnd = "-Infinity";
                        upperEnd = Convert.ToString(arraylist[index]);
                    }
                    else if(index == arraylist.Count)
                    {
                        upperEnd = "Infinity";
                        lowerEnd = Convert.ToString(arraylist[index - 1]);
                    }
                    else
                    {
                        lowerEnd = Convert.ToString(arraylist[index - 1]);
                        upperEnd = Convert.ToString(arraylist[index]);
                    }

                    string inter = Convert.ToString(hashtable[lowerEnd]) + equal + Var + equal + Convert.ToString(hashtable[upperEnd]);
                    // Infinite ends are removed from the text, so the first and last intervals
                    // read x<1 and 3<x.
                    inter = inter.Replace("-Infinity<=", "").Replace("-Infinity<", "");
                    inter = inter.Replace("<=Infinity", "").Replace("<Infinity", "");
                    stp.Add (new Explanation("{0}", inter));
                    totalSolution += totalSolution == "" ? inter : "," + inter;
                    // The sign is tested just left of the interval's upper end (upperEnd). For the
                    // last interval, that end is Infinity.
                    bool isNegative = IsNegativeNew(orig, upperEnd, inter);
                    index = index + 1;
                    // An empty intervalPart means the interval is not part of the solution. A
                    // non-empty value carries the interval text plus a trailing " or ".
                    string intervalPart = "";
                    // A negative interval belongs to the solution of "<" or "<=", and a
                    // non-negative one to the solution of ">" or ">=". Otherwise intervalPart
                    // stays empty.
                    if(isNegative)
                    {
                        if(equalIn == "<")
                        {
                            if(lowerEnd.Contains("Infin"))
                            {
                                intervalPart = Var + "<" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                            else if(upperEnd.Contains("Infin"))
                            {
                                intervalPart = Var + ">" + Convert.ToString(hashtable[lowerEnd]) + " or ";
                            }
                            else
                            {
                                intervalPart = Convert.ToString(hashtable[lowerEnd]) + "<" + Var + "<" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                        }
                        else if(equalIn == "<=")
                        {
                            if(lowerEnd == "-Infinity")
                            {
                                intervalPart = Var + "<=" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                            else if(upperEnd == "Infinity")
                            {
                                intervalPart = Var + ">= " + Convert.ToString(hashtable[lowerEnd]) + " or ";
                            }
                            else
                            {
                                intervalPart = Convert.ToString(hashtable[lowerEnd]) + "<=" + Var + "<=" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                        }
                    }
                    else if(equalIn == ">" || equalIn == ">=")
                    {
                        // Same texts as the negative branch, each with a trailing " or ".
                        if(equalIn == ">")
                        {
                            if(lowerEnd.Contains("Infin"))
                            {
                                intervalPart = Var + "<" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                            else if(upperEnd.Contains("Infin"))
                            {
                                intervalPart = Var + ">" + Convert.ToString(hashtable[lowerEnd]) + " or ";
                            }
                            else
                            {
                                intervalPart = Convert.ToString(hashtable[lowerEnd]) + "<" + Var + "<" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                        }
                        else if(equalIn == ">=")
                        {
                            if(lowerEnd == "-Infinity")
                            {
                                intervalPart = Var + "<=" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                            else if(upperEnd == "Infinity")
                            {
                                intervalPart = Var + ">= " + Convert.ToString(hashtable[lowerEnd]) + " or ";
                            }
                            else
                            {
                                intervalPart = Convert.ToString(hashtable[lowerEnd]) + "<=" + Var + "<=" + Convert.ToString(hashtable[upperEnd]) + " or ";
                            }
                        }
                    }

                    // The wording follows inclusion: for "<" an included interval is called
                    // negative, and for ">" it is called positive.
                    if (equalIn.Contains("<"))
                    {
                        stepExp = intervalPart == "" ? "positive" : "negative";
                    }
                    else
                    {
                        stepExp = intervalPart == "" ? "negative" : "positive";
                    }

                    stp2.Add(
                        Explanation.MakeWordExplanation("{0} makes the expression " + stepExp + ".", 
                            inter));
                    solutionText = solutionText + intervalPart;
                }
            }

            Explanation solutionExplanation;
            if(solutionText != "")
            {
                // Removes the last " or ", which is four characters long.
                solutionText = solutionText.Remove(solutionText.Length - 4, 4);
                MultiIneqStr tmpStr = new MultiIneqStr(solutionText);

                // Several intervals, or one interval bounded on both ends, get the full interval
                // tables. A single one-sided interval gets only a short heading.
                if (solutionText.Contains(" or ") || tmpStr.Equal2 != "")
                {
                    sh.Add(stp);
                    stp2.Insert(0, new Explanation(
                        "Determine if the given interval makes each factor positive or negative.  If the number of negative factors is odd, then the " +
                        "entire expression over this interval is negative.  If the number of negative factors is even, then the entire expression over " +
                        "this interval is positive."));

                    sh.Add(stp2);

                    if (equalIn.Contains("<"))
                    {
                        solutionExplanation = new Explanation("Since this is a less than {0} inequality, all intervals that make the expression negative " +
                            "are part of the solution.", new object[] {0});
                    }
                    else
                    {
                        solutionExplanation = new Explanation("Since this is a greater than {0} inequality, all intervals that make the expression positive " +
                            "are part of the solution.", new object[] { 0 });
                    }
                }
                else
                {
                    solutionExplanation = new Explanation("Find the minimum solution set of the inequality.");
                }
            }   
            else
            {
                // No interval qualified, so the tables are shown and No Solution ends the problem.
                sh.Add(stp);
                stp2.Insert(0, new Explanation(
                    "Determine if the given interval makes each factor positive or negative.  If the number of negative factors is odd, then the " +
                    "entire expression over this interval is negative.  If the number of negative factors is even, then the entire expression over " +
                    "this interval is positive."));
                sh.Add(stp2);
                sh.add ("No Solution", "Since there are no numbers that fall within the interval, this inequality has no solution.");
                sh.problemComplete = true;
                return sh;
            }

            // Spaces are removed and then put back only around "or" and "and".
            solutionText = solutionText.Replace(" ", "").Replace("or", " or ").Replace("and", " and ");
            sh.Add (new ProbStep(solutionExplanation, new Explanation("{0}", solutionText)));
            // For inclusive inequalities, ValidatSolutionIneq may exclude endpoints that make orig
            // undefined. Its last step becomes the solution text, or the previous last step if it
            // adds none.
            if(CEqTxt.str.Contains("<=") || CEqTxt.str.Contains(">="))
            {
                sh.merge(ValidatSolutionIneq(solutions, solutionText, orig));
                solutionText = sh.last;
            }

            // Several pieces are joined into one set with SolutionSet.getUnion. graphInput gets
            // the same text, with commas and "or" turned into "_".
            if(sh.last.Contains("or") || sh.last.Contains(","))
            {
                SolutionSet tsol = new SolutionSet();
                foreach (string num in solutionText.Replace(" ", "").Replace("or", "?").Split('?')) 
                {
                    tsol.getUnion(new SolutionSet(num));
                }

                solutionText = tsol.getInequalityNoNotEqual;
                sh.add (solutionText, "Combine the intervals.");
                sh.graphInput = solutionText.Replace(" ", "").Replace(",", "_").Replace("or", "_");
            }
            else
            {
                sh.graphInput = sh.last;
            }

            sh.problemComplete = true;
            return sh;
        }

        protected StepHolder FindSolutionSet (string equalIn, ArrayList solutions)
        {
            return FindSolutionSet(equalIn, solutions, null);
        }

        protected StepHolder FindSolutionSet (string equalIn, ArrayList solutions, ArrayList domain)
        {
            return FindSolutionSet(equalIn, solutions, domain, null);
        }

        protected StepHolder FindSolutionSet (string equalIn, ArrayList solutions, ArrayList domain, ArrayList squared)
        {
            return FindSolutionSet(equalIn, solutions, domain, squared, null, "");
        }

        /// <summary>
        /// Finds the positive and negative portions that are generated when taking the square root of 
        /// a variable.  This also adds these new terms to the solutions list.
        /// </summary>
        /// <returns></returns>
        private StepHolder DoPlusMinusSolution ()
        {
            StepHolder stp = new StepHolder();
            // Works only when the equation has exactly one backslash marker. The marker is
            // replaced by "+" for the first solution and by "-" for the second.
            if (CEqTxt.charCount("\\") == 1)
            {
                // The right side is simplified without the marker, while startPoly keeps the left
                // side, the sign and the marker in front of it.
                stp.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal + "\\";
                StepHolder tmpStp = new PolyOper(CEqTxt.RightSide.str.Replace("\\", ""), ProbInfo).simplify(false);
                tmpStp.removeFrontOper();
                if (tmpStp.stepCount > 1)
                {
                    tmpStp.CreateMoreSteps(new Explanation("Simplify the right side of the equation."));
                }
                stp.merge(tmpStp);
                if (stp.problemComplete)
                {
                    return stp;
                }

                stp.startPoly = "";
                if (stp.last != "")
                {
                    CEqTxt = new EquationStr(stp.last);
                }

                stp.startPoly = "";
                // The positive case: the marker becomes "+".
                string tmpCEqTxt = CEqTxt.str.Replace("\\", "+");
                // For an equation with one left term and a zero right side, the + and - cases are
                // the same, so one solve gives the whole answer.
                if (CEqTxt.Equal == "=" & CEqTxt.LeftSide.numberOfTerms == 1 & CEqTxt.RightSide.isZero())
                {
                    stp.@add(tmpCEqTxt, "#\\0# is equal to #0#.");
                    stp.merge(new EquationOperCore(tmpCEqTxt, ProbInfo, Var, "").Solve());
                    stp.problemComplete = true;
                }
                else
                {
                    string posEq;
                    StepHolder positiveTmpStep;
                    // Simple one-term sides are used as they are. Otherwise the positive case is
                    // solved by EquationOperCore.
                    if (CEqTxt.RightSide.numberOfTerms == 1 & CEqTxt.LeftSide.numberOfTerms == 1 &
                        ! CEqTxt.LeftSide.isCompound)
                    {
                        posEq = tmpCEqTxt;
                        positiveTmpStep = new StepHolder();
                    }
                    else
                    {
                        string step;
                        EquationStr tmpEq = new EquationStr(tmpCEqTxt);
                        string replText = "";
                        string replStr = tmpEq.RightSide.replaceFrontPlus();
                        if (CEqTxt.RightSide.hasRadical)
                        {
                            // A radical on the right side is swapped for a one-letter variable,
                            // "p", or "d" when Var is "p", so that the two never clash. It is put
                            // back after solving.
                            replText = Var == "p" ? "d" : "p";
                            replStr = new RadicalExprStr(tmpEq.RightSide.str).radicalStr;
                            step = tmpEq.LeftSide.str + "=" + tmpEq.RightSide.str.Replace(replStr, replText);
                        }
                        else
                        {
                            step = tmpCEqTxt;
                        }

                        positiveTmpStep = new EquationOperCore(step, ProbInfo, Var, "").Solve();
                        if (replText != "")
                        {
                            positiveTmpStep.replaceVarWithValue(replText, replStr);
                        }
                        posEq = positiveTmpStep.last;
                    }

                    string equalOnly = CEqTxt.Equal;
                    StepHolder positiveStep = new StepHolder();
                    StepHolder stepHolder = positiveStep;
                    ProbStep stepSection = new ProbStep();
                    stepSection.Add(new Explanation("First, use the positive value of the {0} to find the first solution.",
                                new[] { OperatorLiteral.PlusMinus }));
                    stepSection.Add(new Explanation("{0}", tmpCEqTxt));
                    stepHolder.Add(stepSection);
                    positiveStep.merge(positiveTmpStep);

                    // The negative case: the marker becomes "-" and the sign is flipped, so x^2<9
                    // gives the pair x<3 and x>-3. A trailing "-0" is rewritten as "+0".
                    tmpCEqTxt = CEqTxt.LeftSide.str + CEqTxt.FlipEqual() + CEqTxt.RightSide.str.Replace("\\", "-");
		            tmpCEqTxt = Regex.Replace (tmpCEqTxt, "-0$", "+0"); 
                    EquationStr negEq = new EquationStr(CEqTxt.str);
                    string negStr;
                    StepHolder negStep;
                    if (CEqTxt.RightSide.numberOfTerms == 1 & CEqTxt.LeftSide.numberOfTerms == 1 & ! CEqTxt.LeftSide.isCompound)
                    {
                        negStr = tmpCEqTxt;
                        negStep = new StepHolder();
                    }
                    else
                    {
                        string run;
                        string replVar;
                        EquationStr tmpNegEq = new EquationStr(tmpCEqTxt);
                        string replText = tmpNegEq.RightSide.replaceFrontPlus();
                        if (CEqTxt.RightSide.hasRadical)
                        {
                            replVar = Var == "p" ? "d" : "p";
                            replText = new RadicalExprStr(tmpNegEq.RightSide.str).radicalStr;
                            run = tmpNegEq.LeftSide.str + "=" + tmpNegEq.RightSide.str.Replace(replText, replVar);
                        }
                        else
                        {
                            run = tmpCEqTxt;
                            replVar = "";
                        }

                        negStep = new EquationOperCore(run, ProbInfo, Var, "").Solve();
                        if (replVar != "")
                        {
                            negStep.replaceVarWithValue(replVar, replText);
                        }
                        negStr = negStep.last;
                    }

                    string stepEqualSolution;
                    Explanation stepPosOneExplanation = new Explanation("Next, use the negative value of the {0} to find the second solution.",
                                new[] {OperatorLiteral.PlusMinus});
                    // Both branches flip the sign for the negative solution. For an inequality,
                    // the explanation also mentions the flip.
                    if (CEqTxt.Equal != "=")
                    {
                        stepEqualSolution = CEqTxt.FlipEqual();
                        stepPosOneExplanation = new Explanation(
                            "Next, use the negative value of the {0} to find the second solution. Since this is an inequality," + 
                                " flip the direction of the inequality sign on the {1} portion of the solution.",
                                new[] {OperatorLiteral.PlusMinus, OperatorLiteral.Minus});
                    }
                    else
                    {
                        stepEqualSolution = CEqTxt.FlipEqual();
                    }

                    StepHolder step2 = positiveStep;
                    stepSection = new ProbStep();
                    stepSection.Add(stepPosOneExplanation);
                    stepSection.Add(new Explanation("{0}", tmpCEqTxt));
                    step2.Add(stepSection);
                    positiveStep.merge(negStep);

                    if (positiveStep.last != "")
                    {
                        CEqTxt = new EquationStr(positiveStep.last);
                    }

                    // If one side's result says "No", only the other side's result is kept. If
                    // both say "No", the result is No Solution.
                    if (posEq.Contains("No"))
                    {
                        if (negStr.Contains("No"))
                        {
                            tmpCEqTxt = "No Solution";
                        }
                        else
                        {
                            tmpCEqTxt = CEqTxt.LeftSide.str + equalOnly + new EquationStr(posEq).RightSide.str;
                        }
                    }
                    else if (negStr.Contains("No"))
                    {
                        tmpCEqTxt = CEqTxt.LeftSide.str + stepEqualSolution + new EquationStr(negStr).RightSide.str;
                    }
                    else if (equalOnly != "=")
                    {
                        // For inequalities, the two parts are joined with " and " when the sign
                        // contains "<" and with " or " otherwise. Equations list both right sides
                        // separated by a comma, such as x=3,-3.
                        string addStr = equalOnly.Contains("<") ? " and " : " or ";
                        tmpCEqTxt = CEqTxt.LeftSide.str + equalOnly + new EquationStr(posEq).RightSide.str + addStr +
                                    CEqTxt.LeftSide.replaceFrontPlus() + stepEqualSolution + new EquationStr(negStr).RightSide.str;
                    }
                    else
                    {
                        tmpCEqTxt = CEqTxt.LeftSide.str + equalOnly + new EquationStr(posEq).RightSide.str + "," +
                                    new EquationStr(negStr).RightSide.str;
                    }

                    positiveStep.@add (tmpCEqTxt, "The complete solution is the result of both the positive and negative portions of the solution.");
                    // An inequality result is then intersected or combined by CleanIneqSolution.
                    if (CEqTxt.Equal != "=")
                    {
                        positiveStep.merge(CleanIneqSolution(tmpCEqTxt));
                    }

                    // This applies to an equation whose form before splitting has a radical or an
                    // imaginary part. For one subject id, the left side of that form is simplified
                    // and the sides are moved by a fresh EquationOper, instead of merging the two
                    // solutions. Every other case merges them under one heading.
                    if (ProbInfo.subject != null && equalOnly == "=" && ! negEq.hasSpecial)
                    {
                        if(negEq.hasRadical || negEq.hasImag())
                        {
                            if (ProbInfo.subject.id == 29)
                            {
                                StepHolder tmpStp2 = new PolyOper(negEq.LeftSide.str, ProbInfo).simplify(false);
                                // Solver2 reads a bracketed sum such as "+(x+1)" as the sum itself
                                // and gives no step for it; the brackets are removed here.
                                if (tmpStp2.last == "")
                                {
                                    tmpStp2 = new PolyOper(negEq.LeftSide.str, ProbInfo).removeExtraParen();
                                }
                                stp.endPoly = negEq.Equal + negEq.RightSide.str;
                                stp.merge(tmpStp2, "Simplify the left side of the equation.");
                                stp.endPoly = "";
                                if (stp.last != "")
                                {
                                    CEqTxt = new EquationStr(stp.last);
                                }

                                stp.merge(new EquationOper(CEqTxt.str, ProbInfo, Var).MoveSides());
                            }
                            else
                            {
                                positiveStep.CreateMoreSteps(
                                    "The complete solution is the result of both the positive and negative portions of the solution.");
                                stp.merge(positiveStep);
                            }
                        }
                        else
                        {
                            positiveStep.CreateMoreSteps(
                            "The complete solution is the result of both the positive and negative portions of the solution.");
                            stp.merge(positiveStep);
                        }
                    }
                    else
                    {
                        positiveStep.CreateMoreSteps(
                            "The complete solution is the result of both the positive and negative portions of the solution.");
                        stp.merge(positiveStep);
                    }

                    stp.problemComplete = true;
                }
            }
            else if (CEqTxt.charCount("\\") == 1 & ! CEqTxt.RightSide.hasVariableNoConst)
            {
                stp.problemComplete = true;
            }

            if (stp.last != "")
            {
                CEqTxt = new EquationStr(stp.last);
            }

            // A result with an imaginary part clears graphInput.
            if (stp.toPolyStr().hasImag())
            {
                stp.graphInput = "";
            }

            return stp;
        }

        public StepHolder CleanIneqSolution (string solution)
        {
            return CleanIneqSolution(solution, null);
        }

        /// <summary>
        /// Turns inequalities joined by " and " or " or " into one solution set. " and " intersects
        /// the parts, " or " unites them, and parts with an imaginary value are skipped. Text with
        /// neither gives an empty holder. An empty set, or a "No Solution" part in an " and " text,
        /// gives No Solution.
        /// </summary>
        public StepHolder CleanIneqSolution (string solution, EquationStr originalEq)
        {
            StepHolder stp = new StepHolder();
            SolutionSet iSol = null;
            bool hasNoSol = false;
            if(solution.Contains(" and "))
            {
                if(solution.Contains("No Solution"))
                {
                    hasNoSol = true;
                }

                string[] sols = Regex.Split(solution, " and ");
                foreach(string sol in sols)
                {
                    if((!new PolyStr(sol).hasImag()))
                    {
                        iSol = iSol == null ? new SolutionSet(sol) : iSol.getIntersection(new SolutionSet(sol));
                    }
                }

                if (iSol == null)
                {
                    iSol = new SolutionSet();
                }

                if(iSol.getInequality == "No Solution" | hasNoSol)
                {
                    if(originalEq != null)
                    {
                        // With originalEq, the wording depends on which side has an absolute value
                        // and which side is larger at 0.01032. Without originalEq, a plain "no
                        // solution" step is used.
                        var v = originalEq.LeftSide.evaluate(0.01032);
                        double v2 = originalEq.RightSide.evaluate(0.01032);
                        if(originalEq.LeftSide.hasABS)
                        {
                            if(v > v2)
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the left side is always positive, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                            else
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the left side is always negative, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                        }
                        else if(originalEq.RightSide.hasABS)
                        {
                            if(v > v2)
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the right side is always negative, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                            else
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the right side is always positive, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                        }
                    }
                    else
                    {
                        stp.Add(new ProbStep(
                            new Explanation("This inequality has no solution."), 
                            new Explanation("{0}", new WordLiteral("No Solution"))));
                    }
                }
                else 
                {
                    // Otherwise the step shows the set in interval notation and as an inequality.
                    stp.Add(new ProbStep(
                        new Explanation("The solution is the set of values in {0}.", iSol.GetIntervalNotation()),
                        new Explanation("{0}", iSol.getInequality)));
                }
            }
            else if(solution.Contains(" or "))
            {
                // In this branch hasNoSol stays false, so only an empty union reports No Solution.
                string[] sols = Regex.Split(solution, " or ");
                foreach(string sol in sols)
                {
                    if(!new PolyStr(sol).hasImag())
                    {
                        iSol = iSol == null ? new SolutionSet(sol) : iSol.getUnion(new SolutionSet(sol));
                    }
                }

                if (iSol == null)
                {
                    iSol = new SolutionSet();
                }

                if(iSol.getInequality == "No Solution" | hasNoSol)
                {
                    if(originalEq != null)
                    {
                        var v = originalEq.LeftSide.evaluate(0.01032);
                        var v2 = originalEq.RightSide.evaluate(0.01032);
                        if(originalEq.LeftSide.hasABS)
                        {
                            if(v > v2)
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the left side is always positive, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                            else
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the left side is always negative, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                        }
                        else if(originalEq.RightSide.hasABS)
                        {
                            if(v > v2)
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the right side is always negative, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                            else
                            {
                                stp.Add(new ProbStep(
                                    new Explanation("Since the right side is always positive, the inequality has no solution over the domain."), 
                                    new Explanation("{0}", new WordLiteral("No Solution"))));
                            }
                        }
                    }
                    else
                    {
                        stp.Add(new ProbStep(
                            Explanation.MakeWordExplanation("This inequality has no solution."),
                            new Explanation("{0}", new WordLiteral("No Solution"))));
                    }
                }
                else 
                {
                    // The result keeps the original text, with " or " and " and " replaced by
                    // markup tokens.
                    stp.Add(new ProbStep(
                        Explanation.MakeWordExplanation("The solution is the set of values in {0}.", iSol.GetIntervalNotation()),
                        new Explanation("{0}", solution.Replace(" or ", "<Z>U<z>").Replace(" and ", "<Z>X<z>"))));
                }
            }

            return stp;
        }

        /// <summary>
        /// Replaces every occurrence of var with the value in parentheses and parses the decimal
        /// text. v is a float, so the value carries float precision.
        /// </summary>
        protected double Evaluate (string instr, string var, float v)
        {
            return Double.Parse(new PolyStr(instr.Replace(var, "(" + v + ")")).toDecimalStr());
        }

        /// <summary>
        /// Substitutes v for var on both sides, solves the result for solveForVar, and returns the
        /// right side of the last step.
        /// </summary>
        protected string EvaluateEq (string instr, string var, float v, string solveForVar)
        {
            EquationStr tmpEq = new EquationStr(instr);
            string vStr = Convert.ToString(v);
            string rtSd = new PolyStr(tmpEq.RightSide.str).Substitute(var, vStr);
            var substEqStr = new PolyStr(tmpEq.LeftSide.str).Substitute(var, vStr) + tmpEq.Equal + rtSd;
            var stp = new EquationOperCore(substEqStr, ProbInfo, solveForVar).Solve();
            return new EquationStr(stp.last).RightSide.str;
        }

        /// <summary>
        /// The left side is factored first, then the right; each updates CEqTxt.
        /// </summary>
        protected StepHolder FactorEachExpr ()
        {
            StepHolder stp = new StepHolder();
            stp.merge(FactorEachLeftSide());
            stp.merge(FactorEachRightSide());
            return stp;
        }

        /// <summary>
        /// Moves constants right, factors the left side with parts swapped out by StepReplacer, and
        /// puts those parts back. When the factored form has a variable front term and no other
        /// factor contains Var, the factoring is kept and the resulting equation is solved.
        /// </summary>
        protected StepHolder FactoringMultiVar ()
        {
            StepHolder stp = new StepHolder();
            bool hasVar = false;
            StepReplacer cw = new StepReplacer(false, true, "", false, false);

            stp.merge(MoveToRightSide());
            EquationStr tmpeq = new EquationStr(cw.replaceOutEq(CEqTxt));
            StepHolder tmpstp = new PolyOper(tmpeq.LeftSide.str, ProbInfo).factor(false);
            if(tmpstp.last != "")
            {
                foreach (string key in cw.used) 
                {
                    tmpstp.replaceVarWithValue(key, cw.get_val(key));
                }

                CompoundFactorStr fctr = new CompoundFactorStr(tmpstp.last);
                // Var must appear only in the common front term; any factor containing Var stops
                // the solve.
                if(fctr.frontTerm.hasVariable())
                {
                    foreach (FactorStr factr in fctr.getFactors()) 
                    {
                        if(factr.hasVariable(Var))
                        {
                            hasVar = true;
                        }
                    }

                    if( ! hasVar)
                    {
                        stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
                        stp.merge(tmpstp);
                        stp.endPoly = "";
                        stp.merge(new EquationOperCore(stp.last, ProbInfo, Var, "").Solve());
                    }
                }
            }

            if(stp.last != "")
            {
                CEqTxt = new EquationStr(stp.last);
            }

            return stp;
        }

        /// <summary>
        /// Solves by setting the equation to zero, factoring the left side, and solving each factor
        /// set to zero. For equations, the roots are listed, with multiplicity if asked. For
        /// inequalities, the critical values go to FindSolutionSet or SolveIneq. Without usable
        /// factors the method returns early; with factors but no solved roots it falls back to the
        /// quadratic formula, and noQuadToEnd keeps the problem open when that gives no Var=
        /// result.
        /// </summary>
        public StepHolder SolveByFactoring (bool noQuadToEnd, string orig)
        {
            StepHolder stp = new StepHolder();
            ArrayList solTemps = new ArrayList();
            StepHolder st1 = new StepHolder();
            ArrayList qnSet = new ArrayList();
            EquationStr curEq = new EquationStr(CEqTxt.str);
            EquationStr origEq = new EquationStr("");
            // A non-empty orig asks for an initial Simplify with divideOut on.
            if(orig != "")
            {
                stp.merge(Simplify(true, false));
            }

            if(! CEqTxt.RightSide.isZero())
            {
                stp.merge(SetEqualToZero());
                if(stp.last != "")
                {
                    origEq = new EquationStr(stp.last);
                }
            }
            else
            {
                origEq = new EquationStr(CEqTxt.str);
            }

            string tmpEqStrt = CEqTxt.str;
            // A single negative term on the left of an equation is multiplied through by -1 before
            // factoring.
            if(! CEqTxt.LeftSide.isCompound && CEqTxt.RightSide.isZero() && CEqTxt.LeftSide.getExpr(0).isNegative && ! CEqTxt.IsInequality)
            {
                StepHolder tmpstp = DivideEachTerm(new CompoundExprStr("-1"));
                tmpstp.CreateMoreSteps("Multiply each term in the equation by #-1#.");
                stp.merge(tmpstp);
            }

            StepReplacer repl = new StepReplacer();
            // Trig parts are swapped out by StepReplacer so that PolyOper can factor the left
            // side. The keys are swapped back in the factored steps below.
            var tmpOp = new PolyOper(CEqTxt.LeftSide.hasTrig ? repl.replaceOutExpr(CEqTxt.LeftSide) : CEqTxt.LeftSide.str, ProbInfo);
            var stpFactor = tmpOp.factor(false);
            // If factoring gives nothing, the steps so far are dropped and CEqTxt goes back to its
            // state on entry. Constants are then moved right, and the new left side is factored.
            if(stpFactor.last == "")
            {
                stp = new StepHolder();
                CEqTxt = new EquationStr(curEq.str);
                stp.merge(MoveToRightSide());
                if(stp.last != "")
                {
                    tmpOp = new PolyOper(CEqTxt.LeftSide.str, ProbInfo);
                    stpFactor = tmpOp.factor(false);
                }
            }

            foreach (string key in repl.used) 
            {
                stpFactor.replaceVarWithValue(key, repl.get_val(key));
            }
            string lastFactor;
            bool hasTempSol = false;
            CompoundFactorStr resFactors = new CompoundFactorStr();
            // Factoring repeats on its own result until merge reports false or the result stops
            // changing, so nested factorizations are carried all the way through.
            do 
            {
                lastFactor = stpFactor.last;
                if(stpFactor.last != "")
                {
                    tmpOp = new PolyOper(stpFactor.last, ProbInfo);
                }
            }
            while(stpFactor.merge(tmpOp.factor(false)) && ! (stpFactor.last == lastFactor));
            if(stpFactor.last != "")
            {
                resFactors = new CompoundFactorStr(stpFactor.last);
                ExprStr exprFull = new ExprStr(resFactors.str);
                // hasTempSol marks that the factored result can give roots. Anything other than a
                // fraction with a numeric numerator qualifies.
                if(! exprFull.IsFraction | ! exprFull.numerator.IsNumeric())
                {
                    hasTempSol = true;
                }
            }
            else if(CEqTxt.LeftSide.numberOfTerms == 1)
            {
                // An unfactored single term with one powered factor over a denominator free of
                // variables, such as (x-1)^3, also qualifies.
                CompoundExprStr exprFull = new CompoundExprStr(CEqTxt.LeftSide.str);
                if(exprFull.numerator.FactorCount == 1 & ! exprFull.denominator.hasVariable() & exprFull.numerator.getFactor(0).power.isNotOne)
                {
                    hasTempSol = true;
                    resFactors = new CompoundFactorStr(exprFull.str);
                }

            }

            if(CEqTxt.IsInequality)
            {
                var systemTempStr = new CompoundFactorStr(resFactors.str);
                if(systemTempStr.FactorCount == 1 && CEqTxt.IsInequality && CEqTxt.RightSide.toDecimal() <= 0)
                {
                    // || binds looser than &&, so the test is "<", or ">" with a leading minus.
                    // With one squared factor and a right side of at most 0, no factor roots are
                    // used.
                    if(CEqTxt.Equal == "<" || CEqTxt.Equal == ">" && systemTempStr.oper == "-")
                    {
                        if(systemTempStr.getFactor(0).power.isSquared())
                        {
                            hasTempSol = false;
                        }
                    }
                }
            }

            stp.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            // The method stops unless roots are possible, there is a variable front term or at
            // least one factor, and the right side is 0.
            if(!(hasTempSol && (resFactors.frontTerm.hasVariable() | resFactors.FactorCount > 0) && CEqTxt.RightSide.isZero()))
            {
                return stp;
            }

            stp.merge(stpFactor, "Factor the left side of the equation.");
            string solList1 = Var + CEqTxt.Equal;
            ProbStep criticalStepPoints = new ProbStep();
            // The front term is the factored form's leading part. A numeric front term is divided
            // out, and a front term with a variable is set to 0 as a root of its own.
            if(resFactors.frontTerm.removeFrontOper() != "")
            {
                stp.endPoly = "";
                if (!resFactors.frontTerm.hasVariable())
                {
                    string tmpCEqTxt;
                    string step;
                    // Dividing an inequality by a negative front term flips its sign. A front term
                    // of 1 adds no step.
                    if (CEqTxt.IsInequality && resFactors.frontTerm.isNegative)
                    {
                        step = "Divide both sides of the " + CEqTxt.EquationType() + " by #" + resFactors.frontTerm.str + "#. Flip the inequality when " +
                            "dividing by a negative number.";
                        tmpCEqTxt = resFactors.getRemainingFactors(0) + CEqTxt.FlipEqual() + "+0";
                    }
                    else
                    {
                        step = "Divide both sides of the " + CEqTxt.EquationType() + " by #" + resFactors.frontTerm.str + "#. Dividing " +
                            "#0# by any non-zero number is #0#.";
                        tmpCEqTxt = resFactors.getRemainingFactors(0) + CEqTxt.Equal + "+0";
                    }

                    if (! resFactors.frontTerm.isOne)
                    {
                        stp.@add(tmpCEqTxt, step);
                    }
                }
                else 
                {
                    string tmpCEqTxt = resFactors.frontTerm.str + "=+0";
                    string step;
                    if (CEqTxt.Equal != "=")
                    {
                        step = "Set the single term factor on the left side of the " + CEqTxt.EquationType() + " equal to #0# to find the critical " +
                            "points.";
                    }
                    else
                    {
                        step = "Set the single term factor on the left side of the " + CEqTxt.EquationType() + " equal to #0#.";
                    }

                    stp.@add(tmpCEqTxt, step);
                    stp.merge(new EquationOperCore(tmpCEqTxt, ProbInfo, Var, "").Solve());
                    string tmpstr = new EquationStr(stp.last).RightSide.replaceFrontPlus();
                    solList1 += tmpstr;
                    Explanation criticalExplanation;
                    // The multiplicity of a front-term root is the power of Var in that term, so
                    // 3x^2 gives x=0 with multiplicity 2.
                    if(Multiplicity)
                    {
                        solList1 = solList1 + "  (Multiplicity of " + resFactors.frontTerm.getPower(Var, 1)
                            .replaceFrontPlus() + ")";
                        criticalExplanation = new Explanation("{0} (Multiplicity of {1})", new object[] { Var + CEqTxt.Equal + tmpstr
                            , resFactors.frontTerm.getPower(Var, 1).replaceFrontPlus()});
                    }
                    else
                    {
                        criticalExplanation = new Explanation("{0}", new object[] { Var + CEqTxt.Equal + tmpstr });
                    }

                    if(resFactors.FactorCount > 0 && Multiplicity)
                    {
                        criticalStepPoints.Add(criticalExplanation);
                        solList1 += ",";
                    }
                    else if(resFactors.FactorCount > 0 && ! Multiplicity)
                    {
                        solList1 += ",";
                    }

                    // For inequalities, the root is kept as a critical value; with an "or" result,
                    // only its first part is used.
                    if(CEqTxt.Equal != "=")
                    {
                        string posTemp;
                        if(stp.last.Contains("or"))
                        {
                            posTemp = new EquationStr(stp.last.Replace(" or ", "?").Split("?".ToCharArray())[0]).RightSide
                                    .replaceFrontPlus();
                        }
                        else
                        {
                            posTemp = new EquationStr(stp.last).RightSide.replaceFrontPlus();
                        }

                        qnSet.Add (posTemp);
                    }
                }
            }

            ArrayList checkSols = new ArrayList();
            int counter = 0;
            List<string> usedFactors = new List<string>();
            // Each factor is set equal to 0 in turn: a radical factor as a whole, and any other
            // factor by its inside.
            foreach (FactorStr fact in resFactors.getFactors()) 
            {
                counter++;
                string tmpCEqTxt;
                if(fact.isRadicalFactor())
                {
                    tmpCEqTxt = fact.str + CEqTxt.Equal + "+0";
                }
                else
                {
                    tmpCEqTxt = fact.insideParen.str + CEqTxt.Equal + "+0";
                }

                string singleCEqTxt;
                if(CEqTxt.Equal != "=")
                {
                    singleCEqTxt = "Set each of the factors of the left side of the " + CEqTxt.EquationType() + " equal to #0# to find the critical " +
                        "points.";
                }
                else
                {
                    singleCEqTxt = "Set each of the factors of the left side of the " + CEqTxt.EquationType() + " equal to #0#.";
                }

                stp.endPoly = "";
                EquationSystemStr cc = new EquationSystemStr("");
                StepHolder sh5;
                // endPoly lists the other factors' equations between color markers from
                // EquationSystemStr. sh5 refers to the same holder as stp.
                foreach (FactorStr ff in new CompoundFactorStr(resFactors.getRemainingFactors(fact)).getFactors()) 
                {
                    string ll;
                    if(ff.isRadicalFactor())
                    {
                        ll = ff.str + CEqTxt.Equal + "+0";
                    }
                    else
                    {
                        ll = ff.insideParen.str + CEqTxt.Equal + "+0";
                    }

                    sh5 = stp;
                    sh5.endPoly = sh5.endPoly + "<N>" + cc.frontColor + ll + cc.endColor + "<n>";
                }

                // startPoly lists the factor equations already solved, so each step shows all the
                // factors at once.
                stp.startPoly = string.Join("", usedFactors);
                if(usedFactors.Count != 0)
                {
                    stp.startPoly = "";
                    foreach (string used in usedFactors) 
                    {
                        sh5 = stp;
                        sh5.startPoly = sh5.startPoly + cc.frontColor + (used) + cc.endColor + "<N>";
                    }

                    stp.endPoly = "<n>" + stp.endPoly;
                }

                stp.@add (tmpCEqTxt, singleCEqTxt);
                // Each factor's equation is solved by a new EquationOperCore, and its steps are
                // kept in solTemps and merged.
                st1 = new EquationOperCore(tmpCEqTxt, ProbInfo, Var, "").Solve();
                st1.CreateMoreSteps(new Explanation("Solve the " + (CEqTxt.IsInequality ? "inequality" : "equation") + " for {0}.", new object[] { Var }));
                solTemps.Add (st1);
                stp.merge(st1);
                EquationStr tmpEqn = new EquationStr(tmpCEqTxt);
                if(st1.last != "")
                {
                    tmpCEqTxt = st1.last;
                    tmpEqn = new EquationStr(tmpCEqTxt);
                }
                else if(tmpEqn.get_equationComplete(Var))
                {
                    CEqTxt = new EquationStr(tmpCEqTxt);
                }

                usedFactors.Add (tmpCEqTxt);
                // This branch is taken for a result that is not an " or " text and either contains
                // "This" after its first character or is not solved for Var. It is also taken for
                // an empty result when the equation is unsolved. The kept solve steps are merged
                // again. If the last result is neither solved for Var nor complete, the method
                // ends with No Algebraic Solution.
                if(!tmpCEqTxt.Contains(" or ") && (tmpCEqTxt.IndexOf("This", StringComparison.Ordinal) > 0 || new EquationStr(tmpCEqTxt).LeftSide.replaceFrontPlus() != Var) || st1.last == "" && !tmpEqn.get_equationComplete(Var))
                {
                    stp.endPoly = "";
                    foreach (StepHolder st3 in solTemps) 
                    {
                        stp.merge(st3);
                    }

                    if(new EquationStr(st1.last).LeftSide.str != new ExprStr("+" + Var).replaceFrontPlus() & ! st1.problemComplete)
                    {
                        stp.@add("No Algebraic Solution", "This equation cannot be solved algebraically.");
                        stp.problemComplete = true;
                        return stp;
                    }
                }

                // A factor with no solution (x^2+2=0) gives no root to list with a multiplicity.
                if(st1.noSolution && Multiplicity)
                {
                    continue;
                }

                string absTmpCEqTxt;
                // With Multiplicity, the whole Var=value text is listed when the factor's id is
                // below FactorCount and there is more than one factor; otherwise only the value is
                // listed. " or " results are used as they are.
                if(!tmpCEqTxt.Contains(" or ") && Multiplicity)
                {
                    if(fact.id < resFactors.FactorCount && resFactors.FactorCount != 1)
                    {
                        absTmpCEqTxt = new EquationStr(tmpCEqTxt).replaceFrontPlus();
                    }
                    else
                    {
                        absTmpCEqTxt = new EquationStr(tmpCEqTxt).RightSide.replaceFrontPlus();
                    }
                }
                else if(!tmpCEqTxt.Contains(" or ") && !Multiplicity)
                {
                    absTmpCEqTxt = new EquationStr(tmpCEqTxt).RightSide.replaceFrontPlus();
                }
                else
                {
                    stp.startPoly = "";
                    absTmpCEqTxt = tmpCEqTxt;
                }


                // "x=x=" is collapsed to "x=" because the listed text may already begin with "x=".
                Explanation ex = new Explanation("{0}", absTmpCEqTxt.Replace("x=x=", "x="));
                // A repeated root is listed only once in solList1, but its explanation line is
                // still added.
                if( ! checkSols.Contains(absTmpCEqTxt))
                {
                    solList1 += absTmpCEqTxt;
                    checkSols.Add (absTmpCEqTxt);
                }

                if(CEqTxt.Equal != "=")
                {
                    qnSet.Add (new EquationStr(tmpCEqTxt).RightSide.replaceFrontPlus());
                }


                // The multiplicity of a factor root is the factor's power. A double-bracketed
                // factor is unwrapped first.
                if(Multiplicity)
                {
                    if(fact.str.Contains("(("))
                    {
                        fact.str = fact.insideParen.str;
                    }

                    string equalSol5 = "  (Multiplicity of " + fact.power.replaceFrontPlus() + ")";
                    solList1 += equalSol5;
                    ex = new Explanation("{0} (Multiplicity of {1})", absTmpCEqTxt.Replace("x=x=", "x="), 
                        fact.power.replaceFrontPlus());
                    if(solList1.Contains("x=x="))
                    {
                        solList1 = solList1.Replace("x=x=", "x=");
                    }
                }


                criticalStepPoints.Add(ex);
                // A comma follows every factor except the one with the last id.
                if(fact.id < resFactors.FactorCount - 1)
                {
                    solList1 += ",";
                }
            }

            // "=," appears when the front term gave no root. It is removed, along with a trailing
            // comma.
            solList1 = solList1.Replace("=,", "=");
            solList1 = solList1.TrimEnd(',');
            // quadraticForm holds an equation with the backslash marker. Each found root that
            // matches neither sign of it, raw or simplified, is appended to it.
            if(! string.IsNullOrEmpty(stp.quadraticForm) && stp.quadraticForm.Contains("="))
            {
                PolyStr PS = new PolyStr(stp.quadraticForm.Split("=".ToCharArray())[1].Replace("\\", "+").Replace("++", "+").
                                                             Replace("+-", "-"));
                PolyStr ps1 = new PolyStr(new PolyOper(stp.quadraticForm.Split("=".ToCharArray())[1].Replace("\\", "+").Replace("++", "+").Replace("+-", "-"), ProbInfo).
                                                  simplify(false).last);
                PolyStr PS1 = new PolyStr(stp.quadraticForm.Split("=".ToCharArray())[1].Replace("\\", "-").Replace("-+", "-").Replace("--", "+"));
                PolyStr ps2 = new PolyStr(new PolyOper(stp.quadraticForm.Split("=".ToCharArray())[1].Replace("\\", "-").Replace("-+", "-").Replace("--", "+"), ProbInfo).simplify(false).
                                                 last);
                foreach (string solutions in solList1.Split("=".ToCharArray())[1].Split(',')) 
                {
                    PolyStr newSols = new PolyStr(solutions.TrimStart('+'));
                    if( ! newSols.get_isEquivalentTo(PS) & ! newSols.get_isEquivalentTo(ps1) & ! newSols.get_isEquivalentTo(PS1) &
                        ! newSols.get_isEquivalentTo(ps2))
                    {
                        stp.quadraticForm = stp.quadraticForm + "," + solutions;
                    }
                }
            }

            // With several critical values, the solution set is built from the equation as it was
            // right after being set to zero. A single numeric value is tested on both sides by
            // SolveIneq, whose holder replaces all the steps so far.
            if(qnSet.Count > 0)
            {
                if(qnSet.Count > 1)
                {
                    stp.startPoly = "";
                    stp.endPoly = "";
                    stp.merge(FindSolutionSet(CEqTxt.Equal, qnSet, null, null, null, tmpEqStrt));
                }
                else if(CEqTxt.IsInequality && qnSet.Count == 1 && new ExprStr((string)qnSet[0]).IsNumeric())
                {
                    stp = SolveIneq((string)qnSet[0]);
                }
                else
                {
                    stp.merge(st1);
                }

                stp.problemComplete = true;
                return stp;
            }

            // When roots were found or the equation is already solved, the roots are listed under
            // one heading and the problem ends.
            if(st1.last != "" || CEqTxt.IsAlreadySolved(CEqTxt.str))
            {
                if( ! solList1.Contains(" or "))
                {
                    Explanation expTmp = Explanation.MakeWordExplanation("Solve the equations for {0}.", new Variable(Node.RemoveLeadingPlus(Var)));
                    if(Multiplicity)
                    {
                        expTmp = Explanation.MakeWordExplanation("Solve the equations for {0}. The multiplicity of a root is the number of times the root " +
                            "appears. For example, a factor of {1} would have a root at {2} with multiplicity of {3}.", new object[] {Var, "(x+5)^3^", "x=-5", "3"});
                    }

                    stp.startPoly = "";
                    stp.endPoly = "";
                    if(Multiplicity)
                    {
                        criticalStepPoints.Insert (0, expTmp);
                        stp.Add (criticalStepPoints);
                    }
                    else
                    {
                        stp.Add (new ProbStep(expTmp, Explanation.MakeFromSolver(solList1)));
                    }
                }

                CEqTxt = new EquationStr(stp.last);
                stp.SingleExplanation = "Solve the equation by factoring the polynomial. Next, set each factor equal to #0# to find all " +
                    "solutions.";
                stp.problemComplete = true;
            }
            else
            {
                // No factor gave a root, so the quadratic formula is tried on the current
                // equation.
                var newStp = new QuadraticEquationOper(CEqTxt.str, ProbInfo, Var).QuadraticEquation(false, false, false, true, true);
                stp.merge(newStp);

                if (stp.problemComplete && !stp.last.Contains(Var + "=") & noQuadToEnd)
                {
                    stp.problemComplete = false;
                }
            }

            return stp;
        }

        /// <summary>
        /// Solves an inequality with one critical value x by testing x-1 and x+1. It first solves
        /// the matching equation, then substitutes each test value into CEqTxt and asks
        /// DetermineIfTrue. Example: for x-2&lt;0 with x equal to 2, the value 1 gives a true
        /// statement and 3 a false one, so the result is x&lt;2.
        /// </summary>
        public StepHolder SolveIneq (string x)
        {
            StepHolder sh = new StepHolder();
            // The equation form is solved first to show where the graph crosses the axis.
            if(CEqTxt.EqualType.Contains(">") || CEqTxt.EqualType.Contains("<"))
            {
                string tmpEq = CEqTxt.LeftSide.str + "=" + CEqTxt.RightSide.str;
                sh.merge(new EquationOper(tmpEq, ProbInfo, Var).Solve(), "Solve #" + tmpEq + "# to find where the graph crosses the x axis.");
            }

            // The test points are one unit on each side of x, simplified as text.
            string left1 = new PolyOper(x + "-1", ProbInfo).simplify(false).last;
            string left2 = new PolyOper(x + "+1", ProbInfo).simplify(false).last;
            var temp = new EquationOper(CEqTxt.str.Replace(Var, "(" + left1 + ")"), ProbInfo, Var).DetermineIfTrue();
            StepHolder temp2 = new EquationOper(CEqTxt.str.Replace(Var, "(" + left2 + ")"), ProbInfo, Var).DetermineIfTrue();
            // "True" from DetermineIfTrue marks that side as part of the solution.
            bool isNeg1 = temp.last == "True";
            bool isNeg2 = temp2.last == "True";
            sh.add (left1, "Choose an #x# value that is less than #" + x + "#.");
            string ineq = Var + "<" + x;
            if(CEqTxt.EqualType.Contains("="))
            {
                ineq = Var + "<=" + x;
            }

            StepHolder tmpstp1 = new StepHolder();
            tmpstp1.add (CEqTxt.str.Replace(Var, "(" + left1 + ")"), "Substitute #" + left1 + "# into #" + CEqTxt.str + "#.");
            tmpstp1.merge(new EquationOper(CEqTxt.str.Replace(Var, "(" + left1 + ")"), ProbInfo, "x").Simplify(false));
            sh.merge(tmpstp1, "Substitute #" + left1 + "# into #" + CEqTxt.str + "# to determine if #" + ineq + "# is a valid interval.");
            if(isNeg1)
            {
                sh.add (ineq, "Since #" + tmpstp1.last + "# is a valid statment, #" + ineq + "# is a valid set of solutions.");
            }
            else
            {
                sh.add("No Solution", "Since #" + tmpstp1.last + "# is not valid statment, #" + ineq + "# is not a valid set of " +
                    "solutions.");
            }

            sh.add (left2, "Choose an #x# value that is greater than #" + x + "#.");
            string ineq2 = Var + ">" + x;
            if(CEqTxt.EqualType.Contains("="))
            {
                ineq2 = Var + ">=" + x;
            }

            StepHolder tmpstp2 = new StepHolder();
            tmpstp2.add (CEqTxt.str.Replace(Var, "(" + left2 + ")"), "Substitute #" + left2 + "# into #" + CEqTxt.str + "#.");
            tmpstp2.merge(new EquationOper(CEqTxt.str.Replace(Var, "(" + left2 + ")"), ProbInfo, "x").Simplify(false));
            sh.merge(tmpstp2, "Substitute #" + left2 + "# into #" + CEqTxt.str + "# to determine if #" + ineq2 + "# is a valid interval.");
            if(isNeg2)
            {
                sh.add (ineq2, "Since #" + tmpstp2.last + "# is a valid statment, #" + ineq2 + "# is a valid set of solutions.");
            }
            else
            {
                sh.add("No Solution", "Since #" + tmpstp2.last + "# is not valid statment, #" + ineq2 + "# is not a valid set of " +
                    "solutions.");
            }

            // If both sides are true, the result is All real numbers. If only one is, that side's
            // inequality is the result. If neither is, no further step is added.
            if(isNeg1 & isNeg2)
            {
                sh.add("All real numbers", "Both intervals to the left and right of #" + x + "# are valid solutions.");
            }
            else if(isNeg1)
            {
                string stp = ineq;
                sh.add (stp, "The interval to the left of #" + x + "# is a valid set of solutions.");
            }
            else if(isNeg2)
            {
                string stp2 = ineq2;
                sh.add (stp2, "The interval to the right of #" + x + "# is a valid set of solutions.");
            }

            return sh;
        }

        /// <summary>
        /// Defaults: noQuadToEnd false and orig "".
        /// </summary>
        public StepHolder SolveByFactoring ()
        {
            return SolveByFactoring(false);
        }

        public StepHolder SolveByFactoring (bool noQuadToEnd)
        {
            return SolveByFactoring(noQuadToEnd, "");
        }

        /// <summary>
        /// Finds the roots of a higher-degree polynomial in one variable with the rational root
        /// test. It turns to numeric root finding when the degree is above 5, when no rational root
        /// exists, or when factoring what remains gives nothing.
        /// </summary>
        public StepHolder FindHighOrderRoots ()
        {
            StepHolder stp = new StepHolder();
            if(! CEqTxt.LeftSide.isCompound & CEqTxt.VarListNoConstantsA().Count == 1 && ! CEqTxt.LeftSide.hasVarInExp())
            {
                // The returned steps are not kept; only the change to CEqTxt is used.
                SetEqualToZero();
                StepHolder tmpstp = new SimplePolyOper(CEqTxt.LeftSide.str, ProbInfo).findRealRootsRRT();
                // A degree above 5 skips the rational-root steps and goes straight to numeric root
                // finding.
                if(CEqTxt.FindDegreeLagrange(Var) > 5)
                {
                    stp.merge(FindRootsNumerically());
                }
                else if(tmpstp.last.Contains("No"))
                {
                    stp.merge(tmpstp);
                    stp.merge(FindRootsNumerically());
                }
                else if(! tmpstp.problemComplete && ! tmpstp.last.Contains(","))
                {
                    // One root was found and the problem is not complete. stp.last is taken as the
                    // new left side, the sign and right side are appended, and a fresh
                    // EquationOper factors that equation.
                    stp.merge(tmpstp);
                    string lastCEqTxt = stp.last + CEqTxt.Equal + CEqTxt.RightSide.str;
                    if(stp.last == "")
                    {
                        lastCEqTxt = "";
                    }

                    stp.merge(new EquationOper(lastCEqTxt, ProbInfo, Var).SolveByFactoring());
                    if(stp.last == "")
                    {
                        stp.merge(FindRootsNumerically());
                    }
                }
                else
                {
                    // A complete result, or one with several roots, is used as it is.
                    stp.merge(tmpstp);
                }
            }


            return stp;
        }

        /// <summary>
        /// Finds real roots numerically by sampling the left side from -50 to 50 in steps of 0.1
        /// and bisecting wherever the sign or the slope changes. Only one variable is allowed, and
        /// it is renamed x. Trig results are written as a root plus a multiple n of the spacing
        /// between roots; others as a list of symbolic forms.
        /// </summary>
        public StepHolder FindRootsNumerically ()
        {
            StepHolder stp = new StepHolder();
            PolyStr PS = new PolyStr();
            if(CEqTxt.VarListNoConstantsA().Count == 1)
            {
                string origVar = CEqTxt.getVar(0);
                // The variable is renamed "x" for evaluation; the result uses origVar.
                CEqTxt = new EquationStr(CEqTxt.str.Replace(CEqTxt.getVarNoConstants(0), "x"));
                SetEqualToZero();
                Collection<double> roots1;
                roots1 = new Collection<double>();
                PS = new PolyStr(CEqTxt.LeftSide.str == "" ? CEqTxt.RightSide.str : CEqTxt.LeftSide.str);
                // lastyval1 holds the previous sample's x, starting at -50, and is passed to the
                // search as its second end.
                double lastyval1 = -50;
                double yval2 = PS.evaluate(-50, 0);
                double lastslope = -999;
                // Log10(1E+07) is 7, so roots are rounded to 6 decimal places.
                int numberofpieces = System.Convert.ToInt16((System.Math.Log10(1E+07)) - 1);

                for(double d = -49.9; d < 50; d += 0.1)
                {
                    double lastyval2 = yval2;
                    yval2 = PS.evaluate(d, 0);
                    double lastslope1 = lastslope;
                    lastslope = (yval2 - lastyval2) / 0.1;
                    // A sign change between two samples brackets a root, so the root is searched
                    // for between the current sample and the previous one.
                    if(((yval2 < 0) ^ (lastyval2 < 0)) == true)
                    {
                        GraphPoint g1 = BinarySearch(PS.str, d, lastyval1, -0.000001, 0.000001, 0);
                        // A search that fails returns (-9999, -9999). Any other result is rounded
                        // and added once.
                        if(! (Math.Abs(g1.x - -9999) < 0.0000001) || ! (Math.Abs(g1.y - -9999) < 0.0000001))
                        {
                            double tempRoot = System.Math.Round(g1.x, numberofpieces);
                            if( ! roots1.Contains(tempRoot))
                            {
                                roots1.Add (System.Math.Round(tempRoot, numberofpieces));
                            }

                        }
                    }

                    // A change in the sign of the slope while y is below 1 can mark a root where
                    // the curve touches the axis without crossing it, so that pair of samples is
                    // searched too.
                    if(Math.Abs(lastslope - -999) > 0.0000001 && ((lastslope < 0) ^ (lastslope1 < 0)) && yval2 < 1)
                    {
                        GraphPoint g1 = BinarySearch(PS.str, d, lastyval1, -0.000001, 0.000001, 0);
                        if(! (Math.Abs(g1.x - -9999) < 0.0000001) || ! (Math.Abs(g1.y - -9999) < 0.0000001))
                        {
                            double tempRoot = System.Math.Round(g1.x, numberofpieces);
                            if( ! roots1.Contains(tempRoot))
                            {
                                roots1.Add (System.Math.Round(tempRoot, numberofpieces));
                            }

                        }
                    }

                    lastyval1 = d;
                }

                string newexpr = "";
                // For trig roots, the gap between the first two roots is the spacing, and the root
                // inside (-spacing, spacing) is the starting one. The result is that root plus
                // spacing*n, with both values matched to standard angles by PiStr.
                if(PS.hasTrig)
                {
                    double diff = System.Math.Abs(new ExprStr((roots1[0] + "-(" + roots1[1] + ")")).toDecimal());
                    double closest = 0;
                    foreach (double r in roots1) 
                    {
                        if(r < diff && r > - diff)
                        {
                            closest = r;
                        }
                    }

                    newexpr = new PiStr(closest.ToString(CultureInfo.InvariantCulture)).checkStandardAngle().str +
                              new PiStr(diff.ToString(CultureInfo.InvariantCulture)).checkStandardAngle().addplus() + "*n";
                }
                else
                {
                    // Each root is turned into a symbolic form with SymbolicForm.FindSymbol and
                    // listed with commas.
                    foreach (double r in roots1) 
                    {
                        string sym = Solver.General.SymbolicForm.FindSymbol(r.ToString(CultureInfo.InvariantCulture));
                        newexpr = newexpr + sym + ",";
                    }

                    newexpr = newexpr.TrimEnd(',');
                }

                if(newexpr != "")
                {
                    stp.add (origVar + "=" + newexpr, "The roots of this equation could not be found algebraically, so the " + "roots were determined " +
                             "numerically.");
                }
            }

            return stp;
        }

        /// <summary>
        /// Bisects between x1 and x2 for a point whose y lies strictly between yminv and ymaxv,
        /// with at most 100 halvings, and returns (-9999, -9999) if none is found. A non-zero
        /// undefTolerance switches to searching for the edge of a region where the expression is
        /// NaN.
        /// </summary>
        public GraphPoint BinarySearch (string exprin, double x1, double x2, double yminv, double ymaxv, double undefTolerance)
        {
            GraphPoint returnPoint = new GraphPoint(-9999, -9999);
            PolyStr PS = new PolyStr(exprin);
	        double temp_y_1 = PS.evaluate(x1, 0); 
	        double temp_y_2 = PS.evaluate(x2, 0);
	        // The ends are swapped so that y at x1 is not above y at x2. The search then moves x2
	        // down when y is too high and x1 up when y is too low.
	        if (temp_y_1 > temp_y_2)
	        {
		        double temp = x1; x1 = x2; x2 = temp;
	        }
	        int limiter = 0;
	        do
	        {
                limiter++;
                double tempx = x1 + ((x2 - x1) / 2);
                double tempy = PS.evaluate(tempx, 0);
		        // In this mode a midpoint that evaluates to NaN moves x1, and any other midpoint
		        // moves x2.
		        if (System.Math.Abs(undefTolerance) > 0.00001)
		        {
			        //Only search for undefined
			        if (System.Math.Abs(x1 - x2) < undefTolerance)
			        {
                        // The interval is now narrower than the tolerance, so x2 and its value are
                        // returned.
                        returnPoint = new GraphPoint(x2, PS.evaluate(x2, 0));
				        break;
			        }
			        else
			        {
				        if (Double.IsNaN(tempy))
				        {
					        x1 = tempx;
				        }
				        else
				        {
					        x2 = tempx;
				        }
			        }
		        }
		        else
		        {
			        // Example: x^2-2 between 1.4 (y = -0.04) and 1.5 (y = 0.25). The midpoint 1.45
			        // gives 0.1025, which is above the band, so x2 becomes 1.45. Halving continues
			        // until |y| is below 0.000001.
			        if (tempy > yminv && tempy < ymaxv)
			        {
                        returnPoint = new GraphPoint(tempx, tempy);
				        break;
			        }
			        else
			        {
				        if (tempy > ymaxv)
				        {
					        x2 = tempx;
				        }
				        else if (tempy < yminv)
				        {
					        x1 = tempx;
				        }
			        }
		        }
	        }
	        while (limiter < 100);

            return returnPoint;
        }

        /// <summary>
        /// Tells whether the left side of eqstr is negative just below curval. Infinity becomes
        /// 1000 and -Infinity becomes -1000, and the test point is 0.0023 below that. For a left
        /// side of x-3 and a curval of 3, the test point 2.9977 gives -0.0023, which counts as
        /// negative. Only the left side is read; SolveByFactoring passes the equation as it was
        /// right after being set to zero.
        /// </summary>
        private bool IsNegativeNew (string eqstr, string curval, string ineq)
        {
            if(curval == "Infinity")
            {
                curval = "1000";
            }
            else if(curval == "-Infinity")
            {
                curval = "-1000";
            }

            EquationStr tmpEq = new EquationStr(ineq);
            double testvalue;
            if(tmpEq.Equal.IndexOf(">", StringComparison.Ordinal) > 0)
            {
                testvalue = Convert.ToDouble(curval) - .0023;
            }
            else
            {
                testvalue = Convert.ToDouble(curval) - .0023;
            }

            CompoundPolyStr cp = new EquationStr(eqstr).LeftSide;
            // Every occurrence of the left side's first variable is replaced by the test value in
            // parentheses before simplifying.
            string temp = cp.str.Replace(cp.getVar(0), "(" + Convert.ToString(testvalue) + ")");
            Solver.Core.PolyOper tempPO = new PolyOper(temp, ProbInfo);
            CompoundExprStr cf = new CompoundExprStr(tempPO.simplify(false).last);

            return (float.Parse(cf.toDecimalStr(false, 0)) < 0);
        }

        /// <summary>
        /// When Var occurs more often on the right than on the left, the sides are swapped and the
        /// sign flipped with FlipEqual, so Var ends up on the left. Nothing changes when Var is
        /// null or empty, or when it does not occur more often on the right.
        /// </summary>
        protected StepHolder SwapSides()
        {
            StepHolder stp = new StepHolder();
            if ( Var != "" && Var != null)
            {
                if(CEqTxt.RightSide.charCount(Var) > CEqTxt.LeftSide.charCount(Var)) 
                {
                    stp.add (CEqTxt.RightSide.str + CEqTxt.FlipEqual() + CEqTxt.LeftSide.str, "Since #" + Var + "# is on the right side of the equation, switch the sides so it is on the left side of the equation.");
                }
                if(stp.last != "")
                {
                    CEqTxt = new EquationStr(stp.last);
                }
            }

            return stp;
        }

        /// <summary>
        /// Changes an inequality limit in text form back into a decimal, so that
        /// the validity of a solution in an inequality may be checked.
        /// ExprStr is used so that fractional powers of fractions are handled.
        /// </summary>
        /// <param name="multiIneqLimits"></param>
        /// <returns></returns>
        private double ReturnNum (string multiIneqLimits)
        {
            // Example: "3<=" becomes "3" before it is read as a decimal.
            return new ExprStr(multiIneqLimits.Replace("=", "").Replace("<", "").Replace(">", "")).toDecimal();
        }

        /// <summary>
        /// Finds the candidate solutions that make origIneq undefined. In each piece of outstr, an
        /// inclusive bound equal to such a value becomes strict, so 1&lt;=x&lt;=3 with 3 undefined
        /// becomes 1&lt;=x&lt;3. The pieces are joined with "or". When no candidate is undefined,
        /// no step is added.
        /// </summary>
        private StepHolder ValidatSolutionIneq (ArrayList solutions, string outstr, string origIneq)
        {
            StepHolder stp = new StepHolder();
            string iv = new EquationStr(origIneq).LeftSide.getVar(0);
            string newLim1 = null;
            string center = null;
            bool isSame = false;
            Collection<string> invalidsols = new Collection<string>();
            Collection<string> validsols = new Collection<string>();
            string validSol = null;
            string total = null;

            // outstr is split on "or" and on commas into single-sided or two-sided pieces.
            string[] possSols = outstr.Replace("or", ",").Split(",".ToCharArray());
            foreach (string sol in solutions) 
            {
                // Each candidate is substituted into origIneq, and the left side of the result is
                // simplified. "Undefined" marks the candidate invalid.
                string evalStr = new PolyOper(origIneq, ProbInfo).evaluate(origIneq, iv, sol).last;
                var denomstr = new EquationStr(evalStr).LeftSide.str;
                evalStr = new PolyOper(denomstr, ProbInfo).simplify(false).lastOrOriginal(evalStr);
                if(evalStr == "Undefined")
                {
                    invalidsols.Add (sol);
                }
            }

            foreach (string tmpSolution in possSols) 
            {
                string tmp;
                string tempCompEq;
                string newLim2;
                // A two-sided piece is split into its left bound, first sign, center, second sign
                // and right bound. A one-sided piece keeps its whole text, with its bound as
                // newLim2. newLim1 is not reset between pieces.
                if(new MultiIneqStr(tmpSolution).Equal1 != "" && new MultiIneqStr(tmpSolution).Equal2 != "" && ! tmpSolution.Contains("or"))
                {
                    tempCompEq = new MultiIneqStr(tmpSolution).Equal2 + new MultiIneqStr(tmpSolution).RightSide.str;
                    tmp = new MultiIneqStr(tmpSolution).LeftSide.str + new MultiIneqStr(tmpSolution).Equal1;
                    center = new MultiIneqStr(tmpSolution).Center.str;
                    newLim2 = new MultiIneqStr(tmpSolution).RightSide.str;
                    newLim1 = new MultiIneqStr(tmpSolution).LeftSide.str;
                }
                else
                {
                    tempCompEq = tmpSolution;
                    tmp = "";
                    newLim2 = new EquationStr(tmpSolution).RightSide.str;
                }

                int counter = 0;
                string tmp1 = "";

                foreach (string inv in invalidsols) 
                {
                    double test = new ExprStr(inv).toDecimal();
                    counter++;
                    if(new MultiIneqStr(tmpSolution).Equal1 != "" && new MultiIneqStr(tmpSolution).Equal2 != "" && ! tmpSolution.Contains("or"))
                    {
                        // An undefined value equal to the right bound makes the right sign strict.
                        // The left sign also becomes strict only when the same value is the left
                        // bound too.
                        if(new ExprStr(inv).replaceFrontPlus() == newLim2.Replace(" ", ""))
                        {
                            tempCompEq = tempCompEq.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                            bool test1;
                            if(!string.IsNullOrEmpty(newLim1) && new ExprStr(inv).replaceFrontPlus() == newLim1.Replace(" ", ""))
                                test1 = true;
                            else
                                test1 = false;
                            if(test1)
                            {
                                tmp = tmp.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                            }
                            else
                            {
                                tmp = tmp.Replace("==", "=");
                            }

                            validSol = tmp + center + tempCompEq;
                        }
                        else if(!string.IsNullOrEmpty(newLim1) && new ExprStr(inv).replaceFrontPlus() == newLim1.Replace(" ", ""))
                        {
                            tmp = tmp.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                            bool test1;
                            if (!string.IsNullOrEmpty(newLim2) && new ExprStr(inv).replaceFrontPlus() == newLim2.Replace(" ", ""))
                                test1 = true;
                            else
                                test1 = false;
                            if(test1)
                            {
                                tempCompEq = tempCompEq.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                            }
                            else
                            {
                                tempCompEq = tempCompEq.Replace("==", "=");
                            }

                            validSol = tmp + center + tempCompEq;
                        }
                    }
                    else
                    {
                        // For a one-sided piece, the matching sign becomes strict. validSol is set
                        // when tmp holds a left part, or once every undefined value has been
                        // checked.
                        if(new ExprStr(inv).replaceFrontPlus() == newLim2.Replace(" ", ""))
                        {
                            tempCompEq = tempCompEq.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                        }
                        else if(!string.IsNullOrEmpty(newLim1) && new ExprStr(inv).replaceFrontPlus() == newLim1.Replace(" ", ""))
                        {
                            tmp = tmp.Replace("<=", "<").Replace(">=", ">").Replace("==", "=");
                        }

                        if(tmp != "")
                        {
                            validSol = tmp + center + tempCompEq;
                        }
                        else if(counter == invalidsols.Count)
                        {
                            validSol = tempCompEq;
                        }
                    }

                    // If both bounds are numeric and neither equals this undefined value
                    // numerically, the piece as built so far is kept in tmp1. It is used when no
                    // other result has been chosen after the last undefined value.
                    if(!new PolyStr(tmp).hasVariableNoConst && ! new PolyStr(tempCompEq).hasVariableNoConst && 
                        ! Numeric.Equals(ReturnNum(tmp), test) && ! Numeric.Equals(ReturnNum(tempCompEq), test))
                    {
	                    tmp1 = tmp + center + tempCompEq;
                    }
                    if( ! string.IsNullOrEmpty(tmp1) && counter == invalidsols.Count && string.IsNullOrEmpty(validSol))
                    {
                        validSol = tmp1;
                    }

                    if(validsols.Count != 0)
                    {
                        foreach (string validSolution in validsols) 
                        {
                            if(validSolution == validSol)
                            {
                                isSame = true;
                            }
                            else
                            {
                                isSame = false;
                            }
                        }
                    }

                    // A result is added unless the check above found it equal to one already kept.
                    if( validsols.Count == 0 || ! isSame) 
                    {
                        if (validSol != null)
                            validsols.Add(validSol);
                    }
                }
            }

            if(validsols.Count != 0)
            {
                foreach (string item in validsols) 
                {
                    total = total + item + ",";
                }

                if(total != null)
                {
                    // The kept pieces are joined with "or" into one step.
                    stp.@add (total.TrimEnd(',').Replace(",", "or"), "Remove any values from the solution that make the denominator equal to 0.");
                }
            }

            return stp;
        }
    }
}
