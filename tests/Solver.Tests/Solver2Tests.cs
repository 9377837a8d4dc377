/*
 * Tests for the Solver2 node tree and its bridge to the string solver. SolverParser.MakeNode turns
 * solver-format text into typed nodes. The tests check those nodes by type, by ToString (readable
 * form) and ToSolverFormat (solver form), after simplifying or factoring, through MathML written
 * out and read back by Problem.MathMLtoExplanation, and as OCR token text. Other tests run whole
 * problems after SolverSetup.Initialize: a Problem is built from MathML in a div plus a subject,
 * topic id, instruction and culture, then Solve returns the steps and ToHTML renders them.
 */
using System.Globalization;
using System.Linq;
using OCRUploads;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Xunit;

namespace Solver.Tests
{
    public class Solver2Tests
    {
        [Fact]
        public void SolverParserReadsTheSolverFormat()
        {
            // Every term carries a sign and exponents sit between carets, so this is x²+2x+1, with
            // a sum at the top.
            Assert.IsType<Addition>(SolverParser.MakeNode("+x^2^+2x+1"));
            // Assert.IsType returns the node typed as a Fraction, so its numerator can be checked
            // as the parenthesised sum.
            var fraction = Assert.IsType<Fraction>(SolverParser.MakeNode("+(+x+1)/2"));
            Assert.IsType<Addition>(fraction.Numerator);
            // The ~;..;(..)~ form parses as a Radical, and the bare ~5~ form parsed further down
            // does too.
            Assert.IsType<Radical>(SolverParser.MakeNode("~;2;(+a^2^+b^2^)~"));
            Assert.IsType<Solver.Solver2.Operators.BinaryOperators.Equality>(SolverParser.MakeNode("y=mx+b"));
            // Node.Make reads the braced {..}/{..} fraction form, not solver-format text.
            Assert.IsType<Fraction>(Node.Make("{1}/{cos(x)}"));

            // A minus between terms is an addition of a negative term with the plus sign implied.
            var difference = Assert.IsType<Addition>(SolverParser.MakeNode("+(+a+b)-c"));
            // So +(+a+b)-c is an Addition whose operator is implied, with parentheses around the
            // left operand only.
            Assert.True(difference.ImpliedOperator);
            Assert.True(difference.LeftSideParen);
            Assert.False(difference.RightSideParen);
            // In the readable form, the implied plus before a negative term is left out, while a
            // real plus is kept.
            Assert.Equal("x-3", SolverParser.MakeNode("x-3").ToString());
            Assert.Equal("x+3", SolverParser.MakeNode("x+3").ToString());

            // Two terms at the top level count as more than one term. A sign before one
            // parenthesised group, or a minus inside an exponent, does not make a second term.
            Assert.True(SolverParser.SovlerMoreThanOneTerm("+x+1"));
            Assert.False(SolverParser.SovlerMoreThanOneTerm("-(+x+1)"));
            Assert.False(SolverParser.SovlerMoreThanOneTerm("+x^-2^"));
            // An unclosed parenthesis makes TryMakeNode return false.
            Assert.False(SolverParser.TryMakeNode("+(x+1", out _));
        }

