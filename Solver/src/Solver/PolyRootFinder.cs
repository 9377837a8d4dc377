/*
 * Finds roots of the polynomial on the left side of a single equation. It does this in two ways: a
 * real Newton scan, and a complex Durand-Kerner iteration. The constructor parses the equation and
 * prepares string forms of the function and of its derivative, which findRoots evaluates through
 * ExprEval. findAllRoots drives findRoots across a range of starting guesses. durandKerner
 * repeatedly calls evalRoot, which in turn uses leadingCoefficient and evaluateComplex to evaluate
 * the parsed terms directly with complex arithmetic.
 */
using System;
using System.Collections;

namespace Solver
{
	internal class PolyRootFinder
	{readonly Solver.Equations.EquationStr ceqtxt;
     readonly string func;
     readonly string deriv;
		public PolyRootFinder(string instr)
		{
            this.ceqtxt = new Solver.Equations.EquationStr(instr);
            this.func = Example.changeToInputFormat(ceqtxt.LeftSide.str);
            // derivative() reads ceqtxt, so it must run after ceqtxt is assigned on the line
            // above.
            deriv = Example.changeToInputFormat(derivative());
        }
        public string eval(string func,float x)
        {
            // Every "x" character in the function text is replaced by the value in parentheses, so
            // a negative value such as -2 becomes "(-2)" and keeps its sign inside products and
            // powers.
            var orig = ExprEval.CleanExpression(func.Replace("x","("+x+")"));
           return Convert.ToString(ExprEval.EvaluateExpression(orig));
        }

        public string findRoots(double xGuess, double lastRoot)
        {
            double xold = 0.0, xnew = 0.0;
            xnew = xGuess;
            for (int i = 0; i <= 1000; i++)
            {
                xold = xnew;
             
               // Newton step: x is reduced by f(x)/f'(x), with both values computed from the
               // prepared strings at single precision.
               xnew -= float.Parse(eval(func, Convert.ToSingle(xnew))) / float.Parse(eval(deriv, Convert.ToSingle(xnew)));
                
                // A step that lowers x ends the search with "val:" and the x it started from; a
                // step that leaves x unchanged is treated as converged and gives "root:". After
                // 1001 steps that only raise x, the empty string is returned.
                if (xnew < xold)
                   
                    return "val:" + xold;
                else if (xnew == xold)
                   
                    return "root:" + xnew;
            }

            return "";
        }
        public ArrayList findAllRoots()
        {
            ArrayList allRoots = new ArrayList();
            string result = null;
            double lastRoot = 00.0;


            // Guesses sweep upward from -1000 until they reach 1000.
            double xGuess = -1000.0f;
            int test = 0;
         
                lastRoot = -1000.0f;
                do
                {
                       result = findRoots(xGuess, lastRoot);
                      
                        // After a root is found, the next guess is placed 0.1 past it, so the same
                        // root is not found again at once; test is reset to 1.
                        if (result.IndexOf("root:") >= 0)
                        {
                            lastRoot = float.Parse(result.Split(":".ToCharArray())[1]);
                            xGuess = lastRoot + .1;
                            allRoots.Add(lastRoot);
                            test = 1;
                        }

                        else if (result.IndexOf("val:") >= 0)
                        {
                            // On "val:", the search restarts from the returned x plus a nudge that
                            // grows by 0.01 each time: 0.01, 0.02, 0.03 and so on since the last
                            // root. The first nudge before any root is 0.
                            xGuess = double.Parse(result.Split(":".ToCharArray())[1]) + (.01 * test);
                            test++;
                        }

                        else
                        {
                            // With no result, the guess simply advances by 0.1.
                            xGuess = xGuess + .1;
                        }

                }
                while (xGuess < 1000.0f);
             
            return allRoots;
        }

        public string derivative()
        {
            string holder=  "";
            string var= null;
            string s1= null;
            var = ceqtxt.varList(0);
            foreach (CompoundExprStr tf in ceqtxt.LeftSide.getExprAll())
            {
                s1 = tf.numerator.frontTerm.getPower(var,1).str;
                // Each term adds coefficient * power * var^(power-1)^ to the text, using the
                // power-rule form. For example, a term with coefficient 3 and power 2 adds
                // 3*2*var^1^. The ^...^ pair encloses the exponent.
                holder=holder+ tf.getExprExceptVar(var).str+"*"+tf.numerator.frontTerm.getPower(var,1).str+"*"+var+"^"+System.Convert.ToString(float.Parse(s1)-1.0f)+"^";
            }

            return holder;
        }

       

