/*
 * Turns a polynomial string that contains absolute value bars into explained steps. Simplify uses
 * a StepReplacer to pull parts out of the text, lets PolyOper simplify what is left, and then
 * substitutes each used name back. AbsoluteValueToPieceWise splits a polynomial with exactly one
 * absolute value into a positive piece and a negated piece, then simplifies each piece and solves
 * each piece's condition. FindAbsVertex sets the inside of the bars to zero, solves for that
 * coordinate, and substitutes the result back to get the other coordinate. After construction no
 * method reassigns _cPolyTxt or _probInfo, and each method builds its own StepHolder.
 */
namespace Solver.AbsoluteValue
{
    using Calculus;
    using Core;
    using Equations;
    using Input;
    using System.Collections;
    using System.Linq;

    internal class AbsSimplePolyOper:IOperations
    {
        /// <summary>
        /// Parsed form of the polynomial; the constructor replaces this default instance with one
        /// built from initStr.
        /// </summary>
        PolyStr _cPolyTxt= new PolyStr();
        private readonly ProblemInfo _probInfo;

        public AbsSimplePolyOper(string initStr,ProblemInfo pInfo)
        {
            _cPolyTxt = new PolyStr(initStr);
            _probInfo=pInfo;
        }

        private StepHolder factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }

        public StepHolder Simplify()
        {
            StepReplacer replacer = new StepReplacer();
            // replaceOutExpr returns the text with parts swapped out, and it records the names it
            // used in replacer.used so get_val can supply their values later.
            string remainder = replacer.replaceOutExpr(_cPolyTxt);
            StepHolder restHolderType1 = new PolyOper(remainder,_probInfo).simplify();
            // The values go back only after PolyOper has simplified the remainder, so the
            // swapped-out parts never reach PolyOper.
            foreach (string usedName in replacer.used)
            {
                restHolderType1.replaceVarWithValue(usedName, replacer.get_val(usedName));
            }

            return restHolderType1;
        }

        StepHolder IOperations.Simplify()
        {
            return Simplify();
        }

        /// <summary>
        /// var is not used. The result holds Simplify's steps merged into a fresh holder.
        /// </summary>
        public StepHolder SimplifyForLimit(string var)
        {
            StepHolder holder = new StepHolder();
            holder.merge(Simplify());
            return holder;
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return SimplifyForLimit(var);
        }

        public StepHolder EvaluateLimit(string lim,string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return EvaluateLimit(lim,var);
        }

        private StepHolder derivative(ImplicitInfo implicitIdent)
        {
            // The null check is the only use of implicitIdent here.
            if (implicitIdent == null) throw new System.ArgumentNullException("implicitIdent");
            StepHolder holder = new StepHolder();
            return holder;
            
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            // var and usedName are not passed on.
            return derivative( implicitIdent);
        }

        private StepHolder checkConvergent()
        {
            StepHolder holder = new StepHolder();
            return holder;
        }

        StepHolder IOperations.CheckConvergent(string var,string start, string lim)
        {
            return checkConvergent();
        }

