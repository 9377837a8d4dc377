using System;
using Solver.Points;
using Solver.Input;
using Solver.Core;

namespace Solver
{
    /// <summary>
    /// Simplifies a sum or product of vectors: per-vector simplify, then dot products, then
    /// component-wise addition, then a final tidy pass.
    /// </summary>
    class VectorPoly
    {
        VectorPolyStr cVectorTxt;
        readonly ProblemInfo probInfo;

        public VectorPoly(string ins, ProblemInfo pInfo)
        {
            cVectorTxt = new VectorPolyStr(ins);
            probInfo = pInfo;

        }

        public StepHolder simplify()
        {
            StepHolder sh = new StepHolder();
           
            sh.merge(simplifyEachExpr());
            // Dot products run before addition, one at a time until none is left, so each
            // product like u*v becomes a scalar before adding any vectors.
            while (sh.merge(dotProduct())) { }
            sh.merge(combineVectors());
            sh.merge(simplifyEachExpr());

            return sh;
        }

        /// <summary>
        /// Only parenthesised terms are simplified; other terms are carried into previousSteps as
        /// they are.
        /// </summary>
        public StepHolder simplifyEachExpr()
        {
            StepHolder sh = new StepHolder();
            string previousSteps = "";
            StepHolder sh1 = null;
            foreach (VectorExprStr ex in cVectorTxt.getExprAll())
            {
                sh.endPoly = cVectorTxt.getRemainingExpr(ex);
                sh.startPoly = previousSteps;
                if (ex.hasParen)
                {
                    sh1 =  new VectorExprOper(ex.str).simplify();
                    if (sh1.last !="")
                    {
                        sh.merge(sh1);
                        previousSteps += sh1.last;
                    }
                    else
                    {
                        previousSteps += ex.str;
                    }
                }
                else
                {
                    previousSteps += ex.str;
                }
            }
            if (sh.last != "")
            {
                cVectorTxt = new VectorPolyStr(sh.last);
            }

            return sh;
        }

        public StepHolder combineVectors()
        {
            StepHolder sh = new StepHolder();
            // Repeats single combinations until merge reports nothing new, so a chain like a+b+c
            // folds pairwise.
            do
            {
                if (sh.last != "")
                {
                    cVectorTxt = new VectorPolyStr(sh.last);
                }

            } while (sh.merge(combineVectorsOnce()) == true);
            return sh;
        }

        /// <summary>
        /// Combines the first adjacent pair of vectors of equal size, or the first adjacent polar
        /// pair, and returns after one change.
        /// </summary>
        public StepHolder combineVectorsOnce()
        {
            StepHolder sh = new StepHolder();
            string previousStuff = "";
            string newPoly = "";
            // The empty starting vector never matches on size because the non-empty previous
            // expression is required.
            VectorExprStr prevEx=new VectorExprStr("");
            string fRepl = "";
            foreach (VectorExprStr ex in cVectorTxt.getExprAll())
            {
                if (ex.isPolar() & prevEx.isPolar())
                {
                    sh.merge(polarAddition(ex, prevEx));
                    // The sum is written back between the terms before and after the pair.
                    sh.startPoly = previousStuff == "" ? "" : previousStuff + "+";
                    sh.endPoly = cVectorTxt.getRemainingExpr(ex);
                    sh.TryAdd(new ProbStep(sh.last, "Write the sum in place of the two vectors."));
                    return sh;
                }
                if (ex.size == prevEx.size & prevEx.str != "")
                {
                    for (int i = 0; i <= ex.size - 1; i++)
                    {
                        // A negative front term subtracts the bracketed component, so a multi-term
                        // component is negated as a whole; the same holds for the earlier vector. A
                        // term without brackets, such as a scalar left by a dot product, keeps its
                        // sign in its one component.
                        string prevComponent = prevEx.frontTerm.isNegative & prevEx.hasParen ? "-(" + prevEx.get_component(i).str + ")" : prevEx.get_component(i).str;
                        if (ex.frontTerm.isNegative & ex.hasParen)
                        {
                            newPoly = newPoly + prevComponent + "-("+ex.get_component(i).str+")";
                        }
                        else
                        {
                            newPoly = newPoly + prevComponent + ex.get_component(i).addplus();
                        }
                        newPoly = newPoly + ",";
                    }
                    fRepl = newPoly.TrimEnd(',');
                    sh.startPoly = previousStuff == "" ? "(" : previousStuff + "+(";
                    sh.endPoly = ")" + cVectorTxt.getRemainingExpr(ex);
                    sh.add(fRepl, "Combine each component of the vectors.");
                    cVectorTxt = new VectorPolyStr(sh.last);
                    return sh;
                }
                else
                {
                    previousStuff = previousStuff + prevEx.str;
                    prevEx = new VectorExprStr(ex.str);
                }
            }
            if (sh.last != "")
            {
                cVectorTxt = new VectorPolyStr(sh.last);
            }
            return sh;
        }

