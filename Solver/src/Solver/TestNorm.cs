/*
 * Produces a one-step StepHolder that shows the normal density formula under the prefix f(x;u,s)=,
 * with ` as π and ~…~ as a root.
 */
namespace Solver
{
    class TestNorm
    {
        public TestNorm() { }
        public StepHolder normalDistribution(float x, float u, float sigma)
        {
            StepHolder sh = new StepHolder();
            string eq1 = null;
            eq1 = "f(x;u,s)=";
            sh.startPoly = eq1;
            string eq2 = "1/(~(2`)~s)*e^(-(x-u)^2^/(2s^2^))";
            sh.add(eq2, "This is the formula for the normal density function.");
            return sh;
        }
    }
}
