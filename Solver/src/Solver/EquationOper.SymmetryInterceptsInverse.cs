/*
 * Builds step-by-step worked solutions for several analyses of the equation held in CEqTxt: the
 * tangent line by the limit definition, domain and range, symmetry, intercepts, the inverse, and
 * asymptotes. Each public method starts a StepHolder, merges in steps produced by other operators
 * such as EquationOperCore, FunctionOper, PolyOper, ConicOper and EquationPointOper, and adds its
 * own explanation steps. Later decisions often read the newest step text through last, so the
 * order of merges decides what gets compared or parsed. Several methods reassign CEqTxt or Var,
 * which changes the state that later calls on the same instance see. Most methods also build
 * graphInput, an underscore-joined plotting string.
 */
using System;
using System.Linq;
using Solver.Equations;
using Solver.Core;
using Solver.Points;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Solver2.Factors;
using Solver.Solver2.Explanations;
namespace Solver
{
    partial class EquationOper : Equations.EquationOperCore
    {     
        /// <summary>
        /// Expects CEqTxt to hold both a curve and a point. It finds the slope expression by the
        /// limit definition, substitutes the point's x-coordinate and solves for m, then passes the
        /// slope and the point to EquationPointOper to get slope-intercept form.
        /// </summary>
        public StepHolder FindTanUsingLimitDef()
        {
            var h = new StepHolder();
            var ES = new EquationSystemStr(CEqTxt.str);
            var Point = "";
            // x1 is read from the combined input before the loop replaces CEqTxt, so the variable
            // name comes from the text as given, not from the equation picked out below.
            var x1 = CEqTxt.RightSide.getVarNoConstants(0);
            foreach (EquationStr eq in ES.getAllEq())
            {
                // An entry counts as the point only when it has no variable and contains a comma.
                // If several entries qualify, the last one wins, and the same holds for equations.
                // If no point is found, Point stays empty.
                if (!eq.hasVariable() && eq.str.Contains(",")) //found the point
                {
                    Point = eq.str;
                }
                else //found the equation
                {
                    CEqTxt = new EquationStr(eq.str);
                }
            }
            var pt = new PointStr(Point);
            var df = new StepHolder();
            // The derivative route depends on the form: function notation goes to FunctionOper, an
            // equation with an equals sign uses this class's own limit-definition method, and
            // anything else is treated as a polynomial expression.
            if (CEqTxt.isFunction())
            {
                var fo = new FunctionOper(CEqTxt.str,ProbInfo);
                df.merge(fo.findDerivativeUsingLimitDefinition());
            }
            else if (CEqTxt.hasEqual)
            {
                df.merge(FindDerivativeUsingLimitDefinition());
            }
            else
            {
                var po = new PolyOper(CEqTxt.str, ProbInfo);
                
                df.merge(po.FindDerivativeUsingLimitDefinition());
            }
            
            // m is the right side of the last derivative step, so it holds only the derivative
            // expression and not the "m=" or "f'(x)=" part.
            var m = df.rightSide();
            h.Add( new ProbStep {
            Explanation.MakeWordExplanation("The slope of the tangent line is the derivative of the expression."),
            new Explanation("{0} {1} The derivative of {2}", new Variable("m"), Solver2.LiteralNodes.OperatorLiteral.EqualsSign, CEqTxt.str)});

            h.merge(df);
            // The substitution below is a plain text replace, so every occurrence of x1's text is
            // swapped for the parenthesised x-coordinate. For example, derivative "2x+1", x1 "x"
            // and point x-coordinate 3 give "m=2(3)+1", which the solve step then evaluates.
            var n = "m=" + m;            
            var ht = new StepHolder();
                ht.merge(new EquationOperCore(n.Replace(x1, "(" + pt.X.str + ")"), ProbInfo, "m", n.Replace(x1, "(" + pt.X.str + ")")).Solve());
                // If solving produced no steps, lastOrOriginal falls back to n. The slope equation
                // and the point text are joined with a comma into the single string that
                // EquationPointOper receives.
                var slope = ht.lastOrOriginal(n) + "," + pt.Str;
                ht.CreateMoreSteps("Find the slope #m#. In this case #" + ht.last + "#.");
                h.merge(ht);
                h.add(slope, "The slope is #" + ht.last + "# and the point is #" + pt.Str + "#.");
                h.merge(
                    new EquationPointOper(slope, ProbInfo).SlopeInterceptFormUsing_OneEq_OnePoint()
                    );
                // Appends the final slope-intercept line and the curve, each behind an underscore,
                // to whatever graphInput the merged steps already carry.
                h.graphInput += "_" + h.last + "_" + CEqTxt.str;
                return h;
           
        }
        /// <summary>
        /// The domain result must be copied out of h.last before Range() is merged, because the
        /// merge replaces the last step. Both results use "&lt;N&gt;" as a list separator, which
        /// becomes ", ", and "&lt;n&gt;", which is removed.
        /// </summary>
        public StepHolder FindDomainAndRange()
        {
            var h = new StepHolder();
            h.merge(Domain(false));
            var Dom = h.last.Replace("<N>", ", ").Replace("<n>", "");
            h.merge(Range());
            // Besides the separators, the range text loses the word "Range", every colon, and
            // doubled spaces. A leading '+' is trimmed when the step is built.
            var Ran = h.last.Replace("Range", "").Replace("<N>", ", ").Replace("<n>", "").Replace(":","").Replace("  "," ");
            h.Add(new ProbStep {
                new Explanation("Determine the domain and range."),
                new Explanation("Domain: {0}", Dom),
                new Explanation("Range: {0}", Ran.TrimStart(new Char[] { '+' }))});
            return h;
            
        }
        /// <summary>
        /// Tests x-axis, y-axis and origin symmetry by substituting negated variables and comparing
        /// the simplified result with the simplified original. Each test's yes/no answer is kept as
        /// the text "yes" or "no" and combined into a final verdict.
        /// </summary>
        public StepHolder FindSymmetry()
        {
            var h = new StepHolder();
            var hasSymmetryX = "";
            var hasSymmetryY = "";
            var hasSymmetryO = "";
            // When the text contains "x=", the original equation is restored in place of a
            // simplification step, so no simplify steps are added.
            if (CEqTxt.str.Contains("x="))
            {
                CEqTxt.str = OrigEquation;
            }
            else
            {
                h.merge(Simplify(true));
            }
            // A linear equation with a single term on the right and a variable goes through fixed
            // text only. Nothing is simplified or compared, the conclusion is always origin
            // symmetry, and graphInput is not set.
            if (CEqTxt.IsLinear && CEqTxt.RightSide.numberOfTerms==1 && CEqTxt.hasVariable())
            {
                
                h.Add(new ProbStep {
               new Explanation("There are three types of symmetry:"),
               new Explanation("1. X-Axis Symmetry"),
               new Explanation("2. Y-Axis Symmetry"),
               new Explanation("3. Origin Symmetry")});

                h.Add(new ProbStep {
                    new Explanation("If {0} exists on the graph, then the graph is symmetric about the:",SolverParser.MakeNode("(x,y)")),
                    new Explanation("1. X-Axis if {0} exists on the graph",SolverParser.MakeNode("(x,-y)")),
                    new Explanation("2. Y-Axis if {0} exists on the graph",SolverParser.MakeNode("(-x,y)")),
                    new Explanation("3. Origin if {0} exists on the graph",SolverParser.MakeNode("(-x,-y)"))});
                // Replace works on every 'y' character in the text, not on parsed variables, so
                // any other name containing that letter is also wrapped.
                h.add(CEqTxt.str.Replace("y", "(-y)"),
                    "Check if the graph is symmetric about the x-axis by plugging in #-y# for #y#.");
                h.add("Not symmetric to the x-axis",
                    "Since this equation is not identical to the original equation, it is not symmetric to the x-axis.");

                h.add(CEqTxt.str.Replace("x", "(-x)"),
                    "Check if the graph is symmetric about the y-axis by plugging in #-x# for #x#.");
                h.add("Not symmetric to the y-axis",
                    "Since the equation is not identical to the original equation, it is not symmetric to the y-axis.");

                h.add(CEqTxt.str.Replace("y", "(-y)").Replace("x", "(-x)"),
                    "Check if the graph is symmetric to the origin by plugging in #-x# for #x# and #-y# for #y#.");
                h.Add(new ProbStep {
                    new Explanation("Multiply by ({0}) to check if this equation is identical to the original equation.", "-"),
                    new Explanation("{0}", CEqTxt.str)
                    });
                h.add("Symmetric to the origin",
                    "Since the equation is identical to the original equation, it is symmetric to the origin.");
                h.add("Symmetric with respect to the origin",
                   "Since only #(-x,-y)# exists on the graph, the equation is symmetric to the origin.");
            }
            else
            {
                h.Add(new ProbStep {
               new Explanation("There are three types of symmetry:"),
               new Explanation("1. X-Axis Symmetry"),
               new Explanation("2. Y-Axis Symmetry"),
               new Explanation("3. Origin Symmetry")});

                h.Add(new ProbStep {
                    new Explanation("If {0} exists on the graph, then the graph is symmetric about the:",SolverParser.MakeNode("(x,y)")),
                    new Explanation("1. X-Axis if {0} exists on the graph",SolverParser.MakeNode("(x,-y)")),
                    new Explanation("2. Y-Axis if {0} exists on the graph",SolverParser.MakeNode("(-x,y)")),
                    new Explanation("3. Origin if {0} exists on the graph",SolverParser.MakeNode("(-x,-y)"))});

                //Symmetric x axis
                var ES1 = (CEqTxt.str.Replace("y", "(-y)"));
                h.add(ES1,"Check if the graph is symmetric about the x-axis by plugging in #-y# for #y#.");                
                // The original is simplified first and the substituted form second, so that the
                // substituted form is the last step in h when the comparison below runs.
                var xAxisOriginalSteps = new StepHolder();
                var xAxisTestSteps = new StepHolder();
                xAxisOriginalSteps.merge(Simplify());
                xAxisOriginalSteps.CreateMoreSteps("Simplify.");
                h.merge(xAxisOriginalSteps);
                // The substituted equation is simplified by a separate EquationOperCore, so its
                // steps do not change this instance's CEqTxt.
                xAxisTestSteps.merge(new EquationOperCore(ES1, ProbInfo, "y", ES1).Simplify());
                xAxisTestSteps.CreateMoreSteps("Simplify.");
                h.merge(xAxisTestSteps);
                // Only h.last is compared, so this check depends on the xAxisTestSteps merge having been the
                // last step added.
                if (h.last == CEqTxt.str)
                {
                    h.add("Symmetric with respect to the x-axis", "Since the equation is identical to the original equation, it is symmetric to the x-axis.");
                    hasSymmetryX = "yes";
                }
                else
                {
                    h.add("Not symmetric to the x-axis", "Since the equation is not identical to the original equation, it is not symmetric to the x-axis.");
                    hasSymmetryX = "no";
                }
                //Symmetric y axis
                var ES2 = CEqTxt.str.Replace("x", "(-x)");
                h.add(ES2,"Check if the graph is symmetric about the y-axis by plugging in #-x# for #x#.");
                
                var yAxisOriginalSteps = new StepHolder();
                var yAxisTestSteps = new StepHolder();
                // Simplify() is run on the original again before each test, so that CEqTxt.str is
                // in simplified form for the comparison that follows.
                yAxisOriginalSteps.merge(Simplify());
                yAxisOriginalSteps.CreateMoreSteps("Simplify.");
                h.merge(yAxisOriginalSteps);
                 
                yAxisTestSteps.merge(new EquationOperCore(ES2, ProbInfo, "x", ES2).Simplify());
                yAxisTestSteps.CreateMoreSteps("Simplify.");
                h.merge(yAxisTestSteps);
                // The y-axis verdict depends on yAxisTestSteps being the last merge into h, in the
                // same way as the x-axis check.
                if (h.last == CEqTxt.str)
                {
                    h.add("Symmetric with respect to the y-axis", "Since the equation is identical to the original equation, it is symmetric to the y-axis.");
                    hasSymmetryY = "yes";
                }
                else
                {
                    h.add("Not symmetric to the y-axis", "Since the equation is not identical to the original equation, it is not symmetric to the y-axis.");
                    hasSymmetryY = "no";
                }
               //SYmmetric origin
                var ES3 = CEqTxt.str.Replace("x", "(-x)").Replace("y","(-y)");
                h.add(ES3,"Check if the graph is symmetric about the origin by plugging in #-x# for #x# and #-y# for #y#.");
                var originOriginalSteps = new StepHolder();
                originOriginalSteps.merge(Simplify());
                originOriginalSteps.CreateMoreSteps("Simplify.");
                h.merge(originOriginalSteps);
                // This merge goes into yAxisTestSteps, which was already merged into h for the y-axis test.
                // The origin steps therefore follow the y-axis steps in yAxisTestSteps.
                yAxisTestSteps.merge(new EquationOperCore(ES3, ProbInfo,ES3).Simplify());
                yAxisTestSteps.CreateMoreSteps("Simplify.");
                // For a single-term linear right side, both sides are negated in text and the
                // instance is simplified again before the final rewrite.
                if (CEqTxt.IsLinear && CEqTxt.RightSide.numberOfTerms==1)
                {
                    var tm = "-" + CEqTxt.LeftSide + "=-" + CEqTxt.RightSide;
                    yAxisTestSteps.add(tm, "Factor the minus sign.");
                    yAxisTestSteps.merge(Simplify());
                }
                // Wraps both sides of the latest step in -( ). The right side is the text after
                // the first '=' only. For example, a left side "y" and a last step "y=2x" give
                // "-(y)=-(2x)". Simplifying that and solving for the left side undoes the sign
                // change added by the origin substitution.
                var lt = "-("+yAxisTestSteps.leftside() + ")=-("+yAxisTestSteps.last.Split(new char[] { '=' })[1] + ")";
                yAxisTestSteps.merge(new EquationOperCore(lt, ProbInfo, lt).Simplify());
                yAxisTestSteps.CreateMoreSteps("Solve for #"+yAxisTestSteps.leftside()+"#.");
                h.merge(yAxisTestSteps, "Simplify.");
                // "(+" is changed to "(" only for this comparison, so that a leading plus inside
                // parentheses does not make otherwise equal texts differ.
                if (h.last.Replace("(+","(") == CEqTxt.str)
                {
                    h.add("Symmetric with respect to the origin", "Since the equation is identical to the original equation, it is symmetric to the origin.");
                    hasSymmetryO = "yes";
                }
                else
                {
                    h.add("Not symmetric to the origin", "Since the equation is not identical to the original equation, it is not symmetric to the origin.");
                    hasSymmetryO = "no";
                }


                //The ending conditions
                if (hasSymmetryX == "yes" && hasSymmetryY == "no")
                {
                    h.add("Symmetric with respect to the x-axis", "Determine the symmetry.");
                }
                else if (hasSymmetryX == "no" && hasSymmetryY == "yes")
                {
                    h.add("Symmetric with respect to the y-axis", "Determine the symmetry.");
                }
                else if (hasSymmetryX == "yes" && hasSymmetryY == "yes")
                {
                    h.Add(new ProbStep {
                        new Explanation("Determine the symmetry."),
                        new Explanation("Symmetric with respect to the x-axis"),
                        new Explanation("Symmetric with respect to the y-axis"),
                        new Explanation("Symmetric with respect to the origin")
                        });
                }
                else if (hasSymmetryX == "no" && hasSymmetryY == "no" && hasSymmetryO == "yes")
                {
                    h.add("Symmetric with respect to the origin", "Determine the symmetry.");
                }
                else
                {
                    h.Add(new ProbStep {
                        new Explanation("Determine the symmetry."),
                        new Explanation("Not symmetric to the x-axis"),
                        new Explanation("Not symmetric to the y-axis"),
                        new Explanation("Not symmetric to the origin")
                        });
                }
                // graphInput is set only in this branch, to the current CEqTxt text.
                h.graphInput = CEqTxt.str;
            }
           
            return h;
            
        }