        //Durand-Kerner Method
        public ArrayList durandKerner()
        {
            const bool maxIterations = false;


            //starting guess for root  
            ComplexNumber z = new ComplexNumber(Convert.ToSingle(-.4), Convert.ToSingle(5.9));


            //get variable
            string var= ceqtxt.getVar(0);

            // number of roots to solve  
            int degree = 0;


         
            ComplexNumber num = null;
            ArrayList lastRootFoundList = new ArrayList();
            ArrayList rootList = new ArrayList();

            //initialize roots list  
            degree = Int32.Parse(new PolyStr(ceqtxt.LeftSide.str).get_order(var));
            // The first starting root is 1. Each later one, i, is z raised to the power 2^(i-1)
            // through repeated squaring, so the list is 1, z, z^2, z^4, ...
            rootList.Add(new ComplexNumber( 1.0f, 0.0f));
            for (int i = 1; i <= degree - 1; ++i)
            {
                num=z;
                for (int j=2;j<=i;j++)
                    num=num.multiply(num);
                rootList.Add(num);
            }

            ComplexNumber fAtZ = new ComplexNumber(1.0f, 0.0f);

           
            bool check = false;
            int iterations = 0;

            do
            {
                lastRootFoundList.Clear();
               
                // The previous roots are copied before the update so that convergence can be
                // checked by comparing them with the new ones.
                for (int k = 0; k <= degree - 1; ++k)
                {
                    lastRootFoundList.Add(rootList[k]);
                }


         
               
                for (int t = 0; t <= degree - 1; ++t)
                {
                    // Roots are overwritten in place, so later roots in the same pass already use
                    // the updated earlier ones.
                    rootList[t]=(ComplexNumber)evalRoot(rootList, t);
                }

              
                check = true;
                for (int k = 0; k <= degree - 1; k++)
                {
                    if (((ComplexNumber)rootList[k]).equal((ComplexNumber)lastRootFoundList[k]))
                    {
                        check = check;
                    }
                    else
                    {
                        // Any root that differs from its previous value leaves check false. The
                        // loop stops when every root is unchanged, or after 501 passes.
                        check = check & maxIterations;
                        
                    }
                }

               



            } while ((!check) & (++iterations <= 500));


            return rootList;
        }

         public ComplexNumber evalRoot(ArrayList inVals,int which)
         {

             ComplexNumber p = null;
             ComplexNumber total4 = null;
             ComplexNumber denom = null;
             ComplexNumber denom1 = null;
             ArrayList holderr = new ArrayList();

             // Durand-Kerner update for root k: z_k minus f(z_k) divided by (leading coefficient
             // times the product of (z_k - z_j) for all j other than k).
             denom1 = (ComplexNumber)inVals[which];
             for (int u1 = 0; u1 <= inVals.Count - 1; u1++)
             {
                 if (u1!= which)
                 {
                     denom = denom1.subtract((ComplexNumber)inVals[u1]);
                     holderr.Add(denom);
                 }
             }

             // The product starts from the leading coefficient, so a single-root list gives just
             // that coefficient.
             p = leadingCoefficient(inVals.Count);
             for (int ab= 0; ab<=holderr.Count - 1; ab++)
                 p = p.multiply((ComplexNumber)holderr[ab]);


             //get the evaluation of the original polynomial at the complex number.
              total4 = evaluateComplex(denom1).divideBy(p);

              return denom1.subtract(total4);

         }

         //sums the coefficients of the terms whose power equals the degree.
         private ComplexNumber leadingCoefficient(int degree)
         {
             string var = ceqtxt.getVar(0);
             ComplexNumber lead = new ComplexNumber(0.0f, 0.0f);
             foreach (CompoundExprStr ytm1 in ceqtxt.LeftSide.getExprAll())
             {
                 // Only terms that contain the variable and whose power equals degree are counted.
                 // Each contributes numerator divided by denominator, so the sum collects like
                 // leading terms.
                 if (ytm1.hasVariable(var) && float.Parse(ytm1.numerator.frontTerm.getPower(var, 1).str) == degree)
                     lead = lead.add(new ComplexNumber(ytm1.numerator.frontTerm.valu.ToSingle(),0.0f).divideBy(new ComplexNumber(ytm1.denominator.frontTerm.valu.ToSingle(),0.0f)));
             }
             return lead;
         }

         //evaluates a complex number in the equation.
         public ComplexNumber evaluateComplex(ComplexNumber inNum)
         {
             ComplexNumber total = new ComplexNumber(0, 0);
             ComplexNumber total2 = null;
             ComplexNumber total3 = null;
             var var = null as string;
             var = ceqtxt.getVar(0);
             foreach (CompoundExprStr ytm1 in ceqtxt.LeftSide.getExprAll())
             {
                 // The term's coefficient is built as its numerator value divided by its
                 // denominator value, as a complex number with zero imaginary part.
                 total2 = new ComplexNumber(ytm1.numerator.frontTerm.valu.ToSingle(),0.0f).divideBy(new ComplexNumber(ytm1.denominator.frontTerm.valu.ToSingle(),0.0f));
                 if (ytm1.hasVariable(var))
                 {
                     total3 = inNum;
                     // The power is computed by repeated multiplication. A power of 1 leaves inNum
                     // unchanged, and a term with no variable uses 1, so constants add only their
                     // coefficient.
                     for (float i = 2; i <= float.Parse(ytm1.numerator.frontTerm.getPower(var, 1).str); i++)
                         total3 = total3.multiply(inNum);
                 }

                 else total3 = new ComplexNumber(1.0f,0.0f);

                 total = total.add(total2.multiply(total3));
             }

             return total;
         }

	}
}