        /// <summary>
        /// Polar vectors are added by converting both to rectangular, adding and simplifying, then
        /// converting the sum back to polar. A vector with a minus sign in front is subtracted.
        /// </summary>
        public StepHolder polarAddition(VectorExprStr v1, VectorExprStr v2)
        {
            StepHolder sh = new StepHolder();
            sh.merge(convertToRect(v1));
            VectorExprStr rv1 = new VectorExprStr(sh.last);
            sh.merge(convertToRect(v2));
            VectorExprStr rv2 = new VectorExprStr(sh.last);
            string fRepl = null;
            fRepl = (v1.frontTerm.isNegative ? "-" : "") + rv1.str + (v2.frontTerm.isNegative ? "-" + rv2.str : rv2.addplus());
            sh.add(fRepl, "Add the two vectors that have now been converting to rectangular coordinates.");
            sh.merge(new VectorPoly(fRepl,probInfo).simplify());
            sh.merge(new PointOper(sh.last,probInfo).ConvertToPolar(true));
            return sh;
        }

        public StepHolder convertToRect(VectorExprStr vect)
        {
            StepHolder sh = new StepHolder();
            string repl = null;
            // Component 0 is read as the magnitude and component 1 as the angle. The angle's
            // degree mark, ^+o^ as typed or ^o^ as a sum comes back, is written as ° so that cos
            // and sin can be evaluated.
            string ma = vect.get_component(0).str;
            string an = vect.get_component(1).str.Replace("^+o^", "°").Replace("^o^", "°");
            repl = "r=" + ma + ", θ=" + an;
            sh.add(repl, "A polar representation of a vector is in terms of magnitude(#r#) and angle (#θ#).");
            repl = "x=rcosθ, y=rsinθ";
            sh.add(repl, "Convert from polar to rectangular form using the following formulas.");
            repl = ma + "@cos(" + an + ")&";
            sh.startPoly = "x=";
            sh.add(repl,"Replace the actual values to find #x#.");
            StepHolder newX = new PolyOper(repl,probInfo).simplify(false);
            newX.CreateMoreSteps("Find the value of #x#");
            sh.merge(newX);
            repl = ma + "@sin(" + an + ")&";
            sh.startPoly = "y=";
            sh.add(repl, "Replace the actual values to find #y#.");
            StepHolder newY = new PolyOper(repl, probInfo).simplify(false);
            newY.CreateMoreSteps("Find the value of #y#");
            sh.merge(newY);
            sh.startPoly = "";
            repl = "(" + newX.last + "," + newY.last + ")";
            sh.add(repl, "The rectangular form of #"+vect.str+"# is #"+repl+"#.");
            return sh;
        }


        /// <summary>
        /// Turns the first product of two equal-size vectors into the sum of component products,
        /// e.g. (1,2)*(3,4) becomes 1*3+2*4, then simplifies it.
        /// </summary>
        public StepHolder dotProduct()
        {
            StepHolder sh = new StepHolder();
            string previousStuff = "";
            string newPoly = "";
            VectorExprStr prevEx = new VectorExprStr("");
            if (cVectorTxt.numberOfTerms > 1)
            {
                foreach (VectorExprStr ex in cVectorTxt.getExprAll())
                {
                    // The size test also compares against the empty first placeholder, so a
                    // product with an empty previous vector could match.
                    if (ex.oper == "*" & ex.size == prevEx.size)
                    {
                        for (int i = 0; i <= ex.size - 1; i++)
                        {
                            // A minus sign in front of the first vector negates each of its components.
                            newPoly = newPoly + (prevEx.frontTerm.isNegative ? "-(" + prevEx.get_component(i).str + ")" : prevEx.get_component(i).addplus()) + "*" + ex.get_component(i).replaceFrontPlus();

                        }
                        sh.startPoly = previousStuff;
                        sh.endPoly = cVectorTxt.getRemainingExpr(ex);
                        sh.add(newPoly, "The dot product of two vectors is the sum of the products of each of the component vectors.");
                        sh.merge(new PolyOper(newPoly, probInfo).simplify(false));
                        cVectorTxt = new VectorPolyStr(sh.last);
                        return sh;
                    }
                    else
                    {
                        previousStuff = previousStuff + prevEx.str;
                        prevEx = new VectorExprStr(ex.str);
                    }
                }
                if (sh.last != "")
                {
                    cVectorTxt = new VectorPolyStr(sh.last);
                }
            }
            return sh;
        }

    }
}