        /// <summary>
        /// Runs only when the equation has exactly two non-constant variables, namely x and y.
        /// Otherwise the empty StepHolder is returned. It sets y to 0 and solves for x, then sets x
        /// to 0 and solves for y. It then formats the real roots as points and adds them to
        /// graphInput.
        /// </summary>
        public StepHolder FindIntercept()
        {
            var h = new StepHolder();
            var ES2 = "";
            Explanation expl = new Explanation(""); 
            StepHolder xInterceptSteps = new StepHolder();
            StepHolder yInterceptSteps = new StepHolder();            
            var originalEq = new EquationStr(CEqTxt.str);
            var solvedForY = new StepHolder();
            // et is a separate copy of the equation, so the x = 0 substitution starts from the
            // unmodified text.
            var et = new EquationStr(CEqTxt.str);
           
            if (CEqTxt.VarListNoConstantsA().Count == 2 && CEqTxt.hasVariable("x") && CEqTxt.hasVariable("y"))
            {
                var ES1 = CEqTxt.Substitute("y", "0");
                expl = new Explanation("To find the x-intercept, substitute in {0} for {1} and solve for {2}.",
                    0, "y", "x");
                h.Add(new ProbStep {
                    expl,
                    new Explanation("{0}", ES1)
                    });
                xInterceptSteps.CreateMoreSteps("Solve the equation.");
                // xInterceptSteps is replaced here, so the CreateMoreSteps call just above it has no effect on
                // the steps that are merged.
                xInterceptSteps = new EquationOperCore(ES1, ProbInfo, "x").Solve();;
                h.merge(xInterceptSteps);

                ES2 = et.Substitute("x", "0");
                expl = new Explanation("To find the y-intercept, substitute in {0} for {1} and solve for {2}.",
                    0, "x", "y");
                h.Add(new ProbStep {
                    expl,
                    new Explanation("{0}", ES2)
                    });
                // The y-intercept holder is kept in its own variable because its last step is
                // parsed again below.
                yInterceptSteps = new EquationOperCore(ES2, ProbInfo, "y").Solve();
                yInterceptSteps.CreateMoreSteps("Solve the equation.");
                h.merge(yInterceptSteps);

                expl = new Explanation("These are the {0} and {1} intercepts of the equation {2}.", "x", "y", originalEq.str);
                //return the x intercepts                
                var lastEquation = new EquationStr(
                    xInterceptSteps.last
                    );
                var xintec = "";
                // The solved right side is split on commas, and any value containing the letter
                // "i" is dropped as complex. For example, "2,-3,4i" keeps "2,-3".
                var xInts = lastEquation.RightSide.replaceFrontPlus().Split(new Char[] { ',' });
                for (int i = 0; i < xInts.Length; i++)
                {
                    if (!xInts[i].Contains("i")) //no complex numbers
                    {
                        xintec = xintec + xInts[i] + ",";
                    }
                }
                xintec = xintec.TrimEnd(new Char[] { ',' });

                //return the y intercepts
                var lastEquation1 = new EquationStr(
                   yInterceptSteps.last
                    );
                var yintec = "";
                var yInts = lastEquation1.RightSide.replaceFrontPlus().Split(new Char[] { ',' });
                for (int i = 0; i < yInts.Length; i++)
                {
                    if (!yInts[i].Contains("i")) //no complex numbers
                    {
                        yintec = yintec + yInts[i] + ",";
                    }
                }
                yintec = yintec.TrimEnd(new Char[] { ',' });
                // Four outcomes: no intercepts at all, only y-intercepts, only x-intercepts, or
                // both. The first three print raw values. Only the last formats them as points.
                if (xintec == "")
                {
                    if (yintec == "")
                    {
                        h.Add(new ProbStep {
                            expl,
                            new Explanation("No x or y intercepts.")
                            });
                    }
                    else
                    {
                        h.Add(new ProbStep {
                            expl,
                            new Explanation("No x-intercept, {0}", yintec)
                            });
                    }
                }
                else if (yintec == "")
                {
                    h.Add(new ProbStep {
                        new Explanation("These are the {0} and {1} intercepts of the equation {2}.",new Variable("x"),new Variable("y"),SolverParser.MakeNode(originalEq.str)),
                        new Explanation("{0}, No y-intercept", xintec)
                        });
                }
                else
                {
                    var xinterStr="";
                    var yinterStr="";
                    // Each kept value becomes a point on its axis. For example, xintec "2,-3"
                    // becomes "(2,0),(-3,0)", and yintec "6" becomes "(0,6)".
                    foreach(var x in xintec.Split(new Char[] { ',' })){
                        xinterStr = xinterStr+"("+x+",0),";
                    }
                    foreach (var x in yintec.Split(new Char[] { ',' }))
                    {
                        yinterStr = yinterStr + "(0," + x + "),";
                    }
                    xinterStr = xinterStr.TrimEnd(new Char[] { ',' });
                    yinterStr = yinterStr.TrimEnd(new Char[] { ',' });
                    h.Add(new ProbStep {
                        expl,
                        new Explanation("x-intercept: {0}", xinterStr),
                        new Explanation("y-intercept: {0}", yinterStr)
                        });
                }
                // CEqTxt is left holding the equation with x replaced by 0, which later calls on
                // this instance will see.
                CEqTxt=new EquationStr(ES2);
                // The original equation is solved for y only so that the graph can use a y= form.
                solvedForY = new EquationOperCore(originalEq.str, ProbInfo, "y").Solve();
                //can plot the points x intercepts , y intercepts
                //which are the zeros of the function, and y-intercept
                string[] xr = null;
                string[] yr =null;
                // The second check matches "no" anywhere in the text, which already covers "no
                // real num". When such text is present, no x points are plotted.
                if (xInterceptSteps.last.IndexOf("no real num") < 0 && xInterceptSteps.last.IndexOf("no") < 0)
                {
                    if (xInterceptSteps.last.IndexOf("Imag")>=0)
                    {
                        // Split("<N>".ToCharArray()) splits on each of the characters '<', 'N' and
                        // '>', not on the three-character marker. The equation is taken from the
                        // text before the first of them.
                        xr = new EquationStr(xInterceptSteps.last.Split("<N>".ToCharArray())[0]).RightSide.str.Split(new Char[] { ',' });
                    }
                    else
                    {
                        xr = new EquationStr(xInterceptSteps.last).RightSide.str.Split(new Char[] { ',' });
                    }
                    
                }
                if (yInterceptSteps.last.IndexOf("no real num") < 0 && yInterceptSteps.last.IndexOf("no") < 0)
                {
                    yr = new EquationStr(yInterceptSteps.last).RightSide.str.Split(new Char[] { ',' });
                }
                
                // The plot uses the solved-for-y form when solving produced a step. Otherwise it
                // uses the original equation.
                if (solvedForY.last!="")
                {
                    h.graphInput = h.getGraphInput(solvedForY.last);
                }
                else
                {
                    h.graphInput = h.getGraphInput(originalEq.str);
                }
                if (xr != null)
                {
                    // Only values without an "i" and without a variable are plotted. Each becomes
                    // an underscore-joined point such as "(2,0)".
                    foreach (string x1 in xr)
                    {
                        //check to see if its a number
                        if (x1.IndexOf("i") < 0 && !new ExprStr(x1).hasVariableNoConst)
                        {
                            h.graphInput += "_" + h.getGraphInput("(" + x1 + ",0)");
                        }
                    }
                }
                if (yr != null)
                {
                    foreach (string x1 in yr)
                    {
                        //check to see if its a number
                        if (x1.IndexOf("i") < 0 && !new ExprStr(x1).hasVariableNoConst)
                        {
                            h.graphInput += "_" + h.getGraphInput("(0," + x1 + ")");
                        }
                    }
                }

            }
            return h;
           
        }
        public StepHolder DivideOut()
        {
            StepHolder h = new StepHolder();
            foreach (CompoundExprStr ey in CEqTxt.LeftSide.getExprAll())
            {
                if (ey.IsCompound)
                {

                }
            }
            
            return h;
        }
      
