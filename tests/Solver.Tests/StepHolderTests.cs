/*
 * Tests StepHolder, the list of worked steps. They check how add wraps text in startPoly and
 * endPoly, and how merge copies steps and flags or folds them under one explanation. Other checks
 * cover CreateMoreSteps and TryAdd, and the static helpers that clean, round and substitute step
 * strings. TwoSteps returns a fresh holder on each call, so tests share nothing.
 */
using Solver;
using Xunit;

namespace Solver.Tests
{
    public class StepHolderTests
    {
        private static StepHolder TwoSteps()
        {
            StepHolder steps = new StepHolder();
            steps.add("2x+3x", "Combine like terms.");
            steps.add("5x", "Add.");
            return steps;
        }

        [Fact]
        public void AddFramesTheStepAndLastReadsIt()
        {
            StepHolder steps = new StepHolder();
            // On an empty holder, last is "" and lastOrOriginal falls back to its argument.
            Assert.Equal("", steps.last);
            Assert.Equal("3x", steps.lastOrOriginal("3x"));
            steps.startPoly = "y=";
            // startPoly is put before the step text: "y=" and "2x" give "y=2x".
            steps.add("2x", "Simplify.");
            Assert.Equal("y=2x", steps.last);
            Assert.Equal("Simplify.", steps.lastExpl);
        }

        [Fact]
        public void MergeFramesStepsCarriesFlagsAndCollapsesWithAnExplanation()
        {
            StepHolder inner = TwoSteps();
            inner.problemComplete = true;
            inner.graphInput = "y=5x";
            StepHolder outer = new StepHolder { startPoly = "(", endPoly = ")" };

            // Merging an empty holder returns false. Merging inner wraps each step in outer's
            // brackets and copies problemComplete and graphInput.
            Assert.False(outer.merge(new StepHolder()));
            Assert.True(outer.merge(inner));
            Assert.Equal(2, outer.Count);
            Assert.Equal("(2x+3x)", outer[0].stepText);
            Assert.True(outer.problemComplete);
            Assert.Equal("y=5x", outer.graphInput);

            StepHolder collapsed = new StepHolder { startPoly = "(", endPoly = ")" };
            // With an explanation, merge leaves one step holding the final result, and the wrapped
            // original steps sit in its MoreSteps.
            Assert.True(collapsed.merge(TwoSteps(), "Simplify."));
            Assert.Single(collapsed);
            Assert.Equal("(5x)", collapsed.last);
            Assert.Equal("(2x+3x)", collapsed[0].MoreSteps[0].stepText);

            StepHolder noFlags = new StepHolder();
            // Passing false leaves the flags behind.
            noFlags.merge(inner, false);
            Assert.False(noFlags.problemComplete);
        }

        [Fact]
        public void CreateMoreStepsKeepsTheResultAndTryAddSkipsARepeat()
        {
            StepHolder steps = TwoSteps();
            // The two steps fold into one, whose text is the last result and whose MoreSteps holds
            // both.
            steps.CreateMoreSteps("Simplify the expression.");
            Assert.Single(steps);
            Assert.Equal("5x", steps.last);
            Assert.Equal(2, steps[0].MoreSteps.Count);

            // A step whose text equals the current last is not added.
            steps.TryAdd(new ProbStep("5x", "Same math."));
            Assert.Single(steps);
        }

        [Fact]
        public void PrintingStaticsOnKnownStrings()
        {
            // Without the raw flag, the ^1^ exponent is dropped, and cleanExpl cleans only the
            // math between # marks. roundDecimalStr rounds to eight places, but a trailing "..."
            // marks a cut value, whose digits are truncated instead.
            Assert.Equal("x+2", StepHolder.cleanOutputStep("x^1^+2", false));
            Assert.Equal("x^1^+2", StepHolder.cleanOutputStep("x^1^+2", true));
            Assert.Equal("Simplify #x+2#.", StepHolder.cleanExpl("Simplify #x^1^+2#.", false));
            Assert.Equal("Summary:", StepHolder.cleanExpl("Summary:", false));
            Assert.Equal("x=0.12345679", StepHolder.roundDecimalStr("x=0.123456789"));
            Assert.Equal("0.12345678...", StepHolder.roundDecimalStr("0.1234567891..."));
            Assert.Equal("2(3)+(3)^2^", StepHolder.replaceVar("2x+x^2^", "x", "(3)"));
        }
    }
}
