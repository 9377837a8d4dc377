/*
 * Simplifies one vector expression component by component, recording steps that show the whole
 * vector around the part being worked on. A front scalar other than 1 or -1 is multiplied into
 * each component before simplifying; otherwise it stays written in front.
 */
using System;
using Solver.Input;
using Solver.Core;

namespace Solver
{
    class VectorExprOper
    {
        private readonly VectorExprStr cVectorTxt;
        private readonly ProblemInfo probInfo = new ProblemInfo();
        
        public VectorExprOper(string ins)
        {
            cVectorTxt = new VectorExprStr(ins);
        }

        public StepHolder simplify()
        {
            StepHolder sh = new StepHolder();
            sh.merge(simplifyEach());
            return sh;
        }

        public StepHolder simplifyEach()
        {
            StepHolder sh = new StepHolder();
            StepHolder newSh = null;
            string comb = null;
          
            // startPoly gathers the finished components, each followed by a comma, and endPoly
            // from getRemainingComponents holds the later ones and the closing bracket. For 2(x,y)
            // the components simplified are 2(x) and 2(y), and the 2 is dropped from the front.
            sh.startPoly = (!cVectorTxt.frontTerm.isOne & !(new MonomialStr(cVectorTxt.frontTerm.str.TrimStart('*')).isNegOne)) ? "(" : cVectorTxt.frontTerm.str+"(";
            foreach (ExprStr c in cVectorTxt.components)
            {
                sh.endPoly = cVectorTxt.getRemainingComponents(c);
                if (!cVectorTxt.frontTerm.isOne & !(new MonomialStr(cVectorTxt.frontTerm.str.TrimStart('*')).isNegOne))
                {
                    comb = cVectorTxt.frontTerm.str + "(" + c.str + ")";
                }
                else
                {
                    comb = c.str;
                }
                newSh = new PolyOper(comb, probInfo).simplify(false);
                if (newSh.last != "")
                {
                    sh.merge(newSh);
                    sh.startPoly = sh.startPoly +newSh.last +",";
                }
                else
                {
                    sh.startPoly = sh.startPoly + c.str + ",";
                }
            }
            return sh;
        }
    }
}
