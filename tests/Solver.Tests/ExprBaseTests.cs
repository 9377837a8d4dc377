/*
 * Checks, on literal strings, how the Solver's expression classes report sign, absolute value and
 * structure. It also checks which ProblemInfo fields clone copies, and how the equation shortcuts
 * spot a statement that is never true, always true or has no variable. Each test builds its own
 * objects, so no state is shared.
 */
using Solver;
using Solver.Equations;
using Solver.Input;
using Xunit;

namespace Solver.Tests
{
    public class ExprBaseTests
    {
        [Fact]
        public void SignAbsAndAbsNoSign()
        {
            // For a negative term, abs and changeSignStr agree because both give the "+" form,
            // while absNoSign drops the sign entirely.
            var neg = new ExprStr("-3x");
            Assert.Equal("-", neg.oper);
            Assert.True(neg.isNegative);
            Assert.False(neg.isPositive);
            Assert.Equal("3x", neg.absNoSign());
            Assert.Equal("+3x", neg.abs());
            Assert.Equal("+3x", neg.changeSignStr());

            Assert.Equal("+", new ExprStr("3x").oper);
            Assert.True(new ExprStr("3x").isPositive);
            Assert.Equal("-3x", new ExprStr("3x").changeSignStr());

            // A zero has neither sign; a bare sign stands for 1.
            Assert.False(new ExprStr("-0").isNegative);
            Assert.False(new ExprStr("+0").isPositive);
            Assert.True(new ExprStr("-").isNegative);
            Assert.Equal("", new ExprStr("-").absNoSign());
            Assert.Equal("+", new ExprStr("-").abs());
        }

        [Fact]
        public void CompoundMultiLevelAndMultDot()
        {
            // Powers are closed by a trailing caret, so a power with a bracketed fraction exponent
            // is still not compound; a coefficient times a bracketed sum is.
            Assert.False(new ExprStr("2x^(1/2)^").IsCompound);
            Assert.True(new ExprStr("2(x+1)").IsCompound);
            // Chained division without brackets is multi-level; bracketing the first division
            // makes it a single level.
            Assert.True(new ExprStr("1/2/3").isMultiLevel);
            Assert.False(new ExprStr("(1/2)/3").isMultiLevel);
            // hasSameVar is true when x occurs as two separate factors, and false when x and y
            // each occur once.
            Assert.True(new ExprStr("x^2^yx^3^").hasSameVar);
            Assert.False(new ExprStr("x^2^y").hasSameVar);

            // removeMultDot strips the leading "*" from the monomial text.
            MonomialStr term = new MonomialStr("*5x").removeMultDot();
            Assert.Equal("5x", term.str);
            Assert.Equal("÷", new CompoundExprStr("+3÷(x+1)").divSymbol);
        }

        [Fact]
        public void CloneKeepsSettingsAndOnlyOnRequestTheSolvingState()
        {
            var info = new ProblemInfo { forceDegrees = true, noNegExp = true };
            info.noPerfectRoot.Add("8");

            // With false, clone keeps forceDegrees but resets noNegExp and empties noPerfectRoot.
            ProblemInfo fresh = info.clone(false);
            Assert.True(fresh.forceDegrees);
            Assert.False(fresh.noNegExp);
            Assert.Empty(fresh.noPerfectRoot);

            ProblemInfo same = info.clone(true);
            Assert.True(same.noNegExp);
            // The clone gets its own noPerfectRoot list: adding "12" to it leaves the original
            // with its single "8".
            same.noPerfectRoot.Add("12");
            Assert.Single(info.noPerfectRoot);
        }

        [Fact]
        public void NeverNegativeSideAgainstANegativeNumber()
        {
            var shortcuts = new EquationOperShortcuts();
            // A square can't equal a negative number, so the shortcut ends the problem with "No
            // Solution". An odd power equal to a negative, or a square equal to a positive, is
            // left unfinished.
            StepHolder none = shortcuts.CheckForAllRealNumbersOrNoSolution(new EquationStr("x^2^=-4"));
            Assert.True(none.noSolution && none.problemComplete);
            Assert.Equal("No Solution", none.last);

            Assert.True(shortcuts.CheckForAllRealNumbersOrNoSolution(new EquationStr("|x-3|<-2")).noSolution);
            Assert.True(shortcuts.CheckForAllRealNumbersOrNoSolution(new EquationStr("(x+1)^2^>=-4")).allRealNumbers);
            Assert.False(shortcuts.CheckForAllRealNumbersOrNoSolution(new EquationStr("x^3^=-8")).problemComplete);
            Assert.False(shortcuts.CheckForAllRealNumbersOrNoSolution(new EquationStr("x^2^=4")).problemComplete);
        }

        [Fact]
        public void EquationsWithoutTheVariableOrWithEqualSides()
        {
            var info = new ProblemInfo();
            // With no "x" the comparison alone decides: a true one gives "Always True" and a false
            // one gives no solution. With x present, nothing is returned.
            Assert.Equal("Always True", new EquationOperCore("3<5", info, "x").checkForNoVar().last);
            Assert.True(new EquationOperCore("2>5", info, "x").checkForNoVar().noSolution);
            Assert.Equal("No Solution", new EquationOperCore("3=5", info, "x").checkForNoVar().last);
            Assert.Empty(new EquationOperCore("x=5", info, "x").checkForNoVar());

            // Identical sides make "=" true for all reals and a strict "<" never true.
            Assert.True(new EquationOperCore("x+1=x+1", info, "x").checkForShortcutSolutions().allRealNumbers);
            Assert.True(new EquationOperCore("x+1<x+1", info, "x").checkForShortcutSolutions().noSolution);
        }
    }
}
