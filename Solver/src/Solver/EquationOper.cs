/*
 * Rewrites, checks and analyses the equation held in CEqTxt (inherited from EquationOperCore) and
 * records each stage as a StepHolder for display. Operations covered are conversion between
 * exponential and logarithmic forms, checking numeric statements, sampling points, naming a parent
 * function, graphical solving, direct variation with x^2^ and a few calculus helpers. Each public
 * method builds a new StepHolder, merges in steps produced by other operators, and usually reads
 * the previous result back through last or lastOrOriginal. Several methods reassign CEqTxt partway
 * through, so later reads in the same call, and later calls on the same instance, see the
 * rewritten equation.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Solver.General;
using Solver.Core;
using Irony.Parsing;
using Solver.Equations;
using Solver.Points;
using Solver.Equations.Systems;
using Solver.Solver2.Explanations;
using SolverParser = Solver2.Parser.SolverParser;
using Node = Solver2.Node;
using Log = Solver2.Operators.BinaryOperators.Log;
using Exponentiation = Solver2.Operators.BinaryOperators.Exponentiation;
using Multiplication = Solver2.Operators.BinaryOperators.Multiplication;
using Solver.Solver2.LiteralNodes;
using Solver.Input;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver
{
    partial class EquationOper : EquationOperCore
    {

        readonly ArrayList horizAsymp = new ArrayList();

        /// <summary>
        /// Passes every argument unchanged to the EquationOperCore constructor, so all solving
        /// options are handled by the base class.
        /// </summary>
        public EquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, bool isolateOnly, bool noTrigPeriod, bool multiplicity = false, bool noMinimizeTrig = false, bool onlyOneTrig = false, bool noRational = false) : base(eqToSolve, pInfo, varToSolveFor, isolateOnly, noTrigPeriod, multiplicity, noMinimizeTrig, onlyOneTrig, noRational) { }

        /// <summary>
        /// An empty varToSolveFor is passed through as is, and the base class decides how to treat
        /// it.
        /// </summary>
        public EquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor = "")
            : base(eqToSolve, pInfo, varToSolveFor) { }

        /// <summary>
        /// Forwards origEq to the base class alongside the working equation text.
        /// </summary>
        public EquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, string origEq)
            : base(eqToSolve, pInfo, varToSolveFor, origEq) { }

        /// <summary>
        /// Produces one step that rewrites an exponential equation base^power = value as
        /// log[base](value) = power. First it finds the base and the exponent on the left side,
        /// then builds Irony-parsed nodes for both. It returns an empty StepHolder when no base is
        /// found on a simple left side.
        /// </summary>
        public StepHolder ConvertToLog()
        {
            StepHolder sH = new StepHolder();

            // Swaps the sides so the exponential is on the left. Because CEqTxt itself is
            // replaced, the instance keeps the swapped equation after this method returns.
            if (CEqTxt.RightSide.hasExponent())
            {
                CEqTxt = new EquationStr(CEqTxt.RightSide.str + "=" + CEqTxt.LeftSide.str);
            }
            if (!CEqTxt.LeftSide.isCompound)
            {

                // Candidate base and power are tried in a fixed order. The first match wins: a
                // numeric value with an exponent (or a plain number), then a constant with an
                // exponent, then a denominator with an exponent, then the first variable whose
                // power is not one.
                ExprStr left = new ExprStr(CEqTxt.LeftSide.str);
                string power = "";
                string varna = "";
                if (left.numerator.valu.hasExp() || left.isJustNumber)
                {
                    // A bare number is treated as having exponent 1. For example, a left side of 5
                    // gives base 5 and power 1.
                    if (left.numerator.valu.isJustNumber)
                        power = "1";
                    else
                        power = left.numerator.valu.power().str;
                    varna = left.numerator.valu.numOnly();

                }
                else if (left.numerator.constant.hasExp)
                {
                    // Only the first constant in the numerator's constant list is used as the
                    // base.
                    power = left.numerator.constant.getPower(left.numerator.constantList(0), 1).str;
                    varna = left.numerator.constant.constantList(0);
                }
                else if (left.denominator.valu.hasExp())
                {
                    power = left.denominator.valu.power().str;
                    // The base is written as numerator number over denominator number, while the
                    // power comes from the denominator's value.
                    varna = left.numerator.valu.numOnly() + "/" + left.denominator.valu.numOnly();
                }
                else
                {
                    // Walks the numerator's variable letters one character at a time and stops at
                    // the first one raised to a power other than one.
                    string otherVars = left.numerator.vars;
                    for (int k = 0; k < otherVars.Length; k++)
                    {
                        string otherVar = Convert.ToString(otherVars[k]);
                        if (left.numerator.getPower(otherVar, 1).isNotOne)
                        {
                            power = left.numerator.getPower(otherVar, 1).str;
                            varna = otherVar;
                            break;
                        }
                    }
                }
                // varna stays empty when none of the four cases matched, and then no step is
                // added.
                if (varna != "")
                {
                    Node baseNode = SolverParser.MakeNode(varna);
                    Node valueNode = SolverParser.MakeNode(CEqTxt.RightSide.str);
                    Node powerNode = SolverParser.MakeNode(power);
                    // The node tree is Equality(Log(base, value), power), that is log[base](value)
                    // = power.
                    Equality answerNode =
                        new Equality(
                            new Log(baseNode, valueNode),
                        powerNode);

                    // The first explanation fills {0}, {1} and {2} with the parenthesised base,
                    // value and power. The second shows the finished equation.
                    sH.Add(new ProbStep
                    {
                        new Explanation(
                            "Convert the exponential equation to " +
                            "a logarithmic equation using the logarithm " +
                            "base {0} of the right side {1} equals the exponent {2}.",
                            new ParenthesesLiteral(baseNode),
                            new ParenthesesLiteral(valueNode),
                            new ParenthesesLiteral(powerNode)),
                        new Explanation("{0}", answerNode)
                    });

                }


            }
            else
            {

                // Path for a compound left side such as a parenthesised expression raised to a
                // power.
                CompoundPolyStr leftSide = new CompoundPolyStr(CEqTxt.LeftSide.str);
                string power = "";
                string answer = "";
                //(sec(2x))^x
                // (sec(2x))^x
                //(2^x+5^x)^x

                CompoundFactorStr lhe = leftSide.getExpr(0).numerator;
                // Only a single term whose leading coefficient is one and which carries an
                // exponent is split into base and power.
                if ((leftSide.numberOfTerms == 1) && (lhe.hasExponent()) && (lhe.frontTerm.isOne))
                {
                    // getting the exponent and front term
                    FactorStr powerfac = lhe.getFactor(0);
                    // The base is the factor's parenthesised contents with any leading plus
                    // removed. The power is that factor's exponent.
                    answer = powerfac.insideParen.replaceFrontPlus();
                    power = powerfac.power.str;
                }

                //need to turn them into nodes 
                Node baseNode = SolverParser.MakeNode(answer);
                Node valueNode = SolverParser.MakeNode(CEqTxt.RightSide.str);
                Node powerNode = SolverParser.MakeNode(power);
                Equality answerNode =
                    new Equality(
                        new Log(baseNode, valueNode),
                    powerNode);

                // Emits the same two-part explanation as the simple-left-side branch.
                sH.Add(new ProbStep
                {
                        new Explanation(
                            "Convert the exponential equation to " +
                            "a logarithmic equation using the logarithm " +
                            "base {0} of the right side {1} equals the exponent {2}.",
                            new ParenthesesLiteral(baseNode),
                            new ParenthesesLiteral(valueNode),
                            new ParenthesesLiteral(powerNode)),
                        new Explanation("{0}", answerNode)
                    });



            }
            return sH;
        }

        /// <summary>
        /// Rewrites log[b](x) = y as b^y^=x. It first rejects variable-free equations that evaluate
        /// to no solution, then removes any coefficient in front of the log. Finally it splits the
        /// log term into base and argument and substitutes them into the exponential pattern.
        /// </summary>
        public StepHolder ConvertToExp()
        {
            StepHolder sH = new StepHolder();
            string stringStep = "";
            string b = "";
            string x = "";
            // Because of the && short-circuit, DetermineIfTrue runs only when the equation has no
            // variable. It runs on a fresh instance, so this check leaves CEqTxt untouched.
            if (!CEqTxt.hasVariable() && new EquationOper(CEqTxt.str, ProbInfo, "x").DetermineIfTrue().noSolution)
            {
                sH.add("Invalid logarithmic equation", "This cannot be converted to exponential form because the logarithmic equation given is not valid.", "", "", false, false, false, false);
                return sH;
            }
            if (CEqTxt.LeftSide.hasLog)
            {
                CompoundFactorStr left = new CompoundFactorStr(CEqTxt.LeftSide.str);
                // A front term of "" or "+1" means the log already stands alone and nothing needs
                // removing.
                if (left.frontTerm.str != "" && left.frontTerm.str != "+1") //check for leading coeff
                {
                    if (left.frontTerm.str == "-")
                    {
                        // The other side is negated by simplifying "-(...)" as a polynomial.
                        string newRight = new PolyOper("-(" + CEqTxt.RightSide.str + ")", ProbInfo).simplify(false).last;
                        sH.add(left.allFactors() + "=" + newRight, "Multiply both sides by #-1# to remove the negative sign in front of the logarithm.", "", "", false, false, false, false);
                    }
                    else
                    {
                        // lastOrOriginal falls back to the unsimplified quotient when simplify
                        // yields no step. For example, 2log(x)=6 first records log(x)/2=6/2 and
                        // then log(x)=3.
                        string newRight = new PolyOper(CEqTxt.RightSide.str + "/" + left.frontTerm.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str + "/" + left.frontTerm.str);
                        sH.add(left.str + "/" + left.frontTerm.str + "=" + CEqTxt.RightSide.str + "/" + left.frontTerm.str, "Divide both sides by #" + left.frontTerm.str + "# to remove it from the front of the logarithm.", "", "", false, false, false, false);
                        sH.add(left.allFactors() + "=" + newRight, "Simplify each side of the equation.", "", "", false, false, false, false);
                    }
                    // CEqTxt is rebuilt from the last step so that the base and inside below are
                    // read from the coefficient-free log term.
                    CEqTxt = new EquationStr(sH.last);
                }
                // b holds the whole log term and x holds the other side, which plays the role of y
                // in b^y^=x.
                b = CEqTxt.LeftSide.str;
                x = CEqTxt.RightSide.str;
            }
            else if (CEqTxt.RightSide.hasLog)
            {
                // Mirror of the left-side branch for a log on the right; the non-log side is
                // negated or divided instead.
                CompoundFactorStr right = new CompoundFactorStr(CEqTxt.RightSide.str);
                if (right.frontTerm.str != "" && right.frontTerm.str != "+1") //check for leading coeff
                {
                    if (right.frontTerm.str == "-")
                    {
                        string newLeft = new PolyOper("-(" + CEqTxt.LeftSide.str + ")", ProbInfo).simplify(false).last;
                        sH.add(newLeft + "=" + right.allFactors(), "Multiply both sides by #-1# to remove the negative sign in front of the logarithm.", "", "", false, false, false, false);
                    }
                    else
                    {
                        string newLeft = new PolyOper(CEqTxt.LeftSide.str + "/" + right.frontTerm.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.LeftSide.str + "/" + right.frontTerm.str);
                        sH.add(CEqTxt.LeftSide.str + "/" + right.frontTerm.str + "=" + right.str + "/" + right.frontTerm.str, "Divide both sides by #" + right.frontTerm.str + "# to remove it from the front of the logarithm.", "", "", false, false, false, false);
                        sH.add(newLeft + "=" + right.allFactors(), "Simplify each side of the equation.", "", "", false, false, false, false);
                    }
                    CEqTxt = new EquationStr(sH.last);

                }
                // With the log on the right, the roles flip: the left side becomes the exponent
                // and the right side the log term.
                x = CEqTxt.LeftSide.str;
                b = CEqTxt.RightSide.str;
            }

            // Splits the log term into its base text and its argument text.
            LogTermStr logTerm = new LogTermStr(b);
            string baseIdent = logTerm.baseIdent;
            string inside = logTerm.inside.str;

            // In this notation ^...^ delimits an exponent. Base 2, y of 3 and inside 8 give
            // "2^3^=8".
            stringStep = baseIdent + "^" + x + "^=" + inside;

            // Explains the general rule with its conditions, then lists the concrete b, x and y
            // values as three separate lines.
            sH.Add(new ProbStep {
                new Explanation(
                    "For logarithmic equations, {0} is equivalent to {1} such " +
                    "that {2}, {3}, and {4}. " +
                    "In this case, {5}, {6}, and {7}.",
                    "@log[b](x)&=y",
                    "b^y^=x",
                    "x>0",
                    "b>0",
                    "b$1",
                    "b=" + baseIdent,
                    "x=" + inside,
                    "y=" + x),
                new Explanation("{0}", "b=" + baseIdent),
                new Explanation("{0}", "x=" + inside),
                new Explanation("{0}", "y=" + x)});

            // The final step holds the exponential form, so callers can read it back through last.
            sH.add(stringStep, "Substitute the values of #b#, #x#, and #y# into the equation #b^y^=x# to get #" + stringStep + "#.", "", "", false, false, false, false);

            return sH;
        }

        /// <summary>
        /// Gets the horizontal tangent lines of a function
        /// </summary>
        internal StepHolder FindHorizontalTanLine()
        {
            StepHolder sH = new StepHolder();
            // Solves for y with the base-class operator, not this subclass. The merged steps are
            // titled as solving for y in terms of x.
            sH.merge(new EquationOperCore(CEqTxt.str, ProbInfo, "y").Solve(), "Solve the equation as #y# in terms of #x#.");

            // Falls back to the original equation text when the solve produced no step.
            EquationStr eq = new EquationStr(sH.lastOrOriginal(CEqTxt.str));
            // A y-degree above one means the solve can give several comma-separated branches.
            // These are handled together with implicit differentiation.
            if (CEqTxt.FindDegreeLagrange("y", 10) > 1)
            {
                Collection<FunctionStr> functions = new Collection<FunctionStr>();
                ProbStep step = new ProbStep();
                step.Add(new Explanation(
                    "Set each solution of {0} as a function of {1}.",
                    eq.LeftSide.str, "x"));
                int i = 0;
                // Each comma-separated solution becomes its own f(x)=... function. The matching
                // explanation shows y=... mapped to f(x)=....
                foreach (string multiRight in eq.RightSide.str.Split(new char[] { ',' }))
                {
                    functions.Add(new FunctionStr("f(x)=" + multiRight));

                    step.Add(new Explanation(
                        "{0}",
                        new ExpressionListLiteral(
                            SolverParser.MakeNode("y=" + multiRight),
                            "->",
                            SolverParser.MakeNode("+f(+x)=" + multiRight))));

                    i++;
                }
                sH.Add(step);

                // ImplicitDiff computes dy/dx from the original equation. The functions collection
                // is then handed on so the tangent-line search can use every branch.
                sH.merge(
                    ImplicitDiff("dy/dx"), 
                    "Because the #y# variable in the equation #" + CEqTxt.str + "# "+
                    "has a degree greater than #1#, " +
                    "use implicit differentiation to solve for the derivative #dy/dx#."
                    );

                // Reads the derivative back from the last merged step. RightSideOrMultiRight is
                // used because that step may hold several right sides.
                EquationStr eqred = new EquationStr(sH.last);
                sH.merge(new CompoundPolyOper(eqred.RightSideOrMultiRight.str, ProbInfo).findHorizontalTanLineWithDerivative(functions));
            
                // The graph input begins with the original equation, with '@' and '&' stripped,
                // followed by "_" and any graph input the merged steps produced.
                sH.graphInput = CEqTxt.str.Replace("@", "").Replace("&", "") + "_" + sH.graphInput;
            }
            else
            {

                // CEqTxt is replaced by the solved equation, so the instance now holds y in terms
                // of x.
                CEqTxt = eq;
                sH.add("f(x)=" + CEqTxt.RightSide.str, "Set #" + CEqTxt.LeftSide.str + "# as a function of #x#.", "", "", false, false, false, false);

                CompoundPolyOper cpo = new CompoundPolyOper(CEqTxt.RightSide.str, ProbInfo);
                // With a single explicit function, the horizontal tangent search runs directly on
                // its right side.
                sH.merge(cpo.findHorizontalTanLine());

            }
            return sH;
        }
        public StepHolder ListSolutions()
        {
            // Solves for y, then substitutes integers 0, 1, 2 and so on for the right side's first
            // variable, keeping the first three results that are defined.
            StepHolder sH = new StepHolder();

            sH.merge(new EquationOper(CEqTxt.str, ProbInfo, "y").Solve(), 
                "Solve the equation for #y#.");

            // CEqTxt is replaced by the solved form, so each substitution below works on y =
            // expression.
            CEqTxt = new EquationStr(sH.lastOrOriginal(CEqTxt.str));

            // The substituted variable is the right side's first non-constant variable.
            string variable = CEqTxt.RightSide.getVarNoConstants(0);
            string solutions = "";
            int count = 0;
            int subToTest = 0;
            // The loop ends after three defined results; an equation with fewer than three for
            // 0 to 100 throws, as it has no three points to give.
            while (count <= 2)
            { //subs values until we get three correct points.
                if (subToTest > 100)
                {
                    throw new Exception("Fewer than three defined points for " + variable + " from 0 to 100.");
                }
                // Invariant culture keeps the integer's text free of locale formatting before it
                // is spliced into the equation string.
                string temp = CEqTxt.Substitute(variable, subToTest.ToString(CultureInfo.InvariantCulture), true);
                StepHolder tempsH = new StepHolder();
                // Each candidate is solved into its own tempsH, so undefined attempts can be
                // dropped without adding anything to sH.
                tempsH.merge(new EquationOperCore(temp, ProbInfo, "y", "").Solve());

                // The solve path writes "y=Undefined" without always setting the undefined flag.
                if (!tempsH.undefined && !tempsH.last.EndsWith("=Undefined"))
                {
                    // Only accepted candidates show their substitution and solve steps. If x=0 is
                    // undefined, for instance, the points come from x=1, 2 and 3.
                    sH.add(temp, "Choose #" + subToTest + "# to substitute in for #x# and find the result.", "", "", false, false, false, false);
                    sH.merge(tempsH);
                    // Results with a log, ln, radical or trig function are shown as decimal
                    // values. Otherwise the exact right side is used.
                    if (new ExprStr(sH.last).hasLogOrLn || new ExprStr(sH.last).hasRadical || new ExprStr(sH.last).hasTrig)
                    {
                        solutions += "(" + subToTest + "," + new EquationStr(sH.last).RightSide.toDecimal() + "),";
                    }
                    else
                    {
                        solutions += "(" + subToTest + "," + sH.rightSide() + "),";
                    }
                    // subToTest grows on every pass, while count grows only on accepted ones. The
                    // 100 bound therefore caps the total number of attempts.
                    count++;
                }
                subToTest++;

            }

            // Removes the trailing comma left by the last appended point.
            solutions = solutions.Trim(new char[] { ',' });

            sH.add(solutions, "These are three possible solutions to the equation.", "", "", false, false, false, false);

            // Points are separated by "_" for the graph. For example, (0,1),(1,3),(2,5) becomes
            // (0,1)_(1,3)_(2,5), appended after the equation and a "_".
            sH.graphInput = CEqTxt.str + "_" + solutions.Replace("),(", ")_(");

            return sH;

        }
        /// <summary>
        /// Names the simplest function of the same family as the right side. The checks run in a
        /// fixed order and the first matching family wins: absolute value, radical, ln, log, trig,
        /// exponential, then polynomial or reciprocal.
        /// </summary>
        public StepHolder ParentFunction()
        {
            StepHolder sH = new StepHolder();
            // Solve runs only when the left side is not y and the equation is not already a
            // function.
            if (CEqTxt.LeftSide.replaceFrontPlus() != "y" &&
                !(new PolyFunctionEquationOper(CEqTxt.str, ProbInfo).isFunction))
            {
                sH.merge(Solve());
            }
            // newR is read from CEqTxt as it stands after any solve above.
            CompoundPolyStr newR = CEqTxt.RightSide;

            string parentFunction = "";
            string variable = newR.getVarNoConstants(0);
            // For function notation the label uses the other letter, f or g. A given g(x)=... gets
            // its parent labelled f, and any other name gets g.
            if (CEqTxt.isFunction())
            {
                FunctionStr fStr = new FunctionStr(CEqTxt.str);
                variable = fStr.Var;
                string f = "g";
                if (fStr.FuncName == "g")
                    f = "f";
                sH.startPoly = "+"+f+"(+" + variable + ")=";
            }
            else
                sH.startPoly = "y=";
            //new function for newR
            if (newR.hasVarInABS())
            {
                // The parent is the literal "|x|", whatever the variable is called.
                parentFunction = "|x|";
            }
            else if (newR.hasVarInRadical())
            {
                // The root index is read from the "~;n;" marker in the text. Indices 2 to 5 are
                // recognised, and the lowest one present is used.
                if (newR.str.Contains("~;2;"))
                {
                    parentFunction = "~;2;(" + variable + ")~";
                }
                else if (newR.str.Contains("~;3;"))
                {
                    parentFunction = "~;3;(" + variable + ")~";
                }
                else if (newR.str.Contains("~;4;"))
                {
                    parentFunction = "~;4;(" + variable + ")~";
                }
                else if (newR.str.Contains("~;5;"))
                {
                    parentFunction = "~;5;(" + variable + ")~";
                }
            }
            else if (newR.hasVarInLn(variable))
            {
                parentFunction = "@log\u0002e\u0003(+" + variable + ")&";
            }
            else if (newR.hasVarInLog(variable))
            {
                parentFunction = "@log(" + variable + ")&";

            }

            else if (newR.hasVarInTrig(variable))
            {
                // When several trig functions appear, the first in the order sin, cos, tan, sec,
                // csc, cot decides.
                if (newR.hasSin)
                {
                    parentFunction = "@sin(" + variable + ")&";

                }
                else if (newR.hasCos)
                {
                    parentFunction = "@cos(" + variable + ")&";

                }
                else if (newR.hasTan)
                {
                    parentFunction = "@tan(" + variable + ")&";

                }
                else if (newR.hasSec)
                {
                    parentFunction = "@sec(" + variable + ")&";

                }
                else if (newR.hasCsc)
                {
                    parentFunction = "@csc(" + variable + ")&";

                }
                else if (newR.hasCot)
                {
                    parentFunction = "@cot(" + variable + ")&";

                }
            }
            else if (newR.hasVarInExp(variable))
            {
                // Every expression with the variable in an exponent overwrites parentFunction, so
                // the last such expression decides.
                foreach (CompoundExprStr expressionStr in newR.getExprAll())
                {
                    if (expressionStr.hasVarInExp())
                    {
                        Node n = SolverParser.MakeNode(expressionStr.removeFrontOper());
                        // For a coefficient times a power, such as 3*2^x, the right child is the
                        // power. Its base 2 then gives "2^x^".
                        if (n is Multiplication)
                            n = (n as Multiplication).RightChild;
                        Exponentiation exp = n as Exponentiation;
                        string b = "";
                        if (exp != null)
                            b = exp.Base.ToString();
                        parentFunction = b + "^" + variable + "^";
                    }
                }
            }
            else
            {
                // Anything not matched above is treated as a polynomial. A variable in a
                // denominator gives 1/var, degree one gives var, and otherwise var^degree^ is
                // used, so 3x^2^+1 gives x^2^.
                PolyStr polyStr = new PolyStr(newR.str);
                if (polyStr.hasVarInDenom())
                    parentFunction = "1/" + new FractionStr(polyStr.str).denominator.getVarNoConstants(0);
                else if (polyStr.FindDegreeLagrange(variable, 1) == 1)
                    parentFunction = variable;
                else
                    parentFunction = variable + "^" + polyStr.FindDegreeLagrange(variable, 10) + "^";
            }
            // The parent function is the last step, which DescribeTransformation relies on.
            sH.add(parentFunction, "The parent function is the simplest form of the type of function given.", "", "", false, false, false, false);
            return sH;
        }
        /// <summary>
        /// Joins the parent function and the equation with a comma and hands them to
        /// EquationSystemOper to describe how the first becomes the second.
        /// </summary>
        public StepHolder DescribeTransformation()
        {
            StepHolder sH = new StepHolder();
            sH.merge(ParentFunction());
            // CEqTxt may already be the solved form here, because ParentFunction can call Solve.
            string list = sH.last + "," + CEqTxt.str;
            sH.merge(new EquationSystemOper(list, ProbInfo).DescribeTransformation());
            return sH;
        }
        
        public StepHolder FindSqrtEndPoint()
        {
            StepHolder sH = new StepHolder();
            // Delegates to the right side only, so the equation is expected to be in y = ... form.
            sH.merge(new CompoundPolyOper(CEqTxt.RightSide.str, ProbInfo).findSqrtEndPoint());
            return sH;
        }

        /// <summary>
        /// needed for igraph point *optional options
        /// </summary>
        public bool IsPointOnEquation(PointStr pt)
        {
            // Every 'x' and then every 'y' in the text is replaced by a parenthesised coordinate,
            // and the resulting statement is evaluated. For example, (2,3) on y=2x-1 becomes
            // (3)=2(2)-1, which is true.
            return new EquationOper(CEqTxt.str.Replace("x", "(" + pt.X.str + ")").Replace("y", "(" + pt.Y.str + ")"), ProbInfo, "y").DetermineIfTrue().last == "True";
        }


        /// <summary>
        /// Checks a numeric log equation. Base and argument must be positive and the base not equal
        /// to one. The equation is then rewritten as base^right^=inside and handed to
        /// DetermineIfTrue.
        /// </summary>
        public StepHolder DetermineIfLogEqIsTrue()
        {

            StepHolder sH = new StepHolder();

            if (CEqTxt.LeftSide.hasLog)
            {
                LogTermStr logTerm = new LogTermStr(CEqTxt.LeftSide.str);
                // The base and argument are evaluated to decimals only for the validity test. The
                // rewritten equation keeps their exact text.
                double baseVal = new ExprStr(logTerm.baseIdent).toDecimal();
                string baseIdent = new LogTermStr(CEqTxt.LeftSide.str).baseIdent;
                string inside = new LogTermStr(CEqTxt.LeftSide.str).inside.str;
                double insideVal = new ExprStr(new LogTermStr(CEqTxt.LeftSide.str).inside.str).toDecimal();


                // Numeric.Equals is used for the base-one test rather than ==. For example,
                // log[2](8)=3 passes and is rewritten as 2^3^=8.
                if (baseVal > 0 && !Numeric.Equals(baseVal, 1) && insideVal > 0)
                {
                    string equationToSolve = baseIdent + "^" + CEqTxt.RightSide.str + "^=" + inside;
                    sH.add(equationToSolve, "Rewrite the equation in exponential form using " +
                        "the definition of a logarithm.  If #x# and #b# are positive real " +
                        "numbers and #b$1#, then #y=log[b](x)# is equivalent to #b^y^=x#.", "", "", false,false, false, false);

                    sH.merge(new EquationOper(equationToSolve, ProbInfo, "x").DetermineIfTrue());

                }
                else  //Undefined
                {
                    // A zero or negative base, a base of one or a non-positive argument gives an
                    // "Undefined" verdict instead of True or False.
                    sH.add("Undefined", "The base of a logarithm must be greater than #0# and not equal to #1#. Also, the inside of the logarithm must be greater than #0#.", "", "", false, false, false, false);

                }
            } //end of left side has a log check
            else if (CEqTxt.RightSide.hasLog)
            {
                // Flips the sides so the log is on the left, then recurses once. The flipped
                // equation then takes the left-side branch.
                string newFlippedString = CEqTxt.RightSide.str + "=" + CEqTxt.LeftSide.str;
                sH.add(newFlippedString, "Rewrite the equation.", "", "", false, false, false, false);
                sH.merge(new EquationOper(newFlippedString, ProbInfo, "x").DetermineIfLogEqIsTrue());
            }
            return sH;
        }

        public StepHolder DetermineIfTrue()
        {
            // The log path is taken only for "=" relations, with a single log term on one side and
            // a numeric other side.
            if (CEqTxt.EqualType=="=" && (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.LeftSide.hasLog && CEqTxt.RightSide.IsNumeric()   ||
                (CEqTxt.RightSide.numberOfTerms == 1 && CEqTxt.RightSide.hasLog && CEqTxt.LeftSide.IsNumeric())))
            {
                return DetermineIfLogEqIsTrue();
            }
            else
            {

                StepHolder sH = new StepHolder();

                // Each side is simplified separately and reduced to a decimal. lastOrOriginal
                // reads the original side when simplification adds no step.
                StepHolder simpTemp = SimplifyLeftSide(false, false);
                double leftNum = new EquationStr(simpTemp.lastOrOriginal(CEqTxt.str)).LeftSide.toDecimal();
                sH.merge(simpTemp, "Simplify the left side.");
                StepHolder simpTempRight = SimplifyRightSide(false, false, false, false, false);
                double rightNum = new EquationStr(simpTempRight.lastOrOriginal(CEqTxt.str)).RightSide.toDecimal();
                sH.merge(simpTempRight, "Simplify the right side.");



                // The relation decides the comparison. Equality uses Numeric.Equals, and the
                // strict relations use the plain < and > operators.
                if (CEqTxt.EqualType == "=")
                {
                    if (Numeric.Equals(leftNum, rightNum))
                        sH.add("True", "The left side #" + leftNum + "# is equal to the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else
                        sH.add("False", "The left side #" + leftNum + "# does not equal to the right side #" + rightNum + "#, which means that the given statement is false.", "", "", false, false, false, false);
                }
                else if (CEqTxt.EqualType == ">")
                {
                    if (leftNum > rightNum)
                        sH.add("True", "The left side #" + leftNum + "# is greater than the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else
                        sH.add("False", "The left side #" + leftNum + "# is not greater than the right side #" + rightNum + "#, which means that the given statment is false.", "", "", false, false, false, false);
                }

                else if (CEqTxt.EqualType == "<")
                {
                    if (leftNum < rightNum)
                        sH.add("True", "The left side #" + leftNum + "# is less than the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else
                        sH.add("False", "The left side #" + leftNum + "# is not less than the right side #" + rightNum + "#, which means that the given statement is false.", "", "", false, false, false, false);
                }
                else if (CEqTxt.EqualType == ">=")
                {
                    // ">=" is true when the left side is greater or Numeric.Equals holds, and
                    // false when it is less.
                    if (leftNum > rightNum)
                        sH.add("True", "The left side #" + leftNum + "# is greater than the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else if (Numeric.Equals(leftNum, rightNum))
                        sH.add("True", "The left side #" + leftNum + "# is equal to the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else if (leftNum < rightNum)
                        sH.add("False", "The left side #" + leftNum + "# is less than the right side #" + rightNum + "#, which means that the given statement is false.", "", "", false, false, false, false);
                }
                else if (CEqTxt.EqualType == "<=")
                {
                    // "<=" is true when the left side is less or Numeric.Equals holds, and false
                    // when it is greater.
                    if (leftNum < rightNum)
                        sH.add("True", "The left side #" + leftNum + "# is less than the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else if (Numeric.Equals(leftNum, rightNum))
                        sH.add("True", "The left side #" + leftNum + "# is equal to the right side #" + rightNum + "#, which means that the given statement is always true.", "", "", false, false, false, false);
                    else if (leftNum > rightNum)
                        sH.add("False", "The left side #" + leftNum + "# is greater than the right side #" + rightNum + "#, which means that the given statement is false.", "", "", false, false, false, false);
                }
                // For any EqualType other than the five handled here, only the simplification
                // steps are returned.
                return sH;
            }
        }

        /// <summary>
        /// Solves the equation and presents the roots as x-intercepts of a graph. Only an equation
        /// whose Var is "x" is solved; any other Var gives a "No x intercepts" step.
        /// </summary>
        public StepHolder SolveGraphically()
        {
            StepHolder sH = new StepHolder();
            StepHolder solveTemp = new StepHolder();
            string result = "";
            // simp starts as the same EquationStr as CEqTxt and is later replaced by the zero form
            // for non-linear equations.
            EquationStr simp = CEqTxt;
            if (Var == "x")
            {
                solveTemp = Solve();
                // Comma-separated solutions become var=sol. Solutions containing "where" keep the
                // solved equation's own left side instead.
                foreach (string sol in new EquationStr(solveTemp.lastOrOriginal(CEqTxt.str)).RightSide.replaceFrontPlus().Split(new char[] { ',' }))
                {
                    if (sol.Contains("where"))
                        result += new EquationStr(solveTemp.lastOrOriginal(CEqTxt.str)).LeftSide.replaceFrontPlus() + "=" + sol + ",";
                    else
                        result += Var + "=" + sol + ",";
                }
                result = result.TrimEnd(new char[] { ',' });

                // A linear equation is graphed as given. Otherwise the equation is set to zero and
                // y = left side is graphed.
                if (simp.IsLinear)
                {
                    sH.graphInput = CEqTxt.str;
                }
                else
                {
                    StepHolder temp = new StepHolder();
                    // The zero form is computed by a fresh instance, so this instance's CEqTxt is
                    // not replaced.
                    temp.merge(new EquationOper(simp.str, ProbInfo, Var).SetEqualToZero());
                    simp = new EquationStr(temp.lastOrOriginal(simp.str));
                    temp.CreateMoreSteps("Set the equation equal to zero to get #" + simp.str + "#.");
                    sH.merge(temp);
                    sH.add("y=" + simp.LeftSide.str, "Graph #y=" + simp.LeftSide.str + "#.", "", "", false, false, false, false);
                    sH.graphInput = "y=" + simp.LeftSide.str;
                }
                sH.add(result, "The solution is the intersection of the graph with the x-axis.", "", "", false, false, false, false);
            }
            else
            {
                sH.add("No x intercepts", "There are no solutions for #" + CEqTxt.str + "#.", "", "", false, false, false, false);
                sH.graphInput = CEqTxt.str;
            }
            return sH;
        }

        public StepHolder FindxyConstantOfVariationQuadratic()
        {
            StepHolder sH = new StepHolder();
            // An equation starting with f(x) has every "f(x)" replaced by y, so the rest works on
            // y = ... form.
            if (CEqTxt.str.StartsWith("f(x)"))
                CEqTxt.str = CEqTxt.str.Replace("f(x)", "y");
            // The equation is solved and multiplied out before the quadratic test, so y is
            // expected to be isolated.
            sH.merge(Solve(false, true));
            sH.merge(Multiply());
            // IsQuadratic is checked on CEqTxt rather than on the merged steps.
            if (!CEqTxt.IsQuadratic("x"))
            {
                sH.Add(new ProbStep 
                {
                        new Explanation(
                            "The given equation {0} can not be written as {1}, so {2} doesn't vary directly with {3}.", 
                            CEqTxt.str, "y=kx^2^", "y", "x^2^"),
                        new Explanation("{0} doesn't vary directly with {1}", "y", "x")
                    });
                return sH;
            }

            EquationStr eq = new EquationStr(sH.lastOrOriginal(CEqTxt.str));
            string result = "";
            // Only a single-term right side can be kx^2^. k is the front-term numerator value over
            // the denominator value, simplified.
            if (eq.RightSide.numberOfTerms == 1)
            {
                string num = eq.RightSide.getExpr(0).numerator.frontTerm.valu.str;
                string denom = eq.RightSide.getExpr(0).denominator.frontTerm.valu.str;
                result = new PolyOper(num + "/" + denom, ProbInfo).simplify(false).lastOrOriginal(num + "/" + denom);
                if (eq.RightSide.hasRadical)
                {
                    string varb = eq.RightSide.getVarNoConstants(0);
                    // With a radical, every plus sign and the variable's "^2^" are removed from
                    // the right side, and what remains is simplified as k.
                    string newEq = eq.RightSide.str.Replace("+", "").Replace(varb + "^2^", "");
                    result = new PolyOper(newEq, ProbInfo).simplify(false).lastOrOriginal(newEq);
                }
                // A bare sign means a unit coefficient. For example, y=x^2^ gives "+", which
                // becomes "+1".
                if (result == "+")
                    result = "+1";
                else if (result == "-")
                    result = "-1";
                sH.Add(new ProbStep 
                { 
                        new Explanation(
                            "Since the equation can be written in the form {0}, {1} varies " +
                            "directly with {2} and {3}. The constant of variation, {3}, is {4}.",
                            "y=kx^2^", "y", "x^2^","k", result),
                        new Explanation("{0}", result)
                    });

            }
            else
            {
                // A multi-term right side cannot be kx^2^. This records both a plain step and an
                // explained step saying so.
                sH.add("y doesn't vary directly with x^2^", "When solving for #y#, #" + sH.lastOrOriginal(CEqTxt.str) + "#, so #y# doesn't vary directly with #x^2^#.", "", "", false, false, false, false);
                sH.Add(new ProbStep 
                { 
                        new Explanation(
                            "When solving for {0}, {1}, so {0} doesn't vary directly with {2}.",
                            "y", sH.lastOrOriginal(CEqTxt.str), "x^2^"),
                        new Explanation("{0} doesn't vary directly with {1}", "y", "x^2^")
                    });
            }
            return sH;

        }

        #region Derivative Calculations

        public StepHolder FindDerivativeUsingLimitDefinition()
        {
            StepHolder sH = new StepHolder();
            // Only the right side is differentiated, so the equation is expected to be in y = ...
            // form.
            sH.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).FindDerivativeUsingLimitDefinition(""));
            return sH;
        }
        
        public StepHolder FindCriticalPoints()
        {
            StepHolder sH = new StepHolder();
            // The solve steps are merged first, and CreateMoreSteps titles them as solving for y.
            sH.merge(Solve());
            sH.CreateMoreSteps("Solve the equation for #y#.");
            // Builds f(x) from CEqTxt's right side as it stands after Solve returns.
            FunctionOper fo = new FunctionOper("f(x)=" + CEqTxt.RightSide.str, ProbInfo);
            sH.merge(fo.FindCriticalPoints(false,false));
            return sH;
        }
        #endregion
    }
}