        [Fact]
        public void SolverParserReadsDerivativesRelationsSetsMatricesAndPostfixSigns()
        {
            // Inside namespace Solver.Tests, a bare Solver2 would resolve to Solver.Solver2 first,
            // so global:: is needed to reach the root Solver2._0 namespace.
            var derivative = Assert.IsType<global::Solver2._0.Operators.UnaryOperators.Differentiation>(SolverParser.MakeNode("d/dx [+x^+2^]"));
            // The bracketed derivative writes back exactly the text it was read from.
            Assert.Equal("d/dx [+x^+2^]", derivative.ToSolverFormat());
            // Without brackets, the whole text still parses as a derivative at the top.
            Assert.IsType<global::Solver2._0.Operators.UnaryOperators.Differentiation>(SolverParser.MakeNode("+d/dx +x^+2^+2x"));
            Assert.Equal("F'=f", SolverParser.MakeNode("F'=f").ToString());
            // In solver text, >= reads as ≥ and $ stands for ≠.
            Assert.Equal("x≥1", SolverParser.MakeNode("x>=1").ToString());
            Assert.Equal("a≠0", SolverParser.MakeNode("a$0").ToString());
            // A span with a bracket on one end and a parenthesis on the other is a
            // ParenthesesLiteral, not a grouped expression.
            Assert.IsType<Solver.Solver2.LiteralNodes.ParenthesesLiteral>(SolverParser.MakeNode("[-`/2,+0)"));
            // The union marker inside <Z>SET,..<z> stays part of the set literal.
            Assert.IsType<Solver.Solver2.LiteralNodes.SetLiteral>(SolverParser.MakeNode("<Z>SET,y|y<=-1<Z>U<z>y>=+1<z>"));
            Assert.IsType<Solver.Solver2.LiteralNodes.MatrixLiteral>(SolverParser.MakeNode("MATRIXD,a,b:c,dENDMATRIX"));
            Assert.IsType<Solver.Solver2.Operators.UnaryOperators.Percent>(SolverParser.MakeNode("+12.5%"));
            Assert.IsType<Solver.Solver2.Operators.UnaryOperators.Factorial>(SolverParser.MakeNode("+(n-k)!"));
            Assert.IsType<Radical>(SolverParser.MakeNode("~5~"));
            // SeriesOper writes the sums it splits a summation into as "<A>+sum,..".
            Assert.IsType<Solver.Solver2.LiteralNodes.SumLiteral>(SolverParser.MakeNode("<A>+sum,n=1,+3,+1<a>"));
        }

        [Theory]
        [InlineData("*-i", "-i")]
        [InlineData("m「sec」", "m[sec]")]
        [InlineData("<Z>T<z>=tan^-1^(y/x)", "<Z>T<z>=tan({y}/{x})^{-1}")]
        [InlineData("<Z>tally,7<z>", "||||| ||")]
        [InlineData("θ=@aco((+16)/(+2~;2;(+65)~))&", "θ=arccos({16}/{2√{65}})")]
        public void SolverParserReadsTheTextsOfTheSolversSteps(string text, string read)
        {
            // Each step text from the string solver has to parse, and its readable form uses
            // braced notation. A * before a sign is dropped, corner brackets become square ones,
            // and a tally of 7 is drawn as five marks, a space and two more.
            Assert.Equal(read, SolverParser.MakeNode(text).ToString());
        }

        [Theory]
        [InlineData("<mn>60</mn><mi>r</mi><mi>p</mi><mi>m</mi>", 481, "<mi>sec</mi>")]
        [InlineData(Quadratic, 62, "<div class='Explanation'>Not Linear</div></div>")]
        [InlineData(Quadratic, 37, "</script> is not suported.")]
        [InlineData("<mi>sin</mi><mo>&#x2061;</mo><mo>(</mo><mi>x</mi><mo>)</mo><mo>=</mo><mfrac><mn>3</mn><mn>5</mn></mfrac>", 221, "<mi>csc</mi>")]
        public void SolutionsRenderTheirStepsAsHtml(string math, int topicId, string shown)
        {
            SolverSetup.Initialize();
            // The MathML is wrapped in <div><math> before solving. The expected fragment depends
            // on the topic id, as the two rows for the same quadratic show.
            var problem = new Problem("<div><math>" + math + "</math></div>", "Algebra", topicId, "", new CultureInfo("en"));

            string html = problem.Solve().ToHTML(new CultureInfo("en"), true);

            // success is checked first, with the error message as the failure text, so a failed
            // solve reports its reason rather than only a missing fragment.
            Assert.True(problem.success, problem._errorMessage);
            Assert.Contains(shown, html);
        }

        /// <summary>
        /// x²−5x+6=0 in MathML, shared by two rows that have different topic ids.
        /// </summary>
        private const string Quadratic = "<msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>5</mn><mi>x</mi><mo>+</mo><mn>6</mn><mo>=</mo><mn>0</mn>";