        public StepHolder AbsoluteValueToPieceWise()
        {
            StepHolder holder = new StepHolder();
            string inAbs = "";
            // The conditions for both pieces are solved for this first variable of the polynomial.
            string v = _cPolyTxt.getVar(0);

            bool theresExponenetOnedLowerThanBase = false;
            bool theresADenominatorWithAbs = false;
            bool denomInside = false;
            // Counts the sides of terms that carry bars, one for each numerator or denominator, so
            // a term like |x|/|x| counts two.
            int absCount = 0;
            string posStr = "";
            string negStr = "";

            foreach (ExprStr expr in _cPolyTxt.getExprAll())
	        {
                if (expr.numerator.hasABS)
                {
                    absCount++;
                }
                if (expr.denominator.hasABS)
                {
                    absCount ++;
                }
	        }

            // With one absolute value, a side holding bars with no absolute value factor of its own
            // clears pass, and then nothing at all is added to the holder.
            bool pass = true;
            if (absCount == 1)
            {
                foreach (ExprStr expr in _cPolyTxt.getExprAll())
                {
                    CompoundFactorStr cnf = new CompoundFactorStr(expr.numerator.str);
                    if (expr.numerator.hasABS && !cnf.getFactors().Any(f => f.isAbsFactor()))
                    {
                        pass = false;
                    }

                    CompoundFactorStr cdf = new CompoundFactorStr(expr.denominator.str);
                    if (expr.denominator.hasABS && !cdf.getFactors().Any(f => f.isAbsFactor()))
                    {
                        pass = false;
                    }
                }
            }
            

            if (pass)
            {
                // Any other count, including zero, takes the else branch and gets the "can't be
                // written as piecewise" step.
                if (absCount == 1)
                {
                    foreach (ExprStr expr in _cPolyTxt.getExprAll())
                    {
                        if (expr.hasABS)
                        {
                            string beforeAbs = new AbsExprOper(expr.str,_probInfo).CAbsTxt.BeforeAbs;
                            string afterAbs = new AbsExprOper(expr.str,_probInfo).CAbsTxt.AfterAbs;
                            inAbs = new AbsExprOper(expr.str,_probInfo).CAbsTxt.InsideAbs.str;
                            // If BeforeAbs is "+2", the inside is "x-3" and AfterAbs is empty,
                            // posTerm is "+2(x-3)" and negTerm is "+2(-1)(x-3)".
                            string posTerm = beforeAbs + "(" + inAbs + ")" + afterAbs;
                            string negTerm = beforeAbs + "(-1)(" + inAbs + ")" + afterAbs;
                            posStr = posStr + posTerm;

                            negStr = negStr + negTerm;

                            if (expr.IsFraction)
                            {
                                theresExponenetOnedLowerThanBase = true;
                                if (expr.denominator.hasABS)
                                {
                                    theresADenominatorWithAbs = true;
                                }

                                // denomInside is set when the denominator, after replaceFrontPlus,
                                // is nothing but |inAbs|, so the inside can never be zero there.
                                if (expr.denominator.replaceFrontPlus().Replace("|" + inAbs + "|", "") == "" & theresADenominatorWithAbs)
                                {
                                    denomInside = true;
                                }
                            }
                        }
                        else
                        {
                            posStr = posStr + expr.str;
                            negStr = negStr + expr.str;
                        }
                    }

                    string cStat1;


                    // The strict condition ">0" is used only when the bars form a whole
                    // denominator; in every other case the positive piece includes zero with
                    // ">=0".
                    if (theresExponenetOnedLowerThanBase & theresADenominatorWithAbs & denomInside)
                    {
                        cStat1 = inAbs + ">0";
                        // Each piece is paired with its condition after a comma, and a colon
                        // separates the two pieces.
                        holder.add("<W>" + posStr + "," + inAbs + ">0:" + negStr + "," + inAbs + "<0<w>", "The piecewise polynomials are #" + posStr + "# when #" + inAbs + ">0# and #" + negStr + "# when #" + inAbs + "<0#. #" + inAbs + "# can't equal to #0# because #|" + inAbs + "|# is in the denominator.");
                    }
                    else
                    {
                        cStat1 = inAbs + ">=0";

                        holder.add("<W>" + posStr + "," + inAbs + ">=0:" + negStr + "," + inAbs + "<0<w>", "The piecewise polynomials are #" + posStr + "# when #" + inAbs + ">=0# and #" + negStr + "# when #" + inAbs + "<0#.");
                    }


                    // Each of the four sub-steps sets startPoly and endPoly to the parts of the
                    // piecewise string around the piece it changes, so every merged step shows the
                    // whole line.
                    StepHolder posPoly = new StepHolder();
                    posPoly.startPoly = "<W>";
                    posPoly.endPoly = "," + cStat1 + ":" + negStr + "," + inAbs + "<0<w>";
                    posPoly.merge(new PolyOper(posStr,_probInfo).simplify());
                    posPoly.CreateMoreSteps("Simplify #" + posStr + "#.");
                    holder.merge(posPoly);
                    // Removing the wrappers from the last result leaves only the simplified
                    // positive piece, which the later wrappers reuse.
                    posStr = posPoly.lastOrOriginal(posStr).Replace(posPoly.startPoly, "").Replace(posPoly.endPoly, "");

                    StepHolder posEq = new StepHolder();
                    posEq.startPoly = "<W>" + posStr + ",";
                    posEq.endPoly = ":" + negStr + "," + inAbs + "<0<w>";
                    // The condition string is both the equation to solve and its label, and it is
                    // solved for v.
                    EquationOperCore posEqSolve = new EquationOperCore(cStat1,_probInfo,v, cStat1);
                    posEq.merge(posEqSolve.Solve());
                    posEq.CreateMoreSteps("Solve for #" + v + "# when #" + cStat1 + "#.");
                    holder.merge(posEq);
                    // posSpec is the solved positive condition. It replaces cStat1 in the wrappers
                    // that follow, so the positive side must be finished before the negative one.
                    string posSpec = posEq.lastOrOriginal(cStat1).Replace(posEq.startPoly, "").Replace(posEq.endPoly, "");

                    StepHolder negPoly = new StepHolder();
                    negPoly.startPoly = "<W>" + posStr + "," + posSpec + ":";
                    negPoly.endPoly = "," + inAbs + "<0<w>";
                    negPoly.merge(new PolyOper(negStr, _probInfo).simplify());

                    negPoly.CreateMoreSteps("Simplify #" + negStr + "#.");
                    holder.merge(negPoly);
                    negStr = negPoly.lastOrOriginal(negStr).Replace(negPoly.startPoly, "").Replace(negPoly.endPoly, "");

                    StepHolder negSpec = new StepHolder();
                    negSpec.startPoly = "<W>" + posStr + "," + posSpec + ":" + negStr + ",";
                    negSpec.endPoly = "<w>";
                    // The negative condition is always strict, since zero already belongs to the
                    // positive side or is excluded.
                    EquationOperCore negSpecSolve = new EquationOperCore(inAbs + "<0",  _probInfo,v, inAbs + "<0");
                    negSpec.merge(negSpecSolve.Solve());
                    negSpec.CreateMoreSteps("Solve for #" + v + "# when #" + inAbs + "<0#.");
                    holder.merge(negSpec);
                }
                else
                {
                    holder.add(_cPolyTxt.str + " can't be written as piecewise", "#" + _cPolyTxt.str + "# has more than one absolute value, which means that it can't be written as piecewise.");
                }

                // Graphing is switched off both for the piecewise result and for the refusal
                // message, but not when pass is false.
                holder.noGraphOverride = true;
                holder.graphInput = "";
            }

            return holder;
        }