        /// <summary>
        /// Same as Inverse(false): it finds the inverse relation without first requiring the
        /// equation to be a function.
        /// </summary>
        public StepHolder Inverse()
        {
            return Inverse(false);
        }
        /// <summary>
        /// Solves for x first only to test the result. A comma in that result means several
        /// solutions, and when inverseFunction is true the method stops with "No inverse function".
        /// Otherwise Var is set to "y" and the equation is solved for y. The right side of that
        /// result is rewritten as "f(x)=..." and passed to FunctionOper.Inverse.
        /// </summary>
        public StepHolder Inverse(bool inverseFunction)
        {
            StepHolder h = new StepHolder();

            var v = new StepHolder();
            v.merge(
                new EquationOper(CEqTxt.str, ProbInfo, "x").Solve());
            var isFunction = v.lastOrOriginal(CEqTxt.str);

            if (inverseFunction && isFunction.Contains(","))
            {
                h.add("No inverse function", "The equation #"+CEqTxt.str+"# is not a function equation, so there is no inverse function that can be found.");
            }
            else
            {
                Var = "y";
                h.merge(Solve());
                var SBC = "f(x)="+new EquationStr(h.lastOrOriginal(CEqTxt.str)).RightSide.str;

                h.merge(
                    
                    new FunctionOper(SBC,ProbInfo).Inverse(inverseFunction,true)
                    );
                
            }
            return h;
        }

