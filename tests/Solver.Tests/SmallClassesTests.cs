/*
 * Unit tests that drive the older string-based solver classes one at a time. Most tests build an
 * operator or parser from text in the solver's own markup, call one method and compare a fixed
 * value with the last entry of the returned step list, a parsed value or a rendered string. The
 * tests that touch sets, roots, trig, limits or replacement call SolverSetup.Initialize first, and
 * the trig verifier also needs a fresh Completed.GCompleted cache.
 * WordProcessorSplitsWordsFromMath replaces the static WordProcessorData rules and dictionary, so
 * that state stays changed for whatever runs after it in the same process.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Solver;
using Solver.General;
using Solver.Input;
using Xunit;

namespace Solver.Tests
{
    public class SmallClassesTests
    {
        [Fact]
        public void MatrixOperFindsDeterminantAndInverse()
        {
            // The matrix text lists rows split by colons and entries split by commas, so this is
            // [[1,2],[3,4]] with determinant 1·4 − 2·3 = −2, held as text in the last step.
            StepHolder det = new MatrixOper("MATRIX1,2:3,4ENDMATRIX", new ProblemInfo()).determinant();
            Assert.Equal(-2, new ExprStr(det.last).toDecimal());

            // [[2,1],[1,1]] has determinant 2·1 − 1·1 = 1, so its inverse is the
            // swapped-and-negated [[1,−1],[−1,2]] divided by 1.
            StepHolder inverse = new MatrixOper("MATRIX2,1:1,1ENDMATRIX", new ProblemInfo()).inverse();
            MatrixStr result = new MatrixStr(inverse.last);
            // Entries are read in row order and converted to numbers, so the comparison does not
            // depend on how each entry is formatted as text.
            Assert.Equal(new double[] { 1, -1, -1, 2 },
                new[] { result.get_element(0, 0), result.get_element(0, 1), result.get_element(1, 0), result.get_element(1, 1) }.Select(e => e.toDecimal()));
        }

        [Fact]
        public void SingularMatrixHasNoInverse()
        {
            // Row two is twice row one, so the determinant is 1·4 − 2·2 = 0, and the last step is
            // this fixed text instead of a matrix.
            Assert.Equal("No Inverse", new MatrixOper("MATRIX1,2:2,4ENDMATRIX", new ProblemInfo()).inverse().last);
        }

        [Fact]
        public void APatternedSetIntersectedWithIntervalsIsWrittenOut()
        {
            SolverSetup.Initialize();
            const string even = "x=2k where k is an integer";
            // The pattern set is kept as a named pattern rather than as listed members, so
            // intersecting it with an interval joins the two conditions with "and".
            Assert.Equal("x is of the form 2k where k is an integer and x>0", new SolutionSet(even).getIntersection(new SolutionSet("x>0")).getInequality);
            // x>5 and x<3 share no value, so the inner intersection is empty, and intersecting the
            // pattern with an empty set gives No Solution.
            Assert.Equal("No Solution", new SolutionSet(even).getIntersection(new SolutionSet("x>5").getIntersection(new SolutionSet("x<3"))).getInequality);
            // With a union of two intervals, the pattern is paired with each piece and the pieces
            // are joined with "or".
            Assert.Equal("x is of the form 2k where k is an integer and x<-1 or x is of the form 2k where k is an integer and x>1",
                new SolutionSet(even).getIntersection(new SolutionSet("x<-1 or x>1")).getInequality);
            // opposite turns the condition into "not of the form", and that negated pattern still
            // combines with the interval.
            Assert.Equal("x is not of the form 2k where k is an integer and x>0", new SolutionSet(even).opposite.getIntersection(new SolutionSet("x>0")).getInequality);
        }

        [Fact]
        public void APatternedSetTakesItsMembersOnly()
        {
            SolverSetup.Initialize();
            const string even = "x=2k where k is an integer";
            // Membership is tested by value: −4 is 2·(−2), while no integer k gives 2k = −3.
            Assert.True(new SolutionSet(even).valInsideSet("-4"));
            Assert.False(new SolutionSet(even).valInsideSet("-3"));
            Assert.True(new SolutionSet("x=`k where k is an integer").valInsideSet("3.14159265"));
            // The complement takes the values that do not fit the pattern.
            Assert.True(new SolutionSet(even).opposite.valInsideSet("3"));
            Assert.False(new SolutionSet(even).opposite.valInsideSet("4"));
        }

        [Fact]
        public void AUnionOfThreeInequalitiesKeepsTheLastOne()
        {
            SolverSetup.Initialize();
            // <Z>U<z> separates the members of the union. x<1 lies inside x<3 and is absorbed,
            // which leaves x<3 or x>5, followed by the <N> tag and any later step text.
            Assert.StartsWith("x<3 or x>5<N>", new SolutionSet().SolveMultiInequalities("x<1<Z>U<z>x<3<Z>U<z>x>5").last);
        }

        [Fact]
        public void PolyRootFinderListsTheRootsItFinds()
        {
            SolverSetup.Initialize();
            // Exponents are written between carets, so this is x²+1 = 0, which has no real root
            // and gives an empty list.
            Assert.Empty(new PolyRootFinder("x^2^+1=0").findAllRoots());
            // The list is compared as an object array holding the single root 2.0 of x − 2 = 0.
            Assert.Equal(new object[] { 2.0 }, new PolyRootFinder("x-2=0").findAllRoots().ToArray());
        }

        [Fact]
        public void MolarMassOfTheGivenMolecule()
        {
            // The text is split into a mass with its unit and a molecule; the mass value is a
            // float, so 10f is compared exactly.
            MoleculeWeightStr given = new MoleculeWeightStr("10g H2O");
            Assert.Equal(10f, given.massVal.value);

            // The molecule is formatted back to text before MoleculeOper reads it, and the molar
            // mass is read from the right side of the final step as a number with a unit.
            StepHolder steps = new MoleculeOper(given.molecule.strFormatted(), new ProblemInfo()).moleMass();
            Mass molarMass = new Mass(steps.rightSide());
            Assert.Equal("g", molarMass.unit);
            // H2O is 2 × 1.008 + 15.999 = 18.015 g, compared to three decimal places.
            Assert.Equal(18.015, molarMass.value, 3);
            // The count after a group multiplies the counts inside it, not joins them: O4 times 2.
            Assert.Equal(8, new Molecule("Mg3(PO4)2").getNumberForElement("O"));
        }

        [Fact]
        public void PeriodicTableLookup()
        {
            Element chromium = new Element("Cr");
            Assert.Equal(24, chromium.atomicNumber);
            // Chromium's configuration ends 4s¹3d⁵, not the plain filling order 4s²3d⁴.
            Assert.Equal("1s^2^2s^2^2p^6^3s^2^3p^6^4s^{1}^3d^5^", chromium.electronConfig);
            // An unknown symbol does not throw; it gives an element whose atomic mass is 0.
            Assert.Equal(0, new Element("Xx").atomicMass);
        }

        [Fact]
        public void WordProcessorSplitsWordsFromMath()
        {
            // These members are static, so setting them here changes the rules and dictionary for
            // the whole process. The regex joins a digit and a following single letter that are
            // separated by a space, so "5 x" becomes "5x".
            WordProcessorData.Rxs = new Collection<InputRegex> { new InputRegex { Regex = new Regex("([0-9]) ([a-z])\\b"), Replacement = "$1$2" } };
            // Dictionary words are grouped under their first letter.
            WordProcessorData.Dictionary = new Dictionary<char, List<string>>
            {
                { 'f', new List<string> { "find" } }, { 't', new List<string> { "the" } }, { 'a', new List<string> { "area" } }
            };

            List<InputToken> tokens = WordProcessor.Process("Find the area5 x");

            // Tokens are lower-cased, "area" is split from the 5, and "5x" stays one non-word
            // token.
            Assert.Equal(new[] { "find", "the", "area", "5x" }, tokens.Select(t => t.Token));
            Assert.Equal(new[] { true, true, true, false }, tokens.Select(t => t.IsWord));
            // The joined 5x is the token flagged IsProblem, and "find", listed under 'f', is
            // flagged InDictionary.
            Assert.True(tokens[3].IsProblem);
            Assert.True(tokens[0].InDictionary);
            // A word with "and" inside stays whole; an "and" between numbers is split off.
            Assert.Equal(new[] { "the", "candy", "is", "3", "and", "5" }, new ProblemBreakdown("the candy is 3and5", new ProductName()).breakdownWords().Select(w => w.text));
        }

        [Fact]
        public void FractionTagsWrapEachTermAndDropOuterBrackets()
        {
            FprintForSolver fprint = new FprintForSolver();
            // Each a/b term gets its own <F>..<f> pair, while the sign before it and the
            // parentheses around the second group stay outside the tags.
            Assert.Equal("-<F>x/2<f>-(<F>1/3<f>+y)", fprint.InsertFTags2("-x/2-(1/3+y)"));
            // A fraction already inside an <E>..<e> region is left untagged, while the later 3/4
            // is wrapped.
            Assert.Equal("x<E>1/2<e>+<F>3/4<f>", fprint.InsertFTags2("x<E>1/2<e>+3/4"));
            // Inside an <F> pair, the parentheses around a multi-term numerator and denominator
            // are dropped, because the tags already mark those parts.
            Assert.Equal("<F>x+1/x-1<f>=5", fprint.FTagRemoveOutsideParenBrack("<F>(x+1)/(x-1)<f>=5"));
            // An <R> pair is handled the same way: 2(x+1) loses the parentheses that the tags now
            // enclose.
            Assert.Equal("2<R>x+1<r>", fprint.RTagRemoveOutsideParenBrack("2<R>(x+1)<r>"));
        }

        [Fact]
        public void MathScriptCompilerRewritesEachDeepestGroupInTurn()
        {
            // The step list squares a repeated letter: the group that matches is not the first one,
            // and the letter need not be x.
            Assert.Equal("+(+b+c)+(+x^2)", new MathScriptCompiler().simplify("(b+c)+(xx)").last);
            // Terms come back with explicit leading signs, and aa becomes a^2, written here with
            // no closing caret.
            Assert.Equal("+a^2+b", new MathScriptCompiler().simplify("aa+b").last);
        }

        [Fact]
        public void TrigVerifierTellsAnIdentityFromANearMiss()
        {
            SolverSetup.Initialize();
            // Each solving thread has its own cache of finished work, as Problem.Solve sets it.
            Completed.GCompleted = new CompletedProblems();
            // The sides are compared at several points, to more than one decimal; a side that is
            // 0 up to rounding (as 1E-16) is still read as a number.
            foreach (string identity in new[] { "+@sin^+2^(+x)&+@cos^+2^(+x)&=+1", "+@tan(+x)&=+@sin(+x)&/@cos(+x)&", "+@tan(+x)&-@sin(+x)&/@cos(+x)&=0" })
                Assert.EndsWith("# is an identity", new TrigVerifier(identity, new ProblemInfo(), false).verify(identity)[0].OutputExplanation);
            // 1.001 differs from 1 only in the third decimal, and sin x = x holds near 0 but not
            // at other points, so each case needs the multi-point, multi-decimal check to fail.
            foreach (string nearMiss in new[] { "+@sin^+2^(+x)&+@cos^+2^(+x)&=+1.001", "+@sin(+x)&=+x" })
                Assert.EndsWith("# is not an identity", new TrigVerifier(nearMiss, new ProblemInfo(), false).verify(nearMiss)[0].OutputExplanation);
        }

        [Fact]
        public void StepReplacerKeepsThePowerOfEachFactor()
        {
            SolverSetup.Initialize();
            // Replacing sin(x) leaves the x^-1 before it as it is, and log(x)^-1 keeps its power on
            // the letter that stands for log(x).
            Assert.StartsWith("+x^-1^", new StepReplacer(false, true).replaceOutExpr(new PolyStr("+x^-1^@sin(+x)&")));
            Assert.EndsWith("^-1^", new StepReplacer(false, true).replaceOutExpr(new PolyStr("+@log(+x)&^-1^")));
        }

        [Theory]
        // A power of -1 on a hyperbolic function marks its inverse.
        [InlineData("+@ase(+x)&", "+1/x~;2;(x^+2^-1)~")]
        [InlineData("+@acs(+x)&", "-1/x~;2;(x^+2^-1)~")]
        [InlineData("+@csh(+x)&", "-@csh(+x)&@cth(+x)&")]
        [InlineData("+@seh(+x)&", "-@seh(+x)&@tah(+x)&")]
        [InlineData("+@sih^-1^(+x)&", "+1/~;2;(x^+2^+1)~")]
        [InlineData("+@coh^-1^(+x)&", "+1/~;2;(x^+2^-1)~")]
        [InlineData("+@tah^-1^(+x)&", "+1/(1-x^+2^)")]
        [InlineData("+@seh^-1^(+x)&", "-1/x~;2;(1-x^+2^)~")]
        [InlineData("+@cth^-1^(+x)&", "+1/(1-x^+2^)")]
        public void ATrigTermHasTheDerivativeOfItsFunction(string trig, string derivative)
        {
            SolverSetup.Initialize();
            // The last step is a single line made of "d/dx ", the input term, "=" and the
            // derivative. The ~;2;(..)~ form in the expected texts is the root form that the
            // Solver2 parser reads as a Radical.
            var steps = new TrigTermOper(trig, new ProblemInfo()).derivative("x", new Solver.Calculus.ImplicitInfo(), new System.Collections.ArrayList(), "");
            Assert.Equal("d/dx " + trig + "=" + derivative, steps.last);
        }

        [Fact]
        public void AConstantBaseUnderTheVariableSwapsItsLimitAtMinusInfinity()
        {
            SolverSetup.Initialize();
            // (1/9)^x shrinks toward 0 as x grows, so the limit at INFINITY is 0, written in
            // parentheses.
            Assert.Equal("(+0)", new Solver.Core.CompoundFactorOper("(+1/9)^+x^", new ProblemInfo()).evaluateLimit("INFINITY", "x").last);
            // At −INFINITY, (1/9)^x equals 9^(−x) with −x growing, so the limit becomes +INFINITY.
            Assert.Equal("+INFINITY", new Solver.Core.CompoundFactorOper("(+1/9)^+x^", new ProblemInfo()).evaluateLimit("-INFINITY", "x").last);
            // A base above 1 behaves the other way: 9^x tends to 0 as x falls toward −INFINITY.
            Assert.Equal("(+0)", new Solver.Core.CompoundFactorOper("(+9)^+x^", new ProblemInfo()).evaluateLimit("-INFINITY", "x").last);
        }

        [Fact]
        public void TanAndCotGoToTheirOneSidedInfinitiesAtAnAsymptote()
        {
            SolverSetup.Initialize();
            // tan rises to +infinity left of `/2 and comes up from -infinity right of it; cot
            // comes down from +infinity right of 0 and falls to -infinity left of it.
            Assert.Equal("INFINITY", new TrigTermOper("+@tan(+`/2)&", new ProblemInfo()).evaluateLimit("`/2^-^", "x").last);
            Assert.Equal("-INFINITY", new TrigTermOper("+@tan(+`/2)&", new ProblemInfo()).evaluateLimit("`/2^+^", "x").last);
            Assert.Equal("INFINITY", new TrigTermOper("+@cot(+0)&", new ProblemInfo()).evaluateLimit("0^+^", "x").last);
            Assert.Equal("-INFINITY", new TrigTermOper("+@cot(+0)&", new ProblemInfo()).evaluateLimit("0^-^", "x").last);
        }
    }
}
