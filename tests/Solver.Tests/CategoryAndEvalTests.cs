/*
 * Checks the order in which ExprEval applies operators, and checks that CategoryFinder maps shape
 * inputs to their shape category when the product is marked as geometry.
 */
using Solver;
using Solver.Input;
using Xunit;

namespace Solver.Tests
{
    public class CategoryAndEvalTests
    {
        [Fact]
        public void ExprEvalAppliesPrecedenceAndLeftToRightOrder()
        {
            Assert.Equal(14, ExprEval.EvaluateExpression("2+3*4"));
            // Subtraction and division group to the left: 8-2-1 gives 5, not 7, and 12/3/2 gives
            // 2, not 8.
            Assert.Equal(5, ExprEval.EvaluateExpression("8-2-1"));
            Assert.Equal(2, ExprEval.EvaluateExpression("12/3/2"));
            // The power is applied before the multiplication, so the result is 2 * 49 = 98.
            Assert.Equal(98, ExprEval.EvaluateExpression("2*(3+4)^2"));
        }

        [Theory]
        [InlineData("<G>rectangle,4,4<g>", "square")]
        [InlineData("<G>rectangle,4,6<g>", "rectangle")]
        [InlineData("<G>box,3,3,3<g>", "cube")]
        [InlineData("<G>circle,5<g>", "circle")]
        public void ShapeInputGetsItsShapeCategory(string shape, string category)
        {
            // Setup runs again in each case, before FindCategory is called.
            SolverSetup.Initialize();
            Assert.Equal(new[] { category }, CategoryFinder.FindCategory(shape, false, false, new ProductName { isGeometry = true }));
        }
    }
}