        [Fact]
        public void DerivativeStepsRenderAsHtml()
        {
            SolverSetup.Initialize();
            // x³+2x, solved under the Calculus subject with the second-derivative instruction.
            var problem = new Problem("<div><math><msup><mi>x</mi><mn>3</mn></msup><mo>+</mo><mn>2</mn><mi>x</mi></math></div>",
                "Calculus", 375, "Find the 2nd Derivative", new System.Globalization.CultureInfo("en"));

            string html = problem.Solve().ToHTML(new System.Globalization.CultureInfo("en"), true);

            Assert.True(problem.success, problem._errorMessage);
            // &prime; is the HTML entity for the prime mark used in derivative notation.
            Assert.Contains("&prime;", html);
        }

        [Fact]
        public void GlossaryDefinitionsRenderTheirWordsAsText()
        {
            var entries = Solver.Solver2.Explanations.Glossary.GetEntries().ToList();
            // Assert.All runs the lambda for every entry and fails only on an exception, so this
            // checks that each definition renders with a null second argument without throwing.
            Assert.All(entries, e => Solver.Solver2.Explanations.Glossary.GetDefinition(e.Id, null));

            string algorithm = Solver.Solver2.Explanations.Glossary.GetDefinition(entries.First(e => e.Term == "algorithm").Id, null);
            // The definition may carry text before it, so only its ending is compared.
            Assert.EndsWith("A step-by-step procedure for carrying out computation.", algorithm);
        }

        [Fact]
        public void SimplifyAddsLikeTermsAndNumbers()
        {
            var sum = SolverParser.MakeNode("+2x+3x").Simplify();
            // 2x+3x simplifies to 5x, compared with a freshly parsed 5x.
            Assert.True(sum.ValueEquals(SolverParser.MakeNode("5x")));
            // 2 + 3/4 = 2.75 is exact as a double, so plain equality works.
            Assert.Equal(2.75, SolverParser.MakeNode("+2+3/4").Simplify().MakeDoubleApproximation());

            // SolverSimplify returns the string solver's step list; for 4+5 the last step contains
            // 9.
            var steps = Node.SolverSimplify("+4+5", new SimplifyOptions());
            Assert.NotEmpty(steps);
            Assert.Contains("9", steps.last);
        }

        [Fact]
        public void OptionsWrittenAsTextReadBackTheSameFlags()
        {
            // The flags are written with ToString and parsed back by the string constructor.
            // Setting NoCheckMultiplyOut must not also turn on MultiplyOut.
            var read = new SimplifyOptions(new SimplifyOptions { NoCheckMultiplyOut = true }.ToString());
            Assert.True(read.NoCheckMultiplyOut);
            Assert.False(read.MultiplyOut);
        }

        [Fact]
        public void SumsFactorProductsDistributeAndStandInLettersParse()
        {
            // Taking out the common factor 2 leaves x²−4, a difference of squares, so the result
            // is 2(x+2)(x−2) with signed terms.
            Assert.Equal("+2(+x+2)(+x-2)", Node.SolverFactor("+2x^2^-8", new SimplifyOptions(), false).last);
            // 2(x+3) distributes to 2x+6 in readable form.
            Assert.Equal("2x+6", SolverParser.MakeNode("+2(+x+3)").Simplify().ToString());
            // The string solver puts control letters in place of trig parts before simplifying.
            Assert.Equal("+2+3\b", SolverParser.MakeNode("+2+3\b").ToSolverFormat());
        }

