/*
 * Routes one math input string to the solver that matches its form for each requested operation,
 * and returns the explanation steps that solver produces. The form is found again on every call by
 * re-parsing the stored text as an equation, a function, a plain expression or an inequality. Each
 * public method picks a branch from that result, often first rewriting an expression as "y=" or
 * "f(x)=" plus the text so an equation or function solver can handle it. Steps build up in a
 * StepHolder through add and merge, and many methods also set its graphInput for plotting. Several
 * methods overwrite the stored text, so a later call on the same instance classifies and works on
 * the rewritten input, not the one given to the constructor.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Solver.Equations;
using Solver.AbsoluteValue;
using Solver.Input;
using Solver.Calculus;
using Solver.General;
using Solver.Solver2.Explanations;

namespace Solver.Core
{
    /// <summary>
    /// Holds one input and its ProblemInfo. Each public operation starts a new StepHolder, so step
    /// lists from different calls are separate, but every call shares and may change probIn.
    /// </summary>
    class PolyFunctionEquationOper
    {
        /// <summary>
        /// An input counts as an expression when it has no "=" anywhere and EquationStr does not
        /// report it as an inequality. For example "x^2+1" qualifies, while "y=x^2" fails at once
        /// because of its "=".
        /// </summary>
        public bool isPoly
        {
            get
            {
                return !probIn.Contains("=") && !new EquationStr(probIn).IsInequality;
            }
        }
        /// <summary>
        /// Like the other type checks, this parses probIn anew on each access, so it reflects any
        /// rewrite an earlier method made to the stored text.
        /// </summary>
        public bool isFunction
        {
            get
            {
                return new EquationStr(probIn).isFunction();
            }
        }
        /// <summary>
        /// Text that EquationStr reports as a function is never treated as an equation here, even
        /// though it contains "=".
        /// </summary>
        public bool isEquation
        {
            get
            {
                return !new EquationStr(probIn).isFunction() && new EquationStr(probIn).isEquation;
            }
        }
        /// <summary>
        /// Functions are excluded the same way as in isEquation, so only a non-function relation
        /// can be classed as an inequality.
        /// </summary>
        public bool isInequality
        {
            get{
                return !new EquationStr(probIn).isFunction() && new EquationStr(probIn).IsInequality;
            }
        }
        /// <summary>
        /// The checks run in a fixed order: equation, then function, then expression, then
        /// inequality. The first one that holds gives the name, and an input that matches none of
        /// them yields an empty string.
        /// </summary>
        public string TypeName
        {
            get
            {
                if(isEquation)
                {
                    return "equation";
                }
                else if (isFunction)
                {
                    return "function";
                }
                else if (isPoly)
                {
                    return "expression";
                }
                else if(isInequality)
                {
                    return "inequality";
                }
                return "";
            }
        }
        /// <summary>
        /// The input text. It is not readonly because several operations replace it with a
        /// rewritten form, for example "y=" plus the original, before they dispatch.
        /// </summary>
        private string probIn;
        /// <summary>
        /// Passed unchanged to every solver object created below.
        /// </summary>
        private readonly ProblemInfo probInfo;

        /// <summary>
        /// Stores both arguments as given; no parsing happens until a property or operation is
        /// used.
        /// </summary>
        public PolyFunctionEquationOper(string inTxt, ProblemInfo pInfo)
        {
            probIn = inTxt;
            probInfo = pInfo;
        }

        /// <summary>
        /// Functions, equations and expressions each go to their own end-point finder; the equation
        /// solver is set to work in "y". An input that matches none of the three returns an empty
        /// holder.
        /// </summary>
        public StepHolder sqrt_end_point()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findSqrtEndPoint());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn,probInfo,"y").FindSqrtEndPoint());
            }
            else if(isPoly)
            {
                sh.merge(new CompoundPolyOper(probIn, probInfo).findSqrtEndPoint());
            }
            return sh;
        }

        /// <summary>
        /// Works in two steps, so ConicOper always receives text with a plain left side.
        /// </summary>
        public StepHolder conic_Vertex_Form()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                // A function is rewritten with "y" as its left side and stored back into probIn.
                // For example "f(x)=x^2+2x" becomes "y=x^2+2x", and the added step names the old
                // left side f(x) as the one replaced.
                probIn = "y=" + f.RightSide.str;
                sh.add(probIn, "Replace #" + f.LeftSide.str + "# with #y# to find the properties of the parabola.");
            }
            // Equations and expressions reach ConicOper with the stored text unchanged. Only the
            // function case above is rewritten first.
            sh.merge(new ConicOper(probIn, probInfo).VertexForm());
            return sh;
        }
        public StepHolder conic_expanded_Form()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                // The same function-to-"y=" rewrite as in conic_Vertex_Form, which also changes
                // probIn for later calls.
                probIn = "y=" + f.RightSide.str;
                sh.add(probIn, "Replace #" + f.LeftSide.str + "# with #y# to find the properties of the parabola.");
            }
            sh.merge(new ConicOper(probIn, probInfo).ExpandedForm());
            return sh;
        }

        /// <summary>
        /// Only functions and expressions are handled here, so an equation or inequality returns an
        /// empty holder.
        /// </summary>
        public StepHolder absolute_value_to_pieceWise()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).absoluteValueToPieceWise());
            }
            else if (isPoly)
            {
                sh.merge(new AbsSimplePolyOper(probIn, probInfo).AbsoluteValueToPieceWise());
            }
            return sh;
        }
        /// <summary>
        /// The expression check comes first in this method. The equation solver receives "y" as its
        /// variable.
        /// </summary>
        public StepHolder IncreasingDecreasingAlgebra()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).IncreasingDecreasing());
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).IncreasingDecreasing());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"y").IncreasingDecreasing());
            }
            return sh;
        }
        /// <summary>
        /// Dispatches by input type like the other operations. Inequalities are handled here in
        /// place so that shading instructions and graph input can be built from the solved form.
        /// </summary>
        public StepHolder Graph()
        {
            StepHolder sh = new StepHolder();

            // Upper-case X and Y are lowered and the "\x07" character becomes "T", but only when
            // the text does not mention infinity in any letter case. For example "Y>2X" becomes
            // "y>2x", while an interval written with "Infinity" keeps its capitals.
            if (!probIn.ToLower().Contains("infinity"))
            {
                probIn = probIn.Replace("X", "x").Replace("Y", "y").Replace("\x07", "T");
            }
            try
            {
                if (isPoly)
                {
                    sh.merge(new PolyOper(probIn, probInfo).Graph());
                }
                else if (isFunction)
                {
                    sh.merge(new FunctionOper(probIn, probInfo).graph());
                }
                else if (isInequality)
                {
                    // sh2 collects the solving steps separately so their relation symbol can be
                    // read back after they are merged into sh.
                    StepHolder sh2 = new StepHolder();
                    if (!probIn.ToLower().Contains("infinity"))
                    {
                        // With two or more variables the inequality describes a region in the
                        // plane. It is solved for y, its boundary line is described, and shading
                        // instructions are added.
                        if (new PolyStr(probIn).variableCount > 1)
                        {
                            // The boolean pattern passed to Solve here is also used for the
                            // one-variable case below and in FindRoots.
                            EquationOperCore eqoc = new EquationOperCore(probIn, probInfo, "y", probIn);
                            sh2.merge(eqoc.Solve(false, false, false, true, false, false), "Solve for #y#.");
                            sh.merge(sh2);
                            // sT is the solved inequality when solving added steps; otherwise it
                            // is the core's own equation text.
                            string sT = sh.lastOrOriginal(eqoc.CEqTxt.str);
                            StepHolder sh3 = new StepHolder();
                            // The slope and y-intercept come from the latest step, which is the
                            // solved form when solving produced steps. The resulting steps are
                            // wrapped under one explanation.
                            StepHolder slopey = new LinearEquationOper(sh.lastOrOriginal(probIn), probInfo, "").FindSlopeYIntercept("", false, true, false, "");
                            slopey.CreateMoreSteps(new Explanation("Find the slope and the y-intercept for the boundary line."));
                            sh3.merge(slopey);
                            sh.merge(sh3);
                            //parses the solved inequality for the shading step
                            string sym = new EquationStr(sh2.lastOrOriginal(probIn)).Equal;
                            CompoundPolyStr compPStr = new EquationStr(sT).RightSide;
                            // The solved relation picks the line style and the side to shade.
                            // Strict symbols give a dashed line and inclusive ones a solid line;
                            // ">" and ">=" shade above, "<" and "<=" below. For example "y>2x+1"
                            // gives a dashed line shaded above. Any other symbol adds no shading
                            // step.
                            if (sym == ">")
                            {
                                sh.add(new ProbStep { new Explanation("Graph a dashed line, then shade the area above the boundary line since {0} is greater than {1}.", "y", compPStr.str), new Explanation("{0}", sT) });
                            }
                            else if (sym == ">=")
                            {
                                sh.add(new ProbStep { new Explanation("Graph a solid line, then shade the area above the boundary line since {0} is greater than {1}.", "y", compPStr.str), new Explanation("{0}", sT) });
                            }
                            else if (sym == "<")
                            {
                                sh.add(new ProbStep { new Explanation("Graph a dashed line, then shade the area below the boundary line since {0} is less than {1}.", "y", compPStr.str), new Explanation("{0}", sT) });
                            }
                            else if (sym == "<=")
                            {
                                sh.add(new ProbStep { new Explanation("Graph a solid line, then shade the area below the boundary line since {0} is less than {1}.", "y", compPStr.str), new Explanation("{0}", sT) });
                            }
                            // The graph input is built from the input as typed, not from the
                            // solved form.
                            sh.graphInput = sh.getGraphInput(probIn);
                        }
                        else
                        {
                            // A single-variable inequality is solved for its first variable that
                            // is not a constant, and the result is graphed.
                            EquationOperCore eqoc = new EquationOperCore(probIn, probInfo, new EquationStr(probIn).getVarNoConstants(0), probIn);
                            sh2.merge(eqoc.Solve(false, false, false, true, false, false), "Solve for #" + new EquationStr(probIn).getVarNoConstants(0) + "#.");
                            sh.merge(sh2);
                            // When solving produced no steps at all, a single "Graph" step stands
                            // in so the holder is not empty.
                            if (sh.Count == 0)
                            {
                                sh.add(new ProbStep { new Explanation("Graph {0}.", eqoc.CEqTxt.str), new Explanation("{0}", eqoc.CEqTxt.str) });
                            }
                            // The last step with its unions rewritten is graphed; if that gives an
                            // empty string, the stored input is graphed instead.
                            sh.graphInput = sh.LastReplaceUnionWithUnderscore();
                            if (sh.graphInput == "")
                            {
                                sh.graphInput = probIn;
                            }
                        }
                    }
                    else
                    {
                        // Inputs that mention infinity skip solving and are graphed straight from
                        // the stored text.
                        sh.graphInput = sh.getGraphInput(probIn);
                    }
                    

                    // Set for every inequality path, including the infinity case.
                    sh.graphMethod = "inequality";

                    // stop steps from being added and instead display an error message if the parsed input contains imaginary numbers
                    if (sh.toPolyStr().hasImag())
                    {
                        // When the parsed result holds an imaginary number, every step gathered so
                        // far is discarded and replaced by a single message, and nothing is
                        // graphed.
                        sh = new StepHolder();
                        sh.add(probIn, "Cannot graph imaginary numbers.");
                        sh.graphInput = "";
                    }


                }
                else if (isEquation)
                {
                    sh.merge(new EquationOper(probIn, probInfo, "y").Graph());
                }
                else if (probIn.Contains("table"))
                {
                    // Reached only when the input is none of the four recognised types but
                    // contains "table".
                    sh.merge(new EquationOper(probIn, probInfo, "y").GraphTable(probIn));
                }
            }
            catch (ThreadAbortException e)
            {
                throw e;
            }
            catch (Exception) { sh.graphInput = sh.getGraphInput(probIn); }

            return sh;
            
        }
        /// <summary>
        /// qeo is declared here but only used in the equation branch.
        /// </summary>
        public StepHolder ABCQuadratic()
        {
            StepHolder sh = new StepHolder();
            QuadraticEquationOper qeo;
            if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).AbcQuadratic(true));
            }
            else if (isEquation)
            {
                // The equation is treated as a quadratic in its first variable as ExprStr reports
                // it.
                qeo = new QuadraticEquationOper(probIn, probInfo, new ExprStr(probIn).getVar(0));
                sh.merge(qeo.AbcQuadratic(false));
                // An empty final step means the quadratic solver produced nothing, so a fixed "Not
                // a Quadratic" message is added in its place.
                if(sh.last == "")
                {
                    sh.add("Not a Quadratic", "Since the equation is not a quadratic, there is no discriminant.");
                }
            }
            return sh;
        }
        /// <summary>
        /// An expression is first shown as "y=" plus the text and then checked as that equation, so
        /// it gets the same steps as a typed equation.
        /// </summary>
        public StepHolder CheckLinear()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).CheckLinear());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"y").CheckLinear());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "y").CheckLinear());
            }
            return sh;
        }
        public StepHolder ParentFunction()
        {
            StepHolder sh = new StepHolder();
            
            if (isFunction)
            {
                // Functions go to the equation solver here, with an empty variable, instead of to
                // FunctionOper.
                sh.merge(new EquationOper(probIn, probInfo,"").ParentFunction());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"y").ParentFunction());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "y").ParentFunction());
            }
            return sh;
        }
        /// <summary>
        /// Same dispatch as CheckLinear: function, then equation in "y", then an expression turned
        /// into "y=" plus the text.
        /// </summary>
        public StepHolder DescribeTransformation()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).DescribeTransformation());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"y").DescribeTransformation());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "y").DescribeTransformation());
            }
            return sh;
        }
        
        /// <summary>
        /// The expression check comes first. Functions pass false for both of FindCriticalPoints'
        /// flags.
        /// </summary>
        public StepHolder FindCriticalPoints()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).FindCriticalPoints());
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).FindCriticalPoints(false, false));
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").FindCriticalPoints());
            }
            return sh;
        }
        /// <summary>
        /// Only functions and equations give a perpendicular slope; any other input returns an
        /// empty holder.
        /// </summary>
        public StepHolder FindPerpendicularSlope()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findPrependicularSlope());
            }
            else if (isEquation)
            {
                sh.merge(new LinearEquationOper(probIn,probInfo, "y").PerpSlope());
            }   
            return sh;
        }
        /// <summary>
        /// Parallels FindPerpendicularSlope; expressions and inequalities return an empty holder.
        /// </summary>
        public StepHolder FindParallelSlope()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findParrallelSlope());
            }
            else if (isEquation)
            {
                sh.merge(new LinearEquationOper(probIn,probInfo,"y").ParaSlope());
            }
            return sh;
        }
        /// <summary>
        /// The equation solver also receives the input text as its fourth argument, which the other
        /// branches do not need.
        /// </summary>
        public StepHolder FindDerivativeUsingLimitDefinition()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).FindDerivativeUsingLimitDefinition(""));
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findDerivativeUsingLimitDefinition());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"y", probIn).FindDerivativeUsingLimitDefinition());
            }
            return sh;
        }
        
        /// <summary>
        /// Differentiates the input. An expression's result is cleaned and restated, a function is
        /// taken from a possible system, and an equation is handled by EquationOper.
        /// </summary>
        public StepHolder FindDerivative(string derivVar)
        {
            StepHolder sh = new StepHolder();
            ImplicitInfo impInfo = new ImplicitInfo();
            if (isPoly)
            {
                PolyStr p = new PolyStr(probIn);
                // A requested variable is used only when it is exactly one character; an empty or
                // longer name falls back to the expression's first variable. For example "t" is
                // kept, while "" or "xy" is replaced.
                derivVar = (derivVar.Length > 1 || derivVar == "") ? p.getVar(0) : derivVar; 
                impInfo.IsImplicitProb = false;
                sh.merge(new PolyOper(probIn, probInfo).derivative(derivVar, impInfo, new ArrayList()));

                // When the derivative ends as an equation, only its right side is cleaned.
                EquationStr deriv = new EquationStr(sh.last);
                if (deriv.hasEqual)
                {
                    PolyOper po = new PolyOper(deriv.RightSide.str, probInfo);
                    // startPoly holds the left side and relation while the clean steps are merged,
                    // so they appear as full equations. It is cleared afterwards so the closing
                    // summary step shows only the simplified expression.
                    sh.startPoly = deriv.LeftSide.str + deriv.Equal;
                    sh.merge(po.clean(false), "Simplify the expression.");
                    deriv = new EquationStr(sh.last);
                    sh.startPoly = "";
                    sh.add(deriv.RightSide.str, "The derivative of #" + probIn + "# is #" + deriv.RightSide.str + "#.");
                }
            }
            else if (isFunction)
            {
                FunctionSystemStr funSys = new FunctionSystemStr(probIn);
                // Every equation in the system is scanned, and each one matching
                // Variables.XFunction replaces probIn, so the last match wins. If none match,
                // probIn stays as it was.
                foreach (EquationStr SWeq in funSys.getAllEq())
                {
                    if (Variables.XFunction.IsMatch(SWeq.str))
                    {
                        probIn = SWeq.str;
                    }
                }
                sh.merge(new FunctionOper(probIn, probInfo).Derivative(new FunctionStr(probIn).Var, 1));
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                // The same one-character rule as for expressions, but the fallback is the first
                // variable of the equation's right side.
                derivVar = (derivVar.Length > 1 || derivVar == "") ? eqStr.RightSide.getVar(0) : derivVar;
                sh.merge(new EquationOper(probIn, probInfo, derivVar).Derivative());
            }
            return sh;
        }
        public StepHolder FindNthDerivative(int nth)
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                // The variable is always the input's first variable; no caller choice is taken
                // here.
                sh.merge(new PolyOper(probIn, probInfo).nthDerivative(nth, new ExprStr(probIn).getVar(0), new ArrayList(), new ImplicitInfo(), false));
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).NthDerivative(nth));
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, new ExprStr(probIn).getVar(0)).NthDerivative(nth));
            }
            return sh;
        }
        public StepHolder FindSymmetry()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findSymmetry());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y", probIn).FindSymmetry());
            }
            else if (isPoly)
            {
                // Expressions are shown and solved as "y=" plus the text. That text is passed
                // twice, as both the working equation and the reference input.
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "y", "y=" + probIn).FindSymmetry());
            }
            return sh;
        }
        /// <summary>
        /// The equation solver works in "x" for both equations and wrapped expressions.
        /// </summary>
        public StepHolder FindDomainAndRange()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findDomainAndRange());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "x", probIn).FindDomainAndRange());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "x", "y=" + probIn).FindDomainAndRange());
            }
            return sh;
        }
        public StepHolder Surjective()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                // Every occurrence of the function's left-side text is replaced with "y", so
                // "f(x)=x^2" becomes "y=x^2". The untouched input goes along as the reference
                // text.
                sh.merge(new EquationOper(probIn.Replace(new EquationStr(probIn).LeftSide.str, "y"), probInfo, "x", probIn).surjective_onTo());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "x", probIn).surjective_onTo());
            }
            else if (isPoly)
            {
                // The expression is wrapped as "y=" plus the text for solving, but the reference
                // text passed alongside is the bare expression.
                sh.merge(new EquationOper("y=" + probIn, probInfo, "x", probIn).surjective_onTo());
            }
            return sh;
        }
        public StepHolder Injective()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                // Same rewrite as in Surjective, but with an empty variable for the solver.
                sh.merge(new EquationOper(probIn.Replace(new EquationStr(probIn).LeftSide.str, "y"), probInfo, "", probIn).injective_oneToOne());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "", probIn).injective_oneToOne());
            }
            else if (isPoly)
            {
                sh.merge(new EquationOper("y=" + probIn, probInfo, "", probIn).injective_oneToOne());
            }
            return sh;
        }
        /// <summary>
        /// Equations are turned into functions before testing, so every input type ends at
        /// FunctionOper.concavityTest.
        /// </summary>
        public StepHolder Concavity()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).concavityTest());
            }
            else if (isEquation)
            {
                string eq = probIn;
                // The equation is first solved for y, and those steps are wrapped under one
                // explanation.
                EquationOperCore eoc = new EquationOperCore(probIn, probInfo, "y", probIn);
                sh.merge(eoc.Solve());
                sh.CreateMoreSteps("Solve the equation for #y#.");
                StepHolder sh2 = new StepHolder();
                // When solving produced steps, their final form replaces the original equation
                // text.
                if (sh.last != "")
                    eq = sh.last;

                // Replace changes every "y" in the text, so "y=x^2+1" becomes "f(x)=x^2+1" for the
                // function tester.
                FunctionOper FuncOper = new FunctionOper(eq.Replace("y", "f(x)"), probInfo);
                sh2 = FuncOper.concavityTest();

                sh.merge(sh2);
            }
            else if (isPoly)
            {
                // Expressions are always written in terms of x as "f(x)=" plus the text, whatever
                // variable they use.
                sh.add("f(x)="+probIn, "Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper("f(x)=" + probIn, probInfo).concavityTest());
            }
            return sh;
        }
        /// <summary>
        /// Substitutes the input's type word for each "TYPE" in the given text, using the same
        /// order as the branches: function, then equation, then expression. Any other input gives
        /// an empty word.
        /// </summary>
        private string findType(string ins)
        {
            string type = "";
            if (isFunction)
            {
                type = "function";
            }
            else if (isEquation)
            {
                type = "equation";
            }
            else if (isPoly)
            {
                type = "expression";
            }
            return ins.Replace("TYPE", type);
        }
        /// <summary>
        /// Follows the same path as Concavity, with findInflectionPoints as the final step.
        /// </summary>
        public StepHolder FindInflectionPoints()
        {
            StepHolder sh = new StepHolder();
            if(isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findInflectionPoints());
            }
            else if(isEquation)
            {
                string eq = probIn;
                EquationOperCore eoc = new EquationOperCore(probIn,probInfo,"y",probIn);
                sh.merge(eoc.Solve());
                sh.CreateMoreSteps("Solve the equation for #y#.");
                StepHolder sh2 = new StepHolder();
                if(sh.last != "")
                    eq = sh.last;

                // As in Concavity, every "y" in the solved text becomes "f(x)".
                FunctionOper FuncOper = new FunctionOper(eq.Replace("y", "f(x)"), probInfo);
                sh.merge(FuncOper.findInflectionPoints());
            }
            else if(isPoly)
            {
                sh.add("f(x)="+probIn,"Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper("f(x)=" +probIn,probInfo).findInflectionPoints());
            }
            return sh;
        }
        /// <summary>
        /// works keeps the function text that is analysed, so the graph input can be built from it
        /// at the end.
        /// </summary>
        public StepHolder IncreasingDecreasingCalculus()
        {
            StepHolder sh = new StepHolder();
            string works = "";
            if(isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).increasingDecreasingFuncs(true));
                works =  probIn;
            }
            else if(isEquation)
            {
                string eq = probIn;
                EquationOperCore eoc = new EquationOperCore(probIn, probInfo, "y",probIn);
                sh.merge(eoc.Solve());
                sh.CreateMoreSteps("Solve the equation for #y#.");
                StepHolder sh2 = new StepHolder();
                if(sh.last != "")
                    eq = sh.last;

                // The function is named after the first non-constant variable of the solved right
                // side, giving "f(v)=" plus that right side, where v is that variable. The same
                // text is rebuilt below as works.
                FunctionOper FuncOper = new FunctionOper("f("+new PolyStr(new EquationStr(eq).RightSide.str).getVarNoConstants(0)+")="+new EquationStr(eq).RightSide.str, probInfo);
                sh2 = FuncOper.increasingDecreasingFuncs(true);
                sh.merge(sh2);
                works = "f(" + new PolyStr(new EquationStr(eq).RightSide.str).getVarNoConstants(0) + ")=" + new EquationStr(eq).RightSide.str;
            }
            else if(isPoly)
            {
                // An expression gets the same "f(v)=" wrapping using its own first non-constant
                // variable.
                sh.merge(new FunctionOper("f("+new PolyStr(probIn).getVarNoConstants(0)+")="+probIn,probInfo).increasingDecreasingFuncs(true));
                works = "f(" + new PolyStr(probIn).getVarNoConstants(0) + ")=" + probIn;
            }
            // Graphing is switched on explicitly before the graph input is set from works. When
            // the input matched no branch, works is still empty.
            sh.noGraphOverride = false;
            sh.graphInput = sh.getGraphInput(works);
            return sh;
        }
        public StepHolder FindBehavior()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).funcBehavior());
            }
            else if (isEquation)
            {
                // The equation solver is told to work in "x".
                sh.merge(new EquationOper(probIn, probInfo,"x").FuncBehavior());
            }
            else if (isPoly)
            {
                sh.add("f(x)=" + probIn, "Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper("f(x)=" + probIn, probInfo).funcBehavior());
            }
            return sh;
        }
        
        /// <summary>
        /// The expression check comes first. Equations are handled by how many non-constant
        /// variables they hold.
        /// </summary>
        public StepHolder FindDomain()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new CompoundPolyOper(probIn, probInfo).findDomain());
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).domain());
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                // With two non-constant variables, the domain variable is whichever of the first
                // two is not "y". For example a list of y then x picks x. Equations with three or
                // more such variables add no steps.
                if (eqStr.variableNoConstantsCount == 2)
                {
                    string varX = eqStr.varListNoConstants(0);
                    if (varX == "y")
                    {
                        varX = eqStr.varListNoConstants(1);
                    }
                    sh.merge(new EquationOper(probIn, probInfo, varX).Domain(false));

                }
                else if (eqStr.variableNoConstantsCount == 1)
                {
                    // A one-variable equation is first rearranged to equal zero, and then its
                    // domain is found by the same solver object.
                    EquationOper eqOp = new EquationOper(probIn, probInfo, eqStr.getVarNoConstants(0));
                    sh.merge(eqOp.SetEqualToZero(false, true));
                    sh.merge(eqOp.Domain(false));
                }
            }
            return sh;
        }
        
        public StepHolder FindDomainGraphically()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                // sh.last is the "y=" text added just before, so the graphical finder receives the
                // wrapped expression.
                sh.merge(new EquationOper(sh.last, probInfo, "").FindDomainGraphically());
            }
            else
            {
                // Every input that is not an expression, including inequalities, goes to the
                // equation solver unchanged.
                sh.merge(new EquationOper(probIn, probInfo, "").FindDomainGraphically());
            }
            return sh;
        }

        public StepHolder FindRangeGraphically()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                // Explains that the range of an expression is the set of y values of "y=" plus it,
                // then solves that equation.
                string eq = "y=" + probIn;
                sh.add(eq, "Finding the range of #" + probIn + "# is finding all possible #y# values of #" + eq + "#.");
                sh.merge(new EquationOper(eq, probInfo, "").FindRangeGraphically());

            }
            else
            {
                sh.merge(new EquationOper(probIn, probInfo, "").FindRangeGraphically());
            }
            return sh;
        }
        /// <summary>
        /// Expressions and equations are split the same way: an x-and-y equation is solved in x,
        /// and every other case in y.
        /// </summary>
        public StepHolder FindRange()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                EquationStr eqStr = new EquationStr("y=" + probIn);
                // Exactly two variables, both x and y, send the work to Range in "x".
                if (eqStr.varList().Count == 2 && eqStr.hasVariable("x") && eqStr.hasVariable("y"))
                {
                    sh.merge(new EquationOper(eqStr.str, probInfo, "x").Range());
                }
                else if (eqStr.LeftSide.removeFrontOper() == "y" && eqStr.RightSide.getVarNoConstants(0) == "")
                {

                    // A "y" left side with a right side that has no non-constant variable, and the
                    // final fallback, both call Range in "y" with the same arguments.
                    sh.merge(new EquationOper(eqStr.str, probInfo, "y").Range());
                }
                else
                {

                    sh.merge(new EquationOper(eqStr.str, probInfo, "y").Range());
                }
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).range());
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);

                if (eqStr.varList().Count == 2 && eqStr.hasVariable("x") && eqStr.hasVariable("y"))
                {
                    // When the second term of the right side is a trig term whose coefficient is
                    // "1" or the other literal compared on this line, and that literal never
                    // follows a "*", every "*" is removed from the input before the range is
                    // found.
                    if (new PolyStr(eqStr.RightSide.str).getExpr(1).hasTrig && (new PolyStr(eqStr.RightSide.str).getExpr(1).coefficient == "1" || new PolyStr(eqStr.RightSide.str).getExpr(1).coefficient == "Ï€") && !eqStr.RightSide.str.Contains("*Ï€"))
                    {
                        sh.merge(new EquationOper(probIn.Replace("*", ""), probInfo, "x").Range());
                    }
                    else
                    {
                        sh.merge(new EquationOper(probIn, probInfo, "x").Range());
                    }
                }
                else if (eqStr.LeftSide.removeFrontOper() == "y" && eqStr.RightSide.getVarNoConstants(0) == "")
                {
                    sh.merge(new EquationOper(probIn, probInfo, "y").Range());
                }
                else
                {
                    sh.merge(new EquationOper(probIn, probInfo, "y").Range());
                }
            }
            return sh;
        }
        /// <summary>
        /// Same structure as FindDomain, but the equation case requires both x and y to be present,
        /// and Domain is called with true instead of false.
        /// </summary>
        public StepHolder FindWhereUndefined()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new CompoundPolyOper(probIn, probInfo).findUndefined(false));
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).undefined(false));
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                if (eqStr.variableNoConstantsCount == 2 && eqStr.hasVariable("x") && eqStr.hasVariable("y"))
                {
                    sh.merge(new EquationOper(probIn, probInfo, "x").Domain(true));
                }
                else if (eqStr.variableNoConstantsCount == 1)
                {
                    EquationOper eqOp = new EquationOper(probIn, probInfo, eqStr.getVarNoConstants(0));
                    sh.merge(eqOp.SetEqualToZero(false, true));
                    sh.merge(eqOp.Domain(true));
                }
            }
            // The graph input is always the stored text, whatever branch ran.
            sh.graphInput = sh.getGraphInput(probIn);
            return sh;
        }
        /// <summary>
        /// Expressions and functions are simplified with terms forced into order and then listed by
        /// allZeros. Equations are first solved for y.
        /// </summary>
        public StepHolder FindAllPossibleRootsRrt()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                PolyStr p = new PolyStr(probIn);
                
                // ForceArrange is set so the simplified polynomial comes out in arranged order
                // before its possible zeros are listed.
                sh.merge(new PolyOper(probIn, probInfo) { ForceArrange = true }.simplify(false), "Simplify.");
                if (sh.last != "")
                {
                    p = sh.toPolyStr();
                }
                // Compound results are not passed to allZeros, so they end with only the simplify
                // steps.
                if (!p.IsCompound)
                {
                    sh.merge(new SimplePolyOper(p.str, probInfo).allZeros());
                }
            }
            else if (isFunction)
            {
                EquationStr f = new EquationStr(probIn);
                // startPoly makes the simplify steps show the function's left side and relation;
                // the last step is then parsed back as an equation.
                sh.startPoly = f.LeftSide.str + f.Equal;
                sh.merge(new PolyOper(f.RightSide.str, probInfo) { ForceArrange = true }.simplify(false));
                if (sh.last != "") { f = new EquationStr(sh.last); }
                sh.startPoly = "";
                if (!f.RightSide.isCompound)
                {
                    sh.merge(new SimplePolyOper(f.RightSide.str, probInfo) { ForceArrange = true }.allZeros());
                }
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Solve(), "Solve for #y#.");
                PolyStr p = new PolyStr(new EquationStr(sh.lastOrOriginal(probIn)).RightSide.str);

                sh.merge(new PolyOper(p.str, probInfo) { ForceArrange = true }.simplify(false));

                // When simplifying added steps, the right side of the last step replaces p.
                if (sh.last != "") { p = new PolyStr(sh.rightSide()); }
                if (!p.IsCompound)
                {
                    sh.merge(new SimplePolyOper(p.str, probInfo).allZeros());
                }
            }
            return sh;
        }

        /// <summary>
        /// Tries the Rational Roots Test on a simplified, non-compound polynomial. When the test
        /// reports "Can't", another solver is tried; otherwise the polynomial set equal to zero is
        /// also solved unless the last step already reads "No", "Can't" or starts with "x=".
        /// </summary>
        public StepHolder FindRealRootsRrt()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                PolyStr p = new PolyStr(probIn);
                // Expressions without any variable go straight to the "No Roots" message.
                if (p.hasVariable())
                {
                    sh.merge(new PolyOper(probIn, probInfo).simplify(false));
                    if (sh.last != "") { p = sh.toPolyStr(); }
                    if (!p.IsCompound)
                    {
                        sh.merge(new SimplePolyOper(p.str, probInfo).findRealRootsRRT());
                        string graphInput = "y="+probIn;
                        if (sh.last.Contains("Can't"))
                        {
                            // The expression set equal to 0 is solved as an equation, while
                            // probIn keeps the expression as typed.
                            string zeroEq = probIn + "=+0";
                            sh.add(zeroEq, "The Rational Roots Test can't be used to find the roots. Try setting the expression equal to #0# and finding the roots of the equation.");
                            // The zero equation is solved in the polynomial's first listed
                            // variable.
                            sh.merge(new EquationOper(zeroEq, probInfo, p.varList(0)).Solve());
                        }
                        // Checked again after the fallback. When the fallback ended in "No",
                        // "Can't" or an "x=" answer, nothing more is solved; otherwise the
                        // expression equals "+0" is solved in its first variable.
                        if (!sh.last.Contains("No") && !sh.last.Contains("Can't") && !sh.last.StartsWith("x="))
                        {
                            sh.merge(new EquationOper(probIn + "=+0", probInfo, p.getVar(0)).Solve());
                            sh.graphInput = graphInput;
                            
                        }
                    }
                }
                else
                {
                    sh.add("No Roots", "Since the expression has no variables it has no roots.");
                }
            }
            else if (isFunction)
            {
                string ourGraphInput = probIn;
                EquationStr f = new EquationStr(probIn);
                sh.startPoly = f.LeftSide.str + f.Equal;
                StepHolder sh2 = new StepHolder();
                // Simplifying the right side first, with the left side kept as prefix, lets the
                // later checks parse the last step back as a function.
                sh2.merge(new PolyOper(f.RightSide.str, probInfo) { ForceArrange = true }.simplify(false), "Simplify.");
                sh.merge(sh2);
                if (sh.last != "") { f = new EquationStr(sh.last); }
                sh.startPoly = "";
                PolyStr p = new PolyStr(f.RightSide.str);
                if (p.hasVariable())
                {
                    sh.merge(new PolyOper(p.str, probInfo).simplify(false));
                    if (sh.last != "") { p = sh.toPolyStr(); }
                    if (!p.IsCompound)
                    {
                        // The simplified polynomial can still be an equation or function string,
                        // in which case only its right side is tested.
                        if (p.isEquation || p.isFunction())
                        {
                            sh.merge(new SimplePolyOper(new EquationStr(p.str).RightSide.str, probInfo).findRealRootsRRT());
                        }
                        else
                        {
                            sh.merge(new SimplePolyOper(p.str, probInfo).findRealRootsRRT());
                        }
                        if (sh.last.Contains("Can't"))
                        {
                            // When the test reports "Can't", roots are found from the function as
                            // it stood after the first simplify.
                            sh.merge(new FunctionOper(f.str, probInfo).FindRoots());
                        }
                        if (!sh.last.Contains("No") && !sh.last.Contains("Can't") && !sh.last.StartsWith("x="))
                        {
                            // This solve uses the right side of the input as typed, not the
                            // simplified form.
                            sh.merge(new EquationOper(new EquationStr(probIn).RightSide.str + "=+0", probInfo, p.getVar(0)).Solve());
                        }
                    }
                    sh.graphInput = ourGraphInput;
                }
                else
                {
                    sh.add("No Roots", "Since the expression has no variables it has no roots.");
                }
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Solve(), "Solve for #y#.");
                // eqOp is built on the solved form when solving produced steps, so the "Can't"
                // fallback below finds zeros of y in that form.
                EquationOper eqOp = new EquationOper(sh.lastOrOriginal(probIn), probInfo, "y");
                PolyStr p = new PolyStr(new EquationStr(sh.lastOrOriginal(probIn)).RightSide.str);
                sh.merge(new PolyOper(p.str, probInfo) { ForceArrange = true }.simplify(false));
                if (sh.last != "") { p = new PolyStr(sh.rightSide()); }
                if (p.hasVariable())
                {
                    if (!p.IsCompound)
                    {
                        sh.merge(new SimplePolyOper(p.str, probInfo).findRealRootsRRT());
                        string graphInput = probIn;
                        if (sh.last.Contains("Can't"))
                        {
                            sh.merge(eqOp.Zeros());
                        }
                        if (!sh.last.Contains("No") && !sh.last.Contains("Can't") && !sh.last.StartsWith("x="))
                        {
                            sh.merge(new EquationOper(new EquationStr(probIn).RightSide.str + "=+0", probInfo, p.getVar(0)).Solve());
                            sh.graphInput = graphInput;
                        }
                    }
                }
                else
                {
                    sh.add("No Roots", "Since the expression has no variables it has no roots.");
                }
            }
            // This final assignment overrides every graphInput set in the branches above. An
            // expression graphs "y=" plus the expression; the other branches graph "y=" plus the
            // input's right side.
            sh.graphInput = isPoly ? "y=" + probIn : "y="+new EquationStr(probIn).RightSide.str;
            return sh;
        }
        /// <summary>
        /// Gives the largest possible number of real roots. Functions, however, are simplified and
        /// then handed to PossibleRoots on a non-compound right side.
        /// </summary>
        public StepHolder FindMaxRealRoots()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).MaxNumberOfRoots());
            }
            else if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                // Unlike the other methods, the prefix here is the left side plus a literal "=",
                // not the parsed relation.
                sh.startPoly = f.LeftSide.str + "=";
                sh.merge(new PolyOper(f.RightSide.str, probInfo).simplify(false));
                if (sh.last != "") { f = new FunctionStr(sh.last); }
                sh.startPoly = "";
                if (!f.RightSide.isCompound)
                {
                    sh.merge(new SimplePolyOper(f.RightSide.str, probInfo).PossibleRoots());
                }
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Solve(), "Solve for #y#.");
                PolyStr p = new PolyStr(new EquationStr(sh.lastOrOriginal(probIn)).RightSide.str);
                sh.merge(new PolyOper(p.str, probInfo) { ForceArrange = true }.simplify(false));
                if (sh.last != "") { p = sh.toPolyStr(); }
                // Equations are solved for y and simplified, and MaxNumberOfRoots runs on the
                // result whether or not it is compound.
                sh.merge(new PolyOper(p.str, probInfo).MaxNumberOfRoots());
            }
            return sh;
        }
        public StepHolder FindPossibleRealRoots()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                // Expressions go to PossibleRoots as typed, with no simplify step first.
                sh.merge(new SimplePolyOper(probIn, probInfo).PossibleRoots());
            }
            else if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                sh.startPoly = f.LeftSide.str + "=";
                sh.merge(new PolyOper(f.RightSide.str, probInfo).simplify(false));
                if (sh.last != "") { f = new FunctionStr(sh.last); }
                sh.startPoly = "";
                if (!f.RightSide.isCompound)
                {
                    sh.merge(new SimplePolyOper(f.RightSide.str, probInfo).PossibleRoots());
                }
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Solve(), "Solve for #y#.");
                PolyStr p = new PolyStr(new EquationStr(sh.lastOrOriginal(probIn)).RightSide.str);
                sh.merge(new PolyOper(p.str, probInfo) { ForceArrange = true }.simplify(false));
                if (sh.last != "") { p = sh.toPolyStr(); }
                sh.merge(new SimplePolyOper(p.str, probInfo).PossibleRoots());
            }
            return sh;
        }

        /// <summary>
        /// Functions are first rewritten with "y" as their left side, which also changes probIn.
        /// They then share the equation path, where a one-variable equation is solved for v and an
        /// x-y equation is solved for x with y set to zero.
        /// </summary>
        public StepHolder FindRoots(string v)
        {
            StepHolder sh = new StepHolder();
            if (isEquation || isFunction)
            {
                bool isFunc = false;
                if (isFunction)
                {
                    FunctionStr f = new FunctionStr(probIn);
                    // Every occurrence of the text before the first "=" is replaced with "y"; for
                    // example "f(x)=x^2-4" becomes "y=x^2-4".
                    probIn = probIn.Replace(probIn.Split(new char[]{'='})[0],"y");
                    sh.add(new ProbStep {new Explanation("Replace {0} with {1}.",f.FuncName + "(" + f.Var + ")", "y"),new Explanation ("{0}",new EquationStr(probIn).str)});
                    isFunc = true;
                }
                EquationStr eqStr = new EquationStr(probIn);
                // With a single variable, the roots are the solutions for the caller's variable v.
                if (eqStr.varList().Count == 1)
                {
                    EquationOperCore eoc = new EquationOperCore(probIn, probInfo, v,probIn);
                    sh.merge(eoc.Solve(false, false, false, true, false, false));
                    sh.CreateMoreSteps("Find the roots of the polynomial equation #" + eqStr.str + "# by solving for #" + v + "#.");
                }
                else if (eqStr.hasVariable("y") && eqStr.varList().Count == 2)
                {
                    // The equation is solved for y on its own so that its right side can be set
                    // equal to zero.
                    StepHolder sh2 = new EquationOperCore(eqStr.str, probInfo, "y").Solve();
                    string line, graphInput;
                    if (sh2.last != "")
                    {
                        // When solving gave steps, the solved right side is used and the solved
                        // equation is graphed; otherwise the original right side and equation are
                        // used.
                        line = "+0=" + new EquationStr(sh2.last).RightSide.str;
                        graphInput = sh2.last;
                    }
                    else
                    {
                        line = "+0=" + eqStr.RightSide.str;
                        graphInput = eqStr.str;
                    }
                    sh.add(line, "To find the roots of the equation, replace #y# with #0# and solve.");
                    // The zero equation is always solved in "x", even when v names another
                    // variable.
                    sh.merge(new EquationOperCore(line, probInfo, "x").Solve());
                    sh.CreateMoreSteps(isFunc ? new Explanation("Set the function equal to {0} and solve for {1}.", 0, v) : new Explanation("Replace {0} with {1} and solve for {2}.", "y", 0, "x"));
                    string ender = "";
                    // The comma-separated answers become graph points. For example a right side of
                    // "2,-3" gives "(2,0)_(-3,0)", and graphInput becomes the equation, an
                    // underscore, then those points.
                    foreach (string num in sh.rightSide().Split(new char[] { ',' }))
                    {
                        ender += "(" + num + ",0)_";
                    }
                    ender = ender.TrimEnd(new char[] { '_' });
                    sh.graphInput = graphInput + "_" + ender;
                }
                else
                {
                    // Reached when there are more than two variables, or two without y.
                    sh.add("The roots cannot be found for this equation.", "The roots cannot be found for this equation.");
                }
            }
            else if (isPoly)
            {
                // Expressions follow the same y-then-zero path as an x-y equation, starting from
                // "y=" plus the text.
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                EquationStr eqStr = new EquationStr("y=" + probIn);
                StepHolder sh2 = new EquationOperCore( eqStr.str,probInfo,"y").Solve();
                string line, graphInput;
                if (sh2.last != "")
                {
                    line = "+0=" + new EquationStr(sh2.last).RightSide.str;
                    graphInput = sh2.last;
                }
                else
                {
                    line = "+0=" + eqStr.RightSide.str;
                    graphInput = eqStr.str;
                }
                sh.add(line, "To find the roots of the equation, replace #y# with #0# and solve.");
                sh.merge(new EquationOperCore(line, probInfo, "x").Solve());
                sh.CreateMoreSteps("Replace #y# with #0# and solve for #x#.");
                string ender = "";
                foreach(string num in sh.rightSide().Split(new char[]{','}))
                {
                    ender += "(" + num + ",0)_";
                }
                ender = ender.TrimEnd(new char[] {'_'});
                sh.graphInput =  graphInput + "_" + ender;
            }
            return sh;
        }
        public StepHolder FindZerosBounds()
        {
            StepHolder sh = new StepHolder();
            if (isFunction){
                sh.merge(new FunctionOper(probIn, probInfo).findZerosBounds());
            }
            else if(isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                // Equations keep only their right side, written as a function of x.
                sh.add("f(x)=" + eqStr.RightSide.str,"Rewrite the equation as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).findZerosBounds());
            }
            else if(isPoly)
            {
                sh.add("f(x)=" + probIn,"Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).findZerosBounds());
            }
            return sh;
        }
        /// <summary>
        /// Factors the polynomial part of the input and then tries complex factoring of the result.
        /// When plain factoring gives nothing and the degree is above one, complex factoring is
        /// tried directly instead.
        /// </summary>
        public StepHolder FindFactors(string v)
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                // The long flag list configures PolyOper for factoring; the same pattern is
                // repeated in the equation and expression branches.
                StepHolder sh2 = new PolyOper(f.RightSide.str, probInfo, false, false, false, true, false, false, false, false, true, false, false, false, false).factor(true);
                
                // startPoly is set here and not cleared in this method, so later steps merged into
                // sh carry the left side and relation as a prefix.
                sh.startPoly = f.LeftSide + f.Equal;
                
                // Complex factoring of a successful result is appended to the factor steps only
                // when it adds steps, under its own explanation.
                if (!string.IsNullOrEmpty(sh2.last))
                {
                    StepHolder factorComplexSteps = new PolyOper(sh2.last, probInfo).FactorComplex(false);
                    if (factorComplexSteps.Count > 0)
                    {
                        factorComplexSteps.CreateMoreSteps(new Explanation("Factor over the complex numbers."));
                        sh2.merge(factorComplexSteps);
                    }
                }
                else if (new PolyStr(f.RightSide.str).FindDegreeLagrange(f.RightSide.getVar(0),10) > 1)
                {
                    // The explanation mentions complex numbers only when the complex factor form
                    // contains an imaginary part.
                    StepHolder sh3 = new PolyOper(f.RightSide.str, probInfo).FactorComplex(false);
                    sh.merge(sh3, "Factor #" + f.RightSide.str + "#" + (new FactorStr(sh3.last).hasImag() ? " over the complex numbers." : "."));

                }

                // When the direct complex path ran, its steps come before the plain factor steps
                // in the result.
                sh.merge(sh2);
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                if (eqStr.varList().Count == 1)
                {
                    EquationOperCore eoc = new EquationOperCore(probIn, probInfo, v,probIn);
                    sh.merge(eoc.Solve());
                }
                else if (eqStr.hasVariable("y") && eqStr.varList().Count == 2)
                {
                    StepHolder sh2 = new StepHolder();
                    // The equation is solved for y first. Only when that adds steps are they shown
                    // and the solved form used for factoring.
                    sh2.merge(new EquationOperCore(eqStr.str, probInfo, "y").Solve());
                    if (sh2.last != "") { 
                        sh.merge(sh2, "Solve for #y#."); 
                        eqStr = new EquationStr(sh2.last); 
                    }
                    
                    StepHolder sh3 = new PolyOper(eqStr.RightSide.str, probInfo, false, false, false, true, false, false, false, false, true, false, false, false, false).factor(false);
                    
                    
                    // Set after the solve steps are merged, so only the factoring steps get the
                    // left side prefix.
                    sh.startPoly = eqStr.LeftSide + eqStr.Equal;

                    if (!string.IsNullOrEmpty(sh3.last))
                    {
                        StepHolder factorComplexSteps = new PolyOper(sh3.last, probInfo).FactorComplex(false);
                        if(factorComplexSteps.Count > 0)
                        {
                            factorComplexSteps.CreateMoreSteps(new Explanation("Factor over the complex numbers."));
                            sh3.merge(factorComplexSteps);
                        }
                    }
                    else if (new PolyStr(eqStr.RightSide.str).FindDegreeLagrange(eqStr.RightSide.getVar(0),10) > 1)
                    {
                        sh.merge(new PolyOper(eqStr.RightSide.str, probInfo).FactorComplex(false), "Factor #" + eqStr.RightSide.str + "# over the complex numbers.");
                    }

                    sh.merge(sh3);
                }
            }
            else if (isPoly)
            {
                PolyStr p = new PolyStr(probIn);
                // An expression is factored as typed, with the same flags as the function branch.
                StepHolder sh2 = new PolyOper(p.str, probInfo, false, false, false, true, false, false, false, false, true, false, false, false, false).factor(false);

                if (sh2.last != "")
                {
                    if (!string.IsNullOrEmpty(sh2.last))
                    {
                        StepHolder factorComplexSteps = new PolyOper(sh2.last, probInfo).FactorComplex(false);
                        if (factorComplexSteps.Count > 0)
                        {
                            factorComplexSteps.CreateMoreSteps(new Explanation("Factor over the complex numbers."));
                            sh2.merge(factorComplexSteps);
                        }
                    }
                }
                else if (new PolyStr(p.str).FindDegreeLagrange(p.getVar(0),10) > 1)
                {
                   sh.merge(new PolyOper(p.str, probInfo).FactorComplex(false), "Factor #" + p.str + "# over the complex numbers.");
                }
                sh.merge(sh2);
            }
            // Factor results are never graphed; graph input is cleared for every branch.
            sh.graphInput = "";
            return sh;
        }
        
        /// <summary>
        /// The expression check comes first; equations are handled in "x".
        /// </summary>
        public StepHolder FindHorizontalTangentLine()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new CompoundPolyOper(probIn, probInfo).findHorizontalTanLine());
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findHorizontalTanLine());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"x").FindHorizontalTanLine());
            }
            return sh;
        }
        /// <summary>
        /// Every input type is turned into an equation in x and y, and asymptotes are then found in
        /// "y". When the input matched no type, an empty equation is passed on.
        /// </summary>
        public StepHolder FindAsymptotes()
        {
            StepHolder sh2 = new StepHolder();
            string convEq = "";
            if (isFunction)
            {
                // The function is converted and then rebuilt as "y=" plus its right side, whatever
                // left side the converter gave.
                convEq = new FunctionOper(probIn, probInfo).ConvertFuncTo_F_Of_XFunc(probIn);
                convEq = "y=" + new EquationStr(convEq).RightSide.str;
            }
            else if (isEquation)
            {
                convEq = new EquationOper(probIn, probInfo, "").ConvertEqToXYEq(probIn);
            }
            else if (isPoly)
            {
                // For an expression, the converted text is prefixed with "y=".
                convEq = "y="+new EquationOper(probIn, probInfo, "").ConvertEqToXYEq(probIn);
            }

            sh2.merge(new EquationOper(convEq, probInfo, "y").Asymptotes());
            return sh2;
        }
        /// <summary>
        /// Absolute value inputs with a variable inside the bars take their own path and return
        /// early. Other inputs are simplified with ordered terms or rearranged by the equation
        /// core, with circles, ellipses and hyperbolas routed to conic setup.
        /// </summary>
        public StepHolder StandardForm()
        {
            StepHolder sh = new StepHolder();
            string stS = "";
            if (new PolyStr(probIn).hasABS && new PolyStr(probIn).hasVarInABS())
            {
                if (isPoly)
                {
                    sh.merge(new AbsEquationOper("y="+probIn,probInfo).FindAbsStandardForm());
                }
                else if (isEquation)
                {
                    if (new PolyStr(probIn).variableNoConstantsCount == 1)
                    {
                        string tmpStr = probIn;
                        // A one-variable absolute value equation is set equal to zero and becomes
                        // "y=" plus the side that is not zero, with both "=0" and "=+0" removed.
                        // For example a result "A=0" becomes "y=A". probIn keeps this rewrite.
                        string setEqZero = new EquationOper(probIn, probInfo, new EquationStr(probIn).getVarNoConstants(0)).SetEqualToZero().last;
                        probIn = "y=" + setEqZero.Replace("=0", "").Replace("=+0","");

                        sh.add(probIn, "Rewrite #" + tmpStr + "# as #" + probIn + "#.");
                    }
                    sh.merge(new AbsEquationOper(probIn, probInfo).FindAbsStandardForm());
                }
                else if (isFunction)
                {
                    sh.merge(new AbsEquationOper("y=" + new EquationStr(probIn).RightSide.str, probInfo).FindAbsStandardForm());
                }
                // Returns here for absolute value inputs, so none of the branches below run for
                // them.
                return sh;
            }
            
            else if (isPoly)
            {
                PolyStr p = new PolyStr(probIn);
                if (!p.IsLinear)
                {
                    // For non-linear expressions, a template step showing the general quadratic
                    // pattern is added before simplifying.
                    sh.add("ax^2^+bx+c", "To write a polynomial in standard form, simplify and then arrange the terms in descending order.");
                }
                PolyOper polyOp = new PolyOper(probIn, probInfo) { ForceArrange = true };
                sh.merge(polyOp.simplify(false));
                if (sh.last != "")
                {
                    stS = sh.last;
                }
                else
                {
                    stS = probIn;
                }
                // If simplifying added no steps, sh.last is still the template step, so the
                // expression as typed is used in its place.
                if (stS == "ax^2^+bx+c") stS = probIn;

                //i didn't want to change the order of the terms when polystr parses polynomials to make things easier for the solver, priortizing the rest of the code that relies on it
                //(it also would need to get changed in the solver in so many places it would be too time consuming). Checking if it's linear is my solution
                if(!p.IsLinear)
                    sh.add(stS, "The standard form is #" + stS + "#.");
                else
                    sh.add(stS, "To write a linear expression in standard form, rearrange the terms in alphabetical order.");
            }
            else if (isEquation)
            {
                // Circles, ellipses and hyperbolas are sent to conic setup and the method returns;
                // other conics and non-conics fall through to the equation core.
                if (new ConicStr(probIn).IsConic)
                {
                    if (new ConicStr(probIn).IsHyper || new ConicStr(probIn).IsEllipse || new ConicStr(probIn).IsCircle)
                    {
                        sh.merge(new ConicOper(probIn, probInfo).SetupConic(false, false, true,false));
                        return sh;
                    }
                }
                EquationOperCore eoc = new EquationOperCore(probIn,probInfo,"") { ForceArrange = true };
                sh.merge(eoc.StandardForm());
            }
            else if (isFunction)
            {
                // Only the literal "f(x)=" is rewritten to "y="; functions with another name or
                // variable reach the core unchanged.
                EquationOperCore eoc = new EquationOperCore(probIn.Replace("f(x)=","y="),probInfo,"") { ForceArrange = true };
                sh.merge(eoc.StandardForm());
            }
            
            return sh;
        }
        /// <summary>
        /// Finds amplitude, period and phase shift of the trig right side after cleaning it. The
        /// function, equation and expression branches differ only in their guards, the simplify
        /// explanation and the graph text.
        /// </summary>
        public StepHolder AmplitudePeriodPhaseShift()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                EquationStr eqStr = new EquationStr(probIn);
                StepHolder sh2 = new StepHolder();
                // Functions are handled only when their right side holds a trig term; otherwise no
                // steps are added.
                if (eqStr.RightSide.hasTrig)
                {
                    // The prefix makes the clean steps show the full function; the cleaned last
                    // step is then parsed back as an equation.
                    sh2.startPoly = eqStr.LeftSide.str + eqStr.Equal;
                    sh2.merge(new PolyOper(eqStr.RightSide.str, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).clean(false));
                    sh2.startPoly = "";
                    if (sh2.last != "")
                    {
                        eqStr = new EquationStr(sh2.last);
                    }
                    sh.merge(new TrigTermOper(eqStr.RightSide.str, probInfo, false, false).findPeriodPhaseAmplitude(false));
                    sh.graphInput = sh.getGraphInput(eqStr.str);
                }
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                StepHolder sh2 = new StepHolder();
                // Equations are handled only when y is on the left side and absent from the trig
                // right side.
                if (eqStr.RightSide.hasTrig && !eqStr.RightSide.hasVariable("y") && eqStr.LeftSide.hasVariable("y"))
                {
                    sh2.startPoly = eqStr.LeftSide.str + eqStr.Equal;
                    sh2.merge(new PolyOper(eqStr.RightSide.str, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).clean(false),"Simplify the expression #"+eqStr+"#.");
                    sh2.startPoly = "";
                    if (sh2.last != "")
                    {
                        eqStr = new EquationStr(sh2.last);
                    }
                    sh.merge(new TrigTermOper(eqStr.RightSide.str, probInfo, false, false).findPeriodPhaseAmplitude(false));
                    // Each backtick in the graph text is replaced by the value of Math.PI in
                    // parentheses, such as "(3.14159265358979)". The function branch above does
                    // not do this.
                    sh.graphInput = sh.getGraphInput(eqStr.str.Replace("`", "(" + Math.PI + ")"));
                }
            }
            else
            {
                // Any input that is neither a function nor an equation is treated as an expression
                // and wrapped as "y=" plus the text.
                EquationStr eqStr = new EquationStr("y="+probIn);
                StepHolder sh2 = new StepHolder();
                if (eqStr.RightSide.hasTrig && !eqStr.RightSide.hasVariable("y") && eqStr.LeftSide.hasVariable("y"))
                {
                    sh2.startPoly = eqStr.LeftSide.str + eqStr.Equal;
                    sh2.merge(new PolyOper(eqStr.RightSide.str, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).clean(false));
                    sh2.startPoly = "";
                    if (sh2.last != "")
                    {
                        eqStr = new EquationStr(sh2.last);
                    }
                    sh.merge(new TrigTermOper(eqStr.RightSide.str, probInfo, false, false).findPeriodPhaseAmplitude(false));
                    sh.graphInput = sh.getGraphInput(eqStr.str.Replace("`","(" + Math.PI + ")"));
                }
            }
            return sh;
        }
        /// <summary>
        /// Expressions are checked first. Equations are handled in "y" with the input as reference
        /// text.
        /// </summary>
        public StepHolder AbsoluteValueVertex()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.merge(new AbsSimplePolyOper(probIn, probInfo).FindAbsVertex()); 
            }
            else if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findABSVertex());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y",probIn).FindAbsVertex());
            }
            return sh;
        }

        /// <summary>
        /// Only functions and equations are handled; other inputs give an empty holder. The true
        /// flag is the difference from Inverse.
        /// </summary>
        public StepHolder InverseFunction()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).Inverse(true, false));
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Inverse(true));
            }
            return sh;
        }

        /// <summary>
        /// Same as InverseFunction but passes false for the first flag. Any input that is neither a
        /// function nor an equation is wrapped as "y=" plus the text.
        /// </summary>
        public StepHolder Inverse()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                // When the input parses as a system of two equations, only the first one is
                // inverted.
                if (new EquationSystemStr(probIn).equationcount == 2)
                {
                    sh.merge(new FunctionOper(new EquationSystemStr(probIn).get_equation(0).str,probInfo).Inverse(false, false));
                }
                else
                {
                    sh.merge(new FunctionOper(probIn, probInfo).Inverse(false, false));
                }
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").Inverse(false));
            }
            else
            {
                // probIn itself is rewritten here, so later calls on this instance see the "y="
                // form.
                probIn = "y=" + probIn;
                sh.merge(new EquationOper(probIn, probInfo, "y").Inverse(false));
            }
            return sh;
        }

        public StepHolder QuadraticMaxMin()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).MinMaxOfQuadratic());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y").MinMaxOfQuadratic());
            }
            else if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo).MinMaxOfQuadratic());
            }
            return sh;
        }
        /// <summary>
        /// Builds the integral as a tagged string that IntegralOper evaluates. Equations and
        /// inequalities are not handled.
        /// </summary>
        public StepHolder Integral()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                // For example "f(x)=2x" gives "+<A>+integral,2x,x<a>".
                string str = "+<A>+integral," + f.RightSide.str + "," + f.Var + "<a>";
                sh.merge(new IntegralOper(str, probInfo, false).Evaluate());
            }
            else if (isPoly)
            {
                // The integration variable is the expression's first non-constant variable, or "x"
                // when it has none. For example "5" gives "+<A>+integral,5,x<a>".
                string var = new PolyStr(probIn).hasVariableNoConst ? new PolyStr(probIn).getVarNoConstants(0) : "x";
                string str = "+<A>+integral," + probIn + "," + var + "<a>";
                sh.merge(new IntegralOper(str, probInfo, false).Evaluate());
            }
            return sh;
        }
        /// <summary>
        /// Functions and equations go to their own intercept finders; expressions are wrapped as
        /// "y=" plus the text first.
        /// </summary>
        public StepHolder FindXYInts()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).findIntercepts());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo,"").FindIntercept());
            }
            else if(isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y=" + probIn, probInfo, "y").FindIntercept());
            }
            return sh;
        }
        /// <summary>
        /// Only functions, using their right side, and expressions get a degree; other inputs
        /// return an empty holder.
        /// </summary>
        public StepHolder FindDegree()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                PolyOper polyOper = new PolyOper(new FunctionStr(probIn).RightSide.str, probInfo, false, false, false, false, true, false, false, false, true, false, false, false, false);
                sh.merge(polyOper.findDegree(""));
            }
            else if (isPoly)
            {
                sh.merge(new PolyOper(probIn, probInfo, false, false, false, false, true, false, false, false, true, false, false, false, false).findDegree(""));
            }
            return sh;
        }
        /// <summary>
        /// Equations and wrapped expressions are read in slope-intercept terms in "y".
        /// </summary>
        public StepHolder FindSlopeAndYInt()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).Slope());
            }
            else if (isEquation)
            {
                sh.merge(new LinearEquationOper(probIn, probInfo, "y").FindSlopeYIntercept("",false,true,false,""));
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new LinearEquationOper("y=" + probIn, probInfo, "y").FindSlopeYIntercept("", false, true, false, ""));
            }
            return sh;
        }
        /// <summary>
        /// Equations and expressions are rewritten as a function of x before the extremum search.
        /// </summary>
        public StepHolder LocalMinMax()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).minMaxFunc());
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                sh.add("f(x)="+eqStr.RightSide.str,"Rewrite the equation as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).minMaxFunc());
            }
            else if (isPoly)
            {
                sh.add("f(x)=" + probIn, "Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).minMaxFunc());
            }
            return sh;
        }
        /// <summary>
        /// Only functions and expressions are handled; an expression is first written as a function
        /// of x.
        /// </summary>
        public StepHolder AntiDerivative()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).antiDerivative());
            }
            else if (isPoly)
            {
                sh.add("f(x)=" + probIn, "Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).antiDerivative());
            }
            return sh;
        }
        /// <summary>
        /// Bounds are found only for a non-compound right side; compound inputs end after the
        /// solving or simplifying steps.
        /// </summary>
        public StepHolder UpperLowerBounds()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).Solve());
                // The solved function is used when solving added steps; otherwise the input as
                // typed.
                FunctionStr funcStr = sh.last != "" ? new FunctionStr(sh.last) : new FunctionStr(probIn);
                if (!funcStr.RightSide.isCompound)
                {
                    sh.merge(new SimplePolyOper(funcStr.RightSide.str, probInfo).bounds());
                }
            }
            else if (isEquation)
            {
                StepHolder sh2 = new StepHolder();
                sh2.merge(new EquationOper(probIn, probInfo, "y").Solve(), "Simplify.");
                sh.merge(sh2);
                EquationStr eqStr = sh.last != "" ? new EquationStr(sh.last) : new EquationStr(probIn);
                if (!eqStr.RightSide.isCompound)
                {
                    sh.merge(new SimplePolyOper(eqStr.RightSide.str, probInfo).bounds());
                }
            }
            else if (isPoly)
            {
                sh.merge(new PolyOper(probIn,probInfo).simplify(false));
                // The simplified expression is used when there is one; otherwise the expression as
                // typed.
                sh.merge(new SimplePolyOper(sh.lastOrOriginal(probIn), probInfo).bounds());
            }
            return sh;
        }
        /// <summary>
        /// Functions and equations both go to FunctionOper unchanged; expressions are wrapped as
        /// "y=" plus the text.
        /// </summary>
        public StepHolder SolutionsLinear()
        {
            StepHolder sh = new StepHolder();
            if (isFunction || isEquation)
            {
                sh.merge(new FunctionOper(probIn, probInfo).listSolutionsLinear());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Rewrite the polynomial as an equation.");
                sh.merge(new FunctionOper(sh.last, probInfo).listSolutionsLinear());
            }
            return sh;
        }
        /// <summary>
        /// Functions are rewritten as "y=" plus their right side. The rewritten text is both the
        /// working equation and the reference input.
        /// </summary>
        public StepHolder QuadraticConstantOfVariation()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                FunctionStr f = new FunctionStr(probIn);
                sh.add("y="+f.RightSide.str, "Rewrite the function as an #xy# equation.");
                sh.merge(new EquationOper(sh.last, probInfo, "y",sh.last).FindxyConstantOfVariationQuadratic());
            }
            else if (isEquation)
            {
                sh.merge(new EquationOper(probIn, probInfo, "y",probIn).FindxyConstantOfVariationQuadratic());
            }
            else if (isPoly)
            {
                sh.add("y=" + probIn, "Write the polynomial as an equation.");
                sh.merge(new EquationOper("y="+probIn, probInfo,"y","y="+probIn).FindxyConstantOfVariationQuadratic());
            }
            return sh;
        }
        /// <summary>
        /// Equations and expressions are rewritten as a function of x before the parity test.
        /// </summary>
        public StepHolder OddEvenNeither()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).OddEvenNeither());
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                sh.add("f(x)=" + eqStr.RightSide.str, "Rewrite the equation as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).OddEvenNeither());
            }
            else if(isPoly)
            {
                sh.add("f(x)=" + probIn, "Write the polynomial as a function of #x#.");
                sh.merge(new FunctionOper(sh.last, probInfo).OddEvenNeither());
            }
            return sh;
        }
        /// <summary>
        /// For equations and expressions the domain is found and then stated as the set where the
        /// input is continuous. Functions are left entirely to FunctionOper.
        /// </summary>
        public StepHolder CheckContinuity()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                sh.merge(new FunctionOper(probIn, probInfo).CheckContinuity());
            }
            else if (isEquation)
            {
                EquationStr eqStr = new EquationStr(probIn);
                // Picks the domain variable the same way as FindDomain: the first of two
                // non-constant variables that is not "y".
                if (eqStr.variableNoConstantsCount == 2)
                {
                    string varX = eqStr.varListNoConstants(0);
                    if (varX == "y")
                    {
                        varX = eqStr.varListNoConstants(1);
                    }
                    sh.merge(new EquationOper(probIn, probInfo, varX).Domain(false));

                }
                else if (eqStr.variableNoConstantsCount == 1)
                {
                    EquationOper eqOp = new EquationOper(probIn, probInfo, eqStr.getVarNoConstants(0));
                    sh.merge(eqOp.SetEqualToZero(false, true));
                    sh.merge(eqOp.Domain(false));
                }
                // The allRealNumbers flag set by the domain steps chooses the message; otherwise
                // the last step's domain text is quoted as the interval of continuity.
                if (sh.allRealNumbers)
                {
                    sh.add(eqStr.str + " is continuous over all real numbers", "The domain for #" + eqStr.str + "# is all real numbers, which means that #" + eqStr.str + "# is continuous over all the real numbers.");
                }
                else
                {
                    sh.add(eqStr.str + " is continuous over #" + sh.last + "#", "The domain for #" + eqStr.str + "# is #" + sh.last + "#, which means that #" + eqStr.str + "# is continuous over the domain only and not over all the real numbers.");
                }
                sh.graphInput = eqStr.str;
            }
            else if (isPoly)
            {
                // An expression's domain is found directly, without writing it as an equation.
                sh.merge(new CompoundPolyOper(probIn, probInfo).findDomain());
                if (sh.allRealNumbers)
                {
                    sh.add("Continuous", "The domain for #" + probIn + "# is all real numbers, which means that #" + probIn + "# is continuous over all the real numbers.");
                }
                else
                {
                    // This message expects the last domain step to have at least two '|'-separated
                    // parts. The second part, stripped of "<z><n>", is read as an equation whose
                    // right side is the point where the expression is undefined.
                    sh.add("Not continuous", "The domain for #" + probIn + "# is #" + sh.last.Replace("<N><Z>", ",<N><Z>") + "#, which means that #" + probIn + "# is undefined at #" + new ExprStr(probIn).getVar(0) + "=" + new EquationStr(sh.last.Split(new char[] { '|' })[1].Replace("<z><n>", "")).RightSide.str + "#.");
                }
                sh.graphInput = "y=" + probIn;
            }
            return sh;
        }

        /// <summary>
        /// Turns any input into a "y=" equation before finding the constant of variation.
        /// </summary>
        public StepHolder constantOfVariation()
        {
            StepHolder sh = new StepHolder();
            if (isFunction)
            {
                // Only the literal "f(x)" is replaced with "y".
                probIn = probIn.Replace("f(x)","y");
            }
            // This check runs on the text as just rewritten, since both properties parse probIn
            // again.
            if (!isFunction && !isEquation)
            {
                probIn = "y="+probIn;
            }
            sh.merge(new EquationOper(probIn, probInfo, "y",probIn).FindxyConstantOfVariationQuadratic());
            return sh;
        }

        /// <summary>
        /// Expects probIn to hold a system made of the curve and a point condition. The curve is
        /// turned into a function of x, and the tangent line, normal line or linearization is then
        /// found at that point.
        /// </summary>
        public StepHolder findTangentLineconvertAllToFuncs(bool normalLine, bool linearization)
        {
            StepHolder sh = new StepHolder();

            string LeftSide = "";
            EquationStr ptStr = new EquationSystemStr(probIn).get_equation(0);

            // When the first equation is just a letter set equal to a number, such as "x=2" or
            // "-a=+1.5", it is taken as the point and the second equation as the curve. "y=2x"
            // does not match and stays the curve.
            if (new Regex("^[-+]?[a-z]=[-+]*[0-9.]+$").IsMatch(ptStr.str))
                ptStr = new EquationSystemStr(probIn).get_equation(1);

            if (ptStr.isFunction()) 
            {
                // A curve already written as a function is passed on with the whole system.
                sh.merge(new FunctionOper(probIn, probInfo).LinearizationAtATangentLineAndNormalLine(normalLine, linearization, ptStr.str)); 
            }
            else if (ptStr.isEquation)
            {
                StepHolder solveSteps = new StepHolder();
                solveSteps.merge(new EquationOper(ptStr.str, probInfo, "y").Solve(), "Solve for #y#.");
                // When solving for y gives several comma-separated answers, only the first is
                // kept; for example "y=3,-3" becomes "y=3".
                if (new EquationStr(solveSteps.last).RightSide.str.Contains(","))
                    LeftSide = new EquationStr(solveSteps.last).LeftSide.str + "=" + new EquationStr(solveSteps.last).RightSide.str.Split(',')[0];
                else
                    LeftSide = solveSteps.last;
                sh.merge(solveSteps);
                if (sh.last != "")
                {
                    // The curve is swapped for its solved form in the system, and that form is
                    // then rewritten as "f(x)=" plus its right side.
                    probIn = probIn.Replace(ptStr.str, LeftSide);
                    // The original curve text goes along as the third argument, not the solved
                    // form.
                    sh.merge(new FunctionOper(probIn.Replace(LeftSide, "f(x)=" + new EquationStr(LeftSide).RightSide.str), probInfo).LinearizationAtATangentLineAndNormalLine(normalLine, linearization, ptStr.str));
                }
                else
                    sh.merge(new FunctionOper(probIn.Replace(ptStr.str, "f(x)=" + ptStr.RightSide.str), probInfo).LinearizationAtATangentLineAndNormalLine(normalLine, linearization, ptStr.str));
            }
			else
				sh.merge(new FunctionOper("f(x)=" + probIn, probInfo).LinearizationAtATangentLineAndNormalLine(normalLine, linearization, ptStr.str));

            return sh;
        }

        /// <summary>
        /// The three type checks are separate if statements, so each one that holds adds its own
        /// rewrite and conic steps.
        /// </summary>
        public StepHolder IdentifyConic()
        {
            StepHolder sh = new StepHolder();
            if (isPoly)
            {
                sh.add(new EquationOper("y=" + probIn, probInfo, "").ConvertEqToXYEq(probIn), "Rewrite the equation in term of #x# and #y#.");
                sh.merge(new ConicOper("y=" + sh.lastOrOriginal(probIn), probInfo).IdentifyConic());
            }
            if (isFunction)
            {
                sh.add(new EquationOper("y="+new FunctionStr(probIn).RightSide.str, probInfo, "").ConvertEqToXYEq("y=" + new FunctionStr(probIn).RightSide.str), "Rewrite the equation in term of #x# and #y#.");
                sh.merge(new ConicOper("y=" + new FunctionStr(sh.lastOrOriginal(probIn)).RightSide.str, probInfo).IdentifyConic());
            }
            if (isEquation)
            {
                // The equation branch reads the input through FunctionStr to build a "y=" form,
                // but passes the original input to the converter.
                sh.add(new EquationOper("y=" + new FunctionStr(probIn).RightSide.str, probInfo, "").ConvertEqToXYEq(probIn), "Rewrite the equation in term of #x# and #y#.");
                sh.merge(new ConicOper(sh.lastOrOriginal(probIn), probInfo).IdentifyConic());
            }
            return sh;
        }

        /// <summary>
        /// Rewrites each input type as a polynomial equal to zero and then finds its discriminant
        /// in the first variable. probIn is overwritten with that form.
        /// </summary>
        public StepHolder disQuadratic()
        {
            StepHolder sh = new StepHolder();

            // An expression becomes "expression=0".
            if (isPoly)
                probIn = probIn + "=0";
            else if (isEquation && probIn.Contains("y"))
            {
                EquationOper foundEqOper = new EquationOper(probIn, probInfo, "y");
                sh.merge(foundEqOper.Solve(), "Solve the equation for #y#.");
                EquationStr foundEq = new EquationStr(sh.lastOrOriginal(probIn));
                // An equation containing "y" is solved for y, and its right side is then set
                // against zero with the solved relation. For example "y=x^2+1" becomes "x^2+1=0".
                // Equations without "y" are passed on unchanged.
                probIn = foundEq.RightSide.str + foundEq.Equal + "0";
            }
            else if (isFunction)
                probIn = new FunctionStr(probIn).RightSide.str + "=0";

            // The discriminant is taken in the first variable ExprStr finds in the rewritten text.
            sh.merge(new QuadraticEquationOper(probIn, probInfo,new ExprStr(probIn).getVar(0)).Discriminant());

            return sh;
        }
    }
}
