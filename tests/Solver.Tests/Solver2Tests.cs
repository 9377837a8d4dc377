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
            Assert.IsType<Addition>(SolverParser.MakeNode("+x^2^+2x+1"));
            var fraction = Assert.IsType<Fraction>(SolverParser.MakeNode("+(+x+1)/2"));
            Assert.IsType<Addition>(fraction.Numerator);
            Assert.IsType<Radical>(SolverParser.MakeNode("~;2;(+a^2^+b^2^)~"));
            Assert.IsType<Solver.Solver2.Operators.BinaryOperators.Equality>(SolverParser.MakeNode("y=mx+b"));
            Assert.IsType<Fraction>(Node.Make("{1}/{cos(x)}"));

            // A minus between terms is an addition of a negative term with the plus sign implied.
            var difference = Assert.IsType<Addition>(SolverParser.MakeNode("+(+a+b)-c"));
            Assert.True(difference.ImpliedOperator);
            Assert.True(difference.LeftSideParen);
            Assert.False(difference.RightSideParen);
            Assert.Equal("x-3", SolverParser.MakeNode("x-3").ToString());
            Assert.Equal("x+3", SolverParser.MakeNode("x+3").ToString());

            Assert.True(SolverParser.SovlerMoreThanOneTerm("+x+1"));
            Assert.False(SolverParser.SovlerMoreThanOneTerm("-(+x+1)"));
            Assert.False(SolverParser.SovlerMoreThanOneTerm("+x^-2^"));
            Assert.False(SolverParser.TryMakeNode("+(x+1", out _));
        }

        [Fact]
        public void SimplifyAddsLikeTermsAndNumbers()
        {
            var sum = SolverParser.MakeNode("+2x+3x").Simplify();
            Assert.True(sum.ValueEquals(SolverParser.MakeNode("5x")));
            Assert.Equal(2.75, SolverParser.MakeNode("+2+3/4").Simplify().MakeDoubleApproximation());

            var steps = Node.SolverSimplify("+4+5", new SimplifyOptions());
            Assert.NotEmpty(steps);
            Assert.Contains("9", steps.last);
        }

        [Fact]
        public void SumsFactorProductsDistributeAndStandInLettersParse()
        {
            Assert.Equal("+2(+x+2)(+x-2)", Node.SolverFactor("+2x^2^-8", new SimplifyOptions(), false).last);
            Assert.Equal("2x+6", SolverParser.MakeNode("+2(+x+3)").Simplify().ToString());
            // The string solver puts control letters in place of trig parts before simplifying.
            Assert.Equal("+2+3\b", SolverParser.MakeNode("+2+3\b").ToSolverFormat());
        }

        [Fact]
        public void AdditionDropsItsIdentity()
        {
            var x = new Variable("x");
            Assert.Same(x, new Addition(x, RationalNumber.Zero).ApplyLeftOrRightIdentity());
            Assert.Same(x, new Addition(RationalNumber.Zero, x).ApplyLeftOrRightIdentity());
        }

        [Fact]
        public void NodeToNeighborWritesOcrTokens()
        {
            Assert.Equal("startFrac 3 delimFrac 4 endFrac", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+3/4")));
            Assert.Equal("x startExp 2 endExp", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+x^2^")));
            Assert.Equal("left| x right|", NodeToNeighbor.GetInsideString(SolverParser.MakeNode("+|+x|")));
        }
    }
}