        [Fact]
        public void MathMLTheEngineWritesIsReadBack()
        {
            SolverSetup.Initialize();
            // Products are written with the named entity &InvisibleTimes;, which XML does not declare.
            string mathML = SolverParser.MakeNode("+2x+3=+7").ToMathML(CultureInfo.InvariantCulture);
            // The round trip has to give back the same solver text, so the reader must handle that
            // entity.
            Assert.Equal("+2x+3=+7", Problem.MathMLtoExplanation("<div><math>" + mathML + "</math></div>").ToSolverFormat());
            // A set writes its braces as the editor does, so it reads back as a set, not as a point.
            mathML = SolverParser.MakeNode("<Z>SET,1,2,3<z>").ToMathML(CultureInfo.InvariantCulture);
            // When read back, every member gets an explicit plus sign.
            Assert.Equal("+<Z>SET,+1,+2,+3<z>", Problem.MathMLtoExplanation("<div><math>" + mathML + "</math></div>").ToSolverFormat());
            // A span <Z>ISET,..<z> writes its angle brackets and braces as operators, read back as a span.
            mathML = SolverParser.MakeNode("<Z>ISET,MATRIX1:2ENDMATRIX,MATRIX2:4ENDMATRIX<z>").ToMathML(CultureInfo.InvariantCulture);
            Assert.Equal("+<Z>ISET,+MATRIX+1:+2ENDMATRIX,+MATRIX+2:+4ENDMATRIX<z>", Problem.MathMLtoExplanation("<div><math>" + mathML + "</math></div>").ToSolverFormat());
            // A limit's under part is written as the editor writes it.
            mathML = SolverParser.MakeNode("LIMITx:2,+x^2^+1ENDLIMIT").ToMathML(CultureInfo.InvariantCulture);
            Assert.Equal("+LIMITx:2,x^+2^+1ENDLIMIT", Problem.MathMLtoExplanation("<div><math>" + mathML + "</math></div>").ToSolverFormat());
            // A definite integral's bounds are written in an msubsup around the integral sign.
            mathML = SolverParser.MakeNode("<A>integral,0,1,x<E>2<e>,x<a>").ToMathML(CultureInfo.InvariantCulture);
            // When read back, the bounds and the integrand get explicit signs, and the <E>2<e>
            // exponent returns in caret form.
            Assert.Equal("+<A>integral,+0,+1,+x^+2^,+x<a>", Problem.MathMLtoExplanation("<div><math>" + mathML + "</math></div>").ToSolverFormat());
        }

        [Fact]
        public void AFractionOverAFractionKeepsItsNumeratorParentheses()
        {
            var quotient = SolverParser.MakeNode("+(+3/2)/(+1/2)");
            // (3/2)/(1/2) = 3. The written solver text is parsed again, so the value stays 3 only
            // if the numerator is still grouped in that text.
            Assert.Equal(3, SolverParser.MakeNode(quotient.ToSolverFormat()).MakeDoubleApproximation());
        }

        [Fact]
        public void SyntheticDivisionWritesTheQuotientSimplified()
        {
            SolverSetup.Initialize();
            // Puts the two MathML parts into one fraction as numerator and denominator, solves it,
            // and returns the text of the last step.
            string Divide(string dividend, string divisor) =>
                new Problem("<div><math><mfrac><mrow>" + dividend + "</mrow><mrow>" + divisor + "</mrow></mfrac></math></div>", "Algebra", 8,
                    "Divide Using Synthetic Division", CultureInfo.InvariantCulture).Solve().last;

            // For (x²+4x+3) ÷ (x+1), the coefficients are 1, 4, 3 and the root is −1: bring down
            // 1, then 4 + (−1) = 3, then 3 + (−3) = 0, giving x+3 with no remainder. The leading +
            // is trimmed before comparing.
            Assert.Equal("x+3", Divide("<msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mn>4</mn><mi>x</mi><mo>+</mo><mn>3</mn>", "<mi>x</mi><mo>+</mo><mn>1</mn>").TrimStart('+'));
            // x^3-x^2-x+1 = (x-1)(x^2+0x-1): the zero term is left out.
            Assert.Equal("x^+2^-1", Divide("<msup><mi>x</mi><mn>3</mn></msup><mo>-</mo><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mi>x</mi><mo>+</mo><mn>1</mn>", "<mi>x</mi><mo>-</mo><mn>1</mn>").TrimStart('+'));
        }

        [Fact]
        public void AdditionDropsItsIdentity()
        {
            var x = new Variable("x");
            // Assert.Same requires the very operand instance back, not an equal copy, whichever
            // side the zero is on.
            Assert.Same(x, new Addition(x, RationalNumber.Zero).ApplyLeftOrRightIdentity());
            Assert.Same(x, new Addition(RationalNumber.Zero, x).ApplyLeftOrRightIdentity());
        }

        [Fact]
        public void NodeToNeighborWritesOcrTokens()
        {
            // Fractions, exponents and absolute values are spelled out as start, delimiter and end
            // tokens separated by spaces.
            Assert.Equal("startFrac 3 delimFrac 4 endFrac", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+3/4")));
            Assert.Equal("x startExp 2 endExp", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+x^2^")));
            Assert.Equal("left| x right|", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+|+x|")));
        }
    }
}
