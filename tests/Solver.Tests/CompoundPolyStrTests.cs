/*
 * Fixes how CompoundPolyStr splits a signed expression string into numbered terms. It also covers
 * how the class finds a term's neighbours, divides each term, and answers questions about its
 * terms.
 */
using System.Linq;
using Solver;
using Xunit;

namespace Solver.Tests
{
    public class CompoundPolyStrTests
    {
        [Fact]
        public void SplitsIntoTermsAtTopLevelSignsAndFindsNeighbours()
        {
            var poly = new CompoundPolyStr("+2x-3(x+1)*4+5/x");
            // The split falls at top-level +, - and * signs, and each term keeps its sign. The +
            // inside the parentheses does not split, and neither does /.
            Assert.Equal(new[] { "+2x", "-3(x+1)", "*4", "+5/x" }, poly.getExprAll().Select(t => t.str));
            Assert.Equal(new[] { 0, 1, 2, 3 }, poly.getExprAll().Select(t => t.id));

            var second = poly.getExpr(1);
            // The remaining text is the terms after the given one, joined together; the method
            // also accepts a plain term id.
            Assert.Equal("*4+5/x", poly.getRemainingExpr(second));
            Assert.Equal("+5/x", poly.getRemainingExpr(2));
            Assert.Equal("+2x-3(x+1)", poly.getPrecedingExpr(poly.getExpr(2)));
            Assert.Equal("*", poly.get_nextOper(second));
            // The last term has no operator after it, so the result is empty.
            Assert.Equal("", poly.get_nextOper(poly.getExpr(3)));
            // An id past the end gives a term with empty text rather than throwing.
            Assert.Equal("", poly.getExpr(9).str);
        }

        [Fact]
        public void DividesEachTermButKeepsAProductTogether()
        {
            var poly = new CompoundPolyStr("+2x-3*x+4");
            // Each term gets /(2) added, but -3*x is divided once as a whole, even though the
            // split above would separate a *4 term.
            Assert.Equal("+2x/(2)-3*x/(2)+4/(2)", poly.divideEachTerm(new CompoundExprStr("2")));
            // A term that already contains / is wrapped in parentheses before it is divided.
            Assert.Equal("+(x/2)/(1/2)", new CompoundPolyStr("+x/2").divideEachTerm(new CompoundExprStr("1/2")));
        }

        [Fact]
        public void PredicatesOnKnownInputs()
        {
            Assert.True(new CompoundPolyStr("+0").isZero());
            // x-x is not simplified, so it does not count as zero.
            Assert.False(new CompoundPolyStr("x-x").isZero());
            Assert.True(new CompoundPolyStr("+3/x").isFraction());
            Assert.False(new CompoundPolyStr("+3/x+1").isFraction());
            Assert.True(new CompoundPolyStr("+2+3/x").hasVarInDenom("x"));
            Assert.False(new CompoundPolyStr("+x/3").hasVarInDenom("x"));
            Assert.Equal(2, new CompoundPolyStr("+x^2^+3x-y+4").numberOfTermsContainingVar("x"));
            Assert.Equal(2, new CompoundPolyStr("+1/x+2/3+y").fractionCount);
            Assert.True(new CompoundPolyStr("-x+1").isNegative);
            // Given an empty variable name, the method returns id 1, the term +7, which has no
            // variable.
            Assert.Equal(1, new CompoundPolyStr("+2x+7-y").getExprWithVarId(""));
        }
    }
}
