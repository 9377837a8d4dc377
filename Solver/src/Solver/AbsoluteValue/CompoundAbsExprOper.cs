/*
 * Simplifies and differentiates one expression built around a single absolute value, stored in
 * CAbsTxt as the text before the bars, the inside, and the text after. Simplify runs its stages in
 * a fixed order: CheckExp, CheckMultAfter, SimplifyInside, and then either Modulus for a two-term
 * complex inside or RemoveNeg followed by RemoveAbs. Every stage except RemoveNeg re-parses its
 * last step back into CAbsTxt when it produces output, so each later stage works on the updated
 * text and reordering the stages changes the result. Derivative writes the rule |u|' = u*u'/|u| as
 * steps.
 */
namespace Solver.AbsoluteValue
{
    using Calculus;
    using Core;
    using Input;
    using System.Collections;
    using System.Linq;

    internal class CompoundAbsExprOper : AbsOperBase, IOperations
    {
        /// <summary>
        /// Shared, mutable state for all stages. Each stage that rewrites the expression replaces
        /// it with the parse of its last step.
        /// </summary>
        public CompoundAbsExprStr CAbsTxt;
        private readonly ProblemInfo _probInfo;

        public StepHolder Factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Factor()
        {
            return Factor();
        }

        private StepHolder simplifyForLimit()
        {
            return new StepHolder();
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit();
        }

        public new StepHolder Simplify()
        {
            StepHolder holder = new StepHolder();
            // A doubled "**" is collapsed to "*" before any stage reads the text.
            if (CAbsTxt.str.Contains("**"))
            {
                CAbsTxt = new CompoundAbsExprStr(CAbsTxt.str.Replace("**", "*"));
            }

            holder.merge(CheckExp());
            holder.merge(CheckMultAfter());
            holder.merge(SimplifyInside());
            // This branch is taken when the inside holds an imaginary part and exactly two terms,
            // such as 3+4i.
            if (CAbsTxt.InsideAbs.hasImag() & CAbsTxt.InsideAbs.numberOfTerms == 2)
            {
                holder.merge(Modulus());
            }
            else
            {
                holder.merge(RemoveNeg());
                holder.merge(RemoveAbs(CAbsTxt.InsideAbs, CAbsTxt.BeforeAbs, CAbsTxt.AfterAbs));
            }

            // The final PolyOper pass runs only when some stage produced a step.
            if (holder.last != "")
            {
                holder.merge(new PolyOper(holder.last, _probInfo).simplify());
            }
            return holder;
        }

        StepHolder IOperations.Simplify()
        {
            return Simplify();
        }

        public StepHolder CheckExp()
        {
            StepHolder holder = new StepHolder();
            // When the text after the bars begins with "^", the absolute value part is simplified
            // by a new operator of this type. The result is then wrapped as BeforeAbs( … )AfterAbs
            // so the power stays outside.
            if (CAbsTxt.AfterAbs != "" && CAbsTxt.AfterAbs.StartsWith("^"))
            {
                holder.startPoly = CAbsTxt.BeforeAbs + "(";
                holder.endPoly = ")" + CAbsTxt.AfterAbs;
                holder.merge(new CompoundAbsExprOper(CAbsTxt.AbsStr,_probInfo).Simplify());
                holder.CreateMoreSteps("Remove the absolute value term.");
                CAbsTxt = new CompoundAbsExprStr(holder.last);
            }
            return holder;
        }

        public    StepHolder CheckMultAfter()
        {
            StepHolder holder = new StepHolder();
            // A trailing factor that is not a division is multiplied in. The "**" replacement
            // covers an AfterAbs that already starts with "*".
            if (CAbsTxt.AfterAbs != "" && !CAbsTxt.AfterAbs.StartsWith("/"))
            {
                holder.add((CAbsTxt.BeforeAbs + CAbsTxt.AbsStr + "*" + CAbsTxt.AfterAbs).Replace("**", "*"), "Multiply the absolute value term by term following it.");
                holder.merge(new PolyOper(holder.last, _probInfo).simplify());
                holder.CreateMoreSteps("Remove the absolute value and multiply by the term following it.");
                CAbsTxt = new CompoundAbsExprStr(holder.last);
            }
            return holder;
        }

        public StepHolder RemoveNeg()
        {
            StepHolder holder = new StepHolder();
            // A single negative term inside is replaced by its abs(), so a lone -3x becomes 3x.
            // This step does not update CAbsTxt.
            if (CAbsTxt.InsideAbs.numberOfTerms == 1 && CAbsTxt.InsideAbs.getExpr(0).isNegative)
            {
                string st = CAbsTxt.BeforeAbs + "|" + CAbsTxt.InsideAbs.getExpr(0).abs() + "|" + CAbsTxt.AfterAbs;

                holder.add(st, "Remove the factor of #-1# from the single term inside the absolute value.");
            }
            return holder;
        }