        /// <summary>
        /// Finds the asymptotes in stages: isolate, orient, conic check, trig check, term scan,
        /// exponential case, then vertical, horizontal and oblique. The vertical, horizontal and
        /// oblique results are collected into underscore-joined "Asymptote:x=..." and
        /// "Asymptote:y=..." entries for graphInput.
        /// </summary>
        public StepHolder Asymptotes()
        {
            StepHolder h = new StepHolder();
            var ver = "";
            var isInExp = false;
            StepHolder h9 = new StepHolder();
            
            //if multiple y terms and not conic then isolate
            if (CEqTxt.LeftSide.variableNoConstantsCount > 1 || CEqTxt.LeftSide.numberOfTerms > 1)
            { 
                if (!new ConicStr(CEqTxt.str).IsConic && !CEqTxt.hasABS) 
                {    
                    h9.merge(IsolateVar());
                }
            }
            h.merge(h9, "Simplify.");

            //Switch sides so y is on the left
            if (CEqTxt.RightSide.hasVariable("y"))
            {
                CEqTxt = new EquationStr(CEqTxt.RightSide.str + "=" + CEqTxt.LeftSide.str);
                h.add(CEqTxt.str, "Switch sides to get #" + CEqTxt.str + "#.");
            }

            ConicStr ct = new ConicStr(CEqTxt.str, (string)null);
            StepHolder conicSteps=new StepHolder();
            conicSteps.merge(
            new ConicOper(CEqTxt.str,ProbInfo).SetupConic(false,true,false,false));
            
            // A conic that is not a parabola, and that ConicOper recognised, is answered entirely
            // by the conic steps. Parabolas and non-conics fall through to the function analysis
            // below.
            if (!ct.IsParabola && conicSteps.last!="Not a Conic Section")
            {               
                h.merge(conicSteps);
                return h;                
            }
            else
            {
                //do trig asym
                if (CEqTxt.hasTrig && CEqTxt.numberOfTrigFunctions<2)
                {
                    h.merge(trigAsymptote());
                    return h;
                }
                var hasAsymptoteTerm = false;
                PolyStr pt = new PolyStr(CEqTxt.str);
                foreach(var z in pt.getExprAll())
                {
                    // && binds tighter than ||, so this reads as (fraction with a variable in the
                    // denominator) or (variable under a radical) or (log containing a variable).
                    if (z.IsFraction && z.HasVarInDenom() ||z.hasVarInRadical() || (z.hasLog && z.hasVariableNoConst))
                    {
                        hasAsymptoteTerm = true;
                    }
                    if (z.hasVarInExp())
                    {
                        isInExp = true;
                    }
                }
                // A term with a variable in an exponent also counts, so only equations with none
                // of these terms report no asymptotes.
                if (!hasAsymptoteTerm && !isInExp)
                {
                    h.add("No Asymptotes", "Since #" + CEqTxt + "#  is not a rational expression, there are no asymptotes.");
                    h.graphInput = CEqTxt.str;
                    return h;
                }


                //exponential function
                if (isInExp)
                {
                    // A single exponential term gives y=0. Otherwise the horizontal asymptote is
                    // taken from the constant term on the right side.
                    if (CEqTxt.RightSide.numberOfTerms == 1)
                    {
                        h.Add(new ProbStep {
                        new Explanation("Exponential functions have a horizontal asymptote. The equation of the horizontal asymptote is {0}.", "y=0"),
                        new Explanation("{0}", "y=0")
                        });
                    }
                    else
                    {
                        var eq="";
                        foreach(var z in CEqTxt.RightSide.getExprAll()){
                            // If several terms have no variable, the last one wins. If there is
                            // none, eq stays empty.
                            if(!z.hasVariable())
                            {
                                eq = z.str; 
                            }
                        }
                        h.Add(new ProbStep {
                        new Explanation("Exponential functions have a horizontal asymptote. The equation of the horizontal asymptote is {0}.", new Equality(new Variable("y"),SolverParser.MakeNode(eq))),
                        new Explanation("{0}", new Equality(new Variable("y"), SolverParser.MakeNode(eq)))
                        });
                    }
                    // ver is still empty on this path, so graphInput holds only the curve text,
                    // and the trims remove the extra separators.
                    h.graphInput = ver+ "_" + h.getGraphInput("y="+CEqTxt.RightSide.str);
                    h.graphInput = h.graphInput.TrimEnd(new Char[] { '_' }).Replace("__", "_");
                    return h;
                }
                var s = new Explanation("");
                var t = new Explanation("");
                var u = new Explanation("");
                // verticalAsymptote reports its result as h.last, which is read straight after the
                // merge.
                Var = "y";
                h.merge(verticalAsymptote());
                var ErrN = h.last;
                if (ErrN != "No Vertical Asymptotes" && ErrN != "")
                {
                    if (ErrN.Contains(","))
                    {
                        // Several vertical asymptotes come as comma-separated equations. Each
                        // right side becomes an entry, for example "x=2,x=-2" gives
                        // "Asymptote:x=2_Asymptote:x=-2".
                        foreach (var y in ErrN.Split(new Char[] { ',' }))
                        {
                            ver = ver + (ver == "" ? "Asymptote:x=" + (new EquationStr(y).RightSide.str) : "_Asymptote:x=" + (new EquationStr(y).RightSide.str));
                        }
                    }
                    else
                    {
                        ver = ver + (ver == "" ? "Asymptote:x=" + (new EquationStr(ErrN).RightSide) : "_Asymptote:x=" + (new EquationStr(ErrN).RightSide));
                    }
                    s = new Explanation("Vertical Asymptotes: {0}", SolverParser.MakeNode(ErrN));

                }
                else
                {
                    s = new Explanation(ErrN);
                }
                var h2 = new StepHolder();
                // The horizontal result is taken from its own holder h2 before the merge, because
                // obliqueAsymptote receives it as an argument.
                h2.merge(horizontalAsym());
                var ErrN1 = h2.last;
                h.merge(h2);
                if (ErrN1 != "No Horizontal Asymptotes" && ErrN1!="") 
                {
                    ver = ver + (ver == "" ? "Asymptote:y=" + (new EquationStr(ErrN1).RightSide) : "_Asymptote:y=" + (new EquationStr(ErrN1).RightSide));
                    t = new Explanation("Horizontal Asymptotes: {0}", SolverParser.MakeNode(ErrN1));

                }
                else
                {
                    t = new Explanation("No Horizontal Asymptote");
                }
                // Oblique asymptotes are looked for only when the right side has no log or ln and
                // the equation has no trig. Otherwise a fixed "No Oblique Asymptotes" step is
                // added, and u stays the empty explanation.
                if (!CEqTxt.RightSide.hasLogOrLn && !CEqTxt.hasTrig)
                {
                    var ES11 = new StepHolder();
                    ES11.merge(obliqueAsymptote(ErrN1),"Find the oblique asymptote using polynomial division.");
                    h.merge(ES11);
                    // After the merge, h.last is the oblique result. The two "No…" or "Cannot…"
                    // messages and empty text are treated as no asymptote.
                    var ErrN2 = h.last;
                    if (ErrN2 != "No Oblique Asymptotes" && ErrN2 != "Cannot Find Oblique Asymptotes" && ErrN2 != "")
                    {
                        ver = ver + (ver == "" ? "Asymptote:y=" + (new EquationStr(ErrN2).RightSide) : "_Asymptote:y=" + (new EquationStr(ErrN2).RightSide));
                        u = new Explanation("Oblique Asymptotes: {0}",   ErrN2);

                    }
                    else
                    {
                        u = new Explanation(ErrN2);
                    }
                    
                }
                else
                {
                    h.add("No Oblique Asymptotes", "No oblique asymptotes are present for logarithmic and trigonometric functions.");
                }
                // Vertical, horizontal and oblique entries come first, then the curve as y=right
                // side. Trimming a trailing underscore and collapsing "__" remove the gaps left by
                // asymptotes that were not found.
                h.graphInput = ver + "_" + h.getGraphInput("y="+CEqTxt.RightSide.str);
                h.graphInput = h.graphInput.TrimEnd(new Char[] { '_' }).Replace("__", "_");
                // s, t and u start as empty explanations, so any line that was never assigned
                // appears blank in this summary step.
                h.Add(new ProbStep {
                    new Explanation("This is the set of all asymptotes."),
                    s,
                    t,
                    u

                    });
                
                h.replaceVarWithValue("f(x)", "y");
                

            }

            return h;
        }

    }
}
