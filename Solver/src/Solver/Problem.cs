/*
 * Turns a problem into solution steps. Solve runs SolveForTopic on a background thread under a
 * time limit: the MathML, or its word-problem translation, becomes solver text, the variable and
 * Subject are found, and SolveMethod's switch routes the topic's solve method to the class that
 * carries it, falling back to unit conversion for names like "ft_to_in" and otherwise throwing
 * NotSupportedException. Solve turns a time-out, an exception or no steps into success false with
 * _errorMessage set. GeomDataItem must be set before Solve for proofs. The static helpers rewrite
 * solver text: signs, implied products, exponent, root and chemistry forms.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Solver.BasicMath;
using Solver.Calculus;
using Solver.Chemistry;
using Solver.Core;
using Solver.Equations;
using Solver.Equations.Other;
using Solver.Equations.Systems;
using Solver.Functions;
using Solver.Functions.FunctionAndEquation;
using Solver.Geometry.Shapes;
using Solver.Inequalities;
using Solver.Input;
using Solver.Linear_Algebra;
using Solver.Lists;
using Solver.Points;
using Solver.Solver2.Explanations;
using Solver.Solver2.Parser;
using Solver.Trigonometry;

namespace Solver
{
    /// <summary>
    /// One typed problem (MathML from the editor) and the topic chosen for it. Solve() reads the
    /// topic's solve method from the catalogue and runs the Oper class and method that carry it,
    /// on a worker thread that is given TimeOutLength milliseconds.
    /// </summary>
    public class Problem
    {
        /// <summary>
        /// Set once in the constructor and parsed by SolveForTopic on the worker thread, so a
        /// different problem needs a new Problem object.
        /// </summary>
        private readonly string _mathML;
        /// <summary>
        /// Read only when SolveForTopic builds the product name handed to the solvers, as ": "
        /// followed by this text.
        /// </summary>
        private readonly string _subject;
        /// <summary>
        /// The catalogue key: SolveForTopic builds the Subject, and with it the solve method, from
        /// this id; the simplify case also tests it directly.
        /// </summary>
        private readonly int _topicId;
        /// <summary>
        /// Never null after the constructor; FindVariable, NthFromTopic and the implicit, circle,
        /// parabola and physics cases read details such as the variable, an ordinal or a center
        /// point from it.
        /// </summary>
        private readonly string _topicText;

        /// <summary>Milliseconds Solve() waits for the solver.</summary>
        public int TimeOutLength = 10000;
        /// <summary>
        /// False from the start of each Solve until it returns steps; it stays false on every
        /// failure path.
        /// </summary>
        public bool success;
        public string _errorMessage = "";
        public CultureInfo ci;
        /// <summary>The drawing of a geometry problem (as ChapterMenu.GeomDataItem), which the
        /// MathML can't carry; the "prove" topic proves its givens' goals.</summary>
        public GeomData GeomDataItem;

        /// <summary>
        /// A null topic text becomes "" so every Regex.Match on it has an input, since Regex.Match
        /// throws on a null string.
        /// </summary>
        public Problem(string mathML, string subject, int topicId, string topicText, CultureInfo ci)
        {
            _mathML = mathML;
            _subject = subject;
            _topicId = topicId;
            _topicText = topicText ?? "";
            this.ci = ci;
        }

        /// <summary>
        /// The editor's MathML (math elements inside a div, between text) as an Explanation; its
        /// ToSolverFormat() is the solver's input. A bare math element is read as the div's only
        /// child.
        /// </summary>
        public static Explanation MathMLtoExplanation(string mathML)
        {
            // Only the test looks past leading whitespace; the text that gets wrapped is the
            // untrimmed input, so "  <math>…</math>" becomes "<div>  <math>…</math></div>".
            // Anything not starting with "<math" is parsed as given.
            return MathMLParser.Parse(mathML.TrimStart().StartsWith("<math") ? "<div>" + mathML + "</div>" : mathML);
        }

        /// <summary>
        /// Runs the topic's solver. On a time-out, an input that can't be read or solved for this
        /// topic, or a topic whose solve method no code carries, success is false and
        /// _errorMessage says why; the steps are then empty. A timed-out worker is left to finish
        /// in the background, as threads can't be aborted.
        /// </summary>
        public StepHolder Solve()
        {
            // Written by the worker and read below only after Join has returned true, that is
            // after the worker has ended; whatever a late worker writes after a time-out is never
            // read.
            StepHolder steps = null;
            Exception error = null;
            // The lambda catches every exception, so none escapes the worker thread, where an
            // unhandled one would end the process; the exception is handed back through error
            // instead.
            var worker = new Thread(() =>
            {
                try
                {
                    // The solvers' cache of finished work is per thread, and a new thread has none.
                    General.Completed.GCompleted = new General.CompletedProblems();
                    // The whole parse and dispatch chain runs here, so a hang anywhere in it is
                    // caught by the time-out and an exception anywhere by the catch.
                    steps = SolveForTopic();
                }
                catch (Exception ex)
                {
                    // Kept for Solve to sort by type once the worker has ended.
                    error = ex;
                }
            });
            // A background thread doesn't keep the process running, so a worker abandoned after a
            // time-out can't hold up shutdown.
            worker.IsBackground = true;
            worker.Start();
            // Reset before waiting, so a Problem whose earlier Solve succeeded still reports
            // failure when this call fails.
            success = false;
            // Join returns false when the worker is still running after TimeOutLength
            // milliseconds; with the default 10000 that is ten seconds. A TimeOutLength of -1
            // (Timeout.Infinite) waits without limit, and other negative values make Join throw
            // ArgumentOutOfRangeException on this thread, outside the worker's catch.
            if (!worker.Join(TimeOutLength))
            {
                _errorMessage = "The problem took too long to solve.";
                // A new empty holder, never anything the worker may still produce later.
                return new StepHolder();
            }
            if (error != null)
            {
                // Only a NotSupportedException's own message is shown, such as SolveMethod's "This
                // topic can't be solved yet." for an unmapped method; every other exception, such
                // as the ArgumentException for an empty problem, gets the general message.
                _errorMessage = error is NotSupportedException ? error.Message : "The problem could not be solved for this topic.";
                return new StepHolder();
            }
            // Null or zero steps count as failure too: a proof with no goal found, for one, comes
            // back as an empty holder.
            if (steps == null || steps.Count == 0)
            {
                _errorMessage = "The problem could not be solved for this topic.";
                return new StepHolder();
            }
            // Only this path sets success, and it clears any message left from an earlier call.
            success = true;
            _errorMessage = "";
            return steps;
        }

        private StepHolder SolveForTopic()
        {
            // Parsing happens on the worker, so a parser that hangs or throws is handled by
            // Solve's time-out or catch like any solver.
            Explanation explanation = MathMLtoExplanation(_mathML);
            // A word problem of a stored template ("add 3 and 5") is solved as its translation
            // ("3+5"), the problem ChapterMenu's word_prob branch offers the template's topics for.
            WordProblemTemplate wpTemplate = explanation.CountWords() > 0 ? WordProblemTemplate.GetTemplate(explanation) : null;
            // The template's translation is used only when the text has words and a template
            // matches; otherwise the Explanation's own solver format. Trim lets a whitespace-only
            // result count as empty.
            string prob = (wpTemplate == null ? explanation.ToSolverFormat() : wpTemplate.Translate(explanation)).Trim();
            // An empty problem throws here instead of reaching a solver; Solve reports it with the
            // general message.
            if (prob == "")
            {
                throw new ArgumentException("empty problem");
            }
            // Found before the Subject is built, because its screen text gets the variable filled
            // in.
            string var = FindVariable(prob);
            // The Opers compare the catalogue's text, so the app's (maybe translated) topic text
            // is not put in its place; only the variable is filled in, as in the topic list.
            var subject = new Subject(_topicId);
            // Every "@VAR" in the catalogue's screen text becomes the variable, for example "t"
            // when the topic text ends in "for t".
            subject.userScreen = subject.userScreen.Replace("@VAR", var);
            // The solvers get the Subject and a product name made from ": " and the subject text
            // given to the constructor.
            var pInfo = new ProblemInfo { subject = subject, pName = ProductName.ResetProdID(": " + _subject) };
            // The catalogue's solveMethod string picks the switch case; the problem text and
            // variable pass on unchanged.
            return SolveMethod(subject.solveMethod, prob, pInfo, var);
        }

        /// <summary>
        /// The variable the topic works in: the one named in the topic text ("Solve for y",
        /// "d/dt"), else the first variable of the problem, else x.
        /// </summary>
        private string FindVariable(string prob)
        {
            // Matches a single ASCII letter at the very end of the topic text, after a whole word
            // "for " or after "d/d", trailing whitespace allowed: "Solve for y" gives y, "Find
            // d/dt" gives t. "Solve for xy" and "Find dy/dx" don't match, as the letter must
            // directly follow "for " or "d/d", and a Greek letter never matches.
            Match named = Regex.Match(_topicText, @"(?:\bfor |d/d)([a-zA-Z])\s*$");
            if (named.Success)
            {
                return named.Groups[1].Value;
            }
            // Otherwise the problem's own variable, the entry at index 0 of getVarNoConstants;
            // null or "" falls back to x, so a problem with no letters, such as "2+3", works in x.
            string first = new ExprStr(prob).getVarNoConstants(0);
            return string.IsNullOrEmpty(first) ? "x" : first;
        }

        /// <summary>The number in a topic text such as "Find the 5th Term" or "Find the Sum of
        /// the First 5 Terms".</summary>
        private int NthFromTopic()
        {
            // The first run of digits, with an optional st, nd, rd or th, that ends at a word
            // boundary: "Find the 21st Term" gives 21. Digits glued to another letter, as in "5x",
            // don't match there. With no such number the topic works with 2; a digit run too long
            // for an int makes int.Parse throw, which Solve reports with the general message.
            Match nth = Regex.Match(_topicText, @"(\d+)(?:st|nd|rd|th)?\b");
            return nth.Success ? int.Parse(nth.Groups[1].Value) : 2;
        }

        /// <summary>
        /// The topic → solver dispatch: each catalogue solve method goes to the Oper class and
        /// method that carries it; input kinds that share a method (expression, function,
        /// equation, list) pick the class for their kind.
        /// </summary>
        private StepHolder SolveMethod(string method, string prob, ProblemInfo pInfo, string var)
        {
            // Parsed once to classify the input for the cases that choose a class by kind; most
            // cases ignore these flags.
            var eqStr = new Equations.EquationStr(prob);
            // Any "=" makes an equation, and so does an inequality that EquationStr recognizes.
            bool isEquation = prob.Contains("=") || eqStr.IsInequality;
            bool isFunction = eqStr.isFunction();
            // More than one "=" is a system: "x+y=3,x-y=1" has two.
            bool isSystem = isEquation && Regex.Matches(prob, "=").Count > 1;
            // A list has no "=" and is either wrapped in braces or has a comma before any "(" or
            // "[": "1,2,3" and "{(1,2),(3,4)}" are lists, "(1,2),(3,4)" is not.
            bool isList = !isEquation && Regex.IsMatch(prob, @"^\{.*\}$|^[^(\[]*,");
            // Cases match the solve method exactly, letter case included; a name no case has goes
            // on to the unit conversion below the switch.
            switch (method)
            {
                // Geometry proof: the Prover works on the drawing (GeomDataItem), not on the text.
                case "prove":
                    // The proof works on GeomDataItem, not on prob, so it has to be set before
                    // Solve; prove returns the goals it could prove.
                    var prover = new Prover.Prover(GeomDataItem, pInfo);
                    var found = prover.prove();
                    var steps = new StepHolder();
                    // With no proved goal the holder stays empty, and Solve reports failure.
                    if (found.Any())
                    {
                        var pps = new ProofProbStep();
                        // Passed by reference, so the line numbers run on across all goals written
                        // into the one proof step.
                        int line = 0;
                        foreach (var s in found) prover.makeProof(pps, s, ref line);
                        steps.Add(pps);
                    }
                    return steps;

                // Expressions, equations and systems
                case "solve":
                    // The tests run in order and the first that holds decides: a system, then a
                    // function, then the single-equation solver.
                    if (isSystem) return new EquationSystemOper(prob, pInfo).SolveEach();
                    if (isFunction) return new FunctionOper(prob, pInfo).Solve();
                    // The solver gives no steps for an equation already solved for the variable (its
                    // callers take the original then): the equation is its own answer.
                    StepHolder solved = new EquationOper(prob, pInfo, var, prob).Solve();
                    // When get_equationComplete says the equation is already solved for var,
                    // AsItStands adds the equation as the only step if solved is empty; steps the
                    // solver did give are returned as they are.
                    return eqStr.get_equationComplete(var) ? AsItStands(solved, prob, "The equation is already solved for #" + var + "#.") : solved;
                case "simplify":
                case "simple_evaluate":
                    // An equation is simplified as an equation; only an expression reaches the
                    // topic check and the negative-exponent setting that follow.
                    if (isEquation) return new EquationOper(prob, pInfo, var, prob).Simplify(false);
                    // Simplify/Condense writes the logs as one: numeric logs are combined, not split.
                    if (_topicId == 204) return new PolyOper(prob, pInfo) { CombineNumericLogs = true }.simplify();
                    // A simplified term has no negative exponents, as the sums' simplify writes it: x^-2^ is 1/x^2^.
                    pInfo.noNegExp = true;
                    // Reached only by expressions outside that topic, with noNegExp set; a sum
                    // goes to PolyOper, a single term to ExprOper, and a null or empty result
                    // becomes the expression itself as the one step.
                    return AsItStands(ExpressionOper(prob, pInfo).Simplify(), prob, "Simplify the expression.");
                case "evaluate":
                    if (isEquation) return new FunctionAndEquationOper(prob, pInfo).Evaluate();
                    // Unlike simplify, no AsItStands here: an expression the Oper gives no steps
                    // for counts as a failure.
                    return ExpressionOper(prob, pInfo).Simplify();
                // Factor runs on whichever Oper the term count picks.
                case "fact_any": return ExpressionOper(prob, pInfo).Factor();
                case "derivative": return new PolyFunctionEquationOper(prob, pInfo).FindDerivative(var);
                case "limit": return new LimitOper(prob, pInfo).EvaluateLimit();
                case "limit_squeeze": return new LimitOper(prob, pInfo).EvaluateLimitSqueeze();
                case "lhospital": return new LimitOper(prob, pInfo).EvaluateLimitLHospital();
                case "limit_left": return new LimitOper(prob, pInfo).EvaluateLimitLeftSide();
                case "limit_right": return new LimitOper(prob, pInfo).EvaluateLimitRightSide();
                case "integral": return new IntegralOper(prob, pInfo, false).Evaluate();
                case "fund_integral": return new IntegralOper(prob, pInfo, false).FundIntegral();
                case "expand":
                    // Any "log" in the text, even inside a longer word, sends the problem to the
                    // log expander; the rest goes to the Solver2 engine.
                    if (prob.Contains("log")) return new LogExprOper(prob, pInfo).expand();
                    // global:: reaches the top-level Solver2 namespace; written as plain Solver2
                    // inside namespace Solver, the name would bind to Solver.Solver2 first.
                    return global::Solver2.Node.Expand(prob);
                case "verify_trig":
                    // The identity is split at the first "=": the left side before it, the right
                    // side after. Without "=", IndexOf gives -1 and Substring throws, which Solve
                    // reports with the general message.
                    int eq = prob.IndexOf('=');
                    bool isIdentity;
                    return global::Solver2.Node.SolverVerifyIdentity(prob.Substring(0, eq), prob.Substring(eq + 1), out isIdentity);
                case "simplify_function": return new FunctionOper(prob, pInfo).Simplify();
                case "combine":
                    // combineExpr joins fractions over a like denominator; like terms are combined by combineLikeTerms.
                    StepHolder combined = new SimplePolyOper(prob, pInfo).combineExpr();
                    // Fraction combining is tried first; only when it gives no step are like terms
                    // combined on a new SimplePolyOper, and if that also gives none the polynomial
                    // stands as the answer.
                    return AsItStands(combined.Count > 0 ? combined : new SimplePolyOper(prob, pInfo).combineLikeTerms(), prob, "Combine all similar terms in the polynomial.");
                case "convert_to_radical": return new ExprOper(prob, pInfo).convertToRadical();
                case "partial_fractions": return new CompoundExprOper(prob, pInfo).partialFractions();
                case "poly_div": return new CompoundExprOper(prob, pInfo).polyDiv();
                case "syn_div": return new CompoundExprOper(prob, pInfo).synDiv();
                case "poly_div_remainder": return new CompoundExprOper(prob, pInfo).polyDivRemainder();
                case "divide_expr":
                    // divideExpr divides out a fraction's factors; a÷b is divided by the simplify.
                    if (prob.Contains("÷")) return new PolyOper(prob, pInfo).simplify();
                    return new CompoundPolyOper(prob, pInfo).divideExpr(false);
                case "find_lcd": return new CompoundPolyOper(prob, pInfo).findLCD();
                case "reciprocal": return new SimpleExprOper(prob, pInfo).reciprocal();
                case "long_division": return new SimpleExprOper(prob, pInfo).longDivision();
                case "to_mixed": return new SimpleExprOper(prob, pInfo).toMixedNumber();
                case "evaluate_radical":
                // Radical and root evaluation share the one simplifier.
                case "evaluate_root": return new RadicalExprOper(prob, pInfo).simplify();
                case "mult_poly": return new PolyOper(prob, pInfo).multiply();
                case "div_poly": return new PolyOper(prob, pInfo).divide();
                case "fact_gcf": return new PolyOper(prob, pInfo).factGCF();
                case "fact_complex": return new PolyOper(prob, pInfo).FactorComplex();
                case "determine_if_polynomial": return new PolyOper(prob, pInfo).determineIfPolynomial();
                case "write_negative_exponents": return new PolyOper(prob, pInfo).negativeExponents();
                case "scientific_operation": return new PolyOper(prob, pInfo).ScientificNotationOperation();
                case "perfect_trinomial_new": return new PolyOper(prob, pInfo).findPerfectTrinomialNew();
                case "poly_find_the_tangent_line_at_the_given_point_using_the_limit_definition": return new PolyOper(prob, pInfo).findTanUsingLimitDef();
                case "all_zeros": return new SimplePolyOper(prob, pInfo).allZeros();
                case "possible_roots": return new PolyFunctionEquationOper(prob, pInfo).FindPossibleRealRoots();
                case "estimate": return new SimplePolyOper(prob, pInfo).estimate();
                case "find_k_in_trinomial": return new SimplePolyOper(prob, pInfo).findKTrinomial();
                case "identify_the_common_factors": return new SimplePolyOper(prob, pInfo).findCommonFactors();
                case "poly_prime": return new SimplePolyOper(prob, pInfo).determineIfPrime();
                case "poly_leading_term": return new SimplePolyOper(prob, pInfo).leadingTerm();
                case "poly_leading_coefficient": return new SimplePolyOper(prob, pInfo).leadingCoefficient();
                case "poly_degree_leadingTerm_leadingCoefficient": return new SimplePolyOper(prob, pInfo).degreeLeadingTermAndLeadingCoefficient();
                case "perfect_square_polynomial": return new SimplePolyOper(prob, pInfo).determineIfPerfectSquare();
                case "complete_the_square": return new SimplePolyOper(prob, pInfo).CompleteTheSquareNewForPloy();
                case "long_addition": return new SimplePolyOper(prob, pInfo).longAddition(false);
                case "long_subtraction": return new SimplePolyOper(prob, pInfo).longSub(false);
                case "long_multiplication": return new SimplePolyOper(prob, pInfo).LongMult(false);
                case "reorder_the_polynomial_in_ascending_order": return new SimplePolyOper(prob, pInfo).ascendingOrder();
                // Ascending order returns the Oper's steps as they are, while descending order
                // falls back to the polynomial itself when the Oper gives no step.
                case "reorder_the_polynomial_in_descending_order": return AsItStands(new SimplePolyOper(prob, pInfo).descendingOrder(), prob, "Reorder the polynomial in descending order.");
                case "vector_length": return new SimplePolyOper(prob, pInfo).vector_length();
                // Both get a FactorStr of the whole problem as the expression to work on.
                case "binomial_theorem": return new CompoundFactorOper(prob, pInfo, false).binomialTheorem(new FactorStr(prob), true);
                case "pascals_triangle": return new CompoundFactorOper(prob, pInfo, false).PascalsTriangle(new FactorStr(prob));
                case "determine_if_factor": return new PolyListOper(prob, pInfo).determineIfFactor();
                case "determine_if_factor_using_synthetic_division": return new PolyListOper(prob, pInfo).determineIfFactorUsingSyntheticDivision();
                case "find_remainder": return new PolyListOper(prob, pInfo).find_remainder();
                case "find_LCM_using_GCF": return new PolyListOper(prob, pInfo).findLCMUsingGCF();
                case "find_the_polynomial_containing_the_factor": return new PolyListOper(prob, pInfo).findPolynomialContainingFactor();
                case "compare_expressions": return new PolyListOper(prob, pInfo).compareExpression();
                case "list_fact_lcm": return new PolyListOper(prob, pInfo).LCMPolyNew();
                // list_fact_lcd uses the same CompoundPolyOper.findLCD as find_lcd.
                case "list_fact_lcd": return new CompoundPolyOper(prob, pInfo).findLCD();
                case "find_GCF_for_list_of_numbers": return new PolyListOper(prob, pInfo).findGCFForPolyList();

                // Equations
                case "quadratic_eq": return new QuadraticEquationOper(prob, pInfo, var, prob).QuadraticEquation(true);
                case "solve_by_completing_the_square": return new QuadraticEquationOper(prob, pInfo, var, prob).SolveByCompleteTheSquare();
                // A function's roots are those of its right side, as disQuadratic takes them.
                case "nature_of_roots": return new QuadraticEquationOper(isFunction ? new FunctionStr(prob).RightSide.str : prob, pInfo, var, prob).NatureOfRoots();
                case "solve_by_factoring": return new EquationOper(prob, pInfo, var, prob).SolveByFactoring();
                // The derivative the topic text names ("Find dy/dx"), else dy/dx, as the text may be "Find @IMPLICIT".
                case "implicit": return new EquationOper(prob, pInfo, var, prob).ImplicitDiff(Regex.Match(_topicText + " dy/dx", @"d\w/d\w").Value);
                case "newtons_method":
                    // The equation and the first approximation "x1=…".
                    var newton = new EquationSystemStr(prob);
                    // Equation 0 is solved and the right side of equation 1 is the starting value:
                    // "x^2^-2=0,x1=1" gives "1".
                    return new EquationOper(newton.get_equation(0).str, pInfo, var, newton.get_equation(0).str).NewtonsMethod(newton.get_equation(1).RightSide.str);
                case "dydx_equal_zero": return new EquationOper(prob, pInfo, var, prob).dydxIsZero();
                case "find_complex_solutions": return new EquationOper(prob, pInfo, var, prob).SolveAllComplex();
                case "equation_zero": return new EquationOper(prob, pInfo, var, prob).Zeros();
                case "proof_bounds":
                    var bounded = new EquationIntervalStr(prob);
                    // EquationIntervalStr splits the equation from its interval; the two bounds go
                    // in as expressions.
                    return new EquationOper(bounded.Equation.str, pInfo, var, bounded.Equation.str).ProveUpperAndLowerBound(new ExprStr(bounded.Interval.leftBound), new ExprStr(bounded.Interval.rightBound));
                case "find_the_eq_given_the_roots": return new EquationOper(prob, pInfo, var, prob).FindTheEqGivenTheRoots();
                case "coeff_of_determination": return new EquationOper(prob, pInfo, var, prob).coefficientOfDetermination();
                case "eq_find_the_tangent_line_at_the_given_point_using_the_limit_definition": return new EquationOper(prob, pInfo, var, prob).FindTanUsingLimitDef();
                case "convert_log": return new EquationOper(prob, pInfo, var, prob).ConvertToLog();
                case "convert_exp": return new EquationOper(prob, pInfo, var, prob).ConvertToExp();
                case "convert_to_exponential":
                    // An equation gets fractional exponents through the equation Oper, an
                    // expression through PolyOper's convertToExp.
                    if (isEquation) return new EquationOper(prob, pInfo, var, prob).ConvertToFractionalExponents();
                    return new PolyOper(prob, pInfo).convertToExp();
                case "solve_singleVarEq_graphically": return new EquationOper(prob, pInfo, var, prob).SolveGraphically();
                // EquationOperCore, not EquationOper, is built for the standard form.
                case "find_standard_form": return new EquationOperCore(prob, pInfo, var, prob).FindStandardForm();
                case "find_xy_constant_of_variation": return new LinearEquationOper(prob, pInfo, var, prob).FindxyConstantOfVariation();
                case "para_slope": return new LinearEquationOper(prob, pInfo, var, prob).ParaSlope();
                case "perp_slope": return new LinearEquationOper(prob, pInfo, var, prob).PerpSlope();
                case "equation_parallel_any": return new LinearEquationOper(prob, pInfo, var, prob).ParallelAny();
                case "equation_perp_any": return new LinearEquationOper(prob, pInfo, var, prob).PerpAny();
                case "parabola_std_form": return new ConicOper(prob, pInfo).ParabolaStdForm();
                // A polynomial is the parabola y=polynomial, as the first commit's callers hand it on.
                case "conic_section":
                // Text with no "=" is wrapped as "y=" plus the expression: "x^2^-4x+3" becomes
                // "y=x^2^-4x+3". Conic sections and the parabola topic call SetupConic with no
                // flags.
                case "function_parabola": return new ConicOper(isEquation ? prob : "y=" + prob, pInfo).SetupConic();
                case "function_vertex":
                // The vertex topics differ from the axis topics only in which of SetupConic's four
                // flags is true: the first here, the fourth below.
                case "vertex_equation": return new ConicOper(isEquation ? prob : "y=" + prob, pInfo).SetupConic(true, false, false, false);
                case "axis_of_symmetry_equation":
                case "function_axis_of_symmetry": return new ConicOper(isEquation ? prob : "y=" + prob, pInfo).SetupConic(false, false, false, true);
                // Each component topic sets one named argument of ConicComponents; the conic foci
                // and parabola focus topics share the foci flag.
                case "conic_center": return new ConicOper(prob, pInfo).ConicComponents(centerOnly: true);
                case "conic_vertices": return new ConicOper(prob, pInfo).ConicComponents(verticesOnly: true);
                case "conic_foci":
                case "parabola_Focus": return new ConicOper(prob, pInfo).ConicComponents(fociOnly: true);
                case "hyperbola_eccentricity": return new ConicOper(prob, pInfo).ConicComponents(eccentricityOnly: true);
                case "hyperbola_focalparameter": return new ConicOper(prob, pInfo).ConicComponents(focalParamOnly: true);
                case "parabola_directrix": return new ConicOper(prob, pInfo).ConicComponents(directrixOnly: true);
                // EquationIntervalOper parses the equation and interval together; the eq_ and
                // func_ forms of a topic share its method.
                case "equation_interval": return new EquationIntervalOper(prob, pInfo).EquationInterval();
                case "eq_algebraic_rate_of_change":
                case "func_algebraic_rate_of_change": return new EquationIntervalOper(prob, pInfo).AlgebraicAvgRateOfChange();
                case "eq_root_is_on_interval":
                case "func_root_is_on_interval": return new EquationIntervalOper(prob, pInfo).ProveRootOnInterval();
                case "root_mean_square": return new EquationIntervalOper(prob, pInfo).RootMeanSquare();
                case "eq_area_under_curve":
                case "func_area_under_curve": return new EquationIntervalOper(prob, pInfo).AreaUnderTheCurve();
                // EquationPointOper reads both the equation or point data from the one problem
                // text.
                case "circle_equation": return new EquationPointOper(prob, pInfo).equationCircle();
                case "para_line_point": return new EquationPointOper(prob, pInfo).paraEq();
                case "perp_line_point": return new EquationPointOper(prob, pInfo).perpEq();
                case "parabola_vertex_directrix": return new EquationPointOper(prob, pInfo).ParabolaGivenVertexDirectrix();
                case "parabola_focus_directrix": return new EquationPointOper(prob, pInfo).ParabolaGivenFocusDirectrix();
                // The inequality Opers take the variable before the ProblemInfo, unlike most
                // constructors here.
                case "multi_ineq_solve": return new MultiInequalityOper(prob, var, pInfo).solve();
                case "union": return new MultiInequalityOper(prob, var, pInfo).Union();
                // intersection calls unionIntersect, while union calls Union.
                case "intersection": return new MultiInequalityOper(prob, var, pInfo).unionIntersect();
                case "ineq_to_set_notation": return new MultiInequalityOper(prob, var, pInfo).ConvertFromIneqToSetNotation();
                // SolutionSet gets the text as a method argument and no ProblemInfo.
                case "interval_to_set_notation": return new SolutionSet().ConvertFromIntervalToSetNotation(prob);
                // InequalitySystemOper takes only the text.
                case "ineq_system": return new InequalitySystemOper(prob).Solve();

                // Functions, equations and expressions through the class that sorts them
                case "abc_quadratic": return new PolyFunctionEquationOper(prob, pInfo).ABCQuadratic();
                case "dis_quadratic": return new PolyFunctionEquationOper(prob, pInfo).disQuadratic();
                case "roots":
                // Both root topics pass the topic's variable.
                case "function_roots_factor": return new PolyFunctionEquationOper(prob, pInfo).FindRoots(var);
                case "linear_factors": return new PolyFunctionEquationOper(prob, pInfo).FindFactors(var);
                case "real_zeros": return new PolyFunctionEquationOper(prob, pInfo).FindRealRootsRrt();
                case "find_maximum_roots": return new PolyFunctionEquationOper(prob, pInfo).FindMaxRealRoots();
                case "find_zeros_bounds": return new PolyFunctionEquationOper(prob, pInfo).FindZerosBounds();
                case "bounds": return new PolyFunctionEquationOper(prob, pInfo).UpperLowerBounds();
                case "sqrt_end_point": return new PolyFunctionEquationOper(prob, pInfo).sqrt_end_point();
                case "circle_vertex_form":
                case "ellipse_vertex_form":
                case "hyperbola_vertex_form":
                case "parabola_vertex_form":
                // The vertex forms of all four conics and of a function go to one method; the
                // expanded forms of circle, ellipse and hyperbola go to another.
                case "function_vertex_form": return new PolyFunctionEquationOper(prob, pInfo).conic_Vertex_Form();
                case "circle_expanded_form":
                case "ellipse_expanded_form":
                case "hyperbola_expanded_form": return new PolyFunctionEquationOper(prob, pInfo).conic_expanded_Form();
                case "absolute_value_to_pieceWise": return new PolyFunctionEquationOper(prob, pInfo).absolute_value_to_pieceWise();
                case "alg_increasing_decreasing": return new PolyFunctionEquationOper(prob, pInfo).IncreasingDecreasingAlgebra();
                case "calc_increasing_decreasing": return new PolyFunctionEquationOper(prob, pInfo).IncreasingDecreasingCalculus();
                case "step_by_step_graphing": return new PolyFunctionEquationOper(prob, pInfo).Graph();
                case "parent_func": return new PolyFunctionEquationOper(prob, pInfo).ParentFunction();
                case "one_transformation": return new PolyFunctionEquationOper(prob, pInfo).DescribeTransformation();
                case "critical_points": return new PolyFunctionEquationOper(prob, pInfo).FindCriticalPoints();
                case "find_the_derivative_using_the_limit_definition": return new PolyFunctionEquationOper(prob, pInfo).FindDerivativeUsingLimitDefinition();
                // The order comes from the topic text: "Find the 3rd Derivative" gives 3, no
                // number gives 2.
                case "nth_derivative": return new PolyFunctionEquationOper(prob, pInfo).FindNthDerivative(NthFromTopic());
                case "find_symmetry": return new PolyFunctionEquationOper(prob, pInfo).FindSymmetry();
                case "injective_one_to_one": return new PolyFunctionEquationOper(prob, pInfo).Injective();
                case "surjective_onto": return new PolyFunctionEquationOper(prob, pInfo).Surjective();
                case "concavity": return new PolyFunctionEquationOper(prob, pInfo).Concavity();
                case "find_inflection_points": return new PolyFunctionEquationOper(prob, pInfo).FindInflectionPoints();
                case "find_behavior": return new PolyFunctionEquationOper(prob, pInfo).FindBehavior();
                case "domain": return new PolyFunctionEquationOper(prob, pInfo).FindDomain();
                case "domain_graphically": return new PolyFunctionEquationOper(prob, pInfo).FindDomainGraphically();
                case "range_graphically": return new PolyFunctionEquationOper(prob, pInfo).FindRangeGraphically();
                case "undefined": return new PolyFunctionEquationOper(prob, pInfo).FindWhereUndefined();
                case "find_horizontal_tan_line": return new PolyFunctionEquationOper(prob, pInfo).FindHorizontalTangentLine();
                case "asymptotes": return new PolyFunctionEquationOper(prob, pInfo).FindAsymptotes();
                case "standard_form": return new PolyFunctionEquationOper(prob, pInfo).StandardForm();
                case "trig_amp_period_shift": return new PolyFunctionEquationOper(prob, pInfo).AmplitudePeriodPhaseShift();
                case "vertex_for_absolute_value": return new PolyFunctionEquationOper(prob, pInfo).AbsoluteValueVertex();
                case "inverse_func": return new PolyFunctionEquationOper(prob, pInfo).InverseFunction();
                case "maxMin_quadratic": return new PolyFunctionEquationOper(prob, pInfo).QuadraticMaxMin();
                case "integral_poly": return new PolyFunctionEquationOper(prob, pInfo).Integral();
                case "find_degree": return new PolyFunctionEquationOper(prob, pInfo).FindDegree();
                case "slope_yint":
                case "slope_yint_eq": return new PolyFunctionEquationOper(prob, pInfo).FindSlopeAndYInt();
                case "local_minmax": return new PolyFunctionEquationOper(prob, pInfo).LocalMinMax();
                case "anti_deriv": return new PolyFunctionEquationOper(prob, pInfo).AntiDerivative();
                case "table_solutions_linear": return new PolyFunctionEquationOper(prob, pInfo).SolutionsLinear();
                case "find_xy_constant_of_variation_quadratic": return new PolyFunctionEquationOper(prob, pInfo).QuadraticConstantOfVariation();
                case "odd_even_neither": return new PolyFunctionEquationOper(prob, pInfo).OddEvenNeither();
                case "check_continuous": return new PolyFunctionEquationOper(prob, pInfo).CheckContinuity();
                case "check_linear": return new PolyFunctionEquationOper(prob, pInfo).CheckLinear();
                case "identify_conic": return new PolyFunctionEquationOper(prob, pInfo).IdentifyConic();
                case "find_xy": return new PolyFunctionEquationOper(prob, pInfo).FindXYInts();
                // The two flags pick the line: (false, false) tangent, (true, false) normal,
                // (false, true) linearization.
                case "tangent_line": return new PolyFunctionEquationOper(prob, pInfo).findTangentLineconvertAllToFuncs(false, false);
                case "normal_line": return new PolyFunctionEquationOper(prob, pInfo).findTangentLineconvertAllToFuncs(true, false);
                case "linearization_at_a": return new PolyFunctionEquationOper(prob, pInfo).findTangentLineconvertAllToFuncs(false, true);
                case "inverse":
                    // A list goes to the data-list Oper; anything else, including every equation,
                    // since a list has no "=", goes to the function and equation Oper. Range and
                    // domain_range below split the same way.
                    if (isList) return new DataListOper(prob, pInfo).Inverse();
                    return new PolyFunctionEquationOper(prob, pInfo).Inverse();
                case "range":
                    if (isList) return new DataListOper(prob, pInfo).Range();
                    return new PolyFunctionEquationOper(prob, pInfo).FindRange();
                case "domain_range":
                    if (isList) return new DataListOper(prob, pInfo).DomainRange(false);
                    return new PolyFunctionEquationOper(prob, pInfo).FindDomainAndRange();
                // The center is read from the topic text after "Center " to its end, with π
                // written as "`", the solver's pi: "… Center (0,π)" gives "(0,`)". With no "Center
                // " the argument is "".
                case "given_two_points_find_circle_eq": return new LineSegmentOper(prob, pInfo).GivenTwoPointsFindCircleEq(Regex.Match(_topicText, "Center (.*)$").Groups[1].Value.Replace("π", "`"));
                // The same for a vertex, read after "Vertex ".
                case "given_two_points_find_parabola_eq": return new LineSegmentOper(prob, pInfo).GivenTwoPointsFindParabolaEq(Regex.Match(_topicText, "Vertex (.*)$").Groups[1].Value.Replace("π", "`"));
                case "slope_of_perpendicular_line":
                    // Text starting with "(", after any leading "+", is read as two points;
                    // anything else as an equation or function.
                    if (prob.TrimStart('+').StartsWith("(")) return new LineSegmentOper(prob, pInfo).FindPerSlopeToLineThroughTwoPoints();
                    return new PolyFunctionEquationOper(prob, pInfo).FindPerpendicularSlope();

                // Functions
                case "difference_quotient": return new FunctionOper(prob, pInfo).DifferenceQuotient();
                case "percent_rateofchange":
                    // The function and the value "x=a" where the rate is wanted.
                    var rate = new EquationSystemStr(prob).getAllEq();
                    // The first function is the one whose rate is wanted and the first other
                    // equation gives the point: "f(x)=x^2^,x=3" gives "3". Without one of them
                    // First throws InvalidOperationException, reported as the general failure.
                    return new FunctionOper(rate.First(e => e.isFunction()).str, pInfo).PercentageRateOfChange(rate.First(e => !e.isFunction()).RightSide.str);
                case "func_prime": return new FunctionOper(prob, pInfo).funcPrime();
                case "is_point_on_graph": return new FunctionOper(prob, pInfo).isPointOnTheGraph();
                case "determine_if_func_is_rational": return new FunctionOper(prob, pInfo).isFuncRational();
                case "proper_improper_rational_functions": return new FunctionOper(prob, pInfo).determineIfProperOrImproperFunc();
                case "rewrite_func_as_yEqual":
                case "rewrite_funcEqualLinear_as_yEqualLinear": return new FunctionOper(prob, pInfo).rewriteAsYEqual();
                case "eval_function_given_funcEval_and_slope": return new FunctionOper(prob, pInfo).evalFuncGivingFuncEvalAndSlope();
                case "func_find_the_tangent_line_at_the_given_point_using_the_limit_definition": return new FunctionOper(prob, pInfo).findTanUsingLimitDef();
                case "find_tangent_line_parallel_to_a_line": return new FunctionOper(prob, pInfo).findParallelTanLine();
                case "list_solutions_linear":
                case "func_list_solutions_linear": return new FunctionOper(prob, pInfo).listSolutionsLinear();
                case "func_avg_value":
                // OverInterval splits "f(x)=…,[a,b]" into the function's Oper and its bounds; each
                // lambda picks the method and uses the bounds as expressions.
                case "eq_avg_value": return OverInterval(prob, pInfo, (f, low, high, interval) => f.average(low, high));
                case "func_derivative_avg_value":
                case "eq_derivative_avg_value": return OverInterval(prob, pInfo, (f, low, high, interval) => f.derivativeAverageValue(low, high));
                case "func_mean_value_theorem":
                case "eq_mean_value_theorem": return OverInterval(prob, pInfo, (f, low, high, interval) => f.meanValueTheorem(low, high));
                case "func_absExtremaOnInterval": return OverInterval(prob, pInfo, (f, low, high, interval) => f.absoluteExtremaOnInterval(low, high));
                case "func_check_if_continuous_over_an_interval":
                // The continuity and differentiability checks take the interval's text and bound
                // strings instead of the expressions.
                case "eq_check_if_continuous_over_an_interval": return OverInterval(prob, pInfo, (f, low, high, interval) => f.CheckContinuousOverAnInterval(interval.str, interval.leftBound, interval.rightBound));
                case "func_check_if_differentiable_over_an_interval":
                case "eq_check_if_differentiable_over_an_interval": return OverInterval(prob, pInfo, (f, low, high, interval) => f.checkDifferentiableOverAnInterval(interval.str, interval.leftBound, interval.rightBound));
                case "eval_function": return new FunctionAndEquationOper(prob, pInfo).Evaluate();
                case "dq_evaluate": return new FunctionAndEquationOper(prob, pInfo).DifferenceQuotientEval();
                case "derivative_at_val":
                case "eval_derivative_eq":
                case "func_find_the_derivative_at_the_given_point":
                case "eq_find_the_derivative_at_the_given_point":
                // Five topics for a derivative at a point share DerivativeAtVal.
                case "poly_find_the_derivative_at_the_given_point": return new FunctionAndEquationOper(prob, pInfo).DerivativeAtVal();
                case "Piecwise_domain": return new PiecewiseFunctionOper(prob, pInfo).PiecewiseDomain();
                case "function_composition":
                case "composite_functions": return new MultipleFunctionOper(prob, pInfo).Composite();
                case "func_oper":
                case "func_sum":
                case "func_difference":
                case "func_product":
                // All five function-operation topics call the same RunOperation.
                case "func_quotient": return new MultipleFunctionOper(prob, pInfo).RunOperation();
                case "evaluate_syndiv_funcoper": return new MultipleFunctionOper(prob, pInfo).OperationValue(true);
                case "solve_func_system": return new MultipleFunctionOper(prob, pInfo).SolveFuncSys();
                case "two_func_transformation": return new MultipleFunctionOper(prob, pInfo).DescribeTransformation();
                case "find_eq_using_twoFuncEval": return new MultipleFunctionOper(prob, pInfo).FindEqUsingTwoFuncEval();
                case "find_slope_using_twoFuncEval": return new MultipleFunctionOper(prob, pInfo).FindSlopeUsingTwoFuncEval();

                // Relations
                case "relation_domain_range": return new RelationOper(prob, pInfo).relationDomainRange(true);
                case "points_domain_range": return new RelationOper(prob, pInfo).relationDomainRange(false);
                case "relation_inverse": return new RelationOper(prob, pInfo).relationInverse();
                // The inverse of a point list is taken by the data-list Oper, not by RelationOper.
                case "points_inverse": return new DataListOper(prob, pInfo).Inverse();
                case "determine_if_relation_is_one_to_one": return new RelationOper(prob, pInfo).determineIfOneToOne();
                case "determine_if_relation_is_onto": return new RelationOper(prob, pInfo).determineIfOnto();
                case "determine_if_relation_is_linear": return new RelationOper(prob, pInfo).DetermineIfLinear();
                case "func_bijective": return new RelationOper(prob, pInfo).dertermineIfBijective();

                // Systems
                case "systems_add": return new EquationSystemOper(prob, pInfo).SolveAddition();
                case "systems_sub": return new EquationSystemOper(prob, pInfo).SolveSubstitution(true);
                case "systems_cramer": return new EquationSystemOper(prob, pInfo).SolveCramer();
                case "systems_arb": return new EquationSystemOper(prob, pInfo).SolveArbitrary(new Collection<string>());
                case "systems_variation": return new EquationSystemOper(prob, pInfo).Variation();
                case "find_eq_of_variation_xyz": return new EquationSystemOper(prob, pInfo).VariationXyz();
                case "systems_variation_quadratic": return new EquationSystemOper(prob, pInfo).VariationQuadratic();
                case "systems_eq_roots": return new EquationSystemOper(prob, pInfo).FindEqGivenRoots();
                case "emp_formula": return new EquationSystemOper(prob, pInfo).EmpiricalFormula();
                case "derivative_chain": return new EquationSystemOper(prob, pInfo).ChainDerivative();
                case "find_constant_slope_eq": return new EquationSystemOper(prob, pInfo).FindConstantSlope();
                case "eval_function_rem": return new EquationSystemOper(prob, pInfo).EvalFuncRemainder();
                case "area_between_curves": return new EquationSystemOper(prob, pInfo).AreaBetweenTheCurves();
                case "eq_arcLength":
                case "func_arcLength": return new EquationSystemOper(prob, pInfo).ArcLength();
                case "line_plane_intersection_given_two_planes": return new EquationSystemOper(prob, pInfo).FindLinePlaneIntersectionGivenTwoPlanes();
                case "two_eq_transformation": return new EquationSystemOper(prob, pInfo).DescribeTransformation();
                case "point_two_eq": return new EquationSystemOper(prob, pInfo).SlopeInterceptFormUsing_twoEqs();
                case "evaluate_formula": return new EquationSystemOper(prob, pInfo).EvaluateFormula();
                case "find_other_trigs": return new EquationSystemOper(prob, pInfo).OtherTrig(false);
                case "find_other_trigs_iden": return new EquationSystemOper(prob, pInfo).OtherTrig(true);
                // Linear systems solved by a matrix method go to LinearEquationSystemOper; the
                // other system topics above use EquationSystemOper.
                case "gauss_jordan": return new LinearEquationSystemOper(prob, pInfo).SolveGauss();
                case "slope_systems": return new LinearEquationSystemOper(prob, pInfo).SlopeSystemEq();
                case "systems_parallel": return new LinearEquationSystemOper(prob, pInfo).EquationsParallel();
                case "systems_perp": return new LinearEquationSystemOper(prob, pInfo).EquationsPerpendicular();
                case "solve_using_the_inverse_coefficent_matrix": return new LinearEquationSystemOper(prob, pInfo).SolveUsingTheInverseCoefficentMatrix();
                case "vector_equality": return new LinearEquationSystemOper(prob, pInfo).VectorEquality();
                // The simplex topic builds SystemMaxOper from the text alone.
                case "systems_max": return new SystemMaxOper(prob).simplexMethod();

                // Points
                case "midpoint": return new LineSegmentOper(prob, pInfo).FindMidpoint();
                case "distance": return new LineSegmentOper(prob, pInfo).FindDistance(true);
                case "points_find_slope":
                case "rate_of_change_two_points": return new LineSegmentOper(prob, pInfo).FindSlope();
                case "slope_yint_two_points": return new LineSegmentOper(prob, pInfo).FindSlopeYInt();
                case "points_eq": return new LineSegmentOper(prob, pInfo).FindEquationWithPoints();
                case "two_points_slope":
                case "two_point_slope":
                // Three topic names share the point-slope method.
                case "point_slope": return new LineSegmentOper(prob, pInfo).FindPointSlopeEquation();
                case "twoPoints_OnePointwithVar_slopeEquation": return new LineSegmentOper(prob, pInfo).TwoPointsAndSlopeEquation();
                case "find_circle_eq_given_the_end_points_of_the_diameter": return new LineSegmentOper(prob, pInfo).FindCircleEqGivenDiameterEndPoints();
                case "position_vector": return new LineSegmentOper(prob, pInfo).position_vector();
                case "find_angle_between_the_vectors": return new LineSegmentOper(prob, pInfo).FindAngleBetweenTheVectors();
                case "point_quad": return new PointOper(prob, pInfo).FindQuadrant();
                case "point_to_rect": return new PointOper(prob, pInfo).ConvertToRect();
                case "point_to_polar": return new PointOper(prob, pInfo).ConvertToPolar();
                case "point_yint": return new PointOper(prob, pInfo).PointYintEquation();
                case "point_exp_func": return new PointOper(prob, pInfo).FindExpFunc();
                case "point_and_slope": return new PointOper(prob, pInfo).PointAndSlope();
                case "vector_norm": return new PointOper(prob, pInfo).Magnitude();
                case "find_sine": return new PointOper(prob, pInfo).FindSine();
                case "find_cosine": return new PointOper(prob, pInfo).FindCosine();
                case "find_tangent": return new PointOper(prob, pInfo).FindTangent();
                case "three_points_equation": return new ThreePointOper(prob, pInfo).FindEquation();
                case "find_ellipses_Eq": return new ThreePointOper(prob, pInfo).FindEllipseEq();
                case "find_hyperbola_Eq": return new ThreePointOper(prob, pInfo).FindHyperbolaEq();
                case "square_rectangle_area_three_points": return new ThreePointOper(prob, pInfo).FindSquarOrRectangleArea();
                case "square_rectangle_perimeter_three_points": return new ThreePointOper(prob, pInfo).FindSquarOrRectanglePerimeter();
                // Area and perimeter come in two forms: three points through ThreePointOper above,
                // four points through FourPointOper.
                case "square_rectangle_area": return new FourPointOper(prob, pInfo).FindSquarOrRectangleArea();
                case "square_rectangle_perimeter": return new FourPointOper(prob, pInfo).FindSquarOrRectanglePerimeter();
                case "polar_graph": return new PolarOper(prob, pInfo).Identify();

                // Trigonometry and triangles
                case "evaluate_trigonometry_sing":
                case "trig_exact": return new TrigExprOper(prob, pInfo).ExactValue();
                case "trig_unitcircle": return new TrigExprOper(prob, pInfo).UnitCircle();
                case "rationalize_trig_denominator": return new TrigExprOper(prob, pInfo).RationalizeDenominator();
                case "rationalize_numerator": return new TrigExprOper(prob, pInfo).RationalizeNumerator();
                case "sum_diff": return new TrigExprOper(prob, pInfo).SumDiff();
                case "trig_expand": return new TrigPolyOper(prob, pInfo).doubleAngles();
                case "right_triangle":
                // Both solver calls pass an empty first argument; only the flag differs, true for
                // triangles with a variable.
                case "solve_triangle": return new TriangleOper(prob, pInfo).Solve("", false);
                case "solve_triangle_withVar": return new TriangleOper(prob, pInfo).Solve("", true);

                // Numbers and conversions
                case "convert_deg_to_rad": return new ConversionOper(prob, pInfo).DegreeToRadians();
                case "convert_rad_to_deg": return new ConversionOper(prob, pInfo).RadiansToDegrees();
                case "convert_decimal_degrees_to_degrees_minutes_seconds": return new ConversionOper(prob, pInfo).DecimalDegreesToDegreesMinutesAndSeconds();
                case "convert_degree_minute_second_to_decimal": return new ConversionOper(prob, pInfo).convertDegreesMinutesAndSecondsToDecimal();
                case "reg_to_sci": return new ConversionOper(prob, pInfo).RegToScig();
                case "sci_to_reg": return new ConversionOper(prob, pInfo).SciToReg();
                case "supplement": return new ConversionOper(prob, pInfo).Supplement();
                case "complement": return new ConversionOper(prob, pInfo).Complement();
                case "reference_angle": return new ConversionOper(prob, pInfo).ReferenceAngle();
                case "c_to_f": return new ConversionOper(prob, pInfo).CtoF();
                case "f_to_c": return new ConversionOper(prob, pInfo).FtoC();
                case "convert_to_percent": return new ConversionOper(prob, pInfo).ConvertToPercent();
                case "convert_percentGrade_to_slope": return new ConversionOper(prob, pInfo).ConvertPercentGradeToSlope();
                case "convert_slope_to_percentGrade": return new ConversionOper(prob, pInfo).ConvertSlopeToPercentGrade();
                case "convert_Degree_to_percentGrade": return new ConversionOper(prob, pInfo).ConvertDegreeToPercentGrade();
                case "convert_percentGrade_to_Degree": return new ConversionOper(prob, pInfo).ConvertPercentGradeToDegree();
                case "rpm_to_rad": return new ConversionOper(prob, pInfo).RpmToRadiansPerSecond(prob);
                case "expanded_notation": return new NumberOper(prob).Expanded();
                // The argument numbers the place to round to, as these seven cases map them: 0
                // whole, 1 thousand, 2 hundred, 3 ten, 4 tenth, 5 hundredth, 6 thousandth.
                case "rounding_whole": return new NumberOper(prob).Round(0);
                case "rounding_thousand": return new NumberOper(prob).Round(1);
                case "rounding_hundred": return new NumberOper(prob).Round(2);
                case "rounding_ten": return new NumberOper(prob).Round(3);
                case "rounding_tenth": return new NumberOper(prob).Round(4);
                case "rounding_hundredth": return new NumberOper(prob).Round(5);
                case "rounding_thousandth": return new NumberOper(prob).Round(6);
                case "find_the_factors_for_a_number": return new NumberOper(prob).GetFactors();
                case "prime_factorization": return new NumberOper(prob).PrimeFactorization();
                case "prime_or_composite": return new NumberOper(prob).PrimeComposite();
                case "perfect_square_number": return new NumberOper(prob).DetermineIfPerfectSquare();
                case "is_Num_Rational": return new NumberOper(prob).DetermineIfRational();
                case "find_quadrant_of_an_angle": return new NumberOper(prob).FindQuadrantOfAnAngle();
                case "determine_set": return new NumberOper(prob).DetermineSet();
                case "number_sets":
                // The set-list topics go to NumberSetOper with ProblemInfo, while NumberOper above
                // gets only the text.
                case "determine_set_list": return new NumberSetOper(prob, pInfo).DetermineSet();
                case "power_set": return new NumberSetOper(prob, pInfo).power_set();
                case "set_cardinality": return new NumberSetOper(prob, pInfo).set_cardinality();
                case "find_quadratic_equation_given_the_solution_set": return new NumberSetOper(prob, pInfo).findQuadraticEqUsingSolutionSet();
                case "to_decimal": return new PercentOper(prob, pInfo).ConvertToDecimal();
                case "to_fraction":
                    // A ":" marks a ratio such as "3:4", handled by RatioOper; other input goes to
                    // PercentOper.
                    if (prob.Contains(":")) return new RatioOper(prob, pInfo).ToFraction();
                    return new PercentOper(prob, pInfo).ConvertToFraction();
                case "ratio_to_frac": return new RatioOper(prob, pInfo).ToFraction();
                case "ratio_eq": return new RatioOper(prob, pInfo).Compare();
                case "mixed_to_decimal": return new MixedNumber(prob, pInfo).ConvertMixedNumberToDecimal();
                case "improper_fraction": return new MixedNumber(prob, pInfo).toFraction();
                case "dec_to_mixed": return new MixedNumber(prob, pInfo).ConvertToMixedNumber();

                // Sequences and series
                case "identify_sequence": return new SequenceOper(prob, pInfo).IdentifySequence();
                case "find_next_number_in_sequence": return new SequenceOper(prob, pInfo).findTheNextTerm();
                // The term number comes from the topic text, as for the nth derivative; the
                // given-term and sum topics below do the same.
                case "find_first_nth": return new SequenceOper(prob, pInfo).FindTheNthTerm(NthFromTopic());
                case "find_first_nth_given": return new SequenceOper(prob, pInfo).FindTheNthTermGiven(NthFromTopic());
                case "sum_first_nth": return new SequenceOper(prob, pInfo).FindTheSumN(NthFromTopic());
                case "sum_infinite_series": return new SequenceOper(prob, pInfo).FindSumInfiniteSeries();
                case "sum_series":
                    // 1050 takes a list of terms (numSequence), which is summed as a sequence of that many terms.
                    if (isList) return new SequenceOper(prob, pInfo).FindTheSumN(prob.Split(',').Length);
                    // Any other series text is evaluated by SeriesOper with false, as for
                    // evaluate_series; the formula topic passes true.
                    return new SeriesOper(prob, pInfo).Evaluate(false);
                case "evaluate_series": return new SeriesOper(prob, pInfo).Evaluate(false);
                case "evaluate_series_formula": return new SeriesOper(prob, pInfo).Evaluate(true);
                case "series_converge": return new SeriesOper(prob, pInfo).CheckDivergent();

                // Statistics and probability
                case "mean":
                    // Any "table" in the text picks the frequency-table mean; otherwise the
                    // data-list mean.
                    if (prob.Contains("table")) return new FrequencyDistOper(prob, pInfo).mean();
                    return new DataListOper(prob, pInfo).Mean();
                case "variance":
                    // Variance and standard deviation use the list Oper for a list and the
                    // distribution Oper otherwise, which the discrete topics call directly.
                    if (isList) return new DataListOper(prob, pInfo).Variance();
                    return new StatDist(prob, pInfo).variance();
                case "stddev":
                    if (isList) return new DataListOper(prob, pInfo).StandardDev();
                    return new StatDist(prob, pInfo).stddev();
                case "median": return new DataListOper(prob, pInfo).Median(true);
                case "mode": return new DataListOper(prob, pInfo).Mode();
                case "arrange": return new DataListOper(prob, pInfo).Arrange();
                case "geom_mean": return new DataListOper(prob, pInfo).GeomMean();
                case "rms_mean": return new DataListOper(prob, pInfo).RmsMean();
                case "skew": return new DataListOper(prob, pInfo).Skew();
                case "mid_range": return new DataListOper(prob, pInfo).MidRange();
                case "five_number_summary": return new DataListOper(prob, pInfo).FiveNumberSummary();
                case "interquartile_range": return new DataListOper(prob, pInfo).InterquartileRange();
                case "lower_quartile": return new DataListOper(prob, pInfo).LowerOrFirstQuartile();
                case "upper_quartile": return new DataListOper(prob, pInfo).UpperOrThirdQuartile();
                case "find_midhinge": return new DataListOper(prob, pInfo).Midhinge();
                case "find_minimum": return new DataListOper(prob, pInfo).Minimum(true);
                case "find_maximum": return new DataListOper(prob, pInfo).Maximum(true);
                case "data_set_range": return new DataListOper(prob, pInfo).Range();
                case "statList_class_width": return new DataListOper(prob, pInfo).ClassWidth();
                case "statList_relative_frequency": return new DataListOper(prob, pInfo).RelativeFrequency();
                case "percentage_frequency": return new DataListOper(prob, pInfo).PercentageFrequency();
                case "frequency_distribution_create_grouped_table": return new DataListOper(prob, pInfo).CreateGroupedFreqDistTable();
                case "frequency_distribution_class_boundaries": return new FrequencyDistOper(prob, pInfo).boundaries();
                case "frequency_distribution_cumulative_frequency": return new FrequencyDistOper(prob, pInfo).cumulativeFrequency();
                case "frequency_distribution_find_class_limits": return new FrequencyDistOper(prob, pInfo).limits();
                case "frequency_distribution_find_class_midpoint": return new FrequencyDistOper(prob, pInfo).midpoints();
                case "frequency_distribution_find_class_width": return new FrequencyDistOper(prob, pInfo).classWidth();
                case "frequency_distribution_find_data_range_for_list": return new DataListOper(prob, pInfo).Range();
                case "frequency_distribution_mean": return new FrequencyDistOper(prob, pInfo).mean();
                case "frequency_distribution_median_class_interval": return new FrequencyDistOper(prob, pInfo).medianClassInterval();
                case "frequency_distribution_modalClass": return new FrequencyDistOper(prob, pInfo).modalClass();
                case "frequency_distribution_relative_frequency": return new FrequencyDistOper(prob, pInfo).relativeFrequency();
                case "frequency_distribution_std_deviation": return new FrequencyDistOper(prob, pInfo).standardDeviation();
                case "frequency_distribution_variance": return new FrequencyDistOper(prob, pInfo).variance();
                case "discrete_ev": return new StatDist(prob, pInfo).discrete_ev(false);
                case "discrete_var": return new StatDist(prob, pInfo).variance();
                case "discrete_sd": return new StatDist(prob, pInfo).stddev();
                case "distTable_two_properties": return new StatDist(prob, pInfo).distTableTwoProperties();
                case "distTable_find_probability_over_interval": return new StatDist(prob, pInfo).distTableFindProbabilityOverInterval();
                case "distTable_find_zScore": return new StatDist(prob, pInfo).distTableZScore();
                case "distTable_zScore_sign": return new StatDist(prob, pInfo).distTableZScoreSign();
                case "binomial_mean": return new Distribution(prob, pInfo).binomialMean();
                case "binomial_variance": return new Distribution(prob, pInfo).binomialVariance(false);
                case "binomial_stddev": return new Distribution(prob, pInfo).binomialStdDev();
                case "probability_binomial_distribution": return new Distribution(prob, pInfo).findProbabilityOfBinomialDistribution();
                case "std_error": return new Distribution(prob, pInfo).errorMean();
                case "event_probability_binomial": return new NormalDist(prob, pInfo).eventProbBinomial();
                case "approx_binomial_normal": return new NormalDist(prob, pInfo).approxBinomial();
                case "clt": return new NormalDist(prob, pInfo).clt();
                case "pvalue": return new NormalDist(prob, pInfo).pvalue();
                case "critical_t": return new NormalDist(prob, pInfo).criticalT();
                case "claim_mean": return new NormalDist(prob, pInfo).claimMean();
                case "t_value_conf": return new NormalDist(prob, pInfo).tValueConf();
                case "tvalue": return new NormalDist(prob, pInfo).tValue();
                case "tscore": return new NormalDist(prob, pInfo).tScore();
                case "z_prop": return new NormalDist(prob, pInfo).zProp();
                case "normal_zscore": return new NormalDist(prob, pInfo).zScore();
                case "prob_z_nonstd": return new NormalDist(prob, pInfo).zscoreNonstd();
                case "prob_norm_dist": return new NormalDist(prob, pInfo).findArea();
                // Parsed with the invariant culture, so "." is the decimal point whatever the
                // user's culture; text that isn't a number throws FormatException, reported as the
                // general failure.
                case "find_zscore": return new NormalDist(prob, pInfo).findZscore(float.Parse(prob, CultureInfo.InvariantCulture));
                case "prob_zscore": return new NormalDist(prob, pInfo).probZscore(prob);
                case "margin_of_error": return new NormalDist(prob, pInfo).marginOfError();
                case "max_error_estimate": return new NormalDist(prob, pInfo).maximumError();
                case "confidence_level": return new NormalDist(prob, pInfo).confidenceLevel();
                case "sample_size": return new NormalDist(prob, pInfo).sampleSize();
                case "zScore_FindThePercentageOfXvalues_belowTheGivenX": return new NormalDist(prob, pInfo).zScorePercentageOfXvaluesBelowGivenX(false, false);
                case "zScore_FindThePercentageOfXvalues_aboveTheGivenX": return new NormalDist(prob, pInfo).zScorePercentageOfXvaluesAboveGivenX(false, false);
                // The number of standard deviations is given as text, "1", "2" or "3".
                case "first_standard_deviation_range": return new NormalDist(prob, pInfo).stdDevRange("1");
                case "second_standard_deviation_range": return new NormalDist(prob, pInfo).stdDevRange("2");
                case "third_standard_deviation_range": return new NormalDist(prob, pInfo).stdDevRange("3");
                case "set_altHyp_given_nullHyp": return new NormalDist(prob, pInfo).setAltHyp();
                case "set_nullHyp_given_altHyp": return new NormalDist(prob, pInfo).setNullHyp();
                case "test_tail_given_altHyp": return new NormalDist(prob, pInfo).testTailGivenAltHyp();
                case "test_tail_given_nullHyp": return new NormalDist(prob, pInfo).testTailGivenNullHyp();
                case "test_statistic_z": return new NormalDist(prob, pInfo).testStatZ();
                case "regression":
                // Regression and correlation each have two topic names on one method.
                case "linear_regression": return new Tables(prob, pInfo).linearRegression();
                case "correlation":
                case "linear_correlation": return new Tables(prob, pInfo).linearCorrelation();
                case "table_function_rule": return new Tables(prob, pInfo).tableFunctionRule();
                case "solve_perm":
                // Permutations and combinations share Probability.solve.
                case "solve_comb": return new Probability(prob, pInfo).solve();
                // For the both and either topics, true marks independent or mutually exclusive
                // events and false the other kind.
                case "probability_of_both_independent_events": return new ProbabilityFunc(prob, pInfo).probOfBothEvents(true);
                case "probability_of_both_dependent_events": return new ProbabilityFunc(prob, pInfo).probOfBothEvents(false);
                case "probability_of_Either_events_mutually_exclusive": return new ProbabilityFunc(prob, pInfo).probOfEitherEvents(true);
                case "probability_of_Either_events_not_mutually_exclusive": return new ProbabilityFunc(prob, pInfo).probOfEitherEvents(false);
                case "probability_of_both_events_for_not_mutually_exclusive_events": return new ProbabilityFunc(prob, pInfo).probOfBothNotMutuallyExclusiveEvents();
                case "probability_of_complement_event": return new ProbabilityFunc(prob, pInfo).probOfComplementEvents();
                case "prob_of_event_given_another_event": return new ProbabilityFunc(prob, pInfo).probOfEventGivenAnotherEvent(true);
                case "prob_of_independent_event_given_another_independent_event": return new ProbabilityFunc(prob, pInfo).probOfEventGivenAnotherEvent(false);
                case "determine_if_dependent_or_independent_events": return new ProbabilityFunc(prob, pInfo).determineIfDependentOrIndependentEvents();
                case "determine_if_mutually_exclusive_events": return new ProbabilityFunc(prob, pInfo).determineIfMutuallyExclusiveEvents();

                // Matrices and vectors
                case "solve_matrix": return new MatrixEquationOper(prob, pInfo).solveMatrix();
                case "matrix_equation": return new MatrixEquationOper(prob, pInfo).simplifyMatrixEquation();
                case "determinant": return new MatrixOper(prob, pInfo).determinant();
                case "matrix_echelon": return new MatrixOper(prob, pInfo).reducedRowEchelon(false, false);
                case "matrix_nullspace": return new MatrixOper(prob, pInfo).nullspace();
                // MatrixOper.inverse writes the double matrix [A|I] that DoubleMatrixOper reduces.
                case "matrix_inverse": return new MatrixOper(prob, pInfo).inverse();
                // DoubleMatrixOper builds from the text alone; matrix_inverse above goes through
                // MatrixOper.
                case "matrix_oper_inverse": return new DoubleMatrixOper(prob).findInverse();
                case "solve_matrixEq_plus_setOfMatrices_for_each_var_but_one": return new EquationMatrixSysOper(prob, pInfo).Solve();
                // The linear transformation and vector set topics take only the text.
                case "trans_kernel": return new LinearTransformation(prob).kernel();
                case "project_vect": return new LinearTransformation(prob).project();
                case "preimage_vect": return new LinearTransformation(prob).preImage();
                case "column_space": return new LinearTransformation(prob).determineColumnSpace();
                case "matrix_transform_prove": return new LinearTransformation(prob).prove();
                case "linear_dep_set": return new VectorSet(prob).findLinearDependence();
                case "iset_basis": return new VectorSet(prob).basis();
                case "nullspace_set": return new VectorSet(prob).nullspace();
                case "iset_dim": return new VectorSet(prob).dimension();
                case "vector_arith": return new VectorPoly(prob, pInfo).simplify();

                // Chemistry
                case "balance": return new ChemEquationOper(ChemistryText(prob), pInfo).balance();
                // MoleculeOper then also drops the subscript marks and the coefficient before the
                // molar mass is summed.
                case "mass_of_molecule": return new MoleculeOper(ChemistryText(prob), pInfo).moleMass();
                case "atomic_mass": return new ElementOper(ChemistryText(prob), pInfo).AtomicMass();
                case "atomic_number": return new ElementOper(ChemistryText(prob), pInfo).AtomicNumber();
                case "protons": return new ElementOper(ChemistryText(prob), pInfo).NumberOfProtons();
                case "electrons": return new ElementOper(ChemistryText(prob), pInfo).NumberOfElectrons();
                case "neutrons": return new ElementOper(ChemistryText(prob), pInfo).NumberOfNeutrons();
                case "elec_config": return new ElementOper(ChemistryText(prob), pInfo).ElectronConfig();
                case "mass_of_atom": return new ElementOper(ChemistryText(prob), pInfo).MassOfSingleAtom();
                case "concentration": return new Solutions(ChemistryText(prob), pInfo).concentration();
                case "mass_of_solute": return new Solutions(ChemistryText(prob), pInfo).massOfSolute();
                case "moles_of_solute": return new Solutions(ChemistryText(prob), pInfo).molesOfSolute();
                case "find_mass": return new StoichiometryOper(ChemistryText(prob), pInfo).findMass();
                case "find_volume": return new StoichiometryOper(ChemistryText(prob), pInfo).findVolume();
                case "specific_heat": return new HeatCurve(ChemistryText(prob), pInfo).specificHeat();
                case "warm_water": return new HeatCurve(ChemistryText(prob), pInfo).warmWater();
                case "mass_req_heat": return new HeatCurve(ChemistryText(prob), pInfo).massReq();
                case "ph": return new AcidBases(ChemistryText(prob), pInfo).ph();
                case "type_of_ion": return new IonOper(ChemistryText(prob)).typeOfIon();
                case "find_partial": return new DaltonsLaw(ChemistryText(prob)).findPartialPressures();

                // Finance
                case "simple_interest": return new FinanceOper(prob).simpleInterest();
                case "future_value": return new FinanceOper(prob).futureValue();
                case "future_value_continuous": return new FinanceOper(prob).futureValueContinuous();
                case "present_value": return new FinanceOper(prob).presentValue();
                case "rate_of_return": return new FinanceOper(prob).rateOfReturn();

                // Word problems
                case "physics_word_probs": return new UnitProcessor(prob, pInfo).solve(_topicText);
                case "word_prob_template": return new WordProblems(prob, pInfo).solve();
            }
            // Method names of two lowercase words joined by "_to_" are tried as unit conversions:
            // "ft_to_in" gives "ft" and "in". A name with more underscores, a digit or a capital
            // doesn't match.
            Match conversion = Regex.Match(method, "^([a-z]+)_to_([a-z]+)$");
            StepHolder converted = conversion.Success ? ConvertUnits(prob, conversion.Groups[1].Value, conversion.Groups[2].Value) : null;
            // Null means the conversion table has no such units, so the topic counts as
            // unsupported.
            if (converted != null)
            {
                return converted;
            }
            // Solve shows this message as it stands, unlike other exceptions.
            throw new NotSupportedException("This topic can't be solved yet.");
        }

        /// <summary>
        /// The Oper of an expression: PolyOper for a sum of terms, ExprOper for a single term.
        /// </summary>
        private static IOperations ExpressionOper(string prob, ProblemInfo pInfo)
        {
            // More than one term, such as "+x+1", goes to PolyOper; a single term, such as
            // "+3x^2^", to ExprOper. Both are returned as IOperations, so the callers' Simplify
            // and Factor work on either.
            if (new PolyStr(prob).numberOfTerms > 1)
            {
                return new PolyOper(prob, pInfo);
            }
            return new ExprOper(prob, pInfo);
        }

        /// <summary>
        /// The simplifiers and the solver give no steps for a problem already in the form asked for (as
        /// the first commit's QuadraticEquationOper notes); the answer is then the problem as it stands.
        /// </summary>
        private static StepHolder AsItStands(StepHolder steps, string prob, string explanation)
        {
            // ExprOper.simplify gives null, not an empty holder, for a term of two characters or fewer.
            steps = steps ?? new StepHolder();
            // Only an empty result is replaced; any step the Oper gave is kept, and the holder
            // passed in is changed and returned, not copied.
            if (steps.Count == 0)
            {
                // The problem text, as given to the Oper, becomes the single step with the
                // caller's explanation.
                steps.add(prob, explanation);
            }
            return steps;
        }

        /// <summary>
        /// Topics on a function over an interval ("f(x)=x^2^,[0,2]"): the function's Oper and the
        /// interval's bounds.
        /// </summary>
        private static StepHolder OverInterval(string prob, ProblemInfo pInfo, Func<FunctionOper, ExprStr, ExprStr, IntervalStr, StepHolder> operation)
        {
            // For "f(x)=x^2^,[0,2]" the Oper gets "f(x)=x^2^" only, the bounds are "0" and "2",
            // and the whole interval goes along for the methods that want its text.
            var parts = new EquationIntervalStr(prob);
            return operation(new FunctionOper(parts.Equation.str, pInfo), new ExprStr(parts.Interval.leftBound), new ExprStr(parts.Interval.rightBound), parts.Interval);
        }

        /// <summary>
        /// Unit topics such as "ft_to_in": the number of the problem in the first unit, converted
        /// along the engine's conversion table to the second; null when the table has no such
        /// units.
        /// </summary>
        private static StepHolder ConvertUnits(string prob, string from, string to)
        {
            // Unit types are gathered from the From side of each conversion, so a unit that only
            // ever appears as a target is not found.
            var types = global::Solver.Solver2.Factors.UnitConversion.Conversions.Select(c => c.From).ToList();
            // A name matches a type's text exactly or with an "s" added: "meter" finds "meter" or
            // "meters"; the first match wins.
            var fromType = types.FirstOrDefault(t => t.ToString() == from || t.ToString() == from + "s");
            var toType = types.FirstOrDefault(t => t.ToString() == to || t.ToString() == to + "s");
            // An unknown unit on either side gives null, and SolveMethod then throws
            // NotSupportedException.
            if (fromType == null || toType == null)
            {
                return null;
            }
            // The first number in the problem, with an optional sign and decimal part: "+12.5ft"
            // gives "+12.5", ".5" gives ".5". A problem with no digits passes "".
            var number = global::Solver2.Parser.SolverParser.MakeNode(Regex.Match(prob, @"[-+]?[0-9]*\.?[0-9]+").Value);
            // The number times the source unit is the quantity that GetConversionSteps converts to
            // the target unit.
            var numUnit = new global::Solver2.Operators.BinaryOperators.Multiplication(number, new global::Solver.Solver2.Factors.Unit(fromType));
            return global::Solver.Solver2.Factors.Unit.GetConversionSteps(numUnit, new global::Solver.Solver2.Factors.Unit(toType));
        }

        /// <summary>
        /// The problem as the chemistry methods read it, as typed: the solver's text without the
        /// sign it puts before each term and subscript ("+H「+2」+O「+2」" gives "H「2」+O「2」"),
        /// and a share with the space before its gas that the product dropped ("+78%N「+2」" gives
        /// "78% N「2」").
        /// </summary>
        public static string ChemistryText(string str)
        {
            // The inner Replace drops a "+" at the start or after whitespace, "=", "(", ">", ","
            // or "「", so a "+" joining two terms, as in "」+O", stays. The outer one then puts a
            // space after each "%" that a letter follows; in this order "+78%N" becomes "78%N" and
            // then "78% N".
            return Regex.Replace(Regex.Replace(str, @"(^|[\s=(>,「])\+", "$1"), "%(?=[A-Za-z])", "% ");
        }

        /// <summary>
        /// Puts the solver's sign in front of every term that has none: at the start and after
        /// an opening bracket, "=", ",", an opening exponent mark "^" and the fraction and
        /// exponent tags; for example "x^2^-5x+6" gives "+x^+2^-5x+6". The callers pass
        /// pInfo as null; the signs don't depend on the problem's settings.
        /// </summary>
        public static string addInitialPlusSigns(string str, ProblemInfo pInfo = null)
        {
            var sb = new StringBuilder();
            // One flag per bracket depth, telling whether a "^" exponent is open at that depth;
            // nesting past 11 levels shares the last slot.
            var openExp = new bool[12];
            int depth = 0;
            // True where a term begins: at the start, after an opening bracket, an opening "^",
            // "=", ",", or an opening "<F>" or "<E>" tag.
            bool termStart = true;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // A tag is three characters, "<", one letter, ">"; any other "<" is an ordinary
                // character.
                bool isTag = c == '<' && i + 2 < str.Length && str[i + 2] == '>';
                // No sign is added before "+", "-", "*", a closing bracket, a comma or a lowercase
                // tag such as "<e>": "(-x)" gives "+(-x)", while "x" after "(" gives "(+x".
                if (termStart && c != '+' && c != '-' && c != '*' && c != ')' && c != ']' && c != '}' && c != ','
                    && !(isTag && char.IsLower(str[i + 1])))
                {
                    sb.Append('+');
                }
                // Only the first character of a term can get a sign.
                termStart = false;
                if (isTag)
                {
                    // The tag is copied whole and the index skips its last two characters. After
                    // "<F>" or "<E>" a new term starts, so "<E>2<e>" gives "<E>+2<e>"; after any
                    // other tag it doesn't.
                    sb.Append(str, i, 3);
                    termStart = str[i + 1] == 'F' || str[i + 1] == 'E';
                    i += 2;
                    continue;
                }
                sb.Append(c);
                if (c == '(' || c == '[' || c == '{')
                {
                    // An opening bracket starts a term and goes one level deeper, capped at the
                    // last flag.
                    depth = Math.Min(depth + 1, openExp.Length - 1);
                    termStart = true;
                }
                else if (c == ')' || c == ']' || c == '}')
                {
                    // Floored at 0, so an unmatched closing bracket can't take the depth below the
                    // first flag.
                    depth = Math.Max(depth - 1, 0);
                }
                else if (c == '^')
                {
                    // Each "^" toggles its depth's flag: the first opens an exponent and starts a
                    // term, the second closes it. "x^2^-5x+6" gives "+x^+2^-5x+6"; in "x^(y^2^)^"
                    // the inner pair has its own depth, giving "+x^+(+y^+2^)^".
                    openExp[depth] = !openExp[depth];
                    termStart = openExp[depth];
                }
                else if (c == '=' || c == ',')
                {
                    // After "=" or "," a new term starts: "a=b" gives "+a=+b".
                    termStart = true;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes implied products with an explicit "*": a number or ")" before "(", a letter or
        /// π, and ")" before a number; for example "2x(x+1)(x-1)" gives "2*x*(x+1)*(x-1)".
        /// </summary>
        public static string addStar(string str)
        {
            // The first alternative puts "*" between a digit, ")" or "`" (the solver's pi) and a
            // following "(", lowercase letter or "`": "3a" gives "3*a", "2`" gives "2*`", "(a)(b)"
            // gives "(a)*(b)". The second puts one between ")" and a digit: "(x+1)2" gives
            // "(x+1)*2". The lookarounds match no characters, so only the "*" is inserted;
            // capitals and letter pairs such as "xy" are left alone.
            return Regex.Replace(str, @"(?<=[0-9)`])(?=[(a-z`])|(?<=\))(?=[0-9])", "*");
        }

        /// <summary>
        /// Turns the exponent tags "&lt;E&gt;…&lt;e&gt;" back into the solver's "^…^" marks. With
        /// parenthesize, an exponent of more than one number or letter is put in parentheses,
        /// so it keeps its grouping once only the opening "^" is written: "x&lt;E&gt;2x+1&lt;e&gt;"
        /// gives "x^(2x+1)^".
        /// </summary>
        public static string replaceExpTags(string str, bool parenthesize)
        {
            // Both tags become "^", so "x<E>2<e>" gives "x^2^"; without parenthesize that is the
            // result.
            str = str.Replace("<E>", "^").Replace("<e>", "^");
            if (!parenthesize)
            {
                return str;
            }
            var sb = new StringBuilder();
            // Per bracket depth: where the open exponent's text starts in sb, and whether an
            // exponent is open there; nesting past 11 levels shares the last slot.
            var openAt = new int[12];
            var isOpen = new bool[12];
            int depth = 0;
            foreach (char c in str)
            {
                // A "^" at a depth with an open exponent closes it; the exponent is the text
                // appended since the opening "^".
                if (c == '^' && isOpen[depth])
                {
                    string exponent = sb.ToString(openAt[depth], sb.Length - openAt[depth]);
                    // Left bare: a single signed number such as "-3" or "2.5", one letter or "`",
                    // or text that starts with "(" and ends with ")". Anything else, "2x+1" for
                    // one, is wrapped.
                    if (!Regex.IsMatch(exponent, @"^[+-]?([0-9.]+|[a-zA-Z`])$") && !(exponent.StartsWith("(") && exponent.EndsWith(")")))
                    {
                        // The "(" goes in where the exponent starts, after the opening "^"; the
                        // ")" is appended before the closing "^" is, so "x^2x+1^" becomes
                        // "x^(2x+1)^".
                        sb.Insert(openAt[depth], '(').Append(')');
                    }
                    isOpen[depth] = false;
                }
                else if (c == '^')
                {
                    isOpen[depth] = true;
                    // sb.Length + 1 because the opening "^" itself is appended at the end of this
                    // pass, so the exponent starts just after it.
                    openAt[depth] = sb.Length + 1;
                }
                else if (c == '(' || c == '[')
                {
                    // Brackets change the depth, so a "^" pair inside parentheses within an
                    // exponent pairs at its own level and doesn't close the outer one.
                    depth = Math.Min(depth + 1, openAt.Length - 1);
                }
                else if (c == ')' || c == ']')
                {
                    depth = Math.Max(depth - 1, 0);
                }
                // Every character, "^" included, is copied; only the parentheses are added.
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns the solver's roots "~;n;radicand~" into root tags: "~;3;(x)~" gives
        /// "&lt;R&gt;&lt;I&gt;3&lt;i&gt;(x)&lt;r&gt;", which the input format then writes as "~3:(x)" (or "~(x)" for index 2).
        /// Text already in tags is left as it is.
        /// </summary>
        public static string changeRootToInput(string str)
        {
            // Each root opening "~;index;" becomes "<R><I>index<i>"; [^;~]* keeps the index from
            // running past a ";" or "~", so "~;3;(x)~" gives "<R><I>3<i>(x)~".
            str = Regex.Replace(str, "~;([^;~]*);", "<R><I>$1<i>");
            // Every "~" left then becomes the closing "<r>", giving "<R><I>3<i>(x)<r>"; text with
            // no "~" comes back unchanged.
            return str.Replace("~", "<r>");
        }
    }
}
