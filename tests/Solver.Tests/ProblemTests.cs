/*
 * Runs the solver end to end under xUnit. Each test builds a Problem from MathML or plain text, a
 * subject, a topic number with its topic text and an English culture, then calls Solve and
 * compares the last step, the step list or the steps' HTML with a fixed expected string. Most
 * tests go through the private Solve helper, which hands the Problem back through an out parameter
 * so success and _errorMessage can be read afterwards. A few tests call lower-level types
 * directly, such as EquationSystemOper, LinearEquationSystemOper, ConicStr, VectorPoly, Problem's
 * static text helpers, the topic menu and the example generator. Many comparisons first strip
 * every "+", so "x=+2,+3" is compared as "x=2,3".
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Solver;
using Solver.Input;
using Xunit;

// The program runs SolverSetup.Initialize once; test classes run in parallel would fill the
// shared static tables (Variables, Language, ChapterMenu) from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solver.Tests
{
    /// <summary>
    /// Tests run one at a time because of the assembly attribute. The local Problem variable that
    /// many tests reuse holds whichever Problem the latest Solve call produced, so each success
    /// check refers to the call just before it.
    /// </summary>
    public class ProblemTests
    {
        /// <summary>
        /// x^2-5x+6=0 in the full div and math wrapping that Problem takes, for tests that build
        /// their Problem or topic list without the helper. It factors as (x-2)(x-3), so its roots
        /// are 2 and 3.
        /// </summary>
        private const string Quadratic = "<div><math><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>5</mn><mi>x</mi><mo>+</mo><mn>6</mn><mo>=</mo><mn>0</mn></math></div>";

        /// <summary>
        /// Fills the shared tables, then builds and solves one Problem for the given topic. The
        /// subject is Algebra and the culture English whatever the topic, which is why limits,
        /// statistics and vectors also pass through here. Each call replaces the caller's earlier
        /// Problem through the out parameter.
        /// </summary>
        private static StepHolder Solve(string math, int topicId, string topicText, out Problem problem)
        {
            // Runs on every use and not once per class, so every test fills the static tables
            // before reading them, whichever test runs first.
            SolverSetup.Initialize();
            // Callers pass a bare run of MathML elements; the div and math wrapping turns it into
            // the same form as the full strings built elsewhere in this file.
            problem = new Problem("<div><math>" + math + "</math></div>", "Algebra", topicId, topicText, new CultureInfo("en"));
            return problem.Solve();
        }

        /// <summary>
        /// PopulateSubjects lists the topic texts offered for an input, here with only the algebra
        /// flag set on ProductName. The words collection goes in by ref, so the method may hand
        /// back a different collection. A quadratic equation must offer the exact text "Solve for
        /// x" and at least one entry that mentions Factor.
        /// </summary>
        [Fact]
        public void TopicsForAQuadraticEquationIncludeSolveAndFactor()
        {
            SolverSetup.Initialize();
            var words = new Collection<WordInfo>();

            string[] topics = ChapterMenu.PopulateSubjects(Quadratic, "", "", "", new ProductName { isAlgebra = true }, ref words, "en");

            Assert.Contains("Solve for x", topics);
            Assert.Contains(topics, t => t.Contains("Factor"));
        }

        /// <summary>
        /// x^2-5x+6=0 must end in both roots, and the regex accepts either order. The second check
        /// goes through the helper: x/2+1=4 loses the 1 to give x/2=3, and doubling gives x=6.
        /// </summary>
        [Fact]
        public void SolvingForTheSolveTopicEndsInBothRoots()
        {
            SolverSetup.Initialize();
            var problem = new Problem(Quadratic, "Algebra", 1, "Solve for x", new CultureInfo("en"));

            StepHolder steps = problem.Solve();

            // Passing _errorMessage as the assertion message shows the solver's own reason
            // whenever success is false.
            Assert.True(problem.success, problem._errorMessage);
            Assert.Matches(@"^x=(2,3|3,2)$", steps.last.Replace("+", ""));
            Assert.Equal("x=6", Solve("<mfrac><mi>x</mi><mn>2</mn></mfrac><mo>+</mo><mn>1</mn><mo>=</mo><mn>4</mn>", 1, "Solve for x", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// y=2x+1 is already solved for y, so the last step is the input itself. With the plus
        /// signs stripped, 2x+1 reads as 2x1.
        /// </summary>
        [Fact]
        public void AnEquationAlreadySolvedForTheVariableIsItsOwnAnswer()
        {
            Problem problem;
            string line = "<mi>y</mi><mo>=</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>";
            Assert.Equal("y=2x1", Solve(line, 1, "Solve for y", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// (x+1)|x-2| splits at x=2. For x≥2 the bars drop and the product is x^2-x-2. Below 2 the
        /// sign flips to -x^2+x+2. The expected text keeps the solver's signs and wrappers, so
        /// nothing is stripped here.
        /// </summary>
        [Fact]
        public void AnAbsoluteValueTimesAFactorIsRewrittenAsTwoPieces()
        {
            Problem problem;
            string abs = "<mfenced><mrow><mi>x</mi><mo>+</mo><mn>1</mn></mrow></mfenced><mo>&InvisibleTimes;</mo><mrow><mo>|</mo><mrow><mi>x</mi><mo>-</mo><mn>2</mn></mrow><mo>|</mo></mrow>";
            Assert.Equal("<W>+x^+2^-x-2,+x>=+2:-x^+2^+x+2,+x<+2<w>", Solve(abs, 683, "Rewrite the Absolute Value as Piecewise", out problem).last);
        }

        /// <summary>
        /// Every Problem here uses the Chemistry subject and its own topic number, and each check
        /// looks at the last step or the step HTML. Iron's atomic number, 26, comes back as a count
        /// of protons.
        /// </summary>
        [Fact]
        public void ChemistryProblemsReachTheChemistryMethodsAsTyped()
        {
            SolverSetup.Initialize();
            // The chemistry methods read the text without the Solver's signs: "Fe", not "+Fe".
            var problem = new Problem("<math><mi>Fe</mi></math>", "Chemistry", 530, "", new CultureInfo("en"));
            Assert.Equal("26 protons", problem.Solve().last.Replace("+", ""));
            string water = "<msub><mi>H</mi><mn>2</mn></msub><mo>+</mo><msub><mi>O</mi><mn>2</mn></msub><mo>=</mo><msub><mi>H</mi><mn>2</mn></msub><mi>O</mi>";
            problem = new Problem("<math>" + water + "</math>", "Chemistry", 537, "Balance", new CultureInfo("en"));
            StepHolder steps = problem.Solve();
            // Two waters need four hydrogen atoms, so the balanced equation has 2H2 and 2H2O. That
            // gives 4 H and 2 O on each side.
            Assert.Equal("2H「2」+O「2」=>2H「2」O", steps.last);
            // The first step's subscript of words is drawn in its math.
            Assert.Contains("<mi>n</mi>", steps.ToHTML(new CultureInfo("en"), true));
            // A molecule whose coefficient is already set keeps the one "+" its text carries.
            string rust = "<mi>Fe</mi><mo>+</mo><msub><mi>O</mi><mn>2</mn></msub><mo>=</mo><msub><mi>Fe</mi><mn>2</mn></msub><msub><mi>O</mi><mn>3</mn></msub>";
            // The atom count matches on both sides: 4 Fe and 6 O on the left, 2×2 Fe and 2×3 O on
            // the right. The Fe already carries its own "+" in the text.
            Assert.Equal("4Fe+3O「2」=>2Fe「2」O「3」", new Problem("<math>" + rust + "</math>", "Chemistry", 537, "Balance", new CultureInfo("en")).Solve().last);
            // The formula's (OH)「2」 is a group with a subscript.
            steps = (problem = new Problem("<math><mi>C</mi><mi>a</mi><msub><mfenced><mrow><mi>O</mi><mi>H</mi></mrow></mfenced><mn>2</mn></msub></math>", "Chemistry", 534, "Find the Mass of 1 Mole", new CultureInfo("en"))).Solve();
            // The molar mass is 40.078 for Ca plus 2×(15.999+1.008) for the hydroxide group, which
            // comes to 74.092 g.
            Assert.Equal("Ca(OH)「2」=74.092g", steps.last);
            // The HTML of the steps keeps the group's brackets as an mfenced element.
            Assert.Contains("<mfenced", steps.ToHTML(new CultureInfo("en"), true));
            // The mass reaches the steps as 100#g#, the unit a word.
            steps = (problem = new Problem("<div>What mass of ice at 0C can be melted by the heat needed to heat 100g of water from 20C to 80C?</div>", "Chemistry", 553, "Find the Mass Required", new CultureInfo("en"))).Solve();
            Assert.True(problem.success, problem._errorMessage);
            // Only the leading digits are fixed, so rounding in the tail of the mass cannot fail
            // the check.
            Assert.StartsWith("11.11", steps.last);
            // A single electron keeps its exponent ("4s¹"), and a number as small as an atom's mass draws.
            StepHolder chromium = new Problem("<math><mi>Cr</mi></math>", "Chemistry", 535, "Find the Electron Configuration", new CultureInfo("en")).Solve();
            // Chromium's configuration must end with the single 4s electron followed by five 3d
            // electrons, in the solver's exponent notation.
            Assert.EndsWith("4s^{1}^3d^5^", chromium.last);
            StepHolder iron = new Problem("<math><mi>Fe</mi></math>", "Chemistry", 533, "Find the Mass of a Single Atom", new CultureInfo("en")).Solve();
            // 55.845 g per mole divided by Avogadro's number, about 6.022×10^23, gives about
            // 9.2735×10^-23 g. The value is written out in full decimal form and not in powers of
            // ten.
            Assert.Equal("+0.000000000000000000000092735", iron.last);
            // The step HTML shows the atomic mass as a number element.
            Assert.Contains("<mn>55.845</mn>", iron.ToHTML(new CultureInfo("en"), true));
            // 78% N2,21% O2,760mm: each share reaches DaltonsLaw with the space before its gas.
            string air = "<mrow><mrow><mn>78</mn><mi>%</mi></mrow><mo>&InvisibleTimes;</mo><msub><mi>N</mi><mn>2</mn></msub></mrow><mo>,</mo><mrow><mrow><mn>21</mn><mi>%</mi></mrow><mo>&InvisibleTimes;</mo><msub><mi>O</mi><mn>2</mn></msub></mrow><mo>,</mo><mrow><mn>760</mn><mo>&InvisibleTimes;</mo><mi>m</mi><mo>&InvisibleTimes;</mo><mi>m</mi></mrow>";
            // With 760 as the total, 78% gives 0.78×760 = 592.8 and 21% gives 0.21×760 = 159.6.
            // Both values must appear as number elements in the step HTML.
            steps = (problem = new Problem("<math>" + air + "</math>", "Chemistry", 550, "Find the Partial Pressures (Dalton's Law)", new CultureInfo("en"))).Solve();
            Assert.True(problem.success, problem._errorMessage);
            Assert.Contains("<mn>592.8</mn>", steps.ToHTML(new CultureInfo("en"), true));
            Assert.Contains("<mn>159.6</mn>", steps.ToHTML(new CultureInfo("en"), true));
            // Each gas's share stands under its own name only.
            Assert.All(steps.Where(step => step.stepText.Contains("%")), step => Assert.Equal(step.stepText.Contains("78%"), step.stepText.EndsWith("N「2」")));
            // The pH steps draw their ions H+ and [H+].
            string acid = "<div><math><mn>0.05</mn><mi>M</mi></math> <math><msub><mi>H</mi><mn>2</mn></msub><mi>S</mi><msub><mi>O</mi><mn>4</mn></msub></math> solution</div>";
            // 0.05 M sulfuric acid yields 0.1 M hydrogen ions from its two H atoms, so the pH is
            // 1. The HTML carries it as the floating value 0.99999999.
            Assert.Contains("<mn>0.99999999</mn>", new Problem(acid, "Chemistry", 554, "Find the pH", new CultureInfo("en")).Solve().ToHTML(new CultureInfo("en"), true));
            // One H per molecule: the moles are already a number, and the step's "1 H+" draws.
            acid = "<div><math><mn>0.1</mn><mi>M</mi></math> <math><mi>H</mi><mi>C</mi><mi>l</mi></math> solution</div>";
            // 0.1 M HCl reaches the same pH of 1 from its single H.
            Assert.Contains("<mn>0.99999999</mn>", new Problem(acid, "Chemistry", 554, "Find the pH", new CultureInfo("en")).Solve().ToHTML(new CultureInfo("en"), true));
            // The count after a group counts each element inside: Ca(OH)2 gives 2 OH- per molecule.
            string strongBase = "<div><math><mn>0.01</mn><mi>M</mi></math> <math><mi>Ca</mi><msub><mfenced><mrow><mi>O</mi><mi>H</mi></mrow></mfenced><mn>2</mn></msub></math> solution</div>";
            // 0.01 M Ca(OH)2 gives 0.02 M hydroxide. pOH is -log(0.02) ≈ 1.69897, and 14 minus
            // that is 12.30103.
            Assert.Equal("pH=14-pOH=12.30103", new Problem(strongBase, "Chemistry", 555, "Find the pH", new CultureInfo("en")).Solve().last);
            // An ion of two atoms of one element, with its charge after the subscript, is polyatomic.
            string peroxide = "<math><msup><msub><mi>O</mi><mn>2</mn></msub><mrow><mn>2</mn><mo>-</mo></mrow></msup></math>";
            Assert.Equal("polyatomic anion", new Problem(peroxide, "Chemistry", 542, "Find the Type of Ion", new CultureInfo("en")).Solve().last);
        }

        /// <summary>
        /// 69.94/55.845 ≈ 1.252 mol of Fe and 30.06/15.999 ≈ 1.879 mol of O stand in a ratio of
        /// about 1 to 1.5. Only doubling turns that into whole numbers. The percentage text goes
        /// straight to EquationSystemOper with a fresh ProblemInfo, skipping Problem and its MathML
        /// parsing.
        /// </summary>
        [Fact]
        public void AnEmpiricalFormulaScalesAFractionalMoleRatioToWholeNumbers()
        {
            SolverSetup.Initialize();
            // Iron oxide: 1 to 1.5 moles is Fe2O3, not FeO2.
            var oxide = new Solver.Equations.Systems.EquationSystemOper("69.94% Fe,30.06% O", new ProblemInfo());
            Assert.Equal("Fe「2」O「3」", oxide.EmpiricalFormula().last);
        }

        /// <summary>
        /// Ru3(CO)12 is 3×101.07 for ruthenium plus 12×(12.011+15.999) for the carbonyls, so
        /// 303.21+336.12 = 639.33 g. Reading only one digit of the 12 would give a far smaller
        /// mass.
        /// </summary>
        [Fact]
        public void AGroupCountOfTwoDigitsMultipliesTheWholeGroup()
        {
            SolverSetup.Initialize();
            string carbonyl = "<msub><mi>Ru</mi><mn>3</mn></msub><msub><mfenced><mrow><mi>C</mi><mi>O</mi></mrow></mfenced><mn>12</mn></msub>";
            Assert.Equal("Ru「3」(CO)「12」=639.330g", new Problem("<math>" + carbonyl + "</math>", "Chemistry", 534, "Find the Mass of 1 Mole", new CultureInfo("en")).Solve().last);
        }

        /// <summary>
        /// Plain words surround two math numbers. The Basic Math subject with the topic text
        /// Simplify must give 3+5 = 8.
        /// </summary>
        [Fact]
        public void AWordProblemOfATemplateIsSolvedAsItsTranslation()
        {
            SolverSetup.Initialize();
            var problem = new Problem("<div>add <math><mn>3</mn></math> and <math><mn>5</mn></math></div>", "Basic Math", 2, "Simplify", new CultureInfo("en"));
            Assert.Equal("8", problem.Solve().last.Replace("+", ""));
        }

        /// <summary>
        /// x^2+2x-1 has discriminant 4+4 = 8, which is not a perfect square, so no integer
        /// factoring exists. The quadratic formula gives x = -1 ± √2, and the expected text lists
        /// both roots once the plus signs are stripped.
        /// </summary>
        [Fact]
        public void AQuadraticThatDoesNotFactorGoesOnToTheQuadraticFormula()
        {
            Problem problem;
            string quadratic = "<msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>2</mn><mi>x</mi><mo>-</mo><mn>1</mn><mo>=</mo><mn>0</mn>";
            Assert.Equal("x=-1~;2;(2)~,-1-~;2;(2)~", Solve(quadratic, 1, "Solve for x", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// The same equation completes to (x+1)^2 = 2. Here the expected last step is one
        /// expression, not the two-item root list of the previous test.
        /// </summary>
        [Fact]
        public void CompletingTheSquareTakesTheRootAndRemovesTheBrackets()
        {
            Problem problem;
            string quadratic = "<msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>2</mn><mi>x</mi><mo>-</mo><mn>1</mn><mo>=</mo><mn>0</mn>";
            StepHolder steps = Solve(quadratic, 29, "Solve by Completing the Square", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("x=-1\\~;2;(2)~", steps.last.Replace("+", ""));
        }

        /// <summary>
        /// √(x+3)=5 squares to x+3 = 25, so x = 22. The root element holds three children, and they
        /// must be read as one row under the root.
        /// </summary>
        [Fact]
        public void ASquareRootOfSeveralChildrenIsOneRowAndItsEquationIsSolved()
        {
            Problem problem;
            string radical = "<msqrt><mi>x</mi><mo>+</mo><mn>3</mn></msqrt><mo>=</mo><mn>5</mn>";
            Assert.Equal("x=22", Solve(radical, 1, "Solve for x", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// x^2+y^2=4 is named a circle. For x^2-5x+6 the vertex lies at x = 5/2, where y = 25/4 -
        /// 25/2 + 6 = -1/4. The range starts at that y because the parabola opens upward.
        /// </summary>
        [Fact]
        public void ConicTopicsIdentifyTheConicAndTakeAPolynomialAsAParabola()
        {
            Problem problem;
            string circle = "<msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><msup><mi>y</mi><mn>2</mn></msup><mo>=</mo><mn>4</mn>";
            Assert.Equal("Circle", Solve(circle, 1180, "Identify the Conic", out problem).last);
            string polynomial = "<msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>5</mn><mi>x</mi><mo>+</mo><mn>6</mn>";
            Assert.Equal("(5/2,-1/4)", Solve(polynomial, 156, "Find the Vertex", out problem).last.Replace("+", ""));
            // The range reads the parabola's direction from the steps of its vertex.
            Assert.StartsWith("[-1/4,INFINITY)", Solve(polynomial, 55, "Find the Range", out problem).last.Replace("+", ""));
            // A function is the parabola y=its right side, in the steps as in the conic's test.
            string function = "<mi>f</mi><mo>(</mo><mi>x</mi><mo>)</mo><mo>=</mo><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>1</mn>";
            // f(x)=x^2+1 has its vertex at (0,1). Its discriminant, 0 - 4·1·1 = -4, is negative,
            // so the last step ends with the verdict of two complex roots.
            Assert.Equal("(0,1)", Solve(function, 156, "Find the Vertex", out problem).last.Replace("+", ""));
            Assert.EndsWith("Two Complex Roots<n>", Solve(function, 1094, "Determine the Nature of the Roots Using the Discriminant", out problem).last);
            // A line is classed as one (4), and a function as the parabola y=its right side (0).
            Assert.Equal(4, new Solver.Equations.ConicStr("2x+3y=6").ClassifyConic(1e-5));
            Assert.Equal(0, new Solver.Equations.ConicStr("f(x)=x^2^+1").ClassifyConic(1e-5));
        }

        /// <summary>
        /// arccos takes values from 0 to π. Times -2, they run from -2π up to 0, so the scaled top
        /// of arccos becomes the lower end of the range.
        /// </summary>
        [Fact]
        public void TheRangeOfANegatedArcCosineRunsFromItsLowestValueUpToItsShift()
        {
            Problem problem;
            string arccos = "<mi>y</mi><mo>=</mo><mo>-</mo><mn>2</mn><mi>arccos</mi><mfenced><mi>x</mi></mfenced>";
            Assert.StartsWith("[-2`,0]", Solve(arccos, 55, "Find the Range", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// arcsin spans -π/2 to π/2. Doubled and shifted by 1, the range runs from 1-π to 1+π;
        /// halved, it runs from -π/4 to π/4. These checks keep the plus signs.
        /// </summary>
        [Fact]
        public void TheRangeOfAnArcSineIsReadFromItsEquationSolvedForY()
        {
            Problem problem;
            // y-1=2arcsin(x) is y=2arcsin(x)+1, and arcsin(x)/2 is half of arcsin(x).
            string shifted = "<mi>y</mi><mo>-</mo><mn>1</mn><mo>=</mo><mn>2</mn><mi>arcsin</mi><mfenced><mi>x</mi></mfenced>";
            Assert.StartsWith("[-`+1,+`+1]", Solve(shifted, 55, "Find the Range", out problem).last);
            string halved = "<mi>y</mi><mo>=</mo><mfrac><mrow><mi>arcsin</mi><mfenced><mi>x</mi></mfenced></mrow><mn>2</mn></mfrac>";
            Assert.StartsWith("[-`/4,+`/4]", Solve(halved, 55, "Find the Range", out problem).last);
        }

        /// <summary>
        /// x^3+2x has the derivatives 3x^2+2, 6x, 6 and then 0, so the fifth derivative is 0. Its
        /// label carries the order 5.
        /// </summary>
        [Fact]
        public void TheFifthDerivativeIsLabelledByItsOrder()
        {
            Problem problem;
            string cubic = "<msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mn>2</mn><mi>x</mi>";
            Assert.Equal("f^(5)^(x)=0", Solve(cubic, 375, "Find the 5th Derivative", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// Each row supplies the end of the limit markup: the approach value closes the open rows
        /// and the munder, and the function follows. x^2+1 as x→2 is 4+1 = 5, and 2x as x→3 from
        /// the left is 6.
        /// </summary>
        [Theory]
        // SolverParser reads the limit text the limit topics hand it; the editor's lim before 2x
        // leaves an empty body "()" that LimitStr puts before "*2x".
        [InlineData("<mn>2</mn></mrow></mrow></mrow></munder><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>1</mn>", 273, "Evaluate", "5")]
        [InlineData("<mn>3</mn></mrow></mrow></mrow></munder><mn>2</mn><mi>x</mi>", 1166, "Evaluate from the Left", "6")]
        public void ALimitIsEvaluated(string approachAndFunction, int topicId, string topicText, string answer)
        {
            Problem problem;
            // This opening holds lim and x→ inside three unclosed mrow elements that each data row
            // closes, so neither part is valid MathML on its own.
            string limit = "<munder><mo>lim</mo><mrow><mrow><mi>x</mi><mo>→</mo><mrow>" + approachAndFunction;
            Assert.Equal(answer, Solve(limit, topicId, topicText, out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// 2x+3x collects to 5x. 3(x+4) distributes to 3x+12, which reads as 3x12 once the plus
        /// signs are gone.
        /// </summary>
        [Fact]
        public void SimplifyDerivativeAndASystemEndInTheirAnswers()
        {
            Problem problem;
            StepHolder sum = Solve("<mn>2</mn><mi>x</mi><mo>+</mo><mn>3</mn><mi>x</mi>", 2, "Simplify", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("5x", sum.last.Replace("+", ""));
            Assert.Equal("3x12", Solve("<mn>3</mn><mo>(</mo><mi>x</mi><mo>+</mo><mn>4</mn><mo>)</mo>", 2, "Simplify", out problem).last.Replace("+", ""));
            string binomial = "<msup><mfenced><mrow><mi>x</mi><mo>+</mo><mn>1</mn></mrow></mfenced><mn>6</mn></msup>";
            // (x+1)^6 expands with the binomial row 1, 6, 15, 20, 15, 6, 1; with the plus signs
            // stripped, the terms run together.
            Assert.Equal("x^6^6x^5^15x^4^20x^3^15x^2^6x1", Solve(binomial, 2, "Simplify", out problem).last.Replace("+", ""));

            StepHolder derivative = Solve("<msup><mi>x</mi><mn>3</mn></msup>", 14, "Find the Derivative - d/dx", out problem);
            Assert.True(problem.success, problem._errorMessage);
            // The power rule turns x^3 into 3x^2.
            Assert.Equal("3x^2^", derivative.last.Replace("+", ""));

            // x+y=5 and x-y=1 add to 2x = 6, so x = 3 and y = 2. The regex accepts either the
            // listed values or an ordered pair.
            StepHolder system = Solve("<mi>x</mi><mo>+</mo><mi>y</mi><mo>=</mo><mn>5</mn><mo>,</mo><mi>x</mi><mo>-</mo><mi>y</mi><mo>=</mo><mn>1</mn>", 168, "Solve by Addition/Elimination", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Matches(@"x=3.*y=2|\(3,2\)", system.last.Replace("+", ""));
            // The first equation lacks x, so elimination takes the second equation's row first.
            Assert.Equal("MATRIX1,1,3:0,1,2ENDMATRIX", new Solver.Equations.Systems.LinearEquationSystemOper("y=2,x+y=3", new ProblemInfo()).SolveFast().last);
        }

        [Fact]
        public void ASystemOfTheConstantVectorAndParallelJobsKeepsEveryTerm()
        {
            Problem problem;
            // Two terms in x each keep their own coefficient; y=kx+1 is already solved for y.
            string twoTerms = "<mi>k</mi><mi>x</mi><mo>+</mo><mn>2</mn><mi>x</mi><mo>+</mo><mi>y</mi><mo>=</mo><mn>6</mn><mo>,</mo><mi>m</mi><mo>=</mo><mn>3</mn>";
            // kx+2x+y=6 solves to y = -(k+2)x + 6. Setting the slope -(k+2) equal to m = 3 gives k
            // = -5.
            Assert.Equal("k=-5", Solve(twoTerms, 223, "Find the Constant Using Slope", out problem).last.Replace("+", ""));
            string solved = "<mi>y</mi><mo>=</mo><mi>k</mi><mi>x</mi><mo>+</mo><mn>1</mn><mo>,</mo><mi>m</mi><mo>=</mo><mn>3</mn>";
            // In y=kx+1 the slope is k itself, so k = 3.
            Assert.Equal("k=3", Solve(solved, 223, "Find the Constant Using Slope", out problem).last.Replace("+", ""));
            // The constants of x=2-z, y=1+z form the particular solution of the vector form.
            var free = new Solver.Equations.Systems.LinearEquationSystemOper("x=2-z,y=1+z", new ProblemInfo());
            Assert.EndsWith("=+MATRIX2:1:0ENDMATRIX+zMATRIX-1:1:1ENDMATRIX", free.CreateVector(new MatrixStr("MATRIXx:y:zENDMATRIX")).last);
            // Lines without z are parallel when their x and y coefficients are in proportion.
            Assert.True(new Solver.Equations.Systems.LinearEquationSystemOper("2x+4y=1,x+2y=5", new ProblemInfo()).AreEquationsParallel());
        }

        /// <summary>
        /// x^2-5x+6 is already simplified, already in descending powers and already combined, so
        /// each of the three topics ends in the input. 2x+3x still combines to 5x.
        /// </summary>
        [Fact]
        public void AnExpressionAlreadyInTheFormAskedForIsItsOwnAnswer()
        {
            Problem problem;
            string quadratic = "<msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>5</mn><mi>x</mi><mo>+</mo><mn>6</mn>";
            Assert.Equal("x^2^-5x6", Solve(quadratic, 2, "Simplify", out problem).last.Replace("+", ""));
            Assert.Equal("x^2^-5x6", Solve(quadratic, 637, "Reorder in Descending Order", out problem).last.Replace("+", ""));
            Assert.Equal("x^2^-5x6", Solve(quadratic, 94, "Combine", out problem).last.Replace("+", ""));
            Assert.Equal("5x", Solve("<mn>2</mn><mi>x</mi><mo>+</mo><mn>3</mn><mi>x</mi>", 94, "Combine", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// For sin(x)·x^2 the product rule gives cos(x)·x^2 + sin(x)·2x. The expected text puts the
        /// 2x term first and keeps every solver sign.
        /// </summary>
        [Fact]
        public void TheDerivativeOfAProductWithTheFunctionFirstTakesTheProductRule()
        {
            Problem problem;
            string product = "<mrow><mi>sin</mi><mfenced><mi>x</mi></mfenced></mrow><mo>&InvisibleTimes;</mo><msup><mi>x</mi><mn>2</mn></msup>";
            StepHolder derivative = Solve(product, 14, "Find the Derivative - d/dx", out problem);

            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("+2x@sin(+x)&+x^+2^@cos(+x)&", derivative.last);
        }

        /// <summary>
        /// tan(x)·cos(x) = sin(x)/cos(x)·cos(x) = sin(x).
        /// </summary>
        [Fact]
        public void AProductThatKeepsItsTangentSimplifiesInSineAndCosine()
        {
            Problem problem;
            string product = "<mrow><mi>tan</mi><mfenced><mi>x</mi></mfenced></mrow><mo>&InvisibleTimes;</mo><mrow><mi>cos</mi><mfenced><mi>x</mi></mfenced></mrow>";
            Assert.Equal("+@sin(+x)&", Solve(product, 2, "Simplify", out problem).last);
        }

        [Fact]
        public void ACotangentOfAHalfAngleSimplifiesByTheHalfAngleIdentity()
        {
            Problem problem;
            // cot(x/2)=(1+cos(x))/sin(x), not the double-angle form of cot(x).
            string cot = "<mi>cot</mi><mfenced><mfrac><mi>x</mi><mn>2</mn></mfrac></mfenced>";
            Assert.Equal("(1@cos(x)&)/@sin(x)&", Solve(cot, 2, "Simplify", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// x·sin(x)·√x over x·sin(x) loses both common factors, leaving √x.
        /// </summary>
        [Fact]
        public void AQuotientOfSineProductsKeepsItsSquareRoot()
        {
            Problem problem;
            string sine = "<mi>sin</mi><mfenced><mi>x</mi></mfenced>";
            string quotient = "<mfrac><mrow><mi>x</mi>" + sine + "<msqrt><mi>x</mi></msqrt></mrow><mrow><mi>x</mi>" + sine + "</mrow></mfrac>";
            Assert.Equal("~;2;(x)~", Solve(quotient, 2, "Simplify", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// 2 - 2csc^2(x) = -2(csc^2(x) - 1) = -2cot^2(x), and 3csc^2(x) - 3 = 3cot^2(x). Each check
        /// reads the step at index 1, where the left side has become the multiple of cot^2.
        /// </summary>
        [Fact]
        public void AConstantAndTheOppositeMultipleOfCscSquaredAreVerifiedAsAMultipleOfCotSquared()
        {
            Problem problem;
            string csc2 = "<msup><mi>csc</mi><mn>2</mn></msup><mo>(</mo><mi>x</mi><mo>)</mo>";
            string cot2 = "<msup><mi>cot</mi><mn>2</mn></msup><mo>(</mo><mi>x</mi><mo>)</mo>";
            StepHolder steps = Solve("<mn>2</mn><mo>-</mo><mn>2</mn>" + csc2 + "<mo>=</mo><mo>-</mo><mn>2</mn>" + cot2, 347, "Verify the Identity", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("-2@cot^+2^(+x)&", steps[1].stepText);
            steps = Solve("<mn>3</mn>" + csc2 + "<mo>-</mo><mn>3</mn><mo>=</mo><mn>3</mn>" + cot2, 347, "Verify the Identity", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("+3@cot^+2^(+x)&", steps[1].stepText);
        }

        /// <summary>
        /// sin^2+cos^2 = 1. log 2 + log 5 condenses to log 10, which some step must show, and
        /// evaluates to 1. 1/x + 2/(x+1) over x(x+1) has the numerator x+1+2x = 3x+1.
        /// </summary>
        [Fact]
        public void SimplifyAppliesThePythagoreanIdentityCondensesLogsAndAddsRationalExpressions()
        {
            Problem problem;
            string sinCos = "<msup><mi>sin</mi><mn>2</mn></msup><mo>(</mo><mi>x</mi><mo>)</mo><mo>+</mo><msup><mi>cos</mi><mn>2</mn></msup><mo>(</mo><mi>x</mi><mo>)</mo>";
            Assert.Equal("1", Solve(sinCos, 2, "Simplify", out problem).last.Replace("+", ""));

            StepHolder logs = Solve("<mi>log</mi><mo>(</mo><mn>2</mn><mo>)</mo><mo>+</mo><mi>log</mi><mo>(</mo><mn>5</mn><mo>)</mo>", 204, "Simplify/Condense", out problem);
            Assert.Contains(logs, step => step.ToString() == "log(10)");
            Assert.Equal("1", logs.last.Replace("+", ""));

            string sum = "<mfrac><mn>1</mn><mi>x</mi></mfrac><mo>+</mo><mfrac><mn>2</mn><mrow><mi>x</mi><mo>+</mo><mn>1</mn></mrow></mfrac>";
            Assert.Equal("(3x1)/x(x1)", Solve(sum, 2, "Simplify", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// 2sin(x)=1 gives sin(x)=1/2 at π/6 and 5π/6, each plus whole turns 2πn. cos(x)=0 holds at
        /// π/2 plus half turns πn. These compare the raw last step, signs included.
        /// </summary>
        [Fact]
        public void ATrigEquationEndsInItsPeriodicSolutions()
        {
            SolverSetup.Initialize();
            string paren = "<mo>(</mo><mi>x</mi><mo>)</mo><mo>=</mo>";
            var sin = new Problem("<div><math><mn>2</mn><mi>sin</mi>" + paren + "<mn>1</mn></math></div>", "Trigonometry", 1, "Solve for x", new CultureInfo("en"));
            var cos = new Problem("<div><math><mi>cos</mi>" + paren + "<mn>0</mn></math></div>", "Trigonometry", 1, "Solve for x", new CultureInfo("en"));

            Assert.Equal("x=`/6\\2`n,5`/6\\2`n", sin.Solve().last);
            Assert.Equal("x=`/2\\`n", cos.Solve().last);
            // The period of sin(3x) is a third of sin's.
            var triple = new Problem("<div><math><mn>2</mn><mi>sin</mi><mo>(</mo><mn>3</mn><mi>x</mi><mo>)</mo><mo>=</mo><mn>0</mn></math></div>", "Trigonometry", 1, "Solve for x", new CultureInfo("en"));
            // sin(3x)=0 gives 3x = πn, so x = πn/3.
            Assert.Equal("x=0\\(`/3)n", triple.Solve().last);
        }

        /// <summary>
        /// These are cos 2.5° and sin 2.5° to twelve decimals. In radians the same numbers would
        /// give about -0.80 and 0.60.
        /// </summary>
        [Fact]
        public void AConstantAngleWithADegreeSignIsEvaluatedInDegrees()
        {
            SolverSetup.Initialize();
            // 2.5° is not read as 2.5 radians.
            string angle = "<mfenced><mrow><mn>2.5</mn><mi>°</mi></mrow></mfenced>";
            var cos = new Problem("<div><math><mi>cos</mi>" + angle + "</math></div>", "Trigonometry", 395, "Evaluate", new CultureInfo("en"));
            var sin = new Problem("<div><math><mi>sin</mi>" + angle + "</math></div>", "Trigonometry", 395, "Evaluate", new CultureInfo("en"));

            Assert.Equal("+0.999048221582", cos.Solve().last);
            Assert.Equal("+0.043619387365", sin.Solve().last);
        }

        /// <summary>
        /// sin(-75°) = sin(-30°)cos(45°) + cos(-30°)sin(-45°) = -√2/4 - √6/4, about -0.966.
        /// </summary>
        [Fact]
        public void TheSineOfTwoNegativeAnglesExpandsWithBothSigns()
        {
            Problem problem;
            // sin(-30-45) is sin(-75), not sin(15).
            string angle = "<mi>sin</mi><mfenced><mrow><mo>-</mo><mn>30</mn><mo>-</mo><mn>45</mn></mrow></mfenced>";
            Assert.Equal("+(-~;2;(+2)~-~;2;(+6)~)/4", Solve(angle, 343, "Expand Using Sum/Difference Formulas", out problem).last);
        }

        /// <summary>
        /// tan(-75°) = (tan(-30°)+tan(-45°))/(1 - tan(-30°)tan(-45°)), which simplifies to -2-√3,
        /// about -3.732.
        /// </summary>
        [Fact]
        public void TheTangentOfTwoNegativeAnglesExpandsWithBothSigns()
        {
            Problem problem;
            // tan(-30-45) is tan(-75), not tan(15).
            string angle = "<mi>tan</mi><mfenced><mrow><mo>-</mo><mn>30</mn><mo>-</mo><mn>45</mn></mrow></mfenced>";
            Assert.Equal("-2-~;2;(+3)~", Solve(angle, 343, "Expand Using Sum/Difference Formulas", out problem).last);
        }

        /// <summary>
        /// log(x)=2 in base 10 gives x = 10^2 = 100, and ln(x)=3 gives x = e^3. log2(x+1)=3 gives
        /// x+1 = 8, so x = 7. The shared eq string closes the argument's bracket and opens the
        /// right side's number.
        /// </summary>
        [Fact]
        public void ALogEquationIsRewrittenInExponentialFormAndItsSolutionsChecked()
        {
            Problem problem;
            string eq = "<mo>)</mo><mo>=</mo><mn>";
            Assert.Equal("x=100", Solve("<mi>log</mi><mo>(</mo><mi>x</mi>" + eq + "2</mn>", 1, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x=e^3^", Solve("<mi>ln</mi><mo>(</mo><mi>x</mi>" + eq + "3</mn>", 1, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x=7", Solve("<msub><mi>log</mi><mn>2</mn></msub><mo>(</mo><mi>x</mi><mo>+</mo><mn>1</mn>" + eq + "3</mn>", 1, "Solve for x", out problem).last.Replace("+", ""));
            // x=-2 of x^2-3x=10 is no solution of the original equation.
            Assert.Equal("x=5", Solve("<mi>log</mi><mo>(</mo><mi>x</mi><mo>)</mo><mo>+</mo><mi>log</mi><mo>(</mo><mi>x</mi><mo>-</mo><mn>3</mn>" + eq + "1</mn>", 1, "Solve for x", out problem).last);
            // Checking x=100 in 2=log(x) simplifies log(100) through the prime factors of 100.
            Assert.Equal("x=100", Solve("<mn>2</mn><mo>=</mo><mi>log</mi><mo>(</mo><mi>x</mi><mo>)</mo>", 1, "Solve for x", out problem).last.Replace("+", ""));
            // A power of e takes the natural logarithm.
            Assert.Equal("x=@log「e」(5)&", Solve("<msup><mi>e</mi><mi>x</mi></msup><mo>=</mo><mn>5</mn>", 1, "Solve for x", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// 1/((x+1)(x-1)) splits by cover-up. At x=-1 it gives 1/(-2) and at x=1 it gives 1/2,
        /// hence -1/2 and +1/2.
        /// </summary>
        [Fact]
        public void PartialFractionsOfOneOverADifferenceOfSquares()
        {
            Problem problem;
            StepHolder steps = Solve("<mfrac><mn>1</mn><mrow><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>1</mn></mrow></mfrac>", 12, "Split Using Partial Fraction Decomposition", out problem);

            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("-1/2(+x+1)+1/2(+x-1)", steps.last);
            // (x+3)/((x+1)(x+2)): at x=-1 the cover-up gives 2/1 = 2, and at x=-2 it gives 1/(-1)
            // = -1.
            Assert.Equal("+2/(+x+1)-1/(+x+2)", Solve("<mfrac><mrow><mi>x</mi><mo>+</mo><mn>3</mn></mrow><mrow><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>3</mn><mi>x</mi><mo>+</mo><mn>2</mn></mrow></mfrac>", 12, "Split Using Partial Fraction Decomposition", out problem).last);
            // x^4+2 divided by x^2-1 is x^2+1 with remainder 3. 3/(x^2-1) then splits like the
            // first case, scaled by 3.
            Assert.Equal("+x^+2^+1-3/2(+x+1)+3/2(+x-1)", Solve("<mfrac><mrow><msup><mi>x</mi><mn>4</mn></msup><mo>+</mo><mn>2</mn></mrow><mrow><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>1</mn></mrow></mfrac>", 12, "Split Using Partial Fraction Decomposition", out problem).last);
        }

        /// <summary>
        /// √(x^3) = x^(3/2).
        /// </summary>
        [Fact]
        public void RationalExponentsRewriteARadical()
        {
            Problem problem;
            StepHolder steps = Solve("<msqrt><msup><mi>x</mi><mn>3</mn></msup></msqrt>", 118, "Rewrite with Rational (Fractional) Exponents", out problem);

            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("x^3/2^", steps.last.Replace("+", ""));
        }

        /// <summary>
        /// Several ways of writing a name before (x) are checked: with the function-application
        /// character U+2061, with the brackets wrapped in an mrow, and ln followed by a dot
        /// operator U+22C5 and x. sin becomes a function call and ln a logarithm with a base, while
        /// x(x) stays x times a bracket.
        /// </summary>
        [Fact]
        public void FunctionNameTakesTheParenthesesAfterItAsItsArgument()
        {
            SolverSetup.Initialize();
            string paren = "<mo>(</mo><mi>x</mi><mo>)</mo>";

            Assert.Equal("+@sin(+x)&", Problem.MathMLtoExplanation("<math><mi>sin</mi><mo>&#x2061;</mo>" + paren + "</math>").ToSolverFormat());
            Assert.Equal("+@sin(+x)&", Problem.MathMLtoExplanation("<math><mi>sin</mi><mrow>" + paren + "</mrow></math>").ToSolverFormat());
            Assert.Equal("+@log「e」(+x)&*x", Problem.MathMLtoExplanation("<math><mi>ln</mi>" + paren + "<mo>&#x22C5;</mo><mi>x</mi></math>").ToSolverFormat());
            Assert.Equal("+x(+x)", Problem.MathMLtoExplanation("<math><mi>x</mi>" + paren + "</math>").ToSolverFormat());
        }

        /// <summary>
        /// The ∪ between two inequalities must become the solver's union marker, with each
        /// inequality keeping its own signs.
        /// </summary>
        [Fact]
        public void AUnionTheEditorWritesIsReadInTheSolversNotation()
        {
            SolverSetup.Initialize();

            Assert.Equal("+x<+1<Z>U<z>+x>+2", Problem.MathMLtoExplanation("<math><mi>x</mi><mo>&lt;</mo><mn>1</mn><mo>∪</mo><mi>x</mi><mo>&gt;</mo><mn>2</mn></math>").ToSolverFormat());
        }

        /// <summary>
        /// y = x^3-2x+1 is restated as f(x) in the first step. On x^2+y^2=25, horizontal tangents
        /// sit where x = 0, so y = ±5; the check reads the OutputExplanation of the last step.
        /// </summary>
        [Fact]
        public void RootCountingAndTangentLinesWriteTheirStepsInTheFunctionsVariable()
        {
            Problem problem;
            StepHolder roots = Solve("<mi>y</mi><mo>=</mo><msup><mi>x</mi><mn>3</mn></msup><mo>-</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>", 100, "Determine the Possible Number of Real Roots", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("f(x)=+x^+3^-2x+1", roots[0].ToString());

            StepHolder tangents = Solve("<msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><msup><mi>y</mi><mn>2</mn></msup><mo>=</mo><mn>25</mn>", 773, "Find the Horizontal Tangent Line", out problem);
            Assert.True(problem.success, problem._errorMessage);
            Assert.EndsWith("#y=5,y=-5#.", tangents.Last().OutputExplanation);

            // For 3+4i, no step may end in a dangling slash, and the HTML in the invariant culture
            // must not be empty.
            StepHolder rewritten = Solve("<mn>3</mn><mo>+</mo><mn>4</mn><mi>i</mi>", 1049, "Rewrite Using Negative Exponents", out problem);
            Assert.DoesNotContain(rewritten, step => step.ToString().EndsWith("/"));
            Assert.NotEmpty(rewritten.ToHTML(CultureInfo.InvariantCulture, true));

            // With the variable h the increment is y, kept apart from h: (f(h+y)-f(h))/y of h^2 is 2h+y.
            string squareOfH = "<mi>f</mi><mo>(</mo><mi>h</mi><mo>)</mo><mo>=</mo><msup><mi>h</mi><mn>2</mn></msup>";
            // With h as the variable, ((h+y)^2 - h^2)/y = (2hy + y^2)/y = 2h+y. Letting y go to 0
            // gives 2h.
            Assert.Equal("2hy", Solve(squareOfH, 152, "Find the Difference Quotient", out problem).last.Replace("+", ""));
            Assert.Equal("2h", Solve(squareOfH, 665, "Use the Limit Definition to Find the Derivative", out problem).last.Replace("+", ""));
        }

        /// <summary>
        /// y = 3x^2+1 has the slope 6x, which is 6 at x=1, where y = 4. So y - 4 = 6(x-1), or y =
        /// 6x - 2, whichever comes first in the comma-separated input.
        /// </summary>
        [Fact]
        public void TheTangentLineAtAPointIsFoundWhicheverEquationComesFirst()
        {
            Problem problem;
            string point = "<mi>x</mi><mo>=</mo><mn>1</mn>";
            string curve = "<mi>y</mi><mo>=</mo><mn>3</mn><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>1</mn>";
            Assert.Equal("+y=+6x-2", Solve(point + "<mo>,</mo>" + curve, 1120, "Find the Tangent Line at x=1", out problem).last);
            Assert.Equal("+y=+6x-2", Solve(curve + "<mo>,</mo>" + point, 1120, "Find the Tangent Line at x=1", out problem).last);
        }

        /// <summary>
        /// x^3+2x, which SolveCalculus files under Calculus. Its derivative 3x^2+2 is at least 2
        /// for every x, and the cubic factors as x(x^2+2).
        /// </summary>
        private const string Cubic = "<msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mn>2</mn><mi>x</mi>";

        /// <summary>
        /// Works like Solve, but with the Cubic as input and Calculus as the subject.
        /// </summary>
        private static StepHolder SolveCalculus(int topicId, string topicText, out Problem problem)
        {
            SolverSetup.Initialize();
            problem = new Problem("<div><math>" + Cubic + "</math></div>", "Calculus", topicId, topicText, new CultureInfo("en"));
            return problem.Solve();
        }

        [Fact]
        public void ADerivativeWithoutRealZerosGivesNoCriticalPointsAndAlwaysIncreases()
        {
            // The domain of the derivative (3x^2+2, or the number 2) is all real numbers.
            Problem problem;
            Assert.Equal("No critical points found", SolveCalculus(607, "Find the Critical Points", out problem).last);
            // y = 2x+1 has slope 2 everywhere, so it only increases.
            Assert.Equal("Always Increasing", Solve("<mi>y</mi><mo>=</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>", 1116, "Find Where Increasing/Decreasing", out problem).last);
        }

        /// <summary>
        /// (x-1)/(x+2): zero at x = 1 and undefined at x = -2.
        /// </summary>
        private const string Rational = "<mfrac><mrow><mi>x</mi><mo>-</mo><mn>1</mn></mrow><mrow><mi>x</mi><mo>+</mo><mn>2</mn></mrow></mfrac>";

        [Fact]
        public void ALineIsSurjectiveAsItsRangeIsAllRealNumbers()
        {
            Problem problem;
            // y = 2x+1 reaches every real y, at x = (y-1)/2.
            Assert.Equal("Surjective (Onto)", Solve("<mi>y</mi><mo>=</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>", 647, "Determine if Surjective (Onto)", out problem).last);
        }

        [Fact]
        public void TheRangeOfANegatedEvenRadicalRunsDownFromItsStartingValue()
        {
            Problem problem;
            // √(x^4) = x^2 ≥ 0, so -x^2 + 3 ≤ 3, with 3 reached at x = 0.
            string radical = "<mi>y</mi><mo>=</mo><mo>-</mo><msqrt><msup><mi>x</mi><mn>4</mn></msup></msqrt><mo>+</mo><mn>3</mn>";
            Assert.StartsWith("(-INFINITY,3]", Solve(radical, 55, "Find the Range", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void TheRangeOfARationalFunctionLeavesOutTheYValueOfItsHole()
        {
            Problem problem;
            // y=x(2x-1)/(2x-1) is y=x with a hole at (1/2,1/2).
            string rational = "<mi>y</mi><mo>=</mo><mfrac><mrow><mn>2</mn><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mi>x</mi></mrow><mrow><mn>2</mn><mi>x</mi><mo>-</mo><mn>1</mn></mrow></mfrac>";
            // The hole's x is 1/2, the zero of 2x-1, and y = x there is also 0.5. The union of two
            // open intervals leaves that value out.
            Assert.StartsWith("(-INFINITY,0.5)<Z>U<z>(0.5,INFINITY)", Solve(rational, 55, "Find the Range", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void FractionsOverASumAndAPowerOfTheSameTermsHaveNoLikeDenominator()
        {
            // x+2 and x^2 have the same two children; only their operators differ.
            Problem problem;
            string sum = "<mfrac><mn>1</mn><mrow><mi>x</mi><mo>+</mo><mn>2</mn></mrow></mfrac><mo>+</mo><mfrac><mn>1</mn><msup><mi>x</mi><mn>2</mn></msup></mfrac>";
            // The sum goes over x^2(x+2), and its numerator is x^2 + x + 2.
            Assert.Equal("(x^2^x2)/x^2^(x2)", Solve(sum, 2, "Simplify", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void ADefiniteIntegralOfAPowerWithALogInItsExponentKeepsItsBounds()
        {
            // e^(x+ln x) is split into e^x*x; the value from 1 to 2 has no x and no constant C.
            Problem problem;
            string integral = "<msubsup><mo>&int;</mo><mn>1</mn><mn>2</mn></msubsup><msup><mi>e</mi><mrow><mi>x</mi><mo>+</mo><mrow><mi>ln</mi><mfenced><mi>x</mi></mfenced></mrow></mrow></msup><mo>d</mo><mi>x</mi>";
            string value = Solve(integral, 376, "Evaluate", out problem).last;
            Assert.True(problem.success, problem._errorMessage);
            // The value must be a plain number: an x left over would mean the bounds were not
            // applied, and C belongs only to an indefinite integral.
            Assert.DoesNotContain("x", value);
            Assert.DoesNotContain("C", value);
        }

        [Fact]
        public void ARationalExpressionSplitForItsDegreeIsNotCombinedAgain()
        {
            // Setting it equal to zero simplifies with DivideIt, which splits (x-1)/(x+2).
            Problem problem;
            // (x-1)/(x+2) has x in its denominator, so it is not linear.
            Assert.Equal("Not Linear", Solve(Rational, 1085, "Determine if Linear", out problem).last);
        }

        [Fact]
        public void AValueWhereTheFunctionIsUndefinedIsNoCriticalPointOrOrderedPair()
        {
            Problem problem;
            // The derivative of (x-1)/(x+2) is 3/(x+2)^2, which is never zero, and x = -2 lies
            // outside the domain.
            Assert.Equal("No critical points found", Solve(Rational, 607, "Find the Critical Points", out problem).last);
            string pairs = "Find Three Ordered Pair Solutions";
            // For y = 1/(x-1) the pairs skip x = 1: x = 0 gives -1, x = 2 gives 1 and x = 3 gives
            // 1/2.
            Assert.Equal("(0,-1),(2,1),(3,1/2)", Solve("<mi>y</mi><mo>=</mo><mfrac><mn>1</mn><mrow><mi>x</mi><mo>-</mo><mn>1</mn></mrow></mfrac>", 1071, pairs, out problem).last.Replace("+", ""));
            // ln(-x-1) is undefined for every x from 0 on.
            Assert.Empty(Solve("<mi>y</mi><mo>=</mo><mi>ln</mi><mo>(</mo><mo>-</mo><mi>x</mi><mo>-</mo><mn>1</mn><mo>)</mo>", 1071, pairs, out problem));
            // A topic that fails leaves no steps and this fixed message.
            Assert.Equal("The problem could not be solved for this topic.", problem._errorMessage);
        }

        [Fact]
        public void NewtonsMethodEndsInTheRootOrFailsWhenTheApproximationsCycle()
        {
            Problem problem;
            string start = "<mo>,</mo><msub><mi>x</mi><mn>1</mn></msub><mo>=</mo>";
            // x^2-2 from 1 goes 1, 1.5, 1.41667 and so on toward √2. The expected double fixes
            // every digit of the final approximation.
            Assert.Equal("1.4142135623730945", Solve("<msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>2</mn><mo>=</mo><mn>0</mn>" + start + "<mn>1</mn>", 230, "Find the Root Using Newton's Method", out problem).last);
            // From 0 the approximations of x^3-2x+2=0 go 0, 1, 0, 1, ...
            Assert.Empty(Solve("<msup><mi>x</mi><mn>3</mn></msup><mo>-</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>2</mn><mo>=</mo><mn>0</mn>" + start + "<mn>0</mn>", 230, "Find the Root Using Newton's Method", out problem));
            // The cycling case fails with the same generic message.
            Assert.Equal("The problem could not be solved for this topic.", problem._errorMessage);
        }

        [Fact]
        public void TheRootOfARationalFunctionClearsItsDenominator()
        {
            Problem problem;
            // Setting (x-1)/(x+2) to 0 and multiplying by x+2 leaves x-1 = 0.
            Assert.Equal("x=1", Solve(Rational, 30, "Find the Roots (Zeros)", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void TheInverseOfARationalFunctionDividesOutTheFactorOfX()
        {
            // x-xy=1+2y factors to x(1-y)=1+2y, which is divided by 1-y.
            Problem problem;
            // Swapping gives x = (y-1)/(y+2). Clearing the fraction gives xy + 2x = y - 1, and the
            // y terms are then collected on one side.
            Assert.Equal("f^-1^(x)=+(+1+2x)/(+1-x)", Solve(Rational, 1126, "Find the Inverse", out problem).last);
        }

        [Fact]
        public void TheGraphOfACubicTakesItsPointsAroundTheInflectionPointInX()
        {
            Problem problem;
            // x^3+2x has its inflection at x = 0, where 6x = 0, so the table takes x from -2 to 2,
            // with y = -12, -3, 0, 3 and 12.
            StepHolder graph = SolveCalculus(1077, "Graph", out problem);
            Assert.Contains("(+0,+0)", graph.Select(step => step.ToString()));
            Assert.Contains("table,x,-2,-1,+0,+1,+2:y,-12,-3,+0,+3,+12", graph.last);
            Assert.NotEmpty(graph.ToHTML(CultureInfo.InvariantCulture, true));
        }

        [Fact]
        public void AFactorWithoutRealZerosListsNoMultiplicity()
        {
            Problem problem;
            // In x(x^2+2) only x = 0 is a real zero, once. x^2+2 = 0 has no real roots, so it adds
            // no entry.
            Assert.Equal("x=0 (Multiplicity of 1)", SolveCalculus(58, "Identify the Zeros and Their Multiplicities", out problem).last);
        }

        [Fact]
        public void TheRationalRootsTestFindsWholeAndFractionRoots()
        {
            Problem problem;
            string quadratic = "<msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>5</mn><mi>x</mi><mo>+</mo><mn>6</mn>";
            // x^2-5x+6 gives 2 and 3 among the divisors of 6, and 2x+1 gives -1/2.
            Assert.Equal("x=2,3", Solve(quadratic, 102, "Find the Roots/Zeros Using the Rational Roots Test", out problem).last);
            string line = "<mi>y</mi><mo>=</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>";
            Assert.Equal("x=-1/2", Solve(line, 102, "Find the Roots/Zeros Using the Rational Roots Test", out problem).last);
            // (3x-1)(x^2+1): the root 1/3 has no exact binary form.
            string cubic = "<mn>3</mn><msup><mi>x</mi><mn>3</mn></msup><mo>-</mo><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>3</mn><mi>x</mi><mo>-</mo><mn>1</mn>";
            Assert.Equal("x=1/3", Solve(cubic, 102, "Find the Roots/Zeros Using the Rational Roots Test", out problem).last);
            // 1/10 leaves 1/1000000000 in 10x^10-10x+1, so it is no root; (2x-1)(x^2+x+1) keeps 1/2.
            string tenth = "<mn>10</mn><msup><mi>x</mi><mn>10</mn></msup><mo>-</mo><mn>10</mn><mi>x</mi><mo>+</mo><mn>1</mn>";
            // The second value is another real root near 0.988216, given as a decimal.
            Assert.Equal("x=0.1,0.988216", Solve(tenth, 102, "Find the Roots/Zeros Using the Rational Roots Test", out problem).last);
            string half = "<mn>2</mn><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mi>x</mi><mo>-</mo><mn>1</mn>";
            // Through the Solve for x topic the cubic's root 1/2 comes first. The other factor,
            // x^2+x+1, has discriminant -3.
            Assert.StartsWith("x=1/2,", Solve(half + "<mo>=</mo><mn>0</mn>", 1, "Solve for x", out problem).last);
        }

        [Fact]
        public void ComplexProductsAndSumsEndInTheirAnswers()
        {
            Problem problem;
            string product = "<mo>(</mo><mn>2</mn><mo>+</mo><mn>3</mn><mi>i</mi><mo>)</mo><mo>(</mo><mn>1</mn><mo>-</mo><mi>i</mi><mo>)</mo>";
            // (2+3i)(1-i) = 2 - 2i + 3i - 3i^2 = 5 + i.
            Assert.Equal("+(+5+i)", Solve(product, 271, "Simplify", out problem).last);
            string sum = "<mo>(</mo><mn>4</mn><mo>-</mo><mn>2</mn><mi>i</mi><mo>)</mo><mo>+</mo><mo>(</mo><mn>3</mn><mo>+</mo><mn>5</mn><mi>i</mi><mo>)</mo>";
            // (4-2i)+(3+5i) = 7+3i.
            Assert.Equal("+7+3i", Solve(sum, 271, "Simplify", out problem).last);
        }

        [Fact]
        public void AComplexRootOfSeveralTermsBringsItsConjugateIntoTheEquation()
        {
            // 2+3i+1 and its conjugate 2-3i+1 give x^2-6x+18, times x-4 for the real root.
            Problem problem;
            string roots = "<mn>2</mn><mo>+</mo><mn>3</mn><mi>i</mi><mo>+</mo><mn>1</mn><mo>,</mo><mn>4</mn>";
            string equation = Solve(roots, 634, "Find the Equation Given the Roots", out problem).last;
            Assert.True(problem.success, problem._errorMessage);
            // (x^2 - 6x + 18)(x - 4) = x^3 - 10x^2 + 42x - 72.
            Assert.StartsWith("y=+x^+3^-10x^+2^+42x", equation);
            Assert.Contains("-72", equation);
            // 2i+3i is 5i, so with -5i the equation is x^2+25.
            string imaginary = "<mn>2</mn><mi>i</mi><mo>+</mo><mn>3</mn><mi>i</mi>";
            // (x-5i)(x+5i) = x^2 + 25.
            Assert.EndsWith("+25", Solve(imaginary, 634, "Find the Equation Given the Roots", out problem).last);
        }

        [Fact]
        public void ADivisionInScientificNotationDividesTheNumbersAndSubtractsTheExponents()
        {
            Problem problem;
            string quotient = "<mrow><mn>8</mn><mo>&sdot;</mo><msup><mn>10</mn><mn>5</mn></msup></mrow><mo>÷</mo><mrow><mn>2</mn><mo>&sdot;</mo><msup><mn>10</mn><mn>2</mn></msup></mrow>";
            // 8/2 = 4 and 5 - 2 = 3, so the quotient is 4×10^3.
            Assert.Equal("4*10^3^", Solve(quotient, 1153, "Evaluate Using Scientific Notation", out problem).last);
        }

        [Fact]
        public void AnInverseMatrixSolvesASystemWhoseConstantIsAlsoACoefficient()
        {
            Problem problem;
            string system = "<mi>x</mi><mo>+</mo><mi>y</mi><mo>=</mo><mn>5</mn><mo>,</mo><mi>x</mi><mo>-</mo><mi>y</mi><mo>=</mo><mn>1</mn>";
            // The constant 1 of x-y=1 also appears as a coefficient, yet the solution must still
            // be x = 3, y = 2.
            Assert.Matches("^x=3.*y=2", Solve(system, 633, "Solve Using an Inverse Matrix", out problem).last);
            string matrix = "<mrow><mo>[</mo><mtable><mtr><mtd><mn>1</mn></mtd><mtd><mn>2</mn></mtd></mtr><mtr><mtd><mn>3</mn></mtd><mtd><mn>4</mn></mtd></mtr></mtable><mo>]</mo></mrow>";
            // The determinant of [[1,2],[3,4]] is 4 - 6 = -2, so the inverse is [[4,-2],[-3,1]]
            // divided by -2.
            Assert.Equal("MATRIX-2,1:3/2,-1/2ENDMATRIX", Solve(matrix, 254, "Find the Inverse", out problem).last);
        }

        [Fact]
        public void AMatrixEquationKeepsItsUnknownBesideTheConstantMatrices()
        {
            Problem problem;
            // Builds a bracketed 2×2 table from four cell strings, filled row by row.
            string Matrix(string a, string b, string c, string d) => "<mrow><mo>[</mo><mtable><mtr><mtd>" + a + "</mtd><mtd>" + b + "</mtd></mtr><mtr><mtd>" + c + "</mtd><mtd>" + d + "</mtd></mtr></mtable><mo>]</mo></mrow>";
            string unknown = Matrix("<mi>a</mi>", "<mi>b</mi>", "<mi>c</mi>", "<mi>d</mi>"), zero = Matrix("<mn>0</mn>", "<mn>0</mn>", "<mn>0</mn>", "<mn>0</mn>");
            string constant = Matrix("<mn>1</mn>", "<mn>2</mn>", "<mn>3</mn>", "<mn>4</mn>"), right = "<mo>=</mo>" + Matrix("<mn>5</mn>", "<mn>6</mn>", "<mn>7</mn>", "<mn>8</mn>");
            // Adding the zero matrix changes nothing, so each unknown is 5-1, 6-2, 7-3 or 8-4,
            // which is 4 every time.
            Assert.Equal("a=4,b=4,c=4,d=4", Solve(unknown + "<mo>+</mo>" + zero + "<mo>+</mo>" + constant + right, 711, "Solve", out problem).last.Replace("+", ""));
            // With X a single name, the answer keeps X in front of the matrix.
            Assert.StartsWith("+X+MATRIX", Solve("<mi>X</mi><mo>+</mo>" + constant + right, 245, "Find the Variables", out problem).last);
        }

        [Fact]
        public void AUnionWithANotEqualIsAllButThatValue()
        {
            Problem problem;
            string union = "<mi>x</mi><mo>&lt;</mo><mn>3</mn><mo>∪</mo><mi>x</mi><mo>&#x2260;</mo><mn>5</mn>";
            // x ≠ 5 already contains every x < 3, so the union is every number except 5: two open
            // intervals around 5.
            Assert.StartsWith("x$+5<N>interval notation: (-INFINITY,+5)<Z>U<z>(+5,INFINITY)", Solve(union, 179, "Find the Union (or)", out problem).last);
        }

        /// <summary>
        /// Each chain holds two comparisons, and the tighter bound wins. 1 &lt; 2x &gt; 6 gives x
        /// &gt; 1/2 and x &gt; 3, so x &gt; 3. 3 ≥ x &lt; 5 gives x ≤ 3, and 3 &gt; x &lt; 1 gives
        /// x &lt; 1. 6 &lt; 2x &gt; 2 gives x &gt; 3, and 1 &gt; x ≤ 1 gives x &lt; 1, the strict
        /// sign being tighter.
        /// </summary>
        [Fact]
        public void AThreePartInequalityWithSignsOfBothDirectionsKeepsTheBoundThatBinds()
        {
            Problem problem;
            string lt = "<mo>&lt;</mo>", gt = "<mo>&gt;</mo>", x = "<mi>x</mi>";
            Assert.Equal("x>3", Solve("<mn>1</mn>" + lt + "<mn>2</mn>" + x + gt + "<mn>6</mn>", 5, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x<=3", Solve("<mn>3</mn><mo>&#x2265;</mo>" + x + lt + "<mn>5</mn>", 5, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x<1", Solve("<mn>3</mn>" + gt + x + lt + "<mn>1</mn>", 5, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x>3", Solve("<mn>6</mn>" + lt + "<mn>2</mn>" + x + gt + "<mn>2</mn>", 5, "Solve for x", out problem).last.Replace("+", ""));
            Assert.Equal("x<1", Solve("<mn>1</mn>" + gt + x + "<mo>&#x2264;</mo><mn>1</mn>", 5, "Solve for x", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void ASetOfVectorsIsWrittenAsTheMatrixOfItsColumnsAndSolvedForEachOfItsRows()
        {
            Problem problem;
            // A one-column, two-row matrix whose two cells string.Format fills.
            string column = "<mrow><mo>[</mo><mtable><mtr><mtd><mn>{0}</mn></mtd></mtr><mtr><mtd><mn>{1}</mn></mtd></mtr></mtable><mo>]</mo></mrow>";
            string set = "<mo>{</mo>" + string.Format(column, 1, 2) + "<mo>,</mo>" + string.Format(column, 2, 4) + "<mo>}</mo>";
            // (1,2) and (2,4) as columns give [[1,2],[2,4]]. Its null space is a + 2b = 0, spanned
            // by (-2,1), so the two vectors are dependent.
            Assert.Equal("<Z>SET,MATRIX-2:1ENDMATRIX<z>", Solve(set, 238, "Find the Null Space", out problem).last);
            Assert.Equal("Linearly Dependent", Solve(set, 237, "Determine if Linearly Dependent", out problem).last);
            string independent = "<mo>{</mo>" + string.Format(column, 1, 0) + "<mo>,</mo>" + string.Format(column, 0, 1) + "<mo>}</mo>";
            // (1,0) and (0,1) have only the zero combination, so they are independent.
            Assert.Equal("Linearly Independent", Solve(independent, 237, "Determine if Linearly Dependent", out problem).last);
            // The span of the dependent vectors has one vector in its basis.
            Assert.Equal("dim(+S)=+1", Solve("<mo>&lt;</mo>" + set + "<mo>&gt;</mo>", 241, "Find the Dimension", out problem).last);
        }

        [Fact]
        public void TheSumOfTheFirstTermsAndTheLcdOfAListEndInTheirNumbers()
        {
            Problem problem;
            string list = "<mn>2</mn><mo>,</mo><mn>4</mn><mo>,</mo><mn>6</mn><mo>,</mo><mn>8</mn>";
            // 2, 4, 6, 8 rises by 2, so the first five terms are 2+4+6+8+10 = 30.
            Assert.Equal("S「5」=30", Solve(list, 279, "Find the Sum of the First 5 Terms", out problem).last);
            string geometric = "<mn>2</mn><mo>,</mo><mn>4</mn><mo>,</mo><mn>8</mn><mo>,</mo><mn>16</mn>";
            // 2+4+8+16 = 30.
            Assert.Equal("S「4」=30", Solve(geometric, 1050, "Find the Sum of the Series", out problem).last);
            string fractions = "<mfrac><mn>1</mn><mn>4</mn></mfrac><mo>,</mo><mfrac><mn>1</mn><mn>6</mn></mfrac>";
            // The LCD of 4 and 6 is 12.
            Assert.Equal("+12", Solve(fractions, 97, "Find the LCD", out problem).last);
        }

        [Fact]
        public void ASummationPutsEachValueOfItsSignedVariableIntoTheTerm()
        {
            // The app's MathML: the ∑ with k=1 under it, a function application and the term; the
            // solver text writes the variable as "+k".
            Problem problem;
            string sum = "<munderover><mo>&#x2211;</mo><mrow><mi>k</mi><mo>=</mo><mn>1</mn></mrow><mn>5</mn></munderover><mo>&#x2061;</mo><mrow>";
            // 2k for k = 1 to 5 is 2×15 = 30.
            Assert.Equal("+30", Solve(sum + "<mn>2</mn><mi>k</mi></mrow>", 280, "Evaluate", out problem).last);
            // k^2 gives 5·6·11/6 = 55.
            Assert.Equal("+55", Solve(sum + "<msup><mi>k</mi><mn>2</mn></msup></mrow>", 1123, "Evaluate Using Summation Formulas", out problem).last);
        }

        [Fact]
        public void ASummationUpToASumKeepsThatBoundWholeInTheFormula()
        {
            Problem problem;
            string sum = "<munderover><mo>&#x2211;</mo><mrow><mi>k</mi><mo>=</mo><mn>1</mn></mrow><mrow><mi>n</mi><mo>+</mo><mn>1</mn></mrow></munderover><mo>&#x2061;</mo><mrow><mi>k</mi></mrow>";
            // k summed to n+1 is (n+1)(n+2)/2, which is n(n+1)/2 with n+1 put for n.
            Assert.Equal("(n1)(n2)/2", Solve(sum, 1123, "Evaluate Using Summation Formulas", out problem).last.Replace("+", ""));
        }

        [Fact]
        public void TheDataRangeOfAListIsItsLargestMinusItsSmallestValue()
        {
            Problem problem;
            // Data is 3, 7, 7, 2, 9, so the range is 9 - 2 = 7.
            Assert.Equal("7", Solve(Data, 1045, "Find the Data Range", out problem).last);
        }

        [Fact]
        public void TheRelativeFrequenciesOfAShortListAreTakenPerItem()
        {
            Problem problem;
            // Five items with 7 twice give 1/5, 1/5, 2/5 and 1/5, listed in ascending order of
            // item.
            Assert.Equal("<Z>table,Item,2,3,7,9:Frequency,1,1,2,1:f「i」,0.2,0.2,0.4,0.2<z>", Solve(Data, 1057, "Find the Relative Frequency", out problem).last);
        }

        [Fact]
        public void ALessThanClaimIsNotSupportedByAStatisticAboveTheMean()
        {
            Problem problem;
            string claim = "<msub><mi>μ</mi><mi>x̄</mi></msub><mo>&lt;</mo><mn>50</mn><mo>,</mo><mi>x̄</mi><mo>=</mo><mn>50.5</mn><mo>,</mo><mi>σ</mi><mo>=</mo><mn>10</mn><mo>,</mo><mi>n</mi><mo>=</mo><mn>100</mn><mo>,</mo><mi>α</mi><mo>=</mo><mn>0.05</mn>";
            // z = (50.5 - 50)/(10/√100) = 0.5/1 = 0.5, and the left-tail critical value at α =
            // 0.05 is -1.65.
            StepHolder steps = Solve(claim, 315, "Test the Claim about the Mean", out problem);
            Assert.Equal("0.5>-1.65", steps.last);
            // 0.5 is greater than -1.65, so the claim μ < 50 lacks support.
            Assert.Contains("not sufficient evidence", steps.ToHTML(new CultureInfo("en"), true));
        }

        [Fact]
        public void TheMarginOfErrorTakesTheCriticalValueAtHalfOfAlpha()
        {
            Problem problem;
            string sample = "<mn>40</mn><mi>%</mi><mo>,</mo><mi>n</mi><mo>=</mo><mn>100</mn><mo>,</mo><mn>0.95</mn>";
            StepHolder steps = Solve(sample, 1064, "Find the Appropriate Margin of Error", out problem);
            Assert.True(problem.success, problem._errorMessage);
            // With p = 0.4, √(0.4·0.6/100) ≈ 0.04899, and times 1.96 for 95% confidence that gives
            // 0.09602.
            Assert.Equal("0.09602", steps.last);
        }

        /// <summary>
        /// A const may sit below the tests that read it.
        /// </summary>
        private const string Data = "<mn>3</mn><mo>,</mo><mn>7</mn><mo>,</mo><mn>7</mn><mo>,</mo><mn>2</mn><mo>,</mo><mn>9</mn>";

        [Fact]
        public void ThePerpendicularSlopeOfTheLineThroughTwoPoints()
        {
            Problem problem;
            string points = "<mo>(</mo><mn>1</mn><mo>,</mo><mn>2</mn><mo>)</mo><mo>,</mo><mo>(</mo><mn>4</mn><mo>,</mo><mn>6</mn><mo>)</mo>";
            // The slope is (6-2)/(4-1) = 4/3, and its negative reciprocal is -3/4.
            Assert.Equal("-3/4", Solve(points, 1093, "Find the Slope of the Perpendicular Line to the Line Through the Two Points", out problem).last);
        }

        [Fact]
        public void TheAreaBetweenTwoCurvesIsPositiveAndSimplified()
        {
            Problem problem;
            string parabolaAndLine = "<mi>y</mi><mo>=</mo><msup><mi>x</mi><mn>2</mn></msup><mo>,</mo><mi>y</mi><mo>=</mo><mi>x</mi>";
            // x^2 and x meet at 0 and 1, and the integral of x - x^2 there is 1/2 - 1/3 = 1/6.
            Assert.Equal("+1/6", Solve(parabolaAndLine, 219, "Find the Area Between the Curves", out problem).last);
            string parabolaAndAxis = "<mi>y</mi><mo>=</mo><mn>4</mn><mo>-</mo><msup><mi>x</mi><mn>2</mn></msup><mo>,</mo><mi>y</mi><mo>=</mo><mn>0</mn>";
            // 4 - x^2 meets 0 at ±2, and 4x - x^3/3 from -2 to 2 is 32/3.
            Assert.Equal("+32/3", Solve(parabolaAndAxis, 219, "Find the Area Between the Curves", out problem).last);
        }

        [Fact]
        public void APointWithANegativeXHasItsPolarAngleAndExponentialFunction()
        {
            Problem problem;
            string point = "<mo>(</mo><mo>-</mo><mn>2</mn><mo>,</mo><mn>5</mn><mo>)</mo>";
            // r = √(4+25) = √29. The point lies in the second quadrant, so the angle is 180° -
            // arctan(5/2) ≈ 111.8014°.
            Assert.Equal("(+~;2;(+29)~,111.801409486352^o^)", Solve(point, 186, "Convert to Polar Coordinates", out problem).last);
            // For y = a^x through (-2,5), a^-2 = 5 gives a = ±1/√5 = ±√5/5, and both signs are
            // listed.
            Assert.Equal("f(x)=(+~;2;(+5)~/5)^+x^,f(x)=(-~;2;(+5)~/5)^+x^", Solve(point, 1090, "Find the Exponential Function Given a Point", out problem).last);
        }

        [Fact]
        public void APointStraightBelowTheOriginHasAPolarAngleOf270Degrees()
        {
            Problem problem;
            string point = "<mo>(</mo><mn>0</mn><mo>,</mo><mo>-</mo><mn>3</mn><mo>)</mo>";
            // (0,-3) has r = 3 and, with x = 0 and y negative, the angle 270°.
            Assert.Equal("(+3,270^o^)", Solve(point, 186, "Convert to Polar Coordinates", out problem).last);
        }

        [Fact]
        public void TwoPointsGiveTheLineThroughThemAndTheAngleBetweenThem()
        {
            Problem problem;
            string points = "<mfenced open=\"(\" close=\")\"><mrow><mn>1</mn><mo>,</mo><mn>2</mn></mrow></mfenced><mo>,</mo><mfenced open=\"(\" close=\")\"><mrow><mn>4</mn><mo>,</mo><mn>6</mn></mrow></mfenced>";
            // Slope (6-2)/(4-1) = 4/3 and intercept 2 - 4/3 = 2/3; the point-slope topic must
            // reach the same line.
            Assert.Equal("+y=+4/3*x+2/3", Solve(points, 184, "Find the Equation Using Two Points", out problem).last);
            StepHolder pointSlope = Solve(points, 191, "Find the Equation Using Point-Slope Form", out problem);
            Assert.Equal("+y=+4/3*x+2/3", pointSlope.last);
            StepHolder angle = Solve(points, 643, "Find the Angle Between the Vectors", out problem);
            // (1,2)·(4,6) = 16 and |u||v| = √5·√52 = √260, so cos θ ≈ 0.99228 and θ ≈ 7.125°.
            Assert.Equal("θ=7.125016348902^o^", angle.last);
        }

        [Fact]
        public void TwoPointsOnAVerticalLineHaveNoSlopeOrYIntercept()
        {
            Problem problem;
            string points = "<mfenced open=\"(\" close=\")\"><mrow><mn>2</mn><mo>,</mo><mn>1</mn></mrow></mfenced><mo>,</mo><mfenced open=\"(\" close=\")\"><mrow><mn>2</mn><mo>,</mo><mn>5</mn></mrow></mfenced>";
            // Both x values are 2, so the run is zero and the answer is the line x = 2.
            Assert.Equal("x=+2", Solve(points, 746, "Find the Slope and Y-Intercept", out problem).last);
        }

        [Fact]
        public void FourPointsThatAreNotARectangleHaveNoRectangleArea()
        {
            Problem problem;
            string points = "<mo>(</mo><mn>0</mn><mo>,</mo><mn>0</mn><mo>)</mo><mo>,</mo><mo>(</mo><mn>0</mn><mo>,</mo><mn>2</mn><mo>)</mo><mo>,</mo><mo>(</mo><mn>2</mn><mo>,</mo><mn>1</mn><mo>)</mo><mo>,</mo><mo>(</mo><mn>4</mn><mo>,</mo><mn>1</mn><mo>)</mo>";
            // The four points (0,0), (0,2), (2,1) and (4,1) do not form a rectangle, so the topic
            // reports that in place of an area.
            Assert.Equal("Not a rectangle", Solve(points, 690, "Find the Square or Rectangle Area", out problem).last);
        }

        [Fact]
        public void DividingOutAFactoredNumeratorEndsInItsTerms()
        {
            Problem problem;
            string quotient = "<mfrac><mrow><mn>4</mn><mi>x</mi><mo>+</mo><mn>2</mn></mrow><mn>3</mn></mfrac>";
            // Each term is divided by 3: 4x/3 + 2/3.
            Assert.Equal("+4x/3+2/3", Solve(quotient, 13, "Divide", out problem).last);
        }

        [Fact]
        public void AConversionToExactlyOneUnitKeepsItsOne()
        {
            Problem problem;
            string inches = "<mn>63360</mn><mo>&InvisibleTimes;</mo><mi>i</mi><mo>&InvisibleTimes;</mo><mi>n</mi>";
            // 63360 inches is exactly one mile, and the answer keeps the 1.
            Assert.Equal("+1mi", Solve(inches, 460, "Convert to Miles", out problem).last);
        }

        [Fact]
        public void ContinuousInterestEvaluatesItsPercentRate()
        {
            Problem problem;
            string values = "<mi>P</mi><mo>=</mo><mn>1000</mn><mo>,</mo><mi>r</mi><mo>=</mo><mn>5</mn><mi>%</mi><mo>,</mo><mi>t</mi><mo>=</mo><mn>3</mn>";
            // F = 1000·e^(0.05·3) = 1000·e^0.15 ≈ 1161.83, with 5% read as 0.05.
            Assert.StartsWith("F=1161.83", Solve(values, 527, "Find the Continuous Interest Future Value", out problem).last);
        }

        [Fact]
        public void APercentOfAFractionIsDividedByAHundred()
        {
            Problem problem;
            string half = "<mfrac><mn>1</mn><mn>2</mn></mfrac><mi>%</mi>";
            StepHolder steps = Solve(half, 402, "Convert to a Decimal", out problem);
            Assert.Contains("+1/200", steps.Select(step => step.stepText));
            // 1/2 ÷ 100 = 1/200 = 0.005, and the fraction must appear in some step.
            Assert.Equal("0.005", steps.last);
        }

        [Fact]
        public void AnAngleJustOverAFullTurnIsInTheQuadrantOfWhatRemains()
        {
            Problem problem;
            // 362° - 360° = 2°, which lies in quadrant 1.
            Assert.Equal("Quadrant 1", Solve("<mn>362</mn><mi>°</mi>", 644, "Find the Quadrant of the Angle", out problem).last);
        }

        [Fact]
        public void ZeroAndANumberBetweenOneAndTenAreTheirOwnScientificNotation()
        {
            Problem problem;
            // 2.5 already lies between 1 and 10, and zero is returned as 0.0.
            Assert.Equal("2.5", Solve("<mn>2.5</mn>", 482, "Convert to Scientific Notation", out problem).last);
            Assert.Equal("0.0", Solve("<mn>0</mn>", 482, "Convert to Scientific Notation", out problem).last);
        }

        [Fact]
        public void PrimeTestOfAnInequalityWithANegativeLeadingTermEndsWithAMessage()
        {
            Problem problem;
            string inequality = "<mi>x</mi><mo>+</mo><mn>1</mn><mo>&#x2264;</mo><mn>3</mn><mi>x</mi><mo>-</mo><mn>5</mn>";
            // Moved to one side, x+1 ≤ 3x-5 reads -2x + 6 ≤ 0, led by a negative term. This topic
            // then ends with no steps and the generic message.
            Assert.Empty(Solve(inequality, 19, "Determine if Prime", out problem));
            Assert.Equal("The problem could not be solved for this topic.", problem._errorMessage);
        }

        [Fact]
        public void InputThatIsNotMathFailsWithAMessage()
        {
            SolverSetup.Initialize();
            // The input holds no math element at all, only plain words.
            var problem = new Problem("what is the answer?", "Algebra", 1, "Solve for x", new CultureInfo("en"));

            StepHolder steps = problem.Solve();

            Assert.False(problem.success);
            Assert.NotEqual("", problem._errorMessage);
            Assert.Empty(steps);
        }

        [Fact]
        public void GeneratedExampleIsAProblemOfTheTopic()
        {
            // Subject takes the topic number as a string, and Example turns it into a generated
            // problem at complexity 4.
            var subject = new Subject("38");
            var example = new Example(subject) { complexity = 4 };

            string linearEquation = example.ToAsciiMath();

            Assert.Contains("=", linearEquation);
            Assert.Contains("x", linearEquation);
            // Topic 30's title matches the topic text used with that number earlier in this file.
            Assert.Equal("Find the Roots (Zeros)", new Subject("30").title);
        }

        [Fact]
        public void SolverTextKeepsTermSignsAndExponentGroups()
        {
            // addInitialPlusSigns puts + before every unsigned term, exponents included.
            Assert.Equal("+x^+2^-5x+6=+0", Problem.addInitialPlusSigns("x^2^-5x+6=0"));
            // An exponent tag pair becomes an exponent written in brackets.
            Assert.Equal("x^(2x+1)^", Problem.replaceExpTags("x<E>2x+1<e>", true));
            // The root text is turned into tagged pieces, with the 3 and the (+x) each set apart.
            Assert.Equal("<R><I>3<i>(+x)<r>", Problem.changeRootToInput("~;3;(+x)~"));
        }

        [Fact]
        public void AConcentrationOfAVolumeInMillilitresIsTakenInLitres()
        {
            SolverSetup.Initialize();
            var problem = new Problem("<div>Find the concentration of 5g of NaCl in 250mL</div>", "Chemistry", 558, "Find the Concentration", new CultureInfo("en"));
            // 5 g of NaCl at about 58.44 g/mol is 0.08556 mol, and 250 mL is 0.25 L, so C ≈ 0.3422
            // mol/L.
            Assert.StartsWith("C=+0.3422", problem.Solve().last);
        }

        [Fact]
        public void AProbabilityWithTheBoundOnTheLeftSumsTheSideOfX()
        {
            Problem problem;
            // The table gives P(1) = 0.2, P(2) = 0.3 and P(3) = 0.5, and the condition follows
            // after a comma.
            string table = "<mtable><mtr><mtd><mi>x</mi></mtd><mtd><mi>P</mi><mfenced><mi>x</mi></mfenced></mtd></mtr><mtr><mtd><mn>1</mn></mtd><mtd><mn>0.2</mn></mtd></mtr><mtr><mtd><mn>2</mn></mtd><mtd><mn>0.3</mn></mtd></mtr><mtr><mtd><mn>3</mn></mtd><mtd><mn>0.5</mn></mtd></mtr></mtable><mo>,</mo>";
            // 2 < x means x > 2, which only 3 satisfies, so 0.5.
            Assert.Equal("P(+x>+2)=+0.5", Solve(table + "<mn>2</mn><mo>&lt;</mo><mi>x</mi>", 717, "Find the Probability", out problem).last);
            // 3 > x means x < 3, so 0.2 + 0.3 = 0.5.
            Assert.Equal("P(+x<+3)=+0.5", Solve(table + "<mn>3</mn><mo>&gt;</mo><mi>x</mi>", 717, "Find the Probability", out problem).last);
            // A bound at the smallest value still holds that value.
            Assert.Equal("P(+x<=+1)=+0.2", Solve(table + "<mi>x</mi><mo>≤</mo><mn>1</mn>", 717, "Find the Probability", out problem).last);
            // An exact number of successes of a binomial distribution: 5C2(0.5)^5 = 0.3125.
            Assert.Equal("+0.31250", Solve("<mi>x</mi><mo>=</mo><mn>2</mn><mo>,</mo><mi>n</mi><mo>=</mo><mn>5</mn><mo>,</mo><mi>p</mi><mo>=</mo><mn>0.5</mn>", 715, "Find the Probability", out problem).last);
        }

        [Fact]
        public void AnObjectiveNamedZGetsSlacksOtherThanZ()
        {
            Problem problem;
            // The objective is 3x+2y, subject to x+y ≤ 4 and x+3y ≤ 6 with x and y at least 0. The
            // objective's name is prepended by each call.
            string constraints = "<mo>=</mo><mn>3</mn><mi>x</mi><mo>+</mo><mn>2</mn><mi>y</mi><mo>,</mo><mi>x</mi><mo>+</mo><mi>y</mi><mo>≤</mo><mn>4</mn><mo>,</mo><mi>x</mi><mo>+</mo><mn>3</mn><mi>y</mi><mo>≤</mo><mn>6</mn><mo>,</mo><mi>x</mi><mo>≥</mo><mn>0</mn><mo>,</mo><mi>y</mi><mo>≥</mo><mn>0</mn>";
            string withP = Solve("<mi>P</mi>" + constraints, 176, "Maximize the Equation given the Constraints", out problem).last;
            Assert.True(problem.success, problem._errorMessage);
            // The answer for objective P, with P changed to Z, must equal the answer for objective
            // Z, so nothing else in the output may shift when the objective is named Z.
            Assert.Equal(withP.Replace("P", "Z"), Solve("<mi>Z</mi>" + constraints, 176, "Maximize the Equation given the Constraints", out problem).last);
        }

        [Fact]
        public void VectorProductsDifferencesAndPolarSumsAreSimplified()
        {
            Problem problem;
            string u = "<mfenced><mrow><mn>1</mn><mo>,</mo><mn>2</mn></mrow></mfenced>", v = "<mfenced><mrow><mn>3</mn><mo>,</mo><mn>4</mn></mrow></mfenced>";
            string w = "<mfenced><mrow><mn>1</mn><mo>,</mo><mn>1</mn></mrow></mfenced>", z = "<mfenced><mrow><mn>2</mn><mo>,</mo><mn>2</mn></mrow></mfenced>";
            // Each product is a dot product, and a minus sign before one subtracts it.
            Assert.Equal("(+15)", Solve(u + "<mo>*</mo>" + v + "<mo>+</mo>" + w + "<mo>*</mo>" + z, 422, "Simplify", out problem).last);
            // Subtracting the second product gives 11 - 4 = 7.
            Assert.Equal("(+7)", Solve(u + "<mo>*</mo>" + v + "<mo>-</mo>" + w + "<mo>*</mo>" + z, 422, "Simplify", out problem).last);
            // (1,2) - (3,4) = (-2,-2).
            Assert.Equal("(-2,-2)", Solve(u + "<mo>-</mo>" + v, 422, "Simplify", out problem).last);
            // A term without brackets stays in front of the simplified vector.
            Assert.StartsWith("+5+", new VectorPoly("+5+(+1+1,+2)", new ProblemInfo()).simplifyEachExpr().last);
            // Polar vectors in degrees: 2∠30° - 3∠60° = (√3-3/2, 1-3√3/2), and a third vector is kept.
            string a = "<mfenced><mrow><mn>2</mn><mo>,</mo><msup><mn>30</mn><mi>o</mi></msup></mrow></mfenced>", b = "<mfenced><mrow><mn>3</mn><mo>,</mo><msup><mn>60</mn><mi>o</mi></msup></mrow></mfenced>";
            // Squared, the difference has length (√3 - 3/2)^2 + (1 - 3√3/2)^2 = 13 - 6√3, which is
            // the magnitude's radicand in the expected text.
            Assert.StartsWith("(+~;2;(+13-6~;2;(+3)~)~,-81.738", Solve(a + "<mo>-</mo>" + b, 422, "Simplify", out problem).last);
            string c = "<mfenced><mrow><mn>1</mn><mo>,</mo><msup><mn>0</mn><mi>o</mi></msup></mrow></mfenced><mo>+</mo><mfenced><mrow><mn>1</mn><mo>,</mo><msup><mn>90</mn><mi>o</mi></msup></mrow></mfenced><mo>+</mo><mfenced><mrow><mn>1</mn><mo>,</mo><msup><mn>180</mn><mi>o</mi></msup></mrow></mfenced>";
            // 1∠0°, 1∠90° and 1∠180° add to (1,0)+(0,1)+(-1,0) = (0,1), which is 1∠90°.
            Assert.Equal("(+1,90^o^)", Solve(c, 422, "Simplify", out problem).last);
        }

        [Fact]
        public void AVectorComponentKeepsItsBrackets()
        {
            Problem problem;
            string sum = "<mfenced><mrow><mn>2</mn><mfenced><mrow><mi>x</mi><mo>+</mo><mn>1</mn></mrow></mfenced><mo>,</mo><mn>3</mn></mrow></mfenced><mo>+</mo><mfenced><mrow><mn>1</mn><mo>,</mo><mn>2</mn></mrow></mfenced>";
            // (2(x+1), 3) + (1,2) = (2x+2+1, 5) = (2x+3, 5). The inner brackets of 2(x+1) must
            // stay inside the first component and not be read as a vector of their own.
            Assert.Equal("(+2x+3,+5)", Solve(sum, 422, "Simplify", out problem).last);
            // A pair after the first vector is bracketed on its own, after the terms before it.
            Assert.Equal("(+1,+2,+3)+(+1+3,+2+4)", new VectorPoly("(+1,+2,+3)+(+1,+2)+(+3,+4)", new ProblemInfo()).combineVectorsOnce().last);
            // The earlier vector of a pair keeps its minus sign.
            Assert.Equal("(-(+1)+3,-(+2)+4)", new VectorPoly("-(+1,+2)+(+3,+4)", new ProblemInfo()).combineVectorsOnce().last);
        }

    }
}