        public StepHolder Modulus()
        {
            StepHolder holder = new StepHolder();

            string realCom = "";
            string imagCom = "";
            {
                // Terms that contain i add their coefficient without i to imagCom, and all other
                // terms add their text to realCom.
                foreach (CompoundExprStr cf in CAbsTxt.InsideAbs.getExprAll())
                {
                    var expr = new ExprStr(cf.str);
                    if (expr.hasImag())
                    {
                        imagCom = imagCom + expr.getExprExceptVar("i");
                    }
                    else
                    {
                        realCom = realCom + expr.str;
                    }
                }
            }
            // A part that is only a sign means a coefficient of 1, as in +i, so it is written as
            // +1 or -1.
            if (imagCom == "+")
            {
                imagCom = "+1";
            }

            if (imagCom == "-")
            {
                imagCom = "-1";
            }

            if (realCom == "+")
            {
                realCom = "+1";
            }

            if (realCom == "-")
            {
                realCom = "-1";
            }

            var realPoly = new PolyStr(realCom);
            var imagPoly = new PolyStr(imagCom);

            string wholec = "~(";
            // A part with several terms, a fraction, a radical or a negative sign is put in
            // parentheses before squaring, so the square covers the whole part and its sign. For
            // 3+4i, the 3 and the 4 are each squared and added.
            if (realPoly.numberOfTerms > 1 | realPoly.hasFraction | realPoly.hasRadical | realPoly.getExpr(0).isNegative)
            {
                wholec = wholec + "+(" + realCom + ")^+2^";
            }
            else
            {
                wholec = wholec + new ExprStr(realCom + "^+2^").addplus();
            }
            if(imagCom=="+")
            {
                imagCom = "+1";
            }
            if (imagPoly.numberOfTerms > 1 | imagPoly.hasFraction | imagPoly.hasRadical | imagPoly.getExpr(0).isNegative)
            {
                wholec = wholec + "+(" + imagCom + ")^+2^";
            }
            else
            {
                wholec = wholec + new ExprStr(imagCom + "^+2^").addplus();
            }

            wholec = wholec + ")~";
            // A non-empty AfterAbs is applied to the whole ~( )~ group, and BeforeAbs is then
            // placed in front.
            if (CAbsTxt.AfterAbs != "")
            {
                wholec = "(" + wholec + ")" + CAbsTxt.AfterAbs;
            }
            wholec = CAbsTxt.BeforeAbs + wholec;

            holder.add(wholec, "The modulus of a complex number is the square root of the sum of the real portion squared plus the imaginary portion squared.");
            StepHolder toAdd = new PolyOper(wholec, _probInfo).simplify();
            toAdd.CreateMoreSteps("Simplify the modulus.");
            // CAbsTxt is re-parsed from the modulus step, which is the last step in holder.
            CAbsTxt = new CompoundAbsExprStr(holder.last);

            return holder;
        }

        private StepHolder evaluateLimit()
        {
            return new StepHolder();
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit();
        }

        public  StepHolder Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder result = new StepHolder();
            StepHolder u = new StepHolder();
            string inStr = CAbsTxt.InsideAbs.str;
            // Step one names the inside u. Step two, written with the prefix "u'=", is PolyOper's
            // derivative of u, and its rightSide supplies u' for the final step.
            result.add("u=" + inStr, "Let u be the expression inside the absolute value.");
            result.startPoly = "u'=";
            u.merge(new PolyOper(inStr, _probInfo).derivative(var, implicitIdent, usedName));
            result.merge(u);
            // The final step carries BeforeAbs as its prefix.
            result.startPoly = CAbsTxt.BeforeAbs;
            result.add("(" + inStr + ")(" + u.rightSide() + ")/|" + inStr + "|", "The derivate of #|u|# is equal to #u*u'/|u|#");

            return result;
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return Derivative(var, implicitIdent, usedName);
        }

        public StepHolder SimplifyInside()
        {
            StepHolder holder = new StepHolder();
            // The inside is simplified on its own, but the wrappers make each step show the full
            // expression with BeforeAbs and AfterAbs around the bars.
            string btemp = CAbsTxt.BeforeAbs + "|";
            holder.startPoly = btemp;
            holder.endPoly = "|" + CAbsTxt.AfterAbs;
            var simp = new PolyOper(CAbsTxt.InsideAbs.str, _probInfo).simplify();
            holder.merge(simp);
            // CAbsTxt is re-parsed only when simplification produced a step.
            if (holder.last != "")
            {
                CAbsTxt = new CompoundAbsExprStr(holder.last);
            }
            return holder;
        }

        public CompoundAbsExprOper(string initStr,ProblemInfo pInfo)
        {
            _probInfo = pInfo;
            CAbsTxt = new CompoundAbsExprStr(initStr);
        }

        public StepHolder integrate(string var, IntegralStr intStr, bool noBar)
        {
            return new StepHolder();
        }

        public StepHolder checkConvergent(string var,string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }
    }
}