        public StepHolder FindAbsVertex()
        {
            StepHolder holder = new StepHolder();

            string inAbs = "";

            // When several terms carry bars, inAbs ends up holding the inside of the last one.
            foreach (ExprStr expr in _cPolyTxt.getExprAll())
            {
                if (expr.hasABS)
                {
                    inAbs = new AbsExprStr(expr.str).InsideAbs.str;
                }
            }

            string yOrXCoor;
            string xOrYCoor;


            // When the inside mentions y, the vertex is solved for y and x is the coordinate found
            // by substitution; otherwise the roles are reversed.
            if (inAbs.Contains("y"))
            {
                yOrXCoor = "y";
                xOrYCoor = "x";
            }
            else
            {
                yOrXCoor = "x";
                xOrYCoor = "y";
            }

            // Steps are produced only when FindDegreeLagrange reports a degree below 2 or the
            // inside has fewer than two terms. Otherwise the holder is returned with no steps.
            if (new PolyStr(inAbs).FindDegreeLagrange(yOrXCoor, 3) < 2 || new PolyStr(inAbs).numberOfTerms<2)
            {
                string st1 = inAbs + "=0";
                holder.add(st1, "To find the #" + yOrXCoor + "# coordinate of the vertex, set the inside of the absolute value #" + inAbs + "# equals to #0#. In this case, #" + st1 + "#.");

                // The equation is solved for the first non-constant variable of the inside.
                string st2Var = new PolyStr(inAbs).getVarNoConstants(0);

                StepHolder st2Est = new StepHolder();
                EquationOperCore st2EstRes = new EquationOperCore(st1, _probInfo, st2Var, st1);
                st2Est.merge(st2EstRes.Solve());
                st2Est.CreateMoreSteps("Solve the equation #" + st1 + "# to find the #" + yOrXCoor + "# coordinate for the absolute value vertex.");
                holder.merge(st2Est);

                // Reads the right side of the last solved equation as the first coordinate. For
                // example, solving x-3=0 and ending at x=3 gives "3".
                string st3Coor = new EquationStr(holder.last).RightSide.replaceFrontPlus();

                StepHolder st4 = new StepHolder();
                st4.merge(new PolyOper(_cPolyTxt.str, _probInfo).evaluate(_cPolyTxt.str, st2Var, st3Coor));
                st4.CreateMoreSteps("Substitute the #" + st2Var + "# value #" + st3Coor + "# into #" + _cPolyTxt.str + "# to get #" + st4.last + "#. In this case, the #" + xOrYCoor + "# coordinate for the absolute value vertex is #" + xOrYCoor + "=" + st4.last + "#.");

                // The holder's prefix becomes the name of the other coordinate before st4 is
                // merged.
                holder.startPoly = (yOrXCoor == "x") ? "y=" : "x=";

                // A copy of the prefix is kept because startPoly changes again below, while
                // graphInput needs this value.
                string st4Poly = (string)holder.startPoly.Clone();

                StepHolder st5b = new StepHolder();
                holder.merge(st4);
                // If the substituted result is an equation or a function, only its right side is
                // simplified.
                if (new PolyFunctionEquationOper(st4.last, _probInfo).isEquation || new PolyFunctionEquationOper(st4.last, _probInfo).isFunction)
                {
                    st5b.merge(new PolyOper(new EquationStr(st4.last).RightSide.str, _probInfo).simplify());
                }
                else
                {
                    st5b.merge(new PolyOper(st4.last, _probInfo).simplify());
                }
                st5b.CreateMoreSteps("Simplify #" + st4.last + "# to get #" + st5b.last + "#.");

                holder.startPoly = xOrYCoor+"=";
                holder.merge(st5b);

                string st5CoorVal = new EquationStr(holder.last).RightSide.replaceFrontPlus();
                string coorPoint;


                // The pair is always written with x first, whichever coordinate was solved for.
                if (yOrXCoor == "x")
                {
                    coorPoint = "(" + st3Coor + "," + st5CoorVal + ")";
                }
                else
                {
                    coorPoint = "(" + st5CoorVal + "," + st3Coor + ")";
                }
                // The prefix is cleared so the final point step is not written with a coordinate
                // prefix.
                holder.startPoly = "";
                holder.add(coorPoint, "The absolute value vertex is #" + coorPoint + "#.");

                // graphInput joins the prefixed polynomial and the vertex with "_", for example
                // "y=" + polynomial + "_(3,0)".
                holder.graphInput = st4Poly + _cPolyTxt.str + "_" + coorPoint;
            }
            return holder;
        }
    }
}
