/*
 * Collects flags and counts that describe features of a problem's expression: which variables
 * appear, fractions, radicals, logs, trig, exponents, complex numbers, factor counts, equations,
 * inequalities, polar terms, functions, piecewise parts and matrices. Every field is public and
 * keeps its default of false or zero until assigned. set takes the raw problem text and wraps it
 * in a PolyStr.
 */
namespace Solver
{
    public class ProblemProperties
    {
        public bool hasVariable;
        public bool hasFraction;
        public bool hasRadical;
        public bool hasLog;
        public bool hasTrig;
        public bool hasVariableInRadical;
        public bool hasVariableInDenominator;
        public int varCount;
        public bool isXYonly;
        public bool isXonly;
        public bool isYonly;
        public bool hasVarInExponent;
        public bool hasExponent;
        public int exprCount;
        public bool isLinear;
        public bool isQuadratic;
        public bool hasComplexNumberStandardForm;
        public bool hasComplexNumberStandardFormFraction;
        public int numeratorFactorCount;
        public int denominatorFactorCount;
        public bool linesOfInput;
        public int equationCount;
        public int functionCount;
        public int exprLineCount;
        public bool isEquation;
        public bool isLinearEquation;
        public bool isQuadraticEquation;
        public bool isInequality;
        public bool hasrPolar;
        public bool hasthetaPolar;
        public bool hasColon;
        public bool hasFunction;
        public bool hasPiecewise;
        public bool hasMatrix;

        public void set(string probin)
        {
            PolyStr probinps = new PolyStr(probin);
        }
    }
}
